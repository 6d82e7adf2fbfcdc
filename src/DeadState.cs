using UnityEngine;

/// <summary>
/// A dead creature's state: it plays its death animation once and its mover stops for good. Its
/// carcass object (Physiology.carcassObject, a child under the body) is switched on so it can be
/// eaten, and its "Autopilot Zone" goes, so the player's wolf no longer locks on the creature.
/// </summary>
public class DeadState : CreatureStateBase
{
	public string animationName;

	public override void Enter()
	{
		creatureMover.SetSuspended(true);
		if (!string.IsNullOrEmpty(animationName))
		{
			creatureAnimator.PlayOverridingAnimation(animationName, 1f, WrapMode.ClampForever);
		}
		if (physiology.carcassObject != null)
		{
			physiology.carcassObject.SetActive(true);
		}
		Transform autopilotZone = transform.Find("Autopilot Zone");
		if (autopilotZone != null)
		{
			Destroy(autopilotZone.gameObject);
		}
	}

	public override void Exit()
	{
	}

	public override void ExecuteUpdate()
	{
	}

	public override bool IsFinished()
	{
		return false;
	}
}
