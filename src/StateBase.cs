using UnityEngine;

/// <summary>This is the base class for a FSM state</summary>
public abstract class StateBase : Photon.MonoBehaviour
{
	/// <summary>The fsm we're part of</summary>
	protected StateMachine fsm;

    /// <summary>
    /// States are components, so they are added with AddComponent rather than constructed directly.
    /// </summary>
    protected StateBase() { }

	/// <summary>Use this for initialization</summary>
	protected virtual void Init()
	{
		// get the parent fsm
		fsm = GetComponent<StateMachine>();
	}

	/// <summary>Awakes this instance.</summary>
	public void Awake()
	{
		// perform initial setup
		Init();
	}

    /// <summary>unique res name</summary>
    public virtual string StateName()
    {
        return string.Empty;
    }

	/// <summary>Call from inheritors when you have reached the end of the state</summary>
	public virtual bool IsFinished()
	{
		return false;
	}

	/// <summary>Call this when you are entering the state</summary>
	public abstract void Enter();

	/// <summary>Calls this when you are leaving the state</summary>
	public abstract void Exit();

	/// <summary>Call this when you are in the main game-loop</summary>
	public abstract void ExecuteUpdate();

}
