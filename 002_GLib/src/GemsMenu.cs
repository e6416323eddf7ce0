/*
 * Runs a three-column scrolling menu of gem rewards, drawn with Unity's immediate-mode GUI. The
 * first two columns show how many gems from wave-clear rewards and from achievements are still
 * unclaimed, and the third offers a timed random gem drop. Awake hooks this component's draw and
 * fade callbacks into the scroll-menu and fade components and precomputes the layout.
 * ShowMenu(true) recounts the totals from saved keys before fading in; ShowMenu(false) only starts
 * a fade-out, which Update completes. The gem cooldown is static: a cached target time, loaded
 * lazily from player prefs and compared with server UTC time, which GainGems resets after each
 * grant.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Random = UnityEngine.Random;

public class GemsMenu : MonoBehaviour
{
    public GUISkin m_Skin;
    public Texture[] m_tPillars;
    public Texture[] m_tArrows;
    public Texture[] m_tGrids;
    public Texture[] m_tNumbers;
    public Texture[] m_tLocks;
    public Texture m_tChain;
    public Texture m_tSectionFrame;
    public Texture m_tSelectedSection;
    public Texture m_tToggleNewIcon;
    public Rect m_rBackRect = new Rect(786, 630, 70, 70);
    /// <summary>
    /// Per-column scale for the column's number texture, read by column index when drawing.
    /// </summary>
    public float[] m_fTextureScale = new float[] { .4f, .4f, .4f };
    /// <summary>
    /// Per-column minimum player level, compared against the saved "PC_Lv" value to decide whether
    /// a column is unlocked.
    /// </summary>
    public int[] m_iOpenLevel;
    public int[] m_iTipContentID;
    public int[] m_iLockContentID;
    public string[] m_sSceneName = new string[] { "ArenaPage_01", "ArenaPage_02", "ArenaPage_04" };

    private CUIScrollMenu m_uiOnslaughtMenu;
    private CUIFadeInOut m_uiFadeInOut;
    /// <summary>
    /// Unity's IMGUI draws lower depth values on top, so this puts the menu near the front.
    /// </summary>
    private int m_iGUIDepth = -int.MaxValue + 7;

    private Rect m_rInnerGridRect;
    private Rect m_rSectionFrameRect;
    private Rect m_rLeftArrow, m_rRightArrow;
    private Vector2 m_vLeftPillar, m_vRightPillar;
    private Vector2 m_vChainPos = Vector2.zero;
    private Vector2 m_vNumberPos = Vector2.zero;
    private Vector2 m_vToggleNewPos = new Vector2(200f, 5f);
    private Rect m_rTipLabelRect = new Rect(86, 290, 150, 50);

    /// <summary>
    /// Ten levels by sixty waves of flags, filled in Start from the presence of "Perfect_" keys.
    /// </summary>
    private bool[,] m_aPerfetct;
    private bool m_bIsSectionDisplayed;
    private bool m_bShowMenu, m_bFadingOut;
    private Rect m_rSelectedSectionRect = new Rect(107, 193, 265.25f, 188);
    private Rect m_rSectionRect = new Rect(143, 228, 265.5f, 188);
    private Rect m_rTemp;

    /// <summary>
    /// ShowMenu copies the unlocked onslaught into m_iOnslaught before repositioning the scroll.
    /// </summary>
    private int m_iOnslaughtUnlocked = 1, m_iWaveUnlocked = 1;
    private int m_iLevel = 1, m_iOnslaught = 1;

    /// <summary>
    /// One "new" badge flag per scroll column. Update overwrites index 2 every frame, so the scroll
    /// menu needs at least three columns.
    /// </summary>
    private List<bool> m_bToggleNew = new List<bool>();

    private Color m_FadeColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    public Texture gems;
    public Texture iconFrameTexture;
    public Texture[] gemsAnimation;

    /// <summary>
    /// Indexed by column: 0 holds wave-clear rewards and 1 holds achievement rewards. Index 2 is
    /// never counted, so its gemsLeft stays 0.
    /// </summary>
    private int[] gemsTotal = new int[3], gemsCount = new int[3], gemsLeft = new int[3];
    public enum UIContentID
    {
        Achievement = 9041,
        Quest = 9042,
        CommingSoon = 8010,
    }

    private GUIStyle rewardBtnStyle;
    private GUIStyle gemsNumberStyle;

    void OnDestroy()
    {
        // Dropping the cached cooldown makes the next timeToGems read reload it from player prefs.
        m_timeToGems = null;
        MRelease.ClearAllObjectPoint(this);
    }

    void Awake()
    {
        // Forces the static cooldown cache to reload from prefs for this scene instance.
        m_timeToGems = null;

        // The fade component reports its factor through OnGUI_UIFadeInOut, which becomes the alpha
        // of every GUI colour used here.
        m_uiFadeInOut = gameObject.AddComponent<CUIFadeInOut>();
        m_uiFadeInOut.m_fnOnGUI = OnGUI_UIFadeInOut;
        // Requires a CUIScrollMenu on the same GameObject; it calls OnGUI_OnslaughtMenu once for
        // each column cell.
        m_uiOnslaughtMenu = GetComponent<CUIScrollMenu>();
        m_uiOnslaughtMenu.m_fnOnGUI = OnGUI_OnslaughtMenu;

        m_vChainPos.x = -10;
        // Texture sizes are ints, so this is integer division; a 300-high grid and a 50-high chain
        // give y = 125.
        m_vChainPos.y = (m_tGrids[0].height - m_tChain.height) / 2;
        m_vNumberPos.x = (m_tGrids[0].width - m_tNumbers[0].width) / 2;
        m_vNumberPos.y = (m_tGrids[0].height - m_tNumbers[0].height) / 2;

        // Clickable area of a cell, inset 40 units from every edge of the grid texture.
        m_rInnerGridRect = new Rect(40, 40, m_tGrids[0].width - 80, m_tGrids[0].height - 80);

        Texture t = m_tSectionFrame;
        // Centres the frame on the 1024x768 virtual screen that CUICommon.GUIMatrix scales to the
        // real display.
        m_rSectionFrameRect = new Rect((1024 - t.width) / 2,
                                        (768 - t.height) / 2,
                                            t.width,
                                            t.height);

        // The left pillar straddles the scroll frame's left edge; the right pillar sits one frame
        // width further right.
        m_vLeftPillar = new Vector2(m_uiOnslaughtMenu.m_rFrameRect.x - m_tPillars[0].width / 2, (768 - m_tPillars[0].height) / 2);
        m_vRightPillar = new Vector2(m_vLeftPillar.x + m_uiOnslaughtMenu.m_rFrameRect.width, m_vLeftPillar.y);

        // Arrows are placed relative to the pillars and centred vertically on the 768-high layout.
        m_rLeftArrow = new Rect(m_vLeftPillar.x + 12, (768 - m_tArrows[0].height) / 2, m_tArrows[0].width, m_tArrows[0].height);
        m_rRightArrow = new Rect(m_vRightPillar.x + 6, m_rLeftArrow.y, m_rLeftArrow.width, m_rLeftArrow.height);

        // Every column starts with its badge on until RefreshToggleNew runs.
        for (int i = 0; i < m_uiOnslaughtMenu.m_iColCount; i++)
        {
            m_bToggleNew.Add(true);
        }

        // CommandLine.commandHandler is static, so the static flag keeps later instances from
        // adding the handler again.
        if (!cmdRegistered)
        {
            cmdRegistered = true;

            CommandLine.commandHandler += delegate (string[] commands)
            {
                // The handler returns true only for commands it handled, and false otherwise so
                // other handlers can try them.
                switch (commands[0].ToLower())
                {
                    case "?":

                        CommandLine.Help("gemscd | gcd", "Set the cooldown time of gems in seconds.");
                        break;

                    case "gemscd":
                    case "gcd":

                        try
                        {
                            // With no argument the cooldown is set to 0 seconds, which puts the
                            // target half a second ahead. A non-numeric argument throws, and the
                            // catch prints the usage line.
                            SetGemsCD(Convert.ToInt32(commands.Length > 1 ? commands[1] : "0"));
                            // The remaining span is shown by turning its ticks into a DateTime, so
                            // only the hours, minutes and seconds within a day are printed.
                            Debug.Log("Gems CD time: " + new DateTime(gemsCD.Ticks).ToString("HH:mm:ss"));
                        }
                        catch
                        {
                            Debug.Log("Usage: gemscd <seconds>");
                        }

                        break;

                    default:

                        return false;
                }

                return true;
            };
        }
    }


    // Use this for initialization
    void Start()
    {
        // Copies the skin's style so that swapping its textures for the current language does not
        // alter the shared skin.
        rewardBtnStyle = new GUIStyle(m_Skin.FindStyle("RewardBtn"));
        CUICommon.ReplaceGUIStyleTextures(ref rewardBtnStyle, "ScenePageData/AchievementViewPage/" + MutiLanguage.GetCurLanguage(),
            "ScenePageData/AchievementViewPage/ENG");
        gemsNumberStyle = new GUIStyle(m_Skin.FindStyle("MiddleLeft"));
        CUICommon.ReplaceGUIStyleFont(ref gemsNumberStyle, "ENG");

        CUICommon.AutoReplaceAllFontsAndTextures(this, m_sDefaultPath);

        // Flags for 10 levels and 60 waves, stored by zero-based index.
        m_aPerfetct = new bool[10, 60];

        for (int level = 0; level < 10; level++)
        {
            for (int wave = 0; wave < 60; wave++)
            {
                // With m_iLevel 1, level index 0 and wave index 4, this checks the key
                // "Perfect_1_1_5".
                string s = "Perfect_" + m_iLevel + "_" + (level + 1) + "_" + (wave + 1);

                m_aPerfetct[level, wave] = MPlayerPrefab.HasKey(s);
            }
        }

        _Reposition();
    }

    private void _Reposition()
    {
        // Converts the 1-based onslaught to a column and moves it off both ends. With three number
        // textures, onslaught 1 (column 0) and onslaught 3 (column 2) both become column 1.
        int iCol = m_iOnslaught - 1;

        if (iCol == 0)
        {
            iCol += 1;
        }
        if (iCol == m_tNumbers.Length - 1)
        {
            iCol -= 1;
        }

        // Resets the scroll offset to the virtual screen width before moving to the chosen column.
        m_uiOnslaughtMenu.fOffsetX = 1024;
        m_uiOnslaughtMenu.GotoCol(iCol, 3000);
    }

    // Update is called once per frame
    void Update()
    {
        // m_bShowMenu stays true during the fade-out so OnGUI keeps drawing the fading menu; it is
        // cleared only once the fade reaches Hide.
        if (m_bFadingOut)
        {
            if (m_uiFadeInOut.state == CUIFadeInOut.State.Hide)
            {
                m_bShowMenu = m_bFadingOut = false;
            }
        }

        // The third column's badge follows the live cooldown state, checked against server time on
        // every frame.
        m_bToggleNew[2] = gemsAvailable;
    }

    void OnGUI()
    {
        // Nothing is drawn while hidden. The inspector skin is used when one is set.
        if (!m_bShowMenu) return;
        GUI.skin = m_Skin != null ? m_Skin : GUI.skin;
        GUI.color = m_FadeColor;

        // Lays out all rects in 1024x768 units.
        GUI.matrix = CUICommon.GUIMatrix;
        GUI.depth = m_iGUIDepth;

        // Back first closes a displayed section and scrolls the columns back into place; otherwise
        // it hides this menu and shows the main page.
        if (GUI.Button(m_rBackRect, string.Empty, "back"))
        {
            if (m_bIsSectionDisplayed)
            {
                m_bIsSectionDisplayed = false;
                m_uiFadeInOut.FadeIn(.5f);
                _Reposition();
            }
            else
            {
                ShowMenu(false);
                // Looks up the GameObject named "TheMain" on each click.
                GameObject.Find("TheMain").GetComponent<MainPage>().ShowMenu(true);
            }
        }

        if (!m_bIsSectionDisplayed)
        {
            CUICommon.DrawTexture(m_tPillars[0], m_vLeftPillar);
            CUICommon.DrawTexture(m_tPillars[1], m_vRightPillar);

            // The else-if lets only one arrow act per GUI event.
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
            CUICommon.DrawLabel(m_rTemp, CommonData.UIContent(320009), "TipText");
        }
    }

    /// <summary>
    /// The scroll menu calls this for each visible cell. b records a reward-button click so that it
    /// follows the same path as a click on the grid.
    /// </summary>
    void OnGUI_OnslaughtMenu(int iColIdx, int iRowIdx)
    {
        bool b = false;

        if (!m_bShowMenu || m_bIsSectionDisplayed) return;

        GUI.skin = m_Skin != null ? m_Skin : GUI.skin;
        GUI.color = m_FadeColor;
        // A column is unlocked when the saved player level (default 1) reaches that column's
        // m_iOpenLevel entry.
        bool bIsUnlocked = MPlayerPrefab.GetInt("PC_Lv", 1) >= m_iOpenLevel[iColIdx];

        // The chain links each column after the first to the one before it.
        if (iColIdx > 0)
        {
            CUICommon.DrawTexture(m_tChain, m_vChainPos);
        }
        CUICommon.DrawTexture(m_tGrids[0]);

        CUICommon.DrawTexture(gems, new Vector2(50, 55));

        // Drawing column 0's number in black at 97% and 103% scale, before the normal draw below,
        // gives it a dark outline.
        if (iColIdx == 0)
        {
            GUI.color = Color.black;
            CUICommon.DrawTexture(m_tNumbers[iColIdx], m_vNumberPos, m_fTextureScale[iColIdx] * .97f);
            CUICommon.DrawTexture(m_tNumbers[iColIdx], m_vNumberPos, m_fTextureScale[iColIdx] * 1.03f);
            GUI.color = Color.white;
        }

        // Columns 0 and 1 show remaining over total gems with group separators, for example "150 /
        // 200".
        if (iColIdx < 2)
        {
            CUICommon.DrawLabel(m_rTipLabelRect, CommonData.UIContent(m_iTipContentID[iColIdx]), "TipOnslaught");
            CUICommon.DrawLabel(new Rect(110, 68, 150, 50), gemsLeft[iColIdx].ToString("N0") + " / " + gemsTotal[iColIdx].ToString("N0"), gemsNumberStyle);
            CUICommon.DrawTexture(m_tNumbers[iColIdx], m_vNumberPos, m_fTextureScale[iColIdx]);
        }
        else
        {
            // The range matches GainGems: 100 to 999 in PC mode, and that range scaled by 0.1 (10
            // to 99) otherwise.
            var range = CommonData.pcMode ? "100 ~ 999" : "10 ~ 99";
            CUICommon.DrawLabel(new Rect(115, 68, 150, 50), range, gemsNumberStyle);

            if (gemsAvailable)
            {
                // t runs from 0 to 6 once a second. Frame n is faded in over the previous frame i,
                // which wraps to the last frame when n is 0. For example, t = 2.25 gives n = 2, i
                // = 1 and alpha 0.25. gemsAnimation needs at least six frames.
                var t = (Time.time * 6) % 6;
                var n = (int)t;
                var i = (n > 0 ? n : gemsAnimation.Length) - 1;
                GUI.DrawTexture(new Rect(m_vNumberPos.x + 184, m_vNumberPos.y + 182, 146, 146), gemsAnimation[i]);

                GUI.color = new Color(1f, 1f, 1f, t - n);
                GUI.DrawTexture(new Rect(m_vNumberPos.x + 184, m_vNumberPos.y + 182, 146, 146), gemsAnimation[n]);
                GUI.color = Color.white;

                // The reward button only exists while gems are available.
                b = GUI.Button(new Rect(72, 288, 145, 28), string.Empty, rewardBtnStyle);
            }
            else
            {
                // While on cooldown, the column shows the time left and its static number texture
                // instead of the animation.
                CUICommon.DrawLabel(m_rTipLabelRect, new DateTime(gemsCD.Ticks).ToString("HH:mm:ss"), "TipOnslaught");
                GUI.DrawTexture(new Rect(m_vNumberPos.x + 184, m_vNumberPos.y + 182, 146, 146), m_tNumbers[iColIdx]);
            }

            // The icon frame is drawn after, and so over, whichever icon was drawn.
            GUI.DrawTexture(new Rect(m_vNumberPos.x + 173, m_vNumberPos.y + 175, 162, 160), iconFrameTexture);
        }

        // Locked columns get a lock texture at 0.8 scale, centred in a copy of the inner grid
        // rect.
        if (!bIsUnlocked)
        {
            Rect r = new Rect(m_rInnerGridRect);

            CUICommon.DrawTexture(m_tLocks[0], new Vector2(r.x + (r.width - m_tLocks[0].width) / 2, r.y + (r.height - m_tLocks[0].height) / 2), .8f);
        }

        if (m_bToggleNew[iColIdx])
        {
            CUICommon.DrawTexture(m_tToggleNewIcon, m_vToggleNewPos);
        }

        // Clicks are ignored while the menu is being dragged, so a swipe does not open a column.
        if (!m_uiOnslaughtMenu.bDragged)
        {
            if (GUI.Button(m_rInnerGridRect, string.Empty, GUIStyle.none) || b)
            {
                if (!bIsUnlocked)
                {
                    // A locked column shows its own lock message from m_iLockContentID.
                    CUISystemMsg.Popup(m_iLockContentID[iColIdx]);
                }
                else
                {
                    // Column 1 stores its target scene under "NextLoadingPage" and then loads the
                    // loading scene. An unlocked column 0 has no click action.
                    if (iColIdx == 1)
                    {
                        SEPlayerManager.PlayOverScene("ui_click_02", 1f, false, Vector3.zero);
                        MPlayerPrefab.SetString("NextLoadingPage", m_sSceneName[iColIdx]);

                        if (CommonData.UseMADS)
                        {
                            EUAdPlayer.Instance.CloseAds();
                        }

                        CommonData.LoadScene("LoadingPage");
                    }
                    else if(iColIdx == 2)
                    {
                        CMainPlayer pc = MainPage.Instance.gameObject.GetComponent<MainPageMenu>().m_PC;
                        GainGems(pc);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Static so callers outside this menu can use it. While the cooldown runs it returns before
    /// granting anything, so a second call in the same window does nothing.
    /// </summary>
    public static void GainGems(CMainPlayer pc)
    {
        if (!gemsAvailable)
        {
            return;
        }
        // Range(100, 1000) on ints gives 100 to 999, which is scaled by a value from 0 to 1 and
        // floored. For example, 500 × 0.1 = 50, which is raised to 100, then becomes 10 outside PC
        // mode.
        var gainGemsCount = (int)(UnityEngine.Random.Range(100, 1000) * UnityEngine.Random.value);
        if (gainGemsCount < 100)
        {
            gainGemsCount = 100;
        }
        if (!CommonData.pcMode)
        {
            gainGemsCount = (int)(gainGemsCount * .1f);
        }
        // The diamonds are added and saved before the cooldown restarts. The prompt then fills
        // %DIAMOND with the granted amount.
        pc.AddDiamond(gainGemsCount);
        pc.SaveData();
        ResetGemsCD();

        CUIPrompt.Popup(CUIPrompt.GetHTML(5001).Replace("%DIAMOND", gainGemsCount.ToString()));
    }


    /// <summary>
    /// Receives the fade component's factor on each GUI pass and stores it as the alpha used by
    /// both draw methods.
    /// </summary>
    void OnGUI_UIFadeInOut(float fFadeFactor)
    {
        m_FadeColor.a = fFadeFactor;
    }

    public void ShowMenu(bool b)
    {
        if (b)
        {
            gemsTotal[0] = gemsCount[0] = 0;
            // For ten levels, six milestones (waves 10 to 60 in steps of 10) are each worth 3 ×
            // rate, except wave 60, which is worth 5 × rate. With rate 1 the total is 10 × (5 × 3
            // + 5) = 200.
            for (int i = 1; i <= 10; i++)
            {
                for (int j = 10; j <= 60; j += 10)
                {
                    // counting gems for wave completion
                    gemsTotal[0] += (j == 60 ? 5 : 3) * CommonData.gemsRewardRate;
                    // A milestone counts as claimed when the key "GotClearReward_1_<level>_<wave>"
                    // exists, for example "GotClearReward_1_3_60".
                    if (MPlayerPrefab.HasKey("GotClearReward_1_" + i + "_" + j))
                    {
                        gemsCount[0] += (j == 60 ? 5 : 3) * CommonData.gemsRewardRate;
                    }
                }
            }

            gemsTotal[1] = gemsCount[1] = 0;
            foreach (AchievementTableEntry entry in CommonData.m_pAchievementTable.m_mapEntry.Values)
            {
                // Achievements rewarding 1000 or more are left out of both the total and the
                // claimed count.
                if (entry.m_iReward >= 1000) continue;

                // counting gems for achievements completion
                gemsTotal[1] += entry.m_iReward * CommonData.gemsRewardRate;
                // An achievement counts as claimed once its "AchievementReceived<id>" value is
                // above 0.
                if (MPlayerPrefab.GetInt("AchievementReceived" + entry.m_iID, 0) > 0)
                {
                    gemsCount[1] += entry.m_iReward * CommonData.gemsRewardRate;
                }
            }

            // Runs over all three columns; column 2 never has totals, so it stays 0.
            for (int i = 0; i < gemsLeft.Length; i++)
            {
                gemsLeft[i] = gemsTotal[i] - gemsCount[i];
            }

            // Each time the menu opens, the scroll returns to the unlocked onslaught.
            m_iOnslaught = m_iOnslaughtUnlocked;
            _Reposition();
            m_uiFadeInOut.FadeIn(.5f);
            m_bShowMenu = b;

            RefreshToggleNew();

            // The main page is hidden here, and the back button in OnGUI shows it again.
            MainPage.Instance.ShowMenu(false);
        }
        else
        {
            // Only starts the fade; Update clears m_bShowMenu once it ends.
            m_uiFadeInOut.FadeOut(.3f);
            m_bFadingOut = true;
        }
    }

    /// <summary>
    /// Clears every badge, then lights column 1 when the main page has an achievement hint. Column
    /// 2's badge is set again by the next Update.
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
    /// A null value means the cooldown target has not been loaded from prefs yet.
    /// </summary>
    static DateTimeOffset? m_timeToGems; // gems not available; until
    static string m_sDefaultPath = "ScenePageData/MainPage/ENG/";

    /// <summary>
    /// Loaded once from the "timeToGems" pref. When the key is missing or fails to parse,
    /// SetGemsCD(0) writes and saves a target half a second after the current server time, so gems
    /// become available almost at once.
    /// </summary>
    public static DateTimeOffset timeToGems
    {
        get
        {
            if (!m_timeToGems.HasValue)
            {
                string key = "timeToGems";
                DateTimeOffset dtTarget;

                if (MPlayerPrefab.HasKey(key) && DateTimeOffset.TryParse(MPlayerPrefab.GetString(key), out dtTarget))
                {
                    m_timeToGems = dtTarget;
                }

                if (!m_timeToGems.HasValue)
                {
                    SetGemsCD(0);
                }
            }

            return m_timeToGems.Value;
        }
    }

    public static TimeSpan gemsCD
    {
        get
        {
            // Positive while waiting and negative once the target has passed.
            return timeToGems - (DateTimeOffset)DBCommon.utcServerTime;
        }
    }

    public static bool gemsAvailable
    {
        get
        {
            // Strictly later than the target; at the exact target instant gems are not yet
            // available.
            return (DateTimeOffset)DBCommon.utcServerTime > timeToGems;
        }
    }

    /// <summary>
    /// Two hours (7200 s) in PC mode, otherwise one day (86400 s).
    /// </summary>
    private static void ResetGemsCD()
    {
        if (CommonData.pcMode)
        {
            SetGemsCD(7200);
        }
        else
        {
            SetGemsCD(86400);
        }
    }

    private static void SetGemsCD(int seconds)
    {
        // The TimeSpan adds the given seconds plus 500 ms, so SetGemsCD(7200) targets 2 hours and
        // 0.5 seconds from the current server time.
        m_timeToGems = (DateTimeOffset)(DBCommon.utcServerTime + new TimeSpan(0, 0, 0, seconds, 500));
        // Stored as text and read back with DateTimeOffset.TryParse in timeToGems; Save then
        // writes the prefs at once.
        MPlayerPrefab.SetString("timeToGems", m_timeToGems.ToString());
        MPlayerPrefab.Save();
    }

    /// <summary>
    /// Shared by every instance so the console command is registered only once.
    /// </summary>
    private static bool cmdRegistered = false;
}
