using UnityEngine;

public class Runner : MonoBehaviour {
	/// <summary>
	/// Static, so other code can read the runner's x without holding a reference.
	/// </summary>
	public static float distanceTraveled;
	
	// Update is called once per frame
	void Update () {
		distanceTraveled = transform.position.x;
	}
}
