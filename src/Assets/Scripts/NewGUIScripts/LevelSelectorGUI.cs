/*
 * Builds one LevelRepresentationGUI per playable level inside a scrolling area and lays them out
 * as a carousel. Each button's horizontal offset is stored when it is created. On every scroll
 * event the buttons are placed at the helper's x plus that offset, then shrunk and faded by their
 * distance from the center.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LevelSelectorGUI : MonoBehaviour {
    [SerializeField] private LevelRepresentationGUI _LevelRepresentationPrefab;
    [SerializeField] private RectTransform _ScrollRectHelper;
    [SerializeField] private RectTransform _ClientArea;
    private Vector3 _LastHelperPos;

    /// <summary>
    /// Maps each created button to its fixed x offset. Every child of _ClientArea must be in here,
    /// or the layout loop throws.
    /// </summary>
    Dictionary<GameObject, float> _InstantiatedButtons = new Dictionary<GameObject, float>();

    // Use this for initialization
    void Start()
    {
        InitLevelRows(true);
    }


    public void LockLevelIcons(bool locked)
    {
        print("LockLevelIcons " + locked);
        LevelRepresentationGUI[] levelIcons = GetComponentsInChildren<LevelRepresentationGUI>();

        foreach (LevelRepresentationGUI levelIcon in levelIcons)
        {
            levelIcon.GetComponent<Button>().interactable = !locked;
        }
    }

    public void InitLevelRows(bool IgnoreAvatarState){
        // Rows are built once; later calls keep the existing buttons.
        if (_ClientArea.childCount > 0)
            return;

        PlayableLevelList playableLevelList = FindObjectOfType<PlayableLevelList>();
        string[] queryResult = playableLevelList.GetLevelNames();
        for (int i = 0; i < queryResult.Length; i++)
        {
            PlayableLevelList.Level originalLevel = playableLevelList.GetLevelByName(queryResult[i]);
            // The division is integer math: with a screen 800 pixels wide, the offsets are 0, 200,
            // 400 and so on.
            CreateButtonForIndex(originalLevel, i, i * Screen.width / 4);
        }
        // Runs the layout once so the buttons get their first scale and alpha before any scroll.
        OnScrollRectMoved(Vector2.zero);
    }

    private GameObject CreateButtonForIndex(PlayableLevelList.Level Level, int Index, float Offset){
        var levelInstance = Instantiate(_LevelRepresentationPrefab);
        levelInstance.name="Representation_"+Level.Name;
        levelInstance.InitLevelRepresentation(Level);
        levelInstance.transform.SetParent(_ClientArea, false);

        // The parent is set first without keeping world position, so the shift starts from the
        // prefab's place in the client area.
        levelInstance.transform.Translate(Vector3.right * Offset);
        _InstantiatedButtons[levelInstance.gameObject] = Offset;
        return levelInstance.gameObject;
    }

    /// <summary>
    /// Needs at least one child in _ClientArea.
    /// </summary>
    public void OnScrollRectMoved(Vector2 Value){
        var scrollDirection = _ClientArea.GetComponent<ScrollRect>().velocity.x;
        var firstItemX = _ClientArea.GetChild(0).localPosition.x;
        var lastItemX = _ClientArea.GetChild(_ClientArea.childCount-1).localPosition.x;

        //If we are at the end of the list... if the view is at the last element, and we want to scroll right, or we are on the first element, and scroll left, then stay at the position
        if ( (firstItemX >= 0 && scrollDirection > 0) || (lastItemX <= 0 && scrollDirection < 0) ){
            // Putting the helper back at its last place stops scrolling past either end, once the
            // first item or the last item has reached the center.
            _ScrollRectHelper.position = _LastHelperPos;
            return;
        }

        _LastHelperPos = _ScrollRectHelper.position;

        //Go through all the children and scale
        for(int i=0; i<_ClientArea.childCount; i++){
            var child = _ClientArea.GetChild(i);
            child.position = new Vector3(_ScrollRectHelper.position.x + _InstantiatedButtons[child.gameObject],child.position.y);
            // Scale is 1 at the center and falls to 0.5 at half the screen width away. For
            // example, a child a quarter screen off center gets 0.75, and Lerp clamps anything
            // farther out to 0.5.
            var normalScale =  Mathf.Lerp(1f, 0.5f, Mathf.Abs(child.localPosition.x/ (Screen.width/2) ) );

            child.localScale = Vector3.one * normalScale;

            child.GetComponent<CanvasGroup>().alpha = normalScale;
        }


    }
}
