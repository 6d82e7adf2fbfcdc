/*
 * Drives the player's rest sequence: sit, lie down, sleep through a camera fade that advances the
 * time of day, then wake and stand. Enter picks either a looping sit or lying down, depending on
 * canAdvance. Execute then calls LayDownToRest each frame to step restState through Sit,
 * LayingDown, Sleeping, WakeStand and Finished, while moving a rest camera and watching input.
 * Most state is static, so static entry points such as RestTo, CancelRest and AdvanceTimeOfDay,
 * and the assigned dialog delegates, all act on the one rest in progress. Exit stops the rest
 * animations and resets the camera.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[RequireComponent(typeof(CreatureFSM))]
public class PlayerRest : PlayerStateBase
{
	private enum RestState
	{
		None,
		Sit,
		LayingDown,
		Sleeping,
		WakeStand,
		Finished
	}
	
	/// <summary>
	/// Index order 0 to 3 matches the integers passed to AdvanceTimeOfDay and stored in todIndex.
	/// </summary>
	public enum TOD
	{
		Dawn,
		Day,
		Dusk,
		Night
	}
	
	private BoidDefaults boidDefaults;
	/// <summary>
	/// Set once AdvanceTimeOfDay has run for the current rest, so Execute advances only once while
	/// the fade stays black; Enter, RestTo and TriggeredAgain clear it.
	/// </summary>
	private static bool didAdvance = false;
	/// <summary>
	/// Public and static, so it persists between Enters: once TriggeredAgain sets it, Enter goes
	/// straight to lying down instead of sitting.
	/// </summary>
	public static bool canAdvance = false;
	private static bool dialogActive = false;
	private static PlayerControlState playerControlState;
	private static Transform cachedPlayer;
	private float currTime;
	private float endTime;
	private float dialogShowTime;
	private static RestState restState = RestState.None;
	private static GameObject[] forestBirds;
	private static float waitingToFadeTime;
	private static bool waitingToFade = false;
	private static CameraFade fader;
	public static MusicChange ChangeMusic;
	private bool showDialogOnSitToSleep = false;
	public static ThunderController thunderController;
	public static bool usingRestCamera = false;
	private static Quaternion oldCamRot;
	/// <summary>
	/// A zero oldCamPos marks that the rest camera has not started since Enter; LayDown tests this
	/// before playing the lie-down animation.
	/// </summary>
	private static Vector3 oldCamPos = Vector3.zero;
	private static Vector3 targetCamPos = Vector3.zero;
	
	private static Transform player;
	
	public static bool finished = true;
	public static bool immediateCancel = false;
	
	private static int todIndex = (int)TOD.Day;
	private static Dictionary<TOD, TodChangeCallback> todChangeCallbacks = new Dictionary<TOD, TodChangeCallback>();
	
	public delegate void GUIActivateCallback();
	private static GUIActivateCallback activateRestDialog;
	public delegate void CountdownActivateCallback(int seconds);
	private static CountdownActivateCallback activateCountdownTimer;
	public delegate void DeactivateRestDialog(bool resetCreatures);
	public delegate void MusicChange(string m);
	
	/// <summary>
	/// Set to 2 by RestTo and cleared when the fade finishes or CountdownFinished runs; wake input
	/// is ignored while it is above zero.
	/// </summary>
	private static float finishInSecs = 0f;
	
	private static int tempTo = -1;
	
  public static bool IsPlayerEating { get; set; }
  public static bool IsCameraFree { get; set; }

  public static void Init() {}
  
  public static bool RestEnabled
  {
    get
    {
      // Looked up once by tag and cached; FindGameObjectWithTag returns null when no object is
      // tagged, which gives false.
      if (cachedPlayer == null)
      {
        GameObject playerObject = GameObject.FindGameObjectWithTag("Player");
        if (playerObject == null)
          return false;
        cachedPlayer = playerObject.transform;
        playerControlState = cachedPlayer.GetComponent<PlayerControlState>();
      }
      if ((bool) cachedPlayer)
      {
        CreatureMover mover = cachedPlayer.GetComponent<CreatureMover>();
        WolfWalker walker = cachedPlayer.GetComponent<WolfWalker>();
        // Rest is offered only when the player has both components, is out of water, carries no
        // pup and is not eating, and the camera follows the wolf.
        if (mover != null && walker != null)
        {
          if (mover.IsSwimming() || mover.IsTouchingWater())
            return false;
          if (walker.IsCarryingPup())
            return false;
          if (IsPlayerEating)
            return false;
          if (!WolfCamera.cameraTargetOnWolf)
            return false;
          return true;
        }
        return false;
      }
      return false;
    }
  }
  
  public static bool Resting { get; private set; }
  public static bool IsLayingDown { get; private set; }

  public static bool IsInLayDownState
  {
    get
    {
      return restState == RestState.LayingDown;
    }
  }

  private void ActivateDialog() {
    dialogActive = true;
    activateRestDialog();
  }

  public override void Enter() {
    if (boidDefaults == null)
      boidDefaults = BoidDefaults.Main;
    // The local player transform is kept in a static field and looked up only when missing or
    // destroyed.
    if (!(bool) player)
      player = NetworkController.GetLocalPlayer().transform;
    
    oldCamPos = Vector3.zero;
    oldCamRot = new Quaternion();
    targetCamPos = Vector3.zero;
    Resting = false;
    finished = false;
    didAdvance = false;
    IsLayingDown = false;
    isReverted = false;
    
    tempTo = -1;
    
    if (canAdvance) 
      SitToSleep();
    else
      Sit();
   }
  
  private bool WolfInputKeys()
  {
    // True when any wolf action or movement input is held, including virtual buttons and a virtual
    // joystick pushed past WolfWalker's dead spot on either axis.
    if (Input.GetButton("Feed") || (bool) VCButtonBase.GetInstance("feed") && VCButtonBase.GetInstance("feed").Pressed || (Input.GetButton("Bite") || (bool) VCButtonBase.GetInstance("action") && VCButtonBase.GetInstance("action").Pressed) || (Input.GetButton("Howl") || (bool) VCButtonBase.GetInstance("howl") && VCButtonBase.GetInstance("howl").Pressed || (Input.GetButton("Leap") || AxisButtons.GetButton("Wag Tail")) || ((bool) VCButtonBase.GetInstance("wag") && VCButtonBase.GetInstance("wag").Pressed || Input.GetButton("Vertical") || (Input.GetButton("Horizontal") || (bool) VCAnalogJoystickBase.GetInstance("move") && (VCAnalogJoystickBase.GetInstance("move").AxisX > WolfWalker.singleton.joystickDeadSpotX || VCAnalogJoystickBase.GetInstance("move").AxisX < -WolfWalker.singleton.joystickDeadSpotX || (VCAnalogJoystickBase.GetInstance("move").AxisY > WolfWalker.singleton.joystickDeadSpotY || VCAnalogJoystickBase.GetInstance("move").AxisY < -WolfWalker.singleton.joystickDeadSpotY))))))
      return true;
    else
      return false;
  }
  
	public static void AdvanceTimeOfDay(int to, bool loadingGame)
	{
		todIndex = to;
		
		TimeOfDayManager todScript = GameObject.FindObjectOfType<TimeOfDayManager>();
		
		if (todScript == null && UnityEngine.Application.isEditor)
			Debug.LogWarning("Could not find time of day manager by name...how many does it have?");
		
		todScript.AdvanceTimeOfDay(to);
		
		// In a networked game, non-master clients show a five-second popup naming the coming time
		// of day, with any index past Dusk read as Night.
		if ( GlobalState.DoNetworking && !PhotonNetwork.isMasterClient )
		{
			string tod;
			switch(to)
			{
				case (int)PlayerRest.TOD.Dawn:
					tod = "Dawn";
					break;
				case (int)PlayerRest.TOD.Day:
					tod = "Day";
					break;
				case (int)PlayerRest.TOD.Dusk:
					tod = "Dusk";
					break;
				default:
					tod = "Night";
					break;
			}
			PopupInfo.Notify(tod + " is coming!", 5f, true);			
		}
		
		// Only the handlers registered for the new time of day run, and they receive that value.
		if (todChangeCallbacks.ContainsKey((TOD)todIndex))
		{
			todChangeCallbacks[(TOD)todIndex]((TOD)todIndex);
		}
		
		didAdvance = true;
		
		// The master forwards the change through playerControlState unless loadingGame is set;
		// that field is assigned only inside the RestEnabled getter.
		if (GlobalState.DoNetworking && PhotonNetwork.isMasterClient && !loadingGame)
		{
			playerControlState.MasterAdvanceTimeOfDay(to);
		}
	}
	
	public void TriggeredAgain()
	{
		// Acts only on the first trigger while canAdvance is false. If the wolf is already asleep
		// the dialog opens at once; otherwise it lies down, with the dialog shown only when not
		// networked or when this is the master.
		if ( !canAdvance )
		{
			canAdvance = true;
			didAdvance = false;
			
			if (Laying)
			{
				ActivateDialog();
			}
			else
			{
				LayDown(
					!GlobalState.DoNetworking || PhotonNetwork.isMasterClient);
			}
		}
	}
	
	public override void Execute()
	{
		if (!Resting)
		{
		    // Before a rest is chosen, movement, Bite or Leap input cancels it; after RestTo, only
		    // WolfInputKeys below can end it.
		    if(Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0 || (Input.GetButton("Bite") || Input.GetButton("Leap")) || ((bool) VCAnalogJoystickBase.GetInstance("move") && (VCAnalogJoystickBase.GetInstance("move").AxisX > WolfWalker.singleton.joystickDeadSpotX || VCAnalogJoystickBase.GetInstance("move").AxisX < -WolfWalker.singleton.joystickDeadSpotX || (VCAnalogJoystickBase.GetInstance("move").AxisY > WolfWalker.singleton.joystickDeadSpotY || VCAnalogJoystickBase.GetInstance("move").AxisY < -WolfWalker.singleton.joystickDeadSpotY))))
			{
				CancelRest(true);
			}
		}

		// Sleeping, WakeStand and Finished are stepped only once RestTo has set Resting.
		if(Resting || Sitting || restState == RestState.LayingDown) 
    		LayDownToRest();
	    
    if(Resting)
		{
			if(waitingToFade)
			{
				// The fade starts restFadeDelayAfterAnimation seconds after sleeping begins, by
				// adding a CameraFade to the main camera whose black and finished flags are polled
				// below.
				if(restState == RestState.Sleeping && waitingToFadeTime <= 0f)
				{
					fader = Camera.main.gameObject.AddComponent<CameraFade>();
			    fader.fadeInDelay = 2f;
					
					waitingToFade = false;
				}
				else if(restState == RestState.Sleeping) // If it's finished / leaving early, ignore the time to fade
				{
					waitingToFadeTime -= Time.deltaTime;
				}
			}
			else if(!didAdvance && fader != null && fader.black == true) // When it's time to change the time of day
			{
				AdvanceTimeOfDay(tempTo, false);
			}
			else if(fader != null && fader.finished == true && finishInSecs >= 0f) // Set back time to wait
			{
				finishInSecs = 0f;
			}
			
			// Wake input counts only once the fade countdown has cleared and no dialog is open.
			// From Sleeping the wolf plays WakeStand and the camera drives back over
			// restBackCameraDelay; from any other state it goes straight to Finished.
			if(finishInSecs <= 0f && !dialogActive && WolfInputKeys() && restState != RestState.WakeStand && restState != RestState.Finished)
			{
				if(restState == RestState.Sleeping)
				{
					creatureAnimator.PlayOverridingAnimation("WakeStand", 1.25f, WrapMode.Once);
					currTime = Time.time;
					endTime = currTime + playerControlState.restBackCameraDelay;
					
					ChangeMusic("wake up");
					
					restState = RestState.WakeStand;
				}
				else
				{
					creatureAnimator.PlayOverridingAnimation("Idle", WrapMode.Loop);
					restState = RestState.Finished;
				}
			}
		}
		
		if(IsLayingDown)
		{
			if(usingRestCamera)
			{
				// The lerp factor is the elapsed share of the drive: with a 2 second drive, 1
				// second in puts the camera halfway, and Vector3.Lerp clamps past the end.
				Camera.main.transform.position = Vector3.Lerp(oldCamPos, targetCamPos, (Time.time - currTime) / (endTime - currTime));
				Camera.main.transform.LookAt(player);

				// When LayDown deferred the dialog, it opens once restDelayBeforeDialog has
				// passed.
				if (Time.time > dialogShowTime && showDialogOnSitToSleep) {
					showDialogOnSitToSleep = false;
					ActivateDialog();
				}
			}

			// Same as Time.time passing endTime, which ends the camera drive.
			if (Time.time - currTime > (endTime - currTime)) {
				IsLayingDown = false;

			}
			
		}
		
		// Feeding zero movement with the stay-still boid settings each frame keeps the wolf in
		// place for the whole state.
		creatureMover.ExecuteUpdate(0f, 0f, false, null, Vector3.zero, boidDefaults.stayStill);
	}
	
	public override void Exit()
	{
		// The camera returns to zero local offset and identity local rotation, not to the saved
		// oldCamPos, which the log only reports.
		if(usingRestCamera)
		{
			Debug.LogWarning("Player Rest Restoring camera to original position: " + oldCamPos);
			Camera.main.transform.localPosition = Vector3.zero;
			Camera.main.transform.localRotation = Quaternion.identity;
			usingRestCamera = false;
		}
		
		creatureAnimator.StopOverridingAnimation("Idle_extended");
		creatureAnimator.StopOverridingAnimation("SleepLoop");
		creatureAnimator.StopOverridingAnimation("WakeStand");
		creatureAnimator.StopOverridingAnimation("SitToSleep");
		Resting = false;
		finished = true;
		immediateCancel = false;
		restState = RestState.None;
	}

	// Use isLayingDown to smooth out transitions, blocking player controls until the wolf is
	// fully laid-down
	
	public void LayDown(bool showDialog) 
	{
		// The first call since Enter plays SitToSleep. With showDialog set, the camera drive
		// starts and the dialog waits in Execute for dialogShowTime.
		if(!IsLayingDown && oldCamPos == Vector3.zero)
		{
			creatureAnimator.PlayOverridingAnimation("SitToSleep", playerControlState.restAnimationSpeed, WrapMode.Once);
			restState = RestState.LayingDown;
			IsLayingDown = true;
			if(showDialog)
			{
				StartRestCamera();
			}
			showDialogOnSitToSleep = showDialog;
		}
		else if(!dialogActive)
		{
			if(showDialog)
			{
				if(!usingRestCamera)
				{
					StartRestCamera();
				}
				ActivateDialog();
				showDialogOnSitToSleep = false;
			}
			else
			{
				showDialogOnSitToSleep = false;
				CancelRest(true);
			}
		}
	}
	
	private void StartRestCamera()
	{
		usingRestCamera = true;
		oldCamPos = Camera.main.transform.position;
		oldCamRot = Camera.main.transform.rotation;
		// The target sits 2 units ahead, 2 to the player's left and 1 up: a player at the origin
		// facing +z gives (-2, 1, 2).
		targetCamPos = player.transform.position + player.transform.TransformDirection(Vector3.forward) * 2f + player.transform.TransformDirection(Vector3.left) * 2f + Vector3.up * 1f;
		currTime = Time.time;
		endTime = currTime + playerControlState.restCameraDriveDuration;
		dialogShowTime = currTime + playerControlState.restDelayBeforeDialog;
	}

	public static void CancelRest(bool standUp = true)
	{
		dialogActive = false;
		// DeactivateDialog must be assigned before any cancel; false goes to its resetCreatures
		// argument.
		DeactivateDialog(false);
		
		if(standUp)
		{
			finished = true;
			isReverted = false; // Reset sit animation direction
		}
	}
	
	public static void ImmediateCancel()
	{
		immediateCancel = true;
	}

	public static int TODIndex
	{
		get { return todIndex; }
	}
	
	public static void RegisterCallback(TOD tod, TodChangeCallback cbk)
	{
		if(todChangeCallbacks.ContainsKey(tod))
		{
			todChangeCallbacks[tod] += cbk;
		}
		else
		{
			todChangeCallbacks.Add(tod, cbk);
		}
	}
	
	public static void TodIndexInit(int index)
	{
		todIndex =  index;
	}

	
	private static void AdvanceTimeOfDaySetup()
	{
		waitingToFadeTime = playerControlState.restFadeDelayAfterAnimation;
		waitingToFade = true;
	}
	
	/// <summary>
	/// Commits the rest to time-of-day index to. It blocks wake input through finishInSecs and arms
	/// the fade. When the terrain is not snowy, it also calls ExtinguishAll on a ThunderController
	/// found once and cached.
	/// </summary>
	public static void RestTo(int to)
	{
		dialogActive = false;
		tempTo = to;
		finishInSecs = 2f;
		Resting = true;
		didAdvance = false;
		AdvanceTimeOfDaySetup();
		
		if(!LandscapeQualityManager.Main.IsTerrainSnowy())
		{
			if(thunderController == null)
				thunderController = GameObject.FindObjectOfType<ThunderController>();
			
			if(thunderController != null)
				thunderController.ExtinguishAll();
		}
		
		ChangeMusic("Go to sleep");
	}
	
	public static void CountdownFinished()
	{
		finishInSecs = 0f;
	}
	
	public static bool Sitting
	{	
		get { return restState == RestState.Sit; }
	}
	
  public static bool Laying
  {
    get
    {
      return restState == RestState.Sleeping;
    }
  }
	
  public static bool LayingDown
  {
    get
    {
      return restState == RestState.LayingDown;
    }
  }

  public static bool LayingDownOrLaying
  {
    get
    {
      if (!LayingDown)
        return Laying;
      return true;
    }
  }

  public static bool Waking
  {
    get
    {
      return restState == RestState.WakeStand;
    }
  }
  
	private void SitToSleep()
	{
		creatureAnimator.PlayOverridingAnimation("Idle_extended", WrapMode.Once);
		LayDown(!GlobalState.DoNetworking || PhotonNetwork.isMasterClient);
	}
	
	private void Sit()
	{
		creatureAnimator.PlayOverridingAnimation("Idle_extended", 1f, WrapMode.Loop);
		restState = RestState.Sit;
	}
	
	// Make sure the lay down animation is played before the sleep loop
	private void LayDownToRest()
	{	
		switch (restState)
			{
			case RestState.Sit:
					// If it's playing, ping-pong
					if (creatureAnimator.IsPlayingAnimation("Idle_extended")) {
						// Goes forward up to the end ratio, then reverses back to the start ratio
						if (creatureAnimator.GetNormalizedTime("Idle_extended") > playerControlState.sitDownAnimationPingPongEndRatio && !isReverted) {
							isReverted = true;
							creatureAnimator.SetAnimationSpeed("Idle_extended", -playerControlState.sitDownAnimationPingPongSpeed);
						} else if(creatureAnimator.GetNormalizedTime("Idle_extended") < playerControlState.sitDownAnimationPingPongStartRatio && isReverted) {
							isReverted = false;
							creatureAnimator.SetAnimationSpeed("Idle_extended", playerControlState.sitDownAnimationPingPongSpeed);
						}
					} 
				
				break;
			case RestState.LayingDown:
				// Sleeping begins only after SitToSleep has stopped, so the loop never cuts the
				// lie-down short.
				if(!creatureAnimator.IsPlayingAnimation("SitToSleep"))
				{
					restState = RestState.Sleeping;
					creatureAnimator.PlayOverridingAnimation("SleepLoop", WrapMode.Loop);
				}
				break;
			case RestState.Sleeping:
				break;
			case RestState.WakeStand:
				if(!creatureAnimator.IsPlayingAnimation("WakeStand"))
				{
					restState = RestState.Finished;
				}
				if(usingRestCamera)
				{
					// Drives the camera back from the rest view to oldCamPos over the timing set
					// when WakeStand began.
					Camera.main.transform.position = Vector3.Lerp(targetCamPos, oldCamPos, (Time.time - currTime) / (endTime - currTime));
					Camera.main.transform.LookAt(player);
				}
				break;
			case RestState.Finished:
				ResetAfterRest(true);
				break;
			default:
				break;
		}
	}
	
	public static void ResetAfterRest(bool force = false)
	{
		// Without force, only LayingDown, Sleeping and WakeStand trigger a reset.
		if(force  || (restState != RestState.None && restState != RestState.Sit && restState != RestState.Finished))
		{
			Camera.main.transform.localPosition = Vector3.zero;
			Camera.main.transform.localRotation = Quaternion.identity;
			
			CancelRest(true); 
		}
	}

	public static GUIActivateCallback ActivateRestDialog
	{
	    get { return activateRestDialog; }
	    set { activateRestDialog = value; }
	}

    public static DeactivateRestDialog DeactivateDialog { get; set; }

    public static CountdownActivateCallback ActivateCountdownTimer
	{
	    get { return activateCountdownTimer; }
	    set { activateCountdownTimer = value; }
	}
    private static bool isReverted = false;//"sit down" isn't on loop like the idle sleeps

    public delegate void TodChangeCallback(TOD tod);
}
