using UnityEngine;
using System;

/// <summary>This is the state machine object to manage all the states for the game</summary>
public class StateMachine : Photon.MonoBehaviour
{
	/// <summary>The current state we are in</summary>
	private StateBase currentState;
	/// <summary>The previous state we were in</summary>
	private StateBase previousState;
	/// <summary>The global state that always updates</summary>
	private StateBase globalState;
    /// <summary>
    /// Cached on first Serialize or Deserialize. Both peers must hold the same StateBase components
    /// in the same order for the indices to match.
    /// </summary>
    private StateBase[] statesToSynch;

	/// <summary>Override to use a different initial state</summary>
	public void SetCurrentState(StateBase s) { currentState = s; }
	/// <summary>Set a new global state, null to remove any global state</summary>
	public void SetGlobalState(StateBase s) { globalState = s; }
	/// <summary>Set the previous state, null to remove the previous state</summary>
	public void SetPreviousState(StateBase s) { previousState = s; }

	/// <summary>Call this in your update method</summary>
	public void UpdateFSM()
	{
		// update the global state
		if (globalState != null)
			globalState.ExecuteUpdate();

		// update the current state
		if (currentState != null)
			currentState.ExecuteUpdate();
	}

	/// <summary>Changes the state to a new one</summary>
	public void ChangeState(StateBase newState) { ChangeState(newState, false); }
	/// <summary>
	/// Exit runs on the old state before Enter runs on the new one. With forceReset, the same state
	/// exits and re-enters.
	/// </summary>
	public void ChangeState(StateBase newState, bool forceReset)
	{
		// if the new state is the same as the old state, don't do anything, unless you wish to reset
		if (newState == currentState && !forceReset)
			return;

		// save the previous state
		previousState = currentState;

		// play the exit for the previous state
		if (currentState != null)
			currentState.Exit();

		// set the new state
		currentState = newState;

		// play the enter for the current state
		if (currentState != null)
			currentState.Enter();
	}

	/// <summary>Changes the state to the previous one</summary>
	public void RevertToPreviousState()
	{
		// change to the previous state
		ChangeState(previousState);
	}

	/// <summary>The name of the current state played</summary>
	public string CurrentStateName()
	{
		// Returns the GameObject name, not StateName. It throws if there is no current state.
		return currentState.name;
	}

	/// <summary>The current state played</summary>
	public StateBase CurrentState()
	{
		return currentState;
	}

	/// <summary>The previous state played</summary>
	public StateBase PreviousState()
	{
		return previousState;
	}

	/// <summary>Check to see if a given state object is the current state</summary>
	public bool IsInState(StateBase s)
	{
		if (s == currentState)
			return true;
		return false;
	}

	public bool IsCurrentStateFinished()
	{
		// No current state counts as finished.
		return (currentState == null) || currentState.IsFinished();
	}

    public virtual void Serialize(PhotonStream stream)
    {
        if (statesToSynch == null)
        {
            statesToSynch = GetComponents<StateBase>();	
        }
        // Sends -1 when the current state is null or is not one of this object's components.
        stream.SendNext(Array.IndexOf(statesToSynch, currentState));
    }

    public virtual void Deserialize(PhotonStream stream)
    {
        if (statesToSynch == null)
        {
            statesToSynch = GetComponents<StateBase>();
        }
        int receivedNextState = (int)stream.ReceiveNext();
        if (receivedNextState >= 0 && statesToSynch.Length > receivedNextState)
        {
            // Sets the state directly, so Enter and Exit do not run on the receiving side.
            // Out-of-range indices are ignored.
            currentState = statesToSynch[receivedNextState];
        }
    }
}
