/*
 * Drives a camera that trails a target from behind and above, with extra effects layered on in
 * LateUpdate. A CameraTarget helper owns a separate point that the camera actually looks at. That
 * point normally tracks the target, but it can glide to another transform for a cut-scene and
 * back, with MainController paused in the meantime. Start derives X/Z clamp bounds from four named
 * collider cubes, which also enables easing the orthographic size toward tagCameraOrthoSize. While
 * isFlashPlay is set, a timed zoom-in, orbit and zoom-out sequence replaces normal following.
 * Otherwise the follow logic runs, then a table-driven shake started through DoShake adds an
 * offset on top.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Smooth Follow")]
//摄像机拖拉时判断是否会镜头移出边界，之前有个bug，如果移出边界场景中会黑屏
class SmoothFollow : MonoBehaviour
{
    static public SmoothFollow instance = null;
   public Transform target;
   public float distance = 10f;
   public float height = 5f;
   public float heightDamping = 2f;
   public float rotationDamping = 3f;

    /// <summary>
    /// Measured in ortho-size units per second; easing from 0.8 to 1.5 takes about 0.7 / 0.3 ≈ 2.3
    /// s.
    /// </summary>
    private float cameraOrthoSizeAniSpeed = 0.3f;    
    public float tagCameraOrthoSize = 0.8f;

    private CameraTarget m_cameraTarget;

    /// <summary>
    /// Only SetUpLimitPos sets this, after all four cubes and the Camera are found; the camera
    /// field is assigned in the same step, so ortho easing and clamping both stay off when any
    /// lookup fails.
    /// </summary>
    private bool isUseLimitPos = false;
    private float limitLowPosX;
    private float limitHighPosX;
    private float limitLowPosZ;
    private float limitHighPosZ;

    private Camera camera;
    private float orgCameraOrthoSize;

    public float zoomInTime = 0.5f;
    public float zoomOutTime = 0.5f;
    public float animTime = 1.0f;
    public float flashDis = 5.0f;
    public float flashHeight = 2.5f;
    public AnimationCurve flashCurve;

    /// <summary>
    /// Setting this to true starts the flash sequence on the next LateUpdate; the sequence clears
    /// it when it ends.
    /// </summary>
    public bool isFlashPlay = false;

	public float flashTimer = 0;
    public Vector3 originPos = Vector3.zero;

    public float targetHeitht = 0.1f;

    void Awake()
    {
		instance = this;
        // CameraTarget creates its own GameObject with an AudioListener, so each SmoothFollow adds
        // one such object to the scene.
        m_cameraTarget = new CameraTarget(this);
    }

    //摄像机振动表===========================================
    float[,] m_fShakeDisturbance = new float[,] {
        {1.0f, 0f, 0.5f},
        {-0.35f ,0.105f , 0.7f},
        {0.378f, 0.908f , -0.7f},
        {0.951f, -0.309f, 0.4f},
        {0.114f, -0.400f, 0.3f},
        {-0.76f, 0.500f , 0f},
        {0.49f , -0.588f, -0.3f},
        {-0.73f, -0.890f, -0.4f},
        {0.669f, 0.7430f, 0f},
        {0.080f, -0.809f, 0.1f},
        {0.500f, 0.866f, -0.9f},
        {-0.47f, -0.114f, 0.4f},
        {0.309f, 0.5100f, 0.7f},
        {-0.208f, 0.280f , -0.3f}, 
        {-0.75f, 0.0950f, 0.8f},
        {0f    , 0.400f , -0.2f}, 
        {-0.104f, -0.55f, -0.7f}, 
        {0.308f, 0.278f , 0.2f},
        {-0.309f, 0.41f , -0.7f},
        {0.407f, 0.214f , -0.3f},
        {0.500f, -0.466f, 0f},
        {0.880f, -0.59f , 0.6f},
        {0.369f, 0.243f , -0.3f},
        {-0.743f, 0.269f, 0.57f},
        {-0.29f, -0.180f, 0.32f},
        {0.860f, -0.50f , -0.42f},
        {0.240f, 0.207f , 0.7f},
        {-0.81f, -0.790f, -0.32f},
        {-0.21f, 0.208f , -0.89f}, 
        {-0.900f, -0.55f, 0.4f},
    };
    //振動模式
    enum ECameraShakeMode {
        /// <summary>
        /// The mode selects which columns of m_fShakeDisturbance are used: column 0 for x, 1 for y
        /// and 2 for z. Shake stores the mode as an int and _Shaking compares it against these
        /// values.
        /// </summary>
        SHAKE_X = 0,
        SHAKE_Y = 1,
        SHAKE_Z = 2,
        SHAKE_XY = 3,
        SHAKE_XZ = 4,
        SHAKE_YZ = 5,
        SHAKE_XYZ = 6,
    }
    //----------------------
    //DoShake(振動模式, 淡入秒數, 振動秒數, 淡出秒數, 振動幅度, 每一下振動秒數)
    //=====================================================

    float m_fShakeTime = 0;                  // 振動時間
    float m_fShakeTimeCountDown = 0;         // 振動時間倒數
    float m_fAmplitude;                      // 振幅
    float m_fAmpRatio;                       // 振幅頻率
    int m_iShakeCountIdx = 0;                // 目前振動位置
    bool m_bEnableShake = false;             // 是否開啟振動模式
    Vector3 m_vOriginalPos;                  // 原始位置
    int m_eCameraShakeMode;                  // 鏡頭震動模式
    float m_fAmpRatioFadeIn;                 // 淡入模式下的振幅頻率
    float m_fAmpRatioFadeOut;                // 淡出模式下的振幅頻率
    float m_fTempAmplitude;                  // 振幅暫存值
    float m_fTimePerShake;                   // 每一下振動秒數
    float m_fShakeTimeCount = 0;             // 一振動秒數的計數器
    float m_fShakeTimeFadeInCountDown = 0;   // 淡入秒數倒數
    float m_fShakeTimeFadeOutCountDown = 0;  // 淡出秒數倒數

    public void DoShake() {
        // Default shake: Z axis only, no fade-in, 0.3 s at amplitude 0.01, stepping the table
        // every 0.01 s; the zero fade-out becomes a 0.03 s tail.
        DoShake(2, 0f, 0.3f, 0f, 0.01f, 0.01f);
    }

    public void DoShake(int iMode, float fFadeIn, float fDuration, float fFadeOut, float fAmp, float fFreq) {
        Shake(iMode, fFadeIn, fDuration, fFadeOut, fAmp, fFreq);
    }

    /// <summary>
    /// Moves orthographicSize toward tagCameraOrthoSize by a fixed step per frame and snaps to it
    /// once the remaining gap is smaller than the step; at 0.02 s per frame the step is 0.006, so
    /// going from 0.8 toward 1.5 adds 0.006 each frame.
    /// </summary>
    void ProcessOrthoSize()
    {
        if (camera == null)
        {
            return;
        }

        if (tagCameraOrthoSize == camera.orthographicSize)
        {
            return;
        }

        float orthoSizeAdd = cameraOrthoSizeAniSpeed * Time.deltaTime;
        if (orthoSizeAdd > Mathf.Abs(tagCameraOrthoSize - camera.orthographicSize))
        {
            camera.orthographicSize = tagCameraOrthoSize;
        }
        else if (tagCameraOrthoSize > camera.orthographicSize)
        {
            camera.orthographicSize += orthoSizeAdd;
        }
        else
        {
            camera.orthographicSize -= orthoSizeAdd;
        }
    }

    void LateUpdate ()
    {
		// Nothing moves, eases or shakes until a target is assigned.
		if (!target)
			return;

        ProcessOrthoSize();

        if (isFlashPlay)
        {
            // On the first frame of a flash, the camera remembers where it was and renders only
            // the Model layer until the sequence ends.
            if (flashTimer <= 0)
            {
                flashTimer = 0;
                originPos = transform.position;
                GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("Model");
            }
            // Unscaled time keeps the sequence running even when Time.timeScale is 0.
            flashTimer += Time.unscaledDeltaTime;
            if (flashTimer < zoomInTime)
            {
                float t = flashTimer / zoomInTime;

                // With angle 0 the sine term is 0 and the cosine term 1, so the zoom-in end point
                // sits flashDis along +Z from the target and flashHeight above it; the look point
                // rises by targetHeitht as t goes from 0 to 1.
                Vector3 destPos = new Vector3(target.position.x + Mathf.Sin(0) * flashDis, target.transform.position.y + flashHeight, target.position.z + Mathf.Cos(0) * flashDis);
                transform.position = Vector3.Lerp(originPos, destPos, t);
                transform.LookAt(m_cameraTarget.position + Vector3.up * targetHeitht * t);
            }
            else if (flashTimer - zoomInTime < animTime)
            {
                float t = (flashTimer - zoomInTime) / animTime;
                // The curve remaps progress before it becomes an angle of 6.28·t radians, so a
                // curve value of 0.25 places the camera about a quarter turn round, flashDis along
                // +X from the target.
                t = flashCurve.Evaluate(t);
                
                Vector3 destPos = new Vector3(target.position.x + Mathf.Sin(6.28f * t) * flashDis, target.transform.position.y + flashHeight, target.position.z + Mathf.Cos(6.28f * t) * flashDis);
                transform.position = destPos;
                transform.LookAt(m_cameraTarget.position + Vector3.up * targetHeitht);
            }
            else if (flashTimer - zoomInTime - animTime < zoomOutTime)
            {
                // Zoom-out mirrors zoom-in: it lerps from the +Z point back to originPos while the
                // look point drops back to the target point.
                float t = (flashTimer - zoomInTime - animTime) / zoomOutTime;
                Vector3 destPos = new Vector3(target.position.x + Mathf.Sin(0) * flashDis, target.transform.position.y + flashHeight, target.position.z + Mathf.Cos(0) * flashDis);
                transform.position = Vector3.Lerp(destPos, originPos, t);
                transform.LookAt(m_cameraTarget.position + Vector3.up * targetHeitht * (1 - t));
            }
            else
            {
                Vector3 destPos = new Vector3(target.position.x + Mathf.Sin(0) * flashDis, target.transform.position.y + flashHeight, target.position.z + Mathf.Cos(0) * flashDis);
                // Ends the flash: the camera returns to the saved position, all layers render
                // again (-1 sets every mask bit), and the timer resets so the next flash saves
                // originPos afresh.
                transform.position = originPos;
                transform.LookAt(m_cameraTarget.position);
                isFlashPlay = false;
                flashTimer = 0;
                GetComponent<Camera>().cullingMask = -1;
            }
        }
        else
        {
            Vector3 destPos = target.position;
            //需要调整摄像机追踪的对象
            Transform[] transforms = target.GetComponentsInChildren<Transform>();
            foreach (Transform trans in transforms)
            {
                if (trans.name == "APControl")//可能是放置动画的空gameobject
                {
                    destPos = trans.position;
                    target = trans;
                    break;
                }
            }

            // CameraTarget must update before its position is read, because this call copies the
            // parent position or steps toward a cut-scene destination.
            m_cameraTarget.Update();
            destPos = m_cameraTarget.position;

            // Calculate the current rotation angles
            float wantedHeight = destPos.y + height;    
            // Only the camera's current yaw is used, so following never turns the camera about Y;
            // it stays distance units back along its own forward axis.
            float currentRotationAngle = transform.eulerAngles.y;    
            float currentHeight = transform.position.y;    
        
            // Damp the height
            currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);

            // Convert the angle into a rotation
            Quaternion currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);

            // Set the position of the camera on the x-z plane to:
            // distance meters behind the target
            transform.position = destPos;
            // For example, yaw 0, distance 10 and destPos (0,0,0) put the camera at (0,0,-10)
            // before the height is applied.
            transform.position -= currentRotation * Vector3.forward * distance;

            // Set the height of the camera    
            transform.position = new Vector3(transform.position.x,currentHeight,transform.position.z);
        
            // Always look at the target
            transform.LookAt(destPos);

            //摄影机拖拉时，允许最多拖拉的距离
            if (isUseLimitPos)
            {
                float xLen = limitHighPosX-limitLowPosX;
                float zLen = limitHighPosZ-limitLowPosZ;
                float halfX = limitLowPosX + xLen/2.0f;
                float halfZ = limitLowPosZ + zLen/2.0f;
                // The clamp box scales with zoom. With orgCameraOrthoSize 0.8 and a current size
                // of 1.5, zoomValue is 1 + (0.8 − 1.5)/1.6 ≈ 0.56, so each half-extent shrinks to
                // 56% around the centre; zooming in to 0.7 gives about 1.06 and widens it. A size
                // above three times the original would make it negative, so it is clamped at 0.
                float zoomValue = 1+(orgCameraOrthoSize-camera.orthographicSize)/(2*orgCameraOrthoSize);
                if (zoomValue < 0)
                {
                    zoomValue = 0;
                }
                
                float tempLowPosX = halfX - (xLen/2.0f)*zoomValue;
                float tempHighPosX = halfX + (xLen/2.0f)*zoomValue;
				float tempLowPosZ = halfZ - (zLen/2.0f)*zoomValue;
                float tempHighPosZ = halfZ + (zLen/2.0f)*zoomValue;

				// X and Z are clamped independently, so the camera can slide along one edge while
				// being held at another.
				if (transform.position.x < tempLowPosX)
                {
					transform.position = new Vector3(tempLowPosX,transform.position.y,transform.position.z);
				}
				else if (transform.position.x > tempHighPosX)
                {
					transform.position = new Vector3(tempHighPosX,transform.position.y,transform.position.z);
				}
				
				if (transform.position.z < tempLowPosZ)
                {
					transform.position = new Vector3(transform.position.x,transform.position.y,tempLowPosZ);
				}
				else if (transform.position.z > tempHighPosZ)
                {
					transform.position = new Vector3(transform.position.x,transform.position.y,tempHighPosZ);
                    
				}
            }
            
            // The shake runs only in the follow branch, after clamping, so its offset can leave
            // the clamp box; during a flash a running shake pauses with its countdowns unchanged.
            if (m_bEnableShake)
                _Shaking();
        }
    }

    void _Shaking() {
      float fdt = Time.deltaTime;

        // 按下啟動攝影機振動
      if (m_bEnableShake) {
            // 存取攝影機當前位置
            m_vOriginalPos = transform.position;

            // 如果有每一下振動秒數設定, ==> 實施每一下間的等待
            if (m_fTimePerShake >= -1.0f) {
                // Accumulates frame time and moves to the next table row once m_fTimePerShake has
                // elapsed; with 0.01 s per shake at 60 fps that is one row per frame.
                m_fShakeTimeCount += fdt;
                if (m_fShakeTimeCount >= m_fTimePerShake) {
                    m_iShakeCountIdx++;
                    m_fShakeTimeCount = 0;
                }
            } 
            else {
                m_iShakeCountIdx++;
            }

            // The table has 30 rows, so the index wraps back to row 0 after row 29.
            if (m_iShakeCountIdx >= 30) {
                m_iShakeCountIdx = m_iShakeCountIdx - 30;
            }


            // The phases run in order. Fade-in raises the amplitude by m_fAmpRatioFadeIn per
            // second, the main duration then counts down at constant amplitude, and fade-out
            // lowers it. For example, a 0.5 s fade-in to amplitude 0.01 adds 0.02 per second,
            // starting from the current amplitude, which a finished shake leaves at 0.
            if (m_fShakeTimeFadeInCountDown > 0) {
                m_fShakeTimeFadeInCountDown -= fdt;
                m_fAmplitude += m_fAmpRatioFadeIn * fdt;
            } 
            else if (m_fShakeTimeFadeInCountDown <= 0 && m_fShakeTimeCountDown > 0) {
                m_fShakeTimeCountDown -= fdt;
            } 
            else if (m_fShakeTimeCountDown <= 0) {
                m_fShakeTimeFadeOutCountDown -= fdt;
                m_fAmplitude -= m_fAmpRatioFadeOut * fdt;
            }


            Vector3 shake;
            // 指定振動模式
            shake = new Vector3();
            switch (m_eCameraShakeMode) {
                case (int)ECameraShakeMode.SHAKE_X:
                    shake.x = m_fShakeDisturbance[m_iShakeCountIdx,0] * m_fAmplitude;
                    break;
                case (int)ECameraShakeMode.SHAKE_Y:
                    shake.y = m_fShakeDisturbance[m_iShakeCountIdx,1] * m_fAmplitude;
                    break;
                case (int)ECameraShakeMode.SHAKE_Z:
                    shake.z = m_fShakeDisturbance[m_iShakeCountIdx,2] * m_fAmplitude;
                    break;
                case (int)ECameraShakeMode.SHAKE_XY:
                    shake.x = m_fShakeDisturbance[m_iShakeCountIdx,0] * m_fAmplitude;
                    shake.y = m_fShakeDisturbance[m_iShakeCountIdx,1] * m_fAmplitude;
                    break;
                case (int)ECameraShakeMode.SHAKE_XZ:
                    shake.x = m_fShakeDisturbance[m_iShakeCountIdx,0] * m_fAmplitude;
                    shake.z = m_fShakeDisturbance[m_iShakeCountIdx,2] * m_fAmplitude;
                    break;
                case (int)ECameraShakeMode.SHAKE_YZ:
                    shake.y = m_fShakeDisturbance[m_iShakeCountIdx,1] * m_fAmplitude;
                    shake.z = m_fShakeDisturbance[m_iShakeCountIdx,2] * m_fAmplitude;
                    break;
                case (int)ECameraShakeMode.SHAKE_XYZ:
                    shake.x = m_fShakeDisturbance[m_iShakeCountIdx,0] * m_fAmplitude;
                    shake.y = m_fShakeDisturbance[m_iShakeCountIdx,1] * m_fAmplitude;
                    shake.z = m_fShakeDisturbance[m_iShakeCountIdx,2] * m_fAmplitude;
                    break;
            }

            // The offset is added to the position that this frame's follow code set; once all
            // three countdowns reach 0, the shake switches itself off and leaves the position
            // unchanged.
            if (m_fShakeTimeFadeInCountDown > 0) {
                shake = shake + m_vOriginalPos;
            } 
            else if (m_fShakeTimeCountDown > 0) {
                shake = shake + m_vOriginalPos;
            } 
            else if (m_fShakeTimeFadeOutCountDown > 0) {
                shake = shake + m_vOriginalPos;
            } 
            else {
                // Do not Shaking
                m_fAmplitude = 0;
                m_bEnableShake = false;
                shake = m_vOriginalPos;
            }

            // 開始更新攝影機位置
            transform.position = shake;
      }
    }

    void Shake(int eCameraShakeMode, float fTimeInSecFadeIn, float fTimeInSec, float fTimeInSecFadeOut, float fAmplitude, float fTimePerShake) {
        // Requests made while a shake is running are ignored; a new shake can start only after
        // _Shaking has cleared m_bEnableShake.
        if (!m_bEnableShake) {
            m_bEnableShake = true;
            m_vOriginalPos = transform.position;
            this.m_eCameraShakeMode = eCameraShakeMode;
            this.m_fTempAmplitude = fAmplitude;
            this.m_fTimePerShake = fTimePerShake;
            // Without a fade-in the full amplitude applies at once; with one, the amplitude ramps
            // up from its current value.
            if (fTimeInSecFadeIn <= 0) {
                m_fAmplitude = m_fTempAmplitude;
            } 
            m_fAmpRatioFadeIn = (fTimeInSecFadeIn <= 0)? 0: m_fTempAmplitude / fTimeInSecFadeIn;
            m_fAmpRatioFadeOut = (fTimeInSecFadeOut <= 0)? 0: m_fTempAmplitude / fTimeInSecFadeOut;

            m_fShakeTimeFadeInCountDown = fTimeInSecFadeIn;
            m_fShakeTimeCountDown = fTimeInSec;
            // A zero fade-out still gets a 0.03 s tail; because the fade-out ratio is then 0, the
            // amplitude stays at full strength during that tail.
            if (fTimeInSecFadeOut != 0) {
                m_fShakeTimeFadeOutCountDown = fTimeInSecFadeOut;
            } 
            else {
                m_fShakeTimeFadeOutCountDown = 0.03f;
            }
        }
    }

    /// <summary>
    /// Reports true while the orthographic size still differs from its target, but only when the
    /// bounds were set up.
    /// </summary>
    public bool IsZooming()
    {
        if (!isUseLimitPos)
        {
            return false;
        }

        if (tagCameraOrthoSize == camera.orthographicSize)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Only the target size changes here; ProcessOrthoSize eases toward it over later frames.
    /// </summary>
    public void ZoomIn()
    {
        tagCameraOrthoSize = 0.7f;
    }

    public void ZoomNormal()
    {
        tagCameraOrthoSize = 0.8f;
    }

    public void ZoomOut()
    {
        tagCameraOrthoSize = 1.5f;
    }

    void Start()
    {
        SetUpLimitPos();
    }

    void SetUpLimitPos()
    {
        GameObject obj_scene_default = GameObject.Find("Scene_Default");
        if (obj_scene_default == null)
            return;
        
        Transform tran_collider = obj_scene_default.transform.Find("Collider");
        if (tran_collider == null)
            return;

        Transform tran_collider_left = tran_collider.Find("Cube Left");
        if (tran_collider_left == null)
            return;

        Transform tran_collider_top = tran_collider.Find("Cube Top");
        if (tran_collider_top == null)
            return;
        
        Transform tran_collider_right = tran_collider.Find("Cube Right");
        if (tran_collider_right == null)
            return;
        
        Transform tran_collider_bottom = tran_collider.Find("Cube Bottom");
        if (tran_collider_bottom == null)
            return;

        camera = GetComponent<Camera>();
        if (camera == null)
            return;

        orgCameraOrthoSize = camera.orthographicSize;

        // Low X comes from the right cube and high X from the left cube, each pushed 1 unit past
        // the cube's half-width; the Z bounds use margins of 0.5 and 1 unit, and both add
        // distance.
        limitLowPosX = tran_collider_right.position.x + (tran_collider_right.localScale.x/2+1.0f);
        limitHighPosX = tran_collider_left.position.x - (tran_collider_left.localScale.x/2+1.0f);
        limitLowPosZ = tran_collider_top.position.z + (tran_collider_top.localScale.z/2+0.5f) + distance;
        limitHighPosZ = tran_collider_bottom.position.z - (tran_collider_bottom.localScale.z/2+1.0f) + distance;

        isUseLimitPos = true;
    }

    //play cutscene
    public void FocusOn(Transform destTransform)
    {
        // Starts the cut-scene sequence; normal following resumes by itself after the wait.
        m_cameraTarget.FocusOn(destTransform);
    }
}

/// <summary>
/// Owns the point the camera follows. In Normal state it re-attaches to the controller's target
/// each frame. FocusOn runs GoingTo → Waiting → GoingBack → Normal, with game control paused from
/// the first move until the return finishes.
/// </summary>
class CameraTarget
{
    /// <summary>
    /// Each glide aims to take this long; _MoveTo derives the speed from it, capped by m_fMaxSpeed.
    /// </summary>
    static float m_fMoveTime = 0.5f; // seconds
    static float m_fMaxSpeed = 10f;

    public CameraTarget(SmoothFollow cameraController)
    {
        m_cameraConroller = cameraController;
        // m_instance is created by its field initializer, which runs before this constructor body.
        m_transform = m_instance.transform;
        m_transform.Rotate(new Vector3(0, 180, 0));
        // The helper object is turned 180° about Y and carries the AudioListener, so sound is
        // heard from the look point rather than from the camera.
        m_instance.AddComponent<AudioListener>();
    }

    private GameObject m_instance = new GameObject("CameraTargetObj");
    private Transform m_transform;
    private Transform m_destTransform;
    private Transform m_parentTransform;
    private State m_state;

    private float m_fSpeed = m_fMaxSpeed;

    private float m_fWaitingEndTime;
    private float m_fWaitingTerm = 1.5f;

    private bool m_bIsMoving = false;

    private SmoothFollow m_cameraConroller;

    public Transform transform
    {
        get { return m_transform; }
    }

    public Vector3 position
    {
        get { return m_transform.position; }
    }

    /// <summary>
    /// Attachment is a per-frame position copy, not parenting; it is skipped while moving because
    /// _MoveTo detaches first.
    /// </summary>
    public void Update()
    {
        //position update
        if (m_parentTransform != null)
        {
            m_transform.position = m_parentTransform.position;
        }

        //to destination
        if (m_bIsMoving)
        {
            if (m_destTransform != null)
            {
                m_transform.position = Vector3.MoveTowards(m_transform.position, m_destTransform.position, m_fSpeed * Time.deltaTime);
                // Arrival counts as within 0.01 units; a destroyed destination also ends the move.
                m_bIsMoving = (m_transform.position - m_destTransform.position).magnitude > 0.01;
            }
            else
            {
                m_bIsMoving = false;
            }
        }

        //state
        switch (m_state)
        {
            case State.GoingTo:
                if (!m_bIsMoving)
                {
                    m_state = State.Waiting;
                    m_fWaitingTerm = 1.5f;
                    // Notifies any script on the destination; no receiver is required.
                    m_destTransform.SendMessage("CameraFocusYou", SendMessageOptions.DontRequireReceiver);

                    //wait until play state of CUT_SCENE
                    NPCAnimation npcAnim = m_destTransform.GetComponent<NPCAnimation>();
                    if (npcAnim)
                    {
                        // The wait lasts the destination's on-stage animation time when it has
                        // NPCAnimation or SObjAnimation, and 1.5 s otherwise; real time is used so
                        // that a zero timeScale does not stall it.
                        m_fWaitingTerm = npcAnim.GetOnstageAnimeTime();
                    }
                    else
                    {
                        SObjAnimation sobjAnim = m_destTransform.GetComponent<SObjAnimation>();
                        if (sobjAnim)
                        {

                            m_fWaitingTerm = sobjAnim.GetOnstageAnimeTime();
                        }
                    }

                    m_fWaitingEndTime = Time.realtimeSinceStartup + m_fWaitingTerm;

                    // During the wait the point tracks the destination, so it follows it if it
                    // moves.
                    _AttachTo(m_destTransform);
                }
                break;

            case State.Waiting:
                if (Time.realtimeSinceStartup > m_fWaitingEndTime)
                {
                    m_state = State.GoingBack;
                    // Returning runs _MoveTo again, which pauses control again and computes a new
                    // speed toward the controller's target.
                    _MoveTo(m_cameraConroller.target);
                }
                break;

            case State.GoingBack:
                if (!m_bIsMoving)
                {
                    m_state = State.Normal;

                    _PauseGameControl(false);
                }
                break;

            case State.Normal:
                // Re-attaching every frame picks up target changes, such as SmoothFollow switching
                // to APControl.
                _AttachTo(m_cameraConroller.target);
                break;
        }
    }

    public void FocusOn(Transform destTransform)
    {
        m_state = State.GoingTo;
        _MoveTo(destTransform);
    }

    enum State
    {
        Normal,
        GoingTo,
        Waiting,
        GoingBack,
    }

    void _MoveTo(Transform destTransform)
    {
        //movement
        m_destTransform = destTransform;
        m_bIsMoving = true;

        _AttachTo(null);

        _PauseGameControl(true);

        float distance = (m_transform.position - m_destTransform.position).magnitude;
        // This speed gives a 0.5 s glide, capped at 10 units/s: 3 units away gives 6 units/s and
        // arrives in 0.5 s, while 8 units gives 16, capped to 10, and arrives in 0.8 s.
        m_fSpeed = distance / m_fMoveTime;

        if (m_fSpeed > m_fMaxSpeed)
        {
            m_fSpeed = m_fMaxSpeed;
        }
    }

    void _AttachTo(Transform parent)
    {
        m_parentTransform = parent;
    }

    void _PauseGameControl(bool bPause)
    {
        // Does nothing when no object is tagged main_control or that object lacks MainController.
        GameObject main_control = GameObject.FindGameObjectWithTag("main_control");
        if (main_control)
        {
            MainController mainController = main_control.GetComponent<MainController>();
            if (mainController)
            {
                mainController.CutScenePause(bPause);
            }
        }

    }
}
