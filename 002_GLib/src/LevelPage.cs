/*
 * Builds a level-select screen from two linked scroll menus: a row of onslaught icons and a grid
 * of stage icons under it. Awake finds both CUIScrollMenu components by m_sName, hooks their
 * per-cell draw and move callbacks and creates the main player object. Start reads unlock progress
 * from MPlayerPrefab, scrolls both menus to the furthest unlocked onslaught and wave, and passes
 * the player to viewer cameras and the HUD. OnGUI draws the labels, arrow buttons and page dots,
 * while the menus call back for each cell. Moving either menu moves the other, and clicking an
 * unlocked stage stores the choice and loads the loading scene.
 */
using UnityEngine;
using System;

public class LevelPage : MonoBehaviour {
	
	public GUISkin m_Skin;
	public int	m_iGUIDepth = 0;
	public Rect	m_vLevelNamePos = new Rect(36f,105f,400f,35f);
	public Rect m_vLevelIntroPos = new Rect(60f,150f,400f,100f);
	private Rect m_vBackButtonPos = new Rect(860,45,100,50);

	private Rect m_rArrowRectLeft	= new Rect(30,274,30,30);
	private Rect m_rArrowRectRight	= new Rect(437,274,30,30);
	private Rect m_rArrowRectUp		= new Rect(237,360,30,30);
	private Rect m_rArrowRectDown	= new Rect(237,636,30,30);

	/// <summary>
	/// Centres a 1024x768 layout on the screen using integer division at field setup; a 1280x800
	/// screen gives an offset of (128,16).
	/// </summary>
	private Matrix4x4 m_GUIMatrix = Matrix4x4.TRS(new Vector3((Screen.width-1024)/2,(Screen.height-768)/2,0),Quaternion.identity,Vector3.one);

	public GameObject	Prefab_Player;
	public GameObject	Prefab_Driver;
	public GameObject	Prefab_Knight;

	[HideInInspector]
	public CMainPlayer	m_PC;
	private MPlayerViewer	m_pViewer;
	private MPlayerViewer	m_pSFXViewer;
	
	public int m_iLevel = 1;
	private string m_sIntro = string.Empty;
	private Rect m_rLevelNameRect;
	public Texture[] m_aLevelNameTextures;

	private Rect m_rForegroundRect = new Rect(0f,0f,1024f,768f);
	public Texture m_tForegroundTexture;
	public Texture m_tLockedOnslaughtIcon;
	public Texture m_tLockedStageIcon;
	public Texture[] m_aStageIcons;
	public Texture[] m_aOnslaughtIcons;
	public Texture[] m_aSelectedOnslaughtIcons;
	public Texture[] m_tIndicatorTextures;
	public Texture  m_tChainsTexture;
	private	Vector2	m_vIndicatorTexturesPos = new Vector2(458,450);
	public Vector2	m_vChainsTexturePos = new Vector2(112,84);

	private CUIScrollMenu m_uiOnslaughtMenu;
	private CUIScrollMenu m_uiStageMenu;

	/// <summary>
	/// Both progress values default to 1 and are replaced in Start from saved keys such as
	/// "Level_1_Onslaught".
	/// </summary>
	private int m_iOnslaughtUnlocked = 1;
	private int m_iWaveUnlocked = 1;
	private bool[,]	m_aPerfetct;

	// Use this for initialization
	private void Awake () {
		while(!CommonData.ReadyToUse){}

		MPlayerPrefab.CheckInit();

		// If no component carries the name "Onslaught" or "Stage", the matching field stays null
		// and the callback hookup below fails on it.
		foreach(CUIScrollMenu uiComponent in GetComponents(typeof(CUIScrollMenu))){
			if(uiComponent.m_sName == "Onslaught"){
				m_uiOnslaughtMenu = uiComponent;
			}
			else if(uiComponent.m_sName == "Stage"){
				m_uiStageMenu = uiComponent;
			}
		}

		m_uiOnslaughtMenu.m_fnOnMoved = OnOnslaughtMenuMoved;
		m_uiOnslaughtMenu.m_fnOnGUI = OnOnslaughtMenuGUI;
		m_uiStageMenu	.m_fnOnMoved = OnStageMenuMoved;
		m_uiStageMenu	.m_fnOnGUI = OnStageMenuGUI;

		m_uiOnslaughtMenu.useGUILayout = false;
		m_uiStageMenu.useGUILayout = false;

		GameObject oPC = new GameObject("MainPlayer");
		m_PC = oPC.AddComponent<CMainPlayer>();
		// m_iLevel is one-based, so level 1 reads texture index 0.
		Texture tLevelName = m_aLevelNameTextures[m_iLevel-1];
		m_rLevelNameRect = new Rect(m_vLevelNamePos.x,m_vLevelNamePos.y,tLevelName.width,tLevelName.height);

		// Intro text is keyed as 2000 plus the level, so level 3 reads entry 2003; a missing entry
		// leaves the intro empty.
		if(CommonData.m_pUIContentTable.m_mapEntry.ContainsKey(2000+m_iLevel))
		{
			m_sIntro = CommonData.m_pUIContentTable.m_mapEntry[2000+m_iLevel].m_Text;
		}
	}
	
	// Use this for initialization
	void Start () {
	
		string spath = "ScenePageData/LevelPage_01/ENG/";
		CUICommon.AutoReplaceAllFontsAndTextures(this,spath);

		m_iOnslaughtUnlocked= MPlayerPrefab.GetInt("Level_"+m_iLevel+"_Onslaught",	1);
		m_iWaveUnlocked		= MPlayerPrefab.GetInt("Level_"+m_iLevel+"_Wave",		1);

		// Perfect Check
		m_aPerfetct = new bool[10,60];
		for(int iOnslaughtIdx=0; iOnslaughtIdx<10; ++iOnslaughtIdx){
			for(int iStageIdx=0; iStageIdx<60; ++iStageIdx){
				string sKey = "Perfect_"+m_iLevel+"_"+(iOnslaughtIdx+1)+"_"+(iStageIdx+1);
				m_aPerfetct[iOnslaughtIdx,iStageIdx] = MPlayerPrefab.HasKey(sKey);
			}
		}

		// Columns are zero-based while unlock counts are one-based. Rows hold ten waves each, so
		// wave 25 scrolls the stage menu to row 2.
		m_uiOnslaughtMenu.GotoCol(m_iOnslaughtUnlocked-1,float.MaxValue);
		m_uiStageMenu	 .GotoCol(m_iOnslaughtUnlocked-1,float.MaxValue);
		m_uiStageMenu	 .GotoRow((m_iWaveUnlocked-1)/10,float.MaxValue);

		m_PC.LoadData();
		m_PC.SwitchKnightMode(false);
		
		String sCameraName = "PCViewerCamera";
		GameObject oNGUICamera = GameObject.Find(sCameraName);
		// Falls back to the "nonpro" camera, but that branch never stores the viewer in m_pViewer.
		if(oNGUICamera != null)
		{
			m_pViewer = oNGUICamera.GetComponent<MPlayerViewer>();
			m_pViewer.SetPlayer(m_PC);
		}
		else
		{
			sCameraName = "PCViewerCamera_nonpro";
			oNGUICamera = GameObject.Find(sCameraName);
			if(oNGUICamera)
			{
				MPlayerViewer pCameraTest = oNGUICamera.GetComponent<MPlayerViewer>();
				pCameraTest.SetPlayer(m_PC);
			}
		}
		
		String sSFXCameraName = "PCSFXViewerCamera";
		GameObject oSFXCamera = GameObject.Find(sSFXCameraName);
		if(oSFXCamera)
		{
			m_pSFXViewer = oSFXCamera.GetComponent<MPlayerViewer>();
			m_pSFXViewer.SetSFXMaterial(CommonData.m_pItemTable.m_mapEntry[m_PC.GetEquipCurrentWeapon()].m_sShopSFX);
		}

		String sHUDName = "PlayerHUD";
		GameObject oHUD = GameObject.Find(sHUDName);
		if(oHUD != null)
		{
			MPlayerHUD pHUD = oHUD.GetComponent<MPlayerHUD>();
			pHUD.SetPlayer(m_PC);
		}
		else
		{
			Debug.Log("LevelPage: Have not PlayerHUD!!");
		}

		CUIPrompt.Popup(10);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnGUI()
	{
		MProfile.Begin("LevelPage:OnGUI");

		// Makes every rect below a 1024x768 layout coordinate, shifted by the centring offset.
		GUI.matrix	= m_GUIMatrix;
		GUI.depth	= m_iGUIDepth;
		if(m_Skin) GUI.skin		= m_Skin;

		// Draw Level Name
		CUICommon.DrawLabel(m_vLevelNamePos,CommonData.m_pUIContentTable.m_mapEntry[7002].m_Text,"StageTitle");

		// Draw Intro
		CUICommon.DrawLabel(m_vLevelIntroPos,m_sIntro);

		// Draw Foreground
		if(m_tForegroundTexture)
			GUI.DrawTexture(m_rForegroundRect,m_tForegroundTexture);

		// Draw Buttom
		if(GUI.Button(m_rArrowRectLeft,string.Empty))
		{
			// Both menus get the same column, so the icon strip and the stage grid stay on one
			// onslaught. The else-if chain lets only one arrow act per GUI event.
			int iDestColIdx = m_uiOnslaughtMenu.iColIdx - 1;
			m_uiOnslaughtMenu.GotoCol(iDestColIdx);
			m_uiStageMenu.GotoCol(iDestColIdx);
		}
		else if(GUI.Button(m_rArrowRectRight,string.Empty))
		{
			int iDestColIdx = m_uiOnslaughtMenu.iColIdx + 1;
			m_uiOnslaughtMenu.GotoCol(iDestColIdx);
			m_uiStageMenu.GotoCol(iDestColIdx);
		}
		else if(GUI.Button(m_rArrowRectUp,string.Empty))
		{
			m_uiStageMenu.GotoRow(m_uiStageMenu.iRowIdx-1);
		}
		else if(GUI.Button(m_rArrowRectDown,string.Empty))
		{
			m_uiStageMenu.GotoRow(m_uiStageMenu.iRowIdx+1);
		}

		// More than ten rows still shows ten dots, and a single row shows none.
		int iPageNum = m_uiStageMenu.m_iRowCount;
		if(iPageNum > 10)
		{
			iPageNum = 10;
		}
		else if(iPageNum <= 1)
		{
			iPageNum = 0;
		}
		for(int iPageIdx = 0; iPageIdx < iPageNum; ++iPageIdx)
		{
			Vector2 vPos = m_vIndicatorTexturesPos;
			vPos.y += iPageIdx*m_tIndicatorTextures[0].height;
			// Maps the current row onto the dots: with 20 rows and row 13, 10*13/20 selects dot 6.
			int iSelectedPageIdx = iPageNum*m_uiStageMenu.iRowIdx/m_uiStageMenu.m_iRowCount;
			CUICommon.DrawTexture(iPageIdx==iSelectedPageIdx ? m_tIndicatorTextures[1] : m_tIndicatorTextures[0],vPos);
		}

		MProfile.End("LevelPage:OnGUI");
	}

	void OnOnslaughtMenuGUI(int iColIdx,int iRowIdx)
	{
		MProfile.Begin("LevelPage:OnOnslaughtMenuGUI");

		if(m_Skin) GUI.skin		= m_Skin;

		bool bSelected = iColIdx == m_uiOnslaughtMenu.iColIdx && iRowIdx == m_uiOnslaughtMenu.iRowIdx;
		// Column 2 counts as unlocked once m_iOnslaughtUnlocked is at least 3. The icon arrays are
		// indexed by column, so they need an entry per column.
		bool bUnlock = iColIdx+1 <= m_iOnslaughtUnlocked;
		
		Color vColor = Color.white;
		vColor.a = bSelected ? 1.0f : 0.5f;
		GUI.color = vColor;

		Texture tStageUnlock = bSelected ? m_aSelectedOnslaughtIcons[iColIdx] : m_aOnslaughtIcons[iColIdx];
		Texture tIcon = bUnlock ? tStageUnlock : m_tLockedOnslaughtIcon;
		Rect rRect = CUICommon.DrawTexture(tIcon);
		if(GUI.Button(rRect,string.Empty))
		{
			// A click is ignored while the onslaught menu reports bDragged.
			if(m_uiOnslaughtMenu.bDragged == false)
			{
				m_uiOnslaughtMenu.GotoCol(iColIdx);
				m_uiStageMenu.GotoCol(iColIdx);
			}
		}

		MProfile.End("LevelPage:OnOnslaughtMenuGUI");
	}

	private void OnStageMenuGUI(int iColIdx,int iRowIdx)
	{
		MProfile.Begin("LevelPage:OnStageMenuGUI");

		if(m_Skin) GUI.skin		= m_Skin;

		bool bSelected = iColIdx == m_uiStageMenu.iColIdx && iRowIdx == m_uiStageMenu.iRowIdx;
		
		float fGridGapX = 35f;
		float fGridGapY = 25f;
		float fIconGap = 10f;

		// Column 0 draws no chain on its left and column 9 none after its last icon.
		bool bLeftPadding = (iColIdx == 0);
		bool bRightPadding = (iColIdx == 9);

		const int iMaxCol = 3;

		Rect rButton = new Rect(fGridGapX,fGridGapY,0,0);
		for(int iHeightIdx = 0; iHeightIdx < 2; ++iHeightIdx)
		{
			if(!bLeftPadding)
			{
				CUICommon.DrawTexture(m_tChainsTexture,-15,rButton.y);
			}
			for(int iWidthIdx = 0; iWidthIdx < iMaxCol; ++iWidthIdx)
			{
				// Row 0 holds icons 1 to 3 and row 1 holds icons 4 to 6. Each icon starts a block
				// of ten waves, so icon 5 starts wave 41.
				int iIconIdx = 1 + iWidthIdx + iMaxCol*iHeightIdx;
				int iWaveIdx = (iIconIdx-1)*10 + 1;

				//# Stage Unlock
				bool bUnlock = iColIdx+1 < m_iOnslaughtUnlocked || 
					(iColIdx+1 == m_iOnslaughtUnlocked && iWaveIdx <= m_iWaveUnlocked);

				//# Chains
				if(!bRightPadding || iWidthIdx != iMaxCol-1)
				{
					CUICommon.DrawTexture(m_tChainsTexture,rButton.x + 105,rButton.y);
				}

					// A stage is open in any column before the furthest onslaught, or in that
					// column up to the saved wave. With onslaught 2 and wave 15, column 1 opens
					// icons 1 and 2 (waves 1 and 11) but not icon 3 (wave 21).
					Texture tStageIcon = bUnlock ? m_aStageIcons[iIconIdx-1] : m_tLockedStageIcon;
					// The drawn rect's size drives the horizontal step below and the row height
					// after the inner loop.
					rButton = CUICommon.DrawTexture(tStageIcon,rButton.x,rButton.y);
					if(GUI.Button(rButton,string.Empty,GUIStyle.none))
					{
						if(bUnlock && m_uiStageMenu.bDragged == false)
						{
							// Saves level, onslaught and first wave, and names the page that
							// follows the loading scene.
							MPlayerPrefab.SetInt("Selected_Level",m_iLevel);
							MPlayerPrefab.SetInt("Selected_Onslaught",iColIdx+1);
							MPlayerPrefab.SetInt("Selected_Wave",iWaveIdx);
							MPlayerPrefab.SetString("NextLoadingPage","Fighting_01");
							CommonData.LoadScene("LoadingPage");
						}
					}

				rButton.x += rButton.width + fIconGap;
			}
			rButton.x = fGridGapX;
			rButton.y += rButton.height;
		}
		MProfile.End("LevelPage:OnStageMenuGUI");
	}

	private void OnOnslaughtMenuMoved(float fMoveX,float fMoveY)
	{
		// Scales the drag by the ratio of grid widths; with widths 100 and 400, a move of 10
		// becomes 40.
		m_uiStageMenu.UserMoveX(fMoveX*m_uiStageMenu.m_fGridWidth/m_uiOnslaughtMenu.m_fGridWidth);
	}

	private void OnStageMenuMoved(float fMoveX,float fMoveY)
	{
		// The stage menu's column sets the onslaught column, using the stage menu's velocity as
		// the second argument, and its drag is passed on at the inverse width ratio.
		m_uiOnslaughtMenu.GotoCol(m_uiStageMenu.iColIdx,m_uiStageMenu.velocity.magnitude);
		m_uiOnslaughtMenu.UserMoveX(fMoveX*m_uiOnslaughtMenu.m_fGridWidth/m_uiStageMenu.m_fGridWidth);
	}
}
