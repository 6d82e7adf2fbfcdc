using UnityEngine;

/// <summary>
/// Base of a creature's states: the creature's components, and the default ways of moving that the
/// states share, which hand the creature's mover the steering presets of BoidDefaults.
/// </summary>
public abstract class CreatureStateBase : StateBase
{
	protected CreatureAnimator creatureAnimator;
	protected CreatureMover creatureMover;
	protected Physiology physiology;
	protected Boid boid;
	protected CreatureSenses creatureSenses;

	/// <summary>
	/// Read when used, since BoidDefaults.Main is set only in its Start.
	/// </summary>
	protected BoidDefaults boidDefaults
	{
		get { return BoidDefaults.Main; }
	}

	protected override void Init()
	{
		base.Init();
		creatureAnimator = GetComponent<CreatureAnimator>();
		creatureMover = GetComponent<CreatureMover>();
		physiology = GetComponent<Physiology>();
		boid = GetComponent<Boid>();
		creatureSenses = GetComponent<CreatureSenses>();
	}

	/// <summary>
	/// True while the creature's machine runs this state.
	/// </summary>
	protected bool IsStateRunning()
	{
		return fsm != null && fsm.IsInState(this);
	}

	protected void DefaultStayStill()
	{
		creatureMover.ExecuteUpdate(0f, 0f, false, null, Vector3.zero, boidDefaults.stayStill);
	}

	/// <summary>
	/// Moves towards the target at the creature's default speed; true once arrived (and facing it,
	/// if asked).
	/// </summary>
	protected bool DefaultMoveTowards(Transform target, float arrivalDistance, bool slowDown = false, bool requireFacing = false, bool acceptCollisionAsArrival = false)
	{
		return creatureMover.MoveTowards(target, arrivalDistance, slowDown, requireFacing, acceptCollisionAsArrival);
	}

	protected bool DefaultMoveTowards(float maxSpeed, Transform target, float arrivalDistance, bool slowDown = false, bool requireFacing = false, bool acceptCollisionAsArrival = false)
	{
		return creatureMover.MoveTowards(maxSpeed, target, arrivalDistance, slowDown, requireFacing, acceptCollisionAsArrival);
	}

	protected bool DefaultMoveTowards(float maxSpeed, float maxRotationSpeed, Transform target, float arrivalDistance)
	{
		return creatureMover.MoveTowards(maxSpeed, maxRotationSpeed, target, arrivalDistance, false, false, false);
	}

	/// <summary>
	/// Turns in place towards the target; true once facing it.
	/// </summary>
	protected bool DefaultRotateTowards(Transform target, bool acceptCollisionAsArrival = false)
	{
		return creatureMover.RotateTowards(target, acceptCollisionAsArrival);
	}

	protected void DefaultExecuteUpdate(Vector3 direction, SteeringParameters steeringParameters)
	{
		creatureMover.ExecuteUpdate(false, null, direction, steeringParameters);
	}

	protected void DefaultExecuteUpdate(float maxSpeed, Vector3 direction, SteeringParameters steeringParameters)
	{
		creatureMover.ExecuteUpdate(maxSpeed, false, null, direction, steeringParameters);
	}

	protected void DefaultExecuteUpdate(float maxSpeed, float maxRotationSpeed, bool walkBackwards, Transform objectOfInterest, Vector3 direction, SteeringParameters steeringParameters)
	{
		creatureMover.ExecuteUpdate(maxSpeed, maxRotationSpeed, walkBackwards, objectOfInterest, direction, steeringParameters);
	}

	protected void DefaultMoveAwayFrom(float maxSpeed, bool walkBackwards, Transform target)
	{
		creatureMover.ExecuteUpdate(maxSpeed, walkBackwards, target, Vector3.zero, boidDefaults.moveAwayFrom);
	}

	/// <summary>
	/// Caps a speed by the creature's health and energy. Health between minSpeedAtHealth and
	/// maxSpeedAtHealth scales the top speed from minSpeed up to gallopSpeed; energy below the low
	/// energy threshold scales it down towards minSpeed the same way. A negative speed (walking
	/// backwards) keeps its sign.
	/// </summary>
	protected float ApplyFatigueToSpeed(bool applyHealth, bool applyEnergy, float max, float gallopSpeed, float minSpeed, float maxSpeedAtHealth, float minSpeedAtHealth)
	{
		float topSpeed = gallopSpeed;
		if (applyHealth)
		{
			float healthRatio = physiology.Health >= maxSpeedAtHealth ? 1f : Mathf.InverseLerp(minSpeedAtHealth, maxSpeedAtHealth, physiology.Health);
			topSpeed = Mathf.Lerp(minSpeed, topSpeed, healthRatio);
		}
		if (applyEnergy)
		{
			float energyRatio = physiology.energy >= physiology.lowEnergyThreshold ? 1f : Mathf.InverseLerp(0f, physiology.lowEnergyThreshold, physiology.energy);
			topSpeed = Mathf.Lerp(minSpeed, topSpeed, energyRatio);
		}
		return Mathf.Sign(max) * Mathf.Min(Mathf.Abs(max), topSpeed);
	}
}
