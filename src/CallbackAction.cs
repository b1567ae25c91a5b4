using UnityEngine;

/// <summary>
/// Calls its method once, then finishes.
/// </summary>
public class CallbackAction : Action
{
    public delegate void Callback(Object obj);

    private Callback callback;

    public CallbackAction(Callback callback_)
    {
        callback = callback_;
    }

    public override bool OnUpdate(float deltaTime)
    {
        callback(null);
        return true;
    }
}
