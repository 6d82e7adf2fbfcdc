/*
 * Turns player input into wolf behaviour by running one of two sub-states, a moving state and a
 * rest state, and switching between them. Awake builds or looks up the sub-states and scene
 * helpers. Enter clears the shared input lock and starts the moving state, and it must run before
 * ExecuteUpdate, which executes whichever sub-state is current. Each update first handles rest and
 * sleep requests from the keyboard or the on-screen rest button. It then works out a turn value
 * from keyboard, mouse or joystick and gives it to the moving state. Lock, speed and sensitivity
 * calls are forwarded to the moving state, and a Photon RPC fades other clients to black before
 * advancing their time of day.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

public class PlayerControlState : CreatureStateBase
{
    /// <summary>
    /// Static, so one flag covers every instance: DisableInputs sets it from anywhere, only Enter
    /// clears it, and while it is set ExecuteUpdate just keeps the wolf still.
    /// </summary>
    private static bool inputsDisabled = false;
    PlayerStateBase playerState;
    PlayerMoving playerMoving;
    PlayerRest playerRest;
    WolfFSM wolfFSM;
    WolfCamera wolfCamera;
    QualityMenu qualityMenu;
    bool isMobileControls;
    VCAnalogJoystickGuiTexture joystick;
    public bool mobileControlsOverride;
    private float mobileRotationSpeed;

    private ButtonTextureSwapper restButtonSwap;
    bool isResting;

    void Awake()
    {
        qualityMenu = FindObjectOfType<QualityMenu>();

        Init();

        if (playerMoving == null)
        {
            playerMoving = new PlayerMoving();
        }

        if (playerRest == null)
        {
            playerRest = new PlayerRest();
        }

        if (wolfFSM == null)
        {
            wolfFSM = GetComponent<WolfFSM>();
        }

        wolfCamera = GetComponent<WolfCamera>();

        isMobileControls = Application.platform == RuntimePlatform.Android
            || Application.platform == RuntimePlatform.IPhonePlayer
            || (Application.isEditor && mobileControlsOverride);

        joystick = FindObjectOfType<VCAnalogJoystickGuiTexture>();
    }
    public override void Enter()
    {
        inputsDisabled = false;
        ChangePlayerState(playerMoving);
    }
    public override void Exit()
    {
    }
    public override bool IsFinished()
    {
        return false;
    }

    public float MobileRotationSpeed { get => mobileRotationSpeed; set => mobileRotationSpeed = value; }

    /// <summary>
    /// The old sub-state exits before the new one is entered with the FSM, mover, animator and this
    /// owner; passing the current state again would exit and re-enter it, which the callers below
    /// avoid by checking first.
    /// </summary>
    void ChangePlayerState(PlayerStateBase newState)
    {
        if (playerState != null)
        {
            playerState.Exit();
        }
        playerState = newState;
        playerState.EnterState(wolfFSM, creatureMover, creatureAnimator, this);
    }

    public void SetLock(Transform targ)
    {
        if (playerMoving != null)
        {
            playerMoving.SetLock(targ);
        }
    }

    public void ReleaseLock()
    {
        if (playerMoving != null)
        {
            playerMoving.ReleaseLock();
        }
    }
    public bool HasLock()
    {
        if (playerMoving != null)
        {
            return playerMoving.HasLock();
        }
        return false;
    }

    public Transform GetLockTarget()
    {
        if (playerMoving != null)
        {
            return playerMoving.GetLockTarget();
        }
        return null;
    }

    public static void DisableInputs()
    {
        inputsDisabled = true;
    }

    public float restAnimationSpeed = 2.0f;

    public float restCameraDriveDuration = 5;

    public float restDelayBeforeDialog = 2.5f;

    public float restBackCameraDelay = 40;

    public float restFadeDelayAfterAnimation = 0.75f;

    public float sitDownAnimationPingPongSpeed = 0.5f;

    public float sitDownAnimationPingPongStartRatio = 0.1f;

    public float sitDownAnimationPingPongEndRatio = 0.3f;


    public override void ExecuteUpdate()
    {
        if (inputsDisabled)
        {
            DefaultStayStill();
            return;
        }
        bool isNetworked = PhotonNetwork.isNonMasterClientInRoom || PhotonNetwork.isMasterClient;
        if (!creatureMover.IsTurning())
        {
            // wolf turn animation takes a while to complete; we don't want the player doing anything (vomiting, resting, peeing) while the wolf is mid-way through turning


            if ((Input.GetButtonDown("Rest") || (!PlayerRest.IsInLayDownState && VCButtonBase.GetInstance("rest") && VCButtonBase.GetInstance("rest").PressEndedThisFrame)) && PlayerRest.RestEnabled)
            {
                wolfCamera.ToggleHeadCam(false);
                wolfCamera.ToggleScentView(false);
                // A first Rest press switches into the rest state with advancing blocked; a second
                // press while already resting calls LayDown(false) and, on iOS, swaps the rest
                // button to its sleep texture.
                if (playerState != playerRest)
                {
                    PlayerRest.canAdvance = false;
                    ChangePlayerState(playerRest);
                }
                else if (playerState == playerRest)
                {
                    playerRest.LayDown(false);
                    if (WolfWalker.singleton.UsingIOSControls())
                    {
                        if (restButtonSwap == null)
                        {
                            restButtonSwap = VCButtonBase.GetInstance("rest").gameObject.GetComponent<ButtonTextureSwapper>();
                        }

                        restButtonSwap.Swap("sleep");
                    }
                }
            }
            else if ((Input.GetButtonDown("Sleep") || (PlayerRest.IsInLayDownState && VCButtonBase.GetInstance("rest") && VCButtonBase.GetInstance("rest").PressEndedThisFrame)) && PlayerRest.RestEnabled)
            {
                if (playerState != playerRest)
                {
                    wolfCamera.ToggleHeadCam(false);
                    wolfCamera.ToggleScentView(false);
                    ChangePlayerState(playerRest);
                }
                // The LayDown argument is true when networking is off or this client is the Photon
                // master, and false on other networked clients.
                playerRest.LayDown(!GlobalState.DoNetworking || PhotonNetwork.isMasterClient);
            }
            else if (playerState == playerRest)
            {
                // Returns to the moving state once PlayerRest reports finished or cancelled,
                // restoring the button texture if it was swapped.
                if (PlayerRest.finished || PlayerRest.immediateCancel)
                {
                    ChangePlayerState(playerMoving);
                    if (restButtonSwap != null)
                    {
                        restButtonSwap.Swap("rest");
                    }
                }
            }
        }

        // The timer counts down only while the mouse keeps moving horizontally and resets on any
        // idle frame, so with the 0.1 default, mouse steering starts after about 0.1 s of
        // continuous movement unless the wolf is already moving.
        if (Input.GetAxis("Mouse X") != 0)
        {
            mouseSteeringTimer -= Time.deltaTime;
        }
        else
        {
            mouseSteeringTimer = mouseSteeringMinTime;
        }

        // Turn input is passed on only in the moving state with the camera on the wolf and no jump
        // in progress; otherwise the turn is forced to 0.
        if (playerState == playerMoving && WolfCamera.cameraTargetOnWolf && !WolfWalker.singleton.IsJumping())
        {
            float axisValue;

            if (!WolfWalker.singleton.UsingIOSControls())
            {
                axisValue = Input.GetAxis("Horizontal");

                // Keyboard wins: the mouse is read only when the horizontal axis is exactly zero,
                // e.g. Mouse X 0.6 × sensitivity 0.5 gives a turn of 0.3.
                if (CanMouseSteer() && axisValue == 0)
                {
                    axisValue = Input.GetAxis("Mouse X") * mouseSteerSensitivity;
                }
            }

            else
            {
                axisValue = joystick.AxisX;
                // Joystick values inside the dead spot are zeroed, so drift of 0.05 against a dead
                // spot of, say, 0.1 gives no turn.
                if (Mathf.Abs(axisValue) < WolfWalker.singleton.joystickDeadSpotX)
                {
                    axisValue = 0;
                }
            }

            playerMoving.SetTurnRotation(axisValue);
        }
        else
        {
            playerMoving.SetTurnRotation(0);
        }

        playerState.Execute();
    }

    public float maxRunSpeed = 12;

    public float mouseSteerSensitivity = 0.5f;

    /// <summary>
    /// Needs the quality-menu option and a locked cursor, plus either the timer elapsed or a
    /// nonzero max speed from the last SetMaxSpeed.
    /// </summary>
    public bool CanMouseSteer() => (qualityMenu.UseMouseSteering && (mouseSteeringTimer <= 0 || isMoving) && Screen.lockCursor);

    public float mouseSteeringMinTime = 0.1f;
    float mouseSteeringTimer;
    bool isMoving;

    public void SetMovable(bool movable)
    {
        playerMoving.SetMovable(movable);
    }

    public void SetMaxSpeed(float max, float gallopSpeed, float minSpeed, float maxSpeedAtHealth, float minSpeedAtHealth)
    {
        // Recorded before the null check so CanMouseSteer sees it even before the moving state
        // exists.
        isMoving = max != 0;

        if (playerMoving == null)
        {
            Debug.LogWarning("SetMaxSpeed called before base state init?");
            return;
        }
        playerMoving.SetMaxSpeed(ApplyFatigueToSpeed(true, true, max, gallopSpeed, minSpeed, maxSpeedAtHealth, minSpeedAtHealth));
    }

    public void SetKeyboardRotationSensitivity(float keyboardRotationSensitivity)
    {
        playerMoving.SetKeyboardRotationSensitivity(keyboardRotationSensitivity);
    }

    public void MasterAdvanceTimeOfDay(int to)
    {
        // OthersBuffered sends the call to every other client and keeps it in the room buffer for
        // players who join later; the local client does not receive it.
        photonView.RPC("RemoteAdvanceTimeOfDay", PhotonTargets.OthersBuffered, (object)to);
    }

    [RPC]
    public void RemoteAdvanceTimeOfDay(int to)
    {
        StartCoroutine(RemoteAdvanceTimeOfDayCoroutine(to));
    }
    /// <summary>
    /// The coroutine yields each frame until the added fade reports black, so the time change
    /// happens while the screen is dark.
    /// </summary>
    IEnumerator RemoteAdvanceTimeOfDayCoroutine(int to)
    {
        CameraFade cameraFade = Camera.main.gameObject.AddComponent<CameraFade>();
        cameraFade.fadeInDelay = 2;
        cameraFade.drawOnTopOfGUI = false;

        while (!cameraFade.black)
        {
            yield return null;
        }

        PlayerRest.AdvanceTimeOfDay(to, false);
    }

}
