/// <summary>
/// A step that runs a little each frame, driven by ActionManager.
/// </summary>
public class Action
{
    /// <summary>
    /// Returns true when the action is finished; a plain Action has nothing to do.
    /// </summary>
    public virtual bool OnUpdate(float deltaTime)
    {
        return true;
    }
}
