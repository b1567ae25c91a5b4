using UnityEngine;

/// <summary>
/// Button handlers that only ask the StateManager to switch state.
/// </summary>
public class StartButton : MonoBehaviour {
	public StateManager sManager;

	// called by button Start
	public void StartPressed() {
		sManager.switchState (GameState.Play);
	}

	// called by button Restart
	public void RestartPressed() {
		sManager.switchState (GameState.Replay);
	}

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
