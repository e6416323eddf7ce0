/*
 * Draws the arena challenge menu with Unity's immediate-mode GUI. A CUIScrollMenu on the same
 * object scrolls one column per arena and calls back OnGUI_OnslaughtMenu for each cell, while
 * OnGUI draws the back button, pillars, arrows and tip line around it. A CUIFadeInOut added in
 * Awake feeds its fade factor into m_FadeColor, which both draw paths apply as GUI.color.
 * ShowMenu(true) jumps to a column and fades in. ShowMenu(false) fades out, and Update clears
 * m_bShowMenu only once the fade reaches Hide, so drawing continues during the fade. Picking an
 * unlocked column stores its scene name and loads the loading scene.
 */
using UnityEngine;

public class ChallengeMenu : MonoBehaviour
{
    public GUISkin m_Skin;
    public Texture[] m_tPillars;
    public Texture[] m_tArrows;
    public Texture[] m_tGrids;
    public Texture[] m_tNumbers;
    public Texture[] m_tLocks;
    public Texture m_tChain;
    public Texture m_tReward;
    public Texture m_tSectionFrame;
    public Texture m_tSelectedSection;

    public Rect m_rBackRect     = new Rect( 786, 630, 70, 70 );

    /// <summary>
    /// Scale passed when drawing the column's number texture, one entry per scroll column.
    /// </summary>
    public float[] m_fTextureScale = new float[]{0.4f, 0.4f, 0.4f};

    public string[] m_sSceneName = new string[]{"ArenaPage_01", "ArenaPage_02", "ArenaPage_04"};

    /// <summary>
    /// Arena ids used as keys into the reward table, matched by position to the Arena, Arena02 and
    /// Arena04 bonuses in _DrawRateAction. m_iOpenLevel, m_iTipContentID and m_iLockContentID are
    /// also indexed by column, so each needs an entry for every column.
    /// </summary>
    public int[] m_iArena = new int[]{1, 2, 4};
    public int[] m_iOpenLevel;
    public int[] m_iTipContentID;
    public int[] m_iLockContentID;

    /// <summary>
    /// A very negative depth, so this GUI draws in front of GUI calls with a higher depth, since
    /// Unity draws lower depth values on top.
    /// </summary>
    private int m_iGUIDepth = -2147483640;

    private CUIScrollMenu m_uiOnslaughtMenu;
    private CUIFadeInOut  m_uiFadeInOut;

    private Rect m_rInnerGridRect;
    private Rect m_rSectionFrameRect;
    private Rect m_rLeftArrow;
    private Rect m_rRightArrow;

    private Vector2 m_vGridPos    = Vector2.zero;
    private Vector2 m_vChainPos   = Vector2.zero;
    private Vector2 m_vNumberPos  = Vector2.zero;
    private Vector2 m_vRewardPos  = Vector2.zero;
    private Vector2 m_vLeftPillar;
    private Vector2 m_vRightPillar;

    private Rect m_rRewardRect    = new Rect(86, 118, 150, 50);
    private Rect m_rTipLabelRect  = new Rect(86, 340, 150, 50);
    private Rect m_rSelectedSectionRect = new Rect(107, 193, 265.25f, 188);
    private Rect m_rSectionRect = new Rect(143, 228, 265.5f, 188);

    private bool[,] m_aPerfetct;
    private bool m_bIsSectionDisplayed;
    /// <summary>
    /// Gates all drawing in both GUI methods; it stays true while fading out until Update sees the
    /// fade finish.
    /// </summary>
    private bool m_bShowMenu;
    private bool m_bFadingOut;

    private int  m_iOnslaughtUnlocked = 1;
    private int  m_iWaveUnlocked = 1;
    private int  m_iLevel = 1;
    private int  m_iOnslaught = 1;

    private Color m_FadeColor = new Color(1f, 1f, 1f, 1f);

    // Bonus
    public Rect      m_BonusRect      = new Rect( 180, 0, 64, 64 );
    public Rect      m_BonusTextRect  = new Rect( 80, 14, 64, 64 );
    private GUIStyle m_BonusStyle     = new GUIStyle();
    private bool[]   m_bBonus         = new bool[3];
    private static string m_sDefaultPath = "ScenePageData/MainPage/ENG/";
    private Rect     m_rTemp = new Rect();

    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    void Awake()
    {
        // The fade callback is wired here, so any later FadeIn or FadeOut already updates
        // m_FadeColor.
        this.m_uiFadeInOut         = this.gameObject.AddComponent<CUIFadeInOut>();
        this.m_uiFadeInOut.m_fnOnGUI = this.OnGUI_UIFadeInOut;

        // Needs an existing CUIScrollMenu on this GameObject; without one the next line throws.
        this.m_uiOnslaughtMenu         = this.GetComponent<CUIScrollMenu>();
        this.m_uiOnslaughtMenu.m_fnOnGUI = this.OnGUI_OnslaughtMenu;

        float fYOrigin = 50;

        this.m_vGridPos.y   = fYOrigin;
        this.m_vChainPos.x  = -10;
        // Texture sizes are ints, so these halves use integer division: a 101-pixel grid and a
        // 40-pixel chain give 30, not 30.5.
        this.m_vChainPos.y  = (m_tGrids[0].height - m_tChain.height) / 2;
        this.m_vNumberPos.x = (m_tGrids[0].width - m_tNumbers[0].width) / 2;
        this.m_vNumberPos.y = (m_tGrids[0].height - m_tNumbers[0].height) / 2 + fYOrigin;
        this.m_vRewardPos.x = 45;
        this.m_vRewardPos.y = 55 + fYOrigin;

        // Clickable area inside the grid, inset 40 pixels on every side: a 400x300 grid gives a
        // 320x220 rect starting at (40, 90).
        this.m_rInnerGridRect = new Rect(40, 40 + fYOrigin, m_tGrids[0].width - 80, m_tGrids[0].height - 80);

        Texture frame = this.m_tSectionFrame;
        // Centres the frame on the 1024x768 layout that CUICommon.GUIMatrix maps to the screen.
        this.m_rSectionFrameRect = new Rect((1024 - frame.width) / 2, (768 - frame.height) / 2, frame.width, frame.height);

        // The pillars straddle the scroll menu frame. The left one is centred on the frame's left
        // edge, the right one sits exactly one frame width further, and both are vertically
        // centred.
        this.m_vLeftPillar  = new Vector2(this.m_uiOnslaughtMenu.m_rFrameRect.x - m_tPillars[0].width / 2, (768 - m_tPillars[0].height) / 2);
        this.m_vRightPillar = new Vector2(this.m_vLeftPillar.x + this.m_uiOnslaughtMenu.m_rFrameRect.width, this.m_vLeftPillar.y);

        // Arrows are placed relative to the pillars, so moving the scroll frame moves them too.
        this.m_rLeftArrow  = new Rect(this.m_vLeftPillar.x + 12, ((768 - m_tArrows[0].height) / 2), m_tArrows[0].width, m_tArrows[0].height);
        this.m_rRightArrow = new Rect(this.m_vRightPillar.x + 6, this.m_rLeftArrow.y, this.m_rLeftArrow.width, this.m_rLeftArrow.height);

        // Style for the bonus multiplier text drawn in _DrawRateAction.
        m_BonusStyle.font                 = Resources.Load("Font/1_ENG_2") as Font;
        m_BonusStyle.normal.textColor     = new Color(0.99215686f, 1, 0, 1);
        m_BonusStyle.fontSize             = 26;
        m_BonusStyle.alignment            = TextAnchor.MiddleLeft;
    }

    void Start()
    {
        CUICommon.AutoReplaceAllFontsAndTextures(this, ChallengeMenu.m_sDefaultPath);

        // Perfect flags are read once from MPlayerPrefab, one per key
        // Perfect_<level>_<1-10>_<1-60>. With m_iLevel at its initial 1, the first key is
        // Perfect_1_1_1.
        this.m_aPerfetct = new bool[10, 60];

        for (int si = 0; si < 10; si++)
        {
            for (int bi = 0; bi < 60; bi++)
            {
                string key = "Perfect_" + (this.m_iLevel) + "_" + (si + 1) + "_" + (bi + 1);
                this.m_aPerfetct[si, bi] = MPlayerPrefab.HasKey(key);
            }
        }

        this._Reposition();
    }

    private void _Reposition()
    {
        // Picks the column to centre from m_iOnslaught, kept off the first and last entries of
        // m_tNumbers. With three numbers, onslaught 1 gives 0 then 1 and onslaught 3 gives 2 then
        // 1, so every case lands on column 1.
        int i = this.m_iOnslaught - 1;
        if ( i == 0 )
            i++;

        if (i == m_tNumbers.Length - 1)
            i--;

        this.m_uiOnslaughtMenu.fOffsetX = 0x400;
        this.m_uiOnslaughtMenu.GotoCol(i, 3000.0f);
    }

    void Update()
    {
        // FadeOut only starts the fade; hiding the menu waits until the fade component reports
        // Hide.
        if (this.m_bFadingOut == true)
        {
            if (this.m_uiFadeInOut.state == CUIFadeInOut.State.Hide)
            {
                m_bShowMenu = m_bFadingOut = false;
            }
        }
    }

    void OnGUI()
    {
        if (!m_bShowMenu)
            return;

        GUI.skin    = ( this.m_Skin )?this.m_Skin:GUI.skin;
        GUI.color   = m_FadeColor;
        GUI.matrix  = CUICommon.GUIMatrix;
        GUI.depth   = m_iGUIDepth;

        // Escape acts as back only outside pcMode, and only on its KeyDown event, so one press is
        // handled once.
        if ( GUI.Button(m_rBackRect, string.Empty, "back" ) || (!CommonData.pcMode && Event.current.keyCode == KeyCode.Escape && Event.current.type == EventType.KeyDown))
        {
            // Back first closes a displayed section and returns to the scroll view. Otherwise it
            // leaves this menu and shows the MainPage on the object named TheMain.
            if (this.m_bIsSectionDisplayed)
            {
                this.m_bIsSectionDisplayed = false;
                this.m_uiFadeInOut.FadeIn(0.5f);
                this._Reposition();
            }
            else
            {
                this.ShowMenu(false);
                GameObject.Find("TheMain").GetComponent<MainPage>().ShowMenu(true);
            }
        }

        // Pillars, arrows and the tip line are drawn only in the scroll view; the scroll cells
        // themselves come from OnGUI_OnslaughtMenu.
        if (!m_bIsSectionDisplayed)
        {
            CUICommon.DrawTexture(m_tPillars[0], m_vLeftPillar);
            CUICommon.DrawTexture(m_tPillars[1], m_vRightPillar);

            // The else-if allows at most one arrow step per event. GotoCol receives the current
            // column plus or minus one with no range check here.
            if (GUI.Button(m_rLeftArrow, m_tArrows[0], GUIStyle.none))
            {
                m_uiOnslaughtMenu.GotoCol(m_uiOnslaughtMenu.iColIdx - 1);
            }
            else if (GUI.Button(m_rRightArrow, m_tArrows[1], GUIStyle.none))
            {
                m_uiOnslaughtMenu.GotoCol(m_uiOnslaughtMenu.iColIdx + 1);
            }

            // Reuses one Rect field for the tip line instead of building a new one on each call.
            m_rTemp.x = 19;
            m_rTemp.y = 669;
            m_rTemp.width = 1024;
            m_rTemp.height = 25;
            
            CUICommon.DrawLabel(m_rTemp, CommonData.UIContent(4026), "TipText");
        }
    }

    /// <summary>
    /// Per-cell callback from CUIScrollMenu. It returns early while the menu is hidden or a section
    /// is shown, so the cells disappear together with the rest of the menu.
    /// </summary>
    private void OnGUI_OnslaughtMenu(int iColIdx, int iRowIdx)
    {
        if ((!this.m_bShowMenu) || this.m_bIsSectionDisplayed)
        {
            return;
        }

        GUI.skin  = ( this.m_Skin )?this.m_Skin:GUI.skin;
        GUI.color = this.m_FadeColor;

        // A column is locked while the saved PC_Lv, which defaults to 1, is below its open level.
        // For example, level 5 against an open level of 10 shows the lock and blocks entry.
        bool bLocked = MPlayerPrefab.GetInt("PC_Lv", 1) < this.m_iOpenLevel[iColIdx];

        // The chain links each cell to the previous one, so the first column has none.
        if (iColIdx > 0)
        {
            CUICommon.DrawTexture(this.m_tChain, this.m_vChainPos);
        }

        CUICommon.DrawTexture(this.m_tGrids[0], this.m_vGridPos);

		// The last wave's gold percentage is found by indexing that arena's entries with their own
		// count, so the table must hold an entry at key Count. With 20 entries, the key is 20.
		int iTotalWave = CommonData.m_pArenaRewardTable.m_mapArenaReward[m_iArena[iColIdx]].Count;
        float gold_percentage = CommonData.m_pArenaRewardTable.m_mapArenaReward[m_iArena[iColIdx]][iTotalWave].m_fGoldPercentage;

        CUICommon.DrawTexture(this.m_tReward, this.m_vRewardPos);
        CUICommon.DrawLabel(this.m_rRewardRect, " X " + gold_percentage.ToString() + "%", "TipOnslaught");
        CUICommon.DrawLabel(this.m_rTipLabelRect, CommonData.UIContent(this.m_iTipContentID[iColIdx]), "TipOnslaught");

        CUICommon.DrawTexture(this.m_tNumbers[iColIdx], this.m_vNumberPos, this.m_fTextureScale[iColIdx]);

        if (bLocked)
        {
            // Centres the lock in the inner grid rect using its full-size dimensions, then draws
            // it at 0.8 scale.
            Rect rect = new Rect(this.m_rInnerGridRect);
            CUICommon.DrawTexture(this.m_tLocks[0], new Vector2(rect.x + ((rect.width - this.m_tLocks[0].width) / 2f), rect.y + ((rect.height - this.m_tLocks[0].height) / 2f)), 0.8f);
        }

        this._DrawRateAction(iColIdx);

        // Clicks are ignored while the scroll menu is being dragged, so releasing a swipe over a
        // cell does not open it.
        if (!this.m_uiOnslaughtMenu.bDragged)
        {
            if (GUI.Button(this.m_rInnerGridRect, string.Empty, GUIStyle.none))
            {
                if (bLocked)
                {
                    // A locked column only pops up a system message with that column's lock text.
                    CUISystemMsg.Popup(this.m_iLockContentID[iColIdx]);
                }
                else
                {
                    SEPlayerManager.PlayOverScene("ui_click_02", 1f, false, Vector3.zero);
                    // The target scene goes into prefs under NextLoadingPage before LoadingPage is
                    // loaded.
                    MPlayerPrefab.SetString("NextLoadingPage", m_sSceneName[iColIdx]);

                    if ( CommonData.UseMADS )
                    {
                        EUAdPlayer.Instance.CloseAds();
                    }

                    CommonData.LoadScene("LoadingPage");
                }
            }
        }
    }

    private void OnGUI_UIFadeInOut(float fFadeFactor)
    {
        // The fade factor becomes the alpha for everything drawn by both GUI methods.
        this.m_FadeColor.a = fFadeFactor;
    }

    public void ShowMenu(bool b)
    {
        if (b)
        {
            // Opening jumps to the unlocked onslaught, which _Reposition clamps to a column.
            // m_bShowMenu is set only after the fade-in starts.
            this.m_iOnslaught = this.m_iOnslaughtUnlocked;
            this._Reposition();
            this.m_uiFadeInOut.FadeIn(0.5f);
            this.m_bShowMenu = b;
        }
        else
        {
            // Closing only starts a 0.3 second fade and marks it; Update clears m_bShowMenu when
            // the fade finishes.
            this.m_uiFadeInOut.FadeOut(0.3f);
            this.m_bFadingOut = true;
        }
    }

    private void _DrawRateAction(int iColIdx)
    {
        // Bonus text appears only if server or client bonus actions are enabled.
        if ( CommonData.UseServerBonusAction == false && CommonData.UseClientBonusAction == false )
            return;

        // Flags are reset on every call, since this runs once per GUI event and column.
        for (int ni = 0; ni < 3; ni++)
        {
            this.m_bBonus[ni] = false;
        }

        int iIndex      = 0;
        float fCoin     = 0;
        float fKP       = 0;
        float fFP       = 0;
        ServerActionChecker _checker = ServerActionChecker.Instance;

        // Columns 0, 1 and 2 read the Arena, Arena02 and Arena04 bonus settings; any other column
        // leaves every flag false and draws nothing. iIndex counts the active bonuses.
        if (iColIdx == 0)
        {
            if (_checker.Use_Arena_Silver_Bonus)
            {
                this.m_bBonus[0]  = true;
                fCoin = _checker.Arena_Silver_Bonus;
                ++iIndex;
            }

            if (_checker.Use_Arena_Exp_Bonus)
            {
                this.m_bBonus[1] = true;
                fKP = _checker.Arena_Exp_Bonus;
                ++iIndex;
            }

            if (_checker.Use_Arena_Fp_Bonus)
            {
                this.m_bBonus[2] = true;
                fFP = _checker.Arena_Fp_Bonus;
                ++iIndex;
            }
        }
        else if (iColIdx == 1)
        {
            if (_checker.Use_Arena02_Silver_Bonus)
            {
                this.m_bBonus[0] = true;
                fCoin = _checker.Arena02_Silver_Bonus;
                ++iIndex;
            }

            if (_checker.Use_Arena02_Exp_Bonus)
            {
                this.m_bBonus[1] = true;
                fKP = _checker.Arena02_Exp_Bonus;
                ++iIndex;
            }

            if (_checker.Use_Arena02_Fp_Bonus)
            {
                this.m_bBonus[2] = true;
                fFP = _checker.Arena02_Fp_Bonus;
                ++iIndex;
            }
        }
        else if (iColIdx == 2)
        {
            if (_checker.Use_Arena04_Silver_Bonus)
            {
                this.m_bBonus[0] = true;
                fCoin = _checker.Arena04_Silver_Bonus;
                ++iIndex;
            }

            if (_checker.Use_Arena04_Exp_Bonus)
            {
                this.m_bBonus[1] = true;
                fKP = _checker.Arena04_Exp_Bonus;
                ++iIndex;
            }

            if (_checker.Use_Arena04_Fp_Bonus)
            {
                this.m_bBonus[2] = true;
                fFP = _checker.Arena04_Fp_Bonus;
                ++iIndex;
            }
        }

        if (iIndex == 0)
            return;

        // Builds two parallel multi-line strings, one of labels and one of multipliers, so each
        // value lines up with its label. For example, silver 2 and FP 1.5 active give "x2 !!!"
        // then "x1.5 !!!".
        string sBonus    = string.Empty;
        string sBonusMsg = string.Empty;

        if (this.m_bBonus[0] == true)
        {
            sBonusMsg += CommonData.UIContent(4001) + "\n";
            sBonus    += "x" + fCoin + " !!!\n";
        }
        
        if (this.m_bBonus[1] == true)
        {
            sBonusMsg += CommonData.UIContent(4002) + "\n";
            sBonus    += "x" + fKP + " !!!\n";
        }

        if (this.m_bBonus[2] == true)
        {
            sBonusMsg += CommonData.UIContent(7004);
            sBonus    += "x" + fFP + " !!!";
        }

        // Draws the values with m_BonusStyle and the labels with the skin's BonusText style, both
        // shifted 10 right and 20 down from their rects.
        GUI.skin = m_Skin;
        CUICommon.DrawLabel(new Rect(m_BonusRect.x + 10, m_BonusRect.y + 20, 64, 64), sBonus, m_BonusStyle);
        CUICommon.DrawLabel(new Rect(m_BonusTextRect.x + 10, m_BonusTextRect.y + 20 + 2, 64, 64), sBonusMsg, "BonusText");
    } //@_DrawRateAction

} //@ChallengeMenu
