/*
 * Tweens a GameObject's local scale from fromScale to toScale through per-frame OnUpdate calls,
 * either linearly or by SmoothDamp, and returns true once the scale is within 0.001 squared
 * distance of toScale.
 */
using UnityEngine;

public class ScaleAction : Action
{
    public GameObject target;
    public Vector3 fromScale;
    public Vector3 toScale;
    public float duration;
    public bool smooth;

    private float passedTime;

    private Vector3 curVelocity = Vector3.zero;

    public ScaleAction(GameObject target_, Vector3 fromScale_, Vector3 toScale_, float duration_, bool smooth_ = false)
    {
        target = target_;
        fromScale = fromScale_;
        toScale = toScale_;
        duration = duration_;
        smooth = smooth_;
    }

    public override bool OnUpdate(float deltaTime)
    {
        base.OnUpdate(deltaTime);

        passedTime += deltaTime;

        if(smooth)
        {
            // The smooth time shrinks as time passes, so damping tightens toward the deadline;
            // fromScale is ignored in this mode.
            target.transform.localScale = Vector3.SmoothDamp(
                target.transform.localScale, toScale, ref curVelocity, duration - passedTime);
        }
        else
        {
            target.transform.localScale = Vector3.Lerp(fromScale, toScale, passedTime / duration);
        }

        if((target.transform.localScale - toScale).sqrMagnitude < 0.001f)
        {
            return true;
        }

        return false;
    }
}
