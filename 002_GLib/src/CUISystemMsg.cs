/*
 * A lazily created singleton that shows one timed system message above other GUI. Popup stores the
 * text and sets an expiry three seconds ahead. OnGUI then draws a background texture sized to the
 * wrapped text, plus the label, until that expiry passes. All state is static and shared, and
 * Update swaps the font whenever the current language changes.
 */
using UnityEngine;

public class CUISystemMsg : MonoBehaviour {
	/// <summary>
	/// Lower GUI.depth draws on top, and this value is near int.MinValue.
	/// </summary>
	static	int			m_iGUIDepth = -(int.MaxValue-4);

	static	bool		m_bActive = false;
	static	float		m_fExpiredActiveTime = 0.0f;
	static	float		m_fExpiredActiveTerm = 3.0f;

	static	string		m_sDefaultFont = "0_ENG_1";
	static	string		m_sDefaultFontColor = "#FFFF00";
	static	Rect		m_rLayoutRect	= new Rect(128,256, 768,768);
	static	Rect		m_rBackgroundRect = new Rect(-CUICommon.OffsetX,0, Screen.width / CUICommon.ScaleX,768);

	static	CUISystemMsg m_Instance;
	static	GameObject	m_ObjAttached;
	static	string		m_sMsg;

	static	GUIStyle	m_GUIStyle;
	static	Texture		m_tBackground;
	static	float		m_fPadding = 20.0f;

	public static CUISystemMsg Instance
	{
		get
		{
			// The first access creates the GameObject and component, and Awake then fills the
			// statics.
			if( m_Instance == null )
			{
				if(m_ObjAttached == null)
				{
					m_ObjAttached = new GameObject("SystemMsgObj");
				}
				m_Instance = m_ObjAttached.AddComponent<CUISystemMsg>();
			}

			return m_Instance;
		}
	}
	
	// Use this for initialization
	void Awake () {
		m_Instance		= this;
		m_ObjAttached	= gameObject;

		// The style is built once and shared, even if another instance wakes later.
		if ( m_GUIStyle == null ) {
			m_GUIStyle					= new GUIStyle();
			m_GUIStyle.wordWrap			= true;
			m_GUIStyle.alignment		= TextAnchor.UpperCenter;
			m_GUIStyle.normal.textColor	= CUIHtml.ColorFromHtml( m_sDefaultFontColor );
			
			Font	font	= CUICommon.GetFont( m_sDefaultFont );
			CUICommon.ReplaceFont(ref font, MutiLanguage.GetCurLanguage(), "ENG");
			m_currFont						= MutiLanguage.GetCurLanguage();
			m_GUIStyle.font					= font;
		}

		// The background band starts one padding above the text area.
		m_rBackgroundRect.y		= m_rLayoutRect.y - m_fPadding;

		if ( m_tBackground == null ) {
			m_tBackground = (Texture)Resources.Load("Common/alpha_60", typeof(Texture));
		}

		while(!CommonData.ReadyToUse);	// Wait Resource Loading
	}
	static string m_currFont;
	void Update()
	{
		if(m_currFont != MutiLanguage.GetCurLanguage())
		{
			m_currFont = MutiLanguage.GetCurLanguage();
			// Rebuilds the font name from the new language code.
			m_GUIStyle.font = CUICommon.GetFont( "0_"+m_currFont+"_1" );
		}
	}
	
	void OnGUI()
	{
		if ( ! m_bActive ) return;
		
		GUI.depth	= m_iGUIDepth;
		GUI.matrix	= CUICommon.GUIMatrix;

		// Background height is the wrapped text height at layout width, plus padding above and
		// below.
		m_rBackgroundRect.height = m_GUIStyle.CalcHeight( new GUIContent(m_sMsg), m_rLayoutRect.width ) + m_fPadding*2;
		GUI.DrawTexture(m_rBackgroundRect, m_tBackground);
		
		GUI.Label(m_rLayoutRect, m_sMsg, m_GUIStyle);

		// Expiry is checked after drawing, so the final frame still shows the message.
		if ( Time.realtimeSinceStartup > m_fExpiredActiveTime ) {
			m_sMsg		= string.Empty;
			m_bActive	= false;
		}
	}

	void _Popup(int iUIContentID) {
		_Popup(CommonData.UIContent(iUIContentID));
	}
	void _Popup(string sMsg) {
		m_sMsg = sMsg;
		// A new popup replaces any current text and restarts the three-second term.
		m_fExpiredActiveTime = Time.realtimeSinceStartup + m_fExpiredActiveTerm;

		m_bActive = true;
	}

	public static void	Popup(int iUIContentID) {
		Instance._Popup(iUIContentID);
	}
	public static void	Popup(string sMsg) {
		Instance._Popup(sMsg);
	}

}
