/*
 * Works like UIButton but is drawn with m_BtnStyle instead of the skin's button style. OnClick, if
 * set, is called with this widget on the frame GUI.Button reports a click. The window callback
 * ignores its id.
 */
using UnityEngine;

public class UITextureButton : UIBase {


	public string m_strCaption;		// 按钮上的名称

	public GUIStyle m_BtnStyle;	// 按钮默认的图象

	public delegate void ClickEvent(UITextureButton ui);
	public ClickEvent OnClick;
	
	protected override void UIUpdate()
	{
		if (m_bVisible == false)
		{
			return;
		}
		if (GUI.Button(CalTargetRect(), m_strCaption, m_BtnStyle) == true)
		{
			if (OnClick != null)
			{
				OnClick(this);
			}
		}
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
