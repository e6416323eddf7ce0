/*
 * Achievement list screen: a one-column scroll menu of rows, a three-tab toolbar filtering to all,
 * completed or uncompleted entries, and an info panel for the chosen entry. Start waits for
 * CommonData, adjusts the table per operator, builds the player, loads the finished list from
 * player prefs, configures the scroll menu and toolbar, and may recheck an armor-set achievement.
 * Each Update rebuilds m_listCurShowAchievement from the toolbar selection and, on a tab change,
 * resets the info panel and scroll position. The scroll menu calls OnLeftScrollMenuGUI per cell,
 * indexing that same list, and progress is read from player prefs keys built from the entry id.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


public class AchievementView : MonoBehaviour
{
	public GUISkin m_Skin = null;
	public Texture m_Background = null;
	private CUIScrollMenu m_ListScrollMenu = null;
	public Texture m_MaskTex = null;
	public Texture m_AlertTexture = null;
	public Texture m_UpTexture = null;
	public Texture m_DownTexture = null;
	public Texture m_tDiamond = null;
	public Texture m_tHonor = null;
	
	private AchievementTable m_AchievementTable = null;
	private UIToolBar m_ToolBar = null;
	/// <summary>
	/// Last toolbar selection seen by Update; comparing it with the current one detects tab
	/// changes.
	/// </summary>
	public int m_iSelect = 0;
	
	private ScrollPoints m_pScrollPoints = null;

	private UIAchevementInfo m_AchevementInfo = null;
	
	private CMainPlayer m_PC = null;
	
	private Rect m_rBackground = new Rect();
	public Rect m_rLeftRect = new Rect(0, 0, 0, 0);
	public Rect m_rSelectRect = new Rect(0, 0, 438, 143);
	public Rect m_rGridRect = new Rect(0, 0, 438, 143);
	public Rect m_rLabelRect = new Rect(150, 10, 438, 143);
	public Rect m_rIconRect = new Rect(18, 18, 120, 120);
	public Rect m_rReceivedRect = new Rect(18, 18, 120, 120);
	public Rect m_rMaskRect = new Rect(35.33f, 76.34f, 100, 100);
	public Rect m_rAlertRect = new Rect(10, 160, 438, 0);
	public Rect m_rRateRect = new Rect(0, 0, 100, 100);
	public Rect m_rPercentRect = new Rect(18, 18, 120, 120);
	public Rect m_rTitleRect = new Rect(18, 18, 120, 120);
	public Rect m_rToolbar = new Rect(10, 160, 438, 0);
	public Rect m_rUpRect = new Rect(10, 160, 438, 0);
	public Rect m_rDownRect = new Rect(10, 160, 438, 0);
	
	/// <summary>
	/// Filled once in Start; serves completion checks and the completed tab.
	/// </summary>
	private List<AchievementTableEntry> m_listFinishAchievement = new List<AchievementTableEntry>();
	/// <summary>
	/// The list that every row draw and the info panel index into; rebuilt each Update.
	/// </summary>
	private List<AchievementTableEntry> m_listCurShowAchievement = new List<AchievementTableEntry>();	
	
	public Rect m_rInfoRect = new Rect(550, 235, 440, 370);
	
	void Awake()
	{
	}

	void Start()
	{		
		// Blocks until CommonData reports ready, so the achievement table read below is loaded.
		while(CommonData.ReadyToUse == false)
		{
		}

		m_AchievementTable = CommonData.m_pAchievementTable;

        if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_KR || CommonData.Operator == CommonData.OPERATOR.OPERATOR_JP || CommonData.Operator == CommonData.OPERATOR.OPERATOR_EU)
        {
            // For these three operators entries 46 and 47 are disabled, which hides them from
            // every tab, since all three filters keep only m_iEnable == 1.
            m_AchievementTable.m_mapEntry[46].m_iEnable = 0;
            m_AchievementTable.m_mapEntry[47].m_iEnable = 0;
        }

		//initial settlepurchase
		if( CommonData.Operator == CommonData.OPERATOR.OPERATOR_KR )
		{
			TStoreIAP.Instance.InitActivity();
		}

		CUICommon.Scale(GameObject.Find("Background").GetComponent<GUITexture>());
		CUICommon.AutoReplaceAllFontsAndTextures(this, "ScenePageData/AchievementViewPage/ENG/");
		
		// Centers a 1024 by 768 area on the base resolution; with BaseX 1280 the background starts
		// at x 128.
		m_rBackground.x = CUICommon.BaseX / 2 - 1024 / 2;
		m_rBackground.y = CUICommon.BaseY / 2 - 768 / 2;
		m_rBackground.width = m_Background.width;
		m_rBackground.height = m_Background.height;
		
		GameObject pMainPlayer = new GameObject("MainPlayer");
		m_PC = pMainPlayer.AddComponent<CMainPlayer>();
		m_PC.LoadData();
		
		GameObject pPlayerHUD = GameObject.Find("PlayerHUD");
		pPlayerHUD.GetComponent<MPlayerHUD>().SetPlayer(m_PC);
		
		AchievementCheck.LoadAchievementFromPlayerPrefs(m_listFinishAchievement, null);
		
		m_ListScrollMenu = (CUIScrollMenu)GameObject.Find("LeftScrollMenu").GetComponent("CUIScrollMenu");
		m_ListScrollMenu.m_fnOnGUI = OnLeftScrollMenuGUI;
		m_ListScrollMenu.bAlwaysDraggableY = true;
		m_ListScrollMenu.m_rFrameRect = m_rLeftRect;		
		m_ListScrollMenu.m_fGridWidth = m_rGridRect.width;
		m_ListScrollMenu.m_fGridHeight = m_rGridRect.height;
		
		// Fills the show list for tab 0 before the row count is taken and Initialize runs.
		_SetAllAchievement();

		m_ListScrollMenu.m_iColCount = 1;
		m_ListScrollMenu.m_iRowCount = m_listCurShowAchievement.Count;
		m_ListScrollMenu.Initialize();
		
		m_ToolBar = GetComponent<UIToolBar>();
		if(m_ToolBar)
		{			
			m_ToolBar.Skin = m_Skin;	
			m_ToolBar.m_Rect = m_rToolbar;
			// Tab order 0, 1, 2 is what the switch in Update maps to the all, completed and
			// uncompleted filters.
			m_ToolBar.Add(new Rect(  0, 0, 140, 40), string.Empty, "All");
			m_ToolBar.Add(new Rect(140, 0, 140, 40), string.Empty, "Completed");
			m_ToolBar.Add(new Rect(280, 0, 140, 40), string.Empty, "Uncompleted");
		}

		m_AchevementInfo = GetComponent<UIAchevementInfo>();
		if(m_AchevementInfo)
		{
			m_AchevementInfo.Skin = m_Skin;
			m_AchevementInfo.m_Rect = m_rInfoRect;
			m_AchevementInfo.MainPlayer = m_PC;
			// Preselects the first row's details only when the list is not empty.
			if(m_listCurShowAchievement.Count > 0)
			{
				m_AchevementInfo.SetAchievement(m_listCurShowAchievement[0], _IsAchievementComplete(m_listCurShowAchievement[0].m_iID));
			}
		}

		m_pScrollPoints = GetComponent<ScrollPoints>();
		
		if(CommonData.Operator == CommonData.OPERATOR.OPERATOR_EU)
		{
			CUIPrompt.Popup(17);
		}
		
		if(CommonData.Operator == CommonData.OPERATOR.OPERATOR_EU && MutiLanguage.GetCurLanguage() == "ENG")
		{
			string fullpath = "ScenePageData/AchievementViewPage/ENG/";
			m_Skin.GetStyle("Uncompleted").normal.background = Resources.Load(fullpath + "k15_p1_EU") as Texture2D;
			m_Skin.GetStyle("Uncompleted").hover.background = Resources.Load(fullpath + "k15_p2_EU") as Texture2D;
			m_Skin.GetStyle("Uncompleted").active.background = Resources.Load(fullpath + "k15_p2_EU") as Texture2D;
			m_Skin.GetStyle("Uncompleted").onNormal.background = Resources.Load(fullpath + "k15_p2_EU") as Texture2D;
		}
		
		if(CommonData.UseMADS)
		{
			MPlayerPrefab.SetString("FromPage", "AchievementViewPage");
		}
		
		// Runs only when the flag is on and the player owns armor set 10.
		if (CommonData.Use_WO_Func && m_PC.m_pItemBag.HaveArmorSet(10))
		{
			int armorSetCount = 0;
		
			for (int i = 1; i <= 10; i++) {
		
				if (m_PC.m_pItemBag.HaveArmorSet(i)) {
					armorSetCount++;
				}
			}
		
			// Converts the stored percent under Achievement8002 into a count of sets, rounding
			// half up: 50 gives 4.5 + 0.5, truncated to 5, then clamped to 0 through 9.
			int floorArmors = (int)((MPlayerPrefab.GetInt("Achievement8002") / 100.0f) * 9.0f + 0.5); // Round to integer
			int currentArmors = Math.Min(9, Math.Max(0, floorArmors));
		
			// Progress is rechecked and saved only when the player owns more sets than the stored
			// percent implies and the count is not already 9.
			if (currentArmors != 9 &&
			    armorSetCount > currentArmors) {
				m_PC.m_AchievementCheck.CheckPlayerSuitAmount(armorSetCount);
				m_PC.m_AchievementCheck.SaveAchievementPercent();
				m_PC.SaveData();
		
				MPlayerPrefab.Save();
			}
		}
	}

	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}

	void Update()
	{
		if(m_ToolBar)
		{
			// Locks tab switching while the list is being dragged.
			m_ToolBar.Lock = m_ListScrollMenu.bDragged;
			// The show list is rebuilt every frame from the current tab.
			switch(m_ToolBar.Select)
			{
			case 0:
				_SetAllAchievement();
				break;
			case 1:
				_SetFinishedAchievement();
				break;
			case 2:
				_SetNotFinishedAchievement();
				break;
			}	

			// On a tab change the info panel shows the new first entry, and the scroll menu is
			// resized and jumped back to row 0.
			if(m_iSelect != m_ToolBar.Select)
			{
				if(m_listCurShowAchievement.Count > 0)
				{
					m_AchevementInfo.SetAchievement(m_listCurShowAchievement[0], _IsAchievementComplete(m_listCurShowAchievement[0].m_iID));
				}

				m_ListScrollMenu.m_iRowCount = m_listCurShowAchievement.Count;
				m_ListScrollMenu.Initialize();
				m_ListScrollMenu.GotoRow(0, 50000.0f);
			}
			m_iSelect = m_ToolBar.Select;
		}

		_UpdateScrollPoint(m_ListScrollMenu.iRowIdx);
	}

	private void _UpdateScrollPoint(int iIdx)
	{
		// Shows one dot per entry, capped at ten for longer lists.
		if(m_listCurShowAchievement.Count <= 10)
		{
			m_pScrollPoints.Reset(m_listCurShowAchievement.Count, m_listCurShowAchievement.Count, iIdx);
		}
		else
		{
			m_pScrollPoints.Reset(10, m_listCurShowAchievement.Count, iIdx);
		}
	}

	private void _SetAllAchievement()
	{
		m_listCurShowAchievement.Clear();

		foreach(KeyValuePair<int, AchievementTableEntry> pair in m_AchievementTable.m_mapEntry)
		{
            if (pair.Value.m_iEnable == 1)
                m_listCurShowAchievement.Add(pair.Value);
		}
	}

	private void _SetFinishedAchievement()
	{
		m_listCurShowAchievement.Clear();

		foreach(AchievementTableEntry entry in m_listFinishAchievement)
		{
            if (entry.m_iEnable == 1)
                m_listCurShowAchievement.Add(entry);
		}
	}

	private void _SetNotFinishedAchievement()
	{
		// Collects entries not in the finished list with their stored rates, sorts them, then
		// drops disabled entries.
		List<AchievementDataForSort> tempData = new List<AchievementDataForSort>();
		m_listCurShowAchievement.Clear();

		foreach(AchievementTableEntry pair in m_AchievementTable.m_mapEntry.Values)
		{
			if(_IsAchievementComplete(pair.m_iID) == false)
			{
				AchievementDataForSort data = new AchievementDataForSort();
				data.m_pAchievementData = pair;
				data.m_iAchievementRate = _GetAchievementRate(pair.m_iID);
				
				tempData.Add(data);
			}
		}
		
		// CompareTo orders by rate descending, so a 90 entry comes before a 40 one; List.Sort is
		// not stable, so equal rates may reorder.
		tempData.Sort();
		
		foreach(AchievementDataForSort data in tempData)
		{
            if (data.m_pAchievementData.m_iEnable == 1)
                m_listCurShowAchievement.Add(data.m_pAchievementData);
		}
		
		tempData.Clear();
		tempData = null;
	}

	/// <summary>
	/// Linear search of the finished list by id; an id missing from it counts as not complete.
	/// </summary>
	private bool _IsAchievementComplete(int iID)
	{
		foreach(AchievementTableEntry entry in m_listFinishAchievement)
		{
			if(entry.m_iID == iID)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// True only when the prefs key for this id holds exactly 1; a missing key reads as 0.
	/// </summary>
	private bool _IsAchievementReceive(int iID)
	{
		string strName = "AchievementReceived" + iID;
		int iReceive = MPlayerPrefab.GetInt(strName, 0);
		if(iReceive == 1)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Reads the stored percent for the id; negative values are reported as 0.
	/// </summary>
	private int _GetAchievementRate(int iID)
	{
		string strName = "Achievement" + iID;
		int iRate = MPlayerPrefab.GetInt(strName, 0);
		if(iRate >= 0)
		{
			return iRate;
		}

		return 0;
	}

	/// <summary>
	/// Grid position of the clicked cell, used to draw the selection frame; both start at 0, so the
	/// first row is framed until another is clicked.
	/// </summary>
	private int m_iSelectI;
	private int m_iSelectJ;
	
	class AchievementDataForSort : System.IComparable
	{
		public AchievementTableEntry m_pAchievementData = null;
		public int m_iAchievementRate = 0;
		
		/// <summary>
		/// Returns 1 when this rate is lower, placing higher rates first.
		/// </summary>
		public int CompareTo(object obj)
		{
			AchievementDataForSort t = (AchievementDataForSort)obj;
			
			if(this.m_iAchievementRate < t.m_iAchievementRate)
				return 1;
			else if(this.m_iAchievementRate > t.m_iAchievementRate)
				return -1;
			else
				return 0;
		}
	}

	/// <summary>
	/// Called by the scroll menu for each cell; with one column, j is the row and the index into
	/// the show list.
	/// </summary>
	void OnLeftScrollMenuGUI(int i, int j)
	{
		if(GUI.Button(m_rGridRect, string.Empty, "Achievement"))
		{
			m_iSelectI = i;
			m_iSelectJ = j;
			m_AchevementInfo.SetAchievement(m_listCurShowAchievement[j], _IsAchievementComplete(m_listCurShowAchievement[j].m_iID));
		}

		Texture pIconTex = Resources.Load("AchievementIcon/" + m_listCurShowAchievement[j].m_strIconName, typeof(Texture2D)) as Texture;
		GUI.DrawTexture(m_rIconRect, pIconTex);
		GUI.DrawTexture(m_rMaskRect, m_MaskTex);

		// Uncompleted rows get an extra overlay texture drawn over the whole cell.
		if(_IsAchievementComplete(m_listCurShowAchievement[j].m_iID) == false)
		{
			Texture pDark = Resources.Load("Common/alpha_50", typeof(Texture)) as Texture;
			GUI.DrawTexture(m_rGridRect, pDark);
		}

		// The alert mark appears on completed rows whose reward has not been received.
		if(_IsAchievementComplete(m_listCurShowAchievement[j].m_iID) && _IsAchievementReceive(m_listCurShowAchievement[j].m_iID) == false)
		{
			GUI.DrawTexture(m_rAlertRect, m_AlertTexture);
		}

		CUICommon.DrawLabel(m_rLabelRect, m_listCurShowAchievement[j].m_strAchievementName, "AchievementText");		
		
		string strRate = _GetAchievementRate(m_listCurShowAchievement[j].m_iID).ToString() + "%";
		GUIStyle pStyle = m_Skin.FindStyle("RateText");
		if(pStyle!=null)
		{
			string strName = "Achievement" + m_listCurShowAchievement[j].m_iID;
			int iRate = MPlayerPrefab.GetInt(strName, 0);
			// Only exactly 100 turns the rate green; the color is written into the shared skin
			// style, so it is set again for each row.
			if(iRate == 100)
			{
				pStyle.normal.textColor = Color.green;
			}
			else
			{
				pStyle.normal.textColor = Color.red;
			}
		
			CUICommon.DrawLabel(m_rRateRect, strRate, pStyle);	
		}
		if(m_iSelectI == i && m_iSelectJ == j)
		{
			Texture pSelect = Resources.Load("ScenePageData/FriendPage/ENG/k08_p12_new", typeof(Texture2D)) as Texture;
			GUI.DrawTexture(m_rSelectRect, pSelect);
		}
		// Rewards above 1000 show the honor icon and others the diamond, drawn one alert-width
		// left of the alert rect.
		if(m_listCurShowAchievement[j].m_iReward > 1000)
		{
			Rect r = new Rect(m_rAlertRect.x-m_rAlertRect.width, m_rAlertRect.y, m_rAlertRect.width, m_rAlertRect.height);
			GUI.DrawTexture(r, m_tHonor);
		}
		else
		{
			Rect r = new Rect(m_rAlertRect.x-m_rAlertRect.width, m_rAlertRect.y, m_rAlertRect.width, m_rAlertRect.height);
			GUI.DrawTexture(r, m_tDiamond);
		}
	}

	void OnGUI()
	{    
		if(m_Skin)
		{
			GUI.skin = m_Skin;
		}

		GUI.matrix = CUICommon.GUIMatrix;
		GUI.DrawTexture(m_rBackground, m_Background);

		// The arrow buttons move the scroll menu one row up or down.
		if(GUI.Button(m_rUpRect, m_UpTexture, "NULL"))
		{
			m_ListScrollMenu.GotoRow(m_ListScrollMenu.iRowIdx - 1);
		}

		if(GUI.Button(m_rDownRect, m_DownTexture, "NULL"))
		{
			m_ListScrollMenu.GotoRow(m_ListScrollMenu.iRowIdx + 1);
		}

		CUICommon.DrawLabel(m_rTitleRect, CommonData.UIContent(15002), "TitleText");

		// Shows the finished count over the full map count, which includes disabled entries.
		string strPercent = CommonData.UIContent(15003) + "  " + m_listFinishAchievement.Count + " / " + m_AchievementTable.m_mapEntry.Count;
		CUICommon.DrawLabel(m_rPercentRect, strPercent, "PercentText");
	}
}
