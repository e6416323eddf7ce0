/*
 * Draws the main menu with Unity's immediate-mode GUI: a background, shop, friend, option and exit
 * buttons, and, through a fade callback, a blinking overlay with a gem button, a hint icon and an
 * operator-dependent extra button. Every navigation button stores its target in the
 * "NextLoadingPage" pref and then loads the LoadingPage scene. Awake creates the player object,
 * Start loads its data, and OnDestroy sends it to K1DBRequest and destroys it. The m_bShowMenu
 * flag, set through ShowMenu, gates the buttons in both GUI methods. The exit path clears it, and
 * the dialog callback QuitGame sets it again.
 */
using UnityEngine;

// Extra function for credit
public class MainPageMenu : MonoBehaviour
{
	public Texture		m_tBackground;
	public Texture		m_tBackgroundAlpha;
	public Texture		m_tExtraBtn;		//other company logo
	
    private Rect m_rShopBtn;
    private Rect m_rFriendBtn;
    private Rect m_rOptionBtn;
    private Rect m_rExitBtn;
	
	//RoleSwitch
	private Rect m_rAchievementBtn = new Rect(180, 515, 82, 68);
	private Rect m_rRoleBtn = new Rect(155, 510, 85, 85); //female
	private Rect m_rRoleBtn1 = new Rect(235, 510, 85, 85); // male
	private Rect m_rRoleBtn_1 = new Rect(160, 515, 75, 75); //grey
	private Rect m_rRoleBtn1_1 = new Rect(240, 515, 75, 75); //grey
	
	private Rect m_rScaleRect = new Rect(0f, 0f, 1.5f, 1.5f);
	
	private bool m_bShowMenu = true;
	
	private Rect		m_rExtraBtn = new Rect(630, 540, 180, 38);
	private GUISkin		guiSkin;
	private CUIFadeInOut m_uiBackAlpha;
	
	public int height;
	public int speed = 380;
	private Rect m_rAchievementHint = new Rect(240f,505,32,32);
	public CMainPlayer	m_PC;
	public bool 		m_bShowAchievementHint = false;
	public Texture		m_tAchievementHint;
	public Texture		m_tUnlockHint;
	public Texture		m_tUnlockHintBack;
	public Texture		m_tUnlockHintTextBack;
	public Texture		m_tUnlockHintLock;
	private string 		m_sUnlockHint;
	private string 		m_sUnlockHintLv;
	
    /// <summary>
    /// Sends the player data through K1DBRequest before destroying the player object that Awake
    /// created; clearing m_PC afterwards keeps the block from running again on the same component.
    /// </summary>
    void OnDestroy()
    {
        if (m_PC)
        {
            K1DBRequest.UpdatePlayerData(m_PC);
            Destroy(m_PC.gameObject);
            m_PC = null;
        }

        MRelease.ClearAllObjectPoint(this);
    }
    void Awake()
    {
        // Awake does not return until CommonData.ReadyToUse is true, so the player object below is
        // created only once shared data is ready.
        while (!CommonData.ReadyToUse)	// wait until everything is load
        {
        }
		// The player gets its own GameObject, so OnDestroy can destroy it separately from this
		// menu.
		GameObject lGO = new GameObject("MainPlayer");
		m_PC = lGO.AddComponent<CMainPlayer>();
    }
    void Start()
    {
		// Background alpha
		m_uiBackAlpha = (CUIFadeInOut)gameObject.AddComponent<CUIFadeInOut>();
		// The fade component calls OnGUI_BackAlpha with its current fade factor, and that method
		// starts each new fade itself, which produces the blink.
		m_uiBackAlpha.m_fnOnGUI = OnGUI_BackAlpha;
		m_uiBackAlpha.Hide();
		
		// Buttons
		guiSkin = gameObject.GetComponent<MainPage>().m_Skin;
		// Each button's width and height come from the normal background texture of its skin
		// style, so a new texture resizes the button. The x positions are fixed, and y is the
		// inspector height field.
		Texture tTemp = guiSkin.GetStyle("ShopBtn").normal.background;
		m_rShopBtn.x = 140;
		m_rShopBtn.y = height;
		m_rShopBtn.width = tTemp.width;
		m_rShopBtn.height = tTemp.height;
		tTemp = guiSkin.GetStyle("FriendBtn").normal.background;
		m_rFriendBtn.x = 320;
		m_rFriendBtn.y = height;
		m_rFriendBtn.width = tTemp.width;
		m_rFriendBtn.height = tTemp.height;
		tTemp = guiSkin.GetStyle("OptionBtn").normal.background;
		m_rOptionBtn.x = 500;
		m_rOptionBtn.y = height;
		m_rOptionBtn.width = tTemp.width;
		m_rOptionBtn.height = tTemp.height;
		tTemp = guiSkin.GetStyle("ExitBtn").normal.background;
		m_rExitBtn.x = 680;
		m_rExitBtn.y = height;
		m_rExitBtn.width = tTemp.width;
		m_rExitBtn.height = tTemp.height;
		
		//Extra Page Btn
		if(CommonData.Operator != CommonData.OPERATOR.OPERATOR_KR && CommonData.Operator != CommonData.OPERATOR.OPERATOR_JP)
		{
			m_rExtraBtn.x = 680;
			m_rExtraBtn.y = 515;
			m_rExtraBtn.width = 189;
			m_rExtraBtn.height = 67;
		}
		
		// With the friend button hidden, the option button moves from 500 to 410 to close the gap
		// beside shop at 140.
		if(!CommonData.UseFriend)
		{ 
			m_rOptionBtn.x = 410;
			m_rExitBtn.x = 680;
		}
			
		if(CommonData.Operator == CommonData.OPERATOR.OPERATOR_EU)
		{
			m_tExtraBtn = Resources.Load("ScenePageData/MainPage/OperatorBased/EU/thumbr-T") as Texture2D;
		}
		
		// Data
        m_PC.LoadData();
        m_PC.SwitchKnightMode(false);
        m_PC.ActiveModel(false);
    }

    void Update()
    {
    }
	
	void OnGUI()
	{
		// Skin and matrix are global GUI state, so they are set again on every call before
		// anything is drawn.
		GUI.skin = guiSkin;
		GUI.matrix = CUICommon.GUIMatrix;
		useGUILayout = false;
		
		// The background is drawn before the visibility check, so it stays on screen while the
		// buttons are hidden during the quit dialog.
		GUI.DrawTexture(new Rect(0, 0, m_tBackground.width, m_tBackground.height), m_tBackground);
		
        if (!m_bShowMenu) return;
		
		// Small Buttons
		// Shop
		if(GUI.Button(m_rShopBtn, string.Empty, "ShopBtn"))
		{
			MPlayerPrefab.SetString("NextLoadingPage", "ShopPage");
			if(CommonData.UseMADS)
				EUAdPlayer.Instance.CloseAds();
			CommonData.LoadScene("LoadingPage");
		}
		
		// Friend
		if(CommonData.UseFriend && GUI.Button(m_rFriendBtn, string.Empty, "FriendBtn"))
		{
			if(CommonData.UseGooglePlayGame)
			{
				CUISystemMsg.Popup(100003); //Google account is needed to use friend function
			}
			else if(!DBCommon.IsConnectedToInternet)
			{
				ServerInterface.MessageBox(CommonData.UIContent(100013), CommonData.UIContent(100014));
			}
			else if(!K1DBRequest.IsLoggedInGameCenter)
			{
				if(CommonData.Operator == CommonData.OPERATOR.OPERATOR_EU)
				{
					IFacebook.Instance.StartAuthorize();
				}
				else if(CommonData.UseGooglePlayGame)
				{
					CUISystemMsg.Popup(100016);
				}
				else
				{
					CUISystemMsg.Popup(100015);
				}
			}
			else if(!K1DBRequest.IsLoggedInK1Server)
			{
				// This click only starts the login; a later click, once logged in, reaches the
				// navigation branch.
				K1DBRequest.Login();
				CUISystemMsg.Popup(100012);
			}
			else
			{
				MPlayerPrefab.SetString("NextLoadingPage", "FriendPage");
				if(CommonData.UseMADS)
					EUAdPlayer.Instance.CloseAds();
				CommonData.LoadScene("LoadingPage");
			}
		}
		
		// Option
		if(GUI.Button(m_rOptionBtn, string.Empty, "OptionBtn"))
		{
			MPlayerPrefab.SetString("NextLoadingPage", "OptionPage");
			if(CommonData.UseMADS)
				EUAdPlayer.Instance.CloseAds();
			CommonData.LoadScene("LoadingPage");
		}
		
		// Exit Game
		if(GUI.Button(m_rExitBtn, string.Empty, "ExitBtn") ||
					(!CommonData.pcMode && Event.current.keyCode == KeyCode.Escape &&
					Event.current.type == EventType.KeyDown))
		{
			CUICheckDialogSmall.Popup(null, CommonData.UIContent(4100), CommonData.UIContent(4101), 
							CommonData.UIContent(4102), QuitGame);	
			// Hiding the buttons stops further clicks while the dialog is open; QuitGame shows
			// them again.
			ShowMenu(false);
		}
    }
	
    /// <summary>
    /// Dialog callback. The menu comes back in every case, but the game exits only when click is
    /// true, after the prefs are saved.
    /// </summary>
    void QuitGame(bool click)
    {
        ShowMenu(true);
        if (!click)	return;

        MPlayerPrefab.Save();
		if(CommonData.Operator == CommonData.OPERATOR.OPERATOR_MM)
		{
			CmBillingAndroid.Instance.ExitWithUI();	
		}
		else
		{
        	Application.Quit();
		}
		
    }
    /// <summary>
    /// Each time the factor reaches 0 a fade-in starts, and each time it reaches 1 a fade-out
    /// starts. The random argument is clamped to 0.1–1.0, so a roll of 0.04 becomes 0.1.
    /// </summary>
    void OnGUI_BackAlpha(float fFadeFactor)
    {
		GUI.skin = guiSkin;
        GUI.DrawTexture(new Rect(0, 0, m_tBackgroundAlpha.width, m_tBackgroundAlpha.height), m_tBackgroundAlpha);
        // Random blink
        if (fFadeFactor <= 0.0f)
		{
            m_uiBackAlpha.FadeIn(Mathf.Clamp(Random.value, 0.1f, 1.0f));
		}
        else if (fFadeFactor >= 1.0f)
		{
            m_uiBackAlpha.FadeOut(Mathf.Clamp(Random.value, 0.1f, 1.0f));
		}
		
		GUI.color = Color.white;
        if (!m_bShowMenu) return;
		
		// The button finds a GameObject named GemsMenu with a GemsMenu component at click time, so
		// one must exist in the scene.
		if(GUI.Button(new Rect(200f, 500f, 90f, 90f),
			Resources.Load<Texture>("Texture/gem_glow"), GUIStyle.none))
		{
			GameObject.Find("GemsMenu").GetComponent<GemsMenu>().ShowMenu(true);
		}
			
		// The hint icon sits beside the gem button whenever gems are available or the achievement
		// hint flag is set.
		if(GemsMenu.gemsAvailable || m_bShowAchievementHint)
		{
			GUI.DrawTexture(new Rect(260f, 505f, 32f, 32f), m_tAchievementHint);
		}

        // Credit page
		if(CommonData.Operator == CommonData.OPERATOR.OPERATOR_KR || CommonData.Operator == CommonData.OPERATOR.OPERATOR_JP)
		{
			if(GUI.Button(m_rExtraBtn, string.Empty, "ExtraBtn"))
			{
				Application.OpenURL("http://m.partner.example");
			}
		}
		else if(CommonData.Operator == CommonData.OPERATOR.OPERATOR_EU)
		{
			m_rExtraBtn = new Rect(m_rExitBtn.x + 50, m_rExitBtn.y - 150, m_tExtraBtn.width, m_tExtraBtn.height);
			GUI.DrawTexture(m_rExtraBtn, m_tExtraBtn);
			if(GUI.Button(m_rExtraBtn, string.Empty, GUIStyle.none))
			{
				EUAdPlayer.Instance.ButtonRegister();
			}
		}
		else if(CommonData.Operator != CommonData.OPERATOR.OPERATOR_WO)
		{
			if(GUI.Button(m_rExtraBtn, string.Empty, "ISLogoBtn"))
			{
				Application.OpenURL("http://www.publisher.example");
			}
		}
    }
    //----------------------------
    // Public functions
    //----------------------------
    public void ShowMenu(bool b)
    {
        m_bShowMenu = b;
    }
	/// <summary>
	/// Saves the mode, then equips head, back and horse for mode 0 or 1, with defaults taken from
	/// misc table entry 11001. Mode 0 skips the back item in suit mode. Other mode values only
	/// save, mark the data dirty and send the message.
	/// </summary>
	public void SwitchRoleMode(int mode)
	{
		MPlayerPrefab.SetInt("RoleMode", mode);
		
		if (mode==0)
		{
			EquipItem("Role0_Head", CommonData.m_pMiscTable.m_mapEntry[11001].m_Params[1]);
			if(!m_PC.IsSuitMode())
				EquipItem("Role0_Back", CommonData.m_pMiscTable.m_mapEntry[11001].m_Params[5]);
			EquipItem("Role0_Horse", CommonData.m_pMiscTable.m_mapEntry[11001].m_Params[6]);
		}
		else if (mode==1)
		{
			EquipItem("Role1_Head", 30904);
			EquipItem("Role1_Back", CommonData.m_pMiscTable.m_mapEntry[11001].m_Params[5]);
			EquipItem("Role1_Horse", CommonData.m_pMiscTable.m_mapEntry[11001].m_Params[6]);
		}
		
		m_PC.ActiveModel(false);
		m_PC.SaveData();
		
		//set dirty flags
		K1DBRequest.IsPlayerDataDirty = K1DBRequest.IsPvpDataDirty = true;
		
		//notify SFX change by sending message
		SendMessage("SwitchSFX", mode);
	}
	/// <summary>
	/// The item ID saved under key wins over defaultItem. If the bag lacks that ID, one copy is
	/// added first, so EquipItem always equips an item the player owns.
	/// </summary>
	public void EquipItem(string key, int defaultItem)
	{
		//check player has this item, if not, have one
		int iItemID = MPlayerPrefab.GetInt(key, defaultItem);
		if(!m_PC.m_pItemBag.HaveItem(iItemID))
			m_PC.m_pItemBag.AddItem(iItemID, 1);
		m_PC.EquipItem(iItemID);
	}
}
