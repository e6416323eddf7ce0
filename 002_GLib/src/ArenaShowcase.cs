/*
 * Runs an arena entry page: a sideways-scrolling strip of difficulty icons, reward and cost
 * labels, and an entry button. Awake loads the gold reward percentage, silver cost and level limit
 * for each difficulty of m_iArena from CommonData's tables, then lays out the strip. Update and
 * LateUpdate track the touch and set the flags that _OnTouchEnd reads. The strip then either
 * follows the finger or eases the selected icon back to x = 0. In OnGUI the entry button checks
 * level and currency, stores the selection in MPlayerPrefab and loads "LoadingPage"; arena 2 with
 * entry 10015 first asks for confirmation and finishes in _OnFighting.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArenaShowcase : MonoBehaviour
{
	public	GUISkin					m_Skin;

    /// <summary>
    /// A touch counts as a swipe only while it has been held for less than this interval and has
    /// moved strictly between the minimum and maximum distance.
    /// </summary>
    float                           m_fSwipeInterval = 0.2f;    // (sec)
    float                           m_fSwipeDistMin  =   2.0f;  // (pixel)
    float                           m_fSwipeDistMax  = 300.0f;  // (pixel)

    /// <summary>
    /// Rect of the difficulty strip in unscaled GUI coordinates; OnGUI passes it to GUI.Window and
    /// _OnTouchBegan scales it before hit-testing.
    /// </summary>
    Rect                            m_rTypeWindowPos;
    /// <summary>
    /// One slot per difficulty, spaced one icon width plus m_iDifficultyPageSpan apart.
    /// _MoveShowcaseX shifts all slots together, and the selected slot sitting at x = 0 means it is
    /// centred in the strip.
    /// </summary>
    List<Rect>                      m_vTypeBtnPos = new List<Rect>();

    /// <summary>
    /// Set to 1 when a touch begins inside the strip window, and reset at the end of every
    /// _OnTouchEnd.
    /// </summary>
    int                             m_iDragWindow = 0;

	/// <summary>
	/// Touch positions with y flipped through Screen.height to match GUI coordinates. The original
	/// position is fixed when the touch starts; the current one is refreshed in LateUpdate.
	/// </summary>
	Vector2							m_TouchedPos;
	Vector2							m_OrgTouchedPos;
	float							m_fBeganTouchedTime;
	/// <summary>
	/// m_bSwiping is recomputed each LateUpdate while touched. m_bSwiped copies it when the touch
	/// ends so _OnTouchEnd can use it, and LateUpdate clears it in the same frame.
	/// </summary>
	bool							m_bSwiping = false;
    bool                            m_bTouched = false;
    bool                            m_bSwiped  = false;
    /// <summary>
    /// Marks that a difficulty was picked by tapping an icon or an arrow, so _OnTouchEnd skips drag
    /// and swipe handling for that touch.
    /// </summary>
    bool                            m_bGoto    = false;

    /// <summary>
    /// Selected difficulty, counted from 1; every place that changes it keeps it within
    /// 1..m_iMaxDifficulty, and the arrays are read at m_iCurDifficulty - 1.
    /// </summary>
    int                             m_iCurDifficulty = 1;
    Rect                            m_rDifficultyRect;
    public int                      m_iDifficultyPageSpan;
    public Texture[]                m_aDifficultyIcons;
    public Texture[]                m_aSelectedDifficultyIcons;
    public Texture[]                m_aButtonTextures;

    public Texture                  m_tForeground;
    public Texture                  m_tStela;
    public Texture                  m_tRewardLabel;
    public Texture                  m_tCostLabel;
    public Texture                  m_tRewardValue;
    public Texture                  m_tCostValue;
    public bool                     m_bFreeToPlay = false;

    private     CMainPlayer         m_pPC;
    /// <summary>
    /// Values per difficulty in the same order; Awake overwrites the first entries of the gold,
    /// silver and level arrays, one for each table row of m_iArena.
    /// </summary>
    string[]                        m_aString        = { "Easy", "Normal", "Hard", "Hell", "Crazy" };
    float[]                         m_aGoldReward    = { 100.0f, 120.0f, 150.0f, 175.0f, 200.0f };
    int[]                           m_aSilverCost    = {1000,   1500,   2000,   2800,   3600 };
    int[]                           m_aLevelLimit    = {  25,     25,     25,     25,     25 };
    /// <summary>
    /// Fixed layout rects in the coordinates of CUICommon.GUIMatrix.
    /// </summary>
    Rect                            m_rButtonRect =     new Rect(105, 590, 291, 60);
    Rect                            m_rRewardRect =     new Rect(193, 418, 256, 49);
    Rect                            m_rCostRect =       new Rect(193, 514, 256, 49);

    Rect                            m_rRewardLabelRect =new Rect(105, 363, 291, 49);
    Rect                            m_rCostLabelRect =  new Rect(105, 466, 291, 49);

    public Vector2                  m_vDifficultyWndPos = new Vector2(54, 248);
    Rect                            m_rArrowRectLeft =  new Rect( 30, 274, 30, 30);
    Rect                            m_rArrowRectRight = new Rect(437, 274, 30, 30);

    public bool                     m_bShowScrollMenu = true;
    public int                      m_iMaxDifficulty = 5;
    public int                      m_iDifficultyIconWidth  = 128;
    public int                      m_iDifficultyIconHeight = 74;

    public int                      m_iArena                = 1;

    /// <summary>
    /// Static, so shared by every instance; Awake reassigns both to the tables CommonData has
    /// loaded.
    /// </summary>
    public static CArenaRewardTable       m_tbArenaRewardTable      = new CArenaRewardTable();
    public static CArenaConditionTable    m_tbArenaConditionTable   = new CArenaConditionTable();

    public Vector2                  m_vStelaPos = new Vector2(17, 318);
    public Vector2                  m_vRewardLabelPos = new Vector2(93, 363);
    public Vector2                  m_vCostLabelPos = new Vector2(97, 466);
    public Vector2                  m_vRewardValuePos = new Vector2(141, 417);
    public Vector2                  m_vCostValuePos   = new Vector2(141, 513);

    /// <summary>
    /// Cost text for arena 2, either the silver cost or " FREE", set in Start; _Arena02_OnGUI shows
    /// it only when m_bFreeToPlay is set.
    /// </summary>
    string                          m_sCostLabel = string.Empty;
    string                          m_sFreeTimesLabel = string.Empty;

    //==============================================================
    //==============================================================
    CMainPlayer PC
    {
        // Fetches the player from the ArenaPage on the same GameObject on first use and caches it,
        // so later reads skip GetComponent while the cache is non-null.
        get
        {
            if (m_pPC == null)
            {
                m_pPC = GetComponent<ArenaPage>().m_PC;
            }

            return m_pPC;
        }
    }
    //==============================================================
    //==============================================================
    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
	//==============================================================
	//==============================================================
    void Awake()
    {
        // Spins until CommonData reports ready, because every table read below comes from it.
        while(!CommonData.ReadyToUse)
        {
        }

        m_tbArenaRewardTable = CommonData.m_pArenaRewardTable; 
        // Table rows are keyed from 1, so row i+1 fills slot i; a five-row table fills slots 0..4
        // for difficulties 1..5.
        for (int i=0; i<m_tbArenaRewardTable.m_mapArenaReward[m_iArena].Count; i++)
        {
            m_aGoldReward[i] = m_tbArenaRewardTable.m_mapArenaReward[m_iArena][i+1].m_fGoldPercentage;
        }

        m_tbArenaConditionTable = CommonData.m_pArenaConditionTable;
        for (int i=0; i<m_tbArenaConditionTable.m_mapArenaCondition[m_iArena].Count; i++)
        {
            m_aSilverCost[i] = m_tbArenaConditionTable.m_mapArenaCondition[m_iArena][i+1].m_iSilver;
        }

        for (int i=0; i<m_tbArenaConditionTable.m_mapArenaCondition[m_iArena].Count; i++)
        {
            m_aLevelLimit[i] = m_tbArenaConditionTable.m_mapArenaCondition[m_iArena][i+1].m_iLevel;
        }

        int     iWndPosX        = 0;
        int     iWndPosY        = 0;
        // The window shows three icons side by side; with 128x74 icons it is 384x74, placed at
        // m_vDifficultyWndPos.
        int     iWndWidth       = m_iDifficultyIconWidth  * 3;
        int     iWndHeight      = m_iDifficultyIconHeight;
        m_rTypeWindowPos        = new Rect(m_vDifficultyWndPos.x + iWndPosX, m_vDifficultyWndPos.y + iWndPosY, iWndWidth, iWndHeight);

        // With width 128 and a span of 0, slot i starts at x = 128 * i, so difficulty 3 starts at
        // 256 before any scrolling.
        int     iBtnWidth       = m_iDifficultyIconWidth + m_iDifficultyPageSpan;
        int     iBtnHeight      = m_iDifficultyIconHeight;
        for (int i=0; i<m_iMaxDifficulty; ++i)
        {
            m_vTypeBtnPos.Add(new Rect(i * iBtnWidth, 0, iBtnWidth, iBtnHeight));
        }

        // Icon rect local to each slot's GUI group, so the same rect serves every slot.
        m_rDifficultyRect       = new Rect(0, 0, m_iDifficultyIconWidth, m_iDifficultyIconHeight);
    }
	//==============================================================
	//==============================================================
    void Start()
    {
		string sENGPath = "ScenePageData/ArenaPage_01/ENG/";
		// Swaps this component's fonts and textures for those under the English path, then scales
		// the named scene textures; those objects must exist in the scene.
		CUICommon.AutoReplaceAllFontsAndTextures(this, sENGPath);

		CUICommon.Scale(GameObject.Find("k10_p07").GetComponent<GUITexture>());
		CUICommon.Scale(GameObject.Find("k10_p08").GetComponent<GUITexture>());
		CUICommon.Scale(GameObject.Find("_BG").GetComponent<GUITexture>());
		CUICommon.Scale(GameObject.Find("_Stela").GetComponent<GUITexture>());

		foreach(Transform thisTransform in GameObject.Find("_Arrows").transform)
		{
			// The arrow objects follow m_bShowScrollMenu, the same flag that hides the strip
			// window and arrow buttons in OnGUI.
			thisTransform.gameObject.active = m_bShowScrollMenu;
		}

        if( CommonData.Use_WO_Func)
        {
            m_bFreeToPlay = false;
            if (m_iArena == 2)
            {
                // This label is replaced with " FREE" below when a free entry remains. The cost
                // shown otherwise follows the currently selected difficulty.
                m_sCostLabel = string.Empty + " " + m_aSilverCost[m_iCurDifficulty-1];
                CMiscEntry cMiscEntry = CommonData.m_pMiscTable.m_mapEntry[10015];
                if( cMiscEntry != null )
                {
                    // The third parameter of misc entry 10015 is the daily free-entry limit, and
                    // the remaining count defaults to it when unset. With a limit of 3 and nothing
                    // saved, 3 remain, so entry is free; a saved 0 keeps the silver cost.
                    int FREE_TIMES = (int)cMiscEntry.m_Params[2];
                    int iArena02Times = MPlayerPrefab.GetInt("Arena02_TodayFreeTimes", FREE_TIMES);
                    if (iArena02Times > 0 && iArena02Times <= FREE_TIMES)
                    {
                        m_sCostLabel = " FREE";
                        m_bFreeToPlay = true;
                    }
                }
                // Arena 2 under Use_WO_Func draws a different texture behind the cost value.
                m_tCostValue = (Texture)(Resources.Load("ScenePagedata/ArenaPage_01/ENG/k12_p3_d") as Texture);
            }
        }
    }
	//==============================================================
	//==============================================================
    void Update ()
    {
        // touch
		if (MGameInput.IsTouchBegan())
		{
			// Stores the start time and position; _OnTouchBegan needs them to decide whether the
			// touch landed in the strip.
			m_bTouched = true;
			m_fBeganTouchedTime = Time.time;

			m_TouchedPos.x = m_OrgTouchedPos.x = MGameInput.Position.x;
			m_TouchedPos.y = m_OrgTouchedPos.y = Screen.height - MGameInput.Position.y;
			_OnTouchBegan();
		}
		else if (MGameInput.IsTouchEnd())
		{
			// Takes the swipe verdict computed in LateUpdate before the flags are cleared, because
			// _OnTouchEnd reads m_bSwiped.
			m_bSwiped = m_bSwiping;
			m_bTouched   = false;
			m_bSwiping   = false;
            _OnTouchEnd();
		}

        // update position by touch
        if (m_iDragWindow > 0)
		{
            // While a strip drag is active the slots follow the finger; otherwise the selected
            // slot is eased back to x = 0 each frame.
            _DragShowcase();
		}
        else
		{
            _ReturnPositionOnHorizontal();
        }
    }
	//==============================================================
	//==============================================================
	void LateUpdate()
	{
		if (m_bTouched)
		{
			// LateUpdate runs after Update, so _DragShowcase in the next Update measures movement
			// since this point, giving a per-frame offset.
			m_TouchedPos.x = MGameInput.Position.x;
			m_TouchedPos.y = Screen.height - MGameInput.Position.y;

			float fTouchedTime = Time.time - m_fBeganTouchedTime;
			float fSwipeDist   = Vector2.Distance(m_TouchedPos, m_OrgTouchedPos);
			// Example: held 0.1 s and moved 50 px gives a swipe; held 0.3 s, or moved only 1 px,
			// does not.
			m_bSwiping = (fTouchedTime < m_fSwipeInterval && fSwipeDist > m_fSwipeDistMin && fSwipeDist < m_fSwipeDistMax);
		}
		// m_bSwiped only matters in the frame the touch ends, after _OnTouchEnd has used it, so it
		// is cleared here each frame.
		m_bSwiped = false;
	}
    //==============================================================
    //==============================================================
    void OnGUI()
    {
        if (m_Skin)
        {
            GUI.skin = m_Skin;
        }

		GUI.depth = 0;
        GUI.matrix = CUICommon.GUIMatrix;

        if (m_bShowScrollMenu)
        {
            // GUI.Window returns the window rect, possibly moved, and DoTypeWindow draws the icons
            // inside it.
            m_rTypeWindowPos = GUI.Window(1000, m_rTypeWindowPos, DoTypeWindow, string.Empty);
        }

        GUI.matrix = CUICommon.GUIMatrix;
        // The arena 2 layout is used only under Use_WO_Func; otherwise every arena uses the arena
        // 1 layout.
        if( CommonData.Use_WO_Func)
        {
            if( m_iArena == 1 )
                _Arena01_OnGUI();
            else
                _Arena02_OnGUI();
        }
        else
            _Arena01_OnGUI();            
        if (m_bShowScrollMenu)
        {
            // The assignment rewrites m_bGoto each pass; it is true only when an arrow is clicked
            // and the step is allowed. The right arrow is checked only when the left one does not
            // fire.
            if (m_bGoto = (GUI.Button(m_rArrowRectLeft, string.Empty) && m_iCurDifficulty > 1))
            {
                m_iCurDifficulty--;
            }
            else if (m_bGoto = (GUI.Button(m_rArrowRectRight, string.Empty) && m_iCurDifficulty < m_iMaxDifficulty))
            {
                m_iCurDifficulty++;
            }
        }

        // Drawn after everything else so the foreground sits on top.
        CUICommon.DrawTexture(m_tForeground);
    }
    //==============================================================
    //==============================================================
    void DoTypeWindow(int windowID)
    {
        for (int i=0; i<m_iMaxDifficulty; ++i)
        {
            Rect pos = m_vTypeBtnPos[i];
            // Shifts each slot right by one icon width, so a slot at x = 0 lands in the middle
            // third of the window; with 128-wide icons it is drawn from 128 to 256.
            pos.x += m_iDifficultyIconWidth;

            GUI.BeginGroup(pos);
            Texture tTexture = m_aDifficultyIcons[i];
            if ((i+1) == m_iCurDifficulty)
            {
                // The selected difficulty uses its highlighted icon. Without a texture, a text
                // button with the difficulty name is drawn instead.
                tTexture = m_aSelectedDifficultyIcons[i];
            }
            if (tTexture)
            {
                GUI.DrawTexture(m_rDifficultyRect, tTexture);
            }
            else
            {
                GUI.Button(m_rDifficultyRect, m_aString[i]);
            }

            // GOTO
            if (GUI.Button(m_rDifficultyRect, string.Empty) && IsDragged() == false)
            {
                m_iCurDifficulty = i + 1;
                m_bGoto = true;
            }
            GUI.EndGroup();
        }
    }
    //==============================================================
    //==============================================================

	
	//----------------------------------------------------------------------
	void		_OnTouchBegan()
	{
        // check touched window to drag window
        if (CUICommon.Scale(m_rTypeWindowPos).Contains(m_TouchedPos))
        {
            // The window rect is unscaled while the touch is in screen pixels, so the rect is
            // scaled before the test.
            m_iDragWindow = 1;
        }
	}
	//----------------------------------------------------------------------
	void		_OnTouchEnd()
	{
	    // A tap selection wins. Otherwise, for a touch that began in the strip, a swipe steps one
	    // difficulty, and a plain release re-checks the selection from the slot offset.
	    if (m_bGoto)
	    {
	        m_bGoto = false;
	    }
        else if (m_iDragWindow != 0)
        {
            // swipe on drag window
            if (m_bSwiped)
            {
                _OnSwiped();
            }
            else
            {
                // judge current tab selection
                _ComputeCurDifficulty();
            }
        }
        m_iDragWindow = 0;
	}
    //----------------------------------------------------------------------
    void        _OnSwiped()
    {
        // Only a mostly horizontal swipe counts. Moving left selects the next higher difficulty
        // and moving right the lower one, clamped at the ends. Example: 60 px left and 10 px down
        // gives +1.
        float hOffset = m_TouchedPos.x - m_OrgTouchedPos.x;
        float vOffset = m_TouchedPos.y - m_OrgTouchedPos.y;
        
        if (Mathf.Abs(hOffset) > Mathf.Abs(vOffset))
        {
            if (hOffset < 0 && m_iCurDifficulty < m_iMaxDifficulty)
            {
                m_iCurDifficulty++;
            }
            else if (hOffset > 0 && m_iCurDifficulty > 1)
            {
                m_iCurDifficulty--;
            }
        }
    }
    //----------------------------------------------------------------------
    void        _DragShowcase()
    {
        // Offset from the position stored in the last LateUpdate, so each frame moves the strip
        // only by that frame's finger movement.
        float hOffset = MGameInput.Position.x - m_TouchedPos.x;
        float vOffset = Screen.height - MGameInput.Position.y - m_TouchedPos.y;

        // horizontal (move whole windows)
        if (Mathf.Abs(hOffset) > Mathf.Abs(vOffset))
        {
            int idx = m_vTypeBtnPos.Count - 1;
            // Past either end the movement is quartered, giving a rubber-band feel: a 40 px drag
            // then moves the strip 10 px.
            if (m_vTypeBtnPos[0].x + hOffset > 0 || m_vTypeBtnPos[idx].x + hOffset < 0)
            {
                hOffset /= 4;
            }
            _MoveShowcaseX(hOffset);
            // Re-checked after every move, so a long drag can step the selection several times.
            _ComputeCurDifficulty();
        } 
    }
    //----------------------------------------------------------------------
    void        _ComputeCurDifficulty()
    {
        // Skipped while swiping so _OnSwiped alone decides the step.
        if (m_bSwiping)
        {
            return;
        }

        int         idx = m_iCurDifficulty - 1;
        float       iMaxOffset = m_vTypeBtnPos[idx].width/2;
        // The selection moves once the selected slot is more than half a slot width from 0. With
        // 128-wide slots, x = -70 selects the next difficulty, while x = 40 keeps the current one.
        if (m_vTypeBtnPos[idx].x < -iMaxOffset && m_iCurDifficulty < m_iMaxDifficulty)
        {
            m_iCurDifficulty++;
        }
        else if (m_vTypeBtnPos[idx].x > iMaxOffset && m_iCurDifficulty > 1)
        {
            m_iCurDifficulty--;
        }
    }
    //----------------------------------------------------------------------
    void        _ReturnPositionOnHorizontal()
    {
        if (m_bSwiping)
        {
            return;
        }

        int     idx = m_iCurDifficulty - 1;
        if (m_vTypeBtnPos[idx].x != 0)
        {
            // Moves toward x = 0 at up to 800 units per second and is clamped so it never
            // overshoots; at x = -100 with deltaTime 0.05 the step is +40.
            float d = Time.deltaTime * 800;
            float xOffset = -m_vTypeBtnPos[idx].x;
            if (xOffset > d) { xOffset = d; }
            else if (xOffset < -d) { xOffset = -d; }
            _MoveShowcaseX(xOffset);
        }
    }
    //----------------------------------------------------------------------
    void        _MoveShowcaseX(float x)
    {
        for (int i=0; i<m_vTypeBtnPos.Count; ++i)
        {
            // Rect is a struct, so each element is copied, changed and written back; changing the
            // copy alone would leave the list as it was.
            Rect pos = m_vTypeBtnPos[i];
            pos.x += x;
            m_vTypeBtnPos[i] = pos;
        }
    }
    //----------------------------------------------------------------------
    public bool IsDragged()
    {
        // True once the position recorded in LateUpdate differs from the start by any amount. It
        // is not reset at touch end, so it stays true until the next touch begins.
        return (m_TouchedPos.x != m_OrgTouchedPos.x) || (m_TouchedPos.y != m_OrgTouchedPos.y);
    }

    //----------------------------------------------------------------------
    void _Arena01_OnGUI()
    {
        CUICommon.DrawLabel(m_rRewardLabelRect, CommonData.UIContent(11006), "StageTitle");
        CUICommon.DrawLabel(m_rCostLabelRect, CommonData.UIContent(11007), "StageTitle");
        CUICommon.DrawTexture(m_tRewardValue, m_vRewardValuePos);
        CUICommon.DrawTexture(m_tCostValue, m_vCostValuePos);

        // At difficulty 2 with the default values this shows " X 120%" and " 1500".
        int a = m_iCurDifficulty - 1;
        GUI.Label(m_rRewardRect, " X " + m_aGoldReward[a] + "%");
        GUI.Label(m_rCostRect, " " + m_aSilverCost[a] + string.Empty);

        if (GUI.Button(m_rButtonRect, string.Empty, "EntryBtn"))
        {
            // The level check comes before payment, and the save and scene load happen only after
            // ExpendSilver returns true.
            if (PC.LV < m_aLevelLimit[m_iCurDifficulty - 1])
            {
                CUISystemMsg.Popup(100002);
                return;
            }
            
            if (false == PC.ExpendSilver(m_aSilverCost[m_iCurDifficulty - 1]))
            {
                // When payment fails, the popup shown depends on the operator.
                if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_INC)
                {
                    CUISystemMsg.Popup(100202);
                }
                else
                {
                    CUISystemMsg.Popup(100001);
                }

                return;
            }   

            PC.SaveData();

            // The stored level is the arena number plus 10000, so arena 1 stores 10001; all
            // selections are stored before LoadingPage is loaded.
            MPlayerPrefab.SetInt("Selected_Level", m_iArena + 10000);
            MPlayerPrefab.SetInt("Selected_Difficulty", m_iCurDifficulty);
            MPlayerPrefab.SetFloat("Arena_Bonus", m_aGoldReward[m_iCurDifficulty - 1]);
            MPlayerPrefab.SetString("NextLoadingPage", "ZenFighting");

            CommonData.LoadScene("LoadingPage");
        }
    }
    //----------------------------------------------------------------------
    void _Arena02_OnGUI()
    {
        CUICommon.DrawLabel(m_rRewardLabelRect, CommonData.UIContent(11006), "StageTitle");
        CUICommon.DrawLabel(m_rCostLabelRect, CommonData.UIContent(11007), "StageTitle");
        CUICommon.DrawTexture(m_tRewardValue, m_vRewardValuePos);
        CUICommon.DrawTexture(m_tCostValue, m_vCostValuePos);

        int a = m_iCurDifficulty - 1;
        GUI.Label(m_rRewardRect, " X " + m_aGoldReward[a] + "%");
        // When free, this shows the " FREE" label; otherwise it shows the silver cost for the
        // current difficulty.
        GUI.Label(m_rCostRect, m_bFreeToPlay ? m_sCostLabel : string.Empty + " " + m_aSilverCost[a]);

        if (GUI.Button(m_rButtonRect, string.Empty, "EntryBtn"))
        {
            CMiscEntry cMiscEntry = CommonData.m_pMiscTable.m_mapEntry[10015];
            if( cMiscEntry != null )
            {
                // With entry 10015 present, the button only checks the level and opens a
                // confirmation; payment and the free-count update happen in _OnFighting once the
                // player confirms.
                if (PC.LV < m_aLevelLimit[m_iCurDifficulty - 1])
                {
                    CUISystemMsg.Popup(100002);
                    return;
                }

                string sPopupContent = string.Empty;
                int FREE_TIMES = (int)cMiscEntry.m_Params[2];
                int iArena02Times = MPlayerPrefab.GetInt("Arena02_TodayFreeTimes", FREE_TIMES);
                if( m_bFreeToPlay )
                {
                    // Both popup texts fill placeholders from UIContent templates with the daily
                    // limit and either the remaining free count or the cost for this difficulty.
                    sPopupContent = CommonData.UIContent(100007);
                    sPopupContent = sPopupContent.Replace("%MAXFREE", FREE_TIMES.ToString());
                    sPopupContent = sPopupContent.Replace("%FREE", iArena02Times.ToString());
                }
                else
                {
                    sPopupContent = CommonData.UIContent(100008);
                    sPopupContent = sPopupContent.Replace("%MAXFREE", FREE_TIMES.ToString());
                    sPopupContent = sPopupContent.Replace("%DIAMOND", m_aSilverCost[a].ToString());
                }

                CUICheckDialog.Popup(string.Empty, 
                                     sPopupContent,
                                     CommonData.UIContent(4101), 
                                     CommonData.UIContent(4102), 
                                     _OnFighting,
                                     null);

                CUICheckDialog.SetButtonPosType(1);
            }
            else
            {
                // Costs below 999 are paid through ExpendMoney and others through ExpendSilver, so
                // 500 uses ExpendMoney and 1500 uses ExpendSilver.
                if (m_aSilverCost[m_iCurDifficulty - 1] < 999)
                {
                    if (!PC.ExpendMoney(m_aSilverCost[m_iCurDifficulty - 1]))
                    {
                        if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_INC)
                        {
                            CUISystemMsg.Popup(100202);
                        }
                        else
                        {
                            CUISystemMsg.Popup(100001);
                        }
                        return;
                    }
                }
                else
                {
                    if (!PC.ExpendSilver(m_aSilverCost[m_iCurDifficulty - 1]))
                    {
                        if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_INC)
                        {
                            CUISystemMsg.Popup(100202);
                        }
                        else
                        {
                            CUISystemMsg.Popup(100001);
                        }
                        return;
                    }
                }
           
                PC.SaveData();

                MPlayerPrefab.SetInt("Selected_Level", m_iArena + 10000);
                MPlayerPrefab.SetInt("Selected_Difficulty", m_iCurDifficulty);
                MPlayerPrefab.SetFloat("Arena_Bonus", m_aGoldReward[m_iCurDifficulty - 1]);
                MPlayerPrefab.SetString("NextLoadingPage", "ZenFighting");

                CommonData.LoadScene("LoadingPage");
            }
        }
    }
    //----------------------------------------------------------------------
    private void _OnFighting(bool bResult)
    {
        // Runs as the dialog callback; a false result does nothing. A free entry skips payment,
        // while a paid one uses the same split at 999 as _Arena02_OnGUI.
        if (bResult)
        {
            if( !m_bFreeToPlay )
            {
                if (m_aSilverCost[m_iCurDifficulty - 1] < 999)
                {
                    if (!PC.ExpendMoney(m_aSilverCost[m_iCurDifficulty - 1]))
                    {
                        if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_INC)
                        {
                            CUISystemMsg.Popup(100202);
                        }
                        else
                        {
                            CUISystemMsg.Popup(100001);
                        }
                        return;
                    }
                }
                else
                {
                    if (!PC.ExpendSilver(m_aSilverCost[m_iCurDifficulty - 1]))
                    {
                        if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_INC)
                        {
                            CUISystemMsg.Popup(100202);
                        }
                        else
                        {
                            CUISystemMsg.Popup(100001);
                        }
                        return;
                    }
                }
            }    

            PC.SaveData();

            MPlayerPrefab.SetInt("Selected_Level", m_iArena + 10000);
            MPlayerPrefab.SetInt("Selected_Difficulty", m_iCurDifficulty);
            MPlayerPrefab.SetFloat("Arena_Bonus", m_aGoldReward[m_iCurDifficulty - 1]);

            // Runs for every confirmed entry, paid or free. A remaining count in 1..limit drops by
            // one and anything else is stored as 0; with a limit of 3 and 2 saved, 1 is stored.
            // Preferences are then saved before the scene loads.
            if(CommonData.m_pMiscTable.m_mapEntry.ContainsKey(10015))
            {
                CMiscEntry cMiscEntry = CommonData.m_pMiscTable.m_mapEntry[10015];
                int FREE_TIMES = (int)cMiscEntry.m_Params[2];
                int iArena02Times = MPlayerPrefab.GetInt("Arena02_TodayFreeTimes", FREE_TIMES);
                
                if (iArena02Times > 0  && iArena02Times <= FREE_TIMES)
                {
                    MPlayerPrefab.SetInt("Arena02_TodayFreeTimes", iArena02Times - 1);
                }
                else
                {
                    MPlayerPrefab.SetInt("Arena02_TodayFreeTimes", 0);
                }

                MPlayerPrefab.Save();
            }

            MPlayerPrefab.SetString("NextLoadingPage", "ZenFighting");

            CommonData.LoadScene("LoadingPage");
        }
    }
}
