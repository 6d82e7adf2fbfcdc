using UnityEngine;

/// <summary>
/// Stands its ground against the closest enemy, or the last one that bit it, and strikes it when in
/// reach; the strike lands attackDamageDelay seconds into the attack animation if the enemy is
/// still in reach. Defending a carcass it only turns to face enemies; otherwise it charges them.
/// It finishes when there is no enemy left to face.
/// </summary>
public class GrizzlyDefenceState : CreatureStateBase
{
	public float chargeSpeed;
	public float attackDistance;
	public string attackAnimationName;
	public AudioClip attackSound;
	public float attackDamage;
	public float attackEnergyDrain;
	public float attackDamageDelay;
	public float minTimeBetweenAttacks;

	private bool defendingCarcass;
	private Transform target;
	private bool waitingToDoDamage;
	private float damageTimer;
	private float attackTimer;

	public void Awake()
	{
		Init();
		creatureAnimator.RegisterSoundFromState(attackSound);
	}

	public void SetDefendingCarcass(bool defendingCarcass)
	{
		this.defendingCarcass = defendingCarcass;
	}

	/// <summary>
	/// Turns on the biter and strikes back as soon as it is in reach.
	/// </summary>
	public void Bitten(Transform attacker)
	{
		target = attacker;
		attackTimer = 0f;
	}

	public override void Enter()
	{
		waitingToDoDamage = false;
		attackTimer = 0f;
	}

	public override void Exit()
	{
		target = null;
		waitingToDoDamage = false;
	}

	public override void ExecuteUpdate()
	{
		attackTimer -= Time.deltaTime;

		Physiology targetPhysiology = (target != null) ? target.GetComponent<Physiology>() : null;
		if (targetPhysiology == null || targetPhysiology.Dead)
		{
			float distance;
			CreatureFSM enemy = creatureSenses.GetClosestEnemy(out distance);
			target = (enemy != null) ? enemy.transform : null;
			targetPhysiology = (enemy != null) ? enemy.GetPhysiology() : null;
			waitingToDoDamage = false;
		}
		if (target == null)
		{
			DefaultStayStill();
			return;
		}

		bool inReach = Vector3.Distance(transform.position, target.position) <= attackDistance;
		if (waitingToDoDamage)
		{
			damageTimer -= Time.deltaTime;
			if (damageTimer <= 0f)
			{
				waitingToDoDamage = false;
				if (inReach)
				{
					Strike(targetPhysiology);
				}
			}
		}

		bool attacking = creatureAnimator.IsPlayingAnimation(attackAnimationName);
		if (attacking || defendingCarcass)
		{
			DefaultRotateTowards(target, true);
		}
		else
		{
			DefaultMoveTowards(chargeSpeed, target, attackDistance, false, true, true);
		}

		if (!attacking && inReach && attackTimer <= 0f)
		{
			creatureAnimator.PlayOverridingAnimation(attackAnimationName, WrapMode.Once);
			if (attackSound != null)
			{
				creatureAnimator.PlayMouthAudio(attackSound);
			}
			waitingToDoDamage = true;
			damageTimer = attackDamageDelay;
			attackTimer = minTimeBetweenAttacks;
		}
	}

	private void Strike(Physiology targetPhysiology)
	{
		physiology.DoAttack(attackDamage, attackEnergyDrain, targetPhysiology, true);

		// The local player's wolf killed by this strike earns the matching achievement.
		if (targetPhysiology.Dead && WolfWalker.singleton != null && target == WolfWalker.singleton.transform)
		{
			if ((fsm as CreatureFSM).GetCreatureType() == CreatureType.Cougar)
			{
				AchievementManager.Main.OnKilledByCougar();
			}
			else
			{
				AchievementManager.Main.OnKilledByGrizzly();
			}
		}
	}

	public override bool IsFinished()
	{
		return target == null;
	}
}
