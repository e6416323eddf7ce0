/*
 * Plays effects and sounds for an animated character in response to animation events, and moves a
 * set of soul effects toward it. Unity calls the OnEvent methods by name from clip events. Each
 * one passes the event's string, time and int parameters to AnimationManager.GetAnimationEvent to
 * fetch the matching frame data, then picks an effect or sound name from its SP fields. Effects
 * come from the PlaySFX component on sfxManager and are set to be destroyed when they are created.
 * InitSFX must run before the soul methods because it creates soulList, and InitSound must run
 * before any sound call because it creates the audio sources that PlayMySound uses.
 */
using UnityEngine;
using System.Collections;

public class AnimationHandler : MonoBehaviour
{
    public	GameObject			sfxManager;
    public	CPlayer				playerObject;
    /// <summary>
    /// Holds the soul effect objects that UpdateSoul moves; an entry set to null is a free slot
    /// that PlaySoulSFX fills before it grows the list.
    /// </summary>
    private ArrayList soulList;
    /// <summary>
    /// Cached child named APControl, found lazily by GetCurrentPos; it stays null if no such child
    /// exists.
    /// </summary>
    private Transform ttAP;
	
    /// <summary>
    /// Prepares the effect library through PlaySFX.InitData only when sfxManager is set, but always
    /// creates the soul list.
    /// </summary>
    protected void InitSFX()
    {
        if (sfxManager)
        {
            PlaySFX sfx = sfxManager.GetComponent<PlaySFX>();
            sfx.InitData();
        }
        soulList = new ArrayList();
    }

    protected void OnEventSFX(AnimationEvent evt)
    {
        // The event carries the take name, its time and the data type cast to int, as set by
        // AnimationManager.InitAnimationEvent, and together these locate the frame data.
        BscFrameData eventData = AnimationManager.GetAnimationEvent(evt.stringParameter, evt.time, evt.intParameter);
        if (eventData == null)
            return;


        string strSFXName = eventData.SP1;
		// The effect named s011 is never spawned from this event.
		if(strSFXName == "s011") { return; }

        GameObject go = CreateMySFX(strSFXName);
        if (go)
        {
            // The effect is parented to this object, so it follows the character for the five
            // seconds it lives.
            Destroy(go, 5.0f);
            go.transform.position = gameObject.transform.position;
            go.transform.forward = gameObject.transform.forward;
            go.transform.parent = gameObject.transform;
        }
    }

    protected void OnEventHitSFX(AnimationEvent evt)
    {
        BscFrameData eventData = AnimationManager.GetAnimationEvent(evt.stringParameter, evt.time, evt.intParameter);
        if (eventData == null)
            return;

        string strSFXName = eventData.SP1;
        // Hit events that name s010_lite spawn hit_blade_s instead.
        if (strSFXName == "s010_lite")
            strSFXName = "hit_blade_s";
        GameObject go = CreateMySFX(strSFXName);
        if (go)
        {
            // The hit effect is placed at the character's position but not parented, so it stays
            // where it spawned for its 1.5 seconds.
            Destroy(go, 1.5f);
            go.transform.position = gameObject.transform.position;
            go.transform.forward = gameObject.transform.forward;
        }
    }
    /// <summary>
    /// Returns null when sfxManager is unset, when it has no PlaySFX component, or when CreateSFX
    /// returns null; every caller checks the result before using it.
    /// </summary>
    protected GameObject CreateMySFX(string name)
    {
        if (sfxManager)
        {
            PlaySFX sfx = sfxManager.GetComponent<PlaySFX>();
            if (sfx)
            {
                return sfx.CreateSFX(name);
            }
        }
        return null;
    }

    public bool PlayMySFX(string name, float time)
    {
        return PlayMySFX(name, time, false);
    }

    /// <summary>
    /// Spawns the named effect at this object's position and facing, parents it here and destroys
    /// it after time seconds; returns false when nothing was created.
    /// </summary>
    public bool PlayMySFX(string name, float time, bool bAP)
    {
        GameObject go = CreateMySFX(name);
        if (go)
        {
            Destroy(go, time);
            go.transform.position = gameObject.transform.position;
            go.transform.forward = gameObject.transform.forward;
            Transform t = gameObject.transform;
            go.transform.parent = t;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Like the parented overload, but spawns at a given world position and does not parent, so the
    /// effect does not follow the character.
    /// </summary>
    public bool PlayMySFX(string name, float destory_time, Vector3 position)
    {
        GameObject go = CreateMySFX(name);
        if (go)
        {
            Destroy(go, destory_time);
            go.transform.position = position;
            go.transform.forward = gameObject.transform.forward;

            return true;
        }
        return false;
    }

    /// <summary>
    /// Prefers the APControl child's position and caches that child on first find. While no such
    /// child exists, the search over all child transforms repeats on each call and this object's
    /// own position is returned.
    /// </summary>
    protected virtual Vector3 GetCurrentPos()
    {
        Vector3 center = transform.position;
        if (ttAP == null)
        {
            Transform[] list = gameObject.GetComponentsInChildren<Transform>();
            for (int i = 0; i < list.Length; ++i)
            {
                if (list[i].name == "APControl")
                {
                    ttAP = list[i];
                    break;
                }
            }
        }

        if (ttAP)
        {
            center = ttAP.position;
        }
        return center;
    }

    public void PlaySoulSFX(Vector3 pos)
    {
        GameObject go = CreateMySFX("soul");
        if (go)
        {
            Destroy(go, 5.0f);
            go.transform.position = pos;

            // Reuses the first null slot so the list does not grow with every soul, and appends
            // only when no slot is free.
            bool bcreate = false;
            for (int i = 0; i < soulList.Count; ++i)
            {
                if (soulList[i] == null)
                {
                    soulList[i] = go;
                    bcreate = true;
                    break;
                }
            }

            if (!bcreate)
                soulList.Add(go);
        }
    }

    /// <summary>
    /// Meant to run every frame: each soul turns toward the current position in the horizontal
    /// plane and advances 2 units per second, which at 60 frames per second is about 0.033 units a
    /// frame.
    /// </summary>
    protected void UpdateSoul()
    {
        Vector3 currentPos = GetCurrentPos();

        for (int i = 0; i < soulList.Count; ++i)
        {
            GameObject go = (GameObject)soulList[i];
            if (go)
            {
                Vector3 dist = go.transform.position - currentPos;
                // Height is ignored, so a soul counts as arrived when it is within 0.1 units
                // horizontally, whatever its vertical offset.
                dist.y = 0;
                if (dist.sqrMagnitude < (0.1f * 0.1f))
                {
                    // An arrived soul is destroyed shortly after, and its slot is cleared for
                    // reuse.
                    Destroy(go, 0.1f);
                    soulList[i] = null;
                }
                else
                {
                    Vector3 forward = currentPos - go.transform.position;
                    // Zeroing y keeps the soul at its own height, and since the transform
                    // normalises forward, the step length is speed alone.
                    forward.y = 0;
                    go.transform.forward = forward;
                    float speed = 2.0f * Time.deltaTime;
                    go.transform.position += go.transform.forward * speed;
                }
            }
        }
    }

    /// <summary>
    /// Destroys every live soul at once and clears its slot, leaving the list length unchanged.
    /// </summary>
    public void ReleaseSoulSFX()
    {
        for (int i = 0; i < soulList.Count; ++i)
        {
            GameObject go = (GameObject)soulList[i];
            if (go)
            {
                Destroy(go);
                soulList[i] = null;
            }
        }
    }

    public AudioSource audioSource;
    /// <summary>
    /// Main audio instance, used by PlayMySound when the index is 0.
    /// </summary>
    private AudioSource objAudioSource;
    /// <summary>
    /// Extra audio instances, used for index values 1 to count; they are created only when
    /// InitSound gets a positive count.
    /// </summary>
    private AudioSource[] objListAudioSource;
    private bool bMoreAudioSource = false;
	
    protected void InitSound()
    {
        InitSound(0);
    }
    /// <summary>
    /// Instantiates the audioSource prefab, initialises its PlaySound component and attaches it at
    /// zero local offset under the APControl child, or under this object if no such child is found.
    /// A positive count adds that many more instances, built the same way.
    /// </summary>
    protected void InitSound(int count)
    {
        objAudioSource = (AudioSource)Instantiate(audioSource);
        if (objAudioSource)
        {
            PlaySound sound = objAudioSource.GetComponent<PlaySound>();
            sound.InitData();

            Transform t = gameObject.transform;
            Transform[] list = gameObject.GetComponentsInChildren<Transform>();
            for (int i = 0; i < list.Length; ++i)
            {
                if (list[i].name == "APControl")
                {
                    t = list[i];
                    break;
                }
            }

            objAudioSource.transform.parent = t;
            objAudioSource.transform.localPosition = Vector3.zero;
        }

        if (count > 0)
        {
            objListAudioSource = new AudioSource[count];
            for (int i = 0; i < count; ++i)
            {
                objListAudioSource[i] = (AudioSource)Instantiate(audioSource);
                if (objListAudioSource[i])
                {
                    PlaySound sound = objListAudioSource[i].GetComponent<PlaySound>();
                    sound.InitData();

                    Transform t = gameObject.transform;
                    Transform[] list = gameObject.GetComponentsInChildren<Transform>();
                    for (int j = 0; j < list.Length; ++j)
                    {
                        if (list[j].name == "APControl")
                        {
                            t = list[j];
                            break;
                        }
                    }

                    objListAudioSource[i].transform.parent = t;
                    objListAudioSource[i].transform.localPosition = Vector3.zero;
                }
            }
            // From now on, OnEventHitSound plays through the first extra source instead of the
            // main one.
            bMoreAudioSource = true;
        }
    }

    protected void OnEventHitSound(AnimationEvent evt)
    {
        if (bMoreAudioSource)
            OnEventHitSound(evt, 1);
        else
            OnEventHitSound(evt, 0);


    }

    protected void OnEventHitSound(AnimationEvent evt, int index)
    {
        BscFrameData eventData = AnimationManager.GetAnimationEvent(evt.stringParameter, evt.time, evt.intParameter);
        if (eventData == null)
            return;

        // Hit sounds take their name from the SP3 field.
        PlayMySound(eventData.SP3, index);
    }

    protected void OnEventSound(AnimationEvent evt)
    {
        BscFrameData eventData = AnimationManager.GetAnimationEvent(evt.stringParameter, evt.time, evt.intParameter);
        if (eventData == null)
            return;

        string strSoundName = eventData.SP1;
        // Random.Range with int arguments excludes the upper bound, so ran is 0, 1 or 2. A value
        // of 1 picks SP2 and 2 picks SP3 when that field is non-empty; every other case keeps SP1.
        int ran = Random.Range(0, 3);
        if (ran == 1 && eventData.SP2 != null && eventData.SP2.Length > 0)
        {
            strSoundName = eventData.SP2;
        }
        else if (ran == 2 && eventData.SP3 != null && eventData.SP3.Length > 0)
        {
            strSoundName = eventData.SP3;
        }

        PlayMySound(strSoundName);
    }


    public void PlayMySound(string name)
    {
        PlayMySound(name, 0);
    }
    /// <summary>
    /// Index 0 plays on the main source. An index n above 0 plays on objListAudioSource[n-1], and
    /// it returns without falling back to the main source when n is past the array end or that slot
    /// is empty.
    /// </summary>
    protected void PlayMySound(string name, int index)
    {
        if (index > 0)
        {
            if (index <= objListAudioSource.Length && objListAudioSource[index - 1])
            {
                PlaySound sound = objListAudioSource[index - 1].GetComponent<PlaySound>();
                if (sound)
                {
                    sound.Play(name);
                }
            }
            return;
        }
        if (objAudioSource)
        {
            PlaySound sound = objAudioSource.GetComponent<PlaySound>();
            if (sound)
            {
                sound.Play(name);
            }
        }
    }

    protected void SetAnimationState(string pose, int layer, WrapMode mode, bool enable = false)
    {
        if (string.IsNullOrEmpty(pose))
        {
            Debug.Log("Null pose");
            return;
        }

        // Sets the named state of the Animation component: its layer, its wrap mode, and whether
        // it is enabled, which defaults to off.
        AnimationState state = GetComponent<Animation>()[pose];
        state.layer = layer;
        state.wrapMode = mode;
        state.enabled = enable;
    }
}
