/*
 * Shows the PvP columns in a fading scroll menu with pillars, arrows and a back button to the main
 * page. Awake hooks OnGUI_OnslaughtMenu into the scroll menu's per-column drawing, and the fade
 * callback sets the alpha of m_FadeColor. An unlocked column saves its scene name and loads the
 * loading page. For column 0, when a server or client bonus action is enabled, _DrawRateAction
 * reads the silver, experience and Fp bonus switches from ServerActionChecker and draws a list of
 * multipliers beside their labels. Hiding starts a fade-out, and Update stops the drawing once the
 * fade reaches Hide.
 */
using UnityEngine;

public class PVPMenu : MonoBehaviour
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

    /// <summary>
    /// Both entries are the same scene, so either unlocked column loads "PvpPage".
    /// </summary>
    public string[] m_sSceneName = new string[2] { "PvpPage", "PvpPage", };
    /// <summary>
    /// A column unlocks when the saved "PC_Lv" (default 1) is at least its entry. This array, the
    /// tip and lock ID arrays and m_tNumbers each need an entry per column.
    /// </summary>
    public int[] m_iOpenLevel;
    public int[] m_iTipContentID;
    public int[] m_iLockContentID;

    private CUIScrollMenu m_uiOnslaughtMenu;
    private CUIFadeInOut m_uiFadeInOut;

    private Vector2 m_vGridPos = Vector2.zero;
    private Vector2 m_vChainPos = Vector2.zero;
    private Vector2 m_vNumberPos = Vector2.zero;
    private Rect m_rTipLabelRect = new Rect(86, 340, 150, 50);
    private Rect m_rInnerGridRect;

    private Rect m_rSelectedSectionRect = new Rect(107f, 193f, 265.25f, 188f);
    private Rect m_rSectionRect = new Rect(143f, 228f, 265.5f, 188f);
    private Rect m_rSectionFrameRect;

    private int m_iOnslaughtUnlocked = 1;
    private int m_iWaveUnlocked = 1;
    private int m_iLevel = 1;

    private int m_iOnslaught = 1;

    private Rect m_rLeftArrow;
    private Rect m_rRightArrow;
    private Vector2 m_vLeftPillar;
    private Vector2 m_vRightPillar;

    private bool[,] m_aPerfetct;

    private bool m_bIsSectionDisplayed = false;

    private bool m_bShowMenu = false;
    private bool m_bFadingOut = false;

    /// <summary>
    /// Close to int.MinValue, so this GUI draws in front of GUI with higher depth values.
    /// </summary>
    private int m_iGUIDepth = -2147483640;
    /// <summary>
    /// Its alpha comes from the fade callback, and it is applied as GUI.color in both OnGUI and the
    /// column callback.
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

        m_uiOnslaughtMenu = GetComponent<CUIScrollMenu>();
        m_uiOnslaughtMenu.m_fnOnGUI = OnGUI_OnslaughtMenu;

        // 网格
        float fYOffset = 50f;
        // The 50-pixel offset moves the grid, the number and the clickable rect down together so
        // they stay aligned; a 300-high grid and a 100-high number put the number at y = 150.
        m_vGridPos.y = fYOffset;

        m_vChainPos.x = -10f;
        m_vChainPos.y = (m_tGrids[0].height - m_tChain.height) / 2;

        m_vNumberPos.x = (m_tGrids[0].width - m_tNumbers[0].width) / 2;
        m_vNumberPos.y = (m_tGrids[0].height - m_tNumbers[0].height) / 2 + fYOffset;

        // Inset by 40 on each side plus the offset, so a 300×300 grid gives a 220×220 rect at (40,
        // 90).
        m_rInnerGridRect = new Rect(40f, 40f + fYOffset, m_tGrids[0].width - 80, m_tGrids[0].height - 80);

        // 方向
        {
            Texture t = m_tSectionFrame;
            // Centres the section frame on a 1024×768 layout; a 600-wide frame gets x = 212.
            m_rSectionFrameRect = new Rect((int)(1024 - t.width) / 2, (int)(768 - t.height) / 2, t.width, t.height);
        }

        // Each pillar is centred on one edge of the scroll frame: the left one at frame x minus
        // half a pillar width, the right one a frame width further. The arrows sit 12 and 6 pixels
        // into their pillars.
        m_vLeftPillar = new Vector2(m_uiOnslaughtMenu.m_rFrameRect.x - m_tPillars[0].width / 2,
            (int)(768 - m_tPillars[0].height) / 2);
        m_vRightPillar = new Vector2(m_vLeftPillar.x + m_uiOnslaughtMenu.m_rFrameRect.width, m_vLeftPillar.y);
        m_rLeftArrow = new Rect(m_vLeftPillar.x + 12f, (768 - m_tArrows[0].height) / 2, m_tArrows[0].width,
                                m_tArrows[0].height);
        m_rRightArrow = new Rect(m_vRightPillar.x + 6f, m_rLeftArrow.y, m_rLeftArrow.width, m_rLeftArrow.height);

        // 奖励
        m_BonusStyle.font = Resources.Load("Font/1_ENG_2") as Font;
        // Multipliers use this style: yellow (red 0xFD, green 0xFF, no blue), size 26, aligned
        // middle-left, with a font loaded from Resources.
        m_BonusStyle.normal.textColor = new Color(0xFD / 255f, 0xFF / 255f, 0x00 / 255f, 1f);
        m_BonusStyle.fontSize = 26;
        m_BonusStyle.alignment = TextAnchor.MiddleLeft;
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
        // columns; with three number textures, both 1 and 3 give column 1.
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
        // Completes ShowMenu(false). Drawing continues through the fade-out and stops once the
        // fade component reaches Hide.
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
            // menu fades out, and the MainPage on the object named "TheMain" shows its menu.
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

            #region Tooltip
            //Tooltip>>
            m_rTemp.x = 19f;
            m_rTemp.y = 669f;
            m_rTemp.width = 1024f;
            m_rTemp.height = 25f;
            // The bottom tip line reuses m_rTemp: 1024 wide and 25 high at (19, 669).
            CUICommon.DrawLabel(m_rTemp, CommonData.UIContent(4026), "TipText");
            #endregion
        }
    }

    /// <summary>
    /// The scroll menu calls this for each column with its column and row index. Every per-column
    /// array is indexed by iColIdx.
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
        if (iColIdx > 0)
        {
            CUICommon.DrawTexture(m_tChain, m_vChainPos);
        }
        CUICommon.DrawTexture(m_tGrids[0], m_vGridPos);
        // A locked column shows no tip text and the lock icon instead of its number. Unlocked
        // columns draw the number at a fixed 0.4 scale.
        CUICommon.DrawLabel(m_rTipLabelRect, bUnlocked ? CommonData.UIContent(m_iTipContentID[iColIdx]) : string.Empty,
            "TipOnslaught");
        if (bUnlocked)
        {
            CUICommon.DrawTexture(m_tNumbers[iColIdx], m_vNumberPos, 0.4f);
        }
        else
        {
            Rect rTemp = new Rect(m_rInnerGridRect);
            // Centres the lock in the inner grid; with the inner rect at y 90 and 220 high, a
            // 100-high lock lands at y = 150.
            CUICommon.DrawTexture(m_tLocks[0],
                new Vector2(rTemp.x + (rTemp.width - m_tLocks[0].width) / 2,
                            rTemp.y + (rTemp.height - m_tLocks[0].height) / 2),
                0.8f);
        }
        #endregion

        #region Bonus
        // Bonuses are drawn only on column 0 and only when a bonus action type is enabled;
        // _DrawRateAction checks the same flags again.
        if ((CommonData.UseServerBonusAction || CommonData.UseClientBonusAction) && iColIdx == 0)
        {
            _DrawRateAction(iColIdx);
        }
        #endregion

        // Clicks are ignored while the scroll menu reports a drag, so releasing a drag over a
        // column does not open it.
        if (false == m_uiOnslaughtMenu.bDragged)
        {
            if (GUI.Button(m_rInnerGridRect, string.Empty, GUIStyle.none))
            {
                // Any unlocked column plays the click sound, saves its scene name under
                // "NextLoadingPage", closes ads when MADS is on, then loads "LoadingPage".
                if (!bUnlocked)
                {
                    CUISystemMsg.Popup(m_iLockContentID[iColIdx]);
                }
                else
                {
                    SEPlayerManager.PlayOverScene("ui_click_02", 1f, false, Vector3.zero);
                    
                    MPlayerPrefab.SetString("NextLoadingPage", m_sSceneName[iColIdx]);
                    if (CommonData.UseMADS)
                    {
                        EUAdPlayer.Instance.CloseAds();
                    }
                    CommonData.LoadScene("LoadingPage");
                }
            }
        }
    }

    void OnGUI_UIFadeInOut(float fFadeFactor)
    {
        // The fade factor becomes the alpha for all later GUI calls in this component.
        m_FadeColor.a = fFadeFactor;
    }

    public void ShowMenu(bool b)
    {
        if (b)
        {
            // The column position is reset on every show, so the scroll position is not kept
            // between visits.
            m_iOnslaught = m_iOnslaughtUnlocked;
            _Reposition();
            m_uiFadeInOut.FadeIn(0.5f);
            m_bShowMenu = b;
        }
        else
        {
            // Hiding is deferred: Update turns off drawing when the fade-out ends.
            m_uiFadeInOut.FadeOut(0.3f);
            m_bFadingOut = true;
        }
    }

    #region 奖励
    /// <summary>
    /// Multipliers are drawn at this rect shifted by (10, 20), which is (190, 20) with the
    /// defaults.
    /// </summary>
    public Rect m_BonusRect = new Rect(180, 0, 64, 64);
    /// <summary>
    /// Labels are drawn at this rect shifted by (10, 22), which is (90, 36) with the defaults.
    /// </summary>
    public Rect m_BonusTextRect = new Rect(80, 14, 64, 64);
    private GUIStyle m_BonusStyle = new GUIStyle();
    /// <summary>
    /// Rebuilt on every call to _DrawRateAction.
    /// </summary>
    private bool[] m_bBonus = new bool[3]; // 0金钱，1经验，2福利
    /// <summary>
    /// Draws up to three bonus lines from ServerActionChecker switches. Only column 0 reads any
    /// switches, so any other column finds nothing enabled and returns early.
    /// </summary>
    void _DrawRateAction(int iColIdx)
    {
        if (!CommonData.UseServerBonusAction && !CommonData.UseClientBonusAction)
        {
            return;
        }

        // Cleared on every call so a bonus switched off since the last GUI event is not drawn.
        for (int i = 0; i < 3; ++i)
        {
            m_bBonus[i] = false;
        }

        int iShowCount = 0;
        float fSilverRate = 0f;
        float fExpRate = 0f;
        float fFpRate = 0f;
        ServerActionChecker saChecker = ServerActionChecker.Instance;
        if (iColIdx == 0) // PVP
        {
            if (saChecker.Use_Pvp_Silver_Bonus)
            {
                m_bBonus[0] = true;
                fSilverRate = saChecker.Pvp_Silver_Bonus;
                ++iShowCount;
            }
            if (saChecker.Use_Pvp_Exp_Bonus)
            {
                m_bBonus[1] = true;
                fExpRate = saChecker.Pvp_Exp_Bonus;
                ++iShowCount;
            }
            if (saChecker.Use_Pvp_Fp_Bonus)
            {
                m_bBonus[2] = true;
                fFpRate = saChecker.Pvp_Fp_Bonus;
                ++iShowCount;
            }
        }

        if (iShowCount == 0) // 都没有
        {
            return;
        }

        // Builds two parallel texts, labels in sBonus2 and multipliers in sBonus1, with one line
        // per enabled bonus so the rows line up. With silver 2 and experience 1.5, sBonus1 is "x2
        // !!!\nx1.5 !!!\n", beside the 4001 and 4002 labels.
        string sBonus1 = string.Empty;
        string sBonus2 = string.Empty;
        if (m_bBonus[0])
        {
            sBonus2 += CommonData.UIContent(4001) + "\n";
            sBonus1 += "x" + fSilverRate + " !!!\n";
        }
        if (m_bBonus[1])
        {
            sBonus2 += CommonData.UIContent(4002) + "\n";
            sBonus1 += "x" + fExpRate + " !!!\n";
        }
        if (m_bBonus[2])
        {
            // The Fp line is always last, so it has no trailing newline.
            sBonus2 += CommonData.UIContent(7004);
            sBonus1 += "x" + fFpRate + " !!!";
        }

        //绘制奖励说明
        GUI.skin = m_Skin;
        // Multipliers use m_BonusStyle, and the labels use the skin's "BonusText" style.
        CUICommon.DrawLabel(new Rect(m_BonusRect.x + 10, m_BonusRect.y + 20, 64, 64), sBonus1, m_BonusStyle);
        CUICommon.DrawLabel(new Rect(m_BonusTextRect.x + 10, m_BonusTextRect.y + 20 + 2, 64, 64), sBonus2, "BonusText");
    }
    #endregion
    
    /// <summary>
    /// The path Start passes to AutoReplaceAllFontsAndTextures.
    /// </summary>
    private static string m_sDefaultPath = "ScenePageData/MainPage/ENG/";
}
