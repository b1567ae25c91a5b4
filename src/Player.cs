/*
 * Drives the player block: it rolls right about an empty pivot object at its bottom-right corner,
 * stretches or flattens with the mouse, and ends the run when a roll lands off a roof. Once the
 * game has left the Initial state, each FixedUpdate runs the landing wobble, the fall check, the
 * speed modifier, the roll and the scale change, in that order. A quarter turn of the pivot counts
 * as a landing. The pivot then moves to the next corner and the level manager is asked whether
 * that point lies over a block.
 */
using UnityEngine;

public class Player : MonoBehaviour {

	public StateManager sManager;
	public SkylineLevelManager levelManager;
	public GameObject landParticle;
	public GameObject normalEyes;
	public GameObject stretchEyes;
	private GameObject theRightBotAxis;
	public AudioSource theAs;
	public AudioClip PatSfx;
	public AudioClip BouncingHeavy;
	public AudioClip BouncingThin;
	public AudioClip Bouncing;
	public AudioClip RiseAndFallSfx;
	public AudioClip GameOverSfx;
	public GameObject SkylvlMgr;

	/// <summary>
	/// Phase counter for Shake: the block wobbles while this is below AnimSec. Start sets it to
	/// AnimSec, so nothing wobbles until the first good landing resets it to 0.
	/// </summary>
	private float accoRotate = 0f;
	private float angleInCurCycle = 0;
	[HideInInspector]
	public float ScaleSpeed = 1f;
	public bool isAlive = true;
	public float maxX = 2f;
	public float minX = 1f;

	public float AnimSec = 60f; // keep shaking for 60 frames
	public float Frequency = 4*6f; // Frequency of shaking
	public float WidthFactor = 5f; // Amplitude of shaking

	private float angleVelModifier = 1f; // jump in a game-theory way: not stable but not random
	private float scaleModifier = 1f; // start slow and go fast
	private bool isTouchingX = true;

	// Use this for initialization
	void Start () {
		// The pivot has no parent, so its localPosition, used as the rotation centre in Shrink,
		// Expand and Shake, equals its world position.
		theRightBotAxis = new GameObject();
		SetAxis ();

		// initial shaking
		accoRotate = AnimSec;

		// eyes
		RelaxEyes ();
	}

	void Shrink() {
		RelaxEyes ();

		Vector3 theScale = transform.localScale;

		// Widens by ScaleSpeed and flattens by ScaleSpeed/maxX per second, then moves the block by
		// half of each change. The sign tests compare the direction to the pivot with the block's
		// up and right axes, so the block moves toward the pivot vertically and away from it
		// sideways. With ScaleSpeed 1 and maxX 2 the moves are 0.25 and 0.5 per second.
		if( theScale.x <= maxX ) {
			theScale.x += ScaleSpeed * Time.deltaTime;
			theScale.y -= ( ScaleSpeed * (1f / maxX) )* Time.deltaTime;
			
			Vector3 center = theRightBotAxis.transform.localPosition;
			Vector3 playerPos = transform.position;
			Vector3 centerToPlayer = Vector3.Normalize (center - playerPos);
			float angle = Vector3.Angle (centerToPlayer, transform.up);
			int sign = (angle > 90 ? -1 : 1);
			transform.Translate (sign * Vector3.up * ScaleSpeed * (1f / maxX) / 2f * Time.deltaTime, Space.World);
			
			centerToPlayer = Vector3.Normalize (center - playerPos);
			angle = Vector3.Angle (centerToPlayer, transform.right);
			sign = (angle > 90 ? 1 : -1);
			transform.Translate (sign * Vector3.right * ScaleSpeed / 2f * Time.deltaTime, Space.World);
		}

		transform.localScale = theScale;
	}

	/// <summary>
	/// Returns the level manager's result for the pivot's x, true when that x lies within some
	/// block's horizontal extent; with no manager object or component it returns false.
	/// </summary>
	bool CheckDead() {
		// get the skylineLevelManager
		if (SkylvlMgr != null) { 
			SkylineLevelManager skylineLvlMgr = (SkylineLevelManager)SkylvlMgr.GetComponent("SkylineLevelManager");
			if (skylineLvlMgr != null) { 	    
				return skylineLvlMgr.CheckDead(theRightBotAxis.transform.position.x);
			}
		}
		return false;
	}

	void Expand() {
		StretchEyes ();

		Vector3 theScale = transform.localScale;
		if( theScale.x >= minX ) {
			Vector3 center = theRightBotAxis.transform.localPosition;
			Vector3 playerPos = transform.position;
			Vector3 centerToPlayer = Vector3.Normalize (center - playerPos);
			float angle = Vector3.Angle (centerToPlayer, transform.up);
			// Signs are the reverse of Shrink's, since here the block narrows and grows taller.
			int sign = (angle > 90 ? 1 : -1);
			transform.Translate (sign * Vector3.up * ScaleSpeed * (1f / maxX) / 2f * Time.deltaTime, Space.World);

			theScale.y += ( ScaleSpeed * (1f / maxX) )* Time.deltaTime;
			theScale.x -= ScaleSpeed * Time.deltaTime;

			centerToPlayer = Vector3.Normalize (center - playerPos);
			angle = Vector3.Angle (centerToPlayer, transform.right);
			sign = (angle > 90 ? -1 : 1);
			transform.Translate (sign * Vector3.right * ScaleSpeed / 2f * Time.deltaTime, Space.World);
		}
		transform.localScale = theScale;
	}

	// a function that shakes object
	void Shake(){

		Vector3 theScale = transform.localScale;

		if (accoRotate < AnimSec) {
			Vector3 center = theRightBotAxis.transform.localPosition;
			Vector3 playerPos = transform.position;
			Vector3 centerToPlayer = Vector3.Normalize (center - playerPos);
			float angle = Vector3.Angle (centerToPlayer, transform.up);
			// The amplitude falls linearly from WidthFactor to 0 as accoRotate nears AnimSec, e.g.
			// 5 at 0 and 2.5 at 30. accoRotate rises by Frequency per second, so the defaults give
			// 60/24 = 2.5 seconds of wobble.
			float width = WidthFactor * (AnimSec - accoRotate) / AnimSec;
			float shakeOffset = width * Mathf.Sin ((AnimSec / Mathf.PI / 2) * accoRotate);
			accoRotate += Frequency * Time.deltaTime;

			transform.Translate ((angle > 90 ? 1 : -1) * Vector3.up * shakeOffset * (1f / maxX) / 2f * Time.deltaTime, Space.World);
			theScale.y += shakeOffset * (1f / maxX) * Time.deltaTime;
			theScale.x -= shakeOffset * Time.deltaTime;
			
			centerToPlayer = Vector3.Normalize (center - playerPos);
			angle = Vector3.Angle (centerToPlayer, transform.right);				
			transform.Translate ((angle > 90 ? -1 : 1) * Vector3.right * shakeOffset / 2f * Time.deltaTime, Space.World);
		}
		
		transform.localScale = theScale;
	}

	// a function that indicates player has failed
	void Fall(){
		if (!isAlive) {
			// Hands the block to the physics engine so it drops once a landing has set isAlive to
			// false.
			rigidbody.isKinematic = false;
		}
	}

	void FixedUpdate () {
		if (sManager.gState == GameState.Initial) {
			return;
		}
		Shake ();
		Fall ();

		UpdateModifiers (); // determine some modifiers according to the run's state

		PlayerMove();
		if(Input.GetMouseButton(0)) {
			Shrink();
		} else {
			Expand();
		}
	}

	void UpdateModifiers() { // determine some modifiers according to the run's state
		angleInCurCycle = 360f - theRightBotAxis.transform.eulerAngles.z;

		// Four cycles per turn. At 0 degrees cos is 1, giving (2×0.6+0.4)×1.5 = 2.4. At 45 degrees
		// cos is -1, giving 0.4×1.5 = 0.6. So each quarter turn starts and ends fast and slows in
		// the middle.
		angleVelModifier = ((Mathf.Cos (angleInCurCycle * 4f * Mathf.PI / 180f) + 1f) * 0.6f + 0.4f) * 1.5f;
	}
	
	void PlayBounce(){

		float ratio = transform.localScale.x / transform.localScale.y;
		if (ratio < 4) {
			theAs.PlayOneShot (BouncingHeavy);
		} else {
			theAs.PlayOneShot (Bouncing);
		}
	}

	// called every frame
	void PlayerMove() {

		// tranform theRightBotAxis 
		Vector3 currentPos = theRightBotAxis.transform.localPosition;
		theRightBotAxis.transform.RotateAround (
			Vector3.back,					// axis to rotate around
			levelManager.angleSpeeds[levelManager.curLevel] * Time.deltaTime * angleVelModifier	// value to rotate
			);
		
		// adjust rotation to maintain a consistent amount of rotation between frames
			if( theRightBotAxis.transform.eulerAngles.z >= 268.5 ){
			// Turning about the back axis lowers eulerAngles.z from 360, so 270 marks a quarter
			// turn. The window is 3 degrees wide, so a step larger than that can pass it without a
			// landing.
			if (theRightBotAxis.transform.eulerAngles.z <= 271.5){
				Vector3 tmp = theRightBotAxis.transform.eulerAngles;
				tmp.z = 270f;
				theRightBotAxis.transform.eulerAngles = tmp;
				if( isTouchingX ) { 
					// Unparenting keeps the block's world pose while the pivot moves and resets;
					// reparenting makes the next roll turn it about the new corner.
					transform.parent = null;
					currentPos += Vector3.right * transform.localScale.y;
					theRightBotAxis.transform.localPosition = currentPos;
					theRightBotAxis.transform.localRotation = Quaternion.identity;
					
					transform.parent = theRightBotAxis.transform;
					isTouchingX = !isTouchingX;
					
					// send a message to check if game is over.
					isAlive = CheckDead ();
					// Once the game is over, landings change nothing here; a particle left by a
					// good landing is destroyed after 2 seconds.
					if( sManager.gState != GameState.GameOver ) {
						if( isAlive ) {
							accoRotate = 0f;//reset the rotation counter only if player is good
							
							// play sound
							PlayBounce ();
							GameObject particle = (GameObject)Instantiate (landParticle, theRightBotAxis.transform.localPosition, Quaternion.identity);
							Destroy (particle, 2f);
						} else {
							theAs.PlayOneShot (GameOverSfx);
							sManager.switchState (GameState.GameOver);
						}
					}
				} else {
					transform.parent = null;
					currentPos += Vector3.right * transform.localScale.x;
					theRightBotAxis.transform.localPosition = currentPos;
					theRightBotAxis.transform.localRotation = Quaternion.identity;
					
					transform.parent = theRightBotAxis.transform;
					isTouchingX = !isTouchingX;
					
					// send a message to check if game is over.
					isAlive = CheckDead ();
					if( sManager.gState != GameState.GameOver ) {
						if( isAlive ) {
							accoRotate = 0f;//reset the rotation counter only if player is good
							
							// play sound
							PlayBounce ();
							GameObject particle = (GameObject)Instantiate (landParticle, theRightBotAxis.transform.localPosition, Quaternion.identity);
							Destroy (particle, 2f);
						} else {
							theAs.PlayOneShot (GameOverSfx);
							sManager.switchState (GameState.GameOver);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Places the pivot at the block's bottom-right corner from its centre and half its scale, then
	/// parents the block to it.
	/// </summary>
	void SetAxis() {
		// locate the bottom right
		Vector3 thePos = transform.localPosition;
		Vector3 theScale = transform.localScale;
		theRightBotAxis.transform.position = new Vector3(thePos.x + theScale.x/2f, thePos.y - theScale.y/2f, thePos.z);
		transform.parent = theRightBotAxis.transform;
	}

	void StretchEyes(){
		normalEyes.SetActive (false);
		stretchEyes.SetActive (true);
	}

	void RelaxEyes(){
		normalEyes.SetActive (true);
		stretchEyes.SetActive (false);
	}

}
