using UnityEngine;

/// <summary>
/// Walks to the carcass, then holds position. Ends when the timer runs out, the carcass is gone or
/// vanishing, or the guard is below full health.
/// </summary>
public class GuardCarcassState : CreatureStateBase
{
	public float duration = 10;
	public float maxDistance;
	private Carcass carcass;
	private bool atCarcass = false;
	private float timer;

	public void SetCarcass(Carcass carcass)
	{
		this.carcass = carcass;
	}

	public override void Enter()
	{
		atCarcass = false;
		timer = duration;
	}

	public override void Exit()
	{
    }

	public override void ExecuteUpdate()
	{
		// Counts down before the carcass check, so the duration runs out even while there is
		// nothing to guard.
		timer -= Time.deltaTime;

		// make sure there's still a carcass to guard
		if (carcass == null || carcass.vanishing)
			return;

		// if not there then move towards
		if (!atCarcass)
		{
			// Once true, this is not re-tested; the guard stays still even if the carcass later
			// moves.
			atCarcass = DefaultMoveTowards(carcass.transform, maxDistance, true);
		}
		// otherwise stay still
		else
		{
			DefaultStayStill();
		}
	}

	public override bool IsFinished()
	{
		// Any health below maximum ends guarding, including damage taken before Enter.
		return carcass == null || carcass.vanishing ||
			   physiology.Health < physiology.MaxHealth ||
			   timer <= 0;
	}

}
