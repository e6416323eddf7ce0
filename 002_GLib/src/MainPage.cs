/*
 * Runs the main menu scene: a horizontal orbit menu of stations, a menu that slides in and out,
 * fading sub-info text and arrow hints, two fire effects, and bonus badges driven by
 * ServerActionChecker. Awake schedules local notifications, patches orbit textures for disabled
 * content and creates three CUIFadeInOut components whose callbacks draw the sub-info, the
 * focused-station tint and the arrows. Start wires every CUIOrbitMenu's click and index callbacks,
 * clears station locks and slides the menu in. Update then moves the menu, times the arrows and
 * blends the fire effects each frame, and does nothing while m_bPause is set. Clicking the focused
 * station opens a child menu or stores the next page and loads the loading scene.
 */
using UnityEngine;
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;


/// <summary>
/// One live instance is kept in Instance so the static SaveMainPageIndexH can reach the orbit menu;
/// OnDestroy clears it again.
/// </summary>
public class MainPage : MonoBehaviour
{
    public GUISkin m_Skin;
    /// <summary>
    /// Length of the slide in timer units; Update advances the timer by deltaTime * 0.8, so the
    /// default 0.5 takes 0.625 seconds.
    /// </summary>
    public float m_fPopMenuTerm = 0.5f;
    /// <summary>
    /// Awake sets this equal to m_fPopMenuTerm, which keeps the slide idle until _PopMenu resets it
    /// to 0.
    /// </summary>
    float m_fPopMenuTimer = 1f;
    /// <summary>
    /// Start point and full displacement of the current slide; the position is start + (timer /
    /// term) * movement.
    /// </summary>
    Vector3 m_vPopMenuStartPos;
    Vector3 m_vPopMenuMovement;

    /// <summary>
    /// Counts down from m_fSFXBlendTime after SwitchSFX; while above 0, Update moves the two fire
    /// objects between the start and end positions.
    /// </summary>
    float m_fSFXBlendTimer = 0f;
    float m_fSFXBlendTime = 0.5f;
    GameObject m_pSFXMainpage_fire;
    GameObject m_pSFXMainpage_fire_p;
    /// <summary>
    /// Local positions for the fire blend. Because the blend ratio falls from 1 to 0, the effect
    /// for the active role mode ends at the start position (y 1.6) and the other ends at the end
    /// position (y -3.0).
    /// </summary>
    Vector3 m_vSFXStartPos = new Vector3(0.0f, 1.6f, 3.7f);
    Vector3 m_vSFXEndPos = new Vector3(0.0f, -3.0f, 3.7f);

    /// <summary>
    /// Marker whose position is the menu's current slide point; it moves between the hide and show
    /// markers. All three are deactivated in Awake and only their transforms are used.
    /// </summary>
    public GameObject m_objCurrentPos;
    public GameObject m_objHidePos;
    public GameObject m_objShowPos;
    /// <summary>
    /// Whether the menu is shown. It pauses the orbit when false and gates the sub-info fade, the
    /// arrow timer and the bonus labels.
    /// </summary>
    bool m_bPopMenuAppeared;

    public bool m_bShowAchievementHint = false;

    /// <summary>
    /// Start clears the arena lock. The PvP lock is cleared only with async PvP and a saved level
    /// of at least 35.
    /// </summary>
    bool m_bArenaLocked = true;
    bool m_bArena2Locked = true;
    bool m_bArena3Locked = true;
    bool m_bPvpLocked = true;

    /// <summary>
    /// Set through _Pause. While true, Update, station switching and clicks all return at once.
    /// </summary>
    bool m_bPause = false;

    /// <summary>
    /// Text ids passed to CommonData.UIContent in _OnHorizontalMenuSwitched, keyed by the station
    /// name after its first underscore.
    /// </summary>
    enum UIContentID
    {
        OtherPage = 320001,
        LevelPage_01 = 8001,
        ArenaPage_01 = 8002,
        ArenaPage_02 = 8003,
        PVPPage = 8004,
        Continue = 8005,
        ArenaPage_04 = 8010,
        MultiPlayer = 8011,
    }

    /// <summary>
    /// The horizontal orbit found in Start; Update, the GUI callbacks and SaveMainPageIndexH all
    /// dereference it.
    /// </summary>
    CUIOrbitMenu m_menuH;

    /// <summary>
    /// Created in Awake. Each draws through its m_fnOnGUI callback, which receives the current fade
    /// factor.
    /// </summary>
    CUIFadeInOut m_uiSubInfo;
    CUIFadeInOut m_uiMenuHFadeInOut;
    CUIFadeInOut m_uiOrbitArrow;

    string m_sSubInfo = string.Empty;

    Rect rSubInfoRect = new Rect(367f, 480f, 290f, 80f);

    /// <summary>
    /// The pop timer runs in Update while the menu is shown and fades the arrows in once it passes
    /// m_fOrbitArrowPopTime. The flash timer runs in OnGUI_OrbitArrow and, once past
    /// m_fOrbitArrowFlashTime, resets the pop timer and fades the arrows out, so the cycle repeats.
    /// </summary>
    float m_fOrbitArrowPopTimer;
    public float m_fOrbitArrowPopTime = 3f;
    float m_fOrbitArrowFlashTimer;
    public float m_fOrbitArrowFlashTime = 3f;

    /// <summary>
    /// Indexed by station position; Awake may replace entries 2, 3 and 4 with entry 0. Start and
    /// _OnHorizontalMenuSwitched read index i for every station, so each array needs at least as
    /// many entries as there are stations.
    /// </summary>
    public Texture[] m_vOrbitTex;
    public Texture[] m_vOrbitSelectedTex;
    /// <summary>
    /// Two textures, drawn at the left and right arrow positions in OnGUI_OrbitArrow.
    /// </summary>
    public Texture[] m_vOrbitArrow;
    Texture m_tInfoBG;
    string m_sInfoBG = "Common/alpha_50";

    /// <summary>
    /// Evaluated when the component is created; screens at least 1024 pixels wide get an orbit
    /// particle size of 1.5 in Start.
    /// </summary>
    bool m_bBigScreen = (Screen.width >= 1024) ? true : false;

    private static MainPage m_Instance = null;
    public static MainPage Instance
    {
        get { return m_Instance; }
    }

    private void OnDestroy()
    {
        // Unless the application is quitting, the server callback is detached so that
        // ServerActionChecker no longer calls ServerActionCallback on this destroyed page.
        if (!CDaemon.isQuitting)
        {
            ServerActionChecker.Instance.fnCallback = null;
        }

        m_Instance = null;
        MRelease.ClearAllObjectPoint(this);
    }

    private void Awake()
    {
        // Two reminders are scheduled 3 and 7 days from now, with their texts taken from
        // CommonData.UIContent.
        LocalNotificationManager.Send(202001, CommonData.UIContent(202001), DateTime.Now.AddDays(3));
        LocalNotificationManager.Send(202002, CommonData.UIContent(202002), DateTime.Now.AddDays(7));
        // The PvP reminder is sent only when async PvP is on and a non-blank PvP name has been
        // saved.
        if (CommonData.UseAsyncPvP && MPlayerPrefab.GetString("PvP_Name").Trim() != string.Empty)
        {
            DateTime dtUTC8 = DateTime.UtcNow.AddHours(8);
            // Subtracting the time of day and adding a day gives the next midnight on the UTC+8
            // clock. For example, 20:00 UTC on day D reads 04:00 on D+1 in UTC+8, so this yields
            // midnight of D+2, and the reminder lands at 10:00 UTC on D+1.
            DateTime dtUTC8Midnight = dtUTC8.Subtract(dtUTC8.TimeOfDay).AddDays(1);
            // Six hours before that midnight is 18:00 UTC+8; taking off the eight-hour shift gives
            // 10:00 UTC. The value carries the UTC kind, so ToLocalTime below converts it to device
            // time.
            DateTime dtPvpFinishAtLocalTime = dtUTC8Midnight.AddHours(-6).AddHours(-8);
            LocalNotificationManager.Send(30008, CommonData.UIContent(30008), dtPvpFinishAtLocalTime.ToLocalTime());
        }

        MPlayerPrefab.CheckInit();

        // Fonts and textures are replaced from both the MainPage and the ShopPage English resource
        // folders.
        string path = "ScenePageData/MainPage/ENG/";
        CUICommon.AutoReplaceAllFontsAndTextures(this, path);

        path = "ScenePageData/ShopPage/ENG/";
        CUICommon.AutoReplaceAllFontsAndTextures(this, path);

        // Weird but we are going to fix the orbit arrows on the main screen
        // Since there IS no Arena2 and Arena4 orbit arrows, we default these arrows to Arena-1's
        if (CommonData.Arena02 == false )
        {
            m_vOrbitTex[2] = m_vOrbitTex[0];
            m_vOrbitSelectedTex[2] = m_vOrbitSelectedTex[0];
        }

        // Index 3 gets the same fallback when async PvP is off. All these swaps must run before
        // Start copies m_vOrbitTex[i] onto each station's materials.
        if (CommonData.UseAsyncPvP == false)
        {
            m_vOrbitTex[3] = m_vOrbitTex[0];
            m_vOrbitSelectedTex[3] = m_vOrbitSelectedTex[0];
        }

        if (CommonData.Arena04 == false)
        {
            m_vOrbitTex[4] = m_vOrbitTex[0];
            m_vOrbitSelectedTex[4] = m_vOrbitSelectedTex[0];
        }

        // Set only after the texture fallbacks. SaveMainPageIndexH does nothing while this is
        // null.
        m_Instance = this;

        m_fPopMenuTimer = m_fPopMenuTerm;
        m_objCurrentPos.SetActive(false);
        m_objHidePos.SetActive(false);
        m_objShowPos.SetActive(false);
        // The marker starts at the hidden position, so the _PopMenu(true) call in Start slides the
        // menu from hidden to shown.
        m_objCurrentPos.transform.position = m_objHidePos.transform.position;

        m_uiSubInfo = gameObject.AddComponent<CUIFadeInOut>();
        m_uiSubInfo.m_fnOnGUI = OnGUI_SubInfo;
        m_uiSubInfo.Hide();

        m_uiMenuHFadeInOut = gameObject.AddComponent<CUIFadeInOut>();
        m_uiMenuHFadeInOut.m_fnOnGUI = OnGUI_MenuH;
        // The tint starts shown; OnGUI_MenuH then flips between FadeIn and FadeOut at each end of
        // the fade, which pulses the focused station's tint.
        m_uiMenuHFadeInOut.Show();

        m_uiOrbitArrow = gameObject.AddComponent<CUIFadeInOut>();
        m_uiOrbitArrow.m_fnOnGUI = OnGUI_OrbitArrow;
        m_uiOrbitArrow.Hide();

        if (m_tInfoBG == null)
        {
            // The info background texture is loaded from Resources only once, guarded by the null
            // check.
            m_tInfoBG = (Texture)Resources.Load(m_sInfoBG, typeof(Texture));
        }

        // Each time the scene wakes, the saved horizontal index is reset to 1, so Start's
        // InitMenuIndex(GetMainPageIndexH()) opens on station 1.
        MPlayerPrefab.SetInt("MainPageIndexH", 1);

        // CommonData.Lite / MainPageLite Check
        if( CommonData.Lite || CommonData.MainPageLite )
        {
                m_pSFXMainpage_fire = GameObject.Find( "mainpage_fire" );
                m_pSFXMainpage_fire_p = GameObject.Find( "mainpage_fire_p" );
                m_pSFXMainpage_fire.SetActive( false );
                m_pSFXMainpage_fire_p.SetActive( false );
        }
        else
        {
            m_pSFXMainpage_fire = GameObject.Find("mainpage_fire");
            m_pSFXMainpage_fire_p = GameObject.Find("mainpage_fire_p");
            // Starts a fire blend for the saved role mode.
            SwitchSFX(MPlayerPrefab.GetInt("RoleMode"));
        }

        if( MProfile.IsActive )
        {
            K1DBRequest.Login();
        }
    }

    private void Start()
    {
        // bonus action text rect positioning
        if (CommonData.UseServerBonusAction == true || CommonData.UseClientBonusAction == true)
        {
            m_BonusStyle.font = Resources.Load("Font/1_ENG_2") as Font;
            m_BonusStyle.normal.textColor = Color.cyan;
            m_BonusStyle.fontSize = 40;
            m_BonusStyle.alignment = TextAnchor.MiddleLeft;
            ServerActionChecker.Instance.QueryServerAction();
            ServerActionChecker.Instance.fnCallback = ServerActionCallback;
        }

        if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_KR)
        {
            TStoreIAP.Instance.InitActivity();
        }

        // Every CUIOrbitMenu on this object gets the click handler and the saved start index. Only
        // a horizontal one also gets the index callback and the texture setup and becomes m_menuH;
        // if there are several, the last one wins.
        CUIOrbitMenu[] vOrbitMenu = gameObject.GetComponents<CUIOrbitMenu>();
        foreach (CUIOrbitMenu orbit in vOrbitMenu)
        {
            if (orbit.m_bHorizontal)
            {   
                orbit.m_fnOnChangeIndex = SaveMainPageIndexH;

                if (m_bBigScreen)
                {
                    orbit.m_fParticleSize = 1.5f;
                }

                m_menuH = orbit;
                m_menuH.SetLineRenderPos(m_objCurrentPos.transform.position);

                for (int i = 0; i != m_menuH.Station.Length; ++i)
                {
                    // Stations with a ParticleRenderer use material 0 and material 1 for the
                    // station texture. Material 1 is later swapped to the selected texture and
                    // tinted, and material 2 holds the lock overlay handled by _SetLockOrbit.
                    ParticleRenderer pr = m_menuH.Station[i].GetComponent<ParticleRenderer>();
                    if (pr != null)
                    {
                        Material originalMat = pr.materials[0];
                        Texture t = m_vOrbitTex[i];

                        pr.materials[1].mainTexture = t;
                        originalMat.mainTexture = t;
                    }
                }
            }

            orbit.m_fnOnClick = _OnIconClicked;
            orbit.InitMenuIndex(GetMainPageIndexH());
        }

        // These four stations have their lock overlay hidden unconditionally; a station name
        // missing from the scene is skipped by the null check in _SetLockOrbit.
        _SetLockOrbit(GameObject.Find("2.1_LevelPage_01"), false);
        _SetLockOrbit(GameObject.Find("2.2_ArenaPage_01"), false);
        _SetLockOrbit(GameObject.Find("2.4_OtherPage"), false);
        _SetLockOrbit(GameObject.Find("2.5_Continue"), false);

        m_bArenaLocked = false;

        CArenaConditionTable conditionTable = CommonData.m_pArenaConditionTable;
        int iPlayerLevel = MPlayerPrefab.GetInt("PC_Lv", 1);
        // "PC_Lv" defaults to 1. For example, a level 34 player keeps PvP locked, and clicking
        // that station shows message 30007.
        if (CommonData.UseAsyncPvP && iPlayerLevel >= 35)
        {
            m_bPvpLocked = false;
            _SetLockOrbit(GameObject.Find("2.3_PVPPage"), false);
        }

		AchievementCheck.ReassignQuestIfNecessary();
		
        // m_bPopMenuAppeared is still false here, so this slides the menu in and fades the
        // sub-info text in.
        _PopMenu(!m_bPopMenuAppeared);

        if( CommonData.Lite == false )
        {
            GameObject dkm4 = GameObject.Find("Dark Mask4");
            if( dkm4 )
            {
                dkm4.SetActive( false );
            }
        }

        PlaySound.PlayTitleMusic();
        if( CommonData.Lite == false && CommonData.MainPageLite == false)
        {
            // Loops the fire sound at the fire object's position; the lite modes skip it along
            // with the effect.
            SEPlayerManager.Play( "effect_fire_branch_01", 0.5f, true, m_pSFXMainpage_fire.transform.position );
        }
        CDaemon<MProfile>.Create();
        
        // For the EU operator, the page pauses when Popup returns true; _Resume is handed to the
        // prompt to unpause it.
        if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_EU)
        {
            if (CUIPrompt.Popup(19, _Resume))
            {
                _Pause(true);
            }
        }

        // Sets each station's badge from the server state known so far; ServerActionCallback
        // repeats this for four of them when a server result arrives.
        RefreshToggleNew(GameObject.Find("2.1_LevelPage_01"));
        RefreshToggleNew(GameObject.Find("2.2_ArenaPage_01"));
        RefreshToggleNew(GameObject.Find("2.3_PVPPage"));
        RefreshToggleNew(GameObject.Find("2.4_OtherPage"));
        RefreshToggleNew(GameObject.Find("2.5_Continue"));
        Resources.UnloadUnusedAssets();

        if (CommonData.UseMADS)
        {
            RunMadsAdRule();
        }
    }

    /// <summary>
    /// Shows the main-menu inline ad, adds an overlay chosen by the page the player came from, then
    /// records "MainPage" as the origin for the next scene. A missing "FromPage" key reads as
    /// empty, so only the inline ad appears; FriendPage and AchievementViewPage share one overlay
    /// zone.
    /// </summary>
    void RunMadsAdRule()
    {
        string secFromPage = MPlayerPrefab.GetString("FromPage",string.Empty);
        Debug.Log("MainPage=> FromPage = " + secFromPage);

        Debug.Log("MainPage=> Display MainMenu Inline");
        EUAdPlayer.ADZONE zone = EUAdPlayer.ADZONE.ZONE_MAINMENU_INLINE;
        EUAdPlayer.Instance.DisplayAdInline(zone, 0, 0);

        if (secFromPage == "ShopPage")
        {
            Debug.Log("MainPage=> From ShopPage to MainPage, display ZONE_STOREOVERLAY_OVERLAY");
            EUAdPlayer.ADZONE overlay = EUAdPlayer.ADZONE.ZONE_STOREOVERLAY_OVERLAY;
            EUAdPlayer.Instance.DisplayAdOverlay(overlay);
        }

        if (secFromPage == "FriendPage")
        {
            Debug.Log("MainPage=> From FriendPage to MainPage, display ZONE_FRIENDACHIEVEOVERLAY_OVERLAY");
            EUAdPlayer.ADZONE overlay = EUAdPlayer.ADZONE.ZONE_FRIENDACHIEVEOVERLAY_OVERLAY;
            EUAdPlayer.Instance.DisplayAdOverlay(overlay);
        }

        if (secFromPage == "AchievementViewPage")
        {
            Debug.Log("MainPage=> From AchievementViewPage to MainPage, display ZONE_FRIENDACHIEVEOVERLAY_OVERLAY");
            EUAdPlayer.ADZONE overlay = EUAdPlayer.ADZONE.ZONE_FRIENDACHIEVEOVERLAY_OVERLAY;
            EUAdPlayer.Instance.DisplayAdOverlay(overlay);
        }

        if (secFromPage == "OptionPage")
        {
            Debug.Log("MainPage=> From OptionPage to MainPage, display ZONE_OPTIONMENU_OVERLAY");
            EUAdPlayer.ADZONE overlay = EUAdPlayer.ADZONE.ZONE_OPTIONMENU_OVERLAY;
            EUAdPlayer.Instance.DisplayAdOverlay(overlay);
        }

        MPlayerPrefab.SetString("FromPage","MainPage");
    }

    void Update()
    {
        if (m_bPause)
        {
            return;
        }

        MProfile.Begin("MainPage:Update");

        // The orbit is paused while the menu is hidden. Once the menu is shown it runs, whether or
        // not it is being dragged.
        if (m_bPopMenuAppeared == false)
        {
            m_menuH.bPause = true;
        }
        else
        {
            if (m_menuH.IsDragging == true)
            {
                m_menuH.bPause = false;
            }
            else
            {
                m_menuH.bPause = false;
            }
        }

        // Slide step. For example, with a term of 0.5 and a deltaTime of 0.1, the timer gains 0.08
        // per frame and is clamped to 0.5 on the seventh frame. The line renderer follows the
        // marker on every step.
        if (m_fPopMenuTimer < m_fPopMenuTerm)
        {
            m_fPopMenuTimer += Time.deltaTime * 0.8f;
            if (m_fPopMenuTimer >= m_fPopMenuTerm)
            {
                m_fPopMenuTimer = m_fPopMenuTerm;
            }
            m_objCurrentPos.transform.position = m_vPopMenuStartPos + (m_fPopMenuTimer / m_fPopMenuTerm) * m_vPopMenuMovement;
            m_menuH.SetLineRenderPos(m_objCurrentPos.transform.position);
        }

        if (m_bPopMenuAppeared == true)
        {
            m_fOrbitArrowPopTimer += Time.deltaTime;
            // The arrows fade in only from the Hide state, and the flash timer restarts so they
            // stay up for another full flash period.
            if (m_fOrbitArrowPopTimer > m_fOrbitArrowPopTime && m_uiOrbitArrow.state == CUIFadeInOut.State.Hide)
            {
                m_uiOrbitArrow.FadeIn(0.5f);
                m_fOrbitArrowFlashTimer = 0f;
            }
        }

        // As the timer falls from 0.5 to 0, the lerp ratio goes from 1 to 0. With RoleMode 0,
        // mainpage_fire moves from y -3.0 to 1.6 while mainpage_fire_p moves the other way; any
        // other mode swaps the two objects.
        if (m_fSFXBlendTimer > 0f)
        {
            m_fSFXBlendTimer -= Time.deltaTime;
            if (MPlayerPrefab.GetInt("RoleMode", 0) == 0)
            {
                m_pSFXMainpage_fire.transform.localPosition = Vector3.Lerp(m_vSFXStartPos, m_vSFXEndPos, m_fSFXBlendTimer / m_fSFXBlendTime);
                m_pSFXMainpage_fire_p.transform.localPosition = Vector3.Lerp(m_vSFXEndPos, m_vSFXStartPos, m_fSFXBlendTimer / m_fSFXBlendTime);
            }
            else
            {
                m_pSFXMainpage_fire_p.transform.localPosition = Vector3.Lerp(m_vSFXStartPos, m_vSFXEndPos, m_fSFXBlendTimer / m_fSFXBlendTime);
                m_pSFXMainpage_fire.transform.localPosition = Vector3.Lerp(m_vSFXEndPos, m_vSFXStartPos, m_fSFXBlendTimer / m_fSFXBlendTime);
            }
        }

        // The Start button or Return shows this menu, tells every child to hide its own menu, then
        // acts as a click on station 4. That click loads the game only if station 4 is already
        // focused; otherwise the orbit just rotates to it.
        if ((CommonData.UseJoystick && CDaemon<CGamePadController>.Instance.StartPress()) || Input.GetKeyDown(KeyCode.Return))
        {
            ShowMenu(true);
            foreach (Transform child in this.transform)
            {
                child.BroadcastMessage("ShowMenu", false);
            }

            _OnIconClicked(m_menuH, 4, "2.5_Continue");
        }

        MProfile.End("MainPage:Update");
    }

    void _Pause(bool bPause)
    {
        // Both flags are set together; because Update returns early while paused, it cannot clear
        // the orbit's pause until _Resume runs.
        m_bPause = m_menuH.bPause = bPause;
    }

    /// <summary>
    /// Parameterless forms that can be passed as callbacks, as Start does with _Resume.
    /// </summary>
    void _Pause()
    {
        _Pause(true);
    }

    void _Resume()
    {
        _Pause(false);
    }

    public static int GetMainPageIndexH()
    {
        return MPlayerPrefab.GetInt("MainPageIndexH", 1);
    }

    /// <summary>
    /// Used as the orbit's index-change callback. After saving, the sub-info text and station
    /// textures are refreshed from the station under iFocusIndex, not from iIndex.
    /// </summary>
    public static void SaveMainPageIndexH(int iIndex)
    {
        MPlayerPrefab.SetInt("MainPageIndexH", iIndex);
        if (Instance != null)
        {
            Instance._OnHorizontalMenuSwitched(Instance.m_menuH.Station[Instance.m_menuH.iFocusIndex].name);
        }
    }

    void OnGUI()
    {
        MProfile.Begin("MainPage:OnGUI");

        // Applies m_Skin for this component's GUI pass.
        GUI.skin = m_Skin;

        MProfile.End("MainPage:OnGUI");
    }

    void OnGUI_SubInfo(float fFadeFactor)
    {
        MProfile.Begin("MainPage:OnGUI_SubInfo");

        CUICommon.DrawLabel(rSubInfoRect, m_sSubInfo, m_Skin.GetStyle("SubInfo"));

        MProfile.End("MainPage:OnGUI_SubInfo");
    }


    /// <summary>
    /// Bonus flags for silver, exp and fp, in that order.
    /// </summary>
    bool[] m_bBonus = new bool[3];

    /// <summary>
    /// Both labels are drawn with a 10-pixel x offset and a 20-pixel y offset; the text label has 2
    /// more pixels of y offset.
    /// </summary>
    public Rect m_BonusRect = new Rect(622f, 117f, 64f, 64f);
    public Rect m_BonusTextRect = new Rect(550f, 117f, 64f, 64f);
    GUIStyle m_BonusStyle = new GUIStyle();

    // show the 1.5x action on the orbit panels
    void _DrawRateAction()
    {
		if(CommonData.UseServerBonusAction == false && CommonData.UseClientBonusAction == false)
        {
            return;
        }

        // Cleared on each call so bonuses from the previously focused station do not carry over.
        for(int i = 0; i < 3; ++i)
        {   
            m_bBonus[i] = false;
        }

        int count = 0;
        float silver = 0f, exp = 0f, fp = 0f;
        // Focus index 0 and index 5 share the Camelot bonuses, and indexes 1, 2 and 4 map to the
        // three arenas. Index 3 is PvP, but only with async PvP on. Each enabled bonus sets its
        // flag, copies its rate and adds one to count.
        ServerActionChecker sc = ServerActionChecker.Instance;
        // camelot
        if (m_menuH.iFocusIndex == 0 || m_menuH.iFocusIndex == 5)
        {
            if (sc.Use_Camelot_Silver_Bonus == true)
            {
                m_bBonus[0] = true;
                silver = sc.Camelot_Silver_Bonus;
                count++;
            }
            if (sc.Use_Camelot_Exp_Bonus == true)
            {
                m_bBonus[1] = true;
                exp = sc.Camelot_Exp_Bonus;
                count++;
            }
            if (sc.Use_Camelot_Fp_Bonus == true)
            {
                m_bBonus[2] = true;
                fp = sc.Camelot_Fp_Bonus;
                count++;
            }
        }
        // arena
        else if (m_menuH.iFocusIndex == 1)
        {
            if (sc.Use_Arena_Silver_Bonus == true)
            {
                m_bBonus[0] = true;
                silver = sc.Arena_Silver_Bonus;
                count++;
            }
            if (sc.Use_Arena_Exp_Bonus == true)
            {
                m_bBonus[1] = true;
                exp = sc.Arena_Exp_Bonus;
                count++;
            }
            if (sc.Use_Arena_Fp_Bonus == true)
            {
                m_bBonus[2] = true;
                fp = sc.Arena_Fp_Bonus;
                count++;
            }
        }
        // arena02
        else if (m_menuH.iFocusIndex == 2)
        {
            if (sc.Use_Arena02_Silver_Bonus == true)
            {
                m_bBonus[0] = true;
                silver = sc.Arena02_Silver_Bonus;
                count++;
            }
            if (sc.Use_Arena02_Exp_Bonus == true)
            {
                m_bBonus[1] = true;
                exp = sc.Arena02_Exp_Bonus;
                count++;
            }
            if (sc.Use_Arena02_Fp_Bonus == true)
            {
                m_bBonus[2] = true;
                fp = sc.Arena02_Fp_Bonus;
                count++;
            }
        }
        // pvp
        else if (m_menuH.iFocusIndex == 3 && CommonData.UseAsyncPvP)
        {
            if (sc.Use_Pvp_Silver_Bonus == true)
            {
                m_bBonus[0] = true;
                silver = sc.Pvp_Silver_Bonus;
                count++;
            }
            if (sc.Use_Pvp_Exp_Bonus == true)
            {
                m_bBonus[1] = true;
                exp = sc.Pvp_Exp_Bonus;
                count++;
            }
            if (sc.Use_Pvp_Fp_Bonus == true)
            {
                m_bBonus[2] = true;
                fp = sc.Pvp_Fp_Bonus;
                count++;
            }
        }
        //arena04
        else if (m_menuH.iFocusIndex == 4)
        {
            if (sc.Use_Arena04_Silver_Bonus == true)
            {
                m_bBonus[0] = true;
                silver = sc.Arena04_Silver_Bonus;
                count++;
            }
            if (sc.Use_Arena04_Exp_Bonus == true)
            {
                m_bBonus[1] = true;
                exp = sc.Arena04_Exp_Bonus;
                count++;
            }
            if (sc.Use_Arena04_Fp_Bonus == true)
            {
                m_bBonus[2] = true;
                fp = sc.Arena04_Fp_Bonus;
                count++;
            }
        }

        // display nothing
        if(count == 0)
        {
            return;
        }

        // Drawn only while the menu is shown. For example, silver at 1.5 and exp at 2 give a rate
        // column of "x1.5 !!!" and "x2 !!!" on two lines, beside texts 4001 and 4002. The fp line
        // has no trailing newline.
        if (m_bPopMenuAppeared == true)
        {
            string sRate = string.Empty;
            string sContent = string.Empty;
            // silver
            if(m_bBonus[0] == true)
            {
                sContent += CommonData.UIContent(4001) + "\n";
                sRate += "x" + silver + " !!!\n";
            }
            // exp
            if(m_bBonus[1] == true)
            {
                sContent += CommonData.UIContent(4002) + "\n";
                sRate += "x" + exp + " !!!\n";
            }
            if (m_bBonus[2] == true)
            {
                sContent += CommonData.UIContent(7004);
                sRate += "x" + fp + " !!!";
            }
            GUI.skin = m_Skin;

            // The rate column uses m_BonusStyle, which Start sets to a cyan 40-point font; the
            // text column uses the skin's "BonusText" style, which is why the skin is set first.
            CUICommon.DrawLabel(new Rect(m_BonusRect.x + 10f, m_BonusRect.y + 20f, 64f, 64f), sRate, m_BonusStyle);
            CUICommon.DrawLabel(new Rect(m_BonusTextRect.x + 10f, m_BonusTextRect.y + 20f + 2f, 64f, 64f), sContent, "BonusText");
        }
    }

    void OnGUI_MenuH(float fFadeFactor)
    {
        GameObject goOrbit = m_menuH.Station[Instance.m_menuH.iFocusIndex];
        ParticleRenderer pr = goOrbit.GetComponent<ParticleRenderer>();

        // The name is cut after its first underscore, so "2.2_ArenaPage_01" becomes
        // "ArenaPage_01". A name without an underscore is kept whole, since IndexOf returns -1.
        string sOrbitName = goOrbit.name.Substring(goOrbit.name.IndexOf('_') + 1);
        bool bLocked = false;
        if (sOrbitName == "ArenaPage_01" && m_bArenaLocked == true) bLocked = true;
        else if (sOrbitName == "PVPPage" && m_bPvpLocked == true) bLocked = true;

        // A locked station gets a fully transparent tint; otherwise the alpha follows the fade,
        // reaching 0.5 at full fade.
        if (bLocked)
        {
            pr.materials[1].SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0f));
        }
        else
        {
            pr.materials[1].SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, fFadeFactor * 0.5f));
        }

        // Reversing the fade at each end makes the tint pulse for as long as the scene runs.
        if (fFadeFactor <= 0f)
        {
            m_uiMenuHFadeInOut.FadeIn();
        }
        else if (fFadeFactor >= 1f)
        {
            m_uiMenuHFadeInOut.FadeOut();
        }
    }

    void OnGUI_OrbitArrow(float fFadeFactor)
    {
        // Returning while hidden also stops the flash timer, so it only counts while the arrows
        // are visible.
        if (m_uiOrbitArrow.state == CUIFadeInOut.State.Hide)
        {
            return;
        }

        CUICommon.DrawTexture(m_vOrbitArrow[0], new Vector2(324f, 440f));
        CUICommon.DrawTexture(m_vOrbitArrow[1], new Vector2(669f, 440f));

        m_fOrbitArrowFlashTimer += Time.deltaTime;
        // Resetting the pop timer lets Update bring the arrows back after another
        // m_fOrbitArrowPopTime. FadeOut is started only once per cycle.
        if (m_fOrbitArrowFlashTimer > m_fOrbitArrowFlashTime)
        {
            m_fOrbitArrowPopTimer = 0f;
            if (m_uiOrbitArrow.state != CUIFadeInOut.State.FadeOut)
                m_uiOrbitArrow.FadeOut(0.5f);
        }
        else if (fFadeFactor <= 0f)
        {
            m_uiOrbitArrow.FadeIn(0.5f);
        }
        else if (fFadeFactor >= 1f)
        {
            m_uiOrbitArrow.FadeOut(0.5f);
        }
    }

    void _PopMenu(bool b)
    {
        bool bStateChanged = (m_bPopMenuAppeared != b);

        // The slide always starts from the marker's current position, so reversing mid-slide turns
        // back from where the menu is. Example: showing from hidden gives a movement of show minus
        // hide.
        Vector3 vEnd = (b == true) ? m_objShowPos.transform.position : m_objHidePos.transform.position;
        m_vPopMenuStartPos = m_objCurrentPos.transform.position;
        m_vPopMenuMovement = vEnd - m_vPopMenuStartPos;
        m_fPopMenuTimer = 0f;
        m_bPopMenuAppeared = b;

        // The sub-info text fades only on a real change of state. Hiding the menu also removes the
        // arrows at once.
        if (bStateChanged)
        {
            if (m_bPopMenuAppeared == true)
            {
                m_uiSubInfo.FadeIn();
            }
            else
            {
                m_uiSubInfo.FadeOut(0.2f);
            }
        }

        if (b == false)
        {
            m_uiOrbitArrow.Hide();
        }
    }

    void _QuestPrompt()
    {
    }

    void _OnHorizontalMenuSwitched(string sIconName)
    {
        if (m_bPause)
        {
            return;
        }

        // The sortable prefix up to the first underscore is dropped before matching. A name that
        // matches no case leaves ucid at 0, which is still passed to UIContent.
        sIconName = sIconName.Substring(sIconName.IndexOf('_') + 1);

        UIContentID ucid = 0;
        switch (sIconName)
        {
        case "LevelPage_01":
            ucid = UIContentID.LevelPage_01;
            break;
        case "ArenaPage_01":
            ucid = UIContentID.ArenaPage_01;
            break;
        case "PVPPage":
            ucid = UIContentID.PVPPage;
            break;
        case "Continue":
            ucid = UIContentID.Continue;
            break;
        case "OtherPage":
            ucid = UIContentID.OtherPage;
            break;
        }
        m_sSubInfo = CommonData.UIContent((int)ucid);

        // With async PvP, the PvP station uses text 30010 instead of its enum text; "MultiPlayer"
        // shows no text at all.
        if (sIconName == "PVPPage" && CommonData.UseAsyncPvP)
        {
             m_sSubInfo = CommonData.UIContent(30010);
        }
        if (sIconName == "MultiPlayer")
        {
            m_sSubInfo = string.Empty;
        }

        if (m_bPopMenuAppeared == true)
        {
            m_uiSubInfo.FadeIn();
        }

        // Unfocused stations get their normal texture and a fixed tint alpha of 0.5. The focused
        // one gets its selected texture, and OnGUI_MenuH drives its tint.
        for (int i = 0; i != m_menuH.Station.Length; ++i)
        {
            ParticleRenderer pr = m_menuH.Station[i].GetComponent<ParticleRenderer>();
            if (pr == null)
                continue;
            if (i != m_menuH.iFocusIndex)
            {
                pr.materials[1].mainTexture = m_vOrbitTex[i];
                pr.materials[1].SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.5f));
            }
            else
            {
                pr.materials[1].mainTexture = m_vOrbitSelectedTex[i];
            }
        }
    }

	private void _OnIconClicked(CUIOrbitMenu menu, int iIconIndex, string sIconName)
    {
        if (m_bPause)
        {
            return;
        }

        // Clicks are ignored while either check dialog is open.
        if (CUICheckDialog.IsVisible() || CUICheckDialogSmall.IsVisible())
        {
            return;
        }

        // Clicking another station only rotates the orbit to it; only a click on the focused
        // station acts.
        if (iIconIndex != menu.iFocusIndex)
        {
            menu.GotoStation(iIconIndex);
        }
        else
        {
            bool bContinue = false;

            string sNextPage = sIconName.Substring(sIconName.IndexOf('_') + 1);
            if(sNextPage == "ArenaPage_01")
            {
                ShowMenu(false);
                GameObject.Find("ChallengeMenu").GetComponent<ChallengeMenu>().ShowMenu(true);
            }
            else if (sNextPage == "PVPPage")
            {
                // The PvP station shows message 100003 when async PvP is off, shows 30007 while it
                // is locked, and otherwise opens the PVP menu.
                if (CommonData.UseAsyncPvP == false)
                {
                    CUISystemMsg.Popup(100003);
                }
                else if (m_bPvpLocked)
                {
                    CUISystemMsg.Popup(30007);
                }
                else
                {
                    ShowMenu(false);
                    GameObject.Find("PVPMenu").GetComponent<PVPMenu>().ShowMenu(true);
                }
            }
            else if(sNextPage == "LevelPage_01")
            {
                ShowMenu(false);
                GameObject.Find("LevelMenu").GetComponent<LevelMenu>().ShowMenu(true);
            }
            else if( sNextPage == "OtherPage" )
            {
                ShowMenu(false);
                GameObject.Find( "OtherMenu" ).GetComponent<OtherMenu>().ShowMenu(true);
            }
            else if(sNextPage == "Continue" )
            {
                bContinue = true;
                sNextPage = "Fighting_01";
                MPlayerPrefab.SetInt("Selected_Continue", 1);
            }

            if (bContinue == true)
            {
                SEPlayerManager.PlayOverScene( "ui_click_02", 1f, false, Vector3.zero );

                // The target page is stored before LoadScene so that LoadingPage can read it; ads
                // are closed before leaving.
                MPlayerPrefab.SetString("NextLoadingPage", sNextPage);

                if( CommonData.UseMADS )
                {
                    EUAdPlayer.Instance.CloseAds();
                }

                CommonData.LoadScene("LoadingPage");
            }
        }
    }

    void _SetLockOrbit(GameObject orbit, bool islock)
    {
        if (orbit == null)
        {
            return;
        }

        // When the renderer exists it must have at least three materials. Scale (1,1) applies the
        // lock overlay texture, and (0,0) is used to unlock.
        ParticleRenderer pr = orbit.GetComponent<ParticleRenderer>();

        if(pr != null)
        {
            if (islock)
            {
                pr.materials[2].SetTextureScale("_MainTex", new Vector2(1, 1));
            }
            else
            {
                pr.materials[2].SetTextureScale("_MainTex", new Vector2(0, 0));
            }
        }
    }

    public void ShowMenu(bool b)
    {
        _PopMenu(b);
        // Also forwards the state to the MainPageMenu on this object.
        this.GetComponent<MainPageMenu>().ShowMenu(b);
    }

    public void SwitchSFX( int mode )
    {
        // CommonData.Lite / MainPageLite Check
        if( CommonData.Lite || CommonData.MainPageLite )
        {
            return;
        }

        // The blend direction comes from the saved RoleMode, which Update reads, so RoleMode
        // should be stored before this restarts the timer.
        m_fSFXBlendTimer = m_fSFXBlendTime;
    }
	
    public void RefreshToggleNew(GameObject orbit)
    {
        // A station's first child is its badge; stations without children are skipped.
        if (orbit == null || orbit.transform.childCount == 0)
        {
            return;
        }

        // Level and Continue share the Camelot bonuses. The arena station's badge covers all three
        // arena bonus sets.
        if (orbit.name == "2.1_LevelPage_01" || orbit.name == "2.5_Continue")
        {
            if (ServerActionChecker.Instance.Use_Camelot_Silver_Bonus
                || ServerActionChecker.Instance.Use_Camelot_Exp_Bonus
                || ServerActionChecker.Instance.Use_Camelot_Fp_Bonus)
            {
                orbit.transform.GetChild(0).gameObject.SetActive(true);
            }
            else
            {
                orbit.transform.GetChild(0).gameObject.SetActive(false);
            }
        }
        else if (orbit.name == "2.2_ArenaPage_01")
        {
            if (ServerActionChecker.Instance.Use_Arena_Silver_Bonus
                || ServerActionChecker.Instance.Use_Arena_Exp_Bonus
                || ServerActionChecker.Instance.Use_Arena_Fp_Bonus
                || ServerActionChecker.Instance.Use_Arena02_Silver_Bonus
                || ServerActionChecker.Instance.Use_Arena02_Exp_Bonus
                || ServerActionChecker.Instance.Use_Arena02_Fp_Bonus
                || ServerActionChecker.Instance.Use_Arena04_Silver_Bonus
                || ServerActionChecker.Instance.Use_Arena04_Exp_Bonus
                || ServerActionChecker.Instance.Use_Arena04_Fp_Bonus)
            {
                orbit.transform.GetChild(0).gameObject.SetActive(true);
            }
            else
            {
                orbit.transform.GetChild(0).gameObject.SetActive(false);
            }
        }
        else if (orbit.name == "2.3_PVPPage")
        {
            if (ServerActionChecker.Instance.Use_Pvp_Silver_Bonus
                || ServerActionChecker.Instance.Use_Pvp_Exp_Bonus
                || ServerActionChecker.Instance.Use_Pvp_Fp_Bonus)
            {
                orbit.transform.GetChild(0).gameObject.SetActive(true);
            }
            else
            {
                orbit.transform.GetChild(0).gameObject.SetActive(false);
            }
        }
        else if(orbit.name == "2.4_OtherPage")
        {
            m_bShowAchievementHint = false;
            List<AchievementTableEntry> vAchievementList = new List<AchievementTableEntry>();
            AchievementCheck.LoadAchievementFromPlayerPrefs(vAchievementList, null);
            // The badge shows if any loaded achievement lacks its received key; for example, id 12
            // is checked under "AchievementReceived12". The result is also copied to MainPageMenu.
            foreach (AchievementTableEntry entry in vAchievementList)
            {
                string sKey = "AchievementReceived" + entry.m_iID;
                if (!MPlayerPrefab.HasKey(sKey))
                {
                    m_bShowAchievementHint = true;
                    break;
                }
            }
            vAchievementList.Clear();

            if (m_bShowAchievementHint)
            {
                orbit.transform.GetChild(0).gameObject.SetActive(true);
            }
            else
            {
                orbit.transform.GetChild(0).gameObject.SetActive(false);
            }

            GetComponent<MainPageMenu>().m_bShowAchievementHint = m_bShowAchievementHint;
        }

    }

    // camelot(bonus), arena, arena02, arena04, pvp(bonus), continue
    void ServerActionCallback(bool action)
    {
        if (action == false)
        {
            return;
        }

        // OtherPage is not refreshed here, because its badge depends on saved achievements rather
        // than server bonuses.
        RefreshToggleNew(GameObject.Find("2.1_LevelPage_01"));
        RefreshToggleNew(GameObject.Find("2.2_ArenaPage_01"));
        RefreshToggleNew(GameObject.Find("2.3_PVPPage"));
        RefreshToggleNew(GameObject.Find("2.5_Continue"));
    }
}
