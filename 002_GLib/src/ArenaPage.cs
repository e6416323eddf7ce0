/*
 * Builds the arena screen around a freshly created CMainPlayer. Awake creates the player, swaps
 * the textures of named scene GUITextures and fetches the intro text. Start loads the player's
 * data and connects it to whichever viewer camera, SFX camera and HUD exist. When Use_WO_Func is
 * on for arena 2, Start also works out the remaining daily free entries from stored prefs. OnGUI
 * then draws the title, intro and free-times message each frame under the shared GUI matrix.
 */
using UnityEngine;

public class ArenaPage : MonoBehaviour {

	public GUISkin	m_Skin;
	public CMainPlayer		m_PC;
	MPlayerViewer m_pViewer;
	MPlayerViewer m_pSFXViewer;
	
	private Rect	m_rArenaNameRect;
	
	/// <summary>
	/// These rects are in the fixed coordinate space set by CUICommon.GUIMatrix in OnGUI, not raw
	/// screen pixels.
	/// </summary>
	public Rect m_vArenaNamePos = new Rect(36, 105, 400, 35);
	public Rect m_vArenaIntroPos = new Rect(60, 150, 400, 100);
	Rect m_vBackButtonPos = new Rect(860, 45, 100, 50);
	Rect m_vArenaFreeTimes = new Rect(60, 280, 400, 35);
	
	/// <summary>
	/// Each arena step shifts the UIContent ids for its title and intro by 100, and only arena 2
	/// runs the free-times logic.
	/// </summary>
	public int  m_iArena = 1;
	
	public Texture m_tBackground;
	public Texture m_tStela;
	public Texture[] m_tArrow;
	
	string m_sIntro = string.Empty;
	
	string m_sFreeMsg = string.Empty;
	
	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
	
	void Awake()
	{
		useGUILayout = false;
		
		// Spins without yielding until CommonData reports ready, because the lookups below read
		// its data.
		while(!CommonData.ReadyToUse)
		{
		}
		
		MPlayerPrefab.CheckInit();
		
		//init value
		GameObject NewObject = new GameObject("MainPlayer");
		m_PC = NewObject.AddComponent<CMainPlayer>();

		// Objects with these exact names and GUITexture components must exist in the scene, and
		// m_tArrow needs at least two entries.
		GameObject.Find("_BG").GetComponent<GUITexture>().texture = m_tBackground;
		GameObject.Find("_Stela").GetComponent<GUITexture>().texture = m_tStela;
		GameObject.Find("k10_p07").GetComponent<GUITexture>().texture = m_tArrow[0];
		GameObject.Find("k10_p08").GetComponent<GUITexture>().texture = m_tArrow[1];
		
		//content
		m_sIntro = CommonData.UIContent((m_iArena - 1) *100 + 003001);
		
	}
	
	// Use this for initialization
	void Start () {

		if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_KR)
		{
			TStoreIAP.Instance.InitActivity();
		}
		
		string Path = "ScenePageData/ArenaPage_01/ENG/";
		
		CUICommon.AutoReplaceAllFontsAndTextures(this, Path);
		
		
		// Player data is loaded first because the SFX viewer below indexes the item table by the
		// currently equipped weapon.
		m_PC.LoadData();
		
		m_PC.SwitchKnightMode(false);
		
		GameObject PCViewer = GameObject.Find("PCViewerCamera");
		// Falls back to the non-pro camera, but only the first camera's viewer is kept in
		// m_pViewer.
		if(PCViewer)
		{
			m_pViewer = PCViewer.GetComponent<MPlayerViewer>();
			m_pViewer.SetPlayer(m_PC);	
		}
		else
		{
			PCViewer = GameObject.Find("PCViewerCamera_nonpro");
			if(PCViewer)
			{
				MPlayerViewer Viewer = PCViewer.GetComponent<MPlayerViewer>();
				
				Viewer.SetPlayer(m_PC);		
			}
		}

		
		GameObject PCSFXViewer = GameObject.Find("PCSFXViewerCamera");
		if(PCSFXViewer)
		{
			m_pSFXViewer = PCSFXViewer.GetComponent<MPlayerViewer>();
			m_pSFXViewer.SetSFXMaterial(CommonData.m_pItemTable.m_mapEntry[m_PC.GetEquipCurrentWeapon()].m_sShopSFX);
		}
		
		GameObject PlayerHUD = GameObject.Find("PlayerHUD");
		if(PlayerHUD != null)
		{
			MPlayerHUD Hud = PlayerHUD.GetComponent<MPlayerHUD>();
		
			Hud.SetPlayer(m_PC);
		}
		else
		{
			Debug.Log("ArenaPage: Have not PlayerHUD!!");
		}
		
		// 011 is an ordinary decimal literal, so this is prompt 11.
		CUIPrompt.Popup(011);
		
		if(CommonData.Use_WO_Func)
		{
			if(m_iArena == 2)			
			{
				if(CommonData.m_pMiscTable.m_mapEntry.ContainsKey(10015))
				{
					CMiscEntry Entry = CommonData.m_pMiscTable.m_mapEntry[10015];
					
					// The default string parses to the earliest DateTime, so on a first visit any
					// reset time is later and the count is refilled.
					System.DateTime LastResetTime = System.DateTime.Parse(MPlayerPrefab.GetString("Arena02_LastResetTime", "1/1/0001"));
					
					// The reset time is packed as HHMM, for example 530 gives hour 5 and minute
					// 30.
					int ResetTimeValue = Entry.m_Params[1];
					
					int Hour = ResetTimeValue / 100;
					
					int Min = ResetTimeValue % 100;
					
					System.DateTime CurTime = System.DateTime.Now;
					
					System.DateTime ResetTime = new System.DateTime(CurTime.Year, CurTime.Month, CurTime.Day, Hour, Min, 0);
					
					// If today's reset time has not arrived yet, yesterday's is used, so ResetTime
					// is always the latest reset at or before now (at 03:00 with a 05:30 reset, it
					// becomes yesterday's 05:30).
					if(ResetTime > System.DateTime.Now)
					{
						ResetTime = ResetTime.AddDays(-1);
					}
					
					int MaxTimes = Entry.m_Params[2];
					
					int LeftTimes = MPlayerPrefab.GetInt("Arena02_TodayFreeTimes", MaxTimes);
					
					// The refill happens once per reset period, because the stored timestamp moves
					// to ResetTime and later visits compare against it.
					if(ResetTime > LastResetTime)
					{
						LeftTimes = MaxTimes;
						MPlayerPrefab.SetInt("Arena02_TodayFreeTimes", MaxTimes);
						MPlayerPrefab.SetString("Arena02_LastResetTime", ResetTime.ToString());
						MPlayerPrefab.Save();
					}
					
					string Msg = CommonData.UIContent(100006);
					
					m_sFreeMsg = Msg.Replace("%FREE", LeftTimes.ToString());
				}
			}
		}
	}
	
	
	// Update is called once per frame
	void Update () {
	}
	
	
	
	void OnGUI(){
		
		GUI.matrix = CUICommon.GUIMatrix;
		
		if(m_Skin)
		{
			GUI.skin = m_Skin;
		}
		
		//draw arena content
			CUICommon.DrawLabel(m_vArenaNamePos,CommonData.UIContent((m_iArena - 1) *100 + 007003), "StageTitle");
			
			GUI.Label(m_vArenaIntroPos, m_sIntro, GUI.skin.GetStyle("UpperLeft"));
			
		// m_sFreeMsg stays empty unless the arena-2 branch in Start filled it.
		CUICommon.DrawFlexibleLabel(m_vArenaFreeTimes, m_sFreeMsg, "RemainFreeLabel");
	}
}
