using UnityEngine;
using System;

// The main page's ring of stations. The focused station stands at the front of the ring; a drag
// along the ring turns it and the release snaps to the nearest station; a click on a station is
// handed to m_fnOnClick (MainPage turns the ring to it, or opens it when it is already focused).
// Hit tests are made in screen space: the ring is an ellipse around m_vScreenCenter (fractions of
// the screen), with the front at the bottom. The station objects are placed on the same ring
// around this object every frame.
public class CUIOrbitMenu : MonoBehaviour
{
	public GameObject[]	Station;
	public bool			m_bHorizontal		= true;
	public float		m_fParticleSize		= 1f;

	public Vector2		m_vScreenCenter		= new Vector2(0.5f, 0.48f);
	public Vector2		m_vScreenRadius		= new Vector2(0.32f, 0.08f);
	public float		m_fHitRadius		= 60f;
	public float		m_fRadius			= 3f;
	public float		m_fDragPerStation	= 200f;		// pixels of drag that turn the ring by one station
	public float		m_fDragThreshold	= 10f;
	public float		m_fTurnSpeed		= 8f;

	public Action<int>							m_fnOnChangeIndex;
	public Action<CUIOrbitMenu, int, string>	m_fnOnClick;

	int		m_iFocusIndex;
	float	m_fRotation;		// in stations: the station at this index stands at the front
	float	m_fTarget;
	bool	m_bPause;
	bool	m_bPressed;
	bool	m_bDragging;
	Vector2	m_vPressPos;
	float	m_fPressRotation;
	Vector3	m_vLinePos;

	public int iFocusIndex	{ get { return m_iFocusIndex; } }
	public bool IsDragging	{ get { return m_bDragging; } }
	public bool bPause
	{
		get { return m_bPause; }
		set
		{
			m_bPause = value;
			if (m_bPause && m_bPressed)
			{
				_Release(false);
			}
		}
	}

	int _Count { get { return (Station != null) ? Station.Length : 0; } }

	public void InitMenuIndex(int iIndex)
	{
		if (_Count == 0)
			return;
		m_iFocusIndex = _Wrap(iIndex);
		m_fRotation = m_fTarget = m_iFocusIndex;
		_PlaceStations();
		if (m_fnOnChangeIndex != null) m_fnOnChangeIndex(m_iFocusIndex);
	}

	// Turns the ring the short way round to the station and makes it the focus.
	public void GotoStation(int iIndex)
	{
		if (_Count == 0)
			return;
		m_iFocusIndex = _Wrap(iIndex);
		float fDelta = Mathf.Repeat(m_iFocusIndex - m_fRotation, _Count);
		if (fDelta > _Count * 0.5f) fDelta -= _Count;
		m_fTarget = m_fRotation + fDelta;
		if (m_fnOnChangeIndex != null) m_fnOnChangeIndex(m_iFocusIndex);
	}

	public void SetLineRenderPos(Vector3 pos)
	{
		m_vLinePos = pos;
		_UpdateLine();
	}

	// Screen position (origin bottom-left) of a station on the ring at the current rotation.
	Vector2 _StationScreenPos(int iIndex)
	{
		float fAngle = _Angle(iIndex);
		float fSide = Mathf.Sin(fAngle), fDepth = Mathf.Cos(fAngle);
		Vector2 c = new Vector2(m_vScreenCenter.x * Screen.width, m_vScreenCenter.y * Screen.height);
		if (m_bHorizontal)
			return new Vector2(c.x + fSide * m_vScreenRadius.x * Screen.width, c.y - fDepth * m_vScreenRadius.y * Screen.height);
		return new Vector2(c.x - fDepth * m_vScreenRadius.y * Screen.width, c.y - fSide * m_vScreenRadius.x * Screen.height);
	}

	void Update()
	{
		if (_Count == 0)
			return;

		if (!m_bPause)
		{
			_HandleInput();
		}

		if (!m_bDragging)
		{
			m_fRotation = Mathf.Lerp(m_fRotation, m_fTarget, Mathf.Min(1f, m_fTurnSpeed * Time.deltaTime));
			if (Mathf.Abs(m_fRotation - m_fTarget) < 0.001f)
			{
				// Keeps the rotation within one turn once the ring stands still.
				m_fRotation = m_fTarget = m_iFocusIndex;
			}
		}
		_PlaceStations();
		_UpdateLine();
	}

	void _HandleInput()
	{
		Vector2 mouse = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		if (Input.GetMouseButtonDown(0))
		{
			m_bPressed = true;
			m_vPressPos = mouse;
			m_fPressRotation = m_fRotation;
		}
		if (!m_bPressed)
			return;

		Vector2 vMove = mouse - m_vPressPos;
		float fMove = m_bHorizontal ? vMove.x : -vMove.y;
		if (!m_bDragging && vMove.magnitude > m_fDragThreshold)
		{
			m_bDragging = true;
		}
		if (m_bDragging)
		{
			// Dragging to the left brings the stations on the right to the front.
			m_fRotation = m_fTarget = m_fPressRotation - fMove / m_fDragPerStation;
		}

		if (!Input.GetMouseButton(0))
		{
			_Release(true);
		}
	}

	void _Release(bool bClick)
	{
		m_bPressed = false;
		if (m_bDragging)
		{
			m_bDragging = false;
			GotoStation(Mathf.RoundToInt(m_fRotation));
			return;
		}
		if (!bClick)
			return;

		int iHit = _HitStation(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
		if (iHit < 0)
			return;
		if (m_fnOnClick != null)
		{
			m_fnOnClick(this, iHit, Station[iHit].name);
		}
		else if (iHit != m_iFocusIndex)
		{
			GotoStation(iHit);
		}
	}

	// The station nearest the point within the hit radius; the front one wins a tie.
	int _HitStation(Vector2 point)
	{
		int iBest = -1;
		float fBest = m_fHitRadius;
		for (int i = 0; i != _Count; ++i)
		{
			if (Station[i] == null || !Station[i].activeSelf)
				continue;
			float fDist = Vector2.Distance(point, _StationScreenPos(i)) - Mathf.Cos(_Angle(i));
			if (fDist <= fBest)
			{
				fBest = fDist;
				iBest = i;
			}
		}
		return iBest;
	}

	void _PlaceStations()
	{
		for (int i = 0; i != _Count; ++i)
		{
			if (Station[i] == null)
				continue;
			float fAngle = _Angle(i);
			float fSide = Mathf.Sin(fAngle), fDepth = Mathf.Cos(fAngle);
			Vector3 vLocal = m_bHorizontal ? new Vector3(fSide * m_fRadius, 0f, -fDepth * m_fRadius) : new Vector3(0f, -fSide * m_fRadius, -fDepth * m_fRadius);
			Station[i].transform.position = transform.TransformPoint(vLocal);
			// Stations at the back of the ring are drawn smaller.
			Station[i].transform.localScale = Vector3.one * m_fParticleSize * (0.75f + 0.25f * fDepth);
		}
	}

	void _UpdateLine()
	{
		LineRenderer line = GetComponent<LineRenderer>();
		if (line == null || _Count == 0 || Station[m_iFocusIndex] == null)
			return;
		line.SetPosition(0, Station[m_iFocusIndex].transform.position);
		line.SetPosition(1, m_vLinePos);
	}

	float _Angle(int iIndex)
	{
		return (iIndex - m_fRotation) * 2f * Mathf.PI / _Count;
	}

	int _Wrap(int iIndex)
	{
		return ((iIndex % _Count) + _Count) % _Count;
	}
}
