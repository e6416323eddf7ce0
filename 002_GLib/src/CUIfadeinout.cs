using System;
using UnityEngine;

/// <summary>
/// 화면 Fade In, Fade Out
/// 투명도(Alpha)조정
/// </summary>
public class CUIFadeInOut : MonoBehaviour
{
	//---------------------------------------------------------------------
	// Public variable
	//---------------------------------------------------------------------

	// Fade State
	public enum State
	{
		Show,
		Hide,
		FadeIn,
		FadeOut,
	}

	//---------------------------------------------------------------------
	// Private variable
	//---------------------------------------------------------------------
	private float		m_fFadeTimer;								// Fade Timer
    float				m_fLastRealTime;

	private State		m_state;
	public State		state		{ get { return m_state; } }
	private float		m_fFadeTerm = 1.0f;							// Fade in,out time
	private Color		m_FadeColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	
	public int			m_iGUIDepth { get; set; }

	public Action<float> m_fnOnGUI = delegate { };

	//---------------------------------------------------------------------
	// System functions
	//---------------------------------------------------------------------

	// Awake
	void Awake()
	{
		m_fFadeTimer = m_fFadeTerm;
		// Starts near the lowest GUI.depth. In IMGUI a lower depth draws on top, so the fade
		// overlays most other GUI.
		m_iGUIDepth = int.MinValue + 12;
	}

	// Use this for initialization
	void Start () 
	{
		m_fLastRealTime = Time.realtimeSinceStartup;
		GUI.color = m_FadeColor;
	}
	
	// Update is called once per frame
	void Update ()
	{
		switch (m_state)
		{
			case State.Show:
				break;

			case State.Hide:
				break;

			case State.FadeIn:
				// The state only switches to Show or Hide one frame after the timer passes the
				// term. Until then _FadeFactor clamps to 1 or 0.
				if (m_fFadeTimer > m_fFadeTerm)
					m_state = State.Show;
				break;

			case State.FadeOut:
				if (m_fFadeTimer > m_fFadeTerm)
					m_state = State.Hide;
				break;
		}

		if(m_fFadeTimer <= m_fFadeTerm)
        {
			// Real time since startup is used, so the fade keeps running when Time.timeScale is
			// zero. The timer stops advancing once it passes m_fFadeTerm.
			m_fFadeTimer += Time.realtimeSinceStartup - m_fLastRealTime;
			m_FadeColor.a = _FadeFactor();
        }
		m_fLastRealTime = Time.realtimeSinceStartup;
	}
	void OnGUI()
	{
		GUI.depth = m_iGUIDepth;
		GUI.matrix = CUICommon.GUIMatrix;
		GUI.color = m_FadeColor;

		if (m_fnOnGUI != null)
			m_fnOnGUI(_FadeFactor());
	}
	
	private float _FadeFactor()
	{
		// A zero term would divide by zero below, so a zero term ends the fade at once: fully
		// visible when fading in, hidden when fading out.
		if (m_state == State.Show || (m_fFadeTerm == 0.0f && m_state == State.FadeIn))
			return 1.0f;

		if (m_state == State.Hide || m_fFadeTerm == 0.0f)
			return 0.0f;

		float fAlpha = Mathf.Clamp01(m_fFadeTimer / m_fFadeTerm);

		// Example: with term 2.0 and timer 0.5, the ratio is 0.25, so alpha is 0.25 fading in and
		// 0.75 fading out.
		return (m_state == State.FadeIn) ? fAlpha : (1.0f - fAlpha);
	}

	//---------------------------------------------------------------------
	// User functions
	//---------------------------------------------------------------------

	// Show - Alpha는 1.0
	public void Show()
	{
		m_state = State.FadeIn;
		// The timer is set to the full term so the next Update goes straight to Show with alpha 1,
		// without animating.
		m_fFadeTimer = m_fFadeTerm;
	}

	// Hide -  Alpha 0.0
	public void Hide()
	{
		m_state = State.Hide;
		m_fFadeTimer = m_fFadeTerm;
	}

	// FadeIn
	public void FadeIn(float fTime)
	{
		m_state = State.FadeIn;
		m_fFadeTimer = 0.0f;
		m_fFadeTerm = fTime;
	}
	//---------------------------------------------------------------------
	public void FadeIn()
	//---------------------------------------------------------------------
	{
		FadeIn(1.0f);
	}

	// FadeOut
	public void FadeOut(float fTime)
	{
		m_state = State.FadeOut;
		m_fFadeTimer = 0.0f;
		m_fFadeTerm = fTime;
	}
	//---------------------------------------------------------------------
	public void FadeOut()
	//---------------------------------------------------------------------
	{
		FadeOut(1.0f);
	}
}
