/*
 * Runs a Unity shop scene. It builds a player object that persists across scenes, loads that
 * player's saved data, and lets the player equip, preview and buy store entries paid with in-game
 * currencies or platform purchases. Awake lays out the IMGUI rectangles and picks the opening tab.
 * Start connects the player to the viewers, HUD and records, grants any pending one-off diamond
 * rewards, and requests server shop data; the callback for that request overwrites prices and sale
 * state in the shared store table. OnGUI drives the five category tabs and reports changes through
 * SendMessage, while Update times out the purchase-prompt lock and runs periodic asset unloading.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// SendMessage is always called with its default options, which require a receiver, so the object
/// must also carry components that handle ChangedCategory, BoughtItem, _CheckToggleNew and
/// SwitchRoleAction, plus the GUITexture that Start scales.
/// </summary>
public class StorePage : MonoBehaviour
{
    public GUISkin m_Skin;
    /// <summary>
    /// Copied into GUI.depth at the start of every OnGUI call.
    /// </summary>
    public int guiDepth = 0;
    //--------------------------------------------------
    // PlayerHUD
    //--------------------------------------------------
    private MPlayerHUD m_pPlayerHUD;
    //--------------------------------------------------
    // 武器展示台發光特效
    //--------------------------------------------------
    private MPlayerViewer m_pSFXViewer;
    //--------------------------------------------------
    // 頁籤的新品動畫
    //--------------------------------------------------
    public static bool[] toggleBarNew = new bool[5];
    /// <summary>
    /// Holds the ids of store entries found on sale by the last RefreshToggleNewItems pass. Like
    /// toggleBarNew it is static, so it is shared by every instance and keeps its contents across
    /// scene loads until the next refresh clears it.
    /// </summary>
    public static List<int> m_liToggleNewItems = new List<int>();
    /// <summary>
    /// Drawn at half its pixel size near the corner of each tab flagged in toggleBarNew.
    /// </summary>
    public Texture toggleBarNewIcon;
    //--------------------------------------------------
    // 武器更換按鈕
    //--------------------------------------------------
    private Rect ChangeWeaponRect;

    //--------------------------------------------------
    // 更換角色按鈕
    //--------------------------------------------------
    private Rect SwitchRoleRect;

    //--------------------------------------------------
    //	離開
    //--------------------------------------------------
    public Texture ExitTexture;
    private Rect ExitRect;

    //--------------------------------------------------
    //	Store front
    //--------------------------------------------------
    public Texture FrontTexture;
    /// <summary>
    /// Set in Awake to start 512 units left of and 384 units above the base-screen centre, with its
    /// size taken from FrontTexture. OnGUI draws it after the tabs, so it is layered above them.
    /// </summary>
    private Rect FrontRect;

    //--------------------------------------------------
    //	Wait IAP responce
    //--------------------------------------------------
    private bool m_bWaitIAPResponce = false;
    /// <summary>
    /// Counts seconds since _BuyNotEnoughMoney last opened a purchase prompt. Update clears
    /// m_bWaitIAPResponce once this passes 3, so another prompt can only open after that delay.
    /// </summary>
    private float m_fWaitIAPTime = 0.0f;

    //--------------------------------------------------
    // 玩家資料
    //--------------------------------------------------
    public CMainPlayer m_PC;

    //--------------------------------------------------
    //	目前所在頁籤
    //--------------------------------------------------
    public int m_iFocusedCategory = 0;
    /// <summary>
    /// Holds the store id, as text, between StorePageBuyItem and the asynchronous
    /// _PaymentMethodResult callback that starts the purchase. A second purchase made before the
    /// reply arrives overwrites it.
    /// </summary>
    private string _cacheProductID;
    public bool guiLayout = true;

    //-------------------------------------------------------------------	

    private bool[] toggleBarEnable = new bool[5] { true, true, true, true, true };
    /// <summary>
    /// Tab selection state used like radio buttons: OnGUI keeps at most one entry true. Index 0
    /// starts selected unless Awake switches to the bank tab at index 4.
    /// </summary>
    private bool[] toggleBar = new bool[5] { true, false, false, false, false };
    /// <summary>
    /// Filled in Awake. The indices match toggleBar and the tab order weapon, armor, horse, item,
    /// bank used by the GUI styles in OnGUI.
    /// </summary>
    private Rect[] toggleBarRect = new Rect[5];

    //--------------------------------------------------
    //	垃圾回收
    //--------------------------------------------------
    float gcTime = 60.0f;

    /// <summary>
    /// Awake marked the player object DontDestroyOnLoad, so it is uploaded and destroyed here;
    /// otherwise it would outlive the shop scene. Clearing the texture and component references
    /// drops this page's hold on them.
    /// </summary>
    void OnDestroy()
    {
        if (m_PC != null)
        {
            K1DBRequest.UpdatePlayerData(m_PC);
            Destroy(m_PC.gameObject);
            m_PC = null;
        }
        m_Skin = null;
        m_pPlayerHUD = null;
        m_pSFXViewer = null;
        ExitTexture = null;
        FrontTexture = null;
    }

    private void Awake()
    {
        while (!CommonData.ReadyToUse)
        {
        }

        // Called before the first MPlayerPrefab read in this class.
        MPlayerPrefab.CheckInit();

        // The player component lives on its own root object that is kept across scene loads.
        // OnDestroy is the only place in this class that destroys it.
        GameObject go = new GameObject("MainPlayer");
        m_PC = go.AddComponent<CMainPlayer>() as CMainPlayer;
        Object.DontDestroyOnLoad(go);

        // The requested tab is read once and the key is reset to 0. A later visit that does not
        // set ShopType again therefore opens on the tab that 0 maps to, instead of repeating this
        // request.
        m_iFocusedCategory = MPlayerPrefab.GetInt("ShopType", (int)eSHOPTYPE.TYPE_WEAPON);
        MPlayerPrefab.SetInt("ShopType", 0);
        // Only a bank request realigns toggleBar here. For any other in-range value toggleBar
        // keeps tab 0 selected; the first OnGUI pass then recomputes m_iFocusedCategory from the
        // toggles and sends ChangedCategory if the two differ.
        if (m_iFocusedCategory == (int)eSHOPTYPE.TYPE_BANK)
        {
            toggleBar[0] = false;
            toggleBar[1] = false;
            toggleBar[2] = false;
            toggleBar[3] = false;
            toggleBar[4] = true;
        }
        else if (m_iFocusedCategory > (int)eSHOPTYPE.TYPE_BANK)
        {
            // Any request above the bank value falls back to the weapon tab.
            m_iFocusedCategory = (int)eSHOPTYPE.TYPE_WEAPON;
        }

        // Coordinates are in the base resolution that CUICommon.GUIMatrix scales in OnGUI,
        // measured from the centre of that base screen.
        Vector2 scrSize = new Vector2(CUICommon.BaseX / 2.0f, CUICommon.BaseY / 2.0f);

        FrontRect.x = scrSize.x - 512;
        FrontRect.y = scrSize.y - 384;
        FrontRect.width = FrontTexture.width;
        FrontRect.height = FrontTexture.height;

        for (int i = 0; i != toggleBarRect.Length; ++i)
        {
            // Tabs are placed 75 units apart but are 84 wide, so neighbours overlap by 9. With a
            // base width of 1024, scrSize.x is 512, tab 0 starts at x 46 and tab 4 at x 346.
            toggleBarRect[i].x = scrSize.x - 466 + i * 75;
            toggleBarRect[i].y = scrSize.y - 266;
            toggleBarRect[i].width = 84;
            toggleBarRect[i].height = 86;
        }

        ChangeWeaponRect.x = scrSize.x + 34;
        ChangeWeaponRect.y = scrSize.y + 183 + 12;
        ChangeWeaponRect.width = 94;
        ChangeWeaponRect.height = 94;

        // Shares x and size with ChangeWeaponRect but sits 366 units higher, because its y uses
        // −183+12 where the other uses +183+12.
        SwitchRoleRect.x = scrSize.x + 34;
        SwitchRoleRect.y = scrSize.y - 183 + 12;
        SwitchRoleRect.width = 94;
        SwitchRoleRect.height = 94;

        // 離開
        ExitRect.x = scrSize.x + 400;
        ExitRect.y = scrSize.y - 70;
        ExitRect.width = ExitTexture.width;
        ExitRect.height = ExitTexture.height;

        // For this operator the ten store ids 30000 through 30009 are disabled; the loop end is
        // exclusive, and ids missing from the table are skipped. Start later runs
        // _CheckRewardSotreItem, which can set 30002 or 30003 back to 1 depending on language.
        if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_KR)
        {
            for (int i = 30000; i != 30010; ++i)
            {
                if (CommonData.m_pStoreTable.m_mapEntry.ContainsKey(i))
                {
                    CommonData.m_pStoreTable.m_mapEntry[i].m_iEnable = 0;
                }
            }
        }
    }

    void Start()
    {
        CUICommon.Scale(GetComponent<GUITexture>());

        // Player data must load before the equipped weapon is read for the effect viewer further
        // down, and before any reward is granted and saved.
        m_PC.LoadData();
        m_PC.CheckEquipedExist();
        m_PC.SwitchKnightMode(false);

        // Registers this page with the AppStore object when the scene has one. Nothing is reported
        // if it is absent.
        GameObject obj = GameObject.Find("AppStore");
        if (obj)
        {
            IAppStore store = obj.GetComponent<IAppStore>();
            store.SetStorePage(this);
        }

        if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_KR)
        {
            TStoreIAP.Instance.InitActivity();
        }

        //	設定目前狀態
        SendMessage("ChangedCategory", (int)MouseItem.SHOPMODE.ITEMPART_NONE);

        // The viewer camera is looked up under two names, and the first one found receives the
        // player. If neither exists, the model has no viewer.
        GameObject pc_viewer = GameObject.Find("PCViewerCamera");
        if (pc_viewer)
        {
            MPlayerViewer viewer = pc_viewer.GetComponent<MPlayerViewer>() as MPlayerViewer;
            viewer.SetPlayer(m_PC);
        }
        else
        {
            pc_viewer = GameObject.Find("PCViewerCamera_nonpro");
            if (pc_viewer)
            {
                MPlayerViewer viewer = pc_viewer.GetComponent<MPlayerViewer>() as MPlayerViewer;
                viewer.SetPlayer(m_PC);
            }
        }

        // The showcase effect follows the equipped weapon's m_sShopSFX. The same lookup is
        // repeated after every equip, preview and purchase.
        GameObject sfx_viewer = GameObject.Find("PCSFXViewerCamera");
        if (sfx_viewer)
        {
            m_pSFXViewer = sfx_viewer.GetComponent<MPlayerViewer>() as MPlayerViewer;
            m_pSFXViewer.SetSFXMaterial(CommonData.m_pItemTable.m_mapEntry[m_PC.GetEquipCurrentWeapon()].m_sShopSFX);
        }

        // When FightingRecord is present, it supplies the scene the HUD returns to.
        GameObject fight_record_obj = GameObject.Find("FightingRecord");
        FightingRecord fight_record = null;
        if (fight_record_obj)
        {
            fight_record = fight_record_obj.GetComponent<FightingRecord>() as FightingRecord;
        }

        GameObject player_hud_obj = GameObject.Find("PlayerHUD");
        if (player_hud_obj != null)
        {
            m_pPlayerHUD = player_hud_obj.GetComponent<MPlayerHUD>() as MPlayerHUD;
            m_pPlayerHUD.SetPlayer(m_PC);
            if (fight_record)
            {
                m_pPlayerHUD.BackScene = fight_record.sScene_Page;
            }
        }
        else
        {
            Debug.Log("StorePage: Have not PlayerHUD!!");
        }

        // PlayerRecord persists across scenes. It is created on the first visit or restarted if it
        // already exists; either way the bag contents are logged before the object is kept with
        // DontDestroyOnLoad.
        GameObject record_obj = GameObject.Find("PlayerRecord");
        if (!record_obj)
        {
            record_obj = new GameObject("PlayerRecord");
            record_obj.AddComponent<MPlayerRecord>();
            record_obj.GetComponent<MPlayerRecord>().ExpendLogAddBag(m_PC);
        }
        else
        {
            record_obj.GetComponent<MPlayerRecord>().Restart();
            record_obj.GetComponent<MPlayerRecord>().ExpendLogAddBag(m_PC);
        }
        DontDestroyOnLoad(record_obj);

        //	Download store data
        MNetDelegate.DownloadShopData("_OnLoadedShopData");

        // Pending rewards are granted first, so the store-entry visibility set next already
        // reflects any reward just claimed.
        _CheckReward();
        _CheckRewardSotreItem();

        _CheckNewIcon();

        // 開頭廣告
        CUIPrompt.Popup((int)CUIPrompt.AD_TYPE.AD_STORE_FRONT);

        // Achievement
        GameObject achievement = GameObject.Find("AchievementPushToast");
        if (achievement != null)
        {
            AchievementPushToast ps = achievement.GetComponent<AchievementPushToast>() as AchievementPushToast;
            if (ps != null)
            {
                ps.SetPlayer(m_PC);
            }
        }

        if (CommonData.UseMADS)
        {
            MPlayerPrefab.SetString("FromPage", "ShopPage");
        }

        // Restores the saved role mode, which also enables the tabs and sends SwitchRoleAction.
        SwitchRole(MPlayerPrefab.GetInt("RoleMode", 0));

        // Marks on-sale tabs from the local table now. _OnLoadedShopData refreshes the markers
        // again once server prices arrive.
        RefreshToggleNewItems();
    }

    /// <summary>
    /// Hides reward entries in the shared store table once their claimed key exists, and chooses
    /// which of the two social entries, 30002 and 30003, is shown.
    /// </summary>
    private void _CheckRewardSotreItem()
    {
        // GotRateReward
        if (MPlayerPrefab.HasKey("GotRateReward"))
        {
            _SetEnableStoreTableItem(30000, 0);
        }

        // GotUpdateVersionReward
        if (MPlayerPrefab.HasKeyUnique("GotUpdateVersionReward_" + ServerInterface.VersionForReward()))
        {
            _SetEnableStoreTableItem(30001, 0);
        }

        // GotSocialReward
        if (MPlayerPrefab.HasKey("GotSocialReward"))
        {
            // The social branches form one chain checked in order. A claimed reward hides both
            // entries; otherwise operator WO hides both, language TW shows only 30002, CN shows
            // only 30003, and operator EU shows only 30002. When none match, both keep their
            // current flags.
            _SetEnableStoreTableItem(30002, 0);
            _SetEnableStoreTableItem(30003, 0);
        }
        else if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_WO)
        {
            _SetEnableStoreTableItem(30002, 0);
            _SetEnableStoreTableItem(30003, 0);
        }
        else if (MutiLanguage.GetCurLanguage() == "TW")
        {
            _SetEnableStoreTableItem(30002, 1);
            _SetEnableStoreTableItem(30003, 0);
        }
        else if (MutiLanguage.GetCurLanguage() == "CN")
        {
            _SetEnableStoreTableItem(30002, 0);
            _SetEnableStoreTableItem(30003, 1);
        }
        else if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_EU)
        {
            _SetEnableStoreTableItem(30002, 1);
            _SetEnableStoreTableItem(30003, 0);
        }

        // When serial numbers are off, entry 30005 is hidden here; _OnLoadedShopData may enable it
        // again from the server's second result.
        if (!CommonData.UseSerialNumber)
        {
            _SetEnableStoreTableItem(30005, 0);
        }

        if (MPlayerPrefab.HasKey("GotQualeZaReward"))
        {
            _SetEnableStoreTableItem(30006, 0);
        }

        if (MPlayerPrefab.HasKey("GotGROnlineReward"))
        {
            _SetEnableStoreTableItem(30007, 0);
        }

        if (MPlayerPrefab.HasKeyUnique("GotSaveReward_1"))
        {
            _SetEnableStoreTableItem(30008, 0);
        }

        if (MPlayerPrefab.HasKey("GotTheAppsGamesFansReward"))
        {
            _SetEnableStoreTableItem(30009, 0);
        }

        // Re-sends the same ChangedCategory message as Start, so its handler sees the updated
        // enable flags.
        SendMessage("ChangedCategory", (int)MouseItem.SHOPMODE.ITEMPART_NONE);
    }

    /// <summary>
    /// Unknown ids are ignored, so callers may pass ids that a given table lacks. The entry is a
    /// reference held in the shared table, so the flag holds for every later reader until the next
    /// server update changes it.
    /// </summary>
    private void _SetEnableStoreTableItem(int store_id, int enable)
    {
        if (CommonData.m_pStoreTable.m_mapEntry.ContainsKey(store_id))
        {
            StoreTableEntry entry = CommonData.m_pStoreTable.m_mapEntry[store_id];
            entry.m_iEnable = enable;
        }
    }

    //--------------------------------------------------
    /// 檢查獎勵
    void _CheckReward()
    {
        // Each one-off reward uses two keys: a pending key that an action method sets to 1, and a
        // claimed key. When pending is 1 and claimed is absent, diamonds are added, the claimed
        // key is written, pending is reset to 0, a prompt is shown and data is saved. Calling this
        // method again therefore grants nothing.
        if (!MPlayerPrefab.HasKey("GotRateReward"))
        {
            if (MPlayerPrefab.GetIntUnique("RateReward") == 1)
            {
                string msg = CUIPrompt.GetHTML((int)CUIPrompt.AD_TYPE.AD_OBTAIN_RATEMYGAME).Replace(
                    CUIPrompt.OBTAIN_KEY.DIAMOND, (10).ToString());//"評分完成，獲得鑽石%DIAMOND";

                m_PC.AddDiamond(10);
                MPlayerPrefab.SetInt("GotRateReward", 1);
                MPlayerPrefab.SetIntUnique("RateReward", 0);
                CUIPrompt.Popup(msg);

                m_PC.SaveData();
            }
        }

        string version = ServerInterface.VersionForReward();
        // This reward's keys carry the reward version suffix, so each new version value can be
        // claimed once. Its claimed key uses the Unique setter and checker, unlike the rate reward
        // above; each check must use the same variant as its setter.
        if (!MPlayerPrefab.HasKeyUnique("GotUpdateVersionReward_" + version))
        {
            // PlayerPrefs.GetIntUnique() 相當於 PlayerPrefs.GetInt() //只是2個獎勵各取各的，避免相互覆蓋
            // 同時有2個 跟過來版本的獎勵
            // 2013/12/13 
            // GotUpdateVersionReward 改成 GotUpdateVersionReward_ + VersionForReward()
            if (MPlayerPrefab.GetIntUnique("UpdateVersionReward_" + version) == 1)
            {
                string msg = CUIPrompt.GetHTML((int)CUIPrompt.AD_TYPE.AD_OBTAIN_UPDATEVERSION).Replace(
                    CUIPrompt.OBTAIN_KEY.DIAMOND, (3).ToString());

                m_PC.AddDiamond(3);
                MPlayerPrefab.SetIntUnique("GotUpdateVersionReward_" + version, 1);
                MPlayerPrefab.SetIntUnique("UpdateVersionReward_" + version, 0);
                CUIPrompt.Popup(msg);

                m_PC.SaveData();
            }
        }

        if (!MPlayerPrefab.HasKey("GotSocialReward"))
        {
            if (MPlayerPrefab.GetIntUnique("SocialReward") == 1)
            {
                string msg = CUIPrompt.GetHTML((int)CUIPrompt.AD_TYPE.AD_OBTAIN_FOLLOWME).Replace(
                    CUIPrompt.OBTAIN_KEY.DIAMOND, (10).ToString());//"開啟FB粉絲頁獲得鑽石%DIAMOND";

                m_PC.AddDiamond(10);
                MPlayerPrefab.SetInt("GotSocialReward", 1);
                MPlayerPrefab.SetIntUnique("SocialReward", 0);
                CUIPrompt.Popup(msg);

                m_PC.SaveData();
            }
        }

        if (!MPlayerPrefab.HasKey("GotQualeZaReward"))
        {
            if (MPlayerPrefab.GetIntUnique("QualeZaReward") == 1)
            {
                string msg = CUIPrompt.GetHTML((int)CUIPrompt.AD_TYPE.AD_OBTAIN_FOLLOWME).Replace(
                    CUIPrompt.OBTAIN_KEY.DIAMOND, (5).ToString());//"開啟FB粉絲頁獲得鑽石%DIAMOND";

                m_PC.AddDiamond(5);
                MPlayerPrefab.SetInt("GotQualeZaReward", 1);
                MPlayerPrefab.SetIntUnique("QualeZaReward", 0);
                CUIPrompt.Popup(msg);

                m_PC.SaveData();
            }
        }

        if (!MPlayerPrefab.HasKey("GotGROnlineReward"))
        {
            if (MPlayerPrefab.GetIntUnique("GROnlineReward") == 1)
            {
                string msg = CUIPrompt.GetHTML((int)CUIPrompt.AD_TYPE.AD_OBTAIN_FOLLOWME).Replace(
                    CUIPrompt.OBTAIN_KEY.DIAMOND, (5).ToString());//"開啟FB粉絲頁獲得鑽石%DIAMOND";

                m_PC.AddDiamond(5);
                MPlayerPrefab.SetInt("GotGROnlineReward", 1);
                MPlayerPrefab.SetIntUnique("GROnlineReward", 0);
                CUIPrompt.Popup(msg);

                m_PC.SaveData();
            }
        }

        // 新增的 SaveReward
        if (!MPlayerPrefab.HasKeyUnique("GotSaveReward_1"))
        {
            if (MPlayerPrefab.GetIntUnique("SaveReward_1") == 1)
            {
                string msg = CUIPrompt.GetHTML((int)CUIPrompt.AD_TYPE.AD_OBTAIN_BACKUP).Replace(
                    CUIPrompt.OBTAIN_KEY.DIAMOND, (5).ToString());//"成功備份獲得鑽石%DIAMOND";

                m_PC.AddDiamond(5);
                MPlayerPrefab.SetIntUnique("GotSaveReward_1", 1);
                MPlayerPrefab.SetIntUnique("SaveReward_1", 0);
                CUIPrompt.Popup(msg);

                m_PC.SaveData();
            }
        }

        // "GotTheAppsGamesFansReward"
        if (!MPlayerPrefab.HasKey("GotTheAppsGamesFansReward"))
        {
            if (MPlayerPrefab.GetIntUnique("TheAppsGamesFansReward") == 1)
            {
                string msg = CUIPrompt.GetHTML((int)CUIPrompt.AD_TYPE.AD_OBTAIN_FOLLOWME).Replace(
                    CUIPrompt.OBTAIN_KEY.DIAMOND, (30).ToString());//"開啟FB粉絲頁獲得鑽石%DIAMOND";

                m_PC.AddDiamond(30);
                MPlayerPrefab.SetInt("GotTheAppsGamesFansReward", 1);
                MPlayerPrefab.SetIntUnique("TheAppsGamesFansReward", 0);
                CUIPrompt.Popup(msg);

                m_PC.SaveData();
            }
        }


        // Level-clear gifts: each ten-level milestone of every chapter up to the saved one pays 3
        // diamonds (5 for level 60) times gemsRewardRate, once per milestone key. A milestone
        // counts when its chapter is behind the current one, when the current level is past it, or
        // when the current chapter's level is 60.
        int cur_chapter = MPlayerPrefab.GetInt("Level_1_Onslaught", 1);
        int cur_level = MPlayerPrefab.GetInt("Level_1_Wave", 1);
        int total_gift = 0;
        // Worked example with chapter 2, level 30 and a rate of 1. Chapter 1 gives five milestones
        // at 3 plus level 60 at 5, 20 in all. Chapter 2 gives levels 10 and 20 at 3 each, for a
        // total of 26. Level 30 itself waits until the saved level exceeds 30.
        for (int chapter = 1; chapter <= cur_chapter; ++chapter)
        {
            for (int level = 10; level <= 60; level += 10)
            {
                if (cur_chapter > chapter || (cur_chapter == chapter && cur_level > level) || (cur_chapter == chapter && cur_level == 60))
                {
                    if (!MPlayerPrefab.HasKey("GotClearReward_1_" + chapter + "_" + level))
                    {
                        if (level == 60)
                        {
                            total_gift += 5 * CommonData.gemsRewardRate;
                        }
                        else
                        {
                            total_gift += 3 * CommonData.gemsRewardRate;
                        }
                        // Each key is written inside the loop, but the diamonds are added once
                        // after it, so every milestone found in this pass is paid together under
                        // one prompt.
                        MPlayerPrefab.SetInt("GotClearReward_1_" + chapter + "_" + level, 1);
                    }
                }
            }
        }

        if (total_gift > 0)
        {
            string msg = CUIPrompt.GetHTML((int)CUIPrompt.AD_TYPE.AD_OBTAIN_LEVELGIFT).Replace(
                CUIPrompt.OBTAIN_KEY.DIAMOND, total_gift.ToString());//"過關獎勵獲得鑽石%DIAMOND";

            m_PC.AddDiamond(total_gift);
            CUIPrompt.Popup(msg);

            m_PC.SaveData();
        }
    }

    //--------------------------------------------------
    /// 取得商店表（包含特價資料）
    void _OnLoadedShopData(DBResultSet rs)
    {
        // Server rows overwrite entries in the shared store table by id. Column 0 is the id, 1 the
        // money type, 2 the count or cost, 3 the state and 4 the enable flag. Ids missing from the
        // local table are skipped.
        Debug.Log("_OnLoadedShopData(), row = " + rs.RowCount() + " col = " + rs.ColumnCount());
        while (rs.FetchRow())
        {
            int store_id = rs.GetFieldInt(0);
            if (CommonData.m_pStoreTable.m_mapEntry.ContainsKey(store_id))
            {
                Debug.Log("Update Store ID = " + store_id);
                StoreTableEntry entry = CommonData.m_pStoreTable.m_mapEntry[store_id];
                // Type 5 entries take only a count from the server, and only when it lies between
                // the original amount and 1.5 times it. With an original of 100, any value from
                // 100 to 150 is applied, while 160 drops the whole row, state and enable included.
                if (entry.m_iType == 5)
                {
                    int count = rs.GetFieldInt(2);
                    if (count >= entry.m_iOriginalNums && count <= entry.m_iOriginalNums * 1.5f)
                    {
                        entry.m_iNums = count;
                        entry.m_iState = rs.GetFieldInt(3);
                        entry.m_iEnable = rs.GetFieldInt(4);
                    }
                }
                else
                {
                    entry.m_iMoneyType = rs.GetFieldInt(1);
                    // The cost column is read as an int and stored in the float cost.
                    entry.m_fCost = rs.GetFieldInt(2);
                    entry.m_iState = rs.GetFieldInt(3);
                    entry.m_iEnable = rs.GetFieldInt(4);
                }
            }
        }
        // Refreshing after all rows are applied lets the sale markers compare the new values with
        // the originals.
        RefreshToggleNewItems();

        // When serial numbers are off, a second result set may carry a single flag that decides
        // whether entry 30005 is shown.
        if (!CommonData.UseSerialNumber)
        {
            if (rs.HasMoreResult())
            {
                if (rs.FetchRow())
                {
                    int enable_sn = rs.GetFieldInt(0);
                    _SetEnableStoreTableItem(30005, enable_sn == 0 ? 0 : 1);
                }
            }
        }
    }

    //--------------------------------------------------
    /// 檢查商店的 NEW ICON
    private void _CheckNewIcon()
    {
    }

    //------------------------------------------------
    /// 檢查新達成成就
    void _CheckNewCompletedAchievement()
    {
        // Starts one dialog coroutine per newly completed achievement, then empties the list so
        // the same achievements are not queued again.
        for (int i = 0; i != m_PC.m_AchievementCheck.m_NewCompletedAchieventment.Count; ++i)
        {
            int achievement_key = m_PC.m_AchievementCheck.m_NewCompletedAchieventment[i].m_iKey;
            AchievementTableEntry entry = CommonData.m_pAchievementTable.m_mapEntry[achievement_key];
            StartCoroutine(_PopFacebookAchievementDialog(entry.m_strIconName, entry.m_strAchievementName));
        }
        m_PC.m_AchievementCheck.m_NewCompletedAchieventment.Clear();
    }

    IEnumerator _PopFacebookAchievementDialog(string icon, string achievement_name)
    {
        // Polls once a second until no achievement dialog is showing, then opens one whose
        // callback is _OnClickFacebookAchievementDialog.
        while (true)
        {
            if (!CUICheckDialogFacebookAchievement.IsPoping())
            {
                break;
            }
            yield return new WaitForSeconds(1.0f);
        }

        CUICheckDialogFacebookAchievement.Popup("AchievementIcon/" + icon, achievement_name,
        CommonData.UIContent(207002)/*背景圖*/, CommonData.UIContent(207003)/*下次再說*/, CommonData.UIContent(207004)/*馬上分享*/,
        _OnClickFacebookAchievementDialog);
    }

    void _OnClickFacebookAchievementDialog(bool result)
    {
        if (result)
        {
            // Only the share choice posts. The title shown in the dialog replaces %ACHIEVEMENT in
            // the message text.
            string send_text = CommonData.UIContent(207001).Replace("%ACHIEVEMENT", CUICheckDialogFacebookAchievement.GetTitleText());//"我在#不知死活#獲得成就「%ACHIEVEMENT」。"
            ServerInterface.FacebookPostAchievementToWall(send_text);
        }
    }

    /// <summary>
    /// Equips a table item for real: unlike StorePagePreview, it saves the player and marks player
    /// and PvP data dirty for the next sync. Unknown item ids do nothing.
    /// </summary>
    public void StorePageEquip(int item_id)
    {
        if (CommonData.m_pItemTable.m_mapEntry.ContainsKey(item_id))
        {
            m_PC.EquipItem(CommonData.m_pItemTable.m_mapEntry[item_id]);
            m_PC.SaveData();

            if (m_pSFXViewer)
            {
                m_pSFXViewer.SetSFXMaterial(CommonData.m_pItemTable.m_mapEntry[m_PC.GetEquipCurrentWeapon()].m_sShopSFX);
            }

            SuperCharAnimationOnlyHorse spca = m_PC.KnightModel.GetComponent<SuperCharAnimationOnlyHorse>();
            if (spca)
            {
                spca.PlayMySound("ui_shop_eq");
            }

            // Brings the next asset unload and collection forward to about one second from now;
            // see Update.
            gcTime = 1.0f;

            K1DBRequest.IsPlayerDataDirty = K1DBRequest.IsPvpDataDirty = true;
        }
    }

    /// <summary>
    /// Shows the item on the model without saving the player or marking data dirty. Unknown ids do
    /// nothing.
    /// </summary>
    public void StorePagePreview(int item_id)
    {
        if (CommonData.m_pItemTable.m_mapEntry.ContainsKey(item_id))
        {
            m_PC.PreviewItem(CommonData.m_pItemTable.m_mapEntry[item_id]);

            if (m_pSFXViewer)
            {
                m_pSFXViewer.SetSFXMaterial(CommonData.m_pItemTable.m_mapEntry[m_PC.GetEquipCurrentWeapon()].m_sShopSFX);
            }
            gcTime = 1.0f;
        }
    }

    /// <summary>
    /// Buys a store entry. It checks the level, then charges the currency named by m_iMoneyType (1
    /// Silver, 2 Gold, 3 Money, 4 FriendPoint). Type 5 hands off to a platform purchase whose grant
    /// arrives later in BuyMoneyItemSuccess. Only a successful in-game charge sets
    /// transaction_result and runs the grant below.
    /// </summary>
    public void StorePageBuyItem(int store_item_id)
    {
        if (!CommonData.m_pStoreTable.m_mapEntry.ContainsKey(store_item_id))
        {
            return;
        }

        StoreTableEntry store_item = CommonData.m_pStoreTable.m_mapEntry[store_item_id];
        // A locked entry fails with a message and a sound before any currency is checked.
        if (m_PC.LV < store_item.m_iLvLimit)
        {
            CUISystemMsg.Popup(100002/*"色老師不讓你買違禁品！(未解鎖)"*/);

            SuperCharAnimationOnlyHorse spca = m_PC.KnightModel.GetComponent<SuperCharAnimationOnlyHorse>();
            if (spca)
            {
                spca.PlayMySound("ui_shop_fail");
            }
            return;
        }

        if (!CommonData.m_pItemTable.m_mapEntry.ContainsKey(store_item.m_iItemID))
        {
            return;
        }
        
        bool transaction_result = false;
        ItemTableEntry item = CommonData.m_pItemTable.m_mapEntry[store_item.m_iItemID];
        if (store_item.m_iMoneyType == 1)
        {
            if (m_PC.Silver >= store_item.m_fCost)
            {
                m_PC.ExpendSilver((int)store_item.m_fCost);
                transaction_result = true;
            }
            else
            {
                // The shortfall is passed on to pick a top-up package: for a cost of 500 with 320
                // Silver, 180 is used.
                _BuyNotEnoughMoney(store_item.m_fCost - m_PC.Silver, store_item.m_iMoneyType);
            }
        }
        else if (store_item.m_iMoneyType == 2)
        {
            if (m_PC.Gold >= store_item.m_fCost)
            {
                m_PC.ExpendGold((int)store_item.m_fCost);
                transaction_result = true;
            }
            else
            {
                _BuyNotEnoughMoney(store_item.m_fCost - m_PC.Gold, store_item.m_iMoneyType);
            }
        }
        else if (store_item.m_iMoneyType == 3)
        {
            if (m_PC.Money >= store_item.m_fCost)
            {
                m_PC.ExpendMoney((int)store_item.m_fCost);
                transaction_result = true;
            }
            else
            {
                _BuyNotEnoughMoney(store_item.m_fCost - m_PC.Money, store_item.m_iMoneyType);
            }
        }
        else if (store_item.m_iMoneyType == 4)
        {
            if (m_PC.FriendPoint >= store_item.m_fCost)
            {
                m_PC.ExpendFrinedPoint((int)store_item.m_fCost);
                transaction_result = true;
            }
            else
            {
                _BuyNotEnoughMoney(store_item.m_fCost - m_PC.FriendPoint, store_item.m_iMoneyType);
            }
        }
        else if (store_item.m_iMoneyType == 5)
        {
            // Type 5 never sets transaction_result here. For operator IS the payment route is
            // first requested from the server and the id is cached for the callback; for other
            // operators the route is fixed by operator and the purchase starts at once.
            if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_IS)
            {
                _cacheProductID = store_item.m_iID.ToString();
                K1DBRequest.CheckPaymentMethod(_PaymentMethodResult);
            }
            else
            {
                if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_TW_CHT)
                {
                    AndroidStoreManager.SetPaymentMethod(CommonData.EPayment.CHT);
                }
                else if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_MM)
                {
                    AndroidStoreManager.SetPaymentMethod(CommonData.EPayment.CMGC);
                }
                else if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_XiaoMI)
                {
                    AndroidStoreManager.SetPaymentMethod(CommonData.EPayment.XiaoMI);
                }
                else
                {
                    AndroidStoreManager.SetPaymentMethod(CommonData.EPayment.GOOGLEPLAY);
                }
                AndroidStoreManager.CallPurchase(store_item.m_iID.ToString());
            }
        }

        if (transaction_result)
        {
            // Items of type 4 are bought as a currency amount through BuyMoneyAndCheckAchievement,
            // with an optional random bonus; other items are added with the entry's count.
            if (item.m_iType == 4)
            {
                int new_count = store_item.m_iNums;
                if (CommonData.Use_WO_Func)
                {
                    int randMax = 200;
                    int randMin = 130;
                    if (CommonData.m_pMiscTable.m_mapEntry.ContainsKey(10016))
                    {
                        randMax = CommonData.m_pMiscTable.m_mapEntry[10016].m_Params[1];
                        randMin = CommonData.m_pMiscTable.m_mapEntry[10016].m_Params[2];
                    }
                    // The two table params are shifted into upper bounds for Random.Range. The int
                    // overload excludes its upper bound, so a param of 20000 gives rand from 1 to
                    // 10000.
                    randMax = (randMax - 10000) + 1;
                    randMin = (randMin - 10000) + 1;

                    // percent takes a value from 0 to 9: values 0–1 draw from the first range, 2–7
                    // from the second, and 8–9 leave rand at 0, so the count stays unchanged.
                    if (store_item.m_iState == 11)	// 2018: 特惠
                    {
                        int percent = Random.Range(0, 10);
                        int rand = 0;
                        if (percent < 2)	// 20% --> 200%
                        {
                            rand = Random.Range(1, randMax);
                        }
                        else if (percent < 8)	// 60% --> 130%
                        {
                            rand = Random.Range(1, randMin);
                        }

                        // The multiplier is 1 plus rand in ten-thousandths, rounded up. For 100
                        // units, rand 5000 gives 150 and rand 1 gives ceil(100.01) = 101.
                        new_count = Mathf.CeilToInt((store_item.m_iNums) * (1.0f + (rand * 0.0001f)));
                    }
                }

                m_PC.BuyMoneyAndCheckAchievement(item.m_iID, new_count);

                // Only part ids 1, 3 and 4 produce a message, for silver, diamonds and honor
                // respectively; any other part shows none.
                string syscontent = string.Empty;
                if (item.m_iPartID == 1)
                {
                    syscontent = CommonData.UIContent(10002).Replace("%SILVER", new_count.ToString());
                }
                else if (item.m_iPartID == 3)
                {
                    syscontent = CommonData.UIContent(10004).Replace("%DIAMOND", new_count.ToString());
                }
                else if (item.m_iPartID == 4)
                {
                    syscontent = CommonData.UIContent(10003).Replace("%HONOR", new_count.ToString());
                }

                if (syscontent != string.Empty)
                {
                    CUISystemMsg.Popup(syscontent);
                }
            }
            else
            {
                m_PC.AddItemAndCheckAchievement(item.m_iID, store_item.m_iNums);
            }
            // The bought item is equipped at once, then both the player data and the prefs are
            // saved.
            m_PC.EquipItem(item);
            m_PC.SaveData();

            MPlayerPrefab.Save(); // 儲存廣告狀態

            if (m_pSFXViewer)
            {
                m_pSFXViewer.SetSFXMaterial(CommonData.m_pItemTable.m_mapEntry[m_PC.GetEquipCurrentWeapon()].m_sShopSFX);
            }

            SuperCharAnimationOnlyHorse spca = m_PC.KnightModel.GetComponent<SuperCharAnimationOnlyHorse>();
            if (spca)
            {
                spca.PlayMySound("ui_shop_money");
            }

            gcTime = 1.0f;

            // BoughtItem goes to the other components on this object with the store id, then the
            // spend is recorded.
            SendMessage("BoughtItem", store_item_id);

            // expend
            _ExpendRecord(store_item);

            K1DBRequest.IsPlayerDataDirty = K1DBRequest.IsPvpDataDirty = true;
        }
    }

    /// <summary>
    /// Offers the smallest platform-purchase bank package (money type 5) whose item part id equals
    /// the missing money type and whose amount covers the shortfall. With a shortfall of 250 and
    /// packages of 100, 300 and 600, the 300 package is chosen; on a tie the first one found is
    /// kept.
    /// </summary>
    void _BuyNotEnoughMoney(float need_money, int money_type)
    {
        // Does nothing while a prompt opened in the last three seconds is still pending; Update
        // lifts this lock.
        if (m_bWaitIAPResponce)
        {
            return;
        }

        StoreTableEntry target = null;
        foreach (StoreTableEntry store in CommonData.m_pStoreTable.m_vBank)
        {
            if (store.m_iMoneyType != 5)
            {
                continue;
            }

            ItemTableEntry item = CommonData.m_pItemTable.m_mapEntry[store.m_iItemID];
            if (item.m_iPartID == money_type && store.m_iNums >= need_money)
            {
                if (target == null || store.m_iNums < target.m_iNums)
                {
                    target = store;
                }
            }
        }

        // When no package fits, or the app is not on a mobile platform, a not-enough-money message
        // is shown instead.
        if (target != null && Application.isMobilePlatform)
        {
            m_bWaitIAPResponce = true;
            m_fWaitIAPTime = 0.0f;
            // With more than one payment method, the billing switcher chooses the route; otherwise
            // the purchase goes straight to AndroidStoreManager.
            if (CommonData.PaymentMethod.Count > 1)
            {
                ServerInterface.BillingSwitcher(target.m_iID.ToString());
            }
            else
            {
                AndroidStoreManager.CallPurchase(target.m_iID.ToString());
            }
        }
        else
        {
            int syscontent = 100200/*"大俠的銅錢不夠了！！！"*/;
            // Operator INC picks a message per currency; other operators and other money types
            // keep the default message.
            if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_INC)
            {
                switch (money_type)
                {
                    case (int)PAYMENT_TYPE.ePaySilver:
                        syscontent = 100202;
                        break;
                    case (int)PAYMENT_TYPE.ePayMoney:
                        syscontent = 100203;
                        break;
                    case (int)PAYMENT_TYPE.ePayFriendPoint:
                        syscontent = 100204;
                        break;
                }
            }

            CUISystemMsg.Popup(syscontent);
        }
    }

    /// <summary>
    /// Only store types 4 and above are logged. If the persistent PlayerRecord exists it logs the
    /// entry; otherwise a per-entry counter under Expend_ plus the id is incremented in prefs,
    /// starting from 0.
    /// </summary>
    void _ExpendRecord(StoreTableEntry pStoreItem)
    {
        if (pStoreItem.m_iType >= 4)
        {
            GameObject playerRecord = GameObject.Find("PlayerRecord");
            if (playerRecord)
            {
                playerRecord.GetComponent<MPlayerRecord>().ExpendLog(pStoreItem);
            }
            else
            {
                string expend_key = "Expend_" + pStoreItem.m_iID;
                MPlayerPrefab.SetInt(expend_key, MPlayerPrefab.GetInt(expend_key, 0) + 1);
            }
        }
    }

    /// <summary>
    /// Platform callback for a finished purchase. The id is mapped back to the game's store id and
    /// must parse as an int present in the table, or nothing is granted. The entry's count is added
    /// without the random bonus used in StorePageBuyItem.
    /// </summary>
    public void BuyMoneyItemSuccess(string productID)
    {
        // Exit is unblocked first, so it is re-enabled even when the id is rejected below.
        m_pPlayerHUD.m_bStopExit = false;

        int store_id = 0;
        productID = AndroidStoreManager.GetGameProductID(productID);
        if (!int.TryParse(productID, out store_id))
        {
            return;
        }

        if (!CommonData.m_pStoreTable.m_mapEntry.ContainsKey(store_id))
        {
            return;
        }

        StoreTableEntry store_item = CommonData.m_pStoreTable.m_mapEntry[store_id];
        m_PC.BuyMoneyAndCheckAchievement(store_item.m_iItemID, store_item.m_iNums);
        m_PC.SaveData();

        if (CommonData.m_pItemTable.m_mapEntry.ContainsKey(store_item.m_iItemID))
        {
            ItemTableEntry item = CommonData.m_pItemTable.m_mapEntry[store_item.m_iItemID];
            if (item.m_iType == 4)
            {
                // Part id 1 uses prompt 5002 with the silver key; every other part uses prompt
                // 5001 with the diamond key.
                int uiID = item.m_iPartID == 1 ? 5002 : 5001;
                string money_key = item.m_iPartID == 1 ? CUIPrompt.OBTAIN_KEY.SILVER : CUIPrompt.OBTAIN_KEY.DIAMOND;
                string msg = CUIPrompt.GetHTML(uiID).Replace(money_key, store_item.m_iNums.ToString());
                CUIPrompt.Popup(msg);
            }
        }

        // The tracking switch compares the mapped game id, not the raw platform id.
        SendAppsFlyerTracking(productID);
    }

    public void SendAppsFlyerTracking(string productID)
    {
        // Only for operator EU: store ids 10101–10108 map to gem events and 10001–10008 to coin
        // events. Any other id still sends EVENT_NONE.
        if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_EU)
        {
            EUAdPlayer.APPSFLYER_EVENT eEvent = EUAdPlayer.APPSFLYER_EVENT.EVENT_NONE;

            if (productID == "10101")
            {
                eEvent = EUAdPlayer.APPSFLYER_EVENT.EVENT_GEMS0050;
            }
            if (productID == "10102")
            {
                eEvent = EUAdPlayer.APPSFLYER_EVENT.EVENT_GEMS0080;
            }
            if (productID == "10103")
            {
                eEvent = EUAdPlayer.APPSFLYER_EVENT.EVENT_GEMS0140;
            }
            if (productID == "10104")
            {
                eEvent = EUAdPlayer.APPSFLYER_EVENT.EVENT_GEMS0310;
            }
            if (productID == "10105")
            {
                eEvent = EUAdPlayer.APPSFLYER_EVENT.EVENT_GEMS0700;
            }
            if (productID == "10106")
            {
                eEvent = EUAdPlayer.APPSFLYER_EVENT.EVENT_GEMS1400;
            }
            if (productID == "10107")
            {
                eEvent = EUAdPlayer.APPSFLYER_EVENT.EVENT_GEMS2700;
            }
            if (productID == "10108")
            {
                eEvent = EUAdPlayer.APPSFLYER_EVENT.EVENT_GEMS5600;
            }

            if (productID == "10001")
            {
                eEvent = EUAdPlayer.APPSFLYER_EVENT.EVENT_COINS0010000;
            }
            if (productID == "10002")
            {
                eEvent = EUAdPlayer.APPSFLYER_EVENT.EVENT_COINS0016000;
            }
            if (productID == "10003")
            {
                eEvent = EUAdPlayer.APPSFLYER_EVENT.EVENT_COINS0028000;
            }
            if (productID == "10004")
            {
                eEvent = EUAdPlayer.APPSFLYER_EVENT.EVENT_COINS0062000;
            }
            if (productID == "10005")
            {
                eEvent = EUAdPlayer.APPSFLYER_EVENT.EVENT_COINS0140000;
            }
            if (productID == "10006")
            {
                eEvent = EUAdPlayer.APPSFLYER_EVENT.EVENT_COINS0280000;
            }
            if (productID == "10007")
            {
                eEvent = EUAdPlayer.APPSFLYER_EVENT.EVENT_COINS0540000;
            }
            if (productID == "10008")
            {
                eEvent = EUAdPlayer.APPSFLYER_EVENT.EVENT_COINS1120000;
            }

            EUAdPlayer.Instance.AppsFlyerTracking(eEvent);
        }
    }

    /// <summary>
    /// Called when a platform purchase fails; it only re-enables exit.
    /// </summary>
    public void BuyMoneyItemFailed()
    {
        m_pPlayerHUD.m_bStopExit = false;
    }

    /// <summary>
    /// Opens the app market and, unless the reward is already claimed, sets the pending rate flag.
    /// It then runs the reward check at once, so the diamonds are granted during this call rather
    /// than on a later visit.
    /// </summary>
    public void StorePageRateAction()
    {
        GooglePlayDownloader.OpenAppMarket();

        if (!MPlayerPrefab.HasKey("GotRateReward"))
        {
            MPlayerPrefab.SetIntUnique("RateReward", 1);
        }
        _CheckReward();
        _CheckRewardSotreItem();
    }

    /// <summary>
    /// Only starts a version check while this version's reward is unclaimed; the pending key that
    /// the check needs is not set here.
    /// </summary>
    public void StorePageUpdateVersionAction()
    {
        if (!MPlayerPrefab.HasKeyUnique("GotUpdateVersionReward_" + ServerInterface.VersionForReward()))
        {
            VersionCheck.Instance.CheckVersion(null);
        }
    }

    /// <summary>
    /// Each social action opens its page, sets its pending key, grants the reward immediately
    /// through _CheckReward and hides the entry through _CheckRewardSotreItem. Once the claimed key
    /// exists, nothing happens.
    /// </summary>
    public void StorePageFaceBookAction()
    {
        if (!MPlayerPrefab.HasKey("GotSocialReward"))
        {
            Application.OpenURL(CommonData.FaceBookURL);
            MPlayerPrefab.SetIntUnique("SocialReward", 1);
            _CheckReward();
            _CheckRewardSotreItem();
        }
    }

    public void StorePageWeiboAction()
    {
        // Uses the same GotSocialReward and SocialReward keys as StorePageFaceBookAction, so
        // claiming either reward ends both.
        if (!MPlayerPrefab.HasKey("GotSocialReward"))
        {
            // 開啟
            Application.OpenURL("http://social-cn.example/studio");
            MPlayerPrefab.SetIntUnique("SocialReward", 1);
            _CheckReward();
            _CheckRewardSotreItem();
        }
    }

    public void StorePageQualeZaFBAction()
    {
        if (!MPlayerPrefab.HasKey("GotQualeZaReward"))
        {
            // 開啟
            Application.OpenURL("http://social.example/studio");
            MPlayerPrefab.SetIntUnique("QualeZaReward", 1);
            _CheckReward();
            _CheckRewardSotreItem();
        }
    }

    public void StorePageGROnlineFBAction()
    {
        if (!MPlayerPrefab.HasKey("GotGROnlineReward"))
        {
            // 開啟
            Application.OpenURL("http://social.example/partner");
            MPlayerPrefab.SetIntUnique("GROnlineReward", 1);
            _CheckReward();
            _CheckRewardSotreItem();
        }
    }

    public void StorePageTapjoyAction()
    {
    }

    /// <summary>
    /// Opens a text-entry dialog; _OnClickSerialNumber receives the answer.
    /// </summary>
    public void StorePageSerialNumberAction()
    {
        CUICheckDialog.Popup(CommonData.m_pUIContentTable.m_mapEntry[204001].m_Text, string.Empty,
        CommonData.m_pUIContentTable.m_mapEntry[204003].m_Text, CommonData.m_pUIContentTable.m_mapEntry[204004].m_Text, true, _OnClickSerialNumber);
    }

    public void StorePageBackupAction()
    {
        // Leaves the shop through LoadingPage, telling it to continue to OptionPage.
        MPlayerPrefab.SetString("NextLoadingPage", "OptionPage");
        CommonData.LoadScene("LoadingPage");
    }

    //-------------------------------------------------------------------
    public void StorePageTheAppsGamesFansAction()
    {
        // Grants 30 diamonds through the same pending-then-claimed flow as the other social
        // actions.
        if (!MPlayerPrefab.HasKey("GotTheAppsGamesFansReward"))
        {
            // 開啟
            Application.OpenURL("http://fans.example/member/joinForm.do?GameId=YOUR_GAME_ID");
            MPlayerPrefab.SetIntUnique("TheAppsGamesFansReward", 1);
            _CheckReward();
            _CheckRewardSotreItem();
        }
    }

    //--------------------------------------------------
    void _OnClickSerialNumber(bool state)
    {
        // On confirm, exit is blocked and a waiting dialog stays open until
        // _OnSerialNumberDBResponse arrives, which lifts the block and closes the dialog.
        if (state)
        {
            m_pPlayerHUD.m_bStopExit = true;
            K1DBRequest.RedeemPromoCode(CUICheckDialog.GetTextFeildString(), _OnSerialNumberDBResponse);

            CUICheckDialog.Popup(CommonData.UIContent(100101), CommonData.UIContent(100102), null, null, null);
        }
    }

    void _OnSerialNumberDBResponse(DBResultSet rs)
    {
        Debug.Log("_OnSerialNumberDBResponse(), row = " + rs.RowCount() + " col = " + rs.ColumnCount());

        m_pPlayerHUD.m_bStopExit = false;
        CUICheckDialog.Close();

        // The scene may have been left while waiting, in which case the player is gone and nothing
        // is granted.
        if (m_PC == null)
        {
            return;
        }

        // No rows means the code was not accepted, so an error dialog is shown.
        if (rs.RowCount() == 0)
        {
            CUICheckDialog.Popup(CommonData.UIContent(10106), CommonData.UIContent(204005), TextAnchor.MiddleCenter, null, CommonData.UIContent(204006), null);
            return;
        }

        while (rs.FetchRow())
        {
            int code_state = rs.GetFieldInt(0);

            // Only rows with state 0 grant anything: type 1 adds game money, 3 adds diamonds and 4
            // adds friend points, each saved and announced. Other states or types are skipped
            // without a message.
            if (code_state == 0)
            {
                int type = rs.GetFieldInt(1);
                int count = rs.GetFieldInt(2);
                if (type == 1)
                {
                    m_PC.AddGameMoney(count);
                    m_PC.SaveData();
                    string msg = CUIPrompt.GetHTML((int)CUIPrompt.AD_TYPE.AD_OBTAIN_SERIALCODE_SILVER).Replace(
                        CUIPrompt.OBTAIN_KEY.SILVER, count.ToString());// "優惠序號獲得銅錢%SILVER";
                    CUIPrompt.Popup(msg);
                }
                else if (type == 3)
                {
                    m_PC.AddDiamond(count);
                    m_PC.SaveData();
                    string msg = CUIPrompt.GetHTML((int)CUIPrompt.AD_TYPE.AD_OBTAIN_SERIALCODE_DIAMOND).Replace(
                        CUIPrompt.OBTAIN_KEY.DIAMOND, count.ToString());// "優惠序號獲得鑽石%DIAMOND";
                    CUIPrompt.Popup(msg);
                }
                else if (type == 4)
                {
                    m_PC.AddFriendPoint(count);
                    m_PC.SaveData();
                    string msg = CUIPrompt.GetHTML((int)CUIPrompt.AD_TYPE.AD_OBTAIN_SERIALCODE_HONOR).Replace(
                        CUIPrompt.OBTAIN_KEY.HONOR, count.ToString());// "優惠序號獲得榮譽%HONOR";
                    CUIPrompt.Popup(msg);
                }
            }
        }
    }

    //--------------------------------------------------
    void Update()
    {
        if (m_bWaitIAPResponce)
        {
            m_fWaitIAPTime += Time.deltaTime;
            if (m_fWaitIAPTime > 3.0f)
            {
                m_bWaitIAPResponce = false;
            }
        }

        // gcTime starts at 60, so the first unload runs about a minute after load; each run resets
        // it to 10, so later runs repeat about every ten seconds. Equip, preview and purchase set
        // it to 1, and a tab change sets it to 3, to bring the next run closer.
        if (gcTime > 0.0f)
        {
            gcTime -= Time.deltaTime;
            if (gcTime < 0.0f)
            {
                gcTime = 10.0f;

                Resources.UnloadUnusedAssets();
                System.GC.Collect();
            }
        }
    }

    void OnGUI()
    {
        // IMGUI state is global, so the depth, skin and matrix are set again on every call.
        GUI.depth = guiDepth;
        if (m_Skin)
        {
            GUI.skin = m_Skin;
        }
        //----------------------------------------------------------------

        GUI.matrix = CUICommon.GUIMatrix;

        MProfile.Begin("ShopPage:OnGUI");

        // last_active starts at the first enabled tab. If the player unticks the selected tab so
        // that none is on, that first tab becomes the focused category.
        int last_active = 0;
        for (int i = 0; i < toggleBarEnable.Length; ++i)
        {
            if (toggleBarEnable[i])
            {
                last_active = i;
                break;
            }
        }
        //------------------
        // CATEGORY
        if (toggleBarEnable[0])
        if (toggleBar[0] = GUI.Toggle(toggleBarRect[0], toggleBar[0], string.Empty, "toggleWeapon"))
        {
            // Each toggle's result is written back to toggleBar and, when on, clears the other
            // four. If two tabs are on in the same pass, the later one wins.
            toggleBar[1] = false;
            toggleBar[2] = false;
            toggleBar[3] = false;
            toggleBar[4] = false;
            last_active = 0;
        }
        if (toggleBarEnable[1])
        if (toggleBar[1] = GUI.Toggle(toggleBarRect[1], toggleBar[1], string.Empty, "toggleArmor"))
        {
            toggleBar[0] = false;
            toggleBar[2] = false;
            toggleBar[3] = false;
            toggleBar[4] = false;
            last_active = 1;
        }
        if (toggleBarEnable[2])
        if (toggleBar[2] = GUI.Toggle(toggleBarRect[2], toggleBar[2], string.Empty, "toggleHorse"))
        {
            toggleBar[0] = false;
            toggleBar[1] = false;
            toggleBar[3] = false;
            toggleBar[4] = false;
            last_active = 2;
        }
        if (toggleBarEnable[3])
        if (toggleBar[3] = GUI.Toggle(toggleBarRect[3], toggleBar[3], string.Empty, "toggleItem"))
        {
            toggleBar[0] = false;
            toggleBar[1] = false;
            toggleBar[2] = false;
            toggleBar[4] = false;
            last_active = 3;
        }
        if (toggleBarEnable[4])
        if (toggleBar[4] = GUI.Toggle(toggleBarRect[4], toggleBar[4], string.Empty, "toggleBank"))
        {
            toggleBar[0] = false;
            toggleBar[1] = false;
            toggleBar[2] = false;
            toggleBar[3] = false;
            last_active = 4;
        }

        // A change first sends _CheckToggleNew, then stores the new category, sends
        // ChangedCategory with ITEMPART_TOUCHED and schedules a cleanup three seconds later.
        if (m_iFocusedCategory != last_active)
        {
            SendMessage("_CheckToggleNew", true);
            m_iFocusedCategory = last_active;
            SendMessage("ChangedCategory", (int)MouseItem.SHOPMODE.ITEMPART_TOUCHED);
            gcTime = 3.0f;
        }

        GUI.DrawTexture(FrontRect, FrontTexture);

        string changeweapon_style_name = "ChangeWeaponBtn1";
        // The button style shows whether the current weapon is the main one.
        if (!m_PC.IsMainWeaponByCurrentWeapon())
        {
            changeweapon_style_name = "ChangeWeaponBtn2";
        }
        if (GUI.Button(ChangeWeaponRect, string.Empty, changeweapon_style_name))
        {
            // Switching is skipped until the player reports ReadyUse.
            if (m_PC.ReadyUse)
            {
                m_PC.ChangeWeapon();
                m_PC.SaveData();
            }
        }

        MProfile.End("ShopPage:OnGUI");

        // 頁籤的NEW ICON
        for (int i = 0; i != toggleBarNew.Length; ++i)
        {
            // The bank tab also shows the marker whenever GemsMenu.gemsAvailable is set. The
            // marker sits 55 units right of and 2 units below the tab's corner, at half the icon's
            // size.
            if (toggleBarNew[i] || (i == 4 && GemsMenu.gemsAvailable))
            {
                Rect rc = toggleBarRect[i];
                rc.x = toggleBarRect[i].x + 55;
                rc.y = toggleBarRect[i].y + 2;
                rc.width = toggleBarNewIcon.width / 2;
                rc.height = toggleBarNewIcon.height / 2;
                GUI.DrawTexture(rc, toggleBarNewIcon);
            }
        }
        MProfile.Begin("ShopPage:Achievement.OnGUI");
        // Drawn last so the toast appears over the shop GUI. The object is looked up again on
        // every GUI pass.
        GameObject achievement = GameObject.Find("AchievementPushToast");
        if (achievement != null)
        {
            AchievementPushToast ps = achievement.GetComponent<AchievementPushToast>() as AchievementPushToast;
            if (ps != null)
            {
                ps.GUIDraw();
            }
        }
        MProfile.End("ShopPage:Achievement.OnGUI");
    }

    /// <summary>
    /// Chooses the payment route for the purchase cached in _cacheProductID. Any result other than
    /// exactly one row falls back to Google Play.
    /// </summary>
    void _PaymentMethodResult(DBResultSet rs)
    {
        Debug.Log("col " + rs.ColumnCount() + " row " + rs.RowCount());
        if (rs.RowCount() != 1)
        {
            AndroidStoreManager.SetPaymentMethod(CommonData.EPayment.GOOGLEPLAY);
            AndroidStoreManager.CallPurchase(_cacheProductID);
            return;
        }

        if (rs.FetchRow())
        {
            // Three flag columns are read; only the third decides between the billing switcher and
            // Google Play.
            bool use_cht = (rs.GetFieldInt(0) == 1) ? true : false;
            bool use_cmgc = (rs.GetFieldInt(1) == 1) ? true : false;
            bool use_wo = (rs.GetFieldInt(2) == 1) ? true : false;

            // Store id 10108, or a single configured payment method, always goes to Google Play.
            if (_cacheProductID == "10108" || CommonData.PaymentMethod.Count == 1)//永久禁掉W.P.(只是為了都有玩家第一次規則總500黃金"10108"　可以被其他方式儲值，無法規範只能被W.P.儲值)
            {
                AndroidStoreManager.SetPaymentMethod(CommonData.EPayment.GOOGLEPLAY);
                AndroidStoreManager.CallPurchase(_cacheProductID);
            }
            else if (use_wo)
            {
                ServerInterface.BillingSwitcher(_cacheProductID);
            }
            else
            {
                AndroidStoreManager.SetPaymentMethod(CommonData.EPayment.GOOGLEPLAY);
                AndroidStoreManager.CallPurchase(_cacheProductID);
            }
        }
    }

    /// <summary>
    /// Stores the mode under RoleMode, enables all five tabs and sends SwitchRoleAction. Does
    /// nothing before the player exists.
    /// </summary>
    void SwitchRole(int mode)
    {
        if (m_PC == null)
        {
            return;
        }

        MPlayerPrefab.SetInt("RoleMode", mode);

        if (MPlayerPrefab.GetInt("RoleMode", (int)STORE_MODE.NOMAL) == (int)STORE_MODE.NOMAL)
        {
            for (int i = 0; i < toggleBarEnable.Length; ++i)
            {
                toggleBarEnable[i] = true;
            }
        }
        else
        {
            for (int i = 0; i < toggleBarEnable.Length; ++i)
            {
                toggleBarEnable[i] = true;
            }
        }

        SendMessage("SwitchRoleAction");
    }

    /// <summary>
    /// Rebuilds the static tab markers from scratch. Type 5 entries count as on sale when their
    /// count differs from the original and pcMode is off; other entries count when their cost
    /// differs. A sale marks tab m_iType minus 1, so type 5 lights the bank tab at index 4, and the
    /// id is added once to m_liToggleNewItems.
    /// </summary>
    private void RefreshToggleNewItems()
    {
        for (int i = 0; i < toggleBarNew.Length; ++i)
        {
            toggleBarNew[i] = false;
        }

        m_liToggleNewItems.Clear();

        foreach (StoreTableEntry store in CommonData.m_pStoreTable.m_mapEntry.Values)
        {
            bool on_sale = false;

            if (store.m_iType == 5 && store.m_iNums != store.m_iOriginalNums && !CommonData.pcMode) // 非pcMode才會有特惠
            {
                on_sale = true;
            }
            else if (store.m_iType != 5 && store.m_fCost != store.m_fOriginalCost)
            {
                on_sale = true;
            }

            // The length check keeps types above 5 from indexing past the tab array.
            if (on_sale && toggleBarNew.Length >= store.m_iType)
            {
                toggleBarNew[store.m_iType - 1] = true;

                if (!m_liToggleNewItems.Contains(store.m_iID))
                {
                    m_liToggleNewItems.Add(store.m_iID);
                }
            }
        }
    }

    /// <summary>
    /// Takes a zero-based tab index and turns it into the one-based store type, then applies the
    /// same sale test as RefreshToggleNewItems. It stops at the first match and returns false for
    /// an empty table or when nothing of that type is on sale.
    /// </summary>
    public static bool HasOnSaleItem(int type)
    {
        ++type;

        foreach (StoreTableEntry store in CommonData.m_pStoreTable.m_mapEntry.Values)
        {
            if (type != store.m_iType)
            {
                continue;
            }

            bool on_sale = false;

            if (store.m_iType == 5 && store.m_iNums != store.m_iOriginalNums && !CommonData.pcMode) // 非pcMode才會有特惠
            {
                on_sale = true;
            }
            else if (store.m_iType != 5 && store.m_fCost != store.m_fOriginalCost)
            {
                on_sale = true;
            }

            if (on_sale)
            {
                return true;
            }
        }

        return false;
    }
}
