/*
 * Drives one character through a Unity CharacterController and resolves the hits that character
 * deals. Each frame, Update decays the timed states (invincible, armor break, super armor), reads
 * camera-relative input from the first non-zero source, eases direction and speed, applies gravity
 * and moves. Dash and "rush" moves, triggered by DoRush, DoRushLast or DoRushSuper, override the
 * eased speed from rushUpdate. Attack entry points called by animation events or messages collect
 * targets by tag or sphere cast. They filter the targets by range and pass each one to
 * _ExecuteHit, which sends damage and hurt messages and counts hits for updateScore. The bMixed
 * flag switches tuning, the source of the invincibility check, the auto-attack behaviour and the
 * skill action.
 */
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 618

/// <summary>
/// Update calls GetComponent&lt;CharacterController&gt;().Move without a null check, so this
/// attribute guarantees the controller is there.
/// </summary>
[RequireComponent(typeof (CharacterController))]
internal class SuperCharController:MonoBehaviour
{
    /// <summary>
    /// When set, Update neither reads input nor runs the local movement block, so the character's
    /// position is left to whatever else moves it.
    /// </summary>
    public bool bIsRemote;
    public bool bIsFemaleAvatar;
    public Joystick joystickLeft;
    public Joystick joystickRight;
    public Joystick joystickCenter;
    public GameObject objMain;
    /// <summary>
    /// Incremented once by each hit that _ExecuteHit lets through; updateScore reports it and
    /// resets it to zero.
    /// </summary>
    public int hitCount;
    public MainController controlleMain;
    /// <summary>
    /// Both are added in Start and left disabled. Any non-zero direction input disables them again,
    /// and Update only moves the character locally while npcAI is disabled.
    /// </summary>
    private NPCAI npcAI;
    private WalkAround walkAround;
    /// <summary>
    /// Cached lazily by SwitchTrail. While one is null, the child search runs again on every call.
    /// </summary>
    private GameObject dragAtk_trail;
    private GameObject dragSkill_trail;
    public bool bMixed;
    /// <summary>
    /// Example: base 1.5, times 0.66 in Awake when not bMixed, gives 0.99. Start then multiplies
    /// this by the attribute MoveSpeed.
    /// </summary>
    float max_speed = 1.5f;
    public float jumpSpeed = 8f;
    public float gravity = 20;
    public float smoothSpeed = 10;
    public float smoothDirection = 10;
    public bool canJump = true;
    /// <summary>
    /// The eased unit vector used both as the motion direction and as the facing in Update. Awake
    /// starts it at the transform's forward.
    /// </summary>
    Vector3 moveDirection = Vector3.zero;
    /// <summary>
    /// These countdowns are decremented in Update. The Attack and Skill timers gate DoFire and
    /// DoSkill. hitRushTimer spaces repeated OnAttackSuper calls. cameraFreeTimer reattaches the
    /// camera follow target when it drops below zero.
    /// </summary>
    float AttackTimer;
    float SkillTimer;
    float hitRushTimer;
    float cameraFreeTimer;
    float AttackTimerMax = 0.2f;
    float SkillTimerMax = 0.2f;
    float hitRushTimerMax = 0.3f;
    float cameraFreeTimerMax = 0.5f;
    public bool bMove = true;
    public bool bFace = true;
    public bool bInit = true;
    /// <summary>
    /// DoRushSuper clears this flag. rushUpdate then plays the run sound once and redirects the
    /// rush when rushTimer first falls under 1.2.
    /// </summary>
    bool bRushSuperSFX = true;
    /// <summary>
    /// rushDestPos only serves as the stop condition in rushUpdate. The actual motion still follows
    /// moveDirection at the overridden moveSpeed.
    /// </summary>
    public Vector3 rushDestPos;
    public bool rushRunning;
    public float rushTimer;
    public float rushMaxTime = 1.3f;
    public float rushMoveSpeed;
    public bool rushSuper;
    float verticalSpeed;
    float moveSpeed;
    bool grounded;
    bool jumping;
    Transform transformAP;
    /// <summary>
    /// Base scale of the attack-hint markers, multiplied by the attack radius in CheckInRange.
    /// </summary>
    Vector3 vAtkHintScale;
    public bool bAtkHint;
    public GameObject hintAtkMarkPrefab;
    bool bDead;
    public Vector3 targetDirection = Vector3.zero;
    /// <summary>
    /// A synthetic animation event built in Awake. Super, skill and rush attacks pass it to
    /// _ExecuteHit, so the damage and hurt formulas receive its fixed string, time and int.
    /// </summary>
    AnimationEvent evt_super;
    /// <summary>
    /// Each timed flag has its own timer, which Update decrements. The flag clears once its timer
    /// goes below zero, so a later Set call simply restarts the duration.
    /// </summary>
    bool bInvincible;
    float invincibleTimer;
    bool bArmorBreak;
    float armorbreakTimer;
    bool bSuperArmor;
    float superarmorTimer;
    /// <summary>
    /// Backing cache for pHorseSkillInfo; once non-null it is never refreshed.
    /// </summary>
    HorseSkillEntry m_pHorseSkillInfo;

    #region Properties

    /// <summary>
    /// On first access this takes the entry from SuperCharAnimationOnlyHorse, if that component
    /// exists and has one. Otherwise it falls back to table key 40001. The result is cached, so a
    /// later change on the animation component is not seen here.
    /// </summary>
    private HorseSkillEntry pHorseSkillInfo
    {
        get
        {
            if (m_pHorseSkillInfo == null) {
                SuperCharAnimationOnlyHorse superCharAnim = GetComponent<SuperCharAnimationOnlyHorse>();
                if (superCharAnim) {
                    m_pHorseSkillInfo = superCharAnim.pHorseSkillInfo;
                }
            }
            //유니크 스킬 데이터 안가져왔으면 기본 스킬로 따온다.
            if (m_pHorseSkillInfo == null) {
                m_pHorseSkillInfo = CommonData.m_pHorseSkillTable.m_mapEntry[40001];
            }
            return m_pHorseSkillInfo;
        }
    }
    #endregion


    /// <summary>
    /// Runs before Start, so the bMixed tuning and the MainController lookup are ready when Start
    /// scales max_speed.
    /// </summary>
    private void Awake()
    {
        bDead = false;
        // Outside bMixed, direction easing becomes much faster (45 instead of 10) and top speed
        // drops to two thirds.
        if (!bMixed)
        smoothDirection = 45;
        if (!bMixed)
        max_speed *= 0.66f;
        vAtkHintScale = new Vector3(20f, 20f, 20f);
        moveDirection = transform.TransformDirection(Vector3.forward);
        // UpdateSmoothedMovementDirection reads controlleMain.IsPauseInput without a null check,
        // so this scene needs an object tagged main_control that carries a MainController.
        objMain = GameObject.FindGameObjectWithTag("main_control");
        if (objMain)
        controlleMain = objMain.GetComponent<MainController>();
        // Makes the first Update hide the weapon trails and switch off the super effect.
        resetInit();
        // Values fixed here (time 0.5, int 1 and the string name) are what the damage formulas
        // receive for every evt_super hit.
        evt_super = new AnimationEvent();
        evt_super.time = 0.5f;
        evt_super.intParameter = 1;
        evt_super.stringParameter = "horse_skill_atk01";
    }

    /// <summary>
    /// Depth-first, pre-order search below the given transform. Each child's tag is checked before
    /// its own children, and the first match is returned. The start transform itself is never
    /// checked, and null comes back when nothing matches. The parameter hides the component's own
    /// transform property.
    /// </summary>
    private GameObject FindTrailDummy(Transform transform, string tag)
    {
        for(int i = 0; i != transform.GetChildCount(); ++i)
        {
            Transform child = transform.GetChild(i);
            if(child.gameObject.tag == tag)
            {
                return child.gameObject;
            }
            GameObject go = this.FindTrailDummy(child, tag);
            if (go)
            {
                return go;
            }
        }
        return null;
    }

    private void Start()
    {
        // A joystick found on the HUD replaces any joystick assigned in the inspector. It is
        // enabled here because OnEnable ran before Start, while the field was still unset.
        GameObject __objMenuController = GameObject.Find("Controller");
        if (__objMenuController != null){
            HUDController _controller = __objMenuController.GetComponent<HUDController>();
            if (_controller != null && _controller.JoysticObject != null)
            {
                       joystickLeft = _controller.JoysticObject.GetComponent<Joystick>();
                       if(joystickLeft!=null){
                           joystickLeft.enabled = true;
                       }
            }
        }

        // MoveSpeed is read before the two slots below are overwritten, so the scaling uses the
        // attribute's earlier value.
        CCharacterAttr attr = GetComponent<CCharacterAttr>();
        if(attr)
        {
            // Example: not bMixed with MoveSpeed 1.2 gives 1.5 × 0.66 × 1.2 = 1.188.
            max_speed = max_speed * attr.MoveSpeed;

            attr.m_Attr[(int)CRoleAttr.WALK_SPEED] = 12000;
            attr.m_Attr[(int)CRoleAttr.RUN_SPEED] = 11000;
        }


        // WalkAround takes max_speed after the attribute scaling, so it must be created after the
        // lines above.
        walkAround = gameObject.AddComponent<WalkAround>();
        walkAround.fCurrentSpeed = max_speed;

        npcAI = gameObject.AddComponent<NPCAI>();
        npcAI.Init(101);

        walkAround.enabled = false;
        npcAI.enabled = false;

        // The ghost trail is only added outside bMixed, and only when the global flag is on.
        if (CommonData.useGhostTrail && !bMixed)
        {
            GameObject go = gameObject;
            GhostTrail gt = go.AddComponent<GhostTrail>();
            gt.Init(bIsFemaleAvatar);
        }
    }
    /// <summary>
    /// Deferred reset: the work happens on the next Update, where bInit is consumed.
    /// </summary>
    public void resetInit()
    {
        bInit = true;
    }
    /// <summary>
    /// Computes targetDirection, moveDirection and moveSpeed for this frame. When dead or input is
    /// paused, speed is forced to zero and direction is left as it was.
    /// </summary>
    private void UpdateSmoothedMovementDirection() {
        if(bDead || controlleMain.IsPauseInput)
        {
            moveSpeed = 0;
            return;
        }
        Transform cameraTransform2 = (Camera.main as Camera).transform;
        // The camera's forward is flattened onto the ground plane so input never tilts the motion
        // up or down.
        Vector3 forward = cameraTransform2.TransformDirection(Vector3.forward);
        forward.y = 0; 
        forward = forward.normalized;
        // This is forward turned 90° clockwise seen from above. Example: forward (0,0,1) gives
        // right (1,0,0).
        Vector3 right = new Vector3(forward.z, 0, -forward.x);

        // Sources are tried in priority order: on-screen joystick, keyboard axes, gamepad stick,
        // gamepad d-pad, then HUD mouse direction. The first non-zero one wins.
        targetDirection = Vector3.zero;
        if(joystickLeft)
        targetDirection = joystickLeft.position.x * right + joystickLeft.position.y * forward;
        if (targetDirection == Vector3.zero)
        targetDirection = Input.GetAxis("Horizontal") * right + Input.GetAxis("Vertical") * forward;
        // The gamepad and mouse vertical values are subtracted, so their y sign runs opposite to
        // the joystick and keyboard.
        if (targetDirection == Vector3.zero && CommonData.UseJoystick && CDaemon<CGamePadController>.Instance.IsJoystickConnect())
        targetDirection = CGamePadController.stick.x * right - CGamePadController.stick.y * forward;
        if (targetDirection == Vector3.zero && CommonData.UseJoystick && CDaemon<CGamePadController>.Instance.IsJoystickConnect())
        targetDirection = CGamePadController.dPad.x * right - CGamePadController.dPad.y * forward;
        if (targetDirection == Vector3.zero)
        targetDirection = HUDController.mouseDir.x * right - HUDController.mouseDir.y * forward;

        // Only real input changes direction, so releasing it keeps the last facing. It also takes
        // control back from the AI and wander components.
        if(targetDirection != Vector3.zero)
        {
            moveDirection = Vector3.Lerp(moveDirection, targetDirection, smoothDirection * Time.deltaTime);
            moveDirection = moveDirection.normalized;
            npcAI.enabled = walkAround.enabled = false;
        }

        // Example: smoothSpeed 10 at 0.02 s per frame gives a factor of 0.2. From rest toward 0.99
        // the first frame reaches 0.198; in the air the factor halves to 0.1.
        float curSmooth = this.smoothSpeed * Time.deltaTime;

        if(!grounded)
        {
            curSmooth = curSmooth * 0.5f;
        }

        // Magnitude is collapsed to 1, so any input, however small, targets full max_speed.
        float tspeed = targetDirection.magnitude;
        if(tspeed > 0) tspeed = 1f;

        moveSpeed = Mathf.Lerp(moveSpeed, tspeed * max_speed, curSmooth);
    }

    /// <summary>
    /// Runs in this order: resurrection check, timed states, deferred init, input, local movement,
    /// cooldowns, camera restore, automatic attacks, then the attack-origin lookup.
    /// </summary>
    private void Update()
    {
        // bDead is set by the OnDead message. Seeing HP above zero again counts as a resurrection,
        // which grants 3 s of invincibility and sends the resurrect and zero-damage messages.
        if (bDead)
        {
            CCharacterAttr attr = GetComponent<CCharacterAttr>();
            if(attr && attr.HP > 0)
            {
                bDead = false;
                SetInvincibleTime(3f);
                SendMessage("OnResurrect", SendMessageOptions.DontRequireReceiver);
                SendMessage("OnApplyDamage", 0, SendMessageOptions.DontRequireReceiver);
            }
        }

        if(bInvincible)
        {
            invincibleTimer -= Time.deltaTime;
            if(invincibleTimer < 0)
            {
                bInvincible = false;
            }
        }

        if (bArmorBreak)
        {
            armorbreakTimer -= Time.deltaTime;
            if (armorbreakTimer < 0)
            {
                bArmorBreak = false;
            }
        }

        if (bSuperArmor)
        {
            superarmorTimer -= Time.deltaTime;
            if (superarmorTimer < 0)
			{
                bSuperArmor = false;
            }
        }

        // The trails and super effect are looked up in the scene, so this runs from Update rather
        // than Awake.
        if (bInit) 
        {
            bInit = false;

            HideDragAll();
            SuperSFX(false);
        }

        if(!bIsRemote)
        {
            UpdateSmoothedMovementDirection();
        }

        // Movement only runs while the AI is off and the character is local. When the AI is
        // enabled, something else is expected to move it.
        if (!npcAI.enabled && !bIsRemote) 
        {
            // Speed is zeroed before rushUpdate. Outside bMixed, a running rush can therefore
            // still move a frozen character; in bMixed a freeze skips rushUpdate entirely.
            if (!bMove)
                moveSpeed = 0f;

            if (bDead) moveSpeed = 0f;

            if (bMixed && !bMove)
            {
            }
            else
            {
                rushUpdate();
            }

            // grounded comes from the previous frame's Move. Vertical speed restarts from zero and
            // takes one gravity step, so a grounded character gets a small downward push. Example:
            // gravity 20 at 0.02 s gives −0.4, moving −0.008 this frame, which keeps CollidedBelow
            // set.
            if (grounded)
            {
                verticalSpeed = 0;
            }

            verticalSpeed -= gravity * Time.deltaTime;

            Vector3 movement = moveDirection * moveSpeed + new Vector3(0, verticalSpeed, 0);
            movement *= Time.deltaTime;

            CharacterController controller = GetComponent<CharacterController>();
            CollisionFlags flags = controller.Move(movement);

            // Only the below-collision bit decides grounded; side or ceiling contacts leave it
            // false.
            grounded = (((int) flags) & ((int) CollisionFlags.CollidedBelow)) != 0;

            // Facing follows moveDirection, so a rotation set elsewhere (for example by
            // DoRushSuper) is replaced here while bFace is true.
            if (bFace)
            transform.rotation = Quaternion.LookRotation(moveDirection);

            if (grounded && jumping)
            {
                jumping = false;
                SendMessage("DidLand", SendMessageOptions.DontRequireReceiver);
            }
        }

        if (AttackTimer > 0)
        {
            AttackTimer -= Time.deltaTime;
        }

        if (SkillTimer > 0)
        {
            SkillTimer -= Time.deltaTime;
        }

        if(hitRushTimer > 0)
        {
            hitRushTimer -= Time.deltaTime;
        }

        // The camera target is restored only on the frame the timer crosses below zero.
        if(cameraFreeTimer > 0)
        {
            cameraFreeTimer -= Time.deltaTime;
            if(cameraFreeTimer < 0)
            {
                GameObject go = GameObject.Find("Main Camera");
                if (go)
                {
                    SmoothFollow sf = go.GetComponent<SmoothFollow>();
                    if(sf)
                    {
                        sf.target = gameObject.transform;
                    }
                }
            }
        }

        // During a super rush, OnAttackSuper hits every 0.05 s along the current forward.
        if(rushSuper)
        {
            if (hitRushTimer <= 0)
            {
                OnAttackSuper(transform.forward);
                hitRushTimer = 0.05f;
            }
        }
        else if(bMixed)
        {
            // In bMixed, moving faster than 1, or wandering while WalkAround reports movement,
            // auto-attacks every 0.3 s.
            if (hitRushTimer <= 0)
            {
                if (moveSpeed > 1f || (walkAround.enabled && walkAround.bMoving))
                {
                    OnAttackSuper(transform.forward);
                    hitRushTimer = hitRushTimerMax;
                }
            }
            
            // In bMixed the AI's only attack is DoFire, which is still limited by its own 0.2 s
            // cooldown.
            if(npcAI.enabled && (npcAI.Target != null))
            {
                DoFire();
            }
        }
          // The attack origin is looked up again every frame, so an "APControl" child added or
          // removed later is picked up.
          UpdateAP();
    }

    /// <summary>
    /// While a rush runs, this overrides moveSpeed after the input easing. A super rush uses 4;
    /// other rushes use the speed chosen by DoRush or DoRushLast.
    /// </summary>
    public void rushUpdate()
    {
        if (rushRunning)
        {
            if(rushSuper)
            {
                moveSpeed = 4f;
            }
            else
            {
                moveSpeed = rushMoveSpeed;
            }
            rushTimer -= Time.deltaTime;
            // With rushMaxTime 1.3 this fires about 0.1 s after DoRushSuper. The destination moves
            // 3.3 ahead again and the timer restarts at 1.3, so a super rush can last about 1.4 s.
            if(rushTimer < 1.2f && !bRushSuperSFX)
            {
                SendMessage("OnSFXHorseRun", SendMessageOptions.DontRequireReceiver);

                bRushSuperSFX = true;
                DoRushSuperReDir(transform.forward);
                rushTimer = rushMaxTime;
            }

            // Only horizontal distance counts, so a height difference cannot keep a rush alive.
            Vector3 v1 = rushDestPos - transform.position;
            v1.y = 0f;
            // The rush ends within 1.3 units of the destination or when the timer runs out. Ending
            // a super rush also switches off the super trail.
            if (v1.magnitude < 1.3 || rushTimer < 0)
            {
                rushRunning = false;
                moveSpeed = 0f;
                if(rushSuper)
                {
                    rushSuper = false;
                    SuperEnd();
                }
            }
        }
    }

    /// <summary>
    /// Searches the whole hierarchy, including this object, by name. transformAP becomes null when
    /// there is no match, and hits then use this transform as their origin.
    /// </summary>
    private void UpdateAP()
    {
        Transform AP = null;
        Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform trans in transforms)
        {
            if (trans.name == "APControl")
            {
                AP = trans;
                break;
            }
        }
        transformAP = AP;
    }

    /// <summary>
    /// A new call replaces the remaining time rather than adding to it.
    /// </summary>
    public void SetInvincibleTime(float time)
    {
        bInvincible = true;
        invincibleTimer = time;
    }

    /// <summary>
    /// Outside bMixed, skill attacks and dodges also count as invincible. This needs a
    /// SuperCharAnimation component, whose result is used without a null check.
    /// </summary>
    public bool IsInvincible()
    {
        if(!bMixed)
        {
            SuperCharAnimation superCharAnim = GetComponent<SuperCharAnimation>();
            if(superCharAnim.bAtkSkill || superCharAnim.bDodge)
            {
                return true;
            }
        }
        return bInvincible;
    }

    /// <summary>
    /// Update counts this down. While it is active, _ExecuteHit forces the hurt reaction on every
    /// target this character hits.
    /// </summary>
    public void SetArmorBreak(float time)
    {
        bArmorBreak = true;
        armorbreakTimer = time;
    }

    public bool IsArmorBreak()
    {
        return bArmorBreak;
    }
    #region #슈퍼아머

    /// <summary>
    /// Update counts this down. This class only stores the flag for callers of IsSuperArmor.
    /// </summary>
    public void SetSuperArmor(float time)
    {
        bSuperArmor = true;
        superarmorTimer = time;
    }

    public bool IsSuperArmor()
    {
        return bSuperArmor;
    }
    #endregion

    /// <summary>
    /// Returns the eased speed, which a running rush may have overridden this frame.
    /// </summary>
    public float GetSpeed()
    {
        return moveSpeed;
    }
    /// <summary>
    /// The next input easing lerps from this value, so a set speed fades toward the input target
    /// rather than holding.
    /// </summary>
    public void SetSpeed(float speed)
    {
        moveSpeed = speed;
    }

    public bool IsJumping()
    {
        return jumping;
    }

    public Vector3 GetDirection() {
        return moveDirection;
    }

    /// <summary>
    /// Also tells WalkAround to stop, so movement by wandering is frozen too.
    /// </summary>
    public void FreezMove()
    {
        bMove = false;
        if(walkAround)
        {
            walkAround.bFreezeMove = true;
        }
    }

    public void UnFreezMove()
    {
        bMove = true;
        if(walkAround)
        {
            walkAround.bFreezeMove = false;
        }
    }

    /// <summary>
    /// Update then leaves the rotation alone while moveDirection keeps changing.
    /// </summary>
    public void FreezFace()
    {
        bFace = false;
    }

    public void UnFreezFace()
    {
        bFace = true;
    }

    /// <summary>
    /// id 0 looks up the child tagged "trail_skill" and id 1 the child tagged "trail_atk".
    /// </summary>
    public void ShowDragSkill()
    {
        SwitchTrail(0,true);
    }

    public void ShowDragAtk()
    {
        SwitchTrail(1,true);
    }

    /// <summary>
    /// Turns off both weapon trails.
    /// </summary>
    public void HideDragAll()
    {
        SwitchTrail(0,false );
        SwitchTrail(1,false );
    }
    /// <summary>
    /// Ids other than 0 and 1 do nothing. Each found object is cached on its first successful
    /// lookup.
    /// </summary>
    public void SwitchTrail( int id , bool b)
    {
        GameObject go =null;
        if (id == 0)
        {
            if (dragAtk_trail == null)
            {
                dragAtk_trail = FindTrailDummy(transform, "trail_skill");
            }
            go = dragAtk_trail;
        }
        else if (id == 1)
        {
            if (dragSkill_trail == null)
            {
                dragSkill_trail = FindTrailDummy(transform, "trail_atk");
            }
            go = dragSkill_trail;
        }

        // A found trail object is assumed to carry a TrailRenderer; XMotionTrail is optional.
        if(go)
        {
            TrailRenderer tr = go.GetComponent<TrailRenderer>();
            tr.enabled = b;     

            XMotionTrail xmt = go.GetComponent<XMotionTrail>();
            if (xmt)
            {
                xmt.m_turnOn = b;
            }
        
                
        }
    }

    /// <summary>
    /// The camera is looked up by name on every call; nothing happens when it or SmoothFollow is
    /// missing.
    /// </summary>
    public void CameraShake()
    {
        {
            GameObject go = GameObject.Find("Main Camera");
            if (go)
            {
                SmoothFollow sf = go.GetComponent<SmoothFollow>();
                if(sf)
                {
                    sf.DoShake();
                }
            }
        }
    }

    /// <summary>
    /// Uses the default 0.5 s.
    /// </summary>
    void DoCameraFree()
    {
        DoCameraFree(cameraFreeTimerMax);
    }
    /// <summary>
    /// Detaches the camera from its target for the given time, and Update reattaches it to this
    /// character. The timer is only set when the camera object exists.
    /// </summary>
    void DoCameraFree(float time)
    {
        {
            GameObject go = GameObject.Find("Main Camera");
            if (go)
            {
                SmoothFollow sf = go.GetComponent<SmoothFollow>();
                if(sf)
                {
                    sf.target = null;
                }
                cameraFreeTimer = time;
            }
        }
    }

    /// <summary>
    /// Does nothing while hitCount is zero. Otherwise it reports the hits to MainController, shakes
    /// the camera and resets the count.
    /// </summary>
    public void updateScore()
    {
        if (controlleMain && hitCount > 0)
        {
            // Outside bMixed, the report also says whether a skill attack is playing. That needs a
            // SuperCharAnimation component.
            if(bMixed)
            {
                controlleMain.UpdateComboCount(hitCount, false);
            }
            else
            {
                SuperCharAnimation animMain = GetComponent<SuperCharAnimation>();
                controlleMain.UpdateComboCount(hitCount, animMain.bAtkSkill);
            }

            CameraShake();
            hitCount = 0;
        }
    }

    /// <summary>
    /// Disables every assigned joystick while this component is off.
    /// </summary>
    public void OnDisable()
    {
        if(joystickLeft)
            joystickLeft.enabled = false;
        if(joystickRight)
            joystickRight.enabled = false;
        if(joystickCenter)
            joystickCenter.enabled = false;
    }

    /// <summary>
    /// Runs before Start on first activation, when joystickLeft may not be assigned yet.
    /// </summary>
    public void OnEnable()
    {
        if(joystickLeft)
            joystickLeft.enabled = true;
        if(joystickRight)
            joystickRight.enabled = true;
        if(joystickCenter)
            joystickCenter.enabled = true;
    }

    /// <summary>
    /// Sets direction and target to the current facing, so the next easing step does not swing
    /// back.
    /// </summary>
    public void ResetDirection()
    {
        moveDirection = targetDirection = transform.forward;
    }

    /// <summary>
    /// Returns false when dead or while the 0.2 s cooldown is running. Otherwise it shows the
    /// attack trail, sends DidFire and restarts the cooldown.
    /// </summary>
    public bool DoFire()
    {
        if (bDead) return false;

        if (AttackTimer <= 0)
        {
            ShowDragAtk();
            SendMessage("DidFire", SendMessageOptions.DontRequireReceiver);
            AttackTimer = AttackTimerMax;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns false when dead or while the 0.2 s skill cooldown is running.
    /// </summary>
    public bool DoSkill()
    {
        if (bDead) return false;

        if (SkillTimer <= 0)
        {
            ShowDragSkill();
            // In bMixed the skill is a super rush along the current forward; otherwise it is a
            // DidAttakSkill message.
            if(bMixed)
            {
                DoRushSuper(transform.forward);
            }
            else
            {
                SendMessage("DidAttakSkill", SendMessageOptions.DontRequireReceiver);
            }
            SkillTimer = SkillTimerMax;

            // Stops AI and wandering and aligns moveDirection with the facing, so the next frame
            // moves straight ahead.
            if (npcAI) npcAI.enabled = false;
            if (walkAround) walkAround.enabled = false;
            moveDirection = transform.forward;
            return true;
        }
        return false;
    }

    /// <summary>
    /// There is no cooldown; this returns true for every call unless dead.
    /// </summary>
    public bool DoDodge()
    {
        if (bDead) return false;

        if (bMixed)
        {
            SendMessage("PlayMyTake", SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            SendMessage("DidDodge", SendMessageOptions.DontRequireReceiver);
            //고스트 연출을 켠다.
            SendMessage("OnEventGhostEffect", SendMessageOptions.DontRequireReceiver);
        }

		return true;
    }

    /// <summary>
    /// Dash aimed 0.7 units ahead at speed 1.7, with the timer reset to rushMaxTime.
    /// </summary>
    public void DoRushLast()
    {
        if (bDead) return;

        rushMoveSpeed = 1.7f;
        rushDestPos = transform.position + transform.forward * 0.7f;
        rushRunning = true;
        rushTimer = rushMaxTime;
    }
    /// <summary>
    /// Same as DoRushLast but at speed 0.3.
    /// </summary>
    public void DoRush()
    {
        if (bDead) return;

        rushMoveSpeed = 0.3f;
        rushDestPos = transform.position + transform.forward * 0.7f;
        rushRunning = true;
        rushTimer = rushMaxTime;
    }
    /// <summary>
    /// Moves the super rush destination 3.3 ahead of the new facing without restarting the rush. A
    /// zero dir keeps the current facing.
    /// </summary>
    public void DoRushSuperReDir(Vector3 dir)
    {
        if(dir != Vector3.zero)
            transform.forward = dir;

        rushDestPos = transform.position + transform.forward * 3.3f;
    }
    /// <summary>
    /// Starts a super rush: faces dir, aims 3.3 units ahead, and lets Update hit every 0.05 s until
    /// rushUpdate ends it.
    /// </summary>
    public void DoRushSuper(Vector3 dir)
    {
        if (bDead) return;

        if(dir != Vector3.zero)
            transform.forward = dir;

        rushDestPos = transform.position + transform.forward * 3.3f;
        rushRunning = true;
        rushSuper = true;
        // Zero makes the very next Update call OnAttackSuper.
        hitRushTimer = 0f;
        rushTimer = rushMaxTime;

        SuperStart();
        // Arms the single redirect and run sound in rushUpdate.
        bRushSuperSFX = false;
        SendMessage("OnSFXHorseUnique", SendMessageOptions.DontRequireReceiver);
        SendMessage("PlayMyTake", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Hides the weapon trails while the super trail is shown.
    /// </summary>
    public void SuperStart()
    {
        SuperTrail(true);
        HideDragAll();
    }

    public void SuperEnd()
    {
        SuperTrail(false);
    }

    /// <summary>
    /// Finds the first object in the scene with the tag rather than a child of this character, so
    /// all characters share one super trail.
    /// </summary>
    public void SuperTrail(bool b)
    {
        string tag = "trail_super";
        // Scene-wide lookup on every call.
        GameObject superTrail = GameObject.FindGameObjectWithTag(tag);
        if (superTrail)
        {
            TrailRenderer tr = superTrail.GetComponent<TrailRenderer>();
            tr.enabled = b;
        }
    }

    /// <summary>
    /// Like SuperTrail, this acts on the first scene object with the tag.
    /// </summary>
    public void SuperSFX(bool b)
    {
        string tag = "sfx_super";
        GameObject superSFX = GameObject.FindGameObjectWithTag(tag);
        if (superSFX)
        {
            // SetActiveRecursively is obsolete in Unity; the file's warning 618 suppression keeps
            // it building without warnings.
            superSFX.SetActiveRecursively(b);
        }
    }

    /// <summary>
    /// Range attack used by super rushes and bMixed auto-attacks. Range and damage factor come from
    /// pHorseSkillInfo: the rush factor while rushSuper is true, the hit factor otherwise.
    /// </summary>
    public void OnAttackSuper(Vector3 dir)
    {
        GameObject[] gos = GameObject.FindGameObjectsWithTag("corpse");
        
        // 멀티모드일 경우에는 적들을 공격하지 않고 나 자신만 공격한다.
        bool bIsMultiPlayer = MainController.multiplayer && !transform.root.GetComponent<NetworkView>().isMine;
        // The NetworkView lookup only runs when multiplayer is on. A copy owned by another client
        // targets only the main PC.
        if (bIsMultiPlayer)
        {
            gos = new GameObject[] { MainController.instance.GetMainPC()}; 
        }

        foreach (GameObject target in gos)
        {
            if (target.transform)
            {
                // Plain 3D distance from this transform; the attack origin is not used here.
                if ((target.transform.position -
                     transform.position).magnitude < pHorseSkillInfo.m_fAtkRange)
                {
                    if (rushSuper)
                    {
                        _ExecuteHit(target, evt_super, pHorseSkillInfo.m_fRushFactor);
                    }
                    else
                    {
                        _ExecuteHit(target, evt_super, pHorseSkillInfo.m_fHitFactor);
                    }

                }
            }
        }

        // Objects tagged msobj are always included, even in the multiplayer case.
        GameObject[] gos2 = GameObject.FindGameObjectsWithTag("msobj");
        foreach (GameObject target in gos2)
        {
            if ((target.transform.position - transform.position).magnitude < pHorseSkillInfo.m_fAtkRange)
            {
                if (rushSuper)
                {
                    _ExecuteHit(target, evt_super, pHorseSkillInfo.m_fRushFactor);
                }
                else
                {
                    _ExecuteHit(target, evt_super, pHorseSkillInfo.m_fHitFactor);
                }
            }
        }

        // bsobj objects within a fixed 0.5 units are destroyed, not damaged.
        GameObject[] gos3 = GameObject.FindGameObjectsWithTag("bsobj");
        foreach (GameObject target in gos3)
        {
            if ((target.transform.position - transform.position).magnitude < 0.5f)
            {
                if(rushSuper)
                {
                    _ExecuteBreakSobj(target, evt_super, pHorseSkillInfo.m_fRushFactor);
                }
                else
                {
                    _ExecuteBreakSobj(target, evt_super, pHorseSkillInfo.m_fHitFactor);
                }

            }
        }

        // A copy owned by another client does not report combos.
        if (!bIsMultiPlayer)
            updateScore();
    }

    /// <summary>
    /// Hit handler for animation events. The event's string, time and int select frame data, and
    /// that data defines the hit shape used by CheckInRange.
    /// </summary>
    public void OnAttack(AnimationEvent evt)
    {
        if (controlleMain == null) return;

        BscFrameData data = AnimationManager.GetAnimationEvent(evt.stringParameter , evt.time, evt.intParameter);

        List<GameObject> gos = new List<GameObject>();

        // A PvP enemy attacks only the main PC; others hit every corpse and msobj object.
        if (GetComponent<CCharacterAttr>().IsPvpEnemy)
        {
            gos.Add(controlleMain.GetMainPC());
        }
        else
        {
            gos.AddRange(GameObject.FindGameObjectsWithTag("corpse"));
            gos.AddRange(GameObject.FindGameObjectsWithTag("msobj"));
        }
        
        // Each target is tested separately, so one event can hit many targets.
        foreach (GameObject target in gos) {
            if(target != null && CheckInRange(target.transform.position, data.IP1, data.FP1, data.FP2, data.FP3, data.FP4, data.FP5)) {
                _ExecuteHit(target, evt);
            }
        }

        // PvP enemies skip combo reporting, but their hitCount is not reset here.
        if(!GetComponent<CCharacterAttr>().IsPvpEnemy)
            updateScore();
    }

    /// <summary>
    /// Tests one target against the frame-data hit shape: type 10 is a sector, type 11 a rectangle,
    /// and any other type returns false. fp1 and fp2 shift the origin forward and sideways, and fp5
    /// is the radius or length.
    /// </summary>
    private bool CheckInRange(Vector3 positionTarget, int type, float fp1, float fp2, float fp3, float fp4, float fp5)
    {
        // The origin is the APControl child when present, but the offsets and angles always use
        // this transform's axes.
        Transform atkOrigin = transform;
        if (transformAP) atkOrigin = transformAP;

        // Debug aid: leaves a marker on every tested target for 5 s, whether or not the target is
        // hit.
        if (bAtkHint && hintAtkMarkPrefab)
        {
            GameObject go = (GameObject)Instantiate(hintAtkMarkPrefab);
            go.transform.position = positionTarget;
            UnityEngine.GameObject.Destroy(go, 5f);
        }
        
        float distOffset = fp1;
        float sideOffset = fp2;
        float angle = fp3;
        float angleRange = fp4;
        float radius = fp5;
        
        /* 몬스터의 경우 장비변경에 따라 AttackRange가 바뀌도록 함 */
        if (!GetComponent<CCharacterAttr>().IsPC)
        {
            // Example: radius 1.0 with MonsterAttackRangeScale 1.5 gives 1.5 for a non-PC
            // attacker.
            radius = radius * (float)GetComponent<CCharacterAttr>().MonsterAttackRangeScale;
        }

        if (type == 10)
        {
            // Zero or 360 is treated as 180 before halving.
            if(angleRange == 0 
            || angleRange == 360)
            {
                angleRange = 180;
            }
            angleRange = angleRange * 0.5f;
            
            // The same shifted origin is used for the hint markers and the distance test.
            Vector3 posOri = atkOrigin.position;
            posOri += transform.forward * distOffset;
            posOri += transform.right * sideOffset;

            // The hint markers are positioned only when they exist in the scene.
            if (bAtkHint)
            {
                //몬스터 범위 표시
                GameObject goAtkCircle = GameObject.FindGameObjectWithTag("AtkCircle");
                if (goAtkCircle) 
                {
                    Vector3 newPos = posOri;
                    goAtkCircle.transform.position = newPos;
                    goAtkCircle.transform.localScale = vAtkHintScale * radius;
                }

                GameObject goAtkMarkPC = GameObject.FindGameObjectWithTag("AtkMarkPC");
                if (goAtkMarkPC) 
                {
                    goAtkMarkPC.transform.position = (posOri + transform.forward * 0.15f);
                    goAtkMarkPC.transform.forward = transform.forward;
                }

                GameObject goAtkMarkPC2 = GameObject.FindGameObjectWithTag("AtkMarkPC2");
                if (goAtkMarkPC2) 
                {
                    goAtkMarkPC2.transform.position = posOri;
                    goAtkMarkPC2.transform.forward = transform.forward;
                }
            }

            // The vector is in 3D, so a height difference adds to the distance against radius.
            Vector3 dv = (positionTarget - posOri);

            if (dv.magnitude < radius) {
                Vector3 dir = dv.normalized;
                // The unsigned angle from forward, clamped against rounding so Acos stays defined.
                // It runs 0 to 180.
                float angleDir = Mathf.Acos(Mathf.Clamp(Vector3.Dot(dir, transform.forward), -1f, 1f)) * Mathf.Rad2Deg;

                float angleDirOpp = angleDir;
                Vector3 tLeft = transform.right * -1f;
                float angleDirLeft = Mathf.Acos(Mathf.Clamp(Vector3.Dot(dir, tLeft), -1f, 1f)) * Mathf.Rad2Deg;
                float angleDirRight = Mathf.Acos(Mathf.Clamp(Vector3.Dot(dir, transform.right), -1f, 1f))* Mathf.Rad2Deg;
                // Turns the angle into a clockwise 0–360 bearing: the right side gives 0–180 and
                // the left side 180–360. Example: a target directly left gives 90, is closer to
                // left, and becomes 270.
                if (angleDirLeft < angleDirRight) angleDirOpp = 360f - angleDirOpp;
                
                // The window is [fp3, fp3+fp4]. Example: fp3 30, fp4 60 accepts bearings 30–90.
                if(fp3 + fp4 <= 360)
                {
                    if(angleDirOpp >= fp3 && angleDirOpp <= (fp3 + fp4))
                    {
                        return true;
                    }
                }
                else
                {
                    // Wrapped window. Example: fp3 300, fp4 120 accepts bearings from 300 up, or
                    // 60 and below.
                    if (angleDirOpp >= fp3 || angleDirOpp <= (fp4 - (360 - fp3)))
                    {
                        return true;
                    }
                }
            }
        }
        else if(type == 11)
        {
            // fp3 is the rectangle's width here, with 0.3 used when it is zero.
            float arg2 = fp3;
            if(arg2 == 0) arg2 = 0.3f;
            
            Vector3 posOri = atkOrigin.position;
            posOri += transform.forward * distOffset;
            posOri += transform.right * sideOffset;

            if(bAtkHint)
            {
                GameObject goAtkMarkRect = GameObject.FindGameObjectWithTag("AtkRect");
                if (goAtkMarkRect) 
                {
                    // The marker is centred half a length ahead and scaled by width and length.
                    goAtkMarkRect.transform.position = posOri + transform.forward * radius * 0.5f;
                    goAtkMarkRect.transform.localScale = new Vector3(vAtkHintScale.x * arg2 * 0.5f, vAtkHintScale.y * radius * 0.5f, vAtkHintScale.z * radius * 0.5f);
                    goAtkMarkRect.transform.forward = transform.forward;
                }
                
                GameObject goAtkMarkPC = GameObject.FindGameObjectWithTag("AtkMarkPC");
                if (goAtkMarkPC) 
                {
                    goAtkMarkPC.transform.position = (posOri + transform.forward * 0.15f);
                    goAtkMarkPC.transform.forward = transform.forward;
                }
                
                GameObject goAtkMarkPC2 = GameObject.FindGameObjectWithTag("AtkMarkPC2");
                if (goAtkMarkPC2) 
                {
                    goAtkMarkPC2.transform.position = posOri;
                    goAtkMarkPC2.transform.forward = transform.forward;
                }
            }

            // Splits the offset into a forward part and a sideways part along this transform's
            // axes.
            Vector3 v1 = (positionTarget - posOri);
            Vector3 v2 = Vector3.Project(v1, transform.forward);
            float dist1 = v2.magnitude;

            Vector3 v3 = Vector3.Project(v1, transform.right);
            float dist2 = v3.magnitude;
            
            // The sign of this flat dot product tells whether the target is in front or behind,
            // which the unsigned projection lengths cannot show.
            Vector2 p1 = new Vector2(transform.forward.x, transform.forward.z);
            Vector2 v4 = new Vector2(v1.x, v1.z);
            float dotValue = Vector2.Dot(p1, v4);

            // Example: width 0.3 and radius 1.0 accept a target up to 0.15 to either side and less
            // than 1.0 ahead.
            if (dist2 < (arg2 * 0.5f) && dist1 < radius && dotValue > 0)
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Sends OnHit to whatever a 0.3-radius sphere cast 0.3 units forward finds, without using
    /// damage formulas.
    /// </summary>
    public void OnFire()
    {
        RaycastHit hit;
        Vector3 start = transform.position;
        Debug.Log(start);
        // The hit stays default when nothing is struck, so its transform is null and no message is
        // sent.
        Physics.SphereCast(start, 0.3f, transform.forward, out hit, 0.3f);
        Debug.Log(hit.transform);
        if(hit.transform) {
            hit.transform.SendMessage("OnHit", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Sends OnHit to everything a short forward sphere sweep touches, plus corpse and msobj
    /// objects within 0.5. A target caught both ways receives OnHit twice.
    /// </summary>
    public void OnFireAll()
    {
        RaycastHit[] hits;
        Vector3 start = transform.position;
        // Starting 0.03 behind catches objects already overlapping the character's front.
        hits = Physics.SphereCastAll(start - transform.forward * 0.03f, 0.5f, transform.forward * 0.03f, 0.5f);
        // Called both before and after the hits; each call only acts when hitCount is above zero.
        updateScore();

        foreach(RaycastHit hit in hits)
        {
            if(hit.transform) {
                hit.transform.SendMessage("OnHit", SendMessageOptions.DontRequireReceiver);
            }
        }

        // Tagged targets are found by distance, so targets without colliders are also reached.
        GameObject[] gos = GameObject.FindGameObjectsWithTag("corpse");
        foreach (GameObject target in gos)
        {
            if (target.transform)
            {
                if ((target.transform.position - transform.position).magnitude < 0.5)
                {
                    target.transform.SendMessage("OnHit", SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        GameObject[] gos2 = GameObject.FindGameObjectsWithTag("msobj");
        foreach (GameObject target in gos2)
        {
            if ((target.transform.position - transform.position).magnitude < 0.5)
            {
                target.transform.SendMessage("OnHit", SendMessageOptions.DontRequireReceiver);
            }
        }
		
        // Reports any hits counted since the first call.
        updateScore();
    }

    /// <summary>
    /// Same as OnFireAll, with a longer 0.9 sweep and a tighter 0.2 radius for tagged targets.
    /// </summary>
    public void OnFireLastAll()
    {
        RaycastHit[] hits;
        Vector3 start = transform.position;
        // Sweep distance 0.9 versus 0.5 in OnFireAll.
        hits = Physics.SphereCastAll(start - transform.forward * 0.03f, 0.5f, transform.forward * 0.03f, 0.9f);
        updateScore();

        foreach(RaycastHit hit in hits)
        {
            if(hit.transform) {
                hit.transform.SendMessage("OnHit", SendMessageOptions.DontRequireReceiver);
            }
        }

        GameObject[] gos = GameObject.FindGameObjectsWithTag("corpse");
        foreach (GameObject target in gos)
        {
            if (target.transform)
            {
                if ((target.transform.position - transform.position).magnitude < 0.2)
                {
                    target.transform.SendMessage("OnHit", SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        GameObject[] gos2 = GameObject.FindGameObjectsWithTag("msobj");
        foreach (GameObject target in gos2)
        {
            if ((target.transform.position - transform.position).magnitude < 0.2)
            {
                target.transform.SendMessage("OnHit", SendMessageOptions.DontRequireReceiver);
            }
        }
		
        updateScore();
    }

    /// <summary>
    /// Skill hit through _ExecuteHit with evt_super at factor 1, on corpse and msobj objects within
    /// 0.6.
    /// </summary>
    public void OnFireSkillAll()
    {
        GameObject[] gos = GameObject.FindGameObjectsWithTag("corpse");
        foreach (GameObject target in gos)
        {
            if (target.transform)
            {
                if ((target.transform.position - transform.position).magnitude < 0.6)
                {
                    _ExecuteHit(target, evt_super);
                }
            }
        }

        GameObject[] gos2 = GameObject.FindGameObjectsWithTag("msobj");
        foreach (GameObject target in gos2)
        {
            if ((target.transform.position - transform.position).magnitude < 0.6)
            {
                _ExecuteHit(target, evt_super);
            }
        }
        
        updateScore();
    }

    /// <summary>
    /// Super hit along dir. Cast hits and tagged targets within 0.5 all go through _ExecuteHit, so
    /// a target found both ways is damaged twice unless the first hit brings its HP to zero or
    /// below.
    /// </summary>
    public void OnFireAllSuper(Vector3 dir)
    {
        RaycastHit[] hits;
        Vector3 start = transform.position;
        // Objects without CCharacterAttr, or this character itself, are dropped inside
        // _ExecuteHit.
        hits = Physics.SphereCastAll(start, 0.7f, dir, 0.7f);
        updateScore();
        foreach(RaycastHit hit in hits)
        {
            if(hit.transform) {
                _ExecuteHit(hit.transform.gameObject, evt_super);
            }
        }

        // The distance here is measured from this transform, not the cast end.
        GameObject[] gos = GameObject.FindGameObjectsWithTag("corpse");
        foreach (GameObject target in gos)
        {
            if (target.transform)
            {
                if ((target.transform.position - transform.position).magnitude < 0.5)
                {
                    _ExecuteHit(target, evt_super);
                }
            }
        }

        GameObject[] gos2 = GameObject.FindGameObjectsWithTag("msobj");
        foreach (GameObject target in gos2)
        {
            if ((target.transform.position - transform.position).magnitude < 0.5)
            {
                _ExecuteHit(target, evt_super);
            }
        }

        updateScore();
    }
    #region # 실질적인 데미지 적용

    /// <param name="target">공격받는 클라이언트 컨트롤러</param>
    /// <param name="evt">클라이언트 컨트롤러 쪽의 데미지 계산에 사용되는 각종 애니메이션 이벤트용 데이터</param>
    private void _ExecuteHit(GameObject target, AnimationEvent evt)
    {
        // Factor 1 keeps the formula damage unchanged.
        _ExecuteHit(target, evt, 1f);
    }


    /// <summary>
    /// 들어오는 interval에 따라 데미지의 계산식을 정하여 타격처리를 담당하고 특수한 형태의 스킬일 경우 해당 로직을 연산하는 도메인에 따라 처리를 한다.
    /// </summary>
    /// <param name="target">피격자</param>
    /// <param name="evt">애니메이션 이벤트, 뼈에 붙어있는 collider와 맞물린다.</param>
    /// <param name="factor">추가 데미지의 곱연산 값</param>
    private void _ExecuteHit(GameObject target, AnimationEvent evt, float factor)
    {
        // Guards in order: null or self, no attributes, already dead, invincible NPC, invincible
        // controller. Any of them ends the call without counting a hit.
        if (target == null || target == gameObject)
        {
            return;
        }

        // 공격자 애트리뷰트
        CCharacterAttr attrSelf = GetComponent<CCharacterAttr>();

        // 피격자 애트리뷰트
        CCharacterAttr attrTarget = target.GetComponent<CCharacterAttr>();
        // Targets without CCharacterAttr, such as plain scene props, are ignored.
        if (attrTarget == null)
        {
            return;
        }

        // The HP check happens before the damage is sent, so repeated hits in one frame only stop
        // once the target reports zero.
        if (attrTarget.HP <= 0)
        {
            return;
        }

        // 피격자가 Movable Monster인지 체크
        NPCAnimation npcAnim = target.GetComponent<NPCAnimation>();
        // Monsters report invincibility through their NPCAnimation.
        if (npcAnim) // 몬스터인 경우 NPCAnimation 스크립트 가짐
        {
            bool isInvincible = npcAnim.IsInvincible();
            if (isInvincible)
                return;
        }

        // Controllers of this same type are also checked, including their skill and dodge
        // invincibility outside bMixed.
        SuperCharController superCharController = target.GetComponent<SuperCharController>();
        if( superCharController ) //PC, remotePC, StaticPC(우리부대), npcPC, grabbed...
        {
            bool isInvincible = superCharController.IsInvincible();
            if (isInvincible)
                return;
        }
        
        // The hit sound plays on the attacker before the damage is computed.
        base.SendMessage("OnEventHitSound", evt, SendMessageOptions.DontRequireReceiver);

        // 데미지 계산
        int hitDamage = FightingFomula.ComputerDamage(evt.stringParameter, attrSelf, attrTarget);

        // 공격당한 자세계산
        CHurtInfo hurtInfo = FightingFomula.ComputerHurtPose(evt.stringParameter, attrTarget, attrSelf, bMixed);
        // The hurt reaction is computed from the attack origin, matching the origin used by
        // CheckInRange.
        if (transformAP)
        {
            hurtInfo.m_AttackerPos = transformAP.position;
        }
        else
        {
            hurtInfo.m_AttackerPos = transform.position;
        }

        //추가 데미지 적용
        if (factor != 1)
        {
            // The int cast truncates toward zero. Example: 100 × 1.5 gives 150, and 100 × 0.333
            // gives 33.
            hitDamage = (int)(hitDamage * factor);
        }

        // The attacker's armor break forces the target into the hurt reaction whatever the formula
        // decided.
        if(IsArmorBreak())
        {
            hurtInfo.m_bHurt = true;
        }

        // The damage, event and hurt messages are sent in this order, and only then is the hit
        // counted.
        target.transform.SendMessage("OnApplyDamage", hitDamage, SendMessageOptions.DontRequireReceiver);
        target.transform.SendMessage("OnHitWithEvent", evt, SendMessageOptions.DontRequireReceiver);
        target.transform.SendMessage("OnHurtWithEvent", hurtInfo, SendMessageOptions.DontRequireReceiver);
        // updateScore later reports and clears this count.
        ++hitCount;
    }
    
    /// <summary>
    /// Breaks a static object: plays the hit sound, and in bMixed also a positional effect and
    /// obstacle removal, then destroys the target.
    /// </summary>
    private void _ExecuteBreakSobj(GameObject target, AnimationEvent evt, float factor)
    {
        if (target == null)
            return;

        base.SendMessage("OnEventHitSound", evt, SendMessageOptions.DontRequireReceiver);
        
        //PathFinding장애물 빼주기
        if (bMixed)
        {
            // The positional hit effect is played only when SuperCharAnimationOnlyHorse is
            // present.
            SuperCharAnimationOnlyHorse animation = GetComponent<SuperCharAnimationOnlyHorse>();
            if (animation)
            {
                animation.PlayMySFX("hit_sobj", 1f, target.transform.position);
            }
            // The obstacle is removed from the path finder before destruction, so later path
            // queries stop routing around it.
            GameObject goPF = GameObject.Find("PathFind");
            if (goPF)
            {
                PathFinder pf = goPF.GetComponent<PathFinder>();
                pf.RemoveObstacle(target);
            }
        }
        // Unity destroys the object at the end of the frame, so references found earlier this
        // frame still see it.
        GameObject.Destroy(target);
    }
    
    #endregion

    /// <summary>
    /// Sets bDead, which stops movement and attacks until Update sees HP above zero again.
    /// </summary>
    void OnDead()
    {
        bDead = true;
        // PVP 상대라면 1인칭 뷰용 카메라도 제거
        if (GetComponent<CCharacterAttr>().IsPvpEnemy)
        {
            // A local PvP opponent is removed after 5 s, together with its player object.
            if (!GetComponent<CCharacterAttr>().IsRemotePC) // 원격 PVP 대상의 경우에는 원본 로컬 PC의 오브젝트를 사망 처리해서는 안된다.
            {
                GameObject.Destroy(this.gameObject, 5f);

                // Needs an AnimationHandler on this object; its result is used without a null
                // check.
                CPlayer player = (GetComponent(typeof(AnimationHandler)) as AnimationHandler).playerObject;
                if (player != null)
                {
                   GameObject.Destroy(player.gameObject, 5f);
                }
            }
        }
    }
}
