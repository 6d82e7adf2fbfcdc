using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Defines Eagle behavour.
/// </summary>
/// 
public class EagleBehavour : Photon.MonoBehaviour
{

    /// <summary>
    /// The direction in which eagle can move. Set of values derived from a Transform.direction of eagle.
    /// </summary>
    private enum Directions { To = 1, From, Circle, SpiralIn, SpiralOut, Up, Down, Strafe, Run };

    /// <summary>
    /// Initial radius of eagle. While eagle stays in this area, that means it's not close to pup, so eagle moves in straight line, and while it's in start_radius - min_radius, it circles above pup.
    /// </summary>
    public float start_radius = 10;

    /// <summary>
    /// When this radius is passed, eagle cuts the circle above pup and runts after pup.
    /// </summary>
    public float min_radius = 3;

    /// <summary>
    /// If eagle is closer to player than safe_radius eagle gives up.
    /// </summary>
    public float safe_radius = 3;

    /// <summary>
    /// Wandering around radius after eagle gives up. If pup or player gets closer than wander_radius. Eagle starts to attack again.
    /// </summary>
    public float wander_radius = 15;

    /// <summary>
    /// When eagle tryes to reach pup longer that delay_kill_time, it gives up and goes back.
    /// </summary>
    public float delay_kill_time = 10;

    /// <summary>
    /// Time that the eagle spends wandering around after retreat.
    /// </summary>
    public float wander_time = 20;

    /// <summary>
    /// Flying speed of eagle. This speed is used when it flies in air.
    /// </summary>
    public float fly_speed = 2.0f;

    /// <summary>
    /// Circle around target's speed of eagle. This speed is used to spin above pup.
    /// </summary>
    public float circlePupSpeed = 1.7f;

    /// <summary>
    /// Running speed of eagle. This speed is used when it runs after pup.
    /// </summary>
    public float attackSpeed = 2.0f;

    /// <summary>
    /// Distance of eagle's disappear. It defines the distance on which eagle disappears after chasing pup away.
    /// </summary>
    public float disappearDistance = 500;

    /// <summary>
    /// Rotation speed.
    /// </summary>
    private float rotate_speed = 120;

    /// <summary>
    /// Pup catch distance. Macimal distance while eagle can reach pup and catch it.
    /// </summary>
    private float catch_radius = 1.3f;

    /// <summary>
    /// All pups found in the scene.
    /// </summary>
    protected List<Transform> pups = new List<Transform>();

    /// <summary>
    /// Working euler angles used to orient the eagle model.
    /// </summary>
    private Vector3 vector = default(Vector3);

    /// <summary>
    /// Working rotation used to orient the eagle model.
    /// </summary>
    private Quaternion quat = default(Quaternion);

    /// <summary>
    /// Hop sound of eagle.
    /// </summary>
    public AudioClip hopSound;

    /// <summary>
    /// Takeoff sound of eagle.
    /// </summary>
    public AudioClip takeOffSound;

    /// <summary>
    /// Animation player object.
    /// </summary>
    public Animation animationObject;

    /// <summary>
    /// An easle AudioSource object.
    /// </summary>
    private AudioSource oAudioSource;

    /// <summary>
    /// Eagle velocity. Velocity set for eagle after it makes a step in FixedUpdate. It's value is used to set eagles velocity on slave clients, so it can have great transparency of movements among clients.
    /// </summary>
    private Vector3 velocity = new Vector3();

    /// <summary>
    /// Pup target of eagle.
    /// </summary>
    private Transform puppy;

    /// <summary>
    /// Pup's physics instance.
    /// </summary>
    private Physiology puppyPhys;

    /// <summary>
    /// Pup's FSM instance.
    /// </summary>
    private PupFSM puppyFSM;

    /// <summary>
    /// A bool value indicating whether eagle is pointing the camera. When trial mode is enabled eagle appears when pup see it. This value is used to insure that pup will see the eagle.
    /// </summary>
    private bool posingForPredatorCamera = false;

    /// <summary>
    /// Time that is eagle is trying to reach pup.
    /// </summary>
    private float attackTime = 0.0f;

    /// <summary>
    /// Time that eagle is flying around after retreat.
    /// </summary>
    private float wanderTime = 0.0f;

    /// <summary>
    /// A boolian value that determines whether eagle catched a pup.
    /// </summary>
    private bool catched = false;

    /// <summary>
    /// A boolean value that determines whether eagle picked the pup from ground.
    /// </summary>
    private bool pickedUp  = false;

    /// <summary>
    /// A boolean value that determines whether eagle flies around after retreat.
    /// </summary>
    private bool escaped = false;

    /// <summary>
    /// A boolean value that determines whether eagle wanders around. When wander == true, eagle wanders around until pup comes in target circle on wander_radius.
    /// </summary>
    private bool wander = false;

    /// <summary>
    /// A bool value talks that determines whether eagle can fly, or pup holds him.
    /// </summary>
    private bool enableToFly = false;

    /// <summary>
    /// A puppy or a player that eagle scared off.
    /// </summary>
    private Transform chaser = null;

    /// <summary>
    /// The bool that determinse whether eagle landed.
    /// </summary>
    private bool landed = false;

    /// <summary>
    /// The delay flying time.
    /// </summary>
    private float delay_flyAwayTime = 2;


    /// <summary>
    /// Unity's component method.
    /// </summary>
    public void Awake()
    {
        // The audio source lives on its own child object so FlyAway can destroy it separately;
        // maxDistance 15 limits how far the eagle is heard.
        oAudioSource = (new GameObject().AddComponent(typeof(AudioSource)) as AudioSource);
        oAudioSource.transform.parent = transform;
        oAudioSource.transform.localPosition = Vector3.zero;
        oAudioSource.minDistance = 0;
        oAudioSource.maxDistance = 15;

        // Only the master client (or an offline game) picks a target; other clients just replay
        // the synced position and velocity.
        if (GlobalState.DoNetworking && !PhotonNetwork.isMasterClient)
        {
            return;
        }

        GameObject[] pups = GameObject.FindGameObjectsWithTag("Puppy");
        foreach (GameObject obj in pups)
        {
            this.pups.Add(obj.transform);
        }

        // With no reachable pup the eagle starts out escaped and flies off at once.
        puppy = GetClosestPup();
        if (puppy != null)
        {
            // Registers this eagle as the pup's aggressor; every give-up path later clears it with
            // SetAggressor(null, false).
            puppyFSM = DetectionRegistry.GetCreatureFSM(puppy) as PupFSM;
            puppyFSM.SetAggressor(transform, true);
            puppyPhys = puppyFSM.GetPhysiology();
        }
        else
        {
            this.escaped = true;
            MonoBehaviour.FindObjectOfType<WalkaboutState>().ResumeEasyDifficultyEagle();
        }
    }

    /// <summary>
    /// Gets the transform of closest pup to that eagle.
    /// </summary>
    /// 
    /// <returns>Closest pup's transform.</returns>
    protected Transform GetClosestPup()
    {
        Transform closestPup = null;
        Transform pup = null;
        // Pups farther than 999 units are never chosen, so a distant pup can leave the result
        // null.
        float distToclst = 999f;

        float val;
        // The loop runs to PupManager.Pups.Count but indexes the local list, so both lists are
        // expected to have the same length.
        for (int i = 0; i < PupManager.Pups.Count; i++)
        {
            pup = pups[i];
            if (pup)
            {
                val = (pup.position - this.transform.position).magnitude;
                PupFSM pupFSM = DetectionRegistry.GetCreatureFSM(pup) as PupFSM;
                // Dead pups and pups currently safe from predators are skipped.
                if (val < distToclst && pupFSM.CurrentState().StateName() != "Dead" && !PupManager.IsSafeFromPredators(pupFSM))
                {
                    closestPup = pup; distToclst = val;
                }
            }
        }

        return closestPup;
    }

    /// <summary>
    /// Gets the transform of closest player or mate to that eagle.
    /// </summary>
    /// 
    /// <returns>Closest player's or mate's transform.</returns>
    private Transform GetClosestPlayerOrMate()
    {
        // Starts at infinity so any player wins the first comparison; returns null when there are
        // no players and no mate.
        float distance = float.PositiveInfinity;
        Transform closestTarget = null;

        foreach (CreatureFSM player in NetworkController.GetPlayers())
        {
            float newDistance = Vector3.Distance(player.transform.position, this.transform.position);
            if (newDistance < distance)
            {
                distance = newDistance;
                closestTarget = player.transform;
            }
        }

        // The mate competes with players, so the mate can also be credited as the chaser.
        if (PupManager.Mate != null)
        {
            float newDistance = Vector3.Distance(PupManager.Mate.transform.position, this.transform.position);
            if (newDistance < distance)
            {
                distance = newDistance;
                closestTarget = PupManager.Mate.transform;
            }
        }

        return closestTarget;
    }

    /// <summary>
    /// Posing for predator camera method. This method is used to show predator to pup, or penalized player in trial mode, so it can learn what predator is.
    /// </summary>
    public void PoseForPredatorCamera(bool pose)
    {

        posingForPredatorCamera = pose;
    }

    /// Unity's component method.
    public void Start()
    {

    }

    /// <summary>
    /// Unity's component method.
    /// </summary>
    public void Update()
    {
        // Non-master clients extrapolate with the last received velocity between network updates.
        if (GlobalState.DoNetworking && !PhotonNetwork.isMasterClient)
        {
            this.transform.position += velocity * Time.deltaTime;
            return;
        }
        
            // The double negation is a plain truth test: no predator logic runs during a social
            // encounter.
            if (!!SocialController.IsSocialEncounterOn())
            {
                return;
            }

        // if puppy disappeared eagle fly away
        if (!puppy)
        {
            this.escaped = true;
        }
        else if (PupManager.IsSafeFromPredators(puppyFSM) && !pickedUp)
        {
            this.catched = false;
            this.escaped = true;
            if (this.chaser == null)
            {
                this.chaser = GetClosestPlayerOrMate();
            }

            puppyFSM.SetAggressor(null, false);
            if (IsReached(transform.position, GetClosestPlayerOrMate().position, wander_radius))
            {
                NotifyChaseAway();
            }
            // Clearing puppy means later frames take the escape branch only.
            this.puppy = null;
        }

        //if eagle catched a puppy or eagle failed to reach his target
        if (this.catched || this.escaped)
        {
            if (this.catched)
            {
            // pickup pup
            if (puppyFSM != null && !puppyFSM.IsBeingCarried() && !pickedUp)
            {
                puppyFSM.EaglePickup(this.transform);
                pickedUp = true;
            }
            else if(!pickedUp)
            {
                this.catched = false;
                this.escaped = true;
                if (this.chaser == null)
                {
                    this.chaser = GetClosestPlayerOrMate();
                }

                puppyFSM.SetAggressor(null, false);
                NotifyChaseAway();
                this.puppy = null;
            }

            }
            // After a catch the eagle waits delay_flyAwayTime seconds (2 by default) before taking
            // off; an escape flies off at once.
            if (this.catched && this.enableToFly || this.escaped) // fly away
            {
                FlyAway(this.transform.position, GetClosestPlayerOrMate().position);
            }
            else if (!this.enableToFly)
            {
                delay_flyAwayTime -= Time.deltaTime;
                if (delay_flyAwayTime <= 0)
                {
                    this.enableToFly = true;
                }
            }
        }
        // if eagle is wandering aroud after retreat
        else if (wander)
        {
            // For wander_time seconds the eagle spirals out from the pup, then resumes the attack
            // only if no player or mate is within wander_radius.
            if (wanderTime < wander_time)
            {
                MoveSpiralOut(this.transform.position, puppy.position, start_radius);
                wanderTime += Time.deltaTime;
            }
            else if(!IsReached(this.transform.position, GetClosestPlayerOrMate().position,  wander_radius))
            {
                wander = false;
                wanderTime = 0.0f;
            }
            else if (!pickedUp)
            {
                puppyFSM.SetAggressor(null, false);
                this.escaped = true;
                chaser = GetClosestPlayerOrMate();
                NotifyChaseAway();
                this.puppy = null;
            }
        }
        //if eagle landed
        else if (IsLanded(this.transform.position))
        {
            //if eagle see that pup is too close he gets nervous
            if (!IsReached(this.transform.position, GetClosestPlayerOrMate().position, safe_radius))
            {
                //if eagle run for less that delay_kill_time eagle runs after pup, and then eagle tryes to catch target
                if (attackTime < delay_kill_time)
                {
                    
                    attackTime += Time.deltaTime;
                    RunAround(this.puppy.position);
                }
                else if (CatchTheTarget(this.transform.position, this.puppy.position, catch_radius)) // eagles catch pup
                {
                    // Velocity is zeroed on the snap so remote clients do not extrapolate a jump.
                    SetPosition(this.puppy.position, false);
                    this.catched = true;
                }
                else // eagle stoped to follow pup moves straight after pup
                {
                    RunStraight(this.puppy.position);
                }
            }
            // eagle runs out unsafe radius
            else if (!pickedUp)
            {
                puppyFSM.SetAggressor(null, false);
                this.escaped = true; 
                chaser = GetClosestPlayerOrMate();
                NotifyChaseAway();
                this.puppy = null;
            }
        }
        //if eagle flying
        else
        {
            //if eagle see that pup is safe
            if (!IsReached(this.transform.position, GetClosestPlayerOrMate().position, wander_radius))
            {
                //if eagle is in attack area eagle flies above pup
                if (IsInAttackArea(this.transform, this.puppy))
                {
                    //eagle goes spirally down to pup if it's far from pup
                    if (IsReached(transform.position, this.puppy.position, start_radius))
                    {
                        MoveSpiralIn(puppy.position);
                    }
                    else
                    {
                        MoveCircleDown(puppy.position);
                    }
                }
                else // eagle moves in straight line to pup
                {
                    MoveStraight(this.puppy.position);
                }
            }
            else
            {
                wander = true;
            }
        }
    }

    /// <summary>
    /// Catches the target by eagle.
    /// </summary>
    /// 
    /// <returns>Is target catched.</returns>
    private bool CatchTheTarget(Vector3 p_this, Vector3 p_target, float p_catch_distance)
    {
        if ((p_this - p_target).magnitude <= p_catch_distance)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Determines whether target is in attack area above target.
    /// </summary>
    /// 
    /// <returns>Is target in attack area.</returns>
    private bool IsInAttackArea(Transform p_this, Transform p_target)
    {
        float x = p_this.position.x - p_target.position.x;
        float z = p_this.position.z - p_target.position.z;

        float distance = Mathf.Sqrt(x * x + z * z);
        if (distance <= start_radius)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Determines whether this is reached target withing a distance.
    /// </summary>
    /// 
    /// <returns>Is target reached.</returns>
    private bool IsReached(Vector3 p_this, Vector3 p_target, float p_distance)
    {
        if ((p_this - p_target).magnitude <= p_distance)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Spirals to target in.
    /// </summary>
    private void MoveSpiralIn(Vector3 p_target)
    {
        // The model child is yawed 90 degrees against the root because movement runs along the
        // root's local -X axis.
        vector = this.transform.rotation.eulerAngles;
        vector.y -= 90;
        quat.eulerAngles = vector;
        this.transform.FindChild("eagle_final").rotation = quat;
        AnimateGlide();
        // Spiraling in flies at 1.6 times fly_speed, e.g. 3.2 with the default 2.0.
        Fly(p_target, Directions.SpiralIn, rotate_speed, fly_speed + 0.6f*fly_speed, Directions.Down);
    }

    /// <summary>
    /// Moves staright to target
    /// </summary>
    private void MoveStraight(Vector3 p_target)
    {
        vector = this.transform.rotation.eulerAngles;
        vector.y -= 90;
        quat.eulerAngles = vector;
        this.transform.FindChild("eagle_final").rotation = quat;
        AnimateGlide();
        Fly(p_target, Directions.To, rotate_speed, fly_speed);
    }

    /// <summary>
    /// moves spirally out from target away.
    /// </summary>
    private void MoveSpiralOut(Vector3 p_this, Vector3 p_target, float p_max_radius)
    {
        vector = this.transform.rotation.eulerAngles;
        vector.y -= 90;
        quat.eulerAngles = vector;
        this.transform.FindChild("eagle_final").rotation = quat;
        AnimateTakeoff();
        if((p_this - p_target).magnitude < p_max_radius)
        {
            Fly(p_target, Directions.SpiralOut, rotate_speed, fly_speed, Directions.Up);
        }
        else
        {
            Fly(p_target, Directions.Circle, rotate_speed, fly_speed, Directions.Up);
        }
    }

    /// <summary>
    /// Moves circle around target and down to target.
    /// </summary>
    private void MoveCircleDown(Vector3 p_target)
    {
        vector = this.transform.rotation.eulerAngles;
        vector.y -= 90;
        quat.eulerAngles = vector;
        this.transform.FindChild("eagle_final").rotation = quat;
        AnimateGlide();
        Fly(p_target, Directions.Circle, rotate_speed, fly_speed, Directions.Down);
    }

    /// <summary>
    /// Runs around target.
    /// </summary>
    private void RunAround(Vector3 p_target)
    {
        // While hopping around the pup the model keeps the root's rotation, without the 90 degree
        // offset.
        this.transform.FindChild("eagle_final").rotation = this.transform.rotation;
        AnimateHop();
        Fly(p_target, Directions.Strafe, rotate_speed, circlePupSpeed, Directions.Run);
    }

    /// <summary>
    /// Fast running staright to target.
    /// </summary>
    private void RunStraight(Vector3 p_target)
    {
        vector = this.transform.rotation.eulerAngles;
        vector.y -= 90;
        quat.eulerAngles = vector;
        this.transform.FindChild("eagle_final").rotation = quat;
        AnimateHop();
        Fly(p_target, Directions.To, rotate_speed, attackSpeed, Directions.Run);
    }

    /// <summary>
    /// Flies away from target.
    /// </summary>
    private void FlyAway(Vector3 p_this, Vector3 p_danger)
    {
        vector = this.transform.rotation.eulerAngles;
        vector.y -= 90;
        quat.eulerAngles = vector;
        this.transform.FindChild("eagle_final").rotation = quat;

        AnimateTakeoff();

        // Once the eagle is disappearDistance from the danger it removes itself, updates mission
        // state, and scores a defeat only when it carries no pup.
        if ((p_this - p_danger).magnitude >= disappearDistance)
        {
            if (oAudioSource != null)
            {
                Destroy(oAudioSource.gameObject);
            }

            MissionFSM.Walkabout.PickupInProgress = false;
            MissionFSM.Walkabout.EagleExists = false;
            if (!this.catched)
            {
                MissionFSM.main.RegisterEvent(MissionEvent.PupKillerDefeatedInTime);
            }
            if (GlobalState.DoNetworking)
            {
                PhotonNetwork.Destroy(this.gameObject);
            }
            else
            {
                Destroy(gameObject);
            }

            // This check follows the Destroy call; Unity destroys objects at the end of the frame,
            // so the code still runs.
            if (puppy != null)
            {
                puppyFSM.SendMessage("EagleDeath");
            }

           
        }

        // Fly still runs in the frame of destruction.
        Fly(p_danger, Directions.From, rotate_speed, fly_speed, Directions.Up);
    }

    /// <summary>
    /// Determines whether this is landed.
    /// </summary>
    /// 
    /// <returns>If this is landed.</returns>
    private bool IsLanded(Vector3 p_this)
    {
        // Landing is latched: once the eagle touches the ground it counts as landed for the rest
        // of its life.
        if (!landed)
        {
            if (p_this.y <= SpawnUtils.GroundPosition(p_this).y)
            {
                landed = true;
                return true;
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// Fullfil the given parameters to fly to target.
    /// </summary>
    private void Fly(Vector3 p_target, Directions? p_direction, float p_rotate_speed, float p_speed, Directions? p_vertival_direction = null)
    {
        Vector3 direction = new Vector3();
        Rotate(p_direction, p_target, p_rotate_speed);

        // direction
        if (p_direction.HasValue)
        {
            switch (p_direction)
            {
                case Directions.From:
                    direction = new Vector3(-1, 0, 0);
                    break;
                case Directions.To:
                    direction = new Vector3(-1, 0, 0);
                    break;
                case Directions.Circle:
                    direction = new Vector3(-1, 0, 0);
                    break;
                case Directions.SpiralIn:
                    direction = new Vector3(-1, 0, 0.2f);
                    break;
                case Directions.SpiralOut:
                    direction = new Vector3(-1, 0, -0.2f);
                    break;
                case Directions.Strafe:
                    // Beyond min_radius the strafe also drifts sideways, which circles the pup;
                    // inside it the eagle heads straight.
                    if ((transform.position - puppy.position).magnitude <= min_radius)
                    {
                        direction = new Vector3(-1, 0, 0);
                    }
                    else
                    {
                        direction = new Vector3(-1, 0, 0.5f);
                    }
                    break;
                default:
                    direction = new Vector3(-1, 0, 0);
                    break;
            }
        }
        else
        {
            direction = new Vector3(-1, 0, 0);
        }

        
        // Local -X becomes the world direction and is scaled per frame, e.g. speed 2 at 0.02 s
        // moves 0.04 units.
        direction = this.transform.TransformDirection(direction);
        direction = direction * p_speed * Time.deltaTime;

        Vector3 oldDynamicGroundHeight = new Vector3(0, 0, 0);
        Vector3 dynamicGroundOffset = new Vector3(0, 0, 0);

        // target position
        Vector3 position = this.transform.position;
        // asseting vertival movements
        if (p_vertival_direction.HasValue)
        {
            switch (p_vertival_direction)
            {
                // if eagle  flies
                case Directions.Up:
                    // Climbing runs at twice the horizontal speed, descending at equal speed.
                    direction.y += Time.deltaTime * p_speed * 2;
                    break;
                case Directions.Down:
                    direction.y -= Time.deltaTime * p_speed;
                    break;
                // if eagle runs
                case Directions.Run:
                    // Running snaps the start point to ground height so the eagle stays on
                    // terrain.
                    dynamicGroundOffset = position;
                    dynamicGroundOffset.y = SpawnUtils.GroundPosition(position).y;
                    position = dynamicGroundOffset;
                    break;
            }
        }
        else
        {
            oldDynamicGroundHeight = position;
        }

        position = position + direction;

        // Without a vertical mode, the eagle keeps its height relative to the terrain by adding
        // the ground height change between the old and new points.
        if (!p_vertival_direction.HasValue && !landed)
        {
            float dynamicHeight = SpawnUtils.GroundPosition(position).y - SpawnUtils.GroundPosition(oldDynamicGroundHeight).y;
            dynamicGroundOffset = position;
            dynamicGroundOffset.y += dynamicHeight;
            position = dynamicGroundOffset;
        }

        // setting target position
        SetPosition(position, true);

    }
    
    /// <summary>
    /// Rotates heading of eagle marker to target.
    /// </summary>
    /// 
    /// <returns>Horizontal angle, according to vertical, in degrees.</returns>
    private float Rotate(Directions? direction, Vector3 target, float p_rotateSpeed)
    {
        Vector3 targetDir = this.transform.InverseTransformPoint(target);
        float direct = 0;

        // angle between current marker direction and target vector.
        if (direction.HasValue)
        {
            switch (direction)
            {
                // these directions need to have asymptot in 90 degrees
                case Directions.Circle:
                    // Atan2 gives a full signed bearing to the target, so circling modes keep
                    // turning toward it.
                    direct = Mathf.Atan2(targetDir.x, targetDir.z) * Mathf.Rad2Deg;
                    break;
                case Directions.SpiralIn:
                    direct = Mathf.Atan2(targetDir.x, targetDir.z) * Mathf.Rad2Deg;
                    break;
                case Directions.SpiralOut:
                    direct = Mathf.Atan2(targetDir.x, targetDir.z) * Mathf.Rad2Deg;
                    break;
                case Directions.Strafe:
                    direct = Mathf.Atan2(targetDir.x, targetDir.z) * Mathf.Rad2Deg;
                    break;
                // these directions are direct
                case Directions.To:
                    // Atan of the local z alone tends to ±90 degrees, steering until the target
                    // lies on the local X axis.
                    direct = Mathf.Atan(targetDir.z) * Mathf.Rad2Deg;
                    break;
                case Directions.From:
                    direct = -Mathf.Atan(targetDir.z) * Mathf.Rad2Deg;
                    break;
                default:
                    direct = Mathf.Atan(targetDir.z) * Mathf.Rad2Deg;
                    break;
            }

        }
        else
        {
            direct = Mathf.Atan(targetDir.z) * Mathf.Rad2Deg;
        }

        // cropping it by dynamick speed
        float maxDegreesDelta = p_rotateSpeed * Time.deltaTime;
        // The turn is capped at rotate_speed per second, e.g. 120 at 0.02 s gives at most 2.4
        // degrees.
        float croppedRotateAngle = Mathf.Clamp(direct, -maxDegreesDelta, maxDegreesDelta);

        // rotating marker
        if (p_rotateSpeed != 0)
        {
            RotateAroundY(croppedRotateAngle);
        }
        else
        {
            RotateAroundY(direct);
        }

        // return horizontal angle for eagle to understand whether it is by horisontal raltive to target or not
        return direct;
    }

    /// <summary>
    /// Sets the eagle position.
    /// </summary>
    private void SetPosition(Vector3 newPosition, bool calculateVelocity)
    {
        // This velocity is sent to remote clients; a zero delta time would divide by zero.
        this.velocity = calculateVelocity ? (newPosition - this.transform.position) / Time.deltaTime : Vector3.zero;

        this.transform.position = newPosition;
    }

    /// <summary>
    /// Rotates the angle around y.
    /// </summary>
    private void RotateAroundY(float angle)
    {
        transform.Rotate(0, angle, 0);
    }

    /// <summary>
    /// Determines what to send/receive from a network stream.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            // The read order below must match this write order exactly.
            stream.SendNext(this.transform.position);
            stream.SendNext(this.velocity);
            stream.SendNext(this.transform.rotation);
            stream.SendNext(animationObject.transform.rotation);
        }
        else
        {
            this.transform.position = (Vector3)stream.ReceiveNext();
            this.velocity = (Vector3)stream.ReceiveNext();
            this.transform.rotation = (Quaternion)stream.ReceiveNext();
            this.animationObject.transform.rotation = (Quaternion)stream.ReceiveNext();
        }
    }

    /// <summary>
    /// RPC method to animate eagle take off.
    /// </summary>
    [RPC]
    public void AnimateTakeoff()
    {
        Animate("Take off", takeOffSound);
        // The master plays locally and then forwards to others; the received call is not forwarded
        // again because receivers are not master.
        if (GlobalState.DoNetworking && PhotonNetwork.isMasterClient)
        {
            photonView.RPC("AnimateTakeoff", PhotonTargets.Others);
        }
    }

    /// <summary>
    /// RPC method to animate eagle glide.
    /// </summary>
    [RPC]
    public void AnimateGlide()
    {
        Animate("Glide", null);
        if (GlobalState.DoNetworking && PhotonNetwork.isMasterClient)
        {
            photonView.RPC("AnimateGlide", PhotonTargets.Others);
        }
    }

    /// <summary>
    /// RPC method to animate eagle hop.
    /// </summary>
    [RPC]
    public void AnimateHop()
    {
        Animate("Hop", hopSound);
        if (GlobalState.DoNetworking && PhotonNetwork.isMasterClient)
        {
            photonView.RPC("AnimateHop", PhotonTargets.Others);
        }
    }

    /// <summary>
    /// Animates eagle with the specified clip and sound.
    /// </summary>
    /// 
    /// <param name="animationName"> Animation clip.</param>
    /// <param name="sound"> An AudioClip object containing sound.</param>
    private void Animate(string animationName, AudioClip sound)
    {
        if (!animationObject.IsPlaying(animationName))
        {
            animationObject.Play(animationName);
        }
        // The clip is replaced every call, but a sound already playing is not restarted.
        oAudioSource.clip = sound;

        if (!oAudioSource.isPlaying)
        {
            oAudioSource.Play();
        }
    }

    /// <summary>
    /// Notifies that an eagle chased away the player.
    /// </summary>
    private void NotifyChaseAway()
    {
        // Delayed 2 seconds so the popup is not dropped by the popup system.
        Invoke("NotifyChaseAwayDelayed", 2);
    }

    /// <summary>
    /// Notifies that an eagle chased away the player with a little delay to prevent the new popup being dropped by popup handling system in case of target pup is closer to predator.
    /// </summary>
    private void NotifyChaseAwayDelayed()
    {
        if (GlobalState.DoNetworking && PhotonNetwork.isMasterClient)
        {
            // Networked games send the chaser's owner id to all clients; offline, only a local
            // chaser gets the popup.
            photonView.RPC("RemoteNotifyChaseAway", PhotonTargets.All, new object[] { DetectionRegistry.GetCreatureFSM(chaser).photonView.ownerId });
        }
        else if (chaser == NetworkController.GetLocalPlayer().transform)
        {
            PopupInfo.NotifyWithDelay("You've chased that eagle away!", 2f, 3, true);
            MissionFSM.main.RegisterEvent(MissionEvent.EagleChased);
        }
    }

    /// <summary>
    /// RPC method to notify other players that an eagle chased away the player.
    /// </summary>
    /// 
    /// <param name="attackerOwnerID"> Attacker owner ID.</param>
    [RPC]
    public void RemoteNotifyChaseAway(int attackerOwnerID)
    {
        PopupInfo.RemoteNotifyPredatorChasedAway("You've chased that eagle away!", " chased that eagle away!", attackerOwnerID);
        MissionFSM.main.RegisterEvent(MissionEvent.EagleChased);
    }

}
