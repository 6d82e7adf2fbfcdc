/*
 * Steers and drives the player's wolf each frame from a turn value and a signed maximum speed
 * pushed in by the owning control state. Enter caches the rigidbody and transform from the
 * creature mover and places a helper cursor object ahead of the wolf. Execute then picks a facing
 * and a turn speed multiplier, aims the head and cursor, and passes speed, turn rate and direction
 * to the creature mover. A lock target pulls the facing toward that transform unless the player
 * turns harder than the Cursor2D break-lock threshold. Movement or turning interrupts peeing, and
 * SetMovable(false) sends the mover zero speed and turn.
 */
using UnityEngine;

public class PlayerMoving : PlayerStateBase
{

    static float TURN_TIMER = 0.5f;
    float turnButtonTimer = TURN_TIMER;




    BoidDefaults boidDefaults;
    GameObject cursor;
    Cursor2D cursor2D;
    Rigidbody rigidbody;
    Transform transform; // for wolf

    float rotation = 0;

    public float neutralSteeringSnap = 0.15f;
    public float steeringStandSnapMultiplier = 25f;
    float keyboardRotationSensitivity = 150f;
    Quaternion facing;
    Transform lockTarget;
    float turnSpeedMultiplier;
    float snapSteering;
    bool deferTurnAngle;
    float resumeNormalTurnSpeedTimer;

    bool turnSpeedModulated;

    bool movable = true;

    /// <summary>
    /// Each call creates a new cursor object 10 units ahead of the wolf; BoidDefaults and Cursor2D
    /// are looked up only the first time.
    /// </summary>
    public override void Enter()
    {
        if (boidDefaults == null)
        {
            boidDefaults = BoidDefaults.Main;
        }
        rigidbody = creatureMover.rigidbody;
        transform = rigidbody.transform;

        cursor = new GameObject();
        cursor.transform.position = transform.position + transform.TransformDirection(Vector3.forward) * 10;

        if (cursor2D == null)
        {
            cursor2D = Object.FindObjectOfType<Cursor2D>();
        }

        facing = transform.rotation;

    }

    float maxSpeedForState;
    public override void Execute()
    {
        // when the player has a lock they will always face the target (and release it etc)
        // so don't clutter up these calculations because they're based on user direction
        // and the player is getting direction from the target... anythng we do here
        // will cause conflicts elsewhere...

        float rotation = this.rotation;
        float maxBreakLockTurnSpeed;
        if (WolfWalker.singleton.UsingIOSControls())
        {
            maxBreakLockTurnSpeed = cursor2D.breakLockTurnSpeedMobile;
        }
        else
        {
            maxBreakLockTurnSpeed = cursor2D.breakLockTurnSpeedStandalone;
        }

        if (rotation == 0)
        {
            turnButtonTimer = TURN_TIMER;
            if (rigidbody.velocity.magnitude == 0f)
            {
                snapSteering = steeringStandSnapMultiplier * neutralSteeringSnap;
            }
            else
            {
                snapSteering = neutralSteeringSnap;
            }

            if (lockTarget != null)
            {
                if (rigidbody.velocity.sqrMagnitude > 80f)
                {
                    facing = Quaternion.LookRotation(lockTarget.position - transform.position);
                }
                else
                {
                    facing = transform.rotation;
                }
            }
            else
            {
                facing = transform.rotation;
            }
        }
        else
        {
            if (WolfWalker.singleton.isTurningWithInput())
            {
                turnButtonTimer -= Time.deltaTime;
            }
            else
            {
                turnButtonTimer = TURN_TIMER;
            }


            if (Quaternion.Angle(transform.rotation, facing) < 110)
            {
                facing = ((Quaternion.Euler(0, rotation > 0 ? 90 : -90, 0) * transform.rotation));
            }

        }


        // On mobile the turn speed is the joystick magnitude; otherwise it ramps from the last
        // multiplier, e.g. 0 + 150 × 0.016 s = 2.4, clamped to 1, so the keyboard reaches full
        // speed within one frame at the default sensitivity.
        float cursorTurnSpeed;
        if (WolfWalker.singleton.UsingIOSControls())
        {
            cursorTurnSpeed = Mathf.Abs(rotation);
        }
        else
        {
            cursorTurnSpeed = Mathf.Clamp01(turnSpeedMultiplier + keyboardRotationSensitivity * Time.deltaTime);
        }
        // Sets the facing and multiplier the mover uses: a lock wins only while moving forward and
        // turning no harder than the threshold, no input faces straight ahead with no turn, and
        // otherwise the goal is 90 degrees to the requested side.
        if (Mathf.Abs(rotation) <= maxBreakLockTurnSpeed && lockTarget != null && maxSpeedForState > 0)
        {
            facing = (Quaternion.LookRotation(lockTarget.position - transform.position));
            turnSpeedMultiplier = 1f;
        }
        else if (rotation == 0)
        {
            facing = transform.rotation;
            turnSpeedMultiplier = 0;
        }
        else if (rotation > 0)
        {
            facing = ((Quaternion.Euler(0, 90, 0) * transform.rotation));
            turnSpeedMultiplier = cursorTurnSpeed;
        }
        else
        {
            facing = ((Quaternion.Euler(0, -90, 0) * transform.rotation));
            turnSpeedMultiplier = cursorTurnSpeed;
        }
        if (maxSpeedForState == 0 && rotation != 0)
        {
            //turning in place
            creatureAnimator.ResetHeadTurn();
        }
        else
        {
            // Head turn is the facing offset in quarter-turns, signed by the input and scaled by
            // the multiplier; a 90 degree right goal at multiplier 1 gives 1.
            creatureAnimator.SetHeadTurnAmount(Quaternion.Angle(facing, transform.rotation) / 90 * Mathf.Sign(rotation) * turnSpeedMultiplier);
        }

        // The cursor sits on the lock target if there is one, else 10 units along the facing.
        cursor.transform.position = lockTarget == null ? transform.position + (facing * Vector3.forward * 10) : lockTarget.position;

        float turnAmount = WolfWalker.singleton.UsingIOSControls() ? playerControlState.MobileRotationSpeed : creatureMover.defaultRotationSpeed;

        if (wolfFSM.isPeeing)
        {
            // Any movement or nonzero turn rate cuts peeing short. The turn rate is the configured
            // turnAmount scaled by the current turn speed multiplier.
            if (maxSpeedForState != 0 || turnAmount * turnSpeedMultiplier != 0)
            {
                wolfFSM.InterruptPeeing();
            }
        }

        // A negative max speed means reversing: the mover gets its magnitude, the reverse flag and
        // the facing's backward vector.
        if (movable)
        {
            creatureMover.ExecuteUpdate(Mathf.Abs(maxSpeedForState), turnAmount * turnSpeedMultiplier, maxSpeedForState < 0, null, facing * (maxSpeedForState >= 0 ? Vector3.forward : Vector3.back), boidDefaults.playerMoveInDirection);
        }
        else
        {
            creatureMover.ExecuteUpdate(0, 0, false, null, Vector3.zero, boidDefaults.playerMoveInDirection);
        }

    }
    public override void Exit()
    {
    }

    public void SetLock(Transform targ)
    {
        lockTarget = targ;
    }
    public void SetTurnRotation(float rot)
    {
        rotation = rot;
    }
    public void SetMovable(bool movable)
    {
        this.movable = movable;
    }
    public void SetMaxSpeed(float max)
    {
        maxSpeedForState = max;
    }
    public void ReleaseLock()
    {
        lockTarget = null;
    }

    public void SetKeyboardRotationSensitivity(float sensitivity)
    {
        keyboardRotationSensitivity = sensitivity;
    }

    public Transform GetLockTarget()
    {
        return lockTarget;
    }

    public bool HasLock()
    {
        return lockTarget != null;
    }
}
