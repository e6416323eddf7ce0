/*
 * Drives a CharacterController from on-screen joysticks. Each Update eases the camera-relative
 * stick direction into moveDirection and moveSpeed, lets an active rush override both, applies
 * gravity, moves, and turns to face moveDirection. It then sweeps a sphere ahead, sends OnHit to
 * what it touches and to nearby "corpse"-tagged objects, and adds them to killCount, shown in the
 * GUIText of the "CurrentScore" object. Awake spawns both joysticks from a prefab; OnEnable and
 * OnDisable switch them on and off.
 */
using UnityEngine;

[RequireComponent (typeof (CharacterController))]
class SuperKnightController : MonoBehaviour {
	
	public float speed = 3.0f;
	public float jumpSpeed = 8.0f;
	public float gravity = 20.0f;
	public float smoothSpeed = 10.0f;
	public float smoothDirection = 10.0f;

	public bool  canJump = true;

	public GameObject hudObj;
	public int		  killCount;
	
	public float hitTimer		= 0.001f;
	public float hitTimerMax	= 0.001f;

	public Vector3 rushDestPos;
	public bool  rushRunning;

	public GameObject joystickPrefab;
	public Joystick joystickLeft;
	public Joystick joystickRight;


	
	// speed that will be calculated in update 
	private float verticalSpeed;
	/// <summary>
	/// Unit direction the character moves and faces; set from the transform in Awake, eased toward
	/// stick or rush targets, and handed to LookRotation every Update.
	/// </summary>
	private Vector3 moveDirection = Vector3.zero;
	private float moveSpeed;
	
	
	// grounding in last state 
	private bool grounded  = false; 
	private bool jumping   = false; 
	
	void  Awake (){
	
		moveDirection = transform.TransformDirection(Vector3.forward);
		hudObj = GameObject.Find("CurrentScore");
		if(hudObj){
			
			hudObj.GetComponent<GUIText>().text = ""+killCount;
			
		}
/////////////////////////////////////////////////////////////////////////////////
// UI Joystick
		if (joystickPrefab) {
			
			GameObject joyL = (GameObject)Instantiate(joystickPrefab);
			joyL.name = "Joystick Left";
			joystickLeft = joyL.GetComponent<Joystick>();
			
			GameObject joyR = (GameObject)Instantiate(joystickPrefab);
			joyR.name = "Joystick Right";
			joystickRight = joyR.GetComponent<Joystick>();
		
			// Enables the joysticks just created, which did not exist yet when they could first be
			// enabled.
			OnEnable();
			
			GUITexture b = joyR.GetComponent<GUITexture>();
			
			// Mirrors the inset across the screen; e.g. screen width 800, inset x 20, width 100
			// gives x = 680, so the right stick sits 20 px from the right edge.
			float x = Screen.width - b.pixelInset.x - b.pixelInset.width;
			b.pixelInset = new Rect( x, b.pixelInset.y, b.pixelInset.width, b.pixelInset.height );
		}
	}
	
	
	void  UpdateSmoothedMovementDirection (){

		Transform cameraTransform = Camera.main.transform;
		                  
		Vector3 forward = cameraTransform.TransformDirection(Vector3.forward);
		                
		forward.y = 0;
		forward = forward.normalized;
		
		// Right vector relative to the camera
		// Always orthogonal to the forward vector
		Vector3 right = new Vector3(forward.z, 0, -forward.x);
		
// UI Joystick Input
			
		Vector3 UIdirection = joystickLeft.position.x * right + joystickLeft.position.y * forward;
		
		// Smooth the speed based on the current target direction
		if (UIdirection != Vector3.zero) {
			
			// Smooth the direction
			moveDirection = Vector3.Lerp (moveDirection, UIdirection, smoothDirection * Time.deltaTime);				
			moveDirection = moveDirection.normalized;
		}
		
		float curSmooth = smoothSpeed * Time.deltaTime;
	
		// Choose target speed (only use the relevant one (airborne or grounded))
		if(!grounded)curSmooth = curSmooth * 0.5f;
			
		// Speed eases toward stick deflection times speed, plus 15%. In the air, curSmooth is
		// halved, so it eases half as fast.
		moveSpeed = Mathf.Lerp (moveSpeed, UIdirection.magnitude * speed * 1.15f, curSmooth);

	}
	
	
	
	void  Update (){
		
		
		UpdateSmoothedMovementDirection();
		//rush Update
		rushUpdate();
		
		// apply gravity
		if(grounded) verticalSpeed = 0;
		// A grounded character still gets one frame of gravity, keeping a small downward move so
		// Move keeps reporting a Below collision.
		verticalSpeed -= gravity * Time.deltaTime;
		
		Vector3 movement = moveDirection * moveSpeed + new Vector3(0, verticalSpeed, 0);
		// Speeds are in units per second; scaling once here turns them into this frame's
		// displacement.
		movement *= Time.deltaTime;
		
		// thats probably not the fastest but we do that only ones per frame
		CharacterController controller = GetComponent<CharacterController>();
		
		CollisionFlags flags = controller.Move(movement);
		grounded = (flags & CollisionFlags.Below) != 0;
		
		
		// adjust forward direction to velocity direction
		transform.rotation = Quaternion.LookRotation(moveDirection);
		
		if(grounded && jumping){
			jumping = false;
			SendMessage("DidLand", SendMessageOptions.DontRequireReceiver);
			
			
		}
		
		// The attack sweep runs every frame along the current facing, not only on input.
		OnFireAll(transform.forward);
		
	}
	
	public void DoRushInit( Vector3 pos){
		rushInit(pos);
	}
	public void DoRush(Vector3 dir){
		
		
		transform.forward	= dir;
		// Rush target is 10 units ahead along dir; rushUpdate then steers toward it.
		rushDestPos 	= transform.position + transform.forward * 10f;
		rushRunning = true;
		
		
	}
	
	public void rushInit(Vector3 pos){
		
		
		// pos is a screen point; the ray reaches 100 units and the target is set 1 unit above the
		// hit. A miss leaves any rush unchanged.
		Ray aRay = Camera.main.ScreenPointToRay(pos);
		RaycastHit hit ;

		if( Physics.Raycast(aRay,out hit,100.0f)){
			
			rushDestPos		= hit.point + new Vector3(0,1,0);
			rushRunning 	= true;
		}
	}
	
	public void rushUpdate(){
		
		if(rushRunning){
			
			// Runs after the stick update, so it overrides it; speed is reset to 50 each frame,
			// then eased toward distance × speed, e.g. 4 units left with speed 3 eases toward 12.
			moveSpeed = 50f;
			Vector3 dir 	= rushDestPos - transform.position;
			dir.y			= 0;
			
			// Within 1 unit the rush ends with speed 0, though direction may still ease this
			// frame.
			if(dir.magnitude <1f){
				rushRunning = false;
				moveSpeed	= 0;
			}
		
				
			if (dir != Vector3.zero) {
						
					// Smooth the direction
				moveDirection = Vector3.Lerp (moveDirection, dir, smoothDirection * Time.deltaTime);				
				moveDirection = moveDirection.normalized;
				float curSmooth = smoothSpeed * Time.deltaTime;
				moveSpeed = Mathf.Lerp (moveSpeed, dir.magnitude * speed, curSmooth);
			}
		}
	}
	
	public float GetSpeed(){
		return moveSpeed;
	}
	public bool IsJumping(){
		return jumping;
	}
	
	public Vector3 GetDirection (){
		return moveDirection;
	}
	
	public void ResetDirection(){
		moveDirection = transform.forward;
	}
	
	public void OnFire(){
			
			RaycastHit hit ;
			Vector3 pos		 = transform.position;
			Debug.Log(pos);
			// Radius 0.6 swept 0.6 units ahead; only the first hit receives OnHit.
			Physics.SphereCast(pos,0.6f,transform.forward,out hit , 0.6f);
			Debug.Log(hit.transform);
			if(hit.transform)
		{
				hit.transform.root.SendMessage("OnHit", SendMessageOptions.DontRequireReceiver);
		
		}
	}
	
	public void OnFireAll(Vector3 dir){
			RaycastHit[] hitList;
			Vector3 pos	 = transform.position;
			// Radius 2 swept 2 units; each collider hit adds one to killCount, every frame it is
			// touched.
			hitList			= Physics.SphereCastAll(pos,2f, dir,2f);
			
			
			killCount 		+= hitList.Length;
			updateScore();
		
			foreach (RaycastHit hit in hitList) {
			if(hit.transform)
			{
				hit.transform.root.SendMessage("OnHit", SendMessageOptions.DontRequireReceiver);
		
			}	
			}
		
			// search the corpse
			int killa = 0;
		
			GameObject[] corpses = (GameObject[]) GameObject.FindGameObjectsWithTag("corpse");
		
			foreach(GameObject corpse in corpses){
				if(corpse.transform)
				{
					// Corpses within 1.6 units of the character also get OnHit and count toward
					// killCount.
					if( (corpse.transform.position - transform.position).magnitude < 1.6){
						killa ++;
						corpse.transform.root.SendMessage("OnHit", SendMessageOptions.DontRequireReceiver);	
					}		
				}	
			}
		
			killCount		+= killa;
			updateScore();
		
	}
	public void updateScore(){
		if(hudObj){
			
			hudObj.GetComponent<GUIText>().text = ""+killCount;
			
		}
	}
	
	public void OnDisable(){
		if(joystickLeft)joystickLeft.enabled = false;
		if(joystickRight)joystickRight.enabled = false;
	}
	
	public void OnEnable(){
		if(joystickLeft)joystickLeft.enabled = true;
		if(joystickRight)joystickRight.enabled = true;
	}
	
}
