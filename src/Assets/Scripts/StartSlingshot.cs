/*
 * Drives the pre-jump slingshot by touch. A touch that starts away from UI and the visible splash
 * records a start point. While the finger stays down, the avatar is moved from its original spot
 * by the finger's travel, clamped to a circle of MaximumDistance. On release, or when the touch
 * disappears, the avatar is launched with a force set by that offset. Child line renderers draw
 * the cable, follow this object and grow thinner as the pull grows.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class StartSlingshot : MonoBehaviour
{
    public EventSystem EventSystemRef;
    public AvatarController AvatarRef;
    public float MaximumDistance;

    private Vector3 _OriginalPosition;
    public bool _active;
    public bool _PositionSet = false;

    /// <summary>
    /// Setting the flag also shows or hides the cable lines, so the slingshot's visibility follows
    /// its state.
    /// </summary>
    public bool Active
    {
        get
        {
            return _active;
        }
        set
        {
            _active = value;
            SetCable(_active);
        }
    }

    public float SlingshotPower = -200.0f;
    public float MovementFactor;

    private Vector3 _StartMousePosition;

    private bool _CableEnabled;

    [SerializeField]
    private Material _CableMaterial;
    [SerializeField]
    private Vector3[] _CableStartPoints;

    /// <summary>
    /// Finger travel in screen pixels since the touch began; reads touch 0 directly, so it needs at
    /// least one active touch.
    /// </summary>
    private Vector3 _DeltaMouse
    {
        get
        {
            Vector3 CurrentMousePosition = new Vector3(Input.touches[0].position.x, Input.touches[0].position.y, 0);
            return -1 * (_StartMousePosition - CurrentMousePosition);
        }
    }

    private Vector3 InputPos
    {
        get
        {
            if (Input.touchCount > 0)
            {
                return new Vector3(Input.touches[0].position.x, Input.touches[0].position.y, 0);
            }
            else
            {
                return Vector3.zero;
            }
        }
    }

    void Start()
    {
        _OriginalPosition = AvatarRef.transform.position;
        SetCable(Active);
    }

    private bool IsOnAvatar()
    {
        // A zero-direction 2D raycast at the touch's world point finds the collider under the
        // finger; true only for the Player tag.
        RaycastHit2D Hit2D = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.touches[0].position), Vector2.zero);
        if (Hit2D.collider != null)
        {
            return (Hit2D.collider.gameObject.tag == "Player");
        }
        return false;
    }

    /// <summary>
    /// Input counts as shielded when any UI element lies under the touch or the splash panel is
    /// still partly visible.
    /// </summary>
    bool IsInputShielded()
    {
        if (EventSystemRef != null)
        {
            PointerEventData pointer = new PointerEventData(EventSystem.current);

            if (Input.touchCount > 0)
            {
                pointer.position = Input.GetTouch(0).position;
            }

            var raycastResults = new System.Collections.Generic.List<RaycastResult>();
            EventSystemRef.RaycastAll(pointer, raycastResults);

            if (raycastResults.Count > 0)
            {
                return true;
            }
        }

        
        SplashScreenGUI splashImage = FindObjectOfType<SplashScreenGUI>();
        if(splashImage != null)
        {
            CanvasGroup canGroup = splashImage.GetComponent<CanvasGroup>();
            if(canGroup != null)
            {
                if (canGroup.alpha > 0)
                {
                    return true;
                }
            }
        }

        return false;
    }

    void Update()
    {
        // The second point of each cable tracks this object every frame, even while the slingshot
        // is inactive.
        foreach (LineRenderer line in GetComponentsInChildren<LineRenderer>())
        {
            line.SetPosition(1, transform.position);
        }
        if (!AvatarRef.Jumped)
        {
            if (Active)
            {
                if (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began && !IsInputShielded())
                {
                    {
                        _StartMousePosition = Input.touches[0].position;
                        _PositionSet = true;
                        print("[SLINGSHOT] Touch began: ");
                    }
                }

                if (Input.touchCount > 0 && _PositionSet)
                {
                    // Travel is scaled by MovementFactor, then clamped: with MaximumDistance 2, an
                    // offset of (3,0,0) becomes (2,0,0).
                    AvatarRef.transform.position = _OriginalPosition + (_DeltaMouse * MovementFactor);
                    if ((AvatarRef.transform.position - _OriginalPosition).magnitude > MaximumDistance)
                    {
                        AvatarRef.transform.position = _OriginalPosition + ((AvatarRef.transform.position - _OriginalPosition).normalized * MaximumDistance);
                    }
                    SetCableWidth();
                }

                if (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Ended && _PositionSet)
                {
                    Vector3 DeltaTravel = (AvatarRef.transform.position - _OriginalPosition);
                    // Force is offset times SlingshotPower times the pull fraction, so it grows
                    // with the square of the pull; with power -200 and max 2, an offset of
                    // (-2,0,0) gives (400,0,0) and (-1,0,0) gives (100,0,0), launching opposite
                    // the pull.
                    AvatarRef.Jump(DeltaTravel * SlingshotPower * DeltaTravel.magnitude / MaximumDistance);
                    SetCable(false);
                    AudioSource source = GetComponent<AudioSource>();
                    if(source != null)
                    {
                        source.Play();
                    }
                    print("[SLINGSHOT] Touch ended ");
                }

                // Covers a touch that vanishes without an Ended phase, launching the same way.
                if (Input.touchCount < 1 && _PositionSet)
                {
                    Vector3 DeltaTravel = (AvatarRef.transform.position - _OriginalPosition);
                    AvatarRef.Jump(DeltaTravel * SlingshotPower * DeltaTravel.magnitude / MaximumDistance);
                    SetCable(false);
                    print("[SLINGSHOT] Touch broken");
                    AudioSource source = GetComponent<AudioSource>();
                    if (source != null)
                    {
                        source.Play();
                    }
                }
            }
        }
    }

    void SetCableWidth()
    {
        foreach (LineRenderer line in GetComponentsInChildren<LineRenderer>())
        {
            Vector3 DeltaTravel = (AvatarRef.transform.position - _OriginalPosition);
            // Width is 1.5 at rest and 0.5 at full pull.
            float WidthScale = (1.0f - (DeltaTravel.magnitude / MaximumDistance)) + 0.5f;
            line.SetWidth(WidthScale, WidthScale);
        }
    }

    void SetCable(bool value)
    {
        foreach (LineRenderer line in GetComponentsInChildren<LineRenderer>())
        {
            line.enabled = value;
        }
    }
}
