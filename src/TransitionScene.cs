/*
 * Waits 0.01 seconds after starting, then fades into MainScene with a near-black color.
 */
using UnityEngine;
using System.Collections;

public class TransitionScene : MonoBehaviour {

	void Start () {
        StartCoroutine(DoLoadMainScene());
	}
	
	void Update () {
	
	}

    IEnumerator DoLoadMainScene()
    {
        yield return new WaitForSeconds(0.01f);
        AutoFade.LoadLevel("MainScene", 0f, 0.05f, new Color(0.02f, 0.02f, 0.02f));
    }
}
