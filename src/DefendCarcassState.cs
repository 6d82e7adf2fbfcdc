/*
 * A state whose Enter, Exit and ExecuteUpdate do nothing; it only reports the name DefendCarcass.
 */
using UnityEngine;

public class DefendCarcassState : StateBase
{
    public Transform carcass;
	
	public DefendCarcassState()
		: base()
	{
		
	}

	public override string StateName()
	{
		return "DefendCarcass";
	}
		
	public override void Enter() { }
	
	public override void Exit() { }
	
	public override void ExecuteUpdate() { }
}
