using UnityEngine;

// Movement state of a monster, read by its animation script. NPCWalkAround moves the monster on
// the ground; this controller measures the speed and direction of that move and runs the
// monster's jump: Jump lifts it and sends DidJump, gravity brings it back to the height it left
// from and DidLand is sent there.
public class NPCController : MonoBehaviour {

	public float jumpSpeed = 8.0f;
	public float gravity = 20.0f;
	public bool canJump = true;

	private Vector3 moveDirection = Vector3.zero;
	private Vector3 lastPosition;
	private float verticalSpeed = 0.0f;
	private float moveSpeed = 0.0f;
	private float groundHeight = 0.0f;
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

		if (jumping) {
			verticalSpeed -= gravity * Time.deltaTime;
			Vector3 movement = new Vector3(0f, verticalSpeed * Time.deltaTime, 0f);
			CharacterController controller = GetComponent<CharacterController>();
			bool landed;
			if (controller) {
				landed = (controller.Move(movement) & CollisionFlags.CollidedBelow) != 0;
			} else {
				transform.position += movement;
				landed = false;
			}
			// Falling back to the take-off height ends the jump.
			if (landed || (verticalSpeed < 0f && transform.position.y <= groundHeight)) {
				Vector3 pos = transform.position;
				pos.y = Mathf.Max(pos.y, groundHeight);
				transform.position = pos;
				verticalSpeed = 0f;
				jumping = false;
				SendMessage("DidLand", SendMessageOptions.DontRequireReceiver);
			}
		}
		lastPosition = transform.position;
	}

	public void Jump() {
		if (!canJump || jumping) {
			return;
		}
		groundHeight = transform.position.y;
		verticalSpeed = jumpSpeed;
		jumping = true;
		SendMessage("DidJump", SendMessageOptions.DontRequireReceiver);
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
