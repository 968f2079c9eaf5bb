/// <summary>
/// The playing state; GoalArea reacts only while it is current.
/// </summary>
public class ActionPhase : State
{
}
