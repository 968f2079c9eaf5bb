/// <summary>
/// The states GameManager moves between, created in GameManager.Start.
/// </summary>
[System.Serializable]
public class GameStates
{
    public State initial;
    public State actionPhase;
    public State pause;
    public State victory;
    public State defeat;
    public State loading;
}
