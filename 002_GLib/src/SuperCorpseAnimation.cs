/*
 * Drives a monster's Animation component. Each frame it crossfades to a move loop or an idle loop,
 * chosen by WalkAround.IsMoving, or to a dead loop once OnDead has run. One-shot attack, hit and
 * death clips are set up in Start on a higher layer and are played when the DidJump, OnAttack and
 * OnDead messages arrive. Events added to the attack clips are forwarded as OnAttackFlush. An
 * event on the move clip pushes the root forward by the offset of a child named APControl.
 */
using UnityEngine;

internal class SuperCorpseAnimation : MonoBehaviour {

	/// <summary>
	/// Set by DidJump, frozen by Update once its time passes landBounceTime while
	/// SuperCorpseController reports a jump, and set back to speed 1 by DidLand.
	/// </summary>
	AnimationState lastJump;
	
	/// <summary>
	/// Toggles between 0 and 1 so that consecutive jumps alternate between two clips.
	/// </summary>
	public int bAtk = 0;
	/// <summary>
	/// Set to 1 only by OnDead; after that Update always crossfades to mon_wait_002.
	/// </summary>
	public int bDead = 0;
	
	AnimationState lastMove;
	
	public int bHP = 10;
	public GameObject prefab;
	public GameObject hitSFX;
	
	float fAnimMoveSpeed = 1.0f;
	public bool isDead;
	/// <summary>
	/// Cycles 0, 1, 0 so that successive OnAttack calls alternate between mon_atk_000 and
	/// mon_atk_001.
	/// </summary>
	int iAtk = 0;
	
	public float landBounceTime = 0.6f;
	
	// Use this for initialization
	void Start () {
		
		// Every state loops by default; each one-shot state below overrides this with Once.
		GetComponent<Animation>().wrapMode = WrapMode.Loop;
		
		AnimationEvent newEvent = new AnimationEvent();
		
		// At 0.7 s of clip time each attack clip calls OnEventAttack on this object.
		newEvent.time = 0.7f;
		newEvent.functionName = "OnEventAttack";
		// AddEvent changes the shared clip asset, so the event is only added when the clip does
		// not already carry it.
		AddEventOnce(GetComponent<Animation>()["mon_atk_000"].clip, newEvent);
		
		newEvent = new AnimationEvent();
		newEvent.time = 0.7f;
		newEvent.functionName = "OnEventAttack";
		AddEventOnce(GetComponent<Animation>()["mon_atk_001"].clip, newEvent);
		
		
		AnimationState animAtk000 = GetComponent<Animation>()["mon_atk_000"];
        // Layer 1 outranks the base loops started in Update, so a one-shot shows over walking or
        // idling until it ends.
        animAtk000.layer = 1;
        animAtk000.enabled = false;
		animAtk000.wrapMode = WrapMode.Once;
		
		AnimationState animAtk001 = GetComponent<Animation>()["mon_atk_001"];
        animAtk001.layer = 1;
        animAtk001.enabled = false;
		animAtk001.wrapMode = WrapMode.Once;
		
		AnimationState animHit000 = GetComponent<Animation>()["mon_hit_000"];
        animHit000.layer = 1;
        animHit000.enabled = false;
		animHit000.wrapMode = WrapMode.Once;
		
		AnimationState animDead000 = GetComponent<Animation>()["mon_dead_000"];
        animDead000.layer = 1;
        animDead000.enabled = false;
		animDead000.wrapMode = WrapMode.Once;
		
		
		AnimationState animDead002 = GetComponent<Animation>()["mon_hit_004"];
        animDead002.layer = 1;
        animDead002.enabled = false;
		animDead002.wrapMode = WrapMode.Once;
		
		AnimationState animDead002_move = GetComponent<Animation>()["mon_hit_004_move"];
        animDead002_move.layer = 1;
        animDead002_move.enabled = false;
		animDead002_move.wrapMode = WrapMode.Once;
		
		
		AnimationState  animMoveArt = GetComponent<Animation>()["mon_move_artmove"];
        // At speed 2, the event placed at 2.0 s of clip time is reached after about 1 s of real
        // time.
        animMoveArt.layer = 2;
        animMoveArt.enabled = false;
		animMoveArt.wrapMode = WrapMode.Loop;
		animMoveArt.speed = 2;
		
		AnimationEvent newEventMove= new AnimationEvent();
		newEventMove.time = 2.0f;
		newEventMove.functionName = "OnEventMoveEed";
		AddEventOnce(GetComponent<Animation>()["mon_move_artmove"].clip, newEventMove);
	}
	
	/// <summary>
	/// Compares function name and approximate time against the events already on the clip, so a
	/// second instance running Start adds nothing new.
	/// </summary>
	static void AddEventOnce(AnimationClip clip, AnimationEvent evt)
	{
		foreach (AnimationEvent existing in clip.events)
		{
			if (existing.functionName == evt.functionName && Mathf.Approximately(existing.time, evt.time))
				return;
		}
		clip.AddEvent(evt);
	}
	
	void OnEventMoveEed()
	{
		
		ProcessArtMove();
	}
	
	
	/// <summary>
	/// Finds the first transform named APControl, which may be this object itself, and takes its
	/// distance from the root. Only the length is used, so a sideways offset of 1.5 still moves the
	/// root 1.5 along its forward. With no such child the distance stays 0 and nothing moves.
	/// </summary>
	void ProcessArtMove()
	{
		float dist = 0;
		
		Transform[] componentsInChildren= this.gameObject.GetComponentsInChildren<Transform>();
		for(int i = 0 ; i < componentsInChildren.Length ; i ++)
		{
			if(componentsInChildren[i].name == "APControl")
			{
				dist = (componentsInChildren[i].position - this.gameObject.transform.position).magnitude;
				break;
			}
		}
		
		this.gameObject.transform.position += this.gameObject.transform.forward * dist;
		
	
	}
	
	void RevertArtMove()
	{
		float dist = 0;
		
		Transform[] componentsInChildren= this.gameObject.GetComponentsInChildren<Transform>();
		for(int i = 0 ; i < componentsInChildren.Length ; i ++)
		{
			if(componentsInChildren[i].name == "APControl")
			{
				Vector3 vektor = componentsInChildren[i].position - this.gameObject.transform.position;
				dist = vektor.magnitude;
				
				Debug.Log("RevertArtMove!!A="+componentsInChildren[i].position+","+this.gameObject.transform.position+"---"+vektor+"["+dist+"]");
				// Snaps APControl back onto the root after logging the offset.
				componentsInChildren[i].position = this.gameObject.transform.position;
				break;
			}
		}
	}
	
	void LateUpdate()
	{
	}
	
	public void ChangeMoveAnimationSpeed(float speed)
	{
		fAnimMoveSpeed = speed;
	}
	
	// Update is called once per frame
	void Update () {
		
		// Both components are looked up every frame and must exist on this object, or the calls
		// below fail.
		SuperCorpseController controller = GetComponent<SuperCorpseController>();
		WalkAround walk = GetComponent<WalkAround>();

		bool bMove = walk.IsMoving();
		
		if(bDead == 1)
		{
			GetComponent<Animation>().CrossFade("mon_wait_002");
		}
		else
		{
			if(bMove)
			{
				GetComponent<Animation>().CrossFade("mon_move_artmove");
			}else
			{
				GetComponent<Animation>().CrossFade("mon_bwait_000");
			}
		}
		
		// Holds the jump clip at its bounce pose while airborne; DidLand resumes it.
		if (controller.IsJumping() && lastJump.time > landBounceTime)
		{
			lastJump.speed = 0;
		}
		
		// Keeps the hit effect 0.6 units above the monster while it exists.
		if(hitSFX)
		{
			hitSFX.transform.position = this.transform.position;
			hitSFX.transform.position += new Vector3(0,0.6f,0);
		}
		
	}
	
	void DidJump()
	{
		if(bAtk == 0)
		{
			lastJump = GetComponent<Animation>().CrossFadeQueued ("mon_attack_000", 0.3f, QueueMode.PlayNow);
			bAtk = 1;
		}
		else if(bAtk == 1)
		{
			lastJump = GetComponent<Animation>().CrossFadeQueued ("mon_attack_001", 0.3f, QueueMode.PlayNow);
			bAtk = 0;
		}

	}
	
	void DidLand()
	{
		lastJump.speed = 1;
	}
	
	
	/// <summary>
	/// Crossfades to the death move at once, blocks later OnAttack calls through isDead, and
	/// destroys the object after 1 s.
	/// </summary>
	void OnDead()
	{
		bDead = 1;
		
		GetComponent<Animation>().CrossFadeQueued ("mon_hit_004_move", 0.3f, QueueMode.PlayNow);
		
		isDead = true;
		
		
		Destroy(this.gameObject,1.0f);
	}
	
	void OnAttack()
	{
		if(this.isDead)
			return;
		
		if(iAtk == 0)
		{
			GetComponent<Animation>().CrossFadeQueued ("mon_atk_000", 0.1f, QueueMode.PlayNow);
		}else
		{
			GetComponent<Animation>().CrossFadeQueued ("mon_atk_001", 0.1f, QueueMode.PlayNow);
		}
		
		// For example, 1 becomes 2, which is reset to 0.
		iAtk ++;
		
		if(iAtk > 1)
			iAtk = 0;
	}
	
	
	/// <summary>
	/// DontRequireReceiver lets this run even when no component handles OnAttackFlush.
	/// </summary>
	void OnEventAttack()
	{
		SendMessage("OnAttackFlush",SendMessageOptions.DontRequireReceiver);
	}
	
	
}
