/*
 * Simulates a hunt. Depending on mission state, the creature wanders in a random direction or
 * walks to the den hunting grounds and waits there. After duration seconds it restores full health
 * and adds extraFoodGained exactly once. The state finishes on that reward, or earlier once the
 * creature is at the hunting grounds and the player set by SetPlayer is within
 * cancelIfPlayerAtDistance.
 */
using UnityEngine;

public class FakeHuntState : CreatureStateBase 
{
	public float duration;
	public float arrivalDistance;
	public float cancelIfPlayerAtDistance;
	public float extraFoodGained;
	
	private Vector3 randomDirection;
	private bool atHuntingGrounds;
	private CreatureFSM player;
	private float timer;
	private bool fakeFoodEaten;
	
	public void SetPlayer(CreatureFSM player)
	{
		this.player = player;
	}
	public override void Enter()
	{
        // Picks a flat heading by rotating Vector3.right by a random yaw of 0 to 360 degrees
        // around the vertical axis.
        randomDirection = Quaternion.Euler(0, Random.Range(0f, 360f), 0) * Vector3.right;
		atHuntingGrounds = false;
		this.timer = this.duration;
		this.fakeFoodEaten = false;
	}
	
	public override void Exit()
	{
	}
	
	public override void ExecuteUpdate()
	{
		this.timer -= Time.deltaTime;
		// The fakeFoodEaten flag limits the reward to once per Enter.
		if (this.timer <= 0f && !this.fakeFoodEaten)
		{
			this.physiology.Health = this.physiology.MaxHealth;
			this.physiology.ExtraFood += this.extraFoodGained;
			this.fakeFoodEaten = true;
		}
		
		// The creature wanders while the pup-training mission is locked or the final journey is
		// active; otherwise it walks to the hunting grounds, then stands still.
		if ((!this.fakeFoodEaten && !TrainPupsMission.Main.MissionIsUnlocked) || (FinalJourneyMission.Main.MissionIsActive))
		{
			DefaultExecuteUpdate(randomDirection, this.boidDefaults.moveInDirection);
		}
		else if (!this.fakeFoodEaten && !atHuntingGrounds)
		{
			// Once the creature has arrived, the flag stays true for the rest of this state.
			atHuntingGrounds = DefaultMoveTowards(PupManager.DenHuntingGrounds, this.arrivalDistance, true, false, false);
		}
		else
		{
			DefaultStayStill();
		}
	}
	
	public override bool IsFinished()
	{
		return (this.fakeFoodEaten || (atHuntingGrounds && HelperFunctions.FlatDistance(transform.position, this.player.transform.position) <= this.cancelIfPlayerAtDistance));
	}
}
