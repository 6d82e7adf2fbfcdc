/*
 * Abstract base for AI goals: subclasses supply priority scoring, the activate, process and
 * terminate lifecycle, sub-goal handling and status flags, while the base keeps the owning Brains
 * and its creation time for RunTime.
 */
using UnityEngine;

public abstract class Goal {
	
	protected Brains	owner;
	protected GoalStatus status;
	protected GoalTypes type;
	private float startTime;
	public Goal(Brains brains) {
		owner = brains;
		startTime = Time.time;
	}
	public abstract float CalculatePriority();
	public abstract void Activate ();
	public abstract GoalStatus Process();
	public abstract void Terminate ();
	public abstract void AddSubGoal(Goal g);
	public abstract bool IsActive { get; }
	public abstract bool IsInactive { get; }
	public abstract bool IsCompleted { get; }
	public abstract bool HasFailed { get; }
	public abstract GoalTypes GoalType { get; }
	public float RunTime { get { return Time.time - startTime; } }
	
}
