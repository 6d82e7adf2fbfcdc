using UnityEngine;

/// <summary>
/// Top-level brain goal: each Process re-ranks queued subgoals and keeps only the best one when it
/// differs in type from the current front.
/// </summary>
public class GoalThink : GoalComposite {
	
	public GoalThink(Brains owner) : base(owner) {}
	
	public override float CalculatePriority() {
		//no-op
		return 0.0f;
	}
	
	public override void Activate() {
		// no-op
	}
	
	public override GoalStatus Process() {
		
		CalculateGoalPriorities();
		
		// Process subgoals
		ProcessSubgoals();
		
		// Always return active -- this is a brain goal which is always 'active' until AI is shut off
		return GoalStatus.Active;
	}
	
	// Evaluate all AssessableActions based in context, and choose the most appropriate
	// for the given state
	private void CalculateGoalPriorities() {
		// Ensure we have the best choice goal
		float bestPriority = 0.0f;
		Goal bestGoal = null;
		if (subGoals != null && subGoals.Count > 0) {
			foreach (Goal g in subGoals) {
				float priority = g.CalculatePriority();
				if (priority > bestPriority) {
					bestPriority = priority;
					bestGoal = g;
				}
			}
			// Comparison is by type, so a different instance of the current front's type does not
			// replace it.
			if (bestGoal != null && subGoals.Count > 0 && (subGoals.Peek().GetType() != bestGoal.GetType())) {
				// The chosen goal is terminated along with the rest before being queued again, and
				// is not reactivated here.
				RemoveAllSubgoals(string.Empty);
				AddSubGoal(bestGoal);
			}
		}
	}
	
	public override void Terminate() {
		//no-op
	}
	
	public override bool IsActive { get { return (status == GoalStatus.Active); } }
	
	public override bool IsInactive { get { return (status == GoalStatus.Inactive); } }
	
	public override bool IsCompleted { get { return (status == GoalStatus.Completed); } }
	
	public override bool HasFailed { get { return (status == GoalStatus.Failed); } }
	
	public override GoalTypes GoalType { get { return type; } }
	
}
