/*
 * Runs the game's opening scene as a chain of pages: a publisher logo or age rating, a version
 * check, three animated story pages and a title screen with blinking start text. Awake loads data,
 * picks a first-run language, swaps in localized textures and attaches two CUIFadeInOut components
 * whose callbacks draw the page and the start text. Start sets up platform services and calls
 * _SetPage with the first page for the operator. After that, Update timers, fade factors reaching
 * 0 in OnGUI_Page, and LogoStory callbacks each move m_iPage forward. _Exit either replays the
 * story or loads LoadingPage, depending on m_bRestart and the "FirstTime" player pref.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Logo page
public class LogoPage : MonoBehaviour
{
	/// <summary>
	/// The order of these values matters: OnStoryOver moves to the page whose value is one higher,
	/// so eStory1 to eStory3 and eLogo must stay consecutive. _CreateLogoStory also derives the
	/// story ID from the value.
	/// </summary>
	public enum PageOrder
	{
		eISLogo,
		eClassify,
		eVersionCheck,		// only show logo or story for first time playing game
		eStory1,
		eStory2,
		eStory3,
		eLogo,				// start game text
	}

	public GUISkin m_Skin;									// guiskin

	public Texture m_TLogo;									// logo
	/// <summary>
	/// Front and grey images in pairs, two per story page, so indexes 0 to 5 are read.
	/// </summary>
	public Texture[] m_TStory;								// story's texture
	/// <summary>
	/// Awake replaces entries 0 to 2 for the chosen language. English story pages also read entries
	/// 3 and 4, so the array needs at least five entries.
	/// </summary>
	public Texture[] m_tStoryTxt;							// story's textures

	public Texture m_tStartGameBoard;						// start game board

	/// <summary>
	/// Entry 0 is the blinking start text drawn by OnGUI_StartGame. Entry 1 is drawn over the board
	/// while the title page fades out.
	/// </summary>
	public Texture[] m_tStartGame;

	public GameObject m_pfLogoStory;						// story
	private GameObject m_pStory;
	/// <summary>
	/// Set when a tap queues the story's "fadeout" clip. The tap handler only queues the clip while
	/// this is null, so repeated taps don't queue it again.
	/// </summary>
	private AnimationState m_pStoryAnimeState;				// story's animation state

	private GUITexture m_pLogo;								// main logo's guitexture
	private GUITexture m_pBackground;						// background's guitexture

	private Camera m_pSFXCamera;							// camera for playing sfx
	private GameObject m_pSFXLogoFire;
	private GameObject m_pSFXLogoSpot;
	private GameObject m_pSFXLight;

	/// <summary>
	/// Alpha is overwritten with the fade factor on every page GUI call, and the color is then
	/// applied to both the logo and the background.
	/// </summary>
	private Color m_FadeColor = new Color(1, 1, 1, 1);		// texture's color
	/// <summary>
	/// Only an initial value; Start always replaces it through _SetPage.
	/// </summary>
	private PageOrder m_iPage = PageOrder.eStory1;			// logo page's order
	private bool m_bExit = false;
	/// <summary>
	/// Tells _Exit that the title page timed out rather than being tapped, so the story replays
	/// instead of leaving the scene.
	/// </summary>
	private bool m_bRestart = false;

	private CUIFadeInOut m_pPage;							// logo page's fade in/out
	private CUIFadeInOut m_pStartGame;						// start game text's fade in/out

	/// <summary>
	/// Scales the zoom during the title fade-in. At fade factor 0 the logo width is 1024 + 1024 ×
	/// 30 = 31744 units times m_scalex; at factor 1 it is 1024 × m_scalex.
	/// </summary>
	public float m_fLogoSpeed = 30.0f;						// logo's moving speed
	private float m_fUpdateInterval = 0.5f;					// fps's difference time

	private float m_scalex = CUICommon.ScaleX;
	private float m_scaley = CUICommon.ScaleY;

	/// <summary>
	/// Counts down from 3 seconds on the logo and rating pages and from 180 on the title page. The
	/// start board appears once it drops below 179, one second in.
	/// </summary>
	private float m_fWaitTimer = 0.0f;
	/// <summary>
	/// Only ever set to zero here, so the start text begins fading out as soon as it is fully
	/// shown, which makes it blink.
	/// </summary>
	private float m_fStartGameWaitTimer = 0.0f;

	/// <summary>
	/// Filled from a bulletin response and cleared after the link is opened.
	/// </summary>
	private string m_sBulltinURL = string.Empty;

	private Texture m_tWarningBG;

	public Rect m_rWarning;

	public Rect m_rRecord;
	public Rect m_rPlayStory;

	private float m_fNextInterval;		// time interval of each update
	private float m_fTimeNow;			// local time
	private float m_fFPS;
	private float m_fTotalSec;			// total seconds take to load scene

	/// <summary>
	/// Static, so it survives reloads of this scene and the command handler is added only once per
	/// process.
	/// </summary>
	static private bool commandRegstered = false;

	public OptionUI optionUI;

	/// <summary>
	/// Static: the version check runs once per process. Later reloads decide the next page straight
	/// from the FirstTime key.
	/// </summary>
	static private bool m_bFirst = true;
	/// <summary>
	/// Static: the sign-in step on the title page runs once per process.
	/// </summary>
	static private bool m_bFirstAuth = true;
	
	// destruction
	void OnDestroy()
	{
		PlaySFX.Clear();
		PlaySound.Clear();

		// Runs after the sound and effect managers are cleared.
		MRelease.ClearAllObjectPoint(this);
	}

	// awake function, 0
	void Awake()
	{
		ConstData.Load();

		// register command table
		if(false == commandRegstered)
		{
			// Returning false leaves the command to other handlers. "pass" writes level progress,
			// saves it and reloads this scene.
			CommandLine.commandHandler += delegate(string[] command)
			{
				// Assumes at least one token in the command array.
				string cmd = command[0].ToLower();

				if(cmd == "pass")
				{	// level 1, 10, 60
					MPlayerPrefab.SetInt("Level_1_Onslaught", 10);
					MPlayerPrefab.SetInt("Level_1_Wave", 60);

					MPlayerPrefab.Save();
					CommonData.LoadScene("LogoPage");

					Debug.Log("All Pass");
				}
				else
				{
					return false;
				}

				return true;
			};
			commandRegstered = true;
		}

		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		if(CommonData.Operator == CommonData.OPERATOR.OPERATOR_GLOBAL
			|| CommonData.Operator == CommonData.OPERATOR.OPERATOR_TH
			|| CommonData.Operator == CommonData.OPERATOR.OPERATOR_IS)
		{
			CDaemon<RemoteNotification>.Instance.Register();
		}

		while(CommonData.ReadyToUse == false)
		{			
		}

		Application.targetFrameRate = 60;

		// Lite is true only on single-core devices whose model is not "iPhone". For example, 2
		// cores gives false, and 1 core on "iPhone" also gives false.
		CommonData.Lite = (SystemInfo.processorCount > 1 || SystemInfo.deviceModel == "iPhone") ? false : true;

		MPlayerPrefab.Init();
		// Empty on a first run. _SetPage writes "Story" when the story starts, and _Exit writes
		// "Done" when the first fight is loaded.
		string first_time_flag = MPlayerPrefab.GetString("FirstTime", string.Empty);

		// set defautl language when first play
		if(first_time_flag.Length == 0)
		{
			// Most operators force a language. TW sets one only for a Chinese system language. The
			// system-language fallback runs only when not Lite, so a Lite device on another
			// operator keeps the current language.
			if(CommonData.Operator == CommonData.OPERATOR.OPERATOR_KR)		// KR
			{
				MutiLanguage.SetCurLanguage("KR");
			}
			else if(CommonData.Operator == CommonData.OPERATOR.OPERATOR_JP)		// JP
			{
				MutiLanguage.SetCurLanguage("JP");
			}
			else if(CommonData.Operator == CommonData.OPERATOR.OPERATOR_INC)	// INC JP
			{
				string my_lang = ServerInterface.GetLanguage();
				if(my_lang == "ko")
				{
					MutiLanguage.SetCurLanguage("KR");
				}
				else if(my_lang == "ja")
				{
					MutiLanguage.SetCurLanguage("JP");
				}
				else
				{
					MutiLanguage.SetCurLanguage("ENG");
				}
			}
			else if(CommonData.Operator == CommonData.OPERATOR.OPERATOR_EU)	// EU
			{
				string my_lang = ServerInterface.GetLanguage();

				MutiLanguage.SetCurLanguage("ENG");
			}
			else if(CommonData.Operator == CommonData.OPERATOR.OPERATOR_WO)	// CHINA
			{
				MutiLanguage.SetCurLanguage("CN");
			}
			else if(CommonData.Operator == CommonData.OPERATOR.OPERATOR_MM || CommonData.Operator == CommonData.OPERATOR.OPERATOR_XiaoMI)
			{
				MutiLanguage.SetCurLanguage("CN");
			}
			else if(CommonData.Operator == CommonData.OPERATOR.OPERATOR_TW)	// TAIWAN
			{
				if(Application.systemLanguage == SystemLanguage.Chinese)
				{
					MutiLanguage.SetCurLanguage("TW");
				}
			}
			else if(false == CommonData.Lite)
			{
				string my_lang = ServerInterface.GetLanguage();
				Debug.Log("Logo Page GetLanguage = " + my_lang);

				if(Application.systemLanguage == SystemLanguage.Chinese)
				{
					// Generic Chinese resolves by locale: "CN" gives CN, any other value gives TW.
					MutiLanguage.SetCurLanguage((ServerInterface.GetLocale() == "CN" ) ? "CN" : "TW");
				}
				else if(Application.systemLanguage == SystemLanguage.ChineseTraditional)
				{
					MutiLanguage.SetCurLanguage("TW");
				}
				else if(Application.systemLanguage == SystemLanguage.ChineseSimplified)
				{
					MutiLanguage.SetCurLanguage("CN");
				}
				else if(Application.systemLanguage == SystemLanguage.Japanese)
				{
					MutiLanguage.SetCurLanguage("JP");
				}
				else if(Application.systemLanguage == SystemLanguage.Korean)
				{
					MutiLanguage.SetCurLanguage("KR");
				}
				else if(Application.systemLanguage == SystemLanguage.Thai)
				{
					// Thai sets whatever CheckAllowLang returns for "TH".
					MutiLanguage.SetCurLanguage((CommonData.CheckAllowLang("TH")));
				}
				else
				{
					MutiLanguage.SetCurLanguage("ENG");
				}
			}
		}

		// Each language branch swaps the logo and start textures through CUICommon using two
		// folders, and loads subtitle entries 0 to 2 from the language folder. English changes the
		// subtitles only for EU.
		string my_language = MutiLanguage.GetCurLanguage();
		if(my_language == "ENG")
		{
			if(CommonData.Operator == CommonData.OPERATOR.OPERATOR_EU)
			{
				m_tStoryTxt[0] = (Texture)Resources.Load("ScenePageData/LogoPage/ENG/story_1_sub01_EU", typeof(Texture));
				m_tStoryTxt[1] = (Texture)Resources.Load("ScenePageData/LogoPage/ENG/story_2_sub01_EU", typeof(Texture));
				m_tStoryTxt[2] = (Texture)Resources.Load("ScenePageData/LogoPage/ENG/story_3_sub01_EU", typeof(Texture));
			}
		}
		else if(my_language == "TW")
		{
			CUICommon.ReplaceTexture(ref m_TLogo, "ScenePageData/LogoPage/TW", "ScenePageData/LogoPage/ENG");
			CUICommon.ReplaceTextureArray(ref m_tStartGame, "ScenePageData/LogoPage/TW", "ScenePageData/LogoPage/ENG");

			m_tStoryTxt[0] = (Texture)Resources.Load("ScenePageData/LogoPage/TW/story_1_sub01_cht", typeof(Texture));
			m_tStoryTxt[1] = (Texture)Resources.Load("ScenePageData/LogoPage/TW/story_2_sub01_cht", typeof(Texture));
			m_tStoryTxt[2] = (Texture)Resources.Load("ScenePageData/LogoPage/TW/story_3_sub01_cht", typeof(Texture));
		}
		else if(my_language == "CN")
		{
			CUICommon.ReplaceTexture(ref m_TLogo, "ScenePageData/LogoPage/CN", "ScenePageData/LogoPage/TW");
			CUICommon.ReplaceTextureArray(ref m_tStartGame, "ScenePageData/LogoPage/CN", "ScenePageData/LogoPage/TW");

			m_tStoryTxt[0] = (Texture)Resources.Load("ScenePageData/LogoPage/CN/story01_chc", typeof(Texture));
			m_tStoryTxt[1] = (Texture)Resources.Load("ScenePageData/LogoPage/CN/story02_chc", typeof(Texture));
			m_tStoryTxt[2] = (Texture)Resources.Load("ScenePageData/LogoPage/CN/story03_chc", typeof(Texture));
		}
		else if(my_language == "KR")
		{
			CUICommon.ReplaceTexture(ref m_TLogo, "ScenePageData/LogoPage/KR", "ScenePageData/LogoPage/KR");
			CUICommon.ReplaceTextureArray(ref m_tStartGame, "ScenePageData/LogoPage/KR", "ScenePageData/LogoPage/KR");
			
			m_tStoryTxt[0] = (Texture)Resources.Load("ScenePageData/LogoPage/KR/story_1_sub01_kr", typeof(Texture));
			m_tStoryTxt[1] = (Texture)Resources.Load("ScenePageData/LogoPage/KR/story_2_sub01_kr", typeof(Texture));
			m_tStoryTxt[2] = (Texture)Resources.Load("ScenePageData/LogoPage/KR/story_3_sub01_kr", typeof(Texture));
		}
		else if(my_language == "JP")
		{
			CUICommon.ReplaceTexture(ref m_TLogo, "ScenePageData/LogoPage/JP", "ScenePageData/LogoPage/JP");
			CUICommon.ReplaceTextureArray(ref m_tStartGame, "ScenePageData/LogoPage/JP", "ScenePageData/LogoPage/JP");

			m_tStoryTxt[0] = (Texture)Resources.Load("ScenePageData/LogoPage/JP/story_1_sub01_jp", typeof(Texture));
			m_tStoryTxt[1] = (Texture)Resources.Load("ScenePageData/LogoPage/JP/story_2_sub01_jp", typeof(Texture));
			m_tStoryTxt[2] = (Texture)Resources.Load("ScenePageData/LogoPage/JP/story_3_sub01_jp", typeof(Texture));
		}
		else if(my_language == "DE")
		{
			CUICommon.ReplaceTexture(ref m_TLogo, "ScenePageData/LogoPage/DE", "ScenePageData/LogoPage/ENG");
			CUICommon.ReplaceTextureArray(ref m_tStartGame, "ScenePageData/LogoPage/DE", "ScenePageData/LogoPage/ENG");

			m_tStoryTxt[0] = (Texture)Resources.Load("ScenePageData/LogoPage/DE/story_1_sub01_de", typeof(Texture));
			m_tStoryTxt[1] = (Texture)Resources.Load("ScenePageData/LogoPage/DE/story_2_sub01_de", typeof(Texture));
			m_tStoryTxt[2] = (Texture)Resources.Load("ScenePageData/LogoPage/DE/story_3_sub01_de", typeof(Texture));
		}
		else if(my_language == "FR")
		{
			CUICommon.ReplaceTexture(ref m_TLogo, "ScenePageData/LogoPage/FR", "ScenePageData/LogoPage/ENG");
			CUICommon.ReplaceTextureArray(ref m_tStartGame, "ScenePageData/LogoPage/FR", "ScenePageData/LogoPage/ENG");
					
			m_tStoryTxt[0] = (Texture)Resources.Load("ScenePageData/LogoPage/FR/story_1_sub01_fr", typeof(Texture));
			m_tStoryTxt[1] = (Texture)Resources.Load("ScenePageData/LogoPage/FR/story_2_sub01_fr", typeof(Texture));
			m_tStoryTxt[2] = (Texture)Resources.Load("ScenePageData/LogoPage/FR/story_3_sub01_fr", typeof(Texture));
		}
		else
		{
			// Other languages use the English textures. Only the third subtitle is replaced, and
			// only if a language-specific one loads.
			CUICommon.AutoReplaceAllTextures(this, "ScenePageData/LogoPage/ENG/");
			Texture tex = Resources.Load("ScenePageData/LogoPage/" + my_language + "/story_3_sub01") as Texture;
			if(tex != null)
			{
				m_tStoryTxt[2] = tex;
			}
		}

		// setup sfx camera and object
		m_pSFXCamera = GameObject.Find("SFXCamera").GetComponent<Camera>();
		// These objects are looked up by name and hidden; the title page shows them.
		m_pSFXLogoFire = GameObject.Find("logo_fire");
		m_pSFXLogoFire.SetActive(false);
		m_pSFXLogoSpot = GameObject.Find("logo_spot");
		m_pSFXLogoSpot.SetActive(false);
		m_pSFXLight = GameObject.Find("loading_light");
		m_pSFXLight.SetActive(false);

		// setup page's fade in/out
		m_pPage = gameObject.AddComponent<CUIFadeInOut>();
		m_pPage.m_fnOnGUI = OnGUI_Page;
		m_pPage.m_iGUIDepth = 0;
		m_pPage.Hide();

		// setup start game text's fade in/out
		m_pStartGame = gameObject.AddComponent<CUIFadeInOut>();
		m_pStartGame.m_fnOnGUI = OnGUI_StartGame;
		m_pStartGame.m_iGUIDepth = -1;
		m_pStartGame.Hide();

		// get guitexture and setup fade color
		m_pLogo = GetComponent<GUITexture>();
		// The fade color starts from the logo's inspector color so that its RGB is kept.
		m_FadeColor = m_pLogo.color;

		// load operator background
		if(CommonData.Operator == CommonData.OPERATOR.OPERATOR_WO)
		{
			Texture my_logo_image = Resources.Load("ScenePageData/LogoPage/Logo/WO/AK_LOGO2-new") as Texture;
			if(my_logo_image == null)
			{
				Debug.Log("can't find logo texture");
			}
			else
			{
				GameObject my_bg = GameObject.Find("Background");
				my_bg.GetComponent<GUITexture>().texture = my_logo_image;
			}
		}
		else if(CommonData.Operator == CommonData.OPERATOR.OPERATOR_MM)
		{
			// MM initializes billing first, because the music setting is read from it.
			CmBillingAndroid.Instance.InitializeApp();
			PlaySound.EnableMusic(CmBillingAndroid.Instance.IsMusicEnabled());
		}

		m_pBackground = GameObject.Find("LogoBackground").GetComponent<GUITexture>();

		m_tWarningBG = (Texture)Resources.Load("Common/alpha_60", typeof(Texture));

		if(m_Skin)
		{
			GUIStyle style = m_Skin.FindStyle("Warning");
			if(style != null)
			{
				GUIContent content = new GUIContent(CommonData.UIContent(20000));
				// Warning height is the measured height of UI text 20000 plus 4 units of padding.
				// EU moves the box up by 10.
				m_rWarning.height = style.CalcHeight(content, m_rWarning.width) + 4.0f;
				content = null;

				if(CommonData.Operator == CommonData.OPERATOR.OPERATOR_EU)
				{
					m_rWarning.y -= 10.0f;
				}
			}
		}

		// The letterbox stays off until the title page turns it on.
		CUICommon.EnableLetterBox(false);

		// initialize option page
		string curLanguage = MutiLanguage.GetCurLanguage();
		// Leaving options from home closes the panel and reloads this scene, which runs Awake
		// again.
		optionUI.homeCallback = delegate
		{
			optionUI.enabled = false;
			CommonData.LoadScene("LogoPage");
		};
	}

	// start function, 1
	void Start()
	{
		// for kr's purchase
		if(CommonData.Operator == CommonData.OPERATOR.OPERATOR_KR)
		{
			TStoreIAP.Instance.InitActivity();
		}

		// setup all background images
		CUICommon.AutoReplaceAllFontsAndTextures(this, "ScenePageData/ShopPage/ENG/");

		CUICommon.Scale(m_pBackground.GetComponent<GUITexture>());

		IGameCenter.DoInit();

		CDaemon<CGamePadController>.Instance.Init();

		// setup app store
		GameObject appstore = GameObject.Find("AppStore");
		// Reuses an existing AppStore object or creates one from a prefab, then keeps it across
		// scene loads.
		if(appstore == null)
		{
			GameObject prefab = Resources.Load("ScenePageData/LogoPage/AppStore", typeof(GameObject)) as GameObject;
			appstore = GameObject.Instantiate(prefab) as GameObject;
			appstore.name = "AppStore";
		}
		GameObject.DontDestroyOnLoad(appstore);

		// Wait for load plus refresh all things before query data
		AndroidStoreManager.Initialize(afterSetup);

		if(CommonData.UseMADS)
		{
			EUAdPlayer.Instance.Init();
		}

		// A single PlayerRecord object lives across scenes. On a reload the existing one is
		// restarted rather than duplicated.
		GameObject go = GameObject.Find("PlayerRecord");
		if(go == null)
		{
			go = new GameObject("PlayerRecord");
			go.AddComponent<MPlayerRecord>();
		}
		else
		{
			go.GetComponent<MPlayerRecord>().Restart();
		}
		GameObject.DontDestroyOnLoad(go);

		// setup logo's order 
		if(CommonData.Operator == CommonData.OPERATOR.OPERATOR_KR
		|| CommonData.Operator == CommonData.OPERATOR.OPERATOR_JP
		|| CommonData.Operator == CommonData.OPERATOR.OPERATOR_EU
		|| CommonData.Operator == CommonData.OPERATOR.OPERATOR_XiaoMI)
		{
			// initial logo
			_SetPage(PageOrder.eISLogo);
		}
		else if(CommonData.Operator == CommonData.OPERATOR.OPERATOR_TW
		   || CommonData.Operator == CommonData.OPERATOR.OPERATOR_IS
		   || CommonData.Operator == CommonData.OPERATOR.OPERATOR_TW_TWM
		   || CommonData.Operator == CommonData.OPERATOR.OPERATOR_TW_CHT)
		{
			// TW variants and IS start on the age-rating image. KR, JP, EU and XiaoMI start on the
			// publisher logo. Every other operator goes straight to the version check.
			_SetPage(PageOrder.eClassify);
		}
		else
		{
			_SetPage(PageOrder.eVersionCheck);
		}

		CDaemon<MProfile>.Create();
		CUIPrompt.Create();

		// Unload all asset and force GC
		Resources.UnloadUnusedAssets();
		// Runs after the scene objects above are created; collects generation 0 only.
		System.GC.Collect(0);

		m_fNextInterval = Time.realtimeSinceStartup + m_fUpdateInterval;
	}

	/// <summary>
	/// Called once the Android store is set up. When dynamic IAP display is on, it queries each
	/// store table entry with type 5 and money type 3 by its ID.
	/// </summary>
	void afterSetup()
	{
		if(CommonData.UseDynamicIAPDisplay)
		{
			// query all shop data
			Debug.Log("Start query product items...");
			foreach(StoreTableEntry product in CommonData.m_pStoreTable.m_mapEntry.Values)
			{
				if(product.m_iType == 5 && product.m_iMoneyType == 3)
				{
					AndroidStoreManager.CallSearchItem(product.m_iID.ToString());
				}
			}
		}
	}

	// update function, per frame
	void Update()
	{
		// Exit is handled before any timer, on the frame after OnGUI_Page saw the fade finish.
		if(m_bExit == true)
		{
			_Exit();
			return;
		}

		// On the title page, 180 seconds of inactivity set m_bRestart and fade everything out, so
		// _Exit then replays the story. Between 179 and 0 seconds the start text blinks.
		if(m_iPage == PageOrder.eLogo)
		{
			if(m_pPage.state == CUIFadeInOut.State.Show)
			{
				m_fWaitTimer -= Time.deltaTime;
				if(m_fWaitTimer < 0)
				{
					m_bRestart = true;
					m_pPage.FadeOut(1.0f);		// black background
					m_pStartGame.FadeOut(1.0f);	// start game text
				}
				else if(m_fWaitTimer < 179)
				{
					_UpdateStartGame();
				}
			}
		}
		// PageOrder.eISLogo or PageOrder.eClassify
		else if(m_iPage == PageOrder.eISLogo || m_iPage == PageOrder.eClassify)
		{
			// The logo or rating image holds for 3 seconds and then fades out over 0.5 seconds.
			// OnGUI_Page moves on when the fade reaches 0.
			if(m_pPage.state == CUIFadeInOut.State.Show)
			{
				m_fWaitTimer -= Time.deltaTime;
				if(m_fWaitTimer < 0)
				{
					m_pPage.FadeOut(0.5f);	// black background
				}
			}
		}
	}

	// update start game text
	private void _UpdateStartGame()
	{
		// Hidden text fades in over 1 second. Shown text fades out at once because the timer stays
		// at zero.
		if(m_pStartGame.state == CUIFadeInOut.State.Show)
		{
			m_fStartGameWaitTimer -= Time.deltaTime;
			if(m_fStartGameWaitTimer < 0)
			{
				m_fStartGameWaitTimer = 0;
				m_pStartGame.FadeOut(1.0f);
			}
		}
		else if(m_pStartGame.state == CUIFadeInOut.State.Hide)
		{
			m_pStartGame.FadeIn(1.0f);
		}
	}
	
	// on gui
	void OnGUI_Page(float fFadeFactor)
	{
		// While options are open nothing is drawn, and fade-driven transitions and color updates
		// wait too.
		if(optionUI.enabled)
		{
			return;
		}

		GUI.skin = m_Skin;

		GUI.matrix = CUICommon.GUIMatrix;

		m_FadeColor.a = fFadeFactor;

		if(m_iPage == PageOrder.eLogo)
		{
			if(!CommonData.pcMode)
			{
				// The warning text is shown only outside PC mode.
				CUICommon.DrawLabel(m_rWarning, CommonData.UIContent(20000), "Warning");
			}

			// Replays the story and flags the bulletin, so the next title page calls News.
			if(GUI.Button(m_rPlayStory, string.Empty, "PlayStory"))
			{
				_PlayStory();
				CommonData.DownloadBulletin = true;
			}

			if(GUI.Button(m_rRecord, string.Empty, "Gear"))
			{
				optionUI.enabled = true;
			}

			// touch to continue
			if(Input.anyKeyDown || (CommonData.UseJoystick && CDaemon<CGamePadController>.Instance.StartPress()))
			{
				// A tap counts only once the page is fully shown and options are closed.
				// m_bRestart stays false, so _Exit leaves the scene.
				if(m_pPage.state == CUIFadeInOut.State.Show && !optionUI.enabled)
				{
					_ClosePage();
					m_pPage.FadeOut(1.0f);
					m_pStartGame.FadeOut(1.0f);

					SEPlayerManager.PlayOverScene("ui_click_02", 1.0f, false, m_pSFXCamera.transform.position);
				}
			}
		}
		else
		{
			// An invisible full-screen button in 1024×768 GUI space, mapped through GUIMatrix. On
			// story pages it queues the fadeout clip; LogoStory's callbacks then close the page
			// and advance it.
			if(GUI.Button(new Rect(0, 0, 1024, 768), string.Empty, GUIStyle.none))
			{
				if(m_iPage == PageOrder.eStory1 || m_iPage == PageOrder.eStory2 || m_iPage == PageOrder.eStory3)
				{
					if(m_pStory && m_pStoryAnimeState == null)
					{
						m_pStoryAnimeState = m_pStory.GetComponent<Animation>().CrossFadeQueued("fadeout", 0.3f, QueueMode.PlayNow);
					}
				}
				else if(m_iPage == PageOrder.eISLogo || m_iPage == PageOrder.eClassify)
				{
					m_pPage.FadeOut(0.5f);	// black background
				}
			}
		}

		// During fade-in the logo inset shrinks towards 1024×422 at left −512, bottom −160, all
		// scaled. See m_fLogoSpeed for the start size.
		if(m_iPage == PageOrder.eLogo)
		{
			// scale logo
			if(m_pPage.state == CUIFadeInOut.State.FadeIn)
			{
				// pixel inset
				// left + half, top + half, width - half, height - half
				m_pLogo.pixelInset = new Rect(-(512 * m_scalex) + ((-512 + fFadeFactor * 512) * m_fLogoSpeed * m_scalex),
											-(160 * m_scaley) + ((-160 + fFadeFactor * 160) * m_fLogoSpeed * m_scaley),
											(1024 * m_scalex) + ((1024 - fFadeFactor * 1024) * m_fLogoSpeed * m_scalex),
											(422 * m_scaley ) + ((422 - fFadeFactor * 422) * m_fLogoSpeed * m_scaley));
			}
			else if(m_pPage.state == CUIFadeInOut.State.FadeOut)
			{
				// A factor of 0 means the fade-out has finished. Update runs _Exit on the next
				// frame.
				if(fFadeFactor == 0)
				{
					m_bExit = true;
				}
			}

			if(m_fWaitTimer < 179)
			{
				CUICommon.DrawTexture(m_tStartGameBoard, new Vector2(309, 500));
			}
			
			if(m_pPage.state == CUIFadeInOut.State.FadeOut)
			{
				CUICommon.DrawTexture(m_tStartGame[1], new Vector2(309, 500));
			}
		}
		else if(m_iPage == PageOrder.eISLogo || m_iPage == PageOrder.eClassify)
		{
			if(m_pPage.state == CUIFadeInOut.State.FadeOut)
			{
				if(fFadeFactor == 0)
				{
					// Always leads to eVersionCheck, which then chooses between the story and the
					// title.
					_SetPage(PageOrder.eVersionCheck);
				}
			}
		}

		// update color
		m_pLogo.color = m_FadeColor;
		// Background alpha follows the same fade factor as the logo.
		m_pBackground.color = m_FadeColor;
	}

	// on gui
	void OnGUI_StartGame(float fFadeFactor)
	{
		// Same early return as the page draw, so the start text hides while options are open.
		if(optionUI.enabled)
		{
			return;
		}

		CUICommon.DrawTexture(m_tStartGame[0], new Vector2(309, 500));
	}

	// set page
	private void _SetPage(PageOrder page)
	{
		// Re-entrant: eVersionCheck calls back into this method with the next page.
		m_iPage = page;

		switch(m_iPage)
		{
			case PageOrder.eISLogo:
			case PageOrder.eClassify:
				// The default publisher logo has an EU variant. The rating page overrides both
				// with the TW rating image.
				string logoFile = "ScenePageData/LogoPage/Logo/UN/IS_Logo";
				if(CommonData.Operator == CommonData.OPERATOR.OPERATOR_EU)
				{
					logoFile = "ScenePageData/LogoPage/Logo/UN/IS_Logo_EN";
				}
				if(m_iPage == PageOrder.eClassify)
				{
					logoFile = "ScenePageData/LogoPage/TW/12+";
				}

				m_pLogo.texture = Resources.Load(logoFile) as Texture;
				// The texture's original size is used when Texture2DExt knows it; a zero result
				// falls back to the loaded size. For example, a 400×200 image at scale 1 gives an
				// inset of (−200, −100, 400, 200), centered on the object.
				float orifWidth = Texture2DExt.WidthOrg(logoFile) * m_scalex;
				float orifHeight = Texture2DExt.HeightOrg(logoFile) * m_scaley;
				orifWidth = (orifWidth != 0) ? orifWidth : m_pLogo.texture.width * m_scalex;
				orifHeight = (orifHeight != 0) ? orifHeight : m_pLogo.texture.height * m_scaley;
				// left + half, top + half, width - half, height - half
				m_pLogo.pixelInset = new Rect(-(orifWidth / 2), -(orifHeight / 2), orifWidth, orifHeight);
				m_pBackground.gameObject.SetActive(false);
				m_pPage.FadeIn(0.5f);	// black background
				m_fWaitTimer = 3.0f;
				break;
			case PageOrder.eVersionCheck:
				// The first check in a process is asynchronous, and _OnVersionCheck picks the next
				// page. Later checks pick it at once from the FirstTime key.
				if(m_bFirst)
				{
					VersionCheck.Instance.CheckVersion(_OnVersionCheck);
					m_bFirst = false;
				}
				else
				{
					if(MPlayerPrefab.HasKey("FirstTime"))
					{
						_SetPage(PageOrder.eLogo);
					}
					else
					{
						_SetPage(PageOrder.eStory1);
					}
				}
				break;
			case PageOrder.eStory1:
				// Story pages turn the side mask off, hide the background and start their own
				// sounds and music.
				CUICommon.IsDrawSideMask = false;
				_CreateLogoStory(m_TStory[0], m_TStory[1], null, m_tStoryTxt[0], "story1");
				m_pBackground.gameObject.SetActive(false);
				SEPlayerManager.Play("effect_fire_branch_01", 1, true, m_pSFXCamera.transform.position);
				SEPlayerManager.Play("effect_keith_01", 1, true, m_pSFXCamera.transform.position);
				SEPlayerManager.Play("voice_story_1_01", 1, false, 30000, m_pSFXCamera.transform.position);
				PlaySound.PlayMusic("SceneMusic_01d");
				// Marking "Story" here means the next launch skips straight to the title page,
				// even if the story was not finished.
				if(! MPlayerPrefab.HasKey("FirstTime"))
				{
					MPlayerPrefab.SetString("FirstTime", "Story");
				}
				break;

			case PageOrder.eStory2:
				CUICommon.IsDrawSideMask = false;
				// EU and non-English languages show one subtitle image. English shows entries 1
				// and 2 as two subtitles.
				if(CommonData.Operator == CommonData.OPERATOR.OPERATOR_EU)
				{
					_CreateLogoStory(m_TStory[2], m_TStory[3], null, m_tStoryTxt[1], "story2");
				}
				else if(MutiLanguage.GetCurLanguage() == "ENG")
				{
					_CreateLogoStory(m_TStory[2], m_TStory[3], m_tStoryTxt[1], m_tStoryTxt[2], "story2");
				}
				else
				{
					_CreateLogoStory(m_TStory[2], m_TStory[3], null, m_tStoryTxt[1], "story2");
				}
				m_pBackground.gameObject.SetActive(false);
				SEPlayerManager.Play("effect_effect_up_01", 1, true, m_pSFXCamera.transform.position);
				break;
			case PageOrder.eStory3:
				CUICommon.IsDrawSideMask = false;
				if(MutiLanguage.GetCurLanguage() == "ENG")
				{
					_CreateLogoStory(m_TStory[4], m_TStory[5], m_tStoryTxt[3], m_tStoryTxt[4], "story3");
				}
				else
				{
					_CreateLogoStory(m_TStory[4], m_TStory[5], null, m_tStoryTxt[2], "story3");
				}
				m_pBackground.gameObject.SetActive(false);
				SEPlayerManager.Play("voice_horse_02", 1, false, m_pSFXCamera.transform.position);
				SEPlayerManager.Play("surface_horse_01", 1, true, m_pSFXCamera.transform.position);
				break;
			case PageOrder.eLogo:
				// The title page restores the mask and background, shows the effects, fades in
				// over 0.5 seconds and starts the 180-second idle timer.
				CUICommon.IsDrawSideMask = true;
				m_pLogo.texture = m_TLogo;
				m_pBackground.gameObject.SetActive(true);
				SEPlayerManager.Play("effect_boom_01", m_pSFXCamera.transform.position);
				m_pSFXLogoFire.SetActive(true);
				m_pSFXLogoSpot.SetActive(true);
				m_pSFXLight.SetActive(true);
				m_pPage.FadeIn(0.5f);
				m_fWaitTimer = 180.0f;

				// Sign-in goes through Google Play when it is enabled. Otherwise EU registers the
				// ad button and other operators start Android game-center sign-in.
				if(m_bFirstAuth)
				{
					if(CommonData.UseGooglePlayGame)
						((IGooglePlayGame)IGameCenter.Instance).StartAuthorize();
					else
					{
						IGameCenterAndroid gameCenter = (IGameCenterAndroid)IGameCenter.Instance;
						if(CommonData.Operator == CommonData.OPERATOR.OPERATOR_EU)
						{
							EUAdPlayer.Instance.ButtonRegister();
						}
						else
							gameCenter.StartAuthorize();
					}
					m_bFirstAuth = false;
				}
				// Set by the replay button, so News runs when the title page returns after a
				// replay.
				if(CommonData.DownloadBulletin)
				{
					CBulltinSystem.Instance.News();
				}
				CUICommon.EnableLetterBox(true);
				break;
		}
	}

	// create logo story
	private void _CreateLogoStory(Texture front, Texture grey, Texture subtitle1, Texture subtitle2, string anime)
	{
		// Each story page gets a fresh prefab instance named "Story". LogoStory is configured only
		// if present, and then the named clip plays.
		m_pStory = Instantiate(m_pfLogoStory) as GameObject;

		LogoStory script = m_pStory.GetComponent<LogoStory>();
		if(script)
		{
			script.SetTexture(front, grey, subtitle1, subtitle2);
			// eStory1 has value 3, so it passes story ID 4, and eStory3 passes 6.
			script.SetStoryID((int)m_iPage + 1);
			script.m_fnOnFadeOut = OnStoryFadeOut;
			script.m_fnOnOver = OnStoryOver;
		}

		m_pStory.name = "Story";

		m_pStory.GetComponent<Animation>().Play(anime);
	}

	// close photos
	private void _ClosePage()
	{
		// stop all sfx
		SEPlayerManager.StopAll();

		// logo page
		if(m_iPage == PageOrder.eLogo)
		{
			// These effects exist only around the title page. _PlayStory recreates them before the
			// story plays again.
			Destroy(m_pSFXLogoFire);
			Destroy(m_pSFXLogoSpot);
			Destroy(m_pSFXLight);
		}
	}
	
	// exit logo page
	private void _Exit()
	{
		// A timeout replays the story and clears both flags, so the scene keeps cycling between
		// the story and the title.
		if(m_bRestart == true)
		{
			m_bExit = false;
			m_bRestart = false;
			_PlayStory();
		}
		else
		{
			if(CommonData.UseMADS)
			{
				MPlayerPrefab.SetString("FromPage", "LogoPage");
			}

			string first_time_flag = MPlayerPrefab.GetString("FirstTime", string.Empty);
			// The first finish goes to the Fighting_01 scene via LoadingPage and marks FirstTime
			// "Done". Later finishes go to MainPage.
			if(first_time_flag != "Done")
			{
				MPlayerPrefab.SetString("NextLoadingPage", "Fighting_01");
				MPlayerPrefab.SetString("FirstTime", "Done");
				CommonData.LoadScene("LoadingPage");
			}
			else
			{
				MPlayerPrefab.SetString("NextLoadingPage", "MainPage");
				CommonData.LoadScene("LoadingPage");
			}
		}
	}
	
	// on story fade out
	private void OnStoryFadeOut()
	{
		_ClosePage();
	}
	
	// on story over
	private void OnStoryOver()
	{
		// Advances one page, so eStory3 leads to eLogo.
		_SetPage((PageOrder)((int)m_iPage + 1));
	}
	
	private void _OnVersionCheck(bool result)
	{
		// Returning players, with any FirstTime value, go to the title page; new players see the
		// story.
		if(MPlayerPrefab.HasKey("FirstTime"))
		{
			_SetPage(PageOrder.eLogo);
		}
		else
		{
			_SetPage(PageOrder.eStory1);
		}
	}
	
	private void _OnBulltinResponse(DBResultSet rs)
	{
		// Field 0 is the message and field 1 an optional link.
		string msg = rs.GetFieldString(0);
		m_sBulltinURL = rs.GetFieldString(1);
		Debug.Log("Bulltin Msg: " + msg);
		StartCoroutine(_PopBulltin(msg));
	}

	// pop bulltin
	private IEnumerator _PopBulltin(string msg)
	{
		// Polls every second until no check dialog is showing, so the bulletin never overlaps
		// another dialog.
		while(true)
		{
			if(CUICheckDialog.IsPoping() == false)
				break;
			yield return new WaitForSeconds(1.0f);
		}
		// With no link the dialog has a single button. With a link it shows two buttons and routes
		// the result to _OnBulltinClick.
		if(m_sBulltinURL == null || m_sBulltinURL == string.Empty || m_sBulltinURL == string.Empty)
		{
			CUICheckDialog.Popup( CommonData.m_pUIContentTable.m_mapEntry[205001].m_Text, msg, null, CommonData.m_pUIContentTable.m_mapEntry[205002].m_Text, null, null, 0f );
		}
		else
		{
			CUICheckDialog.Popup( CommonData.UIContent(205001), msg, CommonData.UIContent(205003), CommonData.UIContent(205004), _OnBulltinClick, null, 0f );
			CUICheckDialog.SetButtonPosType(CUICheckDialog.ButtonPos.Both);
		}
		CUICheckDialog.UseDynamicFont( true );
	}
	
	// on bulltin click
	private void _OnBulltinClick(bool result)
	{
		if(true == result)
		{
			// The link opens only on a positive result and is cleared afterwards.
			ServerInterface.OpenURL(m_sBulltinURL);
			m_sBulltinURL = string.Empty;
		}
	}
	
	private void _PlayStory()
	{
		// The effects are recreated hidden from Resources because _ClosePage may already have
		// destroyed them. The start text is hidden before the story restarts.
		m_pLogo.texture = null;
		Destroy(m_pSFXLogoFire);
		Destroy(m_pSFXLogoSpot);
		Destroy(m_pSFXLight);
		m_pSFXLogoFire = Instantiate(Resources.Load("ScenePageData/LogoPage/logo_fire")) as GameObject;
		m_pSFXLogoFire.SetActive(false);
		m_pSFXLogoSpot = Instantiate(Resources.Load("ScenePageData/LogoPage/logo_spot")) as GameObject;
		m_pSFXLogoSpot.SetActive(false);
		m_pSFXLight = Instantiate(Resources.Load("ScenePageData/LogoPage/loading_light")) as GameObject;
		m_pSFXLight.SetActive(false);
		m_pStartGame.Hide();
		_SetPage(PageOrder.eStory1);
	}
	
	private void _PopRecordInfo()
	{
		string strMsg;
		// Fills a localized template by replacing placeholders. Counts use "N0", so 1234567
		// becomes "1,234,567" under a comma-grouping culture.
		string sAccountID = MPlayerPrefab.GetStringUnique("CurrentPlayer", string.Empty);
		string sAccountName = MPlayerPrefab.GetStringUnique("CurrentPlayerName", string.Empty);
		int iLevel = MPlayerPrefab.GetInt("PC_" + CCharacterAttr.m_AttrString[(int)CCharacterAttr.ATTR.ATTR_LEVEL], 0);
		int iRes = MPlayerPrefab.GetInt("PC_" + CCharacterAttr.m_AttrString[(int)CCharacterAttr.ATTR.ATTR_RES], 0);
		int iGoldMedal = MPlayerPrefab.GetInt("PC_" + CCharacterAttr.m_AttrString[(int)CCharacterAttr.ATTR.ATTR_MEDAL], 0);
		int iDiamondMedal = MPlayerPrefab.GetInt("PC_" + CCharacterAttr.m_AttrString[(int)CCharacterAttr.ATTR.ATTR_DIA], 0);
		string strTime = MPlayerPrefab.GetString("BackupTime", CommonData.UIContent(20104));

		if(CommonData.UseGooglePlayGame)
		{
			strMsg = CommonData.UIContent(20109);
		}
		else
		{
			strMsg = CommonData.UIContent(20102);
		}

		if(sAccountName == string.Empty)
		{
			// With no name, text 20108 is used when there is also no account ID, and 20107 when
			// there is one.
			if(sAccountID == string.Empty)
			{
				sAccountName = CommonData.UIContent(20108);
			}
			else
			{
				sAccountName = CommonData.UIContent(20107);
			}
		}

		strMsg = strMsg.Replace("%ACCOUNT", sAccountName);
		strMsg = strMsg.Replace("%LEVEL", iLevel.ToString());
		strMsg = strMsg.Replace("%SILVER", iRes.ToString("N0"));
		strMsg = strMsg.Replace("%HONOR", iGoldMedal.ToString("N0"));
		strMsg = strMsg.Replace("%DIAMOND", iDiamondMedal.ToString("N0"));
		strMsg = strMsg.Replace("%TIME", strTime);
		CUIiCloudDialog.Popup( CommonData.UIContent(20100), strMsg, CommonData.UIContent(20105), null, CommonData.UIContent(20106), _OnClickRecordInfo );
		CUIiCloudDialog.UseDynamicFont( true );
	}
	
	private void _OnClickRecordInfo(int result)
	{
		// Result 1 means restore, which loads the option page through LoadingPage. Other results
		// just close the dialog.
		if(1 == result)		// restore
		{
			MPlayerPrefab.SetString("NextLoadingPage", "OptionPage");
			CommonData.LoadScene("LoadingPage");
		}
	}
}
