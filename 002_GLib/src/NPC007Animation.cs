/*
 * Drives an NPC's animation from a pose table keyed by weapon type 17. Start resolves the clip
 * names and moves the one-shot clips onto layer 1, and Update cross-fades a looping wait,
 * wait_dead or move clip every frame. The choice of loop depends on bDead and on
 * NPC007WalkAround.IsMoving. NPC007WalkAround sends OnAttack when it is close enough and its timer
 * allows, and it reads isDead and lastAtk to stop steering. Hurt, death and jump handlers
 * interrupt with PlayNow cross-fades.
 */
using UnityEngine;

class NPC007Animation : MonoBehaviour {
    public int bHP = 10;
	public int bAtk;
	public bool bDead;
	/// <summary>
	/// Passed with each pose id to the pose table, so it selects this NPC's clip set.
	/// </summary>
	public int iWeaponType = 17; // for -> PoseTable.txt
	/// <summary>
	/// Jump clip time, in seconds, at which Update pauses the clip until DidLand.
	/// </summary>
	public float landBounceTime = 0.6f; // jump control!! 0 - 1s
	AnimationState lastJump = null;
	/// <summary>
	/// Set by OnAttack; NPC007WalkAround skips steering while this reference tests true.
	/// </summary>
	public AnimationState lastAtk = null;
	string anim_wait = string.Empty;
	string anim_wait_dead = string.Empty;
	string anim_move = string.Empty;
	string anim_hit = string.Empty;
	string anim_dead = string.Empty;
	string anim_atk_01 = string.Empty;
	string anim_atk_02 = string.Empty;
	public GameObject prefab = null;
	public GameObject hitSFX = null;
	public bool isDead = false;
	/// <summary>
	/// Cycles 0 and 1 in OnAttack.
	/// </summary>
	int iAtk = 0;
	void Start () {
		// Pose ids 1, 2, 101, 201, 202, 301 and 302 are looked up together with iWeaponType, and
		// the returned strings index the Animation component below.
		anim_wait = CommonData.m_pPoseTable.GetPoseName( 1, iWeaponType);
		anim_wait_dead = CommonData.m_pPoseTable.GetPoseName(2, iWeaponType);
		anim_move = CommonData.m_pPoseTable.GetPoseName( 101, iWeaponType);
		anim_hit = CommonData.m_pPoseTable.GetPoseName( 201, iWeaponType);
		anim_dead = CommonData.m_pPoseTable.GetPoseName( 202, iWeaponType);
		anim_atk_01 = CommonData.m_pPoseTable.GetPoseName( 301, iWeaponType);
		anim_atk_02 = CommonData.m_pPoseTable.GetPoseName( 302, iWeaponType);

		AnimationManager.InitAnimationEvent(anim_atk_01, GetComponent<Animation>());
		AnimationManager.InitAnimationEvent(anim_atk_02, GetComponent<Animation>());

		// Default for every clip not given its own wrap mode below.
		GetComponent<Animation>().wrapMode = WrapMode.Loop; // default is loop
		
		AnimationState astate = GetComponent<Animation>()[anim_atk_01];
		// Layer 1 overrides the layer-0 loop chosen in Update while it plays, and ClampForever
		// keeps its final pose afterwards.
		astate.layer = 1;
		astate.enabled = false;
		astate.wrapMode = WrapMode.ClampForever;
		AnimationState astate1 = GetComponent<Animation>()[anim_atk_01];
		astate1.layer = 1;
		astate1.enabled = false;
		astate1.wrapMode = WrapMode.ClampForever;
		
		AnimationState astate2 = GetComponent<Animation>()[anim_hit];
		astate2.layer = 1;
		astate2.enabled = false;
		astate2.wrapMode = WrapMode.ClampForever;
		
		AnimationState astate3 = GetComponent<Animation>()[anim_dead];
		astate3.layer = 1;
		astate3.enabled = false;
		astate3.wrapMode = WrapMode.ClampForever;
	}
	void Update() {
		NPC007Controller simonController = GetComponent<NPC007Controller>();
		NPC007WalkAround wa = GetComponent<NPC007WalkAround>();
		bool bMove = wa.IsMoving();
		// A dead NPC keeps looping wait_dead regardless of movement.
		if (bDead) {
			GetComponent<Animation>().CrossFade(anim_wait_dead);
		} else if (bMove) {
			GetComponent<Animation>().CrossFade(anim_move);
		} else { 
			GetComponent<Animation>().CrossFade(anim_wait);
		}
		// Stops the jump clip past landBounceTime; speed returns to 1 in DidLand.
		if (simonController.IsJumping() && lastJump.time > landBounceTime)
			lastJump.speed = 0;

		// hit sfx
		if (hitSFX) {
			// Places the hit effect 0.6 units above the NPC each frame.
			hitSFX.transform.position = transform.position;
			hitSFX.transform.position += new Vector3(0,0.6f,0);
		}
	}
	void DidJump() {
		// bAtk flips between 0 and 1 on each call.
		if (bAtk == 0) {
			lastJump = GetComponent<Animation>().CrossFadeQueued(anim_atk_01, 0.3f, QueueMode.PlayNow);
			bAtk = 1;
		} else if (bAtk == 1) {
			lastJump = GetComponent<Animation>().CrossFadeQueued(anim_atk_01, 0.3f, QueueMode.PlayNow);
			bAtk = 0;
		}
	}
	void DidLand () {
		lastJump.speed = 1;
	}
	
	/// <summary>
	/// Hit reaction only for a damaging hit while alive. PlayNow cuts in at once.
	/// </summary>
	void OnHurtWithEvent(CHurtInfo hurt) {
		if (!bDead && hurt != null && hurt.m_bHurt) {
			GetComponent<Animation>().CrossFadeQueued(anim_hit, 0.1f, QueueMode.PlayNow);
		}
	}
	void OnHit() {
		if(bDead) return;
	}
	void OnDead() {
		// Update reads bDead, while OnAttack and NPC007WalkAround read isDead.
		bDead = true;
		GetComponent<Animation>().CrossFadeQueued(anim_dead, 0.3f, QueueMode.PlayNow);
		
		isDead = true;
		// Removal is delayed 5 seconds so the death clip can be seen.
		Destroy(this.gameObject, 5.0f);
	}
	void OnAttack() {
		if (isDead)
			return;

		// iAtk is incremented after each attack and wraps from 2 back to 0.
		if (iAtk == 0)
			lastAtk = GetComponent<Animation>().CrossFadeQueued(anim_atk_01, 0.1f, QueueMode.PlayNow);
		else 
			lastAtk = GetComponent<Animation>().CrossFadeQueued(anim_atk_01, 0.1f, QueueMode.PlayNow);

		iAtk++;
		if (iAtk>1)
			iAtk = 0;
	}
	/// <summary>
	/// These empty handlers let animation events with these names resolve to a method.
	/// </summary>
	private void OnEventAttackSkill() {
	}
	private void OnEventAttack() {
		// Forwards the attack event as OnAttackFlush to this object's components, and it is not an
		// error if none receives it.
		SendMessage("OnAttackFlush",SendMessageOptions.DontRequireReceiver);
	}
	private void OnEventAttackLast() {
	}
	private void OnEventSFX() {
	}
	private void OnEventSound() {
	}
	private void OnEventAttackLockMove() {
	}
	private void OnEventAttackUnLockMove() {
	}
	private void OnEventAttackNext() {
	}
	private void OnEventCameraShake(AnimationEvent evt) {
	}
}
