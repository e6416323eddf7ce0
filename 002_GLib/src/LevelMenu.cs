/*
 * Drives a two-stage level picker drawn with Unity's immediate-mode GUI: first a scrolling row of
 * onslaught tiles, then a 3x2 grid of wave sections for the chosen onslaught. Awake derives layout
 * rectangles from texture sizes and hooks its callbacks into the scroll menu (drawn once per
 * column) and the fade component (which sets alpha). Start loads unlock progress from stored
 * preferences. OnGUI handles Back/Escape and draws the section grid, while ShowMenu starts showing
 * or hiding and Update finishes hiding once the fade-out ends.
 */
using UnityEngine;

public class LevelMenu : MonoBehaviour
{
    //
    // 變數宣告
    //
    static string m_sDefaultPath = "ScenePageData/MainPage/ENG/";

    public GUISkin m_Skin;
    public Texture[] m_tPillars;
    public Texture[] m_tArrows;
    public Texture[] m_tGrids;
    public Texture[] m_tNumbers;
    public Texture[] m_tLocks;
    public Texture m_tChain;
    public Texture m_tSectionFrame;
    public Texture m_tSelectedSection;
    public Texture[] m_tSections;


    CUIScrollMenu m_uiOnslaughtMenu;
    CUIFadeInOut m_uiFadeInOut;

    // GUI Layer Depth
    int m_iGUIDepth = int.MinValue + 8;
    
    public Rect m_rBackRect = new Rect(786, 630, 70, 70);
    Rect m_rInnerGridRect;

    // 選擇 Level 攻擊層場景區版 Rect Section
    Rect m_rSelectedSectionRect = new Rect(107, 193, 265.25f, 188);
    Rect m_rSectionFrameRect;
    Rect m_rSectionRect = new Rect(143, 228, 265.5f, 188);

    Rect m_rLeftArrow;
    Rect m_rRightArrow;

    Vector2 m_vChainPos = Vector2.zero;
    Vector2 m_vNumberPos = Vector2.zero;

    Vector2 m_vLeftPillar;
    Vector2 m_vRightPillar;

    /// <summary>
    /// Highest unlocked onslaught, one-based; together with m_iWaveUnlocked it decides which tiles
    /// and sections are clickable.
    /// </summary>
    int m_iOnslaughtUnlocked = 1;
    int m_iWaveUnlocked = 1;
    int m_iLevel = 1;
    /// <summary>
    /// Currently chosen onslaught, one-based; column index is this minus one.
    /// </summary>
    int m_iOnslaught = 1;

    bool[,] m_aPerfetct;

    bool m_bIsSectionDisplayed = false;
    bool m_bShowMenu = false;
    /// <summary>
    /// Keeps the menu drawing during the fade-out; Update clears it with m_bShowMenu once the fade
    /// reaches Hide.
    /// </summary>
    bool m_bFadingOut = false;

    /// <summary>
    /// Only alpha changes, via OnGUI_UIFadeInOut; both draw paths apply it as GUI.color so the
    /// whole menu fades.
    /// </summary>
    Color m_FadeColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    Rect m_rTemp;
    //
    // 事件處理
    //
    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    void Awake()
    {
        m_uiFadeInOut = gameObject.AddComponent<CUIFadeInOut>();
        m_uiFadeInOut.m_fnOnGUI = OnGUI_UIFadeInOut;
        // A CUIScrollMenu must already be on this object, or the next line throws.
        m_uiOnslaughtMenu = GetComponent<CUIScrollMenu>();
        m_uiOnslaughtMenu.m_fnOnGUI = OnGUI_OnslaughtMenu;

        m_vChainPos.x = -10;
        // Texture sizes are ints, so this centring uses integer division: a 200-high grid and
        // 50-high chain give y = 75.
        m_vChainPos.y = (m_tGrids[0].height - m_tChain.height) / 2;

        m_vNumberPos.x = (m_tGrids[0].width - m_tNumbers[0].width) / 2;
        m_vNumberPos.y = (m_tGrids[0].height - m_tNumbers[0].height) / 2;

        // Inset of 40 on every side; it is both the tile's click area and the box the lock is
        // centred in.
        m_rInnerGridRect = new Rect(40, 40, m_tGrids[0].width - 80, m_tGrids[0].height - 80);

        var t = m_tSectionFrame;
        // Centred in the 1024x768 layout space that CUICommon.GUIMatrix maps to the screen.
        m_rSectionFrameRect = new Rect((1024 - t.width) / 2, (768 - t.height) / 2, t.width, t.height);

        // Each pillar is centred on an edge of the scroll frame: left at frame x minus half a
        // pillar width, right one frame width further.
        m_vLeftPillar = new Vector2(m_uiOnslaughtMenu.m_rFrameRect.x - m_tPillars[0].width / 2, (768 - m_tPillars[0].height) / 2);
        m_vRightPillar = new Vector2(m_vLeftPillar.x + m_uiOnslaughtMenu.m_rFrameRect.width, m_vLeftPillar.y);

        m_rLeftArrow = new Rect(m_vLeftPillar.x + 12, (768 - m_tArrows[0].height)/2, m_tArrows[0].width, m_tArrows[0].height);
        m_rRightArrow = new Rect(m_vRightPillar.x + 6, m_rLeftArrow.y, m_rLeftArrow.width, m_rLeftArrow.height);
    }

    void Start()
    {
        CUICommon.AutoReplaceAllFontsAndTextures(this, m_sDefaultPath);

        // Keys look like "Level_1_Onslaught"; missing keys give 1, so onslaught 1 and wave 1 are
        // always open.
        m_iOnslaughtUnlocked = MPlayerPrefab.GetInt("Level_" + m_iLevel + "_Onslaught", 1);
        m_iWaveUnlocked = MPlayerPrefab.GetInt("Level_" + m_iLevel + "_Wave", 1);
        m_aPerfetct = new bool[10, 60];
        for (int i = 0; i < 10; ++i)
        {
            for (int j = 0; j < 60; ++j)
            {
                // One-based key, e.g. i=0, j=4 gives "Perfect_1_1_5"; only whether the key exists
                // is stored.
                string key = "Perfect_" + m_iLevel + "_" + (i + 1) + "_" + (j + 1);
                m_aPerfetct[i, j] = MPlayerPrefab.HasKey(key);
            }
        }

        _Reposition();
    }

    void _Reposition()
    {
        // Clamps the target away from the first and last columns: onslaught 1 targets column 1,
        // and with 10 number textures onslaught 10 targets column 8.
        int iTargetColIdx = m_iOnslaught - 1;
        if (iTargetColIdx == 0)
            iTargetColIdx++;
        if (iTargetColIdx == m_tNumbers.Length - 1)
            iTargetColIdx--;

        m_uiOnslaughtMenu.fOffsetX = 1024;
        m_uiOnslaughtMenu.GotoCol(iTargetColIdx, 3000);
    }

    void Update()
    {
        // Hiding only completes after the fade reports Hide.
        if (m_bFadingOut)
            if (m_uiFadeInOut.state == CUIFadeInOut.State.Hide)
                m_bShowMenu = m_bFadingOut = false;
    }

    void OnGUI()
    {
        if (!m_bShowMenu)
            return;

        GUI.skin = m_Skin ? m_Skin : GUI.skin;

        GUI.color = m_FadeColor;
        GUI.matrix = CUICommon.GUIMatrix;
        GUI.depth = m_iGUIDepth;
        // Back is two-level: from the sections it returns to the onslaught row, otherwise it hides
        // this menu and shows MainPage's.
        if (GUI.Button(m_rBackRect, string.Empty, "back") || !CommonData.pcMode && Event.current.keyCode == KeyCode.Escape && Event.current.type == EventType.KeyDown)
        {
            if (m_bIsSectionDisplayed)
            {
                m_bIsSectionDisplayed = false;
                m_uiFadeInOut.FadeIn(0.5f);
                _Reposition();
            }
            else
            {
                ShowMenu(false);
                GameObject.Find("TheMain").GetComponent<MainPage>().ShowMenu(true);
            }
        }

        // 如果還在選擇 Onslaught 的話
        if (!m_bIsSectionDisplayed)
        {
            CUICommon.DrawTexture(m_tPillars[0], m_vLeftPillar);
            CUICommon.DrawTexture(m_tPillars[1], m_vRightPillar);

            if (GUI.Button(m_rLeftArrow, m_tArrows[0], GUIStyle.none))
            {
                // else-if means only one arrow can act in a given GUI event.
                m_uiOnslaughtMenu.GotoCol(m_uiOnslaughtMenu.iColIdx - 1);
            }
            else if (GUI.Button(m_rRightArrow, m_tArrows[1], GUIStyle.none))
            {
                m_uiOnslaughtMenu.GotoCol(m_uiOnslaughtMenu.iColIdx + 1);
            }

            m_rTemp.x = 19; m_rTemp.y = 669; m_rTemp.width = 1024; m_rTemp.height = 25;
            CUICommon.DrawLabel(m_rTemp, CommonData.UIContent(4026), "TipText");

            // Returning here keeps the section grid from drawing while onslaughts are being
            // chosen.
            return;
        }

        // 顯示 Selected Onslaught 的場景區版
        m_rTemp.x = 19; m_rTemp.y = 669; m_rTemp.width = 1024; m_rTemp.height = 25;
        CUICommon.DrawLabel(m_rTemp, CommonData.UIContent(4028), "TipText");

        // The same rect, shifted left, carries the onslaught label plus its number.
        m_rTemp.x = -306;
        CUICommon.DrawLabel(m_rTemp, CommonData.UIContent(4027) + m_iOnslaught, "TipOnslaught");

        Rect rect = m_rSectionRect;

        // Section textures are row-major, index x + y*3: top row 0..2, bottom row 3..5.
        for (int x = 0; x < 3; ++x)
            for (int y = 0; y < 2; ++y)
                CUICommon.DrawTexture(m_tSections[x + y*3], rect.x + x * rect.width, rect.y + y * rect.height);

        CUICommon.DrawTexture(m_tSectionFrame, (1024 - m_tSectionFrame.width) / 2, (768 - m_tSectionFrame.height) / 2);

        rect = m_rSelectedSectionRect;

        for (int x = 0; x < 3; ++x)
            for (int y = 0; y < 2; ++y)
            {
                int waveIdx = x + y * 3 + 1;
                // Each section covers ten waves; waveIdx 3 gives first wave 21.
                int wave = (waveIdx - 1) * 10 + 1;
                // Earlier onslaughts are fully open; in the current one, a section opens if its
                // first wave is within m_iWaveUnlocked, so 15 opens the sections starting at 1 and
                // 11 but not 21.
                bool bUnlocked = m_iOnslaught < m_iOnslaughtUnlocked || (m_iOnslaught == m_iOnslaughtUnlocked && !(wave > m_iWaveUnlocked));
                Rect waveRect = new Rect(rect.x + x * rect.width, rect.y + y * rect.height, rect.width, rect.height);
                // && short-circuits, so locked sections get no button at all.
                if (bUnlocked && GUI.Button(waveRect, string.Empty, GUIStyle.none))
                {
                    // The selection is stored before loading, and the loading page is told which
                    // scene to open next.
                    MPlayerPrefab.SetInt("Selected_Level", m_iLevel);
                    MPlayerPrefab.SetInt("Selected_Onslaught", m_iOnslaught);
                    MPlayerPrefab.SetInt("Selected_Wave", wave);

                    MPlayerPrefab.SetString("NextLoadingPage", "Fighting_01");
                    CommonData.LoadScene("LoadingPage");
                }
                if (!bUnlocked)
                {
                    CUICommon.DrawTexture(m_tLocks[1], waveRect.x, waveRect.y);
                }
                // Section name ids run 4012..4017 for waveIdx 1..6.
                GUI.Label(waveRect, CommonData.UIContent(4011 + waveIdx), "SectionName");
            }
    }

    // 顯示 選擇 Onslaught
    void OnGUI_OnslaughtMenu(int iColIdx, int iRowIdx)
    {
        // Called by the scroll menu for each column; it also bails out when the section grid is
        // showing.
        if (!m_bShowMenu || m_bIsSectionDisplayed)
            return;

        GUI.skin = m_Skin ? m_Skin : GUI.skin;
        GUI.color = m_FadeColor;
        
        // iColIdx is zero-based, so column 0 is onslaught 1.
        bool bUnlocked = (iColIdx + 1) <= m_iOnslaughtUnlocked;

        if (iColIdx > 0)
        {
            CUICommon.DrawTexture(m_tChain, m_vChainPos);
        }


        // 檢查是否解鎖
        CUICommon.DrawTexture(m_tGrids[0]);
        CUICommon.DrawTexture(m_tNumbers[iColIdx], m_vNumberPos);

        if (!bUnlocked)
        {
            // 顯示鎖頭
            Rect lockRect = new Rect(m_rInnerGridRect);
            CUICommon.DrawTexture(m_tLocks[0], new Vector2(lockRect.x + (lockRect.width - m_tLocks[0].width)/2f, lockRect.y + (lockRect.height - m_tLocks[0].height)/2f), 0.8f);
        }

        // 顯示 選擇 Onslaught
        if (bUnlocked && !m_uiOnslaughtMenu.bDragged)
            if (GUI.Button(m_rInnerGridRect, string.Empty, GUIStyle.none))
            {
                // Switches to the section stage and fades it in from transparent.
                m_iOnslaught = iColIdx + 1;
                m_bIsSectionDisplayed = true;
                m_uiFadeInOut.FadeIn(0.5f);
            }

    }

    void OnGUI_UIFadeInOut(float fFadeFactor)
    {
        m_FadeColor.a = fFadeFactor;
    }

    public void ShowMenu(bool b)
    {
        if (b)
        {
            // Showing always starts at the highest unlocked onslaught, not the last one chosen.
            m_iOnslaught = m_iOnslaughtUnlocked;
            _Reposition();
            m_uiFadeInOut.FadeIn(0.5f);
            m_bShowMenu = b;
        }
        else
        {
            // Hiding only starts the fade here; m_bShowMenu stays true until Update sees the fade
            // end.
            m_uiFadeInOut.FadeOut(0.3f);
            m_bFadingOut = true;
        }
    }
}
