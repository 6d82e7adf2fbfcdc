/// <summary>
/// Base for player states: EnterState stores the shared FSM, mover, animator and control state in
/// protected fields, then calls the subclass's Enter.
/// </summary>
public abstract class PlayerStateBase
{
    protected WolfFSM wolfFSM;

    protected CreatureMover creatureMover;

    protected CreatureAnimator creatureAnimator;

    protected PlayerControlState playerControlState;

    public abstract void Enter();
    public abstract void Execute();
    public abstract void Exit();

    public void EnterState(WolfFSM wolfFSM, CreatureMover creatureMover, CreatureAnimator creatureAnimator, PlayerControlState playerControlState)
    {
        this.wolfFSM = wolfFSM;
        this.creatureMover = creatureMover;
        this.creatureAnimator = creatureAnimator;
        this.playerControlState = playerControlState;
        // Called last, so Enter overrides can rely on all four fields being set.
        Enter();
    }
}
