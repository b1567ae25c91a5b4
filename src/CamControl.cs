/*
 * Keeps one camera trailing the player at a fixed offset and widens its field of view while the
 * left mouse button is held, easing both position and zoom toward their targets each frame.
 */
using UnityEngine;

public class CamControl : MonoBehaviour {
	private static CamControl instance;
	public static CamControl Instance{ get{ return instance;} set{ instance = value;}}

	public Transform player;
	public float maxFov = 55;
	public float camFovLerpSpeed = 2;
	public float camMoveSpeed = 3;

	private float targetFov;
	private float initFov;
	private Vector3 relPos;
	private bool follow = true;

    public void StopFollow()
    {
        follow = false;
    }

    public void StartFollow()
    {
        follow = true;
    }

	void Start()
	{
		// A second instance destroys its own game object, so the first one started stays as
		// Instance.
		if(instance != null){
		    Destroy(this.gameObject);
		    return;
		}
		instance = this;

		targetFov = initFov = camera.fieldOfView;
		// The offset comes from the starting positions, but its y is then forced to -1.5, so the
		// target always sits 1.5 units above the player: target y = player y + 1.5.
		relPos = player.transform.position - transform.position;
        relPos.y = -1.5f;
        StartFollow();
	} 

	void Update ()
	{
        FollowPlayer();
		UpdateFov();
    }

	private void UpdateFov()
	{
		// Zoom out if mouse is pressed
		if(Input.GetMouseButton(0)){
			// Grows 15 degrees per second while held, and the clamp below stops it at maxFov. For
			// example, starting from 40 it reaches 55 after one second.
			targetFov += 15 * Time.deltaTime;
		}else{ // Zoom back if mouse is not pressed
			targetFov = initFov;
		}
		// Clamped Fov
		targetFov = Mathf.Clamp(targetFov, initFov, maxFov);
		// Set Fov
		camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, targetFov, camFovLerpSpeed * Time.deltaTime);
	}

	private void FollowPlayer()
	{
        // Never follow if stopped.
        if (!follow) return;

		// Keep the camera foward the player
		Vector3 targetPos = player.transform.position - relPos;
	    // Each frame closes camMoveSpeed*deltaTime of the remaining gap, e.g. 3*0.016 ≈ 5% at 60
	    // fps, so the camera eases in and the easing depends on frame rate.
	    transform.position = Vector3.Lerp(transform.position, targetPos, camMoveSpeed *Time.deltaTime);
	}
}
