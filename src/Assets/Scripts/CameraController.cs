/*
 * Moves the camera only vertically, easing toward the target's height plus FollowOffset.y in each
 * LateUpdate. Once it drops below a limit set by the level height, it switches to STAY and stops
 * moving; JUMP behaves the same as FOLLOW. ShakeCamera jitters the camera randomly until the call
 * to StopCameraShake, scheduled with Invoke, zeroes the amplitude and resets x to 0 and z to -10.
 * Start also sets the audio volume from the "Mute" preference and places the side borders to suit
 * the screen ratio.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
		
	float _ShakeAmplitude;
	Vector3 _ShakeVector;

	public Transform Target;
	public float FollowSpeed;
	public Vector3 FollowOffset;
	
	AvatarController _AvatarController;
	LevelGenerator _LevelGenerator;
	float yStart;

	public float TranslateSpeed;

	public Collider2D LeftBorder;
	public Collider2D RightBorder;
	
	[SerializeField]
	private CameraState _State = CameraState.FOLLOW;
	
	void Start()
	{
		// A stored Mute of 1 gives volume 0; an unset or 0 value gives full volume.
		AudioListener.volume = 1 - PlayerPrefs.GetInt("Mute");
		_LevelGenerator = FindObjectOfType<LevelGenerator>();
		_AvatarController = FindObjectOfType<AvatarController>();
		_AvatarController.OnJump += new JumpEventHandler(OnJump);

		AdjustBorders();
	}
	void AdjustBorders()
	{
		// The 1.0f forces float division; for example, 768 / 1024 = 0.75 counts as 3:4 and puts
		// the borders at ±42, while other ratios use ±35.
		float currentRatio = 1.0f * Screen.width / Screen.height;
		if(Mathf.Abs(currentRatio - 0.75f) < 0.05f)
		{
			print ("3:4 - " + currentRatio);
			LeftBorder.transform.position = new Vector3(42, 0, 0);
			RightBorder.transform.position = new Vector3(-42, 0, 0);
		}
		else
		{
			print ("other ratio - " + currentRatio);
			LeftBorder.transform.position = new Vector3(35, 0, 0);
			RightBorder.transform.position = new Vector3(-35, 0, 0);
		}
	}

	void OnJump()
	{
		_State = CameraState.FOLLOW;
	}

	void LateUpdate()
	{
		HandleState();
	}
	
	void HandleState()
	{
		switch(_State)
		{
			case CameraState.JUMP:
			case CameraState.FOLLOW:
				transform.position = new Vector3(transform.position.x, Mathf.Lerp(transform.position.y, Target.position.y + FollowOffset.y ,Time.deltaTime * FollowSpeed), transform.position.z);
				// For example, with LevelHeight 10 the camera stops once it falls below 10 ×
				// -100.5 + 45 = -960.
				if(transform.position.y < _LevelGenerator.LevelHeight * -100.5f + 45)
				{
					_State = CameraState.STAY;
				}
				HandleCameraShake();
				break;
			case CameraState.STAY:
				break;
		}
	}
	
	void HandleCameraShake()
	{
		if(_ShakeAmplitude > 0.01)
		{
			_ShakeVector = Random.insideUnitSphere;
			// The offsets add up frame after frame; the vertical easing pulls y back, and
			// StopCameraShake resets x and z.
			transform.Translate(_ShakeVector * _ShakeAmplitude);
		}
	}

	public void ShakeCamera(float amplitude, float time)
	{
		_ShakeAmplitude = amplitude;
		_ShakeVector = Random.insideUnitSphere;
		Invoke("StopCameraShake", time);
	}

	public void StopCameraShake()
	{
		_ShakeAmplitude = 0;
		transform.position = new Vector3(0, transform.position.y, -10);
	}
}
