/*
 * While visible, draws a text area at the target rect. Only when m_bCanEdit is true is the text
 * returned by GUI.TextArea written back, so in read-only mode m_strCaption never changes from
 * input.
 */
using UnityEngine;

public class UITextArea : UIBase {

	public bool m_bCanEdit;			// 能否可以编辑

	public string m_strCaption;

	protected override void UIUpdate()
	{
		if (m_bVisible == false)
		{
			return;
		}
		if (m_bCanEdit == false)
		{
			GUI.TextArea(CalTargetRect(), m_strCaption);
		}
		else
		{
			m_strCaption = GUI.TextArea(CalTargetRect(), m_strCaption);	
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
