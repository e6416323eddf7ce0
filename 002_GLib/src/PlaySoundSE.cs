/*
 * Plays sound effects, each on its own new GameObject tagged SoundSE at a given world position.
 * SEPlayerManager builds that object with a SoundSE and an AudioSource. SoundSE then fetches the
 * clip by name from PlaySound and starts it. The object destroys itself once the source stops or a
 * fade-out reaches silence. The tag is the only link between calls: StopAll and FadeOut find every
 * live effect through it.
 */
using UnityEngine;

public class SoundSE : MonoBehaviour
{
    public AudioSource audioSource;

    bool m_bFadeOut;

    /// <summary>
    /// A source that never started, for example because the clip name was not found, reports not
    /// playing and is destroyed on its first Update.
    /// </summary>
    void Update()
    {
        if (m_bFadeOut)
        {
            // Volume drops by one unit per second, so a source at 0.5 goes silent after about half
            // a second.
            audioSource.volume -= Time.deltaTime;

            if (audioSource.volume <= 0)
            {
                Destroy(gameObject);
                return;
            }
        }

        if (!audioSource.isPlaying)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// A looping clip never stops on its own, so its object lives until FadeOut or StopAll.
    /// </summary>
    public void Play(string name, float volume, bool loop)
    {
        AudioClip audioClip = PlaySound.GetAudioClip(name);
        if (audioClip)
        {
            audioSource.clip = audioClip;
            audioSource.volume = volume;
            audioSource.loop = loop;
            audioSource.Play();
        }
    }

    public void Play(string name, float volume, bool loop, ulong delay)
    {
        AudioClip audioClip = PlaySound.GetAudioClip(name);
        if (audioClip)
        {
            audioSource.clip = audioClip;
            audioSource.volume = volume;
            audioSource.loop = loop;
            audioSource.Play(delay);
        }
    }

    public void FadeOut()
    {
        m_bFadeOut = true;
    }
}

public class SEPlayerManager
{
    static public void Play(string name, Vector3 pos)
    {
        Play(name, 1.0f, false, pos);
    }

    static public void Play(string name, float volume, bool loop, Vector3 pos)
    {
        SoundSE soundSE = _GetSEPlayer(pos);
        if (soundSE)
        {
            soundSE.Play(name, volume, loop);
        }
    }

    static public void Play(string name, float volume, bool loop, ulong delay, Vector3 pos)
    {
        SoundSE soundSE = _GetSEPlayer(pos);
        if (soundSE)
        {
            soundSE.Play(name, volume, loop, delay);
        }
    }

    static public void PlayOverScene(string name, float volume, bool loop, Vector3 pos)
    {
        SoundSE soundSE = _GetSEPlayer(pos);
        if (soundSE)
        {
            soundSE.Play(name, volume, loop);
            // The object survives scene loads, but it still destroys itself when playback ends or
            // a fade finishes.
            Object.DontDestroyOnLoad(soundSE.gameObject);
        }
    }

    static public void StopAll()
    {
        GameObject[] seObjArray = GameObject.FindGameObjectsWithTag("SoundSE");
        for (int i = 0; i != seObjArray.Length; ++i)
        {
            GameObject.Destroy(seObjArray[i]);
        }
    }

    static public void FadeOut()
    {
        GameObject[] seObjArray = GameObject.FindGameObjectsWithTag("SoundSE");
        for (int i = 0; i != seObjArray.Length; ++i)
        {
            SoundSE soundSE = seObjArray[i].GetComponent<SoundSE>();
            if (soundSE)
            {
                soundSE.FadeOut();
            }
        }
    }

    static SoundSE _GetSEPlayer(Vector3 pos)
    {
        // When sound is disabled no object is created and every Play overload does nothing.
        if (!PlaySound.IsSoundEnabled) { return null; }

        SoundSE soundSE;

        GameObject seObj = new GameObject("SoundSEObj");
        seObj.tag = "SoundSE";
        seObj.transform.position = pos;

        soundSE = seObj.AddComponent<SoundSE>();
        soundSE.audioSource = seObj.AddComponent<AudioSource>();

        return soundSE;
    }
}
