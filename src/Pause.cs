/// <summary>
/// The paused state, which overrides nothing in State.
/// </summary>
public class Pause : State
{
}
