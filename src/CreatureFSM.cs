using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base of every creature's brain. Each subclass calls Init from its own Awake. Every frame a living
/// creature chooses its state in UpdateAlive, then the current state runs; a dead one only runs its
/// state.
/// </summary>
public abstract class CreatureFSM : StateMachine
{
	protected Physiology physiology;
	protected CreatureSenses creatureSenses;
	protected CreatureMover creatureMover;
	protected CreatureAnimator creatureAnimator;
	protected Boid boid;
	/// <summary>
	/// The player wolves that bit this creature, each once; they share the mission reward for it.
	/// </summary>
	protected List<CreatureFSM> playersWhoBitThis;
	/// <summary>
	/// Entered on death. Without a DeadState component it is null, and death leaves no state
	/// running.
	/// </summary>
	protected StateBase deadState;

	private CreatureType creatureType;

	/// <summary>
	/// Caches the creature's components and registers it for the senses of other creatures.
	/// </summary>
	protected void Init(CreatureType type)
	{
		creatureType = type;
		physiology = GetComponent<Physiology>();
		creatureSenses = GetComponent<CreatureSenses>();
		creatureMover = GetComponent<CreatureMover>();
		creatureAnimator = GetComponent<CreatureAnimator>();
		boid = GetComponent<Boid>();
		deadState = GetComponent<DeadState>();
		playersWhoBitThis = new List<CreatureFSM>();

		DetectionRegistry.AddCreature(this, type);
	}

	/// <summary>
	/// Networked, each creature thinks only where it is owned: the master client for the AI, each
	/// player's own client for its wolf. Other copies follow the synchronized state.
	/// </summary>
	public void Update()
	{
		if (GlobalState.DoNetworking && !photonView.isMine)
		{
			return;
		}

		if (!IsDead())
		{
			UpdateAlive(SocialController.IsSocialEncounterOn());
		}
		UpdateFSM();
	}

	/// <summary>
	/// Chooses the state for this frame. A social encounter asks most creatures to keep still.
	/// </summary>
	protected abstract void UpdateAlive(bool socialEncounterOn);

	public Physiology GetPhysiology()
	{
		return physiology;
	}

	public CreatureType GetCreatureType()
	{
		return creatureType;
	}

	public CreatureMover GetCreatureMover()
	{
		return creatureMover;
	}

	public bool IsDead()
	{
		return physiology.Dead;
	}

	/// <summary>
	/// Sent by whatever bites this creature. Only player wolves are remembered.
	/// </summary>
	public virtual void OnBitten(Transform attackerTransform)
	{
		WolfFSM player = attackerTransform.GetComponent<WolfFSM>();
		if (player != null && !playersWhoBitThis.Contains(player))
		{
			playersWhoBitThis.Add(player);
		}
	}

	/// <summary>
	/// Broadcast by Physiology when health runs out. The creature leaves the registry and its flock,
	/// the mission hears of the kill, and the dead state takes over.
	/// </summary>
	public virtual void Death()
	{
		DetectionRegistry.RemoveCreature(this, creatureType);
		if (boid != null)
		{
			boid.Death();
		}

		// Mission bookkeeping and rewards belong to the master client.
		if (MissionFSM.main != null && (!GlobalState.DoNetworking || PhotonNetwork.isMasterClient))
		{
			ReportDeath(MissionFSM.main);
		}

		ChangeState(deadState);
	}

	/// <summary>
	/// Tells the mission which creature was killed, rewarding the players who bit it.
	/// </summary>
	protected virtual void ReportDeath(MissionFSM mission)
	{
		switch (creatureType)
		{
		case CreatureType.Coyote:
			mission.RegisterEvent(MissionEvent.CoyoteKilled, playersWhoBitThis);
			mission.RegisterCoyoteDeath(gameObject);
			break;
		case CreatureType.Grizzly:
			mission.RegisterEvent(MissionEvent.GrizzlyKilled, playersWhoBitThis);
			mission.RegisterGrizzlyDeath(gameObject);
			break;
		case CreatureType.Cougar:
			mission.RegisterEvent(MissionEvent.CougarKilled, playersWhoBitThis);
			mission.RegisterCougarDeath(gameObject);
			break;
		case CreatureType.Fox:
			mission.RegisterEvent(MissionEvent.FoxKilled, playersWhoBitThis);
			mission.RegisterFoxDeath(gameObject);
			break;
		case CreatureType.Hare:
			mission.RegisterEvent(MissionEvent.HareKilled, playersWhoBitThis);
			mission.RegisterHareDeath(transform);
			break;
		}
	}

	public virtual void OnDestroy()
	{
		DetectionRegistry.RemoveCreature(this, creatureType);
	}
}
