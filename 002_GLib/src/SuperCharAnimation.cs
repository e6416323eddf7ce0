/*
 * Drives a character's legacy Animation component: it picks wait, move, attack, skill, dodge, hit
 * and death clips for the current weapon, chains attack and skill clips from animation events, and
 * keeps the root transform in step with a child named APControl that the clips move. Start reads
 * the weapon and skill from playerObject and calls ChangeWeapon, whose ResetAnimation fills the
 * clip names and the pose-id map. The Did* handlers and the animation-event handlers then share
 * lastAtk, atkSeq, atkSeqNow, bAtkSkill and bDodge. Update polls lastAtk and lastHit to fall back
 * to idle or move, and LateUpdate checks APControl against obstacles.
 */
using UnityEngine;
using System.Collections.Generic;

internal class SuperCharAnimation : AnimationHandler {
    private MainController controlleMain;
    [SerializeField] public float landBounceTime = 0.6f;
    [SerializeField] public int poseIdShift;
    [SerializeField] public int atkSeqMax = 5;

    /// <summary>
    /// Used by DidJump and DidLand; Update sets its speed to zero while jumping once it has played
    /// past landBounceTime.
    /// </summary>
    public AnimationState lastJump;
    /// <summary>
    /// Edge flag that Update raises while lastAtk is alive, so it can send the unfreeze messages
    /// once, on the frame the attack ends.
    /// </summary>
    public bool bAtk;
    public bool bHit;
    /// <summary>
    /// Holds the state of the current normal attack, skill step or dodge. Its truth test goes false
    /// once that queued clip has finished and its state is released, and most of the class reads
    /// "is something playing" from that.
    /// </summary>
    public AnimationState lastAtk;
    public AnimationState lastHit;
    public bool bAtkSkill;
    public bool bDodge;
    public bool bAtkLast;
    /// <summary>
    /// Highest combo step requested so far; DidFire raises it and OnEventAttackNext plays the next
    /// step only while atkSeq does not pass it.
    /// </summary>
    public int atkSeqNow = 0;
    /// <summary>
    /// Combo step now playing, 0 when no combo is running.
    /// </summary>
    public int atkSeq = 0;

    /// <summary>
    /// Maps pose ids 301-306 and 401-409 to clip names so skill steps stored as pose ids in
    /// SkillEntry.m_vPose can be looked up; rebuilt by ResetAnimation.
    /// </summary>
    private Dictionary<int, string> mapAtkPose = new Dictionary<int, string>();

    private GameObject dragAtk;
    private GameObject dragSkill;
    private GameObject weaponSFX;
    private GameObject weaponSFX_TL;
    private GameObject weaponSFX_TR;
    private SkillEntry pSkillInfo;

    [SerializeField] public int iWeaponType = 1;

    private string anim_wait = string.Empty;
    private string anim_wait_dead = string.Empty;
    private string anim_move = string.Empty;
    private string anim_hit = string.Empty;
    private string anim_dead = string.Empty;
    private string anim_atk_01 = string.Empty;
    private string anim_atk_02 = string.Empty;
    private string anim_atk_03 = string.Empty;
    private string anim_atk_04 = string.Empty;
    private string anim_atk_05 = string.Empty;
    private string anim_atk_06 = string.Empty;
    private string anim_skill_01 = string.Empty;
    private string anim_skill_02 = string.Empty;
    private string anim_skill_03 = string.Empty;
    private string anim_skill_04 = string.Empty;
    private string anim_skill_05 = string.Empty;
    private string anim_muso_01 = string.Empty;
    private string anim_muso_02 = string.Empty;
    private string anim_muso_03 = string.Empty;
    private string anim_muso_04 = string.Empty;
    private string anim_op = string.Empty;
    private string anim_dodge = string.Empty;
    /// <summary>
    /// Index into pSkillInfo.m_vPose of the skill step now playing; DidAttakSkill sets it to 0 and
    /// OnEventAttackNext advances it.
    /// </summary>
    private int iCurrentMusoCount;
    public GameObject lastHitPrefab;
    public GameObject lastHitSFX;

    private bool bDead;
    private float hitTimer;
    private float hitBackDistance;
    private Vector3 hitBackDir;
    private float hitBackTimer;
    private Transform tAPControl;
    /// <summary>
    /// Set in Awake to x and z from -4 to 4; ProcessArtMove checks against it.
    /// </summary>
    private Rect rectBoundary;
    private AnimationEvent evt_hit;
    /// <summary>
    /// APControl's world position at the end of the last LateUpdate; CheckCollider uses it as the
    /// baseline for this frame's movement.
    /// </summary>
    private Vector3 lastPositionAP;
    private float hitAPTimer;
    private PathFinder pathFinder;
    private Vector3 vLatePosition;
    private bool bLatePosition;
    private int bLastAtkSeq;
    private float hitTimerMax = 3.0f;
    private float hitBackTimerMax = 0.25f;
    private float hitAPTimerMax = 1.0f;

    /// <summary>
    /// Looks for a transform named "APControl" among this object and its children and caches it.
    /// The Unity null check means it searches again once the cached object is destroyed, and it
    /// returns null if none is found.
    /// </summary>
    public Transform APControl {
        get {
            if (!this.tAPControl) {
                Transform[] tList = gameObject.GetComponentsInChildren<Transform>();
                foreach (Transform tmp in tList) {
                    if (tmp.name == "APControl") {
                        tAPControl = tmp;
                        break;
                    }
                }
            }

            return this.tAPControl;
        }
    }

    /// <summary>
    /// Reads the cached field directly, so APControl must have been read at least once before this
    /// is called.
    /// </summary>
    protected Vector3 GetCurrentPos() {
        return this.tAPControl.transform.position;
    }

    public bool IsAnimationPlaying() {
        return lastAtk || lastHit;
    }

    /// <summary>
    /// bAtkSkill is only cleared later in Update, so it counts only while an attack state is still
    /// alive.
    /// </summary>
    public bool IsSkillAnimationPlaying() {
        if (lastAtk) {
            return bAtkSkill;
        }

        return false;
    }

    public bool IsDodgeAnimationPlaying() {
        return bDodge;
    }

    /// <summary>
    /// Only pose id 406, which ResetAnimation maps to anim_muso_01, counts as a skill.
    /// </summary>
    public bool IsSkill(int pose_id) {
        if (pose_id == 406) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Calls with a type outside 1-6 or a null skill are ignored whole, keeping the old clips.
    /// Start passes a null skill when there is no playerObject, and then the clip names stay empty.
    /// </summary>
    public void ChangeWeapon(int type, SkillEntry skill_info) {
        if (type < 1 || type > 6 || skill_info == null) {
            return;
        }
        iWeaponType = type;
        pSkillInfo = skill_info;
        ResetAnimation();
    }

    /// <summary>
    /// Maps level to combo length: below 3 gives 2, 3 gives 3, 4 gives 4, 5 gives 5, 6 or more
    /// gives 6. It reads anim_atk_06, so ResetAnimation must run first, as Start does. Example:
    /// level 8 with no sixth clip gives 6, then 5.
    /// </summary>
    public void UpdateAtkSeqMax(int lv) {
        if (lv < 3) {
            atkSeqMax = 2;
        }
        else if (lv < 4) {
            atkSeqMax = 3;
        }
        else if (lv < 5) {
            atkSeqMax = 4;
        }
        else if (lv < 6) {
            atkSeqMax = 5;
        }
        else {
            atkSeqMax = 6;
        }

        // not exist
        if (atkSeqMax == 6 && string.IsNullOrEmpty(anim_atk_06)) {
            atkSeqMax = 5;
        }
    }

    /// <summary>
    /// The pose table is read with the row ids below and a column of iWeaponType + poseIdShift; for
    /// example weapon type 3 with shift 10 reads column 13. In PvP the death and dead-idle rows
    /// differ from other modes.
    /// </summary>
    public void ResetAnimation() {
        int iDeadAnimPose = MainController.pvp ? 2 : 7;
        int iAnimEndPose = MainController.pvp ? 202 : 8;

        this.anim_wait = CommonData.m_pPoseTable.GetPoseName(1, iWeaponType + poseIdShift);
        this.anim_wait_dead = CommonData.m_pPoseTable.GetPoseName(iDeadAnimPose, iWeaponType + poseIdShift);
        this.anim_move = CommonData.m_pPoseTable.GetPoseName(101, iWeaponType + poseIdShift);
        this.anim_hit = CommonData.m_pPoseTable.GetPoseName(201, iWeaponType + poseIdShift);
        this.anim_dead = CommonData.m_pPoseTable.GetPoseName(iAnimEndPose, iWeaponType + poseIdShift);
        this.anim_atk_01 = CommonData.m_pPoseTable.GetPoseName(301, iWeaponType + poseIdShift);
        this.anim_atk_02 = CommonData.m_pPoseTable.GetPoseName(302, iWeaponType + poseIdShift);
        this.anim_atk_03 = CommonData.m_pPoseTable.GetPoseName(303, iWeaponType + poseIdShift);
        this.anim_atk_04 = CommonData.m_pPoseTable.GetPoseName(304, iWeaponType + poseIdShift);
        this.anim_atk_05 = CommonData.m_pPoseTable.GetPoseName(305, iWeaponType + poseIdShift);
        this.anim_atk_06 = CommonData.m_pPoseTable.GetPoseName(306, iWeaponType + poseIdShift);
        this.anim_skill_01 = CommonData.m_pPoseTable.GetPoseName(401, iWeaponType + poseIdShift);
        this.anim_skill_02 = CommonData.m_pPoseTable.GetPoseName(402, iWeaponType + poseIdShift);
        this.anim_skill_03 = CommonData.m_pPoseTable.GetPoseName(403, iWeaponType + poseIdShift);
        this.anim_skill_04 = CommonData.m_pPoseTable.GetPoseName(404, iWeaponType + poseIdShift);
        this.anim_skill_05 = CommonData.m_pPoseTable.GetPoseName(405, iWeaponType + poseIdShift);
        this.anim_muso_01 = CommonData.m_pPoseTable.GetPoseName(406, iWeaponType + poseIdShift);
        this.anim_muso_02 = CommonData.m_pPoseTable.GetPoseName(407, iWeaponType + poseIdShift);
        this.anim_muso_03 = CommonData.m_pPoseTable.GetPoseName(408, iWeaponType + poseIdShift);
        this.anim_muso_04 = CommonData.m_pPoseTable.GetPoseName(409, iWeaponType + poseIdShift);
        this.anim_op = CommonData.m_pPoseTable.GetPoseName(901, iWeaponType + poseIdShift);
        this.anim_dodge = CommonData.m_pPoseTable.GetPoseName(903, iWeaponType + poseIdShift);

        // Cleared first because Dictionary.Add throws on a key that is already there, and this
        // runs again on every weapon change.
        mapAtkPose.Clear();
        mapAtkPose.Add(301, anim_atk_01);
        mapAtkPose.Add(302, anim_atk_02);
        mapAtkPose.Add(303, anim_atk_03);
        mapAtkPose.Add(304, anim_atk_04);
        mapAtkPose.Add(305, anim_atk_05);
        mapAtkPose.Add(306, anim_atk_06);
        mapAtkPose.Add(401, anim_skill_01);
        mapAtkPose.Add(402, anim_skill_02);
        mapAtkPose.Add(403, anim_skill_03);
        mapAtkPose.Add(404, anim_skill_04);
        mapAtkPose.Add(405, anim_skill_05);
        mapAtkPose.Add(406, anim_muso_01);
        mapAtkPose.Add(407, anim_muso_02);
        mapAtkPose.Add(408, anim_muso_03);
        mapAtkPose.Add(409, anim_muso_04);

        AnimationManager.InitAnimationEvent(anim_muso_01, GetComponent<Animation>());
        AnimationManager.InitAnimationEvent(anim_muso_02, GetComponent<Animation>());
        AnimationManager.InitAnimationEvent(anim_muso_03, GetComponent<Animation>());
        AnimationManager.InitAnimationEvent(anim_muso_04, GetComponent<Animation>());
        AnimationManager.InitAnimationEvent(anim_skill_01, GetComponent<Animation>());
        AnimationManager.InitAnimationEvent(anim_skill_02, GetComponent<Animation>());
        AnimationManager.InitAnimationEvent(anim_skill_03, GetComponent<Animation>());
        AnimationManager.InitAnimationEvent(anim_skill_04, GetComponent<Animation>());
        AnimationManager.InitAnimationEvent(anim_skill_05, GetComponent<Animation>());
        AnimationManager.InitAnimationEvent(anim_atk_01, GetComponent<Animation>());
        AnimationManager.InitAnimationEvent(anim_atk_02, GetComponent<Animation>());
        AnimationManager.InitAnimationEvent(anim_atk_03, GetComponent<Animation>());
        AnimationManager.InitAnimationEvent(anim_atk_04, GetComponent<Animation>());
        AnimationManager.InitAnimationEvent(anim_atk_05, GetComponent<Animation>());
        AnimationManager.InitAnimationEvent(anim_atk_06, GetComponent<Animation>());
        AnimationManager.InitAnimationEvent(anim_hit, GetComponent<Animation>());
        // The opening and dodge clips may be empty for a weapon, so they are registered only when
        // a name was found.
        if (this.anim_op != string.Empty) {
            AnimationManager.InitAnimationEvent(anim_op, GetComponent<Animation>());
        }
        if (this.anim_dodge != string.Empty) {
            AnimationManager.InitAnimationEvent(anim_dodge, GetComponent<Animation>());
        }
        // Loop is the default for clips not set below, so wait and move keep repeating; every
        // one-shot clip is then given WrapMode.Once.
        GetComponent<Animation>().wrapMode = WrapMode.Loop;

        SetAnimationState(anim_muso_01, 1, WrapMode.Once, false);
        SetAnimationState(anim_muso_02, 1, WrapMode.Once, false);
        SetAnimationState(anim_muso_03, 1, WrapMode.Once, false);
        SetAnimationState(anim_muso_04, 1, WrapMode.Once, false);
        SetAnimationState(anim_skill_01, 1, WrapMode.Once, false);
        SetAnimationState(anim_skill_02, 1, WrapMode.Once, false);
        SetAnimationState(anim_skill_03, 1, WrapMode.Once, false);
        SetAnimationState(anim_skill_04, 1, WrapMode.Once, false);
        SetAnimationState(anim_skill_05, 1, WrapMode.Once, false);
        SetAnimationState(anim_atk_01, 1, WrapMode.Once, false);
        SetAnimationState(anim_atk_02, 1, WrapMode.Once, false);
        SetAnimationState(anim_atk_03, 1, WrapMode.Once, false);
        SetAnimationState(anim_atk_04, 1, WrapMode.Once, false);
        SetAnimationState(anim_atk_05, 1, WrapMode.Once, false);
        SetAnimationState(anim_atk_06, 1, WrapMode.Once, false);
        SetAnimationState(anim_hit, 1, WrapMode.Once, false);
        SetAnimationState(anim_dead, 1, WrapMode.Once, false);
        if (this.anim_op != string.Empty) {
            SetAnimationState(anim_op, 1, WrapMode.Once, false);
        }
        if (this.anim_dodge != string.Empty) {
            SetAnimationState(anim_dodge, 1, WrapMode.Once, false);
        }
    }
    #region Inner Function
    void Awake() {
        // Sets the x/z rectangle from (-4,-4), 8 wide and 8 deep, that ProcessArtMove uses to
        // choose between its two moves.
        rectBoundary.Set(-4, -4, 8, 8);

        InitSFX();
        InitSound(2);

        // hit event
        evt_hit = new AnimationEvent();
        evt_hit.time = 0.5f;
        evt_hit.intParameter = 1;
        evt_hit.stringParameter = "spear_atk01";
        // Gives CheckCollider a baseline before the first LateUpdate.
        lastPositionAP = transform.position;
    }

    void Start() {        
        this.bDead = false;
        // Clips keep advancing off screen, so their events and the APControl movement that
        // ProcessArtMove reads carry on.
        GetComponent<Animation>().animateOnlyIfVisible = false;
        // Weapon type 1 with no skill is used when there is no main controller or no playerObject;
        // in that case ChangeWeapon ignores the call.
        int iCurrentWeaponType = 1;
        SkillEntry pSkillInfo = null;
        GameObject oMcMain = GameObject.FindGameObjectWithTag("main_control");
        if (oMcMain) {
            controlleMain = oMcMain.GetComponent<MainController>();
            if (playerObject != null) {
                iCurrentWeaponType = playerObject.GetCurrentWeaponType();
                pSkillInfo = playerObject.GetCurrentWeaponSkill();
            }
        }
        ChangeWeapon(iCurrentWeaponType, pSkillInfo);
        if (playerObject != null) {
            UpdateAtkSeqMax(playerObject.LV);
        }

        // The early returns only end Start. With no pathFinder, CheckCollider does nothing.
        if (this.pathFinder == null) {
            GameObject oPathFind = GameObject.Find("PathFind");
            if (oPathFind == null) {
                return;
            }
            this.pathFinder = oPathFind.GetComponent<PathFinder>();
            if (this.pathFinder == null) {
                return;
            }
        }
    }

    /// <summary>
    /// Depth-first search by tag: each child is tested before its subtree, and the first match
    /// wins. The root passed in is never tested.
    /// </summary>
    private GameObject FindTrailDummy(Transform transform, string tag) {
        foreach (Transform child in transform) {
            if (child.gameObject.tag == tag) {
                return child.gameObject;
            }

            GameObject childDummy = FindTrailDummy(child, tag);
            if (childDummy != null) {
                return childDummy;
            }
        }
        return null;
    }

    /// <summary>
    /// Same depth-first order as FindTrailDummy, but it matches on the object name.
    /// </summary>
    private GameObject FindTrailDummyByName(Transform transform, string name) {
        foreach (Transform child in transform) {
            if (child.name == name) {
                return child.gameObject;
            } 

            GameObject childDummy = FindTrailDummyByName(child, name);
            if (childDummy != null) {
                return childDummy;
            }
        }
        return null;
    }

    /// <summary>
    /// Binds the one-handed drag trail and weapon effect under the tagged trail dummy and hides the
    /// two-handed T_L/T_R effects. It does nothing if no dummy is found.
    /// </summary>
    public void BindDragSFX(string weapon_sfx, string drag_sfx, string skill_drag_sfx) {
        string trail_dummy_tag = "trail_dummy";
        GameObject trail = this.FindTrailDummy(transform, trail_dummy_tag);
        if (!trail) {
            return;
        }

        // First binding: the dummy is moved to a fixed pose while the effects are created and
        // parented, then put back. The offset the effects keep is measured against that fixed
        // pose, not the pose the current animation gives.
        if (!this.dragAtk) {
            Vector3 pos = trail.transform.position;
            Quaternion rot = trail.transform.rotation;
            trail.transform.position = new Vector3(0.09953482f, 0.180592f, -0.02044463f);
            trail.transform.rotation = new Quaternion(0.08130646f, -0.03696218f, -0.8083714f, -0.581858f);

            // Falls back to "drag_atk" when the requested trail can't be created. The fallback
            // weapon effect is created but hidden.
            this.dragAtk = CreateMySFX(drag_sfx);
            if (!this.dragAtk) {
                this.dragAtk = CreateMySFX("drag_atk");
            }
            this.weaponSFX = CreateMySFX(weapon_sfx);
            if (!this.weaponSFX) {
                this.weaponSFX = CreateMySFX("weapon_sword_006");
                this.weaponSFX.SetActiveRecursively(false);
            }

            this.weaponSFX.transform.parent = this.dragAtk.transform;
            this.dragAtk.transform.parent = trail.transform;

            trail.transform.position = pos;
            trail.transform.rotation = rot; 
        }
        else {
            Vector3 pos = new Vector3();
            Vector3 rot = new Vector3();
            Vector3 weapon_pos = new Vector3();
            Vector3 weapon_rot = new Vector3();
            pos = this.dragAtk.transform.position;
            rot = this.dragAtk.transform.eulerAngles;
            weapon_pos = this.weaponSFX.transform.position;
            weapon_rot = this.weaponSFX.transform.eulerAngles;

            GameObject newAtk = CreateMySFX(drag_sfx);
            if (!newAtk) {
                newAtk = CreateMySFX("drag_atk");
            }
            newAtk.transform.position = pos;
            newAtk.transform.eulerAngles = rot;
            DestroyObject(this.dragAtk);
            this.dragAtk = newAtk;
            this.dragAtk.transform.parent = trail.transform;

            GameObject newWeapon = CreateMySFX(weapon_sfx);
            if (!newWeapon) {
                newWeapon = CreateMySFX("weapon_sword_006");
                newWeapon.SetActiveRecursively(false);
            }
            newWeapon.transform.position = weapon_pos;
            newWeapon.transform.eulerAngles = weapon_rot;
            DestroyObject(this.weaponSFX);
            this.weaponSFX = newWeapon;
            this.weaponSFX.transform.parent = this.dragAtk.transform;
        }

        // Tries "drag_atk" before "drag_skill". When it already exists it is only reactivated,
        // because BindFemaleDragSFX hides it.
        if (!this.dragSkill) {
            this.dragSkill = CreateMySFX("drag_atk");
            if (!this.dragSkill) {
                this.dragSkill = CreateMySFX("drag_skill");
            }
            this.dragSkill.transform.parent = trail.transform;
        } else {
            if (!this.dragSkill.activeSelf) {
                this.dragSkill.SetActive(true);
            }            
        }

        if (this.weaponSFX_TL != null && this.weaponSFX_TL.activeSelf) {
            this.weaponSFX_TL.SetActive(false);
        }
        if (this.weaponSFX_TR != null && this.weaponSFX_TR.activeSelf) {
            this.weaponSFX_TR.SetActive(false);
        }
    }

    /// <summary>
    /// Two-handed binding: a left effect named weapon_sfx + "_l" goes under "T_L" and the plain
    /// name under "T_R", each at zero local offset. The old effects are destroyed even if a new one
    /// could not be created, and the one-handed trails are hidden.
    /// </summary>
    public void BindFemaleDragSFX(string weapon_sfx, string drag_sfx, string skill_drag_sfx) {
        GameObject trail_r = this.FindTrailDummyByName(transform, "T_R");
        GameObject trail_l = this.FindTrailDummyByName(transform, "T_L");

        GameObject newWeapon_L = CreateMySFX(weapon_sfx + "_l");
        GameObject newWeapon_R = CreateMySFX(weapon_sfx);

        if (this.weaponSFX_TL != null) {
            Destroy(this.weaponSFX_TL);
        }
        if (newWeapon_L != null) {
            this.weaponSFX_TL = newWeapon_L;
            this.weaponSFX_TL.transform.parent = trail_l.transform;
            this.weaponSFX_TL.transform.localPosition = Vector3.zero;
            this.weaponSFX_TL.transform.localRotation = Quaternion.identity;
        }

        if (this.weaponSFX_TR != null) {
            Destroy(this.weaponSFX_TR);
        }
        if (newWeapon_R != null) {
            this.weaponSFX_TR = newWeapon_R;
            this.weaponSFX_TR.transform.parent = trail_r.transform;
            this.weaponSFX_TR.transform.localPosition = Vector3.zero;
            this.weaponSFX_TR.transform.localRotation = Quaternion.identity;
        }
        if (this.dragAtk != null && this.dragAtk.activeSelf) {
            this.dragAtk.SetActive(false);
        }
        if (this.dragSkill != null && this.dragSkill.activeSelf) {
            this.dragSkill.SetActive(false);
        }
    }

    void Update() {
        UpdateSoul();

        SuperCharController charController = GetComponent<SuperCharController>();
        float moveSpeed = charController.GetSpeed();

        // Knockback: hitBackDistance is a speed, so for 0.25 s the controller moves away from the
        // attacker each frame. CharacterController.Move applies collisions. Example: a hurt
        // distance of 1.0 gives 4 units/s, about 1 unit in all.
        if (hitTimer > 0) {
            hitTimer -= Time.deltaTime;
            if (hitBackTimer > 0) {
          		hitBackTimer -= Time.deltaTime;
          		Vector3 val = hitBackDir * - 1.0f * hitBackDistance * Time.deltaTime;
          		CharacterController controller = GetComponent<CharacterController>();
          		CollisionFlags flags = controller.Move(val);
            }
        }

        if (hitAPTimer > 0) {
            hitAPTimer -= Time.deltaTime;
        }

        // can't interruption
        if (!this.lastAtk) {
            if (bAtkSkill) {
                bAtkSkill = false;
            }
            if (bDodge) {
                bDodge = false;
            }
            if (moveSpeed > 0.1f) {
                GetComponent<Animation>().CrossFade(anim_move);
            }
            else {
                if (this.bDead) {
                    GetComponent<Animation>().CrossFade(anim_wait_dead);
                } else {
                    GetComponent<Animation>().CrossFade(anim_wait);
                }
            }
        }
        // Holds the jump clip at landBounceTime until DidLand sets its speed back to 1.
        if (charController.IsJumping() && lastJump.time > landBounceTime) {
            lastJump.speed = 0.0f;
        }

        // bAtk and bHit catch the frame a state ends. Movement, facing and trails are released
        // only if the other state isn't also active, so a hit that cuts into an attack keeps the
        // character locked until the hit clip ends.
        if (this.lastAtk) {
            if (!bAtk) {
                bAtk = true;
            }
        } else {
            if (bAtk) {
                if (!this.lastHit) {
                    SendMessage("UnFreezMove", SendMessageOptions.DontRequireReceiver);
                    SendMessage("UnFreezFace", SendMessageOptions.DontRequireReceiver);
                    SendMessage("HideDragAll", SendMessageOptions.DontRequireReceiver);
                }
                bAtk = false;
            }
        }
        if (this.lastHit) {
            if (!bHit) {
                bHit = true;
            }
        } else {
            if (bHit) {
                if (!this.lastAtk && !bAtkSkill) {
                    SendMessage("UnFreezMove", SendMessageOptions.DontRequireReceiver);
                    SendMessage("UnFreezFace", SendMessageOptions.DontRequireReceiver);
                    SendMessage("HideDragAll", SendMessageOptions.DontRequireReceiver);
                }
                bHit = false;
            }
        }
    }

    /// <summary>
    /// Moves the root to where the clip left APControl before StopAll, so the pose's movement is
    /// kept.
    /// </summary>
    private void DidPose() {
        ProcessArtMove();
        GetComponent<Animation>().Play(anim_wait, PlayMode.StopAll);
    }

    private void DidJump() {
        this.lastJump = GetComponent<Animation>().CrossFadeQueued(anim_muso_01, 0.3f, QueueMode.PlayNow);
    }

    /// <summary>
    /// Any normal attack is ended and the combo reset first. The skill then starts with its first
    /// pose, which must be in mapAtkPose, and later steps are chained by OnEventAttackNext.
    /// </summary>
    private void DidAttakSkill() {
        if (this.lastAtk) {
            OnEventAttackEnd();
            ResetNormalAttack();
        }
        if (this.pSkillInfo != null && mapAtkPose.ContainsKey(this.pSkillInfo.m_vPose[0])) {
            this.lastAtk = GetComponent<Animation>().CrossFadeQueued(mapAtkPose[this.pSkillInfo.m_vPose[0]], 0.1f, QueueMode.CompleteOthers);
            this.bAtkSkill = true;
            this.iCurrentMusoCount = 0;
        }
    }

    /// <summary>
    /// The dodge is kept in lastAtk, so Update holds off idle and DidFire refuses input while
    /// bDodge is set.
    /// </summary>
    private void DidDodge() {
        if (this.lastAtk) {
            OnEventAttackEnd();
            ResetNormalAttack();
        }
        this.lastAtk = GetComponent<Animation>().CrossFadeQueued(anim_dodge, 0f, QueueMode.PlayNow);
        this.bDodge = true;
    }

    /// <summary>
    /// Combo input. The first press plays step 1. A press during a step only raises atkSeqNow, and
    /// OnEventAttackNext plays the next step. Example: press at 0 plays step 1; a press during step
    /// 1 makes atkSeqNow 2, so the next event plays step 2; with no press atkSeq reaches 2 &gt; 1
    /// and the combo resets.
    /// </summary>
    private void DidFire() {
        if (bAtkSkill || this.lastHit || bDodge) {
            return;
        }
        if (this.lastAtk == null) {
            ResetNormalAttack();
        }

        atkSeqNow = atkSeq + 1;
        // At the last step a further press leaves atkSeqNow equal to atkSeqMax, so the next event
        // pushes atkSeq past it and ends the combo.
        if (atkSeqNow > atkSeqMax) {
            atkSeqNow = atkSeqMax;
        }

        // attack update
        if (atkSeqNow == 1) {
            // Happens when a combo was reset by OnEventAttackNext while its last clip is still
            // playing; the press is thrown away.
            if (this.lastAtk) {
                // can't interruption
                atkSeq = 0;
                atkSeqNow = 0;
            } else {
                atkSeq = 1;
                bAtkSkill = false;
                bDodge = false;
                PlayAttack(atkSeq);
            }
        }
    }

    private void ResetNormalAttack() {
        atkSeq = 0;		// start-end
        atkSeqNow = 0;	// start-next
    }

    /// <summary>
    /// Undoes the freeze that Update sets on the jump clip.
    /// </summary>
    private void DidLand() {
        lastJump.speed = 1.0f;
    }

    public void CameraShake(int iMode, float fFadeIn, float fDuration, float fFadeOut, float fAmp, float fFreq) {
        // Camera Shake
        GameObject oCam = GameObject.Find("Main Camera");
        if (oCam) {
            SmoothFollow smoothf = oCam.GetComponent<SmoothFollow>();
            if (smoothf) {
                smoothf.DoShake(iMode, fFadeIn, fDuration, fFadeOut, fAmp, fFreq);
            }
        }
    }

    /// <summary>
    /// Handlers below are reached by name from animation events; most only forward a SendMessage
    /// that no receiver has to handle.
    /// </summary>
    private void OnEventAttackPoint(AnimationEvent evt) {
        SendMessage("OnAttack", evt, SendMessageOptions.DontRequireReceiver);
    }

    private void OnEventAttackSkill(AnimationEvent evt) {
        SendMessage("OnFireSkillAll", SendMessageOptions.DontRequireReceiver);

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

    /// <summary>
    /// Looks up frame data by clip name, time and int parameter, and plays its sound; it does
    /// nothing when there is no entry.
    /// </summary>
    private void OnEventAttackSound(AnimationEvent evt) {
        BscFrameData data = AnimationManager.GetAnimationEvent(evt.stringParameter, evt.time, evt.intParameter);
        if (data == null) {
            return;
        }

        PlayMySound(data.SP2);
    }

    private void OnEventAttackLockMove() {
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

    /// <summary>
    /// Skill branch: moves to the next pose in m_vPose until the list runs out. Example: poses
    /// {401,402,403} play 402 at count 1 and 403 at count 2; at 3 nothing is queued and the last
    /// clip just ends. Combo branch: see DidFire.
    /// </summary>
    private void OnEventAttackNext() {
        if (bAtkSkill) {
            if (this.pSkillInfo != null && (++this.iCurrentMusoCount) < this.pSkillInfo.m_vPose.Count) {
                ProcessArtMove();
                GetComponent<Animation>().Stop();
                this.lastAtk = GetComponent<Animation>().CrossFadeQueued(mapAtkPose[this.pSkillInfo.m_vPose[this.iCurrentMusoCount]], 0f, QueueMode.PlayNow);
                this.bAtkSkill = true;
            }
        }
        else {
            ++atkSeq;
            if (atkSeq <= atkSeqNow) {
                ProcessArtMove();
                PlayAttack(atkSeq);
            } else {
                ResetNormalAttack();
            }
        }
    }

    /// <summary>
    /// Resets flags and locks but not the combo counters; the callers call ResetNormalAttack.
    /// ProcessArtMove runs before Stop so the clip's movement is kept.
    /// </summary>
    private void OnEventAttackEnd() {
        ProcessArtMove();
        GetComponent<Animation>().Stop();
        GetComponent<Animation>().CrossFade(anim_wait, 0f);
        bAtkSkill = false;
        bDodge = false;
        OnEventAttackUnLockMove();
        OnEventAttackUnLockFace();
    }

    // Camera Shake
    private void OnEventCameraShake(AnimationEvent evt) {
        // Shake settings come from the frame data of the clip and time that fired the event.
        BscFrameData data = AnimationManager.GetAnimationEvent(evt.stringParameter, evt.time, evt.intParameter);
        CameraShake(data.IP1, data.FP1, data.FP2, data.FP3, data.FP4, data.FP5);
    }
    #endregion

    /// <summary>
    /// Everything is stopped and the clip played with zero fade, so each step starts cleanly. An id
    /// outside 1-6 leaves lastAtk unchanged.
    /// </summary>
    private void PlayAttack(int id) {
        GetComponent<Animation>().Stop();

        switch (id) {
        case 1:
            lastAtk = GetComponent<Animation>().CrossFadeQueued(anim_atk_01, 0f, QueueMode.PlayNow);
            break;
        case 2:
            lastAtk = GetComponent<Animation>().CrossFadeQueued(anim_atk_02, 0f, QueueMode.PlayNow);
            break;
        case 3:
            lastAtk = GetComponent<Animation>().CrossFadeQueued(anim_atk_03, 0f, QueueMode.PlayNow);
            break;
        case 4:
            lastAtk = GetComponent<Animation>().CrossFadeQueued(anim_atk_04, 0f, QueueMode.PlayNow);
            break;
        case 5:
            lastAtk = GetComponent<Animation>().CrossFadeQueued(anim_atk_05, 0f, QueueMode.PlayNow);
            bAtkLast = true;
            break;
        case 6:
            lastAtk = GetComponent<Animation>().CrossFadeQueued(anim_atk_06, 0f, QueueMode.PlayNow);
            bAtkLast = true;
            break;
        default:
            break;
        }

        if (lastAtk) {
            // Base speed 1.3 times the attribute's AttackSpeed; for example 1.2 gives 1.56.
            lastAtk.speed = 1.3f;

            CCharacterAttr charAttr = GetComponent<CCharacterAttr>();
            if (charAttr) {
                // Attack Speed
                lastAtk.speed *= charAttr.AttackSpeed;
            }
        }
    }

    /// <summary>
    /// Moves the root by APControl's distance from it along the root's facing. Example: root at
    /// origin facing +z, APControl at (0.3,0,1) gives (0,0,1.044). Inside rectBoundary the root
    /// goes there; outside it the root takes APControl's exact position. In both cases APControl
    /// ends on the root.
    /// </summary>
    private void ProcessArtMove() {
        Transform tPointAPControl = this.APControl;
        Vector3 delta = tPointAPControl.position - gameObject.transform.position;
        float fDeltaMove = delta.magnitude;
        Vector3 vTmpAPControlPos = gameObject.transform.position + gameObject.transform.forward * fDeltaMove;
        Vector2 vTmpAPControlPosInRect = new Vector2(vTmpAPControlPos.x, vTmpAPControlPos.z);
        if (this.rectBoundary.Contains(vTmpAPControlPosInRect)) { // inner boundary
            gameObject.transform.position = vTmpAPControlPos;
            tPointAPControl.position = gameObject.transform.position;
        }
        else { // outer boundary
            Vector3 vTmpPos = tPointAPControl.position;
            tPointAPControl.position = gameObject.transform.position;
            gameObject.transform.position = vTmpPos;
        }
    }

    /// <summary>
    /// Runs after this frame's animation sampling, so APControl shows the current pose.
    /// </summary>
    void LateUpdate()
    {
        if (this.bLatePosition) {
            ProcessArtMove();
            GetComponent<Animation>().Stop();
            PlayAttack(bLastAtkSeq);
            this.bLatePosition = false;
        }

        CheckCollider();
        lastPositionAP = APControl.position;
    }

    /// <summary>
    /// If APControl is inside an obstacle, the root is moved back by APControl's movement since the
    /// last frame. Example: APControl moving from z=1.0 to z=1.2 shifts the root by -0.2 in z.
    /// hitAPTimer is restarted only once it has run out.
    /// </summary>
    private void CheckCollider() {
        if (this.pathFinder == null) {
            return;
        }

        Transform tAP = this.APControl;
        bool bAP = this.pathFinder.CheckObstacle(tAP.position);
        bool bFwd = this.pathFinder.CheckObstacle(tAP.position + transform.forward * 0.3f);

        if (bAP) {
            // back moves
            Vector3 delta = tAP.position - lastPositionAP;
            transform.position -= delta;

            if (hitAPTimer <= 0) {
                this.hitAPTimer = hitAPTimerMax;
            }
        }
    }

    private void CameraFocusYou() {
        PlayMySFX("buff_mon", 2.0f);
        if (this.anim_muso_03 != string.Empty) {
            GetComponent<Animation>().CrossFadeQueued(anim_muso_03);
        }
    }

    #region Hit event
    /// <summary>
    /// Ignored after death; OnHit then returns without further effect.
    /// </summary>
    void OnHitWithEvent(AnimationEvent evt) {
        if (this.bDead) {
            return;
        }

        OnEventHitSound(evt);
        OnEventHitSFX(evt);
        OnHit();
    }

    /// <summary>
    /// After a hit, further hurts neither replay the hit clip nor knock back until hitTimer's 3 s
    /// run out. A running attack, skill or dodge is cut off first, with the root moved to
    /// APControl.
    /// </summary>
    void OnHurtWithEvent(CHurtInfo hurt_info) {
        if (this.bDead || hurt_info == null || !hurt_info.m_bHurt) {
            return;
        }

        if (hitTimer <= 0) {
            if (this.lastAtk) {
                ProcessArtMove();
                GetComponent<Animation>().Stop();
                ResetNormalAttack();
                bAtkSkill = false;
                bDodge = false;
            }
            lastHit = GetComponent<Animation>().CrossFadeQueued(anim_hit, 0f, QueueMode.PlayNow);
            hitTimer = hitTimerMax;

            if (hurt_info.m_fDistance > 0) {
                // Turned into a speed so the whole distance is covered in hitBackTimerMax; Update
                // moves against this direction, away from the attacker.
                hitBackDistance = hurt_info.m_fDistance / hitBackTimerMax;
                hitBackDir = (hurt_info.m_AttackerPos - transform.position).normalized;
                hitBackTimer = hitBackTimerMax;
            }
        }
    }
    #endregion

    private void OnHit() {
        if (this.bDead) {
            return;
        }
    }

    /// <summary>
    /// bDead is set first so later hurt and hit events are ignored and Update idles with the
    /// dead-wait clip.
    /// </summary>
    private void OnDead() {
        this.bDead = true;
        if (this.lastAtk) {
            OnEventAttackEnd();
            ResetNormalAttack();
            bAtkSkill = false;
            bDodge = false;
        }
        GetComponent<Animation>().CrossFadeQueued(anim_dead, 0.1f, QueueMode.PlayNow);
        PlayMySound("voice_male_09");
    }

    /// <summary>
    /// Clears the dead flag, so Update idles with the normal wait clip again, and queues
    /// anim_muso_03 when the weapon has one.
    /// </summary>
    private void OnResurrect() {
        if (this.bDead) {
            this.bDead = false;
        }
        PlayMySFX("respown", 3.0f, true);
        PlayMySound("effect_revival_01");

        if (this.anim_muso_03 != string.Empty) {
            GetComponent<Animation>().CrossFadeQueued(anim_muso_03);
        }
    }

    #region ITEM SFX
    void OnSFXInvincible() {
    }

    void OnSFXHealth() {
        PlayMySFX("potion_r", 2.0f, true);
    }

    void OnSFXSkill() {
        PlayMySFX("potion_o", 2.0f);
    }

    void OnSFXKnight() {
        PlayMySFX("potion_g", 2.0f);
    }

    /// <summary>
    /// Level-up plays the 3-second effect with the extra flag, as health and resurrect do, plus a
    /// sound.
    /// </summary>
    void OnSFXLevelUp() {
        PlayMySFX("level_up", 3.0f, true);
        PlayMySound("effect_lvup_01", 1);
    }
    #endregion
}
