/*
 * Freezes the creature's animator and mover, including the mover's late update, for the whole
 * encounter, and releases them on Exit, so Enter and Exit must run as a pair.
 */
using UnityEngine;

public class SocialEncounterState : CreatureStateBase
{
	public override void Enter()
	{
		creatureAnimator.SetSuspended( true );
		creatureMover.SetSuspended( true );

		creatureMover.SetLateUpdateSuspended( true );
	}

	public override void Exit()
	{
		creatureAnimator.SetSuspended( false );
		creatureMover.SetSuspended( false );

		creatureMover.SetLateUpdateSuspended( false );
	}

	public override void ExecuteUpdate()
	{
		physiology.UseEnergy( physiology.energyRecoveryRate * Time.deltaTime ); // Free energy.
	}

	public override bool IsFinished()
	{
		return false; // Never ends, gets discarded when the flock gets destroyed.
	}
}
