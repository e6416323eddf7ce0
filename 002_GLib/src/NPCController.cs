using UnityEngine;

// Movement state of a monster, read by its animation script. NPCWalkAround moves the monster on
// the ground; this controller measures the speed and direction of that move. Nothing in the game
// makes a monster jump, so IsJumping stays false.
public class NPCController : MonoBehaviour {

	private Vector3 moveDirection = Vector3.zero;
	private Vector3 lastPosition;
	private float moveSpeed = 0.0f;
	private bool jumping = false;

	void Awake () {
		moveDirection = transform.TransformDirection(Vector3.forward);
		lastPosition = transform.position;
	}

	void Update () {
		// Speed and direction on the ground plane since the last frame.
		Vector3 delta = transform.position - lastPosition;
		delta.y = 0f;
		moveSpeed = (Time.deltaTime > 0f) ? delta.magnitude / Time.deltaTime : 0f;
		if (delta != Vector3.zero) {
			moveDirection = delta.normalized;
		}

		lastPosition = transform.position;
	}

	public float GetSpeed() {
		return moveSpeed;
	}

	public bool IsJumping() {
		return jumping;
	}

	public Vector3 GetDirection() {
		return moveDirection;
	}
}
