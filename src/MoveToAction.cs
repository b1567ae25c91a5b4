/*
 * Moves a GameObject's local position to a destination through per-frame OnUpdate calls, which
 * return true once it is within 0.001 squared distance; smooth mode eases with SmoothDamp over the
 * remaining time, and otherwise it interpolates linearly.
 */
using UnityEngine;

public class MoveToAction : Action
{
    public GameObject target;
    public Vector3 destination;
    public float duration;
    public bool smooth;

    Vector3 originalPos;

    private float passedTime;

    private Vector3 curVelocity = Vector3.zero;

    public MoveToAction(GameObject target_, Vector3 destination_, float duration_, bool smooth_ = true)
    {
        target = target_;
        // Captured at construction, so linear mode starts from here even if the target moves
        // before its first update.
        originalPos = target_.transform.localPosition;
        destination = destination_;
        duration = duration_;
        smooth = smooth_;
    }

    public override bool OnUpdate(float deltaTime)
    {
        base.OnUpdate(deltaTime);

        passedTime += deltaTime;

        if(smooth)
        {
            target.transform.localPosition = Vector3.SmoothDamp(target.transform.localPosition, destination,
                ref curVelocity, duration - passedTime);
        }
        else
        {
            target.transform.localPosition = Vector3.Lerp(originalPos, destination, passedTime / duration);
        }

        if((target.transform.localPosition - destination).sqrMagnitude < 0.001f)
        {
            return true;
        }

        return false;
    }
}
