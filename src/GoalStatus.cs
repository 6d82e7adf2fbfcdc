/// <summary>
/// Four states a goal can report: inactive, active, completed, failed.
/// </summary>
public enum GoalStatus
{
    Inactive,
    Active,
    Completed,
    Failed
}
