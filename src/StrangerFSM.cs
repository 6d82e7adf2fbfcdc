/*
 * A stranger wolf that idles until a social encounter starts and then removes itself from the
 * scene. Ending the encounter with walkAway sends it to LeaveSocialEncounterState, and UpdateAlive
 * destroys it once that state finishes. Otherwise it idles and is destroyed after 7.5 seconds.
 * Destruction unregisters it from DetectionRegistry and ends its boid before destroying the
 * object.
 */
using UnityEngine;

public class StrangerFSM : CreatureFSM 
{
	private IdleState idleState;
	private SocialEncounterState socialEncounterState;
	private LeaveSocialEncounterState leaveSocialEncounterState;
	
	private void Awake() 
	{
		Init(CreatureType.Wolf);
		this.idleState = GetComponent<IdleState>();
		this.socialEncounterState = GetComponent<SocialEncounterState>();
		this.leaveSocialEncounterState = GetComponent<LeaveSocialEncounterState>();
	}

	private void Start() 
	{
		ChangeState(idleState);
	}
	
	/// <summary>
	/// The exit target should be set before EndSocialEncounter(true) so the leave state has
	/// somewhere to go.
	/// </summary>
	public void SetSocialEncounterExitTarget(Transform exitTarget)
	{
		this.leaveSocialEncounterState.SetExitTarget(exitTarget);
	}
	
	protected override void UpdateAlive(bool socialEncounterOn)
	{
		if (IsInState(leaveSocialEncounterState) && this.leaveSocialEncounterState.IsFinished())
		{
			DestroySelf();
		}
	}
	
	public void StartSocialEncounter()
	{
		ChangeState(socialEncounterState);
	}
	
	public void EndSocialEncounter(bool walkAway = true)
	{
		if (walkAway)
		{
			ChangeState(leaveSocialEncounterState);
		}
		else
		{
			ChangeState(idleState);
			// Invoke calls DestroySelf by name after the delay.
			Invoke("DestroySelf", 7.5f);
		}
	}

	private void DestroySelf()
	{
		DetectionRegistry.RemoveCreature(this, GetCreatureType());
		this.boid.Death();
		Destroy(gameObject);
	}
}
