/*
 * Drives the animation of a mounted horse character and relays the horse's animation events to the
 * rider riding it. Start works out the weapon type from the character's role and calls
 * ChangeWeaponType, which calls ResetAnimation to look up clip names in the pose table and
 * register their events. Update then cross-fades between the move and wait clips every frame,
 * holds the jump clip in the air and releases the movement lock after the opening take-out clip.
 * Animation event handlers either send messages on this object, forward them to the rider through
 * SendMessageToHuman, play sounds and effects, or step a combo chain through PlayAttack and
 * ProcessArtMove.
 */
using System.Collections.Generic;
using UnityEngine;
using UAnim = UnityEngine.Animation;

class SuperCharAnimationOnlyHorse : AnimationHandler
{
    /// <summary>
    /// Set in Start from the object tagged "main_control"; it supplies the weapon type of the
    /// player, the PVP enemy or the friend.
    /// </summary>
    MainController controlleMain = null;

    /// <summary>
    /// Set by DidJump; Update slows it to zero once it passes landBounceTime and DidLand restores
    /// its speed to 1.
    /// </summary>
    public AnimationState lastJump = null;

    public bool bAtk = false;
    public AnimationState lastAtk = null;

	/// <summary>
	/// Seconds into the jump clip after which Update freezes it; with 0.6, a jump clip at time 0.7
	/// while still jumping gets speed 0 and holds that pose until DidLand.
	/// </summary>
	public float landBounceTime = 0.6f;

    public bool bAtkSkill = false;
    public bool bAtkLast = false;
    public bool bAtkOff = false;
    public string queuedAtk = string.Empty;

    /// <summary>
    /// Combo counters: OnEventAttackNext raises atkSeq and keeps chaining while it is at most
    /// atkSeqNow, otherwise resets both to zero.
    /// </summary>
    public int atkSeqNow = 0;
    public int atkSeq = 0;
    public int atkSeqMax = 3;

    /// <summary>
    /// True while the take-out clip from PlayMyTake runs; Update counts fPlayMyTakeTimer down and
    /// unlocks movement when it drops below zero.
    /// </summary>
    bool bPlayMyTake = false;
    float fPlayMyTakeTimer = 0;

    // poll
    GameObject dragAtk = null;
    /// <summary>
    /// Mixed trail objects created by BindDragSFX under the mixed trail dummy; BindFemaleDragSFX
    /// hides them.
    /// </summary>
    GameObject dragSkill = null;

    // in-game equipment
    GameObject weaponSFX = null;
    /// <summary>
    /// Separate left and right weapon effects on the T_L and T_R bones, used by BindFemaleDragSFX
    /// and hidden by BindDragSFX.
    /// </summary>
    GameObject weaponSFX_TL = null;
    GameObject weaponSFX_TR = null;

    public HorseSkillEntry pHorseSkillInfo = null;

    // frame material
    public GameObject lastHitPrefab = null;
    public GameObject lastHitSFX = null;
    /// <summary>
    /// Rider object, found lazily by FindDriver on the first SendMessageToHuman call and cached
    /// after that.
    /// </summary>
    public GameObject charObj = null;

    int iSoundCount = 0;

    /// <summary>
    /// Maps the skill pose ids 801 to 803 to their clip names for the current weapon type; rebuilt
    /// in ResetAnimation.
    /// </summary>
    Dictionary<int, string> mapAtkPose = new Dictionary<int, string>();

	// anim name
	public string[] anim_name = {
	    string.Empty,
	    string.Empty,
        string.Empty,
        string.Empty
	};
	
	// weapon type, server-base
	public int iWeaponType = 1;
    /// <summary>
    /// Clip names filled by ResetAnimation from the pose table for iWeaponType; empty until it
    /// runs.
    /// </summary>
    private string anim_wait = string.Empty;
    private string anim_move = string.Empty;
    private string anim_skill_1 = string.Empty;
    private string anim_skill_2 = string.Empty;
    private string anim_skill_3 = string.Empty;

    // for change item
    public void ChangeWeaponType(int iType)
    {
        // Clip names depend on the weapon type, so every change rebuilds them.
        iWeaponType = iType;
        ResetAnimation();
    }

    // for skill binding
    public void SetHorseSkill(HorseSkillEntry skill_info)
    {
        // A null entry is ignored and keeps the previous skill, so the run and unique effects fall
        // back to defaults only if no skill was ever set.
        if (skill_info == null)
            return;

        pHorseSkillInfo = skill_info;
    }

    public void ResetAnimation()
    {
        // Each clip name is looked up by a pose id and the current weapon type, so the same pose
        // id gives a different clip per weapon.
        anim_wait = CommonData.m_pPoseTable.GetPoseName(5, iWeaponType);
        anim_move = CommonData.m_pPoseTable.GetPoseName(105, iWeaponType);
        anim_skill_1 = CommonData.m_pPoseTable.GetPoseName(801, iWeaponType);
        anim_skill_2 = CommonData.m_pPoseTable.GetPoseName(802, iWeaponType);
        anim_skill_3 = CommonData.m_pPoseTable.GetPoseName(803, iWeaponType);

        // Registers frame events on the three skill clips so that handlers such as
        // OnEventAttackSound can later fetch their data from AnimationManager.
        AnimationManager.InitAnimationEvent(anim_skill_1, GetComponent<UAnim>());
        AnimationManager.InitAnimationEvent(anim_skill_2, GetComponent<UAnim>());
        AnimationManager.InitAnimationEvent(anim_skill_3, GetComponent<UAnim>());

        // Clear must come first because Dictionary.Add throws on a duplicate key, and
        // ResetAnimation runs again on every weapon change.
        mapAtkPose.Clear();
        mapAtkPose.Add(801, anim_skill_1);
        mapAtkPose.Add(802, anim_skill_2);
        mapAtkPose.Add(803, anim_skill_3);

        // The base-class helper gets 0 for the looping wait and move clips and 1 for the one-shot
        // skill clips.
        SetAnimationState(anim_wait, 0, WrapMode.Loop);
        SetAnimationState(anim_move, 0, WrapMode.Loop);

        SetAnimationState(anim_skill_1, 1, WrapMode.Once);
        SetAnimationState(anim_skill_2, 1, WrapMode.Once);
        SetAnimationState(anim_skill_3, 1, WrapMode.Once);
    }

    /// <summary>
    /// Awake runs before Start, so effects and sounds are set up before Start plays the rider
    /// effect and the take-out clip.
    /// </summary>
    void Awake()
    {
        InitSFX();
        InitSound(2);
    }
	
	// Use this for initialization
	void Start ()
    {
		// update
		GetComponent<UnityEngine.Animation>().animateOnlyIfVisible = false;
        // The weapon type source follows CCharacterAttr: a missing component or IsPC reads the
        // player, IsRemotePC reads the PVP enemy, anything else the friend; without the tagged
        // object the field keeps its inspector value.
        GameObject main_control = GameObject.FindGameObjectWithTag("main_control");
        if (main_control)
        {
            controlleMain = main_control.GetComponent<MainController>();
            CCharacterAttr cAttr = GetComponent<CCharacterAttr>();
            if (!cAttr || cAttr.IsPC)
            {
                iWeaponType = controlleMain.GetPlayer().GetCurrentWeaponType();
            }
            else if (cAttr.IsRemotePC)
            {
                iWeaponType = controlleMain.GetPVPEnmey().GetCurrentWeaponType();
            }
            else
            {
				iWeaponType = controlleMain.GetFriend().GetCurrentWeaponType();
            }
        }
        // Runs even when no main controller was found, so clip names are always set up before
        // Update uses them.
        ChangeWeaponType(iWeaponType);

        // player must mount horse at intital stage
        PlayMySFX("horse_rider", 6, true);
		// Plays the take-out clip at start; PlayMyTake also starts the timer that Update uses to
		// unlock movement.
		PlayMyTake();
	}

    /// <summary>
    /// Depth-first search: each child is tested before its own subtree, so the first match in
    /// hierarchy order wins; returns null when nothing has the tag.
    /// </summary>
    GameObject FindTrailDummy(Transform transform, string tag)
    {
        foreach (Transform child in transform)
        {
            if (child.gameObject.tag == tag)
                return child.gameObject;

            GameObject result = FindTrailDummy(child, tag);
            if (result)
                return result;
        }
        return null;
    }

    // binding mixed trail
    public void BindDragSFX(string weapon_sfx, string drag_sfx, string skill_drag_sfx)
    {
        // Without the dummy the method returns before creating or hiding anything.
        string strHorseMixedTrail = "mixed_trail_dummy";
        GameObject mix_trail_dummy = FindTrailDummy(transform, strHorseMixedTrail);
        if (!mix_trail_dummy)
            return;

        // The first call creates the trail objects; later calls keep dragAtk and only swap the
        // weapon effect.
        if (!dragAtk)
        {
            Vector3 vPosition = mix_trail_dummy.transform.position;
            Quaternion qRotate = mix_trail_dummy.transform.rotation;

            // The dummy is moved to a fixed pose while the effects are parented, so their local
            // offsets are taken against that pose; the saved pose is restored afterwards.
            mix_trail_dummy.transform.position = new Vector3(0.09662934f, 0.3535396f, 0.007818401f);
            mix_trail_dummy.transform.rotation = new Quaternion(-0.3471835f, -0.01485032f, -0.7636459f, -0.54414f);

            dragAtk = CreateMySFX(drag_sfx);
            // Falls back to a default trail when drag_sfx cannot be created.
            if (!dragAtk) dragAtk = CreateMySFX("drag_atk_knight");

            weaponSFX = CreateMySFX(weapon_sfx);

            // A missing weapon effect is replaced by a default one that is created hidden.
            if (!weaponSFX)
            {
                weaponSFX = CreateMySFX("weapon_sword_006_knight");
                weaponSFX.SetActiveRecursively(false);
            }

            // Builds the chain dummy, then dragAtk, then weaponSFX, so the weapon effect follows
            // the trail.
            weaponSFX.transform.parent = dragAtk.transform;
            dragAtk.transform.parent = mix_trail_dummy.transform;

            mix_trail_dummy.transform.position = vPosition;
            mix_trail_dummy.transform.rotation = qRotate;
        }
        else
        {
            if (!dragAtk.activeSelf)
                dragAtk.SetActive(true);

            // The new effect takes over the old one's world pose before the old one is destroyed;
            // if it cannot be created, the old effect is only hidden.
            GameObject new_obj = CreateMySFX(weapon_sfx);
            if (new_obj)
            {
                new_obj.transform.position = weaponSFX.transform.position;
                new_obj.transform.rotation = weaponSFX.transform.rotation;
                DestroyObject(weaponSFX);
                weaponSFX = new_obj;
                weaponSFX.transform.parent = dragAtk.transform;
            }
            else
            {
                weaponSFX.SetActiveRecursively(false);
            }
        }

        if (!dragSkill)
        {
            dragSkill = CreateMySFX(skill_drag_sfx);
            if (!dragSkill) dragSkill = CreateMySFX("drag_skill_knight");

            // Parented straight to the dummy, beside dragAtk rather than under it.
            dragSkill.transform.parent = mix_trail_dummy.transform;
        }
        else
        {
            if (!dragSkill.activeSelf)
                dragSkill.SetActive(true);
        }

        // Mixed and separated trails do not show together, so the separated left and right effects
        // are hidden here.
        if (weaponSFX_TL != null && weaponSFX_TL.activeSelf)
        {
            weaponSFX_TL.SetActive(false);
        }

        if (weaponSFX_TR != null && weaponSFX_TR.activeSelf)
        {
            weaponSFX_TR.SetActive(false);
        }
    }

    /// <summary>
    /// Same depth-first order as FindTrailDummy, but matched on object name instead of tag.
    /// </summary>
    GameObject FindTrailDummyByName(Transform transform, string name)
    {
        foreach (Transform child in transform)
        {
            if (child.name == name)
                return child.gameObject;

            GameObject result = FindTrailDummyByName(child, name);
            if (result)
                return result;
        }
        return null;
    }
    // binding separated trail
    public void BindFemaleDragSFX(string weapon_sfx, string drag_sfx, string skill_drag_sfx)
    {
        GameObject tr = FindTrailDummyByName(transform, "T_R");
        GameObject tl = FindTrailDummyByName(transform, "T_L");

        // The left effect uses the weapon effect name with "_l" appended; the right uses the name
        // unchanged.
        GameObject sfx_l = CreateMySFX(weapon_sfx + "_l");
        GameObject sfx_r = CreateMySFX(weapon_sfx);

        // The previous left effect is destroyed before the new one is assigned.
        if (weaponSFX_TL != null)
            Destroy(weaponSFX_TL);

        if (sfx_l != null)
        {
            weaponSFX_TL = sfx_l;
            // Zero local position and identity rotation place the effect exactly on the bone.
            sfx_l.transform.parent = tl.transform;
            sfx_l.transform.localPosition = Vector3.zero;
            sfx_l.transform.localRotation = Quaternion.identity;
        }

        if (weaponSFX_TR != null)
            Destroy(weaponSFX_TR);

        if (sfx_r != null)
        {
            weaponSFX_TR = sfx_r;
            sfx_r.transform.parent = tr.transform;
            sfx_r.transform.localPosition = Vector3.zero;
            sfx_r.transform.localRotation = Quaternion.identity;
        }

        // Hides the mixed trails, the inverse of what BindDragSFX does to the separated ones.
        if (dragAtk != null)
        {
            if (dragAtk.activeSelf)
            {
                dragAtk.SetActive(false);
            }
        }

        if (dragSkill != null)
        {
            if (dragSkill.activeSelf)
            {
                dragSkill.SetActive(false);
            }
        }
    }

    // Update is called once per frame
    void Update ()
    {
        // control transfer
        SuperCharController controller = GetComponent<SuperCharController>();

		// 跑
        float inputSpeed = controller.GetSpeed();
        // Speeds above 0.1 count as moving; CrossFade is called every frame and keeps fading
        // toward whichever clip matches.
        if (inputSpeed > 0.1f) {
            GetComponent<UAnim>().CrossFade(anim_move);
		}
		
		// 空
		else {
            GetComponent<UAnim>().CrossFade(anim_wait);
        }

        // landBounceTime
        // AnimationState.speed is setable.
        if (controller.IsJumping() && lastJump.time > landBounceTime) {
            // Speed 0 holds the jump pose in the air until DidLand sets it back to 1.
            lastJump.speed = 0;
        }

        // while PlayMyTake(), player will be lock move.
        // unlock again in here
        if (bPlayMyTake) {
            fPlayMyTakeTimer -= Time.deltaTime;
            if(fPlayMyTakeTimer < 0) {
                bPlayMyTake = false;
				// Movement is unlocked only when the controller's bMove is false.
				if(!controller.bMove) {
					OnEventAttackUnLockMove ();
				}
            }
        }
    }

	// jump anim
    private void DidJump() {
		// PlayNow stops queued clips and starts the jump clip (anim_name[0]) with a 0.3 second
		// fade.
		lastJump = GetComponent<UAnim>().CrossFadeQueued(anim_name[0], 0.3f, QueueMode.PlayNow);
    }

	// take-out anim
	private void PlayMyTake() {
		// only if last anim is nothing...
		if (!lastAtk) {
            PlayMySound("voice_horse_02", 2);
			// CompleteOthers waits for running clips to finish; the 1.5 second timer starts at
			// once, not when the clip starts.
			lastAtk = GetComponent<UAnim>().CrossFadeQueued(anim_skill_3, 0.1f, QueueMode.CompleteOthers);
            bPlayMyTake = true;
            fPlayMyTakeTimer = 1.5f;
		}
	}

	private void DidAttakSkill() {
        // Forwarded to the rider; DontRequireReceiver keeps a missing handler from logging an
        // error.
        SendMessageToHuman("DidAttakSkill", SendMessageOptions.DontRequireReceiver);
    }
	
	// @DidFire()
    private void DidFire() 
    {
        SendMessageToHuman("DidFire", SendMessageOptions.DontRequireReceiver);
    }
	
	// @DidLand()
	private void DidLand() {
		// Resumes the jump clip that Update froze at landBounceTime.
		lastJump.speed = 1;
	}

    private void OnEventAttackSkill()
    {
        // trigger skill within controller
        SendMessage("OnFireSkillAll", SendMessageOptions.DontRequireReceiver);
    }

    private void OnEventAttackPoint(AnimationEvent evt)
    {
        // Passes the animation event on so the receiver can read its parameters.
        SendMessage("OnAttack", evt, SendMessageOptions.DontRequireReceiver);
    }

    //当指定位Skill的时候追加
    private void OnEventAttackSkill(AnimationEvent evt)
    {
        // trigger skill within controller
        SendMessage("OnFireSkillAll", SendMessageOptions.DontRequireReceiver);
        // Plays the frame's sound after the skill message is sent.
        OnEventAttackSound(evt);
    }
    
	private void OnEventAttack(AnimationEvent evt) {
        SendMessage("OnFireAll", SendMessageOptions.DontRequireReceiver);
        OnEventAttackSound(evt);
    }
	private void OnEventAttackLast(AnimationEvent evt) {
		SendMessage("OnFireLastAll", SendMessageOptions.DontRequireReceiver);
        OnEventAttackSound(evt);
    }

    private void OnEventAttackSound(AnimationEvent evt)
    {
        // Frame data is keyed by the event's string parameter, time and int parameter; with no
        // entry nothing plays, otherwise SP2 is used as the sound name.
        BscFrameData eventData = AnimationManager.GetAnimationEvent(evt.stringParameter, evt.time, evt.intParameter);
        if (eventData == null)
            return;

        PlayMySound(eventData.SP2);
    }
    private void OnEventAttackLockMove() {
        // Messages sent on this object, not on the rider.
        SendMessage("FreezMove", SendMessageOptions.DontRequireReceiver);
    }
    private void OnEventAttackUnLockMove() {
        SendMessage("UnFreezMove", SendMessageOptions.DontRequireReceiver);
    }
    private void OnEventAttackLockFace() {
        SendMessage("FreezFace", SendMessageOptions.DontRequireReceiver);
    }
    private void OnEventAttackUnLockFace() {
        SendMessage("UnFreezFace", SendMessageOptions.DontRequireReceiver);
    }

    // truner animation event code
    private void OnEventAttackNext()
    {
        // Example: with atkSeqNow 2 and atkSeq 1 the event makes atkSeq 2 and plays anim_name[2];
        // the next event makes it 3, which exceeds 2, so both reset to zero.
        atkSeq++;
        if (atkSeq <= atkSeqNow)
        {
            // play next seq
            ProcessArtMove();
            PlayAttack(atkSeq);
        }
        else
        {
            atkSeq = 0;
            atkSeqNow = 0;
        }
    }
    private void OnEventAttackEnd()
    {
        // Moves the root to the art offset first, then stops all clips, snaps to the wait clip
        // with no fade and releases move and face locks.
        ProcessArtMove();
        GetComponent<UAnim>().Stop();
        GetComponent<UAnim>().CrossFade(anim_wait, 0);
		OnEventAttackUnLockMove();
		OnEventAttackUnLockFace();
    }

    private void OnEventCameraShake(AnimationEvent evt)
    {

        BscFrameData eventData = AnimationManager.GetAnimationEvent(evt.stringParameter, evt.time, evt.intParameter);
        // Frame data fields IP1 and FP1 to FP5 are passed in CameraShake's parameter order: mode,
        // fade in, duration, fade out, amplitude, frequency.
        CameraShake(eventData.IP1, eventData.FP1, eventData.FP2, eventData.FP3, eventData.FP4, eventData.FP5);
    }

    private void PlayAttack(int id)
    {
		// Steps 1 and 2 send DoRush; step 3 sends DoRushLast and sets bAtkLast; any other id does
		// nothing.
		switch (id) {
		case 1:
			lastAtk = GetComponent<UAnim>().CrossFadeQueued(anim_name[1], 0.1f, QueueMode.PlayNow);
			SendMessage("DoRush", SendMessageOptions.DontRequireReceiver);
			break;
		case 2:
			lastAtk = GetComponent<UAnim>().CrossFadeQueued(anim_name[2], 0.1f, QueueMode.PlayNow);
			SendMessage("DoRush", SendMessageOptions.DontRequireReceiver);
			break;
		case 3:
			lastAtk = GetComponent<UAnim>().CrossFadeQueued(anim_name[3], 0.1f, QueueMode.PlayNow);
			SendMessage("DoRushLast", SendMessageOptions.DontRequireReceiver);
            bAtkLast = true;
			break;
		default:
			break;
		}
    }

    // read magnitude, reset
    void ProcessArtMove()
    {
        Transform toFind = null;
        float fMagnitude = 0;
        // GetComponentsInChildren includes this object itself; the first transform named APControl
        // gives the distance from the root.
        foreach (Transform child in gameObject.GetComponentsInChildren<Transform>())
        {
            if (child.name == "APControl")
            {
                toFind = child as Transform;
                fMagnitude = (child.position - gameObject.transform.position).magnitude;
                break;
            }
        }
        // The root moves along its own forward by that distance whatever the offset's direction;
        // for example, APControl 2 units away moves the root 2 units forward. If none is found the
        // distance stays zero.
        gameObject.transform.position += gameObject.transform.forward * fMagnitude;

        if (toFind)
        {
            // Puts APControl back on the root so the next reading starts from zero.
            toFind.position = gameObject.transform.position;
        }
    }

    public void CameraShake(int iMode, float fFadeIn, float fDuration, float fFadeOut, float fAmp, float fFreq)
    {
        // The camera is found by object name; without it, or without SmoothFollow on it, no shake
        // happens.
        GameObject mainCamera = GameObject.Find("Main Camera");
        if (mainCamera)
        {
            SmoothFollow camFollow = mainCamera.GetComponent<SmoothFollow>() as SmoothFollow;
            if (camFollow)
                camFollow.DoShake(iMode, fFadeIn, fDuration, fFadeOut, fAmp, fFreq);
        }
    }

    // animation behavior
    private void SendMessageToHuman(string str, SendMessageOptions smo)
    {
        // Looks up the rider only while the cache is null, so a destroyed or missing rider
        // triggers a new search on the next call.
        if (charObj == null)
            charObj = FindDriver();

        if (charObj)
        {
            charObj.SendMessage(str, smo);
        }
    }
    private void SendMessageToHuman(string str, AnimationEvent evt, SendMessageOptions smo)
    {
        if (charObj == null)
            charObj = FindDriver();

        if (charObj)
        {
            charObj.SendMessage(str, evt, smo);
        }
    }
    private void SendMessageToHuman(string str, int param, SendMessageOptions smo)
    {
        if (charObj == null)
            charObj = FindDriver();

        if (charObj)
        {
            charObj.SendMessage(str, param, smo);
        }
    }
    private void SendMessageToHuman(string str, CHurtInfo hurt_info, SendMessageOptions smo)
    {
        if (charObj == null)
            charObj = FindDriver();

        if (charObj)
        {
            charObj.SendMessage(str, hurt_info, smo);
        }
    }

    // frame real
    private void OnHitWithEvent(AnimationEvent evt)
    {
        // Relays the hit event with its parameters to the rider.
        SendMessageToHuman("OnHitWithEvent", evt, SendMessageOptions.DontRequireReceiver);
    }
    private void OnHurtWithEvent(CHurtInfo hurt_info)
    {
        SendMessageToHuman("OnHurtWithEvent", hurt_info, SendMessageOptions.DontRequireReceiver);
    }
    private void OnEventHitSound(AnimationEvent evt)
    {
        SendMessageToHuman("OnEventHitSound", evt, SendMessageOptions.DontRequireReceiver);
    }

    private void OnHit()
    {
        SendMessageToHuman("OnHit", SendMessageOptions.DontRequireReceiver);
    }
    private void OnDead()
    {
        SendMessageToHuman("OnDead", SendMessageOptions.DontRequireReceiver);
    }
    private void OnResurrect()
    {
        SendMessageToHuman("OnResurrect", SendMessageOptions.DontRequireReceiver);
        // Besides telling the rider, resurrection plays the same effect and sound as OnSFXLevelUp.
        PlayMySFX("level_up", 3, true);
        PlayMySound("effect_lvup_01", 2);
    }


    private void OnSFXInvincible()
    {
        SendMessageToHuman("OnSFXInvincible", SendMessageOptions.DontRequireReceiver);
    }

    private void OnSFXHealth()
    {
        SendMessageToHuman("OnSFXHealth", SendMessageOptions.DontRequireReceiver);
    }

    private void OnSFXSkill()
    {
        SendMessageToHuman("OnSFXSkill", SendMessageOptions.DontRequireReceiver);
    }

    private void OnSFXKnight()
    {
        SendMessageToHuman("OnSFXKnight", SendMessageOptions.DontRequireReceiver);
    }

    private void OnSFXLevelUp()
    {
        PlayMySFX("level_up", 3, true);
        PlayMySound("effect_lvup_01", 2);
    }

    private void OnSFXHorseRun()
    {
        PlayMySound("effect_lighting_01", 2);
        // A bound horse skill supplies its own run effect; otherwise the default "horse_run"
        // plays.
        if (pHorseSkillInfo != null)
        {
            PlayMySFX(pHorseSkillInfo.m_sRunSFX, 6, true);
        }
        else
        {
            PlayMySFX("horse_run", 6, true);
        }
    }

    private void OnSFXHorseUnique()
    {
        if(pHorseSkillInfo != null)
        {
            // Same rule as the run effect: the skill's unique effect, else "buff_unique".
            PlayMySFX(pHorseSkillInfo.m_sUniqueSFX, 6, true);
        }
        else
        {
            PlayMySFX("buff_unique", 6, true);
        }
    }

    GameObject FindDriver()
    {
        // The rider is the first direct child tagged "only_human" under this fixed bone path.
        Transform toFind = transform.Find("Reference/horse_hips/horse_Pelvis/horse_Spine/horse_Spine1");
        foreach (Transform child in toFind)
        {
            if (child.tag == "only_human")
                return child.gameObject;
        }
        return null;
    }
}
