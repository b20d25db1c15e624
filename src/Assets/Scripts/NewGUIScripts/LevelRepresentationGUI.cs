/*
 * Shows one level in the level selector as a button tinted by its state (owned, affordable, too
 * costly or unavailable), with a price tag for levels that can still be bought.
 * InitLevelRepresentation must be called right after instantiation to wire the click handler and
 * set the colors. A click either buys the level with coins and asks sibling buttons to recolor, or
 * saves it as the selected level and fades a shared overlay before reloading scene 0.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LevelRepresentationGUI : MonoBehaviour {

    /// <summary>
    /// Full-screen overlay found by the "LoadCloak" tag. Only its alpha is changed: from 1 down to
    /// 0.5 on reveal, and from 0.5 up to 1 before a scene load.
    /// </summary>
    private Image _LoadCloak;
    private PlayableLevelList.Level _RepresentedLevel;
    /// <summary>
    /// Indexed by state: 0 owned, 1 buyable with the current coins, 2 too expensive, 3 not
    /// available. It needs at least four entries.
    /// </summary>
    [SerializeField] private ColorBlock[] _Colors;
    [SerializeField] Image _LevelImage;
    [SerializeField] private Button _Button;
    [SerializeField] private RectTransform _PriceHolder;

    private void Awake()
    {
        // RevealCloak waits one second before it reads _LoadCloak, so InitLevelRepresentation has
        // to run within that time.
        StartCoroutine(RevealCloak());
    }

	public void InitLevelRepresentation(PlayableLevelList.Level Level){
        _RepresentedLevel = Level;

        _LevelImage.sprite = Level.Image;

        _LoadCloak = GameObject.FindGameObjectWithTag("LoadCloak").GetComponent<Image>();

        LevelOwner levelOwner = FindObjectOfType<LevelOwner>();
        bool isLevelOwned = levelOwner.IsLevelOwned(Level.Name);

        _Button.onClick.AddListener(OnLevelButtonPressed);

        UpdateColors();

        // The price tag is shown only for levels that are available and not yet owned.
        _PriceHolder.gameObject.SetActive(!isLevelOwned && Level.Available);

        // The price Text is expected on the second child of _PriceHolder.
        var priceText = _PriceHolder.GetChild(1).GetComponent<Text>();
        priceText.text = Level.Price.ToString();

        if (!Level.Available)
        {
            _PriceHolder.gameObject.SetActive(false);
            priceText.enabled = false;
        }
    }

    private void OnLevelButtonPressed(){

        Canvas levelCanvas = GetComponentInParent<Canvas>();
        if (levelCanvas.enabled && _RepresentedLevel.Available)
        {
            var avatarController = FindObjectOfType<AvatarController>();
            var levelOwner = FindObjectOfType<LevelOwner>();

            if (avatarController != null && levelOwner != null)
            {
                if (levelOwner.IsLevelOwned(_RepresentedLevel.Name))
                {
                    // Names are compared case-insensitively, so pressing the level that is already
                    // selected does nothing.
                    if (_RepresentedLevel.Name.ToLower() != PlayerPrefs.GetString("SelectedLevel").ToLower())
                    {
                        PlayerPrefs.SetString("SelectedLevel", _RepresentedLevel.Name);
                        // Locks all icons and the close button so nothing else can be pressed
                        // while the fade and reload run.
                        GetComponentInParent<LevelSelectorGUI>().LockLevelIcons(true);
                        GetComponentInParent<AnimalSelectorGUI>().LockAnimalIcons(true);
                        GetComponentInParent<AnimalSelectorGUI>().LockCloseButton(true);
                        StartCoroutine(FadeCloak());
                    }
                }
                else
                {
                    var coinOwner = FindObjectOfType<CoinOwner>();
                    if (coinOwner != null)
                    {
                        var currentCoinAmount = _RepresentedLevel.Price;
                        // Buying needs coins at least equal to the price. For example, 30 coins
                        // buys a level priced 30 and leaves 0; with fewer coins the click does
                        // nothing.
                        if (coinOwner.Coins >= currentCoinAmount)
                        {
                            levelOwner.UnlockLevel(_RepresentedLevel.Name);
                            coinOwner.ModCoins(-currentCoinAmount);
                            _Button.colors = _Colors[0];
                            _PriceHolder.gameObject.SetActive(false);

                            // Siblings recolor because the coin total dropped, and some of them
                            // may now be too expensive.
                            transform.parent.BroadcastMessage("UpdateColors");
                            transform.root.BroadcastMessage("OnCoinAmountChanged",SendMessageOptions.DontRequireReceiver);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Every check is redone on each call, so this can be broadcast after any purchase. The
    /// unavailable color is applied last and overrides the others, even when LevelOwner or
    /// CoinOwner is missing.
    /// </summary>
    private void UpdateColors()
    {
        LevelOwner levelOwner = FindObjectOfType<LevelOwner>();
        var coinOwner = FindObjectOfType<CoinOwner>();
        if (coinOwner != null && levelOwner != null)
        {
            bool isLevelOwned = levelOwner.IsLevelOwned(_RepresentedLevel.Name);
            _PriceHolder.gameObject.SetActive(!isLevelOwned && _RepresentedLevel.Available);
            if (!isLevelOwned)
            {
                if (coinOwner.Coins >= _RepresentedLevel.Price)
                {
                    _Button.colors = _Colors[1];
                }
                else
                {
                    _Button.colors = _Colors[2];
                }
            }
            else
            {
                _Button.colors = _Colors[0];
            }
        }
        if (!_RepresentedLevel.Available)
        {
            _Button.colors = _Colors[3];
        }
    }

    /// <summary>
    /// Raises alpha from 0.5 by 0.02 about every 0.01 seconds, roughly 25 steps, then loads scene
    /// index 0.
    /// </summary>
    IEnumerator FadeCloak()
    {
        float fade = 0.5f;

        Color cloak = _LoadCloak.color;

        while (fade < 1f)
        {
            _LoadCloak.color = new Color(cloak.r, cloak.g, cloak.b, fade);
            fade += 0.02f;

            yield return new WaitForSeconds(0.01f);
        }

        Application.LoadLevel(0);
    }

    IEnumerator RevealCloak()
    {
        yield return new WaitForSeconds(1f);

        float fade = 1f;

        Color cloak = _LoadCloak.color;

        while (fade > 0.5f)
        {
            _LoadCloak.color = new Color(cloak.r, cloak.g, cloak.b, fade);
            fade -= 0.02f;

            yield return new WaitForSeconds(0.01f);
        }
    }
}
