using UnityEngine;

[RequireComponent(typeof(CharacterController))]

internal class SuperCorpseController : MonoBehaviour {
	
	public float speed = 3f;
	
	public float jumpSpeed = 8.0f;
	public float gravity = 20.0f;
	public float smoothSpeed = 10f;
	public float smoothDirection = 10f;
	public bool canJump = true;
	
	private Vector3 moveDirection = Vector3.zero;
	private float verticalSpeed = 0.0f;
	private float moveSpeed = 0.0f;
	private bool grounded = false;
	private bool jumping = false;
	
	// Use this for initialization
	void Awake () {
		// Starts facing the object's own forward, so LookRotation never gets a zero vector before
		// the first input.
		moveDirection = transform.TransformDirection(Vector3.forward);
	}
	
	void UpdateSmoothedMovementDirection ()
	{
		// Find out which way is "forward" and then calculate the direction
		
		// relative to that
		Transform cameraTransform = Camera.main.transform;
		Vector3 forward = cameraTransform.TransformDirection(Vector3.forward);
		forward.y = 0;
		forward = forward.normalized;

		// This is forward turned 90 degrees clockwise about Y, giving camera-relative right on the
		// ground plane.
		Vector3 right = new Vector3(forward.z, 0, -forward.x);
		
		Vector3 targetDirection = Input.GetAxis("Horizontal") * right + Input.GetAxis("Vertical") * forward;
		
		
		// Smooth the speed based on the current target direction
		if (targetDirection != Vector3.zero) {
						// Grab the current movement direction
						moveDirection = Vector3.Lerp(moveDirection, targetDirection, smoothDirection * Time.deltaTime);
			
						// Normalise the direction so we don't end up with
						// diagnal moement being faster
						moveDirection = moveDirection.normalized;
				}

		
		// Smooth out the actual movement speed within the 
		// defined smoothness value
		float curSmooth = smoothSpeed * Time.deltaTime;
		
		// consider in air turn speed serious effect
		if( grounded == false )
		{
			// In the air, speed follows the input half as fast.
			curSmooth *= 0.5f;
	    }
			
		// Eases toward input strength times speed. At smoothSpeed 10 and 60 fps the factor is
		// about 0.17 per frame.
		moveSpeed = Mathf.Lerp(moveSpeed, targetDirection.magnitude * speed, curSmooth);
	

	}
	// Update is called once per frame
	void Update () {
		
		
		UpdateSmoothedMovementDirection();

		// if grounded, exert zero vertical speed
		// partly for GC, partly for CharacterController.Move
		//
		// in air, jump!
		if(grounded)
		{
		    verticalSpeed = 0f;
			
			if (canJump && Input.GetButton("Jump"))
			{
				// Unlike the fighter controller, jumping adds no upward speed here. It only sets
				// the jump flag and sends DidJump.
				verticalSpeed = 0f;
				jumping = true;
				SendMessage("DidJump", SendMessageOptions.DontRequireReceiver);
			}
		}

		// Gravity is applied even when grounded, so Move always pushes down and the CollidedBelow
		// flag stays set while on the floor.
		verticalSpeed -= gravity * Time.deltaTime;
		
		Vector3 movement = moveDirection * moveSpeed + new Vector3(0f, verticalSpeed, 0f);
		
		movement *= Time.deltaTime;
		
		CharacterController controller = GetComponent<CharacterController>();
		CollisionFlags flags = controller.Move(movement);
	
		// Grounded is read from this frame's Move, so the jump check above uses the previous
		// frame's contact.
		grounded = (flags & CollisionFlags.CollidedBelow) != 0;
		
		transform.rotation = Quaternion.LookRotation(moveDirection);

		
		// detect touch
		
		if(grounded && jumping)
		{
			jumping = false;
			SendMessage("DidLand", SendMessageOptions.DontRequireReceiver);
		}
		
	}

	
	public float GetSpeed()
	{
		return moveSpeed;
	}
	
	public bool IsJumping()
	{
		return jumping;
	}
	
	public Vector3 GetDirection()
	{
		return moveDirection;
	}

}
