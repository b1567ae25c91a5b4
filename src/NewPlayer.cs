/*
 * Rolls a box to the right by turning a sphere pivot at its bottom-right corner, with the box
 * parented to that pivot. Start creates the pivot and attaches the box. Each FixedUpdate turns the
 * pivot a little. Once the turn built up reaches the length of the resting side, the pivot jumps
 * to the next corner and the resting side switches. Held mouse buttons stretch the box wider and
 * flatter, or narrower and taller.
 */
using UnityEngine;

public class NewPlayer : MonoBehaviour {
	private GameObject theRightBotAxis;
	/// <summary>
	/// Grows by RotationSpeed per second and is compared with the resting side's length; reaching
	/// it ends one roll step and resets it to 0.
	/// </summary>
	private float accoRotate = 0f;
	public float ScaleSpeed = 1f;
	public float RotationSpeed = 1f;
	public float maxX = 2f;
	public float minX = 1f;
	/// <summary>
	/// True while the side along local x rests on the ground; it flips at every roll step, which
	/// switches both the turn rate and the distance the pivot jumps.
	/// </summary>
	private bool isTouchingX = true;

	// Use this for initialization
	void Start () {
		theRightBotAxis = GameObject.CreatePrimitive(PrimitiveType.Sphere);
		SetAxis ();
	}

	// x direction will shrink and y direction expands
	void Shrink() {
		Vector3 theScale = transform.localScale;
		Vector3 thePos = transform.localPosition;
		// The bound is checked before the step, so x can end up to one step above maxX. With
		// ScaleSpeed 1 and maxX 2, each second adds 1 to x, takes 0.5 from y and lowers the local
		// position by 0.25, half the height lost.
		if( theScale.x <= maxX ) {
			theScale.x += ScaleSpeed * Time.deltaTime;
			theScale.y -= ( ScaleSpeed * (1f / maxX) )* Time.deltaTime;
			thePos.y -= ( ScaleSpeed * (1f / maxX) )/2f* Time.deltaTime;
		}
		transform.localScale = theScale;
		transform.localPosition = thePos;
	}

	// x direction will expand and y direction shrinks
	void Expand() {
		Vector3 theScale = transform.localScale;
		Vector3 thePos = transform.localPosition;
		if( theScale.x >= minX ) {
			theScale.x -= ScaleSpeed * Time.deltaTime;
			theScale.y += ( ScaleSpeed * (1f / maxX) )* Time.deltaTime;
			thePos.y += ( ScaleSpeed / 2f * (1f / maxX) )* Time.deltaTime;
		}
		transform.localScale = theScale;
		transform.localPosition = thePos;
	}

	void FixedUpdate () {
		PlayerMove();

		if(Input.GetMouseButton(0)) {
			Shrink();
		}

		if( Input.GetMouseButton(1) ) {
			Expand();
		}
	}

	void PlayerMove() {
		accoRotate += RotationSpeed * Time.deltaTime;
		Quaternion currentAngle = theRightBotAxis.transform.localRotation;
		Vector3 currentPos = theRightBotAxis.transform.localPosition;

		if( isTouchingX ) {
			// Writes the quaternion's z component directly rather than an angle, and divides by
			// the resting side, so a longer side turns more slowly.
			currentAngle.z -= 0.75f / transform.localScale.x * RotationSpeed * Time.deltaTime;
		} else {
			currentAngle.z -= 0.75f / transform.localScale.y * RotationSpeed * Time.deltaTime;
		}
		currentPos.x -= RotationSpeed * Time.deltaTime;
		theRightBotAxis.transform.localRotation = currentAngle;
		theRightBotAxis.transform.localPosition = currentPos;

		if( isTouchingX ) {
			if( accoRotate >= transform.localScale.x ) {
				transform.parent = null;
				// The pivot moves right by the length of the side that lands, to the next corner.
				currentPos += Vector3.right * transform.localScale.y;
				currentAngle.z = 0;
				theRightBotAxis.transform.localPosition = currentPos;
				theRightBotAxis.transform.localRotation = currentAngle;
				accoRotate = 0f;

				transform.parent = theRightBotAxis.transform;
				isTouchingX = !isTouchingX;
			}
		} else {
			if( accoRotate >= transform.localScale.y ) {
				transform.parent = null;
				currentPos += Vector3.right * transform.localScale.x;
				currentAngle.z = 0;
				theRightBotAxis.transform.localPosition = currentPos;
				theRightBotAxis.transform.localRotation = currentAngle;
				accoRotate = 0f;

				transform.parent = theRightBotAxis.transform;
				isTouchingX = !isTouchingX;
			}
		}
	}

	void SetAxis() {
		// locate the bottom right
		Vector3 thePos = transform.localPosition;
		Vector3 theScale = transform.localScale;
		theRightBotAxis.transform.position = new Vector3(thePos.x + theScale.x/2f, thePos.y - theScale.y/2f, thePos.z);
		transform.parent = theRightBotAxis.transform;
	}
}
