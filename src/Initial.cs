/// <summary>
/// The starting state, adding nothing to State's empty Update.
/// </summary>
public class Initial : State
{
}
