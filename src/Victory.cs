/// <summary>
/// A won level, set by GoalArea once the last goal passes.
/// </summary>
public class Victory : State
{
}
