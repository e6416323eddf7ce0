/*
 * Keeps one scene-wide controller that freezes or slows time and legacy Animation components, and
 * turns main-camera culling layers on and off. Instance builds a holder GameObject on first use,
 * and Awake then finds the SmoothFollow on the MainCamera-tagged object, which every culling
 * method uses. Pausing records each Animation it disables, so resuming re-enables only those.
 * Slowing records each AnimationState's speed before scaling it, so later calls scale from that
 * speed and restoring puts it back. Slow and pause calls also send a SlowAnimation message to the
 * affected objects so their scripts can react.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PauseControllerSFXTest : MonoBehaviour
{

    //정적으로 몇가지 초기화를 진행 합니다.
    static float _orgFixedDeltaTime = Time.fixedDeltaTime;
    /// <summary>
    /// Both originals are read once, when the class is first initialised, so the timeScale setter
    /// always scales from the starting values and never from values it already scaled.
    /// </summary>
    static float _orgmaximumDeltaTime = Time.maximumDeltaTime;

    //정적변수 timeScale
    public static float timeScale
    {
        get
        {
            return Time.timeScale;
        }
        set
        {
            //타임 스케일을 변경할때 사용하신다면, 나머지는 자동으로 계산됩니다.
            Time.timeScale = value;
            // Worked example: with an original fixedDeltaTime of 0.02 and value 0.1, the step
            // becomes 0.002; game time then moves 0.1 per real second, so physics still runs 0.1 /
            // 0.002 = 50 steps per real second.
            Time.fixedDeltaTime = _orgFixedDeltaTime * value;
            Time.maximumDeltaTime = _orgmaximumDeltaTime * value;
        }
    }

    //해당 정적값을 사용하여 일시정지나, camera dolly등 원하는 항목에 사용 하시면 됩니다.
    public static float orgFixedDeltaTime { get { return _orgFixedDeltaTime; } }
    public static float orgMaximumDeltaTime { get { return _orgmaximumDeltaTime; } }

    private bool _bPauseGame;
    private bool _bPauseInput;
    public bool IsPauseGame { get { return _bPauseGame; } }
    public bool IsPauseInput { get { return _bPauseInput; } }

    private bool _bSlowAnimation;
    private float _fSlowSpeed = 1.0f;
    public bool IsSlowAnimation { get { return _bSlowAnimation; } }
    /// <summary>
    /// Pause wins over slow: while paused this reads 0 even if a slow is active; otherwise it is
    /// the slow factor, and 1 when neither is set.
    /// </summary>
    public float SlowSpeed
    {
        get
        {
            if (_bPauseGame)
                return 0.0f;
            else if (_bSlowAnimation)
                return _fSlowSpeed;
            else
                return 1.0f;
        }
    }

    /// <summary>
    /// Holds only the components this controller disabled, so a resume never enables one that was
    /// already off before the pause.
    /// </summary>
    private List<Animation> _vPauseAnimations = new List<Animation>();
    /// <summary>
    /// One record per slowed AnimationState, with the speed it had before the first slow; lookups
    /// match by AnimationState reference.
    /// </summary>
    private List<CSlowAnimeState> _vSlowAnimations = new List<CSlowAnimeState>();

    private SmoothFollow _pCameraController = null;

    //Instance getter....
    private static PauseControllerSFXTest _pInstance = null;
    /// <summary>
    /// _pInstance is only assigned here, so a copy of this component added any other way is not
    /// what Instance returns.
    /// </summary>
    public static PauseControllerSFXTest Instance
    {
        get
        {
            if (_pInstance == null)
            {
                GameObject pHolder = new GameObject("PauseControllerSFXTest");
                _pInstance = pHolder.AddComponent<PauseControllerSFXTest>();
            }
            return _pInstance;
        }
    }


    void Awake()
    {
        // _pCameraController stays null if no MainCamera-tagged object or SmoothFollow exists at
        // Awake.
        GameObject camera = GameObject.FindGameObjectWithTag("MainCamera");
        if (camera)
        {
            _pCameraController = camera.GetComponent<SmoothFollow>();
        }
    }

    void OnDestroy()
    {
        // Clearing the static lets the next Instance access build a new holder, and CancelInvoke
        // drops any pending _MissionClearEnd.
        _pInstance = null;

        CancelInvoke();
    }

    public void PauseInput(bool pause)
    {
        _bPauseInput = pause;
    }

    public void PauseGame(bool pause)
    {
        // Runs as a coroutine so the resume path can wait a frame.
        StartCoroutine(PauseProcess(pause));
    }

    IEnumerator PauseProcess(bool pause)
    {
        // Time.timeScale is set directly here, so fixedDeltaTime and maximumDeltaTime keep their
        // current values instead of being scaled as the timeScale property does.
        Time.timeScale = pause ? 0 : 1;
        _bPauseGame = pause;

        //씬안에 있는 애니매이션을 모두 멈춘다.

        if (pause)
        {
            // Only components enabled at this moment are disabled and recorded.
            Animation[] anims = FindObjectsOfType(typeof(Animation)) as Animation[];
            foreach (Animation anim in anims)
            {
                if (anim && anim.enabled)
                {
                    _vPauseAnimations.Add(anim);
                    anim.enabled = false;
                }
            }
        }
        else
        {
            // On resume, timeScale returns to 1 at once, but animations are re-enabled one frame
            // later.
            yield return null;
            foreach (Animation anim in _vPauseAnimations)
            {
                // The Unity bool check skips components destroyed during the pause.
                if (anim)
                {
                    anim.enabled = true;
                }
            }
            _vPauseAnimations.Clear();
        }
    }

    public void SlowAnimation(bool slow, float speed)
    {
        _bSlowAnimation = slow;
        _fSlowSpeed = speed;

        if (slow)
        {
            Animation[] anims = FindObjectsOfType(typeof(Animation)) as Animation[];
            foreach (Animation anim in anims)
            {
                if (anim && anim.enabled)
                {
                    foreach (AnimationState anim_state in anim)
                    {
                        // For a state slowed before, the speed is recomputed from the recorded
                        // original, so slowing twice does not compound: with an original of 2 and
                        // speed 0.5, the first and second calls both give 1, not 0.5 on the
                        // second.
                        CSlowAnimeState slow_state = _vSlowAnimations.Find((CSlowAnimeState slow_anim_state) => { return slow_anim_state.pAnimetionState == anim_state; });
                        if (slow_state == null)
                        {
                            _vSlowAnimations.Add(new CSlowAnimeState(anim_state, anim_state.speed));
                            // First slow of this state: record its current speed, then scale it.
                            anim_state.speed *= speed;
                        }
                        else
                        {
                            anim_state.speed = slow_state.fSpeed * speed;
                        }
                    }
                    // DontRequireReceiver means objects with no SlowAnimation method cause no
                    // error.
                    anim.gameObject.SendMessage("SlowAnimation", speed, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
        else
        {
            // Restores every recorded state, including ones slowed through the other overloads.
            // Afterwards the message carries whatever speed was passed.
            _RestoreSlowAnimations();

            Animation[] anims = FindObjectsOfType(typeof(Animation)) as Animation[];
            foreach (Animation anim in anims)
            {
                if (anim && anim.enabled)
                {
                    anim.gameObject.SendMessage("SlowAnimation", speed, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }


    /// <summary>
    /// Acts only on the target's Animation, but it still sets the shared slow flag and factor that
    /// SlowSpeed reads.
    /// </summary>
    public void SlowAnimation(bool slow, float speed, GameObject target)
    {
        _bSlowAnimation = slow;
        _fSlowSpeed = speed;

        if (slow)
        {
            Animation anim = target.GetComponent<Animation>();
            if (anim && anim.enabled)
            {
                foreach (AnimationState anim_state in anim)
                {
                    CSlowAnimeState slow_state = _vSlowAnimations.Find((CSlowAnimeState slow_anim_state) => { return slow_anim_state.pAnimetionState == anim_state; });
                    if (slow_state == null)
                    {
                        _vSlowAnimations.Add(new CSlowAnimeState(anim_state, anim_state.speed));
                        anim_state.speed *= speed;
                    }
                    else
                    {
                        anim_state.speed = slow_state.fSpeed * speed;
                    }
                }
                anim.gameObject.SendMessage("SlowAnimation", speed, SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            Animation anim = target.GetComponent<Animation>();
            if (anim && anim.enabled)
            {
                foreach (AnimationState anim_state in anim)
                {
                    // Un-slowing restores and removes only this target's records and leaves the
                    // other slowed states untouched.
                    int index = _vSlowAnimations.FindIndex((CSlowAnimeState slow_anim_state) => { return slow_anim_state.pAnimetionState == anim_state; });
                    if (index != -1)
                    {
                        _vSlowAnimations[index].pAnimetionState.speed = _vSlowAnimations[index].fSpeed;
                        _vSlowAnimations.RemoveAt(index);
                    }
                }
                target.SendMessage("SlowAnimation", speed, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Skips the except object by GameObject identity. Un-slowing still restores every recorded
    /// state, including ones slowed by other calls.
    /// </summary>
    public void SlowAnimationExcept(bool slow, float speed, GameObject except)
    {
        _bSlowAnimation = slow;
        _fSlowSpeed = speed;

        if (slow)
        {
            Animation[] anims = FindObjectsOfType(typeof(Animation)) as Animation[];
            foreach (Animation anim in anims)
            {
                if (anim && anim.enabled && anim.gameObject != except)
                {
                    foreach (AnimationState anim_state in anim)
                    {
                        CSlowAnimeState slow_state = _vSlowAnimations.Find((CSlowAnimeState slow_anim_state) => { return slow_anim_state.pAnimetionState == anim_state; });
                        if (slow_state == null)
                        {
                            _vSlowAnimations.Add(new CSlowAnimeState(anim_state, anim_state.speed));
                            anim_state.speed *= speed;
                        }
                        else
                        {
                            anim_state.speed = slow_state.fSpeed * speed;
                        }
                    }
                    anim.gameObject.SendMessage("SlowAnimation", speed, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
        else
        {
            _RestoreSlowAnimations();

            Animation[] anims = FindObjectsOfType(typeof(Animation)) as Animation[];
            foreach (Animation anim in anims)
            {
                if (anim && anim.enabled && anim.gameObject != except)
                {
                    anim.gameObject.SendMessage("SlowAnimation", speed, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    /// <summary>
    /// Works like PauseGame's animation step but leaves timeScale unchanged. It shares
    /// _vPauseAnimations with PauseGame; only enabled components are added, so a component already
    /// disabled by a pause is not added twice, and either resume re-enables the whole list.
    /// </summary>
    public void PauseAnimation(bool pause)
    {
        if (pause)
        {
            Animation[] anims = FindObjectsOfType(typeof(Animation)) as Animation[];
            foreach (Animation anim in anims)
            {
                if (anim && anim.enabled)
                {
                    _vPauseAnimations.Add(anim);
                    anim.enabled = false;

                    anim.gameObject.SendMessage("SlowAnimation", 0, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
        else
        {
            foreach (Animation anim in _vPauseAnimations)
            {
                if (anim)
                {
                    anim.enabled = true;
                }
            }
            _vPauseAnimations.Clear();
            // Resuming also clears every slow, so animations go back to their recorded original
            // speeds and receivers are told 1.
            _RestoreSlowAnimations();

            Animation[] anims = FindObjectsOfType(typeof(Animation)) as Animation[];
            foreach (Animation anim in anims)
            {
                if (anim && anim.enabled)
                {
                    anim.gameObject.SendMessage("SlowAnimation", 1.0f, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    // Slowed states get their recorded speeds back before the slow record is dropped.
    void _RestoreSlowAnimations()
    {
        foreach (CSlowAnimeState slow_anim_state in _vSlowAnimations)
        {
            // States destroyed since being slowed are skipped; the list is cleared either way.
            if (slow_anim_state.pAnimetionState)
            {
                slow_anim_state.pAnimetionState.speed = slow_anim_state.fSpeed;
            }
        }
        _vSlowAnimations.Clear();
    }

    public void MissionClearStart()
    {
        CameraZoom(0.5f, 0.1f);
        // Goes through the property, so physics steps are scaled too.
        timeScale = 0.1f; //슬로우모션 동안에는 이렇게 값을 설정하시면 됩니다.
        // Invoke counts scaled time, so at a time scale of 0.1 this 0.1 s delay takes about 1 real
        // second.
        Invoke("_MissionClearEnd", 0.1f);
    }

    void _MissionClearEnd()
    {
        CameraZoom(1.0f, 0.5f);
        timeScale = 1.0f; //종료시점에 이렇게 해주시면 됩니다.
    }

    public void CameraZoom(float scale, float duration, bool dolly = false)
    {
    }

    //@ Add:0624 - 예외처리 키워주기. + culling.
    public void DisableCullingMask(string layer)
    {
        // The layer index becomes a single bit, for example layer 8 gives 256. The bit is XORed
        // off only if it is currently set, so a repeated call leaves it off.
        int layerMask = (1 << LayerMask.NameToLayer(layer));
        int currentMask = (_pCameraController.GetComponent<Camera>().cullingMask & layerMask);
        if (currentMask == layerMask)
        {
            _pCameraController.GetComponent<Camera>().cullingMask ^= layerMask;
        }
    }

    //@ Add:0624 - 예외처리 키워주기. + culling.
    public void VisibleCullingMask(string layer)
    {
        int layerMask = (1 << LayerMask.NameToLayer(layer));
        int currentMask = (_pCameraController.GetComponent<Camera>().cullingMask & layerMask);
        // The XOR runs only when the bit is clear, so it only ever turns the layer on.
        if (currentMask == 0)
        {
            _pCameraController.GetComponent<Camera>().cullingMask ^= layerMask;
        }
    }

    public void CullingEverything()
    {
        // A mask of 0 renders no layers; the camera's Skybox, if any, is disabled too.
        _pCameraController.GetComponent<Camera>().cullingMask = 0;
        if (_pCameraController.GetComponent<Camera>().GetComponent<Skybox>())
        {
            _pCameraController.GetComponent<Camera>().GetComponent<Skybox>().enabled = false;
        }
    }

    public void CullingNothing()
    {
        // -1 sets every bit, so all layers render, and any Skybox is enabled again.
        _pCameraController.GetComponent<Camera>().cullingMask = -1;
        if (_pCameraController.GetComponent<Camera>().GetComponent<Skybox>())
        {
            _pCameraController.GetComponent<Camera>().GetComponent<Skybox>().enabled = true;
        }
    }
}

/// <summary>
/// Pairs an AnimationState with its speed before slowing. Equals compares only the state reference;
/// the list searches above use their own lambdas.
/// </summary>
public class CSlowAnimeState
{
    public AnimationState pAnimetionState;
    public float fSpeed = 1.0f;
    public CSlowAnimeState(AnimationState anim_state, float speed)
    {
        pAnimetionState = anim_state;
        fSpeed = speed;
    }
    ~CSlowAnimeState()
    {
        pAnimetionState = null;
    }

    public bool Equals(CSlowAnimeState other)
    {
        if (other.pAnimetionState == pAnimetionState)
            return true;

        return false;
    }
}
