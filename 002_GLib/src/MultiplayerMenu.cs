/*
 * Runs the multiplayer menu. A horizontally scrolling list of onslaught tiles is drawn one column
 * at a time by a CUIScrollMenu callback, and OnGUI draws the pillars, arrows, back button and tip
 * text around it. Clicking the first tile opens a grid of six sections, and picking a section
 * hosts a game, while clicking any other tile joins as a client. Both paths end in EnterFighting,
 * which saves the selection to prefs and loads the loading scene. A fade component writes its
 * factor into m_FadeColor's alpha, and Update clears m_bShowMenu once a fade-out reaches Hide.
 */
using UnityEngine;

public class MultiplayerMenu : MonoBehaviour
{
    /// <summary>
    /// Folder passed to CUICommon.AutoReplaceAllFontsAndTextures in Start.
    /// </summary>
    private static string m_sDefaultPath = "ScenePageData/MainPage/ENG/";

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

    private CUIScrollMenu m_uiOnslaughtMenu;
    private CUIFadeInOut m_uiFadeInOut;
    /// <summary>
    /// Unity draws lower GUI.depth values in front, so this near-minimum int keeps the menu above
    /// OnGUI scripts with higher depth.
    /// </summary>
    private int m_iGUIDepth = -2147483640;
    public Rect m_rBackRect = new Rect(786, 630, 70, 70);
    private Rect m_rInnerGridRect;
    private Vector2 m_vChainPos = Vector2.zero;
    private Vector2 m_vNumberPos = Vector2.zero;
    private Rect m_rSelectedSectionRect = new Rect(107, 193, 265.25f, 188f);
    private Rect m_rSectionRect = new Rect(143, 228, 265.5f, 188f);
    private Rect m_rSectionFrameRect;
    private Rect m_rLeftArrow;
    private Rect m_rRightArrow;
    private Vector2 m_vLeftPillar;
    private Vector2 m_vRightPillar;

    /// <summary>
    /// Indexed as [section, wave] from zero, and true when the matching Perfect_ key exists in
    /// prefs.
    /// </summary>
    private bool[,] m_aPerfetct;
    private bool m_bIsSectionDisplayed = false;
    private int m_iWaveUnlocked = 1;
    private int m_iLevel = 1;
    private int m_iOnslaught = 1;

    private bool m_bShowMenu = false;
    private Color m_FadeColor = new Color(1f, 1f, 1f, 1f);
    private bool m_bFadingOut = false;
    private Rect m_rTemp;

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
    void Awake()
    {
        // The callback only copies the fade factor into m_FadeColor.a, which both GUI methods
        // apply as GUI.color.
        m_uiFadeInOut = (CUIFadeInOut)gameObject.AddComponent<CUIFadeInOut>();
        m_uiFadeInOut.m_fnOnGUI = OnGUI_UIFadeInOut;

        // A CUIScrollMenu must already be on this GameObject; its callback receives each column
        // index to draw.
        m_uiOnslaughtMenu = gameObject.GetComponent<CUIScrollMenu>();
        m_uiOnslaughtMenu.m_fnOnGUI = OnGUI_OnslaughtMenu;

        m_vChainPos.x = -10f;
        // The chain is centered vertically on the grid tile and the number centered within it,
        // using integer division. A 200-high tile with a 41-high chain gives y = 79.
        m_vChainPos.y = (m_tGrids[0].height - m_tChain.height) / 2;
        m_vNumberPos.x = (m_tGrids[0].width - m_tNumbers[0].width) / 2;
        m_vNumberPos.y = (m_tGrids[0].height - m_tNumbers[0].height) / 2;
        // The clickable area is inset 40 px on every side; a 300x200 tile gives (40,40,220,120).
        m_rInnerGridRect = new Rect(40, 40, m_tGrids[0].width - 80, m_tGrids[0].height - 80);
        Texture t = m_tSectionFrame;
        // Centers the frame in the 1024x768 layout that every position in this class assumes.
        m_rSectionFrameRect = new Rect((1024 - t.width) / 2, (768 - t.height) / 2, t.width, t.height);
        // pillar position
        m_vLeftPillar = new Vector2(m_uiOnslaughtMenu.m_rFrameRect.x - m_tPillars[0].width / 2,
                                    (768 - m_tPillars[0].height) / 2);
        m_vRightPillar = new Vector2(m_vLeftPillar.x + m_uiOnslaughtMenu.m_rFrameRect.width,
                                    m_vLeftPillar.y);
        m_rLeftArrow = new Rect(m_vLeftPillar.x + 12, (768 - m_tArrows[0].height) / 2, m_tArrows[0].width, m_tArrows[0].height);
        m_rRightArrow = new Rect(m_vRightPillar.x + 6, m_rLeftArrow.y, m_rLeftArrow.width, m_rLeftArrow.height);
    }
    void Start()
    {
        CUICommon.AutoReplaceAllFontsAndTextures(this, m_sDefaultPath);
        // With m_iLevel 1 the key is "Level_1_Wave", defaulting to 1.
        m_iWaveUnlocked = MPlayerPrefab.GetInt("Level_"+m_iLevel+"_Wave", 1);

        m_aPerfetct = new bool[10, 60];	// [场][里]
        for (int iSection = 0; iSection < 10; ++iSection)
        {
            for (int iWave = 0; iWave < 60; ++iWave)
            {
                // Keys are one-based, so iSection 0 and iWave 4 check "Perfect_1_1_5".
                string s = "Perfect_" + m_iLevel + "_" + (iSection + 1) + "_" + (iWave + 1);
                m_aPerfetct[iSection, iWave] = MPlayerPrefab.HasKey(s);
            }
        }

        _Reposition();
    }

    private void _Reposition()
    {
        // Turns the one-based onslaught into a column index, then keeps it off both end columns.
        // m_iOnslaught 1 gives 0, which moves to 1; with five number textures, index 4 moves to 3.
        int iOnslaught = m_iOnslaught - 1;
        if (iOnslaught == 0)	iOnslaught++;
        if (iOnslaught == m_tNumbers.Length-1)	iOnslaught--;
		
        m_uiOnslaughtMenu.fOffsetX = 1024f;
        m_uiOnslaughtMenu.GotoCol(iOnslaught, 3000f);
    }
	
    void Update()
    {
        // The menu keeps drawing during a fade-out and stops only when the fade reaches Hide.
        if (m_bFadingOut && m_uiFadeInOut.state == CUIFadeInOut.State.Hide)
            m_bShowMenu = m_bFadingOut = false;
    }
	
    void OnGUI()
    {
        if (!m_bShowMenu)	return;

        GUI.skin = (m_Skin) ? m_Skin : GUI.skin;
        GUI.color = m_FadeColor;
        GUI.matrix = CUICommon.GUIMatrix;
        GUI.depth = m_iGUIDepth;

        if (GUI.Button(m_rBackRect, string.Empty, "back"))
        {

            // From the section grid, back returns to the tile list with a fresh fade-in and
            // scroll. Otherwise it hides this menu and shows the MainPage on "TheMain".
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

        // Onslaught
        if (!m_bIsSectionDisplayed)
        {
            CUICommon.DrawTexture(m_tPillars[0], m_vLeftPillar);
            CUICommon.DrawTexture(m_tPillars[1], m_vRightPillar);
            // The else-if lets at most one arrow step the scroll menu by one column per event.
            if (GUI.Button(m_rLeftArrow, m_tArrows[0], GUIStyle.none))
            {
                m_uiOnslaughtMenu.GotoCol(m_uiOnslaughtMenu.iColIdx - 1);
            }
            else if (GUI.Button(m_rRightArrow, m_tArrows[1], GUIStyle.none))
            {
                m_uiOnslaughtMenu.GotoCol(m_uiOnslaughtMenu.iColIdx + 1);
            }
            m_rTemp.x = 19f;
            m_rTemp.y = 669f;
            m_rTemp.width = 1024f;
            m_rTemp.height = 25f;
            CUICommon.DrawLabel(m_rTemp, CommonData.UIContent(4026), "TipText");
        }
        // Section
        else
        {
            m_rTemp.x = 19f;
            m_rTemp.y = 669f;
            m_rTemp.width = 1024f;
            m_rTemp.height = 25f;
            CUICommon.DrawLabel(m_rTemp, CommonData.UIContent(4028), "TipText");
            // The same rect, moved to x -306, shows the onslaught label followed by its number.
            m_rTemp.x = -306f;
            CUICommon.DrawLabel(m_rTemp, CommonData.UIContent(4027) + m_iOnslaught, "TipOnslaught");
            Rect rInfo = m_rSectionRect;
            // The six section images sit in 3 columns by 2 rows, indexed iCol + iRow*3, so the top
            // row is 0–2 and the bottom row is 3–5.
            for (int iCol=0; iCol < 3; ++iCol)
            {
                for (int iRow=0; iRow < 2; ++iRow)
                {
                    CUICommon.DrawTexture(m_tSections[iCol + iRow*3], rInfo.x+iCol*rInfo.width, rInfo.y+iRow*rInfo.height);
                }
            }
            CUICommon.DrawTexture(m_tSectionFrame, (1024 - m_tSectionFrame.width) / 2, (768 - m_tSectionFrame.height) / 2);
            rInfo = m_rSelectedSectionRect;
            for (int iCol = 0; iCol < 3; ++iCol)
            {
                for (int iRow = 0; iRow < 2; ++iRow)
                {
                    // Buttons use m_rSelectedSectionRect rather than the image rect. iCol 2 with
                    // iRow 1 gives section 6, labelled with UI text 4017.
                    int iSection = iCol + iRow * 3 + 1;
                    Rect rSectionRect = new Rect(rInfo.x + iCol * rInfo.width, rInfo.y + iRow * rInfo.height, rInfo.width, rInfo.height);
                    if (GUI.Button(rSectionRect, string.Empty, GUIStyle.none))
                    {
                        EnterFighting(true, iSection);
                    }
                    GUI.Label(rSectionRect, CommonData.UIContent(4011 + iSection), "SectionName");
                }
            }
        }
    }
    void OnGUI_OnslaughtMenu(int iColIdx, int iRowIdx)
    {
        if (!m_bShowMenu || m_bIsSectionDisplayed)	return;
        GUI.skin = (m_Skin) ? m_Skin : GUI.skin;
        GUI.color = m_FadeColor;

        // Every column but the first draws the chain that links it to the previous tile.
        if (iColIdx > 0)
            CUICommon.DrawTexture(m_tChain, m_vChainPos);
        CUICommon.DrawTexture(m_tGrids[0]);
        CUICommon.DrawTexture(m_tNumbers[iColIdx], m_vNumberPos);

        // While the list is being dragged, clicks are ignored, so a drag is not read as a tile
        // click.
        if (!m_uiOnslaughtMenu.bDragged && GUI.Button(m_rInnerGridRect, string.Empty, GUIStyle.none))
        {
            // Only column 0 opens the section grid and fixes m_iOnslaught at 1. Other columns join
            // as a client with section 0, which EnterFighting turns into first wave -9.
            if (iColIdx == 0)
            {
                m_iOnslaught = iColIdx + 1;
                m_bIsSectionDisplayed = true;
                m_uiFadeInOut.FadeIn(0.5f);
            }
            else
            {
                EnterFighting(false, 0);
            }
        }
    }
    void OnGUI_UIFadeInOut(float fFadeFactor)
    {
        m_FadeColor.a = fFadeFactor;
    }
    //----------------------------
    // Public functions
    //----------------------------
    public void ShowMenu(bool b)
    {
        // Showing sets the flag at once and fades in over 0.5. Hiding only starts a 0.3 fade-out
        // and leaves the flag for Update to clear.
        if (b)
        {
            _Reposition();
            m_uiFadeInOut.FadeIn(0.5f);
            m_bShowMenu = b;
        }
        else
        {
            m_uiFadeInOut.FadeOut(0.3f);
            m_bFadingOut = true;
        }
    }

    //----------------------------
    // Private functions
    //----------------------------
    private void EnterFighting(bool isServer, int iSection)
    {
        // Each section covers ten waves: section 1 starts at wave 1, section 3 at wave 21.
        int iFirstWave = (iSection - 1) * 10 + 1;
        GameObject oPVP = GameObject.Find("PvpController");
        // Requires a GameObject named PvpController; keeping it across the scene load keeps its
        // NetworkController alive into the fighting scene.
        Object.DontDestroyOnLoad(oPVP);
        LoadingPage.m_bBlock = true;
        MPlayerPrefab.SetInt("Selected_Multiplayer_Level", m_iLevel);
        MPlayerPrefab.SetInt("Selected_Multiplayer_Onslaught", m_iOnslaught);
        MPlayerPrefab.SetInt("Selected_Multiplayer_Wave", iFirstWave);
        if (isServer)
        {
            oPVP.GetComponent<NetworkController>().InitializeServer("K1", true, 15, 25000);
        }
        else
        {
            oPVP.GetComponent<NetworkController>().ConnectToServer(NetworkController.defaultIp);	// 加入伺服器
        }
        // The fighting scene is reached through LoadingPage, as on the main page, by the stored
        // "NextLoadingPage" value.
        MPlayerPrefab.SetString("NextLoadingPage", "Fighting_01");
        CommonData.LoadScene("LoadingPage");
    }
}
