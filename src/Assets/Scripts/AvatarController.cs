/*
 * Controls the physics-driven player avatar. Once Jump or StartGame pushes it, each frame applies
 * tilt steering, updates a height bar and watches for an upward swipe that opens a parachute.
 * SetupAvatar reads the saved animal name from PlayerPrefs, falling back to the first owned
 * animal, and copies that animal's sprite, gravity, slingshot and control values onto this object.
 * Both launch paths raise OnJump and start a one-second delay before the parachute may open.
 * _LastAvatar is static, so HasAvatar stays true for every instance once any sprite is set, and
 * both launch paths return early until then.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[RequireComponent(typeof(Rigidbody2D))]
public class AvatarController : MonoBehaviour
{
	public event JumpEventHandler OnJump;
	public event ParachuteEventHandler OnParachuteDeployed;

	AvatarState _AvatarState;

	[SerializeField]
	bool _Jumped;

	/// <summary>
	/// Fraction of the screen height that an upward swipe must exceed; 0.05 on a 1920-pixel-tall
	/// screen is 96 pixels.
	/// </summary>
	public float JumpScreenRatio = 0.05f;

	/// <summary>
	/// Stays false until one second after launch, so an early swipe cannot open the parachute.
	/// </summary>
	bool _CanOpenParachute = false;

	public bool Jumped
	{
		get
		{
			return _Jumped;
		}
	}

	public bool ParachuteDeployed = false;

	public float ParachuteForce;
	public float ControlForce;
	public float MaxVelocity;


	/// <summary>
	/// Vertical touch movement summed since the current touch began.
	/// </summary>
	float _TouchDelta;

	float _startHeight;

	LevelGenerator _LevelGeneratorRef;
	public Image HeightIndicatorRef;

	private static UnityEngine.Sprite _LastAvatar;

	public static bool HasAvatar
	{
		get
		{
			return ( _LastAvatar != null);
		}
	}

	Rigidbody2D _rigidbody2D;

	[SerializeField]
	GameObject ParachutePrefab;

	[SerializeField]
	Transform _AccessoryHolder;

	void Start()
	{
		_rigidbody2D = gameObject.GetComponent<Rigidbody2D>();
		_LevelGeneratorRef = FindObjectOfType<LevelGenerator>();

		SetupAvatar();
	}

	void Update()
	{
		if(!_Jumped)
		{
			HandleJump();
		}
		else
		{
			HandleTiltControl();
			UpdateHeightIndicator();
			HandleParachute();
		}
	}

	void HandleJump()
	{

	}

	IEnumerator ParachuteCooldownHandler()
	{
		yield return new WaitForSeconds(1f);
		_CanOpenParachute = true;
	}

	/// <summary>
	/// Returns early with no sprite set. Otherwise it makes the body dynamic, applies the given
	/// force, raises OnJump and reports the jump.
	/// </summary>
	public void Jump(Vector3 JumpForce)
	{
		if(!HasAvatar)
			return;
		
		_rigidbody2D.isKinematic = false;
		_rigidbody2D.AddForce(JumpForce);
		_Jumped = true;

		StartCoroutine(ParachuteCooldownHandler());

		if(OnJump != null)
		{
			OnJump();
		}
		else
		{
			print ("no jump event handlers");
		}

		Welsato.Tracking.SendEvent("Avatar", "Jump");
		GoogleAnalyticsHandler.GoogleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Avatar").SetEventAction("Jump"));


	}

	public void StartGame()
	{
		if(!HasAvatar)
			return;
		
		_rigidbody2D.isKinematic = false;
		// Random launch force: x from 100 to 250 and y from 500 to 750.
		_rigidbody2D.AddForce(new Vector2(Random.Range(100f, 250f), Random.Range(500f, 750f)));
		_Jumped = true;
		
		StartCoroutine(ParachuteCooldownHandler());
		
		if(OnJump != null)
		{
			OnJump();
		}
		else
		{
			print ("no jump event handlers");
		}
	}

	void HandleTiltControl()
	{
		// Multiplying by Time.timeScale removes all steering while time is stopped at scale 0.
		float control = Input.acceleration.x * ControlForce * Time.timeScale;
		_rigidbody2D.AddForce(new Vector3(control, 0, 0));

	}

	void UpdateHeightIndicator()
	{
		if(_LevelGeneratorRef != null && HeightIndicatorRef != null)
		{
			// Fills in proportion to the height still left. For example, with LevelHeight 10 the
			// level spans 1000 units, so at y -250 the fill is 1 - 250 / 1000 = 0.75.
			HeightIndicatorRef.fillAmount = 1 - (Mathf.Abs(transform.position.y) / Mathf.Abs(_LevelGeneratorRef.LevelHeight * 100));
		}
	}

	public void SetupAvatar()
	{
		AnimalOwner ao = FindObjectOfType<AnimalOwner>();

		string AvatarName = PlayerPrefs.GetString("LastAvatar");
		//No avatar saved - load default.
		if(string.IsNullOrEmpty(AvatarName))
		{
			// The assignment inside the call both saves and uses the first owned animal, which
			// requires OwnedAnimals to have at least one entry.
			PlayerPrefs.SetString("LastAvatar", AvatarName = ao.OwnedAnimals[0]);
		}

		PlayableAnimalList.Animal a = FindObjectOfType<PlayableAnimalList>().GetAnimalByName(AvatarName);

		if(_AccessoryHolder != null)
		{
			// Adds the accessory of the level named in the "SelectedLevel" preference, if that
			// level has one.
			PlayableLevelList.Level l = FindObjectOfType<PlayableLevelList>().GetLevelByName(PlayerPrefs.GetString("SelectedLevel"));
			if(l.SpecialAccessory != null)
			{
				GameObject accessory = Instantiate(l.SpecialAccessory);
				accessory.transform.SetParent(_AccessoryHolder, false);
			}
		}

		// The sprite, gravity and negated slingshot power are applied only when a parachute prefab
		// is assigned; ControlForce is always copied.
		if(ParachutePrefab != null)
		{
			SetAvatar(a.Image);
			GetComponent<Rigidbody2D>().gravityScale = a.GravityScale;
			GetComponent<StartSlingshot>().SlingshotPower = -a.SlingshotForce;
		}
		ControlForce = a.ControlForce;
	}

	void HandleParachute()
	{
		if(!_CanOpenParachute)
			return;

		if(Input.touchCount > 0)
		{
			Touch t = Input.GetTouch(0);
			if(t.phase == TouchPhase.Began)
			{
				_TouchDelta = 0;
			}
			else if(t.phase == TouchPhase.Moved)
			{
				_TouchDelta += t.deltaPosition.y;
				// Each time the summed upward movement passes the threshold, it resets to 0 and
				// starts DeployParachute; the ParachuteDeployed check there allows only one
				// parachute.
				if(_TouchDelta > Screen.height * JumpScreenRatio)
				{
					StartCoroutine(DeployParachute());
					_TouchDelta = 0;
				}
			}
		}
	}

	IEnumerator DeployParachute()
	{
		yield return new WaitForEndOfFrame();
		if(!ParachuteDeployed)
		{
			// The parachute spawns 15 units above the avatar and is tied to it with a
			// DistanceJoint2D. It also sets gravityScale to 10, replacing the animal's value.
			Vector3 parachutePosition = transform.position + new Vector3(0,15,0);
			GameObject Parachute = Instantiate(ParachutePrefab, parachutePosition, Quaternion.identity) as GameObject;
			Rigidbody2D AvatarBody = gameObject.GetComponent<Rigidbody2D>();
			Parachute.GetComponent<DistanceJoint2D>().connectedBody = AvatarBody;
			AvatarBody.gravityScale = 10;

			//Scale Trail
			GetComponent<TrailRenderer>().time /= 2f;

			ParachuteDeployed = true;
			if(OnParachuteDeployed != null)
			{
				OnParachuteDeployed();
			}
		}
	}

	public void OnHit()
	{
		GetComponent<TrailRenderer>().materials[0].SetColor("_Color", Color.red);
	}

	public void SetAvatar(UnityEngine.Sprite NewAvatar)
	{
		SpriteRenderer s = GetComponent<SpriteRenderer>();
		if(s != null)
		{
			// The chained assignment also stores the sprite in the static _LastAvatar, which is
			// what HasAvatar checks.
			s.sprite = _LastAvatar = NewAvatar;
			s.color = Color.white;
		}
		StartSlingshot ss = GetComponent<StartSlingshot>();
		if(ss != null)
		{
			ss.Active = true;
		}
	}
}
