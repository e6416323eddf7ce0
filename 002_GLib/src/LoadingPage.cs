/*
 * Runs a timed loading screen between scenes. Awake clears sound and font state, loads a
 * background (localized, falling back to ENG) and places a spinner. Start plays a sound, reads the
 * target scene from the "NextLoadingPage" key, starts unloading unused assets and may show an ad.
 * Update waits for that unload, sets a deadline 3 to 5 seconds later, fades the sound one second
 * before it, then loads the scene once. OnGUI draws the background and a clipped slice of the
 * current spinner frame.
 */
using UnityEngine;

public class LoadingPage : MonoBehaviour {
	
	public Texture[] m_vLoadingAnime;
	public Rect m_rLoadingAnime;
	
	private int m_iCurrentTexture = 0;
	private float m_fAnimeTimer = 0.0666f;
	
	public static int textureIndex = -1;
	/// <summary>
	/// A positive textureIndex is used once and reset to -1. Otherwise the static flag flips on
	/// each call, so picks alternate between {0,1,3,4} and {2} across loading screens, starting
	/// with the first list.
	/// </summary>
	private int randomIndex {
		get {
			if (textureIndex > 0) {
				int i = textureIndex;
				textureIndex = -1;
				return i;
			}
			
			if (m_bChangeList = !m_bChangeList)
				return m_vRandomList[Random.Range(0, m_vRandomList.Length)];
			return m_vRandomList1[Random.Range(0, m_vRandomList1.Length)];
		}
	}
	string[] m_vTexName = {
		"001",
		"002",
		"003",
		"004",
		"005"
	};
	int[] m_vRandomList = {0,1,3,4};
	int[] m_vRandomList1 = {2};
	Texture m_tBackTex;
	Rect m_rBack;
	static bool m_bChangeList = false;

	private float fTimePass = 0;

	/// <summary>
	/// Fallback deadline: if the asset unload never finishes, the scene still loads once 10 seconds
	/// have passed.
	/// </summary>
	float m_fLoadTime = 10;
	float m_fGCTime = 10;
	
	AsyncOperation m_pRelease = null;
	string sNextPage = "";
	string sCurrPage = "";

	bool m_bFadeOutSE = false;
	bool m_bLoadingScene = false;
	public static bool m_bBlock = false;
	
	void OnDestroy(){
		 MRelease.ClearAllObjectPoint(this);
	}
	
	void Awake(){
		MPlayerPrefab.CheckInit();
		
		PlaySFX.Clear ();
		PlaySound.Clear ();
		CUICommon.ClearFonts();
		
		int iRand = randomIndex;
		string sLanguage = MutiLanguage.GetCurLanguage();
		// Also feeds the size lookup below, so after the fallback the size is read from the ENG
		// path.
		string sPath = "ScenePageData/LoadingPage/"+sLanguage+"/"+m_vTexName[iRand];
		m_tBackTex = Resources.Load(sPath, typeof(Texture)) as Texture;
		if(m_tBackTex == null){
			sPath = "ScenePageData/LoadingPage/ENG/"+m_vTexName[iRand];
			m_tBackTex = Resources.Load(sPath, typeof(Texture)) as Texture;
		}
		
		m_rBack.width = Texture2DExt.WidthOrg(sPath);
		m_rBack.height = Texture2DExt.HeightOrg(sPath);

		float fRate = Screen.height/((float)Screen.width);
		bool bLongView = (fRate < 0.75f);
		// Puts the spinner at 1.2x scale at the bottom right of a 1024x768 layout. Example: a
		// 100x50 frame gives a 120x60 rect at x = 1024-120-10 = 894, y = 768-60-15 = 693.
		// bLongView is true for screens wider than 4:3.
		m_rLoadingAnime.x = 1024 - m_vLoadingAnime[0].width*1.2f -10;
		m_rLoadingAnime.y = 768 - m_vLoadingAnime[0].height*1.2f -15;
		m_rLoadingAnime.width = m_vLoadingAnime[0].width*1.2f;
		m_rLoadingAnime.height = m_vLoadingAnime[0].height*1.2f;
		m_rLoadingAnime = CUICommon.NearScreen(m_rLoadingAnime, bLongView);
		
		CUICommon.EnableLetterBox(true);
	}
	
	// Use this for initialization
	void Start () {
		
		Debug.Log("Loading Start...");
		
		if(CommonData.Operator == CommonData.OPERATOR.OPERATOR_KR) {
			TStoreIAP.Instance.InitActivity();
		}
		
		SEPlayerManager.Play ("surface_horse_01", 1, true, GameObject.Find("Camera").transform.position);
		
		sNextPage = MPlayerPrefab.GetString("NextLoadingPage", "");
	
		m_pRelease = Resources.UnloadUnusedAssets();
		System.GC.Collect(0);
		
		if(CommonData.UseMADS) {
			RunMadsAdRule();
		}
	}
	
	void RunMadsAdRule() {
		string sFromPage = MPlayerPrefab.GetString("FromPage", "");
		
		Debug.Log("LoadingPage=> FromPage " + sFromPage + " NextPage " + sNextPage);
		
		// The page pairs are all different, so at most one ad is shown.
		if(sFromPage == "MainPage" && sNextPage == "Fighting_01") {
			Debug.Log("LoadingPage=> from MainPage to Fighting_01, display ZONE_GAME_HALFPAGE");
			
			EUAdPlayer.ADZONE event_id = EUAdPlayer.ADZONE.ZONE_GAME_HALFPAGE;									
			EUAdPlayer.Instance.DisplayAdOverlay(event_id);			
		}
		
		if(sFromPage == "LogoPage" && sNextPage == "MainPage") {
			Debug.Log("LoadingPage=> from LogoPage to MainPage, display ZONE_START_HALFPAGE");
			
			EUAdPlayer.ADZONE event_id = EUAdPlayer.ADZONE.ZONE_START_HALFPAGE;			
			EUAdPlayer.Instance.DisplayAdOverlay(event_id);			
		}
		
		if(sFromPage == "MainPage" && sNextPage == "ShopPage") {
			Debug.Log("LoadingPage=> from MainPage to ShopPage, display ZONE_TOSTORE_HALFPAGE");
			
			EUAdPlayer.ADZONE event_id = EUAdPlayer.ADZONE.ZONE_TOSTORE_HALFPAGE;			
			EUAdPlayer.Instance.DisplayAdOverlay(event_id);			
		}
		
		if(sFromPage == "ShopPage" && sNextPage == "MainPage") {
			Debug.Log("LoadingPage=> from ShopPage to MainPage, display ZONE_STOREHALF_HALFPAGE");			
			
			EUAdPlayer.ADZONE event_id = EUAdPlayer.ADZONE.ZONE_STOREHALF_HALFPAGE;
			EUAdPlayer.Instance.DisplayAdOverlay(event_id);									
		}		
		
		if(sFromPage == "AchievementViewPage" && sNextPage == "MainPage") {
			Debug.Log("LoadingPage=> from AchievementViewPage to MainPage, display ZONE_FRIENDACHIEVEHALFPAGE_HALFPAGE");
			
			EUAdPlayer.ADZONE event_id = EUAdPlayer.ADZONE.ZONE_FRIENDACHIEVEHALFPAGE_HALFPAGE;			
			EUAdPlayer.Instance.DisplayAdOverlay(event_id);			
		}
		
		if(sFromPage == "FriendPage" && sNextPage == "MainPage") {
			Debug.Log("LoadingPage=> from FriendPage to MainPage, display ZONE_FRIENDACHIEVEHALFPAGE_HALFPAGE");
			
			EUAdPlayer.ADZONE event_id = EUAdPlayer.ADZONE.ZONE_FRIENDACHIEVEHALFPAGE_HALFPAGE;			
			EUAdPlayer.Instance.DisplayAdOverlay(event_id);			
		}
		
		if(sFromPage == "Fighting_01" && sNextPage == "ShopPage") {
			Debug.Log("LoadingPage=> from Fighting_01 to ShopPage, display ZONE_STOREHALF_HALFPAGE");
			
			EUAdPlayer.ADZONE event_id = EUAdPlayer.ADZONE.ZONE_STOREHALF_HALFPAGE;
			EUAdPlayer.Instance.DisplayAdOverlay(event_id);
		}		
	}
	
	// Update is called once per frame
	void Update () {
		
		// The first frame lasts 0.0666 s and later ones 0.0333 s. The animation keeps running
		// after the scene load starts.
		m_fAnimeTimer -= Time.deltaTime;
		if(m_fAnimeTimer <= 0){
			m_fAnimeTimer = 0.0333f;
			if(++m_iCurrentTexture == m_vLoadingAnime.Length)m_iCurrentTexture = 0;
		}
		
		if(m_bLoadingScene)return;
		
		fTimePass += Time.deltaTime;
		
		// The deadline is counted from when the unload finishes. Example: done at 1.2 s with next
		// page MainPage and not Lite gives a load at 5.2 s and a fade from 4.2 s.
		if(m_pRelease != null && m_pRelease.isDone == true) {
			m_pRelease = null;
			System.GC.Collect(0);
			m_fGCTime = fTimePass;
			m_fLoadTime = fTimePass + 3;
			
			if (sNextPage == "ShopPage" || sNextPage == "MainPage" || sNextPage.IndexOf("Fighting") != -1) {
				m_fLoadTime = fTimePass + 4;
				
				if(CommonData.Lite) {
					m_fLoadTime = fTimePass + 5;
				}
			}
		}
		
		if (Input.GetKeyUp(KeyCode.F11)) {

			sNextPage = "Test";
			
		}
		
		// While the static m_bBlock is set, time still passes but the scene change is held back.
		if (m_bBlock) return;
		
		if(fTimePass > m_fLoadTime) {
			if(sNextPage.Length == 0) sNextPage = "MainPage";
			
			// Removing the keys keeps a later loading screen from reusing this target.
			MPlayerPrefab.DeleteKey("NextLoadingPage");			
			MPlayerPrefab.DeleteKey("NextLoadingBKTexture");
			
			// Set before loading so later frames skip all of the timing logic.
			m_bLoadingScene = true;
			EUAdPlayer.Instance.CloseAds();			
			CommonData.LoadScene(sNextPage);
		}else if(m_bFadeOutSE == false && fTimePass > m_fLoadTime - 1) {
			m_bFadeOutSE = true;
			
			SEPlayerManager.FadeOut();
		}
	}
	
	void OnGUI() {
		GUI.matrix = CUICommon.GUIMatrix;
		GUI.DrawTexture(m_rBack, m_tBackTex);
		
		// The group covers the right 30% of the spinner rect and clips the full-size frame drawn
		// at its origin. Example: at x=894, width 120, the group starts at 978, 36 wide, and shows
		// the frame's leftmost 36 pixels.
		Rect r = m_rLoadingAnime;
		float fWidth = r.width*0.3f;
		Rect lr = new Rect(r);
		lr.x = r.max.x - fWidth;
		lr.width = fWidth;
		GUI.BeginGroup( lr );
		lr = new Rect(r);
		lr.x = 0; lr.y = 0;
		GUI.DrawTexture(lr, m_vLoadingAnime[m_iCurrentTexture]);
		GUI.EndGroup();
	}
}
