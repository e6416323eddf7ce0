/*
 * Moves the player with a CharacterController. The left virtual joystick is read relative to the
 * camera, and gravity, jumping and facing are applied each frame. It also turns fire and skill
 * buttons into the DidFire and DidAttakSkill messages under a short cooldown. SuperFatAnimation
 * sends back freeze and rush commands. Its clip events call the OnFire methods, which send OnHit
 * to targets in range and add to killCount shown in the CurrentScore text. In Update, rushUpdate
 * runs after the freeze zeroes moveSpeed, so a rush can still move the character during an attack.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterController))]

internal class SuperFatController : MonoBehaviour {
	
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
	
	public GameObject hudObj;
	/// <summary>
	/// Increased by the number of targets each OnFire method sends OnHit to.
	/// </summary>
	public int killCount;
	
	public GameObject joystickPrefab;
	
    public Joystick joystickLeft;
    public Joystick joystickRight;
	
	public Joystick joystickCenter;
	
	/// <summary>
	/// Cooldown shared by fire and skill. Each triggers at most once per 0.2 s while its button is
	/// held.
	/// </summary>
	public float hitTimerMax = 0.2f;
	public float hitTimer = 0;
	
	/// <summary>
	/// Cleared and set by the freeze messages from SuperFatAnimation.
	/// </summary>
	public bool bMove = true;
	public bool bFace = true;
	
	
	void FreezMove()
	{
		bMove = false;
	}
	
	void UnFreezMove()
	{
		bMove = true;
		
		SwitchTrail(0,false);
		SwitchTrail(1,false);
	}
	
	void FreezFace()
	{
		bFace = false;
	}
	
	void UnFreezFace()
	{
		bFace = true;
		
		SwitchTrail(0,false);
		SwitchTrail(1,false);
		
	}
	
	
	/// <summary>
	/// Id 0 selects the skill trail and id 1 the attack trail. Only the first object with that tag
	/// is affected, and a missing object is ignored.
	/// </summary>
	void SwitchTrail(int id ,bool b)
	{
		string tagName = string.Empty;
		
		if(id == 0)
		{
			tagName = "trail_skill";
		}
		
		if(id == 1)
		{
			tagName = "trail_atk";
		}
		
		GameObject attackTrail = GameObject.FindGameObjectWithTag(tagName);
		
		if(attackTrail)
		{
			TrailRenderer trailRender = attackTrail.GetComponent<TrailRenderer>();
			trailRender.enabled = b;
		}
		
	}

	// Use this for initialization
	void Awake () {
		moveDirection = transform.TransformDirection(Vector3.forward);
		
		// The score text is found by object name and shows killCount from the start.
		hudObj = GameObject.Find("CurrentScore");
		if(hudObj)
		{
			hudObj.GetComponent<GUIText>().text = killCount + string.Empty;
		}
		
		
		
		// Three joysticks are cloned from one prefab: the left clone keeps the prefab's inset and
		// the other two are moved toward the right edge.
		if(joystickPrefab)
		{
			GameObject clone1 = (GameObject) GameObject.Instantiate(joystickPrefab);
			clone1.name = "Joystick Left";
			
			joystickLeft = clone1.GetComponent<Joystick>();
			GameObject clone2 = (GameObject) GameObject.Instantiate(joystickPrefab);
			clone2.name = "Joystick Right";
			
			joystickRight = clone2.GetComponent<Joystick>();
			
			GameObject clone3 = (GameObject) GameObject.Instantiate(joystickPrefab);
			clone3.name = "Joystick Center";
			
			joystickCenter = clone3.GetComponent<Joystick>();
			
			GUITexture texR = clone2.GetComponent<GUITexture>();
			// Mirrors the inset horizontally. On an 800 px screen with x 20 and width 100, x
			// becomes 680, leaving the same 20 px margin on the right.
			float posX_R = Screen.width - texR.pixelInset.x - texR.pixelInset.width;	
			texR.pixelInset = new Rect(posX_R,texR.pixelInset.y,texR.pixelInset.width,texR.pixelInset.height);
			
			
			GUITexture texC = clone3.GetComponent<GUITexture>();
			// Offset by one more button width: with the same numbers, x becomes 580.
			float posX_C = Screen.width - texC.pixelInset.x - (texC.pixelInset.width * 2);	
			texC.pixelInset = new Rect(posX_C,texC.pixelInset.y,texC.pixelInset.width,texC.pixelInset.height);
			
			
		}
		
		SwitchTrail(0,false);
		SwitchTrail(1,false);
	}
	
	void UpdateSmoothedMovementDirection ()
	{
		// Find out which way is "forward" and then calculate the direction
		
		// relative to that
		Transform cameraTransform = Camera.main.transform;
		// Flattening to the ground plane keeps a tilted camera from reducing forward speed.
		Vector3 forward = cameraTransform.TransformDirection(Vector3.forward);
		forward.y = 0;
		forward = forward.normalized;

		// Rotates forward 90 degrees about the up axis: forward (0,0,1) gives right (1,0,0).
		Vector3 right = new Vector3(forward.z, 0, -forward.x);
		
		// joystickLeft must be set, from the prefab in Awake or in the inspector.
		Vector3 targetDirection = joystickLeft.position.x * right + joystickLeft.position.y * forward;
		
		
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
			// Speed changes half as fast while airborne.
			curSmooth *= 0.5f;
	    }
			
		// With smoothSpeed 10 and a 0.02 s frame, the speed covers 20 percent of the gap to its
		// target each frame.
		moveSpeed = Mathf.Lerp(moveSpeed, targetDirection.magnitude * speed, curSmooth);
	

	}
	// Update is called once per frame
	void Update () {
		
		
		
		UpdateSmoothedMovementDirection();
		
		
		// Zeroed before rushUpdate, so only a rush moves the character while frozen.
		if(!bMove)
		{
			moveSpeed = 0;
		}

		rushUpdate();

		// if grounded, exert zero vertical speed
		// partly for GC, partly for CharacterController.Move
		//
		// in air, jump!
		if(grounded)
		{
		    verticalSpeed = 0f;
			
			if (canJump && Input.GetButton("Jump"))
			{
				verticalSpeed = jumpSpeed;
				jumping = true;
				SendMessage("DidJump", SendMessageOptions.DontRequireReceiver);
			}
		}

		// Applied even when grounded, so each Move pushes slightly down and CollidedBelow keeps
		// being reported.
		verticalSpeed -= gravity * Time.deltaTime;
		
		Vector3 movement = moveDirection * moveSpeed + new Vector3(0f, verticalSpeed, 0f);
		
		movement *= Time.deltaTime;
		
		CharacterController controller = GetComponent<CharacterController>();
		CollisionFlags flags = controller.Move(movement);
		
		grounded = (flags & CollisionFlags.CollidedBelow) != 0;
		
		// Facing stays fixed while frozen, so the last attack keeps its direction.
		if(bFace)
		{
			transform.rotation = Quaternion.LookRotation(moveDirection);
		}
		
		
		// detect touch
		
		if(grounded && jumping)
		{
			jumping = false;
			SendMessage("DidLand", SendMessageOptions.DontRequireReceiver);
		}
		
		
		if (hitTimer > 0) {
			hitTimer -= Time.deltaTime;
		}
		
		
		// Inputs are polled after movement; the cooldown in DoFire and DoSkill limits repeats.
		if (Input.GetButton("Fire1")) {
			
			DoFire();
		}
		
		if (Input.GetButton("Fire2")) {
			DoSkill();
		}
		
	}
	
	/// <summary>
	/// Shows the attack trail, hides the skill trail and starts the cooldown.
	/// </summary>
	public void DoFire()
	{
			if (hitTimer <= 0) {
				
				SwitchTrail(0,false);
				SwitchTrail(1,true);
				
				SendMessage("DidFire", SendMessageOptions.DontRequireReceiver);
				hitTimer = hitTimerMax;
			}
		
	}
	
	public void DoSkill()
	{
	
		if (hitTimer <= 0) {
			
			SwitchTrail(0,true);
			SwitchTrail(1,false);
				
			SendMessage("DidAttakSkill", SendMessageOptions.DontRequireReceiver);
			hitTimer = hitTimerMax;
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
	
	
	/// <summary>
	/// One sphere cast of radius 0.6 and length 0.6 along forward; only the root of the first hit
	/// gets OnHit, and killCount is unchanged.
	/// </summary>
	public void OnFire()
	{
		RaycastHit rayCastHit;  //오브젝트의 정보를 받아옴(충돌감지)
            Vector3 attackPos= this.transform.position; //attackPos = position
     		Debug.Log(attackPos);
		
            Physics.SphereCast(attackPos, 0.6f, this.transform.forward, out rayCastHit, 0.6f); 
		
			Debug.Log(rayCastHit.transform );
		
            if (rayCastHit.transform) //SphereCast로 히트된 오브젝트가 있는지 체크
            {
                rayCastHit.transform.root.SendMessage("OnHit", SendMessageOptions.DontRequireReceiver);
            }
	}
	
	
	public void OnFireAll()
	{
		RaycastHit[] hitResult;  //오브젝트의 정보를 받아옴(충돌감지)
		 Vector3 attackPos= this.transform.position; //attackPos = position
		
		// The sweep starts 0.1 behind the character with radius 1.6 and length 1.6.
		hitResult = Physics.SphereCastAll(attackPos - this.transform.forward*0.1f, 1.6f, this.transform.forward* 0.1f, 1.6f); 
		killCount += hitResult.Length;
		
		updateScore();
        foreach (RaycastHit raycastHit in hitResult)
 		{
            if (raycastHit.transform)
            {
                raycastHit.transform.root.SendMessage("OnHit", SendMessageOptions.DontRequireReceiver);
            }
 		}
		
		int addHitNum = 0;
		// Each object tagged corpse within 1.6 units is also hit, by distance alone. The two
		// passes are independent, so an object found by both is hit and counted twice.
		GameObject[] objResult = GameObject.FindGameObjectsWithTag("corpse");
		foreach (GameObject obj in objResult)
 		{
 			if (obj.transform)
            {
				if((obj.transform.position - transform.position).magnitude < 1.6)
				{ 
					addHitNum ++;
					obj.transform.root.SendMessage("OnHit", SendMessageOptions.DontRequireReceiver);
				}
            }
 		}
		
		killCount += addHitNum;
		updateScore();
		
	}
	
	public void OnFireLastAll()
	{
		RaycastHit[] hitResult;  //오브젝트의 정보를 받아옴(충돌감지)
		 Vector3 attackPos= this.transform.position; //attackPos = position
		
		// Same sweep as OnFireAll but 2.6 long, and the tagged-object pass uses a tighter 0.6
		// radius.
		hitResult = Physics.SphereCastAll(attackPos - this.transform.forward*0.1f, 1.6f, this.transform.forward* 0.1f, 2.6f); 
		killCount += hitResult.Length;
		
		updateScore();
        foreach (RaycastHit raycastHit in hitResult)
 		{
            if (raycastHit.transform)
            {
                raycastHit.transform.root.SendMessage("OnHit", SendMessageOptions.DontRequireReceiver);
            }
 		}
		
		
		int addHitNum = 0;
		GameObject[] objResult = GameObject.FindGameObjectsWithTag("corpse");
		foreach (GameObject obj in objResult)
 		{
 			if (obj.transform)
            {
				if((obj.transform.position - transform.position).magnitude < 0.6)
				{ 
					addHitNum ++;
					obj.transform.root.SendMessage("OnHit", SendMessageOptions.DontRequireReceiver);
				}
            }
 		}
		
		killCount += addHitNum;
		updateScore();

		
		// The shake follows only the final combo hit.
		CameraShake();
		
	}
	
	/// <summary>
	/// The skill hits every object tagged corpse within 3.6 units, with no physics cast.
	/// </summary>
	public void OnFireSkillAll()
	{
		int addHitNum = 0;
		GameObject[] objResult = GameObject.FindGameObjectsWithTag("corpse");
		foreach (GameObject obj in objResult)
 		{
 			if (obj.transform)
            {
				if((obj.transform.position - transform.position).magnitude < 3.6)
				{ 
					
					obj.transform.root.SendMessage("OnHit", SendMessageOptions.DontRequireReceiver);
				
					addHitNum ++;
				}
            }
			
 		}
		
		killCount += addHitNum;
		updateScore();
		
	}

	
	
	/// <summary>
	/// Looks up the camera by object name; its Animation component must have a camera_shake clip.
	/// </summary>
	public void CameraShake()
	{
		GameObject mainObj = GameObject.Find("Main Camera");
		
		if(mainObj)
		{
			Animation cameraAnim = mainObj.GetComponent<Animation>();
			
			// Queued after any camera animation already playing completes.
			cameraAnim.CrossFadeQueued ("camera_shake", 0.0f, QueueMode.CompleteOthers);
			
		}
	}
	
	public void updateScore()
	{
		if(hudObj)
		{
			hudObj.GetComponent<GUIText>().text = killCount + string.Empty;
		}
	}

	
	/// <summary>
	/// The joysticks are separate objects, so they are switched off and on together with this
	/// component.
	/// </summary>
	public void OnDisable()
	{
		if (joystickLeft) {
		joystickLeft.enabled=false;	
		}
		
		if (joystickRight) {
		joystickRight.enabled=false;	
		}
		
		if (joystickCenter) {
		joystickCenter.enabled=false;	
		}
	}
	
	public void OnEnable()
	{
		if (joystickLeft) {
		joystickLeft.enabled=true;	
		}
		
		if (joystickRight) {
		joystickRight.enabled=true;	
		}
		
		if (joystickCenter) {
		joystickCenter.enabled=true;
		}
	}
	
	
	public Vector3 rushDestPos;
	public bool rushRunning = false;
	
	
	public int rushMoveSpeed;
	/// <summary>
	/// Targets 2 units ahead at speed 5; DoRush below uses speed 1.
	/// </summary>
	public void DoRushLast()
	{
		rushMoveSpeed =5 ;
		
		rushDestPos = this.transform.position + this.transform.forward* 2;
		
		rushRunning = true;
		
	}
	
	public void DoRush()
	{
		rushMoveSpeed = 1;;
		rushDestPos = this.transform.position + this.transform.forward* 2;
		rushRunning = true;
		
	}
	
	/// <summary>
	/// While a rush runs, moveSpeed and moveDirection are overridden toward rushDestPos, ignoring
	/// height.
	/// </summary>
	public void rushUpdate()
	{
		
		if(rushRunning)
		{
			moveSpeed = rushMoveSpeed;
			
			Vector3 targetDirection = rushDestPos - this.transform.position;
			targetDirection.y = 0;
			
			// The rush stops within 1 unit, so a 2-unit rush covers about 1 unit.
			if(targetDirection.magnitude < 1f)
			{
				rushRunning = false;
				moveSpeed = 0;
			}
		
			// Smooth the speed based on the current target direction
			if (targetDirection != Vector3.zero) {
							// Grab the current movement direction
							moveDirection = Vector3.Lerp(moveDirection, targetDirection, smoothDirection * Time.deltaTime);
				
							// Normalise the direction so we don't end up with
							// diagnal moement being faster
							moveDirection = moveDirection.normalized;
	
			
							// Smooth out the actual movement speed within the 
							// defined smoothness value
							float curSmooth = smoothSpeed * Time.deltaTime;
				
			
							// moveSpeed starts from the rush speed and moves toward distance times
							// speed. With rush speed 5, distance 2 and speed 3 the target is 6,
							// and a 0.2 factor gives 5.2.
							moveSpeed = Mathf.Lerp(moveSpeed, targetDirection.magnitude * speed, curSmooth);
					}
			
		}
		
	}
}
