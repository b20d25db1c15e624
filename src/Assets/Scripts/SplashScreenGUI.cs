/*
 * Shows the start splash once per run. The first time, music and a bell play and a coroutine fades
 * the panel out after a set lifetime while lowering the music to half. Later loads skip straight
 * to a hidden panel with the music at half volume. When the avatar jumps, the music fades to
 * silence and the splash object destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SplashScreenGUI : MonoBehaviour
{
    [SerializeField]
    private float _Lifetime;
    [SerializeField]
    private float _FadeDuration;
    [SerializeField]
    private Animator _StartImageAnimator;

    /// <summary>
    /// Static, so it outlives scene reloads and the full splash plays only once per run.
    /// </summary>
    private static bool _AlreadyShown = false;

	void Start ()
    {
        AvatarController Avatar = FindObjectOfType<AvatarController>();
        if(Avatar != null)
        {
            Avatar.OnJump += OnPlayerJumped;
        }

        if(_AlreadyShown)
        {
            CanvasGroup canGroup = GetComponent<CanvasGroup>();
            AudioSource source = GetComponent<AudioSource>();
            canGroup.blocksRaycasts = false;
            canGroup.interactable = false;
            canGroup.alpha = 0;
            source.Play();
            source.volume = 0.50f;
        }
        else
        {
            _AlreadyShown = true;

            AudioSource source = GetComponent<AudioSource>();
            if(source != null)
            {
                source.Play();
            }
            AudioSource bellSource = transform.GetChild(0).GetComponent<AudioSource>();
            if(bellSource != null)
            {
                bellSource.Play();
            }
            StartCoroutine("UpdateSplashScreen");
        }
    }

    void OnPlayerJumped()
    {
        // Unity reports a destroyed component as null; the handler stays subscribed to OnJump, so
        // this check avoids starting a coroutine on a destroyed splash.
        if(this != null)
        {
            StartCoroutine("DisableAfterJump");
        }
    }

    IEnumerator UpdateSplashScreen()
    {
        yield return new WaitForSeconds(_Lifetime);
        if(_StartImageAnimator != null)
        {
            _StartImageAnimator.enabled = false;
        }
        CanvasGroup canGroup = GetComponent<CanvasGroup>();
        AudioSource source = GetComponent<AudioSource>();
        float time = 0;
        while(time < _FadeDuration)
        {
            // With _FadeDuration 2 and time 1, alpha is 0.5 and volume 0.75; the assignments after
            // the loop set the final hidden state exactly.
            canGroup.alpha = Mathf.Lerp(1,0,time / _FadeDuration);
            source.volume = Mathf.Lerp(1, 0.5f, time / _FadeDuration);
            time += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        canGroup.blocksRaycasts = false;
        canGroup.interactable = false;
        canGroup.alpha = 0;
    }

    IEnumerator DisableAfterJump()
    {
        yield return new WaitForEndOfFrame();
        AudioSource source = GetComponent<AudioSource>();
        float time = 0;
        while (time < 1)
        {
            // Fades from half volume to silence over about one second of frame time, then removes
            // the splash.
            source.volume = Mathf.Lerp(0.5f, 0, time);
            time += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        Destroy(gameObject);
    }

    public void OnCloseButtonPressed()
    {
        //Disable Intetactivity
        GetComponent<CanvasGroup>().interactable = false;
        //Stop Auto Fade Out
        StopCoroutine("UpdateSplashScreen");

        //Quick fadeout
        _Lifetime = 0.25f;
        // Restarts the fade with a 0.25 second wait and a 0.75 second fade; stopping by name works
        // because the coroutine was started by name.
        _FadeDuration = 0.75f;

        //Start them again
        StartCoroutine("UpdateSplashScreen");
        
    }
}
