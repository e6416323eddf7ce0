/*
 * Plays sound effects and looping music loaded from the Resources/Sound subfolders, with on/off
 * settings stored through MPlayerPrefab under Sound_Enabled and Music_Enabled, both on by default.
 * Effects and music share one static clip cache keyed by name, which GetAudioClip fills and Clear
 * empties. Instance Play uses the component's own audioSource. PlayMusic and PlayGlobalSound go
 * through two persistent players that are found or created by name: one loops at volume 0.6, the
 * other plays once at full volume. PlayMusic skips a request for the track already recorded as
 * current.
 */
using UnityEngine;
using System.Collections.Generic;

class PlaySound : MonoBehaviour
{
    public AudioSource audioSource;
    private static Dictionary<string, AudioClip> m_mapSounds = new Dictionary<string, AudioClip>();
    static string[] m_sFolderNames = { "effect", "impact", "music", "surface", "swoosh", "voice", "ui" };
    static string m_sCurrentMusic;

    //
    // get and set for enable and reject sound and music
    //
    public static bool IsSoundEnabled
    {
        get { return MPlayerPrefab.GetInt("Sound_Enabled", 1) != 0 ? true : false; }
        private set { MPlayerPrefab.SetInt("Sound_Enabled", value ? 1 : 0); }
    }
    public static bool IsMusicEnabled
    {
        get { return MPlayerPrefab.GetInt("Music_Enabled", 1) != 0 ? true : false; }
        private set { MPlayerPrefab.SetInt("Music_Enabled", value ? 1 : 0); }
    }

    //
    // Enable sounds
    //
    public static void EnableSound(bool bEnable)
    {
        // Disabling empties the clip cache; enabling only stores the flag.
        IsSoundEnabled = bEnable;
        if (!IsSoundEnabled)
            Clear();
    }

    //
    // Enable music
    //
    public static void EnableMusic(bool bEnable)
    {
        // Assigns the setting and then tests it; enabling resumes whatever clip the music player
        // still holds, which is none after a disable.
        if (IsMusicEnabled = bEnable)
        {
            _GetMusicPlayer().audioSource.Play();
        }
        else
        {
            _GetMusicPlayer().audioSource.Stop();
            _GetMusicPlayer().audioSource.clip = null;
            // Reset so that a later PlayMusic with the previous track name is not skipped as
            // already playing.
            m_sCurrentMusic = string.Empty;
            Clear();
        }
    }

    public static AudioClip GetAudioClip(string sName)
    {
        if (m_mapSounds.ContainsKey(sName))
            return m_mapSounds[sName];

        // Folders are searched in array order and the first hit is cached, so when two folders
        // hold the same name, the earlier folder's clip wins.
        foreach (string folder in m_sFolderNames)
        {
            AudioClip clip = Resources.Load("Sound/" + folder + "/" + sName, typeof(AudioClip)) as AudioClip;
            if (clip != null)
            {
                m_mapSounds.Add(sName, clip);
                return clip;
            }
        }

        return null;
    }

    public static void Clear()
    {
        m_mapSounds.Clear();
    }


    void Awake()
    {
    }

    public void InitData()
    {
    }

    //
    // Play regular sound
    //
    public void Play(string name)
    {
        if (!IsSoundEnabled)
            return;

        AudioClip clip = GetAudioClip(name);
        if (clip != null)
        {
            audioSource.clip = clip;
            audioSource.Play();
        }
    }

    //
    // Play music sound
    //
    public static void PlayMusic(string name)
    {
        if (!IsMusicEnabled)
            return;

        // A repeat request for the same track does not restart it; m_sCurrentMusic is set only
        // after a clip loads.
        if (m_sCurrentMusic == name)
            return;

        AudioClip clip = GetAudioClip(name);
        if (clip != null)
        {
            _GetMusicPlayer().audioSource.clip = clip;
            _GetMusicPlayer().audioSource.Play();
            m_sCurrentMusic = name;
        }
    }

    public static void PlayTitleMusic()
    {
        PlayMusic("TitleMusic_01a");
    }

    //
    // Get player for music
    // Music will always be looped
    //
    static PlaySound _GetMusicPlayer()
    {
        // Looked up by name on every call; it is created once with DontDestroyOnLoad, so it
        // survives scene loads and later lookups return it.
        GameObject clip = GameObject.Find("MusicObj");
        if (clip == null)
        {
            clip = new GameObject("MusicObj");
            PlaySound sound = clip.AddComponent<PlaySound>();
            sound.audioSource = clip.AddComponent<AudioSource>();
            sound.audioSource.playOnAwake = false;
            sound.audioSource.loop = true;
            sound.audioSource.volume = 0.6f;
            DontDestroyOnLoad(clip);
        }
        return clip.GetComponent<PlaySound>();
    }


    //
    // Play sound like click buttons
    //
    public static void PlayGlobalSound(string name)
    {
        if (!IsSoundEnabled)
            return;

        AudioClip clip = GetAudioClip(name);
        if (clip != null)
        {
            // Each new clip replaces the previous one on this single source and cuts off any sound
            // still playing.
            _GetGlobalSoundPlayer().audioSource.clip = clip;
            _GetGlobalSoundPlayer().audioSource.Play();
        }
    }

    //
    // Get player that no needs to be stopped
    //
    static PlaySound _GetGlobalSoundPlayer()
    {
        GameObject clip = GameObject.Find("GlobalSoundObj");
        if (clip == null)
        {
            clip = new GameObject("GlobalSoundObj");
            PlaySound sound = clip.AddComponent<PlaySound>();
            sound.audioSource = clip.AddComponent<AudioSource>();
            sound.audioSource.playOnAwake = false;
            sound.audioSource.loop = false;
            sound.audioSource.volume = 1.0f;
            DontDestroyOnLoad(clip);
        }
        return clip.GetComponent<PlaySound>();
    }
};
