/*
 * Runs the player wolf's third-person camera rig. Each LateUpdate places cameraTarget on the wolf,
 * or at POV for the head and scent views, and SmoothCamera then moves camerasRoot behind the
 * target with damped angles, a ground clamp and an obstacle pull-in. Update reads orbit swipes,
 * pinch, wheel and axis zoom, and the scent and head-view toggles, which swap the far camera's
 * culling mask. Coroutines for the fly-by, threat camera, social camera and final spiral own
 * cameraTarget while the static cameraTargetOnWolf is false. Pup-danger reactions and
 * threat-camera endings go through Photon RPCs to and from the master client.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Sits on the wolf's own object: transform is treated as the wolf throughout, and photonView
/// identifies this player in networked play.
/// </summary>
public class WolfCamera : Photon.MonoBehaviour {
    /// <summary>
    /// Set in Start for Android, iPhone, or the editor with mobileControlsOverride; it switches
    /// Update to touch orbit handling and lets pinch zoom feed the zoom step.
    /// </summary>
    private bool iOSControls = false;
	
    // NOTE: All heights are relative to ground level, so they vary based on the ground base height.
    public float zoomSpeed = 1f;
    /// <summary>
    /// Divisor for the per-frame change in pinch finger spacing, so a larger value gives slower
    /// pinch zoom.
    /// </summary>
    public float touchZoomAccuracy = 10f;

    /// <summary>
    /// camerasRoot is the transform actually moved each frame; if none is assigned, Start takes it
    /// from LevelData.getCameras().
    /// </summary>
    public Transform camerasRoot;
	/// <summary>
	/// The point camerasRoot is placed from and looks at. Start unparents it so coroutines and
	/// LateUpdate can move it freely in world space.
	/// </summary>
	public Transform cameraTarget;

    /// <summary>
    /// Current distance from cameraTarget, clamped in Update to the min/max range; the threat and
    /// social camera coroutines change it temporarily and then restore it.
    /// </summary>
    private float cameraDistance = 3.0f;
    public float minCameraDistance = 1f;
    public float maxCameraDistance = 30f;
	/// <summary>
	/// Height above the wolf, along its up axis, where LateUpdate puts cameraTarget; orbit mode
	/// uses cameraLookTargetHeightOrbit instead.
	/// </summary>
	public float cameraLookTargetHeight = 1f;
    public float cameraLookTargetHeightOrbit = 1f;
    public float cameraHeight = 1f;
    public float minCameraHeightFromGround = 1f;
    /// <summary>
    /// Gap kept between the camera and an obstacle hit by SmoothCamera's raycast.
    /// </summary>
    public float minCameraDistanceFromObstacles = 0.3f;
    /// <summary>
    /// Elevation of the offset from the target, in degrees; SmoothCamera adds tan of this upward
    /// for each unit back, so 30 gives about 0.577 up per unit.
    /// </summary>
    public float cameraVerticalAngle = 30;
    public Vector3 cameraTargetSpaceOffset = new Vector3(0,1,0);
    public float minCameraHeight = 1f;
    public float maxCameraHeight = 10f;

    /*NOTE: Larger numbers force the camera to catch up, track faster with less distance. */
    public float heightDamping = 1f;
    public float rotationDamping = 1f;

    /// <summary>
    /// Pixel width of the left and right screen bands used to spot a tracked creature near the
    /// edge; 10 percent of a 1920-pixel main camera gives 192.
    /// </summary>
    private int edgeBorderPixels;
    /// <summary>
    /// Far-camera masks with and without the Player layer, built in Start and swapped by
    /// UpdatePlayerLayer so the wolf is hidden in head and scent views.
    /// </summary>
    private LayerMask cullingMaskWithPlayer;
    private LayerMask cullingMaskWithoutPlayer;
    private Vector3 cameraTilt;
    private Quaternion defaultCamera;
    private bool resetToggle;
    private bool mouseOrbit;
    public float orbitSpeed = 2f;
    public float mouseSensitivity = 10f;
    public int edgeBorderPercentWhenChasing = 10;

    private float x = 0.0f;

    public float yMinLimit = 5f;
    public float yMaxLimit = 50f;
    private float y = 0.0f;
    private bool wasInAttackRange;

    public float scentCameraTiltAngle = 25f;	
    public float cameraVerticalTiltMultiplier = 4.0f;
    public float autoRotateSpeed = 5f;
	public float cameraAdditiveRotateIntensity = 1.0f;

    public float threatCamMaxDistance = 50;
    public float threatCamStartDelay = 0.5f;
    public float threatCamSpeed = 5;
    public float threatCamReturnSpeed = 10;
    public float threatCamTravelFastDistance = 10;
    public float threatCamTravelFastSpeed = 20;
    public float threatCamEagleSpeed = 40;
    public float threatCamRotationDamping = 1;
    public float threatCamVictimCameraDistance = 2f;
    public float threatCamVictimPause = 2f;
    public float threatCamPredatorCameraDistance = 5f;
    public float threatCamPredatorPause = 2f;
    public float threatCamStartRotationOnReturnDistance = 5f;
    public float threatCamTimeout = 10;
    public float threatCamMinTimeBetween = 30;

    /// <summary>
    /// The starting value of -20 means that, with the default 30-second gap, the first gap-limited
    /// threat camera becomes possible once Time.time passes 10.
    /// </summary>
    private float lastPredatorCamTime = -20;

    public float cameraTargetJitterReduction = 0.8f;

    private float trackingRigidity = 5f;
    public float flyingSpeed = 0.8f;
    public float flyingHeight = 10f;

    /// <summary>
    /// Shared across instances. While true, LateUpdate rebuilds cameraTarget from the wolf each
    /// frame; camera coroutines clear it to take cameraTarget over, and the spiral waits for it to
    /// become true.
    /// </summary>
    public static bool cameraTargetOnWolf = false;
    /// <summary>
    /// Static scent-view state. It is read by UpdatePlayerLayer, by the head-cam key check and by
    /// the rest-camera status.
    /// </summary>
    public static bool scentToggle = false;
    private static bool headCamToggle = false;
    private bool mouseRotate = false;
    private Vector3 prevMousePosition;
    private float autoRotateTimer = 0;
    private WolfWalker wolfWalker;
    GameObject uiCam;
    GameObject minimapCam;

    private Camera nearCam;
    private Camera farCam;
    private Camera scentCam;
    private Camera scentPlumeCam;
    public Transform POV;
	
    private float normalizedCameraHeight;

    private bool openingFlyby = false;
    /// <summary>
    /// True only while FlyCameraToPlayer runs; it keeps PlayerRest.IsCameraFree false.
    /// </summary>
    public static bool flyingCamera = false;
    private QuestAlert dialogs;
	
	private RaycastForScents scentDisplay;
    
    /// <summary>
    /// Cleared when SpiralCamera starts and set once its final stage ends, just before the closing
    /// dialog.
    /// </summary>
    public static bool spiralFinished;
    /// <summary>
    /// Once set, Update returns early, LateUpdate stops smoothing unless an opening fly-by is
    /// active, danger reactions are ignored, and fly-bys end at once.
    /// </summary>
    public bool spiralTriggered;
    /// <summary>
    /// Set by MoveCameraTo, FollowTarget or FinalJourneyFinished. Each remaining threat-camera leg
    /// is skipped while it is true, and it makes the threat camera reset the camera at the end.
    /// </summary>
    private bool predatorCamInterrupted = false;

    /// <summary>
    /// Players near the endangered pup for the current danger event; the predator holds its camera
    /// pose until this list shrinks.
    /// </summary>
    private List<CreatureFSM> playersReactingToDanger;
	
	public float closeOrbitButtonY = 420f;
    float lastCamMotion = 0.0f;

    float catchupModifier = 0;
    /// <summary>
    /// Armed by a touch that begins in the top band of the screen; it turns orbit on once the
    /// finger has moved far enough to the right.
    /// </summary>
    bool activateOrbitTouchOn = false;
    Vector2 activateOrbitTouchStartPosition;
    public float minOrbitAngleX = -30f;
    public float maxOrbitAngleX = 30f;
    bool orbitOn = false;
    bool orbitTouchOn = false;
    /// <summary>
    /// halfPinchTouchOn records one finger already down in the centre circle, so DeterminePinchZoom
    /// needs only one of two touches to be new.
    /// </summary>
    bool halfPinchTouchOn = false;
    bool pinchTouchOn = false;
    Vector2 orbitTouchStartPosition;
    public float iOSOrbitSensitivity = 1f;
    public float orbitMinHeightFromGround = 0.3f;

    PlayerControlState pc;
    /// <summary>
    /// orbitAngleX is yaw around the target's up axis and orbitAngleY is pitch around its right
    /// axis; both are zeroed whenever orbit is off.
    /// </summary>
    float orbitAngleX = 0f;
    float orbitAngleY = 0f;
    Vector2 orbitPreviousTouchPosition = Vector2.zero;
    /// <summary>
    /// All of these are fractions of Screen.height, except the swipe width, which is a fraction of
    /// Screen.width.
    /// </summary>
    public float activateOrbitTouchHeightRatio = 0.2f;
    public float activateOrbitMinSwipeWidthRatio = 0.1f;
    public float orbitTouchAreaHeightRatio = 0.45f;
    public float minOrbitTouchHeightRatio = 0.1f;
    public float pinchTouchAreaHeightRatio = 0.7f;

    public bool isScentDisabled = false;

    private CreatureMover playerMover;
    /// <summary>
    /// Damped pitch and yaw that SmoothCamera eases toward cameraTarget's angles. Every snap of
    /// cameraTarget in this class resyncs them so the camera does not swing in from a stale angle.
    /// </summary>
    private float cameraEulerX;
    private float cameraEulerY;
    private int obstaclesLayerMask;

    public Transform customCameraDestination;

    /// <summary>
    /// Set when SocialCameraCoroutine has settled exactly on its positioning target.
    /// </summary>
    private bool socialCameraFinished = false;

    /// <summary>
    /// Finds the cameras and builds the culling masks, picks touch or desktop controls, and sets up
    /// dialogs only for the local player. It then either parks cameraTarget at the fly-by start in
    /// single player or skips the fly-by in multiplayer.
    /// </summary>
    void Start () {    
        if (!camerasRoot) {
            camerasRoot = LevelData.getCameras();
        }
        //grab scent display reference
        scentDisplay = FindObjectOfType(typeof(RaycastForScents)) as RaycastForScents;
		
        nearCam = GameObject.Find("Near Camera").camera;
		farCam = GameObject.Find("Far Camera").camera;
        uiCam = GameObject.Find("UI Camera");   
        minimapCam = GameObject.Find("Minimap Camera");
        scentCam = GameObject.Find("Scent Camera").GetComponent<Camera>();
        scentPlumeCam = GameObject.Find("Scent Plume Camera").GetComponent<Camera>();
        wolfWalker = GetComponent<WolfWalker>();
		// Both masks start from the far camera's own mask: the first adds the Player layer and the
		// second removes it, whatever the original held.
		cullingMaskWithPlayer = farCam.cullingMask | (1 << LayerMask.NameToLayer("Player"));
        cullingMaskWithoutPlayer = cullingMaskWithPlayer & ~(1 << LayerMask.NameToLayer("Player"));

        obstaclesLayerMask = LayerMask.GetMask("Obstacles");
		
        // && binds tighter than ||, so mobileControlsOverride counts only when running in the
        // editor.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer || GetComponent<WolfWalker>().mobileControlsOverride && Application.isEditor)
        {
            iOSControls = true;
            // Grayscale capability for the scent view is set at the end of the first frame rather
            // than here.
            StartCoroutine("LateStartForScentView");
        }
        else
        {
            iOSControls = false;
        }

        // Local-player setup: it always runs offline, and only on the owning client when
        // networking.
        if (!GlobalState.DoNetworking || (GlobalState.DoNetworking && GetComponent<PhotonView>().isMine))
        {
            // Both views are forced off; UpdatePlayerLayer, and with it ResetCamera, runs only if
            // a flag actually changes.
            ToggleScentView(false);
            ToggleHeadCam(false);

            if (cameraTarget) {
                defaultCamera = cameraTarget.localRotation;
                cameraTarget.parent = null;
            }

            // Camera.main's pixel width is read once here, so the edge band does not follow later
            // resolution changes.
            edgeBorderPixels = (int)(Camera.main.pixelWidth * (edgeBorderPercentWhenChasing * 0.01f));

            //register with the dialog handler for alert updates
            dialogs = FindObjectOfType<QuestAlert>();
            if (dialogs != null) {
                dialogs.RegisterListener(gameObject);
                
                // The dialog IDs started here are the ones AlertDone acts on: 0, 14 and 29 start a
                // fly-by, and 19 starts one with force set.
                if (GlobalStated.CurrentEpisode == WQEpisode.Ep2) {
                    // if journey mission and not in multiplayer, fly In with sassy text
                    if (Loader.IsJustromMarking && !GlobalState.DoNetworking) {
                        StartCoroutine(dialogs.ShowDialog(19));
                    } else if (!GlobalState.DoNetworking) {
                        StartCoroutine(dialogs.ShowDialog(14));
                    }
                } else if (GlobalStated.CurrentEpisode == WQEpisode.Ep1 && !GlobalState.DoNetworking) {
                    if (Application.loadedLevel == 1) {
                        if (!(FindObjectOfType(typeof(MissionFSM)) as MissionFSM).GetMaritalStatus()) {
                            StartCoroutine(dialogs.ShowDialog(0));
                        }
                    } else if (Application.loadedLevel == 3) {
                        StartCoroutine(dialogs.ShowDialog(29));
                    }
                }
            }
        }
        // Single player only. When a "Cam Start Pos" object exists, the camera begins there, and
        // openingFlyby is true unless MissionFSM reports a respawn.
        if (!GlobalState.DoNetworking) {
            // flyby stuff, can't use in multiplayer
            GameObject loadCamAt = GameObject.Find("Cam Start Pos");
            if (loadCamAt) {
                //figure out if we're intro or re-start
                openingFlyby = !((FindObjectOfType(typeof(MissionFSM)) as MissionFSM).GetRespawnStatus());

                cameraTargetOnWolf = false;
                // cameraTargetOnWolf is cleared first, so LateUpdate keeps this placement instead
                // of snapping back to the wolf.
                cameraTarget.position = loadCamAt.transform.position;
                cameraTarget.rotation = loadCamAt.transform.rotation;
                cameraEulerX = cameraTarget.eulerAngles.x;
                cameraEulerY = cameraTarget.eulerAngles.y;
            }
        } else {
            // the case for multiplayer where we do an abbreviated flyby
            CompassController c = FindObjectOfType(typeof(CompassController)) as CompassController;
            c.BringCompassCamsForward();
            uiCam.GetComponent<Camera>().depth = 50f; // it was hard to find a good value that will show up but not blow away other stuff
            (FindObjectOfType(typeof(MissionFSM)) as MissionFSM).RegisterEvent(MissionEvent.FlybyDone);
            (FindObjectOfType(typeof(Ep2MissionDialog)) as Ep2MissionDialog).FlyByFinished(true);

            flyingCamera = false;
            openingFlyby = false;
            cameraTargetOnWolf = true;

            GameObject flyoverAnimals = GameObject.Find("Animals for initial flyover");
            if (flyoverAnimals != null) {
                Destroy(flyoverAnimals);
            }
        }
        if (GlobalStated.CurrentEpisode == WQEpisode.Ep2) {
            // In episode 2, FinalJourneyMission calls FinalJourneyFinished with its dialog text,
            // which can start the spiral.
            FinalJourneyMission.Main.MissionTriumphFunction = FinalJourneyFinished;
        }
    }

    /// <summary>
    /// Waits for the end of the first frame before marking the level grayscale-capable for mobile
    /// controls.
    /// </summary>
    private IEnumerator LateStartForScentView()
    {
        yield return new WaitForEndOfFrame();

        if(iOSControls)
            LevelData.SetGrayscaleCapable(true);
    }

    /// <summary>
    /// Returns this frame's pinch amount, or 0. A pinch arms only when two touches begin inside a
    /// centre circle; with halfPinchTouchOn, one new touch is enough. It disarms as soon as fewer
    /// than two touches remain, and the value is spacing change divided by touchZoomAccuracy.
    /// </summary>
    public float DeterminePinchZoom() {
        Vector2 screenMiddle = new Vector2(Screen.width / 2, Screen.height / 2);
        float zoom = 0;
        if (pinchTouchOn && Input.touchCount < 2) {
            pinchTouchOn = false;
        }
        if (pinchTouchOn) {
            Touch touch0 = Input.GetTouch(0);
            Touch touch1 = Input.GetTouch(1);
            float touchDelta = (touch0.position - touch1.position).magnitude;
            // The previous spacing is rebuilt by subtracting each touch's deltaPosition from its
            // current position.
            float prevTouchDelta = (touch0.position - touch0.deltaPosition
                                    - (touch1.position - touch1.deltaPosition)).magnitude;
            
            float deltaMagnitudeDiff = touchDelta - prevTouchDelta;
            
            // For example, fingers 300 px apart that were 280 px apart give 20 / 10 = 2; Update
            // subtracts zoomSpeed * 2 from cameraDistance, so spreading zooms in.
            zoom =  deltaMagnitudeDiff / touchZoomAccuracy;
        }
        if (!pinchTouchOn && Input.touchCount >= 2) {
            Touch touch0 = Input.GetTouch(0);
            Touch touch1 = Input.GetTouch(1);
            if ((halfPinchTouchOn ? (touch0.phase == TouchPhase.Began || touch1.phase == TouchPhase.Began) :
                 (touch0.phase == TouchPhase.Began && touch1.phase == TouchPhase.Began))
                && Vector2.Distance(touch0.position, screenMiddle) <= Screen.height * pinchTouchAreaHeightRatio / 2f //both need to be in small area
                && Vector2.Distance(touch1.position, screenMiddle) <= Screen.height * pinchTouchAreaHeightRatio / 2f) {
                    pinchTouchOn = true;
                }
        }
        return zoom;
    }

    /// <summary>
    /// Height of camerasRoot above the ground sampled directly beneath it.
    /// </summary>
    public float CamAGL() {
        float groundHeight = GroundHeightManager.GetGroundHeight(camerasRoot.transform.position);
        return camerasRoot.position.y - groundHeight;
    }

    public float CamDistanceFromPlayer() {
        return (camerasRoot.position - WolfWalker.singleton.transform.position).magnitude;
    }

    /// <summary>
    /// Wraps by at most one turn before clamping: 370 becomes 10, while 730 stays above 360 and
    /// clamps to max.
    /// </summary>
    public static float ClampAngle (float angle, float min, float max) {
        if(angle < -360)
            angle += 360;
        if(angle > 360)
            angle -= 360;
        return Mathf.Clamp (angle, min, max);
    }
    
    /// <summary>
    /// Waits until no other coroutine holds the camera, takes it over, and spirals camerasRoot
    /// around the wolf in stages. Stage 0 climbs to 5 m away and 3 m above ground, stage 1 to 15
    /// and 8, and stage 2 to 20 and 12, each faster. Stage 3 keeps circling until 18 seconds have
    /// passed since the loop began, then it sets spiralFinished and starts the closing dialog.
    /// </summary>
    public IEnumerator SpiralCamera(string str) {
        PlayerRest.ResetAfterRest(false);
        ToggleScentView(false);
        ToggleHeadCam(false);

        spiralFinished = false;

        while (!cameraTargetOnWolf) {
            yield return null;
        }
        cameraTargetOnWolf = false;
        //turn off player to keep them from doing things
        Input.ResetInputAxes();
        WolfWalker.singleton.DisableInputs();

        Input.ResetInputAxes();
        yield return null;

        StartCoroutine(WolfActionsDuringSpiral());
        bool finished = false;
        int stage = 0;
        // Local x and y hide the fields: x is yaw, advanced each frame by orbitSpeed degrees per
        // second, and y is pitch, raised only while the camera is below the stage's height.
        float x = 1;
        float y = 1;
        Transform wolf = WolfWalker.singleton.transform;
        float distance = (camerasRoot.position - wolf.position).magnitude;
        float orbitSpeed = 10;
        float radiusSpeed = 1;
        float elapsed = 0;
        while (!finished) {
            switch (stage) {
            case 0:
                if (CamAGL() < 3) {
                    y += 20f * Time.deltaTime;
                }
                if (distance < 5) {
                    distance += radiusSpeed * Time.deltaTime;
                }
                break;
            case 1:
                orbitSpeed = 15;
                radiusSpeed = 2;
                if (CamAGL() < 8) {
                    y += 5f * Time.deltaTime;
                }
                if (distance < 15) {
                    distance += radiusSpeed * Time.deltaTime;
                }
                break;
            case 2:
                orbitSpeed = 25;
                radiusSpeed = 5;
                if (CamAGL() < 12) {
                    y += 5f * Time.deltaTime;
                }
                if (distance < 20) {
                    distance += radiusSpeed * Time.deltaTime;
                }
                break;
            }
            x += orbitSpeed * Time.deltaTime;
            
            y = ClampAngle (y, 0, 120);
            
            Quaternion rotation = Quaternion.Euler (y, x, 0);
            // The camera sits distance behind the rotated forward axis, centred one unit above the
            // wolf.
            Vector3 position = rotation * new Vector3 (0.0f, 0.0f, -distance) + WolfWalker.singleton.transform.position + Vector3.up;     
            
            // Never lower than 0.5 above the ground at the new position.
            position = new Vector3 (position.x, Mathf.Max (position.y, GroundHeightManager.GetGroundHeight (position) + 0.5f), position.z);
            
            camerasRoot.rotation = rotation;
            camerasRoot.position = position;
            
            // A stage advances only after this frame's placement, using the measured distance and
            // height rather than the spiral's own distance variable.
            switch (stage) {
            case 0:
                if (CamDistanceFromPlayer() >= 5 && CamAGL () >= 3) {
                    stage += 1;
                }
                break;
            case 1:
                if (CamDistanceFromPlayer() >= 15 && CamAGL () >= 8) {
                    stage += 1;
                }
                break;
            case 2:
                if (CamDistanceFromPlayer() >= 20 && CamAGL () >= 12) {
                    stage += 1;
                }
                break;
            case 3:
                if (elapsed >= 18) {
                    finished = true;
                }
                break;
            }
            elapsed += Time.deltaTime;
            yield return null;
        }
        spiralFinished = true;
        Ep2MissionDialog ep2 = FindObjectOfType(typeof(Ep2MissionDialog)) as Ep2MissionDialog;
        ep2.DialogSetupWithoutDelay (str);
    }

    /// <summary>
    /// Waits until the wolf is no longer carrying a pup, then howls and makes this object's
    /// rigidbody kinematic.
    /// </summary>
    private IEnumerator WolfActionsDuringSpiral() {
        while (WolfWalker.singleton.IsCarryingPup()) {
            yield return null;
        }
        WolfWalker.singleton.DoHowl (true);
        rigidbody.isKinematic = true;
    }

    /// <summary>
    /// Acts only on "finalTriumph", and only once, because spiralTriggered is set here.
    /// </summary>
    public void FinalJourneyFinished(string dialogText) {
        if (dialogText == "finalTriumph" && !spiralTriggered) {
            //turn off the music
            Destroy(MusicFSM.main.gameObject);
            spiralTriggered = true;
            predatorCamInterrupted = true; // Make sure we don't reset after a threat cam, since this one is about to override the camera position.
            StartCoroutine(SpiralCamera(dialogText));
        }
    }
    
    // camera goes to the predator, looks at it for a pause, then returns and goes back to idle
    public IEnumerator PredatorThreatCam(Transform agg, Transform vic) {
        PlayerRest.ResetAfterRest(false);
        if(scentToggle){
            scentToggle = false;
            ToggleScentView(false);
        }
        ToggleHeadCam(false);

        orbitOn = false;

        // A predator without a CreatureMover is flown to at one speed, threatCamEagleSpeed, for
        // both the near and far parts.
        CreatureMover aggMover = agg.GetComponent<CreatureMover>();
        float slowSpeed;
        float fastSpeed;
        if(aggMover){
            slowSpeed = threatCamSpeed;
            fastSpeed = threatCamTravelFastSpeed;
        }
        else{
            slowSpeed = threatCamEagleSpeed;
            fastSpeed = threatCamEagleSpeed;
        }

        // The mate's movement is suspended for the whole sequence and released after the end is
        // reported.
        if(wolfWalker.mate != null)
            wolfWalker.mate.GetComponent<CreatureMover>().SetSuspended(true);

        // Cleared at the start, so an interrupt from an earlier run does not carry over.
        predatorCamInterrupted = false;
        cameraTargetOnWolf = false;

        // The joystick stays locked until all four legs have run or been skipped.
        if (WolfWalker.singleton.joystick != null) {
            WolfWalker.singleton.joystick.SetLocked(true);
        }

        float startTime = Time.time;
        // Saved so each leg can lerp cameraDistance and the original is restored at the end.
        float originalCameraDistance = cameraDistance;

        if(!predatorCamInterrupted){
            yield return StartCoroutine(MoveCameraTo(agg, 0, slowSpeed, fastSpeed, threatCamTravelFastDistance, threatCamRotationDamping, true, false, threatCamPredatorCameraDistance, startTime));
        }
        if(!predatorCamInterrupted){
            yield return StartCoroutine(FollowTarget(agg, threatCamPredatorPause, startTime));
        }
        if(!predatorCamInterrupted){
            // The return leg faces opposite to its travel, back toward the predator, and stops
            // threatCamStartRotationOnReturnDistance short of the wolf.
            yield return StartCoroutine(MoveCameraTo(transform, threatCamStartRotationOnReturnDistance, slowSpeed, fastSpeed, threatCamTravelFastDistance, threatCamRotationDamping, true, true, originalCameraDistance, startTime));
        }
        if(!predatorCamInterrupted){
            // The final leg uses the target's own rotation and needs both full arrival and an
            // angle within 1 degree.
            yield return StartCoroutine(MoveCameraTo(transform, 0, slowSpeed, fastSpeed, threatCamTravelFastDistance, threatCamRotationDamping, false, false, originalCameraDistance, startTime));
        }

        if (WolfWalker.singleton.joystick != null) {
            WolfWalker.singleton.joystick.SetLocked(false);
        }

        if (!GlobalState.DoNetworking) {
            // Offline the end is handled directly; networked, this player's view ID goes to the
            // master, which removes this player from its danger list.
            OnThreatCamEnded(-1);
        } else {
            NetworkController.GetPlayers()[0].photonView.RPC("OnThreatCamEnded", PhotonTargets.MasterClient, photonView.viewID);
        }

        if(wolfWalker.mate != null)
            wolfWalker.mate.GetComponent<CreatureMover>().SetSuspended(false);
        
        // After an interrupt, cameraTarget is snapped back onto the wolf instead of easing in.
        if(predatorCamInterrupted){
            ResetCamera();
        }
        cameraDistance = originalCameraDistance;
        lastPredatorCamTime = Time.time;
        // Control is handed back to LateUpdate only at the end of the frame.
        yield return new WaitForEndOfFrame();
        cameraTargetOnWolf = true;
    }

    /// <summary>
    /// Moves cameraTarget toward target at slowSpeed, or at fastSpeed when at least
    /// fastSpeedMinDistance away, while turning it by a damped slerp. It also lerps cameraDistance
    /// from its starting value to cameraDistanceAtEnd by the fraction of the path covered. It stops
    /// on arrival, on ShouldInterrupt, or at once if target is null.
    /// </summary>
    private IEnumerator MoveCameraTo(Transform target, float arrivalDistance, float slowSpeed, float fastSpeed, float fastSpeedMinDistance, float rotationDamping, 
                                    bool rotateToLook, bool lookBackward, float cameraDistanceAtEnd, float totalStartTime){

        if(target == null){
            predatorCamInterrupted = true;
            yield break;
        }

        float distanceAtStart = Vector3.Distance(cameraTarget.position, target.position);
        float cameraDistanceAtStart = cameraDistance;

        bool arrived = false;
        while(!arrived){
            float distance = Vector3.Distance(cameraTarget.position, target.position);
            float speed = distance >= fastSpeedMinDistance? fastSpeed: slowSpeed;
            Vector3 direction = (target.position - cameraTarget.position).normalized;
            float step = speed * Time.deltaTime;

            // Min keeps the final step from overshooting the target.
            cameraTarget.position += direction * Mathf.Min(step, distance);
            cameraTarget.rotation = Quaternion.Slerp(cameraTarget.rotation, 
                rotateToLook? Quaternion.LookRotation(lookBackward ? -direction : direction) : target.rotation,
                rotationDamping * Time.deltaTime);

            // it's not ideal that we use foo.rotation and full quaternion slerps everywhere
            // but we are working with multiple layers of nested objects with mixed radial/transform coordinate systems
            arrived = step >= distance - arrivalDistance;
            if(!rotateToLook){
                arrived = arrived && Quaternion.Angle(cameraTarget.rotation, target.rotation) <= 1;
            }

            // Example: start 40 m away and now 10 m away gives t = 0.75, so a distance going from
            // 3 to 5 becomes 4.5; a zero start distance uses t = 1 to avoid dividing by zero.
            cameraDistance = Mathf.Lerp(cameraDistanceAtStart, cameraDistanceAtEnd, distanceAtStart == 0? 1: 1 - distance / distanceAtStart);
            if(ShouldInterrupt(target, totalStartTime)){
                predatorCamInterrupted = true;
                yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Pins cameraTarget to target for duration seconds, checking for an interrupt each frame.
    /// </summary>
    private IEnumerator FollowTarget(Transform target, float duration, float totalStartTime){
        if(target == null){
            predatorCamInterrupted = true;
            yield break;
        }

        float timer = duration;
        while(timer > 0){
            cameraTarget.position = target.position;

            timer -= Time.deltaTime;
            if(ShouldInterrupt(target, totalStartTime)){
                predatorCamInterrupted = true;
                yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Ends the threat camera on Bite, on a left click when not on touch controls and the emote
    /// menu is closed, on a double tap, when the target is gone, or after threatCamTimeout measured
    /// from the sequence start. A start at 100 with timeout 10 stops at 110.
    /// </summary>
    private bool ShouldInterrupt(Transform target, float totalStartTime) {
        return Input.GetButtonDown("Bite") ||
            !WolfWalker.singleton.UsingIOSControls() && (Input.GetButtonDown("Mouse Left Button") && !EmoteManager.IsMenuOpen()) ||
                (Input.touchCount > 0 && Input.GetTouch(0).tapCount >= 2) ||
                    Time.time >= totalStartTime + threatCamTimeout ||
                        target == null;
    }

    /// <summary>
    /// Snaps cameraTarget onto the wolf and resyncs the damped angles, so SmoothCamera starts from
    /// the new rotation.
    /// </summary>
    public void ResetCamera() {
        cameraTarget.position = transform.position + transform.up * cameraLookTargetHeight;
        cameraTarget.rotation = transform.rotation;
		
		cameraEulerX = cameraTarget.eulerAngles.x;
		cameraEulerY = cameraTarget.eulerAngles.y;
    }

    public void PupEndangered(Transform agg, Transform vic, bool isNewPredator){
        StartCoroutine(PupEndangeredCoroutine(agg, vic, isNewPredator));
    }

    /// <summary>
    /// After threatCamStartDelay, decides whether a threat camera runs and tells each player within
    /// threatCamMaxDistance of the victim to react. If it runs, the predator is posed until the
    /// list of reacting players shrinks.
    /// </summary>
    private IEnumerator PupEndangeredCoroutine(Transform agg, Transform vic, bool isNewPredator){
        yield return new WaitForSeconds(threatCamStartDelay);

        // A new predator outside an active final journey ignores threatCamMinTimeBetween;
        // otherwise the last threat camera must be more than that many seconds ago.
        bool ignoreMinTimeBetween = isNewPredator && !FinalJourneyMission.Main.MissionIsActive;
        // The check runs after the delay, so a camera that is busy at that moment means no threat
        // camera for this event.
        bool doThreatCamera = cameraTargetOnWolf && isNewPredator &&
            (ignoreMinTimeBetween || Time.time - lastPredatorCamTime > threatCamMinTimeBetween);
        if(playersReactingToDanger == null){
            playersReactingToDanger = new List<CreatureFSM>();
        }
        playersReactingToDanger.Clear();
        foreach(CreatureFSM player in NetworkController.GetPlayers()){
            if(Vector3.Distance(vic.position, player.transform.position) <= threatCamMaxDistance){
                playersReactingToDanger.Add(player);
            }
        }
        foreach(CreatureFSM playerReactingToDanger in playersReactingToDanger){
            // Offline this calls this component's own reaction once for each player in range; the
            // master instead sends the RPC to each player's owner, and other clients send nothing.
            if (!GlobalState.DoNetworking) {
                ReactToPupEndangered(agg, vic, doThreatCamera);
            }else if(PhotonNetwork.isMasterClient){
                playerReactingToDanger.photonView.RPC("RemoteReactToPupEndangered", playerReactingToDanger.photonView.owner,
                    agg.GetComponent<PhotonView>().viewID, 
                    vic.GetComponent<PhotonView>().viewID, 
                    doThreatCamera);
            }
        }
        if(doThreatCamera){
            lastPredatorCamTime = Time.time;
        }

        if(!doThreatCamera || playersReactingToDanger.Count == 0){
            yield break;
        }

        EatPupState eatPupState = agg.GetComponent<EatPupState>();
        if(eatPupState != null && playersReactingToDanger.Count > 0 && doThreatCamera){
            eatPupState.PoseForPredatorCamera(true);
        }

        EagleBehavour eagleBehaviour = agg.GetComponent<EagleBehavour>();
        if(eagleBehaviour != null){
            eagleBehaviour.PoseForPredatorCamera(true);
        }
        int numberOfPlayersReactingToDanger = playersReactingToDanger.Count;
        // The predator keeps its pose until the list shrinks, either through OnThreatCamEnded or
        // because a player's object was destroyed. Without a threat camera or players in range, the
        // coroutine has already ended before posing.
        while(playersReactingToDanger.Count == numberOfPlayersReactingToDanger){
            //use this instaed of a for ... loop for extra safety: we need to be resillent to someone disconnecting while watching the predator, in which case the army funcitons will react with RemoteReactToPupEndanged, but then the person will never disconnect, meaning we could have a memory leak on the MasterClient
            for (int i = 0; i < playersReactingToDanger.Count; i++) {
                // Destroyed Unity objects compare equal to null; removing one shrinks the count
                // and ends the wait, and i-- keeps the index on the element shifted into its
                // place.
                if (playersReactingToDanger[i] == null) {
                    playersReactingToDanger.RemoveAt(i);
                    i--;
                }
            }

            yield return null;
        }

        if(eatPupState != null){
            eatPupState.PoseForPredatorCamera(false);
        }
        if(eagleBehaviour != null){
            eagleBehaviour.PoseForPredatorCamera(false);
        }
    }

    [RPC]
    public void RemoteReactToPupEndangered(int aggViewID, int vicViewID, bool doThreatCamera){
        PhotonView aggView = PhotonView.Find(aggViewID);
        PhotonView vicView = PhotonView.Find(vicViewID);
        ReactToPupEndangered(aggView.transform, vicView.transform, doThreatCamera);
    }

    public void ReactToPupEndangered(Transform agg, Transform vic, bool doThreatCamera){
        // this == null uses Unity's equality, which catches a destroyed component reached through
        // an RPC; danger is ignored once the spiral has started.
        if(this == null || spiralTriggered){
            return;
        }
        if(!PlayerRest.finished)
            PlayerRest.ImmediateCancel();
        //bark alert
        MusicFSM.main.BlipTrack("Major Danger");

        if(doThreatCamera){
            StartCoroutine(PredatorThreatCam(agg, vic));
        }
    }

    [RPC]
    public void OnThreatCamEnded(int playerViewID){
        if (!GlobalState.DoNetworking) {
            playersReactingToDanger.Clear();
        }else{
            PhotonView playerView = PhotonView.Find(playerViewID);
            CreatureFSM playerCreatureFsm = playerView.GetComponent<CreatureFSM>();
            playersReactingToDanger.Remove(playerCreatureFsm);
        }
    }

    /// <summary>
    /// AlertDone is used to connect the beginning of the game with the camera
    /// </summary>
    /// <param name="dialogNum">the number of the message being shown</param>
    public void AlertDone(int dialogNum)
    {
		if(GlobalState.DoNetworking)
			return;
		
		Debug.LogWarning("dialogNum is " + dialogNum);
        // Dialogs 0, 14 and 29 start the fly-by from "Cam Start Pos", forced only on level 3;
        // dialog 19 always passes force as true.
        if (dialogNum == 14 || dialogNum == 0 || dialogNum == 29) // dialog -> start of fly by
        {
            GameObject startCam = GameObject.Find("Cam Start Pos");
            if (startCam) {
                StartCoroutine(FlyCameraToPlayer(startCam.transform, Application.loadedLevel == 3));
            }
        }
        else if (dialogNum == 19) {
            GameObject startCamPos = GameObject.Find("Cam Start Pos");
            if (startCamPos) {
                StartCoroutine(FlyCameraToPlayer(startCamPos.transform, true)); // force fly camera on anyway
            }
        }
    }

    /// <summary>
    /// True when camerasRoot is within 1 unit of "Cam Start Pos".
    /// </summary>
    public bool CameraAtStart() {
        float resetDistance = (GameObject.Find("Cam Start Pos").transform.position - camerasRoot.position).magnitude;
        if (resetDistance < 1) {
            return true;
        }
        return false;
    }

    public bool CameraOrbiting() {
        return orbitOn;
    }

    /// <summary>
    /// Handles input only while the wolf is alive, owns the camera and is not resting, and zeroes
    /// orbit otherwise. Touch or mouse drives orbit activation and dragging, the axis drives
    /// desktop orbit, then zoom is applied and the orbit, scent and head-view toggles are checked.
    /// </summary>
    void Update () {
        UpdateCameraStatusForRest();
        if (spiralTriggered) {
            return;
        }
        if (wolfWalker.GetIsDead() || !cameraTargetOnWolf || PlayerRest.usingRestCamera) {
            orbitOn = false;
            orbitAngleX = 0;
            orbitAngleY = 0;
            return;
        }

        if (!pc && WolfWalker.singleton) {
            pc = WolfWalker.singleton.GetComponent<PlayerControlState>();
        }
        if (iOSControls) {
            bool touchBegan;
            bool touchMoved;
            bool touchEnded;
            Vector2 touchPos;
            Vector2 touchDelta;

            // In the editor the left mouse button stands in for a single touch, and its delta
            // comes from last frame's stored position.
            if (Application.isEditor) {
                touchBegan = Input.GetMouseButtonDown(0);
                touchMoved = Input.GetMouseButton(0);
                touchEnded = Input.GetMouseButtonUp(0);

                touchPos = Input.mousePosition;
                touchDelta = touchPos - orbitPreviousTouchPosition;
            } else {
                touchBegan = Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Began;
                touchMoved = Input.touchCount == 1 && Input.GetTouch(0).phase != TouchPhase.Ended;
                touchEnded = 
                    (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Ended) ||
                    (Input.touchCount != 0);

                touchPos = Input.touchCount == 1 ? Input.GetTouch(0).position : Vector2.zero;
                touchDelta = Input.touchCount == 1 ? Input.GetTouch(0).deltaPosition : Vector2.zero;
            }

            //start swipe from left to open the orbit
            if (touchBegan && (Screen.height - touchPos.y)/Screen.height <= activateOrbitTouchHeightRatio) {
                if (!dialogs || !dialogs.doGUIStuff) {
                    if (!WindowManager.isLocked) {
                        activateOrbitTouchOn = true; //activate camera orbit with a swipe from left sidez
                        activateOrbitTouchStartPosition = touchPos;
                    }
                }
            }
            // Orbit turns on once the finger, still in that band, is at least
            // activateOrbitMinSwipeWidthRatio of the screen width right of where it began, which
            // is 192 px on a 1920-pixel-wide screen.
            if (activateOrbitTouchOn && Input.GetMouseButton(0) && 
                (Screen.height - touchPos.y) / Screen.height <= activateOrbitTouchHeightRatio && 
                touchPos.x >= activateOrbitTouchStartPosition.x + activateOrbitMinSwipeWidthRatio * Screen.width) {
                    if(!orbitOn)
                        InGameGuiHub.SetGuiEnabled(DrawGui, true);
                    orbitOn = true;
                    activateOrbitTouchOn = false; //we don't need swiping to continue anymore as we can use all screen area for orbit controls
                }
            if (Input.GetMouseButtonUp(0)) { //in editing too
                activateOrbitTouchOn = false; //disactivate thw swipe from the left
            }

            //half or full pinch area
            bool centerTouchBegan = false;
            // The centre circle's radius is Screen.height * orbitTouchAreaHeightRatio / 2, which
            // is 243 px on a 1080-pixel-high screen. A touch starting there arms orbit dragging
            // when orbit is on, and always arms a half pinch.
            if (touchBegan && Vector2.Distance(touchPos, new Vector2(Screen.width / 2f, Screen.height / 2f)) <= Screen.height * orbitTouchAreaHeightRatio / 2f) {
                if (!dialogs || !dialogs.doGUIStuff) {
                    if (!WindowManager.isLocked) {
                        if (orbitOn) {
                            orbitTouchOn = true;
                            orbitTouchStartPosition = touchPos;
                        }

                        halfPinchTouchOn = true;
                        centerTouchBegan = true;
                    }
                }
            }
            
            //if we need to orbit to see the wolf model rest
            if (!centerTouchBegan && Input.GetMouseButton(0) && orbitTouchOn) {
                // Dragging changes the angles only after the finger is minOrbitTouchHeightRatio of
                // the screen height from where it began. Horizontal motion turns yaw the opposite
                // way, and vertical motion changes pitch.
                if (touchDelta != Vector2.zero && 
                    Vector2.Distance(touchPos, orbitTouchStartPosition) >= Screen.height * minOrbitTouchHeightRatio) {
                    orbitAngleX -= touchDelta.x * iOSOrbitSensitivity;
                    orbitAngleY += touchDelta.y * iOSOrbitSensitivity;
                }
            } else if (!centerTouchBegan && Input.GetMouseButtonUp(0)) {
                orbitTouchOn = false;
                halfPinchTouchOn = false;
            }
            
            orbitPreviousTouchPosition = touchPos;
        } else if (orbitOn) {
            // Desktop orbit yaw follows the "Camera Orbit" axis at orbitSpeed degrees per second.
            orbitAngleX += Input.GetAxis("Camera Orbit") * orbitSpeed * Time.deltaTime;
        }
        
        if (!orbitOn) {
            orbitAngleX = 0;
            orbitAngleY = 0;
        }

        // Pitch is limited by the fields named for X, which default to plus or minus 30 degrees.
        orbitAngleY = Mathf.Clamp(orbitAngleY, minOrbitAngleX, maxOrbitAngleX);
        
        if(!WindowManager.isLocked){
            // Axis zoom is scaled by frame time; the wheel or pinch step below is not, and both
            // are clamped to the distance range.
            cameraDistance = Mathf.Clamp(cameraDistance - zoomSpeed*Input.GetAxis("CameraZoom")*Time.deltaTime, minCameraDistance, maxCameraDistance);

            float scrollZoom;
            if (iOSControls) {
                scrollZoom = DeterminePinchZoom();
                // A frame with no pinch value falls back to the scroll wheel on touch builds too.
                if (scrollZoom == 0) {
                    scrollZoom = Input.GetAxis("Mouse ScrollWheel");
                }
            } else {
                scrollZoom = Input.GetAxis("Mouse ScrollWheel");
            }

            cameraDistance = Mathf.Clamp(cameraDistance - zoomSpeed * scrollZoom, minCameraDistance, maxCameraDistance);
        }
		
        mouseRotate = false;
        normalizedCameraHeight = (cameraDistance / maxCameraDistance);
        // For example, distance 15 of a maximum of 30 gives 0.5, and Lerp(1, 10, 0.5) * 0.5 =
        // 2.75.
        cameraHeight = Mathf.Lerp(minCameraHeight, maxCameraHeight, normalizedCameraHeight) * normalizedCameraHeight;

        //if we're galloping or close to the chase target
        bool clipToTarget = false;
        // Trotting or galloping outside an action zone, or a tracked creature within the edge
        // band, sets the first case. An idle wolf with no camera motion for half a second, and a
        // camera facing more than 5 degrees away from the wolf, sets the second.
        if(wolfWalker && ((wolfWalker.currentAction == WolfAction.Gallop || wolfWalker.currentAction == WolfAction.Trot)
                 && !Cursor3D.singleton.activeActionZone) || (Cursor3D.singleton.IsTrackingCreature() && 
                (Camera.main.WorldToScreenPoint(Cursor3D.singleton.transform.position).x < edgeBorderPixels
                || Camera.main.WorldToScreenPoint(Cursor3D.singleton.transform.position).x > Camera.main.pixelWidth - edgeBorderPixels))) {
                    clipToTarget = true;
                    catchupModifier = 1.0f;
                } else if(wolfWalker.GetIdleTime() > 0.5f && lastCamMotion < Time.time-0.5f && 
                    (Vector3.Angle(Camera.main.transform.TransformDirection(Vector3.forward), transform.TransformDirection(Vector3.forward)) > 5.0f)) {
                        clipToTarget = true;
                        catchupModifier = 0.3f;
                    }
        //Orbit control: Toggle the camera mode.
        if (Input.GetButtonDown("Orbit Toggle") && !TextChatController.chatActive && !WindowManager.isLocked && 
            ((FindObjectOfType(typeof(WolfWalker)) as WolfWalker).enabled) && !StatsWindow.main.enabled) {
            orbitOn = !orbitOn;
            Cursor2D.singleton.SetCameraOrbiting(orbitOn);
        }
        //Toggle Scent-Tracking View.
        if (AxisButtons.GetButtonDown("Scent Toggle") || (VCButtonBase.GetInstance("scentView") && VCButtonBase.GetInstance("scentView").PressEndedThisFrame)) {
            if(!TextChatController.chatActive && !WindowManager.isLocked && !isScentDisabled)
                ToggleScentView(!scentToggle);
        }
        //Head-Cam View.
        if (Input.GetButtonDown("Head Cam") && !scentToggle && !WindowManager.isLocked) {
            ToggleHeadCam(!headCamToggle);
        }

    }

    /// <summary>
    /// Added to the GUI hub when a swipe turns orbit on. Its button turns orbit off and removes
    /// itself again.
    /// </summary>
    private void DrawGui() {
        GUI.matrix = GUIScaleManager.GetMatrix(true, false, 1f);
        GUI.skin = GUIScaleManager.GetSkin();
        if (iOSControls && orbitOn && GUI.Button(new Rect(GUIScaleManager.GetGUIWidth(true, false, 1f) / 2 - GUI.skin.button.fixedWidth / 2, closeOrbitButtonY, GUI.skin.button.fixedWidth, GUI.skin.button.fixedHeight), "Reset Camera")) {
            orbitOn = false;
            InGameGuiHub.SetGuiEnabled(DrawGui, false);
        }
    }
    
    public void UpdateCameraStatusForRest(){
        // Rest may take the camera only when no spiral, fly-by, other camera owner or scent view
        // holds it.
        PlayerRest.IsCameraFree = !spiralTriggered && !flyingCamera && cameraTargetOnWolf && !scentToggle;
    }


    /// <summary>
    /// StopAllCoroutines stops every coroutine on this component, including any fly-by, threat,
    /// social or spiral camera in progress, and then the scent view is turned off and cameraTarget
    /// unparented as in Start.
    /// </summary>
    public void DisableScentView(){
        isScentDisabled = true;
        StopAllCoroutines();
        ToggleScentView(false);
        if(cameraTarget) {
			defaultCamera = cameraTarget.localRotation;
			cameraTarget.parent = null;
		}
    }


    //Toggle the scent tracking view
    public void ToggleScentView(bool flag) {
        bool previousScentToggle = scentToggle;
        scentToggle = flag;
        if(flag != previousScentToggle)
            UpdatePlayerLayer();

        if (scentCam) {
            scentCam.enabled = flag;
            scentPlumeCam.enabled = flag;

            if (flag)
            {
                AchievementManager.Main.OnScentViewUsed();
            }
        }
        if (scentCam && LevelData.getGrayscaleCapable()) {
            AmplifyColorController.SetGrayscale(flag);
        }
        scentDisplay.enabled = flag;
    }

    public void ToggleHeadCam(bool flag) {
        bool previousHeadCamToggle = headCamToggle;
        headCamToggle = flag;
        if(flag != previousHeadCamToggle)
            UpdatePlayerLayer();
    }

    /// <summary>
    /// Hides the wolf from the far camera in either first-person view; leaving both views snaps
    /// cameraTarget back behind the wolf through ResetCamera.
    /// </summary>
    private void UpdatePlayerLayer(){
        if (scentToggle || headCamToggle) {
            farCam.cullingMask = cullingMaskWithoutPlayer;
        } else {
            ResetCamera();
            farCam.cullingMask = cullingMaskWithPlayer;
        }
    }

    /// <summary>
    /// Runs after Update and movement, so the camera follows the wolf's final pose for the frame.
    /// Camera placement is skipped while the dialog handler is drawing GUI, but the swim check and
    /// pup-button check run every frame.
    /// </summary>
    void LateUpdate () {
        if(!playerMover){
            playerMover = wolfWalker.GetComponent<CreatureMover>();
        }
        if ((dialogs && !dialogs.doGUIStuff) || !dialogs) {

            bool isHeadCam = scentToggle || headCamToggle;
            if (isHeadCam) {// scent-tracking camera view
                // Head and scent views sit at POV with the wolf's heading, pitched by
                // scentCameraTiltAngle about the local right axis.
                cameraTarget.position = POV.position; // position of the camera during dig for scent
                cameraTarget.rotation = transform.rotation;
                cameraTarget.Rotate(Vector3.right * scentCameraTiltAngle);
                SmoothCamera(isHeadCam);
            } else { //resume normal camera behavior if only if the scent-tracking camera is being toggled
                if(cameraTargetOnWolf) {
                    // Orbit angles are applied on top of the wolf's rotation, so orbiting is
                    // relative to the wolf's heading.
                    cameraTarget.position = transform.position + transform.up * (orbitOn ?
                        cameraLookTargetHeightOrbit : cameraLookTargetHeight); //for orbit orientation shift camera tartget point to be lower
                    cameraTarget.rotation = transform.rotation;
                    cameraTarget.Rotate(Vector3.up, orbitAngleX);
                    cameraTarget.Rotate(Vector3.right, orbitAngleY);
                }
                
                // During the spiral, SpiralCamera places camerasRoot itself, so smoothing would
                // fight it unless an opening fly-by is running.
                if (!spiralTriggered || openingFlyby) {
                    SmoothCamera(isHeadCam);
                }
            }
        }
        playerMover.IsSwimming();
        wolfWalker.CheckForPupButtons();
    }

    /// <summary>
    /// Eases the stored pitch and yaw toward cameraTarget with a 1-degree dead zone. In head view
    /// the camera sits at the target; otherwise it backs off along a tilted direction, looks at the
    /// target, and is lifted above the ground, then pulled in front of obstacles.
    /// </summary>
    public void SmoothCamera(bool isHeadCam) {

        camerasRoot.position = cameraTarget.position;
        Vector3 euler = cameraTarget.eulerAngles;

        if(Mathf.Abs(cameraEulerX - euler.x) >= 1){
            cameraEulerX = Mathf.LerpAngle(cameraEulerX, euler.x, heightDamping * Time.deltaTime);
        }
        if(Mathf.Abs(cameraEulerY - euler.y) >= 1){
            cameraEulerY = Mathf.LerpAngle(cameraEulerY, euler.y, rotationDamping * Time.deltaTime);
        }

        Quaternion cameraRotation = Quaternion.Euler(cameraEulerX, cameraEulerY, euler.z); 

        if(isHeadCam) {
            camerasRoot.rotation = cameraRotation;
        }else{
            // The direction is back plus up times tan(cameraVerticalAngle), normalized; at 30
            // degrees and a distance of 3 that is about 1.5 up and 2.6 back in the eased camera
            // frame.
            camerasRoot.position += (cameraRotation * Vector3.back + cameraRotation * Vector3.up * Mathf.Tan(Mathf.Deg2Rad * cameraVerticalAngle)).normalized * cameraDistance;
            camerasRoot.LookAt(cameraTarget.position);
        
            // The minimum height grows with zoom: halfway through the distance range adds 1 to
            // minCameraHeightFromGround, and orbit mode uses the lower orbitMinHeightFromGround
            // instead.
            float camDistanceFromPlayerNormalized = Mathf.Clamp01((cameraDistance - minCameraDistance) / (maxCameraDistance - minCameraDistance));
            float minCameraHeightDynamic;
            if (!orbitOn) {
                minCameraHeightDynamic = GroundHeightManager.GetGroundHeight(camerasRoot.position) + minCameraHeightFromGround + 2 * camDistanceFromPlayerNormalized;
            } else {
                minCameraHeightDynamic = GroundHeightManager.GetGroundHeight(camerasRoot.position) + orbitMinHeightFromGround;
            }
            camerasRoot.position = new Vector3(camerasRoot.position.x, Mathf.Max(camerasRoot.position.y, minCameraHeightDynamic), camerasRoot.position.z);

            RaycastHit hit;
            Vector3 camDir = camerasRoot.position - cameraTarget.position;
            // The ray runs from the target to the camera on the Obstacles layer only; a hit pulls
            // the camera in to the hit distance minus the gap, but never closer than
            // minCameraDistance.
            if (Physics.Raycast(cameraTarget.position, camDir, out hit, camDir.magnitude, obstaclesLayerMask)) {
                camerasRoot.position = cameraTarget.position + camDir.normalized * Mathf.Max(minCameraDistance, hit.distance - minCameraDistanceFromObstacles);
            }
        }
    }

    /// <summary>
    /// Hides tutorials, the hint and the minimap, places cameraTarget at start, and flies it toward
    /// the wolf in two phases, then restores the UI and hands the camera back. With force or
    /// spiralTriggered both loops end on their first pass through ResetCamera, so the camera lands
    /// on the wolf after one frame.
    /// </summary>
    public IEnumerator FlyCameraToPlayer(Transform start, bool force) {
        bool tutorialsWereOn = dialogs.TutorialsOn();
        dialogs.ShowTutorials(false);
        KeyboardLegendWindow hint = FindObjectOfType(typeof(KeyboardLegendWindow)) as KeyboardLegendWindow;
        hint.ShowHint(false);
        TerritoryQuality minimap = FindObjectOfType(typeof(TerritoryQuality)) as TerritoryQuality;
        if (minimap) {
            minimap.ShowHideMap(false);
        }
        cameraTargetOnWolf = false;
        flyingCamera = true;
        // Waits for the wolf to exist, since every destination is taken from it.
        while(!WolfWalker.singleton){
            yield return null;
        }
        if (!openingFlyby) {
            CompassController c = FindObjectOfType(typeof(CompassController)) as CompassController;
            c.ShowHideCompassCams(false);
            uiCam.gameObject.SetActive(false);
        }
        cameraTarget.position = start.position;
        cameraTarget.rotation = start.rotation;
        float ty = GroundHeightManager.GetGroundHeight(cameraTarget.position);
        Vector3 destination = transform.position + Vector3.up * 2;
        float distance = (cameraTarget.position - destination).magnitude;
        // The far phase runs only while more than 100 units away; the fraction flyingSpeed /
        // distance makes the approach move a steadier length each frame than a fixed fraction
        // would.
        while (distance > 100) {
            ty = GroundHeightManager.GetGroundHeight(cameraTarget.position);
            cameraTarget.position = Vector3.Slerp(cameraTarget.position, destination, flyingSpeed / distance * Time.deltaTime);
            cameraTarget.rotation = Quaternion.Slerp(cameraTarget.rotation, Quaternion.LookRotation(destination - cameraTarget.position), flyingSpeed * Time.deltaTime);
            distance = (cameraTarget.position - destination).magnitude;
            // Height is held flyingHeight above the ground sampled at the position before this
            // frame's move.
            cameraTarget.position = new Vector3(cameraTarget.position.x, ty + flyingHeight, cameraTarget.position.z);

            // Skipping needs an input with no window locked, while force or the spiral skip
            // regardless.
            if ((Input.GetButtonDown("Bite") || Input.GetButtonDown("Mouse Left Button") ||
                 (Input.touchCount > 0 && Input.GetTouch(0).tapCount >= 2)) &&
                !WindowManager.isLocked || force || spiralTriggered) {
                yield return null;
                ResetCamera();
                break;
            }
            yield return null;
        }
        // The near phase eases onto the normal look-target point and the wolf's rotation until
        // within 0.2 units and 1 degree.
        destination = transform.position + transform.up * cameraLookTargetHeight;
        while ((cameraTarget.position - destination).magnitude > 0.2f || Quaternion.Angle(cameraTarget.rotation, transform.rotation) > 1) {
            cameraTarget.position = Vector3.Slerp(cameraTarget.position, destination, 2 * Time.deltaTime);
            cameraTarget.rotation = Quaternion.Slerp(cameraTarget.rotation, transform.rotation, 1.2f * Time.deltaTime);
            if ((Input.GetButtonDown("Bite") || Input.GetButtonDown("Mouse Left Button") ||
                 (Input.touchCount > 0 && Input.GetTouch(0).tapCount >= 2)) &&
                !WindowManager.isLocked || force || spiralTriggered) {
                yield return null;
                ResetCamera();
                break;
            }
            yield return null;
        }
        cameraTargetOnWolf = true;
        flyingCamera = false;
        // A non-opening fly-by brings back the compass cameras and UI camera it hid; an opening
        // one in single player instead does the one-time finish that Start does in multiplayer.
        if (!openingFlyby) {
            CompassController c = FindObjectOfType(typeof(CompassController)) as CompassController;
            c.ShowHideCompassCams(true);
            uiCam.gameObject.SetActive(true);
        } else if (!GlobalState.DoNetworking) {
            CompassController c = FindObjectOfType(typeof(CompassController)) as CompassController;
            c.BringCompassCamsForward();
            uiCam.GetComponent<Camera>().depth = 50f; // it was hard to find a good value that will show up but not blow away other stuff
            (FindObjectOfType(typeof(MissionFSM)) as MissionFSM).RegisterEvent(MissionEvent.FlybyDone);
            (FindObjectOfType(typeof(Ep2MissionDialog)) as Ep2MissionDialog).FlyByFinished(true);
            openingFlyby = false;
        }
        // The minimap returns only while the territory mission is active, even if it was showing
        // before.
        if (minimap && MarkTerritoryMission.Main.MissionIsActive) {
            minimap.ShowHideMap(true);
        }

        // Tutorials and the hint both return to the tutorial state saved at the start.
        dialogs.ShowTutorials(tutorialsWereOn);
        hint.ShowHint(tutorialsWereOn);

        GameObject flyoverAnimals = GameObject.Find("Animals for initial flyover");
        if (flyoverAnimals != null) {
            Destroy(flyoverAnimals);
        }
    }

    public bool IsSocialCameraFinished(){
        return socialCameraFinished;
    }

    /// <summary>
    /// Eases cameraTarget onto positioningTarget, first coarsely while shrinking cameraDistance
    /// toward zero, then finely, then snaps and reports finished. It holds there until
    /// StopSocialCamera sets cameraTargetOnWolf, then restores the distance.
    /// </summary>
    public IEnumerator SocialCameraCoroutine(Transform positioningTarget){
        ToggleHeadCam(false);
        ToggleScentView(false);
        PlayerRest.ResetAfterRest(false);
        cameraTargetOnWolf = false;

        socialCameraFinished = false;
        Vector3 cameraTargetOriginalPosition = cameraTarget.position;
        Quaternion cameraTargetOriginalRotation = cameraTarget.rotation;

        float originalDistance = Vector3.Distance(cameraTarget.position, positioningTarget.position);
        float originalCameraDistance = cameraDistance;
        while ((cameraTarget.position - positioningTarget.position).magnitude > 0.2f && !cameraTargetOnWolf) {
            if(cameraTargetOnWolf){ //for the scenario wheere the wobf player exits the social camera scene by pressing a button. it disables social cameras but now also sends a message to stop this coroutine so that it doesn't interfere with the wolf camera
                yield break;
            }
            cameraTarget.position = Vector3.Slerp(cameraTarget.position, positioningTarget.position, 0.5f * Time.deltaTime);
            cameraTarget.rotation = Quaternion.Slerp(cameraTarget.rotation, positioningTarget.rotation, 0.5f * Time.deltaTime);
            // Distance shrinks in step with the remaining gap; halfway there, cameraDistance is
            // half its original value.
            cameraDistance = Mathf.Lerp(0, originalCameraDistance, Vector3.Distance(cameraTarget.position, positioningTarget.position) / originalDistance);
            yield return null;
        }
        while ((cameraTarget.position - positioningTarget.position).magnitude > 0.01f && !cameraTargetOnWolf) {
            if(cameraTargetOnWolf){ //for the scenario wheere the wobf player exits the social camera scene by pressing a button. it disables social cameras but now also sends a message to stop this coroutine so that it doesn't interfere with the wolf camera
                yield break;
            }
            cameraTarget.position = Vector3.Slerp(cameraTarget.position, positioningTarget.position, Time.deltaTime);
            cameraTarget.rotation = Quaternion.Slerp(cameraTarget.rotation, positioningTarget.rotation, Time.deltaTime);
            yield return null;
        }
        cameraTarget.position = positioningTarget.position;
        cameraTarget.rotation = positioningTarget.rotation;
        socialCameraFinished = true;

        while (!cameraTargetOnWolf) {
            yield return null;
        }

        // Restored only on this path; an early break on cameraTargetOnWolf in the loops above
        // leaves cameraDistance where it was.
        cameraDistance = originalCameraDistance;
    }

    /// <summary>
    /// Ends the social camera's loops and lets LateUpdate take cameraTarget back.
    /// </summary>
    public void StopSocialCamera(){
        cameraTargetOnWolf = true;
    }

    /// <summary>
    /// Parenting camerasRoot to the wolf makes it move with the wolf's transform; unparenting
    /// returns it to world space.
    /// </summary>
    public void ToggleCameraParent(bool flag) {
        if (flag) {
            camerasRoot.parent = transform;
        }
        else {
            camerasRoot.parent = null;
        }
    }

    /// <summary>
    /// Unity calls this after a level loads; the camera is snapped onto the wolf.
    /// </summary>
    public void OnLevelWasLoaded(int lvl) {
        ResetCamera();
    }
    
    /// <summary>
    /// Update recomputes cameraHeight each frame it gets that far, so this change lasts only until
    /// then.
    /// </summary>
    public void TiltTarget(float speed) {
        cameraHeight += speed;
    }
}
