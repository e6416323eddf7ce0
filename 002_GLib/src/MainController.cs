/*
 * Runs one fighting session from setup to exit. Awake loads the four AI tables and creates the
 * persistent main player, plus a friend NPC when one is saved. Start fills the shared
 * FightingRecord from saved preferences, picks the level's monster-entry table and scene, and
 * starts the first wave. Each Update drives gauges, combos and the death timer, and while bNPC is
 * set updateMainLoop spawns monster batches, holding overflow in pMonsterQueue until fewer than
 * iMonsterNumsMax corpse-tagged objects exist. Kills feed rewards, counters and quest payouts, and
 * the WaveClear* and WavePerfect* methods step through the clear sequence before starting the next
 * wave, opening the teleport door or calling ExitGame, whose popup callback leads OnGUI to load
 * the loading page.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

class MainController : MonoBehaviour 
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it refers to the live controller only while a
	/// fighting scene exists.
	/// </summary>
	public static MainController instance;
	
	/// <summary>
	/// Stays false until Start reaches its end; Start returns early when the level or art table
	/// fails to parse, so Update never runs the fight in that case.
	/// </summary>
	bool		bInit = false;

	/// <summary>
	/// Scene switch set from outside: when empty, Start loads no scene prefab and WaveClearTextHide
	/// calls ExitGame at every ten-wave boundary instead of opening the teleport door.
	/// </summary>
	public string			StartSceneName = string.Empty;
	
	/// <summary>
	/// Running hit count; Update zeroes it once comboTimePass passes comboLimitTime, which Awake
	/// reads from the misc table.
	/// </summary>
	public int				comboValue;
	float					comboTimePass;
	float					comboLimitTime;
	
	string					m_sSceneName = string.Empty;

	bool					bNPC = true;
	
	/// <summary>
	/// Upper limit on objects tagged corpse that may exist at once; spawns beyond it wait in
	/// pMonsterQueue. Awake lowers it to 8 in Lite builds.
	/// </summary>
	public	int				iMonsterNumsMax = 16;
	/// <summary>
	/// In Lite builds updateMainLoop calls ReleaseData after a timed batch once m_iMonsterCounter,
	/// raised by each _CreateMonster, reaches this value; ReleaseData then zeroes the counter.
	/// </summary>
	int						m_iMonsterCounterMax = 20;
	int						m_iMonsterCounter = 0;
	/// <summary>
	/// Seconds since the last batch popped; updateMainLoop compares it with nextBatchData.m_fTime
	/// and resets it to zero after each pop.
	/// </summary>
	float					fPassTime = 0.0f;
	/// <summary>
	/// One-based number of the batch within the current wave; _PopMonsterFromBatchData
	/// pre-increments it to fetch the next one, and EndTheWave sets it back to 1 when the HUD
	/// exists.
	/// </summary>
	int						iBatchNumber = 1;
	/// <summary>
	/// Batch waiting to spawn; it becomes null once the wave's table has no batch with the next
	/// number, which lets updateMainLoop end the wave after the field empties.
	/// </summary>
	MonsterEnterBatchData	nextBatchData = null;
	
	/// <summary>
	/// FIFO of spawns held back because iMonsterNumsMax was reached; _PopMonsterFromQueue drains it
	/// in arrival order.
	/// </summary>
	Queue<MonsterEnterInfo>	pMonsterQueue = new Queue<MonsterEnterInfo>();
	
	public	AIBehaviorTable	pAIBehaviorTable;
	public	AIStateTable	pAIStateTable;
	public	AISummonTable	pAISummonTable;
	public	AITable			pAITable;
	MonsterEnterTable		pMonsterEnterTable;
	MonsterArtTable			pMonsterArtTable;
	
	HUDController			controllerHUD = null;
	/// <summary>
	/// Built lazily: the first read clones the scene object named HUDWaveClear and keeps the clone
	/// in m_objWaveClear, so later reads reuse that clone.
	/// </summary>
	HUDWaveClear			pWaveClear {
								get {
									if(!m_objWaveClear) {
										GameObject obj = GameObject.Find("HUDWaveClear");
										if(obj)
											m_objWaveClear = Instantiate(obj) as GameObject;
									}
									return m_objWaveClear.GetComponent<HUDWaveClear>();
								}
							}
	PauseController			controllerPause = null;
	
	FightingRecord			pFightingRecord = null;
	
	/// <summary>
	/// Set true by StartTheWave and cleared by MainPCApplyDamage; at wave end it chooses the
	/// perfect-clear path in WaveClearTextMoveStop and skips ReleaseData in WaveClearTextWaiting.
	/// </summary>
	bool					bPerfect = true;
	
	PathFinder				pPathFinder = null;
	
	/// <summary>
	/// Silver earned in the current wave only; WavePerfectTextMoveStop pays 10% of it as a bonus
	/// and WaveClearTextHide zeroes it.
	/// </summary>
	int						iSilver;
	
	GameObject				m_objWaveClear;

	CMainPlayer				m_PC;
	HealthController		healthController;
	
	SuperCharController		charContorller;
	SuperCharController		knightContorller;
	
	CNPCPlayer				m_FriendPC;
	
	CNPCPlayer				m_PVPEnemy;
	
	/// <summary>
	/// Touch points of the line being drawn, stored in GUI coordinates with y measured from the top
	/// of the screen.
	/// </summary>
	ArrayList				linePoints;
	public bool				lineDrawing;
	public bool				lineMove = true;
	public float			width = 10.0f;
	public Color			color = Color.blue;
	Texture2D				lineTex;
	
	GameObject				teleportDoorObj = null;
	
	/// <summary>
	/// Countdown started at 3 s by PlayerDead; Update runs it down while HP is 0 and, on expiry,
	/// tells the HUD and parks it at 100000 so the HUD is told once.
	/// </summary>
	float	   				timerExit = 0;
	
	/// <summary>
	/// Playable ground area on the x/z plane, from -4 to 4 on both axes; _ComputerMonsterPosition
	/// rejects samples outside it.
	/// </summary>
	Rect					rectBoundary;
	
	/// <summary>
	/// Raised by Update when the knight gauge runs out; OnGUI consumes it in mode 1 by calling
	/// DoSwitch, which clears it.
	/// </summary>
	bool					doSwitch = false;
	
	bool					bArenaOrz = false;
	bool					bArenaDinosaur = false;
	/// <summary>
	/// Static so it outlives scene reloads: the connection prompt shows once per
	/// CGamePadController.connectedTimestamp value rather than once per fight.
	/// </summary>
	static float			gamepadConnectedTimestamp;


	public static bool		multiplayer;
	public static bool		pvp;
	public static float		fightingTimeScale = 1f; // 戰鬥遊戲速度

	/// <summary>
	/// PvP round number; StartTheWave raises it each wave up to 5 and calls ExitGame instead of
	/// starting a sixth round. PvpRoutine also multiplies the friend-point reward by it.
	/// </summary>
	int						pvpSerial = 0;
	/// <summary>
	/// Friend points summed by PvpRoutine per defeated PvP enemy; in PvP ExitGame pays this instead
	/// of the score formula.
	/// </summary>
	int						pvpFpReward = 0;
	/// <summary>
	/// Set by PvpRoutine once the PvP enemy falls, so _CreateMonster and the sobj003 path spawn
	/// nothing more this round; StartTheWave clears it for the next round.
	/// </summary>
	bool					stopCreatingMonster;
	/// <summary>
	/// Marks that Record_PvP_Kill changed, so OnDestroy sends the kill count to the server once.
	/// </summary>
	bool					isPvpKillCountChanged;

	public int				autoFightingMode = 0;
	public bool				autoFighting = false;
	
	/// <summary>
	/// Countdown set to 6 s after a successful skill; when it crosses zero Update shows prompt
	/// 1000.
	/// </summary>
	float					fPromptTimer = 0.0f;
	
	/// <summary>
	/// Makes OnGUI call _ExitGame one time even though OnGUI keeps drawing the loading texture on
	/// every GUI pass.
	/// </summary>
	bool					WaitForExist = false;
	
	/// <summary>
	/// Set by LoadLoadingTexture; from then on OnGUI draws only the loading texture.
	/// </summary>
	bool					DrawLoadingTex = false;
	Texture					m_tBackTex;
	Rect					m_rBack;
	
	/// <summary>
	/// Highest connection count seen; a later count below it is treated as a disconnect.
	/// </summary>
	int						maxConnections;

	/// <summary>
	/// Latched true on knockout or disconnect; Update then returns early so the slow motion and
	/// exit start once.
	/// </summary>
	bool					multiplayerGameOver;

	//logic
	public int				LineVertexCount;
	public float			LineStartWidth;
	public float			LineEndWidth;
	public Material			LineMaterial;
	public float			LineDepth;						//LineObj - MainCamera
	
	LineRenderer			pLineRenderer;
	Vector3[]				LinePoints;
	
	/// <summary>
	/// Per-pass GUI callbacks used for enemy nameplates; GuiHandlerRegister adds and removes
	/// entries.
	/// </summary>
	private event Action	OnGuiHandler;
	#region GamePad_Connection

	/// <summary>
	/// Reacts only to a connection event, only when joysticks are enabled, and only once per
	/// connection timestamp; it then shows a language-specific prompt and pauses when the popup
	/// opened.
	/// </summary>
	private void _GamepadConnectionListener(bool connected)
	{
		if(!CommonData.UseJoystick)
			return;
		
		if (!connected)
			return;
		
		if (gamepadConnectedTimestamp == CGamePadController.connectedTimestamp)
			return;

		gamepadConnectedTimestamp = CGamePadController.connectedTimestamp;

		// CN and TW language codes each get their own prompt id; every other language uses the
		// third one.
		var popupPromptId = MutiLanguage.GetCurLanguage() == "CN" ? 22 : (MutiLanguage.GetCurLanguage() == "TW" ? 21 : 20);
		
		if (CUIPrompt.Popup(popupPromptId, ClosedPormptPage, false))
			controllerPause.PauseGame(true);

	}

	#endregion


	public static event Action<GameObject, int> onPlayerCreated;
	public static event InitMonsterHandler onNpcCreated;
	public static event Action<GameObject> onChangeWeapon;
	public delegate void InitMonsterHandler(GameObject obj, int monsterId, int aiId, int boss, bool mainTarget, float attr, int nameId);


	/// <summary>
	/// Console hook: pvp toggles the static flag, and addpvp spawns a PvP enemy from data index 5,
	/// or from the index given as the second word, and runs PvpRoutine on it. Other verbs return
	/// false so other handlers may take them.
	/// </summary>
	bool CommandHandler(string[] cmd)
	{
		var verb = cmd[0].ToLower();
		if (verb == "pvp")
		{
			Debug.Log((pvp = !pvp) ? "PvP ON" : "PvP OFF");
			return true;
		}

		if (verb == "addpvp")
		{
			StartCoroutine(PvpRoutine(CreatePvpEnemy(cmd.Length == 1 ? 5 : Convert.ToInt32(cmd[1]))));
			return true;
		}

		return false;
	}

	/// <summary>
	/// Loads the four AI tables and the player before Start runs; any table that fails to parse
	/// sends the game back to MainPage and skips the rest, including the event subscriptions.
	/// </summary>
	void Awake()
	{
		MainController.instance = this;

		MPlayerPrefab.CheckInit();
		
		rectBoundary = new Rect(-4.0f, -4.0f, 8, 8);

		// Awake does not continue until CommonData.ReadyToUse turns true, so the shared tables
		// read below are filled.
		while(!CommonData.ReadyToUse)
		{
		}

		if (CommonData.Lite)
			iMonsterNumsMax = 8;
		
		QualitySettings.shadowProjection = ShadowProjection.CloseFit;
		
		//Load AI_Table
		pAIBehaviorTable  = new AIBehaviorTable();
		if(!pAIBehaviorTable.ParseText( ((TextAsset)Resources.Load("ai_behavior")).text)) {
			Debug.Log("Load ai_behavior table Fail");
			CommonData.LoadScene("MainPage");
			return;
		}
		
		pAIStateTable  = new AIStateTable();
		if(!pAIStateTable.ParseText( ((TextAsset)Resources.Load("ai_state_change")).text)) {
			Debug.Log("Load ai_state_change table Fail");
			CommonData.LoadScene("MainPage");
			return;
		}
		
		pAISummonTable = new AISummonTable();
		if(!pAISummonTable.ParseText( ((TextAsset)Resources.Load("ai_summon")).text)) {
			Debug.Log("Load ai_summon table Fail");
			CommonData.LoadScene("MainPage");
			return;
		}
		
		pAITable = new AITable();
		if(!pAITable.ParseText( ((TextAsset)Resources.Load("ai")).text)) {
			Debug.Log("Load ai table Fail");
			CommonData.LoadScene("MainPage");
			return;
		}
		
		// The second parameter of misc entry 10002 sets how long a combo survives without a new
		// hit.
		comboLimitTime = CommonData.m_pMiscTable.m_mapEntry[10002].m_Params[1];
		
		// The player object is kept across scene loads and is destroyed explicitly in OnDestroy
		// after its data is sent.
		GameObject objSingle = new GameObject("MainPlayer");
		GameObject.DontDestroyOnLoad(objSingle);
		m_PC = objSingle.AddComponent<CMainPlayer>();  
		m_PC.LoadData();	
		
		m_PC.SetEnterFightState();

		//get partener
		if (!pvp && MPlayerPrefab.GetString("Friend_ID", string.Empty).Length > 0)
		{
			// A friend NPC joins only outside PvP and only when a non-empty Friend_ID is saved.
			GameObject objFriend = new GameObject("NPCPlayer");
			m_FriendPC = objFriend.AddComponent<CNPCPlayer>();  
			m_FriendPC.LoadData();
		}
		
		// OnDestroy removes both subscriptions; Awake's early returns skip adding them.
		CGamePadController.connectionListener += this._GamepadConnectionListener;
		CommandLine.commandHandler += CommandHandler;
	}

	/// <summary>
	/// Builds the fight in a fixed order: FightingRecord first, then the player mode switch,
	/// carried influences, friend AI, HUD, monster tables, scene, path finder and finally bInit.
	/// Most later steps read pFightingRecord, so it must be filled first.
	/// </summary>
	void Start()
	{
		orgFieldOfView = Camera.main.fieldOfView;
		
		// The Orz and Dinosaur arena flags are set only when Selected_Continue is 0, that is for a
		// fresh selection.
		if(MPlayerPrefab.GetInt("Selected_Level", 0) == 10002 && MPlayerPrefab.GetInt("Selected_Continue", 0) == 0)	{
			bArenaOrz = true;
		}
		
		if(MPlayerPrefab.GetInt("Selected_Level", 0) == 10004 && MPlayerPrefab.GetInt("Selected_Continue", 0) == 0)  {
			bArenaDinosaur = true;
		}

		if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_KR) {
			TStoreIAP.Instance.InitActivity();
		}

		// Reuses a FightingRecord left from an earlier scene if one exists, else instantiates the
		// prefab; it is kept across loads so a teleport return keeps its state.
		GameObject objFightingRecord = GameObject.Find("FightingRecord");
		if (!objFightingRecord) {
			objFightingRecord = (GameObject)Resources.Load("ScenePageData/FightingHUD/FightingRecord");
			if (objFightingRecord) {
				objFightingRecord = Instantiate(objFightingRecord as GameObject) as GameObject;
				objFightingRecord.name = "FightingRecord";
			}
		}
		if (objFightingRecord) {
			
			DontDestroyOnLoad(objFightingRecord);
			
			pFightingRecord = objFightingRecord.GetComponent<FightingRecord>();
			
			// bComeBack means the player returns from a teleport trip and the record already holds
			// level, onslaught and wave, so only a fresh entry resets and refills it.
			if (!pFightingRecord.bComeBack) {
				pFightingRecord.Reset();
				if (pvp) {
					int onslaught = PvpPage.targetOnslaught;
					// PvP starts at the first wave of the target's ten-wave block: target 37 stays
					// 37, then 37 / 10 * 10 + 1 = 31; targets 0 and 75 clamp to 1 and 59, giving 1
					// and 51.
					int wave = Math.Max(1, Math.Min(59, PvpPage.targetWave));
					wave = wave / 10 * 10 + 1;
					pFightingRecord.iScene_StartOnslaught = onslaught > 0 ? onslaught : 1;
					pFightingRecord.iScene_StartWave = wave;
					pFightingRecord.iScene_Onslaught = pFightingRecord.iScene_StartOnslaught;
					pFightingRecord.iScene_Wave = pFightingRecord.iScene_StartWave;
				}
				else if (multiplayer) {
					pFightingRecord.iScene_Level = MPlayerPrefab.GetInt("Selected_Multiplayer_Level", 1);
					pFightingRecord.iScene_StartOnslaught = MPlayerPrefab.GetInt("Selected_Multiplayer_Onslaught", 1);
					pFightingRecord.iScene_StartWave = MPlayerPrefab.GetInt("Selected_Multiplayer_Wave", 1);
					pFightingRecord.iScene_Onslaught = pFightingRecord.iScene_StartOnslaught;
					pFightingRecord.iScene_Wave = pFightingRecord.iScene_StartWave;
				}
				else if (MPlayerPrefab.GetInt("Selected_Continue", 0) > 0) {
					// The continue flag is consumed here so the next entry starts fresh, and the
					// Continue_* values are copied into the Selected_* keys so later reads of the
					// selection match this run.
					MPlayerPrefab.SetInt("Selected_Continue", 0);
					
					pFightingRecord.iScene_Level = MPlayerPrefab.GetInt("Continue_Level", 1);
					pFightingRecord.iScene_StartOnslaught = MPlayerPrefab.GetInt("Continue_Onslaught", 1);
					pFightingRecord.iScene_StartWave = MPlayerPrefab.GetInt("Continue_Wave", 1);
					pFightingRecord.iScene_Onslaught = pFightingRecord.iScene_StartOnslaught;
					pFightingRecord.iScene_Wave = pFightingRecord.iScene_StartWave;
					
					MPlayerPrefab.SetInt("Selected_Level", pFightingRecord.iScene_Level);
					MPlayerPrefab.SetInt("Selected_Onslaught", pFightingRecord.iScene_Onslaught);
					MPlayerPrefab.SetInt("Selected_Wave", pFightingRecord.iScene_StartWave);	
				} 
				else {
					pFightingRecord.iScene_Level = MPlayerPrefab.GetInt("Selected_Level", 1);
					
					// Levels above 10000 are arenas; their onslaught comes from
					// Selected_Difficulty, and the start wave and wave are not set here.
					if (pFightingRecord.iScene_Level > 10000) {
						pFightingRecord.bArena = true;
						pFightingRecord.iScene_StartOnslaught = MPlayerPrefab.GetInt("Selected_Difficulty", 1);
						pFightingRecord.iScene_Onslaught = pFightingRecord.iScene_StartOnslaught;

						if (MProfile.IsActive)
							pFightingRecord.iScene_Wave = 10; //使擊敗敵人不轉場
					} else {
						pFightingRecord.iScene_StartOnslaught = MPlayerPrefab.GetInt("Selected_Onslaught", 1);
						pFightingRecord.iScene_StartWave = MPlayerPrefab.GetInt("Selected_Wave", 1);
						pFightingRecord.iScene_Onslaught = pFightingRecord.iScene_StartOnslaught;
						pFightingRecord.iScene_Wave = pFightingRecord.iScene_StartWave;
						
						// A fresh normal run stores its starting point as the continue point at
						// once; WaveClearTextHide moves it forward as waves clear.
						MPlayerPrefab.SetInt("Continue_Level", pFightingRecord.iScene_Level);
						MPlayerPrefab.SetInt("Continue_Onslaught", pFightingRecord.iScene_StartOnslaught);
						MPlayerPrefab.SetInt("Continue_Wave", pFightingRecord.iScene_StartWave);
						MPlayerPrefab.Save();
			
					}
				}

			}
		}
		
		// SwitchMainPC reads iPC_Mode from the record, so it runs after the record is filled.
		SwitchMainPC();
		
		// Rebuilds timed effects saved by OnEnterTeleport with their elapsed time, then empties
		// the saved list so they are not rebuilt twice.
		if (pFightingRecord.bComeBack) {
			foreach(InfluenceUnit cpAllInfluence in pFightingRecord.m_vInfluenceManager) {
				InfluenceUnit influut = new InfluenceUnit(CommonData.m_pInfluenceTable.m_mapInfluences[cpAllInfluence.GetInfluenceID()], m_PC);
				influut.PassTime = cpAllInfluence.PassTime;
				influut.DoEffect();
				m_PC.vInfluenceManager.Add(influut);	
			}
			pFightingRecord.m_vInfluenceManager.Clear();
			
			// Clearing wave 60 leaves the wave at 61 when the teleport is taken, so the return
			// starts the next onslaught at wave 1.
			if (pFightingRecord.iScene_Wave > 60) {
				pFightingRecord.iScene_Onslaught++;
				pFightingRecord.iScene_Wave = 1;
			}
		}

		//init NPC
		if (m_FriendPC != null) {
			
			m_FriendPC.SetEnterFightState();
			m_FriendPC.SwitchSingleMode(false);
			
			// Knight-mode friends get their horse skill and AI 100; human-mode friends get AI 101.
			if (m_FriendPC.IsKnightMode) {				
				SuperCharAnimationOnlyHuman humanAnimation = m_FriendPC.PCModel.GetComponent<SuperCharAnimationOnlyHuman>();				
				SuperCharAnimationOnlyHorse horseAnimation = m_FriendPC.KnightModel.GetComponent<SuperCharAnimationOnlyHorse>();
				
				horseAnimation.SetHorseSkill(m_FriendPC.GetKnightSkill());				
				m_FriendPC.InitAI(100);
			} 
			else {
				SuperCharAnimation friendAnimation = m_FriendPC.PCModel.GetComponent<SuperCharAnimation>();				
				m_FriendPC.InitAI(101);
			}
		}

		linePoints = new ArrayList();
		
		GameObject objController = GameObject.Find("Controller");
		if(objController) {
			controllerHUD = objController.GetComponent<HUDController>();
			// The HUD shows wave and reward from the record; arena and PvP pass true as the third
			// argument.
			controllerHUD.SetWaveNumber(pFightingRecord.iScene_Onslaught, pFightingRecord.iScene_Wave, pFightingRecord.bArena || pvp);
			controllerHUD.SetReward(pFightingRecord.iSilver, pFightingRecord.fRewardRate);
		} 
		
		GameObject objPause = GameObject.Find("PauseController");
		if (objPause) {
			controllerPause = objPause.GetComponent<PauseController>();
		}
		
		pMonsterEnterTable = new MonsterEnterTable();
		pMonsterArtTable = new MonsterArtTable();

		string file;
		// The table name pads onslaught to two digits: arena level 10002 at onslaught 7 gives
		// arena_2_07, normal level 3 at onslaught 12 gives level_3_12.
		if(pFightingRecord.bArena) {
			int file_name = pFightingRecord.iScene_Level - 10000;
			if(pFightingRecord.iScene_Onslaught<10) {
				file = "arena_" + file_name + "_0"+pFightingRecord.iScene_Onslaught;
			} else {
				file = "arena_" + file_name + "_"+pFightingRecord.iScene_Onslaught;
			}
		} else {
			
			if(pFightingRecord.iScene_Onslaught<10) {
				file = "level_" + pFightingRecord.iScene_Level + "_0" + pFightingRecord.iScene_Onslaught;
			} else {
				file = "level_" + pFightingRecord.iScene_Level + "_" + pFightingRecord.iScene_Onslaught;
			}
		}
		
		// A failed parse returns to MainPage before bInit is set, so Update stays idle.
		if(!pMonsterEnterTable.ParseText( ((TextAsset)Resources.Load(file)).text)) {
			Debug.Log("Load level table Fail");
			CommonData.LoadScene("MainPage");
			return;
		}
		
		
		if(!pMonsterArtTable.ParseText( ((TextAsset)Resources.Load("monster_art")).text)) {
			Debug.Log("Load monster_art table Fail");
			CommonData.LoadScene("MainPage");
			return;
		}
		
		// Scene prefab name: arenas always use Scene_0100; otherwise sector = (wave - 1) / 10 + 1
		// and levels above 10 use area 1. Level 2 at wave 31 gives sector 4 and Scene_0204.
		string sSceneName = StartSceneName;
		if(sSceneName != string.Empty) {
		
			int iArea = pFightingRecord.iScene_Level;
			int iSector = (pFightingRecord.iScene_Wave-1) / 10 + 1;
		
			if(pFightingRecord.bArena) {
				sSceneName = "Scene_0100";
			} else {
				iArea = iArea > 10 ? 1 : iArea;
				sSceneName = "Scene_";
				if(iArea < 10)
					sSceneName += "0" + iArea + "0" + iSector;
				else
					sSceneName += iArea + "0" + iSector;
			}
		}
	
		// Not a teleport, so LoadScene also starts the first wave.
		LoadScene(sSceneName, false);
		
		// extend culling distance for all layers
		GameObject cam = GameObject.FindGameObjectWithTag("MainCamera");
		// Sets every layer's culling distance on the main camera to 3.5 units.
		for (int i = 0; i != cam.GetComponent<Camera>().layerCullDistances.Length; ++i) {
			cam.GetComponent<Camera>().layerCullDistances[i] = 3.5f;
		}
		
		GameObject objPathFind = GameObject.Find("PathFind");
		if(objPathFind) {
			pPathFinder = objPathFind.GetComponent<PathFinder>();
		}
		
		// Without a PathFind object a PathFinderNull instance answers the obstacle checks.
		if(!pPathFinder) {
			pPathFinder = new PathFinderNull();
		}
		
		if(CommonData.UseMADS) {
			//set this variable when launch ads
			MPlayerPrefab.SetString("FromPage", "Fighting_01");
		}
		
		if(CommonData.UseServerBonusAction) {
			ServerActionChecker.Instance.QueryServerAction();
		}
		
		// 戰鬥中自動刷新(連打)
		if (!multiplayer) {
			// Restores the saved auto-fight mode one frame later: mode 1 replays one
			// DoAutoFighting call with the tip suppressed, mode 0 makes no call. Multiplayer skips
			// this.
			CDaemon.CallAfterOneFrame(() => {
				int reload = pvp ? MPlayerPrefab.GetInt("autoFightingModePVP", 0) : MPlayerPrefab.GetInt("autoFightingModePVE", 0);
				for (int i = 0; i < reload; i++)
					DoAutoFighting(false);
			});
		}
		
		bInit = true;
		
		Resources.UnloadUnusedAssets();
		
		// LateStart runs the gamepad check shortly after Start, so a pad already connected at load
		// still shows its prompt.
		Invoke("LateStart", 0.1f);
	}

	private void LateStart()
	{
		_GamepadConnectionListener(CDaemon<CGamePadController>.Instance.IsJoystickConnect());
	}
	
	/// <summary>
	/// Resets the statics so the next scene starts outside PvP and multiplayer at normal speed,
	/// sends pending server updates, destroys the persistent player and empties the tables parsed
	/// for this fight.
	/// </summary>
	void OnDestroy() 
	{
		instance = null;
		multiplayer = false;
		pvp = false;
		Time.timeScale = fightingTimeScale = 1; // 避免若遊戲中離開的話接下來對話中的時間沒有正常運行

		// The kill count changed in PvpRoutine is pushed once here rather than per kill.
		if (isPvpKillCountChanged)
			K1DBRequest.UpdatePvpKillCount();

		CGamePadController.connectionListener -= this._GamepadConnectionListener;
		CommandLine.commandHandler -= CommandHandler;

		if (m_PC != null) {
			//not the best place to save
			K1DBRequest.UpdatePlayerData(m_PC);
			Destroy(m_PC.gameObject);
			m_PC = null;
		}
		
		pAIBehaviorTable.m_mapEntry.Clear();
		pAIStateTable.m_mapEntry.Clear();
		pAISummonTable.m_mapEntry.Clear();
		pAITable.m_mapEntry.Clear();
		pMonsterArtTable.m_mapEntry.Clear();

		//clear pvp stuff
		GameObject[] objs = GameObject.FindGameObjectsWithTag("PvpSyncObj");
		// Objects tagged PvpSyncObj are destroyed so PvP leftovers do not reach the next scene.
		for (int i = 0; i < objs.Length; i++)
			Destroy(objs[i]);
		
		MRelease.ClearAllObjectPoint(this);
	}
	
	/// <summary>
	/// Saves player data and preferences when the application closes during a fight.
	/// </summary>
	void OnApplicationQuit()
	{
		m_PC.SaveData();
		MPlayerPrefab.Save();
	}

	/// <summary>
	/// Places the player at (1, 0, 0), or (-1.5, 0, 0) on a multiplayer server, with the friend one
	/// unit back on z, replaces all scene-tagged objects with the named prefab, then either starts
	/// the wave or plays the teleport fade.
	/// </summary>
	public void LoadScene(string scene_name, bool teleport)
	{	
		GameObject mainPC = GetMainPC();
		
		if (mainPC) {
			mainPC.transform.position = Vector3.right;
			if (multiplayer && Network.isServer)
				mainPC.transform.position = -Vector3.right * 1.5f;
		}
		
		if (m_FriendPC != null) {
			Vector3 friendPoint = m_PC.Position;
			friendPoint.z -= 1;
			m_FriendPC.SetPosition(friendPoint);
		}
		
		GameObject[] ObjsScene = GameObject.FindGameObjectsWithTag("scene");
		
		foreach (GameObject Obj in ObjsScene) {
			if (Obj) {
				Destroy(Obj);
			}
		}
	
		// An empty name only clears the old scene; no prefab is loaded.
		if (scene_name != string.Empty) {
			GameObject objScene = (GameObject) (Instantiate(Resources.Load(scene_name)));
		}

		if (!teleport)
			StartTheWave();
		else
			pWaveClear.FadeInWaveDemonsLvUp();
		
		// Teleport doors start hidden; the last one found becomes teleportDoorObj, which
		// _VisibleTeleportDoor shows when a ten-wave block is cleared.
		GameObject[] ObjsTeleport = GameObject.FindGameObjectsWithTag("teleport");
		foreach (GameObject Obj in ObjsTeleport) {
			if (Obj) {
				Obj.SetActive(false);
				teleportDoorObj = Obj;
			}
		}

		m_sSceneName = scene_name;
		_PlaySceneMusic();
	}
	
	/// <summary>
	/// Stores the trip in the record (bComeBack only outside PvP), copies each active influence
	/// with its elapsed time so Start can rebuild it, saves, and loads the loading page aimed at
	/// ShopPage.
	/// </summary>
	public void OnEnterTeleport(string scene_name)
	{
		pFightingRecord.bComeBack = !pvp;
		pFightingRecord.sScene_Page = pvp ? "MainPage" : "Fighting_01";
		pFightingRecord.sScene_Name = scene_name;
		
		foreach(InfluenceUnit cpInfluence in m_PC.vInfluenceManager) {
			InfluenceUnit influut = new InfluenceUnit(CommonData.m_pInfluenceTable.m_mapInfluences[cpInfluence.GetInfluenceID()], m_PC);
			influut.PassTime = cpInfluence.PassTime;
			pFightingRecord.m_vInfluenceManager.Add(influut);
		}
		
		m_PC.SaveData();
		m_PC.m_AchievementCheck.SaveAchievementPercent();
		
		MPlayerPrefab.SetString("NextLoadingPage", "ShopPage");
		CommonData.LoadScene("LoadingPage");
		PlaySound.PlayTitleMusic();
	}
	
	/// <summary>
	/// Called from Update only while bNPC is true. With no batch left, it drains the queue and ends
	/// the wave once no corpse or msobj objects remain. A batch with m_fTime -1 pops only when the
	/// field is empty; other batches pop when their time elapses, or sooner if the field clears
	/// after the first second.
	/// </summary>
	void updateMainLoop()
	{
		fPassTime += Time.deltaTime;
		
		if (nextBatchData == null) {
			GameObject[] deadPersons = GameObject.FindGameObjectsWithTag("corpse");
			
			if (deadPersons.Length >= iMonsterNumsMax) {
				return;
			}
			
			if (pMonsterQueue.Count > 0) {
				_PopMonsterFromQueue(deadPersons.Length);
			}
			else if(deadPersons.Length == 0) {
				GameObject[] MonsterObj = GameObject.FindGameObjectsWithTag("msobj");
				
				if(MonsterObj.Length == 0) {
					EndTheWave();
				}
			}
		}
		else {		
			// -1 marks a batch that waits for the previous one to be fully cleared.
			if(nextBatchData.m_fTime == -1f)
			{
				GameObject[] deadPersons = GameObject.FindGameObjectsWithTag("corpse");
				
				if (deadPersons.Length >= iMonsterNumsMax) {
					return;
				}
				
				if (pMonsterQueue.Count > 0) {
					_PopMonsterFromQueue(deadPersons.Length);
				}
				else if(deadPersons.Length == 0) {
					GameObject[] MonsterObj = GameObject.FindGameObjectsWithTag("msobj");
				
					if(MonsterObj.Length == 0) {
						_PopMonsterFromBatchData();
						fPassTime = 0.0f;
					}
				}
			}
			else if(fPassTime > nextBatchData.m_fTime) {
				// Timed batch: its own delay since the last pop has passed.
				_PopMonsterFromBatchData();
				fPassTime = 0.0f;
				
				// Lite builds free cached audio and assets after enough creations.
				if(CommonData.Lite) {
					if(m_iMonsterCounter >= m_iMonsterCounterMax) {
						ReleaseData();
					}
				}
			}
			else if(fPassTime > 1 || stopCreatingMonster) {
				// After one second, or once PvP stopped creation, queued spawns keep draining
				// between timed batches.
				GameObject[] deadPersons = GameObject.FindGameObjectsWithTag("corpse");

				if (deadPersons.Length >= iMonsterNumsMax) {
					return;
				}
				
				if (pMonsterQueue.Count > 0) {
					_PopMonsterFromQueue(deadPersons.Length);
				}
				else if(deadPersons.Length == 0) {
					// Field and queue are empty, so time jumps past the batch delay and the next
					// frame pops it: m_fTime 8 at fPassTime 1.2 becomes 9.2, which exceeds 8.
					fPassTime += nextBatchData.m_fTime;
				}
			}
		}
	}
	
	/// <summary>
	/// Spawns m_iValue copies of each entry, with those over the cap queued by CreateMonster, then
	/// looks up the batch after this one; null there ends the wave's spawning.
	/// </summary>
	void _PopMonsterFromBatchData() {
		if(nextBatchData != null) {
			foreach(MonsterEnterEntry entry in nextBatchData.m_vEntry) {
				int iNums = entry.m_iValue;
				for(int j=0; j!=iNums; ++j) {
					CreateMonster(entry);
				}
			}
			nextBatchData = pMonsterEnterTable.GetMonsterEnterData(pFightingRecord.iScene_Wave, ++iBatchNumber);
		}
	}
	
	/// <summary>
	/// Pops only as many as fit: cap 16 with 12 on the field and 7 queued pops 4 and leaves 3.
	/// </summary>
	void _PopMonsterFromQueue(int monster_num) {
		int pop_num = pMonsterQueue.Count;
		if( (iMonsterNumsMax-monster_num) < pMonsterQueue.Count) {
			pop_num = (iMonsterNumsMax-monster_num);
		}
		for(int i=0; i!=pop_num; ++i) {
			MonsterEnterInfo info = (MonsterEnterInfo)pMonsterQueue.Dequeue();
			CreateMonster(info);
		}
	}
	
	/// <summary>
	/// Spawns up to nums monsters, trimmed so the field does not exceed the cap; the trimmed ones
	/// are dropped, not queued. A zero pos places them off screen 1.7 to 2 units from the player;
	/// any other pos uses a 0.1-unit square at pos.x, pos.z.
	/// </summary>
	public void SummonMonster(int monster_id, int ai_id, int nums, Vector3 pos)
	{
		GameObject[] deadPersons = GameObject.FindGameObjectsWithTag("corpse");
		
		if (deadPersons.Length >= iMonsterNumsMax) {
			return;
		}
		
		if (deadPersons.Length + nums > iMonsterNumsMax) {
			nums = iMonsterNumsMax - deadPersons.Length;
		}

		for(int j=0; j!=nums; ++j) {
			if(pos != Vector3.zero) {
				_CreateMonster(monster_id, ai_id, 0, 0.0f, 0.0f, new Rect(pos.x, pos.z, 0.1f, 0.1f), 0, string.Empty);
			} else {
				_CreateMonster(monster_id, ai_id, 0, 1.7f, 2, new Rect(0, 0, 0, 0), 0, string.Empty);	
			}
		}
	}
	
	/// <summary>
	/// Overflow entries are flattened into MonsterEnterInfo and queued; otherwise a zero
	/// scene-entity id spawns a monster and a nonzero one a scene object.
	/// </summary>
	void CreateMonster(MonsterEnterEntry monster_entry)
	{
		GameObject[] deadPersons = GameObject.FindGameObjectsWithTag("corpse");
		
		if (deadPersons.Length >= iMonsterNumsMax) {
			MonsterEnterInfo info;
			info.m_iSceneObjID = monster_entry.m_iSceneEntityID;
			info.m_iMonsterID = monster_entry.m_iMonsterID;
			info.m_iAI = monster_entry.m_iAI;
			info.m_iEnterType = monster_entry.m_iEnterType;
			info.m_fRMin = monster_entry.m_fRMin;
			info.m_fRMax = monster_entry.m_fRMax;
			info.m_fX = monster_entry.m_EnterRect.x;
			info.m_fY = monster_entry.m_EnterRect.y;
			info.m_fWidth = monster_entry.m_EnterRect.width;
			info.m_fHeight = monster_entry.m_EnterRect.height;
			info.m_fPopRate = monster_entry.m_fPopRate;
			info.m_iOnStage = monster_entry.m_iOnStage;
			info.m_sSound = monster_entry.m_sSound;
			
			pMonsterQueue.Enqueue(info);
		}
		else {
			if(monster_entry.m_iSceneEntityID == 0) {
				_CreateMonster(monster_entry.m_iMonsterID, monster_entry.m_iAI, monster_entry.m_iEnterType, monster_entry.m_fRMin, monster_entry.m_fRMax, monster_entry.m_EnterRect, monster_entry.m_iOnStage, monster_entry.m_sSound);
			} else {
				_CreateSceneObj(monster_entry.m_iSceneEntityID, monster_entry.m_iAI, monster_entry.m_iEnterType, monster_entry.m_fRMin, monster_entry.m_fRMax, monster_entry.m_EnterRect, monster_entry.m_fPopRate, monster_entry.m_iOnStage);
			}
		}
	}
	
	/// <summary>
	/// Same split as the entry overload, rebuilding the area Rect from the four stored floats; a
	/// field that is still full queues the info again at the back.
	/// </summary>
	void CreateMonster(MonsterEnterInfo monster_info)
	{
		GameObject[] deadPersons = GameObject.FindGameObjectsWithTag("corpse");
		
		if (deadPersons.Length >= iMonsterNumsMax) {
			pMonsterQueue.Enqueue(monster_info);
		}
		else {
			if(monster_info.m_iSceneObjID == 0) {
				_CreateMonster(monster_info.m_iMonsterID, monster_info.m_iAI, monster_info.m_iEnterType, monster_info.m_fRMin, monster_info.m_fRMax, new Rect(monster_info.m_fX, monster_info.m_fY, monster_info.m_fWidth, monster_info.m_fHeight), monster_info.m_iOnStage, monster_info.m_sSound);
			} else {
				_CreateSceneObj(monster_info.m_iSceneObjID, monster_info.m_iAI, monster_info.m_iEnterType, monster_info.m_fRMin, monster_info.m_fRMax, new Rect(monster_info.m_fX, monster_info.m_fY, monster_info.m_fWidth, monster_info.m_fHeight), monster_info.m_fPopRate, monster_info.m_iOnStage);
			}
		}
	}

	/// <summary>
	/// Spawns a monster, or in PvP a PvP enemy when the sound names boss music in any case. It
	/// fills CCharacterAttr from the monster table and art values from the art table, positions it
	/// through _ComputerMonsterPosition, starts its AI, and turns onstage 1 spawns toward the
	/// player with camera focus. Nothing spawns while stopCreatingMonster is set or when no prefab
	/// loads.
	/// </summary>
	void _CreateMonster(int monster_id, int ai_id, int enter_type, float min, float max, Rect area, int onstage, string sound)
	{
		if (stopCreatingMonster)
			return;

		GameObject go = null;
		if (pvp && sound.ToLower().Contains("bossmusic"))
		{
			// The PvP enemy is built from the current round number and watched by PvpRoutine; a
			// null result ends the call.
			StartCoroutine(PvpRoutine(go = CreatePvpEnemy(pvpSerial)));
			if (go == null)
				return;
		}
		else
		{
			UnityEngine.Object objPrefab = _GetMonsterPrefab(monster_id);
			if (objPrefab == null)
				return;
			go = (GameObject) Instantiate(objPrefab);
			string sMonsterModel = string.Empty;
			
			CCharacterAttr pAttr = go.GetComponent<CCharacterAttr>();
			if(pAttr) {
				CMonsterEntry	monster_data = CommonData.m_pMonsterTable.m_mapEntry[monster_id];
				sMonsterModel				 = monster_data.m_sModel;
				// Type 2 marks a monster; _CreateSceneObj writes 3 for scene objects.
				pAttr.m_Attr[(int)eAttr.ATTR_MODEL_ID] 	  = monster_id;   // MonsterID
				pAttr.m_Attr[(int)eAttr.ATTR_TYPE] 	  	  = 2;		      // 怪物類型
				pAttr.m_Attr[(int)eAttr.ATTR_LV] 	  	  	  = monster_data.m_iLv;		       // Lv
				pAttr.m_Attr[(int)eAttr.ATTR_HP_MAX] 	  	  = monster_data.m_iMaxHP;
				pAttr.m_Attr[(int)eAttr.ATTR_HP] 	  	  	  = monster_data.m_iMaxHP;
				pAttr.m_Attr[(int)eAttr.ATTR_EXP] 	  	  = monster_data.m_iExp;
				pAttr.m_Attr[(int)eAttr.ATTR_SILVER] 	  	  = monster_data.m_iSilver;
				pAttr.m_Attr[(int)eAttr.ATTR_GOLD] 	  	  = monster_data.m_iGold;  
				pAttr.m_Attr[(int)eAttr.ATTR_ATK] 	  	  = monster_data.m_iAtk;  
				
				pAttr.m_Attr[(int)eAttr.ATTR_DEF]             = monster_data.m_iDef; 
				pAttr.m_Attr[(int)eAttr.ATTR_PENETRATE]       = monster_data.m_iPenetrate; 
				pAttr.m_Attr[(int)eAttr.ATTR_ARMOR]           = monster_data.m_iArmor;
				pAttr.m_Attr[(int)eAttr.ATTR_SPEED] 	  	  = monster_data.m_iSpeed;				
				pAttr.m_Attr[(int)eAttr.ATTR_SIZE_SCALE] 	  = monster_data.m_iSizeScale; 			//模型大小
				pAttr.m_Attr[(int)eAttr.ATTR_MOVE_SCALE] 	  = monster_data.m_iMoveScale; 			//移動速度
				pAttr.m_Attr[(int)eAttr.ATTR_ATTACK_RANGE_SCALE] = monster_data.m_iAttackRangeScale;   //攻擊範圍調整
				
				// Scales the prefab after the size attribute is set, since MonsterSizeScale is
				// read from the component.
				go.transform.localScale *= pAttr.MonsterSizeScale;
			}
			
			// Art values are keyed by model name; a prefab without CCharacterAttr keeps an empty
			// model name and uses art values only if that name is a key.
			if(pMonsterArtTable.m_mapEntry.ContainsKey(sMonsterModel)) {
				MonsterArtEntry monster_art = pMonsterArtTable.m_mapEntry[sMonsterModel];
				NPCAnimation anim = go.GetComponent<NPCAnimation>();
				NPCWalkAround walk = go.GetComponent<NPCWalkAround>();
				anim.iWeaponType = monster_art.m_iWeaponType;
				anim.fDeadTime = monster_art.m_fDeadTime;
				if(onstage>0) {
					anim.Onstage();
				}
				walk.hitBackDistance = monster_art.m_fHitBackDistance;
				walk.hitBackTime     = monster_art.m_fHitBackTime;
				walk.fCurrentSpeed = monster_art.m_fArtMoveSpeed;
			}
		}
		
		go.transform.position = _ComputerMonsterPosition(enter_type, min, max, area);
		
		NPCAI ai = go.GetComponent<NPCAI>();
		if(ai) {
			ai.Init(ai_id);
		}
		
		// Onstage 1 is an entrance: the monster faces the player on the ground plane with y
		// zeroed, or faces +z without a player, and the camera focuses on it; other spawns get a
		// random yaw.
		if (onstage == 1 && _GetCameraController() != null) {
			if (m_PC != null) {
				Vector3 diff = m_PC.Position - go.transform.position;
				diff.y = 0;
				go.transform.forward = diff;
			} else {
				go.transform.forward = new Vector3(0, 0, 1);
			}
			_GetCameraController().FocusOn(go.transform);
		} else {
			go.transform.Rotate(0, UnityEngine.Random.Range(0, 360), 0);
		}
		
		// A non-empty sound switches the music, so boss entries change the track as they spawn.
		if(sound != string.Empty) {
			PlaySound.PlayMusic(sound);
		}
			
		// Counts toward the Lite release threshold in the PvP path as well.
		m_iMonsterCounter++;
	}
	
	/// <summary>
	/// Scene objects spawn only with pop_rate percent chance: Random.value * 100 above pop_rate
	/// skips the spawn, so 30 gives about 30% and 0 never spawns. Model sobj003 obeys
	/// stopCreatingMonster and gets no entrance in PvP; model sobj001 shows prompt 16 with pause.
	/// </summary>
	void _CreateSceneObj(int sobj_id, int ai_id, int enter_type, float min, float max, Rect area, float pop_rate, int onstage)
	{
		CMonsterEntry	monster_entry = CommonData.m_pMonsterTable.m_mapEntry[sobj_id];
		string model = (monster_entry != null) ? monster_entry.m_sModel : string.Empty;
		
		if(model == "sobj003") {
			if (stopCreatingMonster)
				return;

			if (pvp)
				onstage = 0;
		}
		
		UnityEngine.Object objPrefab = _GetMonsterPrefab(sobj_id);
		if(objPrefab == null || pop_rate == 0.0f || UnityEngine.Random.value * 100.0f > pop_rate)
			return;
		
		GameObject objNPC = (GameObject)Instantiate(objPrefab);
		CCharacterAttr pAttr = objNPC.GetComponent<CCharacterAttr>();
		if(pAttr) {
			pAttr.m_Attr[(int)eAttr.ATTR_MODEL_ID] 	  	  = sobj_id;   	 // SObjID
			pAttr.m_Attr[(int)eAttr.ATTR_TYPE] 	  	      = 3;		     // 場景物件類型
			pAttr.m_Attr[(int)eAttr.ATTR_LV] 	  	  	      = monster_entry.m_iLv;		       // Lv
			pAttr.m_Attr[(int)eAttr.ATTR_HP_MAX] 	  	      = monster_entry.m_iMaxHP;
			pAttr.m_Attr[(int)eAttr.ATTR_HP] 	  	  	      = monster_entry.m_iMaxHP;
			pAttr.m_Attr[(int)eAttr.ATTR_EXP] 	  	      = monster_entry.m_iExp;
			pAttr.m_Attr[(int)eAttr.ATTR_SILVER] 	  	      = monster_entry.m_iSilver;
			pAttr.m_Attr[(int)eAttr.ATTR_GOLD] 	  	      = monster_entry.m_iGold;  
			pAttr.m_Attr[(int)eAttr.ATTR_ATK] 	  	      = monster_entry.m_iAtk;  
			
			pAttr.m_Attr[(int)eAttr.ATTR_DEF]               = monster_entry.m_iDef; 
			pAttr.m_Attr[(int)eAttr.ATTR_PENETRATE]         = monster_entry.m_iPenetrate; 
			pAttr.m_Attr[(int)eAttr.ATTR_ARMOR]             = monster_entry.m_iArmor;
			pAttr.m_Attr[(int)eAttr.ATTR_SPEED] 	  	      = monster_entry.m_iSpeed;			
			pAttr.m_Attr[(int)eAttr.ATTR_SIZE_SCALE] 	  	  = monster_entry.m_iSizeScale; 		//模型大小
			pAttr.m_Attr[(int)eAttr.ATTR_MOVE_SCALE] 	  	  = monster_entry.m_iMoveScale; 		//移動速度
			pAttr.m_Attr[(int)eAttr.ATTR_ATTACK_RANGE_SCALE]= monster_entry.m_iAttackRangeScale;    //攻擊範圍調整
			
			objNPC.transform.localScale *= pAttr.MonsterSizeScale;
		}
		
		if(pMonsterArtTable.m_mapEntry.ContainsKey(model)) {
			MonsterArtEntry monster_art = pMonsterArtTable.m_mapEntry[model];
			SObjAnimation anim = objNPC.GetComponent<SObjAnimation>();
			anim.iWeaponType = monster_art.m_iWeaponType;
			anim.fDeadTime = monster_art.m_fDeadTime;
			if(onstage>0) {
				anim.Onstage();
			}
			// The AI starts only when the model has an art entry, since the Init call sits inside
			// that block.
			SObjAI ai = objNPC.GetComponent<SObjAI>();
			if(ai) {
				ai.Init(ai_id);
			}
		}
		
		if(model == "sobj001") {
			if (CUIPrompt.Popup(16, ClosedPormptPage)) {
				controllerPause.PauseGame(true);
			}
			Resources.UnloadUnusedAssets();
		}
		
		objNPC.transform.Rotate(0, UnityEngine.Random.value * 360, 0);
		objNPC.transform.position = _ComputerMonsterPosition(enter_type, min, max, area);
		
		if (onstage == 1 && _GetCameraController() != null) {

			_GetCameraController().FocusOn(objNPC.transform);
		}
	}
	
	/// <summary>
	/// Returns a spawn point at height 0.02. With min &gt; 0 and max &gt; min it samples a ring
	/// around the player until the point is off screen, inside rectBoundary and clear of obstacles,
	/// preferring the quadrant for enter_type 1 to 4. Otherwise it uses a 1.7 to 2.0 unit ring when
	/// the area is empty, or a random point inside the area.
	/// </summary>
	Vector3 _ComputerMonsterPosition(int enter_type, float min, float max, Rect area) {
		GameObject objCam = GameObject.FindGameObjectWithTag("MainCamera");
		Camera cam = objCam.GetComponent<Camera>();
		Vector3 position = Vector3.zero;
		Vector3 monster = Vector3.zero;

		int tryCount = 0;
		
		// In a do-while, continue jumps to the while test, which checks the screen point kept from
		// the last sample that reached WorldToScreenPoint.
		if(min > 0 && max > min) {
			float range = max - min;
			do {
				// onUnitSphere has a vertical part that is then replaced by 0.02, so the ground
				// distance can be shorter than min.
				position = m_PC.Position + UnityEngine.Random.onUnitSphere * (min + UnityEngine.Random.value*range);
				position.y = 0.02f;
				
				Vector2 v2 = new Vector2(position.x, position.z);
				// Out-of-bounds samples do not raise tryCount. This loop leaves only when the point
				// falls off screen.
				if(!rectBoundary.Contains(v2)) {
					continue;
				}
				
				if(pPathFinder.CheckObstacle(position)) {
					tryCount ++;
					continue;
				}
				
				// Quadrant rules relative to the player: type 1 wants x and z not above it, 2
				// wants x not below and z not above, 3 wants both not below, 4 wants x not above
				// and z not below. After ten counted misses the rule is dropped.
				if(enter_type==1) {
					if(position.x > m_PC.Position.x || position.z > m_PC.Position.z) {
						if((++tryCount) < 10) {
							continue;
						}
					}
				}
				if(enter_type==2) {
					if(position.x < m_PC.Position.x || position.z > m_PC.Position.z) {
						if((++tryCount) < 10) {
							continue;
						}
					}	
				}
				if(enter_type==3) {
					if(position.x < m_PC.Position.x || position.z < m_PC.Position.z) {
						if((++tryCount) < 10) {
							continue;
						}
					}	
				}
				if(enter_type==4) {
					if(position.x > m_PC.Position.x || position.z < m_PC.Position.z) {
						if((++tryCount) < 10) {
							continue;
						}
					}	
				}
				
				// Reached only by samples that passed the bounds, obstacle and quadrant checks;
				// past 100 counted tries the current sample is returned even if it is on screen.
				if(tryCount > 100) {
					break;
				}
				
				monster = cam.WorldToScreenPoint(position);
			}while(cam.pixelRect.Contains(monster));
		} else {
			// With no ring and no area, the point goes on a 1.7-2.0 unit ring around the player,
			// off screen; after 100 tries the last sample is kept.
			if(area.width <= 0 || area.height <= 0) {
			
				// Here the try limit is checked before the bounds and obstacle tests, so after 100
				// tries the last sample is returned whatever it hit.
				do {
					position = m_PC.Position + UnityEngine.Random.onUnitSphere * (1.7f+UnityEngine.Random.value*0.3f);
					position.y = 0.02f;
					
					if((++tryCount) > 100) {
						break;
					}
					
					Vector2 v2 = new Vector2(position.x, position.z);
					if(!rectBoundary.Contains(v2)) {
						continue;
					}

					if(pPathFinder.CheckObstacle(position)) {
						continue;
					}
					
					monster = cam.WorldToScreenPoint(position);
				}while(cam.pixelRect.Contains(monster));
			}
			else {
				// Area points retry up to 100 times to avoid obstacles; the Rect's y range
				// supplies z.
				do {
					position.x = UnityEngine.Random.Range(area.x, (area.x + area.width));
					position.y = 0.02f;
					position.z = UnityEngine.Random.Range(area.y, (area.y + area.height));
					
					if((++tryCount) > 100) {
						break;
					}
				}while (pPathFinder.CheckObstacle(position));
			}
		}
		
		return position;
	}
	
	/// <summary>
	/// Returns null when the id is not in the monster table or the model resource fails to load;
	/// the second case is logged.
	/// </summary>
	UnityEngine.Object _GetMonsterPrefab(int monster_id) {
		if(!CommonData.m_pMonsterTable.m_mapEntry.ContainsKey(monster_id)) {
			return null;
		}
		
		CMonsterEntry	monster_entry = CommonData.m_pMonsterTable.m_mapEntry[monster_id];
		UnityEngine.Object objPrefab = Resources.Load(monster_entry.m_sModel);
		
		if(objPrefab == null) {
			Debug.Log("CreateMonster Error !!! --- [" + monster_id + "]" + monster_entry.m_sModel);
		}
		
		return objPrefab;
	}
	
	/// <summary>
	/// Plays the soul effect at pos on the model matching iPC_Mode: 1 uses the human-only
	/// animation, 2 the full one. A player at 0 HP gets nothing.
	/// </summary>
	public void PlaySoul(Vector3 pos)
	{
		if (m_PC.HP == 0)
			return;

		if (m_PC != null && m_PC.PCModel != null) {
			if (pFightingRecord.iPC_Mode == 1) {
				SuperCharAnimationOnlyHuman anim = m_PC.PCModel.GetComponent<SuperCharAnimationOnlyHuman>();
				anim.PlaySoulSFX(pos);
			}
			else if (pFightingRecord.iPC_Mode == 2) {
				SuperCharAnimation anim = m_PC.PCModel.GetComponent<SuperCharAnimation>();
				anim.PlaySoulSFX(pos);
			}
		}
	}
	
	public void ReleaseSoul()
	{
		if (m_PC != null && m_PC.PCModel != null) {
			if (pFightingRecord.iPC_Mode == 1) {
				SuperCharAnimationOnlyHuman anim = m_PC.PCModel.GetComponent<SuperCharAnimationOnlyHuman>();
				anim.ReleaseSoulSFX();
			}
			else if (pFightingRecord.iPC_Mode == 2) {
				SuperCharAnimation anim = m_PC.PCModel.GetComponent<SuperCharAnimation>();
				anim.ReleaseSoulSFX();
			}
		}
	}

	/// <summary>
	/// Any hit taken removes this wave's perfect clear; at 25% HP or less the warning prompt 6
	/// opens and pauses the game.
	/// </summary>
	public void MainPCApplyDamage()
	{
		bPerfect = false;

		if (m_PC.HP <= m_PC.MaxHP * 0.25f && CUIPrompt.Popup(6, ClosedPormptPage))
			controllerPause.PauseGame(true);
	}
	
	/// <summary>
	/// Awards a kill: silver and gold scale by the record's reward rate and round, then silver and
	/// exp get the server bonus and exp may level the player up. Totals go to the record, HUD,
	/// wallet and daily gold keys before quest and kill counters update. Ids missing from the
	/// monster table award nothing.
	/// </summary>
	public void MonsterDead(int monster_id)
	{
		if (CommonData.m_pMonsterTable.m_mapEntry.ContainsKey(monster_id)) {
					
			CMonsterEntry	monster_data = CommonData.m_pMonsterTable.m_mapEntry[monster_id];
			
			// Example: silver 20 at rate 1.07 gives RoundToInt(21.4) = 21.
			int iRewardSilver = Mathf.RoundToInt(monster_data.m_iSilver * pFightingRecord.fRewardRate);
			int iRewardGold = Mathf.RoundToInt(monster_data.m_iGold * pFightingRecord.fRewardRate);
			int iRewardExp = monster_data.m_iExp;
			int iRewardScore = monster_data.m_iScore;
			int iMonsterEntryId = monster_data.m_iID;
			
			if(pFightingRecord.mapKillMonster.ContainsKey(iMonsterEntryId)) {
				pFightingRecord.mapKillMonster[iMonsterEntryId]++;
			} else {
				pFightingRecord.mapKillMonster.Add(iMonsterEntryId, 1);
			}
			
			// Gold and score get no server bonus; the bonus is applied before AddExp so the extra
			// exp counts toward level ups.
			_CheckServerBonusExp(ref iRewardExp);
			_CheckServerBonusSilver(ref iRewardSilver);
			
			if(m_PC.AddExp(iRewardExp)) {
				DoLvUp();
			}
			
			
			iSilver += iRewardSilver;
			pFightingRecord.iSilver			+= iRewardSilver;
			pFightingRecord.iGold			+= iRewardGold;
			pFightingRecord.iExp			+= iRewardExp;
			pFightingRecord.iScore			+= iRewardScore;
			
			pFightingRecord.iKillMonsterCount ++;
			
			controllerHUD.AddSilver(iRewardSilver);
			
			m_PC.AddGameMoney(iRewardSilver);
			// Gold quests read the silver of one level, or of any level under 0.
			MPlayerPrefab.SetInt("Daily_Gold_0", MPlayerPrefab.GetInt("Daily_Gold_0", 0) + iRewardSilver);
			MPlayerPrefab.SetInt("Daily_Gold_" + pFightingRecord.iScene_Level, MPlayerPrefab.GetInt("Daily_Gold_" + pFightingRecord.iScene_Level, 0) + iRewardSilver);
			
			m_PC.m_AchievementCheck.UpdateQuestGold(MPlayerPrefab.GetInt("Quest_PlayerLV", 1));
			_ProcessQuestReward();
			_RecordOnMonster(monster_data);
		}
	}
	
	/// <summary>
	/// Raises lifetime, daily and per-level kill counters by weapon type (1 sword, 2 spear, 3
	/// lance), skill or rush-skill kills, low-HP streaks, totals, arena kills and per-monster
	/// kills, each with its achievement check. Quest rewards are paid before the final per-monster
	/// achievement check.
	/// </summary>
	void _RecordOnMonster(CMonsterEntry monster) {
		
		int scene = pFightingRecord.iScene_Level;
		
		switch(m_PC.GetCurrentWeaponType()) {
			case 1:
				MPlayerPrefab.SetInt( "Record_Sword_kill",  MPlayerPrefab.GetInt("Record_Sword_kill", 0) + 1 );
				MPlayerPrefab.SetInt("Daily_Sword_kill" , MPlayerPrefab.GetInt("Daily_Sword_kill", 0) +1);
				MPlayerPrefab.SetInt("Daily_Sword_kill_" + scene, MPlayerPrefab.GetInt("Daily_Sword_kill_" + scene, 0) +1);
				m_PC.m_AchievementCheck.CheckPlayerSwordKillAmount(MPlayerPrefab.GetInt( "Record_Sword_kill",  0 ));
			break;
			case 2:
				MPlayerPrefab.SetInt( "Record_Spear_kill", MPlayerPrefab.GetInt("Record_Spear_kill", 0) +1 );
				MPlayerPrefab.SetInt("Daily_Spear_kill" , MPlayerPrefab.GetInt("Daily_Spear_kill", 0) +1);
				MPlayerPrefab.SetInt("Daily_Spear_kill_" + scene, MPlayerPrefab.GetInt("Daily_Spear_kill_" + scene, 0) +1);
				m_PC.m_AchievementCheck.CheckPlayerSpearKillAmount(MPlayerPrefab.GetInt( "Record_Spear_kill",  0 ));
			break;
			case 3:
				MPlayerPrefab.SetInt( "Record_Lance_kill",  MPlayerPrefab.GetInt("Record_Lance_kill", 0) +1 );
				MPlayerPrefab.SetInt("Daily_Lance_kill" , MPlayerPrefab.GetInt("Daily_Lance_kill", 0) +1);
				MPlayerPrefab.SetInt("Daily_Lance_kill_" + scene, MPlayerPrefab.GetInt("Daily_Lance_kill_" + scene, 0) +1);
				m_PC.m_AchievementCheck.CheckPlayerLanceKillAmount(MPlayerPrefab.GetInt( "Record_Lance_kill",  0 ));
			break;
		}
		
		// Single mode counts kills made during a skill animation; knight mode counts rush-skill
		// kills and every knight kill.
		if (m_PC.IsSingleMode) {
			SuperCharAnimation pAnim = m_PC.PCModel.GetComponent<SuperCharAnimation>();
			if(pAnim && pAnim.IsSkillAnimationPlaying()) {
				MPlayerPrefab.SetInt("Record_Skill_kill",  MPlayerPrefab.GetInt("Record_Skill_kill", 0) + 1 );
				MPlayerPrefab.SetInt("Daily_Skill_kill" , MPlayerPrefab.GetInt("Daily_Skill_kill", 0) + 1 );
				MPlayerPrefab.SetInt("Daily_Skill_kill_" + scene, MPlayerPrefab.GetInt("Daily_Skill_kill_" + scene, 0) + 1 );
				m_PC.m_AchievementCheck.CheckPlayerSuperComboKillAmount(MPlayerPrefab.GetInt( "Record_Skill_kill",  0 ));
			}
		} else {
			SuperCharController charCtrl = m_PC.KnightModel.GetComponent<SuperCharController>();
			
			if(charCtrl && charCtrl.rushSuper) {
				MPlayerPrefab.SetInt( "Record_RushSkill_kill",  MPlayerPrefab.GetInt("Record_RushSkill_kill", 0) + 1);
				MPlayerPrefab.SetInt("Daily_RushSkill_kill" , MPlayerPrefab.GetInt("Daily_RushSkill_kill", 0) + 1 );
				MPlayerPrefab.SetInt("Daily_RushSkill_kill_" + scene , MPlayerPrefab.GetInt("Daily_RushSkill_kill_" + scene, 0) + 1 );
				m_PC.m_AchievementCheck.CheckPlayerRideSkillKillAmount(MPlayerPrefab.GetInt("Record_RushSkill_kill",  0));
			}
			MPlayerPrefab.SetInt( "Record_Knight_kill",  MPlayerPrefab.GetInt("Record_Knight_kill", 0) +1);
			
			m_PC.m_AchievementCheck.CheckPlayerRiderKillAmount(MPlayerPrefab.GetInt( "Record_Knight_kill",  0 ));
		}
		
	
		
		// Record_Pinch_Kill is a streak: each kill at or below 10% HP adds one, and any kill above
		// it resets the count to 0.
		if(m_PC.HP <= m_PC.MaxHP * 0.1f) {			
			MPlayerPrefab.SetInt( "Record_Pinch_Kill",  MPlayerPrefab.GetInt("Record_Pinch_Kill", 0) +1);			
			m_PC.m_AchievementCheck.CheckPlayerLowHPComboAmount(MPlayerPrefab.GetInt( "Record_Pinch_Kill",  0 ));
		} else {
			MPlayerPrefab.SetInt("Record_Pinch_Kill", 0);
		}
		
		MPlayerPrefab.SetInt( "Record_Total_Kill",  MPlayerPrefab.GetInt("Record_Total_Kill", 0) + 1);
		MPlayerPrefab.SetInt( "Daily_Total_Kill",  MPlayerPrefab.GetInt("Daily_Total_Kill", 0) + 1);
		MPlayerPrefab.SetInt( "Daily_Total_Kill_" + scene,  MPlayerPrefab.GetInt("Daily_Total_Kill_" + scene, 0) + 1);
		m_PC.m_AchievementCheck.CheckPlayerKillNPCAmount(MPlayerPrefab.GetInt( "Record_Total_Kill",  0));
		
		if(bArenaOrz) {
			MPlayerPrefab.SetInt( "Record_Orz_Kill",  MPlayerPrefab.GetInt("Record_Orz_Kill", 0) + 1);
			m_PC.m_AchievementCheck.CheckPlayerKillOrzAmount(MPlayerPrefab.GetInt( "Record_Orz_Kill",  0));
		}
		
		if(bArenaDinosaur) {
			MPlayerPrefab.SetInt( "Record_Dinosaur_Kill",  MPlayerPrefab.GetInt("Record_Dinosaur_Kill", 0) + 1);
			m_PC.m_AchievementCheck.CheckPlayerKillDinosaurAmount(MPlayerPrefab.GetInt( "Record_Dinosaur_Kill",  0));
		}
		
		
		// The per-monster key uses the table id, for example Record_7_Kill for id 7.
		string sKey = "Record_" + monster.m_iID + "_Kill";
		MPlayerPrefab.SetInt( sKey,  MPlayerPrefab.GetInt(sKey, 0) + 1);
		
		m_PC.m_AchievementCheck.UpdateQuestKillMonster(MPlayerPrefab.GetInt("Quest_PlayerLV", 1));
		
		_ProcessQuestReward();
		
		m_PC.m_AchievementCheck.CheckPlayerKillTypeNPCAmount(MPlayerPrefab.GetInt(sKey, 0), monster.m_iID);
	}
	
	public void PlayerDead() 
	{
		timerExit = 3.0f;
	}
	
	/// <summary>
	/// Like MonsterDead but without server bonuses, kill maps or kill counters; model sobj001 also
	/// shows prompt 4001 with %SILVER replaced by the reward and a 9 s lifetime, and pauses.
	/// </summary>
	public void SceneObjBroken(int sobj_id)
	{
		if (CommonData.m_pMonsterTable.m_mapEntry.ContainsKey(sobj_id)) {
					
			CMonsterEntry	monster_data = CommonData.m_pMonsterTable.m_mapEntry[sobj_id];
			
			int iRewardSilver = Mathf.RoundToInt(monster_data.m_iSilver * pFightingRecord.fRewardRate);
			int iRewardGold = Mathf.RoundToInt(monster_data.m_iGold * pFightingRecord.fRewardRate);
			int iRewardExp = monster_data.m_iExp;
			int iRewardScore = monster_data.m_iScore;
			
			if(m_PC.AddExp(iRewardExp)) {
				DoLvUp();
			}
			
			
			iSilver += iRewardSilver;
			pFightingRecord.iSilver			+= iRewardSilver;
			pFightingRecord.iGold			+= iRewardGold;
			pFightingRecord.iExp			+= iRewardExp;
			pFightingRecord.iScore			+= iRewardScore;
			
			controllerHUD.AddSilver(iRewardSilver);
			
			m_PC.AddGameMoney(iRewardSilver);
			
			if(monster_data.m_sModel == "sobj001") {
				string text = CUIPrompt.GetHTML(4001).Replace("%SILVER", iRewardSilver.ToString());
				CUIPrompt.Popup(text, ClosedPormptPage);
				CUIPrompt.SetLifeTime(9.0f);
				controllerPause.PauseGame(true);
			}
		}
	}
	
	/// <summary>
	/// Makes every corpse-tagged NPC pick its target again, which SwitchMainPC needs after the
	/// player model changes.
	/// </summary>
	void ChangeAll()
	{
		GameObject[] deadPersons = GameObject.FindGameObjectsWithTag("corpse");
		foreach (GameObject objPerson in deadPersons) {
			if (objPerson) {
				NPCAI   ai = objPerson.GetComponent<NPCAI>();
				if(ai) {
					ai.RelockTarget();
				}
			}
		}
	}
	
	/// <summary>
	/// Sends 10000 damage and a hit message to the root of every corpse and msobj object; receivers
	/// are optional.
	/// </summary>
	void HitAll()
	{
		GameObject[] deadPersons = GameObject.FindGameObjectsWithTag("corpse");
		foreach (GameObject objPerson in deadPersons) {
			if(objPerson.transform) {
				objPerson.transform.root.SendMessage("OnApplyDamage", 10000, SendMessageOptions.DontRequireReceiver);
				objPerson.transform.root.SendMessage("OnHIt", SendMessageOptions.DontRequireReceiver);
			}
		}
		
		GameObject[] MonsterObj = GameObject.FindGameObjectsWithTag("msobj");
		foreach (GameObject objPerson in MonsterObj) {
			if(objPerson.transform) {
				objPerson.transform.root.SendMessage("OnApplyDamage", 10000, SendMessageOptions.DontRequireReceiver);
				objPerson.transform.root.SendMessage("OnHIt", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	/// <summary>
	/// Resets the perfect flag, loads batch iBatchNumber of the current wave and shows any wave
	/// tutorial. A batch time of 0 becomes 0.5 s so the first batch still waits half a second. In
	/// PvP it advances the round and brings the enemy in after 1 s, or exits after round 5.
	/// </summary>
	void StartTheWave()
	{
		// Monsters spawn only outside multiplayer.
		bNPC = multiplayer ? false : true;
		bPerfect = true;
		nextBatchData = pMonsterEnterTable.GetMonsterEnterData(pFightingRecord.iScene_Wave, iBatchNumber);
		
		if(nextBatchData != null && nextBatchData.m_fTime == 0) {
			nextBatchData.m_fTime = 0.5f;
		}
		
		OpenPormptPage();
		_PlaySceneMusic();

		if (pvp) {
			if (pvpSerial < 5) {
				pvpSerial++;
				stopCreatingMonster = false;
				Invoke("PvpEnemyEnter", 1);
			} else {
				ExitGame();
				return;
			}
		}
	}

	/// <summary>
	/// Spawns the PvP enemy through _CreateMonster: the boss-music sound selects the PvP path,
	/// onstage 1 focuses the camera, and the 8 by 8 area around the origin gives a random
	/// obstacle-free point.
	/// </summary>
	void PvpEnemyEnter()
	{
		_CreateMonster(0, 0, 0, 0, 0, new Rect(-4, -4, 8, 8), 1, "BossMusic_01a");
	}
	
	/// <summary>
	/// Stops spawning, and with a HUD present shows the clear banner for this wave and saves; it
	/// revives a dead friend to full HP, plays slow motion outside PvP and multiplayer, and sends
	/// hire count and player data.
	/// </summary>
	void EndTheWave()
	{
		bNPC = false;
		
		if(controllerHUD) {
			pWaveClear.FadeInWaveClear(pFightingRecord.iScene_Wave);
			iBatchNumber = 1;
			m_PC.SaveData();
		}

		if (GetFriend() != null) { // Revive compaion at the next wave
			CNPCPlayer friend = GetFriend();
			// A revived friend gets a zero-damage hit after the resurrect message, on the knight
			// or human model in use.
			if (friend.HP == 0) {
				friend.AddHP(friend.MaxHP);
				if (friend.IsKnightMode) {
					friend.KnightModel.SendMessage("OnResurrect", SendMessageOptions.DontRequireReceiver);
					friend.KnightModel.SendMessage("OnApplyDamage", 0, SendMessageOptions.DontRequireReceiver);
				}
				else {
					friend.PCModel.SendMessage("OnResurrect", SendMessageOptions.DontRequireReceiver);
					friend.PCModel.SendMessage("OnApplyDamage", 0, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	   
		if (!pvp && !multiplayer)
			StartCoroutine(SlowMotion());
		
		K1DBRequest.UpdateHireCount();
		K1DBRequest.UpdatePlayerData(m_PC);
	}

	/// <summary>
	/// Frees memory between waves: resets the creation counter, destroys hit audio sources except
	/// those whose name contains HitAudioSourcePC, clears sound caches, unloads assets and forces a
	/// collection.
	/// </summary>
	void ReleaseData()
	{
		m_iMonsterCounter = 0;
		
		GameObject[] ObjsHitPointSource = GameObject.FindGameObjectsWithTag("hit_audio_source");
		
		foreach (GameObject Obj in ObjsHitPointSource) {
			if (!Obj.name.Contains("HitAudioSourcePC")) {
				Destroy(Obj);	
			}
		}
		
		PlaySound.Clear();
		PlaySFX.Clear();

		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	/// <summary>
	/// Waves 1 to 4 use prompt 2, waves 5 to 7 prompts 3 to 5, others none. If the popup opens the
	/// game pauses; prompt 3 fills the anger gauge, and prompt 5 fills the knight gauge and raises
	/// anger to at least half.
	/// </summary>
	void OpenPormptPage()
	{
		int prompt = 0;

		switch (pFightingRecord.iScene_Wave) {
			case 1:
			case 2:
			case 3:
			case 4:
				prompt = 2; break;
			case 5:
				prompt = 3; break;
			case 6:
				prompt = 4; break;
			case 7:
				prompt = 5; break;
		}
		if (prompt == 0) {
			return;
		}

		if (CUIPrompt.Popup(prompt, ClosedPormptPage)) {
			if (controllerPause) {
				controllerPause.PauseGame(true);
			}
			if (controllerHUD) {
				controllerHUD.SetPromptMode(prompt);
			};
			if (prompt == 3) {
				m_PC.AddAngreeGauge(m_PC.AngerGaugeMax);
			}
			else if (prompt == 5) {
				m_PC.AddKnightGauge(m_PC.KnightGaugeMax);
				// Example: max 100 and anger 20 adds 30, reaching 50.
				if (m_PC.AngerGauge < m_PC.AngerGaugeMax * 0.5f)
					m_PC.AddAngreeGauge(m_PC.AngerGaugeMax * 0.5f - m_PC.AngerGauge);
			}
		}
	}
	
	/// <summary>
	/// Shared close callback for prompts; it unpauses.
	/// </summary>
	void ClosedPormptPage() {
		if (controllerPause) {
			controllerPause.PauseGame(false);
		}
	}
	
	/// <summary>
	/// Shows the stored teleport door, opens prompt 12 with pause and points the camera at the
	/// door; nothing happens without a door.
	/// </summary>
	void _VisibleTeleportDoor()
	{
		if (teleportDoorObj) {
			teleportDoorObj.SetActiveRecursively (true);

			if (CUIPrompt.Popup(12, ClosedPormptPage))
				controllerPause.PauseGame(true);

			if (_GetCameraController() != null) {
				_GetCameraController().FocusOn(teleportDoorObj.transform);
			}
		}	
	}
	
	/// <summary>
	/// Scene code: later flags override earlier ones, so Dinosaur beats PvP, which beats Orz, then
	/// arena, then normal. The cast truncates: exp 15 with bonus 1.5 gives 22.
	/// </summary>
	void _CheckServerBonusExp(ref int exp) {
		if(!CommonData.UseServerBonusAction) return;
		
		ServerActionChecker sac = ServerActionChecker.Instance;
		
		int scene = 0; //Camelot
		if(pFightingRecord.bArena) {
			scene = 1; //Arena01
		}
		if(bArenaOrz) {
			scene = 2; //Arena02
		}
		if (pvp) {
			scene = 3; //Pvp
		}
		
		if(bArenaDinosaur) {
			scene = 4; //Arena04
		}
		
		if(scene == 0 && sac.Use_Camelot_Exp_Bonus) {
			exp = (int)(exp * sac.Camelot_Exp_Bonus);
		} else if(scene == 1 && sac.Use_Arena_Exp_Bonus) {
			exp = (int)(exp * sac.Arena_Exp_Bonus);
		} else if(scene == 2 && sac.Use_Arena02_Exp_Bonus) {
			exp = (int)(exp * sac.Arena02_Exp_Bonus);
		} else if(scene == 3 && sac.Use_Pvp_Exp_Bonus) {
			exp = (int)(exp * sac.Pvp_Exp_Bonus);
		} else if(scene == 4 && sac.Use_Arena04_Exp_Bonus) {
			exp = (int)(exp * sac.Arena04_Exp_Bonus);
		}
	}
	
	/// <summary>
	/// Same scene choice as _CheckServerBonusExp, applied to silver with the silver multipliers.
	/// </summary>
	void _CheckServerBonusSilver(ref int silver) {
		if(!CommonData.UseServerBonusAction) return;
		
		ServerActionChecker sac = ServerActionChecker.Instance;
		
		int scene = 0; //Camelot
		if(pFightingRecord.bArena) {
			scene = 1; //Arena01
		}
		if(bArenaOrz) {
			scene = 2; //Arena02
		}
		if (pvp) {
			scene = 3; //Pvp
		}
		
		if(bArenaDinosaur) {
			scene = 4; //Arena04
		}
		
		if(scene == 0 && sac.Use_Camelot_Silver_Bonus) {
			silver = (int)(silver * sac.Camelot_Silver_Bonus);
		} else if(scene == 1 && sac.Use_Arena_Silver_Bonus) {
			silver = (int)(silver * sac.Arena_Silver_Bonus);
		} else if(scene == 2 && sac.Use_Arena02_Silver_Bonus) {
			silver = (int)(silver * sac.Arena02_Silver_Bonus);
		} else if(scene == 3 && sac.Use_Pvp_Silver_Bonus) {
			silver = (int)(silver * sac.Pvp_Silver_Bonus);
		} else if(scene == 4 && sac.Use_Arena04_Silver_Bonus) {
			silver = (int)(silver * sac.Arena04_Silver_Bonus);
		}
	}
	
	/// <summary>
	/// Same scene choice again, applied to friend points in ExitGame.
	/// </summary>
	void _CheckServerBonusFp(ref int fp) {
		if(!CommonData.UseServerBonusAction) return;
		
		ServerActionChecker sac = ServerActionChecker.Instance;
		
		int scene = 0; //Camelot
		if(pFightingRecord.bArena) {
			scene = 1; //Arena01
		}
		if(bArenaOrz) {
			scene = 2; //Arena02
		}
		if (pvp) {
			scene = 3; //Pvp
		}
		
		if(bArenaDinosaur) {
			scene = 4; //Arena04
		}
		
		if(scene == 0 && sac.Use_Camelot_Fp_Bonus) {
			fp = (int)(fp * sac.Camelot_Fp_Bonus);
		} else if(scene == 1 && sac.Use_Arena_Fp_Bonus) {
			fp = (int)(fp * sac.Arena_Fp_Bonus);
		} else if(scene == 2 && sac.Use_Arena02_Fp_Bonus) {
			fp = (int)(fp * sac.Arena02_Fp_Bonus);
		} else if(scene == 3 && sac.Use_Pvp_Fp_Bonus) {
			fp = (int)(fp * sac.Pvp_Fp_Bonus);
		} else if(scene == 4 && sac.Use_Arena04_Fp_Bonus) {
			fp = (int)(fp * sac.Arena04_Fp_Bonus);
		}
	}
	
	/// <summary>
	/// Ends the run: arena and PvP award friend points, a result text is built from prompts 2001 to
	/// 2005 with level, difficulty and wave placeholders and shown with the record numbers, the
	/// game pauses, and data and leaderboards are saved. The popup's callback is _ReadyExitGame.
	/// </summary>
	public void ExitGame() {
		
		if(CommonData.UseMADS) {
			Debug.Log("Fighting_01=> Display Results Inline");
			EUAdPlayer.ADZONE Zone = EUAdPlayer.ADZONE.ZONE_RESULTS_INLINE;
			EUAdPlayer.Instance.DisplayAdInline(Zone, 0, 0);
		}
		
		Resources.UnloadUnusedAssets();
		
		if (pFightingRecord.bArena || pvp) {
			// Friend points from score: (score * 0.001)^2 * Arena_Bonus / 100, rounded up; score
			// 5000 with bonus 100 gives 25, score 1500 gives 2.25 and then 3.
			float fFriendPoint = Mathf.Pow(pFightingRecord.iScore * 0.001f, 2) * MPlayerPrefab.GetFloat("Arena_Bonus", 100.0f) * 0.01f ;
			int result = Mathf.CeilToInt(fFriendPoint);
			
			if (pvp)
				result = pvpFpReward;
				
			_CheckServerBonusFp(ref result);
			
			m_PC.AddFriendPoint(result);
			pFightingRecord.iFriendPoint	+= result;
		}
		
		// Waves cleared this run at 60 per onslaught: start 1/1 and now onslaught 2 wave 15 gives
		// 60 + 14 = 74.
		int iWaveTotal = (pFightingRecord.iScene_Onslaught - pFightingRecord.iScene_StartOnslaught) * 60 + (pFightingRecord.iScene_Wave - pFightingRecord.iScene_StartWave);
		
		int prompt = 2001;
		if (pvp)
			prompt = 2004;
		else if (pFightingRecord.bArena)
			prompt = (bArenaOrz ? 2003 : (bArenaDinosaur ? 2005 : 2002));

		// The shown wave is capped at 5 in PvP, 10 in arenas and 60 otherwise.
		string sText = CUIPrompt.GetHTML(prompt);
		sText = sText.Replace("%LEVEL", pFightingRecord.iScene_Onslaught.ToString());
		sText = sText.Replace("%DIFFICULTY", GetDifficultyString(pFightingRecord.iScene_Onslaught));
		sText = sText.Replace("%WAVE_COUNT", "" + iWaveTotal);
		if (pvp)
			sText = sText.Replace("%WAVE", pFightingRecord.iScene_Wave > 5 ? "5" : pFightingRecord.iScene_Wave.ToString());
		else if (pFightingRecord.bArena)
			sText = sText.Replace("%WAVE", pFightingRecord.iScene_Wave > 10 ? "10" : pFightingRecord.iScene_Wave.ToString());
		else
			sText = sText.Replace("%WAVE", pFightingRecord.iScene_Wave > 60 ? "60" : pFightingRecord.iScene_Wave.ToString());
		sText = sText.Replace("%WAVE", pFightingRecord.iScene_Wave.ToString());
		
		ArrayList arrRecordData = new ArrayList();
		arrRecordData.Add(pFightingRecord.iSilver);
		arrRecordData.Add(pFightingRecord.iFriendPoint);
		arrRecordData.Add(pFightingRecord.iExp);
		arrRecordData.Add(pFightingRecord.iPerfect);
		arrRecordData.Add(pFightingRecord.iKillMonsterCount);
		arrRecordData.Add(pFightingRecord.iMaxComboValue);
		
		// The record list order is silver, friend points, exp, perfects, kills and max combo.
		CUIPrompt.Popup(sText, _ReadyExitGame, arrRecordData);
		CUIPrompt.SetLifeTime(9.0f);
		
		if (controllerPause) {
			controllerPause.PauseGame(true);
		}
		
		m_PC.SaveData();
		m_PC.m_AchievementCheck.SaveAchievementPercent();
		
		// Report level and total kills to the leaderboards
		var lv = Mathf.Clamp(m_PC.LV, 1, CommonData.m_pPlayerLevelTable.m_mapEntry.Count);
		// The level is clamped to between 1 and the number of rows in the player level table
		// before reporting; the second board gets lifetime kills.
		ServerInterface.ReportLeaderboardScore("AK101", lv);
		ServerInterface.ReportLeaderboardScore("AK102", MPlayerPrefab.GetInt("Record_Total_Kill", 0));

		MPlayerPrefab.Save();
		m_PC.m_AchievementCheck.UpdateAllUnfinishedAchievementToGameCenter();
		
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Difficulties 1 to 5 map to UI content 4021 to 4025; anything else or a missing row gives an
	/// empty string.
	/// </summary>
	string GetDifficultyString(int iDifficulty) {
		if(iDifficulty>= 1 && iDifficulty <= 5 && CommonData.m_pUIContentTable.m_mapEntry.ContainsKey(4020+iDifficulty)) {
			return CommonData.m_pUIContentTable.m_mapEntry[4020+iDifficulty].m_Text;
		} else {
			return string.Empty;
		}
	}
	
	/// <summary>
	/// The popup callback only starts the loading texture; OnGUI then calls _ExitGame.
	/// </summary>
	void _ReadyExitGame()
	{
		LoadLoadingTexture();
	}
	/// <summary>
	/// Unpauses, plays title music, destroys the persistent FightingRecord so the next fight starts
	/// fresh, and loads the loading page aimed at ShopPage.
	/// </summary>
	void _ExitGame() {
		
		if (controllerPause) {
			controllerPause.PauseGame(false);
		}
		
		PlaySound.PlayTitleMusic();
		
		//Stop FightingRecord 
		GameObject objFightingRecord = GameObject.Find("FightingRecord");
		if(objFightingRecord) {
			Destroy(objFightingRecord);
		}
	
		//NextPage
		MPlayerPrefab.SetString("NextLoadingPage", "ShopPage");
		if (CommonData.UseMADS) {
			EUAdPlayer.Instance.CloseAds();
		}
		CommonData.LoadScene("LoadingPage");
	}
	
	/// <summary>
	/// Depth int.MinValue draws it above other OnGUI output, with the shared GUI scaling matrix.
	/// </summary>
	public void GUIDrawLoadinTexture()
	{		
		GUI.depth = int.MinValue ;
		GUI.matrix = CUICommon.GUIMatrix;
		GUI.DrawTexture(m_rBack, m_tBackTex);
	}
	
	/// <summary>
	/// Picks the loading image for the current language, sizes m_rBack from the texture's original
	/// size and sets DrawLoadingTex so OnGUI takes over.
	/// </summary>
	void LoadLoadingTexture()
	{
        string sLanguageCode  = MutiLanguage.GetCurLanguage();
		
		//Draw Texture
		string sImagePath = "ScenePageData/LoadingPage/"+ sLanguageCode + "/003";
		m_tBackTex = (Texture)Resources.Load(sImagePath, typeof(Texture));
		
		// Check For Missing images
		if (m_tBackTex == null) {
			// Languages without their own image use the ENG one.
			sImagePath = "ScenePageData/LoadingPage/ENG/003";
			m_tBackTex = Resources.Load(sImagePath, typeof(Texture)) as Texture;
		}

		m_rBack.width = Texture2DExt.WidthOrg(sImagePath);
		m_rBack.height = Texture2DExt.HeightOrg(sImagePath);
		
		DrawLoadingTex = true;
		LoadingPage.textureIndex = 2;
		
		CUICommon.EnableLetterBox(true);
	}
	
	void CheckCheatInput()
	{
	}
	
	/// <summary>
	/// False when no pause controller was found.
	/// </summary>
	public bool IsPauseInput {
		get {
			if (controllerPause)
			{
				return controllerPause.IsPauseInput;
			}
			return false;
		}
	}
	
	/// <summary>
	/// Does nothing before Start finishes or while paused. Multiplayer watches for game over,
	/// single play counts down to the death HUD; then gauges, combo timeout, the skill prompt timer
	/// and monster spawning run.
	/// </summary>
	void Update() 
	{
		if (!bInit || (controllerPause && controllerPause.IsPauseGame)) {
			return;
		}
		
		if (multiplayer) {
			if (multiplayerGameOver)
				return;
			
			// Example: two connections seen earlier and one now gives disconnected.
			maxConnections = Math.Max(Network.connections.Length, maxConnections);
			bool disconnected = Network.connections.Length < maxConnections;
			
			bool ko = m_PC.HP == 0 || (m_PVPEnemy && m_PVPEnemy.HP == 0);
			// The assignment latches multiplayerGameOver; a knockout gets 2 s of slow motion and a
			// disconnect none before disconnecting and exiting.
			if (multiplayerGameOver = (ko || disconnected)) {
				StartCoroutine(SlowMotion(ko ? 2 : 0, () => {
					Network.Disconnect();
					ExitGame();
				}));
			}
		}
		else if (m_PC.HP == 0) {
			timerExit -= Time.deltaTime;
			
			if (timerExit < 0) {
				controllerHUD.PlayerDead();
				timerExit = 100000.0f;
			}
		}
		
        CheckCheatInput();

        // The knight gauge fills in single mode and drains otherwise; at zero doSwitch asks OnGUI
        // to switch modes.
        if (m_PC.IsSingleMode)
        {
            m_PC.AddKnightGauge(m_PC.KnightGaugeChargeSpeed * Time.deltaTime);
        }
        else
        {
            m_PC.AddKnightGauge(-m_PC.KnightGaugeDeclineSpeed * Time.deltaTime);

            if (m_PC.KnightGauge <= 0)
            {
                doSwitch = true;
            }
        }
		
		// The combo timer runs every frame; UpdateComboCount resets it on each hit.
		comboTimePass += Time.deltaTime;
		if(comboTimePass > comboLimitTime) {
			comboValue = 0;
		}

		// Runs only after DoSkill set it; the prompt shows once when it crosses zero.
		if (fPromptTimer > 0) 
		{
			fPromptTimer = fPromptTimer - Time.deltaTime;
			if (fPromptTimer <= 0) {
				if (CUIPrompt.Popup(1000, ClosedPormptPage)) {
					controllerPause.PauseGame(true);
				}
			}
		}
		
		if(bNPC) {
			updateMainLoop();	
		}
		
		// 避免同時中斷警示按鈕
		if (knightContorller != null && knightContorller.joystickLeft != null && knightContorller.joystickLeft.tapCount > 0)
			return;
		if (charContorller != null && charContorller.joystickLeft != null && charContorller.joystickLeft.tapCount > 0)
			return;


		if (!lineMove)
			return;
	}
	
	/// <summary>
	/// Hands movement to NPCAI and WalkAround while autoFighting is true; any stick or rush input
	/// holds the AI off for one real second. Real time keeps slow motion from stretching that
	/// delay. On exit the controllers are re-enabled, their direction reset and the AI turned off.
	/// </summary>
	private IEnumerator AutoFighting() 
	{
		float startAI = Time.realtimeSinceStartup;

		while (autoFighting) {
			if ((charContorller != null && (charContorller.targetDirection != Vector3.zero || charContorller.rushRunning))
				|| (knightContorller != null && (knightContorller.targetDirection != Vector3.zero || knightContorller.rushRunning))) {
				startAI = Time.realtimeSinceStartup + 1.0f;
			}
			if (charContorller != null) {
				NPCAI ai = charContorller.GetComponent<NPCAI>();
				bool b = Time.realtimeSinceStartup > startAI;
				charContorller.GetComponent<WalkAround>().enabled = b;
				ai.enabled = b;
			}
			if (knightContorller != null) {
				NPCAI ai = knightContorller.GetComponent<NPCAI>();
				bool b = Time.realtimeSinceStartup > startAI;
				knightContorller.GetComponent<WalkAround>().enabled = b;
				ai.enabled = b;
			}
			yield return null;
		}
		
		if (charContorller != null) {
			charContorller.enabled = true;
			charContorller.ResetDirection();
			NPCAI ai = charContorller.GetComponent<NPCAI>();
			bool b = false;
			charContorller.GetComponent<WalkAround>().enabled = b;
			ai.enabled = b;
		}
		if (knightContorller != null) {
			knightContorller.enabled = true;
			knightContorller.ResetDirection();
			NPCAI ai = knightContorller.GetComponent<NPCAI>();
			bool b = false;
			knightContorller.GetComponent<WalkAround>().enabled = b;
			ai.enabled = b;
		}
	}

	
	/// <summary>
	/// Adds hits to the running combo; when it beats the run's best it updates the record and the
	/// daily best keys, overall, per level and per weapon. Quest and achievement checks follow, the
	/// combo timer restarts, and non-skill hits charge anger by hits times charge speed.
	/// </summary>
	public void UpdateComboCount(int hit_count, bool is_skill) {
		if(hit_count <= 0) return;
		
		int iLV = pFightingRecord.iScene_Level;
		
		comboValue += hit_count;
		
		if(comboValue > pFightingRecord.iMaxComboValue) {
			pFightingRecord.iMaxComboValue = comboValue;
			
			_UpdateComboCount("Daily_Combo", comboValue);
			_UpdateComboCount("Daily_Combo_" + iLV, comboValue);
			
			switch(m_PC.GetCurrentWeaponType()) {
				case 1:
				_UpdateComboCount("Daily_SwordCombo", comboValue);
				_UpdateComboCount("Daily_SwordCombo_" + iLV, comboValue);
				break;
				case 2:
				_UpdateComboCount("Daily_SpearCombo", comboValue);
				_UpdateComboCount("Daily_SpearCombo_" + iLV, comboValue);
				break;
				case 3:
				_UpdateComboCount("Daily_LanceCombo", comboValue);
				_UpdateComboCount("Daily_LanceCombo_" + iLV, comboValue);
				break;
			}
		}
		
		m_PC.m_AchievementCheck.UpdateQuestCombo(MPlayerPrefab.GetInt("Quest_PlayerLV", 1));
		_ProcessQuestReward();
		
		//Achivement
		m_PC.m_AchievementCheck.CheckPlayerComboAmount(comboValue);
		
		comboTimePass = 0;
		
		if(!is_skill) {
			m_PC.AddAngreeGauge(hit_count * m_PC.AngerGaugeChargeSpeed);
		}
	}
	
	/// <summary>
	/// Keeps the larger value, so each key holds the best combo seen.
	/// </summary>
	void _UpdateComboCount(string sKey, int iCombos) {
		if(iCombos > MPlayerPrefab.GetInt(sKey, 0)) {
			MPlayerPrefab.SetInt(sKey, iCombos);
		}
	}
	
	/// <summary>
	/// Releases only when the wave was not perfect; the perfect path releases in
	/// WavePerfectTextWating.
	/// </summary>
	public void WaveClearTextWaiting()
	{
		if(!bPerfect) {
			ReleaseData();
		}
	}
	
	public void WavePerfectTextWating()
	{
		ReleaseData();
	}
	
	/// <summary>
	/// Raises the reward rate by 0.01 per cleared wave up to 1.3: 1.295 + 0.01 = 1.305 is clamped
	/// to 1.3.
	/// </summary>
	public void WaveClearTextMoveStop()
	{
		// 增加獎勵率
		pFightingRecord.fRewardRate += 0.01f;
		if (pFightingRecord.fRewardRate > 1.3f) {
			pFightingRecord.fRewardRate = 1.3f;
		}
		controllerHUD.SetRewardRate(pFightingRecord.fRewardRate);
		
		if(bPerfect) {
			pWaveClear.FadeInWavePerfect();
		} else {
			pWaveClear.FadeOutWaveClear();
		}
	}
	
	/// <summary>
	/// Marks the wave perfect under Perfect_level_onslaught_wave, raises counters and pays 10% of
	/// the wave's silver, rounded: 340 silver pays 34.
	/// </summary>
	public void WavePerfectTextMoveStop()
	{
		int iLV = pFightingRecord.iScene_Level;
		int iOnslaught = (int)pFightingRecord.iScene_Onslaught;
		
		string sKey = "Perfect_" + iLV + "_" + iOnslaught + "_" + pFightingRecord.iScene_Wave;
		MPlayerPrefab.SetInt(sKey, 1);
		
		MPlayerPrefab.SetInt("Perfect_Count", MPlayerPrefab.GetInt("Perfect_Count", 0) + 1);
		MPlayerPrefab.SetInt("Daily_Perfect_Count" , MPlayerPrefab.GetInt("Daily_Perfect_Count" , 0) + 1);

		int perfectSilver = Mathf.RoundToInt(iSilver * 0.1f);
		m_PC.AddGameMoney(perfectSilver);
		pFightingRecord.iSilver += perfectSilver;
		pFightingRecord.iPerfect ++;
		
		controllerHUD.AddSilver(perfectSilver);
		
		pWaveClear.FadeOutWaveClear();
		
		MPlayerPrefab.SetInt("Daily_Perfect_Count_" + iLV, MPlayerPrefab.GetInt("Daily_Perfect_Count_" + iLV, 0) + 1);
		
		m_PC.m_AchievementCheck.UpdateQuestPerfectClear(MPlayerPrefab.GetInt("Quest_PlayerLV", 1));
		
		_ProcessQuestReward();
		
		m_PC.m_AchievementCheck.CheckPlayerPerfectClearLevelAmount(MPlayerPrefab.GetInt("Perfect_Count" , 0)); 
	}
	
	/// <summary>
	/// Advances the wave, reports waves cleared, updates the HUD and the saved best and continue
	/// progress, then chooses: exit after onslaught 10's last wave, exit or show the teleport door
	/// at each ten-wave boundary, or start the next wave.
	/// </summary>
	public void WaveClearTextHide()
	{
		 pFightingRecord.iScene_Wave ++;
		 
		int iWaveTotal = (pFightingRecord.iScene_Onslaught - pFightingRecord.iScene_StartOnslaught) * 60  + (pFightingRecord.iScene_Wave - pFightingRecord.iScene_StartWave) ;
		m_PC.m_AchievementCheck.CheckPlayerClearWaveAmountOnecePlay(iWaveTotal);
		
		iSilver = 0;
		
		// The HUD shows 60 after the last wave; Start moves wave 61 to the next onslaught on
		// return.
		if(pFightingRecord.iScene_Wave > 60) {			
			controllerHUD.SetWaveNumber(pFightingRecord.iScene_Onslaught, 60, pFightingRecord.bArena || pvp);
		} else {
			controllerHUD.SetWaveNumber(pFightingRecord.iScene_Onslaught, pFightingRecord.iScene_Wave, pFightingRecord.bArena || pvp);
		}

		int iLV = pFightingRecord.iScene_Level;
		int iOns = pFightingRecord.iScene_Onslaught;
		
		string sOnslaughtKey = "Level_"+ iLV +"_Onslaught";
		string sWaveKey = "Level_" + iLV + "_Wave";
		
		int iHistory_Level = MPlayerPrefab.GetInt(sOnslaughtKey);
		int iHistory_Wave = MPlayerPrefab.GetInt(sWaveKey);
		
		// Best progress updates only outside PvP, when onslaught is at least the stored one and
		// wave beats the stored wave; clearing wave 60 below onslaught 10 stores the next
		// onslaught at wave 1.
		if(iOns>=iHistory_Level && pFightingRecord.iScene_Wave>iHistory_Wave && !pvp) {
			if(pFightingRecord.iScene_Wave > 60) {
				if(iOns<10) {
					MPlayerPrefab.SetInt(sOnslaughtKey, iOns+1);
					MPlayerPrefab.SetInt(sWaveKey, 1);
				}
			} else {
				MPlayerPrefab.SetInt(sOnslaughtKey, iOns);
				MPlayerPrefab.SetInt(sWaveKey, pFightingRecord.iScene_Wave);
			}
			K1DBRequest.IsPvpDataDirty = true;
		}
		
		// Normal runs move the continue point; finishing onslaught 10 sets Continue_Wave to 51,
		// the start of its last block.
		if(!pFightingRecord.bArena && !pvp) {
			if(pFightingRecord.iScene_Wave > 60) {
				if(iOns < 10) {
					MPlayerPrefab.SetInt("Continue_Onslaught", iOns + 1);
					MPlayerPrefab.SetInt("Continue_Wave", 1);
				} else {
					MPlayerPrefab.SetInt("Continue_Wave", 51);	
				}
			} else {
				MPlayerPrefab.SetInt("Continue_Wave", pFightingRecord.iScene_Wave);
			}
		}
		
		//Building Complete
		if (pFightingRecord.iScene_Wave > 60) {
			m_PC.m_AchievementCheck.CheckPlayerLevelClear(iOns);
		}
		
		MPlayerPrefab.Save();
		
		if (pFightingRecord.iScene_Onslaught == 10 && pFightingRecord.iScene_Wave > 60) {
			ExitGame();
		}
		else if (pFightingRecord.iScene_Wave % 10 == 1) {
			// Waves 11, 21 and so on up to 61 begin a new block, as in 21 % 10 == 1; arenas and
			// runs without a start scene exit there.
			pWaveClear.WaveAnimeCompleted();
			
			if (pFightingRecord.bArena || StartSceneName == string.Empty) {
				ExitGame();
			} else {
				//Show last wave.
				controllerHUD.SetWaveNumber(pFightingRecord.iScene_Onslaught, pFightingRecord.iScene_Wave-1, pFightingRecord.bArena || pvp);
			
				//Teleport
				_VisibleTeleportDoor();
			}
		}
		else {
			pWaveClear.WaveAnimeCompleted();
			StartTheWave();
		}
	}
	
	public void WaveDemonsLvUpHide() {
		pWaveClear.WaveAnimeCompleted();
		StartTheWave();
	}
	
	/// <summary>
	/// Mode 1 puts the player on the knight model, any other mode on the human model; the matching
	/// controller is reset, the camera follows it and NPCs retarget. In multiplayer onPlayerCreated
	/// gets the model root. Always returns 1.
	/// </summary>
	int SwitchMainPC() {
		GameObject objCam = GameObject.FindGameObjectWithTag("MainCamera");
		SmoothFollow cam = objCam.GetComponent<SmoothFollow>();
		
		if(pFightingRecord.iPC_Mode == 1) {
			m_PC.SwitchKnightMode(false);
			
			knightContorller = m_PC.KnightModel.GetComponent<SuperCharController>();
			m_PC.KnightModel.layer = LayerMask.NameToLayer("Model");
			knightContorller.resetInit();
			
			if (cam) {
				cam.target = m_PC.KnightModel.transform;
			}
			
			SuperCharAnimationOnlyHorse horseAnimation = m_PC.KnightModel.GetComponent<SuperCharAnimationOnlyHorse>();
			horseAnimation.SetHorseSkill(m_PC.GetKnightSkill());
		} else {
			m_PC.SwitchSingleMode(false);
			
			charContorller = m_PC.PCModel.GetComponent<SuperCharController>();
			m_PC.PCModel.layer = LayerMask.NameToLayer("Model");
			charContorller.resetInit();
			
			if (cam) {
				cam.target = m_PC.PCModel.transform;
			}
		}
		
		ChangeAll();
		
		if(controllerHUD) {
			controllerHUD.PlayerSwitchMode();
		}

		if (multiplayer && onPlayerCreated != null)
			onPlayerCreated(m_PC.PCModel.transform.root.gameObject, pFightingRecord.iPC_Mode);

		return 1;
	}
	
	public CMainPlayer GetPlayer() {
		return m_PC;
	}
	
	public CNPCPlayer GetFriend()
	{
		return m_FriendPC;
	}
	
	public CNPCPlayer GetPVPEnmey()
	{
		return m_PVPEnemy;
	}
	
	/// <summary>
	/// Null for modes other than 1 and 2.
	/// </summary>
	public GameObject GetMainPC() {
		if (pFightingRecord.iPC_Mode == 1) {
			return m_PC.KnightModel;
		}
		else if (pFightingRecord.iPC_Mode == 2) {
			return m_PC.PCModel;
		}
		
		return null;
	}
	
	public GameObject GetFriendGameObject() {
		if (m_FriendPC == null) {
			return null;
		}
		
		if (m_FriendPC.IsKnightMode) {
			return m_FriendPC.KnightModel;
		}
		else  {
			return m_FriendPC.PCModel;
		}
	}

	
	SuperCharController GetMainPCController() {
		GameObject objController = this.GetMainPC ();
		if (objController) {
			return objController.GetComponent<SuperCharController>();
		}
		else {
			return null;
		}
	}

	Joystick GetMainPCJoystick() {
		SuperCharController control = this.GetMainPCController ();
		if (control) {
			return control.joystickLeft;
		}
		else {
			return null;
		}
	}
	
	/// <summary>
	/// Moving means the left joystick reports a finger down.
	/// </summary>
	bool IsMoving() {
		SuperCharController control = this.GetMainPCController ();
		if (control && control.joystickLeft && control.joystickLeft.IsFingerDown()) {
			return true;
		}
		else {
			return false;
		}
	}
	
	/// <summary>
	/// Replaces the text 32 in UI content 30013 with lv.
	/// </summary>
	public static void ShowLvLimitMsg(int lv) {
		CUISystemMsg.Popup(CommonData.UIContent(30013).Replace("32", lv.ToString()));
	}
	
	/// <summary>
	/// Toggles auto fight. Turning on needs level 10, else a message shows unless showTip is false.
	/// Turning off resets speed: if timeScale equals fightingTimeScale both become 1, otherwise
	/// only fightingTimeScale is set and a running slow motion restores it when done. Outside
	/// multiplayer the mode is saved per PvP or PvE.
	/// </summary>
	public void DoAutoFighting(bool showTip = true) {
		if(autoFightingMode == 0) {
			if(m_PC.LV >= 10) {
				autoFightingMode = 1;
				autoFighting = true;
				StartCoroutine("AutoFighting");
			} else if (showTip) {
				ShowLvLimitMsg(10);
			}
		} else {
			autoFightingMode = 0;
			if (Time.timeScale == fightingTimeScale)
				Time.timeScale = fightingTimeScale = 1;
			else
				fightingTimeScale = 1;
			autoFighting = false;
		}

		if (multiplayer)
			return;

		if (pvp)
			MPlayerPrefab.SetInt("autoFightingModePVP", autoFightingMode);
		else
			MPlayerPrefab.SetInt("autoFightingModePVE", autoFightingMode);
	}
	
	/// <summary>
	/// Flips iPC_Mode between 1 and 2 after clearing any soul effect; entering mode 2 shows prompt
	/// 1001 with pause.
	/// </summary>
	public void DoSwitch()
	{
		if (m_PC.HP <= 0)
			return;

		ReleaseSoul();

		if(pFightingRecord.iPC_Mode == 2) {
			pFightingRecord.iPC_Mode = 1;
		} else {
			pFightingRecord.iPC_Mode = 2;
			if (CUIPrompt.Popup(1001, ClosedPormptPage)) {
				controllerPause.PauseGame(true);
			}
		}
		
		doSwitch = false;

		SwitchMainPC();
	}
	
	public void DoAttack() 
	{
		if (m_PC.HP <= 0)
			return;
		
		SuperCharController control = this.GetMainPCController();
		if (control) {
			control.DoFire();
			if (MProfile.IsActive)
				HitAll();
		}
	}
	
	/// <summary>
	/// Mode 1 needs the super skill cost, mode 2 a full gauge. In mode 2 outside multiplayer a
	/// female suit first plays a pose, star effect and sound and pauses next frame while the camera
	/// flash plays; the skill fires once isFlashPlay is false, charging the cost and arming the 6 s
	/// prompt.
	/// </summary>
	public void DoSkill() 
	{
		if (m_PC.HP <= 0)
			return;

		if(pFightingRecord.iPC_Mode == 1) {
			if(m_PC.AngerGauge < m_PC.AngerGaugeSuperSkillCost)
				return;
		}
		else if (pFightingRecord.iPC_Mode == 2) {
			if(m_PC.AngerGauge < m_PC.AngerGaugeMax)
				return;
		}

		if (m_PC.IsFemaleSuit () && pFightingRecord.iPC_Mode == 2 && !multiplayer) {
			GetMainPC ().SendMessage ("DidPose");
			GameObject effect = Instantiate (Resources.Load ("SFX/sfx_skill_star")) as GameObject;
			effect.transform.position = GetMainPC ().transform.position;
			GetMainPC ().GetComponent<SuperCharAnimation> ().PlayMySound ("K3_supercombo");
			Destroy (effect, 1.5f);
			
			CDaemon.CallAfterOneFrame(() => {
				if (!controllerPause.IsPauseGame) {
					controllerPause.PauseGame(true, false);
				}
			});
			SmoothFollow.instance.isFlashPlay = true;
		}
		
		CDaemon.UntilCall(() => {
			return !SmoothFollow.instance.isFlashPlay;
		}, () => {
			if (controllerPause.IsPauseGame) {
				controllerPause.PauseGame(false);
			}
			
			SuperCharController control = this.GetMainPCController();
			if (control && control.DoSkill()) {
				if (m_PC.IsKnightMode) {
					m_PC.AddAngreeGauge(-m_PC.AngerGaugeSuperSkillCost);
				}
				else {
					m_PC.AddAngreeGauge(-m_PC.AngerGaugeMax);
				}
				
				fPromptTimer = 6.0f;
			}
		});
	}
	
	/// <summary>
	/// Blocks at 0 HP, during cooldown and during skill or dodge animations on the human model; it
	/// returns true after those checks whether or not the controller dodged, and only a real dodge
	/// resets the cooldown.
	/// </summary>
	public bool DoDodge() 
	{
		if (m_PC.HP <= 0 || m_PC.DodgeCDCounter < m_PC.DodgeCDMax)
			return false;

		SuperCharAnimation pAnim = m_PC.PCModel.GetComponent<SuperCharAnimation>();
		if (pAnim) {
			if (pAnim.IsSkillAnimationPlaying() ||  pAnim.IsDodgeAnimationPlaying()) {
				return false;
			}
		}

		SuperCharController control = this.GetMainPCController();
		if (control && control.DoDodge()) {
			m_PC.DodgeCDCounter = 0.0f;
		}
		return true;
	}
	
	/// <summary>
	/// Rush super in the given direction, charged only when a controller exists.
	/// </summary>
	public void DoSuper(Vector3 dir) 
	{
		if (m_PC.HP <= 0 || m_PC.AngerGauge < m_PC.AngerGaugeSuperSkillCost)
			return;

		SuperCharController control = this.GetMainPCController();
		if (control) {
			control.DoRushSuper(dir);
			m_PC.AddAngreeGauge(-m_PC.AngerGaugeSuperSkillCost);
		}
	}
	
	/// <summary>
	/// Uses the equipped health item unless HP is 0 or already full, then signals the effect.
	/// </summary>
	public void DoUseHealthItem() 
	{
		if (m_PC.HP <= 0 || m_PC.HP == m_PC.MaxHP)
			return;

		if(m_PC != null)	{
			m_PC.UseItem(m_PC.GetEquipHealthItem());
		}
		
		SuperCharController control = this.GetMainPCController();
		if (control) {
			control.SendMessage("OnSFXHealth" , SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void DoUseSkillItem() 
	{
		if (m_PC.HP <= 0 || m_PC.AngerGauge == m_PC.AngerGaugeMax) 
			return;

		if(m_PC != null)	{
			m_PC.UseItem(m_PC.GetEquipAngryGaugeItem());
		}
		
		SuperCharController control = this.GetMainPCController();
		if (control) {
			control.SendMessage("OnSFXSkill" , SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void DoUseKnightItem() 
	{
		if (m_PC.HP <= 0 || m_PC.KnightGauge == m_PC.KnightGaugeMax) 
			return;

		if(m_PC != null)	{
			m_PC.UseItem(m_PC.GetEquipKnightGaugeItem());
		}
		
		SuperCharController control = this.GetMainPCController();
		if (control) {
			control.SendMessage("OnSFXKnight" , SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Stopping before starting keeps only one weapon change waiting at a time.
	/// </summary>
	public void DoChangeWeapon()
	{
		if (m_PC.HP <= 0)
			return;

		if(m_PC != null) {
			StopCoroutine("_DoChangeWeapon");
			StartCoroutine("_DoChangeWeapon");
		}
	}
	
	/// <summary>
	/// Waits for the current animation of the active model type to finish, then changes weapon and
	/// notifies multiplayer listeners.
	/// </summary>
	IEnumerator _DoChangeWeapon() {
		SuperCharAnimationOnlyHuman jAnim = m_PC.PCModel.GetComponent<SuperCharAnimationOnlyHuman>();
		SuperCharAnimation pAnim = m_PC.PCModel.GetComponent<SuperCharAnimation>();
		while(pFightingRecord.iPC_Mode == 1 ? jAnim.IsAnimationPlaying() : pAnim.IsAnimationPlaying()) {
			yield return null;
		}
		
		m_PC.ChangeWeapon();

		if (multiplayer && onChangeWeapon != null)
			onChangeWeapon(m_PC.PCModel);
	}
	
	public void DoChangeRemoteWeapon()
	{
		if (m_PVPEnemy != null) {
			m_PVPEnemy.ChangeWeapon();
		}
	}
	
	public void DoSwitchWeaponIcon() {
		controllerHUD.gameObject.SendMessage("_LoadSkillIcon", SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Marks player and PvP data for upload, plays the level effect, shows one-time prompts at
	/// levels 2, 3, 25, 30, 35 and 40, and in single mode updates the attack chain length.
	/// </summary>
	void DoLvUp() {
		K1DBRequest.IsPlayerDataDirty = K1DBRequest.IsPvpDataDirty = true;
		SuperCharController control = this.GetMainPCController();
		if (control) {
			control.SendMessage("OnSFXLevelUp" , SendMessageOptions.DontRequireReceiver);
		}
		if (m_PC.LV == 2 && CUIPrompt.Popup(26, ClosedPormptPage)) {
			controllerPause.PauseGame(true);
		}
		if (m_PC.LV == 3) {
			
			if (CUIPrompt.Popup(13, ClosedPormptPage)) {
				controllerPause.PauseGame(true);
			}
		} else if (m_PC.LV == 25) {
			if (CUIPrompt.Popup(14, ClosedPormptPage)) {
				controllerPause.PauseGame(true);
			}
		} else if (m_PC.LV == 30) {
			if (CUIPrompt.Popup(4201, ClosedPormptPage)) {
				controllerPause.PauseGame(true);
			}
		} else if (m_PC.LV == 35) {
			if (CUIPrompt.Popup(23, ClosedPormptPage)) {
				controllerPause.PauseGame(true);
			}
		} else if (m_PC.LV == 40) {
			if (CUIPrompt.Popup(4202, ClosedPormptPage)) {
				controllerPause.PauseGame(true);
			}
		}
		
		if (m_PC.IsSingleMode) {
			GameObject mainPC = GetMainPC();	
			SuperCharAnimation pAnim = mainPC.GetComponent<SuperCharAnimation>();
			if (pAnim) {
				pAnim.UpdateAtkSeqMax(m_PC.LV);
			}
		}
	}
	
	/// <summary>
	/// A touch is read in GUI coordinates with y from the top. A tap on the scene ends any line in
	/// progress; otherwise begin, move and end run in that order.
	/// </summary>
	void CheckLineDrawing(){
		float tmp_clickPos_x = 0;
		float tmp_clickPos_y = 0;
		if (Input.touchCount == 1)
		{
			Touch touch = Input.GetTouch(0);
			tmp_clickPos_x = touch.position.x;
			tmp_clickPos_y=Screen.height - touch.position.y;
		}
		
		if ( controllerHUD && controllerHUD.clickOnScene )
		{
			if (linePoints.Count > 0)
			{
				CheckLineDrawingEnd();
			} 
			return;
		}
		
		CheckLineDrawingStart();
		CheckLineDrawingMoving();
		CheckLineDrawingEnd();
	}
	
	/// <summary>
	/// A new touch clears old points and starts a line.
	/// </summary>
	void CheckLineDrawingStart(){
	bool tmp_isTouchBegan = false;
	if (Input.touchCount == 1)
	{
	tmp_isTouchBegan = Input.GetTouch(0).phase == TouchPhase.Began;
	}
	if(tmp_isTouchBegan) {
	lineDrawing=true;
	linePoints.Clear();
	}
	}
	
	/// <summary>
	/// Records each moved position with y flipped to GUI space.
	/// </summary>
	void CheckLineDrawingMoving(){
	if(lineDrawing){
	
	bool tmp_isTouchBegan = false;
	if (Input.touchCount == 1)
	{
	tmp_isTouchBegan = Input.GetTouch(0).phase == TouchPhase.Moved;
	}
	if(tmp_isTouchBegan) {
	Vector2 p;
	if (Input.touchCount == 1)
	{
	p = Input.GetTouch(0).position;
	p = new Vector2(p.x, Screen.height-p.y);
	
	linePoints.Add(p);
	}
	}
	}
	}
	
	/// <summary>
	/// On touch end in mode 1, a line of at least two points and 1 pixel length whose ends both hit
	/// colliders within 100 units fires DoSuper along the ground direction; otherwise it fires with
	/// the last touch delta. Points are cleared afterwards.
	/// </summary>
	void CheckLineDrawingEnd(){
		bool isPhaseEnded = false;

		if (Input.touchCount == 1)
		{
			isPhaseEnded = Input.GetTouch(0).phase == TouchPhase.Ended;
		}

		if (isPhaseEnded)
		{
			bool casted = false;
			
			lineDrawing = false;
			
			if(linePoints.Count >= 2) {
				Vector2 start = (Vector2)linePoints[0];
				Vector2 end = (Vector2)(linePoints[linePoints.Count - 1]);
				
				// Flips back to screen space for the rays.
				start.y = Screen.height - start.y;
				end.y = Screen.height - end.y;
				
				if((end-start).magnitude >=1.0f) {
					Ray rayStart = Camera.main.ScreenPointToRay(start);
					RaycastHit hitStart;
					
					Ray rayEnd = Camera.main.ScreenPointToRay(end);
					RaycastHit hitEnd;
					
					if (Physics.Raycast(rayStart, out hitStart, 100.0f) && Physics.Raycast(rayEnd, out hitEnd, 100.0f)) {
					
						Vector3 dir = hitEnd.point - hitStart.point;

						if(pFightingRecord.iPC_Mode == 1) {
							dir.Normalize();
							
							DoSuper(dir);
							
							casted = true;
						}
					}
				}
			}
			
			if(!casted && pFightingRecord.iPC_Mode == 1) {
				Vector3 dir = Vector3.zero;
				
				if (Input.touchCount == 1)
				{
					// The Vector2 delta becomes a Vector3 with z 0.
					dir = Input.GetTouch(0).deltaPosition;
				}

				DoSuper(dir);
			}

			linePoints.Clear();
		}
	}
	
	/// <summary>
	/// With the loading texture on it draws only that and calls _ExitGame once. Otherwise, in mode
	/// 1, it handles a pending switch and the line, then runs the nameplate handlers.
	/// </summary>
	void OnGUI() 
	{
		if (DrawLoadingTex) {
			GUIDrawLoadinTexture();
			
			if(!WaitForExist) {
				_ExitGame();
				WaitForExist = true;
			}
			return;
		}
		
		GUI.matrix  = CUICommon.GUIMatrix;
		
		if(pFightingRecord.iPC_Mode == 1) {
			if(doSwitch) {
				DoSwitch();
			}
			
			
			if(lineDrawing) {
				DrawPointsCurve(linePoints, color, width);
			}
		}
		
		if (this.OnGuiHandler != null)
			this.OnGuiHandler();
	}
	
	/// <summary>
	/// Stamps a width-sized square at each point without filling the gaps between them.
	/// </summary>
	void DrawPoints(ArrayList points, Color color, float width) {
		Matrix4x4 svdMatrix = GUI.matrix;
		if (!lineTex) {
			lineTex = new Texture2D(1, 1);
			lineTex.SetPixel(0, 0, Color.white);
			lineTex.Apply();
		}
		
		Color svdColor = GUI.color;
		GUI.color = color;
		
		
		Vector2 ptOldPoint = new Vector2(0,0);
		bool bPaint = true;
		foreach(Vector2 point in points) {		
			if(bPaint) {
				ptOldPoint = point;
				GUI.DrawTexture(new Rect(point.x, point.y, width, width), lineTex);
				bPaint = false;
				continue;
			}
			
			Vector2 ptDiff = (point-ptOldPoint);
			float fStep = width * 0.1f;
			
			ptOldPoint = point;
			
			GUI.DrawTexture(new Rect(point.x, point.y, width, width), lineTex);
		}
		
		GUI.matrix = svdMatrix;
		GUI.color = svdColor;
	}
	
	/// <summary>
	/// Draws a smooth line by stamping squares along Catmull-Rom segments between the middle two
	/// points of a sliding four-point window. Spacing is width * 0.1, so width 10 on a 25-pixel
	/// segment gives 25 stamps.
	/// </summary>
	void DrawPointsCurve(ArrayList points, Color color, float width) {
		Matrix4x4 svdMatrix = GUI.matrix;
		
		// Points are raw screen pixels, so the scaled GUI matrix is swapped for identity and
		// restored at the end.
		GUI.matrix  = Matrix4x4.identity;
		
		if (!lineTex) {
			lineTex = new Texture2D(1, 1);
			lineTex.SetPixel(0, 0, Color.white);
			lineTex.Apply();
		}
		
		Color svdColor = GUI.color;
		GUI.color = color;
		
		Vector2 tmp = new Vector2(0,0);
		
		bool t = true;
		bool c = true;
		
		Vector2 p0 = Vector2.zero, p1 = Vector2.zero, p2 = Vector2.zero, p3 = Vector2.zero;
		
		foreach(Vector2 point in points) {		
			if(t) {
				p0 = point; p1 = point; p2 = point; p3 = point;
				
				GUI.DrawTexture(new Rect(point.x, point.y, width, width), lineTex);
				t = false;
				continue;
			}
			
			if(c) {
				p3 = point;
				c = false;
			}
			
			p0 = p1; p1 = p2; p2 = p3; p3 = point;
			
			Vector2 ptDiff = (p2-p1);
			Vector2 ptLast = ptDiff;
			
			float fStep = width * 0.1f;
			
			int iLen =  (int) ((ptDiff).magnitude / fStep);
			for(int i=0; i!=iLen; ++i) {
				float fT = (i) / (float)iLen;
				
				tmp = (Vector2)Catmull_Rom(p0, p1, p2, p3, fT);
				GUI.DrawTexture(new Rect(tmp.x, tmp.y, width, width), lineTex);
			}
		}
		
		GUI.matrix = svdMatrix;
		GUI.color = svdColor;
	}
	
	/// <summary>
	/// Builds LineRenderer vertices: LineVertexCount per segment between neighbours, (n - 1) *
	/// count in total, so 5 points at 8 gives 32. Neighbour indices wrap past the ends, and each
	/// point is raycast to the ground or else kept at screen x, y with LineDepth as z.
	/// </summary>
	void DrawLineCurve(ArrayList points, Color color, float width) {
		if (pLineRenderer == null) {
			//set LineRenderer
			pLineRenderer = this.gameObject.AddComponent<LineRenderer>();
			if (LineMaterial != null)
				pLineRenderer.material = LineMaterial;
			pLineRenderer.SetWidth(LineStartWidth, LineEndWidth);
		}
		
		pLineRenderer.SetVertexCount((points.Count - 1) * LineVertexCount);
		LinePoints = new Vector3[(points.Count - 1) * LineVertexCount];
		float vc = 1f / LineVertexCount;
		for (int i = 0; i != points.Count - 1; ++i) {
			Vector2 p0;
			if (i - 1 < 0) {
				p0 = (Vector2)points[points.Count - 1];
			} else {
				p0 = (Vector2)points[i - 1];
			}
			p0.y = Screen.height - p0.y;
			Vector3 p0_3 = new Vector3(p0.x, p0.y, LineDepth);
			
			Vector2 p1 = (Vector2)points[i];
			p1.y = Screen.height - p1.y;
			Vector3 p1_3 = new Vector3(p1.x, p1.y, LineDepth);
			
			Vector3 p2_3;
			Vector2 p2;
			if (i + 1 >= points.Count) {
				int ii = (i + 1) - points.Count;
				if (ii >= points.Count - 1)
					ii = points.Count - 1;	
				p2 = (Vector2)points[ii];
			} else {
				p2 = (Vector2)points[i + 1];
			}
			p2.y = Screen.height - p2.y;
			p2_3 = new Vector3(p2.x, p2.y, LineDepth);
			
			Vector3 p3_3;
			Vector2 p3;
			if (i + 2 >= points.Count) {
				int ii = (i + 2) - points.Count;
				if (ii >= points.Count - 1)
					ii = points.Count - 1;	
				p3 = (Vector2)points[ii];
			} else {
				p3 = (Vector2)points[i + 2];
			}
			p3.y = Screen.height - p3.y;
			p3_3 = new Vector3(p3.x, p3.y, LineDepth);
			
			Ray ray0 = Camera.main.ScreenPointToRay(p0);
			RaycastHit hit0;
			if (Physics.Raycast(ray0, out hit0, 100.0f)) {
				p0_3 = hit0.point;
			}
			Ray ray1 = Camera.main.ScreenPointToRay(p1);
			RaycastHit hit1;
			if (Physics.Raycast(ray1, out hit1, 100.0f)) {
				p1_3 = hit1.point;
			}
			Ray ray2 = Camera.main.ScreenPointToRay(p2);
			RaycastHit hit2;
			if (Physics.Raycast(ray2, out hit2, 100.0f)) {
				p2_3 = hit2.point;
			}
			Ray ray3 = Camera.main.ScreenPointToRay(p3);
			RaycastHit hit3;
			if (Physics.Raycast(ray3, out hit3, 100.0f)) {
				p3_3 = hit3.point;
			}
			
			int j = 0;
			for (int k = 0; k != LineVertexCount; ++k) {
				j = i * LineVertexCount + k;
				LinePoints[j] = Catmull_Rom(p0_3, p1_3, p2_3, p3_3, k * vc);
				pLineRenderer.SetPosition(j, LinePoints[j]);
			}
		}
	}
	
	#region Catmull_Rom
	/// <summary>
	/// Uniform Catmull-Rom: t 0 gives p1 and t 1 gives p2, with p0 and p3 shaping the tangents. At
	/// t 0, b1 is 2 and the halving yields p1.
	/// </summary>
	Vector3 Catmull_Rom( Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
	{
		Vector3 pN;
		pN = new Vector3();
		
		float t2 = t * t;
		float t3 = t2 * t;
		
		float b0 = -t3 + 2 * t2 - t;
		float b1 =  3 * t3 - 5 * t2 + 2;
		float b2 = -3 * t3 + 4 * t2 + t;
		float b3 =  t3 - t2;
		
		pN = (p0*b0 + p1*b1 + p2*b2 + p3*b3) * 0.5f;
		
		return pN;
	}
	#endregion
	
	/// <summary>
	/// Pays each queued quest reward in order and removes it; gold rewards are skipped. After each
	/// one, a completion count of 3, 4 or 5 also pays pack reward 101, 102 or 103 for the quest
	/// level. Level-up effects run once at the end.
	/// </summary>
	void _ProcessQuestReward() {
		bool lv_up_effect = false;
		
		while(m_PC.m_AchievementCheck.m_NewQuestRewardList.Count != 0) {
			QuestRewardTableEntry qEntry = m_PC.m_AchievementCheck.m_NewQuestRewardList[0];
			switch(qEntry.m_RewardType) {
				case QuestRewardTableEntry.RewardType.Silver:
					m_PC.AddGameMoney(qEntry.m_iRewardValue);
				break;
				
				case QuestRewardTableEntry.RewardType.Gold:
				break;
				
				case QuestRewardTableEntry.RewardType.Exp:
					if(m_PC.AddExp(qEntry.m_iRewardValue)) {
						lv_up_effect = true;
					}
				break;
				
				case QuestRewardTableEntry.RewardType.Item:
					if(m_PC.AddItemAndCheckAchievement(qEntry.m_iItemID, qEntry.m_iRewardValue)) {
						controllerHUD.ChangeItemCount(qEntry.m_iItemID);
					}
				break;
			}
			
			// Example: 5 completed quests with 3 still in the new list gives 5 - 3 + 1 = 3.
			int iNew = m_PC.m_AchievementCheck.CompletedQuestSize - m_PC.NewCompletedQuestList.Count + 1;
			
			CMiscEntry miscEntry_1 = CommonData.m_pMiscTable.m_mapEntry[10013];
			CMiscEntry miscEntry_5 = CommonData.m_pMiscTable.m_mapEntry[10014];
			QuestRewardTableEntry packQuestRewardEntry = null;
			int iLV = MPlayerPrefab.GetInt("Quest_PlayerLV", 1);
			
			if(iNew == 3) {
				packQuestRewardEntry = CommonData.m_pQuestRewardTable.FindEntryByLV(iLV, 101);
			} else if(iNew == 4) {
				packQuestRewardEntry = CommonData.m_pQuestRewardTable.FindEntryByLV(iLV, 102);
			} else if(iNew == 5) {
				packQuestRewardEntry = CommonData.m_pQuestRewardTable.FindEntryByLV(iLV, 103);
			}
			
			if(packQuestRewardEntry != null) {
				switch(packQuestRewardEntry.m_RewardType) {
					case QuestRewardTableEntry.RewardType.Silver:
						m_PC.AddGameMoney(packQuestRewardEntry.m_iRewardValue);
					break;
					
					case QuestRewardTableEntry.RewardType.Gold:
					break;
					
					case QuestRewardTableEntry.RewardType.Exp:
						if(m_PC.AddExp(packQuestRewardEntry.m_iRewardValue)) {
							lv_up_effect = true;
						}
					break;
					
					case QuestRewardTableEntry.RewardType.Item:
						if(m_PC.AddItemAndCheckAchievement(packQuestRewardEntry.m_iItemID, packQuestRewardEntry.m_iRewardValue)) {
							controllerHUD.ChangeItemCount(packQuestRewardEntry.m_iItemID);
						}
					break;
				}
			}
			m_PC.m_AchievementCheck.m_NewQuestRewardList.RemoveAt(0);
		}

		
		if(lv_up_effect) {
			DoLvUp();
		}
	}
	
	/// <summary>
	/// Scene_0101 to Scene_0106 map in pairs to music b, c and d; Scene_0100 and any other name use
	/// SceneMusic_01a.
	/// </summary>
	void _PlaySceneMusic() {
		string sMusicName = "SceneMusic_01a";
		switch(m_sSceneName) {
			case "Scene_0100" :
				sMusicName = "SceneMusic_01a";
				break;
			case "Scene_0101" :
				sMusicName = "SceneMusic_01b";
				break;
			case "Scene_0102" :
				sMusicName = "SceneMusic_01b";
				break;
			case "Scene_0103" :
				sMusicName = "SceneMusic_01c";
				break;
			case "Scene_0104" :
				sMusicName = "SceneMusic_01c";
				break;
			case "Scene_0105" :
				sMusicName = "SceneMusic_01d";
				break;
			case "Scene_0106" :
				sMusicName = "SceneMusic_01d";
				break;
		}
		PlaySound.PlayMusic(sMusicName);
	}
	
	SmoothFollow _GetCameraController() {
		GameObject cam = GameObject.FindGameObjectWithTag("MainCamera");
		if (cam != null)
			return cam.GetComponent<SmoothFollow>();
		else
			return null;
	}
	
	/// <summary>
	/// Pauses input and stops movement on every corpse NPC through whichever walk component it has.
	/// </summary>
	public void CutScenePause(bool pause) {
		controllerPause.PauseInput(pause);
		
		GameObject[] deadPersons = GameObject.FindGameObjectsWithTag("corpse");
		foreach (GameObject objPerson in deadPersons) {
			if (objPerson.GetComponent<NPCWalkAround>() != null) {
				objPerson.GetComponent<NPCWalkAround>().SetPauseMove(pause);
			}
			else if (objPerson.GetComponent<WalkAround>() != null) {
				objPerson.GetComponent<WalkAround>().pauseMove = pause;
			}
		}
	}

	/// <summary>
	/// Overwritten with the camera's real value in Start; slow motion narrows it to 85% and
	/// restores it.
	/// </summary>
	float orgFieldOfView = 11;

	/// <summary>
	/// Builds an NPC from PvP data index, sets its fight state, AI 101 and scale, and registers a
	/// level and name label drawn above it each GUI pass. Returns the human model, or null when the
	/// data does not load.
	/// </summary>
	GameObject CreatePvpEnemy(int index)
	{
		Debug.Log("Create a PvP enemy");

		CNPCPlayer pvpEnemy = new GameObject("NPCPlayer").AddComponent<CNPCPlayer>().LoadPvpData(index);
		
		if (pvpEnemy != null) {
			pvpEnemy.SetEnterFightState();
			pvpEnemy.SwitchSingleMode(false);
			pvpEnemy.InitAI(101);
			
			float scale = pvpEnemy.PCModel.GetComponent<CCharacterAttr>().MonsterSizeScale;
			pvpEnemy.PCModel.transform.localScale *= scale;
			
			string nameplate = string.Format("LV.{0} {1}", pvpEnemy.m_Attr [(int)eAttr.ATTR_LV], pvpEnemy.m_sName);
			StartCoroutine(GuiHandlerRegister(pvpEnemy, () => {
				if (pvpEnemy != null) {
					Vector2 pos = CUICommon.WorldToGUIPoint(pvpEnemy.APPosition + Vector3.back * .5f * scale, Camera.main);
					Rect area = new Rect (pos.x - 128, pos.y - 16, 256, 32);
					CUICommon.DrawLabelWithDynamicFont(area, nameplate, "Arial", 20, TextAnchor.UpperCenter, Color.white);
				}
			}));

			return pvpEnemy.PCModel;
		}
		
		return null;
	}
	
	/// <summary>
	/// Replaces any current remote opponent with one parsed from JSON, in knight mode when pcMode
	/// is 1 and human mode otherwise, with a name label while its model is active; returns that
	/// model or null.
	/// </summary>
	public GameObject CreateRemotePC(string charAttrJson, int pcMode) {
		Debug.Log("Create a remote pc.");
		
		if (m_PVPEnemy)
			Destroy(m_PVPEnemy.gameObject);

		CNPCPlayer pvpEnemy = new GameObject("PVPPlayer").AddComponent<CNPCPlayer>().ParseDataFromJson(charAttrJson);
		this.m_PVPEnemy = pvpEnemy;

		if (pvpEnemy != null) {

			pvpEnemy.SetEnterFightState();
			
			if(pcMode == 1) {
				pvpEnemy.SwitchKnightMode(false);
			} else {
				pvpEnemy.SwitchSingleMode(false);
			}
			
			GameObject model = pcMode == 1 ? pvpEnemy.KnightModel : pvpEnemy.PCModel;
			
			string nameplate = string.Format("LV.{0} {1}", pvpEnemy.m_Attr [(int)eAttr.ATTR_LV], pvpEnemy.m_sName);
			
			StartCoroutine(GuiHandlerRegister(pvpEnemy, () => {
				if (pvpEnemy && model && model.activeInHierarchy) {
					Vector2 pos = CUICommon.WorldToGUIPoint(pvpEnemy.APPosition + Vector3.back * .5f * pvpEnemy.PCModel.transform.localScale.y, Camera.main);
					Rect area = new Rect (pos.x - 128, pos.y - 16, 256, 32);
					CUICommon.DrawLabelWithDynamicFont(area, nameplate, "Arial", 20, TextAnchor.UpperCenter, Color.white);
				}
			}));
			return model;
		}
		
		return null;
	}
	
	/// <summary>
	/// Adds the handler, keeps it while obj is non-null by checking each frame, then removes it.
	/// </summary>
	private IEnumerator GuiHandlerRegister(object obj, Action handler) {
		OnGuiHandler += handler;

		while (obj != null)
			yield return null;

		OnGuiHandler -= handler;
	}
	
	
	/// <summary>
	/// Waits until the enemy is gone or at 0 HP, then adds min(200, m_Attr[0]) * round * 5 friend
	/// points (targetLv 40 in round 3 gives 600), stops spawning, records the kill and turns the
	/// enemy to the player. A short invincible pause and 2 s of slow motion follow, then every
	/// monster is hit each frame until none remain.
	/// </summary>
	private IEnumerator PvpRoutine(GameObject boss) {
		while (boss != null && boss.GetComponent<CCharacterAttr>().HP > 0)
			yield return null;

		if (boss != null) {
			int targetLv = Math.Min(200, boss.GetComponent<CCharacterAttr>().m_Attr[0]);
			pvpFpReward += targetLv * pvpSerial * 5;
		}

		stopCreatingMonster = true;

		MPlayerPrefab.SetInt("Record_PvP_Kill", MPlayerPrefab.GetInt( "Record_PvP_Kill",  0) + 1);
		MPlayerPrefab.Save();

		isPvpKillCountChanged = true;
		
		if (m_PC != null && boss != null) {
			var direction = m_PC.Position - boss.transform.position;
			direction.y = 0;
			boss.transform.forward = direction;
		}

		// The player is made invincible every frame for 0.2 real seconds.
		for (float start = Time.realtimeSinceStartup; Time.realtimeSinceStartup - start < .2f; ) {
			yield return null;
			GetPlayer().SetInvincible(1.0f);
		}

		Camera.main.fieldOfView = orgFieldOfView * .85f;

		for (float start = Time.realtimeSinceStartup; Time.realtimeSinceStartup - start < 2f;) {
			yield return null;
			Time.timeScale = .2f;
		}

		Time.timeScale = fightingTimeScale;

		Camera.main.fieldOfView = orgFieldOfView;

		// Hit all monsters until all are died
		while (GameObject.FindGameObjectsWithTag("corpse").Length > 0) {
			GetPlayer().SetInvincible(1.0f);
			HitAll();
			yield return null;
		}
	}

	/// <summary>
	/// Narrows the view and holds timeScale at 0.2 for duration real seconds, reapplying it each
	/// frame, then restores fightingTimeScale and the view and runs callback.
	/// </summary>
	private IEnumerator SlowMotion(float duration = 2, System.Action callback = null) {
		Camera.main.fieldOfView = orgFieldOfView * .85f;
		for (float start = Time.realtimeSinceStartup; Time.realtimeSinceStartup - start < duration;) {
			yield return null;
			Time.timeScale = .2f;
		}
		Time.timeScale = fightingTimeScale;
		Camera.main.fieldOfView = orgFieldOfView;
		
		if (callback != null)
			callback();
	}
	
	/// <summary>
	/// Flat copy of a monster entry for the queue, with the enter rect split into x, y, width and
	/// height.
	/// </summary>
	struct MonsterEnterInfo
	{
		public int		m_iSceneObjID;
		public int		m_iMonsterID;
		public int		m_iAI;
		public int		m_iEnterType;
		public float	m_fRMin;
		public float	m_fRMax;
		public float	m_fX;
		public float	m_fY;
		public float	m_fWidth;
		public float	m_fHeight;
		public float	m_fPopRate;
		public int		m_iOnStage;
		public string	m_sSound;
	}
}
