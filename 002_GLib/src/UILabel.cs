/*
 * Draws a caption with its own alignment and color. GUI.skin.label.alignment and GUI.color are
 * global GUI state, so both are saved, set, used by CUICommon.DrawLabel with either the skin's
 * style or m_CustomStyle, and then restored so widgets drawn afterwards keep the previous
 * settings.
 */
using UnityEngine;

public class UILabel : UIBase {
	public string m_strCaption;
	public TextAnchor m_Alignment;
	public Color m_Color = Color.white;
	public GUIStyle m_CustomStyle;
	public bool m_bIsSkinStyle = true;

	protected override void UIUpdate()
	{
		if (m_bVisible == false)
		{
			return;
		}

		TextAnchor alignmentTemp = GUI.skin.label.alignment;
		Color temp = GUI.color;
		GUI.skin.label.alignment = m_Alignment;
		GUI.color = m_Color;

		if (m_bIsSkinStyle == true)
		{
			CUICommon.DrawLabel(CalTargetRect(), m_strCaption);
		}
		else
		{
			CUICommon.DrawLabel(CalTargetRect(), m_strCaption, m_CustomStyle);
		}

		GUI.color = temp;
		GUI.skin.label.alignment = alignmentTemp;
	}

	public void		UIWindowUpdate(int windowID)
	{
		UIFrameUpdate();
	}
	override public GUI.WindowFunction GetWindowUpdateFun()
	{
		GUI.WindowFunction fn = UIWindowUpdate;
		return fn;
	}

	void OnDestroy() {
		MRelease.ClearAllObjectPoint(this);
	}	

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
