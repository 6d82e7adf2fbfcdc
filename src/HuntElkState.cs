/*
 * Chases a target elk and bites it. Each frame the creature moves toward the elk, or only turns
 * toward it while an attack animation plays against a defending elk. When it is close enough it
 * starts an attack animation, and the damage lands after a delay. A defending elk gets in-place
 * attacks, while a fleeing elk gets chasing attacks limited by a cooldown. The prey's position is
 * reported to the MateFSM every frame.
 */
using UnityEngine;

public class HuntElkState : CreatureStateBase
{
	public float chasingSpeed;
	public float windedChasingSpeed; // speed to chase when elk is defending and this grizzly's low on energy
	public float windedEnergyLimit; // this grizzly is winded when below this energy
	public Vector3 seekOffsetWhenElkDefending;
	public float attackDistance;
	public float chasingAttackDelay;
	public string attackInPlaceAnimationName;
	public string chasingAttackAnimationName;	
	public float attackDamage;
	public float attackEnergyDrain;
	public float attackDamageDelayInPlace;
	public float attackDamageDelayChasing;

	private ElkFSM targetElk;
	private Transform seekTarget;
	private bool waitingToDoDamage;
	private float chasingAttackTimer;
	private float damageTimer;
	
	void Awake()
	{
		Init();

		// A separate transform gives the movement helpers a Transform to seek, and it is moved
		// onto the elk every frame.
		seekTarget = new GameObject().transform;
	}

	public void SetTargetElk(ElkFSM targetElk)
	{
		this.targetElk = targetElk;
    }

	public override void Enter()
	{
		waitingToDoDamage = false;
		// Starting at zero lets the first chasing attack happen as soon as the elk is in range.
		chasingAttackTimer = 0;
	}

	public override void Exit()
	{
    }

	public override void ExecuteUpdate()
	{
		if (targetElk == null || targetElk.IsDead())
		{
			DefaultStayStill();
			return;
		}

		// seek seek target, which varies if elk is defending
		if (targetElk.IsDefending())
		{
			seekTarget.position = targetElk.transform.position;
		}
		else
		{
			seekTarget.position = targetElk.transform.position;
		}

		if (waitingToDoDamage)
		{
			damageTimer -= Time.deltaTime;
			// Damage waits for damageTimer, so the bite lands that long after the attack started.
			// For example, with attackDamageDelayChasing 0.5 the hit lands half a second after the
			// chasing animation begins.
			if (damageTimer <= 0)
			{
				// send notification to the elk and do the damage
				targetElk.SendMessage("OnBitten", transform);
				physiology.DoAttack(attackDamage, attackEnergyDrain, targetElk.GetPhysiology(), true);
				waitingToDoDamage = false;
			}
		}

		// if not playing an attack animation, move
		bool stationaryAttacking = creatureAnimator.IsPlayingAnimation(attackInPlaceAnimationName) ||
								   creatureAnimator.IsPlayingAnimation(chasingAttackAnimationName);
		if (stationaryAttacking && targetElk.IsDefending())
		{
			DefaultRotateTowards(seekTarget, false);
		}
		else
		{
			// Below windedEnergyLimit energy, the slower windedChasingSpeed is used.
			float chasingSpeed = physiology.energy < windedEnergyLimit ? windedChasingSpeed : this.chasingSpeed;
			DefaultMoveTowards(chasingSpeed, seekTarget, 0, targetElk.IsDefending());
		}

		// attack if close enough
		chasingAttackTimer -= Time.deltaTime;
		// No new attack starts while either attack animation is still playing.
		if (!stationaryAttacking && Vector3.Distance(transform.position, targetElk.transform.position) <= attackDistance)
		{
			if (targetElk.IsDefending())
			{
				waitingToDoDamage = true;
				damageTimer = attackDamageDelayInPlace;
				creatureAnimator.PlayOverridingAnimation(attackInPlaceAnimationName, WrapMode.Once);
			}
			else if (chasingAttackTimer <= 0)
			{
				waitingToDoDamage = true;
				damageTimer = attackDamageDelayChasing;
				chasingAttackTimer = chasingAttackDelay;
				creatureAnimator.PlayOverridingAnimation(chasingAttackAnimationName, WrapMode.Once);
			}
		}
		
		(fsm as MateFSM).SetLastPreyPosition(targetElk.transform.position);
	}

	public override bool IsFinished()
	{
		return targetElk == null;
	}

}
