/*
 * Slides this object between StartPosition and EndPosition based on the avatar's height within the
 * generated level, and freezes it once the landing detector reports a landing. Missing scene
 * references are looked up one per frame, so movement starts a few frames late.
 */
using UnityEngine;

public class BackgroundSlider : MonoBehaviour
{
    public Vector3 StartPosition;
    public Vector3 EndPosition;
    public AvatarController _AvatarRef;
    public LevelGenerator _LevelGeneratorRef;
    public LandingDetector _LandingDetectorRef;

    // Start is called before the first frame update
    void Start()
    {
        transform.position = StartPosition;
        _LandingDetectorRef = FindObjectOfType<LandingDetector>();
    }

    // Update is called once per frame
    void Update()
    {
        if (_LandingDetectorRef == null)
        {
            _LandingDetectorRef = FindObjectOfType<LandingDetector>();
            // Until a detector exists, the slide keeps running so nothing waits on a landing.
            InterpolatePosition();
        }
        else
        {
            if (!_LandingDetectorRef.PlayerLanded)
            {
                InterpolatePosition();
            }
        }
    }

    void InterpolatePosition()
    {
        if (_LevelGeneratorRef == null)
        {
            _LevelGeneratorRef = FindObjectOfType<LevelGenerator>();
        }
        else
        {
            if (_AvatarRef == null)
            {
                _AvatarRef = FindObjectOfType<AvatarController>();
            }
            else
            {
                // With LevelHeight 2 the range is 200, so avatar y of -50 gives t = 1 - 0.25 =
                // 0.75; y of 0 gives EndPosition, and 200 or more clamps to StartPosition.
                float t = 1f - Mathf.Clamp01(Mathf.Abs(_AvatarRef.transform.position.y) / Mathf.Abs(_LevelGeneratorRef.LevelHeight * 100f));
                transform.localPosition = Vector3.Lerp(StartPosition, EndPosition, t);
            }
        }
    }
}
