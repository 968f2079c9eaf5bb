/// <summary>
/// A lost level, set by GoalArea when a requirement is unmet.
/// </summary>
public class Defeat : State
{
}
