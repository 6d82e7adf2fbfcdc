/*
 * A menu state whose Enter, Exit and ExecuteUpdate are empty; it only reports the name OptionMenu.
 */
using UnityEngine;

public class OptionMenuState : StateBase
{
    WolfFSM myPlayer;

    public OptionMenuState()
        : base()
    {
        
    }

    public override string StateName()
    {
        return "OptionMenu";
    }

    public override void Enter()
    {
        
    }

    public override void Exit()
    {
    }

    public override void ExecuteUpdate()
    {
    }
}
