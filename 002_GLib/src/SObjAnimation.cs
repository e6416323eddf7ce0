/*
 * Simpler animation handler for chest objects. Start resolves the idle, dead idle, hit, dead and
 * entrance clip names from the pose table. Only the hit and dead clips are set to play once.
 * Update loops the idle or, after death, the dead idle if one exists. A pending entrance is queued
 * there once and its state kept for GetOnstageAnimeTime. OnDead queues the death clip, plays a
 * sound for objects whose name contains sobj001, and destroys the object after fDeadTime. Most
 * event hooks are empty; sound and lock events are forwarded as in NPCAnimation.
 */
using UnityEngine;

// 宝箱专用动作机

public class SObjAnimation : AnimationHandler
{
	public GameObject		hitSFX		= null;	// 受击打光效，即个没用的特效，留来调特效位置
	private AnimationState	lastOnstage = null;
	
	public int	iWeaponType		= 17;
	private	string		anim_wait			= string.Empty;
	private	string		anim_wait_dead		= string.Empty;
	private	string		anim_hit			= string.Empty;
	private	string		anim_dead			= string.Empty;
	private	string		anim_op				= string.Empty;
	private	bool		bDead				= false;
	private bool		bOnstage			= false;			// 登场演出判断
	public	float		fDeadTime			= 2f;
	public bool Dead { get { return bDead; } }

	void Start() {
		anim_wait			= CommonData.m_pPoseTable.GetPoseName(1, iWeaponType);
		anim_wait_dead		= CommonData.m_pPoseTable.GetPoseName(2, iWeaponType);
		anim_hit			= CommonData.m_pPoseTable.GetPoseName(201, iWeaponType);
		anim_dead			= CommonData.m_pPoseTable.GetPoseName(202, iWeaponType);
		anim_op				= CommonData.m_pPoseTable.GetPoseName(901, iWeaponType);

		GetComponent<Animation>().wrapMode = WrapMode.Loop;
		// Clips are configured only when the table gave a name, since a chest may lack them.
		if(anim_hit != string.Empty) {
			SetAnimationState(anim_hit, 1, WrapMode.Once, false);
		}
		if(anim_dead != string.Empty) {
			SetAnimationState(anim_dead, 1, WrapMode.Once, false);
		}

		InitSFX();// 初始化特效
		InitSound();
	}

	// 动作初使姿态
	void Update() {
		// 宝箱死后上级策划没做指定的动作!!!
		if(bDead) {
			// A chest without a dead idle keeps whatever was last playing.
			if(anim_wait_dead != string.Empty) {
				GetComponent<Animation>().CrossFade(anim_wait_dead);
			}
		} else if(bOnstage) {
			// Consumed in one frame, so the entrance is queued once per Onstage call.
			lastOnstage = GetComponent<Animation>().CrossFadeQueued(anim_op);
			bOnstage = false;
		} else {
			GetComponent<Animation>().CrossFade(anim_wait);
		}

		// 掉光效位置
		if(hitSFX) {
			hitSFX.transform.position = transform.position;
			hitSFX.transform.position += new Vector3(0f, 0.6f, 0f);
		}
	}

	// 登场演出
	public void	Onstage() {
		// Ignored when there is no entrance clip, so lastOnstage stays null and the fallback time
		// applies.
		if(anim_op != string.Empty) {
			bOnstage = true;
		}
	}
	public	float	GetOnstageAnimeTime() {
		if(lastOnstage) {
			return lastOnstage.length;
		} else {
			// 1.5 s fallback when no entrance was queued.
			return 1.5f;
		}
	}

	// 命中动作(只能用next尾巴避开自己)
	private void OnHitWithEvent(AnimationEvent evt) {
		OnEventHitSFX(evt);
	}

	// 受到伤害
	private void OnHurtWithEvent(CHurtInfo hurt_info) {
		// Ignored after death, for a null info, or when the hit did no harm.
		if(bDead || hurt_info == null || hurt_info.m_bHurt == false) {
			return;
		}

		// 受击僵直动作
		if(anim_hit != string.Empty) {
			GetComponent<Animation>().CrossFadeQueued(anim_hit, 0.1f, QueueMode.CompleteOthers);
		}
	}
	
	private void OnDead() {
		bDead			= true;

		// 补全上级需求
		if(anim_dead != string.Empty) {
			GetComponent<Animation>().CrossFadeQueued(anim_dead, 0.3f, QueueMode.CompleteOthers);
		}

		// 上级策划死了就处理，为了看天上掉这个配合几下闷笑音效
		// 但死亡被打，会立刻dead，会导致死亡动作玩了，过了会儿音效又出来。
		if(gameObject.name.IndexOf("sobj001") >= 0) {
			PlayMySFX("box_open", 3f);
		}

		Object.Destroy(gameObject, fDeadTime);
	}

	// 以下为事件钩子=====================================================
	// 命中点(貌似表现范围各写，不用动作也行)
	void OnEventAttackPoint(AnimationEvent evt) {
	}
	// 技能咏唱结束
	void OnEventAttackSkill() {
	}
	// 攻击
	void OnEventAttack(AnimationEvent evt) {
	}
	// 攻击结束
	void OnEventAttackLast() {
	}
	// 播音效
	void OnEventAttackSound(AnimationEvent evt) {
		BscFrameData	bsc = AnimationManager.GetAnimationEvent(evt.stringParameter, evt.time, evt.intParameter);
		PlayMySound(bsc.SP2);
	}
	// 定身
	void OnEventAttackLockMove() {
		SendMessage("FreezMove", SendMessageOptions.DontRequireReceiver);
	}
	void OnEventAttackUnLockMove() {
		SendMessage("UnFreezMove", SendMessageOptions.DontRequireReceiver);
	}
	void OnEventAttackLockFace() {
		SendMessage("FreezFace", SendMessageOptions.DontRequireReceiver);
	}
	void OnEventAttackUnLockFace() {
		SendMessage("UnFreezFace", SendMessageOptions.DontRequireReceiver);
	}
	// 后续
	void OnEventAttackNext() {
	}
	// 震屏
	void OnEventCameraShake(AnimationEvent evt) {
	}
}
