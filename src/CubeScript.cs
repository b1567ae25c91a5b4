using UnityEngine;

public class CubeScript : MonoBehaviour {

    /// <summary>
    /// Stored only. Nothing in this script reads or changes it.
    /// </summary>
    public int index;
    
    // Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}
}
