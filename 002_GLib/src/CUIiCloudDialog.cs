/*
 * Shows a modal dialog with a title, a body text and up to three labelled buttons, drawn with
 * Unity's immediate-mode GUI. All of its state is static and shared through one lazily created
 * component. A Popup call stores the texts and callback and enters Delay. Update then moves the
 * state through FadeIn, Display and FadeOut: it loads textures and computes the layout when the
 * delay ends, and when the fade-out ends it releases them and passes the result code to the
 * callback. OnGUI draws the dialog and turns a button click into the start of FadeOut. Fades are
 * timed with real time, not scaled game time.
 */
using UnityEngine;

public class CUIiCloudDialog : MonoBehaviour
{
    /// <summary>
    /// In Unity's OnGUI a lower depth draws on top, so a value this close to the minimum keeps the
    /// dialog above most other GUI components.
    /// </summary>
    private static int m_iGUIDepth = int.MinValue + 6;
    /// <summary>
    /// Phases run in order Hide, Delay, FadeIn, Display, FadeOut, then back to Hide.
    /// </summary>
    private enum State
    {
        Hide,

        Delay,
        FadeIn,

        Display,
        FadeOut
    }

    /// <summary>
    /// Static, like every field here, so there is only one dialog and a new Popup replaces whatever
    /// was showing.
    /// </summary>
    private static State m_state = State.Hide;

    private static bool m_bUseDynamicFont = false;
    
    private static GUIStyle m_pDefaultTitleStyle = new GUIStyle();
    private static GUIStyle m_pDefaultTextStyle = new GUIStyle();
    /// <summary>
    /// Points either at the default style or at a style the caller passed to Popup; Uninitalize
    /// points it back at the default.
    /// </summary>
    private static GUIStyle m_pTitleStyle = m_pDefaultTitleStyle;
    private static GUIStyle m_pTextStyle = m_pDefaultTextStyle;

    private static GUIStyle m_pButtonStyle = new GUIStyle();
    /// <summary>
    /// Used for buttons flagged by SetButtonType; it differs from m_pButtonStyle only in the hover
    /// text colour.
    /// </summary>
    private static GUIStyle m_pButtonStyle_s = new GUIStyle();

    private static Texture m_tBackground = null;
    private static Texture m_tMask = null;
    private static Texture m_tButton = null;
    private static Texture m_tButton_s = null;

    private static string m_sTitle = string.Empty;
    private static string m_sContent = string.Empty;

    private static string m_sSave = string.Empty;
    private static string m_sLoad = string.Empty;
    private static string m_sCancel = string.Empty;

    /// <summary>
    /// When set, the button uses the alternate texture and style.
    /// </summary>
    private static bool m_bSave_s = false;
    private static bool m_bLoad_s = false;
    private static bool m_bCancel_s = false;

    /// <summary>
    /// Covers the whole virtual screen; it is used both for the dimming mask and for the invisible
    /// click-catching button.
    /// </summary>
    private static Rect m_rMaskRect = new Rect(0.0f, 0.0f, CUICommon.SCREEN_WIDTH, CUICommon.SCREEN_HEIGHT);

    private static Rect m_vBackgroundPos;

    private static Rect m_rLayoutRect = new Rect(0, 0, CUICommon.SCREEN_WIDTH, CUICommon.SCREEN_HEIGHT);
    /// <summary>
    /// Inset from each edge of the background. For a 1000x800 background the layout rect is 754x480
    /// (1000-2*123, 800-2*160), starting 123 right of and 160 below the background's corner.
    /// </summary>
    private static Vector2 m_vLayoutAreaPadding = new Vector2(123, 160);
    private static Vector2 m_vLayoutAreaOffset = new Vector2(0, 0);

    private static Vector2 m_vSaveBtnPos;
    private static Vector2 m_vLoadBtnPos;
    private static Vector2 m_vCancelBtnPos;

    private static Rect m_vTitlePos;
    private static Rect m_vContentPos;

    private static Rect m_vSaveTextPos;
    private static Rect m_vLoadTextPos;
    private static Rect m_vCancelTextPos;
	
    private static string m_sBackground = "Common/k14_p2";
    private static string m_sButton = "Common/k14_p5";
    private static string m_sButton_s = "Common/k14_p6";

    /// <summary>
    /// With a zero delay the dialog enters FadeIn on the first Update whose real time is past the
    /// moment Popup was called.
    /// </summary>
    private static float m_fDefaultDelayTerm = 0.0f;
    private static float m_fDelayTerm = m_fDefaultDelayTerm;
    private static float m_fActiveTime = 0.0f;

    /// <summary>
    /// Buttons ignore clicks until this long after the delay ends; the 0.5 s fade-in uses half of
    /// it.
    /// </summary>
    private static float m_fExpiredActiveTerm = 1.0f;
    private static float m_fExpiredActiveTime = 0.0f;

    private static float m_fFadeTerm = 0.5f;
    /// <summary>
    /// Starts full, so no fade runs before the first Popup.
    /// </summary>
    private static float m_fFadeTimer = m_fFadeTerm;
    /// <summary>
    /// Real time at the end of the previous Update; the difference to the current time is what
    /// advances the fade timer.
    /// </summary>
    private static float m_fLastRealTime = 0.0f;

    private static Color m_FadeColor = new Color(1, 1, 1, 1);  

    private static System.Action<int> m_fnOnInactivated = null;

    /// <summary>
    /// Value passed to the callback: 1 for the save button, 2 for load, 0 for cancel or Close.
    /// </summary>
    private static int m_iResult = 0;

    private static CUIiCloudDialog m_Instance;
    private static GameObject m_ObjAttached;
    
	public CUIiCloudDialog()
	{
	}

    public static CUIiCloudDialog Instance
    {
        get
        {
            // AddComponent runs Awake on the new component at once, and Awake assigns m_Instance
            // and m_ObjAttached as well.
            if (m_Instance == null)
            {
                // Attach this instance to a new Game Object.
                if (m_ObjAttached == null)
                {
                    m_ObjAttached = new GameObject("iCloudDialogObj");
                }

                m_Instance = m_ObjAttached.AddComponent<CUIiCloudDialog>();
            }

            return m_Instance;
        }
    }

    /// <summary>
    /// The styles are static, so every Awake re-applies these defaults to the shared objects.
    /// </summary>
    void Awake()
    {
        m_Instance = this;
        m_ObjAttached = gameObject;

        m_pDefaultTitleStyle.alignment = TextAnchor.MiddleCenter;
        m_pDefaultTitleStyle.normal.textColor = new Color(1.0f, 0.8039216f, 0.0f, 1.0f);
        m_pDefaultTitleStyle.stretchWidth = false;
        m_pDefaultTitleStyle.stretchHeight = true;

        m_pDefaultTextStyle.alignment = TextAnchor.UpperLeft;
        m_pDefaultTextStyle.normal.textColor = Color.white;
        m_pDefaultTextStyle.stretchWidth = false;
        m_pDefaultTextStyle.stretchHeight = true;
        m_pDefaultTextStyle.wordWrap = true;
        m_pDefaultTextStyle.fontSize = 30;

        m_pButtonStyle.alignment = TextAnchor.MiddleCenter;
        m_pButtonStyle.normal.background = CUICommon.transparentTexture;
        m_pButtonStyle.normal.textColor = Color.white;
        m_pButtonStyle.hover.background = CUICommon.transparentTexture;
        m_pButtonStyle.hover.textColor = Color.red;
        m_pButtonStyle.stretchWidth = false;
        m_pButtonStyle.stretchHeight = true;

        m_pButtonStyle_s.alignment = TextAnchor.MiddleCenter;
        m_pButtonStyle_s.normal.background = CUICommon.transparentTexture;
        m_pButtonStyle_s.normal.textColor = Color.white;
        m_pButtonStyle_s.hover.background = CUICommon.transparentTexture;
        m_pButtonStyle_s.hover.textColor = Color.black;
        m_pButtonStyle_s.stretchWidth = false;
        m_pButtonStyle_s.stretchHeight = true;
    }

    /// <summary>
    /// Runs when the delay ends, before the first frame is drawn. It places the background in the
    /// middle of the virtual screen and derives the layout rect, the title and content rects and
    /// the three button rects from it. It then assigns fonts for the current language.
    /// </summary>
    private void Initalize()
    {
        //배경,색
        if (m_tBackground == null)
        {
            // Uninitalize clears m_tBackground, so this load and the layout maths run again on
            // every popup. If the load fails, the rects keep their previous values.
            if ((m_tBackground = Resources.Load(m_sBackground) as Texture) != null)
            {
                int iWidth = Texture2DExt.WidthOrg(m_sBackground);
                int iHeight = Texture2DExt.HeightOrg(m_sBackground);

                // Centres the background on the texture's original size. For example, a 1000-wide
                // background on a 1280-wide virtual screen gets x = 140.
                m_vBackgroundPos.x = (CUICommon.SCREEN_WIDTH - iWidth) / 2;
                m_vBackgroundPos.y = (CUICommon.SCREEN_HEIGHT - iHeight) / 2;
                m_vBackgroundPos.width = iWidth;
                m_vBackgroundPos.height = iHeight;

                m_rLayoutRect.x = m_vBackgroundPos.x + m_vLayoutAreaPadding.x + m_vLayoutAreaOffset.x;
                m_rLayoutRect.y = m_vBackgroundPos.y + m_vLayoutAreaPadding.y + m_vLayoutAreaOffset.y;
                m_rLayoutRect.width = iWidth - 2.0f * m_vLayoutAreaPadding.x;
                m_rLayoutRect.height = iHeight - 2.0f * m_vLayoutAreaPadding.y;

                m_vTitlePos.x = m_vBackgroundPos.x;
                // The title row sits 30 below the top of the layout area and the content 100 below
                // it. The title is as wide as the screen, so its centred text is offset by the
                // background's x.
                m_vTitlePos.y = m_rLayoutRect.y + 30.0f;
                m_vTitlePos.width = CUICommon.SCREEN_WIDTH;
                m_vTitlePos.height = 30.0f;

                m_vContentPos.x = m_rLayoutRect.x + 50.0f;
                m_vContentPos.y = m_rLayoutRect.y + 100.0f;
                m_vContentPos.width = 700.0f;
                m_vContentPos.height = 300.0f;
            }
        }

        if (m_tMask == null)
        {
            m_tMask = (Texture)Resources.Load("Common/alpha_50", typeof(Texture));
        }

        //버튼
        if ((m_tButton = Resources.Load(m_sButton) as Texture) != null)
        {
            // The button texture is reloaded on every call. The buttons share one row 350 below
            // the layout top, at 50, 300 and 550 from its left. Each text rect matches the
            // texture's size so that the label's click area covers the drawn button.
            m_vSaveBtnPos.x = m_rLayoutRect.x + 50.0f;
            m_vSaveBtnPos.y = m_rLayoutRect.y + 350.0f;
            m_vSaveTextPos.x = m_vSaveBtnPos.x;
            m_vSaveTextPos.y = m_vSaveBtnPos.y;
            m_vSaveTextPos.width = m_tButton.width;
            m_vSaveTextPos.height = m_tButton.height;

            m_vLoadBtnPos.x = m_rLayoutRect.x + 300.0f;
            m_vLoadBtnPos.y = m_rLayoutRect.y + 350.0f;
            m_vLoadTextPos.x = m_vLoadBtnPos.x;
            m_vLoadTextPos.y = m_vLoadBtnPos.y;
            m_vLoadTextPos.width = m_tButton.width;
            m_vLoadTextPos.height = m_tButton.height;

            m_vCancelBtnPos.x = m_rLayoutRect.x + 550.0f;
            m_vCancelBtnPos.y = m_rLayoutRect.y + 350.0f;
            m_vCancelTextPos.x = m_vCancelBtnPos.x;
            m_vCancelTextPos.y = m_vCancelBtnPos.y;
            m_vCancelTextPos.width = m_tButton.width;
            m_vCancelTextPos.height = m_tButton.height;
        }

        if (m_tButton_s == null)
        {
            m_tButton_s = Resources.Load(m_sButton_s) as Texture;
        }

        // Each style gets a base font, which ReplaceGUIStyleFont then swaps for the current
        // language. A caller-supplied style is changed in place.
        if (m_pTitleStyle != null)
        {
            m_pTitleStyle.font = CUICommon.GetFont("1_ENG_1");
            CUICommon.ReplaceGUIStyleFont(ref m_pTitleStyle, MutiLanguage.GetCurLanguage());
        } 

        if (m_pTextStyle != null)
        {
            m_pTextStyle.font = CUICommon.GetFont("1_ENG_1");
            CUICommon.ReplaceGUIStyleFont(ref m_pTextStyle, MutiLanguage.GetCurLanguage());
        }  

        if (m_pButtonStyle != null)
        {
            m_pButtonStyle.font = CUICommon.GetFont("1_ENG");
            CUICommon.ReplaceGUIStyleFont(ref m_pButtonStyle, MutiLanguage.GetCurLanguage());
        }

        if (m_pButtonStyle_s != null)
        {
            m_pButtonStyle_s.font = CUICommon.GetFont("1_ENG");
            CUICommon.ReplaceGUIStyleFont(ref m_pButtonStyle_s, MutiLanguage.GetCurLanguage());
        }

        // Resets the time reference after loading, so time spent in Resources.Load does not count
        // toward the fade-in.
        m_fLastRealTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Runs once FadeOut ends. It drops the texture references and fonts and restores the default
    /// styles, then lets Unity unload the assets nothing references. The mask texture is kept.
    /// </summary>
    private void Uninitalize()
    {
        m_tBackground = null;
        m_tButton = null;
        m_tButton_s = null;

        m_pTitleStyle.font = null;
        m_pTextStyle.font = null;
        m_pButtonStyle.font = null;
        m_pButtonStyle_s.font = null;

        m_pTitleStyle = m_pDefaultTitleStyle;
        m_pTextStyle = m_pDefaultTextStyle;

        Resources.UnloadUnusedAssets();
    } 

    void Start()
    {
        m_fLastRealTime = Time.realtimeSinceStartup;
    }	

    /// <summary>
    /// The state switch runs first and the fade timer advances afterwards. A fade that fills the
    /// timer this frame is therefore seen as finished on the next Update.
    /// </summary>
    void Update()
    {
        switch (m_state)
        {
            case State.Hide:
                {
                }
                break;
            case State.Delay:
                {
                    // Compared with a strict greater-than, so at least one Update passes after
                    // Popup even with a zero delay.
                    if( Time.realtimeSinceStartup > m_fActiveTime )
                    {
                        m_state = State.FadeIn;
                        // Resetting the timer below m_fFadeTerm is what lets the fade block at the
                        // bottom of Update run again.
                        m_fFadeTimer = 0.0f;

                        Initalize();
                    }
                }break;
            case State.FadeIn:
                {
                    if (m_fFadeTimer >= m_fFadeTerm)
                    {
                        m_state = State.Display;
                    } 
                }
                break;
            case State.Display:
                {
                }
                break;
            case State.FadeOut:
                {
                    if (m_fFadeTimer >= m_fFadeTerm)
                    {
                        m_state = State.Hide;

                        // Uninitalize runs before the callback. A callback that immediately calls
                        // Popup therefore keeps its new styles, because Uninitalize would
                        // otherwise reset them to the defaults.
                        Uninitalize();

                        if (m_fnOnInactivated != null)
                        {
                            m_fnOnInactivated(m_iResult);
                        }
                    }
                }
                break;
        }

        // Example with a 0.5 s term and 0.2 s frames: the timer goes 0.2, 0.4, then 0.6, which is
        // clamped to 0.5. During FadeIn the alpha goes 0.4, 0.8, 1.0.
        if (m_fFadeTimer < m_fFadeTerm)
        {
            m_fFadeTimer += Time.realtimeSinceStartup - m_fLastRealTime;

            if (m_fFadeTimer >= m_fFadeTerm)
            {
                m_fFadeTimer = m_fFadeTerm;
            }

            m_FadeColor.a = _FadeFactor();
        }

        // Updated every frame, even when no fade is running, so a fade started later measures from
        // the last frame and not from an old time.
        m_fLastRealTime = Time.realtimeSinceStartup;
    }
	
    void OnGUI()
    {
        // Nothing is drawn before the delay ends, which matches _IsVisible.
        if (m_state == State.Hide || m_state == State.Delay)
        {
            return;
        }

        GUI.depth = m_iGUIDepth;
        GUI.matrix = CUICommon.GUIMatrix;
        // The fade alpha goes into GUI.color, so it applies to every texture, label and button
        // drawn below.
        GUI.color = m_FadeColor;
        GUI.DrawTexture(m_rMaskRect, m_tMask); 

        GUI.DrawTexture(m_vBackgroundPos, m_tBackground);

        CUICommon.DrawLabel(m_vTitlePos, m_sTitle, m_pTitleStyle);

        if (m_bUseDynamicFont == true)
        {
            CUICommon.DrawLabelWithDynamicFont(m_vContentPos, m_sContent, m_pTextStyle);
        }
        else
        {
            CUICommon.DrawLabel(m_vContentPos, m_sContent, m_pTextStyle);
        }

        // A button appears only when its label is non-empty; passing null or "" to Popup hides it.
        if (m_sSave != null && m_sSave != string.Empty)
        {
            if (m_bSave_s == true)
            {
                CUICommon.DrawTexture(m_tButton_s, m_vSaveBtnPos);
            }
            else
            {
                CUICommon.DrawTexture(m_tButton, m_vSaveBtnPos);
            }

            // The button styles have transparent backgrounds, so the texture drawn just before
            // shows through under the label.
            if (GUI.Button(m_vSaveTextPos, m_sSave, (m_bSave_s == false) ? m_pButtonStyle : m_pButtonStyle_s))
            {
                // Clicks count only in Display, after the guard time. A click during FadeOut
                // cannot change a result that has already been chosen.
                if (Time.realtimeSinceStartup > m_fExpiredActiveTime && m_state == State.Display)
                {
                    m_state = State.FadeOut;
                    m_fFadeTimer = 0.0f;
                    m_iResult = 1;
                    PlaySound.PlayGlobalSound("ui_retune_01");
                }
            }
        }

        if (m_sLoad != null && m_sLoad != string.Empty)
        {
            if (m_bLoad_s == true)
            {
                CUICommon.DrawTexture(m_tButton_s, m_vLoadBtnPos);
            }
            else
            {
                CUICommon.DrawTexture(m_tButton, m_vLoadBtnPos);
            }

            if (GUI.Button(m_vLoadTextPos, m_sLoad, (m_bLoad_s == false) ? m_pButtonStyle : m_pButtonStyle_s))
            {
                if (Time.realtimeSinceStartup > m_fExpiredActiveTime && m_state == State.Display)
                {
                    m_state = State.FadeOut;
                    m_fFadeTimer = 0.0f;
                    m_iResult = 2;
                    PlaySound.PlayGlobalSound("ui_retune_01");
                }
            }
        }

        if (m_sCancel != null && m_sCancel != string.Empty)
        {
            if (m_bCancel_s == true)
            {
                CUICommon.DrawTexture(m_tButton_s, m_vCancelBtnPos);
            }
            else
            {
                CUICommon.DrawTexture(m_tButton, m_vCancelBtnPos);
            }

            if (GUI.Button(m_vCancelTextPos, m_sCancel, (m_bCancel_s == false) ? m_pButtonStyle : m_pButtonStyle_s))
            {
                if (Time.realtimeSinceStartup > m_fExpiredActiveTime && m_state == State.Display)
                {
                    m_state = State.FadeOut;
                    m_fFadeTimer = 0.0f;
                    m_iResult = 0;
                    PlaySound.PlayGlobalSound("ui_retune_01");
                }
            }
        }

        // An invisible full-screen button drawn after the real buttons. It catches clicks that
        // miss them, and its result is ignored.
        GUI.Button(m_rMaskRect, string.Empty, GUIStyle.none);
    }

    /// <summary>
    /// Returns 1 outside the fades, and also when the term is 0, which avoids dividing by zero. For
    /// a timer of 0.125 with a 0.5 term it returns 0.25 during FadeIn and 0.75 during FadeOut.
    /// </summary>
    private float _FadeFactor()
    {
        if ((m_state != State.FadeIn && m_state != State.FadeOut) || m_fFadeTerm == 0.0f)
        {
            return 1.0f;
        }

        float fFade = m_fFadeTimer / m_fFadeTerm;

        return (m_state == State.FadeIn) ? fFade : 1.0f - fFade;
    }

    /// <summary>
    /// Starts FadeOut from whatever state the dialog is in, with result 0. It skips the guard-time
    /// check and the sound, and the callback still fires when the fade ends.
    /// </summary>
    private void _Close()
    {
        m_state = State.FadeOut;
        m_fFadeTimer = 0.0f;
        m_iResult = 0;
    }

    /// <summary>
    /// Popup clears these flags, so this must be called after Popup to take effect.
    /// </summary>
    private void _SetButtonType(bool save, bool load, bool cancel)
    {
        m_bSave_s = save;
        m_bLoad_s = load;
        m_bCancel_s = cancel;
    }

    /// <summary>
    /// Popup resets this to false, so it also has to be called after Popup.
    /// </summary>
    private void _UseDynamicFont(bool use)
    {
        m_bUseDynamicFont = use;
    }

    /// <summary>
    /// Stores the request and always returns true. Loading and layout are left to Update. For
    /// example, at real time 10.0 with a zero delay, the dialog becomes active at 10.0 and accepts
    /// clicks after 11.0.
    /// </summary>
    private bool _Popup(string title, string text, GUIStyle titleStyle, GUIStyle textStyle, string save_btn_text, string load_btn_text, string cancel_btn_text, System.Action<int> fnCallback)
    {
        m_sTitle = title;
        m_sContent = text;

        m_sSave = save_btn_text;
        m_sLoad = load_btn_text;
        m_sCancel = cancel_btn_text;

        m_fnOnInactivated = fnCallback;
        
        m_bSave_s = false;
        m_bLoad_s = false;
        m_bCancel_s = false;

        // Null styles fall back to the shared defaults.
        m_pTitleStyle = (titleStyle == null ) ? m_pDefaultTitleStyle : titleStyle;
        m_pTextStyle = (textStyle == null) ? m_pDefaultTextStyle : textStyle;

        m_fActiveTime = Time.realtimeSinceStartup + m_fDelayTerm;

        m_fExpiredActiveTime = m_fActiveTime + m_fExpiredActiveTerm;

        m_state = State.Delay;

        m_bUseDynamicFont = false;

        m_iResult = 0;

        return true;
    }

    /// <summary>
    /// True during FadeIn, Display and FadeOut.
    /// </summary>
    private bool _IsVisible()
    {
        if (m_state == State.Hide || m_state == State.Delay)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// The static API forwards to Instance, creating the component on first use.
    /// </summary>
    public static bool Popup(string title, string text, string save_btn_text, string load_btn_text, string cancel_btn_text, System.Action<int> fnCallback)
    {
        return CUIiCloudDialog.Instance._Popup(title, text, null, null, save_btn_text, load_btn_text, cancel_btn_text, fnCallback);
    }

    public static bool Popup(string title, string text, GUIStyle titleStyle, GUIStyle textStyle, string save_btn_text, string load_btn_text, string cancel_btn_text, System.Action<int> fnCallback)
    {
        return CUIiCloudDialog.Instance._Popup(title, text, titleStyle, textStyle, save_btn_text, load_btn_text, cancel_btn_text, fnCallback);
    }

    public static bool Popup(string title, string text, TextAnchor textAnchor, string save_btn_text, string load_btn_text, string cancel_btn_text, System.Action<int> fnCallback)
    {
        CUIiCloudDialog instance = CUIiCloudDialog.Instance;

        // Copies the default text style with only its alignment changed, so each call gets its own
        // style and the default is left unchanged.
        GUIStyle style = new GUIStyle(m_pDefaultTextStyle);
        style.alignment = textAnchor;

        return CUIiCloudDialog.Instance._Popup(title, text, null, style, save_btn_text, load_btn_text, cancel_btn_text, fnCallback);
    }

    public static void Close()
    {
        CUIiCloudDialog.Instance._Close();
    }

    public static void SetButtonType(bool save, bool load, bool cancel)
    {
        CUIiCloudDialog.Instance._SetButtonType(save, load, cancel);
    }

    public static bool IsVisible()
    {
        return CUIiCloudDialog.Instance._IsVisible();
    }

    public static void UseDynamicFont(bool use)
    {
        CUIiCloudDialog.Instance._UseDynamicFont(use);
    }
}
