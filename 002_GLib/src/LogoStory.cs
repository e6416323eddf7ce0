/*
 * Plays one story panel made of child GUITextures named Front, Grey, subtitles1 and subtitles2,
 * driven by an Animation on the same object. Start rescales these children on screens other than
 * 1024 or 960 wide, and SetTexture swaps their images. While m_bFadeOut is set, Update caps each
 * child's alpha; once the animation stops, it calls m_fnOnOver and destroys the object.
 * OnCreateSFX spawns a particle effect by id, and OnFadeOutSFX winds it down through
 * LogoSFXController, may add a closing fire and sound, then calls m_fnOnFadeOut.
 */
using UnityEngine;
using System;

public class LogoStory : MonoBehaviour
{
    public bool m_bFadeOut = false;
    public float m_fAlpha = 0.5f;
    private int m_iStoryID = 0;
    private GameObject m_pSFX = null;

    public Action         m_fnOnFadeOut = null;
    public Action         m_fnOnOver    = null;

    private void OnDestroy()
    {
        m_fnOnFadeOut = null;
        m_fnOnOver    = null;
    }

    void Start()
    {
        if (Screen.width != 1024 && Screen.width != 960)
        {
            this._ScaleGUITexture(transform.Find("Front").GetComponent<GUITexture>());
            this._ScaleGUITexture(transform.Find("Grey").GetComponent<GUITexture>());
            this._ScaleSubtitles(transform.Find("subtitles1").GetComponent<GUITexture>());
            this._ScaleSubtitles(transform.Find("subtitles2").GetComponent<GUITexture>());
        }
    }

    private void _ScaleGUITexture(GUITexture guitex)
    {
        Vector3 vScale = guitex.transform.localScale;
        // The scale is the share of the screen beyond the 1024x768 base: at 2048x1536, both axes
        // become 0.5.
        vScale.x = (Screen.width - 1024f) / Screen.width;
        vScale.y = (Screen.height - 768f) / Screen.height;
        guitex.transform.localScale = vScale;
    }

    private void _ScaleSubtitles(GUITexture guitex)
    {
        Rect rctmp = guitex.pixelInset;
        // Subtitle insets scale by the screen's ratio to 1024x768, so 2048x1536 doubles both
        // position and size.
        rctmp.x *= Screen.width / 1024f;
        rctmp.y *= Screen.height / 768f;
        rctmp.width *= Screen.width / 1024f;
        rctmp.height *= Screen.height / 768f;
        guitex.pixelInset = rctmp;
    }

    void Update()
    {
        if (m_bFadeOut)
            this._UpdateFadeOut();
        

        // Requires an Animation component. Once it stops playing, the over callback runs before
        // the object is destroyed.
        if (GetComponent<Animation>().isPlaying == false)
        {
            if ( m_fnOnOver != null )
                m_fnOnOver();

            Destroy(this.gameObject);
        }
    }

    private void _UpdateFadeOut()
    {
        foreach (Transform tr in transform)
        {
            GUITexture guitex = tr.GetComponent<GUITexture>();
            if (guitex)
            {
                // Only lowers alpha to m_fAlpha and never raises it. It reapplies every frame, so
                // animated alpha cannot climb back above the cap.
                if (guitex.color.a >= m_fAlpha)
                {
                    Color rColor = guitex.color;
                    rColor.a = m_fAlpha;
                    guitex.color = rColor;
                }
            }
        }
    }

    public void SetTexture(Texture front, Texture grey, Texture subtitle1, Texture subtitle2)
    {
        this._SetTexture(this.transform.Find("Front"), front, false);
        this._SetTexture(this.transform.Find("Grey"), grey, false);
        this._SetTexture(this.transform.Find("subtitles1"), subtitle1, true);
        this._SetTexture(this.transform.Find("subtitles2"), subtitle2, true);
    }

    private void _SetTexture(Transform tf, Texture tex, bool reset_size)
    {
        // A missing child or a null texture leaves that part unchanged.
        if (tf && tex)
        {
            GUITexture guitex = tf.GetComponent<GUITexture>();
            if (guitex)
            {
                guitex.texture = tex;

                // Subtitles take the new texture's native size while keeping their inset x and y.
                if (reset_size)
                {
                    Rect rect = guitex.pixelInset;
                    rect.width = tex.width;
                    rect.height = tex.height;
                    guitex.pixelInset = rect;
                }
            }
        }
    }

    public void SetStoryID(int story_id)
    {
        this.m_iStoryID = story_id;
    }

    private void OnCreateSFX(int sfx_id)
    {
        // No new effect is made once fading out or when CommonData.Lite is set. Otherwise the
        // previous effect is destroyed first, so at most one is tracked at a time.
        if (this.m_bFadeOut)
            return;

        if ( CommonData.Lite )
            return;

        if ( this.m_pSFX )
            Destroy(this.m_pSFX);

        switch (sfx_id)
        {
            case 1:
                this.m_pSFX = Instantiate(Resources.Load("SFX/story01_fire", typeof(GameObject))) as GameObject;
                break;
            case 2:
                GUITexture guitex = this.transform.Find("Front").GetComponent<GUITexture>();
                this.m_pSFX = Instantiate(Resources.Load("SFX/story02_light", typeof(GameObject))) as GameObject;
                // The light effect is sized and placed per screen width. At 960 it scales by inset
                // over screen size; at 2048 it scales uniformly by twice the inset width over
                // 1024; otherwise it scales by inset over 1024x768. A 1024-wide inset on the
                // default path gives an x scale of 1.
                if (Screen.width == 960)
                {
                    this.m_pSFX.transform.localScale = new Vector3(guitex.pixelInset.width / Screen.width, guitex.pixelInset.height / Screen.height, 1f);
                    this.m_pSFX.transform.position   = new Vector3(-0.68f, -3.35f, -8.3f);
                }
                else if ( Screen.width == 2048 )
                {
                    float tmp = (2f * guitex.pixelInset.width / 1024f);
                    this.m_pSFX.transform.localScale = new Vector3(tmp, tmp, 1f);
                    this.m_pSFX.transform.position = new Vector3(-0.2f, -5.8f, -8.3f);
                }
                else
                {
                    this.m_pSFX.transform.localScale = new Vector3(guitex.pixelInset.width / 1024f, guitex.pixelInset.height / 768f, 1f);
                    this.m_pSFX.transform.position   = new Vector3(-0.51f, -2.6f, -8.3f);
                }
                break;
            case 3:
                this.m_pSFX = Instantiate(Resources.Load("SFX/story03_fire", typeof(GameObject))) as GameObject;
                break;
        }
    }

    private void OnFadeOutSFX()
    {
        // Expects the current effect to carry a LogoSFXController; Close lets its particles
        // finish.
        if (this.m_pSFX)
            this.m_pSFX.GetComponent<LogoSFXController>().Close();

        // Stories 4 and 5 add a separate fire burst that closes itself after 2 seconds, along with
        // a boom sound.
        if (this.m_iStoryID == 4 || this.m_iStoryID == 5)
        {
            GameObject go = Instantiate(Resources.Load("SFX/story_fire", typeof(GameObject))) as GameObject;
            LogoSFXController sfx_ctrl = go.GetComponent<LogoSFXController>();
            if (sfx_ctrl)
            {
                sfx_ctrl.SetLifeTime(2f);
            }

            _PlaySE("effect_boom_01");
        }

        if (m_fnOnFadeOut != null)
            m_fnOnFadeOut();
    }

    private void _PlaySE(string name)
    {
        if (PlaySound.IsSoundEnabled == false)
            return;

        // Plays nothing when sound is off or no object is tagged MainCamera. Otherwise, a new
        // object at the camera's position gets a SoundSE and its own AudioSource.
        GameObject cam_go = GameObject.FindGameObjectWithTag("MainCamera");
        if (cam_go)
        {
            GameObject go = new GameObject("SoundSEObj");
            go.transform.position = cam_go.transform.position;
            SoundSE se = go.AddComponent<SoundSE>();
            se.audioSource = go.AddComponent<AudioSource>();

            se.Play(name, 1f, false);
        }
    }

}
