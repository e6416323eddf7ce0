/*
 * Drives an NPC's legacy Animation component. Start resolves clip names from the pose table using
 * iWeaponType, registers their animation events and sets the one-shot clips to play once. Each
 * Update crossfades a base loop: the dead idle after death, the move loop while NPCWalkAround
 * reports movement, otherwise the idle. Attack, hit and entrance clips are queued with
 * CrossFadeQueued, and the returned states are kept in lastAtk, lastHit and lastOnstage.
 * NPCWalkAround reads these to pause chasing. Update sends UnFreezMove and UnFreezFace once the
 * stored state no longer tests true. After OnDead, a countdown makes the MainController play a
 * soul at the body.
 */
using UnityEngine;

// npc专用动作机

class NPCAnimation : AnimationHandler
{
	private AnimationState		lastJump;
	/// <summary>
	/// State of the attack queued by OnAttack. NPCWalkAround stops chasing while it tests true, and
	/// Update unfreezes movement once it stops testing true.
	/// </summary>
	public AnimationState		lastAtk		= null;
	public AnimationState		lastHit		= null;
	public AnimationState		lastOnstage = null;	// 登场演出
	/// <summary>
	/// Second key into the pose table. Start reads it once, so it must be set before Start runs.
	/// </summary>
	public int					iWeaponType = 17;

	public GameObject			hitSFX		= null;	// 受击打光效，即个没用的特效，留来调特效位置

	private	string		anim_wait			= string.Empty;
	private	string		anim_wait_dead		= string.Empty;
	private	string		anim_move			= string.Empty;
	private	string		anim_hit			= string.Empty;
	private	string		anim_dead			= string.Empty;
	private	string		anim_atk_01			= string.Empty;
	private	string		anim_atk_02			= string.Empty;
	private	string		anim_atk_03			= string.Empty;
	private	string		anim_skill_01		= string.Empty;
	private	string		anim_skill_02		= string.Empty;
	private	string		anim_op				= string.Empty;
	/// <summary>
	/// Paired with lastAtk so the unfreeze messages go out once per attack, not every frame.
	/// </summary>
	private	bool		bAtkCheck			= false;			// 攻击开始到结束的状态
	private	bool		bDead				= false;
	private bool		bOnstage			= false;			// 登场演出判断
	/// <summary>
	/// Set only when CameraFocusYou actually queued the entrance clip, so the unfreeze in Update
	/// needs a real entrance.
	/// </summary>
	private bool		bOnstageCheck		= false;
	/// <summary>
	/// Seconds into the lastJump clip after which Update sets its speed to zero while the
	/// controller reports a jump.
	/// </summary>
	private float		landBounceTime		= 0.6f;
	
	/// <summary>
	/// Delay before OnDead destroys the object. It also sets the soul timer: with 2, the first drop
	/// comes after 2/3 s and the timer is rearmed to 6 s.
	/// </summary>
	public float		fDeadTime			= 2f;
	public bool Dead { get { return bDead; } }
	public bool IsOnStage { get { return bOnstage; } }
	public string MovePoseName { get { return anim_move; } }
	/// <summary>
	/// Overwritten in OnDead before it is ever counted down, because Update only counts while bDead
	/// is set.
	/// </summary>
	private float		timerDead			= 2.0f;
	/// <summary>
	/// Only attacks queued after this call pick up the rate, since OnAttack copies it onto each new
	/// lastAtk.
	/// </summary>
	public	void	UpdateAtkSpeed(float rate)	{ fAtkSpeed = rate; }
	private	float	fAtkSpeed			= 1f;
	private int			iSoundCount			= 0;

	void Start() {
		// Without this, clips could stall off-screen, and queued states would not end to release
		// the movement locks.
		GetComponent<Animation>().animateOnlyIfVisible = false;		// 不知道为啥不再视野内动作机会停住
		// Each pose id is paired with the weapon type. An empty name means the model has no such
		// clip, and the optional clips below are skipped on empty.
		anim_wait			= CommonData.m_pPoseTable.GetPoseName(1, iWeaponType);
		anim_wait_dead		= CommonData.m_pPoseTable.GetPoseName(2, iWeaponType);
		anim_move			= CommonData.m_pPoseTable.GetPoseName(101, iWeaponType);
		anim_hit			= CommonData.m_pPoseTable.GetPoseName(201, iWeaponType);
		anim_dead			= CommonData.m_pPoseTable.GetPoseName(202, iWeaponType);
		anim_atk_01			= CommonData.m_pPoseTable.GetPoseName(301, iWeaponType);
		anim_atk_02			= CommonData.m_pPoseTable.GetPoseName(302, iWeaponType);
		anim_skill_01		= CommonData.m_pPoseTable.GetPoseName(401, iWeaponType);
		anim_skill_02		= CommonData.m_pPoseTable.GetPoseName(402, iWeaponType);
		anim_op				= CommonData.m_pPoseTable.GetPoseName(901, iWeaponType);

		// Attack 1, attack 2, hit and dead are registered unconditionally; the rest only when a
		// name was found.
		AnimationManager.InitAnimationEvent(anim_atk_01,	GetComponent<Animation>());
		AnimationManager.InitAnimationEvent(anim_atk_02,	GetComponent<Animation>());
		AnimationManager.InitAnimationEvent(anim_hit,		GetComponent<Animation>());
		AnimationManager.InitAnimationEvent(anim_dead,		GetComponent<Animation>());
		if(anim_atk_03 != string.Empty) {
			AnimationManager.InitAnimationEvent(anim_atk_03,	GetComponent<Animation>());
		}
		if(anim_skill_01 != string.Empty) {
			AnimationManager.InitAnimationEvent(anim_skill_01,	GetComponent<Animation>());
		}
		if(anim_skill_02 != string.Empty) {
			AnimationManager.InitAnimationEvent(anim_skill_02,	GetComponent<Animation>());
		}
		if(anim_op != string.Empty) {
			AnimationManager.InitAnimationEvent(anim_op,		GetComponent<Animation>());
		}

		// Loop is the default for the idle and move clips. The one-shots are switched to Once so
		// they end and their queued states expire.
		GetComponent<Animation>().wrapMode = WrapMode.Loop;
		SetAnimationState(anim_atk_01, 1, WrapMode.Once, false);
		SetAnimationState(anim_atk_02, 1, WrapMode.Once, false);
		SetAnimationState(anim_hit, 1, WrapMode.Once, false);
		SetAnimationState(anim_dead, 1, WrapMode.Once, false);
		if(anim_atk_03 != string.Empty) {
			SetAnimationState(anim_atk_03, 1, WrapMode.Once, false);
		}
		if(anim_skill_01 != string.Empty) {
			SetAnimationState(anim_skill_01, 1, WrapMode.Once, false);
		}
		if(anim_skill_02 != string.Empty) {
			SetAnimationState(anim_skill_02, 1, WrapMode.Once, false);
		}
		if(anim_op != string.Empty) {
			SetAnimationState(anim_op, 1, WrapMode.Once, false);
		}

		InitSFX();	// 初始化特效
		InitSound();

		NPCWalkAround pNpcWalkAround = GetComponent<NPCWalkAround>();
		if (pNpcWalkAround) {	// 默认开启
			pNpcWalkAround.enabled = true;
		}
	}

	// 动作初使姿态
	void Update() {
		// Both components are dereferenced every frame, so NPCController and NPCWalkAround must be
		// on the same object.
		NPCController	pNpcController	= GetComponent<NPCController>();
		NPCWalkAround	pNpcWalkAround	= GetComponent<NPCWalkAround>();
		bool			IsMove			= pNpcWalkAround.IsMoving();

		// Priority is death, then movement, then idle; the queued one-shots are layered through
		// CrossFadeQueued elsewhere.
		if(bDead) {
			GetComponent<Animation>().CrossFade(anim_wait_dead);
		} else if(IsMove) {
			GetComponent<Animation>().CrossFade(anim_move);
		} else {
			GetComponent<Animation>().CrossFade(anim_wait);
		}

		// 登场演出
		if(!lastOnstage && bOnstageCheck) {
			bOnstageCheck = false;
			SendMessage("UnFreezMove", SendMessageOptions.DontRequireReceiver);
			SendMessage("UnFreezFace", SendMessageOptions.DontRequireReceiver);
		}

		// 攻击
		if(!lastAtk && bAtkCheck) {
			bAtkCheck = false;
			SendMessage("UnFreezMove", SendMessageOptions.DontRequireReceiver);
			SendMessage("UnFreezFace", SendMessageOptions.DontRequireReceiver);
		}

		// 卡住上下落地的碰撞
		if(pNpcController.IsJumping() && lastJump && lastJump.time > landBounceTime) {
			lastJump.speed = 0f;
		}

		// 调光效位置
		if(hitSFX) {
			// Keeps the effect anchor 0.6 above the root each frame.
			hitSFX.transform.position = transform.position;
			hitSFX.transform.position += new Vector3(0f, 0.6f, 0f);
		}

		// 死亡记时器
		if(bDead) {
			timerDead -= Time.deltaTime;
			// With fDeadTime 2, the first drop comes about 0.67 s after OnDead, before the object
			// is destroyed at 2 s.
			if(timerDead < 0.0f) {	// 表示已经死掉(removetime/3)了，再死后继续掉宝
				GameObject			pMainControl = GameObject.FindGameObjectWithTag("main_control");
				MainController		pMainController = null;
				if(pMainControl) {
					pMainController = pMainControl.GetComponent<MainController>();
				}
				if(pMainController) {
					Vector3		pos = transform.position;
					// The search includes the root itself and takes the first transform named
					// Blob; without one, the root position is kept.
					Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();
					foreach(Transform trans in transforms) {
						if(trans.name == "Blob") {
							pos = trans.position;
							break;
						}
					}

					// 掉落位置稍微抬高
					pos.y += 0.2f;

					pMainController.PlaySoul(pos);
				}

				// 应该只有一次回调，不过dead的timer机制有BUG也别让频率m.nax
				timerDead = fDeadTime * 3.0f;
			}
		}
	}

	private void DidJump() {
	}

	private void DidLand() {
	}

	// 登场演出
	public void	Onstage() {
		// Only flags the entrance. The clip is queued later by CameraFocusYou, and IsInvincible
		// already returns true in between.
		bOnstage = true;
	}

	// 登场演出中无敌
	public bool IsInvincible() {
		// Invincible from Onstage until the queued entrance state stops testing true.
		if(bOnstage || lastOnstage) {
			return true;
		} else {
			return false;
		}
	}

	// 事件钩子
	void CameraFocusYou() {
		// Consumes the flag from Onstage. Without an op clip, lastOnstage is left as it was, and
		// the check flag is set only if it tests true.
		if(bOnstage) {
			PlayMySFX("buff_mon", 2f);
			if(anim_op != string.Empty) {
				lastOnstage = GetComponent<Animation>().CrossFadeQueued(anim_op);
			}
			if(lastOnstage) {
				bOnstageCheck = true;
			}
			bOnstage = false;
		}
	}
	public	float	GetOnstageAnimeTime() {
		// Falls back to 1.5 s when no entrance state exists, for example before CameraFocusYou or
		// without an op clip.
		if(lastOnstage) {
			return lastOnstage.length;
		} else {
			return 1.5f;
		}
	}

	// 命中动作(只能用next尾巴避开自己)
	private void OnHitWithEvent(AnimationEvent evt) {
		OnEventHitSFX(evt);
		OnHit();
	}

	// 受到伤害
	private void OnHurtWithEvent(CHurtInfo hurt_info) {
		// Ignored after death, for a null info, or when the hit did no harm.
		if(bDead || hurt_info == null || hurt_info.m_bHurt == false) {
			return;
		}


		// 受击僵直动作
		lastHit = GetComponent<Animation>().CrossFadeQueued(anim_hit, 0.1f, QueueMode.CompleteOthers);
		if(lastHit) {
			NPCWalkAround pNpcWalkAround = GetComponent<NPCWalkAround>();
			// 后移
			pNpcWalkAround.DoHitBack( (hurt_info.m_AttackerPos - transform.position).normalized );
		}
	}

	private void OnHit() {
		if(bDead) {
			return;
		}
	}
	
	private void OnDead() {
		bDead			= true;
		// Starts the soul countdown at a third of fDeadTime.
		timerDead		= fDeadTime / 3.0f;

		// The indexer yields null for a missing clip, so the death clip is queued only when the
		// model has it.
		if(GetComponent<Animation>()[anim_dead]) {
			GetComponent<Animation>().CrossFadeQueued(anim_dead, 0.3f, QueueMode.CompleteOthers);
		}

		// Removes the object fDeadTime seconds later, whatever the death clip's length.
		Object.Destroy(gameObject, fDeadTime);
	}
	
	private void OnAttack(int pose_id) {
		if(bDead) {
			return;
		}

		// 主动出招(优先4动作，其次3动作，再2动作，再1动作，相邻动作无后继)
		if(pose_id == 302 && anim_atk_02 != string.Empty) {
			lastAtk = GetComponent<Animation>().CrossFadeQueued(anim_atk_02, 0.1f, QueueMode.CompleteOthers);
		} else if(pose_id == 303 && anim_atk_03 != string.Empty) {
			lastAtk = GetComponent<Animation>().CrossFadeQueued(anim_atk_03, 0.1f, QueueMode.CompleteOthers);
		} else if(pose_id == 401 && anim_skill_01 != string.Empty) {
			lastAtk = GetComponent<Animation>().CrossFadeQueued(anim_skill_01, 0.1f, QueueMode.CompleteOthers);
		} else if(pose_id == 402 && anim_skill_02 != string.Empty) {
			lastAtk = GetComponent<Animation>().CrossFadeQueued(anim_skill_02, 0.1f, QueueMode.CompleteOthers);
		} else {
			lastAtk = GetComponent<Animation>().CrossFadeQueued(anim_atk_01, 0.1f, QueueMode.CompleteOthers);
		}
		// A rate of exactly 1 leaves the clip's own speed untouched.
		if(fAtkSpeed != 1f && lastAtk) {
			lastAtk.speed = fAtkSpeed;
		}

		if(lastAtk) {
			// Armed only if a state was queued, so Update's unfreeze follows a real attack.
			bAtkCheck	= true;
		}
	}

	// 事件钩子==============================
	// 攻击
	void OnEventAttackPoint(AnimationEvent evt) {
		// 上级策划用GameEventID，SkillID等信息组成ID搜寻，
		// 偷懂直接用攻击点编号
		SendMessage("OnAttackFlush", evt, SendMessageOptions.DontRequireReceiver);
	}
	// 技能咏酱结束
	void OnEventAttackSkill() {
	}
	// 攻击
	void OnEventAttack(AnimationEvent evt) {
		// Forwards the raw animation event to every component that handles OnAttackFlush.
		SendMessage("OnAttackFlush", evt, SendMessageOptions.DontRequireReceiver);
	}
	// 攻击结束
	void OnEventAttackLast() {
	}
	// 播音效
	void OnEventAttackSound(AnimationEvent evt) {
		// Frame data is looked up by clip name, event time and int parameter, and its SP2 field is
		// passed to PlayMySound.
		BscFrameData	bsc = AnimationManager.GetAnimationEvent(evt.stringParameter, evt.time, evt.intParameter);
		PlayMySound(bsc.SP2);
	}
	// 定身
	void OnEventAttackLockMove() {
		// These lock messages reach NPCWalkAround, which defines FreezMove, UnFreezMove, FreezFace
		// and UnFreezFace.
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
		BscFrameData	bsc = AnimationManager.GetAnimationEvent(evt.stringParameter, evt.time, evt.intParameter);
		// The frame data fields map in order onto mode, fade in, duration, fade out, amplitude and
		// frequency.
		CameraShake(bsc.IP1, bsc.FP1, bsc.FP2, bsc.FP3, bsc.FP4, bsc.FP5);
	}
	public	void	CameraShake(int iMode, float fFadeIn, float fDuration, float fFadeOut, float fAmp, float fFreq) {
		// Does nothing if there is no object named Main Camera or it has no SmoothFollow.
		GameObject	pCamera = GameObject.Find("Main Camera");
		if (pCamera) {
			SmoothFollow	pSmoothFollow = pCamera.GetComponent<SmoothFollow>();
			if(pSmoothFollow) {
				pSmoothFollow.DoShake(iMode, fFadeIn, fDuration, fFadeOut, fAmp, fFreq);
			}
		}
	}
}
