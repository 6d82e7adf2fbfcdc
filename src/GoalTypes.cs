/// <summary>
/// Kinds of goal; Think is the only member.
/// </summary>
public enum GoalTypes
{
    Think
}
