using System.Collections.Generic;

/// <summary>
/// A stack of states: the one on top is current.
/// </summary>
public class StateManager
{
    private Stack<State> states = new Stack<State>();

    /// <summary>
    /// Replaces the whole stack with state.
    /// </summary>
    public void SetState(State state)
    {
        states.Clear();
        states.Push(state);
    }

    public void PushState(State state)
    {
        states.Push(state);
    }

    public void PopState()
    {
        states.Pop();
    }

    public State GetCurrentState()
    {
        return states.Peek();
    }
}
