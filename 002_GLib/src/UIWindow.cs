/*
 * Hosts its child UI elements inside one Unity GUI.Window. On each UIUpdate while visible, it
 * rebuilds the window function by passing every child transform to ExplorUI with ExplorAddUpdate,
 * which sets each element's positions and chains its draw function onto m_WinFun. GUI.Window then
 * calls the chain.
 */
using UnityEngine;


public class UIWindow : UIBase{
	public int m_iWindowID;
	public string m_strCaption;	
	private GUI.WindowFunction m_WinFun = null;

	private void _ReflushUIWindowFun()
	{
		m_WinFun = null;

		for(int index = 0; index < transform.GetChildCount(); ++index)
		{
					Transform tran = transform.GetChild(index);
			if (tran == null)
						continue;

			ExplorUI(tran, UIWindow.ExplorAddUpdate, this, this);
		}

		// Falls back to an empty function so GUI.Window always gets a callback, even when nothing
		// was added.
		if (m_WinFun == null)
			m_WinFun = this._UIWindowUpdateDoNothing;
	}

	private void _UIWindowUpdateDoNothing(int windowID)
	{
	}

	/// <summary>
	/// Returns false without adding anything when the parent is hidden. For a parent that is not a
	/// window, ModifyPos adds any UIDragPoint drag to the parent's target rect.
	/// </summary>
	public static bool ExplorAddUpdate(UIBase currentUI, UIBase parentUI, UIBase startUI)
	{
		if (parentUI != null)
		{
			if (!parentUI.m_bVisible)
				return false;

			Rect rect = startUI.CalScreenRect();
			currentUI.WindowPos = new Vector2(rect.x, rect.y);

			if (!parentUI.IsWindow)
			{
				Vector2 dragVector = new Vector2(0, 0);
				UIDragPoint uidragpoint = parentUI.gameObject.GetComponent<UIDragPoint>();
				if (uidragpoint != null)
					dragVector = uidragpoint.DragValue;

				Rect targetRect = parentUI.CalTargetRect();
				currentUI.ModifyPos = new Vector2(targetRect.x + dragVector.x, targetRect.y + dragVector.y);
			}
		}
		
		if (startUI != null && startUI.IsWindow)
		{
			UIWindow uiWin = ( startUI as UIWindow);
			uiWin.AddWindowUpdateFun(currentUI.GetWindowUpdateFun());
		}
		return true;
	}

	protected override void UIUpdate()
	{
		if (!this.m_bVisible)
			return;

		_ReflushUIWindowFun();
		GUI.Window(m_iWindowID, CalTargetRect(), m_WinFun, m_strCaption);
	}

	public void AddWindowUpdateFun(GUI.WindowFunction fun)
	{
		if (fun == null)
			return;

		m_WinFun += fun;
	}

	void OnDestroy() 
	{
		MRelease.ClearAllObjectPoint(this);
	}
	
	// Use this for initialization
	void Start()
	{
		this.m_bIsWindow = true;
	}  
	
	// Update is called once per frame
	void Update()
	{
	}

}
