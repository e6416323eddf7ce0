/*
 * Tracks the first touch on screen through a component created on demand and exposes it through
 * static members. Update marks when a touch begins or ends and sets an anchor position. LateUpdate
 * turns the movement since that anchor into a per-frame drag offset and a velocity over real time,
 * then moves the anchor forward. Drag positions are flipped so that y grows downward from the top
 * of the screen.
 */
using UnityEngine;

public class MGameInput : MonoBehaviour
{
	private static bool m_bTouched = false;
	private static Vector2 m_vDragOffset = Vector2.zero;
	private static Vector2 m_vDragVelocity = Vector2.zero;
	public static Vector2 vDragOffset { get { return m_vDragOffset; } }
	public static Vector2 vDragVelocity { get { return m_vDragVelocity; } }
	
	public static bool IsTouched { get { return m_bTouched; } }
	
	/// <summary>
	/// Creates the host GameObject and the component on first access, so any static call works
	/// without scene setup; an existing host object is reused if only the component is missing.
	/// </summary>
	public static MGameInput Instance
	{
		get
		{
			if( m_Instance == null )
			{
				if( m_ObjAttached == null )
				{
					m_ObjAttached = new GameObject("MGameInputObj");
				}
				
				m_Instance = m_ObjAttached.AddComponent<MGameInput>();
			}

			return m_Instance;
		}
	}

	void Start()
	{
		// 마지막 업데이트 시간을 초기화
		m_fLastRealTime = Time.realtimeSinceStartup;
	}

	void Update()
	{
		// 프레임 갱신 시간 계산.
		m_fDeltaTime = Time.realtimeSinceStartup - m_fLastRealTime;
		// 마지막 업데이트 시간 갱신
		m_fLastRealTime = Time.realtimeSinceStartup;
		if( IsTouchBegan() )
		{
			m_bTouched = true;
			
			float x = 0f;
			float y = 0f;
			
			// The anchor is where the touch was before this frame's movement, in top-left
			// coordinates, so the first LateUpdate still reports that movement. Example: position
			// (100,300), delta (5,10) and screen height 800 give anchor (95,510).
			x = DeltaPosition.x;
			y = -DeltaPosition.y;
			
			m_TouchedPos.x = Position.x - x;
			m_TouchedPos.y = Screen.height - Position.y - y;
		}
		else if( IsTouchEnd() )
		{
			m_bTouched = false;
			// Only the offset is cleared on release; velocity keeps its last value.
			m_vDragOffset = Vector2.zero;
		}
	}
	
	void LateUpdate()
	{
		if( m_bTouched )
		{
			// The offset is the movement since the previous anchor, not since the touch began,
			// because the anchor is moved forward below every frame.
			m_vDragOffset.x = Position.x - m_TouchedPos.x;
			m_vDragOffset.y = Screen.height - Position.y - m_TouchedPos.y;
			
			float d = m_fDeltaTime;
            m_vDragVelocity = m_vDragOffset / d;
			
			m_TouchedPos.x = Position.x;
			m_TouchedPos.y = Screen.height - Position.y;
		}
	}
	
	bool _IsTouchBegan()
	{
		if( Input.touchCount > 0 )
		{
			if( Input.GetTouch(0).phase == TouchPhase.Began )
			{
				return true;
			}
		}
		
		return false;
	}
	
	bool _IsTouch()
	{
		if( Input.touchCount > 0 )
		{
			if( Input.GetTouch(0).phase == TouchPhase.Began ||
				Input.GetTouch(0).phase == TouchPhase.Moved )
			{
				return true;
			}
		}
		
		return false;
	}
	
	bool _IsTouchEnd()
	{
		if( Input.touchCount > 0 )
		{
			if( Input.GetTouch(0).phase == TouchPhase.Ended )
			{
				return true;
			}
		}
		
		return false;
	}
	
	Vector2 _Position
	{
		get
		{
			if( Input.touchCount > 0 )
			{
       			// The last known position is kept in a static field, so it stays readable after
       			// the finger lifts.
       			m_vTouchPos = Input.GetTouch(0).position;
			}

			return m_vTouchPos;
		}
	}

	Vector2 _PositionFromLeftTop
	{
		get
		{
			Vector2 vPos;

			vPos.x = Position.x;
			vPos.y = Screen.height - Position.y;

			return vPos;
		}
	}

	Vector2 _DeltaPosition
	{
		get
		{
			if( Input.touchCount > 0 )
			{			    
				return Input.GetTouch(0).deltaPosition;
			}
			
			return Vector2.zero;
		}
	}
	
	Vector2 _DragOffset
	{
		get
		{
			return m_vDragOffset;
		}
	}
	
	private static Vector2 m_vTouchPos = Vector2.zero; // real touch position
	
	private static MGameInput m_Instance;
	private static GameObject m_ObjAttached;
	
	private Vector2 m_TouchedPos = Vector2.zero;
	
	private float m_fLastRealTime;
	private float m_fDeltaTime;
	
	public static bool IsTouchBegan()
	{
		return Instance._IsTouchBegan();
	}
	
	public static bool IsTouch()
	{
		return Instance._IsTouch();
	}
	
	public static bool IsTouchEnd()
	{
		return Instance._IsTouchEnd();
	}
	
	public static Vector2 Position
	{
		get
		{
			return Instance._Position;
		}
	}

	public static Vector2 PositionFromLeftTop
	{
		get
		{
			return Instance._PositionFromLeftTop;
		}
	}
	
	public static Vector2 DeltaPosition
	{
		get
		{
			return Instance._DeltaPosition;
		}
	}

	public static Vector2 DragOffset
	{
		get
		{
			return Instance._DragOffset;
		}
	}
}
