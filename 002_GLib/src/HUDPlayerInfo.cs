/*
 * Shows the player's diamond, friend point and silver values with icons, plus Back and Home
 * buttons, only between Open and Close. Awake turns the panel-relative positions into absolute
 * ones after CUICommon.NearScreen adjusts the panel origin. Back sends the message named in
 * BackBtnEventFunction to the root object. Home first asks for confirmation and blocks shopping on
 * the FightingShop controller while the dialog is open.
 */
using UnityEngine;

public class HUDPlayerInfo : MonoBehaviour
{
    public Vector2 m_HUDPos = new Vector2(695f, 30f);

    /// 다이아몬드, 친구포인트, 실버 그림 좌표
    private Vector2 m_DiamondPos = new Vector2( 45f, 30f );
    private Vector2 m_FriendPos = new Vector2( 45f, 62f );
    private Vector2 m_SilverPos = new Vector2( 45f, 94f );

    /// 다이아몬드, 친구포인트, 실버를 뿌리기 위해서 플레이어 정보가 필요함
    public CMainPlayer    m_PC;    // HUD 플레이어 정보

    /// 심플 GUI를 위해서
    public GUISkin guiSkin;

    public Texture m_tBoardTexture;   // 전체 게시판
    public Texture m_tDiamond;     // 다이아몬드 그림
    public Texture m_tFriend;     // 친구 포인트 그림
    public Texture m_tSilver;     // 실버 그림

    private Rect m_rBackBtn = new Rect(203f, -20f, 96f, 96f);    ///< 뒤로가기 버튼
    private Rect m_rHomeBtn = new Rect(197f, 75f, 104f, 102f);    ///< 마을로 나가기 버튼

    private Rect m_rDiamondNum;
    private Rect m_rFriendNum;
    private Rect m_rSilverNum;

    public string BackBtnEventFunction;
    public string HomeBtnEventFunction;

    private bool bVisible;

    //------------------------------------------------------------------------------------------
    HUDShopController pHUDShopController;
    /// <summary>
    /// Looked up by the object name FightingShop and cached; while it is not found, each access
    /// searches again.
    /// </summary>
    private HUDShopController HUDShopCtrl
    {
        get
        {
            if(pHUDShopController == null)
            {
                var pShops = GameObject.Find("FightingShop");
                if(pShops)
                {
                    pHUDShopController = pShops.GetComponent<HUDShopController>();
                }
            }

            return pHUDShopController;
        }
    }

    void Awake()
    {
        float dh_value = (float)Screen.height / (float)Screen.width;
        // True for screens wider than 4:3: for example, 1080/1920 = 0.5625 is below 0.75.
        // NearScreen uses this flag to adjust the panel origin.
        bool bool_value = dh_value < 0.75;

        Rect hud_pos = new Rect(m_HUDPos.x, m_HUDPos.y, 0, 0);
        /// HUD 위치 조정
        hud_pos = CUICommon.NearScreen(hud_pos, bool_value);
        m_HUDPos.x = hud_pos.x;
        m_HUDPos.y = hud_pos.y;

        /// 다이아몬드 좌표
        m_DiamondPos.x += m_HUDPos.x;
        m_DiamondPos.y += m_HUDPos.y;

        /// 다이아몬드 값 좌표
        m_rDiamondNum.x += m_DiamondPos.x + 40f;
        // Label rects start at zero, so these additions place each one 40 right of and 7 below its
        // icon. If NearScreen kept (695, 30), the diamond icon sits at (740, 60) and its value at
        // (780, 67).
        m_rDiamondNum.y += m_DiamondPos.y + 7f;



        /// 친구포인트 좌표
        m_FriendPos.x += m_HUDPos.x;
        m_FriendPos.y += m_HUDPos.y;

        /// 친구포인트 값 좌표
        m_rFriendNum.x += m_FriendPos.x + 40f;
        m_rFriendNum.y += m_FriendPos.y + 7f;




        /// 실버 좌표
        m_SilverPos.x += m_HUDPos.x;
        m_SilverPos.y += m_HUDPos.y;

        /// 실버 값 좌표
        m_rSilverNum.x += m_SilverPos.x + 40f;
        m_rSilverNum.y += m_SilverPos.y + 7f;



        /// 뒤로, 마을 버튼 좌표
        m_rBackBtn.x += m_HUDPos.x;
        m_rBackBtn.y += m_HUDPos.y;

        m_rHomeBtn.x += m_HUDPos.x;
        m_rHomeBtn.y += m_HUDPos.y;
    }

    // Use this for initialization
    void Start( )
    {
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint( this );
    }
	
	// Update is called once per frame
	void Update( )
    {

    }

    void OnGUI()
    {
        if (!bVisible)
            return;

        // Unity draws lower depth values on top, so a value this close to int.MinValue keeps the
        // panel above OnGUI scripts with higher depth.
        GUI.depth = -2147483640;

        if ( guiSkin )
        {
            GUI.skin = guiSkin;
        }

        GUI.matrix = CUICommon.GUIMatrix;

        CUICommon.DrawTexture( m_tBoardTexture, m_HUDPos );

        if (m_PC != null)
        {
            // 각각의 그림 뿌리고
            CUICommon.DrawTexture( m_tDiamond, m_DiamondPos );
            CUICommon.DrawTexture( m_tFriend, m_FriendPos );
            CUICommon.DrawTexture( m_tSilver, m_SilverPos );

            // 수치 뿌림
            CUICommon.DrawLabel( m_rDiamondNum, m_PC.Money.ToString( "N0" ), "MoneyText" );
            CUICommon.DrawLabel( m_rFriendNum, m_PC.FriendPoint.ToString( "N0" ), "MoneyText" );
            CUICommon.DrawLabel( m_rSilverNum, m_PC.Silver.ToString( "N0" ), "MoneyText" );
        }


        // 뒤로가기 버튼
        if ( GUI.Button( m_rBackBtn, "", "BackBtn" ) )
        {
            transform.root.SendMessage(BackBtnEventFunction, SendMessageOptions.DontRequireReceiver);
        }

        // 집으로 버튼
        if ( GUI.Button( m_rHomeBtn, "", "HomeBtn" ) )
        {
            // Shopping is blocked only when Popup returns true; the callback below turns it back
            // on.
            if ( CUICheckDialogSmall.Popup(null, CommonData.UIContent( 4100 ), CommonData.UIContent( 4101 ), CommonData.UIContent( 4102 ), _OnClickQuitFight ) )
            {
                HUDShopCtrl.m_bCanShop = false;
            }
        }
    }

    public void Open(CMainPlayer pc)
    {
        m_PC = pc;
        bVisible = true;
    }

    public void Close()
    {
        m_PC = null;
        bVisible = false;
    }

    /// <summary>
    /// Receives the dialog result: only a confirmation sends the Home message, but shopping is
    /// re-enabled in both cases.
    /// </summary>
    private void _OnClickQuitFight(bool result)
    {
        if ( result )
        {
            transform.root.SendMessage( HomeBtnEventFunction, SendMessageOptions.DontRequireReceiver );
        }
        HUDShopCtrl.m_bCanShop = true;
    }
}
