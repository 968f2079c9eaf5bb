/// <summary>
/// A game state. GameManager.Update calls Update on the current one every frame.
/// </summary>
public class State
{
    public virtual void Update()
    {
    }
}
