using UnityEngine;

/// <summary>
/// Runs from the closest enemy the creature senses, and keeps running the same way once it is out
/// of sight. A creature escaping for good leaves the world once every player is farther than
/// disappearDistance. It never finishes by itself; the machine decides when the danger is over.
/// </summary>
public class EscapeState : CreatureStateBase
{
	public float speed;
	public float disappearDistance = 100f;

	private bool disappearForGood;
	private Transform fleeingFrom;
	private Vector3 direction;

	public void SetDisappearForGood(bool disappearForGood)
	{
		this.disappearForGood = disappearForGood;
	}

	public bool IsDisappearingForGood()
	{
		return disappearForGood;
	}

	public override void Enter()
	{
		fleeingFrom = null;
		direction = transform.forward;
	}

	public override void Exit()
	{
	}

	public override void ExecuteUpdate()
	{
		float enemyDistance;
		CreatureFSM enemy = creatureSenses.GetClosestEnemy(out enemyDistance);
		if (enemy != null)
		{
			fleeingFrom = enemy.transform;
		}

		if (fleeingFrom != null)
		{
			// Away from the enemy, flattened so that slopes don't tilt the heading.
			Vector3 away = transform.position - fleeingFrom.position;
			away.y = 0f;
			if (away != Vector3.zero)
			{
				direction = away.normalized;
			}
		}
		if (enemy != null)
		{
			DefaultMoveAwayFrom(speed, false, fleeingFrom);
		}
		else
		{
			DefaultExecuteUpdate(speed, direction, boidDefaults.moveInDirection);
		}

		if (disappearForGood && (!GlobalState.DoNetworking || PhotonNetwork.isMasterClient))
		{
			float playerDistance;
			NetworkController.GetClosestPlayer(transform.position, out playerDistance);
			if (playerDistance > disappearDistance)
			{
				Disappear();
			}
		}
	}

	/// <summary>
	/// Leaves the registry and the flock before the object goes, as a stranger does.
	/// </summary>
	private void Disappear()
	{
		CreatureFSM creature = fsm as CreatureFSM;
		DetectionRegistry.RemoveCreature(creature, creature.GetCreatureType());
		if (boid != null)
		{
			boid.Death();
		}
		if (GlobalState.DoNetworking)
		{
			PhotonNetwork.Destroy(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	public override bool IsFinished()
	{
		return false;
	}
}
