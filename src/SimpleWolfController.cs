/*
 * Drives a player-controlled wolf: it reads keyboard and mouse, on-screen joystick or
 * accelerometer input, moves a CharacterController, and picks locomotion animations from the speed
 * it actually moved. Awake activates one wolf model from the saved wolf data and colors its pelt,
 * and Start sets the initial speed cap. Each frame Update handles food gain, input, movement and
 * the bite-or-eat interaction with the calf, LateUpdate snaps height to the ground unless a leap
 * is running, FixedUpdate detects shakes, and OnGUI draws the calf icon and two food bars. Bite,
 * eat, leap and death run as coroutines whose flags make Update skip player control until they
 * finish.
 */
using UnityEngine;
using System.Collections;

public class SimpleWolfController : MonoBehaviour
{
	public Texture biteIcon;
	public Texture eatIcon;
	public Texture extraFoodBG;
	public Texture bgEmpty;
	public Texture bgFull;
	public GameObject[] lqWolves;
	public VCAnalogJoystickGuiTexture joystick;
	public VCButtonGuiTexture actionButton;
	public TextSwapper actionButtonTextSwapper;
	public float shakeMagnitude;
	/// <summary>
	/// Speed cap for the move vector, switched among stalkSpeed, trotSpeed and gallopSpeed by Start
	/// and by the run and stalk inputs in Update.
	/// </summary>
	float maxSpeed = 12.0f;
	public float stalkSpeed = 2f;
	public float trotSpeed = 6f;
	public float gallopSpeed = 12.0f;
	public float turnSpeed = 1.0f;
	public float mouseSteerSensitivity = 0.5f;
	private Vector3 velocity = Vector3.zero;
	private float speed;
	private Vector3 lastPosition;
	/// <summary>
	/// Added to the measured speed when building the move request, so from rest full forward input
	/// asks for 3 units/s and the request grows with speed until maxSpeed clamps it (speed 6 gives
	/// 9, clamped to a trot cap of 6).
	/// </summary>
	private float power = 3f;
	private float maxBiteDistance = 1.5f;
	/// <summary>
	/// Minimum seconds between Stalking/Trot switches, so speeds hovering near a threshold don't
	/// flicker between clips.
	/// </summary>
	private float minAnimChangeTime = 0.25f;
	
	/// <summary>
	/// Health fraction kept in 0..1 by WolfFood; ExtraFood only starts filling once this reaches
	/// exactly 1.
	/// </summary>
	private float wolfFood = 0.3f;
	public float maxExtraFood = 6f;

	/// <summary>
	/// Filter state carried across FixedUpdate calls by LowPassAccFilter.
	/// </summary>
	Vector3 lowPassValue = Vector3.zero;
	Vector3 accDelta = Vector3.zero;
	
	bool useMouseSteering;
	bool iOSControls;
	float joystickDeadSpotX;
	float joystickDeadSpotY;
	bool isShaking;
	
	Animation anim;
	/// <summary>
	/// The setter is empty, so assignments are ignored; anim is only set in Awake from the active
	/// model.
	/// </summary>
	Animation Anim {
		get { return anim; }
		set {}
	}
	TerrainData terrainData;
	float groundHeight;
	
	WolfPelts_ pelts;
	
	void Awake () {
		// Stored as the string "True"/"False"; a missing key counts as enabled.
		useMouseSteering = PlayerPrefs.GetString("Use Mouse Steering", "True") == "True";
		iOSControls = PlayerPrefs.GetInt("iOS Controls") == 1;
		joystick.gameObject.SetActive(iOSControls);
		
		// Joystick axes must exceed these magnitudes to count; unset keys read as 0.
		joystickDeadSpotX = PlayerPrefs.GetFloat("Joystick Dead Spot X");
		joystickDeadSpotY = PlayerPrefs.GetFloat("Joystick Dead Spot Y");
		
		Terrain t = (Terrain)GameObject.FindObjectOfType(typeof(Terrain));
		terrainData = t.terrainData;
		WolfDataFacade w = LoadSaveGame.wolfDataFacade;
		
		// Only the model at bodyExtraIndex stays active, and the Animation used everywhere through
		// Anim comes from it.
		for (int i = 0; i < lqWolves.Length; i++) {
			if (i == w.bodyExtraIndex) {
				lqWolves[i].SetActive(true);
				anim = lqWolves[i].GetComponentInChildren<Animation>();
			} else {
				lqWolves[i].SetActive(false);
			}
		}
		
		pelts = GetComponentInChildren<WolfPelts_>();
		if (pelts == null) Debug.LogWarning("No pelts found");
			
		// The tint and gray selections are x pixel positions on ramp textures from the GUI skin,
		// sampled at row 1; multiplying the two colors per channel lets the gray ramp darken the
		// tint.
		Color tintColor = GUIScaleManager.GetSkin().GetStyle("slider_ramp_tint").normal.background.GetPixel(
			(int)w.tintSelection, 1);
		Color grayColor = GUIScaleManager.GetSkin().GetStyle("slider_ramp_gray").normal.background.GetPixel(
			(int)w.graySelection, 1);
		w.color = tintColor * grayColor;
		
		if (pelts != null) {
			pelts.SetPeltColor(w.color, Anim.transform);
			pelts.SetPeltTexture(w.peltPackageIndex, w.peltIndexInPackage, Anim.transform);
		}
	}
	
	// Use this for initialization
	void Start () {
		lastPosition = transform.position;
		maxSpeed = alwaysRun ? gallopSpeed : trotSpeed;
		Screen.lockCursor = true;
	}
	
	bool dying = false;
	/// <summary>
	/// Must be started as a coroutine; dying blocks control in Update for the clip length plus 3
	/// seconds.
	/// </summary>
	public IEnumerator FallDownDie () {
		dying = true;
		Anim["Fall_down_die"].wrapMode = WrapMode.Once;
		Anim.CrossFade("Fall_down_die");
		yield return new WaitForSeconds(Anim["Fall_down_die"].length + 3f);
		dying = false;
	}
	
	bool suspendControl = false;
	/// <summary>
	/// Suspending also resets lastPosition and speed so the next velocity measurement sees no jump,
	/// clears input axes and returns to Idle; cursor lock follows the flag unless a dialog is open.
	/// </summary>
	public bool ControlSuspended {
		get { return suspendControl; }
		set {
			suspendControl = value;
			if (!AInfoDialog.DialogOpen) Screen.lockCursor = !suspendControl;
			if (suspendControl && !dying) {
				lastPosition = transform.position;
				speed = 0f;
				Input.ResetInputAxes();
				Anim.CrossFade("Idle");
			}	
		}
	}
	
	bool alwaysRun = false;
	
	CalfController calf;
	/// <summary>
	/// Looked up lazily; while no calf exists the scene is searched again on every access.
	/// </summary>
	CalfController Calf {
		get {
			if (calf == null)
				calf = (CalfController)GameObject.FindObjectOfType(typeof(CalfController));
			return calf;
		}
		set {}
	}
	
	bool isBiting = false;
	bool isEating = false;
	
	/// <summary>
	/// Shared by biting and eating: restarts the clip at its first frame, plays it once, and keeps
	/// isBiting true for exactly the clip length.
	/// </summary>
	IEnumerator DoBite(string animName) {
		isBiting = true;
		
		Anim[animName].normalizedTime = (0);
		Anim[animName].wrapMode = WrapMode.Once;
		Anim.CrossFade(animName);
		
		yield return new WaitForSeconds(Anim[animName].length);
		isBiting = false;
	}
	
	/// <summary>
	/// Only a false-to-true change starts the coroutine; any other assignment cross-fades to Idle.
	/// </summary>
	bool IsBiting {
		get { return isBiting; }
		set {
			if (value && !isBiting)	StartCoroutine(DoBite("Lunge_forward_leap_on_gallop"));
			else Anim.CrossFade("Idle");
			isBiting = value;
		}
	}
	/// <summary>
	/// Eating also runs DoBite, so isBiting stays true while the eating clip plays; Update clears
	/// IsEating once that ends.
	/// </summary>
	bool IsEating {
		get { return isEating; }
		set {
			if (value && !isEating)	StartCoroutine(DoBite("Eating_posture"));
			else Anim.CrossFade("Idle");
			isEating = value;
		}
	}
	
	bool isLeaping = false;
	float lastAnimChangeTime;
	
	/// <summary>
	/// Each frame moves forward at the current speed and sets height to ground plus an arc computed
	/// from the clip's time, until the clip length has elapsed.
	/// </summary>
	IEnumerator DoLeap() {
		isLeaping = true;
		Anim["Lunge_forward_leap_on_gallop"].normalizedTime = (0);
		Anim["Lunge_forward_leap_on_gallop"].wrapMode = WrapMode.Once;

		Anim.CrossFade("Lunge_forward_leap_on_gallop");
		
		float countDown = Anim["Lunge_forward_leap_on_gallop"].length;
		float startTime = Time.time;
		CharacterController cc = (CharacterController)GetComponent(typeof(CharacterController));
		float t = 0;
		while (countDown > 0f) {
			cc.Move(transform.TransformDirection(Vector3.forward) * speed * Time.deltaTime);
			t = Anim["Lunge_forward_leap_on_gallop"].time;
			float Voy = 5.5f;
			float m = 1.5f;
			float g = -9.81f;
			float theta = -79.33f;
			// Mathf.Sin takes radians, so theta is used as a radian value (sine about 0.711); at t
			// = 0.5 this gives 1.5 × (5.5 × 0.5 × 0.711 − 4.905 × 0.25) ≈ 1.09 above the ground.
			float leapHeight = m * (Voy * t * Mathf.Sin(theta) - 0.5f * -g * t * t);
			transform.position = new Vector3(transform.position.x, 
				GroundHeightManager.GetGroundHeight(transform.position) + groundHeight + leapHeight, 
				transform.position.z);
			
			
			countDown -= Time.deltaTime;
			t =  Time.time - startTime;
			yield return 0;
		}
		
		isLeaping = false;
	}
	
	/// <summary>
	/// Assigning false does nothing; only DoLeap clears isLeaping when it finishes.
	/// </summary>
	bool IsLeaping {
		get {
			return isLeaping;
		} set {
			if (value && !isLeaping) {
				isLeaping = true;
				StartCoroutine(DoLeap());
			}
		}
	}
	
	/// <summary>
	/// Records the switch time checked against minAnimChangeTime in Update.
	/// </summary>
	void ChangeAnimation(string nm, float spd) {
		Anim[nm].speed = spd;
		Anim.CrossFade(nm);
		lastAnimChangeTime = Time.time;
	}
	
	void Update () {
		if (Time.deltaTime == 0f) { return; } // probably because we are a loading game
		
		// Ends eating once the DoBite coroutine for the eating clip has cleared isBiting.
		if (IsEating && !IsBiting) IsEating = false;
		
		// Editor-only shortcut that fills the extra food bar.
		if (Application.isEditor && Input.GetKeyDown("[-]")) ExtraFood = 1f;
		
		if (IsEating) {
			// Eating for one clip length adds a third of full health; with a 2 s clip and 0.02 s
			// frames that is about 0.0033 per frame, and extra food gains maxExtraFood times as
			// much, the same fraction of its own bar.
			float foodInc = Time.deltaTime / Anim["Eating_posture"].length / 3f;
			if (WolfFood < 1f) WolfFood += foodInc;
			else if (WolfFood == 1f) ExtraFood += foodInc * maxExtraFood; // add extra food after wolf food			
		}
		
		// Food gain above runs first, so it still accrues while eating blocks control.
		if (dying) return;
		
		if (suspendControl || IsBiting || IsEating || IsLeaping) return;
		
		// Touch controls force gallop every frame, ignoring the run and stalk inputs.
		if (iOSControls) {
			alwaysRun = true;
			maxSpeed = gallopSpeed;
		}
		else if (Input.GetButtonDown("Always Run")) {
			alwaysRun = ! alwaysRun;
			maxSpeed = alwaysRun ? gallopSpeed : trotSpeed;
		} else if (AxisButtons.GetButton("Stalk")) {
			maxSpeed = stalkSpeed;
		} else if (maxSpeed == stalkSpeed) {
			maxSpeed = alwaysRun ? gallopSpeed : trotSpeed;
		}
		
		float lr;
		if (!iOSControls) {		
			lr = Input.GetAxis("Horizontal");
			// only do the mouse steering if the key steering (left or right arrow) is not being used
			// and we have the mouse pointer captured (relative mouse mode)
			if (useMouseSteering && lr == 0f && Screen.lockCursor == true) lr = Input.GetAxis("Mouse X") * mouseSteerSensitivity;
		}
		else {
			if (Mathf.Abs(joystick.AxisX) > joystickDeadSpotX) lr = joystick.AxisX;
			else lr = 0f;
		}
		
		// Turns lr × turnSpeed degrees per frame, with no deltaTime scaling.
		transform.eulerAngles = new Vector3 (transform.eulerAngles.x, transform.eulerAngles.y + (lr * turnSpeed), transform.eulerAngles.z);
		
		float fb;
		if (!iOSControls) fb = Input.GetAxis("Vertical");
		else {
			if (Mathf.Abs(joystick.AxisY) > joystickDeadSpotY) fb = joystick.AxisY;
			else fb = 0f;
		}
		Vector3 moveDirection = (transform.TransformDirection (Vector3.forward) * fb) * (speed + power);

		
		// When moving backwards don't ever go faster than a trot
		if (fb < 0 && moveDirection.magnitude > 3f) moveDirection = moveDirection.normalized * 3f;			
		else if (moveDirection.magnitude > maxSpeed) moveDirection = moveDirection.normalized * maxSpeed;
        
		
		CharacterController cc = (CharacterController)GetComponent(typeof(CharacterController));

		// The large downward move makes sure the controller ends up on the ground,
		// also when it is on top of a ledge or slope.
		cc.Move((moveDirection) * Time.deltaTime + Vector3.down * 100f * 1f);
		// Velocity comes from the actual displacement after collisions, so speed reflects real
		// motion and feeds the next frame's move request and clip choice.
		velocity = (transform.position - lastPosition) / Time.deltaTime;
		speed = velocity.magnitude;
		
		if (speed < 0) {
			Anim["Trot"].speed = -0.5f;
			Anim.CrossFade("Trot");
		} else if (speed == 0) {
			if (lr == 0) {
				Anim.CrossFade("Idle");
			} else if (lr < 0) {
				Anim["Turn_left_on_place"].speed = turnSpeed;
				Anim.CrossFade("Turn_left_on_place");
			} else if (lr > 0) {
				Anim["Turn_right_on_place"].speed = turnSpeed;
				Anim.CrossFade("Turn_right_on_place");
			}
		} else if (speed <= stalkSpeed + 0.1f && Time.time > lastAnimChangeTime + minAnimChangeTime) {
			ChangeAnimation("Stalking", speed);
		} else if (speed <= trotSpeed + 0.1f && Time.time > lastAnimChangeTime + minAnimChangeTime) {
			ChangeAnimation("Trot", 1f);
		} else if (speed > trotSpeed + 0.1f) {
			ChangeAnimation("Gallop", 1f);
		}
		
		// A leap starts from the Leap button, a detected shake, or the action button while inside
		// a jump area.
		if (Input.GetButtonDown("Leap") || isShaking ||
			(inJumpAreas > 0 && actionButton != null && actionButton.PressBeganThisFrame)) {
			if (!IsLeaping) IsLeaping = true;
		}
			
		if (Calf != null) {
			
			if ((Calf.transform.position - transform.position).magnitude < maxBiteDistance) {
				
				Vector3 forward = transform.TransformDirection(Vector3.forward);
				Vector3 toOther = Calf.transform.position - transform.position;
				
				// A positive dot product means the calf is less than 90 degrees from the wolf's
				// facing.
				if (Vector3.Dot(forward, toOther) > 0) {
					if (!Calf.Dead) {
						// can bite the calf
						canBite = true;
						canEat = false;
						if (Input.GetButtonDown("Bite") ||
							(Input.GetButtonDown("Mouse Left Button") && !EmoteManager.IsMenuOpen() && !iOSControls) ||
							(actionButton != null && actionButton.Pressed)) {
							if (!IsBiting) {
								// The calf is killed before the bite animation starts, and only
								// when no bite is already running.
								Calf.KillYou();
								IsBiting = true;
							}
						}
					} else if (Calf.CanBeChewed) {
						// can eat the calf
						canBite = false;
						canEat = true;
						if (Input.GetButtonDown("Bite") || 
							(Input.GetButtonDown("Mouse Left Button") && !EmoteManager.IsMenuOpen() && !iOSControls) ||
							(actionButton != null && actionButton.Pressed)) {
							if (!IsBiting) {
								// The calf receives the eating clip length, matching how long
								// IsEating lasts.
								Calf.EatYou(Anim["Eating_posture"].length);	
								IsEating = true;
							}
						}
					} else {
						// neither desire
						canBite = false;
						canEat = false;
					}
				} else {
					// neither desire
					canBite = false;
					canEat = false;
				}
			} else {
				// neither desire
				canBite = false;
				canEat = false;
			}
		} else {
			// neither desire
			canEat = false;
			canBite = false;
		}
		
		// On touch controls the action button appears only when there is something to do, and its
		// label prefers eat, then bite, then jump.
		actionButton.gameObject.SetActive(iOSControls && (canEat || canBite || inJumpAreas > 0));
		actionButtonTextSwapper.Swap(canEat ? WolfAction.eat : (canBite ? WolfAction.bite : WolfAction.jump));

		
		// Stored so the next frame's velocity is measured from here.
		lastPosition = transform.position;
	}
	
	bool canBite = false;
	bool canEat = false;
	
	public float WolfFood {
		get { return wolfFood; }
		set { wolfFood = Mathf.Clamp(value, 0f, 1f); }
	}
	
	public float extraFood = 0f;
	
	public float ExtraFood {
		get { return extraFood; }
		set { extraFood = Mathf.Clamp(value, 0f, maxExtraFood); }
	}
	
	void LateUpdate () {
		if (Time.deltaTime == 0f) { return; } // probably because we are a loading game
		
		// Coroutines resume after Update, so during a leap the arc height DoLeap just set is kept
		// instead of being snapped to the ground.
		if (!IsLeaping) {
			// clamp our height to the ground
			transform.position = new Vector3 (transform.position.x, 
				GroundHeightManager.GetGroundHeight(transform.position) + groundHeight, 
				transform.position.z);
		}
		
		// Comma toggles cursor capture, which also gates mouse steering in Update.
		if (Input.GetKeyDown(KeyCode.Comma)) Screen.lockCursor = !Screen.lockCursor;

	}
	
	public Vector3 LowPassAccFilter(Vector3 newSample) {
		// Each call moves the filtered value 1/60 of the way toward the new sample, an exponential
		// moving average of acceleration.
		lowPassValue = Vector3.Lerp(lowPassValue, newSample, 1f / 60f);
		return lowPassValue;
	}
	
	public void FixedUpdate () {
		// Subtracting the slow average leaves only sudden changes; shakeMagnitude is compared to
		// the squared length, so a value of 4 corresponds to a change of 2.
		accDelta = Input.acceleration - LowPassAccFilter(Input.acceleration);

		if (accDelta.sqrMagnitude >= shakeMagnitude) isShaking = true;
		else isShaking = false;
	}

	void DrawIcon(Texture icon) {
		// The icon's top-left corner sits at the calf's screen position, converted into the scaled
		// GUI space.
		Vector3 pos = Camera.main.WorldToScreenPoint(Calf.transform.position);
		Vector3 guiPos = GUIScaleManager.ScreenToGUIPoint(pos); 
		GUI.DrawTexture(new Rect (guiPos.x, guiPos.y, icon.width, icon.height), icon);
	}
	
	void DrawWolfFood() {
		float x = 50f;
		float y = 50f;
		float iw = 10f;
		float ih = 5f;
		float bh = 20f;
		// The fill spans the background width minus iw on each side; a 220-wide background gives a
		// 200-wide bar, so wolfFood 0.3 fills 60.
		float width = wolfFood * (extraFoodBG.width - iw * 2f);
		
		GUI.DrawTexture(new Rect(50f + iw, y + ih, extraFoodBG.width - iw * 2f, bh), bgEmpty);
		GUI.DrawTexture(new Rect(50f + iw, y + ih, width, bh), bgFull);
		GUI.DrawTexture(new Rect(x, y, extraFoodBG.width, extraFoodBG.height), extraFoodBG);
		GUI.Label(new Rect(50 + extraFoodBG.width / 2 - 32, y + extraFoodBG.height - 26, 100f, 40f), "Wolf Health");
	}
	
	void DrawExtraFood() {
		float x = 50f;
		float y = 150f;
		float iw = 10f;
		float ih = 5f;
		float bh = 20f;
		// Extra food is normalized by maxExtraFood before scaling to the bar width.
		float width = (extraFood / maxExtraFood) * (extraFoodBG.width - iw * 2f);
		
		GUI.DrawTexture(new Rect(50f + iw, y + ih, extraFoodBG.width - iw * 2f, bh), bgEmpty);
		GUI.DrawTexture(new Rect(50f + iw, y + ih, width, bh), bgFull);
		GUI.DrawTexture(new Rect(x, y, extraFoodBG.width, extraFoodBG.height), extraFoodBG);
		GUI.Label(new Rect(50 + extraFoodBG.width / 2 - 32, y + extraFoodBG.height - 26, 100f, 40f), "Extra Food");
	}
	
	void OnGUI () {
		
		GUI.matrix = GUIScaleManager.GetMatrix(true, false, 1f);
		if (Application.isEditor) GUI.Box(new Rect(0,0,100,100), speed.ToString());
		
		if (Calf != null) {
			if (canBite && biteIcon != null) DrawIcon(biteIcon);
			else if (canEat && eatIcon != null) DrawIcon(eatIcon);
		}
		DrawExtraFood();
		
		DrawWolfFood();
	}
	
	/// <summary>
	/// Counts overlapping jump areas, so leaving one while still inside another keeps jumping
	/// available.
	/// </summary>
	int inJumpAreas = 0;
	public void JumpAreaEntered() { inJumpAreas++; }
	public void JumpAreaExited() { inJumpAreas--; }
}
