/*
 * Base for immediate-mode GUI widgets placed in a Transform hierarchy. ExplorUI walks that
 * hierarchy depth first and calls a callback on each UIBase, passing the nearest UIBase above it.
 * ExplorUpdateUI is that callback: it offsets a child by its parent's target rect and by any
 * UIDragPoint drag value, then draws the child through UIFrameUpdate and the virtual UIUpdate.
 * Subclasses draw at CalTargetRect, and CalScreenRect adds WindowPos for screen-space hit tests.
 */
using UnityEngine;

public class UIBase : MonoBehaviour {
	public delegate bool ExplorTransform(UIBase currentUI, UIBase parentUI, UIBase startUI);
	public Rect	 m_Rect;
	public bool m_bVisible;

	protected bool	 m_bIsWindow;
	private Vector2	 m_ModifyPos = new Vector2();
	public Vector2	 ModifyPos
	{
		get
		{
			return m_ModifyPos;
		}
		set
		{
			m_ModifyPos = value;
		}
	}

	private Vector2		m_WindowPos = new Vector2();
	public Vector2			WindowPos
	{
		get
		{
			return m_WindowPos;
		}
		set
		{
			m_WindowPos = value;			
		}
	}

	public bool				IsWindow
	{
		get
		{
			return m_bIsWindow;
		}
	}


	/// <summary>
	/// Screen-space rect, made of the own rect plus the parent-derived ModifyPos plus WindowPos;
	/// UIDragPoint tests touches against it.
	/// </summary>
	public Rect CalScreenRect()
	{
		float fx = m_Rect.x + ModifyPos.x+ m_WindowPos.x;
		float fy = m_Rect.y + ModifyPos.y + m_WindowPos.y;

		float fWidth = m_Rect.width;
		float fHeight = m_Rect.height ;

		return new Rect(fx, fy, fWidth,fHeight);
	}

	/// <summary>
	/// Drawing rect without WindowPos. ExplorUpdateUI also reads the parent's value, so offsets add
	/// up down the tree.
	/// </summary>
	public Rect CalTargetRect()
	{
		float fx = m_Rect.x + ModifyPos.x;
		float fy = m_Rect.y + ModifyPos.y;

		float fWidth = m_Rect.width;
		float fHeight = m_Rect.height;

		return new Rect(fx, fy, fWidth, fHeight);
	}
	
	virtual protected void  UIUpdate()
	{
		
	}

	public void UIFrameUpdate()
	{
		UIUpdate();
	}


	public void		UIWindowUpdate(int windowID)
	{
		UIFrameUpdate();
	}
	/// <summary>
	/// Gives GUI.Window a callback; the window id is ignored and the widget draws through
	/// UIFrameUpdate.
	/// </summary>
	virtual public GUI.WindowFunction GetWindowUpdateFun()
	{
		GUI.WindowFunction fn = UIWindowUpdate;
		return fn;
	}
	

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	

	public static bool ExplorUpdateUI(UIBase currentUI, UIBase parentUI, UIBase startUI)
	{
		// A hidden parent returns false, so this node is not drawn and ExplorUI skips its
		// children. Example: parent rect x 10, parent ModifyPos x 5 and drag x 20 give this
		// ModifyPos x 35.
		if (parentUI != null )
		{
			if (parentUI.m_bVisible == false)
			{
				return false;
			}
			Vector2 dragVal = new Vector2(0,0);
			UIDragPoint dp = parentUI.gameObject.GetComponent<UIDragPoint>();
			if (dp != null)
			{
				dragVal = dp.DragValue;
			}		
			Rect r = parentUI.CalTargetRect();

			currentUI.ModifyPos = new Vector2(r.x + dragVal.x, r.y + dragVal.y);
		}
		
		currentUI.UIFrameUpdate();
		
		return true;
	}
		
	public static void ExplorUI(Transform trans, ExplorTransform fn, UIBase parentUI, UIBase startUI)
	{
		GameObject go = trans.gameObject;
		if (go == null)
		{
			return;
		}
		
		UIBase UI = go.GetComponent<UIBase>();
		if (UI != null)
		{
			if (fn(UI, parentUI, startUI) == false)
			{
				return;
			}
			if (UI.IsWindow == true)
			{
				return ;
			}
		}
		
		for (int i = 0; i < trans.childCount; i++)
		{
			Transform childTrans = trans.GetChild(i);
			// UI is null when this node has no UIBase, so its children are visited with no parent
			// and their ModifyPos is left as it was.
			ExplorUI(childTrans, fn, UI, startUI);
		}
	}
		

	public static void ExplorUpdateUI(Transform trans)
	{
		ExplorUI(trans, ExplorUpdateUI, null, null);
	}
	

	
	/// <summary>
	/// Compares each child's name before descending into it, in child order, and returns the first
	/// match or null; trans itself is never compared.
	/// </summary>
	public static Transform FindAllChilds(Transform trans, string name)
	{
		Transform targetTrans = null;
		
		for (int i = 0; i < trans.childCount; i++)
		{
			Transform childTrans = trans.GetChild(i);
			
			if (childTrans.name == name)
			{
				targetTrans = childTrans;
				break;
			}
			else
			{
				targetTrans = FindAllChilds(childTrans, name);
				if (targetTrans!= null)
				{
					break;
				}
			}
		}
		
		return targetTrans;
	}
	

	public static UIBase FindUIBaseInAllChilds(Transform trans, string name)
	{
		Transform childTrans = FindAllChilds(trans, name);
		if (childTrans == null)
		{
			return null;
		}
		return childTrans.gameObject.GetComponent<UIBase>();
	}
	
	public static UILabel FindUILabelInAllChilds(Transform trans, string name)
	{
		Transform childTrans = FindAllChilds(trans, name);
		if (childTrans == null)
		{
			return null;
		}
		return childTrans.gameObject.GetComponent<UILabel>();
	}
	
	public static UITexture FindUITextureInAllChilds(Transform trans, string name)
	{
		Transform childTrans = FindAllChilds(trans, name);
		if (childTrans == null)
		{
			return null;
		}
		return childTrans.gameObject.GetComponent<UITexture>();
	}
	

}
