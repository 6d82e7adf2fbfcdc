using UnityEngine;

/// <summary>
/// This state currently only exists to check disconnects
/// </summary>
public class NetworkClientState : StateBase
{
    /// <summary>
    /// A state with no behaviour, marking the networked client role.
    /// </summary>
    public NetworkClientState()
        : base()
    {

    }

    public override string StateName() { return "NetworkClient"; }

    public override void Enter() { }

    public override void Exit() { }

    public override void ExecuteUpdate() { }
}
