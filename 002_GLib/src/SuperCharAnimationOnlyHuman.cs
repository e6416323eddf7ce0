/*
 * Drives the legacy Animation component of a humanoid character. It picks clip names from the pose
 * table by weapon type and then plays idle, move, attack, hit and death clips. Start finds the
 * owning character object and its controller, matches the weapon type to the player, PVP enemy or
 * friend, and builds the clip set. Fire input and animation events step through a buffered attack
 * combo. Attack timing is forwarded to the character object, hits are throttled by a timer, and
 * death swaps the idle clip until resurrection.
 */
using UnityEngine;
using System;                // Enum
using System.Collections;    // IEnumerator
using System.Collections.Generic;

class SuperCharAnimationOnlyHuman : AnimationHandler
{
    /// <summary>
    /// Column index into the pose table, combined with poseIdShift; only values 1 to 6 are accepted
    /// by ChangeWeaponType.
    /// </summary>
    public int iWeaponType = 1;

    public string[] anim_name = { "", "", "", "" };
	
    private string anim_wait = "";
    private string anim_wait_dead = "";
    private string anim_move = "";
    private string anim_hit = "";
    private string anim_dead = "";
    private string anim_atk_01 = "";
    private string anim_atk_02 = "";
    private string anim_atk_03 = "";
    private string anim_atk_04 = "";
    private string anim_skill = "";

    public int poseIdShift = 0;
    public AnimationState lastJump = null;

    public bool bAtk = false;
    public AnimationState lastAtk = null;
    public AnimationState lastHit = null;
    public bool bAtkSkill = false;
    public bool bAtkLast = false;
    public bool bAtkOff = false;

    /// <summary>
    /// Number of attacks requested so far, capped at atkSeqMax; atkSeq is the attack currently
    /// playing, so atkSeq never passes atkSeqNow while a combo runs.
    /// </summary>
    public int atkSeqNow = 0;
    public int atkSeq = 0;
    public int atkSeqMax = 3;

    public GameObject lastHitPrefab;
    public GameObject lastHitSFX;

    public GameObject charObj = null;

    /// <summary>
    /// Filled lazily by PlayAttack; Start uses its own local variable of the same name, so this
    /// field stays null until the first attack.
    /// </summary>
    CCharacterAttr attr = null;

    public string queuedAtk = string.Empty;
    SuperCharController marioController;
	
    public float landBounceTime = 0.6f;
    bool bDead = false;

    /// <summary>
    /// Counts down in Update; while above zero, OnHurtWithEvent plays no new hit clip.
    /// </summary>
    private float hitTimer = 0f;
    private float hitTimerMax = 5f;

    public bool IsAnimationPlaying()
    {
        // Relies on the AnimationState bool conversion, which is false for null and for a queued
        // copy that has been removed.
        if (lastAtk || lastHit)
            return true;
        return false;
    }

    public bool IsSkill(int pose_id)
    {
        // 601 is the same pose row that ResetAnimation uses for anim_skill.
        if (pose_id == 601)
            return true;
        return false;
    }

    // 변신시 호출 type = 1~6
    public void ChangeWeaponType(int type)
    {
        // Out-of-range types are ignored, so the clip names from the previous call stay in use.
        if (type < 1 || type > 6)
            return;

        iWeaponType = type;
        ResetAnimation();
    }

    public void ResetAnimation()
    {
        // Each name comes from a pose row id and the column iWeaponType + poseIdShift, so changing
        // either field requires calling this again.
        anim_wait = CommonData.m_pPoseTable.GetPoseName(3, iWeaponType + poseIdShift);
        anim_wait_dead = CommonData.m_pPoseTable.GetPoseName(4, iWeaponType + poseIdShift);
        anim_move = CommonData.m_pPoseTable.GetPoseName(3, iWeaponType + poseIdShift);
        anim_hit = CommonData.m_pPoseTable.GetPoseName(204, iWeaponType + poseIdShift);        
        anim_dead = CommonData.m_pPoseTable.GetPoseName(205, iWeaponType + poseIdShift);
        anim_atk_01 = CommonData.m_pPoseTable.GetPoseName(501, iWeaponType + poseIdShift);
        anim_atk_02 = CommonData.m_pPoseTable.GetPoseName(502, iWeaponType + poseIdShift);
        anim_atk_03 = CommonData.m_pPoseTable.GetPoseName(503, iWeaponType + poseIdShift);
        anim_atk_04 = CommonData.m_pPoseTable.GetPoseName(504, iWeaponType + poseIdShift);
        anim_skill = CommonData.m_pPoseTable.GetPoseName(601, iWeaponType + poseIdShift);        

        // Registers animation events on the four attack clips so their frames can reach
        // OnEventAttack and the related handlers.
        AnimationManager.InitAnimationEvent(anim_atk_01, GetComponent<Animation>());
        AnimationManager.InitAnimationEvent(anim_atk_02, GetComponent<Animation>());
        AnimationManager.InitAnimationEvent(anim_atk_03, GetComponent<Animation>());
        AnimationManager.InitAnimationEvent(anim_atk_04, GetComponent<Animation>());
		
        GetComponent<Animation>().wrapMode = WrapMode.Default;

        AnimationState atk_01 = GetComponent<Animation>()[anim_atk_01];
        // Layer 1 places attack, hit and death above the layer-0 idle and move crossfades issued
        // each frame in Update, so those crossfades do not blend them out. Disabled and Once means
        // they play only when queued, and only a single time.
        atk_01.layer = 1;
        atk_01.enabled = false;
        atk_01.wrapMode = WrapMode.Once;
		
        AnimationState atk_02 = GetComponent<Animation>()[anim_atk_02];
        atk_02.layer = 1;
        atk_02.enabled = false;
        atk_02.wrapMode = WrapMode.Once;
		
        AnimationState atk_03 = GetComponent<Animation>()[anim_atk_03];
        atk_03.layer = 1;
        atk_03.enabled = false;
        atk_03.wrapMode = WrapMode.Once;
		
        AnimationState atk_04 = GetComponent<Animation>()[anim_atk_04];
        atk_04.layer = 1;
        atk_04.enabled = false;
        atk_04.wrapMode = WrapMode.Once;
		
        AnimationState hit = GetComponent<Animation>()[anim_hit];
        hit.layer = 1;
        hit.enabled = false;
        hit.wrapMode = WrapMode.Once;
		
        AnimationState dead = GetComponent<Animation>()[anim_dead];
        dead.layer = 1;
        dead.enabled = false;
        dead.wrapMode = WrapMode.Once;
    }

    void Start()
    {
        bDead = false;

        // Keeps animation events firing when the character is off screen.
        GetComponent<Animation>().animateOnlyIfVisible = false;

        // 변신 동기화
        int type = iWeaponType;

        GameObject main_control = GameObject.FindGameObjectWithTag("main_control");
        if(main_control)
        {
            MainController main_ctrl = main_control.GetComponent<MainController>();

            CCharacterAttr attr = null;
            if(charObj == null)
            {
                // The attribute component may sit on the root or on the root's first child; the
                // child is tried only when the root has none.
                charObj = transform.root.gameObject;
                attr = charObj.GetComponent<CCharacterAttr>();
                marioController = charObj.GetComponent<SuperCharController>();

                if(attr == null)
                {
                    charObj = charObj.transform.GetChild(0).gameObject;
                    attr = charObj.GetComponent<CCharacterAttr>();
                    marioController = charObj.GetComponent<SuperCharController>();					
                }
            }

            // A character without attributes is treated like the local player. If no main_control
            // object exists, the serialized iWeaponType is kept.
            if(attr == null || attr.IsPC)
                type = main_ctrl.GetPlayer().GetCurrentWeaponType();
            else if(attr.IsRemotePC)
                type = main_ctrl.GetPVPEnmey().GetCurrentWeaponType();
            else
                type = main_ctrl.GetFriend().GetCurrentWeaponType();
        }

        // type 초기화
        ChangeWeaponType(type);
        InitSFX();
        InitSound(2);
    }

    void Update()
    {
        UpdateSoul();

        if(hitTimer > 0)
            hitTimer -= Time.deltaTime;

        // Later frames fall back to the root object.
        if(charObj == null)
        {
            charObj = transform.root.gameObject;
        }

        if(marioController == null)
        {
            marioController = charObj.GetComponent<SuperCharController>();
        }
		
        // Speed above 0.1 plays the move clip; otherwise the idle clip plays, or its dead variant
        // after OnDead.
        float speed = marioController.GetSpeed();
        if(speed > 0.1f)
        {
            GetComponent<Animation>().CrossFade(anim_move);
        }
        else
        {
            if(bDead)
                GetComponent<Animation>().CrossFade(anim_wait_dead);
            else
                GetComponent<Animation>().CrossFade(anim_wait);
        }
		
        // Holds the jump pose once it passes landBounceTime seconds; DidLand restores speed 1.
        if(marioController.IsJumping() && lastJump != null)
        {
            if(lastJump.time > landBounceTime)
            {
                lastJump.speed = 0f;
            }
        }

		
        // bAtk mirrors whether the last attack state is still alive. When the attack ends, the
        // skill and final-hit flags are cleared too.
        if(lastAtk)
        {
            if(bAtk == false)
            {
                bAtk = true;
            }
        }
        else
        {
 			if(bAtkSkill)
 				bAtkSkill = false;
            if(bAtk == true)
            {
                bAtk = false;
            }
            if(bAtkLast == true)
            {
                 bAtkLast = false;
            }
        }
    }

    // jump
    void DidJump()
    {
    }

    // 스킬 공격 호출
    void DidAttakSkill()
    {
    }

    // 일반 공격
    void DidFire()
    {
        // Presses made during a swing only raise atkSeqNow, up to atkSeqMax; OnEventAttackNext
        // plays them later. Example: three presses during attack 1 give atkSeqNow 3, and attacks 2
        // and 3 follow.
        atkSeqNow += 1;
        if(atkSeqNow > atkSeqMax)
            atkSeqNow = atkSeqMax;

        if(atkSeqNow == 1)
        {
            // A first press that lands while an attack is still alive resets the combo instead of
            // starting one.
            if(lastAtk)
            {
                atkSeq = 0;
                atkSeqNow = 0;
            }
            else
            {
                atkSeq = 1;
                PlayAttack(atkSeq);
            }
        }
    }

    void ResetNormalAttack()
    {
        atkSeq = 0;
        atkSeqNow = 0;
    }
	
    // 착지
    void DidLand()
    {
        if(lastJump != null)
            lastJump.speed = 1f;
    }

    void OnEventAttackPoint(AnimationEvent evt)
    {
        SendMessageToChar("OnAttack", evt, SendMessageOptions.DontRequireReceiver);
    }

    void OnEventAttackSkill(AnimationEvent evt)
    {
        SendMessageToChar("OnFireSkillAll", SendMessageOptions.DontRequireReceiver);
        OnEventAttackSound(evt);
    }

    // 공격 타이밍
    void OnEventAttack(AnimationEvent evt)
    {
        SendMessageToChar("OnFireAll", SendMessageOptions.DontRequireReceiver);
        OnEventAttackSound(evt);
    }
    void OnEventAttackLast(AnimationEvent evt)
    {
        SendMessageToChar("OnFireLastAll", SendMessageOptions.DontRequireReceiver);
        OnEventAttackSound(evt);
    }

    void OnEventAttackSound(AnimationEvent evt)
    {
        // Looks up frame data by the event's string, time and int; events with no matching data
        // play no sound.
        BscFrameData data = AnimationManager.GetAnimationEvent(evt.stringParameter, evt.time, evt.intParameter);
        if(data == null)
            return;
        PlayMySound(data.SP2);
    }

    void OnEventAttackLockMove()
    {
        // Sent to this component's own object, unlike the SendMessageToChar calls, which reach the
        // character object.
        base.SendMessage("FreezMove", SendMessageOptions.DontRequireReceiver);
        base.SendMessage("FreezFace", SendMessageOptions.DontRequireReceiver);

        bAtkLast = true;
    }

    void OnEventAttackUnLockMove()
    {
        base.SendMessage("UnFreezMove", SendMessageOptions.DontRequireReceiver);
        base.SendMessage("UnFreezFace", SendMessageOptions.DontRequireReceiver);

        bAtkSkill = false;
    }

    void OnEventAttackNext()
    {
        // Called from an attack clip's event. It advances one step while presses remain. With
        // atkSeqNow 2, the call after attack 2 makes atkSeq 3, which is greater than 2, so the
        // combo resets.
        atkSeq += 1;
        if( atkSeq <= atkSeqNow)
        {
            PlayAttack(atkSeq);
        }
        else
        {
            atkSeq = 0;
            atkSeqNow = 0;
        }
    }
	
    void OnEventCameraShake(AnimationEvent evt)
    {
    }

    void PlayAttack(int id)
    {
        switch(id)
        {
        case 1:
            // PlayNow starts the clip at once, with a 0.1 second crossfade. The returned queued
            // state is what lastAtk tracks.
            lastAtk = GetComponent<Animation>().CrossFadeQueued(anim_atk_01, 0.1f, QueueMode.PlayNow);
            SendMessage("DoRush", SendMessageOptions.DontRequireReceiver);
            break;
        case 2:
            lastAtk = GetComponent<Animation>().CrossFadeQueued(anim_atk_02, 0.1f, QueueMode.PlayNow);
            SendMessage("DoRush", SendMessageOptions.DontRequireReceiver);
            break;
        case 3:
            lastAtk = GetComponent<Animation>().CrossFadeQueued(anim_atk_03, 0.1f, QueueMode.PlayNow);
            SendMessage("DoRushLast", SendMessageOptions.DontRequireReceiver);
            break;
        // Reached only when atkSeqMax is raised above 3.
        case 4:
            lastAtk = GetComponent<Animation>().CrossFadeQueued(anim_atk_04, 0.1f, QueueMode.PlayNow);
            SendMessage("DoRushLast", SendMessageOptions.DontRequireReceiver);
            bAtkLast = true;
            break;
        default:
            break;
        }

        if(lastAtk)
        {
            // Base speed 1.3 is scaled by the character's AttackSpeed; for example, AttackSpeed
            // 1.2 gives 1.56.
            lastAtk.speed = 1.3f;

            if(attr == null)
            {
                attr = charObj.GetComponent<CCharacterAttr>();
            }
            if(attr)
            {
                lastAtk.speed *= attr.AttackSpeed;
            }
        }
    }

    /// <summary>
    /// Messages go to the resolved character object, falling back to the transform root if none is
    /// set yet.
    /// </summary>
    void SendMessageToChar(string str, SendMessageOptions smo)
    {
        if(charObj == null)
        {
            charObj = transform.root.gameObject;
        }
        if(charObj)
        {
            charObj.SendMessage(str, smo);
        }
    }
    void SendMessageToChar(string str, AnimationEvent evt, SendMessageOptions smo)
    {
        if(charObj == null)
        {
            charObj = transform.root.gameObject;
        }
        if(charObj)
        {
            charObj.SendMessage(str, evt, smo);
        }
    }

    void OnHitWithEvent(AnimationEvent evt)
    {
        if(bDead)
            return;

        OnEventHitSound(evt);
        OnEventHitSFX(evt);
        OnHit();
    }

    void OnHurtWithEvent(CHurtInfo hurt_info)
    {
        // Ignored after death, and for a missing or non-hurting hurt info.
        if(bDead || hurt_info == null || hurt_info.m_bHurt == false)
            return;

        // hit ani
        if(hitTimer <= 0f)
        {
            // A hit interrupts an attack: it stops all clips and clears the combo counters so the
            // next fire press starts again at attack 1.
            if(lastAtk)
            {
                GetComponent<Animation>().Stop();
                ResetNormalAttack();
                bAtkSkill = false;
            }

            lastHit = GetComponent<Animation>().CrossFadeQueued(anim_hit, 0.1f, QueueMode.PlayNow);
            // With hitTimerMax 5, further hurts within five seconds keep the current clip and play
            // nothing new.
            hitTimer = hitTimerMax;
        }
    }

    void OnHit()
    {
        if(bDead)
            return;
    }

    void OnDead()
    {
        // Blocks later hits and makes Update idle on anim_wait_dead.
        bDead = true;
        GetComponent<Animation>().CrossFadeQueued(anim_dead, 0.1f, QueueMode.PlayNow);

        if(lastAtk)
        {
            ResetNormalAttack();
        }
		
        PlayMySound("voice_male_09");
    }

    void OnResurrect()
    {
        // Only clears the death flag; Update then returns to the normal idle clip.
        if(bDead)
        {
            bDead = false;
        }
    }

    void OnSFXInvincible()
    {
        // The second number appears to be a duration in seconds; the trailing true is passed on to
        // PlayMySFX.
        PlayMySFX("respown", 3f);
        PlayMySound("effect_revival_01", 2);
    }

    void OnSFXHealth()
    {
        PlayMySFX("potion_r", 2f, true);
    }

    void OnSFXSkill()
    {
        PlayMySFX("potion_o", 2f);
    }

    void OnSFXKnight()
    {
        PlayMySFX("potion_g", 2f);
    }

    void OnSFXLevelUp()
    {
        PlayMySFX("level_up", 3f, true);
        PlayMySound("effect_lvup_01", 2);
    }

    void OnSFXHorseRun()
    {
    }

}
