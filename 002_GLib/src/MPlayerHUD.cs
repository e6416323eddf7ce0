/*
 * Draws the player's board with the level, three currency counts and a back button that moves to
 * another scene through the loading page. Awake turns the layout positions into absolute ones by
 * adding the HUD origin, so the origin must be set before Awake. When the back action fires,
 * LoadLoadingTexture arms a full-screen overlay. OnGUI then draws that overlay instead of the HUD
 * and starts the scene change once.
 */
using UnityEngine;

public class MPlayerHUD : MonoBehaviour
{
	public CMainPlayer		m_PC;
	public GUISkin			guiSkin;
	public int				guiDepth;

	public Vector2			m_HUDPos				= new Vector2(610, 40);
		
	public Texture			m_tBoardTexture;
	
	private Rect			m_rLv					= new Rect(72, 78, 0, 0);
	private string			m_sLv;
	
	public Texture			m_tDiamond;
	public Texture			m_tFriend;
	public Texture			m_tSilver;
	
	private Vector2			m_DiamondPos			= new Vector2(117,40);
	private Vector2			m_FriendPos				= new Vector2(117,71);
	private Vector2			m_SilverPos				= new Vector2(117,102);
	
	private Rect			m_rDiamondNum;
	private Rect			m_rFriendNum;
	private Rect			m_rSilverNum;
	
	public string	BackScene;	
	private bool WaitForExist = false;
	
	public bool 	m_bIsAutoDrawUI = true;
	
	private bool	DrawLoadingTex = false;
	private Texture			m_tBackTex;
	private Rect			m_rBack;
	
	private Rect			m_rBackBtn				= new Rect( 280, 97, 96,96 );
	
	public bool m_bStopExit=false;
	
	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}

	void Awake()
    {
		// Each count label sits 40 to the right of and 10 below its icon. With the default origin
		// (610,40), the diamond icon lands at (727,80) and its label at (767,90).
		m_rLv.x += m_HUDPos.x;
		m_rLv.y += m_HUDPos.y;
		
		m_DiamondPos.x += m_HUDPos.x;
		m_DiamondPos.y += m_HUDPos.y;
		m_rDiamondNum.x += m_DiamondPos.x+40;
		m_rDiamondNum.y += m_DiamondPos.y+10;
		
		m_FriendPos.x += m_HUDPos.x;
		m_FriendPos.y += m_HUDPos.y;
		m_rFriendNum.x += m_FriendPos.x+40;
		m_rFriendNum.y += m_FriendPos.y+10;
		
		m_SilverPos.x += m_HUDPos.x;
		m_SilverPos.y += m_HUDPos.y;
		m_rSilverNum.x += m_SilverPos.x+40;
		m_rSilverNum.y += m_SilverPos.y+10;
		
        m_rBackBtn.x += m_HUDPos.x;
        m_rBackBtn.y += m_HUDPos.y;
		m_rBackBtn.width=96;
		m_rBackBtn.height=96;
    }
    
    void Start()
    {
    	
    }
	
	public void SetPlayer( CMainPlayer pc )
	{
		m_PC = pc;
		m_sLv = m_PC.LV.ToString();
	}
	
	void Update()
	{
	}
	
	public void GUIDraw()
	{
		GUI.depth = guiDepth;
		if( guiSkin )
		{
			GUI.skin = guiSkin;
		}
		
		GUI.matrix = CUICommon.GUIMatrix;
		
		CUICommon.DrawTexture( m_tBoardTexture, m_HUDPos);
				
		{
			// The back action comes from the on-screen button, from the gamepad start button when
			// a joystick is in use, or from Escape outside PC mode.
			if (GUI.Button(m_rBackBtn, "", "BackBtn")
			|| (CommonData.UseJoystick && CDaemon<CGamePadController>.Instance.StartPress()) ||
			(!CommonData.pcMode && Input.GetKeyDown(KeyCode.Escape)))
			{	
				if( m_bStopExit==false)
				{
				LoadLoadingTexture();
				}
			}
		}
		
		if (m_PC != null)
		{
			CUICommon.DrawLabel(m_rLv, m_PC.LV.ToString(), "LvText");
			
			CUICommon.DrawTexture( m_tDiamond, m_DiamondPos);
			CUICommon.DrawTexture( m_tFriend, m_FriendPos);
			CUICommon.DrawTexture( m_tSilver, m_SilverPos);
			
			// N0 formats the counts with group separators and no decimals.
			CUICommon.DrawLabel(m_rDiamondNum, m_PC.Money.ToString("N0"), "MoneyText");
			CUICommon.DrawLabel(m_rFriendNum, m_PC.FriendPoint.ToString("N0"), "MoneyText");
			CUICommon.DrawLabel(m_rSilverNum, m_PC.Silver.ToString("N0"), "MoneyText");
		}
	}
	
	public void GUIDrawLoadinTexture()
	{		
		GUI.depth = -10000;
		GUI.matrix = CUICommon.GUIMatrix;	
		
		GUI.DrawTexture(m_rBack, m_tBackTex);
	}
	
    void OnGUI()
    {
		if( DrawLoadingTex == true )
		{
			GUIDrawLoadinTexture();
			
			// OnGUI can run several times per frame, so this flag makes the save and the scene
			// load happen once while the overlay keeps being drawn.
			if( !WaitForExist )
			{
				if( m_PC != null )
				{
					m_PC.m_AchievementCheck.SaveAchievementPercent();
				}
					
				MPlayerPrefab.SetString( "NextLoadingPage", BackScene );
				
				CommonData.LoadScene( "LoadingPage" );
				
				WaitForExist = true;
			}
			
			return;
		}
		if( m_bIsAutoDrawUI)
		{
	        GUIDraw();
		}
    }
	
	void LoadLoadingTexture()
	{	
		string lang = MutiLanguage.GetCurLanguage();
		
		// Falls back to the ENG folder when the current language has no texture. The overlay size
		// comes from whichever path was tried last, and its origin stays at zero.
		string path = "ScenePageData/LoadingPage/" + lang + "/" + "003";
		
		m_tBackTex = (Texture) Resources.Load (path, typeof(Texture));
		
		if(m_tBackTex == null)
		{
			path = "ScenePageData/LoadingPage/ENG/" + "003";
			m_tBackTex = Resources.Load(path, typeof(Texture)) as Texture;
		}
		
		m_rBack.width = Texture2DExt.WidthOrg(path);
		
		m_rBack.height = Texture2DExt.HeightOrg(path);
		
		DrawLoadingTex = true;
		
		LoadingPage.textureIndex = 2;
	}
}
