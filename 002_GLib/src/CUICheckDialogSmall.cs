/*
 * Shows a modal confirmation dialog through Unity's immediate-mode GUI, with a title, a body text,
 * up to two buttons and an optional text field. A caller starts it with one of the static Popup
 * overloads, which store the texts and a callback in static fields and set the state to Delay.
 * Update then moves the state through Delay, FadeIn, Display and FadeOut, loading textures and
 * fonts when the dialog appears and releasing them when it hides. OnGUI draws the dialog and turns
 * button clicks into FadeOut, after which Update passes the true/false result to the callback. All
 * state is static and shared through one lazily created component.
 */
using UnityEngine;
using System;

public class CUICheckDialogSmall : MonoBehaviour
{
	/// <summary>
	/// Screen rectangles that Initalize fills from the loaded textures and the layout area, and
	/// OnGUI reads when drawing.
	/// </summary>
	static Rect m_vBackgroundPos;
	static Vector2 m_vOKBtnPos;
	static Vector2 m_vCancelBtnPos;
	static Rect m_vTitlePos;
	static Rect m_vContentPos;
	static Rect m_vTextFieldPos;
	static Rect m_vOKTextPos;
	static Rect m_vCancelTextPos;

	/// <summary>
	/// Creates a GameObject and adds the component on first use; Awake runs inside AddComponent, so
	/// it already stores this instance and object before the assignment here.
	/// </summary>
	public static CUICheckDialogSmall Instance
	{
		get
		{
			if (m_Instance == null)
			{
				if (m_ObjAttached == null)
				{
					m_ObjAttached = new GameObject("CheckDialogSmallObj");
				}

				m_Instance = m_ObjAttached.AddComponent<CUICheckDialogSmall>();
			}
			return m_Instance;
		}
	}

	static CUICheckDialogSmall m_Instance = null;
	static GameObject m_ObjAttached = null;

	/// <summary>
	/// A very low GUI depth, which in Unity's GUI ordering places the dialog above GUI drawn at
	/// higher depths.
	/// </summary>
	static int m_iGUIDepth = int.MinValue + 6;

	enum State
	{
		Hide,
		Delay,
		FadeIn,
		Display,
		FadeOut
	};
	static State m_state = State.Hide;

	static bool m_bUseDynamicFont = false;

	/// <summary>
	/// Default styles are set up here; they are static, so later instances simply set the same
	/// values again.
	/// </summary>
	void Awake()
	{
		m_Instance = this;
		m_ObjAttached = gameObject;

		m_pDefaultTitleStyle.alignment = TextAnchor.MiddleCenter;
		m_pDefaultTitleStyle.normal.textColor = new Color(255f / 255f, 205f / 255f, 0f / 255f, 1.0f);
		m_pDefaultTitleStyle.stretchWidth = false;
		m_pDefaultTitleStyle.stretchHeight = true;
		m_pDefaultTextStyle.alignment = TextAnchor.UpperCenter;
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
	}

    /// <summary>
    /// Runs when Delay ends, so textures load only as the dialog is about to show; Uninitalize
    /// clears the background and button so they are loaded again for each popup.
    /// </summary>
    void Initalize()
    {
	    if (m_tBackground == null)
	    {
	        m_tBackground = Resources.Load(m_sBackground) as Texture;
	        if (m_tBackground)
	        {
				int width = Texture2DExt.WidthOrg(m_sBackground);
				int height = Texture2DExt.HeightOrg(m_sBackground);
	            // Centers the background in the 1024x768 area; a 600x400 texture gives x =
	            // (1024-600)/2 = 212 and y = (768-400)/2 = 184.
	            m_vBackgroundPos.x = (1024 - width) / 2;
	            m_vBackgroundPos.y = (768 - height) / 2;
	            m_vBackgroundPos.width = width;
	            m_vBackgroundPos.height = height;

				// With that background the layout rect starts at (212+123, 184+160) = (335, 344)
				// and is 600-246 = 354 wide and 400-320 = 80 high.
				m_rLayoutRect.x = m_vBackgroundPos.x + m_vLayoutAreaPadding.x + m_vLayoutAreaOffset.x;
				m_rLayoutRect.y = m_vBackgroundPos.y + m_vLayoutAreaPadding.y + m_vLayoutAreaOffset.y;
				m_rLayoutRect.width = width - m_vLayoutAreaPadding.x * 2;
				m_rLayoutRect.height = height - m_vLayoutAreaPadding.y * 2;

				m_vTitlePos.x = m_vBackgroundPos.x;
				m_vTitlePos.y = m_rLayoutRect.y + 50;
				m_vTitlePos.width = 1024;
				m_vTitlePos.height = 30;

				m_vContentPos.x = m_rLayoutRect.x + 120;
				m_vContentPos.y = m_rLayoutRect.y + 120;
				m_vContentPos.width = 512;
				m_vContentPos.height = 300;
			}
	    }
	    
		if (m_tMask == null)
		{
			m_tMask = (Texture)Resources.Load("Common/alpha_50", typeof(Texture));
		}

		m_tButton = Resources.Load(m_sButton) as Texture;
		if (m_tButton)
		{
			m_vOKBtnPos.x = m_rLayoutRect.x + 150;
			m_vOKBtnPos.y = m_rLayoutRect.y + 300;
			m_vOKTextPos.x = m_vOKBtnPos.x;
			m_vOKTextPos.y = m_vOKBtnPos.y;
			m_vOKTextPos.width = m_tButton.width;
			m_vOKTextPos.height = m_tButton.height;

			m_vCancelBtnPos.x = m_rLayoutRect.x + 450;
			m_vCancelBtnPos.y = m_rLayoutRect.y + 300;
			m_vCancelTextPos.x = m_vCancelBtnPos.x;
			m_vCancelTextPos.y = m_vCancelBtnPos.y;
			m_vCancelTextPos.width = m_tButton.width;
			m_vCancelTextPos.height = m_tButton.height;

			// Both buttons sit at 150 and 450 from the layout left; when only one of the two texts
			// is non-empty, that button moves to 300.
			if ((m_sOK != null) && (m_sOK != string.Empty))
			{
				if ((m_sCancel == null) || (m_sCancel == string.Empty))
				{
					m_vOKBtnPos.x = m_rLayoutRect.x + 300;
					m_vOKTextPos.x = m_vOKBtnPos.x;
				}
			}
			else if ((m_sCancel != null) && (m_sCancel != string.Empty))
			{
				if ((m_sOK == null) || (m_sOK == string.Empty))
				{
					m_vCancelBtnPos.x = m_rLayoutRect.x + 300;
					m_vCancelTextPos.x = m_vCancelBtnPos.x;
				}
			}
		}

		// Fonts are set on whatever styles are current, which may be styles a caller passed to
		// Popup.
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

		// The text field texture is never cleared, so its rectangle is computed only on the first
		// load.
		if (m_tTextField == null)
		{
			m_tTextField = (Texture)Resources.Load("Common/text_field", typeof(Texture));
			m_vTextFieldPos.x = m_rLayoutRect.x + 250;
			m_vTextFieldPos.y = m_rLayoutRect.y + 105;
			m_vTextFieldPos.width = 300;
			m_vTextFieldPos.height = 35;
		}

		// Resets the fade clock so time spent loading assets is not added to the fade-in.
		m_fLastRealTime = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Clearing fonts also touches any style the caller passed in, since the current style fields
	/// point at it; the defaults are restored afterwards.
	/// </summary>
	void Uninitalize()
	{
		m_tBackground = null;
		m_tButton = null;
		m_pTitleStyle.font = null;
		m_pTextStyle.font = null;
		m_pTextFieldStyle = null;
		m_pButtonStyle.font = null;

		m_pTitleStyle = m_pDefaultTitleStyle;
		m_pTextStyle = m_pDefaultTextStyle;

		Resources.UnloadUnusedAssets();
	}

	void Start()
    {
		m_fLastRealTime = Time.realtimeSinceStartup;
    }

	/// <summary>
	/// Advances the state machine, then advances the fade timer using real time, so the dialog
	/// keeps fading even when game time is scaled.
	/// </summary>
	void Update()
	{
		switch(m_state)
		{
			case State.Hide:
				break;

			// The state switches one frame after the active time passes; gamepad control stays
			// locked until FadeOut.
			case State.Delay:
				if (Time.realtimeSinceStartup > m_fActiveTime)
				{
					m_state = State.FadeIn;
					m_fFadeTimer = 0.0f;

					Initalize();
					CGamePadController.lockControl = true;
					
				}
				break;

			case State.FadeIn:
				if (m_fFadeTimer >= m_fFadeTerm)
				{
					m_state = State.Display;
				}
				break;

			case State.Display:
				break;

			case State.FadeOut:
				// Runs every frame of the fade-out, not just once.
				CGamePadController.lockControl = false;
				if (m_fFadeTimer >= m_fFadeTerm)
				{
					// The state becomes Hide before the callback runs, so a callback that opens a
					// new popup sets Delay and is not overwritten here.
					m_state = State.Hide;
					Uninitalize();

					if (m_fnOnInactivated != null)
					{
						m_fnOnInactivated(m_bResult);
					}
				}
				break;
		}

		// The timer clamps at m_fFadeTerm, so once a fade finishes this block stops and alpha
		// keeps its last value until a new fade resets the timer.
		if (m_fFadeTimer < m_fFadeTerm)
		{
			m_fFadeTimer += Time.realtimeSinceStartup - m_fLastRealTime;
			if (m_fFadeTimer >= m_fFadeTerm)
			{
				m_fFadeTimer = m_fFadeTerm;
			}

			m_FadeColor.a = _FadeFactor();
		}

		m_fLastRealTime = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Nothing is drawn while hidden or waiting out the delay, which matches what IsVisible
	/// reports.
	/// </summary>
	void OnGUI()
	{
		if (m_state == State.Hide || m_state == State.Delay)
			return;

		GUI.depth = m_iGUIDepth;
		GUI.matrix = CUICommon.GUIMatrix;
		GUI.color = m_FadeColor;

		// The mask covers the whole 1024x768 area behind the dialog.
		GUI.DrawTexture(m_rMaskRect, m_tMask);
		GUI.DrawTexture(m_vBackgroundPos, m_tBackground);
		CUICommon.DrawLabel(m_vTitlePos, m_sTitle, m_pTitleStyle);

		if (m_bUseDynamicFont)
		{
			CUICommon.DrawLabelWithDynamicFont(m_vContentPos, m_sContent, m_pTextStyle);
		}
		else
		{
			CUICommon.DrawLabel(m_vContentPos, m_sContent, m_pTextStyle);
		}

		// The style is built lazily here because GUI.skin is only available inside OnGUI.
		if (m_bTextField)
		{
			if (m_pTextFieldStyle == null)
			{
				m_pTextFieldStyle = new GUIStyle(GUI.skin.label);
				m_pTextFieldStyle.font = CUICommon.GetFont("0_ENG_1");
				m_pTextFieldStyle.normal.background = (Texture2D)m_tTextField;
				m_pTextFieldStyle.contentOffset = new Vector2(5, 0);
			}

			// The text field takes input with at most 16 characters, and the label drawn over the
			// same rectangle gives it the custom look.
			m_sTextField = GUI.TextField(m_vTextFieldPos, m_sTextField, 16);
			GUI.Label(m_vTextFieldPos, m_sTextField, m_pTextFieldStyle);
		}

		// A click counts only after the expiry time and in Display, so clicks during the fade-in
		// or the first half second are ignored.
		if ((m_sOK != null) && (m_sOK != String.Empty))
		{
			CUICommon.DrawTexture(m_tButton, m_vOKBtnPos);
			if (GUI.Button(m_vOKTextPos, m_sOK, m_pButtonStyle) &&
				Time.realtimeSinceStartup > m_fExpiredActiveTime &&
				m_state == State.Display)
			{
				m_state = State.FadeOut;
				m_fFadeTimer = 0.0f;
				m_bResult = true;

				PlaySound.PlayGlobalSound("ui_retune_01");
			}
		}

		if ((m_sCancel != null) && (m_sCancel != String.Empty))
		{
			CUICommon.DrawTexture(m_tButton, m_vCancelBtnPos);

			// The gamepad start button acts like Cancel, but only when this dialog has a cancel
			// text.
			if (GUI.Button(m_vCancelTextPos, m_sCancel, m_pButtonStyle) ||
				(CommonData.UseJoystick && CGamePadController.CheckKeyMapPress(CGamePadController.EKeyMap.EBUTTON_START, true)))
			{
				if (Time.realtimeSinceStartup > m_fExpiredActiveTime &&
					m_state == State.Display)
				{
					m_state = State.FadeOut;
					m_fFadeTimer = 0.0f;
					m_bResult = false;

					PlaySound.PlayGlobalSound("ui_retune_01");
				}
			}
		}

		// An invisible button over the whole mask takes clicks that miss the dialog's own buttons,
		// so they do not reach GUI drawn beneath it.
		GUI.Button(m_rMaskRect, string.Empty, GUIStyle.none);
	}

	/// <summary>
	/// Alpha during a fade is timer/term; with term 0.3 and timer 0.15 it is 0.5, rising in FadeIn
	/// and falling in FadeOut; other states or a zero term give 1.
	/// </summary>
	float _FadeFactor()
	{
		if ((m_state != State.FadeIn && m_state != State.FadeOut) || (m_fFadeTerm == 0.0f))
		{
			return 1.0f;
		}

		float factor = m_fFadeTimer / m_fFadeTerm;
		return m_state == State.FadeIn ? factor : (1.0f - factor);
	}

	/// <summary>
	/// Closing from code reports true to the callback, the same as pressing OK.
	/// </summary>
	void _Close()
	{
		m_state = State.FadeOut;
		m_fFadeTimer = 0.0f;
		m_bResult = true;
	}

	void _UseDynamicFont(bool use)
	{
		m_bUseDynamicFont = use;
	}

	/// <summary>
	/// Only stores settings and starts the delay; assets load later in Update, and a call while a
	/// dialog is showing replaces its texts and callback.
	/// </summary>
	bool _Popup(string title, string text, GUIStyle titleStyle, GUIStyle textStyle, string ok_btn_text, string cancel_btn_text, bool text_field, Action<bool> fnCallback)
	{
		m_sTitle = title;
		m_sContent = text;
		m_sOK = ok_btn_text;
		m_sCancel = cancel_btn_text;
		m_sTextField = string.Empty;
		m_fnOnInactivated = fnCallback;

		m_pTitleStyle = titleStyle == null ? m_pDefaultTitleStyle : titleStyle;
		m_pTextStyle = textStyle == null ? m_pDefaultTextStyle : textStyle;

		m_bTextField = text_field;

		// With delay 0 and a call at t=10, the dialog activates after 10 and buttons respond only
		// after 10.5.
		m_fActiveTime = Time.realtimeSinceStartup + m_fDelayTerm;
		m_fExpiredActiveTime = m_fActiveTime + m_fExpiredActiveTerm;

		m_state = State.Delay;

		m_bResult = false;

		m_bUseDynamicFont = false;

		return true;
	}

	/// <summary>
	/// True from fade-in through fade-out.
	/// </summary>
	bool _IsVisible()
	{
		if (m_state == State.Hide || m_state == State.Delay)
			return false;

		return true;
	}

	/// <summary>
	/// Unlike IsVisible, this is also true during the delay before the dialog appears.
	/// </summary>
	bool _IsPoping()
	{
		if (m_state == State.Hide)
			return false;

		return true;
	}

	string _GetTextFieldString()
	{
		return m_sTextField;
	}

	static GUIStyle m_pDefaultTitleStyle = new GUIStyle();
	static GUIStyle m_pDefaultTextStyle = new GUIStyle();
	static GUIStyle m_pTitleStyle = m_pDefaultTitleStyle;
	static GUIStyle m_pTextStyle = m_pDefaultTextStyle;
	static GUIStyle m_pTextFieldStyle = null;
	static GUIStyle m_pButtonStyle = new GUIStyle();
	static Texture m_tBackground = null;
	static Texture m_tMask = null;
	static Texture m_tButton = null;
	static Texture m_tTextField = null;
	static string m_sTitle = string.Empty;
	static string m_sContent = string.Empty;
	static string m_sOK = string.Empty;
	static string m_sCancel = string.Empty;
	static string m_sTextField = string.Empty;
	static bool m_bTextField = false;
	static Rect m_rMaskRect = new Rect(0, 0, 1024, 768);
	static Rect m_rLayoutRect = new Rect(0, 0, 1024, 768);
	static Vector2 m_vLayoutAreaPadding = new Vector2(123, 160);	// 佈局区域从背景内侧偏移padding(-1)的区域
	static Vector2 m_vLayoutAreaOffset = new Vector2(0, 0);		// 佈局区域再偏移offset的区域

	static string m_sBackground = "Common/k14_p2_1";
	static string m_sButton = "Common/k14_p5";

	static float m_fDefaultDelayTerm = 0.0f;
	static float m_fDelayTerm = m_fDefaultDelayTerm;
	static float m_fActiveTime = 0.0f;

	/// <summary>
	/// Seconds after activation during which button clicks are ignored.
	/// </summary>
	static float m_fExpiredActiveTerm = 0.5f;
	static float m_fExpiredActiveTime = 0.0f;

	/// <summary>
	/// Fade length in seconds; the timer starts equal to it so no fade runs before the first popup.
	/// </summary>
	static float m_fFadeTerm = 0.3f;
	static float m_fFadeTimer = m_fFadeTerm;
	static float m_fLastRealTime = 0.0f;
	static Color m_FadeColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

	static Action<bool> m_fnOnInactivated = null;
	static bool m_bResult = false;

	/// <summary>
	/// Uses the default styles and no text field.
	/// </summary>
	public static bool Popup(string title, string text, string ok_btn_text, string cancel_btn_text, Action<bool> fnCallback)
	{
		return Instance._Popup(title, text, null, null, ok_btn_text, cancel_btn_text, false, fnCallback);
	}

	public static bool Popup(string title, string text, GUIStyle titleStyle, GUIStyle textStyle, string ok_btn_text, string cancel_btn_text, Action<bool> fnCallback)
	{
		return Instance._Popup(title, text, titleStyle, textStyle, ok_btn_text, cancel_btn_text, false, fnCallback);
	}

	/// <summary>
	/// Copies the default text style so changing its alignment does not affect other popups.
	/// </summary>
	public static bool Popup(string title, string text, TextAnchor textAnchor, string ok_btn_text, string cancel_btn_text, Action<bool> fnCallback)
	{
		CUICheckDialogSmall dialog = Instance;
		GUIStyle textStyle = new GUIStyle(m_pDefaultTextStyle);
		textStyle.alignment = textAnchor;
		return Instance._Popup(title, text, null, textStyle, ok_btn_text, cancel_btn_text, false, fnCallback);
	}

	public static bool Popup(string title, string text, string ok_btn_text, string cancel_btn_text, bool text_field, Action<bool> fnCallback)
	{
		return Instance._Popup(title, text, null, null, ok_btn_text, cancel_btn_text, text_field, fnCallback);
	}

	/// <summary>
	/// Starts the fade-out even when no dialog is showing; Update then calls Uninitalize and the
	/// callback once the fade ends.
	/// </summary>
	public static void Close()
	{
		Instance._Close();
	}

	public static void UseDynamicFont(bool use)
	{
		Instance._UseDynamicFont(use);
	}

	public static bool IsVisible()
	{
		return Instance._IsVisible();
	}

	public static bool IsPoping()
	{
		return Instance._IsPoping();
	}

	public static string GetTextFeildString()
	{
		return Instance._GetTextFieldString();
	}

}
