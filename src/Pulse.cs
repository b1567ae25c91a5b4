/*
 * Scales its GameObject endlessly through a list of scale keyframes by queuing a sequence of
 * ScaleActions that ends by rebuilding itself.
 */
using UnityEngine;

public class Pulse : MonoBehaviour
{
    public Vector3[] pulsePoints;
    public float[] pulseInterval;

    public bool smooth;

	void Start ()
    {
        repeatScalingActions(null);
    }

    // pulse the object repeatedly
    void repeatScalingActions(Object obj)
    {
        if(pulsePoints == null || pulsePoints.Length == 0)
        {
            return;
        }

        SequenceAction sequence = new SequenceAction();
        Vector3 last = pulsePoints[0];

        for(int i = 1; i < pulsePoints.Length; i++)
        {
            // Step i runs from point i-1 to point i over pulseInterval[i], so pulseInterval[0] is
            // never read and the array needs as many entries as pulsePoints.
            Action action = new ScaleAction(gameObject, last, pulsePoints[i], pulseInterval[i], smooth);
            last = pulsePoints[i];

            sequence.AddAction(action);
        }

        Action repeat = new CallbackAction(repeatScalingActions);
        sequence.AddAction(repeat);

        ActionManager.Inst().AddAction(sequence);
	}
}
