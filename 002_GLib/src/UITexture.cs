/*
 * While visible, draws m_Texture over the target rect.
 */
using UnityEngine;

public class UITexture : UIBase {
	
	public Texture m_Texture;

	protected override void UIUpdate()
	{
		if (m_bVisible == false)
		{
			return;
		}

		// The UnityEngine.Object bool conversion is false for an unassigned or destroyed texture,
		// so nothing is drawn then.
		if (m_Texture == false)
		{
			return;
		}
		
		 GUI.DrawTexture( CalTargetRect(), m_Texture );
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
