/*
 * A single shared modal popup, drawn with Unity's immediate-mode GUI, shows an achievement image,
 * a title, body text and up to two buttons, then reports which button closed it through a
 * callback. Popup stores the content and schedules the showing. Update then moves a state machine
 * through Hide, Delay, FadeIn, Display, FadeOut and back to Hide: it loads textures and layout
 * when the delay ends, and releases them and runs the callback once fade-out completes. OnGUI
 * draws everything with a shared fade colour, and all state is static, so a new Popup overwrites
 * the current one.
 */
using UnityEngine;

public class CUICheckDialogFacebookAchievement : MonoBehaviour
{
	private enum State
	{
		Hide,
		Delay,
		FadeIn,
		Display,
		FadeOut
	}
	
	/// <summary>
	/// A value near int.MinValue, so this dialog's OnGUI draws above scripts that use higher
	/// GUI.depth values.
	/// </summary>
	static int m_iGUIDepth = -2147483642;
	
	/// <summary>
	/// Read by Update and OnGUI and changed by _Popup, _Close and the two buttons.
	/// </summary>
	static State m_state = State.Hide;
	
	static bool m_bUseDynamicFont = false;
	
	static GUIStyle m_pDefaultTitleStyle = new GUIStyle();
	static GUIStyle m_pDefaultTextStyle = new GUIStyle();
	/// <summary>
	/// These point at the defaults until _Popup swaps in caller styles, and Uninitalize points them
	/// back.
	/// </summary>
	static GUIStyle m_pTitleStyle = m_pDefaultTitleStyle;
	static GUIStyle m_pTextStyle = m_pDefaultTextStyle;
	/// <summary>
	/// Built lazily inside OnGUI, where GUI.skin can be used, and dropped again by Uninitalize.
	/// </summary>
	static GUIStyle m_pTextFieldStyle = null;
	static GUIStyle m_pButtonStyle = new GUIStyle();
	
	static Rect m_vBackgroundPos;
	
	static Texture m_tBackground = null;
	static Texture m_tMask = null;
	static Texture m_tButton = null;
	static Texture m_tTextField = null;
	
	static Texture m_tAchievement = null;
	
	static Vector2 m_vOKBtnPos;
	static Vector2 m_vCancelBtnPos;
	static Rect m_vAchievmentPos;
	static Rect m_vTitlePos;
	static Rect m_vContentPos;
    static Rect m_vTextFieldPos;
	static Rect m_vOKTextPos;
	static Rect m_vCancelTextPos;
	static string m_sTitle = string.Empty;
	static string m_sContent = string.Empty;
	static string m_sOK = string.Empty;
	static string m_sCancel = string.Empty;
    static string m_sTextField = string.Empty;
    static bool m_bTextField = false;
	
	/// <summary>
	/// Both rects cover the 1024x768 virtual screen that CUICommon.GUIMatrix maps onto the real
	/// one.
	/// </summary>
	static Rect m_rMaskRect = new Rect(0, 0, 1024, 768);
    static Rect m_rLayoutRect = new Rect(0, 0, 1024, 768);
    /// <summary>
    /// Inset of the layout area from each side of the background texture.
    /// </summary>
    static Vector2 m_vLayoutAreaPadding = new Vector2(123, 160);
    static Vector2 m_vLayoutAreaOffset = new Vector2(0, 0);
	
	static string m_sBackground = "Common/k14_p2";
	static string m_sButton = "Common/k14_p5";
	
	/// <summary>
	/// Wait between Popup and the start of fade-in; at zero, fade-in begins on the next Update.
	/// </summary>
	static float m_fDefaultDelayTerm = 0;
	static float m_fDelayTerm = m_fDefaultDelayTerm;
	static float m_fActiveTime = 0f;
	/// <summary>
	/// Clicks on either button are ignored for this many seconds after the dialog becomes active.
	/// </summary>
	static float m_fExpiredActiveTerm = 1f;
	static float m_fExpiredActiveTime = 0f;
	
	static float m_fFadeTerm = .5f;
	/// <summary>
	/// Starts at full so no fade runs before the first popup.
	/// </summary>
	static float m_fFadeTimer = m_fFadeTerm;
	
	/// <summary>
	/// Fades use realtimeSinceStartup deltas, so they keep running when Time.timeScale is zero.
	/// </summary>
	static float m_fLastRealTime = 0f;
	
	static Color m_FadeColor = new Color(1f, 1f, 1f, 1f);
	
    static System.Action<bool> m_fnOnInactivated = null;
	
	/// <summary>
	/// Passed to the callback: true for OK or Close, false for Cancel.
	/// </summary>
	static bool m_bResult = false;
	
	private static CUICheckDialogFacebookAchievement m_Instance;
	private static GameObject m_ObjAttached;
	
	
	
	/// <summary>
	/// Creates a host GameObject and component on first use. AddComponent runs Awake, which also
	/// records both references.
	/// </summary>
	public static CUICheckDialogFacebookAchievement Instance
	{
		get
		{
			if( m_Instance == null )
			{
				if( m_ObjAttached == null )
				{
					m_ObjAttached = new GameObject("CheckDialogObj");
				}
				m_Instance = m_ObjAttached.AddComponent<CUICheckDialogFacebookAchievement>();
			}
			return m_Instance;
		}
	}
	
	/// <summary>
	/// Uses no custom styles and no text field, and always returns true.
	/// </summary>
	public static bool Popup( string achievement_pic, string title, string text, string ok_btn_text, string cancel_btn_text, System.Action<bool> fnCallback )
	{
        return Instance._Popup(achievement_pic, title, text, null, null, ok_btn_text, cancel_btn_text, false, fnCallback);
	}
	
	public static void Close()
	{
		Instance._Close();
	}
	
	public static void UseDynamicFont( bool use )
	{
		Instance._UseDynamicFont( use );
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
	
	public static string GetTitleText()
	{
		return Instance._GetTitleText();
	}
	
	/// <summary>
	/// Sets up the default styles that every popup shares unless _Popup is given others.
	/// </summary>
	void Awake() 
	{
		m_Instance = this;
		m_ObjAttached = gameObject;
		
		m_pDefaultTitleStyle.alignment = TextAnchor.MiddleCenter;
		m_pDefaultTitleStyle.normal.textColor = new Color( 1f, 0.803921569f, 0f, 1f );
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
	}
	
	/// <summary>
	/// Runs from Update when the delay ends. Layout comes from the background's original size; an
	/// 800x600 background gives x = (1024-800)/2 = 112 and y = 84, then a layout rect at (235, 244)
	/// sized 554x280.
	/// </summary>
	void Initalize()
	{
		if( m_tBackground == null )
		{
			m_tBackground = Resources.Load(m_sBackground) as Texture;
			// If the background fails to load, the layout rects keep their earlier values.
			if( m_tBackground )
			{
				int textureWidth = Texture2DExt.WidthOrg(m_sBackground);
				int textureHeight = Texture2DExt.HeightOrg(m_sBackground);
				
				m_vBackgroundPos.x = (1024-textureWidth)/2;
				m_vBackgroundPos.y = (768-textureHeight)/2;
				m_vBackgroundPos.width = textureWidth;
				m_vBackgroundPos.height = textureHeight;
				
				m_rLayoutRect.x = m_vBackgroundPos.x+m_vLayoutAreaPadding.x+m_vLayoutAreaOffset.x;
				m_rLayoutRect.y = m_vBackgroundPos.y+m_vLayoutAreaPadding.y+m_vLayoutAreaOffset.y;
				m_rLayoutRect.width = textureWidth-2.0f*m_vLayoutAreaPadding.x;
				m_rLayoutRect.height = textureHeight-2.0f*m_vLayoutAreaPadding.y;
				
				m_vAchievmentPos.x = m_vBackgroundPos.x + 464;
				m_vAchievmentPos.y = m_rLayoutRect.y + 80;
				m_vAchievmentPos.width = 96;
				m_vAchievmentPos.height = 96;
				
				m_vTitlePos.x = m_vBackgroundPos.x;
				m_vTitlePos.y = m_rLayoutRect.y + 30;
				m_vTitlePos.width = 1024;
				m_vTitlePos.height = 30;
				
				m_vContentPos.x = m_rLayoutRect.x + 50;
				m_vContentPos.y = m_rLayoutRect.y + 200;
				m_vContentPos.width = 700;
				m_vContentPos.height = 300;
				
			}
		}
		
		
		if( m_tMask == null )
		{
			m_tMask = (Texture)Resources.Load( "Common/alpha_50", typeof(Texture) );
		}
		
		// Reloaded on every showing because Uninitalize clears it, and placed after the background
		// block because the button positions read m_rLayoutRect.
		m_tButton = Resources.Load(m_sButton) as Texture;
		if( m_tButton )
		{
			m_vOKBtnPos.x = m_rLayoutRect.x + 100;
			m_vOKBtnPos.y = m_rLayoutRect.y + 350;
			
			m_vOKTextPos.x = m_vOKBtnPos.x;
			m_vOKTextPos.y = m_vOKBtnPos.y;
			m_vOKTextPos.width = m_tButton.width;
			m_vOKTextPos.height = m_tButton.height;
			
			m_vCancelBtnPos.x = m_rLayoutRect.x + 450;
			m_vCancelBtnPos.y = m_rLayoutRect.y + 350;
			
			m_vCancelTextPos.x = m_vCancelBtnPos.x;
			m_vCancelTextPos.y = m_vCancelBtnPos.y;
			m_vCancelTextPos.width = m_tButton.width;
			m_vCancelTextPos.height = m_tButton.height;
		}
		if( m_pTitleStyle != null )
		{
			m_pTitleStyle.font = CUICommon.GetFont( "1_ENG_1" );
			CUICommon.ReplaceGUIStyleFont( ref m_pTitleStyle, MutiLanguage.GetCurLanguage() );
		}
		
		if( m_pTextStyle != null )
		{
			m_pTextStyle.font = CUICommon.GetFont( "1_ENG_1" );
			CUICommon.ReplaceGUIStyleFont( ref m_pTextStyle, MutiLanguage.GetCurLanguage() );
		}
		
		if( m_pButtonStyle != null )
		{
			m_pButtonStyle.font = CUICommon.GetFont( "1_ENG" );
			CUICommon.ReplaceGUIStyleFont( ref m_pButtonStyle, MutiLanguage.GetCurLanguage() );
		}
		
		// Loaded and positioned only once, from whatever m_rLayoutRect holds at that time.
		if(m_tTextField == null)
        {
			m_tTextField = (Texture)Resources.Load( "Common/text_field", typeof(Texture) );
			m_vTextFieldPos.x = m_rLayoutRect.x + 250;
			m_vTextFieldPos.y = m_rLayoutRect.y + 105;
			m_vTextFieldPos.width = 300;
			m_vTextFieldPos.height = 35;
        }
		
		m_fLastRealTime = Time.realtimeSinceStartup;
	}
	
	/// <summary>
	/// Runs after fade-out ends. It drops per-popup textures and fonts, restores the default styles
	/// and lets Resources unload what is no longer referenced. The mask and text-field textures
	/// stay loaded.
	/// </summary>
	void Uninitalize()
	{
		m_tAchievement = null;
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
	
	// Use this for initialization
	void Start ()
	{
		m_fLastRealTime = Time.realtimeSinceStartup;
	}
	
	// Update is called once per frame
	void Update ()
	{
		switch( m_state )
		{
			case State.Hide:
				break;
			
			case State.Delay:
				// When the delay ends, the fade timer is reset so the alpha ramp starts from zero.
				if( Time.realtimeSinceStartup > m_fActiveTime )
				{
					m_state = State.FadeIn;
					m_fFadeTimer = 0;
					
					Initalize();
				}
				break;
			
			case State.FadeIn:
				if( m_fFadeTimer >= m_fFadeTerm )
				{
					m_state = State.Display;
				}
				break;
				
				case State.Display:
				break;
				
				// The state becomes Hide before the callback runs, so a callback that calls Popup
				// again starts a fresh cycle.
				case State.FadeOut:
				if( m_fFadeTimer >= m_fFadeTerm )
				{
					m_state = State.Hide;
					
					Uninitalize();
					
					if( m_fnOnInactivated != null )
					{
						m_fnOnInactivated(m_bResult);
					}
				}
				break;
		}
		// The timer advances by real frame time and is clamped; with a term of 0.5, a timer at
		// 0.45 and a 0.1 s frame, it stops at 0.5, giving alpha 1 during FadeIn.
		if( m_fFadeTimer < m_fFadeTerm )
		{
			m_fFadeTimer += (Time.realtimeSinceStartup-m_fLastRealTime);
			if( m_fFadeTimer >= m_fFadeTerm )
			{
				m_fFadeTimer = m_fFadeTerm;
			}
			m_FadeColor.a = _FadeFactor();
		}
		m_fLastRealTime = Time.realtimeSinceStartup;
	}
	
	/// <summary>
	/// Nothing is drawn while the dialog is hidden or still waiting out its delay.
	/// </summary>
	void OnGUI()
	{
		if( m_state == State.Hide || m_state == State.Delay)
		{
			return;
		}
		
		GUI.depth = m_iGUIDepth;
		
		GUI.matrix = CUICommon.GUIMatrix;
		GUI.color = m_FadeColor;
		// The semi-transparent mask dims everything behind the dialog.
		GUI.DrawTexture( m_rMaskRect, m_tMask );
		GUI.DrawTexture( m_vBackgroundPos, m_tBackground );
		GUI.DrawTexture( m_vAchievmentPos, m_tAchievement );
		CUICommon.DrawLabel( m_vTitlePos, m_sTitle, m_pTitleStyle );
		if( m_bUseDynamicFont == true)
		{
			CUICommon.DrawLabelWithDynamicFont( m_vContentPos, m_sContent, m_pTextStyle );
		}
		else
		{
			CUICommon.DrawLabel( m_vContentPos, m_sContent, m_pTextStyle );
		}
		
		if( m_bTextField )
		{
			if( m_pTextFieldStyle == null )
			{
				m_pTextFieldStyle = new GUIStyle(GUI.skin.label);
				m_pTextFieldStyle.font = CUICommon.GetFont( "0_ENG_1" );
				m_pTextFieldStyle.normal.background = (Texture2D)m_tTextField;
				m_pTextFieldStyle.contentOffset = new Vector2( 5,0);
			}
			// TextField takes input, capped at 16 characters, and the styled label is drawn over
			// the same rect.
			m_sTextField = GUI.TextField( m_vTextFieldPos, m_sTextField, 16 );
			GUI.Label( m_vTextFieldPos, m_sTextField, m_pTextFieldStyle );
		}

        // A null or empty button text hides that button.
        if (m_sOK != null && m_sOK != string.Empty)
        {
            CUICommon.DrawTexture(m_tButton, m_vOKBtnPos);
            if (GUI.Button(m_vOKTextPos, m_sOK, m_pButtonStyle))
            {
                // Clicks count only after the lockout and only in Display, so a fading dialog
                // cannot be resolved twice.
                if (Time.realtimeSinceStartup > m_fExpiredActiveTime)
                {
                    if(m_state == State.Display)
                    {
                        m_state = State.FadeOut;

                        m_fFadeTimer = 0;

                        m_bResult = true;

                        PlaySound.PlayGlobalSound("ui_retune_01");
                    }
                }
            }
        }
		
		if( m_sCancel != null && m_sCancel != string.Empty )
		{
			CUICommon.DrawTexture( m_tButton, m_vCancelBtnPos );
			if( GUI.Button( m_vCancelTextPos, m_sCancel, m_pButtonStyle ) )
			{
				if( Time.realtimeSinceStartup > m_fExpiredActiveTime )
				{
                    if (m_state == State.Display)
                    {
                        m_state = State.FadeOut;

                        m_fFadeTimer = 0;

                        m_bResult = false;

                        PlaySound.PlayGlobalSound("ui_retune_01");
                    }
				}
			}
		}
		
		// An invisible full-screen button, drawn after the real controls, takes remaining clicks
		// so GUI behind the dialog does not get them.
		GUI.Button( m_rMaskRect, string.Empty, GUIStyle.none );
	}
	
	/// <summary>
	/// Alpha is the fade ratio in FadeIn, one minus it in FadeOut, and 1 otherwise or when the term
	/// is zero. For example, 0.2 of 0.5 gives 0.4 fading in and 0.6 fading out.
	/// </summary>
	float _FadeFactor()
	{
		if( ((m_state != State.FadeIn)&&(m_state != State.FadeOut))||(m_fFadeTerm == 0) )
		{
			return 1f;
		}
		
		float tempFactor = m_fFadeTimer/m_fFadeTerm;
		return (m_state==State.FadeIn) ? tempFactor : 1f-tempFactor;
	}
	
	/// <summary>
	/// Unlike the buttons, this ignores the lockout and the current state and always reports true.
	/// </summary>
	void _Close()
	{
		m_state = State.FadeOut;
		m_fFadeTimer = 0;
		m_bResult = true;
	}
	
	void _UseDynamicFont(bool use)
	{
		m_bUseDynamicFont = use;
	}
	
	/// <summary>
	/// Null styles fall back to the defaults. Dynamic font is reset here, so UseDynamicFont must be
	/// called after Popup.
	/// </summary>
	bool _Popup( string achievement_pic, string title, string text, GUIStyle titleStyle, GUIStyle textStyle, string ok_btn_text, string cancel_btn_text, bool text_field, System.Action<bool> fnCallback  )
	{
        Debug.Log("Achi Pic Name:"+achievement_pic);
		m_tAchievement = Resources.Load(achievement_pic) as Texture;
		m_sTitle = title;		
		m_sContent = text;
		m_sOK = ok_btn_text;
		m_sCancel = cancel_btn_text;
		m_sTextField = string.Empty;
		
		m_fnOnInactivated = fnCallback;
		
		m_pTitleStyle = (titleStyle == null) ? m_pDefaultTitleStyle : titleStyle;
		m_pTextStyle = ( textStyle == null ) ? m_pDefaultTextStyle : textStyle;
		m_bTextField = text_field;
		
		// With a zero delay the dialog activates now and accepts clicks one second later.
		m_fActiveTime = Time.realtimeSinceStartup+m_fDelayTerm;
		m_fExpiredActiveTime = m_fActiveTime+m_fExpiredActiveTerm;
		m_state = State.Delay;
		m_bResult = false;
		m_bUseDynamicFont = false;
		return true;
	}
	
	/// <summary>
	/// True from FadeIn through FadeOut.
	/// </summary>
	bool _IsVisible()
	{
		if( m_state == State.Hide || m_state == State.Delay)
			return false;
		
		return true;
	}

    /// <summary>
    /// Unlike _IsVisible, this is also true during Delay.
    /// </summary>
    bool _IsPoping()
    {
        if (m_state == State.Hide)
            return false;

        return true;
    }

	/// <summary>
	/// Holds input only when a text field was enabled; each Popup clears it.
	/// </summary>
	string _GetTextFieldString()
	{
		return m_sTextField;
	}
	
	string _GetTitleText()
	{
		return m_sTitle;
	}
}
