/*
 * Wolf creature state machine that starts in its patrol state: Awake initialises it and caches the
 * PatrolTerritoryState component, Start enters that state, and territory bounds are forwarded to
 * it. UpdateAlive is overridden to do nothing.
 */
using UnityEngine;

public class PatrollingStrangerFSM : CreatureFSM {		
	
	
	private PatrolTerritoryState patrolTerritoryState;

	public PatrollingStrangerFSM ()
	{
	}
	
	public void Awake(){
		Init (CreatureType.Wolf);
	
		patrolTerritoryState = GetComponent<PatrolTerritoryState>();
		
		
		
	}
	
	public void Start(){
		ChangeState(patrolTerritoryState);
	}
	
	public void SetTerritoryDefiners(SphereCollider territoryDefiner,float minX, float maxX, float minZ, float maxZ){
		patrolTerritoryState.SetTerritoryDefiners(territoryDefiner,minX,maxX,minZ,maxZ);
	}
	
	protected override void UpdateAlive(bool socialEncounterOn)
	{
	}
}
