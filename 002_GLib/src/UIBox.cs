/*
 * While visible, draws a GUI.Box with the caption at the target rect; GetWindowUpdateFun hands its
 * UIWindowUpdate to GUI.Window, which ignores the window id.
 */
using UnityEngine;

public class UIBox : UIBase {
	public string m_strCaption;

	protected override void UIUpdate()
	{
		if (m_bVisible == false)
		{
			return;
		}
		GUI.Box(CalTargetRect(), m_strCaption);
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
