/*
 * Draws a level-selection screen with Unity's immediate-mode GUI: a horizontal strip of onslaught
 * buttons above a window of wave pages, where each onslaught owns a column of pages of 8 waves.
 * LevelShowcase reads unlock and perfect flags from MPlayerPrefab and turns touch input into
 * drags, flings and snap-back motion. It moves the button strip and every CLevelShowcase page
 * together, so the selected onslaught and page end up at offset zero. Update and LateUpdate track
 * the touch and move things, while OnGUI draws the windows, and each CLevelShowcase culls and
 * draws its own page. Pressing an unlocked wave stores the selection and loads the loading scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class LevelShowcase : MonoBehaviour
{
	public GUISkin m_Skin; // skin to apply
	Rect m_rTypeWindowPos;
	Rect m_rShowcaseWindowPos = new Rect(30, 375, 437, 260);

	/// <summary>
	/// Axis a drag is locked to. It is set on the first moving frame and cleared only by the
	/// snap-back code once the selected item sits exactly at offset zero, so a horizontal drag
	/// blocks vertical dragging until the snap finishes.
	/// </summary>
	enum DragDir
	{
		none,
		horizontal,
		vertical,
	};

	DragDir m_dragDir;
	/// <summary>
	/// 0 = no drag, 1 = drag started inside the onslaught window, 2 = drag started inside the wave
	/// window. The value decides which axes may move and which coordinate space _MoveShowcaseX
	/// treats its argument in.
	/// </summary>
	int m_iDragWindow = 0;
	/// <summary>
	/// Offset and velocity of the touch over the last frame, in GUI coordinates, measured in
	/// LateUpdate; the velocity becomes the fling speed when the touch ends.
	/// </summary>
	Vector2 m_vSwipeOffset = Vector2.zero;
	Vector2 m_vSwipeVelocity = Vector2.zero;
	/// <summary>
	/// Fling velocity in pixels per second. The fling stops at or below m_fSlideSpeedMin and decays
	/// by m_fSlideDecelerationRate per second; the swipe speed is capped at m_fSlideSpeedMax.
	/// </summary>
	Vector2 m_vSlideVelocity = Vector2.zero;
	float m_fSlideSpeedMin = 300.0f;
	float m_fSlideSpeedMax = 3000.0f;
	float m_fSlideDecelerationRate = 2.0f;

	/// <summary>
	/// Last and first touch positions with y flipped to GUI space (origin at top-left); any
	/// difference between them makes IsDragged true.
	/// </summary>
	Vector2 m_TouchedPos, m_OrgTouchedPos;
	float m_fBeganTouchedTime = 0.0f;
	/// <summary>
	/// m_bGoto is true when a button press in OnGUI or DoTypeWindow changed the selection, so the
	/// release of that touch does not start a fling.
	/// </summary>
	bool m_bTouched = false, m_bSlide = false, m_bGoto = false;

	/// <summary>
	/// One rect per onslaught, in strip coordinates; the selected onslaught's rect has x == 0 once
	/// snapped, and the others sit a whole button width apart.
	/// </summary>
	List<Rect> m_vTypeBtnPos = new List<Rect>();
	Rect m_rOnslaughtRect;

	int m_iCurOnslaught = 1;
	/// <summary>
	/// Indexed [onslaught - 1][page - 1]; all pages move together, so the selected page is at (0,
	/// 0) after snapping.
	/// </summary>
	List<List<CLevelShowcase>> m_vShowcase = new List<List<CLevelShowcase>>();
	int m_iShowcaseWndPaddingX = 0, m_iShowcaseWndPaddingY = 0;
	/// <summary>
	/// 1-based like m_iCurOnslaught; both are clamped to 1..max by every code path that changes
	/// them.
	/// </summary>
	int m_iCurWavePage = 1;

	public Vector2 m_vOnslaughtWndPos = new Vector2(54.0f, 248.0f);
	public int m_iOnslaughtPageSpan, m_iWavePageSpanX;

	Rect m_rArrowRectLeft = new Rect(30.0f, 274.0f, 30.0f, 30.0f);
	Rect m_rArrowRectRight = new Rect(437.0f, 274.0f, 30.0f, 30.0f);
	Rect m_rArrowRectUp = new Rect(237.0f, 360.0f, 30.0f, 30.0f);
	Rect m_rArrowRectDown = new Rect(237.0f, 636.0f, 30.0f, 30.0f);
	Rect m_rPageIndexRect = new Rect(458.0f, 450.0f, 20.0f, 15.0f);

	public Texture m_tLockedOnslaughtIcon, m_tLockedWaveIcon;
	public Texture[] m_aOnslaughtIcons, m_aSelectedOnslaughtIcons, m_aWaveIcons, m_aPerfectWaveIcons;
	public Texture m_tChainTexture, m_tForegroundTexture;
	public Texture[] m_aPageIndexTextures;

	public int m_iMaxOnslaught = 10, m_iMaxWavePage = 8, m_iMaxWave = 60;
	public int m_iOnslaughtIconWidth = 128, m_iOnslaughtIconHeight = 74;
	public int m_iWaveIconWidth = 118, m_iWaveIconHeight = 110;
	public int m_iWaveIconShiftX = -13, m_iWaveIconShiftY = -15;
	public int m_iWavePageSpanY = 10;
	public int m_iLevel = 1; // Select this level
	
	Rect m_rForegroundRect = new Rect(0.0f, 0.0f, 1024.0f, 768.0f);

	int m_iOnslaughtUnlocked = 1; // Onslaught from 1 to m_iOnslaughtUnlocked is unlocked
	int m_iWaveUnlocked = 1; // Wave from 1 to m_iWaveUnlocked is unlocked
	public int iOnslaughtUnlocked { get { return m_iOnslaughtUnlocked; } }
	public int iWaveUnlocked { get { return m_iWaveUnlocked; } }
	public Rect rShowcaseWindowPos { get { return m_rShowcaseWindowPos; } }
	public int iShowcaseWndPaddingX { get { return m_iShowcaseWndPaddingX; } }
	public int iShowcaseWndPaddingY { get { return m_iShowcaseWndPaddingY; } }

	/// <summary>
	/// Perfect flags indexed [onslaught - 1, wave - 1], with waves numbered across all pages
	/// (1..m_iMaxWave).
	/// </summary>
	bool[,] m_aPerfetct;
	bool m_bTest = false;

	void Awake()
	{
		while (!CommonData.ReadyToUse)
		{ }

		// The layout is authored for 1024x768 and centred on the screen; for example a 1280x800
		// screen gives shifts of 128 and 16 added to every fixed rect.
		int iShiftX = (Screen.width - 1024) / 2;
		int iShiftY = (Screen.height - 768) / 2;
		
		m_rForegroundRect.x += iShiftX;
		m_rForegroundRect.y += iShiftY;

		m_rShowcaseWindowPos.x += iShiftX;
		m_rShowcaseWindowPos.y += iShiftY;

		m_rArrowRectLeft.x += iShiftX;
		m_rArrowRectLeft.y += iShiftY;
		
		m_rArrowRectRight.x += iShiftX;
		m_rArrowRectRight.y += iShiftY;

		m_rArrowRectUp.x += iShiftX;
		m_rArrowRectUp.y += iShiftY;

		m_rArrowRectDown.x += iShiftX;
		m_rArrowRectDown.y += iShiftY;

		m_rPageIndexRect.x += iShiftX;
		m_rPageIndexRect.y += iShiftY;

		// Onslaught button position
		int iWidth = m_iOnslaughtIconWidth * 3;
		int iHeight = m_iOnslaughtIconHeight;
		m_rTypeWindowPos = new Rect(m_vOnslaughtWndPos.x + iShiftX, m_vOnslaughtWndPos.y + iShiftY, iWidth, iHeight);

		// Each button slot is one icon plus the page span wide, so slot i starts at i * iBtnWidth;
		// the window is three icons wide so the selected slot can be drawn in the middle.
		int iBtnWidth = m_iOnslaughtIconWidth + m_iOnslaughtPageSpan;
		int iBtnHeight = m_iOnslaughtIconHeight;
		for (int i = 0; i < m_iMaxOnslaught; ++i)
		{
			m_vTypeBtnPos.Add(new Rect(i * iBtnWidth, 0, iBtnWidth, iBtnHeight));
		}

		m_rOnslaughtRect = new Rect(0.0f, 0.0f, m_iOnslaughtIconWidth, m_iOnslaughtIconHeight);

		// Wave position
		int iPageWidth = m_iWaveIconWidth * 4 + m_iWavePageSpanX;
		// One page is 4 icons by 2 icons plus spans; the pages of onslaught i and page j are laid
		// out iPageWidth * i across and iPageHeight * j down.
		int iPageHeight = m_iWaveIconHeight * 2 + m_iWavePageSpanY;

		// Padding centres the page inside the wave window and is clamped at zero. It must be set
		// before the pages are built, because the CLevelShowcase constructor reads it.
		m_iShowcaseWndPaddingX = ((int)m_rShowcaseWindowPos.width - iPageWidth) / 2;
		m_iShowcaseWndPaddingY = ((int)m_rShowcaseWindowPos.height - iPageHeight) / 2;

		if (m_iShowcaseWndPaddingX < 0) m_iShowcaseWndPaddingX = 0;
		if (m_iShowcaseWndPaddingY < 0) m_iShowcaseWndPaddingY = 0;

		for (int i = 0; i != m_iMaxOnslaught; ++i)
		{
			m_vShowcase.Add(new List<CLevelShowcase>());
			
			for (int j = 0; j != m_iMaxWavePage; ++j)
			{
				m_vShowcase[i].Add(new CLevelShowcase(this, i + 1, j + 1));
				m_vShowcase[i][j].SetPosition(iPageWidth * i, iPageHeight * j);
			}
		}
	}

	//--//
	// Use this for initialization
	void Start()
	{
		// Saved unlock progress for this level, defaulting to onslaught 1, wave 1 when nothing is
		// stored.
		m_iOnslaughtUnlocked = MPlayerPrefab.GetInt("Level_" + m_iLevel + "_Onslaught", 1);
		m_iWaveUnlocked = MPlayerPrefab.GetInt("Level_" + m_iLevel + "_Wave", 1);

		m_aPerfetct = new bool[m_iMaxOnslaught, m_iMaxWave];
		for (int i = 0; i < m_iMaxOnslaught; ++i)
		{
			for (int j = 0; j < m_iMaxWave; ++j)
			{
				string sKey = "Perfect_" + m_iLevel + "_" + (i + 1) + "_" + (j + 1);

				// A wave counts as perfect only through the presence of its key; the stored value
				// is not read.
				m_aPerfetct[i, j] = MPlayerPrefab.HasKey(sKey);
			}
		}

		// When m_bTest is set, fixed unlock values and a few perfect flags replace the saved ones.
		if (m_bTest)
		{
			m_iOnslaughtUnlocked = 3;

			m_iWaveUnlocked = 41;

			m_aPerfetct[0, 6] = true;
			m_aPerfetct[0, 7] = true;
			m_aPerfetct[3, 2] = true;
		}

		m_iCurOnslaught = m_iOnslaughtUnlocked;
		// Opens on the page holding the highest unlocked wave, 8 waves per page: wave 41 gives (40
		// / 8) + 1 = page 6.
		m_iCurWavePage = (m_iWaveUnlocked - 1) / 8 + 1;

		// Jumps straight to the selection without animation; m_iDragWindow is still 0 here, so the
		// offsets are applied in strip space.
		_ReturnPositionOnHorizontal(true);
		_ReturnPositionOnVertical(true);
	}

	// Update is called once per frame
	void Update()
	{
		if (MGameInput.IsTouchBegan())
		{
			m_bTouched = true;
			m_bSlide = false;

			m_fBeganTouchedTime = Time.time;

			float fDeltaX = 0.0f;
			float fDeltaY = 0.0f;

			fDeltaX = MGameInput.DeltaPosition.x;
			fDeltaY = -MGameInput.DeltaPosition.y;

			// Subtracting this frame's delta recovers where the finger was before it moved, and y
			// is flipped with Screen.height into GUI coordinates.
			m_TouchedPos.x = m_OrgTouchedPos.x = MGameInput.Position.x - fDeltaX;
			m_TouchedPos.y = m_OrgTouchedPos.y = Screen.height - MGameInput.Position.y - fDeltaY;

			_OnTouchBegan();
		}
		else if (MGameInput.IsTouchEnd())
		{
			m_bTouched = false;

			_OnTouchEnd();
		}

		// Exactly one of three modes runs each frame: fling, live drag, or easing back to the
		// selected item.
		if (m_bSlide)
		{
			_MoveShowcaseX(m_vSlideVelocity.x * Time.deltaTime);
			_MoveShowcaseY(m_vSlideVelocity.y * Time.deltaTime);

			_ComputeCurOnslaught();
			_ComputeCurWave();

			int iBtnLeftIdx = m_vTypeBtnPos.Count - 1;
			int iVerticalIdx = m_iMaxWavePage > 0 ? m_iMaxWavePage - 1 : 0;
			
			// The fling stops once it is slow enough, or as soon as the strip or the first column
			// of pages overshoots either end; snap-back then takes over on the next frame.
			if (m_vSlideVelocity.magnitude <= m_fSlideSpeedMin ||
					m_vTypeBtnPos[0].x > 0.0f ||
					m_vTypeBtnPos[iBtnLeftIdx].x < 0.0f ||
					m_vShowcase[0][0].m_rPosition.y > 0.0f ||
					m_vShowcase[0][iVerticalIdx].m_rPosition.y < 0.0f)
			{
				// Each frame subtracts rate * v * dt, so at 60 fps with rate 2 the speed keeps
				// about 97% per frame until it falls to m_fSlideSpeedMin.
				m_vSlideVelocity = Vector2.zero;
				m_bSlide = false;
			}
			else // Decelerate
				m_vSlideVelocity -= m_fSlideDecelerationRate * m_vSlideVelocity * Time.deltaTime;
		}
		else if (m_iDragWindow > 0)
		{
			_DragShowcase();
		}
		else
		{
			_ReturnPositionOnHorizontal();
			_ReturnPositionOnVertical();
		}
	}

	void LateUpdate()
	{
		if (m_bTouched)
		{
			// Per-frame finger movement in GUI coordinates, turned into pixels per second and
			// capped in length at m_fSlideSpeedMax while keeping its direction.
			m_vSwipeOffset.x = MGameInput.Position.x - m_TouchedPos.x;
			m_vSwipeOffset.y = Screen.height - MGameInput.Position.y - m_TouchedPos.y;

			float fDeltaTime = Time.deltaTime;

			m_vSwipeVelocity = m_vSwipeOffset / fDeltaTime;

			if (m_vSwipeVelocity.magnitude > m_fSlideSpeedMax)
				m_vSwipeVelocity = m_fSlideSpeedMax * m_vSwipeVelocity.normalized;

			m_TouchedPos.x = MGameInput.Position.x;
			m_TouchedPos.y = Screen.height - MGameInput.Position.y;
		}
	}

	// GUI
	void OnGUI()
	{
		while (!CommonData.ReadyToUse)
		{ }

		if (m_Skin)
		{
			GUI.skin = m_Skin;
		} 
		else
		{
			Debug.Log("LevelShowcase: GUI Skin Object Missing!");
		}
		
		GUI.depth = 0;

		// GUI.Window returns the rect, which may have been moved, so the stored rects are the ones
		// _OnTouchBegan hit-tests against.
		m_rTypeWindowPos = GUI.Window(1000, m_rTypeWindowPos, DoTypeWindow, string.Empty);

		m_rShowcaseWindowPos = GUI.Window(1001, m_rShowcaseWindowPos, DoShowcaseWindow, string.Empty);

		if (m_tForegroundTexture)
			GUI.DrawTexture(m_rForegroundRect, m_tForegroundTexture);

		// Assignment binds looser than &&, so m_bGoto becomes true only when an arrow is pressed
		// and the step stays in range; snap-back then animates to the new index.
		if (m_bGoto = GUI.Button(m_rArrowRectLeft, string.Empty) && m_iCurOnslaught > 1)
			--m_iCurOnslaught;
		else if (m_bGoto = GUI.Button(m_rArrowRectRight, string.Empty) && m_iCurOnslaught < m_iMaxOnslaught)
			++m_iCurOnslaught;
		else if (m_bGoto = GUI.Button(m_rArrowRectUp, string.Empty) && m_iCurWavePage > 1)
			--m_iCurWavePage;
		else if (m_bGoto = GUI.Button(m_rArrowRectDown, string.Empty) && m_iCurWavePage < m_iMaxWavePage)
			++m_iCurWavePage;

		Rect rDrawRect;
		// One marker per wave page stacked downwards; texture 1 marks the current page and texture
		// 0 the others.
		for (int i = 0; i != m_iMaxWavePage; ++i)
		{
			rDrawRect = m_rPageIndexRect;
			rDrawRect.y += i * rDrawRect.height;

			GUI.DrawTexture(rDrawRect, (i + 1 == m_iCurWavePage) ? m_aPageIndexTextures[1] : m_aPageIndexTextures[0]);
		}
	}

	// Onslaught TypeWindow
	void DoTypeWindow(int windowID)
	{
		for (int i = 0; i < m_iMaxOnslaught; ++i)
		{
			Rect rBtn = m_vTypeBtnPos[i];

			// Shifting by one icon width puts the selected onslaught (x == 0) in the middle of the
			// three-wide window, with its neighbours on each side.
			rBtn.x += m_iOnslaughtIconWidth;

			GUI.BeginGroup(rBtn);

			Texture tTexture = m_aOnslaughtIcons[i];

			// Locked wins over selected, and an onslaught counts as locked when its 0-based index
			// reaches m_iOnslaughtUnlocked.
			if (i >= m_iOnslaughtUnlocked)
				tTexture = m_tLockedOnslaughtIcon;
			else if ((i + 1) == m_iCurOnslaught)
				tTexture = m_aSelectedOnslaughtIcons[i];

			if (tTexture)
				GUI.DrawTexture(m_rOnslaughtRect, tTexture);
			else
			{
				// You should implement this in your own game
				GUI.Box(m_rOnslaughtRect, System.Convert.ToString(i + 1));

				GUI.Button(m_rOnslaughtRect, GetRomanNumeral(i + 1));

				if (i >= m_iOnslaughtUnlocked)
					GUI.Label(m_rOnslaughtRect, "Locked");
			}
			
			// A transparent button over the icon takes the click; it is ignored when the touch was
			// a drag.
			if (GUI.Button(m_rOnslaughtRect, string.Empty) && !IsDragged())
			{
				m_iCurOnslaught = (i + 1);
				m_bGoto = true;
			}
			
			GUI.EndGroup();
		}
	}

	// Wave ShowcaseWindow
	void DoShowcaseWindow(int windowID)
	{
		for (int i = 0; i < m_vShowcase.Count; ++i)
		{
			for (int j = 0; j < m_vShowcase[i].Count; ++j)
			{
				m_vShowcase[i][j].OnGUI();
			}
		}
	}

	//--//
	void _OnTouchBegan()
	{
		// The onslaught window wins if both rects contain the touch; in the wave window the up and
		// down arrows are excluded so pressing them does not start a drag.
		if (m_rTypeWindowPos.Contains(m_TouchedPos))
			m_iDragWindow = 1;
		else if (m_rShowcaseWindowPos.Contains(m_TouchedPos) &&
							!m_rArrowRectUp.Contains(m_TouchedPos) &&
							!m_rArrowRectDown.Contains(m_TouchedPos))
		{
			m_iDragWindow = 2;
		}
	}

	void _OnTouchEnd()
	{
		// A press that already changed the selection ends here without a fling.
		if (m_bGoto)
			m_bGoto = false;
		else if (m_iDragWindow != 0)
		{
			m_bSlide = true;
			m_vSlideVelocity = m_vSwipeVelocity;

			// The fling keeps only the dominant axis, and only if it agrees with any axis lock;
			// vertical flings are allowed only in the wave window, otherwise nothing slides.
			if (Mathf.Abs(m_vSwipeVelocity.x) > Mathf.Abs(m_vSwipeVelocity.y) && m_dragDir != DragDir.vertical)
				m_vSlideVelocity.y = 0.0f;
			else if (m_iDragWindow == 2 && m_dragDir != DragDir.horizontal)
				m_vSlideVelocity.x = 0.0f;
			else
				m_bSlide = false;
		}

		m_iDragWindow = 0;
	}

	/// <summary>
	/// Steps the selection by one item from the swipe velocity: a leftward swipe (negative x) goes
	/// to the next onslaught, an upward swipe in the wave window goes to the next page.
	/// </summary>
	void _OnSwiped()
	{
		float fVelocityX = m_vSwipeVelocity.x;
		float fVelocityY = m_vSwipeVelocity.y;

		if (Mathf.Abs(fVelocityX) > Mathf.Abs(fVelocityY))
		{
			if (fVelocityX < 0.0f && m_iCurOnslaught < m_iMaxOnslaught)
				++m_iCurOnslaught;
			else if (fVelocityX > 0.0f && m_iCurOnslaught > 1)
				--m_iCurOnslaught;
		}
		else
		{
			if (m_iDragWindow == 2)
			{
				if (fVelocityY < 0.0f && m_iCurWavePage < m_iMaxWavePage)
					++m_iCurWavePage;
				else if (fVelocityY > 0.0f && m_iCurWavePage > 1)
					--m_iCurWavePage;
			}
		}
	}

	// _OnTouchMoved
	void _DragShowcase()
	{
		// Per-frame finger delta with y flipped to GUI direction; the larger component chooses the
		// axis unless a lock forbids it.
		float fDeltaX = MGameInput.DeltaPosition.x;
		float fDeltaY = -MGameInput.DeltaPosition.y;

		if (Mathf.Abs(fDeltaX) > Mathf.Abs(fDeltaY) && m_dragDir != DragDir.vertical)
		{
			int iBtnLeftIdx = m_vTypeBtnPos.Count - 1;

			// Rubber-band edge: when the move would push the first button right of zero or the
			// last button left of zero, only a quarter of it is applied, so a 20 pixel drag moves
			// 5.
			if (m_vTypeBtnPos[0].x + fDeltaX > 0.0f ||
					m_vTypeBtnPos[iBtnLeftIdx].x + fDeltaX < 0.0f)
			{
				fDeltaX /= 4.0f;
			}

			_MoveShowcaseX(fDeltaX);

			m_dragDir = DragDir.horizontal;
		}
		else if (Mathf.Abs(fDeltaX) < Mathf.Abs(fDeltaY) && m_iDragWindow == 2 && m_dragDir != DragDir.horizontal)
		{
			int iOnslaughtIdx = m_iCurOnslaught - 1;
			int iWavePageIdx = m_iCurWavePage - 1;
			int iVerticalIdx = m_iMaxWavePage > 0 ? m_iMaxWavePage - 1 : 0;

			// Vertical bounds are checked on the selected onslaught's column, using its first and
			// last pages.
			if (m_vShowcase[iOnslaughtIdx][0].m_rPosition.y + fDeltaY > 0.0f ||
					m_vShowcase[iOnslaughtIdx][iVerticalIdx].m_rPosition.y + fDeltaY < 0.0f)
			{
				fDeltaY /= 4.0f;
			}

			_MoveShowcaseY(fDeltaY);

			m_dragDir = DragDir.vertical;
		}

		// Recomputes the selection every frame of a drag, so releasing snaps to whichever item is
		// nearest.
		_ComputeCurOnslaught();
		_ComputeCurWave();
	}

	//--//
	void _ComputeCurOnslaught()
	{
		int iCurIdx = m_iCurOnslaught - 1;

		// The selection moves by one once the selected button is more than half its width away
		// from zero; with 128-pixel slots, an x of -70 selects the next onslaught, whose button
		// then sits at 58.
		float fThreshold = m_vTypeBtnPos[iCurIdx].width / 2.0f;

		if (m_vTypeBtnPos[iCurIdx].x < -fThreshold && m_iCurOnslaught < m_iMaxOnslaught)
			++m_iCurOnslaught;
		else if (m_vTypeBtnPos[iCurIdx].x > fThreshold && m_iCurOnslaught > 1)
			--m_iCurOnslaught;
	}

	void _ComputeCurWave()
	{
		int iOnslaughtIdx = m_iCurOnslaught - 1;
		int iWavePageIdx = m_iCurWavePage - 1;

		// Same half-size rule as _ComputeCurOnslaught, using the height of the selected page's
		// rect.
		float fThreshold = m_vShowcase[iOnslaughtIdx][iWavePageIdx].m_rPosition.height / 2.0f;

		if (m_vShowcase[iOnslaughtIdx][iWavePageIdx].m_rPosition.y < -fThreshold && m_iCurWavePage < m_iMaxWavePage)
			++m_iCurWavePage;
		else if (m_vShowcase[iOnslaughtIdx][iWavePageIdx].m_rPosition.y > fThreshold && m_iCurWavePage > 1)
			--m_iCurWavePage;
	}

	/// <summary>
	/// Moves everything so the selected button returns to x == 0. When animated, each step is
	/// capped at m_fSlideSpeedMin * deltaTime (6 pixels at 50 fps), and the last step equals the
	/// remaining offset, so x reaches exactly zero and the horizontal lock is released.
	/// </summary>
	void _ReturnPositionOnHorizontal(bool bImmediately)
	{
		int iOnslaughtIdx = m_iCurOnslaught - 1;

		if (m_vTypeBtnPos[iOnslaughtIdx].x != 0.0f)
		{
			float fNeedDelta = -m_vTypeBtnPos[iOnslaughtIdx].x;

			if (!bImmediately)
			{
				float fSpeedPerFrame = Time.deltaTime * m_fSlideSpeedMin;

				if (fNeedDelta > fSpeedPerFrame)
					fNeedDelta = fSpeedPerFrame;
				else if (fNeedDelta < -fSpeedPerFrame)
					fNeedDelta = -fSpeedPerFrame;
			}

			_MoveShowcaseX(fNeedDelta);
		}
		else if (m_dragDir == DragDir.horizontal)
			m_dragDir = DragDir.none;
	}

	void _ReturnPositionOnHorizontal()
	{
		_ReturnPositionOnHorizontal(false);
	}

	/// <summary>
	/// Vertical counterpart: brings the selected page back to y == 0, then releases the vertical
	/// lock.
	/// </summary>
	void _ReturnPositionOnVertical(bool bImmediately)
	{
		int iOnslaughtIdx = m_iCurOnslaught - 1;
		int iWavePageIdx = m_iCurWavePage - 1;

		if (m_vShowcase[iOnslaughtIdx][iWavePageIdx].m_rPosition.y != 0.0f)
		{
			float fNeedDelta = -m_vShowcase[iOnslaughtIdx][iWavePageIdx].m_rPosition.y;

			if (!bImmediately)
			{
				float fSpeedPerFrame = Time.deltaTime * m_fSlideSpeedMin;

				if (fNeedDelta > fSpeedPerFrame)
					fNeedDelta = fSpeedPerFrame;
				else if (fNeedDelta < -fSpeedPerFrame)
					fNeedDelta = -fSpeedPerFrame;
			}

			_MoveShowcaseY(fNeedDelta);
		}
		else if (m_dragDir == DragDir.vertical)
			m_dragDir = DragDir.none;
	}

	void _ReturnPositionOnVertical()
	{
		_ReturnPositionOnVertical(false);
	}	

	void _MoveShowcaseX(float x)
	{
		float fDeltaTypeX, fDeltaWaveX;

		// Pixels of page movement per pixel of button movement, so one button slot equals one
		// page; with zero spans it is 472 / 128 = 3.6875.
		float fRatio = (m_iWaveIconWidth * 4.0f + m_iWavePageSpanX) / (m_iOnslaughtIconWidth + m_iOnslaughtPageSpan);
		// A drag in the wave window supplies page-space pixels and the strip moves less; otherwise
		// the argument is strip pixels and the pages move ratio times as far.
		if (m_iDragWindow == 2)
		{// Wave
			fDeltaTypeX = x / fRatio;
			fDeltaWaveX = x;
		}
		else
		{// Onslaught
			fDeltaTypeX = x;
			fDeltaWaveX = x * fRatio;
		}

		for (int i = 0; i < m_vTypeBtnPos.Count; ++i)
		{
			Rect rBtn = m_vTypeBtnPos[i];
			rBtn.x += fDeltaTypeX;
			m_vTypeBtnPos[i] = rBtn;
		}

		for (int i = 0; i < m_vShowcase.Count; ++i)
		{
			for (int j = 0; j != m_vShowcase[i].Count; ++j)
			{
				m_vShowcase[i][j].SetPositionX(m_vShowcase[i][j].m_rPosition.x + fDeltaWaveX);
			}
		}
	}

	/// <summary>
	/// Moves every page of every onslaught by the same amount, which keeps all columns aligned
	/// vertically.
	/// </summary>
	void _MoveShowcaseY(float y)
	{
		for (int i = 0; i < m_vShowcase.Count; ++i)
		{
			for (int j = 0; j != m_vShowcase[i].Count; ++j)
			{
				m_vShowcase[i][j].SetPositionY(m_vShowcase[i][j].m_rPosition.y + y);
			}
		}
	}

	/// <summary>
	/// True once the finger has moved since the touch began or while an axis lock is still active;
	/// used to suppress clicks after a drag.
	/// </summary>
	public bool IsDragged()
	{
		return (m_TouchedPos.x != m_OrgTouchedPos.x ||
						m_TouchedPos.y != m_OrgTouchedPos.y ||
						m_dragDir != DragDir.none);
	}

	public bool IsPerfect(int iOnslaught, int iWave)
	{
		// Arguments are 1-based; values above the maximums return false.
		if (iOnslaught <= m_iMaxOnslaught && iWave <= m_iMaxWave)
			return m_aPerfetct[iOnslaught - 1, iWave - 1];

		return false;
	}

	/// <summary>
	/// Greedy conversion: takes the largest value that fits, repeatedly. 14 gives X, then 4 gives
	/// IV, for XIV; zero or negative input returns an empty string.
	/// </summary>
	public string GetRomanNumeral(int n)
	{
		int[] literals = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
    string[] numerals = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };

		string result = string.Empty;
		int i = 0;
		while (n > 0)
		{
			while (n >= literals[i])
			{
				n -= literals[i];
				result += numerals[i];
			}
			i++;
		}
		return result;
	}

	/// <summary>
	/// Locked waves share one icon; otherwise a perfect or normal icon is picked by 1-based wave
	/// number, and waves beyond m_iMaxWave get null.
	/// </summary>
	public Texture GetWaveTexture(int iWave, bool bPerfect, bool bLocked)
	{
		if (bLocked)
			return m_tLockedWaveIcon;
		else if (iWave <= m_iMaxWave)
			return bPerfect ?
				m_aPerfectWaveIcons[iWave - 1] : m_aWaveIcons[iWave - 1];
		else
			return null;
	}
}

/// <summary>
/// One page of a wave window: up to 8 wave buttons in a 4x2 grid for a given onslaught and page,
/// with chain decorations drawn behind them, placed by m_rPosition in the window's local
/// coordinates.
/// </summary>
public class CLevelShowcase
{
	LevelShowcase m_pParent;
	public Rect m_rPosition;

	int m_iOnslaught, m_iWavePage;
	List<List<Rect>> m_rWaveIcons = new List<List<Rect>>();
	Rect m_rGroup, m_rChainMask, m_rClipRect;

	List<Rect> m_rChains = new List<Rect>();
	/// <summary>
	/// Chain rects sit between and beside the icons; their sizes and offsets are fixed pixel
	/// values.
	/// </summary>
	int m_iChainsWidth = 38, m_iChainsHeight = 130;
	int m_iChainsShift = 26;
	int m_iChainsPosX = 105;
	int m_iChainsPosY = 47;

	public CLevelShowcase(LevelShowcase showcase, int iOnslaught, int iWavePage)
	{
		m_pParent = showcase;
		m_iOnslaught = iOnslaught;
		m_iWavePage = iWavePage;

		// Clip rect is the wave window's local area and is used to skip pages that are fully out
		// of view.
		m_rClipRect = new Rect(0.0f, 0.0f, m_pParent.rShowcaseWindowPos.width, m_pParent.rShowcaseWindowPos.height);

		int iPPaddingX = m_pParent.iShowcaseWndPaddingX;
		int iPPaddingY = m_pParent.iShowcaseWndPaddingY;

		int iWidth = m_pParent.m_iWaveIconWidth;
		int iHeight = m_pParent.m_iWaveIconHeight;

		int iPageSpanX = m_pParent.m_iWavePageSpanX;
		int iPageSpanY = m_pParent.m_iWavePageSpanY;

		int iWIconShiftX = m_pParent.m_iWaveIconShiftX;
		int iWIconShiftY = m_pParent.m_iWaveIconShiftY;

		// m_rPosition is moved by the parent; m_rGroup insets the contents by the window padding.
		m_rPosition = new Rect(0.0f, 0.0f, iPPaddingX + iWidth * 4, iPPaddingY + iHeight * 2);
		m_rGroup = new Rect(iPPaddingX, iPPaddingY, iWidth * 4, iHeight * 2);

		for (int i = 0; i < 2; ++i)
		{
			m_rWaveIcons.Add(new List<Rect>());

			// Icons step by size plus the negative shift, so neighbours overlap: with defaults,
			// columns are 105 apart and rows 95 apart.
			for (int j = 0; j < 4; ++j)
				m_rWaveIcons[i].Add(new Rect((iWidth + iWIconShiftX) * j, (iHeight + iWIconShiftY) * i, iWidth, iHeight));
		}

		// Six chains: index 0 left of the first column, 1 to 4 after each column, and 5 beyond the
		// last; with defaults they sit at x = -26, 105, 210, 315, 420 and 446.
		m_rChains.Add(new Rect(-m_iChainsShift, m_iChainsPosY, m_iChainsWidth, m_iChainsHeight));
		for (int i = 0; i < 4; ++i)
		{
			m_rChains.Add(new Rect((iWidth + iWIconShiftX) * i + m_iChainsPosX, m_iChainsPosY, m_iChainsWidth, m_iChainsHeight));
		}
		m_rChains.Add(new Rect((iWidth + iWIconShiftX) * 3 + m_iChainsPosX + m_iChainsShift, m_iChainsPosY, m_iChainsWidth, m_iChainsHeight));

		// Mask covering only the top row, so on the last page the chains are clipped instead of
		// hanging below it.
		m_rChainMask = new Rect(0.0f, 0.0f, iWidth * 4, iHeight);
	}

	public void SetPosition(float x, float y)
	{
		m_rPosition.x = x;
		m_rPosition.y = y;
	}

	public void SetPositionX(float x)
	{
		m_rPosition.x = x;
	}

	public void SetPositionY(float y)
	{
		m_rPosition.y = y;
	}

	public void OnGUI()
	{
		// Skipped when the page lies fully left, right, above or below the window area.
		if (m_rPosition.xMin < m_rClipRect.xMin && m_rPosition.xMax < m_rClipRect.xMin ||
				m_rPosition.xMin > m_rClipRect.xMax && m_rPosition.xMax > m_rClipRect.xMax ||
				m_rPosition.yMin < m_rClipRect.yMin && m_rPosition.yMax < m_rClipRect.yMin ||
				m_rPosition.yMin > m_rClipRect.yMax && m_rPosition.yMax > m_rClipRect.yMax)
		{
			return;
		}

		// First wave number on this page, counting across pages; page 6 covers waves 41 to 48.
		int iSmallIdxStart = (m_iWavePage - 1) * 8 + 1;

		GUI.BeginGroup(m_rPosition);

		GUI.BeginGroup(m_rGroup);

		// Draw chains
		Texture tChain = m_pParent.m_tChainTexture;
		if (tChain)
		{
			bool bBtmExtended = m_iWavePage == m_pParent.m_iMaxWavePage;
			int iStartIdx = m_iOnslaught == 1 ? (1) : (0); // Too close to the left edge
			int iEndIdx = m_iOnslaught == m_pParent.m_iMaxOnslaught ? (3) : (5); // Too close to the right edge

			if (bBtmExtended)
				GUI.BeginGroup(m_rChainMask);

			for (int i = iStartIdx; i <= iEndIdx; ++i)
				GUI.DrawTexture(m_rChains[i], tChain);

			if (bBtmExtended)
				GUI.EndGroup();
		}

		for (int iSmallIdxOffset = 0; iSmallIdxOffset < 2; ++iSmallIdxOffset)
		{
			for (int i = 0; i < 4; ++i)
			{
				int iSmallIdx = iSmallIdxStart + i + 4 * iSmallIdxOffset;

				// Waves past m_iMaxWave are not drawn; with 60 waves, page 8 shows only 57 to 60.
				if (iSmallIdx > m_pParent.m_iMaxWave)
					break;

				bool bPerfect = m_pParent.IsPerfect(m_iOnslaught, iSmallIdx);

				// Earlier onslaughts have every wave open; the current unlocked onslaught opens
				// waves up to iWaveUnlocked. With onslaught 3 and wave 41 unlocked, onslaught 3
				// wave 42 and all of onslaught 4 are locked.
				bool bNotLock = m_iOnslaught < m_pParent.iOnslaughtUnlocked ||
				(m_iOnslaught == m_pParent.iOnslaughtUnlocked && iSmallIdx <= m_pParent.iWaveUnlocked);

				string sText = string.Empty;

				Texture iTextureIcon = m_pParent.GetWaveTexture(iSmallIdx, bPerfect, !bNotLock);

				if (iTextureIcon)
				{
					GUI.DrawTexture(m_rWaveIcons[iSmallIdxOffset][i], iTextureIcon);
				}
				else // You should implement this in your own game
				{
					// Text fallback when no icon exists: the wave number, "#" when locked, and
					// brackets around the number when perfect.
					sText = bNotLock ? System.Convert.ToString(iSmallIdx) : "#";

					if (bNotLock && bPerfect)
						sText = "[ " + sText + " ]";
				}

				// The button is always drawn over the icon; a non-drag press on an unlocked wave
				// stores level, onslaught and wave, then loads the loading scene, which reads the
				// next page name.
				if (GUI.Button(m_rWaveIcons[iSmallIdxOffset][i], sText) && !m_pParent.IsDragged() && bNotLock)
				{
					MPlayerPrefab.SetInt("Selected_Level", m_pParent.m_iLevel);
					MPlayerPrefab.SetInt("Selected_Onslaught", m_iOnslaught);
					MPlayerPrefab.SetInt("Selected_Wave", iSmallIdx);

					MPlayerPrefab.SetString("NextLoadingPage", "Fighting_01");
					CommonData.LoadScene("LoadingPage");
				}
			}
		}

		GUI.EndGroup();

		GUI.EndGroup();
	}
}
