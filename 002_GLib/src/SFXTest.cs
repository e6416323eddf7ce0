/*
 * Plays a character's pose clip once at a time, spawns an effect prefab on the character once the
 * clip passes WaitTime, and can pause the game through the shared pause controller when the clip
 * crosses PauseTime. Start cross-fades the pose and stores PrePause; Update restarts the clip
 * whenever PoseState reads null and compares Pause with PrePause to decide when to call PauseGame.
 */
using UnityEngine;

public class SFXTest : MonoBehaviour
{
    private PauseControllerSFXTest pauseController;

    public string Pose = string.Empty;
    public bool Loop = true;

    public GameObject Character;
    public GameObject SFX;

    public float WaitTime;

    private bool bPlaySFX;

    private float PrePoseTime;

    private bool PrePause;
    public bool Pause;
    public float PauseTime;
    private AnimationState PoseState;

    // Use this for initialization
    void Start()
    {

        if (Pose != string.Empty)
        {
            Character.GetComponent<Animation>().wrapMode = WrapMode.Loop;
            Character.GetComponent<Animation>().CrossFade(Pose);
        }

        pauseController = PauseControllerSFXTest.Instance;

        PrePause = Pause;
    }

    // Update is called once per frame
    void Update()
    {
        // Every check must pass; with Loop false, nothing more happens.
        if (Character == null || SFX == null || Pose == string.Empty || Character.GetComponent<Animation>()[Pose] == null || !Loop)
            return;

        if (PoseState == null)
        {
            Character.GetComponent<Animation>().Stop();
            // The clip restarts with no fade and plays once. PrePoseTime starts at -1, so a
            // PauseTime of 0 still counts as crossed on the first frame: -1 <= 0 and 0 >= 0.
            PoseState = Character.GetComponent<Animation>().CrossFadeQueued(Pose, 0f, QueueMode.PlayNow);
            PoseState.wrapMode = WrapMode.Once;
            bPlaySFX = false;
            PrePoseTime = -1;
        }

        if (PoseState)
        {
            if (PoseState.time >= WaitTime && !bPlaySFX)
            {
                _BindSFX();
                bPlaySFX = true;
            }
            if (pauseController && PrePause != Pause)
            {
                // Pausing fires only on the frame the clip time crosses PauseTime, when the
                // previous time is at or below it and the current time is at or above it.
                // Unpausing applies at once.
                if (PrePoseTime <= PauseTime && PoseState.time >= PauseTime)
                {
                    pauseController.PauseGame(Pause);
                    PrePause = Pause;
                }

                if (!Pause)
                {
                    pauseController.PauseGame(Pause);
                    PrePause = Pause;
                }
            }
            PrePoseTime = PoseState.time;
        }
    }

    void _BindSFX()
    {
        GameObject sfx_obj = GameObject.Instantiate(SFX) as GameObject;
        if (sfx_obj)
        {
            // The effect is destroyed after one clip length in scaled time, placed at the
            // character's origin facing its forward, and parented to it.
            GameObject.Destroy(sfx_obj, PoseState.length);
            Transform parent = null;
            parent = Character.transform;
            sfx_obj.transform.forward = Character.transform.forward;
            sfx_obj.transform.position = parent.position;
            sfx_obj.transform.parent = parent;
        }
    }

    /// <summary>
    /// Depth-first search below transf that returns the first descendant with the given name, or
    /// null.
    /// </summary>
    Transform _FindSubTransform(Transform transf, string name)
    {
        foreach (Transform child in transf)
        {
            if (child.gameObject.name == name)
            {
                return child;
            }
            Transform ret = _FindSubTransform(child, name);
            if (ret)
            {
                return ret;
            }
        }
        return null;
    }
}
