/*
 * Runs an options page on Unity's immediate-mode GUI. Awake binds two scroll menus on this
 * GameObject by name: one draws the option rows through OnGUI_OptionMenu, and one draws the about
 * text through OnGUI_AboutContent. OnGUI itself draws the background, the home button and any
 * overlays. Row clicks toggle sound and music, cycle the language, open the about text, run debug
 * resets, or open a chain of backup dialogs. Each dialog hands its result code to the next
 * underscore handler, which opens another dialog or starts an iCloud or K1DBRequest save or load.
 * While m_bIsUIAboutDisplayed is set, option rows stop drawing and the about text draws in their
 * place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OptionUI : MonoBehaviour {
	/// <summary>
	/// Row indices of the option menu. The first five match m_iStrIDs and the rest match
	/// m_sDebugStrings in order, because OnGUI_OptionMenu casts a row number straight to this enum.
	/// Reordering either array without this enum runs the wrong action for a row.
	/// </summary>
	enum OPTION_INDEX {
		LANGUAGE,
		SOUND,
		MUSIC,
		BACKUP,
		ABOUT,
		NORMAL_RESET,
		SUPER_RESET,
		MONEY_RESET,
		EVENTS_RESET,
		DYNA_FONT_TEST,
		HAPPY_PLAY,
	};

	// UIContent ids; a MUTE caption + 1 is its "off" caption
	enum CONTENT {
		OPTIONPAGE_LANGUAGE = 20010,
		OPTIONPAGE_MUTESOUND = 20011,
		OPTIONPAGE_MUTEMUSIC = 20013,
		/// <summary>
		/// Members without a value count on from the one before, so OPTIONPAGE_INFO is 20016,
		/// OPTIONPAGE_DROPDATA is 20017 and OPTIONPAGE_DYNAMICFONTSAMPLE is 20018.
		/// </summary>
		OPTIONPAGE_BACKUP = 20015,
		OPTIONPAGE_INFO,
		OPTIONPAGE_DROPDATA,
		OPTIONPAGE_DYNAMICFONTSAMPLE,
		OPTIONPAGE_ICLOUD_TITLE = 20020,
		OPTIONPAGE_ICLOUD_NOTE,
		OPTIONPAGE_ICLOUD_SAVE,
		OPTIONPAGE_ICLOUD_LOAD,
		OPTIONPAGE_ICLOUD_CANCEL,
		OPTIONPAGE_ICLOUD_ASKSAVE,
		OPTIONPAGE_ICLOUD_ASKLOAD,
		OPTIONPAGE_K1BACKUP_NOTE = 20030,
		OPTIONPAGE_K1BACKUP_SAVE,
		OPTIONPAGE_K1BACKUP_LOAD,
		OPTIONPAGE_K1BACKUP_EXIT,
		OPTIONPAGE_K1BACKUP_ASKSAVE,
		OPTIONPAGE_K1BACKUP_LOADTITLE,
		OPTIONPAGE_K1BACKUP_RELOADING,
		OPTIONPAGE_K1BACKUP_SAVEERR,
		OPTIONPAGE_K1BACKUP_AGREE,
		OPTIONPAGE_K1BACKUP_SAVECPLT,
		OPTIONPAGE_K1BACKUP_SAVEINCPLT,
		OPTIONPAGE_K1BACKUP_LOADINC,
		OPTIONPAGE_K1BACKUP_LOADGIVE,
		/// <summary>
		/// FUNC_CANCLE follows as 20051; the explicit values keep each group's numbering
		/// independent of the group above it.
		/// </summary>
		FUNC_AGREE = 20050,
		FUNC_CANCLE,
		// the ids that LogoPage._PopRecordInfo writes as numbers
		MAINPAGE_RECORD = 20100,
		OPTIONPAGE_BACKUP_EMPTY,
		OPTIONPAGE_BACKUP_EMPTY_ANDROID,
		OPTIONPAGE_BACKUP_NONE,
		OPTIONPAGE_BACKUP_NOTIME,
		OPTIONPAGE_K1BACKUP_CONFIRM,
		OPTIONPAGE_K1BACKUP_CANCEL,
		OPTIONPAGE_BACKUP_K1SERVER,
		OPTIONPAGE_BACKUP_GUEST,
		OPTIONPAGE_BACKUP_EMPTY_ANDROID_GPG,
	};

	/// <summary>
	/// Reapplied on every GUI pass, because GUI.skin and GUI.depth are global and other scripts may
	/// change them between passes.
	/// </summary>
	public GUISkin m_Skin = null;
	public int m_iGUIDepth = 0;

	Texture m_tForeground = null;
	Texture2D m_tLogo = null;
	public Texture2D m_tRightArrow = null;
	public Texture2D m_tLeftArrow = null;
	CUIScrollMenu m_uiOptionMenu = null;
	CUIScrollMenu m_uiAboutContent = null;
	/// <summary>
	/// Set once the about text's height has been measured. The LANGUAGE row clears it so the text
	/// is measured again in the new language.
	/// </summary>
	bool m_bIsUIAboutInitialized = false;
	bool m_bIsUIAboutDisplayed = false;
	Texture m_tDynamicFontTest = null;
	public Rect m_rRecord;

	/// <summary>
	/// In the coordinate space set by CUICommon.GUIMatrix, not in raw screen pixels.
	/// </summary>
	readonly Rect m_rHome = new Rect(850, 104, 104, 102);

	/// <summary>
	/// Must be static, because a C# field initializer such as m_sForeground's may read only static
	/// members.
	/// </summary>
	static string m_sDefaultPath = "ScenePageData/OptionPage/ENG/";
	string m_sForeground = m_sDefaultPath+"k07_p35_2";

	/// <summary>
	/// Captions for the five normal rows, indexed by OPTION_INDEX. In pcMode, Awake overwrites
	/// index 3 (BACKUP) with the drop-data caption.
	/// </summary>
	int[] m_iStrIDs = {
		(int)CONTENT.OPTIONPAGE_LANGUAGE,
		(int)CONTENT.OPTIONPAGE_MUTESOUND,
		(int)CONTENT.OPTIONPAGE_MUTEMUSIC,
		(int)CONTENT.OPTIONPAGE_BACKUP,
		(int)CONTENT.OPTIONPAGE_INFO
	};

	/// <summary>
	/// Labels for the debug rows, which follow the normal rows; for example, row 5 maps to index 0,
	/// "Normal Reset".
	/// </summary>
	string[] m_sDebugStrings  = {
		"Normal Reset", 
		"Super Reset", 
		"Money Reset", 
		"Events Reset", 
		"DynaFontTest",
		"Happy Play"
	};

	public Rect m_rJoystickSettingIcon;

	bool m_bIsUIJoystickDisplayed = false;

	public Action homeCallback;

	/// <summary>
	/// Carries the key list from a server load between _LoadDataResponse and _OnClickLoadSuccess;
	/// emptied if the user declines the load.
	/// </summary>
	string m_sKeylist = string.Empty;

	/// <summary>
	/// Tied to MProfile.IsActive, whose daemon Awake creates. Update and OnGUI_OptionMenu both read
	/// it to show or hide the debug rows.
	/// </summary>
	bool bDebugMode {
		get { return MProfile.IsActive; }
	}

	void OnDestroy () {
		MRelease.ClearAllObjectPoint (this);
	}

	/// <summary>
	/// Spins until CommonData.ReadyToUse is true, because the steps below and later callbacks read
	/// CommonData.
	/// </summary>
	void Awake () {
		while (!CommonData.ReadyToUse) {};
		MPlayerPrefab.CheckInit ();
		
		// Both "Options" and "About" menus must exist on this GameObject; if either is missing,
		// the assignments below throw NullReferenceException.
		foreach (CUIScrollMenu scrollMenuComp in GetComponents(typeof(CUIScrollMenu))) {
			if (scrollMenuComp.m_sName == "Options") {
				m_uiOptionMenu = scrollMenuComp;
			} else if (scrollMenuComp.m_sName == "About") {
				m_uiAboutContent = scrollMenuComp;
			}
		}
		m_uiOptionMenu.m_fnOnGUI = OnGUI_OptionMenu;
		m_uiAboutContent.m_fnOnGUI = OnGUI_AboutContent;
		m_uiAboutContent.bNoPeposition = true;
		m_uiAboutContent.bAlwaysDraggableY = true;

		m_tForeground = Resources.Load(m_sForeground) as Texture;
		CDaemon<MProfile>.Create();
		// In pcMode the BACKUP row shows the drop-data caption, and its click handler opens the
		// clear-data dialog to match.
		if (CommonData.pcMode) {
			m_iStrIDs[3] = (int)CONTENT.OPTIONPAGE_DROPDATA;
		}
	}
	
	void Start () {	
		if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_KR) {
			TStoreIAP.Instance.InitActivity();
		}
		CUICommon.AutoReplaceAllFontsAndTextures(this, m_sDefaultPath);

		// The row count includes the debug rows. Outside debug mode those rows are left blank by
		// OnGUI_OptionMenu, and Update locks the menu.
		m_uiOptionMenu.m_iRowCount = m_iStrIDs.Length + m_sDebugStrings.Length;
		m_uiOptionMenu.Initialize();

		GameObject oBG = GameObject.Find("Background");
		if (oBG) CUICommon.Scale(oBG.GetComponent <GUITexture> ());

		// For the EU operator, loads the logo that OnGUI draws at y 150 and moves the About frame
		// down to y 300 with a height of 300.
		if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_EU) {
			m_tLogo = Resources.Load("ScenePageData/OptionPage/velsatro-full-logo-iPad2-transp_white") as Texture2D;
			GameObject oMS = GameObject.Find("Main Script");
			Component[] oScrollMenus = oMS.GetComponents(typeof(CUIScrollMenu));
			for (int i = 0; i < oScrollMenus.Length; ++ i) {
				CUIScrollMenu compScrollMenu = oScrollMenus[i] as CUIScrollMenu;
				if (compScrollMenu.m_sName == "About") {
					compScrollMenu.m_rFrameRect.y = 300;
					compScrollMenu.m_rFrameRect.height = 300;
				}
			}
        }
		if (CommonData.UseMADS) {
			// Records the page as the origin of the next scene.
			MPlayerPrefab.SetString("FromPage", "OptionPage");
		}

		if(CommonData.UseJoystick)
			CDaemon<CGamePadController>.Instance.Init();
	}

	private void Update () {
		// Outside debug mode the menu is locked and snapped to row 0. Comparing first means
		// GotoRow runs only when the mode flips, not every frame.
		if (m_uiOptionMenu.bLocked != !bDebugMode) {
			m_uiOptionMenu.bLocked = !bDebugMode;
			m_uiOptionMenu.GotoRow(0);
		}
	}

	void OnGUI () {
		GUI.matrix = CUICommon.GUIMatrix;
		GUI.depth = m_iGUIDepth;
		if (m_Skin) GUI.skin = m_Skin;
		CUICommon.DrawTexture(m_tForeground, 0, 0, Texture2DExt.WidthOrg(m_sForeground), Texture2DExt.HeightOrg(m_sForeground));
		// The EU logo shows only while the about text is open. It is drawn at the lowest depth and
		// restored afterwards. Its width is 26% of the texture width, centred on BaseX; for a
		// 1000-pixel logo and a BaseX of 1024, iWidth is 260 and x is 382. The invisible button
		// over it registers an ad click.
		if (m_bIsUIAboutDisplayed && CommonData.Operator == CommonData.OPERATOR.OPERATOR_EU) {
			int i_GUIDepth = GUI.depth;
			GUI.depth = int.MinValue;
			int iWidth = (int)(m_tLogo.width * 0.26f);
			int iHeight = (int)(m_tLogo.height * 0.30f);
			Rect r = new Rect((CUICommon.BaseX - iWidth) / 2f, 150, iWidth, iHeight);
			GUI.DrawTexture(r, m_tLogo);
			if (GUI.Button(r, string.Empty, GUIStyle.none)) {
				EUAdPlayer.Instance.ButtonRegister();
			}
			GUI.depth = i_GUIDepth;
		}

		// Home fires on the button, on the gamepad start button, or on an Escape key-down outside
		// pcMode. Prefs are saved first, so option changes persist whichever exit path follows.
		if (GUI.Button(m_rHome, string.Empty, "Home") || (CommonData.UseJoystick && CDaemon<CGamePadController>.Instance.StartPress()) ||
			(!CommonData.pcMode && Event.current.keyCode == KeyCode.Escape  && Event.current.type == EventType.keyDown)) {
			MPlayerPrefab.Save();
	
			// A host can take over leaving by setting homeCallback. Otherwise the page goes
			// through LoadingPage with NextLoadingPage set to MainPage.
			if(homeCallback != null){
				homeCallback();
			}
			else {
				MPlayerPrefab.SetString("NextLoadingPage", "MainPage");
				CommonData.LoadScene("LoadingPage");
			}
		}
		// A tap anywhere on the about frame closes it, unless the touch ended a drag, so scrolling
		// the text does not close it. Closing may then show the ad overlay.
		if (m_bIsUIAboutDisplayed && !m_uiAboutContent.bDragged && 
			GUI.Button(m_uiAboutContent.m_rFrameRect, string.Empty, GUIStyle.none)) {
			m_bIsUIAboutDisplayed = false;
			_MadsOptionPageAD();
		}

		// Once the debug row sets this texture, it is drawn centred on every pass; nothing in this
		// class clears it.
		if (m_tDynamicFontTest != null) {
			CUICommon.DrawFontTexture(m_tDynamicFontTest, 
			                          (CUICommon.BaseX - m_tDynamicFontTest.width) / 2f, 
			                          (CUICommon.BaseY - m_tDynamicFontTest.height) / 2f);
			CUICommon.DrawLabelWithDynamicFont(new Rect(100,100,256,256), CommonData.UIContent((int)CONTENT.OPTIONPAGE_LANGUAGE),30);
		}
	}

	/// <summary>
	/// Called by the scroll menu for each cell. It returns early, leaving the cell empty, while the
	/// about text is open or the component is disabled, for the BACKUP row when backups are off,
	/// and for debug rows outside debug mode.
	/// </summary>
	void OnGUI_OptionMenu (int iColIdx, int iRowIdx) {
		if (m_bIsUIAboutDisplayed || !enabled) return;
		if (iRowIdx == (int)OPTION_INDEX.BACKUP && !CommonData.UseBackupData) return;
		if (iRowIdx >= m_iStrIDs.Length && !bDebugMode) return;
		if (m_Skin) GUI.skin = m_Skin;
		GUI.matrix = CUICommon.GUIMatrix;
		Rect r = new Rect(0, 0, m_uiOptionMenu.m_fGridWidth, m_uiOptionMenu.m_fGridHeight);
		// For example, row 2 takes m_iStrIDs[2], which is 20013, while row 7 takes
		// m_sDebugStrings[2], "Money Reset".
		string sContent = (iRowIdx < m_iStrIDs.Length) ? 
			CommonData.UIContent(m_iStrIDs[iRowIdx]) : 
				m_sDebugStrings[iRowIdx - m_iStrIDs.Length];

		// For the EU operator, the LANGUAGE row also gets arrow buttons. The left arrow calls
		// SetNextLanguage(true), while the right arrow and the row itself call it with false.
		// After each change, fonts are cleared and reloaded for the new language.
		if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_EU && iRowIdx == (int)OPTION_INDEX.LANGUAGE) {
			if (GUI.Button(new Rect(r.x + 80, r.y + 15, m_tLeftArrow.width + 20, m_tLeftArrow.height + 20), string.Empty, "LanguageLeftArrow")) {
				MutiLanguage.SetNextLanguage(true);
				CUICommon.ClearFonts();
				CUICommon.AutoReplaceAllFontsAndTextures(this, m_sDefaultPath);
			}
			if (GUI.Button(new Rect(r.x + r.width - 118, r.y + 15, m_tLeftArrow.width + 20, m_tLeftArrow.height + 20), string.Empty, "LanguageRightArrow")) {
				MutiLanguage.SetNextLanguage(false);
				CUICommon.ClearFonts();
				CUICommon.AutoReplaceAllFontsAndTextures(this, m_sDefaultPath);
			}
		}
		// For example, when sound is off, the sound row shows caption 20011 + 1 = 20012 instead of
		// 20011.
		if ((iRowIdx == (int)OPTION_INDEX.SOUND && !PlaySound.IsSoundEnabled) || 
			(iRowIdx == (int)OPTION_INDEX.MUSIC && !PlaySound.IsMusicEnabled)) {
			sContent = CommonData.UIContent(m_iStrIDs[iRowIdx] + 1);
		}
		// The shadow label is drawn first, so the button text lands on top of it in the same rect.
		GUI.Label(r, sContent, "OptionBtnShadow");
		if (GUI.Button(r, sContent, "OptionBtn")) {
			switch ((OPTION_INDEX)iRowIdx) {
            case OPTION_INDEX.LANGUAGE:
				MutiLanguage.SetNextLanguage(false);
				CUICommon.ClearFonts();
                CUICommon.AutoReplaceAllFontsAndTextures(this, m_sDefaultPath);
				// Forces OnGUI_AboutContent to measure the text height again in the new language.
				m_bIsUIAboutInitialized = false;
            	break;

			case OPTION_INDEX.SOUND:	
				PlaySound.EnableSound(!PlaySound.IsSoundEnabled);
				break;
		
			case OPTION_INDEX.MUSIC:
				PlaySound.EnableMusic(!PlaySound.IsMusicEnabled);
				// Turning music back on restarts the title track immediately.
				if (PlaySound.IsMusicEnabled) PlaySound.PlayTitleMusic();
				break;
		
			case OPTION_INDEX.BACKUP:		
				// Off pcMode, the backup dialog's result goes to _OnClickBackupBtn, which branches
				// to clear-data, close, or the server backup path.
				if (CommonData.pcMode) {		//Drop the local data
					OnPopClearDataDialog();
				}
				else {							//Drop or Load Cloud Data
					CUIiCloudDialog.UseDynamicFont(true);
					CUIiCloudDialog.Popup(CommonData.UIContent((int)CONTENT.OPTIONPAGE_BACKUP),
					                      GetRecordSummary(),
					                      TextAnchor.UpperLeft,
					                      CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_DROPDATA].m_Text,
					                      CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_BACKUP].m_Text,
					                      CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.FUNC_CANCLE].m_Text,
					                      _OnClickBackupBtn);
					CUIiCloudDialog.SetButtonType(true, false, false);
				}
				break;
		
			case OPTION_INDEX.ABOUT:
				m_bIsUIAboutDisplayed = true;
				break;
		
			case OPTION_INDEX.NORMAL_RESET:
				// The level table is cleared before parsing, so no entry from the previous table
				// survives, including one loaded by HAPPY_PLAY from player_level_happy.
				MPlayerPrefab.DeleteAll();
				CommonData.m_pPlayerLevelTable.m_mapEntry.Clear();
				CommonData.m_pPlayerLevelTable.ParseText(((TextAsset)Resources.Load("player_level")).text);
				ServerInterface.MessageBox("Debug Mode", "Normal Reset !!!");
				break;
		
			case OPTION_INDEX.SUPER_RESET:
				MPlayerPrefab.DeleteAll();
				// Seeds a test profile: TestPCType 1 with Level_1 onslaught 10 and wave 60.
				// MONEY_RESET seeds TestPCType 2 with 1 and 1 and leaves the level table alone.
				MPlayerPrefab.SetInt("TestPCType", 1);
				MPlayerPrefab.SetInt("Level_1_Onslaught", 10);
				MPlayerPrefab.SetInt("Level_1_Wave", 60);
				CommonData.m_pPlayerLevelTable.m_mapEntry.Clear();
				CommonData.m_pPlayerLevelTable.ParseText(((TextAsset)Resources.Load("player_level")).text);
				ServerInterface.MessageBox("Debug Mode", "Super Reset !!!");	
				break;
			
			case OPTION_INDEX.MONEY_RESET:
				MPlayerPrefab.DeleteAll();
				MPlayerPrefab.SetInt("TestPCType", 2);
				MPlayerPrefab.SetInt("Level_1_Onslaught", 1);
				MPlayerPrefab.SetInt("Level_1_Wave", 1);
				ServerInterface.MessageBox("Debug Mode", "Money Reset !!!");
				break;
		
			case OPTION_INDEX.EVENTS_RESET:
				// Reassigns quests for the stored PC_Lv, defaulting to level 1 when the key is
				// absent.
				AchievementCheck.ReassignQuest(MPlayerPrefab.GetInt("PC_Lv", 1));
				ServerInterface.MessageBox("Debug Mode", "Events Reset !!!");
				break;
		
			case OPTION_INDEX.DYNA_FONT_TEST:
				m_tDynamicFontTest = CUICommon.GetDynamicFontTexture(CommonData.UIContent((int)CONTENT.OPTIONPAGE_DYNAMICFONTSAMPLE), "Arial", 20, 256, 256);
				ServerInterface.MessageBox("Dynamic Font Test", CommonData.UIContent((int)CONTENT.OPTIONPAGE_DYNAMICFONTSAMPLE));
				break;

			case OPTION_INDEX.HAPPY_PLAY:
				CommonData.m_pPlayerLevelTable.m_mapEntry.Clear();
				CommonData.m_pPlayerLevelTable.ParseText(((TextAsset)Resources.Load("player_level_happy")).text);
				ServerInterface.MessageBox("Debug Mode", "Use Happy Mode");
				break;
			}	
		}
	}
	
	//Create record summary content
	private string GetRecordSummary()
	{
		// Fills a backup-summary template with the current account, stats and last backup time.
		// pcMode and Android pick different templates.
		string strText = CommonData.UIContent((int)CONTENT.OPTIONPAGE_BACKUP_EMPTY);
		if(CommonData.pcMode){
			// The pcMode template must contain "Game Center": IndexOf returns -1 otherwise, and
			// Substring then throws ArgumentOutOfRangeException. The cut text ends with
			// "[%ACCOUNT]", which the Replace below fills.
			strText = strText.Substring(0, strText.IndexOf("Game Center"))+"[%ACCOUNT]";
		}
		else if(Application.platform == RuntimePlatform.Android){
			strText = CommonData.UIContent(CommonData.UseGooglePlayGame ? 
			    (int)CONTENT.OPTIONPAGE_BACKUP_EMPTY_ANDROID_GPG: (int)CONTENT.OPTIONPAGE_BACKUP_EMPTY_ANDROID);
		}
		
		string sCurrentPlayer = MPlayerPrefab.GetStringUnique("CurrentPlayer", string.Empty);
		string sCurrentPlayerName = MPlayerPrefab.GetStringUnique("CurrentPlayerName", string.Empty);
		int iLv = MPlayerPrefab.GetInt("PC_" + CCharacterAttr.m_AttrString[(int)BASIC_ATTR.LEVEL]);
		int iSilver = MPlayerPrefab.GetInt("PC_" + CCharacterAttr.m_AttrString[(int)BASIC_ATTR.SILVER]);
		int iHonor = MPlayerPrefab.GetInt("PC_" + CCharacterAttr.m_AttrString[(int)BASIC_ATTR.HONOR]);
		int iDiamond = MPlayerPrefab.GetInt("PC_" + CCharacterAttr.m_AttrString[(int)BASIC_ATTR.DIAMOND]);
		// BackupTime is written by _SaveDataResponse; before any backup, the NONE caption is shown
		// instead.
		string sTime = MPlayerPrefab.GetString("BackupTime", CommonData.UIContent((int)CONTENT.OPTIONPAGE_BACKUP_NONE));
		// Name fallback: with no stored name, the guest caption is used when there is also no
		// player id; the K1SERVER caption is used when a player id exists.
		if(sCurrentPlayerName == string.Empty){
			sCurrentPlayerName = CommonData.UIContent(
				(sCurrentPlayer == string.Empty) ? (int)CONTENT.OPTIONPAGE_BACKUP_GUEST : (int)CONTENT.OPTIONPAGE_BACKUP_K1SERVER);
		}
		
		strText = strText.Replace("%ACCOUNT", sCurrentPlayerName);
		strText = strText.Replace("%LEVEL", iLv.ToString());
		// "N0" adds group separators and no decimals; for example, 1234567 becomes "1,234,567"
		// under an en-US culture.
		strText = strText.Replace("%SILVER", iSilver.ToString("N0"));
		strText = strText.Replace("%HONOR", iHonor.ToString("N0"));
		strText = strText.Replace("%DIAMOND", iDiamond.ToString("N0"));
		strText = strText.Replace("%TIME", sTime);
		
		return strText;
	}
	
	GUIStyle resetStyle = null;
	private void OnPopClearDataDialog()
	{
		// Built once, on first use, from the skin's OptionBtn style, then centred and coloured
		// red. m_Skin must be set by then.
		if(resetStyle == null){
			resetStyle = new GUIStyle(m_Skin.FindStyle("OptionBtn"));
			resetStyle.alignment = TextAnchor.MiddleCenter;
			resetStyle.normal.textColor = Color.red;
		}
		
		CUICheckDialog.Popup(CommonData.UIContent((int)CONTENT.OPTIONPAGE_DROPDATA)+"?", 
		                     GetRecordSummary(), 
		                     resetStyle,
		                     null,
		                     CommonData.UIContent((int)CONTENT.FUNC_AGREE),
		                     CommonData.UIContent((int)CONTENT.FUNC_CANCLE),
		                     null,
		                     _OnClickClearDataBtn,
		                     0);
		CUICheckDialog.SetButtonPosType(1);
		CUICheckDialog.SetButtonType(true, false);
	}
	
	/// <summary>
	/// The about text is the version info, a blank line, then the sample caption, which the WO
	/// operator omits.
	/// </summary>
	void OnGUI_AboutContent (int iColIdx, int iRowIdx) {
		if (!m_bIsUIAboutDisplayed || !enabled) return;
		string sContent = CommonData.VersionInfo + "\n\n";
		if (CommonData.Operator != CommonData.OPERATOR.OPERATOR_WO) {
			sContent += CommonData.UIContent((int)CONTENT.OPTIONPAGE_DYNAMICFONTSAMPLE);
		}
		GUIStyle s = m_Skin.FindStyle("About");
		// Falls back to an unstyled look when the skin has no "About" style.
		if (s == null) s = GUIStyle.none;
		// The height is measured on the first repaint pass after opening or after a language
		// change. Initialize then sizes the scroll range to the text.
		if (!m_bIsUIAboutInitialized && Event.current.type == EventType.repaint) {
			m_uiAboutContent.m_fGridHeight = s.CalcHeight(new GUIContent(sContent), m_uiAboutContent.m_fGridWidth);
			m_uiAboutContent.Initialize();
			m_bIsUIAboutInitialized = true;
		}
		Rect r = new Rect(0, 0, m_uiAboutContent.m_fGridWidth, m_uiAboutContent.m_fGridHeight);
		CUICommon.DrawLabel(r, sContent, s);
	}

	/// <summary>
	/// Result 1 opens the clear-data confirmation, 0 does nothing, and any other value enters the
	/// server backup path through _OnClickSelectSaveFunction(0).
	/// </summary>
	void _OnClickBackupBtn (int result) {
		if (result == 1) {
			OnPopClearDataDialog();
		}else if (result == 0)
			return;
		else{
			_OnClickSelectSaveFunction (0);
			return;
		}
	}

	/// <summary>
	/// Only an agreed confirmation resets the current character; cancelling leaves the data
	/// untouched.
	/// </summary>
	void _OnClickClearDataBtn (bool result) {
		if (result) {
			MPlayerPrefab.ResetCurrentCharacter();
		}
	}
	
	/// <summary>
	/// Result 1 opens the iCloud save/load dialog; any other value takes the server path. That path
	/// needs a game-centre login and then a server login. When either is missing, it shows a
	/// message or starts a login and returns, so the user must choose backup again afterwards.
	/// </summary>
	void _OnClickSelectSaveFunction (int result) {
		if (result == 1) {
			//iCloud Save/Load
			CUIiCloudDialog.Popup(CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_ICLOUD_TITLE].m_Text,
				      			  CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_ICLOUD_NOTE].m_Text,
				      			  CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_ICLOUD_SAVE].m_Text,
				      			  CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_ICLOUD_LOAD].m_Text,
				      			  CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_ICLOUD_CANCEL].m_Text,
				      			  _OnClickiCloudBtn         );
		}
		else {
			//K1 Backup Server
			if (!K1DBRequest.IsLoggedInGameCenter) {
				if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_EU) {
					// The cast throws InvalidCastException if IGameCenter.Instance is not an
					// IGameCenterAndroid.
					IGameCenterAndroid igca = (IGameCenterAndroid)IGameCenter.Instance;
					igca.StartAuthorize();
				} else {
                    if (CommonData.UseGooglePlayGame)
                        CUISystemMsg.Popup(100016);
                    else
					    CUISystemMsg.Popup(100015);
				}
				return;
			}
			else if (!K1DBRequest.IsLoggedInK1Server) {
				// Starts the server login and tells the user to wait; the backup dialog is not
				// opened in this pass.
				K1DBRequest.Login();
				CUISystemMsg.Popup(100012);
				return;
			}
			else {
				CUIiCloudDialog.Popup(CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_BACKUP].m_Text,
				                      CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_K1BACKUP_NOTE].m_Text,
				                      CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_K1BACKUP_SAVE].m_Text,
				                      CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_K1BACKUP_LOAD].m_Text,
				                      CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_K1BACKUP_EXIT].m_Text,
				                      _OnClickServerBtn     );
			}
		}
	}
	
	/// <summary>
	/// Result 1 asks to confirm a save, 2 asks to confirm a load, and any other result simply lets
	/// the dialog close.
	/// </summary>
	void _OnClickiCloudBtn (int result) {
		if (result == 1) {
			CUIiCloudDialog.Popup(CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_ICLOUD_TITLE].m_Text,
			                      CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_ICLOUD_ASKSAVE].m_Text,
			                      CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.FUNC_AGREE].m_Text,
			                      null,
			                      CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.FUNC_CANCLE].m_Text,
			                      _OnClickiCloudCheckSave);
		}
		else if (result == 2) {
			CUIiCloudDialog.Popup(CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_ICLOUD_TITLE].m_Text,
			                      CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_ICLOUD_ASKLOAD].m_Text,
			                      CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.FUNC_AGREE].m_Text,
			                      null,
			                      CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.FUNC_CANCLE].m_Text,
			                      _OnClickiCloudCheckLoad);
		}
	}
	
	void _OnClickiCloudCheckSave (int result) {
		if (result == 1) {
			// Saves prefs first, so the key list sent to iCloud reflects current values.
			MPlayerPrefab.Save();
			string sCurrentPlayer = MPlayerPrefab.GetStringUnique("CurrentPlayer", string.Empty);
			ServerInterface.iCloudSaveGame(MPlayerPrefab.GetKeyList());	
		}
	}
	
	void _OnClickiCloudCheckLoad (int result) {
		if (result == 1) {	
			ServerInterface.iCloudLoadGame();
		}
	}
	
	/// <summary>
	/// Result 1 asks to confirm a save. Result 2 requests the current player's backup and shows a
	/// buttonless waiting dialog, which _LoadDataResponse closes. Any other result may show the ad
	/// overlay.
	/// </summary>
	void _OnClickServerBtn (int result) {
		if (result == 1) {
			CUIiCloudDialog.Popup(CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_BACKUP].m_Text, 
			                      CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_K1BACKUP_ASKSAVE].m_Text,
			                      CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_K1BACKUP_CONFIRM].m_Text,
			                      null,
			                      CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_K1BACKUP_CANCEL].m_Text,
			                      _OnClickCheckSave);
		}
		else if (result == 2) {
			string sCurrentPlayer = MPlayerPrefab.GetStringUnique("CurrentPlayer", string.Empty);
			K1DBRequest.BackupLoadData(sCurrentPlayer, _LoadDataResponse);
			CUICheckDialog.Popup(CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_K1BACKUP_LOADTITLE].m_Text,
			                     CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_K1BACKUP_RELOADING].m_Text,
			                     null,
			                     null,
			                     null, 
			                     null,
			                     0);
		}
		else {
			_MadsOptionPageAD();
		}
	}
	
	/// <summary>
	/// Saves prefs, then checks for a player id. Without one, an error dialog is shown; with one,
	/// the save request is sent and a waiting dialog stays up until _SaveDataResponse closes it.
	/// </summary>
	void _OnClickCheckSave (int result) {
		if (result == 1) {
			MPlayerPrefab.Save();
			string sCurrentPlayer = MPlayerPrefab.GetStringUnique("CurrentPlayer", string.Empty);
			if (sCurrentPlayer == string.Empty) {
				CUICheckDialog.Popup(null, 
				                     CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_K1BACKUP_SAVEERR].m_Text,
				                     null, 
				                     CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_K1BACKUP_AGREE].m_Text,
				                     null,
				                     null,
				                     0);
			}
			else {
				K1DBRequest.BackupSaveData(sCurrentPlayer, 
				                           MPlayerPrefab.GetKeyList(), 
				                           _SaveDataResponse);
				
				CUICheckDialog.Popup(CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_K1BACKUP_LOADTITLE].m_Text,
				                     CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_K1BACKUP_RELOADING].m_Text,
				                     null, 
				                     null, 
				                     null, 
				                     null,
				                     0);
			}
		}
		// Runs for every result, including right after a save request has been sent.
		_MadsOptionPageAD();
	}
	
	/// <summary>
	/// Closes the waiting dialog, then reports the result: zero rows means an error. Otherwise the
	/// first row's id and key list are compared with the local ones; a match reports completion,
	/// and a mismatch reports an incomplete save.
	/// </summary>
	void _SaveDataResponse (DBResultSet rs) {
		Debug.Log("_SaveDataResponse(), row = " + rs.RowCount() + " col = " + rs.ColumnCount());
		CUICheckDialog.Close();
		
		if (rs.RowCount() == 0) {
			CUICheckDialog.Popup(null, 
			                     CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_K1BACKUP_SAVEERR].m_Text,
			                     null, 
			                     CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_K1BACKUP_AGREE].m_Text,
			                     null,
			                     null,
			                     0);
		}
		else {
			if (rs.FetchRow()) {
				string sId = rs.GetFieldString(0);
				string sKeyList = rs.GetFieldString(1);
				// Stamped as local time whenever a row is fetched, even if the comparison below
				// fails.
				MPlayerPrefab.SetString("BackupTime", DateTime.Now.ToString());
				
				if (sId == MPlayerPrefab.GetStringUnique("CurrentPlayer") && sKeyList == MPlayerPrefab.GetKeyList()) {
					CUICheckDialog.Popup(null, 
					                     CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_K1BACKUP_SAVECPLT].m_Text,
					                     null, 
					                     CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_K1BACKUP_AGREE].m_Text,
					                     null,
					                     null,
					                     0);
					// Marks the save reward only while GotSaveReward_1 is absent, so repeated
					// backups do not mark it again.
					if (!MPlayerPrefab.HasKeyUnique("GotSaveReward_1")) {
						MPlayerPrefab.SetIntUnique("SaveReward_1", 1);
					}
				}
				else {
					CUICheckDialog.Popup(null, 
					                     CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_K1BACKUP_SAVEINCPLT].m_Text,
					                     null, 
					                     CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_K1BACKUP_AGREE].m_Text,
					                     null,
					                     null,
					                     0);
				}
			}
		}
	}
	
	/// <summary>
	/// Expects columns id, key-list JSON and content text. The key list must be a non-empty JSON
	/// array whose first element is an object; otherwise the cast below throws.
	/// </summary>
	void _LoadDataResponse (DBResultSet rs) {
		Debug.Log("_LoadDataResponse(), row = " + rs.RowCount() + " col = " + rs.ColumnCount());
		CUICheckDialog.Close();
		if (rs.RowCount() == 0) {
			CUICheckDialog.Popup(null, 
			                     CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_K1BACKUP_LOADINC].m_Text,
			                     null, 
			                     CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_K1BACKUP_AGREE].m_Text,
			                     null,
			                     null,
			                     0);
		}
		else {
			if (rs.FetchRow()) {
				string sId = rs.GetFieldString(0);
				m_sKeylist = rs.GetFieldString(1);
				string sContent = rs.GetFieldString(2);
				// The message is built as the LOADGIVE caption, a blank line, "Lv: n" when the
				// first object has PC_Lv, and then the server's content text.
				string sMsg = CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_K1BACKUP_LOADGIVE].m_Text + "\n\n";
				
				List<object> keylist = MiniJSON.Json.Deserialize(m_sKeylist) as List<object>;
				if(keylist == null || keylist.Count == 0){
					CUICheckDialog.Popup(null, 
					                     CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_K1BACKUP_LOADINC].m_Text,
					                     null, 
					                     CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_K1BACKUP_AGREE].m_Text,
					                     null,
					                     null,
					                     0);
					return;
				}
				IDictionary<string, object> data = (IDictionary<string, object>)keylist[0];
				// Stops at the first PC_Lv key, so at most one level line is added.
				foreach (string key in data.Keys) {
					if(key == "PC_Lv"){
						sMsg += "Lv: "+data[key].ToString()+"\n";
						break;
					}
				}
				sMsg += sContent;
				
				CUIiCloudDialog.Popup(CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_BACKUP].m_Text,
				                      sMsg,
				                      CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_K1BACKUP_CONFIRM].m_Text,
				                      null,
				                      CommonData.m_pUIContentTable.m_mapEntry[(int)CONTENT.OPTIONPAGE_K1BACKUP_CANCEL].m_Text,
				                      _OnClickLoadSuccess);
			}
		}
	}
	
	/// <summary>
	/// On confirm, loads the stored key list through the same loader that iCloud uses. Otherwise it
	/// clears the key list and may show the ad overlay.
	/// </summary>
	void _OnClickLoadSuccess (int result) {
		if (result == 1) {
			MPlayerPrefab.LoadGameFromiCloud(m_sKeylist);
		}
		else {
			m_sKeylist = string.Empty;
			_MadsOptionPageAD();
		}
	}
	
	/// <summary>
	/// Builds the same kind of summary as GetRecordSummary, but always uses an Android template
	/// chosen by the Google Play Games flag, with the NOTIME caption as the default time.
	/// </summary>
	private void _PopRecordInfo () {
		string sContent;
		string sCurrentPlayer = MPlayerPrefab.GetStringUnique("CurrentPlayer", string.Empty);
		string sCurrentPlayerName = MPlayerPrefab.GetStringUnique("CurrentPlayerName", string.Empty);
		int iLv = MPlayerPrefab.GetInt("PC_" + CCharacterAttr.m_AttrString[(int)BASIC_ATTR.LEVEL]);
		int iSilver = MPlayerPrefab.GetInt("PC_" + CCharacterAttr.m_AttrString[(int)BASIC_ATTR.SILVER]);
		int iHonor = MPlayerPrefab.GetInt("PC_" + CCharacterAttr.m_AttrString[(int)BASIC_ATTR.HONOR]);
		int iDiamond = MPlayerPrefab.GetInt("PC_" + CCharacterAttr.m_AttrString[(int)BASIC_ATTR.DIAMOND]);
		string sTime = MPlayerPrefab.GetString("BackupTime", CommonData.UIContent((int)CONTENT.OPTIONPAGE_BACKUP_NOTIME));
		if (CommonData.UseGooglePlayGame) {
			sContent = CommonData.UIContent((int)CONTENT.OPTIONPAGE_BACKUP_EMPTY_ANDROID_GPG);
		}
		else {
			sContent = CommonData.UIContent((int)CONTENT.OPTIONPAGE_BACKUP_EMPTY_ANDROID);
		}
		if (sCurrentPlayerName == string.Empty) {
			if (sCurrentPlayer == string.Empty) {
				sCurrentPlayerName = CommonData.UIContent((int)CONTENT.OPTIONPAGE_BACKUP_GUEST);
			}
			else {
				sCurrentPlayerName = CommonData.UIContent((int)CONTENT.OPTIONPAGE_BACKUP_K1SERVER);
			}
		}
		sContent = sContent.Replace("%ACCOUNT", sCurrentPlayerName);
		sContent = sContent.Replace("%LEVEL", iLv.ToString());
		sContent = sContent.Replace("%SILVER", iSilver.ToString("N0"));
		sContent = sContent.Replace("%HONOR", iHonor.ToString("N0"));
		sContent = sContent.Replace("%DIAMOND", iDiamond.ToString("N0"));
		sContent = sContent.Replace("%TIME", sTime);
		CUIiCloudDialog.Popup(CommonData.UIContent((int)CONTENT.MAINPAGE_RECORD), 
		                      sContent, 
		                      CommonData.UIContent((int)CONTENT.OPTIONPAGE_K1BACKUP_CONFIRM), 
		                      null, 
		                      CommonData.UIContent((int)CONTENT.OPTIONPAGE_K1BACKUP_CANCEL), 
		                      _OnClickRecordInfo);
		CUIiCloudDialog.UseDynamicFont(true);
	}
	
	private void _OnClickRecordInfo (int result) {
		// Confirm goes straight to the server backup path; any other result just lets the dialog
		// close.
		if (result == 1) {
			_OnClickSelectSaveFunction(0);
		}
	}

	/// <summary>
	/// Shows the option-page ad overlay only when UseMADS is on. It is called when the about text
	/// closes, when the server dialog is dismissed, after a save confirmation, and when a load is
	/// declined.
	/// </summary>
	void _MadsOptionPageAD(){
		if(CommonData.UseMADS){
			Debug.Log("OptionUI=> From About to OptionPage, display ZONE_OPTIONPAGE_OVERLAY");
			EUAdPlayer.ADZONE adzone = EUAdPlayer.ADZONE.ZONE_OPTIONPAGE_OVERLAY;
			EUAdPlayer.Instance.DisplayAdOverlay(adzone);
		}
	}
}
