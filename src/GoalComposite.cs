/*
 * Keeps a first-in, first-out queue of sub-goals and runs only the head. Each tick,
 * ProcessSubgoals terminates and drops finished or failed heads, then processes the new head. A
 * head that completes while others remain reports Active, so the composite reads Completed only
 * once its last sub-goal completes or the queue is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Composite Goals (Goals broken down into more Sub-Goals)
public abstract class GoalComposite : Goal {
	
	protected Queue<Goal> subGoals = new Queue<Goal>();
	
	public GoalComposite(Brains owner) : base(owner) {}
	
	public Queue<Goal> Goals { get { return subGoals; } private set {} }
	
	public override void AddSubGoal(Goal g) {
		subGoals.Enqueue(g);
	}
	
	/// <summary>
	/// Matches by runtime type and scans the whole queue, not just the head, so the argument only
	/// serves as a type sample and any instance of the same class counts.
	/// </summary>
	public bool HasGoal(Goal goalType) {
		if (subGoals.Count == 0)
			return false;
		foreach (Goal g in subGoals) {
			if (g.GetType() == goalType.GetType())
				return true;
		}
		return false;
	}
	
	
	public bool HasGoal(Type goalType) {
		if (subGoals.Count == 0)
			return false;
		foreach (Goal g in subGoals) {
			if (g.GetType() == goalType)
				return true;
		}
		return false;
	}
	
	public GoalStatus ProcessSubgoals() {

		// Check for completed or failed subgoals
		while (subGoals.Count > 0 && subGoals.Peek() != null && (subGoals.Peek().IsCompleted || subGoals.Peek().HasFailed)) {
			Goal g = subGoals.Dequeue();
			g.Terminate();
		}			
		
		// Any remaining goals?
		if (subGoals.Count != 0) {
			Goal g = subGoals.Peek();
			if (g == null) return GoalStatus.Completed;
			GoalStatus res = g.Process();
			// Active status information further down
			if (res == GoalStatus.Completed && subGoals.Count > 1) {
				// Not done yet
				return GoalStatus.Active;
			}
			return res;
		}
		return GoalStatus.Completed;
	}
	
	public void RemoveAllSubgoals(string from) {
		// Clean out all subgoals
		while (subGoals.Count > 0) {
			subGoals.Peek().Terminate();
			subGoals.Dequeue();
		}
		subGoals.Clear();
	}
	
}
