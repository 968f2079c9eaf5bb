/// <summary>
/// The loading state, adding nothing to State's empty Update.
/// </summary>
public class Loading : State
{
}
