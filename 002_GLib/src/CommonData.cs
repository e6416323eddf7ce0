/*
 * Holds the game's global configuration as static state: per-operator feature flags and SDK keys,
 * payment methods, and one table instance per language or per operator for UI text, items, quests,
 * stores, monsters and arena rules. The static Operator value drives nearly every branch.
 * ReadyForKey sets flags and payment entries for it, the private _Load helpers build resource
 * paths from OperatorString, and the table getters choose which loaded instance to return. Reading
 * ReadyToUse runs the whole load sequence the first time, and UIContent reads it before every
 * lookup. Language-keyed getters pass the current language through CheckAllowLang, so a language
 * the operator does not ship falls back to a permitted one, and any unmatched result falls back to
 * the English instance.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// All members are static, so every caller shares one copy of each flag and table for the whole
/// run.
/// </summary>
public class CommonData
{
	/// <summary>
	/// Language codes each operator permits, read only by CheckAllowLang through the matching
	/// OPERATOR case. Every list contains "ENG", but the fallback for a code that is not listed is
	/// chosen per case in CheckAllowLang and is not always "ENG".
	/// </summary>
	public static string[] GENERAL_ALLOWLANG = { "ENG", "TW", "CN" };
	public static string[] KR_ALLOWLANG = { "ENG", "KR" };
	public static string[] JP_ALLOWLANG = { "ENG", "JP" };
	public static string[] EU_ALLOWLANG = { "ENG", "DE", "FR" };
	public static string[] TW_ALLOWLANG = { "ENG", "TW" };
	public static string[] WO_ALLOWLANG = { "ENG", "CN" };
	public static string[] IS_ALLOWLANG = { "ENG", "TW", "CN", "TH", "JP", "KR" };
	public static string[] TW_TWM_ALLOWLANG = { "ENG", "TW", "CN" };
	public static string[] TW_CHT_ALLOWLANG = { "ENG", "TW", "CN" };
	public static string[] INC_ALLOWLANG = { "ENG", "KR", "JP" };
	public static string[] TH_ALLOWLANG = { "ENG", "TW", "CN", "TH", "JP", "KR" };
	public static string[] MM_ALLOWLANG = { "ENG", "CN" };
	public static string[] XiaoMI_ALLOWLANG = { "ENG", "CN" };
	public static string[] GLOBAL_ALLOWLANG = { "ENG", "TW", "CN", "TH", "JP", "KR" };

	/// <summary>
	/// Indexed by the integer value of Operator, so its 14 entries must stay in the same order as
	/// the OPERATOR members. For example, OPERATOR_JP (3) maps to "_JP_IOS", OPERATOR_XiaoMI (12)
	/// maps to "_XiaoMI", and OPERATOR_GLOBAL (13) maps to an empty suffix. An OPERATOR value of 14
	/// or more would make op_suffix throw IndexOutOfRangeException.
	/// </summary>
	static string[] operator_suffixes = { "", "_KR", "_TW", "_JP_IOS", "_EU", "_WO", "_IS", "_TWM", "_CHT", "_INC", "", "", "_XiaoMI", "" };
	public static string op_suffix{
		get
		{
			return operator_suffixes[(int)Operator];
		}
	}

    /// <summary>
    /// Starts true and is overwritten once by ReadyToUse with !Application.isMobilePlatform.
    /// Anything that reads it before that first load sees the desktop value even on a phone.
    /// </summary>
    public static bool pcMode = true;

	/// <summary>
	/// Yields 100 in desktop mode and 10 otherwise. Because pcMode starts true, a read before
	/// ReadyToUse has run returns 100 on every platform.
	/// </summary>
	public static int gemsRewardRate{
		get{
			return pcMode ? 100 : 10;
		}
	}

	public static string URLAndroidOnlineVersion = "http://127.0.0.1/AKWebServ_GooglePlay/version.txt";	// a setting: the version server on this machine

    /// <summary>
    /// Members run consecutively from 0 (OPERATOR_GENERAL) to 13 (OPERATOR_GLOBAL), and
    /// operator_suffixes depends on that numbering, so new members belong at the end together with
    /// a new suffix entry.
    /// </summary>
    public enum OPERATOR
    {
		OPERATOR_GENERAL,				//General Version
        OPERATOR_KR,					//Korea Version
        OPERATOR_TW,					//Taiwan Version
        OPERATOR_JP,					//Japan Version
        OPERATOR_EU,					//EU Version
        OPERATOR_WO,					//China Version (WoStore)
        OPERATOR_IS,					//Taiwan Version by IS
        OPERATOR_TW_TWM,				//台灣 Version (TWM)
        OPERATOR_TW_CHT,				//台灣 Version (CHT)
		OPERATOR_INC,					//INC Version
		OPERATOR_TH,					//Thailand Version
		OPERATOR_MM,					//Myanmar Version
		OPERATOR_XiaoMI,				//XiaoMI Version
		OPERATOR_GLOBAL,				//Global Version
		/// <summary>
		/// This alias has value 0, so it equals OPERATOR_GENERAL. Every switch case written for
		/// OPERATOR_GENERAL also catches it, and it cannot be used as a separate case label in the
		/// same switch.
		/// </summary>
		OPERATOR_NONCN = OPERATOR_GENERAL,	//Non-China Version: the general one
    }

    public static class UIContentMsg
    {
        public const int UI_CONTENTID_100104 = 100104;	// no network connection
    }

    /// <summary>
    /// Selects the build's operator. Every switch in this class reads it at call time. Changing it
    /// after ReadyToUse has run makes the getters hand out a different operator's instances, but no
    /// tables are loaded for that operator and ReadyForKey does not run again.
    /// </summary>
    public static OPERATOR Operator = OPERATOR.OPERATOR_GLOBAL;

    // client ON or OFF
    public static bool UseCheatCode = true;

    /// <summary>
    /// These build switches are plain fields with no logic. Only some of the flags below are
    /// rewritten by ReadyForKey, so the rest keep these values on every operator.
    /// </summary>
    public static bool Lite = false;
    public static bool MainPageLite = false;

    public static bool DownloadBulletin = true;

    public static bool LastVersion = true;

    #region (補償測試用) AndroidManifest.xml		STATCtrl.OnPlayStart
    public static bool useiClound = false;
    #endregion

    /// <summary>
    /// ReadyForKey overrides several of these per operator: UseTapjoy is turned on for EU, IS,
    /// TW_CHT, TH and GLOBAL, and Arena02 is turned on for most operators. ReadyToUse then forces
    /// UseFriend off in desktop mode, so the final value of UseFriend depends on both steps.
    /// </summary>
    public static bool UseMADS = false;
    public static bool UseTapjoy = false;
    public static bool UseTapjoyAD = true;
    public static bool UseFriend = true;
    public static bool UseBackupData = true;
    public static bool Arena02 = false;
    public static bool Arena04 = false;
    public static bool UseAsyncPvP = false;
    public static bool UseDynamicIAPDisplay = false;
    /// <summary>
    /// Only the IS branch of ReadyForKey sets this to true.
    /// </summary>
    public static bool CheckUpdate = false;

	/// <summary>
	/// Builds the same fixed JSON text on every read: a "data" array holding one entry whose
	/// PicLocal names the resource "Prompt/H000" and whose url is empty.
	/// </summary>
	public static string LocalBulletinData
	{
		get{
			return "{\"data\":[{\"PicLocal\":\"Prompt/H000\",\"url\":\"\"}]}";
		}
	}

	/// <summary>
	/// Cache for VersionInfo. An empty value means it has not been built yet, so the text is
	/// composed once and then reused for the rest of the run.
	/// </summary>
	private static string m_sVersionInfo = "";

	/// <summary>
	/// Composes a multi-line string from a fixed heading, an operator title, the version, the
	/// language and a play-time figure. It is built on the first read and returned unchanged
	/// afterwards.
	/// </summary>
	public static string VersionInfo
	{
		get
		{
			if (m_sVersionInfo == "")
			{
				// Both values come from ServerInterface. An empty version triggers the operator
				// default chosen just below.
				string version = ServerInterface.Version();
				string language = ServerInterface.GetLanguage();
				if (version == "")
				{
					// KR, JP, EU, WO, IS, TW_TWM, TW_CHT and INC fall back to "1.0.0". Every other
					// operator, including GENERAL, TW, TH, MM, XiaoMI and GLOBAL, falls back to
					// "0.0.1".
					switch (Operator)
					{
					case OPERATOR.OPERATOR_KR:
					case OPERATOR.OPERATOR_JP:
					case OPERATOR.OPERATOR_EU:
					case OPERATOR.OPERATOR_WO:
					case OPERATOR.OPERATOR_IS:
					case OPERATOR.OPERATOR_TW_TWM:
					case OPERATOR.OPERATOR_TW_CHT:
					case OPERATOR.OPERATOR_INC:
						version = "1.0.0";
						break;
					default:
						version = "0.0.1";
						break;
					}
				}

				string title;
				// Titles come from the operator, not from the language. The three Taiwan operators
				// share one title, IS gets "Global Version ", and OPERATOR_GLOBAL itself has no
				// case and falls to "Universal Version ".
				switch (Operator)
				{
				case OPERATOR.OPERATOR_KR:
					title = "Korea Version ";
					break;
				case OPERATOR.OPERATOR_JP:
					title = "Japan Version ";
					break;
				case OPERATOR.OPERATOR_TW:
				case OPERATOR.OPERATOR_TW_TWM:
				case OPERATOR.OPERATOR_TW_CHT:
					title = "Taiwan Version ";
					break;
				case OPERATOR.OPERATOR_EU:
					title = "EU Version ";
					break;
				case OPERATOR.OPERATOR_IS:
					title = "Global Version ";
					break;
				default:
					title = "Universal Version ";
					break;
				}

				// Each part ends with a trailing space or a blank line. For example, OPERATOR_KR
				// with version "1.0.0" produces the title line "Korea Version 1.0.0 ".
				m_sVersionInfo = "Apocalypse Knights\n\n" + title + version + " ";
				m_sVersionInfo += "\n\n" + language;
				// Appends the stored PR_PlayTime divided by 60 as a float, so 150 prints as 2.5
				// and 0 prints as 0. Because the whole string is cached, later reads keep the
				// figure from the first read.
				m_sVersionInfo += "( " + MPlayerPrefab.GetInt("PR_PlayTime", 0) / 60f + " )";
			}
			return m_sVersionInfo;
		}
	}

    #region 付款方式
    /// <summary>
    /// Payment channels that ReadyForKey can register in PaymentMethod.
    /// </summary>
    public enum EPayment
    {
		TWM,		//台灣版-台灣MOL
        GOOGLEPLAY, //普通版-Google官方支付機制
        TSTORE,     //韓國版-韓國SK電信支付機制
		CHT,		//台灣版-台灣中華電信
		CMGC,		//緬甸移動數夢
		XiaoMI,		//小米
    }

    /// <summary>
    /// Starts empty and is filled only by ReadyForKey, which always stores true. TW, WO, TW_TWM and
    /// TH add no entry, so for them the map stays empty. Reading a key that was never added through
    /// the indexer throws KeyNotFoundException, so callers need ContainsKey or TryGetValue.
    /// </summary>
    public static Dictionary<EPayment, bool> PaymentMethod = new Dictionary<EPayment, bool>();
    #endregion

    #region WO用功能開關
    /// <summary>
    /// ReadyForKey sets this to true for WO, IS, TW_TWM, TW_CHT, INC, MM and XiaoMI. The other
    /// operators keep false.
    /// </summary>
    public static bool Use_WO_Func = false;
    #endregion

    #region KeyInfo - 每次發布新版本必要修改的地方
    /// <summary>
    /// These values stay in effect unless ReadyForKey replaces them. EU replaces AppID,
    /// FacebookAppID, FaceBookURL, AppleStoreURL and the Tapjoy pair. KR and JP replace AppID,
    /// FacebookAppID and AppleStoreURL. INC replaces only FacebookAppID. IS and TW_CHT replace only
    /// the Tapjoy pair. FacebookADAppID is never reassigned in this class.
    /// </summary>
    public static string AppID = "YOUR_APPLE_APP_ID";
    public static string FacebookAppID = "YOUR_FACEBOOK_APP_ID";
    public static string FacebookADAppID = "";
    public static string FaceBookURL = "https://facebook.com/example-game";
    public static string AppleStoreURL = "https://itunes.apple.com/us/app/apocalypse-knights/idYOUR_APPLE_APP_ID?ls=1&mt=8";
    public static string TapjoyAppID = "YOUR_TAPJOY_APP_ID";
    public static string TapjoySecretKey = "YOUR_TAPJOY_SECRET_KEY";
    #endregion

	/// <summary>
	/// ReadyForKey turns on UseFacebookAD only for IS. It turns on UseServerBonusAction for IS, TH
	/// and GLOBAL, and UseClientBonusAction for TH and GLOBAL. It turns off UseSerialNumber for TH
	/// and GLOBAL.
	/// </summary>
	public static bool UseFacebookAD = false;
	public static bool UseServerBonusAction = false;
	public static bool UseClientBonusAction = false;
	public static bool UseSerialNumber = true;

    /// <summary>
    /// Backing value for UseJoystick. The getter can report true even when this field is false.
    /// </summary>
    private static bool _UseJoystick = true;
    /// <summary>
    /// The setter stores only the preference. The getter ORs it with CGamePadController.debug and
    /// with running as an iPhone player, so assigning false has no visible effect on iOS or while
    /// that debug flag is set.
    /// </summary>
    public static bool UseJoystick
    {
        set
        {
            _UseJoystick = value;
        }
        get
        {
            return _UseJoystick || CGamePadController.debug || (Application.platform == RuntimePlatform.IPhonePlayer);
        }
    }

    /// <summary>
    /// True only when Operator is OPERATOR_GLOBAL. It is recomputed on every read, so it follows
    /// any later change to Operator.
    /// </summary>
    public static bool UseGooglePlayGame
    {
        get
        {
            if (Operator == OPERATOR.OPERATOR_GLOBAL)
                return true;
            return false;
        }
    }

	/// <summary>
	/// Stays empty until the first LoadScene or LoadTestScene. LoadScene writes it before the
	/// asynchronous load starts, so loadedLevelName reports the requested scene even while that
	/// scene is still loading.
	/// </summary>
	private static string m_sCurrentSceneName = "";

	public static string loadedLevelName
	{
		get
		{
			return m_sCurrentSceneName;
		}
	}

	/// <summary>
	/// Replaces the current content by loading the scene named "empty" in place, requests an unload
	/// of assets no longer referenced, records the target name, and then starts an additive
	/// asynchronous load of the target. Because the load is additive, the target arrives on top of
	/// "empty" rather than replacing it. The returned operation is discarded, so callers cannot
	/// wait for completion through this method.
	/// </summary>
	public static void LoadScene(string scene)
	{
		Application.LoadLevel("empty");
		Resources.UnloadUnusedAssets();
		m_sCurrentSceneName = scene;
		Application.LoadLevelAdditiveAsync(scene);
	}

	/// <summary>
	/// Uses the same clearing steps as LoadScene, but loads the scene "Test" with a replacing,
	/// non-additive load. The stored name is then read back from Application.loadedLevelName
	/// instead of being passed in.
	/// </summary>
	public static void LoadTestScene()
	{
		Application.LoadLevel("empty");
		Resources.UnloadUnusedAssets();
		Application.LoadLevel("Test");
		m_sCurrentSceneName = Application.loadedLevelName;
	}

	#region Table Define

	#region Common table
	/// <summary>
	/// Tables with a single instance. Most are loaded by ReadyToUse from a resource path at the
	/// Resources root, such as "player_level" or "skill". m_pItemTable is the exception: under
	/// XiaoMI it is first tried from the operator folder (see _LoadItemData).
	/// </summary>
	public static CItemTable m_pItemTable = new CItemTable();
    public static CPlayerLevelTable m_pPlayerLevelTable = new CPlayerLevelTable();
    public static CPlayerAttrLevelTable m_pPlayerAttrLevelTable = new CPlayerAttrLevelTable();

    public static InfluenceTable m_pInfluenceTable = new InfluenceTable();
    public static CPoseRateTable m_pPoseRateTable = new CPoseRateTable();
    public static CPoseTable m_pPoseTable = new CPoseTable();
    public static BscDataParser m_pBscData = new BscDataParser();
    public static SkillTable m_pSkillTable = new SkillTable();
    public static HorseSkillTable m_pHorseSkillTable = new HorseSkillTable();
    public static CFriendBonusTable m_pFriendBonusTable = new CFriendBonusTable();
    public static QuestTable m_pQuestTable = new QuestTable();
    public static QuestRewardTable m_pQuestRewardTable = new QuestRewardTable();
	/// <summary>
	/// Both ScoreNPCTable instances are loaded for every operator, the second from the
	/// "score_npc_table_cht" resource. No getter in this class chooses between them, so callers
	/// pick one directly.
	/// </summary>
	public static ScoreNPCTable m_pScoreNPCTable = new ScoreNPCTable();
	public static ScoreNPCTable m_pScoreNPCTableTW = new ScoreNPCTable();
	#endregion Common table

    #region UIContentTable
    /// <summary>
    /// One instance per language. Only the instances filled by the operator's branch of
    /// _LoadUIContent hold data. For example, OPERATOR_GLOBAL loads ENG, TW, CN, TH, JP and KR, but
    /// never DE or FR.
    /// </summary>
    public static CUIContentTable m_pUIContentTableENG = new CUIContentTable();
    public static CUIContentTable m_pUIContentTableTW = new CUIContentTable();
    public static CUIContentTable m_pUIContentTableCN = new CUIContentTable();
    public static CUIContentTable m_pUIContentTableKR = new CUIContentTable();
    public static CUIContentTable m_pUIContentTableJP = new CUIContentTable();
	public static CUIContentTable m_pUIContentTableDE = new CUIContentTable();
	public static CUIContentTable m_pUIContentTableFR = new CUIContentTable();
	public static CUIContentTable m_pUIContentTableTH = new CUIContentTable();
    /// <summary>
    /// Runs the current language through CheckAllowLang on every read and returns the matching
    /// instance. Any result without a case lands on the English table. For example, under
    /// OPERATOR_GLOBAL a current language of "DE" is turned into "ENG" by CheckAllowLang, and under
    /// OPERATOR_INC the fallback "INC" falls through to the default.
    /// </summary>
    public static CUIContentTable m_pUIContentTable
    {
        get
        {
            switch (CheckAllowLang(MutiLanguage.GetCurLanguage()))
            {
                case "ENG":
                    return m_pUIContentTableENG;
                case "TW":
                    return m_pUIContentTableTW;
                case "KR":
                    return m_pUIContentTableKR;
                case "CN":
                    return m_pUIContentTableCN;
                case "JP":
                    return m_pUIContentTableJP;
				case "DE":
					return m_pUIContentTableDE;
				case "FR":
					return m_pUIContentTableFR;
				case "TH":
					return m_pUIContentTableTH;
				default:
                    return m_pUIContentTableENG;
            }
        }
    }

    /// <summary>
    /// Returns the caller's default when the id is absent, instead of the starred marker. An id
    /// that is present with empty text still yields the marker through the one-argument overload.
    /// The ReadyToUse check always passes; reading it only triggers the first-time load.
    /// </summary>
    public static string UIContent(int iUIContentID, string defaultString)
    {
        if (ReadyToUse)
        {
            if (m_pUIContentTable.m_mapEntry.ContainsKey(iUIContentID))
            {
                return UIContent(iUIContentID);
            }
        }
        return defaultString;
    }

    /// <summary>
    /// Produces "*" + id + "*" when the id is missing and also when its text is empty; for example,
    /// 100104 becomes "*100104*", so a gap shows as the starred id rather than as a blank. The
    /// table getter is evaluated twice here, each time re-running CheckAllowLang on the current
    /// language.
    /// </summary>
    public static string UIContent(int iUIContentID)
    {
        if (ReadyToUse && m_pUIContentTable.m_mapEntry.ContainsKey(iUIContentID))
        {
            string str = m_pUIContentTable.m_mapEntry[iUIContentID].m_Text;
            if (str == "")
            {
                return "*" + iUIContentID + "*";
            }
            else
            {
                return str;
            }
        }
        return "*" + iUIContentID + "*";
    }

    #endregion

    #region ItemNameTable

    /// <summary>
    /// Per-language item-name instances. Which of them _LoadItem fills depends on Operator,
    /// following the same pattern as the UI content tables.
    /// </summary>
    public static CItemNameTable m_pItemNameTableENG = new CItemNameTable();
    public static CItemNameTable m_pItemNameTableTW = new CItemNameTable();
    public static CItemNameTable m_pItemNameTableCN = new CItemNameTable();
    public static CItemNameTable m_pItemNameTableKR = new CItemNameTable();
    public static CItemNameTable m_pItemNameTableJP = new CItemNameTable();
	public static CItemNameTable m_pItemNameTableDE = new CItemNameTable();
	public static CItemNameTable m_pItemNameTableFR = new CItemNameTable();
	public static CItemNameTable m_pItemNameTableTH = new CItemNameTable();
    /// <summary>
    /// Uses the same language mapping and English default as m_pUIContentTable. A language that
    /// CheckAllowLang accepts but the operator never loaded returns an unloaded instance.
    /// </summary>
    public static CItemNameTable m_pItemNameTable
    {
        get
        {
            switch (CheckAllowLang(MutiLanguage.GetCurLanguage()))
            {
                case "ENG":
                    return m_pItemNameTableENG;
                case "TW":
                    return m_pItemNameTableTW;
                case "CN":
                    return m_pItemNameTableCN;
                case "KR":
                    return m_pItemNameTableKR;
                case "JP":
                    return m_pItemNameTableJP;
				case "DE":
					return m_pItemNameTableDE;
				case "FR":
					return m_pItemNameTableFR;
				case "TH":
					return m_pItemNameTableTH;
				default:
                    return m_pItemNameTableENG;
            }
        }
    }
    #endregion

    #region AchievementTable
    /// <summary>
    /// Per-language achievement instances, filled by _LoadAchievement for the languages of the
    /// current operator.
    /// </summary>
    public static AchievementTable m_pAchievementTableENG = new AchievementTable();
    public static AchievementTable m_pAchievementTableTW = new AchievementTable();
    public static AchievementTable m_pAchievementTableCN = new AchievementTable();
    public static AchievementTable m_pAchievementTableKR = new AchievementTable();
    public static AchievementTable m_pAchievementTableJP = new AchievementTable();
	public static AchievementTable m_pAchievementTableDE = new AchievementTable();
	public static AchievementTable m_pAchievementTableFR = new AchievementTable();
	public static AchievementTable m_pAchievementTableTH = new AchievementTable();
    /// <summary>
    /// Uses the same CheckAllowLang mapping and English default as the other language-keyed
    /// getters.
    /// </summary>
    public static AchievementTable m_pAchievementTable
    {
        get
        {
            switch (CheckAllowLang(MutiLanguage.GetCurLanguage()))
            {
                case "ENG":
                    return m_pAchievementTableENG;
                case "TW":
                    return m_pAchievementTableTW;
                case "CN":
                    return m_pAchievementTableCN;
                case "KR":
                    return m_pAchievementTableKR;
                case "JP":
                    return m_pAchievementTableJP;
				case "DE":
					return m_pAchievementTableDE;
				case "FR":
					return m_pAchievementTableFR;
				case "TH":
					return m_pAchievementTableTH;
				default:
                    return m_pAchievementTableENG;
            }
        }
    }
    #endregion

    #region QuestTable
    /// <summary>
    /// Per-language quest text. The language-independent quest data lives in m_pQuestTable, which
    /// _LoadQuest loads first.
    /// </summary>
    public static QuestTextTable m_pQuestTextTableENG = new QuestTextTable();
    public static QuestTextTable m_pQuestTextTableTW = new QuestTextTable();
    public static QuestTextTable m_pQuestTextTableCN = new QuestTextTable();
    public static QuestTextTable m_pQuestTextTableKR = new QuestTextTable();
    public static QuestTextTable m_pQuestTextTableJP = new QuestTextTable();
	public static QuestTextTable m_pQuestTextTableDE = new QuestTextTable();
	public static QuestTextTable m_pQuestTextTableFR = new QuestTextTable();
	public static QuestTextTable m_pQuestTextTableTH = new QuestTextTable();
    /// <summary>
    /// Uses the same CheckAllowLang mapping and English default as the other language-keyed
    /// getters.
    /// </summary>
    public static QuestTextTable m_pQuestTextTable
    {
        get
        {
            switch (CheckAllowLang(MutiLanguage.GetCurLanguage()))
            {
                case "ENG":
                    return m_pQuestTextTableENG;
                case "TW":
                    return m_pQuestTextTableTW;
                case "CN":
                    return m_pQuestTextTableCN;
                case "KR":
                    return m_pQuestTextTableKR;
                case "JP":
                    return m_pQuestTextTableJP;
				case "DE":
					return m_pQuestTextTableDE;
				case "FR":
					return m_pQuestTextTableFR;
				case "TH":
					return m_pQuestTextTableTH;
				default:
                    return m_pQuestTextTableENG;
            }
        }
    }
	#endregion

	#region LevelTipTable
	/// <summary>
	/// Per-language level tips, filled by _LoadLevelTip.
	/// </summary>
	public static LevelTipTable m_pLevelTipTableENG = new LevelTipTable();
    public static LevelTipTable m_pLevelTipTableTW = new LevelTipTable();
    public static LevelTipTable m_pLevelTipTableCN = new LevelTipTable();
    public static LevelTipTable m_pLevelTipTableKR = new LevelTipTable();
    public static LevelTipTable m_pLevelTipTableJP = new LevelTipTable();
	public static LevelTipTable m_pLevelTipTableDE = new LevelTipTable();
	public static LevelTipTable m_pLevelTipTableFR = new LevelTipTable();
	public static LevelTipTable m_pLevelTipTableTH = new LevelTipTable();
    /// <summary>
    /// Uses the same CheckAllowLang mapping and English default as the other language-keyed
    /// getters.
    /// </summary>
    public static LevelTipTable m_pLevelTipTable
	{
		get
		{
            switch (CheckAllowLang(MutiLanguage.GetCurLanguage()))
            {
                case "ENG":
                    return m_pLevelTipTableENG;
                case "TW":
                    return m_pLevelTipTableTW;
                case "CN":
                    return m_pLevelTipTableCN;
                case "KR":
                    return m_pLevelTipTableKR;
                case "JP":
                    return m_pLevelTipTableJP;
				case "DE":
					return m_pLevelTipTableDE;
				case "FR":
					return m_pLevelTipTableFR;
				case "TH":
					return m_pLevelTipTableTH;
				default:
                    return m_pLevelTipTableENG;
            }
        }
    }
    #endregion

    #region StoreTable
    //Universal
    public static StoreTable m_pStoreTableUN = new StoreTable();
    //Korean
    public static StoreTable m_pStoreTableKR = new StoreTable();
    //Japanese
    public static StoreTable m_pStoreTableJP = new StoreTable();
    //Taiwan
    public static StoreTable m_pStoreTableTW = new StoreTable();
    //EU
    public static StoreTable m_pStoreTableEU = new StoreTable();
    //WoStore
    public static StoreTable m_pStoreTableWO = new StoreTable();
    //Taiwan IS
    public static StoreTable m_pStoreTableIS = new StoreTable();
    //Taiwan TWM
    public static StoreTable m_pStoreTableTWM = new StoreTable();
    //Taiwan CHT
    public static StoreTable m_pStoreTableCHT = new StoreTable();
	//INC
	public static StoreTable m_pStoreTableINC = new StoreTable();
	//泰國
	public static StoreTable m_pStoreTableTH = new StoreTable();
	//緬甸
	public static StoreTable m_pStoreTableMM = new StoreTable();
	//小米
	public static StoreTable m_pStoreTableXiaoMI = new StoreTable();
	//Global
	public static StoreTable m_pStoreTableGLOBAL = new StoreTable();

	/// <summary>
	/// Chosen by operator rather than by language, with one exception. Under INC, the raw current
	/// language (not passed through CheckAllowLang) selects the KR or JP instance, which _LoadStore
	/// fills from INC-specific files under INC, and any other language gets m_pStoreTableINC.
	/// OPERATOR_GENERAL has no case and returns m_pStoreTableUN.
	/// </summary>
	public static StoreTable m_pStoreTable
    {
        get
        {
            switch (Operator)
            {
                case OPERATOR.OPERATOR_KR:
                    return m_pStoreTableKR;
                case OPERATOR.OPERATOR_JP:
                    return m_pStoreTableJP;
                case OPERATOR.OPERATOR_TW:
                    return m_pStoreTableTW;
                case OPERATOR.OPERATOR_EU:
                    return m_pStoreTableEU;
                case OPERATOR.OPERATOR_WO:
                    return m_pStoreTableWO;
                case OPERATOR.OPERATOR_TW_TWM:
                    return m_pStoreTableTWM;
                case OPERATOR.OPERATOR_IS:
                    return m_pStoreTableIS;
                case OPERATOR.OPERATOR_TW_CHT:
                    return m_pStoreTableCHT;
				case OPERATOR.OPERATOR_INC:
					if(MutiLanguage.GetCurLanguage() == "KR"){
						return m_pStoreTableKR;
					}else if(MutiLanguage.GetCurLanguage() == "JP"){
						return m_pStoreTableJP;
					}else{
						return m_pStoreTableINC;
					}
				case OPERATOR.OPERATOR_TH:
					return m_pStoreTableTH;
				case OPERATOR.OPERATOR_MM:
					return m_pStoreTableMM;
				case OPERATOR.OPERATOR_XiaoMI:
					return m_pStoreTableXiaoMI;
				case OPERATOR.OPERATOR_GLOBAL:
					return m_pStoreTableGLOBAL;
				default:
                    return m_pStoreTableUN;
            }
        }
    }
    #endregion

    #region MiscTable
    //Universal
    public static CMiscTable m_pMiscTableUN = new CMiscTable();
    //WoStore
    public static CMiscTable m_pMiscTableWO = new CMiscTable();
    //Taiwan IS
    public static CMiscTable m_pMiscTableIS = new CMiscTable();
    //Taiwan TWM
    public static CMiscTable m_pMiscTableTWM = new CMiscTable();
    //Taiwan CHT
    public static CMiscTable m_pMiscTableCHT = new CMiscTable();
	//INC
	public static CMiscTable m_pMiscTableINC = new CMiscTable();
	//泰國
	public static CMiscTable m_pMiscTableTH = new CMiscTable();
	//緬甸
	public static CMiscTable m_pMiscTableMM = new CMiscTable();
	//小米
	public static CMiscTable m_pMiscTableXiaoMI = new CMiscTable();
	//Global
	public static CMiscTable m_pMiscTableGLOBAL = new CMiscTable();

    /// <summary>
    /// KR, JP, EU, TW and GENERAL have no case and share m_pMiscTableUN. _LoadMisc fills that
    /// instance from the root "misc_table" resource, not from an operator folder.
    /// </summary>
    public static CMiscTable m_pMiscTable
    {
        get
        {
            switch (Operator)
            {
                case OPERATOR.OPERATOR_WO:
                    return m_pMiscTableWO;
                case OPERATOR.OPERATOR_TW_TWM:
                    return m_pMiscTableTWM;
                case OPERATOR.OPERATOR_IS:
                    return m_pMiscTableIS;
                case OPERATOR.OPERATOR_TW_CHT:
                    return m_pMiscTableCHT;
				case OPERATOR.OPERATOR_INC:
					return m_pMiscTableINC;
				case OPERATOR.OPERATOR_TH:
					return m_pMiscTableTH;
				case OPERATOR.OPERATOR_MM:
					return m_pMiscTableMM;
				case OPERATOR.OPERATOR_XiaoMI:
					return m_pMiscTableXiaoMI;
				case OPERATOR.OPERATOR_GLOBAL:
					return m_pMiscTableGLOBAL;
				default:
                    return m_pMiscTableUN;
            }
        }
    }

    #endregion

    #region Monster Table
    //Universal
    public static CMonsterTable m_pMonsterTableUN = new CMonsterTable();
    //WoStore
    public static CMonsterTable m_pMonsterTableWO = new CMonsterTable();
    //Taiwan IS
    public static CMonsterTable m_pMonsterTableIS = new CMonsterTable();
    //Taiwan TWM
    public static CMonsterTable m_pMonsterTableTWM = new CMonsterTable();
    //Taiwan CHT
    public static CMonsterTable m_pMonsterTableCHT = new CMonsterTable();
	//INC
	public static CMonsterTable m_pMonsterTableINC = new CMonsterTable();
	//泰國
	public static CMonsterTable m_pMonsterTableTH = new CMonsterTable();
	//緬甸
	public static CMonsterTable m_pMonsterTableMM = new CMonsterTable();
	//小米
	public static CMonsterTable m_pMonsterTableXiaoMI = new CMonsterTable();
	//Global
	public static CMonsterTable m_pMonsterTableGLOBAL = new CMonsterTable();
	/// <summary>
	/// Uses the same operator mapping as m_pMiscTable. KR, JP, EU, TW and GENERAL share
	/// m_pMonsterTableUN, which is loaded from the root "monster_table" resource.
	/// </summary>
	public static CMonsterTable m_pMonsterTable
    {
        get
        {
            switch (Operator)
            {
                case OPERATOR.OPERATOR_WO:
                    return m_pMonsterTableWO;
                case OPERATOR.OPERATOR_TW_TWM:
                    return m_pMonsterTableTWM;
                case OPERATOR.OPERATOR_IS:
                    return m_pMonsterTableIS;
                case OPERATOR.OPERATOR_TW_CHT:
                    return m_pMonsterTableCHT;
				case OPERATOR.OPERATOR_INC:
					return m_pMonsterTableINC;
				case OPERATOR.OPERATOR_TH:
					return m_pMonsterTableTH;
				case OPERATOR.OPERATOR_MM:
					return m_pMonsterTableMM;
				case OPERATOR.OPERATOR_XiaoMI:
					return m_pMonsterTableXiaoMI;
				case OPERATOR.OPERATOR_GLOBAL:
					return m_pMonsterTableGLOBAL;
				default:
                    return m_pMonsterTableUN;
            }
        }
    }

    #endregion Monster Table

    #region PvPTable
    #region Reward Table
    //Universal
    public static CArenaRewardTable m_pArenaRewardUN = new CArenaRewardTable();
    //WoStore
    public static CArenaRewardTable m_pArenaRewardWO = new CArenaRewardTable();
    //Taiwan IS
    public static CArenaRewardTable m_pArenaRewardIS = new CArenaRewardTable();
    //Taiwan TWM
    public static CArenaRewardTable m_pArenaRewardTWM = new CArenaRewardTable();
    //Taiwan CHT
    public static CArenaRewardTable m_pArenaRewardCHT = new CArenaRewardTable();
	//INC
	public static CArenaRewardTable m_pArenaRewardINC = new CArenaRewardTable();
	//泰國
	public static CArenaRewardTable m_pArenaRewardTH = new CArenaRewardTable();
	//緬甸
	public static CArenaRewardTable m_pArenaRewardMM = new CArenaRewardTable();
	//小米
	public static CArenaRewardTable m_pArenaRewardXiaoMI = new CArenaRewardTable();
	//Global
	public static CArenaRewardTable m_pArenaRewardGLOBAL = new CArenaRewardTable();

	/// <summary>
	/// Uses the same operator mapping as m_pMiscTable. Operators without a case get
	/// m_pArenaRewardUN, which is loaded from the root "Arena_Reward" resource.
	/// </summary>
	public static CArenaRewardTable m_pArenaRewardTable
    {
        get
        {
            switch (Operator)
            {
                case OPERATOR.OPERATOR_WO:
                    return m_pArenaRewardWO;
                case OPERATOR.OPERATOR_TW_TWM:
                    return m_pArenaRewardTWM;
                case OPERATOR.OPERATOR_IS:
                    return m_pArenaRewardIS;
                case OPERATOR.OPERATOR_TW_CHT:
                    return m_pArenaRewardCHT;
				case OPERATOR.OPERATOR_INC:
					return m_pArenaRewardINC;
				case OPERATOR.OPERATOR_TH:
					return m_pArenaRewardTH;
				case OPERATOR.OPERATOR_MM:
					return m_pArenaRewardMM;
				case OPERATOR.OPERATOR_XiaoMI:
					return m_pArenaRewardXiaoMI;
				case OPERATOR.OPERATOR_GLOBAL:
					return m_pArenaRewardGLOBAL;
				default:
                    return m_pArenaRewardUN;
            }
        }
    }
    #endregion Reward Table

    #region Condition Table
    //Universal
    public static CArenaConditionTable m_pArenaConditionUN = new CArenaConditionTable();
    //WoStore
    public static CArenaConditionTable m_pArenaConditionWO = new CArenaConditionTable();
    //Taiwan IS
    public static CArenaConditionTable m_pArenaConditionIS = new CArenaConditionTable();
    //Taiwan TWM
    public static CArenaConditionTable m_pArenaConditionTWM = new CArenaConditionTable();
    //Taiwan CHT
    public static CArenaConditionTable m_pArenaConditionCHT = new CArenaConditionTable();
	//INC
	public static CArenaConditionTable m_pArenaConditionINC = new CArenaConditionTable();
	//泰國
	public static CArenaConditionTable m_pArenaConditionTH = new CArenaConditionTable();
	//緬甸
	public static CArenaConditionTable m_pArenaConditionMM = new CArenaConditionTable();
	//小米
	public static CArenaConditionTable m_pArenaConditionXiaoMI = new CArenaConditionTable();
	//Global
	public static CArenaConditionTable m_pArenaConditionGLOBAL = new CArenaConditionTable();

	/// <summary>
	/// Uses the same operator mapping as m_pMiscTable. Operators without a case get
	/// m_pArenaConditionUN, which is loaded from the root "Arena_Condition" resource.
	/// </summary>
	public static CArenaConditionTable m_pArenaConditionTable
    {
        get
        {
            switch (Operator)
            {
                case OPERATOR.OPERATOR_WO:
                    return m_pArenaConditionWO;
                case OPERATOR.OPERATOR_TW_TWM:
                    return m_pArenaConditionTWM;
                case OPERATOR.OPERATOR_IS:
                    return m_pArenaConditionIS;
                case OPERATOR.OPERATOR_TW_CHT:
                    return m_pArenaConditionCHT;
				case OPERATOR.OPERATOR_INC:
					return m_pArenaConditionINC;
				case OPERATOR.OPERATOR_TH:
					return m_pArenaConditionTH;
				case OPERATOR.OPERATOR_MM:
					return m_pArenaConditionMM;
				case OPERATOR.OPERATOR_XiaoMI:
					return m_pArenaConditionXiaoMI;
				case OPERATOR.OPERATOR_GLOBAL:
					return m_pArenaConditionGLOBAL;
				default:
                    return m_pArenaConditionUN;
            }
        }
    }
    #endregion Condition Table
    #endregion PvPTable
    #endregion Table Define

    #region Load Setting
    /// <summary>
    /// Becomes true only on the last step of the ReadyToUse sequence. If any step throws before
    /// then, the flag stays false and the next read repeats every step from the start, including
    /// ReadyForKey.
    /// </summary>
    static bool m_bReady = false;

    /// <summary>
    /// Convenience overload that passes false for replaceComma.
    /// </summary>
    public static bool LoadTable(GUtTableLoader table, string assetName)
    {
        return LoadTable(table, assetName, false);
    }

    /// <summary>
    /// Loads a TextAsset by its Resources path (relative to a Resources folder, without an
    /// extension) and passes its text to table.ParseText with true as the second argument. Returns
    /// false and logs an error when the asset is missing, when it is not a TextAsset, or when
    /// parsing fails. Most callers ignore the result; _LoadItemData uses it to fall back to a
    /// second path.
    /// </summary>
    public static bool LoadTable(GUtTableLoader table, string assetName, bool replaceComma)
    {
        TextAsset textAsset = Resources.Load(assetName) as TextAsset;
        if (textAsset == null || !table.ParseText(textAsset.text, true))
        {
            UnityEngine.Debug.LogError(string.Format("Load {0} Failed", assetName));
            return false;
        }
        return true;
    }

    /// <summary>
    /// Applies the current operator's flags, SDK keys and payment entries. Every OPERATOR value has
    /// its own case. It only assigns what its case lists and resets nothing, so running it again
    /// after Operator changes layers the new operator's settings over the old ones. ReadyToUse
    /// calls it first, before any table is loaded.
    /// </summary>
    public static void ReadyForKey()
    {
        switch (Operator)
        {
            case OPERATOR.OPERATOR_EU:
                // The indexer adds the key or overwrites its value and never throws.
                // Dictionary.Add, used by the GENERAL, KR and JP cases, throws on a duplicate key,
                // which is why those calls are guarded by ContainsKey.
                PaymentMethod[EPayment.GOOGLEPLAY] = true;
                UseTapjoy = true;
                UseTapjoyAD = false;
                TapjoyAppID = "YOUR_TAPJOY_APP_ID_EU";
                TapjoySecretKey = "YOUR_TAPJOY_SECRET_KEY_EU";
                UseMADS = true;
                UseDynamicIAPDisplay = true;
                FacebookAppID = "YOUR_FACEBOOK_APP_ID_EU";
                FaceBookURL = "http://facebook.com/example-publisher";
                AppleStoreURL = "https://itunes.apple.com/us/app/apocalypse-knights/idYOUR_APPLE_APP_ID_EU?ls=1&mt=8";
                AppID = "YOUR_APPLE_APP_ID_EU";
                GooglePlay.PublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY_EU";
                // GooglePlayIAB receives whatever GooglePlay.PublicKey holds at this point, so the
                // line must follow the assignment above for both to carry the same key.
                GooglePlayIAB.PublicKey = GooglePlay.PublicKey;
                break;
            case OPERATOR.OPERATOR_GENERAL:
                useiClound = true;
                if (!PaymentMethod.ContainsKey(EPayment.GOOGLEPLAY))
                {
                    PaymentMethod.Add(EPayment.GOOGLEPLAY, true);
                }
                // GENERAL also enables useiClound, which no other case sets.
                Arena02 = true;
                string publicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY_GENERAL";
                GooglePlay.PublicKey = publicKey;
                GooglePlayIAB.PublicKey = publicKey;
                break;
            case OPERATOR.OPERATOR_TW:
                Arena02 = true;
                break;
            case OPERATOR.OPERATOR_WO:
                UseFriend = false;
                UseBackupData = false;
                Use_WO_Func = true;
                break;
            case OPERATOR.OPERATOR_KR:
                if (!PaymentMethod.ContainsKey(EPayment.TSTORE))
                {
                    PaymentMethod.Add(EPayment.TSTORE, true);
                }
                FacebookAppID = "YOUR_FACEBOOK_APP_ID_ASIA";
                AppleStoreURL = "https://itunes.apple.com/kr/app/idYOUR_APPLE_APP_ID_KR";
                AppID = "YOUR_APPLE_APP_ID_KR";
                break;
            case OPERATOR.OPERATOR_JP:
                if (!PaymentMethod.ContainsKey(EPayment.TSTORE))
                {
                    PaymentMethod.Add(EPayment.TSTORE, true);
                }
                FacebookAppID = "YOUR_FACEBOOK_APP_ID_ASIA";
                AppleStoreURL = "https://itunes.apple.com/jp/app/idYOUR_APPLE_APP_ID_JP";
                AppID = "YOUR_APPLE_APP_ID_JP";
                break;
            case OPERATOR.OPERATOR_IS:
                CheckUpdate = true;
                // The MCC is read only in the IS case and is compared as a string.
                string mcc = ServerInterface.GetMCC();
                PaymentMethod[EPayment.GOOGLEPLAY] = true;
                // TWM payment is added alongside Google Play only when the MCC string is exactly
                // "466". Any other value, including an empty string, leaves GOOGLEPLAY as the only
                // entry.
                if (mcc == "466")
                {
                    UnityEngine.Debug.Log("MCC = 466, add TWM payment");
                    PaymentMethod[EPayment.TWM] = true;
                }
                UseTapjoy = true;
                Use_WO_Func = true;
                // Use_WO_Func was set to true on the line above, so Arena02 is always enabled in
                // this case. The same sequence appears in the TW_TWM, TW_CHT and INC cases.
                if (Use_WO_Func)
                {
                    Arena02 = true;
                }
                UseAsyncPvP = true;
                UseServerBonusAction = true;
                GooglePlay.PublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY_IS";
                GooglePlayIAB.PublicKey = GooglePlay.PublicKey;
                TapjoyAppID = "YOUR_TAPJOY_APP_ID_IS";
                TapjoySecretKey = "YOUR_TAPJOY_SECRET_KEY_IS";
                UseFacebookAD = true;
                // This assigns the backing field through the setter. The getter may report true
                // regardless, because of its other conditions.
                UseJoystick = true;
                break;
            case OPERATOR.OPERATOR_TW_TWM:
                Use_WO_Func = true;
                if (Use_WO_Func)
                {
                    Arena02 = true;
                }
                break;
            case OPERATOR.OPERATOR_TW_CHT:
                Use_WO_Func = true;
                if (Use_WO_Func)
                {
                    Arena02 = true;
                }
                UseTapjoy = true;
                TapjoyAppID = "YOUR_TAPJOY_APP_ID_CHT";
                TapjoySecretKey = "YOUR_TAPJOY_SECRET_KEY_CHT";
                // TW_CHT is the only operator that registers the CHT payment channel.
                PaymentMethod[EPayment.CHT] = true;
                break;
            case OPERATOR.OPERATOR_INC:
                PaymentMethod[EPayment.GOOGLEPLAY] = true;
                GooglePlay.PublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY_INC";
                GooglePlayIAB.PublicKey = GooglePlay.PublicKey;
                FacebookAppID = "YOUR_FACEBOOK_APP_ID_ASIA";
                Use_WO_Func = true;
                if (Use_WO_Func)
                {
                    Arena02 = true;
                }
                break;
            case OPERATOR.OPERATOR_TH:
                // TH turns on both bonus-action flags, Tapjoy, both arena flags and asynchronous
                // PvP, and turns off serial numbers. It registers no payment method.
                UseServerBonusAction = true;
                UseClientBonusAction = true;
                UseTapjoy = true;
                Arena02 = true;
                Arena04 = true;
                UseSerialNumber = false;
                UseAsyncPvP = true;
                break;
            case OPERATOR.OPERATOR_MM:
                // MM and XiaoMI share the WO pattern: friends and backup data are turned off,
                // Use_WO_Func and Arena02 are turned on, and each adds its own payment channel.
                PaymentMethod[EPayment.CMGC] = true;
                UseFriend = false;
                UseBackupData = false;
                Use_WO_Func = true;
                Arena02 = true;
                break;
            case OPERATOR.OPERATOR_XiaoMI:
                PaymentMethod[EPayment.XiaoMI] = true;
                UseFriend = false;
                UseBackupData = false;
                Use_WO_Func = true;
                Arena02 = true;
                break;
            case OPERATOR.OPERATOR_GLOBAL:
                // GLOBAL registers Google Play, copies its public key to GooglePlayIAB, and
                // applies the same feature set as TH with UseFriend also turned off.
                PaymentMethod[EPayment.GOOGLEPLAY] = true;
                GooglePlay.PublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY_GLOBAL";
                GooglePlayIAB.PublicKey = GooglePlay.PublicKey;
                UseServerBonusAction = true;
                UseClientBonusAction = true;
                UseFriend = false;
                UseTapjoy = true;
                Arena02 = true;
                Arena04 = true;
                UseSerialNumber = false;
                UseAsyncPvP = true;
                break;
        }
    }

    /// <summary>
    /// Runs the one-time startup load on first access and returns true on every path, so callers
    /// use it both as a guard and as the load trigger. The steps run in a fixed order: operator
    /// keys, then player-pref initialization, all tables, the bsc files, the language correction,
    /// and finally pcMode.
    /// </summary>
    public static bool ReadyToUse
    {
        get
        {
            if (!m_bReady)
            {
                //Select Operator Key
                ReadyForKey();

                //check player prefs
                MPlayerPrefab.CheckInit();

                //Load UIContent
                _LoadUIContent();

                //Load Item
                _LoadItem();

                //Load Store Text
                _LoadStore();

                //Load Player Level Exp
                LoadTable(m_pPlayerLevelTable, "player_level");

                //Load LV
                LoadTable(m_pPlayerAttrLevelTable, "player_attr_level");

                //load monster table
                _LoadMonsterTable();

                //load Misc
                _LoadMisc();

                //Load Influence
                LoadTable(m_pInfluenceTable, "Influence");

                //Load PoseRate
                LoadTable(m_pPoseRateTable, "pose_rate");

                //Load Pose
                LoadTable(m_pPoseTable, "pose");

                //Load Skill
                LoadTable(m_pSkillTable, "skill");

                //Load Horse Skill
                LoadTable(m_pHorseSkillTable, "horse_skill");

                //Load FriendBonus
                LoadTable(m_pFriendBonusTable, "friend_bonus");

                //Load Achievement
                _LoadAchievement();

                //Load Quest And Reward Table
                _LoadQuest();

                // Quest rewards load from the Resources root for every operator, unlike the quest
                // texts, which load from the operator folder.
                LoadTable(m_pQuestRewardTable, "quest_reward_table");

                //Load ScoreNPCTable
                LoadTable(m_pScoreNPCTable, "score_npc_table");
                // The "_cht" score table is loaded for every operator, not only the Taiwan ones.
                LoadTable(m_pScoreNPCTableTW, "score_npc_table_cht");
				
				//Load Level Tip
				_LoadLevelTip();

                //Load Arena Reward Rate
                _LoadArenaReward();

                //Load Arena Condition
                _LoadArenaCondition();

                //Load BscData
                UnityEngine.Object[] bscTextAssets =
                    Resources.LoadAll("bsc", typeof(TextAsset));

                // Every TextAsset under Resources/bsc is handed to m_pBscData by asset name only.
                // A failed file is logged and skipped, and the loop continues with the rest.
                for (int i = 0; i < bscTextAssets.Length; i++)
                {
                    string fileName = bscTextAssets[i].name;
                    bool ok = m_pBscData.ParseFromFile(fileName);
                    if (!ok)
                    {
                        UnityEngine.Debug.Log("Load " + fileName + ".txt Fail");
                    }
                }

                // Writes the corrected language back, so MutiLanguage agrees with what the getters
                // return. For example, under OPERATOR_GLOBAL a saved "DE" becomes "ENG".
                // SetCurLanguage is called only when the value actually changes.
                string language = MutiLanguage.GetCurLanguage();
                string allowLang = CheckAllowLang(language);
                if (language != allowLang)
                {
                    MutiLanguage.SetCurLanguage(allowLang);
                }

                // Mobile platforms get pcMode false. Desktop and editor runs get true, which also
                // forces UseFriend off after ReadyForKey may have enabled it.
                pcMode = !Application.isMobilePlatform;
                if (pcMode)
                {
                    UseFriend = false;
                }

                // Set last, so a read during the loading steps above does not yet see the load as
                // finished.
                m_bReady = true;
            }

            return true;
        }
    }

    /// <summary>
    /// Fills the per-language UI tables from the folder named by OperatorString; for example, under
    /// GLOBAL the English file is "GLOBAL/ui_content_eng". IS, TH and GLOBAL also load JP and KR
    /// files with the "_JP_jp" and "_KR_kr" names, but inside their own folder. Languages an
    /// operator does not load stay unloaded, which is why the getter maps the language through
    /// CheckAllowLang first.
    /// </summary>
    private static void _LoadUIContent()
    {
        switch (Operator)
        {
            case OPERATOR.OPERATOR_GENERAL:
                LoadTable(m_pUIContentTableENG, OperatorString() + "/ui_content_eng");
                LoadTable(m_pUIContentTableTW, OperatorString() + "/ui_content_cht");
                LoadTable(m_pUIContentTableCN, OperatorString() + "/ui_content_cn");
                break;
            case OPERATOR.OPERATOR_TW:
                LoadTable(m_pUIContentTableENG, OperatorString() + "/ui_content_TW_eng");
                LoadTable(m_pUIContentTableTW, OperatorString() + "/ui_content_TW_cht");
                break;
            case OPERATOR.OPERATOR_EU:
                LoadTable(m_pUIContentTableENG, OperatorString() + "/ui_content_EU_eng");
                LoadTable(m_pUIContentTableDE, OperatorString() + "/ui_content_EU_de");
                LoadTable(m_pUIContentTableFR, OperatorString() + "/ui_content_EU_fr");
                break;
            case OPERATOR.OPERATOR_JP:
                LoadTable(m_pUIContentTableENG, OperatorString() + "/ui_content_JP_eng");
                LoadTable(m_pUIContentTableJP, OperatorString() + "/ui_content_JP_jp");
                break;
            case OPERATOR.OPERATOR_KR:
                LoadTable(m_pUIContentTableENG, OperatorString() + "/ui_content_KR_eng");
                LoadTable(m_pUIContentTableKR, OperatorString() + "/ui_content_KR_kr");
                break;
            case OPERATOR.OPERATOR_WO:
                LoadTable(m_pUIContentTableENG, OperatorString() + "/ui_content_WO_eng");
                LoadTable(m_pUIContentTableTW, OperatorString() + "/ui_content_WO_cht");
                LoadTable(m_pUIContentTableCN, OperatorString() + "/ui_content_WO_cn");
                break;
            case OPERATOR.OPERATOR_TW_TWM:
                LoadTable(m_pUIContentTableENG, OperatorString() + "/ui_content_TWM_eng");
                LoadTable(m_pUIContentTableTW, OperatorString() + "/ui_content_TWM_cht");
                LoadTable(m_pUIContentTableCN, OperatorString() + "/ui_content_TWM_cn");
                break;
            case OPERATOR.OPERATOR_IS:
                LoadTable(m_pUIContentTableENG, OperatorString() + "/ui_content_IS_eng");
                LoadTable(m_pUIContentTableTW, OperatorString() + "/ui_content_IS_cht");
                LoadTable(m_pUIContentTableCN, OperatorString() + "/ui_content_IS_cn");
				LoadTable(m_pUIContentTableTH, OperatorString() + "/ui_content_th");
                LoadTable(m_pUIContentTableJP, OperatorString() + "/ui_content_JP_jp");
                LoadTable(m_pUIContentTableKR, OperatorString() + "/ui_content_KR_kr");
                break;
            case OPERATOR.OPERATOR_TW_CHT:
                LoadTable(m_pUIContentTableENG, OperatorString() + "/ui_content_CHT_eng");
                LoadTable(m_pUIContentTableTW, OperatorString() + "/ui_content_CHT_cht");
                LoadTable(m_pUIContentTableCN, OperatorString() + "/ui_content_CHT_cn");
                break;
			case OPERATOR.OPERATOR_INC:
                LoadTable(m_pUIContentTableENG, OperatorString() + "/ui_content_INC_eng");
				LoadTable(m_pUIContentTableKR, OperatorString() + "/ui_content_INC_kr");
				LoadTable(m_pUIContentTableJP, OperatorString() + "/ui_content_INC_jp");
                break;
			case OPERATOR.OPERATOR_TH:
				LoadTable(m_pUIContentTableENG, OperatorString() + "/ui_content_eng");
				LoadTable(m_pUIContentTableTW, OperatorString() + "/ui_content_cht");
				LoadTable(m_pUIContentTableCN, OperatorString() + "/ui_content_cn");
				LoadTable(m_pUIContentTableTH, OperatorString() + "/ui_content_th");
				LoadTable(m_pUIContentTableJP, OperatorString() + "/ui_content_JP_jp");
				LoadTable(m_pUIContentTableKR, OperatorString() + "/ui_content_KR_kr");
			break;
			case OPERATOR.OPERATOR_MM:
				LoadTable(m_pUIContentTableENG, OperatorString() + "/ui_content_eng");
				LoadTable(m_pUIContentTableTW, OperatorString() + "/ui_content_cht");
				LoadTable(m_pUIContentTableCN, OperatorString() + "/ui_content_cn");
				break;
			case OPERATOR.OPERATOR_XiaoMI:
				LoadTable(m_pUIContentTableENG, OperatorString() + "/ui_content_XiaoMI_eng");
				LoadTable(m_pUIContentTableCN, OperatorString() + "/ui_content_XiaoMI_cn");
			break;
			case OPERATOR.OPERATOR_GLOBAL:
				LoadTable(m_pUIContentTableENG, OperatorString() + "/ui_content_eng");
				LoadTable(m_pUIContentTableTW, OperatorString() + "/ui_content_cht");
				LoadTable(m_pUIContentTableCN, OperatorString() + "/ui_content_cn");
				LoadTable(m_pUIContentTableTH, OperatorString() + "/ui_content_th");
				LoadTable(m_pUIContentTableJP, OperatorString() + "/ui_content_JP_jp");
				LoadTable(m_pUIContentTableKR, OperatorString() + "/ui_content_KR_kr");
				break;
		}
    }

    /// <summary>
    /// Loads item data before item names. The name files follow the same per-operator language sets
    /// as _LoadUIContent.
    /// </summary>
    private static void _LoadItem()
    {
        _LoadItemData();
        switch (Operator)
        {
            case OPERATOR.OPERATOR_GENERAL:
                LoadTable(m_pItemNameTableENG, OperatorString() + "/item_name_eng");
                LoadTable(m_pItemNameTableTW, OperatorString() + "/item_name_cht");
                LoadTable(m_pItemNameTableCN, OperatorString() + "/item_name_cn");
                break;
            case OPERATOR.OPERATOR_TW:
                LoadTable(m_pItemNameTableENG, OperatorString() + "/item_name_TW_eng");
                LoadTable(m_pItemNameTableTW, OperatorString() + "/item_name_TW_cht");
                break;
            case OPERATOR.OPERATOR_KR:
                LoadTable(m_pItemNameTableENG, OperatorString() + "/item_name_KR_eng");
                LoadTable(m_pItemNameTableKR, OperatorString() + "/item_name_KR_kr");
                break;
            case OPERATOR.OPERATOR_JP:
                LoadTable(m_pItemNameTableENG, OperatorString() + "/item_name_JP_eng");
                LoadTable(m_pItemNameTableJP, OperatorString() + "/item_name_JP_jp");
                break;
            case OPERATOR.OPERATOR_EU:
                LoadTable(m_pItemNameTableENG, OperatorString() + "/item_name_EU_eng");
                LoadTable(m_pItemNameTableDE, OperatorString() + "/item_name_EU_de");
                LoadTable(m_pItemNameTableFR, OperatorString() + "/item_name_EU_fr");
                break;
            case OPERATOR.OPERATOR_WO:
                LoadTable(m_pItemNameTableENG, OperatorString() + "/item_name_WO_eng");
                LoadTable(m_pItemNameTableTW, OperatorString() + "/item_name_WO_cht");
                LoadTable(m_pItemNameTableCN, OperatorString() + "/item_name_WO_cn");
                break;
            case OPERATOR.OPERATOR_TW_TWM:
                LoadTable(m_pItemNameTableENG, OperatorString() + "/item_name_TWM_eng");
                LoadTable(m_pItemNameTableTW, OperatorString() + "/item_name_TWM_cht");
                LoadTable(m_pItemNameTableCN, OperatorString() + "/item_name_TWM_cn");
                break;
            case OPERATOR.OPERATOR_IS:
                LoadTable(m_pItemNameTableENG, OperatorString() + "/item_name_IS_eng");
                LoadTable(m_pItemNameTableTW, OperatorString() + "/item_name_IS_cht");
                LoadTable(m_pItemNameTableCN, OperatorString() + "/item_name_IS_cn");
				LoadTable(m_pItemNameTableTH, OperatorString() + "/item_name_th");
                LoadTable(m_pItemNameTableJP, OperatorString() + "/item_name_JP_jp");
                LoadTable(m_pItemNameTableKR, OperatorString() + "/item_name_KR_kr");
                break;
            case OPERATOR.OPERATOR_TW_CHT:
                LoadTable(m_pItemNameTableENG, OperatorString() + "/item_name_CHT_eng");
                LoadTable(m_pItemNameTableTW, OperatorString() + "/item_name_CHT_cht");
                LoadTable(m_pItemNameTableCN, OperatorString() + "/item_name_CHT_cn");
                break;
			case OPERATOR.OPERATOR_INC:
                LoadTable(m_pItemNameTableENG, OperatorString() + "/item_name_INC_eng");
				LoadTable(m_pItemNameTableKR, OperatorString() + "/item_name_INC_kr");
				LoadTable(m_pItemNameTableJP, OperatorString() + "/item_name_INC_jp");
                break;
			case OPERATOR.OPERATOR_TH:
				LoadTable(m_pItemNameTableENG, OperatorString() + "/item_name_eng");
				LoadTable(m_pItemNameTableTW, OperatorString() + "/item_name_cht");
				LoadTable(m_pItemNameTableCN, OperatorString() + "/item_name_cn");
				LoadTable(m_pItemNameTableTH, OperatorString() + "/item_name_th");
				LoadTable(m_pItemNameTableJP, OperatorString() + "/item_name_JP_jp");
				LoadTable(m_pItemNameTableKR, OperatorString() + "/item_name_KR_kr");
			break;
			case OPERATOR.OPERATOR_MM:
				LoadTable(m_pItemNameTableENG, OperatorString() + "/item_name_eng");
				LoadTable(m_pItemNameTableTW, OperatorString() + "/item_name_cht");
				LoadTable(m_pItemNameTableCN, OperatorString() + "/item_name_cn");
				break;
			case OPERATOR.OPERATOR_XiaoMI:
				LoadTable(m_pItemNameTableENG, OperatorString() + "/item_name_XiaoMI_eng");
				LoadTable(m_pItemNameTableCN, OperatorString() + "/item_name_XiaoMI_cn");
			break;
		case OPERATOR.OPERATOR_GLOBAL:
				LoadTable(m_pItemNameTableENG, OperatorString() + "/item_name_eng");
				LoadTable(m_pItemNameTableTW, OperatorString() + "/item_name_cht");
				LoadTable(m_pItemNameTableCN, OperatorString() + "/item_name_cn");
				LoadTable(m_pItemNameTableTH, OperatorString() + "/item_name_th");
				LoadTable(m_pItemNameTableJP, OperatorString() + "/item_name_JP_jp");
				LoadTable(m_pItemNameTableKR, OperatorString() + "/item_name_KR_kr");
				break;
		}
    }

    /// <summary>
    /// Only XiaoMI first tries its own folder ("XiaoMI/item_table"). If that fails, LoadTable logs
    /// an error and the root "item_table" is loaded instead. Every other operator uses the root
    /// file directly.
    /// </summary>
    private static void _LoadItemData()
    {
        switch (Operator)
        {
			case OPERATOR.OPERATOR_XiaoMI:
				if(!LoadTable(m_pItemTable, OperatorString() + "/item_table"))
					LoadTable(m_pItemTable, "item_table");
				break;
			default:
                LoadTable(m_pItemTable, "item_table");
                break;
        }
    }

    /// <summary>
    /// Follows the same per-operator language sets and folder naming as _LoadUIContent, filling the
    /// achievement instances.
    /// </summary>
    private static void _LoadAchievement()
    {
        switch (Operator)
        {
            case OPERATOR.OPERATOR_GENERAL:
                LoadTable(m_pAchievementTableENG, OperatorString() + "/achievement_table_eng");
                LoadTable(m_pAchievementTableTW, OperatorString() + "/achievement_table_cht");
                LoadTable(m_pAchievementTableCN, OperatorString() + "/achievement_table_cn");
                break;
            case OPERATOR.OPERATOR_TW:
                LoadTable(m_pAchievementTableENG, OperatorString() + "/achievement_table_TW_eng");
                LoadTable(m_pAchievementTableTW, OperatorString() + "/achievement_table_cht");
                break;
            case OPERATOR.OPERATOR_KR:
                LoadTable(m_pAchievementTableENG, OperatorString() + "/achievement_table_KR_eng");
                LoadTable(m_pAchievementTableKR, OperatorString() + "/achievement_table_KR_kr");
                break;
            case OPERATOR.OPERATOR_JP:
                LoadTable(m_pAchievementTableENG, OperatorString() + "/achievement_table_JP_eng");
                LoadTable(m_pAchievementTableJP, OperatorString() + "/achievement_table_JP_jp");
                break;
            case OPERATOR.OPERATOR_EU:
                LoadTable(m_pAchievementTableENG, OperatorString() + "/achievement_table_EU_eng");
                LoadTable(m_pAchievementTableDE, OperatorString() + "/achievement_table_EU_de");
                LoadTable(m_pAchievementTableFR, OperatorString() + "/achievement_table_EU_fr");
                break;
            case OPERATOR.OPERATOR_WO:
                LoadTable(m_pAchievementTableENG, OperatorString() + "/achievement_table_WO_eng");
                LoadTable(m_pAchievementTableTW, OperatorString() + "/achievement_table_WO_cht");
                LoadTable(m_pAchievementTableCN, OperatorString() + "/achievement_table_WO_cn");
                break;
            case OPERATOR.OPERATOR_TW_TWM:
                LoadTable(m_pAchievementTableENG, OperatorString() + "/achievement_table_TWM_eng");
                LoadTable(m_pAchievementTableTW, OperatorString() + "/achievement_table_TWM_cht");
                LoadTable(m_pAchievementTableCN, OperatorString() + "/achievement_table_TWM_cn");
                break;
            case OPERATOR.OPERATOR_IS:
                LoadTable(m_pAchievementTableENG, OperatorString() + "/achievement_table_IS_eng");
                LoadTable(m_pAchievementTableTW, OperatorString() + "/achievement_table_IS_cht");
                LoadTable(m_pAchievementTableCN, OperatorString() + "/achievement_table_IS_cn");
				LoadTable(m_pAchievementTableTH, OperatorString() + "/achievement_table_th");
                LoadTable(m_pAchievementTableJP, OperatorString() + "/achievement_table_JP_jp");
                LoadTable(m_pAchievementTableKR, OperatorString() + "/achievement_table_KR_kr");
                break;
            case OPERATOR.OPERATOR_TW_CHT:
                LoadTable(m_pAchievementTableENG, OperatorString() + "/achievement_table_CHT_eng");
                LoadTable(m_pAchievementTableTW, OperatorString() + "/achievement_table_CHT_cht");
                LoadTable(m_pAchievementTableCN, OperatorString() + "/achievement_table_CHT_cn");
                break;
			case OPERATOR.OPERATOR_INC:
                LoadTable(m_pAchievementTableENG, OperatorString() + "/achievement_table_INC_eng");
				LoadTable(m_pAchievementTableKR, OperatorString() + "/achievement_table_INC_kr");
				LoadTable(m_pAchievementTableJP, OperatorString() + "/achievement_table_INC_jp");
                break;
			case OPERATOR.OPERATOR_TH:
				LoadTable(m_pAchievementTableENG, OperatorString() + "/achievement_table_eng");
				LoadTable(m_pAchievementTableTW, OperatorString() + "/achievement_table_cht");
				LoadTable(m_pAchievementTableCN, OperatorString() + "/achievement_table_cn");
				LoadTable(m_pAchievementTableTH, OperatorString() + "/achievement_table_th");
				LoadTable(m_pAchievementTableJP, OperatorString() + "/achievement_table_JP_jp");
				LoadTable(m_pAchievementTableKR, OperatorString() + "/achievement_table_KR_kr");
			break;
			case OPERATOR.OPERATOR_MM:
				LoadTable(m_pAchievementTableENG, OperatorString() + "/achievement_table_eng");
				LoadTable(m_pAchievementTableTW, OperatorString() + "/achievement_table_cht");
				LoadTable(m_pAchievementTableCN, OperatorString() + "/achievement_table_cn");
				break;
			case OPERATOR.OPERATOR_XiaoMI:
				LoadTable(m_pAchievementTableENG, OperatorString() + "/achievement_table_XiaoMI_eng");
				LoadTable(m_pAchievementTableCN, OperatorString() + "/achievement_table_XiaoMI_cn");
				break;
			case OPERATOR.OPERATOR_GLOBAL:
				LoadTable(m_pAchievementTableENG, OperatorString() + "/achievement_table_eng");
				LoadTable(m_pAchievementTableTW, OperatorString() + "/achievement_table_cht");
				LoadTable(m_pAchievementTableCN, OperatorString() + "/achievement_table_cn");
				LoadTable(m_pAchievementTableTH, OperatorString() + "/achievement_table_th");
				LoadTable(m_pAchievementTableJP, OperatorString() + "/achievement_table_JP_jp");
				LoadTable(m_pAchievementTableKR, OperatorString() + "/achievement_table_KR_kr");
				break;
		}
    }

    /// <summary>
    /// The quest table itself is shared and loaded from the Resources root for every operator. Only
    /// the quest texts come from the operator folder.
    /// </summary>
    private static void _LoadQuest()
    {
        LoadTable(m_pQuestTable, "quest_table");
        switch (Operator)
        {
            case OPERATOR.OPERATOR_GENERAL:
                LoadTable(m_pQuestTextTableENG, OperatorString() + "/quest_text_table_eng");
                LoadTable(m_pQuestTextTableTW, OperatorString() + "/quest_text_table_cht");
                LoadTable(m_pQuestTextTableCN, OperatorString() + "/quest_text_table_cn");
                break;
            case OPERATOR.OPERATOR_TW:
                LoadTable(m_pQuestTextTableENG, OperatorString() + "/quest_text_table_TW_eng");
                LoadTable(m_pQuestTextTableTW, OperatorString() + "/quest_text_table_TW_cht");
                break;
            case OPERATOR.OPERATOR_KR:
                LoadTable(m_pQuestTextTableENG, OperatorString() + "/quest_text_table_KR_eng");
                LoadTable(m_pQuestTextTableKR, OperatorString() + "/quest_text_table_KR_kr");
                break;
            case OPERATOR.OPERATOR_JP:
                LoadTable(m_pQuestTextTableENG, OperatorString() + "/quest_text_table_JP_eng");
                LoadTable(m_pQuestTextTableJP, OperatorString() + "/quest_text_table_JP_jp");
                break;
            case OPERATOR.OPERATOR_EU:
                LoadTable(m_pQuestTextTableENG, OperatorString() + "/quest_text_table_EU_eng");
                LoadTable(m_pQuestTextTableDE, OperatorString() + "/quest_text_table_EU_de");
                LoadTable(m_pQuestTextTableFR, OperatorString() + "/quest_text_table_EU_fr");
                break;
            case OPERATOR.OPERATOR_WO:
                LoadTable(m_pQuestTextTableENG, OperatorString() + "/quest_text_table_WO_eng");
                LoadTable(m_pQuestTextTableTW, OperatorString() + "/quest_text_table_WO_cht");
                LoadTable(m_pQuestTextTableCN, OperatorString() + "/quest_text_table_WO_cn");
                break;
            case OPERATOR.OPERATOR_TW_TWM:
                LoadTable(m_pQuestTextTableENG, OperatorString() + "/quest_text_table_TWM_eng");
                LoadTable(m_pQuestTextTableTW, OperatorString() + "/quest_text_table_TWM_cht");
                LoadTable(m_pQuestTextTableCN, OperatorString() + "/quest_text_table_TWM_cn");
                break;
            case OPERATOR.OPERATOR_IS:
                LoadTable(m_pQuestTextTableENG, OperatorString() + "/quest_text_table_IS_eng");
                LoadTable(m_pQuestTextTableTW, OperatorString() + "/quest_text_table_IS_cht");
                LoadTable(m_pQuestTextTableCN, OperatorString() + "/quest_text_table_IS_cn");
				LoadTable(m_pQuestTextTableTH, OperatorString() + "/quest_text_table_th");
                LoadTable(m_pQuestTextTableJP, OperatorString() + "/quest_text_table_JP_jp");
                LoadTable(m_pQuestTextTableKR, OperatorString() + "/quest_text_table_KR_kr");
                break;
            case OPERATOR.OPERATOR_TW_CHT:
                LoadTable(m_pQuestTextTableENG, OperatorString() + "/quest_text_table_CHT_eng");
                LoadTable(m_pQuestTextTableTW, OperatorString() + "/quest_text_table_CHT_cht");
                LoadTable(m_pQuestTextTableCN, OperatorString() + "/quest_text_table_CHT_cn");
                break;
			case OPERATOR.OPERATOR_INC:
                LoadTable(m_pQuestTextTableENG, OperatorString() + "/quest_text_table_INC_eng");
				LoadTable(m_pQuestTextTableKR, OperatorString() + "/quest_text_table_INC_kr");
				LoadTable(m_pQuestTextTableJP, OperatorString() + "/quest_text_table_INC_jp");
                break;
			case OPERATOR.OPERATOR_TH:
				LoadTable(m_pQuestTextTableENG, OperatorString() + "/quest_text_table_eng");
				LoadTable(m_pQuestTextTableTW, OperatorString() + "/quest_text_table_cht");
				LoadTable(m_pQuestTextTableCN, OperatorString() + "/quest_text_table_cn");
				LoadTable(m_pQuestTextTableTH, OperatorString() + "/quest_text_table_th");
				LoadTable(m_pQuestTextTableJP, OperatorString() + "/quest_text_table_JP_jp");
				LoadTable(m_pQuestTextTableKR, OperatorString() + "/quest_text_table_KR_kr");
			break;
			case OPERATOR.OPERATOR_MM:
				LoadTable(m_pQuestTextTableENG, OperatorString() + "/quest_text_table_eng");
				LoadTable(m_pQuestTextTableTW, OperatorString() + "/quest_text_table_cht");
				LoadTable(m_pQuestTextTableCN, OperatorString() + "/quest_text_table_cn");
				break;
			case OPERATOR.OPERATOR_XiaoMI:
				LoadTable(m_pQuestTextTableENG, OperatorString() + "/quest_text_table_XiaoMI_eng");
				LoadTable(m_pQuestTextTableCN, OperatorString() + "/quest_text_table_XiaoMI_cn");
				break;
			case OPERATOR.OPERATOR_GLOBAL:
				LoadTable(m_pQuestTextTableENG, OperatorString() + "/quest_text_table_eng");
				LoadTable(m_pQuestTextTableTW, OperatorString() + "/quest_text_table_cht");
				LoadTable(m_pQuestTextTableCN, OperatorString() + "/quest_text_table_cn");
				LoadTable(m_pQuestTextTableTH, OperatorString() + "/quest_text_table_th");
				LoadTable(m_pQuestTextTableJP, OperatorString() + "/quest_text_table_JP_jp");
				LoadTable(m_pQuestTextTableKR, OperatorString() + "/quest_text_table_KR_kr");
				break;
		}
    }

	/// <summary>
	/// Follows the same per-operator language sets and folder naming as the other text loaders,
	/// filling the level-tip instances.
	/// </summary>
	private static void _LoadLevelTip()
	{
		switch (Operator)
		{
		case OPERATOR.OPERATOR_GENERAL:
			LoadTable(m_pLevelTipTableENG, OperatorString() + "/level_tip_table_eng");
			LoadTable(m_pLevelTipTableTW, OperatorString() + "/level_tip_table_cht");
			LoadTable(m_pLevelTipTableCN, OperatorString() + "/level_tip_table_cn");
			break;
		case OPERATOR.OPERATOR_TW:
			LoadTable(m_pLevelTipTableENG, OperatorString() + "/level_tip_table_TW_eng");
			LoadTable(m_pLevelTipTableTW, OperatorString() + "/level_tip_table_TW_cht");
			break;
		case OPERATOR.OPERATOR_KR:
			LoadTable(m_pLevelTipTableENG, OperatorString() + "/level_tip_table_KR_eng");
			LoadTable(m_pLevelTipTableKR, OperatorString() + "/level_tip_table_KR_kr");
			break;
		case OPERATOR.OPERATOR_JP:
			LoadTable(m_pLevelTipTableENG, OperatorString() + "/level_tip_table_JP_eng");
			LoadTable(m_pLevelTipTableJP, OperatorString() + "/level_tip_table_JP_jp");
			break;
		case OPERATOR.OPERATOR_EU:
			LoadTable(m_pLevelTipTableENG, OperatorString() + "/level_tip_table_EU_eng");
			LoadTable(m_pLevelTipTableDE, OperatorString() + "/level_tip_table_EU_de");
			LoadTable(m_pLevelTipTableFR, OperatorString() + "/level_tip_table_EU_fr");
			break;
		case OPERATOR.OPERATOR_WO:
			LoadTable(m_pLevelTipTableENG, OperatorString() + "/level_tip_table_WO_eng");
			LoadTable(m_pLevelTipTableTW, OperatorString() + "/level_tip_table_WO_cht");
			LoadTable(m_pLevelTipTableCN, OperatorString() + "/level_tip_table_WO_cn");
			break;
		case OPERATOR.OPERATOR_TW_TWM:
			LoadTable(m_pLevelTipTableENG, OperatorString() + "/level_tip_table_TWM_eng");
			LoadTable(m_pLevelTipTableTW, OperatorString() + "/level_tip_table_TWM_cht");
			LoadTable(m_pLevelTipTableCN, OperatorString() + "/level_tip_table_TWM_cn");
			break;
		case OPERATOR.OPERATOR_IS:
			LoadTable(m_pLevelTipTableENG, OperatorString() + "/level_tip_table_IS_eng");
			LoadTable(m_pLevelTipTableTW, OperatorString() + "/level_tip_table_IS_cht");
			LoadTable(m_pLevelTipTableCN, OperatorString() + "/level_tip_table_IS_cn");
			LoadTable(m_pLevelTipTableTH, OperatorString() + "/level_tip_table_th");
			LoadTable(m_pLevelTipTableJP, OperatorString() + "/level_tip_table_JP_jp");
			LoadTable(m_pLevelTipTableKR, OperatorString() + "/level_tip_table_KR_kr");
			break;
		case OPERATOR.OPERATOR_TW_CHT:
			LoadTable(m_pLevelTipTableENG, OperatorString() + "/level_tip_table_CHT_eng");
			LoadTable(m_pLevelTipTableTW, OperatorString() + "/level_tip_table_CHT_cht");
			LoadTable(m_pLevelTipTableCN, OperatorString() + "/level_tip_table_CHT_cn");
			break;
		case OPERATOR.OPERATOR_INC:
			LoadTable(m_pLevelTipTableENG, OperatorString() + "/level_tip_table_INC_eng");
			LoadTable(m_pLevelTipTableKR, OperatorString() + "/level_tip_table_INC_kr");
			LoadTable(m_pLevelTipTableJP, OperatorString() + "/level_tip_table_INC_jp");
			break;
		case OPERATOR.OPERATOR_TH:
			LoadTable(m_pLevelTipTableENG, OperatorString() + "/level_tip_table_eng");
			LoadTable(m_pLevelTipTableTW, OperatorString() + "/level_tip_table_cht");
			LoadTable(m_pLevelTipTableCN, OperatorString() + "/level_tip_table_cn");
			LoadTable(m_pLevelTipTableTH, OperatorString() + "/level_tip_table_th");
			LoadTable(m_pLevelTipTableJP, OperatorString() + "/level_tip_table_JP_jp");
			LoadTable(m_pLevelTipTableKR, OperatorString() + "/level_tip_table_KR_kr");
		break;
		case OPERATOR.OPERATOR_MM:
			LoadTable(m_pLevelTipTableENG, OperatorString() + "/level_tip_table_eng");
			LoadTable(m_pLevelTipTableTW, OperatorString() + "/level_tip_table_cht");
			LoadTable(m_pLevelTipTableCN, OperatorString() + "/level_tip_table_cn");
			break;
		case OPERATOR.OPERATOR_XiaoMI:
			LoadTable(m_pLevelTipTableENG, OperatorString() + "/level_tip_table_XiaoMI_eng");
			LoadTable(m_pLevelTipTableCN, OperatorString() + "/level_tip_table_XiaoMI_cn");
			break;
		case OPERATOR.OPERATOR_GLOBAL:
			LoadTable(m_pLevelTipTableENG, OperatorString() + "/level_tip_table_eng");
			LoadTable(m_pLevelTipTableTW, OperatorString() + "/level_tip_table_cht");
			LoadTable(m_pLevelTipTableCN, OperatorString() + "/level_tip_table_cn");
			LoadTable(m_pLevelTipTableTH, OperatorString() + "/level_tip_table_th");
			LoadTable(m_pLevelTipTableJP, OperatorString() + "/level_tip_table_JP_jp");
			LoadTable(m_pLevelTipTableKR, OperatorString() + "/level_tip_table_KR_kr");
			break;
		}
	}

	/// <summary>
	/// Loads only the instance that m_pStoreTable returns for the current operator, except INC,
	/// which loads three instances (INC, KR and JP). Each load is followed by ComputerOrderCount on
	/// the same instance, and that call runs even when LoadTable returned false. TH, MM, GLOBAL and
	/// the default each read "store_table" from their own folder, so the default resolves to
	/// "UN/store_table".
	/// </summary>
	private static void _LoadStore()
    {
        switch (Operator)
        {
            case OPERATOR.OPERATOR_KR:
                LoadTable(m_pStoreTableKR, OperatorString() + "/store_table_KR");
                m_pStoreTableKR.ComputerOrderCount();
                break;
            case OPERATOR.OPERATOR_JP:
                LoadTable(m_pStoreTableJP, OperatorString() + "/store_table_JP_iOS");
                m_pStoreTableJP.ComputerOrderCount();
                break;
            case OPERATOR.OPERATOR_EU:
                LoadTable(m_pStoreTableEU, OperatorString() + "/store_table_EU");
                m_pStoreTableEU.ComputerOrderCount();
                break;
            case OPERATOR.OPERATOR_TW:
                LoadTable(m_pStoreTableTW, OperatorString() + "/store_table_TW");
                m_pStoreTableTW.ComputerOrderCount();
                break;
            case OPERATOR.OPERATOR_WO:
                LoadTable(m_pStoreTableWO, OperatorString() + "/store_table_WO");
                m_pStoreTableWO.ComputerOrderCount();
                break;
            case OPERATOR.OPERATOR_TW_TWM:
                LoadTable(m_pStoreTableTWM, OperatorString() + "/store_table_TWM");
                m_pStoreTableTWM.ComputerOrderCount();
                break;
            case OPERATOR.OPERATOR_IS:
                LoadTable(m_pStoreTableIS, OperatorString() + "/store_table_IS");
                m_pStoreTableIS.ComputerOrderCount();
                break;
            case OPERATOR.OPERATOR_TW_CHT:
                LoadTable(m_pStoreTableCHT, OperatorString() + "/store_table_CHT");
                m_pStoreTableCHT.ComputerOrderCount();
                break;
			case OPERATOR.OPERATOR_INC:
                LoadTable(m_pStoreTableINC, OperatorString() + "/store_table_INC");
                m_pStoreTableINC.ComputerOrderCount();
				//讀取語系
				LoadTable(m_pStoreTableKR, OperatorString() + "/store_table_INC_kr");
				// Under INC, the KR and JP store instances are refilled from INC files. That is
				// what m_pStoreTable returns when the current language is "KR" or "JP".
				m_pStoreTableKR.ComputerOrderCount();
				LoadTable(m_pStoreTableJP, OperatorString() + "/store_table_INC_jp");
				m_pStoreTableJP.ComputerOrderCount();
                break;
			case OPERATOR.OPERATOR_TH:
				LoadTable(m_pStoreTableTH, OperatorString() + "/store_table");
				m_pStoreTableTH.ComputerOrderCount();
			break;
			case OPERATOR.OPERATOR_MM:
				LoadTable(m_pStoreTableMM, OperatorString() + "/store_table");
				m_pStoreTableMM.ComputerOrderCount();
				break;
			case OPERATOR.OPERATOR_XiaoMI:
				LoadTable(m_pStoreTableXiaoMI, OperatorString() + "/store_table_XiaoMI");
				m_pStoreTableXiaoMI.ComputerOrderCount();
				break;
			case OPERATOR.OPERATOR_GLOBAL:
				LoadTable(m_pStoreTableGLOBAL, OperatorString() + "/store_table");
				m_pStoreTableGLOBAL.ComputerOrderCount();
				break;
			default:
                LoadTable(m_pStoreTableUN, OperatorString() + "/store_table");
                m_pStoreTableUN.ComputerOrderCount();
                break;
        }
    }

    /// <summary>
    /// The default case covers GENERAL, KR, JP, EU and TW, and reads the root "misc_table" without
    /// the operator folder. TH, MM and GLOBAL read "misc_table" from inside their own folder.
    /// </summary>
    private static void _LoadMisc()
    {
        switch (Operator)
        {
            case OPERATOR.OPERATOR_IS:
                LoadTable(m_pMiscTableIS, OperatorString() + "/misc_table_IS");
                break;
            case OPERATOR.OPERATOR_WO:
                LoadTable(m_pMiscTableWO, OperatorString() + "/misc_table_WO");
                break;
            case OPERATOR.OPERATOR_TW_TWM:
                LoadTable(m_pMiscTableTWM, OperatorString() + "/misc_table_TWM");
                break;
            case OPERATOR.OPERATOR_TW_CHT:
                LoadTable(m_pMiscTableCHT, OperatorString() + "/misc_table_CHT");
                break;
			case OPERATOR.OPERATOR_INC:
                LoadTable(m_pMiscTableINC, OperatorString() + "/misc_table_INC");
                break;
			case OPERATOR.OPERATOR_TH:
				LoadTable(m_pMiscTableTH, OperatorString() + "/misc_table");
			break;
			case OPERATOR.OPERATOR_MM:
				LoadTable(m_pMiscTableMM, OperatorString() + "/misc_table");
				break;
			case OPERATOR.OPERATOR_XiaoMI:
				LoadTable(m_pMiscTableXiaoMI, OperatorString() + "/misc_table_XiaoMI");
				break;
			case OPERATOR.OPERATOR_GLOBAL:
				LoadTable(m_pMiscTableGLOBAL, OperatorString() + "/misc_table");
				break;
			default:
                LoadTable(m_pMiscTableUN, "misc_table");
                break;
        }
    }

    /// <summary>
    /// Uses the same branch layout as _LoadMisc. The default case covers GENERAL, KR, JP, EU and TW
    /// and reads the root "monster_table".
    /// </summary>
    private static void _LoadMonsterTable()
    {
        switch (Operator)
        {
            case OPERATOR.OPERATOR_WO:
                LoadTable(m_pMonsterTableWO, OperatorString() + "/monster_table_WO");
                break;
            case OPERATOR.OPERATOR_TW_TWM:
                LoadTable(m_pMonsterTableTWM, OperatorString() + "/monster_table_TWM");
                break;
            case OPERATOR.OPERATOR_IS:
                LoadTable(m_pMonsterTableIS, OperatorString() + "/monster_table_IS");
                break;
            case OPERATOR.OPERATOR_TW_CHT:
                LoadTable(m_pMonsterTableCHT, OperatorString() + "/monster_table_CHT");
                break;
			case OPERATOR.OPERATOR_INC:
                LoadTable(m_pMonsterTableINC, OperatorString() + "/monster_table_INC");
                break;
			case OPERATOR.OPERATOR_TH:
				LoadTable(m_pMonsterTableTH, OperatorString() + "/monster_table");
			break;
			case OPERATOR.OPERATOR_MM:
				LoadTable(m_pMonsterTableMM, OperatorString() + "/monster_table");
				break;
			case OPERATOR.OPERATOR_XiaoMI:
				LoadTable(m_pMonsterTableXiaoMI, OperatorString() + "/monster_table_XiaoMI");
				break;
			case OPERATOR.OPERATOR_GLOBAL:
				LoadTable(m_pMonsterTableGLOBAL, OperatorString() + "/monster_table");
				break;
			default:
                LoadTable(m_pMonsterTableUN, "monster_table");
                break;
        }
    }

    /// <summary>
    /// Uses the same branch layout as _LoadMisc. The default case reads the root "Arena_Condition"
    /// file.
    /// </summary>
    private static void _LoadArenaCondition()
    {
        switch (Operator)
        {
            case OPERATOR.OPERATOR_WO:
                LoadTable(m_pArenaConditionWO, OperatorString() + "/Arena_Condition_WO");
                break;
            case OPERATOR.OPERATOR_TW_TWM:
                LoadTable(m_pArenaConditionTWM, OperatorString() + "/Arena_Condition_TWM");
                break;
            case OPERATOR.OPERATOR_IS:
                LoadTable(m_pArenaConditionIS, OperatorString() + "/Arena_Condition_IS");
                break;
            case OPERATOR.OPERATOR_TW_CHT:
                LoadTable(m_pArenaConditionCHT, OperatorString() + "/Arena_Condition_CHT");
                break;
			case OPERATOR.OPERATOR_INC:
                LoadTable(m_pArenaConditionINC, OperatorString() + "/Arena_Condition_INC");
                break;
			case OPERATOR.OPERATOR_TH:
				LoadTable(m_pArenaConditionTH, OperatorString() + "/Arena_Condition");
			break;
			case OPERATOR.OPERATOR_MM:
				LoadTable(m_pArenaConditionMM, OperatorString() + "/Arena_Condition");
				break;
			case OPERATOR.OPERATOR_XiaoMI:
				LoadTable(m_pArenaConditionXiaoMI, OperatorString() + "/Arena_Condition_XiaoMI");
				break;
			case OPERATOR.OPERATOR_GLOBAL:
				LoadTable(m_pArenaConditionGLOBAL, OperatorString() + "/Arena_Condition");
				break;
			default:
                LoadTable(m_pArenaConditionUN, "Arena_Condition");
                break;
        }
    }

    /// <summary>
    /// Uses the same branch layout as _LoadMisc. The default case reads the root "Arena_Reward"
    /// file.
    /// </summary>
    private static void _LoadArenaReward()
    {
        switch (Operator)
        {
            case OPERATOR.OPERATOR_WO:
                LoadTable(m_pArenaRewardWO, OperatorString() + "/Arena_Reward_WO");
                break;
            case OPERATOR.OPERATOR_TW_TWM:
                LoadTable(m_pArenaRewardTWM, OperatorString() + "/Arena_Reward_TWM");
                break;
            case OPERATOR.OPERATOR_IS:
                LoadTable(m_pArenaRewardIS, OperatorString() + "/Arena_Reward_IS");
                break;
            case OPERATOR.OPERATOR_TW_CHT:
                LoadTable(m_pArenaRewardCHT, OperatorString() + "/Arena_Reward_CHT");
                break;
			case OPERATOR.OPERATOR_INC:
                LoadTable(m_pArenaRewardINC, OperatorString() + "/Arena_Reward_INC");
                break;
			case OPERATOR.OPERATOR_TH:
				LoadTable(m_pArenaRewardTH, OperatorString() + "/Arena_Reward");
			break;
			case OPERATOR.OPERATOR_MM:
				LoadTable(m_pArenaRewardMM, OperatorString() + "/Arena_Reward");
				break;
			case OPERATOR.OPERATOR_XiaoMI:
				LoadTable(m_pArenaRewardXiaoMI, OperatorString() + "/Arena_Reward_XiaoMI");
				break;
			case OPERATOR.OPERATOR_GLOBAL:
				LoadTable(m_pArenaRewardGLOBAL, OperatorString() + "/Arena_Reward");
				break;
			default:
                LoadTable(m_pArenaRewardUN, "Arena_Reward");
                break;
        }
    }

	/// <summary>
	/// Performs an exact, case-sensitive match of lang against each allowed entry. "eng" does not
	/// match "ENG", and a null lang matches nothing and returns false.
	/// </summary>
	private static bool CheckLang(string lang, string[]allows)
	{
		for (int i = 0; i < allows.Length; ++i)
		{
			if (lang == allows[i])
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Returns lang unchanged when the current operator's list contains it. Otherwise it returns
	/// that operator's fallback: "TW" for TW, "KR" for KR, "JP" for JP, "CN" for WO, MM and XiaoMI,
	/// "INC" for INC, and "ENG" for the rest. For example, OPERATOR_TW with "CN" gives "TW", and
	/// OPERATOR_KR with "JP" gives "KR".
	/// </summary>
	public static string CheckAllowLang(string lang)
	{
		bool allow = false;
		
		switch (Operator)
		{
		case OPERATOR.OPERATOR_GENERAL:
			allow = CheckLang(lang, GENERAL_ALLOWLANG);
			if (!allow)
			{
				return "ENG";
			}
			break;
		case OPERATOR.OPERATOR_TW:
			allow = CheckLang(lang, TW_ALLOWLANG);
			if (!allow)
			{
				return "TW";
			}
			break;
		case OPERATOR.OPERATOR_KR:
			allow = CheckLang(lang, KR_ALLOWLANG);
			if (!allow)
			{
				return "KR";
			}
			break;
		case OPERATOR.OPERATOR_JP:
			allow = CheckLang(lang, JP_ALLOWLANG);
			if (!allow)
			{
				return "JP";
			}
			break;
		case OPERATOR.OPERATOR_EU:
			allow = CheckLang(lang, EU_ALLOWLANG);
			if (!allow)
			{
				return "ENG";
			}
			break;
		case OPERATOR.OPERATOR_WO:
			allow = CheckLang(lang, WO_ALLOWLANG);
			if (!allow)
			{
                return "CN";
			}
			break;
		case OPERATOR.OPERATOR_TW_TWM:
			allow = CheckLang(lang, TW_TWM_ALLOWLANG);
			if (!allow)
			{
				return "ENG";
			}
			break;
		case OPERATOR.OPERATOR_TW_CHT:
			allow = CheckLang(lang, TW_CHT_ALLOWLANG);
			if (!allow)
			{
				return "ENG";
			}
			break;	
		case OPERATOR.OPERATOR_IS:
			allow = CheckLang(lang, IS_ALLOWLANG);
			if (!allow)
			{
				return "ENG";
			}
			break;
		case OPERATOR.OPERATOR_INC:
			allow = CheckLang(lang, INC_ALLOWLANG);
			if (!allow)
			{
				// "INC" matches no case in the language-keyed getters, so they return their
				// English instance. ReadyToUse would also store "INC" as the current language.
				// m_pStoreTable reads the raw language, so under INC it returns m_pStoreTableINC
				// in that case.
				return "INC";
			}
			break;
		case OPERATOR.OPERATOR_TH:
			allow = CheckLang(lang, TH_ALLOWLANG);
			if (!allow)
			{
				return "ENG";
			}
			break;
		case OPERATOR.OPERATOR_MM:
			allow = CheckLang(lang, MM_ALLOWLANG);
			if (!allow)
			{
				return "CN";
			}
			break;
		case OPERATOR.OPERATOR_XiaoMI:
			allow = CheckLang(lang, XiaoMI_ALLOWLANG);
			if (!allow)
			{
				return "CN";
			}
			break;
		case OPERATOR.OPERATOR_GLOBAL:
			allow = CheckLang(lang, GLOBAL_ALLOWLANG);
			if (!allow)
			{
				return "ENG";
			}
			break;
		default:
			return "ENG";
		}
		
		if (allow)
		{
			return lang;
		}
		else 
		{
			return "ENG";
		}
	}

	public static List<string> roleIcon = new List<string>() {
		"back000"
	};

	public static int femaleBasicEquip = 30904;

	public static bool useGhostTrail = true;

	/// <summary>
	/// Returns the folder prefix that the _Load helpers put before operator-specific resource
	/// paths. GENERAL and any unlisted value map to "UN", matching the UN suffix of the universal
	/// instances. Changing a return value here moves every folder lookup for that operator.
	/// </summary>
	public static string OperatorString ()
	{
		switch (Operator) {
		case OPERATOR.OPERATOR_EU:
			return "EU";
		case OPERATOR.OPERATOR_GENERAL:
			return "UN";
		case OPERATOR.OPERATOR_IS:
			return "IS";
		case OPERATOR.OPERATOR_JP:
			return "JP";
		case OPERATOR.OPERATOR_KR:
			return "KR";
		case OPERATOR.OPERATOR_TW:
			return "TW";
		case OPERATOR.OPERATOR_TW_CHT:
			return "CHT";
		case OPERATOR.OPERATOR_TW_TWM:
			return "TWM";
		case OPERATOR.OPERATOR_WO:
			return "WO";
		case OPERATOR.OPERATOR_INC:
			return "INC";
		case OPERATOR.OPERATOR_TH:
			return "TH";
		case OPERATOR.OPERATOR_MM:
			return "MM";
		case OPERATOR.OPERATOR_XiaoMI:
			return "XiaoMI";
		case OPERATOR.OPERATOR_GLOBAL:
			return "GLOBAL";
		default:
			return "UN";
		}
	}

	#endregion Load Setting
}
