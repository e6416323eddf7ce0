/*
 * A Unity component that shows a grid of m_iColCount by m_iRowCount cells, clipped to
 * m_rFrameRect, with each visible cell drawn by the m_fnOnGUI callback. Touch drags, flicks and
 * the mouse wheel scroll the grid. Each frame Update reads input and runs one of three motions: a
 * fling while velocity remains, finger-following while touched, or otherwise easing back so the
 * selected cell reaches its target offset. The scroll offset lives in m_rContentRect.x/y;
 * _UpdateIndex turns that offset into the selected column and row, and _OnReposition turns the
 * index back into a target offset. Initialize sizes the content and padding from the layout
 * fields, so call it again after changing them.
 */
using UnityEngine;
using System;

public class CUIScrollMenu : MonoBehaviour
{
	public string	m_sName;
	
	public Rect		m_rFrameRect	= new Rect(0,0, 320, 240);

	/// <summary>
	/// Position is the scroll offset of the content inside the frame, going negative as later cells
	/// come into view; size is the full scrollable extent set by Initialize.
	/// </summary>
	Rect			m_rContentRect	= new Rect(0,0, 0,0);
	/// <summary>
	/// Reused for every cell in OnGUI; only x and y change per cell, and the size comes from
	/// Initialize.
	/// </summary>
	Rect			m_rGridRect		= new Rect(0,0, 0,0);

	public GUISkin	m_Skin;
	public int		m_iGUIDepth;

	public int		m_iColCount			= 1;
	public int		m_iRowCount			= 1;

	public float	m_fGridSpanX		= 0;
	public float	m_fGridSpanY		= 0;
	public float	m_fGridWidth		= 60;
	public float	m_fGridHeight		= 30;

	public float	m_iUserPaddingX		= 0;
	public float	m_iUserPaddingY		= 0;
	/// <summary>
	/// Effective padding, taken by Initialize either from centering or from the user padding.
	/// </summary>
	float			m_iPaddingX			= 0;
	float			m_iPaddingY			= 0;

	int				m_iColIdx			= 0;
	int				m_iRowIdx			= 0;

	/// <summary>
	/// Lets an axis be dragged even when it has a single cell; otherwise a single-cell axis stays
	/// fixed.
	/// </summary>
	bool			m_bAlwaysDraggableX	= false;
	bool			m_bAlwaysDraggableY	= false;

	public Action	m_fnOnGUIBegin;
	public Action	m_fnOnGUIEnd;

	public Action<int, int> m_fnOnGUI;

	/// <summary>
	/// Invoked only through _Move, so drags and flings report here, but reposition steps and
	/// UserMoveX/UserMoveY do not.
	/// </summary>
	public Action<float, float>	m_fnOnMoved;

	public bool bAlwaysDraggableX		{ set { m_bAlwaysDraggableX			= value; } }
	public bool bAlwaysDraggableY		{ set { m_bAlwaysDraggableY			= value; } }

	public int iColIdx					{ get { return m_iColIdx			; } }
	public int iRowIdx					{ get { return m_iRowIdx			; } }

	public float fOffsetX				{ get { return m_rContentRect.x		; } set { m_rContentRect.x = value; } }
	public float fOffsetY				{ get { return m_rContentRect.y		; } set { m_rContentRect.y = value; } }

	//--------------------------------
	public void	UserMoveX(float x) {
		// m_bUserMove makes the next idle Update skip _OnReposition once, so the offset is not
		// pulled straight back toward the index; the drag direction is also locked to this axis.
		m_bUserMove = true;

		m_dragDir = DragDir.horizontal;
		_MoveX(x);
		_UpdateIndex();
	}
	public void	UserMoveY(float y) {
		m_bUserMove = true;

		m_dragDir = DragDir.vertical;
		_MoveY(y);
		_UpdateIndex();
	}

	/// <summary>
	/// Shifts the content by both deltas and reports them through m_fnOnMoved.
	/// </summary>
	void _Move(float x, float y) {
		_MoveX(x);
		_MoveY(y);

		if ( m_fnOnMoved != null ) m_fnOnMoved(x, y);
	}
	void _MoveX(float fMoveX) {
		m_rContentRect.x	+= fMoveX;
	}
	void _MoveY(float fMoveY) {
		m_rContentRect.y	+= fMoveY;
	}

	/// <summary>
	/// Fling state in units per second. Velocity loses m_fSlideDeceleration per second, or the much
	/// larger outside value while the content is past a frame edge, and stops once it is at or
	/// below m_fSlideSpeedMin.
	/// </summary>
	Vector2	m_vSlideVelocity	= Vector2.zero;
	float	m_fSlideDeceleration= 3000.0f;
	float	m_fOutsideDeceleration= 30000.0f;
	float	m_fSlideSpeedMin	= 300.0f;
	float	m_fSlideSpeedMax	= 3000.0f;
	/// <summary>
	/// m_fRepositionSpeed is the current easing speed. It is reset to this original value on a
	/// grabbing touch and again once both axes reach their target.
	/// </summary>
	float	m_fOrgRepositionSpeed = 800.0f;
	float	m_fRepositionSpeed;

	/// <summary>
	/// In swipe mode, a release faster than this steps the index by one cell instead of flinging.
	/// </summary>
	float	m_fSwipeSpeedMin	= 500.0f;

	bool	m_bUserMove			= false;
	/// <summary>
	/// Set by GotoCol and GotoRow so that the next touch release does not start a fling; cleared on
	/// any touch begin.
	/// </summary>
	bool	m_bGoto				= false;
	bool	m_bTouched			= false;
	bool	m_bDragged			= false;

	public bool	m_bSwipeMode	= false;

	public Vector2
			velocity			{ get { return m_vSlideVelocity; } }
	public float
			fSlideSpeedMin		{ get { return m_fSlideSpeedMin; } }
	public float
			fOrgRepositionSpeed	{ get { return m_fOrgRepositionSpeed; } }

	/// <summary>
	/// Stays true while a drag direction is locked, which lasts until _OnReposition reaches the
	/// target on that axis.
	/// </summary>
	public bool
			bDragged			{ get { return m_bDragged || m_dragDir != DragDir.none; } }

	public bool m_bAlignCenterX	= true;
	public bool m_bAlignCenterY	= true;

	/// <summary>
	/// The first axis that moves during a drag; the other axis is held still until the lock is
	/// released.
	/// </summary>
	enum DragDir { none, horizontal, vertical, }
	DragDir	m_dragDir			= DragDir.none;

	bool	m_bLocked			= false;
	public bool	bLocked { set { m_bLocked = value; } get { return m_bLocked; } }

	/// <summary>
	/// When set, reposition does not bring the selected cell to its place; it only pulls the
	/// content back when it has been dragged past a frame edge.
	/// </summary>
	bool	m_bNoPeposition		= false;
	public bool	bNoPeposition {
		set {
			m_bNoPeposition = value;
		}
		get {
			return m_bNoPeposition;
		}
	}

	/// <summary>
	/// Clamps both indices into the grid. With a count of zero, an index of zero falls into the
	/// upper branch and becomes -1.
	/// </summary>
	void _TruncateIndex() {
		if ( iColIdx < 0 ) m_iColIdx = 0;
		else if ( iColIdx >= m_iColCount ) m_iColIdx = m_iColCount-1;

		if ( iRowIdx < 0 ) m_iRowIdx = 0;
		else if ( iRowIdx >= m_iRowCount ) m_iRowIdx = m_iRowCount-1;
	}

	/// <summary>
	/// Delta time is measured with realtimeSinceStartup, so motion ignores Time.timeScale.
	/// </summary>
	float m_fLastRealTime;
	float m_fDeltaTime;

	void OnDestroy() {
		MRelease.ClearAllObjectPoint(this);
	}

	void Awake()
	{
		// Without a caller-supplied drawer, each cell shows a box labeled with its coordinates,
		// white when it is the selected cell and gray otherwise.
		if ( m_fnOnGUI == null ) {
			m_fnOnGUI = (int iColIdx, int iRowIdx) => {
				GUI.color = (iColIdx == m_iColIdx && iRowIdx == m_iRowIdx) ? Color.white : Color.gray;
				GUI.Box(new Rect(0,0, m_fGridWidth, m_fGridHeight), "( " + iColIdx + ", " + iRowIdx + " )");
			};
		}
	}
	
	// Use this for initialization
	void Start () {
		// Seeds the timer so the first Update gets a small delta.
		m_fLastRealTime	= Time.realtimeSinceStartup;

		m_fRepositionSpeed	= m_fOrgRepositionSpeed;

		Initialize ();
	}

	public void
	Initialize()
	{
		m_rGridRect.width	= m_fGridWidth;
		m_rGridRect.height	= m_fGridHeight;

		// Centering pads by half the frame space left beside one cell, so the first and last cells
		// can sit in the middle; a frame of 320 and a cell of 60 give padding 130.
		m_iPaddingX	= m_bAlignCenterX ? (m_rFrameRect.width  - m_fGridWidth ) * 0.5f : m_iUserPaddingX;
		m_iPaddingY	= m_bAlignCenterY ? (m_rFrameRect.height - m_fGridHeight) * 0.5f : m_iUserPaddingY;

		// Cells plus gaps plus padding on both sides; for example, 3 columns of 60 with span 10
		// and padding 130 give 180 + 20 + 260 = 460.
		m_rContentRect.width = m_iColCount * m_fGridWidth  + (m_iColCount-1) * m_fGridSpanX + m_iPaddingX * 2;
		m_rContentRect.height= m_iRowCount * m_fGridHeight + (m_iRowCount-1) * m_fGridSpanY + m_iPaddingY * 2;

		// Without centering, the trailing side gets the frame space left beside one cell instead
		// of the user padding. This lets the last cell scroll to the same position as the first
		// while the content still covers the frame.
		if ( ! m_bAlignCenterX ) {
			float fEmpty = m_rFrameRect.width - m_fGridWidth;
			if ( fEmpty < 0.0f ) fEmpty = 0.0f;

			m_rContentRect.width += fEmpty - m_iPaddingX;
		}

		if ( ! m_bAlignCenterY ) {
			float fEmpty = m_rFrameRect.height - m_fGridHeight;
			if ( fEmpty < 0.0f ) fEmpty = 0.0f;

			m_rContentRect.height += fEmpty - m_iPaddingY;
		}

		// Re-derives the indices from the current offset under the new layout.
		_UpdateIndex();
	}

	// Update is called once per frame
	void Update ()
	{
		m_fDeltaTime 	= Time.realtimeSinceStartup - m_fLastRealTime;
		m_fLastRealTime	= Time.realtimeSinceStartup;

		// A touch that begins inside the frame grabs the menu and stops any fling. Any touch
		// begin, inside or outside, cancels a pending Goto.
		if ( MGameInput.IsTouchBegan() ) {
			if ( CUICommon.Scale(m_rFrameRect).Contains(MGameInput.PositionFromLeftTop) ) {
				m_bTouched	= true;
				m_vSlideVelocity = Vector2.zero;
				m_fRepositionSpeed = m_fOrgRepositionSpeed;
			}
			
			m_bGoto		= false;
		} else if ( MGameInput.IsTouchEnd() ) {
			// On release after a grab, the finger's drag velocity becomes the fling. It is
			// quartered when the content is past an edge and capped at m_fSlideSpeedMax.
			if ( m_bTouched && ! m_bGoto && ! m_bLocked ) {
				m_vSlideVelocity = MGameInput.vDragVelocity;
				if ( _IsOutside() ) m_vSlideVelocity *= 0.25f;
				if ( m_vSlideVelocity.magnitude > m_fSlideSpeedMax ) {
					m_vSlideVelocity = m_fSlideSpeedMax * m_vSlideVelocity.normalized;
				}

				// Keeps only the dominant axis. If that axis contradicts the locked drag
				// direction, the fling is dropped entirely.
				if ( Mathf.Abs(m_vSlideVelocity.x) > Mathf.Abs(m_vSlideVelocity.y) && m_dragDir != DragDir.vertical ) {
					m_vSlideVelocity.y = 0.0f;
				} else if ( Mathf.Abs(m_vSlideVelocity.x) <= Mathf.Abs(m_vSlideVelocity.y) && m_dragDir != DragDir.horizontal ) {
					m_vSlideVelocity.x = 0.0f;
				} else {
					m_vSlideVelocity = Vector2.zero;
				}

				// After filtering, the velocity lies on one axis, so normalizing and casting gives
				// ±1 and moves the index one cell against the flick. For example, (-800,0)
				// increases the column index by 1. The fling is then zeroed so reposition animates
				// to the new cell.
				if ( m_bSwipeMode ) {
					if ( MGameInput.vDragVelocity.magnitude > m_fSwipeSpeedMin ) {
						m_vSlideVelocity.Normalize();

						m_iColIdx -= (int) m_vSlideVelocity.x;
						m_iRowIdx -= (int) m_vSlideVelocity.y;

						_TruncateIndex();
					}

					m_vSlideVelocity = Vector2.zero;
				}
			}
			
			m_bTouched	= false;
		} else if ( Input.mouseScrollDelta.y != 0 ) {
			if ( m_iRowCount > 1 || m_bAlwaysDraggableY ) {
				if ( CUICommon.Scale(m_rFrameRect).Contains(MGameInput.PositionFromLeftTop) ) {
					if ( Mathf.Sign(m_vSlideVelocity.y) != Mathf.Sign(Input.mouseScrollDelta.y) )
						m_vSlideVelocity.y = 0.0f;
					m_vSlideVelocity.y += Input.mouseScrollDelta.y * m_fSlideSpeedMin * 2;
					if ( _IsOutside() ) m_vSlideVelocity *= 0.75f;
					if ( m_vSlideVelocity.magnitude > m_fSlideSpeedMax ) {
						m_vSlideVelocity = m_fSlideSpeedMax * m_vSlideVelocity.normalized;
					}
				}
			}
		}

		// Only one motion runs per frame. Reposition runs only when there is no fling and no
		// active grab.
		if ( m_vSlideVelocity != Vector2.zero ) {
			_OnSlide();
			_UpdateIndex();
		} else if ( m_bTouched && ! m_bLocked ) {
			_OnDrag();
			// During a fast swipe the index is not updated, so the step taken on release counts
			// from the index held before the flick.
			if ( ! m_bSwipeMode || MGameInput.vDragVelocity.magnitude < m_fSwipeSpeedMin ) {
				_UpdateIndex();
			}
			if ( MGameInput.vDragOffset.magnitude > 0.0f ) m_bDragged = true;
		} else {
			if ( m_bUserMove ) {
				m_bUserMove = false;
			} else {
				_OnReposition();
			}

			m_bDragged = false;
		}
	}

	void	_OnSlide() {
		// Moves by velocity times delta on each axis that can scroll. At or below the minimum
		// speed the fling ends, and the reposition speed drops to that minimum unless the content
		// is past an edge.
		if ( m_iColCount > 1 || m_bAlwaysDraggableX ) _Move(m_vSlideVelocity.x * m_fDeltaTime, 0); 
		if ( m_iRowCount > 1 || m_bAlwaysDraggableY ) _Move(0, m_vSlideVelocity.y * m_fDeltaTime); 
		if ( m_vSlideVelocity.magnitude <= m_fSlideSpeedMin ) {
			m_vSlideVelocity = Vector2.zero;
		
			m_fRepositionSpeed = _IsOutside() ? m_fOrgRepositionSpeed : m_fSlideSpeedMin;
		} else {
			Vector2 vOldNormal	= m_vSlideVelocity.normalized;
			float	fDeceleration = _IsOutside() ? m_fOutsideDeceleration : m_fSlideDeceleration;
			// Decelerates along the current direction. If the subtraction overshoots, the
			// direction flips, and the velocity is zeroed rather than reversed.
			m_vSlideVelocity	-= fDeceleration * vOldNormal * m_fDeltaTime;
			if ( vOldNormal != m_vSlideVelocity.normalized ) m_vSlideVelocity = Vector2.zero;
		}
	}

	void	_OnDrag() {
		// Dragging past an edge moves the content a quarter as far as the finger.
		Vector2 vCalcOffset = _IsOutside() ? 0.25f * MGameInput.DragOffset : MGameInput.DragOffset;

		// Zeroes an axis if it cannot scroll, is not the dominant axis this frame, or is blocked
		// by a lock on the other axis. The first nonzero axis then takes the lock.
		if ( ((m_iColCount <= 1 && ! m_bAlwaysDraggableX) || Mathf.Abs(MGameInput.DragOffset.x) < Mathf.Abs(MGameInput.DragOffset.y)) || m_dragDir == DragDir.vertical ) {
			vCalcOffset.x = 0.0f;
		}
		
		if ( ((m_iRowCount <= 1 && ! m_bAlwaysDraggableY) || Mathf.Abs(MGameInput.DragOffset.x) >= Mathf.Abs(MGameInput.DragOffset.y)) || m_dragDir == DragDir.horizontal ) {
			vCalcOffset.y = 0.0f;
		}
		
		if ( vCalcOffset.x != 0.0f && m_dragDir != DragDir.vertical ) m_dragDir = DragDir.horizontal;
		if ( vCalcOffset.y != 0.0f && m_dragDir != DragDir.horizontal ) m_dragDir = DragDir.vertical;

		_Move(vCalcOffset.x, vCalcOffset.y);
	}

	bool	m_bTest = false;
	void	_OnReposition() {
		// This target places the selected cell where the first cell starts; column 2 with width 60
		// and span 10 gives -140.
		float	fTargetX = -m_iColIdx * (m_fGridWidth + m_fGridSpanX);
		float	fTargetY = -m_iRowIdx * (m_fGridHeight + m_fGridSpanY);

		// While the content covers the frame, nothing moves and the lock is released. Otherwise
		// each axis that is past an edge gets that edge as its target.
		if ( m_bNoPeposition ) {
			if ( ! _IsOutside() ) {
				m_dragDir = DragDir.none;
				return;
			}

			if ( m_rContentRect.xMin > 0 ) {
				fTargetX = 0.0f;
			} else if ( m_rContentRect.xMax < m_rFrameRect.width ) {
				fTargetX = m_rFrameRect.width - m_rContentRect.width;
			}

			if ( m_rContentRect.yMin > 0 ) {
				fTargetY = 0.0f;
			} else if ( m_rContentRect.yMax < m_rFrameRect.height ) {
				fTargetY = m_rFrameRect.height - m_rContentRect.height;
			}
		}

		// Steps toward the target by at most speed times delta, landing exactly once the remaining
		// distance fits in one step. Reaching the target on an axis releases a lock on that axis.
		if ( fOffsetX != fTargetX ) {
			// The local shadows the property, so this.fOffsetX is the current offset.
			float fOffsetX = fTargetX - this.fOffsetX;
			float	fOffset = m_fDeltaTime * m_fRepositionSpeed;
			
			if ( fOffsetX > fOffset ) fOffsetX = fOffset;
			else if ( fOffsetX < -fOffset ) fOffsetX = -fOffset;
			
			_MoveX(fOffsetX);
		} else if ( m_dragDir == DragDir.horizontal ) m_dragDir = DragDir.none;

		if ( fOffsetY != fTargetY ) {
			float fOffsetY = fTargetY - this.fOffsetY;
			float fOffset = m_fDeltaTime * m_fRepositionSpeed;
			
			if ( fOffsetY > fOffset ) fOffsetY = fOffset;
			else if ( fOffsetY < -fOffset ) fOffsetY = -fOffset;
			
			_MoveY(fOffsetY);
		} else if ( m_dragDir == DragDir.vertical ) m_dragDir = DragDir.none;

		// Checked after the moves, so the speed resets on the frame both targets are reached.
		if ( fOffsetX == fTargetX && fOffsetY == fTargetY ) {
			m_fRepositionSpeed = m_fOrgRepositionSpeed;
		}
	}

	void	_UpdateIndex() {
		// Adding half a cell before dividing picks the nearest cell. With width 60, span 10 and
		// offset -100: (30 + 100) / 70 = 1.86, truncated to 1. A positive offset gives a negative
		// result, which the clamp turns into 0.
		m_iColIdx = (int)(((this.m_fGridWidth  * 0.5f) - fOffsetX) / (this.m_fGridWidth  + m_fGridSpanX));
		m_iRowIdx = (int)(((this.m_fGridHeight * 0.5f) - fOffsetY) / (this.m_fGridHeight + m_fGridSpanY));

		_TruncateIndex();
	}

	/// <summary>
	/// True when the content fails to cover the frame on either axis, that is, when it sits past an
	/// edge.
	/// </summary>
	bool	_IsOutside() {
		return ! (m_rContentRect.xMin <= 0 && m_rContentRect.xMax >= m_rFrameRect.width )
		   ||  ! (m_rContentRect.yMin <= 0 && m_rContentRect.yMax >= m_rFrameRect.height);
	}
	
	void OnGUI()
	{
		if ( m_Skin ) GUI.skin = m_Skin;
		
		GUI.depth	= m_iGUIDepth;
		GUI.matrix	= CUICommon.GUIMatrix;
		
		//--------------------------------
		Rect	rOrgContentRect	= m_rFrameRect;
		// The visible region expressed in content coordinates, used to skip cells that lie outside
		// it.
		rOrgContentRect.x		= -m_rContentRect.x;
		rOrgContentRect.y		= -m_rContentRect.y;

		// Nested groups: the frame group clips, the content group applies the scroll offset, and
		// each cell gets its own group so m_fnOnGUI draws from (0,0).
		GUI.BeginGroup(m_rFrameRect);
			if ( m_bTest ) GUI.Box(m_rContentRect, string.Empty, "box");

			GUI.BeginGroup(m_rContentRect);

			if ( m_fnOnGUIBegin != null ) m_fnOnGUIBegin();

			for ( int i = 0; i < m_iColCount; ++i ) {
				m_rGridRect.x = m_iPaddingX + (i * (m_fGridWidth + m_fGridSpanX));

				// A column is drawn when it overlaps the visible span: its left edge is inside,
				// its right edge is inside, or it straddles the left boundary.
				if ( (m_rGridRect.xMin >= rOrgContentRect.xMin && m_rGridRect.xMin < rOrgContentRect.xMax)
				   ||(m_rGridRect.xMax <= rOrgContentRect.xMax && m_rGridRect.xMax > rOrgContentRect.xMin)
				   ||(m_rGridRect.xMin <= rOrgContentRect.xMin && m_rGridRect.xMax > rOrgContentRect.xMin)
				   ) {
					for ( int j = 0; j < m_iRowCount; ++j ) {
						m_rGridRect.y = m_iPaddingY + (j * (m_fGridHeight + m_fGridSpanY));

						if ( (m_rGridRect.yMin >= rOrgContentRect.yMin && m_rGridRect.yMin < rOrgContentRect.yMax)
						   ||(m_rGridRect.yMax <= rOrgContentRect.yMax && m_rGridRect.yMax > rOrgContentRect.yMin)
						   ||(m_rGridRect.yMin <= rOrgContentRect.yMin && m_rGridRect.yMax > rOrgContentRect.yMin)
						   ) {
							GUI.BeginGroup(m_rGridRect);
							if ( m_fnOnGUI != null ) m_fnOnGUI(i, j);
							GUI.EndGroup();
						}
					}
				}
			}
			if ( m_fnOnGUIEnd != null ) m_fnOnGUIEnd();

			GUI.EndGroup();
		GUI.EndGroup();
	}

	public void GotoCol(int iIndex, float fRepositionSpeed) {
		// Only sets the target and the speed, floored at m_fSlideSpeedMin; the movement happens in
		// Update's reposition branch once no fling or grab is active.
		m_iColIdx = iIndex;
		_TruncateIndex();
		
		m_bGoto = true;
		m_fRepositionSpeed = fRepositionSpeed < m_fSlideSpeedMin ? m_fSlideSpeedMin : fRepositionSpeed;
	}
	public void GotoCol(int iIndex) {
		GotoCol(iIndex, m_fOrgRepositionSpeed);
	}

	public void GotoRow(int iIndex, float fRepositionSpeed) {
		m_iRowIdx = iIndex;
		_TruncateIndex();
		
		m_bGoto = true;
		m_fRepositionSpeed = fRepositionSpeed < m_fSlideSpeedMin ? m_fSlideSpeedMin : fRepositionSpeed;
	}
	public void GotoRow(int iIndex) {
		GotoRow(iIndex, m_fOrgRepositionSpeed);
	}

}
