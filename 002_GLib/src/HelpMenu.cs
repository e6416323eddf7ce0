/*
 * Shows a set of help pages in the same scrolling column layout as the other menus, one image per
 * column. In PC mode the images come from a copy of m_tNumbers in which any same-named texture
 * found under Resources "Prompt/PC/" replaces the default. Awake wires the scroll-menu and fade
 * callbacks and sizes the ScrollPoints page indicator, and Update keeps that indicator on the
 * current column. ShowMenu fades the pages in or out and enables the indicator only while they are
 * shown. The back button, or Escape outside PC mode, returns to the OtherMenu object.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HelpMenu : MonoBehaviour
{
    public GUISkin m_Skin;
    public Texture[] m_tPillars;
    public Texture[] m_tArrows;
    public Texture[] m_tGrids;
    public Texture[] m_tNumbers;
    public Texture[] m_tNumbers_PC;
    public Texture[] m_tLocks;
    public Texture m_tChain;
    public Texture m_tSectionFrame;
    public Texture m_tSelectedSection;
    public Texture m_tToggleNewIcon;
    public Rect m_rBackRect = new Rect(786, 630, 70, 70);
    public float m_fGridScale = .4f;

    private CUIScrollMenu m_uiOnslaughtMenu;
    private CUIFadeInOut m_uiFadeInOut;
    private ScrollPoints m_uiScrollPoints;
    private int m_iGUIDepth = -int.MaxValue + 7;

    private Rect m_rInnerGridRect;
    private Rect m_rSectionFrameRect;
    private Rect m_rLeftArrow, m_rRightArrow;
    private Vector2 m_vLeftPillar, m_vRightPillar;
    private Vector2 m_vChainPos = Vector2.zero;
    private Vector2 m_vToggleNewPos = new Vector2(190f, 25f);
    private Rect m_rTipLabelRect = new Rect(86, 290, 150, 50);

    private bool[,] m_aPerfetct;
    private bool m_bIsSectionDisplayed;
    private bool m_bShowMenu, m_bFadingOut;
    public Rect m_rGridRect = new Rect(0, 0, 779, 450);
    public Rect m_rNumberRect = new Rect(0, 0, 623, 360);
    private Rect m_rSelectedSectionRect = new Rect(107, 193, 265.25f, 188);
    private Rect m_rSectionRect = new Rect(143, 228, 265.5f, 188);
    private Rect m_rTemp;

    private int m_iOnslaughtUnlocked = 1, m_iWaveUnlocked = 1;
    private int m_iLevel = 1, m_iOnslaught = 1;

    private List<bool> m_bToggleNew = new List<bool>();

    private Color m_FadeColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    /// <summary>
    /// Builds the PC image list, keeping each default image for which no PC version loads, then
    /// resizes the page indicator to match. It is called on the first PC-mode draw when the PC list
    /// is null or empty.
    /// </summary>
    private void LoadTextureForPCMode()
    {
        // ToArray copies the array, so replacing entries below leaves m_tNumbers unchanged.
        m_tNumbers_PC = m_tNumbers.ToArray();
        for (int i = 0; i < m_tNumbers_PC.Length; ++i)
        {
            Texture t = Resources.Load<Texture>("Prompt/PC/" + m_tNumbers_PC[i].name);
            // A Unity object tests false when Resources.Load found nothing.
            if (t)
            {
                m_tNumbers_PC[i] = t;
            }
        }

        if (m_uiScrollPoints)
        {
            m_uiScrollPoints.m_iMaxPoint = m_uiScrollPoints.m_iMaxItemCount = m_tNumbers_PC.Length;
        }
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    void Awake()
    {
        m_uiFadeInOut = gameObject.AddComponent<CUIFadeInOut>();
        m_uiFadeInOut.m_fnOnGUI = OnGUI_UIFadeInOut;
        m_uiOnslaughtMenu = GetComponent<CUIScrollMenu>();
        m_uiOnslaughtMenu.m_fnOnGUI = OnGUI_OnslaughtMenu;

        m_uiScrollPoints = GetComponent<ScrollPoints>();
        // The indicator gets one point per page of the array used in the current mode;
        // LoadTextureForPCMode sets it again after building the PC array.
        if (CommonData.pcMode)
        {
            m_uiScrollPoints.m_iMaxPoint = m_uiScrollPoints.m_iMaxItemCount = m_tNumbers_PC.Length;
        }
        else
        {
            m_uiScrollPoints.m_iMaxPoint = m_uiScrollPoints.m_iMaxItemCount = m_tNumbers.Length;
        }

        m_vChainPos.x = -10;
        m_vChainPos.y = (m_tGrids[0].height - m_tChain.height) / 2;

        // Clickable area of a cell, inset 40 units from every edge of the grid texture.
        m_rInnerGridRect = new Rect(40, 40, m_tGrids[0].width - 80, m_tGrids[0].height - 80);

        Texture t = m_tSectionFrame;
        m_rSectionFrameRect = new Rect((1024 - t.width) / 2,
                                        (768 - t.height) / 2,
                                            t.width,
                                            t.height);

        // The left pillar straddles the scroll frame's left edge; the right pillar sits one frame
        // width to its right.
        m_vLeftPillar = new Vector2(m_uiOnslaughtMenu.m_rFrameRect.x - m_tPillars[0].width / 2, (768 - m_tPillars[0].height) / 2);
        m_vRightPillar = new Vector2(m_vLeftPillar.x + m_uiOnslaughtMenu.m_rFrameRect.width, m_vLeftPillar.y);

        m_rLeftArrow = new Rect(m_vLeftPillar.x + 12, (768 - m_tArrows[0].height) / 2, m_tArrows[0].width, m_tArrows[0].height);
        m_rRightArrow = new Rect(m_vRightPillar.x + 6, m_rLeftArrow.y, m_rLeftArrow.width, m_rLeftArrow.height);


        // One badge flag per column, all starting on.
        for (int i = 0; i < m_uiOnslaughtMenu.m_iColCount; i++)
        {
            m_bToggleNew.Add(true);
        }
    }


    // Use this for initialization
    void Start()
    {
        CUICommon.AutoReplaceAllFontsAndTextures(this, m_sDefaultPath);

        m_aPerfetct = new bool[10, 60];

        for (int level = 0; level < 10; level++)
        {
            for (int wave = 0; wave < 60; wave++)
            {
                // With m_iLevel 1, level index 2 and wave index 9, this checks the key
                // "Perfect_1_3_10".
                string s = "Perfect_" + m_iLevel + "_" + (level + 1) + "_" + (wave + 1);

                m_aPerfetct[level, wave] = MPlayerPrefab.HasKey(s);
            }
        }

        _Reposition();
    }

    private void _Reposition()
    {
        int iCol = m_iOnslaught - 1;
        if (iCol == 0)
        {
            iCol += 1;
        }
        if (iCol == m_tNumbers.Length - 1)
        {
            iCol -= 1;
        }
        iCol = 0; // always start from the first column

        // Resets the scroll offset to the 1024-unit screen width before moving to the column.
        m_uiOnslaughtMenu.fOffsetX = 1024;
        m_uiOnslaughtMenu.GotoCol(iCol, 3000);
    }

    // Update is called once per frame
    void Update()
    {
        // m_bShowMenu stays true while fading out so the pages keep drawing until the fade reaches
        // Hide.
        if (m_bFadingOut)
        {
            if (m_uiFadeInOut.state == CUIFadeInOut.State.Hide)
            {
                m_bShowMenu = m_bFadingOut = false;
            }
        }
        // Moves the indicator's focus to whatever column the scroll menu currently shows,
        // including after a drag.
        if (m_uiScrollPoints != null)
        {
            m_uiScrollPoints.SetFocusItem(m_uiOnslaughtMenu.iColIdx);
        }
    }

    void OnGUI()
    {
        if (!m_bShowMenu) return;
        GUI.skin = m_Skin != null ? m_Skin : GUI.skin;
        GUI.color = m_FadeColor;

        GUI.matrix = CUICommon.GUIMatrix;
        GUI.depth = m_iGUIDepth;

        // Escape counts as back only outside PC mode and only on key-down. Event.Use then consumes
        // the event, from either source, so no later GUI code handles it again.
        if (GUI.Button(m_rBackRect, string.Empty, "back") ||
            (!CommonData.pcMode && Event.current.keyCode == KeyCode.Escape && Event.current.type == EventType.KeyDown))
        {
            Event.current.Use();
            if (m_bIsSectionDisplayed)
            {
                m_bIsSectionDisplayed = false;
                m_uiFadeInOut.FadeIn(.5f);
                _Reposition();
            }
            else
            {
                ShowMenu(false);
                // Returns to the GameObject named "OtherMenu" instead of the main page.
                GameObject.Find("OtherMenu").GetComponent<OtherMenu>().ShowMenu(true);
            }
        }

        if (!m_bIsSectionDisplayed)
        {
            CUICommon.DrawTexture(m_tPillars[0], m_vLeftPillar);
            CUICommon.DrawTexture(m_tPillars[1], m_vRightPillar);

            // The else-if lets only one arrow act per GUI event; the target column is one left or
            // right of the current one.
            if (GUI.Button(m_rLeftArrow, m_tArrows[0], GUIStyle.none))
            {
                m_uiOnslaughtMenu.GotoCol(m_uiOnslaughtMenu.iColIdx - 1);
            }
            else
            if (GUI.Button(m_rRightArrow, m_tArrows[1], GUIStyle.none))
            {
                m_uiOnslaughtMenu.GotoCol(m_uiOnslaughtMenu.iColIdx + 1);
            }

            m_rTemp.x = 19f;
            m_rTemp.y = 669f;
            m_rTemp.width = 1024f;
            m_rTemp.height = 25f;
            CUICommon.DrawLabel(m_rTemp, CommonData.UIContent(320003), "TipText");
        }
    }

    void OnGUI_OnslaughtMenu(int iColIdx, int iRowIdx)
    {
        // One above this component's own depth value; in IMGUI, lower values draw on top.
        GUI.depth = -int.MaxValue + 8;

        if (!m_bShowMenu || m_bIsSectionDisplayed) return;


        GUI.skin = m_Skin != null ? m_Skin : GUI.skin;
        GUI.color = m_FadeColor;



        // Every help page counts as unlocked, so the lock overlay below is not drawn.
        bool bIsUnlocked = true;

        if (iColIdx > 0)
        {
            CUICommon.DrawTexture(m_tChain, m_vChainPos);
        }
        GUI.DrawTexture(m_rGridRect, m_tGrids[0]);
        // The PC image list is built on the first PC-mode draw, after which each cell draws the
        // image at its column index.
        if (CommonData.pcMode)
        {
            if (m_tNumbers_PC == null || m_tNumbers_PC.Length == 0)
            {
                LoadTextureForPCMode();
            }
            GUI.DrawTexture(m_rNumberRect, m_tNumbers_PC[iColIdx]);
        }
        else
        {
            GUI.DrawTexture(m_rNumberRect, m_tNumbers[iColIdx]);
        }

        if (!bIsUnlocked)
        {
            Rect r = new Rect(m_rInnerGridRect);

            CUICommon.DrawTexture(m_tLocks[0], new Vector2(r.x + (r.width - m_tLocks[0].width) / 2, r.y + (r.height - m_tLocks[0].height) / 2), .8f);
        }



        // Clicks are ignored while the pages are being dragged.
        if (!m_uiOnslaughtMenu.bDragged)
        {
            if (GUI.Button(m_rInnerGridRect, string.Empty, GUIStyle.none))
            {
            }
        }
    }

    void OnGUI_UIFadeInOut(float fFadeFactor)
    {
        m_FadeColor.a = fFadeFactor;
    }

    /// <summary>
    /// Opening always returns to the first page, because _Reposition ends on column 0. Unlike the
    /// gems menu, nothing is recounted.
    /// </summary>
    public void ShowMenu(bool b)
    {
        if (b)
        {
            m_iOnslaught = m_iOnslaughtUnlocked;
            _Reposition();
            m_uiFadeInOut.FadeIn(.5f);
            m_bShowMenu = b;

            RefreshToggleNew();

        }
        else
        {
            m_uiFadeInOut.FadeOut(.3f);
            m_bFadingOut = true;
        }

        // The indicator is enabled only while the menu is shown, and is switched only when its
        // state differs.
        if (m_uiScrollPoints != null && m_uiScrollPoints.enabled != b)
        {
            m_uiScrollPoints.enabled = b;
        }
    }

    /// <summary>
    /// Clears every badge, then lights column 1 when the main page has an achievement hint.
    /// </summary>
    private void RefreshToggleNew()
    {
        for (int i = 0; i < m_bToggleNew.Count; i++)
        {
            m_bToggleNew[i] = false;
        }

        if (MainPage.Instance.m_bShowAchievementHint)
        {
            m_bToggleNew[1] = true;
        }
    }
    /// <summary>
    /// Base path that Start passes to CUICommon.AutoReplaceAllFontsAndTextures.
    /// </summary>
    static string m_sDefaultPath = "ScenePageData/MainPage/ENG/";

    public enum UIContentID
    {
        Achievement = 9041,
        Quest = 9042,
        CommingSoon = 8010,
    }
}
