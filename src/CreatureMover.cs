/*
 * Drives a creature's steering, movement and ground placement. AI code calls MoveTowards,
 * RotateTowards or ExecuteUpdate each frame. These pick speed and rotation limits, ask the Boid
 * for a direction at random intervals and add a random wander angle. MoveInDesiredDirection then
 * turns the transform and sets the rigidbody velocity, while on networked non-master clients
 * Update replays it from values given to Deserialize. LateUpdate snaps the body onto ground or
 * water and tilts it to the ground normal. It also decides wading, swimming and drowning, lays
 * snow footprints, and measures the slope that the next ExecuteUpdate uses to scale speed.
 */
using UnityEngine;
using System.Collections.Generic;

public class CreatureMover : Photon.MonoBehaviour
{
	public float defaultMaxSpeed;
	public float defaultRotationSpeed;
	public float defaultRequiredFacingAngle;
	public float minTimeBetweenBoidRuns;
	public float maxTimeBetweenBoidRuns;
	public float maxMovementErrorAngle;
	public float minMovementErrorDuration;
	public float maxMovementErrorDuration;
	/// <summary>
	/// Degrees between the current facing and a new boid direction above which the creature stops
	/// and turns in place instead of turning while walking; see DetermineDesiredDirection.
	/// </summary>
	public float maxAngleForMovingTurn = 45f;
	public float turnInPlaceRotationSpeedMultiplier = 1f;
	/// <summary>
	/// A new boid direction within this many degrees of the last accepted one keeps normal moving
	/// turns even when the facing is off by more than maxAngleForMovingTurn, so an ongoing wide
	/// turn is not interrupted by a stop.
	/// </summary>
	public float maxAngleToConsiderDirectionToNotHaveChanged = 5f;
	public float speedMultiplierAt90DegreeSlope;
	public bool constrainToGround;
	public bool alignSidewaysWithGround;
	public float alignSidewaysShiftDuration;
	private bool isOnAsphalt;
	public bool canSwim = true;
	public float swimmingSpeed;
	public float swimmingHeightOffset;
	public float wadingHeightOffset = -0.05f;
	/// <summary>
	/// Number of FixedUpdate steps the creature still counts as touching water after the last
	/// OnTriggerStay raycast hit the surface.
	/// </summary>
	public int waterTouchingBufferFrames = 5;
	public float drowningStartDepth;
	public float drowningEndDepth;
	public float outOfWaterHelpPerSecond;
	/// <summary>
	/// Nose-up pitch in degrees for each unit of outOfWaterHelp, applied while swimming in
	/// LateUpdate.
	/// </summary>
	public float outOfWaterHelpAnglesPerMeter = 45f;
	public float snowSpeedMultiplier = 1f;
	public float snowSinkingDepth;
	public Transform snowSinkingPart;
	public float maxSlope = 60f;
	public Transform rearEnd;
	public bool leaveFootprints = true;
	public float distanceBetweenFootprintPairs;

	private const string waterLayerName = "Water2";
	private const string scapeLayerName = "Scape";

	private BoidDefaults boidDefaults;
	private LandscapeQualityManager landscapeQualityManager;
	private Boid boid;
	private Physiology physiology;
	private CreatureFSM creatureFSM;
	private bool suspended;
	private bool lateUpdateSuspended;
	private float speed;
	private float runBoidTimer;
	private float signedAngularSpeed;
	private float rotationSpeed;
	private Vector3 desiredDirection;
	private Vector3 previousDesiredDirectionWithoutObstacleAvoidance;
	private float errorAngle;
    private float errorTimer;
    private float slope;
    private Vector3 lastLateUpdatePosition;
    /// <summary>
    /// Starts true so the first LateUpdate places the creature on the ground even if it never
    /// moves.
    /// </summary>
    private bool hasMovedSinceLateUpdate = true;
    private bool inWater;
    private bool swimming;
    /// <summary>
    /// Extra height, growing over time, added to the swimming surface while a swimming creature
    /// touches Scape-layer colliders, lifting it toward the shore.
    /// </summary>
    private float outOfWaterHelp;
    private Vector3 snowSinkingPartOriginalPosition;
    private bool walkingBackwards;
	private float alignSidewaysWithGroundRatio;
    private int waterTouchingFrameCounter;
    private float waterSurfaceHeight;
    /// <summary>
    /// Colliders currently in contact, added on collision enter and removed on exit; destroyed
    /// entries turn null and are pruned by the loops that read the list.
    /// </summary>
    private List<Collider> collidersTouched;
    private Vector3 lastFootprintPosition;
    private bool skippedLastLeftFootprint;
    private bool forceDrowning;
    private bool drowningLocked;

	public void Awake()
	{
		boidDefaults = BoidDefaults.Main;
		landscapeQualityManager = LandscapeQualityManager.Main;
		boid = GetComponent<Boid>();
		physiology = GetComponent<Physiology>();
		creatureFSM = GetComponent<CreatureFSM>();

		collidersTouched = new List<Collider>();
		errorTimer = 0f;

		// The rest position is stored so Update can offset the part downward by the snow depth
		// each frame without accumulating drift.
		if (snowSinkingPart != null)
			snowSinkingPartOriginalPosition = snowSinkingPart.localPosition;
	}
    
    public bool MoveTowards(Transform target, float arrivalDistance, bool slowDown, bool requireFacing, bool acceptCollisionAsArrival)
    {
        return MoveTowards(defaultMaxSpeed, defaultRotationSpeed, target, arrivalDistance, slowDown, requireFacing, acceptCollisionAsArrival);
    }
    
    public bool MoveTowards(float maxSpeed, Transform target, float arrivalDistance, bool slowDown, bool requireFacing, bool acceptCollisionAsArrival)
    {
        return MoveTowards(maxSpeed, defaultRotationSpeed, target, arrivalDistance, slowDown, requireFacing, acceptCollisionAsArrival);
    }

    public bool MoveTowards(float maxSpeed, float maxRotationSpeed, Transform target, float arrivalDistance, bool slowDown, bool requireFacing, bool acceptCollisionAsArrival)
    {
        return MoveTowards(maxSpeed, maxRotationSpeed, target, arrivalDistance, slowDown, requireFacing, acceptCollisionAsArrival, boidDefaults.moveTowards);
    }

    /// <summary>
    /// Returns true once the creature is within arrivalDistance or touching the target and, when
    /// requireFacing is set, faces within defaultRequiredFacingAngle. Distance and angle are flat,
    /// so height differences are ignored. Until then it keeps steering on each call; once in range
    /// it only rotates, then stays still.
    /// </summary>
    public bool MoveTowards(float maxSpeed, float maxRotationSpeed, Transform target, float arrivalDistance, bool slowDown, bool requireFacing, bool acceptCollisionAsArrival, SteeringParameters steeringParameters)
    {
        bool reachedArrivalDistance = false;
        bool reachedFacingAngle = false;
        float distanceToTarget = HelperFunctions.FlatDistance(transform.position, target.position);
        float angleToTarget = HelperFunctions.FlatAngle(transform.forward, target.position - transform.position);

        if (distanceToTarget <= arrivalDistance)
            reachedArrivalDistance = true;
        if (angleToTarget <= defaultRequiredFacingAngle)
            reachedFacingAngle = true;

        // Speed scales with the distance left past arrivalDistance over
        // moveTowardsSlowDownDistance, never below moveTowardsMinSpeed nor above maxSpeed. Example
        // with maxSpeed 4, minimum 1, slow-down 5, arrival 2: at distance 4.5 the ratio 0.5 gives
        // 2; at 2.5 the ratio 0.1 gives 0.4, which is raised to 1.
        if (slowDown) //slow down when target is nearer than arrivalDistance + boidDefaults.slowDownDistance
            maxSpeed = Mathf.Max(Mathf.Min(maxSpeed, boidDefaults.moveTowardsMinSpeed), Mathf.Min(maxSpeed, maxSpeed * ((distanceToTarget - arrivalDistance) / boidDefaults.moveTowardsSlowDownDistance)));

        if (acceptCollisionAsArrival)
        {
            for (int i = 0; i < collidersTouched.Count; i++)
            {
                Collider collider = collidersTouched[i];
                // Destroyed colliders compare equal to null; removing them and stepping i back
                // keeps the following entry from being skipped.
                if (collider == null)
                {
                    collidersTouched.RemoveAt(i);
                    i--;
                    continue;
                }
                
                // Touching any collider under the same root as the target counts as both arrived
                // and facing, so the creature stops even while its centre is still far away.
                if (collider.transform.root == target.root)
                {
                    reachedArrivalDistance = true;
                    reachedFacingAngle = true;
                }
            }
        }

        if (!reachedArrivalDistance)
            ExecuteUpdate(maxSpeed, maxRotationSpeed, false, target, Vector3.zero, steeringParameters);
        else if (requireFacing && !reachedFacingAngle)
            ExecuteUpdate(0f, maxRotationSpeed, false, target, Vector3.zero, boidDefaults.rotateTowards);
        else
            ExecuteUpdate(0f, 0f, false, null, Vector3.zero, boidDefaults.stayStill);

        return reachedArrivalDistance && (!requireFacing || reachedFacingAngle);
    }

    public bool RotateTowards(Transform target, bool acceptCollisionAsArrival)
    {
        return RotateTowards(defaultRotationSpeed, target, acceptCollisionAsArrival);
    }

    public bool RotateTowards(float maxRotationSpeed, Transform target, bool acceptCollisionAsArrival)
    {
        // An infinite arrival distance means the creature never walks; it only turns until facing
        // within defaultRequiredFacingAngle, and the zero max speed also disables the
        // turn-in-place rotation multiplier.
        return MoveTowards(0f, maxRotationSpeed, target, Mathf.Infinity, false, true, acceptCollisionAsArrival, boidDefaults.rotateTowards);
    }

    public void ExecuteUpdate(bool walkBackwards, Transform objectOfInterest, Vector3 directionOfInterest, SteeringParameters steeringParameters)
    {
        ExecuteUpdate(defaultMaxSpeed, defaultRotationSpeed, walkBackwards, objectOfInterest, directionOfInterest, steeringParameters);
    }

    public void ExecuteUpdate(float maxSpeed, bool walkBackwards, Transform objectOfInterest, Vector3 directionOfInterest, SteeringParameters steeringParameters)
    {
        ExecuteUpdate(maxSpeed, defaultRotationSpeed, walkBackwards, objectOfInterest, directionOfInterest, steeringParameters);
    }

    public void ExecuteUpdate(float maxSpeed, float maxRotationSpeed, bool walkBackwards, Transform objectOfInterest, Vector3 directionOfInterest, SteeringParameters steeringParameters)
    {
        ExecuteUpdate(maxSpeed, maxRotationSpeed, walkBackwards, true, objectOfInterest, directionOfInterest, steeringParameters);
    }

    /// <summary>
    /// Core per-frame steering entry. speed and rotationSpeed are recomputed from the arguments on
    /// every call, then cut by suspension, slope, swimming, drowning and snow before the creature
    /// is moved.
    /// </summary>
    public void ExecuteUpdate(float maxSpeed, float maxRotationSpeed, bool walkBackwards, bool canTurnInPlace, Transform objectOfInterest, Vector3 directionOfInterest, SteeringParameters steeringParameters)
    {
        signedAngularSpeed = 0f;
        speed = maxSpeed;
        rotationSpeed = maxRotationSpeed;
        if (suspended) //drowning or other executive function
            speed = 0f;

        walkingBackwards = walkBackwards;

        #region modify speed and rotation speed
        // slope comes from the previous LateUpdate. Mathf.Lerp clamps its factor, so a downhill
        // (negative) slope leaves speed unchanged. Example: slope 30 with
        // speedMultiplierAt90DegreeSlope 0.4 gives Lerp(1, 0.4, 0.33) = 0.8.
        if (slope < 60f) //slightly slow down over steeper ground
            speed *= Mathf.Lerp(1f, speedMultiplierAt90DegreeSlope, slope / 90f);
        else //too steep to walk
            speed = 0f;

        // Swimming replaces the land speed instead of scaling it, but a zero speed stays zero so a
        // stopped creature does not start swimming.
        if (swimming && speed != 0f)
            speed = swimmingSpeed;

        if (physiology.IsDrowning())
            speed = 0f;

        if (landscapeQualityManager.IsTerrainSnowy() && !swimming) //we get bogged down in snow increadibly fast
            speed *= snowSpeedMultiplier;
        #endregion

        // The boid runs at random intervals rather than every frame; between runs desiredDirection
        // keeps the last result.
        runBoidTimer -= Time.deltaTime;
        if (runBoidTimer <= 0f)
        {
            // maxSpeed > 0, not the reduced speed, decides whether turning in place speeds up
            // rotation, so pure rotation requests keep their given rate.
            DetermineDesiredDirection(walkBackwards, canTurnInPlace, objectOfInterest, directionOfInterest, maxSpeed > 0f, steeringParameters);
            runBoidTimer = Random.Range(minTimeBetweenBoidRuns, maxTimeBetweenBoidRuns);
        }

        errorTimer -= Time.deltaTime;
        if (errorTimer <= 0f)
        {
            // A random heading error held for a random duration makes paths wander slightly.
            errorAngle = Random.Range(-maxMovementErrorAngle, maxMovementErrorAngle);
            errorTimer = Random.Range(minMovementErrorDuration, maxMovementErrorDuration);
        }
        
        // The error rotation is applied to the stored desiredDirection on each call, and
        // MoveInDesiredDirection then turns toward the result.
        desiredDirection = Quaternion.Euler(0f, errorAngle, 0f) * desiredDirection;

        MoveInDesiredDirection();
    }
    
    private void DetermineDesiredDirection(bool walkBackwards, bool canTurnInPlace, Transform objectOfInterest, Vector3 directionOfInterest, bool useTurnInPlaceRotationSpeedMultiplier, SteeringParameters steeringParameters)
    {
        Vector3 currentDirection = walkBackwards ? -transform.forward : transform.forward;

        Vector3 directionWithoutObstacleAvoidance;
        Vector3 directionWithObstacleAvoidance;
        boid.CalculateDirection(objectOfInterest, directionOfInterest, steeringParameters, out directionWithoutObstacleAvoidance, out directionWithObstacleAvoidance);

        // Normal turning is used when turning in place is disallowed, when the facing is within
        // maxAngleForMovingTurn, or when the raw boid direction barely differs from the last
        // accepted one. Otherwise the creature halts and turns toward the raw direction, ignoring
        // obstacle avoidance. The previous direction is not updated in that branch, so later boid
        // runs are compared with the last accepted direction.
        if (!canTurnInPlace || HelperFunctions.FlatAngle(currentDirection, directionWithoutObstacleAvoidance) <= maxAngleForMovingTurn || HelperFunctions.FlatAngle(previousDesiredDirectionWithoutObstacleAvoidance, directionWithoutObstacleAvoidance) <= maxAngleToConsiderDirectionToNotHaveChanged) //angle is good or previously was too
        {
            //normal
            desiredDirection = directionWithObstacleAvoidance;
            previousDesiredDirectionWithoutObstacleAvoidance = directionWithoutObstacleAvoidance;
        }
        else //angle is too bad and is new - turn in place
        {
            desiredDirection = directionWithoutObstacleAvoidance;

            // Zeroing speed holds the creature in place for this frame's movement while it
            // rotates.
            speed = 0f;
            if (useTurnInPlaceRotationSpeedMultiplier)
                rotationSpeed *= turnInPlaceRotationSpeedMultiplier;
        }
    }

	public void Update()
	{
		//fake clients have to continue executing this method because there is no ExecuteUpdate calls from AI on fake clients
		if (GlobalState.DoNetworking && !PhotonNetwork.isMasterClient)
		{
			// Replays the direction, speed and rotation last received through Deserialize.
			MoveInDesiredDirection();
		}

		// Runs for every instance, not just the master, so the sinking into snow is applied on all
		// clients.
		if (snowSinkingPart != null)
			snowSinkingPart.localPosition = new Vector3(snowSinkingPartOriginalPosition.x, snowSinkingPartOriginalPosition.y - GetSnowSinkingDepth(), snowSinkingPartOriginalPosition.z);
	}

	private void MoveInDesiredDirection()
	{
		Vector3 currentDirection = walkingBackwards ? -transform.forward : transform.forward;
		// Both directions are flattened into the plane of the creature's current up so turning
		// happens around its own up axis when tilted on slopes; RotateToPlane keeps their lengths.
		if (constrainToGround)
		{
			desiredDirection = RotateToPlane(desiredDirection, transform.up);
			currentDirection = RotateToPlane(currentDirection, transform.up);
		}

		// Turns at most rotationSpeed degrees per second: at 90 degrees per second and a 0.02 s
		// frame that is 1.8 degrees. The infinite magnitude step gives newDirection the length of
		// desiredDirection, which scales the velocity below.
		Vector3 newDirection = Vector3.RotateTowards(currentDirection, desiredDirection, rotationSpeed * Mathf.Deg2Rad * Time.deltaTime, Mathf.Infinity);
		if (newDirection != Vector3.zero)
			transform.rotation = Quaternion.LookRotation(walkingBackwards ? -newDirection : newDirection);

		float delta = newDirection != Vector3.zero ? HelperFunctions.FlatSignedAngle(currentDirection, newDirection) : 0f;
		// Degrees per second this frame, read by IsTurning and GetSignedAngularSpeed and by
		// FixedUpdate's movement flag.
		signedAngularSpeed = delta / Time.deltaTime;

		if (speed != 0f)
		{
			// The rigidbody is non-kinematic only while moving, so a stopped creature is not
			// pushed by physics; the switch back happens once, when speed first becomes zero.
			rigidbody.isKinematic = false;
			rigidbody.velocity = newDirection * speed;
		}
		else if (!rigidbody.isKinematic)
		{
			rigidbody.velocity = Vector3.zero;
			rigidbody.isKinematic = true;
		}
	}

	public float GetSpeed()
	{
		return speed;
	}

	public Vector3 GetDesiredDirection()
	{
		return desiredDirection;
	}

    public float GetRotationSpeed()
    {
        return rotationSpeed;
    }

	public float GetSignedAngularSpeed()
	{
		return signedAngularSpeed;
	}

	public bool IsTurning()
	{
		// More than 3 degrees per second counts as turning.
		return Mathf.Abs(signedAngularSpeed) > 3f;
	}

	public float GetSnowSinkingDepth()
	{
		if (landscapeQualityManager.IsTerrainSnowy() && snowSinkingPart != null)
			return snowSinkingDepth;
		else
			return 0f;
	}

	public void SetSuspended(bool suspended)
	{
		// Setting the flag stops the body immediately; ExecuteUpdate also keeps speed at zero for
		// as long as it stays set.
		this.suspended = suspended;
		if (suspended)
		{
			speed = 0f;
			rigidbody.isKinematic = true;
		}
	}

	public void SetLateUpdateSuspended(bool lateUpdateSuspended)
	{
		this.lateUpdateSuspended = lateUpdateSuspended;
	}

    public void OnCollisionEnter(Collision collision)
    {
        collidersTouched.Add(collision.collider);
    }

    public void OnCollisionExit(Collision collision)
    {
        // List.Remove drops a single entry, matching the single Add on enter.
        collidersTouched.Remove(collision.collider);
    }

    public void OnTriggerStay(Collider trigger)
    {
        if (trigger.gameObject.layer == LayerMask.NameToLayer(waterLayerName))
        {
            RaycastHit waterRaycastHit;
			//raycast not for a 70cm, but for ~(35m), so it will hit water respecting void
			//notice that 30f has no relation to raycast distance (35f)
            if(trigger.Raycast(new Ray(new Vector3(transform.position.x, transform.position.y + 30f, transform.position.z), Vector3.down), out waterRaycastHit, 35f))
            {
                // Refreshing the counter on each physics step keeps the creature counted as in
                // water for waterTouchingBufferFrames steps after contact ends, bridging gaps in
                // trigger reports.
                waterTouchingFrameCounter = waterTouchingBufferFrames;
                waterSurfaceHeight = waterRaycastHit.point.y;
            }
        }
    }

    public void OnTriggerEnter(Collider trigger)
    {
    }

    public void OnTriggerExit(Collider trigger)
    {
    }

    public void FixedUpdate()
    {
        if (waterTouchingFrameCounter > 0)
            waterTouchingFrameCounter--;

        // Sticky flag: any movement during a physics step keeps it set until LateUpdate clears it.
        hasMovedSinceLateUpdate = hasMovedSinceLateUpdate || speed != 0f || signedAngularSpeed != 0f;
    }

	/// <summary>
	/// Makes the next LateUpdate run its full ground and water pass even if the creature has not
	/// moved.
	/// </summary>
	public void ForceLateUpdate()
    {
        hasMovedSinceLateUpdate = true;
    }

    public void LateUpdate()
    {
        // Skips ground, water and rotation work for a creature that is idle, dry and not
        // drowning-locked; touching water keeps it running so breathing and drowning stay current.
        if (!hasMovedSinceLateUpdate && transform.position == lastLateUpdatePosition && waterTouchingFrameCounter == 0 && !drowningLocked)
            return;

        #region get ground
        float groundHeight;
        Vector3 groundNormal, groundNormalNoCollider;
        Collider groundHit;
        // Casts along the creature's own down direction, not world down.
        GroundHeightManager.GetGroundPointInfo(transform.position, -transform.up, out groundHeight, out groundNormal, out groundNormalNoCollider, out groundHit);

        isOnAsphalt = (groundHit != null && groundHit.tag == "asphalt");
        #endregion

        Vector3 adjustedPosition = transform.position;
        Quaternion adjustedRotation = transform.rotation;

        if (constrainToGround)
            adjustedPosition = new Vector3(adjustedPosition.x, groundHeight, adjustedPosition.z);

        #region check water and play animation if near water
        if (waterTouchingFrameCounter > 0)
        {
            float modifiedWaterSurfaceHeight = waterSurfaceHeight + wadingHeightOffset;
            // Wading when the surface, shifted by wadingHeightOffset, is above the position; with
            // the default -0.05 the water must be more than 0.05 above it.
            inWater = modifiedWaterSurfaceHeight > adjustedPosition.y;

            if (canSwim)
            {
                bool shouldDrownFromExhaustion = false;
                for (int i = 0; i < collidersTouched.Count; i++)
                {
                    Collider collider = collidersTouched[i];
                    if (collider == null)
                    {
                        collidersTouched.RemoveAt(i);
                        i--;
                        continue;
                    }
                
                    // Touching any Scape-layer collider while in water triggers the out-of-water
                    // help.
                    if (collider.gameObject.layer == LayerMask.NameToLayer(scapeLayerName))
                        shouldDrownFromExhaustion = true;
                }

                // Example: with outOfWaterHelpPerSecond 0.5, after two seconds the swim height is
                // raised by 1 and, at 45 degrees per meter, the body pitches 45 degrees nose up.
                // The help resets as soon as either condition ends.
                if (swimming && shouldDrownFromExhaustion)
                    outOfWaterHelp += outOfWaterHelpPerSecond * Time.deltaTime;
                else
                    outOfWaterHelp = 0f;

                float modifiedSwimmingSurfaceHeight = waterSurfaceHeight + swimmingHeightOffset + outOfWaterHelp;

                // Swims when the floating height is above the ground-snapped position, then the
                // body is lifted to that height.
                swimming = modifiedSwimmingSurfaceHeight > adjustedPosition.y;

                if (swimming)
                    adjustedPosition = new Vector3(adjustedPosition.x, modifiedSwimmingSurfaceHeight, adjustedPosition.z);
            }
            else if (!GlobalState.DoNetworking || PhotonNetwork.isMasterClient)
            {
                // Depth hysteresis: drowning starts below drowningStartDepth and, once drowning,
                // continues until above drowningEndDepth. Example: with the surface at 10 and a
                // start depth of 0.8, drowning begins below 9.2. forceDrowning and drowningLocked
                // override the depth.
                if (adjustedPosition.y < waterSurfaceHeight - (physiology.IsDrowning() ? drowningEndDepth : drowningStartDepth) || forceDrowning || drowningLocked) //cannot swim, drowning
                {
                    physiology.Drown();
                }
                else
                {
                    physiology.Breath();
                }
            }
        }
        else //not near water
        {
            inWater = false;
            swimming = false;
            // A locked drowning continues even after the creature has left the water.
            if (drowningLocked)
                physiology.Drown();
            else
                physiology.Breath();
        }
        #endregion
        
        #region lookrotation and groundnormal slope
        if (constrainToGround)
        {
            Quaternion q;
            if (swimming)
            {
                // While swimming the body stays level: the heading is flattened onto the
                // horizontal plane with world up, then pitched nose up by the out-of-water help.
                q = Quaternion.LookRotation(RotateToPlane(adjustedRotation * Vector3.forward, Vector3.up), Vector3.up);
                adjustedRotation = q;
                adjustedRotation = Quaternion.Euler(-outOfWaterHelp * outOfWaterHelpAnglesPerMeter, 0f, 0f) * adjustedRotation;
            }
            else
            {
                // On land the body's up follows the ground normal and the heading is projected
                // onto that slope.
                q = Quaternion.LookRotation(RotateToPlane(adjustedRotation * Vector3.forward, groundNormalNoCollider), groundNormalNoCollider);
                
				adjustedRotation = q;
            }

            // noSideways keeps pitch and heading but drops roll; the ratio blends between it and
            // full ground alignment.
            Quaternion noSideways = Quaternion.Euler(q.eulerAngles.x, q.eulerAngles.y, 0f);
            // The ratio moves toward 1 or 0 by deltaTime over alignSidewaysShiftDuration; with 0.5
            // s and 0.02 s frames it changes by 0.04 per frame and reaches the end in 25 frames. A
            // zero or negative duration switches instantly.
            if (alignSidewaysShiftDuration > 0f)
				alignSidewaysWithGroundRatio = Mathf.Clamp01(alignSidewaysWithGroundRatio + Time.deltaTime / (alignSidewaysWithGround ? alignSidewaysShiftDuration : -alignSidewaysShiftDuration));
            else
				alignSidewaysWithGroundRatio = alignSidewaysWithGround ? 1 : 0;
            adjustedRotation = Quaternion.Lerp(noSideways, q, alignSidewaysWithGroundRatio);

            // Pitch of the final forward in degrees, positive uphill and negative downhill, used
            // by the next ExecuteUpdate to slow the creature.
            slope = 90f - Vector3.Angle(adjustedRotation * Vector3.forward, Vector3.up);

            #region add footprint
            // A new footprint pair is laid each time the creature is farther than
            // distanceBetweenFootprintPairs from the last one.
            if (leaveFootprints && landscapeQualityManager.IsTerrainSnowy() &&
                FootPrintsControllerBase.Main != null &&
                Vector3.Distance(lastFootprintPosition, adjustedPosition) > distanceBetweenFootprintPairs)
            {
                Quaternion footprintRotation = Quaternion.LookRotation(adjustedRotation * Vector3.forward, q * Vector3.up);
                // skipFootprint can be true only if the previous pair was not skipped, so a
                // limping creature omits at most every other pair.
                bool skipFootprint = !skippedLastLeftFootprint && WolfWalker.singleton != null && WolfWalker.singleton.transform == transform && WolfWalker.singleton.IsLimpy(); // WOLF LIMP
                skippedLastLeftFootprint = skipFootprint;
                FootPrintsControllerBase.Main.AddFootPrintPair(creatureFSM.GetCreatureType(), adjustedPosition, footprintRotation, skipFootprint, false);
                lastFootprintPosition = adjustedPosition;
            }
            #endregion
        }
        #endregion

        // The whole pass writes the transform once here, then remembers the position so an unmoved
        // creature can be skipped next frame.
        transform.position = adjustedPosition;
        transform.rotation = adjustedRotation;

        hasMovedSinceLateUpdate = false;
        lastLateUpdatePosition = transform.position;
    }

	public bool IsWalkingBackwards()
	{
		return walkingBackwards;
	}

	public bool IsTouchingWater()
	{
        return waterTouchingFrameCounter > 0;
	}

    public bool IsWading()
    {
		return inWater;
    }

	public bool IsSwimming()
	{
		return swimming;
	}

	public void SetForceDrowning(bool forceDrowning)
	{
		this.forceDrowning = forceDrowning;
	}

	public void SetDrownLock(bool locked)
	{
		// Requesting a lock while not drowning has no effect.
		if (locked && physiology.IsDrowning()) //lock drowning - once committed it cannot be undone (until submerges far enough)
			drowningLocked = true;
		if (!locked) //lock released - it's no more necessary that we are deeply submerged
			drowningLocked = false;
	}

	public bool IsAlignedSidewaysWithGround()
	{
		// Exact comparison works because Clamp01 or the instant switch sets the ratio to exactly
		// 1.
		return alignSidewaysWithGroundRatio == 1f;
	}

	public bool IsOnAsphalt()
	{
		return isOnAsphalt;
	}

	public float GetAlignSidewaysWithGroundRatio()
	{
		return alignSidewaysWithGroundRatio;
	}

    private Vector3 RotateToPlane(Vector3 vectorToRotate, Vector3 planeNormal)
    {
        float magnitudeOfVectorToRotate = vectorToRotate.magnitude;
		// OrthoNormalize normalizes the normal and makes the vector a unit vector perpendicular to
		// it; multiplying back restores the original length, so only the direction changes.
		Vector3.OrthoNormalize(ref planeNormal, ref vectorToRotate);
		vectorToRotate = vectorToRotate * magnitudeOfVectorToRotate;
        return vectorToRotate;
    }

    /// <summary>
    /// Applies state received over the network so Update can move this copy with
    /// MoveInDesiredDirection; it also overwrites the constrainToGround and alignSidewaysWithGround
    /// settings.
    /// </summary>
    public void Deserialize(Vector3 desiredDirection, float speed, float rotationSpeed, float signedAngularSpeed, bool walkingBackwards, bool constrainToGround, bool alignSidewaysWithGround, float alignSidewaysWithGroundRatio)
    {
        this.desiredDirection = desiredDirection;
        this.speed = speed;
        this.rotationSpeed = rotationSpeed;
        this.signedAngularSpeed = signedAngularSpeed;
        this.walkingBackwards = walkingBackwards;
        this.constrainToGround = constrainToGround;
        this.alignSidewaysWithGround = alignSidewaysWithGround;
        this.alignSidewaysWithGroundRatio = alignSidewaysWithGroundRatio;
    }
}
