/*
 * While visible, draws a GUI.Button at the target rect. On the frame GUI.Button reports a click,
 * it calls OnClick with this button if a handler is set. The window callback ignores its window
 * id.
 */
using UnityEngine;

public class UIButton : UIBase {
	public string m_strCaption;

	public delegate void ClickEvent(UIButton ui);
	public ClickEvent OnClick;

	protected override void UIUpdate()
	{
		if (m_bVisible == false)
		{
			return;
		}
		if (GUI.Button(CalTargetRect(), m_strCaption) == true)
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
