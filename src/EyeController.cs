/*
 * Each frame, sets this object's local y scale to its starting y scale divided by the runner's x
 * scale, and its local x to its starting x plus that runner scale times modifier.
 */
using UnityEngine;

public class EyeController : MonoBehaviour {

    public GameObject runner;
    public float modifier;
    private Vector3 initialScale;
    private Vector3 initialPos;
    private bool initialized;

    void Start()
    {
        if (!initialized)
        {
            initialScale = transform.localScale;
            initialPos = transform.localPosition;
            initialized = true;
        }
    }

	void Update () 
    {
        Vector3 scale = transform.localScale;
        Vector3 position = transform.localPosition;

        // Example: a starting y scale of 1 and a runner x scale of 2 give a y scale of 0.5.
        scale.y = initialScale.y / runner.transform.localScale.x;
        position.x = initialPos.x + runner.transform.localScale.x * modifier;

        transform.localPosition = position;
        transform.localScale = scale;
	}
}
