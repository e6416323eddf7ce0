/*
 * CUIToggle is a toggle that keeps its own on state. UIToolBar holds a list of them and, in its
 * own OnGUI, makes them act as a radio group, keeping one on and recording the selected index and
 * whether it changed this pass. Toggles are appended with Add, and the first one starts on.
 */
using UnityEngine;

public class CUIToggle
{
	public Rect		m_Rect;						// 区域
	private bool	m_bEnable = false;			// 是否可用
	private string	m_sStyle = string.Empty;	// 风格
	private string	m_sLabel = string.Empty;	// 标签

	// 绘制风格
	public string Style
	{
		set
		{
			m_sStyle = value;
		}
		get
		{
			return m_sStyle;
		}
	}
	
	// 绘制名称
	public string Label
	{
		set
		{
			m_sLabel = value;
		}
		get
		{
			return m_sLabel;
		}
	}
	
	// 是否开启
	public bool Enable
	{
		set
		{
			m_bEnable = value;
		}
		get
		{
			return m_bEnable;
		}
	}
	
	// 绘制
	public bool DrawToggle()
	{
		return DrawToggle(0,0, false);
	}
	
	/// <summary>
	/// Offsets the rect by fx and fy. With bLock true the toggle is drawn but its returned state is
	/// dropped, so clicks cannot change Enable.
	/// </summary>
	public bool DrawToggle(float fx, float fy, bool bLock)
	{
		Rect r = m_Rect;
		r.x += fx;
		r.y += fy;
		
		if (bLock == true)
		{
			GUI.Toggle(r, m_bEnable, m_sLabel, m_sStyle);
		}
		else
		{
			m_bEnable = GUI.Toggle(r, m_bEnable, m_sLabel, m_sStyle);	
		}
		
		return m_bEnable;
	}
}

public class UIToolBar : UIBase {


	private int		m_iSelect = 0;		// 当前选择
	private GUISkin m_Skin;				// SKIN
	private bool	m_bChange = false;	// 是否改变
	private bool	m_bLock = false;	// 是否强制锁定
	public System.Collections.Generic.List<CUIToggle>	m_listToggle = new System.Collections.Generic.List<CUIToggle>();	// 开关数组



	public int Select
	{
		get
		{
			return m_iSelect;
		}
	}

	public GUISkin Skin
	{
		set
		{
			m_Skin = value;
		}
		get
		{
			return m_Skin;
		}
	}

	public bool IsChange
	{
		get
		{
			return m_bChange;
		}
	}

	public bool Lock
	{
		set
		{
			m_bLock = value;
		}
	}

	void OnDestroy() {
		MRelease.ClearAllObjectPoint(this);
	}	

	// Use this for initialization
	void Awake () {
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void OnGUI()
	{
		if ( m_Skin )
		{
			GUI.skin = m_Skin;
		}
		
		GUI.matrix = CUICommon.GUIMatrix;
		
		bool isSelect = false;
		// Reset every pass, so IsChange is true only for the pass in which the selection moved to
		// another index.
		m_bChange = false;
		
		// 绘制
		for ( int i=0; i<m_listToggle.Count; i++ )
		{
			// 绘制工具
			m_listToggle[i].DrawToggle(m_Rect.x, m_Rect.y, m_bLock);
			
			// A toggle found on takes the selection and turns all others off, so a toggle clicked
			// this pass later in the list wins over an earlier one.
			if (m_listToggle[i].Enable == true )
			{
				isSelect = true;
				
				// 记录切换标志
				if (m_iSelect != i)
				{
					m_bChange = true;
				}
				
				// 设置选择
				m_iSelect = i;
				
				// 取消其他开关
				for ( int j=0; j<m_listToggle.Count; j++ )
				{
					if ( j != i )
					{
						m_listToggle[j].Enable = false;
					}
				}
			}
		}
		
		// Reached when the user clicked the selected toggle off: it is switched back on and
		// redrawn, so a selection always remains.
		if ( false == isSelect )
		{
			m_listToggle[m_iSelect].Enable = true;
			m_listToggle[m_iSelect].DrawToggle(m_Rect.x, m_Rect.y, m_bLock);
		}
	}
	
	// 动态增加Toggle2
	public void Add( Rect rect, string sLabel, string sStyle )
	{
		CUIToggle toggle = new CUIToggle();
		
		toggle.m_Rect = rect;
		toggle.Style = sStyle;
		toggle.Label = sLabel;
		toggle.Enable = ( 0 == m_listToggle.Count ) ? true : false;
		
		m_listToggle.Add( toggle );
	}
}
