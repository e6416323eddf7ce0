/*
 * While visible, centres its rect on the screen at every update, so child widgets offset through
 * ExplorUpdateUI follow it. Example: a width of 960 on a 1280-pixel screen gives x = 160.
 */
using UnityEngine;

public class UIScreenModify : UIBase {


	protected override void UIUpdate()
	{
		if (m_bVisible == false)
		{
			return;
		}
		m_Rect.x = (m_Rect.width - Screen.width) / -2;
		m_Rect.y = (m_Rect.height - Screen.height) / -2;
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
