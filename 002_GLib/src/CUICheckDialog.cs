/*
 * Shows one modal confirmation dialog at a time through Unity's immediate-mode GUI, keeping all
 * dialog state in static fields behind a lazily created component. A Popup call stores the text,
 * styles and callbacks, then enters Delay. Update then moves the dialog through FadeIn, Display,
 * FadeOut and Hide, loading textures and computing layout when Delay ends and releasing them when
 * Hide is reached. OnGUI draws a full-screen mask, the background, texts, an optional text field
 * or picture, and the OK and Cancel buttons; an accepted click records the result and starts the
 * fade-out. The callbacks run once the dialog is hidden, either after the fade or at once through
 * CloseImmediate.
 */
using UnityEngine;
using System;

public class CUICheckDialog:MonoBehaviour
{
    // values of SetButtonPosType: 0 stacks the buttons, any other puts them side by side
    public static class ButtonPosType { public const int CENTER = 0; }
    public static class ButtonPos { public const int Both = 1; }

    #region --Interface--
    static private CUICheckDialog m_Instance;
    static private GameObject m_ObjAttached;

    /// <summary>
    /// Creates the host GameObject and component on first use. AddComponent runs Awake at once, so
    /// the default styles are set up before the caller's Popup. Unity's == treats a destroyed
    /// object as null, so a destroyed host is rebuilt here on the next access.
    /// </summary>
    static public CUICheckDialog Instance
    {
        get
        {
            if (m_Instance == null)
            {
                if (m_ObjAttached == null)
                {
                    m_ObjAttached = new GameObject("CheckDialogObj");
                }
                m_Instance = m_ObjAttached.AddComponent<CUICheckDialog>();
            }
            return m_Instance;
        }

    }


    /// <summary>
    /// Setter only, used by UseCustomBackground; OnGUI draws the texture at the layout rect's
    /// top-left. _Popup and Uninitalize clear it, so it has to be set after Popup.
    /// </summary>
    private Texture customBackground
    {
        set { m_tCustomBackground = value; }
    }
    //
    static private Rect m_vBackgroundPos;
    static private Vector2 m_vOKBtnPos;
    static private Vector2 m_vCancelBtnPos;
    static private Rect m_vTitlePos;
    static private Rect m_vContentPos;
    static private Rect m_vPicturePos;
    static private Rect m_vTextFieldPos;
    /// <summary>
    /// The OK and Cancel text rects share the origin of their button textures and take the button
    /// texture's size, so the GUI.Button hit area covers the drawn texture.
    /// </summary>
    static private Rect m_vOKTextPos;
    static private Rect m_vCancelTextPos;
    static private Rect m_vCloseBtnPos;

    /// <summary>
    /// Area given to onGuiCallback as a GUI group. Initalize rebuilds it from the content rect, 10
    /// units higher, whenever it reloads the background, so a CustomRect set before that point is
    /// lost.
    /// </summary>
    static private Rect customRect;


    #region UI Function

    /// <summary>
    /// Resizes about the current center, then shifts by value.x and value.y, which act as an offset
    /// rather than a position. Example: with width 700 and a value of width 500 and x 0, deltaXY.x
    /// is -200 and x grows by 100, so both edges move in by 100.
    /// </summary>
    public static Rect CustomRect
    {
        set
        {
            Vector2 deltaXY = new Vector2(value.width - customRect.width, value.height - customRect.height);
            customRect.x += -deltaXY.x * 0.5f + value.x;
            customRect.y += -deltaXY.y * 0.5f + value.y;
            customRect.width = value.width;
            customRect.height = value.height;
        }
    }

    #endregion UI Function

    /// <summary>
    /// Registers this component as the instance and configures the default title, text and button
    /// styles; fonts are left unset here and assigned by Initalize. Button backgrounds are
    /// transparent because the button textures are drawn separately underneath.
    /// </summary>
    private void Awake()
    {
        m_Instance = this;
        m_ObjAttached = gameObject;

        m_pDefaultTitleStyle.alignment = TextAnchor.MiddleCenter;
        m_pDefaultTitleStyle.normal.textColor = new Color(1.0f, (float)205 / 255, 0.0f, 1.0f);
        m_pDefaultTitleStyle.stretchWidth = false;
        m_pDefaultTitleStyle.stretchHeight = true;

        m_pDefaultTextStyle.alignment = TextAnchor.UpperLeft;
        m_pDefaultTextStyle.normal.textColor = Color.white;
        m_pDefaultTextStyle.stretchWidth = false;
        m_pDefaultTextStyle.stretchHeight = true;
        m_pDefaultTextStyle.wordWrap = true;
        m_pDefaultTextStyle.fontSize = (int)(30);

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
    /// Runs when Delay ends and lays everything out in the 1024 by 768 space that the mask covers.
    /// Example: an 800 by 600 background is placed at (112, 84); the layout rect then starts at
    /// (235, 244) and is 554 by 280, and the content rect starts at (285, 344).
    /// </summary>
    private void Initalize()
    {
        // The background block, including the title, content, custom and picture layout, runs only
        // while the background is unloaded, so it is skipped when a Popup replaces a dialog that
        // is still showing.
        if (m_tBackground == null)
        {
            // The assignment doubles as the test, since a Unity Object converts to false when the
            // load fails. The size is then read from Texture2DExt by resource path rather than
            // from the loaded texture.
            if (m_tBackground = Resources.Load(m_sBackground) as Texture)
            {
                int width = Texture2DExt.WidthOrg(m_sBackground);
                int height = Texture2DExt.HeightOrg(m_sBackground);
                // Integer division, so an odd leftover loses its half unit.
                m_vBackgroundPos.x = (1024 - width) / 2;
                m_vBackgroundPos.y = (768 - height) / 2;
                m_vBackgroundPos.width = width;
                m_vBackgroundPos.height = height;

                m_rLayoutRect.x = m_vBackgroundPos.x + m_vLayoutAreaPadding.x + m_vLayoutAreaOffset.x;
                m_rLayoutRect.y = m_vBackgroundPos.y + m_vLayoutAreaPadding.y + m_vLayoutAreaOffset.y;
                // Padding is taken off both sides of the width and height, while the offset only
                // moves the rect.
                m_rLayoutRect.width = width - 2 * m_vLayoutAreaPadding.x;
                m_rLayoutRect.height = height - 2 * m_vLayoutAreaPadding.y;

                m_vTitlePos.x = m_vBackgroundPos.x;
                // Title rect: 30 below the layout top, 30 high and 1024 wide, starting at the
                // background's left edge; its style centers the text inside that width.
                m_vTitlePos.y = m_rLayoutRect.y + 30;
                m_vTitlePos.width = 1024;
                m_vTitlePos.height = 30;


                m_vContentPos.x = m_rLayoutRect.x + 50;
                m_vContentPos.y = m_rLayoutRect.y + 100;
                m_vContentPos.width = 700;
                m_vContentPos.height = 300;

                customRect = new Rect(m_vContentPos);
                customRect.y -= 10;
            }
            //推广页，特殊需求图形
            if (m_tPicture)
            {
                m_vPicturePos.x = m_rLayoutRect.x;
                m_vPicturePos.y = m_rLayoutRect.y;
                m_vPicturePos.width = 779;
                m_vPicturePos.height = 450;
                if (m_tCloseBtn = Resources.Load(m_sCloseBtn) as Texture)
                {
                    m_vCloseBtnPos.x = m_rLayoutRect.x + 750;
                    m_vCloseBtnPos.y = m_rLayoutRect.y - 80;
                    m_vCloseBtnPos.width = m_tCloseBtn.width;
                    m_vCloseBtnPos.height = m_tCloseBtn.height;
                }
            }
        }
        // The mask and text-field textures are not cleared by Uninitalize, so each is loaded once
        // and kept for later dialogs.
        if (m_tMask == null)
        {
            m_tMask = (Texture)Resources.Load("Common/alpha_50", typeof(Texture));
        }
        // The button texture is reloaded on every activation. The positions come from
        // m_iButtonPosType as it stands now, so SetButtonPosType only takes effect when called
        // before Delay ends.
        if (m_tButton = Resources.Load(m_sButton) as Texture)
        {
            if (m_iButtonPosType == 0)
            {
                m_vOKBtnPos.x = m_rLayoutRect.x + 300;
                m_vOKBtnPos.y = m_rLayoutRect.y + 250;
            }
            else
            {
                m_vOKBtnPos.x = m_rLayoutRect.x + 100;
                m_vOKBtnPos.y = m_rLayoutRect.y + 350;
            }
            m_vOKTextPos.x = m_vOKBtnPos.x;
            m_vOKTextPos.y = m_vOKBtnPos.y;
            m_vOKTextPos.width = m_tButton.width;
            m_vOKTextPos.height = m_tButton.height;

            if (m_iButtonPosType == 0)
            {
                m_vCancelBtnPos.x = m_rLayoutRect.x + 300;
                m_vCancelBtnPos.y = m_rLayoutRect.y + 350;
            }
            else
            {
                m_vCancelBtnPos.x = m_rLayoutRect.x + 500;
                m_vCancelBtnPos.y = m_rLayoutRect.y + 350;
            }
            m_vCancelTextPos.x = m_vCancelBtnPos.x;
            m_vCancelTextPos.y = m_vCancelBtnPos.y;
            m_vCancelTextPos.width = m_tButton.width;
            m_vCancelTextPos.height = m_tButton.height;


        }
        if (m_tButton_s == null)
        {
            m_tButton_s = Resources.Load(m_sButton_s) as Texture;
        }
        // Fonts are assigned on every activation because Uninitalize removes them. Each style gets
        // a base font and is then passed to CUICommon.ReplaceGUIStyleFont with the current
        // language.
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


        // Because the text-field texture is kept, its rect is computed from the layout rect of the
        // first activation only.
        if (m_tTextField == null)
        {
            m_tTextField = (Texture)Resources.Load("Common/text_field", typeof(Texture));
            m_vTextFieldPos.x = m_rLayoutRect.x + 250;
            m_vTextFieldPos.y = m_rLayoutRect.y + 105;
            m_vTextFieldPos.width = 300;
            m_vTextFieldPos.height = 35;

        }

        // Taking the time after the loads keeps loading time out of the first fade step, which
        // starts from a timer of zero.
        m_fLastRealTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Drops the per-dialog textures and fonts, points the title and text styles back at the
    /// defaults, and resets onGuiCallback and CloseAfterClick. It then asks Unity to unload assets
    /// nothing references any more. The click and close callbacks are kept so _FireCallbacks can
    /// still read them. Fonts are cleared on whichever styles are current, including ones a caller
    /// passed in.
    /// </summary>
    private void Uninitalize()
    {
        m_tBackground = null;
        m_tButton = null;
        m_tButton_s = null;
        m_tCloseBtn = null;
        m_pTitleStyle.font = null;
        m_pTextStyle.font = null;
        m_pTextFieldStyle = null;
        m_pButtonStyle.font = null;
        m_pButtonStyle_s.font = null;
        m_tCustomBackground = null;
        m_tPicture = null;
        m_bCloseAfterClick = true;

        m_pTitleStyle = m_pDefaultTitleStyle;
        m_pTextStyle = m_pDefaultTextStyle;
        onGuiCallback = null;


        Resources.UnloadUnusedAssets();
    }
    #endregion


    private void Start()
    {
        m_fLastRealTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Delay and fade timing use realtimeSinceStartup, so they keep running when Time.timeScale is
    /// zero; only the exist-time countdown uses scaled deltaTime.
    /// </summary>
    private void Update()
    {
        switch (m_state)
        {
            case State.Hide:
                break;
            // With the default delay of zero, this branch fires on the first Update after Popup,
            // the last point at which SetButtonPosType still affects layout.
            case State.Delay:
                if (Time.realtimeSinceStartup > m_fActiveTime)
                {
                    m_state = State.FadeIn;
                    m_fFadeTimer = 0;
                    Initalize();
                    // Gamepad input for the game is locked while the dialog is up. It is released
                    // when FadeOut begins or on CloseImmediate.
                    CGamePadController.lockControl = true;
                }
                break;
            case State.FadeIn:
                // The timer is advanced below the switch, so Display begins the frame after the
                // fade-in completes.
                if (m_fFadeTimer >= m_fFadeTerm)
                {
                    m_state = State.Display;
                }
                break;
            case State.Display:
                break;
            case State.FadeOut:
                CGamePadController.lockControl = false;
                if (m_fFadeTimer >= m_fFadeTerm)
                {
                    // Hide is set before the callbacks run, so IsPoping already returns false
                    // inside them, and a Popup made from a callback is left in its own Delay
                    // state.
                    m_state = State.Hide;
                    Uninitalize();
                    _FireCallbacks();
                }
                break;
        }

        // Example: with a fade term of 1, a quarter second into FadeIn gives alpha 0.25, and a
        // quarter second into FadeOut gives 0.75. Once the timer is clamped to the term, this
        // block stops and the alpha keeps its last value: 1 after a fade-in, 0 after a fade-out.
        if (m_fFadeTimer < m_fFadeTerm)
        {
            m_fFadeTimer += Time.realtimeSinceStartup - m_fLastRealTime;
            if (m_fFadeTimer >= m_fFadeTerm)
                m_fFadeTimer = m_fFadeTerm;

            m_FadeColor.a = this._FadeFactor();
        }
        m_fLastRealTime = Time.realtimeSinceStartup;

        // A positive exist time counts down from Popup onward, including during Delay. An exact
        // zero is turned into -1 so that OnGUI's negative test still sees it; a value of 0 from
        // the start disables the countdown.
        if (m_fExistTime > 0)
            if ((m_fExistTime -= Time.deltaTime) == 0)
                m_fExistTime = -1;
    }

    /// <summary>
    /// Unity calls OnGUI for each GUI event, so the drawing runs several times a frame while each
    /// button still reports a click once.
    /// </summary>
    private void OnGUI()
    {
        if (m_state == State.Hide || m_state == State.Delay)
            return;

        // Lower GUI.depth values draw on top, so this near-minimum depth places the dialog above
        // OnGUI content drawn at ordinary depths.
        GUI.depth = m_iGUIDepth;
        GUI.matrix = CUICommon.GUIMatrix;

        // The fade alpha in GUI.color applies to everything drawn after it, including the
        // callback's GUI.
        GUI.color = m_FadeColor;

        GUI.DrawTexture(m_rMaskRect, m_tMask);
        GUI.DrawTexture(m_vBackgroundPos, m_tBackground);
        if (m_tCustomBackground != null)
        {
            CUICommon.DrawTexture(m_tCustomBackground, m_rLayoutRect.x, m_rLayoutRect.y);
        }
        //文本

        CUICommon.DrawLabel(m_vTitlePos, m_sTitle, m_pTitleStyle);

        // Dynamic-font drawing is skipped in the editor even when requested.
        if (m_bUseDynamicFont && !Application.isEditor)
        {
            CUICommon.DrawLabelWithDynamicFont(m_vContentPos, m_sContent, m_pTextStyle);
        }
        else
        {
            CUICommon.DrawLabel(m_vContentPos, m_sContent, m_pTextStyle);
        }
        if (m_bTextField)
        {
            if (m_pTextFieldStyle == null)
            {
                // Built lazily here because GUI.skin can only be read inside OnGUI. Uninitalize
                // drops it, so it is rebuilt for each dialog.
                m_pTextFieldStyle = new GUIStyle(GUI.skin.label);
                m_pTextFieldStyle.font = CUICommon.GetFont("0_ENG_1");
                m_pTextFieldStyle.normal.background = (Texture2D)m_tTextField;
                m_pTextFieldStyle.contentOffset = new Vector2(5, 0);
            }
            // TextField limits the edit to 20 characters, and the edit is then dropped if its
            // Encoding.Default byte count passes 20. Example: where that encoding is UTF-8, seven
            // three-byte characters make 21 bytes, so the previous text is kept.
            string str = GUI.TextField(m_vTextFieldPos, m_sTextField, 20);
            m_sTextField = System.Text.Encoding.Default.GetByteCount(str) > 20 ? (m_sTextField) : (str);

            // The label redraws the accepted text over the field with the textured style.
            GUI.Label(m_vTextFieldPos, m_sTextField, m_pTextFieldStyle);
        }
        //按扭
        if (m_tPicture)
        {
            GUI.DrawTexture(m_vPicturePos, m_tPicture);

            // A click anywhere on the picture closes it with a true result. Unlike the close
            // button, it is not held back by the Display state or the expiry time.
            if (GUI.Button(m_vPicturePos, string.Empty, m_pButtonStyle))
            {
                m_state = State.FadeOut;
                m_fFadeTimer = 0.0f;
                m_bResult = true;
                PlaySound.PlayGlobalSound("ui_retune_01");
            }

            GUI.DrawTexture(m_vCloseBtnPos, m_tCloseBtn);
            // The close button, or Start on a gamepad when CommonData.UseJoystick is set, closes
            // with false once the dialog is in Display and past the expiry time.
            if (GUI.Button(m_vCloseBtnPos, string.Empty, m_pButtonStyle) || (CommonData.UseJoystick && CGamePadController.CheckKeyMapPress(CGamePadController.EKeyMap.EBUTTON_START, true)))
            {
                if ((Time.realtimeSinceStartup > m_fExpiredActiveTime) && m_state == State.Display)
                {
                    m_state = State.FadeOut;
                    m_fFadeTimer = 0.0f;
                    m_bResult = false;
                    PlaySound.PlayGlobalSound("ui_retune_01");
                }
            }
        }
        
        // A null or empty label hides the OK button entirely.
        if (m_sOK != null && m_sOK != string.Empty)
        {
            if (m_bOK_s)
            {
                CUICommon.DrawTexture(m_tButton_s, m_vOKBtnPos);
            }
            else
            {
                CUICommon.DrawTexture(m_tButton, m_vOKBtnPos);
            }
            if (GUI.Button(m_vOKTextPos, m_sOK, m_bOK_s ? m_pButtonStyle_s : m_pButtonStyle))
            {
                // Clicks are ignored until the expiry time. Example: a Popup at 10 s with the
                // default terms becomes active at 10 s, finishes fading in near 11 s and accepts
                // clicks only after 12 s.
                if (Time.realtimeSinceStartup > m_fExpiredActiveTime && m_state == State.Display)
                {
                    if (m_bCloseAfterClick)
                    {
                        m_state = State.FadeOut;
                        m_fFadeTimer = 0.0f;
                        m_bResult = true;
                        PlaySound.PlayGlobalSound("ui_retune_01");
                    }
                    else
                    {
                        // With CloseAfterClick off, the dialog stays up and the click callback
                        // fires on every accepted click; it fires once more through _FireCallbacks
                        // when the dialog finally closes.
                        m_bResult = true;
                        PlaySound.PlayGlobalSound("ui_retune_01");
                        if (m_fnOnInactivated != null)
                            m_fnOnInactivated(m_bResult);
                    }
                }
            }
        }

        if (m_sCancel != null && m_sCancel != string.Empty)
        {
            if (m_bCancel_s)
            {
                CUICommon.DrawTexture(m_tButton_s, m_vCancelBtnPos);
            }
            else
            {
                CUICommon.DrawTexture(m_tButton, m_vCancelBtnPos);
            }

            // This branch also handles the exist-time timeout, which closes the dialog regardless
            // of state or expiry time. A Cancel label must be present for the timeout to act.
            if (m_fExistTime < 0
                || ((GUI.Button(m_vCancelTextPos, m_sCancel, m_bCancel_s ? m_pButtonStyle_s : m_pButtonStyle) || (CommonData.UseJoystick && CGamePadController.CheckKeyMapPress(CGamePadController.EKeyMap.EBUTTON_START, true)))
                    && (Time.realtimeSinceStartup > m_fExpiredActiveTime) && m_state == State.Display))
            {
                // Zero keeps the timeout from firing again on the next OnGUI call.
                m_fExistTime = 0;
                m_state = State.FadeOut;
                m_fFadeTimer = 0.0f;
                m_bResult = false;
                PlaySound.PlayGlobalSound("ui_retune_01");
            }
        }
        if (onGuiCallback != null)
        {
            // BeginGroup makes coordinates inside onGuiCallback relative to customRect's top-left
            // and clips drawing to it.
            GUI.BeginGroup(customRect);
            onGuiCallback();
            GUI.EndGroup();
        }

        // A full-screen empty button is drawn after the real buttons and the callback's GUI so
        // clicks cannot reach the GUI underneath.
        GUI.Button(m_rMaskRect, string.Empty, GUIStyle.none);
    }

    /// <summary>
    /// Returns 1 outside the fades and when the fade term is zero, which also keeps the division
    /// below from dividing by zero.
    /// </summary>
    private float _FadeFactor()
    {
        if ((m_state != State.FadeIn && m_state != State.FadeOut) || m_fFadeTerm == 0)
            return 1.0f;

        float a = m_fFadeTimer / m_fFadeTerm;
        return m_state == State.FadeIn ? a : (1.0f - a);
    }

    /// <summary>
    /// Starts the normal fade-out with a true result from any state but Hide. It ignores the expiry
    /// time, and the gamepad lock is released by Update once FadeOut runs.
    /// </summary>
    private void _Close()
    {
        if (m_state != State.Hide)
        {
            m_state = State.FadeOut;
            m_fFadeTimer = 0;
            m_bResult = true;
        }
    }

    /// <summary>
    /// Skips the fade: it hides at once with a true result, releases the gamepad lock itself and
    /// fires the callbacks before returning.
    /// </summary>
    private void _CloseImmediate()
    {
        if (m_state != State.Hide)
        {
            m_fFadeTimer = m_fFadeTerm;
            m_bResult = true;
            m_state = State.Hide;
            CGamePadController.lockControl = false;
            Uninitalize();
            _FireCallbacks();
        }

    }

    /// <summary>
    /// The click callback fires before the close callback, and both fire after the statics are
    /// reset. Both are read first, so a callback that pops the next dialog keeps that dialog's own.
    /// </summary>
    private void _FireCallbacks()
    {
        System.Action<bool> fnInactivated = m_fnOnInactivated;
        System.Action<bool> fnClosed = m_fnOnClosed;
        bool bResult = m_bResult;
        if (fnInactivated != null)
            fnInactivated(bResult);
        if (fnClosed != null)
            fnClosed(bResult);
    }

    /// <summary>
    /// 使用动态字体
    /// </summary>
    private void _UseDynamicFont(bool use)
    {
        m_bUseDynamicFont = use;
    }

    /// <summary>
    /// The value is read only when Initalize runs as Delay ends, and _Popup resets it to 0, so this
    /// has to be called after Popup and before the next Update.
    /// </summary>
    private void _SetButtonPosType(int type)
    {
        m_iButtonPosType = type;
    }

    /// <summary>
    /// Each flag picks the m_tButton_s texture and m_pButtonStyle_s for that button; _Popup clears
    /// both.
    /// </summary>
    private void _SetButtonType(bool ok, bool cancel)
    {
        m_bOK_s = ok;
        m_bCancel_s = cancel;
    }

    /// <summary>
    /// Replaces every field of any dialog already queued or showing without firing its callbacks,
    /// and always returns true. The dialog becomes active after m_fDelayTerm and accepts clicks
    /// m_fExpiredActiveTerm seconds after that.
    /// </summary>
    private bool _Popup(string title, string text, GUIStyle titleStyle, GUIStyle textStyle, string ok_btn_text, string cancel_btn_text, bool text_field, System.Action<bool> fnCallback, System.Action<bool> fnCloseCallback, float exist_time)
    {
        m_sTitle = title;
        m_sContent = text;
        m_sOK = ok_btn_text;
        m_sCancel = cancel_btn_text;
        m_sTextField = string.Empty;
        m_fnOnInactivated = fnCallback;
        m_fnOnClosed = fnCloseCallback;
        m_bOK_s = false;
        m_bCancel_s = false;

        m_pTitleStyle = titleStyle == null ? m_pDefaultTitleStyle : titleStyle;
        m_pTextStyle = textStyle == null ? m_pDefaultTextStyle : textStyle;
        m_bTextField = text_field;
        m_fExistTime = exist_time;


        m_fActiveTime = Time.realtimeSinceStartup + m_fDelayTerm;
        m_fExpiredActiveTime = m_fActiveTime + m_fExpiredActiveTerm;
        m_state = State.Delay;

        m_bResult = false;
        m_bUseDynamicFont = false;
        m_iButtonPosType = 0;

        m_tCustomBackground = null;

        m_bCloseAfterClick = true;

        onGuiCallback = null;

        return true;
    }

    /// <summary>
    /// 推广页popup特殊需求
    /// </summary>
    private bool _Popup(Texture pic, System.Action<bool> fnCallback, System.Action<bool> fnCloseCallback)
    {
        // Sets no OK or Cancel label, so those buttons are not drawn and the picture and its close
        // button decide the result.
        m_sTitle = null;
        m_sContent = string.Empty;
        m_tPicture = pic;
        m_sOK = null;
        m_sCancel = null;
        m_sTextField = string.Empty;
        m_fnOnInactivated = fnCallback;
        m_fnOnClosed = fnCloseCallback;
        m_bOK_s = false;
        m_bCancel_s = false;
        m_pTitleStyle = m_pDefaultTitleStyle;
        m_pTextStyle = m_pDefaultTextStyle;
        m_bTextField = false;


        m_fActiveTime = Time.realtimeSinceStartup + m_fDelayTerm;
        m_fExpiredActiveTime = m_fActiveTime + m_fExpiredActiveTerm;
        m_state = State.Delay;

        m_bResult = false;
        m_bUseDynamicFont = false;
        m_iButtonPosType = 0;

        m_tCustomBackground = null;

        m_bCloseAfterClick = true;

        onGuiCallback = null;
        return true;
    }

    /// <summary>
    /// True during FadeIn, Display and FadeOut.
    /// </summary>
    private bool _IsVisible()
    {
        if (m_state == State.Hide || m_state == State.Delay)
            return false;

        return true;
    }

    /// <summary>
    /// Unlike IsVisible, also true during Delay, from Popup until the dialog is hidden.
    /// </summary>
    private bool _IsPoping()
    {
        if (m_state == State.Hide)
            return false;

        return true;
    }

    private string _GetTextFieldString()
    {
        return m_sTextField;
    }

    //state
    private enum State
    {
        /// <summary>
        /// Lifecycle order after Popup; Close jumps to FadeOut and CloseImmediate goes straight to
        /// Hide.
        /// </summary>
        Hide,
        Delay,
        FadeIn,
        Display,
        FadeOut,
    }
    #region 
    static private int m_iGUIDepth = -2147483642;
    static private State m_state = State.Hide;
    static private bool m_bUseDynamicFont = false;
    static private int m_iButtonPosType = 0;
    #endregion

    //style
    static private GUIStyle m_pDefaultTitleStyle = new GUIStyle();
    static private GUIStyle m_pDefaultTextStyle = new GUIStyle();
    /// <summary>
    /// The current styles start as the defaults and are pointed back at them by Uninitalize, and by
    /// _Popup when no style is passed.
    /// </summary>
    static private GUIStyle m_pTitleStyle = m_pDefaultTitleStyle;
    static private GUIStyle m_pTextStyle = m_pDefaultTextStyle;
    static private GUIStyle m_pTextFieldStyle = null;
    static private GUIStyle m_pButtonStyle = new GUIStyle();
    static private GUIStyle m_pButtonStyle_s = new GUIStyle();

    static private Texture m_tBackground = null;
    static private Texture m_tCustomBackground = null;
    static private Texture m_tMask = null;
    static private Texture m_tButton = null;
    static private Texture m_tButton_s = null;
    static private Texture m_tCloseBtn = null;
    static private Texture m_tTextField = null;
    static private Texture m_tPicture = null;

    //text
    static private string m_sTitle = string.Empty;
    static private string m_sContent = string.Empty;
    static private string m_sOK = string.Empty;
    static private string m_sCancel = string.Empty;
    static private string m_sTextField = string.Empty;
    static private bool m_bTextField = false;
    static private bool m_bOK_s = false;
    static private bool m_bCancel_s = false;

    //position
    static private Rect m_rMaskRect = new Rect(0.0f, 0, 1024, 768);
    /// <summary>
    /// Stays full-screen until Initalize first loads the background.
    /// </summary>
    static private Rect m_rLayoutRect = new Rect(0.0f, 0, 1024, 768);
    /// <summary>
    /// Inset of the layout rect from the background on each side.
    /// </summary>
    static private Vector2 m_vLayoutAreaPadding = new Vector2(123.0f, 160.0f);
    static private Vector2 m_vLayoutAreaOffset = new Vector2(0.0f, 0.0f);

    //图片资源
    static private string m_sBackground = "Common/k14_p2";
    static private string m_sButton = "Common/k14_p5";
    static private string m_sButton_s = "Common/k14_p6";
    static private string m_sCloseBtn = "Common/AK_LOGO_0226_P6";

    //动画CUICheckDialog
    static float m_fDefaultDelayTerm = 0.0f;
    static private float m_fDelayTerm = m_fDefaultDelayTerm;
    static private float m_fActiveTime = 0.0f;
    /// <summary>
    /// Seconds after activation during which button clicks are ignored.
    /// </summary>
    static private float m_fExpiredActiveTerm = 2.0f; 
    static private float m_fExpiredActiveTime = 0.0f; 
    static private float m_fFadeTerm = 1.0f;
    /// <summary>
    /// Starting full means no fade step runs before the first Popup.
    /// </summary>
    static private float m_fFadeTimer = m_fFadeTerm;
    //display
    static private float m_fLastRealTime = 0;
    /// <summary>
    /// Positive values count down seconds until an automatic Cancel; 0 disables it.
    /// </summary>
    static private float m_fExistTime = 0;

    static private Color m_FadeColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    static private System.Action<bool> m_fnOnInactivated = null;//当框框按钮按下激活去掉回调
    static private System.Action<bool> m_fnOnClosed = null; //当框框消失后回调
    static private bool m_bCloseAfterClick = true;// 点击后是否自动关闭
    /// <summary>
    /// True for OK, a picture click, Close and CloseImmediate; false for Cancel, the close button
    /// and the timeout.
    /// </summary>
    static private bool m_bResult = false;

    #region Interface

    /// <summary>
    /// An exist_time of 0 leaves the dialog up until a button is used. A positive value closes it
    /// as Cancel after that many seconds, if a Cancel label is given.
    /// </summary>
    static public bool Popup(string title, string text, string ok_btn_text, string cancel_btn_text, System.Action<bool> fnCallback, System.Action<bool> fnCloseCallback = null, float exist_time = 0)
    {
        return Instance._Popup(title, text, null, null, ok_btn_text, cancel_btn_text, false, fnCallback, fnCloseCallback, exist_time);

    }

    static public bool Popup(string title, string text, GUIStyle titleStyle, GUIStyle textStyle,
            string ok_btn_text, string cancel_btn_text, System.Action<bool> fnCallback, System.Action<bool> fnCloseCallback = null, float exist_time = 0)
    {
        return Instance._Popup(title, text, titleStyle, textStyle, ok_btn_text, cancel_btn_text, false, fnCallback, fnCloseCallback, exist_time);

    }

    static public bool Popup(string title, string text, TextAnchor textAnchor,
            string ok_btn_text, string cancel_btn_text, System.Action<bool> fnCallback, System.Action<bool> fnCloseCallback = null, float exist_time = 0)
    {
        CUICheckDialog dlg = Instance;
        // Copies the default text style so changing the alignment does not alter the shared
        // default.
        GUIStyle style = new GUIStyle(m_pDefaultTextStyle);
        style.alignment = textAnchor;




        return Instance._Popup(title, text, null, style, ok_btn_text, cancel_btn_text, false, fnCallback, fnCloseCallback, exist_time);

    }      

    /// <summary>
    /// text_field adds an input box whose text GetTextFeildString returns.
    /// </summary>
    static public bool Popup(string title, string text, string ok_btn_text, string cancel_btn_text, bool text_field, System.Action<bool> fnCallback, System.Action<bool> fnCloseCallback = null, float exist_time = 0)
    {
        return Instance._Popup(title, text, null, null, ok_btn_text, cancel_btn_text, text_field, fnCallback, fnCloseCallback, exist_time);
    }


    /// <summary>
    /// 推广页popup特殊需求界面
    /// </summary>
    static public bool Popup(Texture pic, System.Action<bool> fnCallback, System.Action<bool> fnCloseCallback)
    {
        return Instance._Popup(pic, fnCallback, fnCloseCallback);
    }

    static public void Close()
    {
        Instance._Close();
    }

    static public void CloseImmediate()
    {
        Instance._CloseImmediate();
    }
    /// <summary>
    /// Drawn inside customRect on each OnGUI call. _Popup and Uninitalize clear it, so assign it
    /// after Popup.
    /// </summary>
    public static System.Action onGuiCallback;
    #region UI Function

    static public void UseCustomBackground(Texture tTexture)
    {
        Instance.customBackground = tTexture;
    }

    static public void UseCustomBackground(string sTexture)
    {
        // Loads by resource path; a failed load leaves no custom background.
        Instance.customBackground = Resources.Load(sTexture) as Texture;
    }

    /// <summary>
    /// 可能使用动态字体，使用此接口
    /// </summary>
    /// <param name="use">是否打开动态字体生成</param>
    static public void UseDynamicFont(bool use)
    {
        Instance._UseDynamicFont(use);
    }

    static public void SetButtonPosType(int type)
    {
        Instance._SetButtonPosType(type);
    }

    static public void SetButtonType(bool ok, bool cancel)
    {
        Instance._SetButtonType(ok, cancel);
    }
    #endregion

    #endregion


    static public bool IsVisible()
    {
        return Instance._IsVisible();
    }

    static public bool IsPoping()
    {
        return Instance._IsPoping();
    }
    static public string GetTextFeildString()
    {
        return Instance._GetTextFieldString();
    }


    /// <summary>
    /// Reset to true by each Popup and by Uninitalize, so set it after Popup.
    /// </summary>
    static public bool CloseAfterClick
    {
        get { return m_bCloseAfterClick; }
        set { m_bCloseAfterClick = value; }
    }
}
