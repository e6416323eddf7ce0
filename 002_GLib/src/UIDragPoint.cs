/*
 * Turns touch input into a two-axis offset, DragValue, which ExplorUpdateUI in UIBase adds to the
 * positions of this object's child widgets. Each UIUpdate runs _DetecteDrag, a small state machine
 * that starts a drag only when a touch begins inside CalScreenRect, tracks the previous and
 * current points and the elapsed time, and fires OnDragEnd on release. After that, any pending
 * recovery moves DragValue toward a target. With the auto flags set, the V routines drag and snap
 * DragValue.x and the H routines DragValue.y to evenly spaced slots, and a fast flick jumps
 * several slots.
 */
using UnityEngine;

public class UIDragPoint : UIBase {


	// 拖动信息
	public struct DragInfo
	{
		public Vector2 m_TouchPos;		// 记录点下去的位置
		public Vector2 m_PrePos;		// 记录拖动的前一位置
		public Vector2 m_CurPos;		// 记录拖动的当前位置
		public bool m_IsDragEnd;		// 是否拖动结束
	}


	// Ontouch事件
	public delegate void DragingEvent(UIDragPoint ui, DragInfo info);
	public DragingEvent OnDraging;
	public delegate void DragEndEvent(UIDragPoint ui, DragInfo info);
	public DragEndEvent OnDragEnd;


	// 是否已经开始拖动
	private bool m_IsDraging;
	// 记录该次拖动的时间
	private float m_DragTime;
	// 拖动信息
	private DragInfo m_DragInfo;
	// 拖动的值
	public Vector2 m_DragValue;

	// 上一帧在拖动范围内
	private bool m_bIsPreTouchInMyRect;


	// 拖动是否自动回复
	private bool m_bIsDragRecover;
	// 拖动回复目标点
	private Vector2 m_DragRecoverPos;
	// 拖动回复方向
	private Vector2 m_DragRecoverVector;
	// 拖动回复的时间
	private int m_DragRecoverFrameCon;
	// 拖动回复的帧数
	private int m_DragRecoverMaxFrameCon;

	// 自动的垂直滚轮参数
	public bool m_bAutoVDragProcess;
	// 快速滚轮的拖动速度
	public int m_iQuickVDragSpeed = 200;
	// 快速滚动的跨度比值
	public float m_fQuickVDragScale = 4;
	// 快速滚动后的回复帧数
	public int m_iQuickVDragRecoverFrame = 15;

	public int m_iDragVMaxMoveIndex;	// 最多向下移动几次
	public int m_iPreDragVPixel;		// 每次移动的像素
	public int m_iFirstVPaddingPixel;	// 最顶端离第一个对齐的间隔像素

	private int m_iCurMoveVIndex;	// 当前在第几个移动单位位置

	// 自动的水平滚轮参数
	public bool m_bAutoHDragProcess;
	// 快速滚轮的拖动速度
	public int m_iQuickHDragSpeed = 200;
	// 快速滚动的跨度比值
	public float m_fQuickHDragScale = 4;
	// 快速滚动后的回复帧数
	public int m_iQuickHDragRecoverFrame = 15;

	public int m_iDragHMaxMoveIndex;	// 最多向左移动几次
	public int m_iPreDragHPixel;		// 每次移动的像素
	public int m_iFirstHPaddingPixel;	// 第一个对齐位置

	private int m_iCurMoveHIndex;	// 当前在第几个移动单位位置





	public Vector2 DragValue
	{
		get
		{
			return m_DragValue;
		}
		set
		{
			m_DragValue = value;
		}
	}

	/// <summary>
	/// 开始拖动回复
	/// </summary>
	/// <param name="pos">设定需要回复到的目标位置</param>
	/// <param name="frameCon">需要用多少帧回复到目标位置.frameCon:从当前帧开始frameCon帧后，回复到pos位置</param>
	public void EnableDragRecover(Vector2 pos, int frameCon)
	{
		// With frameCon 0 the old step vector stays, but the counter is also 0, so the next
		// UIUpdate snaps straight to pos. Example: DragValue.x -30, pos.x -100 and frameCon 10
		// give a step of -7 per frame.
		m_bIsDragRecover = true;
		m_DragRecoverPos = pos;
		if (frameCon != 0)
		{
			m_DragRecoverVector = (pos  - m_DragValue) * (1f/ frameCon);
		}
		
		m_DragRecoverFrameCon = frameCon;
		m_DragRecoverMaxFrameCon = frameCon;
	}









	


	// 当前的序号
	public int CurMoveVIndex
	{
		set
		{
			m_iCurMoveVIndex = value;
		}
		get
		{
			return m_iCurMoveVIndex;
		}
	}
	/// <summary>
	/// 结束拖动时的垂直滚动位置计算
	/// </summary>
	/// <param name="dragValue"></param>
	/// <param name="tagMoveIndex">要滑动到的序号</param>
	/// <returns>偏移量</returns>
	public float CalDragEndVValue(float dragValue, ref int tagMoveIndex)
	{
		// Truncates the drag to whole slots, negated so that dragging toward negative values
		// raises the index; a leftover over half a slot adds one more in the drag's direction.
		// Example with 100-pixel slots: -250 gives 2 (remainder 50 is not over half) and -260
		// gives 3. The sum with the current index is clamped to 0..m_iDragVMaxMoveIndex.
		int iMoveCount = (int)(dragValue/m_iPreDragVPixel * -1);

		int iAdditionalCon = 0;
		// 按照拖动的位置计算向哪个方位滚动
		if (Mathf.Abs(dragValue % m_iPreDragVPixel) > (m_iPreDragVPixel /2f))
		{
			if (dragValue > 0)
			{
				iAdditionalCon--;
			}
			else
			{
				iAdditionalCon++;
			}
		}
		int iMoveIndex = m_iCurMoveVIndex + iMoveCount + iAdditionalCon;
		if (iMoveIndex < 0)
		{
			iMoveIndex = 0;
		}
		if (iMoveIndex >= m_iDragVMaxMoveIndex)
		{
			iMoveIndex = m_iDragVMaxMoveIndex;
		}
		tagMoveIndex = iMoveIndex;

		return iMoveIndex * m_iPreDragVPixel;
	}

	/// <summary>
	/// 使用缺省的垂直拖动过程
	/// </summary>
	public void DefaultVDraging()
	{
		// Adds the movement since the previous sample to DragValue.x and clamps it to the slot
		// range. Example: padding 10, max index 5 and 100-pixel slots give -490..10.
		float fDragValue = m_DragInfo.m_CurPos.x - m_DragInfo.m_PrePos.x;
		m_DragValue.x += fDragValue;

		float fMax = m_iFirstVPaddingPixel;
		if (m_DragValue.x > fMax)
		{
			m_DragValue.x = fMax;
		}

		float fMin = m_iDragVMaxMoveIndex * m_iPreDragVPixel * -1;
		fMin += fMax;
		if (m_DragValue.x < fMin)
		{
			m_DragValue.x = fMin;
		}

	}

	/// <summary>
	/// 缺省的垂直拖动结束过程
	/// </summary>
	public void DefaultVDragEnd(int recoverFrame)
	{
		// Measured from the touch-down point. A quick flick is replaced by a fixed jump of slot
		// size times m_fQuickVDragScale in the same direction, taken over
		// m_iQuickVDragRecoverFrame frames; for example 100 * 4 = 400 moves four slots.
		float iDragValue = m_DragInfo.m_CurPos.x - m_DragInfo.m_TouchPos.x;
		if (IsQuickVDrag())
		{
			float iSpeed = (float)m_iPreDragVPixel * m_fQuickVDragScale;
			if (iDragValue < 0)
			{
				iSpeed *= -1;
			}
			ManualVDragEnd(m_iQuickVDragRecoverFrame, iSpeed);
		}
		else
		{
			ManualVDragEnd(recoverFrame, iDragValue);
		}
	}

	/// <summary>
	/// 手动的垂直拖动结束过程
	/// </summary>
	/// <param name="delX">XY都可以</param>
	public void ManualVDragEnd(int recoverFrame, float delX)
	{
		int iMoveIndex = 0;
		float destX = CalDragEndVValue(delX, ref iMoveIndex);
		// 记录下当前的序号
		m_iCurMoveVIndex = iMoveIndex;

		// The rest position is the negated slot offset plus the top padding. For example, index 3
		// with 100-pixel slots and padding 10 gives x = -290.
		float fFirstV = m_iFirstVPaddingPixel;
		EnableDragRecover(new Vector2(destX * -1 + fFirstV, 0), recoverFrame);
	}

	/// <summary>
	/// 快速的垂直拖动
	/// </summary>
	public bool IsQuickVDrag()
	{
		if (m_IsDraging == false)
		{
			return false;
		}
		if (m_DragTime == 0)
		{
			return false;
 		}
		// Speed in pixels per second, since m_DragTime sums Time.deltaTime; 300 pixels in 0.5 s is
		// 600, above the default 200.
		float fSpeed = Mathf.Abs((m_DragInfo.m_TouchPos.x - m_DragInfo.m_CurPos.x) / m_DragTime);
		return (fSpeed > m_iQuickVDragSpeed);
	}







	
	// 当前的序号
	public int CurMoveHIndex
	{
		set
		{
			m_iCurMoveHIndex = value;
		}
		get
		{
			return m_iCurMoveHIndex;
		}
	}
	/// <summary>
	/// 结束拖动时的水平滚动位置计算
	/// </summary>
	/// <param name="dragValue"></param>
	/// <param name="tagMoveIndex">要滑动到的序号</param>
	/// <returns>偏移量</returns>
	public float CalDragEndHValue(float dragValue, ref int tagMoveIndex)
	{
		int iMoveCount = (int)(dragValue * -1/ m_iPreDragHPixel);

		int iAdditionalCon = 0;
		// 按照拖动的位置计算向哪个方位滚动
		if (Mathf.Abs(dragValue % m_iPreDragHPixel) > (m_iPreDragHPixel /2f))
		{
			if (dragValue > 0)
			{
				iAdditionalCon--;
			}
			else
			{
				iAdditionalCon++;
			}
		}
		int iMoveIndex = m_iCurMoveHIndex + iMoveCount + iAdditionalCon;
		if (iMoveIndex < 0)
		{
			iMoveIndex = 0;
		}
		if (iMoveIndex >= m_iDragHMaxMoveIndex)
		{
			iMoveIndex = m_iDragHMaxMoveIndex;
		}
		tagMoveIndex = iMoveIndex;

		// Uses the same slot rounding as CalDragEndVValue, but returns the offset already negated.
		return iMoveIndex * m_iPreDragHPixel * -1;
	}
	/// <summary>
	/// 使用缺省的水平拖动过程
	/// </summary>
	public void DefaultHDraging()
	{
		float fDragValue = m_DragInfo.m_CurPos.y - m_DragInfo.m_PrePos.y;
		m_DragValue.y += fDragValue;
		
		// Unlike the vertical clamp, this range allows one extra slot past each rest end: with
		// padding 10, max index 5 and 100-pixel slots it is -590..110, while rest targets span
		// -490..10.
		if (m_DragValue.y > m_iFirstHPaddingPixel + m_iPreDragHPixel)
		{
			m_DragValue.y = m_iFirstHPaddingPixel + m_iPreDragHPixel;
		}
		
		float fMin = (((m_iDragHMaxMoveIndex + 1) * m_iPreDragHPixel) - m_iFirstHPaddingPixel) * -1;
		if (m_DragValue.y < fMin)
		{
			m_DragValue.y = fMin;
		}	
	}
	/// <summary>
	/// 缺省的水平拖动结束过程
	/// </summary>
	public void DefaultHDragEnd(int recoverFrame)
	{
		// 水平拖动的总距离
		float iDragValue =  m_DragInfo.m_CurPos.y - m_DragInfo.m_TouchPos.y;
		
		if (IsQuickHDrag())
		{
			float iSpeed = (float)m_iPreDragHPixel * m_fQuickHDragScale;
			if (iDragValue < 0)
			{
				iSpeed *= -1;
			}
			int iMoveIndex = 0;
			// Called only for the index it would pick; the returned offset is dropped and
			// m_iCurMoveHIndex is not changed here.
			CalDragEndHValue(iSpeed, ref iMoveIndex);
			// A flick that would not change the index snaps back to the current index.
			if (iMoveIndex != m_iCurMoveHIndex)
			{
				// 进行快速滚动
				ManualHDrag(m_iQuickHDragRecoverFrame, iSpeed);
			}
			else
			{
				ManualHDrag(m_iQuickHDragRecoverFrame, 0);
			}
			
		}
		else
		{
			ManualHDrag(recoverFrame, iDragValue);
		}
	}
	/// <summary>
	/// 手动的水平拖动结束过程
	/// </summary>
	/// <param name="delY"></param>
	public void ManualHDrag(int recoverFrame, float delY)
	{
		int iMoveIndex = 0;
		float destY = CalDragEndHValue(delY, ref iMoveIndex);
		// 记录下当前的序号
		m_iCurMoveHIndex = iMoveIndex;
		
		float fFirstH = m_iFirstHPaddingPixel;
		EnableDragRecover(new Vector2(0, destY + fFirstH), recoverFrame);
	}

	/// <summary>
	/// 快速的水平拖动
	/// </summary>
	public bool IsQuickHDrag()
	{
		if (m_IsDraging == false)
		{
			return false;
		}
		if (m_DragTime == 0)
		{
			return false;
		}
		float fSpeed = Mathf.Abs((m_DragInfo.m_TouchPos.y - m_DragInfo.m_CurPos.y) / m_DragTime);
		return (fSpeed > m_iQuickHDragSpeed);
	}



	private void _DetecteDrag()
	{
		if (MGameInput.IsTouch() == true && m_IsDraging== false)
		{
		
			m_DragInfo.m_CurPos.x = MGameInput.Position.x;
			// Touch y is flipped with Screen.height so it matches the top-left origin of GUI
			// rects.
			m_DragInfo.m_CurPos.y = Screen.height - MGameInput.Position.y;

			// At touch-down Pre and Touch equal Cur, so the first DefaultVDraging or
			// DefaultHDraging call adds zero.
			m_DragInfo.m_TouchPos = m_DragInfo.m_CurPos;
			m_DragInfo.m_PrePos = m_DragInfo.m_CurPos;
			if (CalScreenRect().Contains(m_DragInfo.m_CurPos) == true)
			{
				m_DragInfo.m_IsDragEnd = false;
				m_IsDraging = true;
				m_DragTime = 0;
				if (OnDraging != null)
				{
					OnDraging(this, m_DragInfo);
				}
				if (m_bAutoVDragProcess == true)
				{
					DefaultVDraging();
				}
				if (m_bAutoHDragProcess == true)
				{
					DefaultHDraging();
				}
			}
		
		}
		else if (m_IsDraging == true)
		{
		
			m_DragInfo.m_PrePos = m_DragInfo.m_CurPos;
			m_DragInfo.m_CurPos.x = MGameInput.Position.x;
			m_DragInfo.m_CurPos.y = Screen.height - MGameInput.Position.y;

			m_DragInfo.m_IsDragEnd = false;
			
			// 拖动时间计时
			m_DragTime += Time.deltaTime;
			
			if (MGameInput.IsTouchEnd() == true )
			{
				// The end routines run while m_IsDraging is still true, which IsQuickVDrag and
				// IsQuickHDrag need; recoverFrame 0 makes a slow release snap on the next update.
				m_DragInfo.m_IsDragEnd = true;
				if (m_bAutoVDragProcess == true)
				{
					DefaultVDragEnd(0);
				}
				if (m_bAutoHDragProcess == true)
				{
					DefaultHDragEnd(0);
				}

				if (OnDragEnd != null)
				{
					OnDragEnd(this, m_DragInfo);
				}
				m_IsDraging = false;
			}
			else
			{
				if (OnDraging != null)
				{
					OnDraging(this, m_DragInfo);
				}
				if (m_bAutoVDragProcess == true)
				{
					DefaultVDraging();
				}
				if (m_bAutoHDragProcess == true)
				{
					DefaultHDraging();
				}
			}
		}
		else if (m_DragInfo.m_IsDragEnd == true)
		{															
			
			// Clears the end flag left set on the release frame, on a later update with no drag in
			// progress and no new touch.
			m_DragInfo.m_IsDragEnd = false;
			m_IsDraging = false;
			m_DragTime = 0;		
		}
	}

	

	protected override void UIUpdate()
	{
		_DetecteDrag();
		// Runs after drag detection and does not check m_bVisible. Each step adds the vector, and
		// the update after the last step assigns the exact target, so a recovery over frameCon
		// frames takes frameCon + 1 updates.
		if (m_bIsDragRecover == true)
		{
			if (m_DragRecoverFrameCon <= 0)
			{
				m_DragValue = m_DragRecoverPos;
				m_bIsDragRecover = false;
				m_DragRecoverFrameCon = 0;
			}
			else
			{
				m_DragRecoverFrameCon--;
				m_DragValue += m_DragRecoverVector;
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

		// If no touch has been tracked yet, the drag distance here is zero and the drag is not
		// quick, so this snaps to the slot of the current index (0 unless set first through
		// CurMoveVIndex or CurMoveHIndex). Nothing runs when both flags or neither flag is set.
		if (m_bAutoVDragProcess == true && m_bAutoHDragProcess == false)
		{
			DefaultVDragEnd(0);
		}
		if (m_bAutoHDragProcess == true && m_bAutoVDragProcess == false)
		{
			DefaultHDragEnd(0);
		}

	}
	
	// Update is called once per frame
	void Update () {
	}
}
