/*
 * Runs a fading, horizontally scrolling column menu through a CUIScrollMenu, with pillars, arrow
 * buttons and a back button that returns to the main page. Awake wires two callbacks. The scroll
 * menu calls OnGUI_OnslaughtMenu for each column, and CUIFadeInOut reports a fade factor that
 * becomes the alpha of m_FadeColor. ShowMenu(true) repositions the columns, fades in and sets
 * m_bShowMenu. ShowMenu(false) only starts a fade-out, and Update clears m_bShowMenu once the fade
 * reports Hide. Clicking an unlocked column refreshes bulletin news, loads a scene, or switches to
 * the help menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class OtherMenu : MonoBehaviour
{
    public GUISkin m_Skin;
    public Rect m_rBackRect = new Rect(786f, 630f, 70f, 70f);

    public Texture[] m_tPillars;
    public Texture[] m_tArrows;
    public Texture[] m_tGrids;
    public Texture[] m_tNumbers;
    public Texture[] m_tLocks;
    public Texture m_tChain;
    public Texture m_tSectionFrame;
    public Texture m_tSelectedSection;
    public Texture m_tToggleNewIcon;
    /// <summary>
    /// Scale for each column's number texture, indexed by column, so it needs an entry for every
    /// column the scroll menu draws.
    /// </summary>
    public float[] m_fTextureScale = new float[3] { 0.4f, 0.4f, 0.4f };

    /// <summary>
    /// Only index 1 is read, as the scene name saved under "NextLoadingPage" before the loading
    /// page is loaded.
    /// </summary>
    public string[] m_sSceneName = new string[3] { "ArenaPage_01", "ArenaPage_02", "ArenaPage_04" };
    /// <summary>
    /// A column is unlocked when the saved "PC_Lv" value (default 1) is at least its entry; an
    /// entry of 5 keeps the column locked for a level-4 save.
    /// </summary>
    public int[] m_iOpenLevel;
    public int[] m_iTipContentID;
    public int[] m_iLockContentID;

    private CUIScrollMenu m_uiOnslaughtMenu;
    private CUIFadeInOut m_uiFadeInOut;

    private Vector2 m_vChainPos = Vector2.zero;
    private Vector2 m_vNumberPos = Vector2.zero;
    private Vector2 m_vToggleNewPos = new Vector2(190, 25);
    private Rect m_rTipLabelRect = new Rect(86, 290, 150, 50);
    private Rect m_rInnerGridRect;

    private Rect m_rSelectedSectionRect = new Rect(107f, 193f, 265.25f, 188f);
    private Rect m_rSectionRect = new Rect(143f, 228f, 265.5f, 188f);
    private Rect m_rSectionFrameRect;

    private static string m_sDefaultPath = "ScenePageData/MainPage/ENG/";

    private int m_iOnslaughtUnlocked = 1;
    private int m_iWaveUnlocked = 1;
    private int m_iLevel = 1;
    public enum UIContentID
    {
        Achievement = 9041,
        Quest,
        CommingSoon = 8010
    }
    private int m_iOnslaught = 1;

    /// <summary>
    /// One flag per scroll column, filled with true in Awake and rewritten by RefreshToggleNew each
    /// time the menu is shown.
    /// </summary>
    private List<bool> m_bToggleNew = new List<bool>();

    private Rect m_rLeftArrow;
    private Rect m_rRightArrow;
    private Vector2 m_vLeftPillar;
    private Vector2 m_vRightPillar;

    private bool[,] m_aPerfetct;

    private bool m_bIsSectionDisplayed = false;

    private bool m_bShowMenu = false;
    private bool m_bFadingOut = false;

    /// <summary>
    /// Close to int.MinValue, so this GUI is drawn in front of GUI with higher depth values.
    /// </summary>
    private int m_iGUIDepth = -2147483640;
    /// <summary>
    /// Its alpha is set by the fade callback and applied as GUI.color in both OnGUI and the column
    /// callback.
    /// </summary>
    private Color m_FadeColor = new Color(1, 1, 1, 1);

    private Rect m_rTemp;

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    void Awake()
    {
        m_uiFadeInOut = gameObject.AddComponent<CUIFadeInOut>();
        m_uiFadeInOut.m_fnOnGUI = OnGUI_UIFadeInOut;

        // A CUIScrollMenu must already be on this GameObject, because its callback is assigned on
        // the next line.
        m_uiOnslaughtMenu = GetComponent<CUIScrollMenu>();
        m_uiOnslaughtMenu.m_fnOnGUI = OnGUI_OnslaughtMenu;

        m_vChainPos.x = -10f;
        // Centres the chain vertically against the first grid texture; a grid 300 high and a chain
        // 40 high give y = 130.
        m_vChainPos.y = (m_tGrids[0].height - m_tChain.height) / 2;

        m_vNumberPos.x = (m_tGrids[0].width - m_tNumbers[0].width) / 2;
        m_vNumberPos.y = (m_tGrids[0].height - m_tNumbers[0].height) / 2;

        // The clickable area is the grid inset by 40 on every side, so a 300×300 grid gives a
        // 220×220 rect at (40, 40).
        m_rInnerGridRect = new Rect(40f, 40f, m_tGrids[0].width - 80, m_tGrids[0].height - 80);

        {
            Texture t = m_tSectionFrame;
            // Centres the section frame on a 1024×768 layout; a 600-wide frame gets x = 212.
            m_rSectionFrameRect = new Rect((int)(1024 - t.width) / 2, (int)(768 - t.height) / 2, t.width, t.height);
        }

        // Each pillar is centred on one edge of the scroll frame: the left one at frame x minus
        // half a pillar width (frame x 100, pillar 60 wide gives 70), the right one a frame width
        // further. The arrows sit 12 and 6 pixels into their pillars.
        m_vLeftPillar = new Vector2(m_uiOnslaughtMenu.m_rFrameRect.x - m_tPillars[0].width / 2,
            (int)(768 - m_tPillars[0].height) / 2);
        m_vRightPillar = new Vector2(m_vLeftPillar.x + m_uiOnslaughtMenu.m_rFrameRect.width, m_vLeftPillar.y);
        m_rLeftArrow = new Rect(m_vLeftPillar.x + 12f, (768 - m_tArrows[0].height) / 2, m_tArrows[0].width,
                                m_tArrows[0].height);
        m_rRightArrow = new Rect(m_vRightPillar.x + 6f, m_rLeftArrow.y, m_rLeftArrow.width, m_rLeftArrow.height);

        // Sized from the scroll menu's column count, so every column index passed to the callback
        // has a flag.
        for (int i = 0; i < m_uiOnslaughtMenu.m_iColCount; ++i)
        {
            m_bToggleNew.Add(true);
        }
    }

    // Use this for initialization
    void Start()
    {
        CUICommon.AutoReplaceAllFontsAndTextures(this, m_sDefaultPath);

        // Holds 10 × 60 flags read from keys "Perfect_<m_iLevel>_<i+1>_<j+1>"; for i = 2 and j = 6
        // the key is "Perfect_1_3_7".
        m_aPerfetct = new bool[10, 60];
        for (int i = 0; i < 10; ++i)
        {
            for (int j = 0; j < 60; ++j)
            {
                string sKey = "Perfect_" + m_iLevel + "_" + (i + 1) + "_" + (j + 1);
                m_aPerfetct[i, j] = MPlayerPrefab.HasKey(sKey);
            }
        }

        _Reposition();
    }

    void _Reposition()
    {
        // Converts the 1-based m_iOnslaught to a column index and keeps it off the first and last
        // columns; with three number textures, both 1 and 3 map to column 1.
        int iIndex = m_iOnslaught - 1;
        if (iIndex == 0)
        {
            ++iIndex;
        }
        if (iIndex == m_tNumbers.Length - 1)
        {
            --iIndex;
        }

        m_uiOnslaughtMenu.fOffsetX = 1024f;
        m_uiOnslaughtMenu.GotoCol(iIndex, 3000f);
    }

    // Update is called once per frame
    void Update()
    {
        // Completes ShowMenu(false). m_bShowMenu stays true during the fade-out, so OnGUI keeps
        // drawing with the falling alpha, and it is cleared once the fade reaches Hide.
        if (m_bFadingOut && m_uiFadeInOut.state == CUIFadeInOut.State.Hide)
        {
            m_bShowMenu = m_bFadingOut = false;
        }
    }

    void OnGUI()
    {
        if (false == m_bShowMenu)
        {
            return;
        }

        // Keeps the current skin when no skin is assigned.
        GUI.skin = m_Skin ? m_Skin : GUI.skin;
        GUI.color = m_FadeColor;
        GUI.matrix = CUICommon.GUIMatrix;
        GUI.depth = m_iGUIDepth;

        // Escape counts only on key-up and only outside PC mode, so one press gives one back
        // action.
        if (GUI.Button(m_rBackRect, string.Empty, "back") ||
            (false == CommonData.pcMode && Event.current.keyCode == KeyCode.Escape && Event.current.type == EventType.KeyUp))
        {
            // With a section open, back closes it and fades the columns in again. Otherwise this
            // menu fades out, and the object named "TheMain" must carry a MainPage whose menu is
            // then shown.
            if (m_bIsSectionDisplayed)
            {
                m_bIsSectionDisplayed = false;
                m_uiFadeInOut.FadeIn(0.5f);
                _Reposition();
            }
            else
            {
                ShowMenu(false);

                GameObject obj = GameObject.Find("TheMain");
                MainPage main = obj.GetComponent<MainPage>();
                main.ShowMenu(true);
            }
        }

        if (false == m_bIsSectionDisplayed)
        {
            CUICommon.DrawTexture(m_tPillars[0], m_vLeftPillar);
            CUICommon.DrawTexture(m_tPillars[1], m_vRightPillar);

            // The else-if stops one event from moving the menu in both directions.
            if (GUI.Button(m_rLeftArrow, m_tArrows[0], GUIStyle.none))
            {
                m_uiOnslaughtMenu.GotoCol(m_uiOnslaughtMenu.iColIdx - 1);
            }
            else if (GUI.Button(m_rRightArrow, m_tArrows[1], GUIStyle.none))
            {
                m_uiOnslaughtMenu.GotoCol(m_uiOnslaughtMenu.iColIdx + 1);
            }

            // Reuses one Rect field for the bottom tip line, so no new Rect is built on each GUI
            // event.
            m_rTemp.x = 19f;
            m_rTemp.y = 669f;
            m_rTemp.width = 1024f;
            m_rTemp.height = 25f;

            #region Tooltip

            //Tooltip>>
            CUICommon.DrawLabel(m_rTemp, CommonData.UIContent(320001), "TipText");
            //<<
            #endregion
        }
    }

    /// <summary>
    /// The scroll menu calls this for each column with its column and row index. Every per-column
    /// array (open levels, tip and lock IDs, numbers, scales, toggle flags) is indexed by iColIdx
    /// and needs an entry for it.
    /// </summary>
    void OnGUI_OnslaughtMenu(int iColIdx, int iRowIdx)
    {
        if (false == m_bShowMenu || m_bIsSectionDisplayed)
        {
            return;
        }

        GUI.skin = m_Skin ? m_Skin : GUI.skin;
        GUI.color = m_FadeColor;
        bool bUnlocked = MPlayerPrefab.GetInt("PC_Lv", 1) >= m_iOpenLevel[iColIdx];

        #region Lock
        // The chain is drawn behind every column except the first.
        if (iColIdx > 0)
        {
            CUICommon.DrawTexture(m_tChain, m_vChainPos);
        }
        CUICommon.DrawTexture(m_tGrids[0]);
        CUICommon.DrawLabel(m_rTipLabelRect, CommonData.UIContent(m_iTipContentID[iColIdx]), "TipOnslaught");
        CUICommon.DrawTexture(m_tNumbers[iColIdx], m_vNumberPos, m_fTextureScale[iColIdx]);
        if (false == bUnlocked)
        {
            Rect rTemp = new Rect(m_rInnerGridRect);
            // Centres the lock in the inner grid at 0.8 scale; a 220-wide inner rect at x 40 and a
            // 100-wide lock give x = 100.
            CUICommon.DrawTexture(m_tLocks[0],
                new Vector2(rTemp.x + (rTemp.width - m_tLocks[0].width) / 2,
                            rTemp.y + (rTemp.height - m_tLocks[0].height) / 2),
                0.8f);
        }
        #endregion

        #region ToggleNew
        if (m_bToggleNew[iColIdx])
        {
            CUICommon.DrawTexture(m_tToggleNewIcon, m_vToggleNewPos);
        }
        #endregion

        // Clicks are ignored while the scroll menu reports a drag, so releasing a drag over a
        // column does not open it.
        if (false == m_uiOnslaughtMenu.bDragged)
        {
            if (GUI.Button(m_rInnerGridRect, string.Empty, GUIStyle.none))
            {
                // A locked column only shows a popup. Unlocked columns are handled by index, and
                // indexes above 2 do nothing.
                if (!bUnlocked)
                {
                    CUISystemMsg.Popup(m_iLockContentID[iColIdx]);
                }
                else if (iColIdx == 0)
                {
                    // 点开后强制服务器给新数据
                    CBulltinSystem.Instance.News();
                    CBulltinSystem.Instance.NewsLocal();
                }
                else if (iColIdx == 1)
                {
                    SEPlayerManager.PlayOverScene("ui_click_02", 1f, false, Vector3.zero);

                    // The scene name is saved before switching to "LoadingPage"; when MADS is
                    // enabled, ads are closed first.
                    MPlayerPrefab.SetString("NextLoadingPage", m_sSceneName[iColIdx]);
                    if (CommonData.UseMADS)
                    {
                        EUAdPlayer.Instance.CloseAds();
                    }
                    CommonData.LoadScene("LoadingPage");
                }
                else if (iColIdx == 2)
                {
                    // Fades this menu out and shows the menu on the object named "HelpMenu".
                    ShowMenu(false);
                    GameObject.Find("HelpMenu").GetComponent<HelpMenu>().ShowMenu(true);
                }
            }
        }
    }

    void OnGUI_UIFadeInOut(float fFadeFactor)
    {
        // The fade factor becomes the alpha used by all later GUI calls in this component.
        m_FadeColor.a = fFadeFactor;
    }

    public void ShowMenu(bool b)
    {
        if (b)
        {
            // The column position is reset from m_iOnslaughtUnlocked on every show, so the scroll
            // position is not kept between visits.
            m_iOnslaught = m_iOnslaughtUnlocked;
            _Reposition();
            m_uiFadeInOut.FadeIn(0.5f);
            m_bShowMenu = b;

            RefreshToggleNew();
        }
        else
        {
            // Hiding is deferred: only the fade and the flag are set here, and Update stops the
            // drawing when the fade ends.
            m_uiFadeInOut.FadeOut(0.3f);
            m_bFadingOut = true;
        }
    }

    void RefreshToggleNew()
    {
        // All flags are cleared first so a mark from an earlier visit does not stay. Only column 1
        // can be marked again, which needs at least two columns.
        for (int i = 0; i < m_bToggleNew.Count; ++i)
        {
            m_bToggleNew[i] = false;
        }

        if (MainPage.Instance.m_bShowAchievementHint) // 成就
        {
            m_bToggleNew[1] = true;
        }
    }
}
