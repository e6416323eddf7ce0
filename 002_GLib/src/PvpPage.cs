/*
 * A Unity immediate-mode GUI page that shows a PvP ranking list and a reward table, and starts a
 * PvP fight against a chosen entry. Awake puts two CMainPlayer components on one object: mainPC
 * holds the player's own saved data, and m_PC is a preview avatar re-dressed by _ShowCharacter.
 * Start begins the FetchData coroutine, which makes sure a UID and a name exist, fetches the
 * player's own entry with retries, then fills the two lists, the reward table and the rank
 * statistics before setting isDataLoaded. OnGUI draws the fixed parts each frame, and two
 * CUIScrollMenu objects call back into OnTypeScrollMenuGUI and OnPlayerScrollMenuGUI per cell. Tab
 * state (m_iCurrentType, listIndex) and the selected and targeted IDs are shared by all the
 * drawing and click handlers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Singleton page: Instance is set in Awake and cleared in OnDestroy, so it is null once the page
/// is destroyed.
/// </summary>
public class PvpPage : MonoBehaviour {

    public GUISkin m_Skin;

    /// <summary>
    /// Preview avatar whose equipment is overwritten by _ShowCharacter; mainPC below is the
    /// player's own character and receives rewards, payments and the HUD.
    /// </summary>
    public CMainPlayer m_PC;
    public CMainPlayer mainPC;
    private MPlayerViewer m_pViewer;
    private MPlayerViewer m_pSFXViewer;

    public Texture m_tForegroundTexture;
    public Texture m_tShadowTexture;
    public Texture[] m_tTypeMenuItems;
    public Texture[] m_tSelectedTypeMenuItems;
    public Texture m_tLockedMenuItem;
    public Texture m_tPlayerEntry;
    public Texture m_tPlayerTargeted;
    public Texture m_tPlayerSelected;
    public Texture m_tChainsTexture;
    public Texture[] m_tIndicatorTextures;
    public Texture pvpKillIcon;
    public Texture[] moneyIcon;
    public Texture[] rewardIcon;
    public Texture rewardIconMask;

    private Vector2 m_vShadowTexturePos = new Vector2(23, 301);
    private Vector2 m_vPvpEnemyPos = new Vector2(-4, -5);
    private Vector2 m_vPlayerPicturePos = new Vector2(20, 14);
    private Vector2 m_vPlayerSourcePos = new Vector2(18, 59);
    private Vector2 m_vChainsTexturePos = new Vector2(112, 84);
    private Vector2 m_vIndicatorTexturesPos = new Vector2(493, 320);
    private Vector2 pvpKillIconPosition = new Vector2(270, 57);
    private Vector2 rewardIconPosition = new Vector2(17, 10);
    private Vector2 rewardMoneyPosition = new Vector2(270, 40);
    private Rect m_rTypeBtnRect;

    private Rect m_rMaskRect = new Rect(23, 0, 442, 308);
    private Rect m_rPlayerEntryBtnRect;
    private Rect m_rActivePlayerRect = new Rect(28, 126, 440, 96);
    private Rect m_rChallengeBtnRect = new Rect(27, 603, 442, 70);
    private Rect m_rPlayerNameRect = new Rect(100, 32, 256, 32);
    private Rect m_rPlayerLevelRect = new Rect(-40, -24, 440, 96);
    private Rect killCountRect;
    private Rect rewardMoneyRect;

    private CUIScrollMenu m_uiTypeScrollMenu;
    private CUIScrollMenu m_uiPlayerScrollMenu;

    private float playerPictureScale = 0.4117647f;
    private float rewardIconScale = 0.609375f;
    private float rewardIconMaskScale = 0.62903225f;

    /// <summary>
    /// True after the main entry was clicked while showing mainPC; a second click on the main entry
    /// then opens the rename dialog. The string overload of _ShowCharacter resets it to false.
    /// </summary>
    private bool isMainPcSelected = true;
    private static PvpPage m_Instance = null;

    /// <summary>
    /// 0 is the rewards tab; any other value picks list listIndex = value - 1, so the starting
    /// value 1 shows list 0.
    /// </summary>
    private int m_iCurrentType = 1;
    /// <summary>
    /// Challenge target used by the challenge button and fight setup; m_sSelectedPlayerID is the
    /// entry previewed on the avatar. A click on a list row sets both, and a click on the main
    /// entry clears both.
    /// </summary>
    private string m_sPvpEnemyID = string.Empty;
    private string m_sSelectedPlayerID = string.Empty;

    private CPvpEntry mainPlayerEntry;
    /// <summary>
    /// Row position to player ID per list; the key equals the entry's entryIndex, which gives
    /// ordered access to m_mapPlayerList.
    /// </summary>
    private Dictionary<int, string>[] m_mapPlayerIdxToID = new Dictionary<int, string>[] { // (0: daily , 1: all-time)
        new Dictionary<int, string>(),
        new Dictionary<int, string>()
    };
    private Dictionary<string, CPvpEntry>[] m_mapPlayerList = new Dictionary<string, CPvpEntry>[] { // (0: daily , 1: all-time)
        new Dictionary<string, CPvpEntry>(),
        new Dictionary<string, CPvpEntry>()
    };
    /// <summary>
    /// Only successful loads are cached, so a missing head texture is looked up again through
    /// Resources.Load on every call, which means every GUI frame.
    /// </summary>
    private Dictionary<string, Texture> m_mapHeadTextures = new Dictionary<string, Texture>();

    /// <summary>
    /// Static so the values outlive this page and stay readable after the fight scene loads; set
    /// when a new target is chosen.
    /// </summary>
    public static int targetOnslaught { get; private set; }
    public static int targetWave { get; private set; }

    /// <summary>
    /// Caps the visible rows of both tabs, the reward rows read from the server, and the valid
    /// range of matchedReward.
    /// </summary>
    private int maxEntry = 10;
    private bool isDataLoaded;
    /// <summary>
    /// Zero-based reward row the player qualifies for; -1 or any value outside 0..maxEntry-1 means
    /// none and disables the claim button.
    /// </summary>
    private int matchedReward = -1;
    private bool isGettingReward;
    private PvpReward[] rewardList = new PvpReward[10];
    /// <summary>
    /// Current list for the ranking tabs; it is only changed when a tab other than 0 is picked, so
    /// the rewards tab leaves it as it was.
    /// </summary>
    private int listIndex;
    private int dailyPlayerCount;
    private int totalPlayerCount;
    private int dailyRankPercent;
    private int currentRankPercent;

    private GUIStyle yellowTextStyle = GUIStyle.none;
    private GUIStyle greenTextStyle = GUIStyle.none;
    private GUIStyle disabledChallengeBtnStyle = GUIStyle.none;
    private GUIStyle disabledRewardBtnStyle = GUIStyle.none;

    public static PvpPage Instance {
        get { return m_Instance; }
    }

    /// <summary>
    /// Returns a texture from the cache, or loads it from Resources and caches it; returns null
    /// when no such texture exists.
    /// </summary>
    private Texture GetHeadTexture(string sFileName)
    {
        if (m_mapHeadTextures.ContainsKey(sFileName))
            return m_mapHeadTextures[sFileName];

        Texture t = Resources.Load(sFileName, typeof(Texture)) as Texture;

        if (t != null)
        {
            m_mapHeadTextures.Add(sFileName, t);
            return t;
        }

        return null;
    }

    void OnDestroy()
    {
        m_Instance = null;

        // MRelease.ClearAllObjectPoint runs here with this page as its argument.
        MRelease.ClearAllObjectPoint(this);
    }

    /// <summary>
    /// Sets the singleton, builds the two player components and binds the scroll menus to this
    /// page's cell callbacks before any GUI runs.
    /// </summary>
    void Awake()
    {
        m_Instance = this;

        // Spins without yielding until CommonData.ReadyToUse is true, because Start later reads
        // CommonData tables such as the item table.
        while (!CommonData.ReadyToUse) { }

        GameObject pc = new GameObject("MainPlayer");
        m_PC = pc.AddComponent<CMainPlayer>();

        // Both components share the GameObject "MainPlayer"; only mainPC loads data here, and m_PC
        // loads its own in Start.
        mainPC = pc.AddComponent<CMainPlayer>();
        mainPC.LoadData();

        m_uiTypeScrollMenu = (CUIScrollMenu)GameObject.Find("TypeScrollMenu").GetComponent("CUIScrollMenu");
        m_uiTypeScrollMenu.m_fnOnGUI = this.OnTypeScrollMenuGUI;
        m_uiTypeScrollMenu.bLocked = true;

        m_uiPlayerScrollMenu = (CUIScrollMenu)GameObject.Find("PlayerScrollMenu").GetComponent("CUIScrollMenu");
        m_uiPlayerScrollMenu.m_fnOnGUI = this.OnPlayerScrollMenuGUI;
        m_uiPlayerScrollMenu.bAlwaysDraggableY = true;

        // Click areas match one scroll grid cell; the player entry area is then resized to the
        // entry texture when one is assigned.
        m_rTypeBtnRect = new Rect(0, 0, m_uiTypeScrollMenu.m_fGridWidth, m_uiTypeScrollMenu.m_fGridHeight);
        m_rPlayerEntryBtnRect = new Rect(0, 0, m_uiPlayerScrollMenu.m_fGridWidth, m_uiPlayerScrollMenu.m_fGridHeight);

        if (m_tPlayerEntry)
        {
            m_rPlayerEntryBtnRect.width = m_tPlayerEntry.width;
            m_rPlayerEntryBtnRect.height = m_tPlayerEntry.height;
        }

        // Labels sit to the right of their icons: with the kill icon at (270, 57), the kill count
        // rect starts at x 305, y 57, and the money rect starts at x 310, y 42.
        killCountRect = new Rect(pvpKillIconPosition.x + 35, pvpKillIconPosition.y, 300, 40);
        rewardMoneyRect = new Rect(rewardMoneyPosition.x + 40, rewardMoneyPosition.y+2, 300, 40);
    }

    void Start()
	{
        CDaemon<CommandLineUI>.Create();
        
        CUICommon.AutoReplaceAllFontsAndTextures(this, "ScenePageData/PvpPage/ENG/");
        CUICommon.Scale(GameObject.Find("_BG").GetComponent<GUITexture>());
        CUICommon.Scale(GameObject.Find("_Black").GetComponent<GUITexture>());

        // The preview avatar starts from the saved player data and is later re-dressed per
        // selected entry.
        m_PC.LoadData();
        m_PC.SetCharacterType(1);
        m_PC.SwitchKnightMode(false);

        GameObject _pCamera = GameObject.Find("PCViewerCamera");
        if (_pCamera != null)
        {
            m_pViewer = _pCamera.GetComponent<MPlayerViewer>();
            m_pViewer.SetPlayer(m_PC);
        }
        GameObject _pSFXCamera = GameObject.Find("PCSFXViewerCamera");
        if (_pSFXCamera)
        {
            m_pSFXViewer = _pSFXCamera.GetComponent<MPlayerViewer>();
            // The SFX viewer's material comes from the item table entry of m_PC's currently
            // equipped weapon.
            m_pSFXViewer.SetSFXMaterial(CommonData.m_pItemTable.m_mapEntry[m_PC.GetEquipCurrentWeapon()].m_sShopSFX);
        }

        GameObject playerhud = GameObject.Find("PlayerHUD");
        if (playerhud != null)
        {
            MPlayerHUD pHUD = playerhud.GetComponent<MPlayerHUD>();
            // The HUD shows mainPC, not the preview avatar.
            pHUD.SetPlayer(mainPC);
        }
        else
        {
            Debug.Log("PvpPage: Have not PlayerHUD!!");
        }

        // The lists are still empty here, so the lookup returns null and both viewers stay
        // disabled until an entry is chosen; it also resets isMainPcSelected.
        _ShowCharacter(m_sSelectedPlayerID);

        StartCoroutine(FetchData());

        yellowTextStyle = new GUIStyle(m_Skin.label);
        yellowTextStyle.normal.textColor = Color.yellow;

        greenTextStyle = new GUIStyle(m_Skin.label);
        greenTextStyle.normal.textColor = Color.green;

        // Copies of the button styles without a hover image, used for the greyed boxes drawn when
        // the buttons are unavailable.
        disabledChallengeBtnStyle = new GUIStyle(m_Skin.GetStyle("ChallengeBtn"));
        disabledChallengeBtnStyle.hover.background = null;

        disabledRewardBtnStyle = new GUIStyle(m_Skin.GetStyle("RewardBtn"));
        disabledRewardBtnStyle.hover.background = null;
    }

    /// <summary>
    /// Runs as a coroutine: first it makes sure identity data exists, then it loads everything the
    /// page displays, and on failure it leaves for MainPage.
    /// </summary>
    IEnumerator FetchData()
    {
        // The UID is generated once and persisted, so later visits reuse it.
        if (MPlayerPrefab.GetString("PvP_UID") == string.Empty)
        {
            MPlayerPrefab.SetString("PvP_UID", Guid.NewGuid().ToString());
            MPlayerPrefab.Save();
        }
 
        // CheckPvpName may open a dialog; the loop below waits frame by frame until a non-blank
        // name has been stored.
        CheckPvpName();

        while (MPlayerPrefab.GetString("PvP_Name").Trim() == string.Empty)
        {
            yield return 0;
        }

        bool gotPlayerData = false;
        bool isGettingPlayerData = false;
        int countRetry = 0;
        int totalRetry = 5;
        float sec = 0;

        // A new request is sent only after the previous callback cleared isGettingPlayerData;
        // while one is in flight the loop just keeps waiting.
        while (!gotPlayerData)
        {
            if (!isGettingPlayerData)
            {
                // Pre-increment allows attempts 1 to 5 and breaks out on the sixth try.
                if (++countRetry > totalRetry)
                    break;
                isGettingPlayerData = true;
                K1DBRequest.GetPvpPlayer(rs => {
                    if (gotPlayerData = rs.FetchRow())
                    {
                        mainPlayerEntry = new CPvpEntry(rs);
                        // int.MaxValue matches neither list index, so the main entry never shows
                        // the all-time rank badge in _DrawPlayerEntry.
                        mainPlayerEntry.listIndex = int.MaxValue;
                    }
                    isGettingPlayerData = false;
                });
            }
            sec = Time.realtimeSinceStartup;
	        
	        // Each pass waits a full 3 seconds of real time, unaffected by time scale, even if the
	        // response arrived sooner.
	        while ((Time.realtimeSinceStartup - sec) < 3f) // wait at most x seconds for fetching pvp data
            {
                yield return 0;
            }
        }

        // Without the player's own entry the page cannot work, so it returns to MainPage through
        // the loading page.
        if (!gotPlayerData)
        {         
	// fail to get player data
            MPlayerPrefab.SetString("NextLoadingPage", "MainPage");
            CommonData.LoadScene("LoadingPage");
        }
        else
        {
            // The response is read in a fixed order, each part after the first guarded by
            // HasMoreResult: list 0, list 1, reward rows, then one stats row.
            K1DBRequest.GetPvpList(rs => {
                int idx = 0;

                m_mapPlayerList[0].Clear();
                m_mapPlayerIdxToID[0].Clear();

                while (rs.FetchRow())
                {
                    CPvpEntry pTemp = new CPvpEntry(rs);

                    pTemp.listIndex = 0;
                    // entryIndex is the zero-based row order in the result, the same number used
                    // as the key in m_mapPlayerIdxToID.
                    pTemp.entryIndex = idx++;

                    // Dictionary.Add throws on a repeated player ID within one list.
                    m_mapPlayerList[0].Add(pTemp.m_sPlayerID, pTemp);
                    m_mapPlayerIdxToID[0].Add(pTemp.entryIndex, pTemp.m_sPlayerID);
                }

                idx = 0;
                m_mapPlayerList[1].Clear();
                m_mapPlayerIdxToID[1].Clear();

                if (rs.HasMoreResult())
                {
                    while (rs.FetchRow())
                    {
                        CPvpEntry pTemp = new CPvpEntry(rs);

                        pTemp.listIndex = 1;
                        pTemp.entryIndex = idx++;

                        m_mapPlayerList[1].Add(pTemp.m_sPlayerID, pTemp);
                        m_mapPlayerIdxToID[1].Add(pTemp.entryIndex, pTemp.m_sPlayerID);
                    }
                }

                if (rs.HasMoreResult())
                {
                    // FetchRow is tested before the bound, so when more than maxEntry rows arrive
                    // one extra row is consumed and dropped; slots with no row stay null.
                    for (int i = 0; rs.FetchRow() && i < maxEntry; i++)
                        rewardList[i] = new PvpReward(rs);
                }

                if (rs.HasMoreResult() && rs.FetchRow())
                {
                    // The server value is one-based: 3 becomes row 2, and 0 becomes -1, meaning no
                    // reward.
                    matchedReward = rs.GetFieldInt(0) - 1;
                    dailyPlayerCount = rs.GetFieldInt(1);
                    totalPlayerCount = rs.GetFieldInt(2);
                    mainPlayerEntry.pastKillCount = rs.GetFieldInt(3);
                    mainPlayerEntry.daily_rank = rs.GetFieldInt(4);

                    try {
                        // Integer percent clamped to 1..100: rank 37 of 1200 gives 3700 / 1200 =
                        // 3%, and rank 5 of 1000 gives 0, raised to 1%. A zero player count throws
                        // DivideByZeroException, which is logged, and the remaining percent steps
                        // are skipped.
                        dailyRankPercent = Math.Max(1, 100 * mainPlayerEntry.daily_rank / dailyPlayerCount);
                        currentRankPercent = Math.Max(1, 100 * mainPlayerEntry.rank / totalPlayerCount);

                        dailyRankPercent = Math.Min(100, dailyRankPercent);
                        currentRankPercent = Math.Min(100, currentRankPercent);
                    }
                    catch (Exception e) {
                        Debug.Log(e.Message);
                    }
                }

                // Set before the tab switch so the row callbacks start drawing content.
                isDataLoaded = true;

                // auto open rewards tab
                if (!mainPlayerEntry.gotReward && matchedReward >= 0 && matchedReward <= maxEntry - 1)
                {
                    m_iCurrentType = 0;
                }

                // Rebuilds the scroll rows for whichever tab is now current.
                _SwitchScrollMenu();
            });
        }
    }

    /// <summary>
    /// With no stored name, shows the rename dialog. OK with non-blank text saves the name, and any
    /// OK re-checks, so blank input reopens the dialog; cancel leaves the page.
    /// </summary>
    private void CheckPvpName()
    {
        if (MPlayerPrefab.GetString("PvP_Name") == string.Empty)
        {
            _PvpRename(result => {
                if (result)
                {
                    string newName = CUICheckDialog.GetTextFeildString();
                    if (!string.IsNullOrEmpty(newName.Trim()))
                    {
                        MPlayerPrefab.SetString("PvP_Name", newName);
                        MPlayerPrefab.Save();
                        K1DBRequest.IsPvpDataDirty = true;
                    }
                    CheckPvpName();
                }
                else
                {
                    MPlayerPrefab.SetString("NextLoadingPage", "MainPage");
                    CommonData.LoadScene("LoadingPage");
                }
            });
        }

        // show PC equip status after pvp page opened
        K1DBRequest.UpdatePvpPlayer(mainPC);
    }

    /// <summary>
    /// Optional rename from the main entry; cancel or blank text changes nothing, and otherwise the
    /// server is updated and the drawn name changes at once.
    /// </summary>
    private void PvpRename()
    {
        _PvpRename(result => {
            if (result)
            {
                string newName = CUICheckDialog.GetTextFeildString();
                if (!string.IsNullOrEmpty(newName.Trim()))
                {
                    MPlayerPrefab.SetString("PvP_Name", newName);
                    MPlayerPrefab.Save();
                    K1DBRequest.IsPvpDataDirty = true;
                    K1DBRequest.UpdatePvpPlayer(mainPC);
                    if (mainPlayerEntry != null)
                    {
                        mainPlayerEntry.m_sName = newName;
                    }
                }
            }
        });
    }

    /// <summary>
    /// Both rename paths share these dialog texts; the callback gets the dialog's bool result.
    /// </summary>
    private void _PvpRename(System.Action<bool> callback)
    {
        CUICheckDialog.Popup(
            CommonData.UIContent(30002),
            string.Empty,
            CommonData.UIContent(204003),
            CommonData.UIContent(204004),
            true,
            callback
        );
    }

	void OnGUI()
    {
        GUI.depth = 0;
        // Drawing uses fixed layout coordinates scaled by CUICommon.GUIMatrix.
        GUI.matrix = CUICommon.GUIMatrix;
        if (m_Skin)
        {
            GUI.skin = m_Skin;
        }

        // The loading icon stays until FetchData sets isDataLoaded.
        if (!isDataLoaded)
            CUICommon.LoadingIcon(new Vector2(250, 450));

        CUICommon.DrawMask(m_rMaskRect, 1.0f);

        GUI.BeginGroup(m_rActivePlayerRect);
        {
            if (mainPlayerEntry != null)
            {
                // First click shows mainPC on the avatar; a click while mainPC is already shown
                // opens rename. The int[] overload used here does not reset isMainPcSelected.
                if (GUI.Button(m_rPlayerEntryBtnRect, string.Empty, GUIStyle.none))
                {
                    if (isMainPcSelected)
                    {
                        PvpRename();
                    }
                    isMainPcSelected = true;
                    // Clearing the target greys out the challenge button on the ranking tabs.
                    m_sPvpEnemyID = m_sSelectedPlayerID = string.Empty;
                    _ShowCharacter(mainPC.m_iEquipID);
                }
                _DrawPlayerEntry(mainPlayerEntry);
            }
        }
        GUI.EndGroup();

        if (m_iCurrentType == 0)
        {
            // Claiming is blocked while a claim is in flight, before data exists, after claiming,
            // or when matchedReward is outside 0..maxEntry-1.
            if (isGettingReward || mainPlayerEntry == null || mainPlayerEntry.gotReward || matchedReward < 0 || matchedReward >= maxEntry) {
                
                Color store = GUI.color;
                GUI.color = Color.gray;
                GUI.Box(m_rChallengeBtnRect, string.Empty, disabledRewardBtnStyle);
                GUI.color = store;

            } else if (GUI.Button(m_rChallengeBtnRect, string.Empty, "RewardBtn")) {

                // The flag blocks a second claim until the server callback, and the rebuild
                // scrolls the menu back to the matched row.
                isGettingReward = true;
                _SwitchScrollMenu();

                K1DBRequest.ReceivePvpReward(result => {

                    if (result)
                    {
                        // Only the first positive currency is granted, in the order gem, honor,
                        // silver: gem 0, honor 20, silver 500 adds just 20 honor.
                        PvpReward reward = rewardList[matchedReward];
                        string text = string.Empty;

                        if (reward != null)
                        {
                            if (reward.gem > 0)
                            {
                                mainPC.AddDiamond(reward.gem);
                                text = CUIPrompt.GetHTML(4112).Replace("%DIAMOND", reward.gem.ToString());
                            }
                            else if (reward.honor > 0)
                            {
                                mainPC.AddFriendPoint(reward.honor);
                                text = CUIPrompt.GetHTML(4111).Replace("%HONOR", reward.honor.ToString());
                            }
                            else if (reward.silver > 0)
                            {
                                mainPC.AddGameMoney(reward.silver);
                                text = CUIPrompt.GetHTML(4110).Replace("%SILVER", reward.silver.ToString());
                            }

                            // Saves and prompts only when some currency was actually granted.
                            if (text != string.Empty)
                            {
                                mainPC.SaveData();
                                CUIPrompt.Popup(text);
                            }
                        }

                        // Marked as claimed after server success even when the reward slot is
                        // null.
                        mainPlayerEntry.gotReward = true;
                    }
                    // Cleared on both outcomes, so after a failed request the button is enabled
                    // again for a retry.
                    isGettingReward = false;
                });
            }
        }
        else if (!m_mapPlayerList[listIndex].ContainsKey(m_sPvpEnemyID))
        {
            Color store = GUI.color;
            GUI.color = Color.gray;
            GUI.Box(m_rChallengeBtnRect, string.Empty, disabledChallengeBtnStyle);
            GUI.color = store;
        }
        else if (GUI.Button(m_rChallengeBtnRect, string.Empty, "ChallengeBtn"))
        {
            // Free challenges are used first; otherwise 50 is charged through ExpendMoney. Only
            // when one of the two succeeds is the challenge recorded and the fight scene loaded.
            Action<bool> goFighting = result => {

                if (!result) return;
		
		// 10 more try for free at first
                bool result2 = (mainPlayerEntry.remainingFree > 0);

		
		// have to pay after running out of free chances
                if (!result2)
                {
                    // ExpendMoney reports whether the payment succeeded, and the data is saved
                    // only then.
                    if (result2 = mainPC.ExpendMoney(50))
                    {
                        mainPC.SaveData();
                    }
                    else
                    {
                        CUISystemMsg.Popup(100001); // not enough diamonds
                    }
                }

                if (result2)
                {
                    K1DBRequest.UpdatePvpChallenge();
                    MainController.pvp = true;
		    
		    MPlayerPrefab.SetInt("Selected_Level", 10003);

                    MPlayerPrefab.SetString("NextLoadingPage", "ZenFighting");
                    CommonData.LoadScene("LoadingPage");
                }
            };

            // First a confirm dialog; with free challenges left it goes straight to fighting,
            // otherwise a second dialog shows the cost before goFighting runs.
            CUICheckDialog.Popup(
                CommonData.UIContent(30001),
                string.Empty,
                CommonData.UIContent(4101),
                CommonData.UIContent(4102),
                new Action<bool>(result => {

                    if (!result) return;

                    if (mainPlayerEntry.remainingFree > 0)
                    {
                        goFighting(true);
                    }
                    else
                    {
                        string s = CommonData.UIContent(100008);
                        // These literals are display text only; the 50 must stay equal to the
                        // amount in ExpendMoney above.
                        s = s.Replace("%MAXFREE", "10");
                        s = s.Replace("%DIAMOND", "50");

                        CUICheckDialog.Popup(string.Empty, s,
                            CommonData.UIContent(4101),
                            CommonData.UIContent(4102),
                            goFighting
                        );
                    }
                })
            );

            CUICheckDialog.SetButtonPosType(1);
            // Draws five rows starting at the target inside the dialog: the target is labelled #5
            // and the following rows #4 to #1. Past the end of the list the target repeats: target
            // row 8 of 10 gives rows 8, 9, 8, 8, 8.
            CUICheckDialog.onGuiCallback = () =>
            {
                CUICommon.DrawMask(new Rect(12, 0, 665, 250), 0.5f);

                // Found because this dialog only opens when the target is in the current list.
                CPvpEntry entry = GetPvpEntry(m_sPvpEnemyID);

                for (int i = 0; i < 5; i++)
                {
                    CPvpEntry peek = null;
                    if (entry.entryIndex + i < m_mapPlayerList[entry.listIndex].Count)
                    {
                        m_mapPlayerList[entry.listIndex].TryGetValue(m_mapPlayerIdxToID[entry.listIndex][entry.entryIndex + i], out peek);
                    }
                    peek = peek ?? entry;

                    GUI.BeginGroup(new Rect(10, i * 45 + 7, 640, 45));
                    {
                        // The dialog draws with its own skin, so this page's skin is swapped in
                        // per row and then restored.
                        GUISkin originalSkin = GUI.skin;
                        GUI.skin = m_Skin;

                        CUICommon.DrawLabel(new Rect(40, 15, 100, 32), string.Format("#{0}", 5-i), yellowTextStyle);
                        CUICommon.DrawTexture(GetHeadTexture(peek.sHeadTexture), new Vector2(100, 5), 0.2647059f);
                        CUICommon.DrawLabelWithDynamicFont(new Rect(160, 15, 256, 32), peek.m_sName, 20);
                        CUICommon.DrawLabel(new Rect(430, 15, 440, 96), string.Format("Lv. {0}", peek.m_iLevel), greenTextStyle);

                        CUICommon.DrawTexture(pvpKillIcon, new Vector2(525, 15), 0.75f); 
                        CUICommon.DrawLabel(new Rect(560, 15, 300, 40), string.Format("x {0:N0}", peek.killCount));

                        if (i == 0)
                        {
                            CUICommon.DrawTexture(m_tPlayerTargeted, new Vector2(75, 0), 0.65f);
                        }

                        GUI.skin = originalSkin;
                    }
                    GUI.EndGroup();
                }
            };
        }

        Rect titleTextRect = new Rect(m_rActivePlayerRect);
        titleTextRect.y -= 30;
        CUICommon.DrawLabel(titleTextRect, CommonData.UIContent(30001), "Title");

        // The info line sits under the main entry; %FREE becomes the remaining free count, or
        // blank before the entry exists.
        Rect challengeInfoTextRect = new Rect(titleTextRect);
        challengeInfoTextRect.x += 60;
        challengeInfoTextRect.y += 30 + m_rPlayerEntryBtnRect.height;
        string s2 = CommonData.UIContent(100006);
        s2 = s2.Replace("%FREE", mainPlayerEntry != null ? mainPlayerEntry.remainingFree.ToString() : string.Empty);
        CUICommon.DrawLabel(challengeInfoTextRect, s2, yellowTextStyle);
        
        CUICommon.DrawTexture(m_tShadowTexture, m_vShadowTexturePos);
        CUICommon.DrawTexture(m_tForegroundTexture, Vector2.zero);

        // Draw ItemMenu Page Indicator
        int playerMenuPage = m_uiPlayerScrollMenu.m_iRowCount;
        // One indicator segment per row, capped at maxEntry; one row or none gives no segments,
        // leaving only the end caps.
        if (playerMenuPage > maxEntry)
            playerMenuPage = maxEntry;
        if (playerMenuPage <= 1)
            playerMenuPage = 0; // not enough page for scrolling

        Vector2 topIndiactorPos = m_vIndicatorTexturesPos;

        CUICommon.DrawTexture(m_tIndicatorTextures[2], topIndiactorPos);
        for (int i = 0; i < playerMenuPage; i++)
        {
            topIndiactorPos = m_vIndicatorTexturesPos;
            topIndiactorPos.y = topIndiactorPos.y + i * m_tIndicatorTextures[0].height + m_tIndicatorTextures[2].height;
            // Maps the current row to a segment: 10 segments, 10 rows and row 3 give 30 / 10 = 3.
            // The loop only runs when the row count is above 1, so this never divides by zero.
            int presentIndex = (playerMenuPage * m_uiPlayerScrollMenu.iRowIdx) / (m_uiPlayerScrollMenu.m_iRowCount);
            CUICommon.DrawTexture((i == presentIndex) ? m_tIndicatorTextures[1] : m_tIndicatorTextures[0], topIndiactorPos);
        }

        // The bottom cap goes one segment below the last position; with no segments that is one
        // segment below the top cap.
        topIndiactorPos.y = topIndiactorPos.y + m_tIndicatorTextures[0].height;
        CUICommon.DrawTexture(m_tIndicatorTextures[3], topIndiactorPos);
    }

    /// <summary>
    /// Called per tab cell; the texture is chosen by column, and a click at the end of a drag is
    /// ignored.
    /// </summary>
    void OnTypeScrollMenuGUI(int iColIdx, int iRowIdx)
    {
        if (m_Skin != null)
        {
            GUI.skin = m_Skin;
        }

        CUICommon.DrawTexture(iColIdx == m_iCurrentType ? m_tSelectedTypeMenuItems[iColIdx] : m_tTypeMenuItems[iColIdx]);

        if (GUI.Button(m_rTypeBtnRect, string.Empty))
        {
            if (m_uiTypeScrollMenu.bDragged)
                return;

            if (m_iCurrentType != iColIdx)
            {
                m_iCurrentType = iColIdx;

                // Only ranking tabs change listIndex; the rewards tab keeps the last list.
                if (m_iCurrentType > 0) {
                    listIndex = m_iCurrentType - 1;
                }

                _SwitchScrollMenu();
            }
        }
    }

    /// <summary>
    /// Resets the player menu for the current tab: maxEntry reward rows, or up to maxEntry list
    /// rows. It jumps to row 0 with float.MaxValue, then moves with 2000 to the matched reward or
    /// to the target when it is among the shown rows.
    /// </summary>
    void _SwitchScrollMenu()
    {
        if (m_iCurrentType == 0) // Rewards Tab
        {
            m_uiPlayerScrollMenu.m_iRowCount = maxEntry;
            m_uiPlayerScrollMenu.Initialize();
            m_uiPlayerScrollMenu.GotoRow(0, float.MaxValue);

            if (matchedReward >= 0 && matchedReward < maxEntry)
            {
                m_uiPlayerScrollMenu.GotoRow(matchedReward, 2000.0f);
            }
        }
        else
        {
            m_uiPlayerScrollMenu.m_iRowCount = Math.Min(maxEntry, m_mapPlayerList[listIndex].Count);
            m_uiPlayerScrollMenu.Initialize();
            m_uiPlayerScrollMenu.GotoRow(0, float.MaxValue);

            if (m_mapPlayerList[listIndex].ContainsKey(m_sPvpEnemyID))
            {
                if (m_mapPlayerList[listIndex][m_sPvpEnemyID].entryIndex < maxEntry)
                {
                    m_uiPlayerScrollMenu.GotoRow(m_mapPlayerList[listIndex][m_sPvpEnemyID].entryIndex, 2000.0f);
                }
            }
        }
    }

    /// <summary>
    /// Called per row by the player scroll menu; it draws nothing until the data has loaded.
    /// </summary>
    void OnPlayerScrollMenuGUI(int iColIdx, int iRowIdx)
    {
        if (!isDataLoaded) return;

        if (m_Skin != null)
        {
            GUI.skin = m_Skin;
        }

        // The chain graphic links each row to the next, so the last row has none.
        if (iRowIdx < m_uiPlayerScrollMenu.m_iRowCount - 1)
        {
            CUICommon.DrawTexture(m_tChainsTexture, m_vChainsTexturePos);
        }

        if (m_iCurrentType == 0) // Rewards Tab
        {
            CUICommon.DrawTexture(m_tPlayerEntry);

            // Reward icons follow row order and are skipped when the array is shorter than the row
            // index or the slot is empty.
            if (iRowIdx < rewardIcon.Length && rewardIcon[iRowIdx] != null)
            {
                CUICommon.DrawTexture(rewardIcon[iRowIdx], rewardIconPosition, rewardIconScale);
                CUICommon.DrawTexture(rewardIconMask, rewardIconPosition, rewardIconMaskScale);
            }

            PvpReward reward = rewardList[iRowIdx];

            if (reward != null) {

                CUICommon.DrawLabelWithDynamicFont(m_rPlayerNameRect, reward.name, "Name");

                // Shows only the first positive amount; moneyIcon uses the same index as money.
                for (int i = 0; i < reward.money.Length; i++) {
                    if (reward.money[i]>0)
                    {
                        CUICommon.DrawTexture(moneyIcon[i], rewardMoneyPosition);
                        CUICommon.DrawLabel(rewardMoneyRect, " x " + string.Format("{0:N0}", reward.money[i]));
                        break;
                    }
                }
            }

            if (matchedReward == iRowIdx)
            {
                CUICommon.DrawTexture(m_tPlayerSelected, m_vPvpEnemyPos);
            }
        }
        else
        {
            // The row count may exceed the list, so rows without an entry draw nothing.
            if (iRowIdx >= m_mapPlayerIdxToID[listIndex].Count) return;
            
            string sPlayerID = m_mapPlayerIdxToID[listIndex][iRowIdx];
            _DrawPlayerEntry(sPlayerID);

            if (m_sSelectedPlayerID == sPlayerID)
            {
                CUICommon.DrawTexture(m_tPlayerSelected, m_vPvpEnemyPos);
            }

            if (m_sPvpEnemyID == sPlayerID)
            {
                CUICommon.DrawTexture(m_tPlayerTargeted);
            }

            if (GUI.Button(m_rPlayerEntryBtnRect, string.Empty))
            {
                if (m_uiPlayerScrollMenu.bDragged)
                    return;

                m_sSelectedPlayerID = sPlayerID;
                _ShowCharacter(m_sSelectedPlayerID);
                PlaySound.PlayGlobalSound("ui_click_01");

                // Prefs and target stats are written only when the target changes; clicking the
                // current target again skips this.
                if (m_sPvpEnemyID != m_sSelectedPlayerID)
                {
                    m_sPvpEnemyID = m_sSelectedPlayerID;

                    // Saves the clicked row and the four after it into slots 5 down to 1; past the
                    // end the clicked entry is saved instead. Row 7 of 10 gives slots 5, 4, 3 =
                    // rows 7, 8, 9 and slots 2, 1 = row 7.
                    for (int i = 5; i > 0; i--)
                    {
                        if (iRowIdx < m_mapPlayerIdxToID[listIndex].Count
                        && m_mapPlayerList[listIndex].ContainsKey( m_mapPlayerIdxToID[listIndex][iRowIdx] ))
                        {
                            m_mapPlayerList[listIndex][m_mapPlayerIdxToID[listIndex][iRowIdx++]].SaveToPlayerPrefs( i );
                        }
                        else
                        {
                            m_mapPlayerList[listIndex][sPlayerID].SaveToPlayerPrefs( i );
                        }
                    }

                    CPvpEntry enemy = GetPvpEntry(m_sPvpEnemyID);
                    if (enemy != null)
                    {
                        // Stored statically for the fight scene that the challenge button loads.
                        targetOnslaught = enemy.onslaught;
                        targetWave = enemy.wave;
                    }                    
                }
            }
        }
    }

    /// <summary>
    /// Looks in the current list first, then both lists in order 0, 1; returns null when no list
    /// has the ID. The same player can appear in both lists with different indexes.
    /// </summary>
    private CPvpEntry GetPvpEntry(string uid)
    {
        if (m_mapPlayerList[listIndex].ContainsKey( uid ))
        {
            return m_mapPlayerList[listIndex][uid];
        }

        foreach (var dict in m_mapPlayerList)
        {
            if (dict.ContainsKey(uid))
            {
                return dict[uid];
            }
        }

        return null;
    }

    /// <summary>
    /// An unknown ID draws only the empty frame, tinted grey.
    /// </summary>
    private void _DrawPlayerEntry(string sPlayerID)
    {
        CPvpEntry entry = GetPvpEntry(sPlayerID);

        if (entry == null)
        {
            Color store = GUI.color;
            GUI.color = new Color(0.5f, 0.5f, 0.5f, 1);
            CUICommon.DrawTexture(m_tPlayerEntry);
            GUI.color = store;
            return;
        }

        _DrawPlayerEntry(entry);
    }

    /// <summary>
    /// Frame, head and name are always drawn; rank, kill count and level only after the data has
    /// loaded.
    /// </summary>
    private void _DrawPlayerEntry(CPvpEntry entry)
    {
        CUICommon.DrawTexture(m_tPlayerEntry);
    
        CUICommon.DrawTexture(GetHeadTexture(entry.sHeadTexture), m_vPlayerPicturePos, playerPictureScale);
        CUICommon.DrawLabelWithDynamicFont(m_rPlayerNameRect, entry.m_sName, "Name");

        if (!isDataLoaded)
            return;

        // Only entries from list 1 show their rank number; the main entry's int.MaxValue index
        // never matches.
        if (entry.listIndex == 1) // All-time Rank Tab
        {
            CUICommon.DrawLabel(new Rect(m_vPlayerPicturePos.x - 10, m_vPlayerPicturePos.y + 5, 40, 40), entry.rank.ToString());
        }

        CUICommon.DrawTexture(pvpKillIcon, pvpKillIconPosition, 0.75f);

        // On the rewards tab the main entry shows pastKillCount, from the stats row, instead of
        // the current count.
        if (entry == mainPlayerEntry && m_iCurrentType == 0) // Rewards Tab
        {
            CUICommon.DrawLabel(killCountRect, string.Format("x {0:N0}", entry.pastKillCount));
        }
        else
        {
            CUICommon.DrawLabel(killCountRect, string.Format("x {0:N0}", entry.killCount));
        }

        // The main entry shows its rank and percent instead of its level: daily on the rewards
        // tab, all-time on the other tabs.
        if (entry == mainPlayerEntry)
        {
            Rect rank = new Rect(m_rPlayerLevelRect);

            if (m_iCurrentType == 0)
            {
                CUICommon.DrawLabel(rank, string.Format("{0} {1:N0} ({2}%)",
                    CommonData.UIContent(30003), entry.daily_rank, dailyRankPercent),
                    "Level"
                );
            }
            else
            {
                CUICommon.DrawLabel(rank, string.Format("{0} {1:N0} ({2}%)",
                    CommonData.UIContent(30004), entry.rank, currentRankPercent),
                    "Level"
                );
            }
        }
        else
        {
            CUICommon.DrawLabel(m_rPlayerLevelRect, string.Format("Lv.{0}", entry.m_iLevel), "Level");
        }
    }

    /// <summary>
    /// Resets isMainPcSelected, then shows the entry's equipment, or disables both viewers when the
    /// ID is unknown.
    /// </summary>
    void _ShowCharacter(string sPlayerID)
    {
        isMainPcSelected = false;
        CPvpEntry entry = GetPvpEntry(sPlayerID);

        if (entry == null)
        {
            m_pViewer.gameObject.GetComponent<MPlayerViewer>().enabled = false;
            m_pSFXViewer.gameObject.GetComponent<MPlayerViewer>().enabled = false;
            return;
        }

        _ShowCharacter(entry.m_iEquipID);
    }

    void _ShowCharacter(int[] equips)
    {
        // A copy, so changes made through m_PC.m_iEquipID do not write back into the entry's or
        // mainPC's array.
        m_PC.m_iEquipID = (int[])equips.Clone();
        m_PC.CheckEquipID();
        m_PC.ReLoadAvatar();

        m_pViewer.gameObject.GetComponent<MPlayerViewer>().enabled = true;
        m_pSFXViewer.gameObject.GetComponent<MPlayerViewer>().enabled = true;
    }
    
    public static bool m_bTest = false;
}
