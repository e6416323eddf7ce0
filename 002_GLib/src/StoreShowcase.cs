/*
 * Builds and draws the store's item showcase: a row of category tabs linked to a grid of item
 * cards, plus a popup board for the one card the player tapped. ChangedCategory reads StorePage's
 * focused category, rebuilds the tab textures and one list of CShowcaseEntry per tab column from
 * the store table, and then sizes both scroll menus. The two CUIScrollMenu components call back
 * here to draw each cell, and each menu's horizontal drag is mirrored onto the other so tab and
 * card columns stay in step. Tapping a card sets m_pPopShowcase, which hides the grid cards and
 * makes the board callback draw the popup with its buttons. Purchases and actions go out by
 * SendMessage, and "new" badges are tracked per column and cleared when the player leaves a tab.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;


/// <summary>
/// Must share its GameObject with StorePage, because PC and FocusedCategory fetch StorePage through
/// GetComponent, and the SendMessage calls below reach only components on this same GameObject.
/// </summary>
public class StoreShowcase : MonoBehaviour {
	
	// UIContent ids of the item stat labels
	enum UI_TEXT_IN_STRING_TABLE {
		/// <summary>
		/// The later members count up by one from here, so eAttack is 1301 and eMoveSpeed is 1306;
		/// _AddShowcaseItem passes these values to CommonData.UIContent to get each stat's label
		/// text.
		/// </summary>
		eHitPoint = 1300,
		eAttack,
		eDefense,
		eAngryMeter,
		eKnightMeter,
		eAttackSpeed,
		eMoveSpeed,
	};

	/// <summary>
	/// When set, it is assigned to GUI.skin at the start of OnGUI and of the tab and card
	/// callbacks, so that named styles such as "StealthBtn" resolve against it.
	/// </summary>
	public  GUISkin     m_Skin 				 = null;
	public int          guiDepth              = 0;
    /// <summary>
    /// OnGUI switches to this depth before drawing the arrows; in Unity's GUI a lower depth is
    /// drawn on top, so -1 puts the arrows above the default depth of 0.
    /// </summary>
    public int          guiDepthArrow         = -1;
	public bool         guiLayout             = false;

    private MPlayerViewer m_pPlayerView;

    /// <summary>
    /// The outer index is the tab column, in the same order in which ChangedCategory adds the tab
    /// textures; the inner index is the card row in that column. Each _AddShowcaseItem call appends
    /// exactly one column.
    /// </summary>
    private List<List<CShowcaseEntry>>  m_vShowcase     = new List<List<CShowcaseEntry>>();
    /// <summary>
    /// Null means the grid is showing. When it is non-null, OnShopScrollMenuGUI and
    /// OnShopScrollMenuGUIEnd return early and OnShowcaseBoardGUI draws this entry as the popup.
    /// </summary>
    private CShowcaseEntry              m_pPopShowcase  = null;
    /// <summary>
    /// Set by BoughtItem. BuyItem compares the requested store id against it, so buying the same
    /// store id again in a row skips the confirmation dialog.
    /// </summary>
    private int                         m_iPrevBuyItemID = 0;	//避免連續二次購買的彈出確認視窗
    /// <summary>
    /// The tab column that was current the last time _CheckToggleNew ran; a difference from the
    /// menu's current column means the player left that tab, so its badge is cleared.
    /// </summary>
    private int                         m_iLastTypeColIdx = 0;

    /// <summary>
    /// Indexes 0 to 3 are used as the left, right, up and down arrows, and Awake reads all four
    /// sizes, so the array needs at least four textures.
    /// </summary>
    public Texture[]    m_Arrow;
    private Rect        m_TypeArrowLeft;
    private Rect        m_TypeArrowRight;
    private Rect        m_rShowcaseArrowUp;
    private Rect        m_rShowcaseArrowDown;

    /// <summary>
    /// Drives the tab strip; its column count equals the number of tabs added by ChangedCategory.
    /// </summary>
    private CUIScrollMenu   m_uiTypeScrollMenu;
	/// <summary>
	/// Drives the card grid; it has the same column count as the tab menu and as many rows as the
	/// longest column of m_vShowcase.
	/// </summary>
	private	CUIScrollMenu	m_uiShopScrollMenu;

    /// <summary>
    /// Holds the unselected tab textures, taken from the even positions of each type texture array
    /// by _AddTypeListItem, one per tab column.
    /// </summary>
    private List<Texture>   m_vTypeMenuItem = new List<Texture>();
    /// <summary>
    /// Holds the selected tab textures from the odd positions, kept index-parallel with
    /// m_vTypeMenuItem.
    /// </summary>
    private List<Texture>   m_vSelectedTypeMenuItem = new List<Texture>();
    /// <summary>
    /// Covers one whole tab cell in the cell's own coordinates, so the button over each tab matches
    /// the menu's grid size.
    /// </summary>
    private Rect            m_rTypeBtnRect;

    /// <summary>
    /// Serves as both the card background rect and the card's tap area, in the card cell's local
    /// coordinates.
    /// </summary>
    public Rect             m_rShopEntryBtnRect;
    /// <summary>
    /// A scratch rect reused by _DrawTexture and the popup's compare labels so these draws create
    /// no new Rect each frame.
    /// </summary>
    private Rect            m_rTempRect;
    /// <summary>
    /// Marks where the chain texture is drawn inside a card cell; it connects a card to the row
    /// below and is skipped on the last card of a column.
    /// </summary>
    private Vector2         m_vChainsTexturePos = new Vector2( 112.0f, 130.0f );
    /// <summary>
    /// This rect and the ones below it up to m_rLocked are positions inside one card cell, not
    /// screen positions.
    /// </summary>
    private Rect            m_rItemName         = new Rect( 128.0f, 9.0f,   370.0f, 26.0f );
    private Rect            m_rIconRect         = new Rect( 18.0f, 13.0f,   110.0f, 110.0f );
    private Rect            m_rIconCoverRect    = new Rect( 5.0f, 3.0f,     130.0f, 130.0f );
    private Rect            m_rStateRect        = new Rect( 17.0f, 91.0f,   120.0f, 42.0f );
    private Rect            m_rLvLimit          = new Rect( 130.0f, 34.0f,  0.0f,   0.0f );
    private Rect            m_rCostIcon         = new Rect( 271.0f, 30.0f,  36.0f, 30.0f );
    private Rect            m_rCost             = new Rect( 310.0f, 34.0f,  256.0f, 32.0f );
    private Rect            m_rItemTip          = new Rect( 130.0f, 58.0f,  260.0f, 60.0f );
    private Rect            m_rItemNums         = new Rect(  91.0f, 56.0f,  58.0f,  58.0f );
    private Rect            m_rItemCount        = new Rect( 368.0f, 65.0f,  64.0f,  64.0f );
    private Rect            m_rLocked           = new Rect( 30.0f, 12.0f,  100.0f, 30.0f );
    public List<int>        m_RoleArmorsMapping = new List<int>() {0,5};//古銅老紅 古銅頭青古金藍

    public Texture          m_tShopEntry;
    public Texture          m_tChainsTexture;
    public Texture			m_tShopIconCover;
    public Texture          m_tToggleNewIcon;
    /// <summary>
    /// One rect per stat line on a card. Stats beyond the array's length are not drawn, and the
    /// rects are passed by ref, so DrawFlexibleLabel may change their size for later frames.
    /// </summary>
    public Rect[]           m_rParams;

    /// <summary>
    /// Each of these arrays holds texture pairs, normal then selected, so every two textures make
    /// one tab.
    /// </summary>
    public Texture[]        m_TypeAll;
    public Texture[]        m_TypeSale;
    public Texture[]        m_TypeCommon;
    public Texture[]        m_TypeWeapons;
    public Texture[]        m_TypeArmors;
    public Texture[]        m_TypeArmorsFemale;
    public Texture[]        m_TypeItems;
    public Texture[]        m_TypeBanks;

    private StoreShowcaseBoard  m_pShowcaseBoard;
    public Texture              m_ShowcaseBoard;
    public Texture              m_ShowcaseChain;
    public Texture				m_ShowcaseIconCover;
	public Texture				m_ShowcaseSkillIconCover;
    public Texture              m_ShowcaseItemCount;
    public Texture              m_ShowcaseItemNumber;
    public Texture[]            m_ShowcaseEquipSet;
    public Texture[]            m_ShowcaseCostIcon;
    public Texture              m_ShowcaseTapjoyBtn;
    public Texture              m_ShowcaseDeleteLine;

    /// <summary>
    /// One rect per stat line on the popup board, passed by ref like m_rParams; stat lines beyond
    /// its length are not drawn.
    /// </summary>
    public  Rect[]              m_rShowcaseParams;

    private ScrollPoints        m_pScrollPoints;
    /// <summary>
    /// The origin of the popup group. The other m_rShowcase rects are relative to it, which is why
    /// _CheckClosePopShowcase adds this x and y before it hit-tests the buttons.
    /// </summary>
    private Rect                m_rShowcasePos          = new Rect(  28.0f, 295.0f, 448.0f, 345.0f );
    private Rect                m_rShowcaseItemName     = new Rect(  30.0f,  12.0f, 370.0f,  40.0f );
    private Rect                m_rShowcaseLvLimit      = new Rect( 430.0f,  20.0f,   0.0f,   0.0f );
    private Rect                m_rShowcaseIcon         = new Rect(  21.0f,  48.0f, 170.0f, 170.0f );
    private Rect                m_rShowcaseIconCover    = new Rect(   7.0f,  38.0f, 180.0f, 180.0f );
    private Rect                m_rShowcaseItemNum      = new Rect( 150.0f, 160.0f,  58.0f,  58.0f );
    private Rect                m_rShowcaseOWN          = new Rect( 290.0f, 180.0f,  60.0f,  20.0f );
    private Rect                m_rShowcaseItemCount    = new Rect( 360.0f, 160.0f,  64.0f,  64.0f );
    private Rect                m_rShowcaseState        = new Rect(  30.0f, 175.0f, 114.0f,  38.0f );
    private Rect                m_rShowcaseCostIcon     = new Rect( 215.0f,  45.0f,  40.0f,  34.0f );
    private Rect                m_rShowcaseCost         = new Rect(   0.0f,  50.0f, 256.0f,  32.0f );
    private Rect                m_rShowcaseTip          = new Rect(  30.0f, 220.0f, 380.0f,  60.0f );
    private Rect                m_rShowcasePreview      = new Rect(  55.0f, 285.0f, 160.0f,  60.0f );
    private Rect                m_rShowcaseBuy          = new Rect( 230.0f, 285.0f, 160.0f,  60.0f );
    private Rect                m_rShowcaseEquip        = new Rect(  55.0f, 285.0f, 160.0f,  60.0f );
    private Rect                m_rShowcaseLocked       = new Rect(  90.0f,  52.0f, 200.0f,  60.0f );
    private Rect                m_rShowcaseTapjoy       = new Rect( 120.0f, 265.0f, 200.0f,  70.0f );
    /// <summary>
    /// The badge position inside a tab cell.
    /// </summary>
    private Rect                m_rToggleNew            = new Rect( 100.0f,  10.0f,  32.0f,  32.0f );
	
    /// <summary>
    /// Keyed by the column's type string. ChangedCategory never clears this dictionary, so once a
    /// key is set to false its badge stays hidden through every later rebuild. Keys are built from
    /// the category name plus the search type name, so the several part columns of one category
    /// share a single key.
    /// </summary>
    private Dictionary<string, bool>    m_dToggleNewType = new Dictionary<string, bool>();		//可否被清除的標記
    /// <summary>
    /// Holds the type string of each column, index-parallel with m_vShowcase and m_bToggleNew, so
    /// _ClearToggleNew can find the dictionary key for a column.
    /// </summary>
    private List<string>                m_liToggleNewType = new List<string>();					//type名，因為只用一次之後就全以清除標記決定，可反覆用

    /// <summary>
    /// Holds the per-column badge flags, rebuilt by each ChangedCategory and set to false by
    /// _ClearToggleNew.
    /// </summary>
    private List<bool>  m_bToggleNew = new List<bool>();                                        //bool list決定是否passe的特殊需求要顯示new，會被清除

    /// <summary>
    /// Holds the store id waiting on a confirmation dialog between BuyItem or BuyItemInTStore and
    /// the _BuyItem callback.
    /// </summary>
    private int shopping_item_id;

    private IAppStore m_pAppStore;
    /// <summary>
    /// Looks up the GameObject named "AppStore" on first use and keeps its IAppStore component for
    /// later calls.
    /// </summary>
    private IAppStore AppStore {
        get {
            if(m_pAppStore==null) {
                GameObject appStore = GameObject.Find( "AppStore" );
                m_pAppStore = appStore.GetComponent("IAppStore") as IAppStore;
            }
            return m_pAppStore;
        }
    }

    // Refactored: change to a lazy initialization
    CMainPlayer m_pPC = null;
	/// <summary>
	/// Fetches the player from StorePage on first access and keeps it; OnDestroy drops the
	/// reference.
	/// </summary>
	CMainPlayer PC {
		get {
			if(m_pPC == null) {
				m_pPC = GetComponent<StorePage>().m_PC;
			}
			return m_pPC;
		}
	}
	/// <summary>
	/// Read from StorePage on every access rather than kept, so a category change there is seen on
	/// the next call.
	/// </summary>
	int FocusedCategory {
		get {
			return GetComponent<StorePage>().m_iFocusedCategory;
		}
	}

	/// <summary>
	/// Drops the player reference and hands this object to MRelease.ClearAllObjectPoint.
	/// </summary>
	void OnDestroy() {
		m_pPC = null;
		MRelease.ClearAllObjectPoint( this );
	}

#region MonoBehaviour function
	/// <summary>
	/// Hooks the tab menu, card menu and popup board callbacks to this class and places the four
	/// arrows. Each arrow's position is an offset from the centre of the CUICommon base resolution,
	/// and its size is the size of its texture.
	/// </summary>
	void Awake() {
		while( !CommonData.ReadyToUse ) {}
		Vector2 vCenter = new Vector2( CUICommon.BaseX / 2, CUICommon.BaseY / 2 );
        m_uiTypeScrollMenu = (CUIScrollMenu)GameObject.Find( "TypeScrollMenu" ).GetComponent( "CUIScrollMenu" );
        m_uiTypeScrollMenu.m_fnOnGUI   = OnTypeScrollMenuGUI;
        m_uiTypeScrollMenu.m_fnOnMoved = OnTypeScrollMenuMove;

        m_uiShopScrollMenu = (CUIScrollMenu)GameObject.Find( "ShopScrollMenu" ).GetComponent("CUIScrollMenu");
        m_uiShopScrollMenu.m_fnOnGUIBegin    = OnShopScrollMenuGUIBegin;
        m_uiShopScrollMenu.m_fnOnGUI         = OnShopScrollMenuGUI;
        m_uiShopScrollMenu.m_fnOnGUIEnd      = OnShopScrollMenuGUIEnd;
        m_uiShopScrollMenu.m_fnOnMoved       = OnShopScrollMenuMove;
        // Lets the card grid be dragged vertically at all times.
        m_uiShopScrollMenu.bAlwaysDraggableY = true;

        m_pShowcaseBoard = GameObject.Find( "ShowcaseBoard" ).GetComponent<StoreShowcaseBoard>();
        m_pShowcaseBoard.m_fnOnGUI = OnShowcaseBoardGUI;

        // Makes the tab button exactly one grid cell of the tab menu.
        m_rTypeBtnRect = new Rect( 0, 0, m_uiTypeScrollMenu.m_fGridWidth, m_uiTypeScrollMenu.m_fGridHeight );

        m_TypeArrowLeft.x   = vCenter.x - 479.8f;
        m_TypeArrowLeft.y   = vCenter.y - 178.3f;
        m_TypeArrowLeft.width  = m_Arrow[0].width;
        m_TypeArrowLeft.height = m_Arrow[0].height;
        m_TypeArrowRight.x   = vCenter.x - 88.0f;
        m_TypeArrowRight.y   = vCenter.y - 178.3f;
        m_TypeArrowRight.width  = m_Arrow[1].width;
        m_TypeArrowRight.height = m_Arrow[1].height;

        m_rShowcaseArrowUp.x   = vCenter.x - 276.0f;
        m_rShowcaseArrowUp.y   = vCenter.y - 108.0f;
        m_rShowcaseArrowUp.width  = m_Arrow[2].width;
        m_rShowcaseArrowUp.height = m_Arrow[2].height;
        m_rShowcaseArrowDown.x   = vCenter.x - 276.0f;
        m_rShowcaseArrowDown.y   = vCenter.y + 244.0f;
        m_rShowcaseArrowDown.width  = m_Arrow[3].width;
        m_rShowcaseArrowDown.height = m_Arrow[3].height;
    }

    GUIStyle rewardBtnStyle;

	/// <summary>
	/// Prepares the reward button style, finds the player viewer and scroll points, builds the
	/// first category and then adjusts the bank textures and layout for the current mode and
	/// operator.
	/// </summary>
	void Start() {

        //美術文件裡面其它都已經弄好了，唯獨回復寶石開始的button消失了...因此自己寫進去....
        rewardBtnStyle = new GUIStyle((Resources.Load("ScenePageData/MainPage/ENG/LevelMenuSkin") as GUISkin).FindStyle("RewardBtn"));
        // Passes the current language's folder and the ENG folder to
        // CUICommon.ReplaceGUIStyleTextures for the style's textures.
        CUICommon.ReplaceGUIStyleTextures(ref rewardBtnStyle, "ScenePageData/AchievementViewPage/" + MutiLanguage.GetCurLanguage(), "ScenePageData/AchievementViewPage/" + "ENG");
        
		CUICommon.AutoReplaceAllFontsAndTextures( this, "ScenePageData/ShopPage/ENG/" );
		
        // Uses "PCViewerCamera" when it exists and otherwise looks for "PCViewerCamera_nonpro";
        // m_pPlayerView is needed by _CheckClosePopShowcase.
        GameObject pPlayerViewObj = GameObject.Find( "PCViewerCamera" );
        if( pPlayerViewObj ) {
            m_pPlayerView = pPlayerViewObj.GetComponent<MPlayerViewer>();
        } else {
            pPlayerViewObj = GameObject.Find( "PCViewerCamera_nonpro" );
            m_pPlayerView = pPlayerViewObj.GetComponent<MPlayerViewer>();
        }

		m_pScrollPoints = GameObject.Find("ScrollPoints").GetComponent<ScrollPoints>();
		m_pScrollPoints.m_Position.x = 494;
		m_pScrollPoints.m_Position.y = 329;

		// Runs the first build with mode 2. Because _AddTypeListItem copies texture references
		// into the tab lists, the m_TypeBanks changes below affect only later ChangedCategory
		// calls.
		ChangedCategory(2);
		
		// Replaces textures 4 and 5, the third normal and selected tab pair, with WO versions for
		// the ENG, CN and TW languages only.
		if(CommonData.Use_WO_Func){
			if(MutiLanguage.GetCurLanguage()=="ENG"){
				m_TypeBanks[4] = Resources.Load("ScenePageData/ShopPage/ENG/k10_p61_WO") as Texture;
				m_TypeBanks[5] = Resources.Load("ScenePageData/ShopPage/ENG/k10_p62_WO") as Texture;
			}else if(MutiLanguage.GetCurLanguage()=="CN"){
				m_TypeBanks[4] = Resources.Load("ScenePageData/ShopPage/CN/k10_p61_WO") as Texture;
				m_TypeBanks[5] = Resources.Load("ScenePageData/ShopPage/CN/k10_p62_WO") as Texture;
			}else if(MutiLanguage.GetCurLanguage()=="TW"){
				m_TypeBanks[4] = Resources.Load("ScenePageData/ShopPage/TW/k10_p61_WO") as Texture;
				m_TypeBanks[5] = Resources.Load("ScenePageData/ShopPage/TW/k10_p62_WO") as Texture;
			}
		}

		if(CommonData.pcMode){
			// Keeps only the first four bank textures, which gives two bank tabs; this matches the
			// two bank columns that ChangedCategory builds in pcMode.
			m_TypeBanks = new Texture[]{m_TypeBanks[0], m_TypeBanks[1], m_TypeBanks[2], m_TypeBanks[3]};
		}

        if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_EU) {
            // The EU operator moves the popup's level-limit label down from y 20 to y 52.
            m_rShowcaseLvLimit = new Rect( 430.0f,  52.0f,   0.0f,   0.0f );
        }
	}
	/// <summary>
	/// Starts the popup close-check coroutine each time the component is enabled.
	/// </summary>
	void OnEnable() {
		StartCoroutine (CheckClosePopShowcase());
	}

	private bool skipClosePopShowcase = false;
	/// <summary>
	/// Runs one check per frame while the coroutine lives. It clears skipClosePopShowcase, records
	/// whether a touch began, and then waits for the end of the frame so that OnShowcaseBoardGUI
	/// has run first and can set the skip flag for a touch on the reward button. Only after that
	/// does it try to close the popup.
	/// </summary>
	private IEnumerator CheckClosePopShowcase()
	{
		bool updated = false;
		while (!updated)
		{
			yield return null;

			skipClosePopShowcase = false;
			var anyTouchPressed = MGameInput.IsTouchBegan();

			yield return CDaemon.waitForEndOfFrame;

			// Closes the popup only when one is open, a touch began this frame, and the board did
			// not ask to skip.
			if (m_pPopShowcase != null && anyTouchPressed && !skipClosePopShowcase)
				_CheckClosePopShowcase();
		}
	}

	/// <summary>
	/// Each frame this keeps the grid column in step with the tab column, refreshes the scroll dots
	/// for the current column and row, and clears the badge of a tab the player has left.
	/// </summary>
	void Update() {
		_UpdateShopScrollRow();
		_UpdateScrollPoint( m_uiShopScrollMenu.iColIdx, m_uiShopScrollMenu.iRowIdx );
		_CheckToggleNew();
	}
    
    /// <summary>
    /// Leaves the popup open when the touch is inside the scaled player-viewer area, when the small
    /// check dialog is showing, or when it lands on the buy, preview or equip button area. The
    /// button areas are tested even when those buttons are not drawn. Any other touch rebuilds the
    /// category with mode 0 and clears the popup.
    /// </summary>
    private void _CheckClosePopShowcase() {
        if( CUICommon.Scale(m_pPlayerView.AreaRect).Contains(MGameInput.Position)
            || CUICheckDialogSmall.IsVisible()
        ) {
            return;
        }

		// Refactored: 當做出任何需要回退至原本shop頁面的情況時，都回到原本的 (query) type page
		//             如果回到0, store會將 popup showcase card關掉
        Rect rShowcaseBuy = m_rShowcaseBuy;
        // Converts the button rect from popup-group coordinates to screen coordinates before
        // scaling it for the hit test.
        rShowcaseBuy.x += m_rShowcasePos.x;
        rShowcaseBuy.y += m_rShowcasePos.y;
        if( CUICommon.Scale(rShowcaseBuy).Contains(MGameInput.PositionFromLeftTop) ) {
            return;
        }
        Rect rShowcasePreview = m_rShowcasePreview;
        rShowcasePreview.x += m_rShowcasePos.x;
        rShowcasePreview.y += m_rShowcasePos.y;
        if( CUICommon.Scale(rShowcasePreview).Contains(MGameInput.PositionFromLeftTop) ) {
            return;
        }
        Rect rShowcaseEquip = m_rShowcaseEquip;
        rShowcaseEquip.x += m_rShowcasePos.x;
        rShowcaseEquip.y += m_rShowcasePos.y;
        if( CUICommon.Scale(rShowcaseEquip).Contains(MGameInput.PositionFromLeftTop) ) {
            return;
        }

        ChangedCategory(0);
        m_pPopShowcase = null;
    }

	/// <summary>
	/// Does nothing while the tab column is unchanged, unless forceCheck is set. On a change it
	/// clears the badge of the column just left, not the one just entered.
	/// </summary>
	private void _CheckToggleNew(bool forceCheck = false) {
		if(!forceCheck && m_uiTypeScrollMenu.iColIdx == m_iLastTypeColIdx)
			return;
		_ClearToggleNew(m_iLastTypeColIdx);
		m_iLastTypeColIdx = m_uiTypeScrollMenu.iColIdx;
	}

	/// <summary>
	/// Ignores an index with no column. Otherwise it hides that column's badge for this build and
	/// in m_dToggleNewType, then clears the category's bar badge when no column still has a badge.
	/// For example, with flags [true, false], clearing column 0 leaves every flag false, so
	/// toggleBarNew[FocusedCategory] becomes false when that index exists.
	/// </summary>
	private void _ClearToggleNew(int index){
		if(m_bToggleNew.Count<=index)	return;
		m_bToggleNew[index] = false;
		if(m_dToggleNewType.ContainsKey(m_liToggleNewType[index]))
			m_dToggleNewType[m_liToggleNewType[index]] = false;
		bool all = true;
		for(int cnt=0; cnt<m_bToggleNew.Count ; cnt++)
			all &= !m_bToggleNew[cnt];
		if(all&&StorePage.toggleBarNew.Length>FocusedCategory)
			StorePage.toggleBarNew[FocusedCategory] = false;
	}

    /// <summary>
    /// Draws the four arrows. Left and right move both menus one column together, then re-sync and
    /// clamp the row; up and down move the card grid one row.
    /// </summary>
    private void OnGUI() {
        if( m_Skin ) {
            GUI.skin = m_Skin;
        }

        GUI.depth = guiDepth;
        // Scales all drawing from the base resolution to the screen through CUICommon.GUIMatrix.
        GUI.matrix = CUICommon.GUIMatrix;

		MProfile.Begin("Showcase:OnGUI");

		GUI.depth = guiDepthArrow;
        // Draw arrow
        GUI.DrawTexture( m_TypeArrowLeft, m_Arrow[0] );
        if( GUI.Button( m_TypeArrowLeft, string.Empty, "StealthBtn" ) ) {
            m_uiTypeScrollMenu.GotoCol(m_uiTypeScrollMenu.iColIdx-1);
            m_uiShopScrollMenu.GotoCol(m_uiShopScrollMenu.iColIdx-1);
            _UpdateShopScrollRow();
        }
        GUI.DrawTexture( m_TypeArrowRight, m_Arrow[1] );
        if( GUI.Button( m_TypeArrowRight, string.Empty, "StealthBtn" ) ) {
            m_uiTypeScrollMenu.GotoCol(m_uiTypeScrollMenu.iColIdx+1);
            m_uiShopScrollMenu.GotoCol(m_uiShopScrollMenu.iColIdx+1);
            _UpdateShopScrollRow();
        }

        GUI.DrawTexture( m_rShowcaseArrowUp, m_Arrow[2] );
        if( GUI.Button( m_rShowcaseArrowUp, string.Empty, "StealthBtn" ) ) {
            m_uiShopScrollMenu.GotoRow( m_uiShopScrollMenu.iRowIdx-1 );
        }
        GUI.DrawTexture( m_rShowcaseArrowDown, m_Arrow[3] );
        if( GUI.Button( m_rShowcaseArrowDown, string.Empty, "StealthBtn" ) ) {
            m_uiShopScrollMenu.GotoRow( m_uiShopScrollMenu.iRowIdx+1 );
        }
		MProfile.End("Showcase:OnGUI");
    }

    /// <summary>
    /// Draws one tab cell: the selected texture for the current column and the normal texture for
    /// all others.
    /// </summary>
    void OnTypeScrollMenuGUI( int iColIdx, int iRowIdx ) {
		MProfile.Begin("Showcase:OnTypeScrollMenuGUI");
		if( m_Skin ) {
			GUI.skin = m_Skin;
		}
		GUI.depth = guiDepth;

		_DrawTexture( (iColIdx == m_uiTypeScrollMenu.iColIdx)? m_vSelectedTypeMenuItem[iColIdx] : m_vTypeMenuItem[iColIdx] );

		// Because && binds tighter than ||, the badge shows when the column has a badge flag, or
		// when all three of the following hold: the bank category is focused, the column is the
		// gems column (0 in pcMode, 1 otherwise), and GemsMenu.gemsAvailable is true.
		if(m_bToggleNew[iColIdx] || FocusedCategory == (int)STORE_CATEGORY.eBank
			&& ((iColIdx == 0 && CommonData.pcMode)||(iColIdx == 1 && !CommonData.pcMode))
			&& GemsMenu.gemsAvailable
			) GUI.DrawTexture(m_rToggleNew, m_tToggleNewIcon);	//跑馬燈、新商品、免費獲得寶石

        // A tap on a tab moves both menus to that column, but the tap is ignored when it ended a
        // drag.
        if( GUI.Button( m_rTypeBtnRect, string.Empty ) && !m_uiTypeScrollMenu.bDragged ) {
            m_uiTypeScrollMenu.GotoCol(iColIdx);
            m_uiShopScrollMenu.GotoCol(iColIdx);
            _UpdateShopScrollRow();
        }
		MProfile.End("Showcase:OnTypeScrollMenuGUI");
    }

    /// <summary>
    /// Converts a tab-menu drag into card-menu units by the ratio of their grid widths. For
    /// example, a 10 unit move with a tab width of 100 and a card width of 400 moves the grid by
    /// 40.
    /// </summary>
    void OnTypeScrollMenuMove( float x, float y ) {
        float fScrollMoveUnit = x * m_uiShopScrollMenu.m_fGridWidth / m_uiTypeScrollMenu.m_fGridWidth;
        m_uiShopScrollMenu.UserMoveX( fScrollMoveUnit );
    }

    /// <summary>
    /// Runs before any card is drawn. It marks every card invisible, so that _DrawShopEntry flags
    /// only the cards actually drawn this frame and OnShopScrollMenuGUIEnd can release the rest.
    /// </summary>
    void OnShopScrollMenuGUIBegin() {
        for( int x=0; x!=m_vShowcase.Count; ++x ) {
            for( int y=0; y!=m_vShowcase[x].Count; ++y ) {
                m_vShowcase[x][y].m_bVisible = false;
                // With dynamic IAP display in the bank category, it replaces the card price with
                // the store's own price string, looked up by "AK" plus the store id.
                if( CommonData.UseDynamicIAPDisplay && FocusedCategory == (int)STORE_CATEGORY.eBank ) {
                    string sPriceDesc = "";
                    if( AppStore.GetPriceInfo("AK" + m_vShowcase[x][y].m_iStoreID, ref sPriceDesc)) {
                        m_vShowcase[x][y].m_sCost = sPriceDesc;
                    } else if( (m_vShowcase[x][y].m_iStoreID >= 30000) && (m_vShowcase[x][y].m_iStoreID <= 30009) ) {
                        if( AppStore.CurrencySymbol == "€" ) {
                            m_vShowcase[x][y].m_sCost = "0" + AppStore.CurrencySymbol;
                        } else {
                            m_vShowcase[x][y].m_sCost = AppStore.CurrencySymbol + "0";
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Draws one card cell in grid mode; nothing is drawn while the popup is open.
    /// </summary>
    void OnShopScrollMenuGUI( int iColIdx, int iRowIdx ) {
        if(m_pPopShowcase != null) return;

		MProfile.Begin("Showcase:OnShopScrollMenuGUI");

        if( m_Skin ) {
            GUI.skin = m_Skin;
        }
        GUI.depth = guiDepth;

        // Draws the chain only when another card follows in this column.
        if( iRowIdx < (m_vShowcase[iColIdx].Count-1) ) {
            _DrawTexture( m_tChainsTexture, m_vChainsTexturePos );
        }

		_DrawShopEntry( iColIdx, iRowIdx );

        // The bounds checks come after GUI.Button, so the button runs for every cell, but only a
        // real, non-drag tap on an existing card opens the popup.
        if( GUI.Button( m_rShopEntryBtnRect, string.Empty ) && !m_uiShopScrollMenu.bDragged
            && iColIdx < m_vShowcase.Count && iRowIdx < m_vShowcase[iColIdx].Count
        ) {
            m_pPopShowcase = m_vShowcase[iColIdx][iRowIdx];
        }

		MProfile.End("Showcase:OnShopScrollMenuGUI");
    }

    /// <summary>
    /// Drops the icon of every card that was not drawn this frame so that only on-screen cards hold
    /// textures; _DrawShopEntry reloads an icon when its card comes back into view. It is skipped
    /// while the popup is open because no cards are drawn then.
    /// </summary>
    void OnShopScrollMenuGUIEnd() {
        if(m_pPopShowcase != null) return;
        for( int x=0; x!=m_vShowcase.Count; ++x ) {
            for( int y=0; y!=m_vShowcase[x].Count; ++y ) {
                if( !m_vShowcase[x][y].m_bVisible && m_vShowcase[x][y].m_tIcon ) {
                    m_vShowcase[x][y].m_tIcon = null;
                }
            }
        }
    }

    /// <summary>
    /// Mirrors a card-grid drag onto the tab menu with the inverse width ratio, then snaps the tab
    /// menu to the grid's column if the two differ.
    /// </summary>
    void OnShopScrollMenuMove( float x, float y ) {
        float fScrollMoveUnit = x * m_uiTypeScrollMenu.m_fGridWidth / m_uiShopScrollMenu.m_fGridWidth;
        m_uiTypeScrollMenu.UserMoveX( fScrollMoveUnit );
        if( m_uiTypeScrollMenu.iColIdx != m_uiShopScrollMenu.iColIdx ) {
            m_uiTypeScrollMenu.GotoCol( m_uiShopScrollMenu.iColIdx );
        }
    }
#endregion

#region Change Content
	/// <summary>
	/// Draws the texture at its own pixel size at pos, and does nothing for a null texture.
	/// </summary>
	private void _DrawTexture( Texture tex, Vector2 pos )
	{
		if (tex)
		{
			m_rTempRect.x = pos.x;
			m_rTempRect.y = pos.y;
			m_rTempRect.width = tex.width;
			m_rTempRect.height = tex.height;
			GUI.DrawTexture( m_rTempRect, tex );
		}
	}
	private void _DrawTexture( Texture tex ) {
		_DrawTexture(tex, Vector2.zero);
    }

    /// <summary>
    /// Draws every part of one card. It returns quietly for a cell with no entry, which happens in
    /// columns shorter than the grid's row count.
    /// </summary>
    private void _DrawShopEntry( int iColIdx, int iRowIdx ) {
        if( iColIdx >= m_vShowcase.Count || iRowIdx >= m_vShowcase[iColIdx].Count ) {
            return;
        }
        CShowcaseEntry pEntry = m_vShowcase[iColIdx][iRowIdx];
        // Store id 70000 takes the dynamicHandling path, which shows the GemsMenu countdown and
        // badge in place of the stats or tip.
        bool dynamicHandling = (pEntry.m_iStoreID == 70000);
        pEntry.m_bVisible = true;

        // Loads the icon only while the grid is not being dragged, so a fast drag does not load
        // the icon of every card it passes.
        if( !m_uiShopScrollMenu.bDragged && pEntry.m_tIcon == null ) {
			pEntry.m_tIcon = (Texture2D)Resources.Load( pEntry.m_sIcon, typeof( Texture2D ) );

            if( pEntry.m_tIcon == null ) {	//如果找不到default用B0008.png
				pEntry.m_tIcon = (Texture2D)Resources.Load( "B0008", typeof( Texture2D ) );
            }
        }

        GUI.DrawTexture( m_rShopEntryBtnRect, m_tShopEntry );

        if( pEntry.m_tIcon ) {
            GUI.DrawTexture( m_rIconRect, pEntry.m_tIcon );
        }

		if(pEntry.m_bIconCover)
			GUI.DrawTexture( m_rIconCoverRect, m_tShopIconCover );

		// An empty item number hides both the quantity and the owned count; a number of "1" hides
		// only the "x" quantity label.
		if (pEntry.m_sItemNumber != string.Empty) {
			if (pEntry.m_sItemNumber != "1")
				CUICommon.DrawLabel( m_rItemNums, "x" + pEntry.m_sItemNumber, "ShowcaseItemCount" );
			GUI.DrawTexture( m_rItemCount, m_ShowcaseItemCount );
			CUICommon.DrawLabel( m_rItemCount, pEntry.m_sItemCount, "ShowcaseItemCount" );
		}

        if( pEntry.m_bLocked ) {
            // UIContent 1206 is the locked label text.
            CUICommon.DrawLabel( m_rLocked, CommonData.UIContent(1206), "SmallcaseState" );
        }

        Rect rItem = _DrawShopEntryLabel( m_rItemName, pEntry.m_sName, "SmallcaseName", pEntry.m_iType );

		// For any other card, a positive state picks its label as UIContent 1200 plus state minus
		// 1; for example, state 3 uses id 1202.
		if (!(pEntry.m_iType == 4 && pEntry.m_iState == 2)) {	//只有Passes類別不畫state字樣，直接出現特效
			if (pEntry.m_iState > 0) {
				CUICommon.DrawLabel( m_rStateRect, CommonData.UIContent(1200 + pEntry.m_iState - 1), "SmallcaseState" );
			}
			
			// The new count is drawn just right of the name, using the name rect that
			// _DrawShopEntryLabel returns, so it follows the name's real width.
			if (pEntry.m_iType == 5 && pEntry.m_sNewCount != string.Empty) {
				rItem.x = rItem.xMax + 10.0f;
				CUICommon.DrawLabel( rItem, pEntry.m_sNewCount, "SmallcaseState" );
				
				// The strike line starts 16 units left per character and is 14 units wide per
				// character; for a count of "120" it starts 48 left of the count and is 42 wide.
				// The ENG language moves it a further 60 left and 4 down.
				Rect rDeleteLine = new Rect( rItem.x - (pEntry.m_sNewCount.Length)*16, rItem.y + 4.0f, (pEntry.m_sNewCount.Length)*14, 10.0f );
				if (MutiLanguage.GetCurLanguage()=="ENG") {
					rDeleteLine.x -= 60.0f;
					rDeleteLine.y += 4.0f;
				}
				GUI.DrawTexture( rDeleteLine, m_ShowcaseDeleteLine );
			}
		}

        _DrawShopEntryLabel( m_rLvLimit, pEntry.m_sLvLimit, "SmallcaseLvLimit", pEntry.m_iType );

        // The cost icon is drawn only when the money type indexes into m_ShowcaseCostIcon.
        if( pEntry.m_iMoneyType < (int)m_ShowcaseCostIcon.Length ) {
            GUI.DrawTexture( m_rCostIcon, m_ShowcaseCostIcon[pEntry.m_iMoneyType] );
        }

        if( CommonData.Operator == CommonData.OPERATOR.OPERATOR_EU ) {
            // When an original price exists it takes the main cost slot and the current cost is
            // drawn beside it; the EU operator uses the dynamic-font label.
            CUICommon.DrawLabelWithDynamicFont( m_rCost, string.IsNullOrEmpty(pEntry.m_sOriginalPrice) ? pEntry.m_sCost : pEntry.m_sOriginalPrice, "SmallcaseCost" );
        } else { 
            CUICommon.DrawFlexibleLabel( m_rCost, string.IsNullOrEmpty(pEntry.m_sOriginalPrice) ? pEntry.m_sCost : pEntry.m_sOriginalPrice, "SmallcaseCost" );
        }

		if (!string.IsNullOrEmpty(pEntry.m_sOriginalPrice)) {
			// Places the current cost 12 units to the right for each character of the original
			// price; for example, "1,000" has 5 characters, so it starts 60 units right of
			// m_rCost.x.
			Rect rOriginCost = new Rect( m_rCost.x+pEntry.m_sOriginalPrice.Length*12, m_rCost.y, (pEntry.m_sCost.Length)*14, 10.0f );
			rItem.x = rItem.xMax + 10.0f;
			CUICommon.DrawLabel( rOriginCost, pEntry.m_sCost, "SmallcaseCost_r" );
			// Draws the strike line over the original price, 12 units wide per character of that
			// price.
			Rect rDeleteLine = new Rect( m_rCost.x, m_rCost.y + 8.0f, (pEntry.m_sOriginalPrice.Length)*12, 10.0f );
			GUI.DrawTexture( rDeleteLine, m_ShowcaseDeleteLine );
		}

        // Cards with stats show their base stat lines; otherwise the store id 70000 card shows the
        // countdown and every other card shows its tip.
        if( pEntry.m_vBaseParams.Count > 0 ) {
            for( int z=0; z!=pEntry.m_vBaseParams.Count; ++z ) {
                if( z < m_rParams.Length ) {
                    CUICommon.DrawFlexibleLabel( ref m_rParams[z], pEntry.m_vBaseParams[z], "ShowcaseAttr" );
                }
            }
        } else if(dynamicHandling) {	//設定特殊物件的規則在此
			// Shows nothing while gems are available; otherwise it shows GemsMenu.gemsCD converted
			// to a DateTime from its ticks, in bold, as HH:mm:ss.
			_DrawShopEntryTip( m_rItemTip, GemsMenu.gemsAvailable? string.Empty : "<b>" + new DateTime(GemsMenu.gemsCD.Ticks).ToString("HH:mm:ss") + "</b>", "ShowcaseTipMiddle", pEntry.m_iType);
		} else {
			_DrawShopEntryTip( m_rItemTip, pEntry.m_sTip, "ShowcaseTip", pEntry.m_iType );
		}

		if(dynamicHandling && GemsMenu.gemsAvailable) //免費寶石toggle new icon
			GUI.DrawTexture(new Rect(400.0f, 0.0f, 32.0f, 32.0f), m_tToggleNewIcon);
    }

    /// <summary>
    /// Shifts the label 10 units right for type 4. The rect is passed by ref to DrawFlexibleLabel,
    /// so the returned rect reflects any size that call sets, and callers use its xMax to place
    /// text after it.
    /// </summary>
    private Rect _DrawShopEntryLabel( Rect rect, string str, string style, int type ) {
        Rect result = rect;
        if( type == 4 ) {
            result.x += 10.0f;
            CUICommon.DrawFlexibleLabel( ref result, str, style );
        } else {
            CUICommon.DrawFlexibleLabel( ref result, str, style );
        }
        return result;
    }

    /// <summary>
    /// For type 4 the tip is shifted 10 units right and limited to a width of 200; other types use
    /// the rect as given.
    /// </summary>
    private void _DrawShopEntryTip( Rect rect, string str, string style, int type ) {
        if( type == 4 ) {
            Rect rNewRect = rect;
            rNewRect.x += 10.0f;
            rNewRect.width = 200.0f;
            CUICommon.DrawLabel( rNewRect, str, style );
        } else {
            CUICommon.DrawLabel( rect, str, style );
        }
    }

    /// <summary>
    /// Draws the popup board inside a group at m_rShowcasePos, so every rect inside is relative to
    /// that origin. It returns at once when no card is selected.
    /// </summary>
    void OnShowcaseBoardGUI() {
        if( m_pPopShowcase == null ) { return; }

		bool dynamicHandling = (m_pPopShowcase.m_iStoreID == 70000);

        GUI.matrix = CUICommon.GUIMatrix;

		MProfile.Begin("Showcase:OnShowcaseBoardGUI");

        GUI.BeginGroup( m_rShowcasePos );
        _DrawTexture( m_ShowcaseBoard );

        Rect rName = m_rShowcaseItemName;
        CUICommon.DrawFlexibleLabel( ref rName, m_pPopShowcase.m_sName, "ShowcaseName" );

        CUICommon.DrawLabel( m_rShowcaseLvLimit, m_pPopShowcase.m_sLvLimit, "ShowcaseLvLimit" );
		// With a cover, the icon is drawn at 160 by 160 and the cover frame is drawn over it.
		if (m_pPopShowcase.m_bIconCover) {
			m_rShowcaseIcon.width = 160; m_rShowcaseIcon.height = 160;
			GUI.DrawTexture( m_rShowcaseIcon, m_pPopShowcase.m_tIcon );
			GUI.DrawTexture( m_rShowcaseIconCover, m_ShowcaseIconCover );
		} else {
			GUI.DrawTexture( m_rShowcaseIcon, m_pPopShowcase.m_tIcon );
		}

        // Same rule as the card: an empty item number hides the counts, and "1" hides only the "x"
        // quantity; the owned label uses UIContent 1004.
        if( m_pPopShowcase.m_sItemNumber != string.Empty ) {
            if( m_pPopShowcase.m_sItemNumber != "1" ) {
                GUI.DrawTexture( m_rShowcaseItemNum, m_ShowcaseItemNumber );
                CUICommon.DrawLabel( m_rShowcaseItemNum, "x" + m_pPopShowcase.m_sItemNumber, "ShowcaseItemCount" );
            }
            CUICommon.DrawLabel( m_rShowcaseOWN, CommonData.UIContent(1004), "ShowcaseOWN" );
            GUI.DrawTexture( m_rShowcaseItemCount, m_ShowcaseItemCount );
            CUICommon.DrawLabel( m_rShowcaseItemCount, m_pPopShowcase.m_sItemCount, "ShowcaseItemCount" );
        }

		if (!(m_pPopShowcase.m_iType == 4 && m_pPopShowcase.m_iState == 2)) {	//只有Passes類別不畫state字樣，直接出現特效
	        if( m_pPopShowcase.m_iState > 0 ) {
	            CUICommon.DrawLabel( m_rShowcaseState, CommonData.UIContent(1200 + m_pPopShowcase.m_iState - 1), "ShowcaseState" );
	        }

			if (m_pPopShowcase.m_iType == 5 && m_pPopShowcase.m_sNewCount != string.Empty) {
				// Places the new count right after the name, using the name rect that
				// DrawFlexibleLabel updated.
				rName.x = rName.xMax + 10.0f;
				CUICommon.DrawLabel( rName, m_pPopShowcase.m_sNewCount, "ShowcaseState" );
				
				// Compared with the card, this strike line uses 20 units of offset and 18 units of
				// width per character, plus 2 units; ENG moves it 80 further left and 6 down.
				Rect rDeleteLine = new Rect( rName.x - (m_pPopShowcase.m_sNewCount.Length)*20 + 2.0f, rName.y + 8.0f, (m_pPopShowcase.m_sNewCount.Length)*18, 10.0f );
				if (MutiLanguage.GetCurLanguage()=="ENG") {
					rDeleteLine.x -= 80.0f;
					rDeleteLine.y += 6.0f;
				}
				GUI.DrawTexture( rDeleteLine, m_ShowcaseDeleteLine );
			} else if (m_pPopShowcase.m_iType == 5 && m_pPopShowcase.m_sNewCount == string.Empty) {
				// A type 5 entry with no new count hides the state label area.
				CUICommon.HideLabel( m_rShowcaseState );
			}
		}

        if( m_pPopShowcase.m_bLocked ) {
            CUICommon.DrawLabel( m_rShowcaseLocked, CommonData.UIContent(1206), "ShowcaseState" );
        }

        if( m_pPopShowcase.m_iMoneyType < (int)m_ShowcaseCostIcon.Length ) {
            GUI.DrawTexture( m_rShowcaseCostIcon, m_ShowcaseCostIcon[m_pPopShowcase.m_iMoneyType] );
        }
        m_rShowcaseCost.x = m_rShowcaseCostIcon.xMax;
        if( CommonData.Operator == CommonData.OPERATOR.OPERATOR_EU ) {
            CUICommon.DrawLabelWithDynamicFont( m_rCost, string.IsNullOrEmpty(m_pPopShowcase.m_sOriginalPrice) ? m_pPopShowcase.m_sCost : m_pPopShowcase.m_sOriginalPrice, "SmallcaseCost" );
        } else {
            CUICommon.DrawFlexibleLabel( m_rCost, string.IsNullOrEmpty(m_pPopShowcase.m_sOriginalPrice) ? m_pPopShowcase.m_sCost : m_pPopShowcase.m_sOriginalPrice, "SmallcaseCost" );
        }

		if (!string.IsNullOrEmpty(m_pPopShowcase.m_sOriginalPrice)) {
			Rect rOriginCost = new Rect( m_rCost.x+m_pPopShowcase.m_sOriginalPrice.Length*12, m_rCost.y, (m_pPopShowcase.m_sCost.Length)*14, 10.0f );
			rName.x = rName.xMax + 10.0f;
			CUICommon.DrawLabel( rOriginCost, m_pPopShowcase.m_sCost, "SmallcaseCost_r" );
			Rect rDeleteLine = new Rect( m_rCost.x, m_rCost.y + 8.0f, (m_pPopShowcase.m_sOriginalPrice.Length)*12, 10.0f );
			GUI.DrawTexture( rDeleteLine, m_ShowcaseDeleteLine );
		}

		// An owned item lists only its own base stats; any other item lists each stat with its
		// difference from the equipped item beside it.
		if( m_pPopShowcase.m_iState == (int)STORE_ITEM_STATE.eOwner ) {	//這是檢視畫面才需要，lose條款須符合
            for( int z=0; z!=m_pPopShowcase.m_vBaseParams.Count; ++z ) {//已裝備的參數
                if( z < m_rShowcaseParams.Length ) {
                    CUICommon.DrawFlexibleLabel( ref m_rShowcaseParams[z], m_pPopShowcase.m_vBaseParams[z], "ShowcaseAttr" );
                }
            }
		} else if( m_pPopShowcase.m_vParams.Count > 0 ) {	//一般情況下
            for( int z=0; z!=m_pPopShowcase.m_vParams.Count; ++z ) {
                if( z < m_rShowcaseParams.Length ) {
                    CUICommon.DrawFlexibleLabel( ref m_rShowcaseParams[z], m_pPopShowcase.m_vParams[z], "ShowcaseAttr" );
                    // Starts the compare text at the right edge of the stat label just drawn, so
                    // the difference follows the label directly.
                    m_rTempRect.x = m_rShowcaseParams[z].xMax;
                    m_rTempRect.y = m_rShowcaseParams[z].y;
                    // m_vPlus picks the up style for a difference of zero or more and the down
                    // style for a negative one; it is index-parallel with m_vParams and
                    // m_vCompare.
                    if( m_pPopShowcase.m_vPlus[z] ) {
                        CUICommon.DrawFlexibleLabel( ref m_rTempRect, m_pPopShowcase.m_vCompare[z], "ShowcaseAttrUp" );
                    } else {
                        CUICommon.DrawFlexibleLabel( ref m_rTempRect, m_pPopShowcase.m_vCompare[z], "ShowcaseAttrDown" );
                    }
                }
            }
        }
		// The store id 70000 board shows the gems countdown at the tip's height, using the action
		// button's x and a size of 212 by 44.
		if(dynamicHandling){
			m_rShowcaseTapjoy.width = 212;m_rShowcaseTapjoy.height = 44;
			var looseOnlyR = m_rShowcaseTapjoy;
			looseOnlyR.y = m_rShowcaseTip.y;
			CUICommon.DrawLabel( looseOnlyR, GemsMenu.gemsAvailable?
				string.Empty:
				"<b>" + new DateTime(GemsMenu.gemsCD.Ticks).ToString("HH:mm:ss") + "</b>",
			    "ShowcaseTipMiddle");   //免費獲得寶石的倒數計時
		} else {
			CUICommon.DrawLabel( m_rShowcaseTip, m_pPopShowcase.m_sTip, "ShowcaseTip" );
		}
        // Types below 4 are handled here. An owned item gets only the equip button, moved to x
        // 145; an item not owned gets preview and buy buttons.
        if( m_pPopShowcase.m_iType < 4 ) {
            if( m_pPopShowcase.m_bOwner ) {
                m_rShowcaseEquip.x = 145.0f;
                if( GUI.Button( m_rShowcaseEquip, string.Empty, "ShowcaseEquipBtn" ) ) {
                    EquipItem( m_pPopShowcase.m_iItemID );
                    // Marks the entry as state 1 straight away so the board changes without
                    // waiting for a rebuild.
                    m_pPopShowcase.m_iState = 1;
                }
            } else {
                if( GUI.Button( m_rShowcasePreview, string.Empty, "ShowcasePreviewBtn" ) ) {
                    PreviewItem( m_pPopShowcase.m_iItemID );
                }
                if( GUI.Button( m_rShowcaseBuy, string.Empty, "ShowcaseBuyBtn" ) ) {
					int iPreItemID = _GetEquipedItemID(m_pPopShowcase.m_iType, m_pPopShowcase.m_iPart);
                    // The confirmation dialog is requested only for items paid with equip money.
                    BuyItem( m_pPopShowcase.m_iStoreID, m_pPopShowcase.m_sName, m_pPopShowcase.m_iMoneyType == (int)STORE_COMMODITY_TYPE.eEquipMoney );
                    // When the purchase leaves the item equipped, the entry switches to owned so
                    // the next frame shows the equip layout.
                    if( PC.IsEquiped(m_pPopShowcase.m_iItemID) ) {
                        m_pPopShowcase.m_bOwner = true;
                        m_pPopShowcase.m_iState = 1;
                    }
                }
            }
        } else if( m_pPopShowcase.m_iType == 4 ) {
            if( m_pPopShowcase.m_iPart < 3 ) {
                m_rShowcaseEquip.x = 55.0f;
                if( GUI.Button( m_rShowcaseEquip, string.Empty, "ShowcaseEquipBtn" ) ) {
                    EquipItem( m_pPopShowcase.m_iItemID );
                    m_pPopShowcase.m_iState = 1;
                }
            }
            if( GUI.Button( m_rShowcaseBuy, string.Empty, "ShowcaseBuyBtn" ) ) {
                BuyItem( m_pPopShowcase.m_iStoreID, m_pPopShowcase.m_sName, m_pPopShowcase.m_iMoneyType == (int)STORE_COMMODITY_TYPE.eEquipMoney );
                if( PC.HaveItem(m_pPopShowcase.m_iItemID) ) {
                    m_pPopShowcase.m_sItemCount = PC.GetItemCount(m_pPopShowcase.m_iItemID).ToString();  //重讀可用道具數量
                    m_pPopShowcase.m_iState = 1;	//設為已擁有稍後划換基準	
                }
            }
}else if(dynamicHandling){
			Rect rSCL = m_rShowcaseTapjoy;
			rSCL.width = 212;rSCL.height = 44;
			skipClosePopShowcase |= rSCL.Contains(GUIUtility.ScreenToGUIPoint(MGameInput.PositionFromLeftTop));
			GUI.enabled = GemsMenu.gemsAvailable;
			if( GUI.Button(rSCL, string.Empty, rewardBtnStyle)){
				GemsMenu.GainGems(this.m_pPC);
			}
			GUI.enabled = true;
		} else if( m_pPopShowcase.m_iStoreID >= 30000 && m_pPopShowcase.m_iStoreID <= 30009 ) {
            GUI.DrawTexture( m_rShowcaseTapjoy, m_ShowcaseTapjoyBtn );
            CUICommon.DrawLabel( m_rShowcaseTapjoy, CommonData.UIContent(1207), "ShowcaseTapjoy" );
            if( GUI.Button( m_rShowcaseTapjoy, string.Empty, "StealthBtn" ) ) {
                switch( m_pPopShowcase.m_iStoreID ) {
                    case 30000: RateAction(); break;
                    case 30001: UpdateVersionAction(); break;
                    case 30002: FaceBookAction(); break;
                    case 30003: WeiboAction(); break;
                    case 30004: TapjoyAction(); break;
                    case 30005: SerialNumberAction(); break;
                    case 30006: InterServFBAction(); break;
                    case 30007: GROnlineAction(); break;
                    case 30008: BackupAction(); break;
                    case 30009: TheAppsGamesFansAction(); break;
                }
            }
        } else	{	//Buy item
            if( GUI.Button( m_rShowcaseTapjoy, string.Empty, "ShowcaseBuyBtn" ) ) {	//引用的圖左右邊比較長
				if(CommonData.Operator == CommonData.OPERATOR.OPERATOR_KR) {
					BuyItemInTStore( m_pPopShowcase.m_iStoreID, m_pPopShowcase.m_sName );
				} else {
		            BuyItem( m_pPopShowcase.m_iStoreID, m_pPopShowcase.m_sName, m_pPopShowcase.m_iMoneyType == (int)STORE_COMMODITY_TYPE.eEquipMoney );
				}
			}
        }

        GUI.EndGroup();

		// Escape runs BackupAction, which also rebuilds the category and closes the popup.
		if(Input.GetKeyDown(KeyCode.Escape))
			BackupAction();
		MProfile.End("Showcase:OnShowcaseBoardGUI");
    }
	
	/// <summary>
	/// Returns the id the player has equipped for this type and part: weapon, armor by part, horse,
	/// or one of three type 4 parts. It returns 0 for anything else, including type 4 parts above
	/// 2.
	/// </summary>
	private int _GetEquipedItemID(int type, int part){
		if (type == 1) {
			return PC.GetEquipCurrentWeapon();
		} else if (type == 2) {
			return PC.GetEquipArmor(part);
		} else if (type == 3) {
			return PC.GetEquipHorse();
		} else if (type == 4) {
			if(part == 0)	{
				return PC.GetEquipHealthItem();
			}
			else if(part == 1)	{
				return PC.GetEquipAngryGaugeItem();
			}
			else if(part == 2)	{
				return PC.GetEquipKnightGaugeItem();
			}
		}
		return 0;
	}
	

    /// <summary>
    /// Snaps the grid to the tab column only when neither menu is being dragged, so a drag is not
    /// interrupted. It then clamps the row to the last card of the column; an empty column gives a
    /// row of -1.
    /// </summary>
    private void _UpdateShopScrollRow() {
        if( !m_uiShopScrollMenu.bDragged && !m_uiTypeScrollMenu.bDragged
            && m_uiShopScrollMenu.iColIdx != m_uiTypeScrollMenu.iColIdx
        ) {
            m_uiShopScrollMenu.GotoCol(m_uiTypeScrollMenu.iColIdx);
        }

        if( m_uiShopScrollMenu.iRowIdx >= m_vShowcase[m_uiShopScrollMenu.iColIdx].Count ) {
            m_uiShopScrollMenu.GotoRow( m_vShowcase[m_uiShopScrollMenu.iColIdx].Count-1, float.MaxValue );
        }
    }

    /// <summary>
    /// Shows at most 10 dots. For example, a column of 14 cards calls Reset(10, 14, row), while a
    /// column of 6 cards calls Reset(6, 6, row).
    /// </summary>
    private void _UpdateScrollPoint( int iColIdx, int iRowIdx ) {
		if(m_vShowcase[iColIdx].Count <= 10){
	        m_pScrollPoints.Reset( m_vShowcase[iColIdx].Count, m_vShowcase[iColIdx].Count, iRowIdx );
		}else{
			m_pScrollPoints.Reset( 10, m_vShowcase[iColIdx].Count, iRowIdx );
		}
    }
#endregion

#region StorePage function
    /// <summary>
    /// Sends the preview request to the components on this GameObject.
    /// </summary>
    public void PreviewItem( int item_id ) {
        SendMessage( "StorePagePreview", item_id );
    }

    public void EquipItem( int item_id ) {
        SendMessage( "StorePageEquip", item_id );
    }

    /// <summary>
    /// Asks for confirmation only when pop_check_dialog is set and this store id differs from the
    /// last bought one. Otherwise it sends the purchase message at once. A confirmed dialog reaches
    /// _BuyItem with the id kept in shopping_item_id.
    /// </summary>
    public void BuyItem( int store_item_id, string item_name, bool pop_check_dialog ) {
		if(pop_check_dialog && (m_iPrevBuyItemID != store_item_id)) {	//避免連續二次購買的彈出確認視窗
			string sConfirm = CommonData.UIContent(206001).Replace("%ITEM", item_name);
			shopping_item_id = store_item_id;
			CUICheckDialogSmall.Popup(null, sConfirm, CommonData.UIContent(206002), CommonData.UIContent(206003), _BuyItem);
		} else {
			SendMessage( "StorePageBuyItem", store_item_id );
		}
    }
	/// <summary>
	/// Does nothing for a store id missing from the store table. For one that exists, it fills
	/// %ITEM and %PRICE, with the cost formatted N0 so 1500 becomes "1,500" in an en-US culture,
	/// and always asks for confirmation.
	/// </summary>
	public void BuyItemInTStore(int store_item_id, string item_name){
		if(CommonData.m_pStoreTable.m_mapEntry.ContainsKey(store_item_id)) {
			string sConfirm = CommonData.UIContent(300001).Replace("%ITEM", item_name);
			sConfirm = sConfirm.Replace("%PRICE", CommonData.m_pStoreTable.m_mapEntry[store_item_id].m_fCost.ToString("N0"));
			shopping_item_id = store_item_id;
			CUICheckDialogSmall.Popup(null, sConfirm, CommonData.UIContent(300002), CommonData.UIContent(300003), _BuyItem);
		}
	}
	/// <summary>
	/// Callback of the confirmation dialog. It sends the purchase only when it gets true, resets
	/// the pending id either way, and runs the close check, which may close the popup depending on
	/// the current touch position.
	/// </summary>
	private void _BuyItem(bool state) {
		if(state) SendMessage( "StorePageBuyItem", shopping_item_id );
		shopping_item_id = 0;	//避免3件遊戲系統的購買物件上點了一次又彈出
		_CheckClosePopShowcase();
	}

    /// <summary>
    /// Records the last bought store id, which BuyItem reads to decide whether to confirm.
    /// </summary>
    private void BoughtItem(int sotre_item_id) {
        m_iPrevBuyItemID = sotre_item_id;
    }

    /// <summary>
    /// Rebuilds the category and drops the popup without sending a message.
    /// </summary>
    public void SwitchRoleAction() {
        ChangedCategory(0);
        m_pPopShowcase = null;
    }

    /// <summary>
    /// Each of these action methods sends its own message with RequireReceiver, so Unity reports an
    /// error when no component handles it. Each then rebuilds the category with mode 0 and closes
    /// the popup.
    /// </summary>
    public void RateAction() {
        SendMessage( "StorePageRateAction", SendMessageOptions.RequireReceiver );
        ChangedCategory(0);
        m_pPopShowcase = null;
    }
    public void UpdateVersionAction() {
        SendMessage( "StorePageUpdateVersionAction", SendMessageOptions.RequireReceiver );
        ChangedCategory(0);
        m_pPopShowcase = null;
    }
    public void FaceBookAction() {
        SendMessage( "StorePageFaceBookAction", SendMessageOptions.RequireReceiver );
        ChangedCategory(0);
        m_pPopShowcase = null;
    }
    public void WeiboAction() {
        SendMessage( "StorePageWeiboAction", SendMessageOptions.RequireReceiver );
        ChangedCategory(0);
        m_pPopShowcase = null;
    }
    public void InterServFBAction() {
        SendMessage( "StorePageQualeZaFBAction", SendMessageOptions.RequireReceiver );
        ChangedCategory(0);
        m_pPopShowcase = null;
    }
     public void GROnlineAction() {
        SendMessage( "StorePageGROnlineFBAction", SendMessageOptions.RequireReceiver );
        ChangedCategory(0);
        m_pPopShowcase = null;
    }   
    public void TapjoyAction() {
        SendMessage( "StorePageTapjoyAction", SendMessageOptions.RequireReceiver );
        ChangedCategory(0);
        m_pPopShowcase = null;
    }
    public void SerialNumberAction() {
        SendMessage( "StorePageSerialNumberAction", SendMessageOptions.RequireReceiver );
        ChangedCategory(0);
        m_pPopShowcase = null;
    }
    public void BackupAction() {
        SendMessage( "StorePageBackupAction", SendMessageOptions.RequireReceiver );
        ChangedCategory(0);
        m_pPopShowcase = null;
    }
    public void TheAppsGamesFansAction() {
        SendMessage( "StorePageTheAppsGamesFansAction", SendMessageOptions.RequireReceiver );
        ChangedCategory(0);
        m_pPopShowcase = null;
    }
    
#endregion

#region Change Types
    /// <summary>
    /// Rebuilds tabs and columns for the focused category. The _AddTypeListItem calls must add one
    /// tab per column that the _AddShowcaseItem calls add, in the same order. For weapons that
    /// gives All, Sale if present, four parts, Unlocked, Owned and Equipped: 7 or 8 columns. The
    /// back argument selects how to reposition: 0 keeps the current position, 1 goes to the
    /// top-left, and 2 jumps to the first card not owned.
    /// </summary>
    public void ChangedCategory( int back ) {
        STORE_CATEGORY typeCategory = (STORE_CATEGORY)FocusedCategory;
		int type_cnt = 0;

        m_vTypeMenuItem.Clear();
        m_vSelectedTypeMenuItem.Clear();
        m_vShowcase.Clear();
        // The two lists are cleared together with m_vShowcase so that each stays index-parallel
        // with the columns.
        m_bToggleNew.Clear();		//這兩個值在_AddTypeListItem之後會用到，必須先清除
        m_liToggleNewType.Clear();
        m_iLastTypeColIdx = 0;

        // When the category has sale items, an extra Sale tab and Sale column follow the All
        // column.
        bool isIncludeSaleItem = StorePage.HasOnSaleItem( (int)typeCategory );

        switch( typeCategory ) {
            case STORE_CATEGORY.eWeapon:
                type_cnt += _AddTypeListItem( m_TypeAll );
                if( isIncludeSaleItem ) {
                    type_cnt += _AddTypeListItem( m_TypeSale );
                }
                type_cnt += _AddTypeListItem( m_TypeWeapons );
                type_cnt += _AddTypeListItem( m_TypeCommon );

                _AddShowcaseItem( _GetProductList( typeCategory, STORE_SEARCH_TYPE.eAll, 0 ),	typeCategory.ToString() + STORE_SEARCH_TYPE.eAll,   true );
                if( isIncludeSaleItem ) {
                    _AddShowcaseItem( _GetProductList( typeCategory, STORE_SEARCH_TYPE.eSale, 0 ),	typeCategory.ToString() + STORE_SEARCH_TYPE.eSale,  true );
                }
                for( int x=0; x!=4; ++x ) {
                    _AddShowcaseItem( _GetProductList( typeCategory, STORE_SEARCH_TYPE.eWeapon, x ),	typeCategory.ToString() + STORE_SEARCH_TYPE.eWeapon,true );
                }
                _AddShowcaseItem( _GetProductList( typeCategory, STORE_SEARCH_TYPE.eUnlocked, 0 ),	typeCategory.ToString() + STORE_SEARCH_TYPE.eUnlocked,true );
                _AddShowcaseItem( _GetProductList( typeCategory, STORE_SEARCH_TYPE.eOwned, 0 ),		typeCategory.ToString() + STORE_SEARCH_TYPE.eOwned,  false );
                _AddShowcaseItem( _GetProductList( typeCategory, STORE_SEARCH_TYPE.eEquipped, 0 ),	typeCategory.ToString() + STORE_SEARCH_TYPE.eEquipped, false );
                break;

            case STORE_CATEGORY.eArmor:
                type_cnt += _AddTypeListItem( m_TypeAll );
                if( isIncludeSaleItem ) {
                    type_cnt += _AddTypeListItem( m_TypeSale );
                }
                type_cnt += _AddTypeListItem( m_TypeArmors );
                type_cnt += _AddTypeListItem( m_TypeCommon );

                _AddShowcaseItem( _GetProductList( typeCategory, STORE_SEARCH_TYPE.eAll, 0 ),		typeCategory.ToString() + STORE_SEARCH_TYPE.eAll,   true );
                if( isIncludeSaleItem ) {
                    _AddShowcaseItem( _GetProductList( typeCategory, STORE_SEARCH_TYPE.eSale, 0 ),	typeCategory.ToString() + STORE_SEARCH_TYPE.eSale,  true );
                }
                // Armor adds six part columns, 0 to 5, for 9 or 10 columns in all.
                for( int x=0; x!=6; ++x ) {
                    _AddShowcaseItem( _GetProductList( typeCategory, STORE_SEARCH_TYPE.eArmor, x ),	typeCategory.ToString() + STORE_SEARCH_TYPE.eArmor, true );
                }
                _AddShowcaseItem( _GetProductList( typeCategory, STORE_SEARCH_TYPE.eUnlocked, 0 ),	typeCategory.ToString() + STORE_SEARCH_TYPE.eUnlocked, true );
                _AddShowcaseItem( _GetProductList( typeCategory, STORE_SEARCH_TYPE.eOwned, 0 ),		typeCategory.ToString() + STORE_SEARCH_TYPE.eOwned, false );
                _AddShowcaseItem( _GetProductList( typeCategory, STORE_SEARCH_TYPE.eEquipped, 0 ),	typeCategory.ToString() + STORE_SEARCH_TYPE.eEquipped, false );
                break;

            case STORE_CATEGORY.eHorse:
                type_cnt += _AddTypeListItem( m_TypeAll );
                if( isIncludeSaleItem ) {
                    type_cnt += _AddTypeListItem( m_TypeSale );
                }
                type_cnt += _AddTypeListItem( m_TypeCommon );

                _AddShowcaseItem( _GetProductList( typeCategory, STORE_SEARCH_TYPE.eAll, 0 ),		typeCategory.ToString() + STORE_SEARCH_TYPE.eAll,   true );
                if( isIncludeSaleItem ) {
                    _AddShowcaseItem( _GetProductList( typeCategory, STORE_SEARCH_TYPE.eSale, 0 ),	typeCategory.ToString() + STORE_SEARCH_TYPE.eSale,  true );
                }
                _AddShowcaseItem( _GetProductList( typeCategory, STORE_SEARCH_TYPE.eUnlocked, 0 ),	typeCategory.ToString() + STORE_SEARCH_TYPE.eUnlocked, true );
                _AddShowcaseItem( _GetProductList( typeCategory, STORE_SEARCH_TYPE.eOwned, 0 ),		typeCategory.ToString() + STORE_SEARCH_TYPE.eOwned, false );
                _AddShowcaseItem( _GetProductList( typeCategory, STORE_SEARCH_TYPE.eEquipped, 0 ),	typeCategory.ToString() + STORE_SEARCH_TYPE.eEquipped, false );
                break;

            case STORE_CATEGORY.eItem:
                type_cnt += _AddTypeListItem( m_TypeAll );
                if( isIncludeSaleItem ) {
                    type_cnt += _AddTypeListItem( m_TypeSale );
                }
                type_cnt += _AddTypeListItem( m_TypeItems );

                _AddShowcaseItem( _GetProductList( typeCategory, STORE_SEARCH_TYPE.eAll, 0 ),		typeCategory.ToString() + STORE_SEARCH_TYPE.eAll,   true );
                if( isIncludeSaleItem ) {
                    _AddShowcaseItem( _GetProductList( typeCategory, STORE_SEARCH_TYPE.eSale, 0 ),	typeCategory.ToString() + STORE_SEARCH_TYPE.eSale,  true );
                }
                // Items add part columns 1 to 4, after All and the optional Sale column.
                for( int x=1; x!=5; ++x ) {
                    _AddShowcaseItem( _GetProductList( typeCategory, STORE_SEARCH_TYPE.eItem, x ),typeCategory.ToString() + STORE_SEARCH_TYPE.eItem, true );
                }
                break;

            case STORE_CATEGORY.eBank:
				// In pcMode the bank has no Sale tab or column.
				if(isIncludeSaleItem && !CommonData.pcMode){//樂園沒有sale這個category
					type_cnt += _AddTypeListItem( m_TypeSale );
				}
                type_cnt += _AddTypeListItem( m_TypeBanks );

				if(isIncludeSaleItem && !CommonData.pcMode){//樂園沒有sale這個category
					_AddShowcaseItem( _GetProductList( typeCategory, STORE_SEARCH_TYPE.eSale, 0 ),	typeCategory.ToString() + STORE_SEARCH_TYPE.eSale,  true );
				}
					// In pcMode the first bank column keeps only the store id 70000 entry, and the
					// part 1 column is skipped, so pcMode builds two bank columns and other modes
					// build three.
					_AddShowcaseItem( _GetProductList( typeCategory, STORE_SEARCH_TYPE.eBank, 0 ).Where(x=>
						CommonData.pcMode? x.m_iID == 70000: true //pc模式enable只有獲得寶石一個東西
					).ToList(),	typeCategory.ToString() + STORE_SEARCH_TYPE.eBank, true );
					if(!CommonData.pcMode){
						_AddShowcaseItem( _GetProductList( typeCategory, STORE_SEARCH_TYPE.eBank, 1 ),	typeCategory.ToString() + STORE_SEARCH_TYPE.eBank, true );
					}
					_AddShowcaseItem( _GetProductList( typeCategory, STORE_SEARCH_TYPE.eBank, 2 ),	typeCategory.ToString() + STORE_SEARCH_TYPE.eBank, true );
                break;
        }

        // Both menus get the same column count, so a tab and its card column share one index.
        m_uiTypeScrollMenu.m_iColCount = type_cnt;
        m_uiTypeScrollMenu.Initialize();

        m_uiShopScrollMenu.m_iColCount = type_cnt;
        // The grid's row count is the longest column's length; shorter columns leave empty cells,
        // which _DrawShopEntry skips.
        int maxRow = 0;
        for( int x=0; x!=m_vShowcase.Count; ++x ) {
            if( m_vShowcase[x].Count > maxRow ) {
                maxRow = m_vShowcase[x].Count;
            }
        }
        m_uiShopScrollMenu.m_iRowCount = maxRow;
        m_uiShopScrollMenu.Initialize();

        if( back == 1 ) {
            m_uiShopScrollMenu.GotoRow( 0, float.MaxValue );
            m_uiTypeScrollMenu.GotoCol( 0, float.MaxValue );
            m_uiShopScrollMenu.GotoCol( 0, float.MaxValue );
        } else if( back == 2 ) {
            // Searches the grid's current column, which Initialize has just set, for the first
            // card the player does not own and scrolls to it. The category value plus 1 is passed
            // as the store type.
            int iRow = _FindPlayerWantEquip(m_uiShopScrollMenu.iColIdx, (int)typeCategory + 1);
            m_uiShopScrollMenu.GotoRow( iRow, float.MaxValue );
            m_uiTypeScrollMenu.GotoCol( 0, float.MaxValue );
            m_uiShopScrollMenu.GotoCol( 0, float.MaxValue );
        }
    }
    /// <summary>
    /// Sends even positions to the normal list and odd positions to the selected list, and returns
    /// the number of pairs. For example, an array of 6 textures adds 3 to each list and returns 3.
    /// </summary>
    private int _AddTypeListItem( Texture[] array ) {
        for( int x=0; x!=array.Length; ++x ) {
            if( (x&1) == 0 ) {
                m_vTypeMenuItem.Add( array[x] );
            } else {
                m_vSelectedTypeMenuItem.Add(array[x]);
            }
        }
        return array.Length/2;
    }

    /// <summary>
    /// Turns the store entries into cards and appends them as one column, together with its badge
    /// flag and its type key.
    /// </summary>
    private void _AddShowcaseItem( List<StoreTableEntry> liStore, string type, bool addToggleNew = true ) {

		bool hasNewToggle = false;
		List<CShowcaseEntry> liEntry = new List<CShowcaseEntry>();
        foreach( StoreTableEntry store_item in liStore ) {
            CShowcaseEntry pEntry = new CShowcaseEntry();
			// Skips entries whose item is missing from the item table, and disabled entries unless
			// the player already has the item.
			if( !CommonData.m_pItemTable.m_mapEntry.ContainsKey( store_item.m_iItemID ) ) {
				continue;
			}
			if( store_item.m_iEnable == 0 && !PC.HaveItem( store_item.m_iItemID ) ) {
				continue;
			}
            ItemTableEntry pItemEntry = CommonData.m_pItemTable.m_mapEntry[store_item.m_iItemID];
            if( CommonData.m_pItemNameTable.m_mapEntry.ContainsKey( pItemEntry.m_iNameID ) ) {
                ItemNameTableEntry pItemNameEntry = CommonData.m_pItemNameTable.m_mapEntry[pItemEntry.m_iNameID];
                pEntry.m_sName = pItemNameEntry.m_sName;
                pEntry.m_sTip  = pItemNameEntry.m_sTip;
				// The store id 70000 item name gets a range suffix, " (100~999)" in pcMode and "
				// (10~99)" otherwise.
				if(pItemEntry.m_iID == 70000)
					pEntry.m_sName += CommonData.pcMode?" (100~999)":" (10~99)";
            }
            // Types 1 to 3 list stats against the item currently equipped in the same slot: the
            // weapon, the armor of the same part, or the horse.
            if (store_item.m_iType == 1) {
                ItemTableEntry equip_item = CommonData.m_pItemTable.m_mapEntry[PC.GetEquipCurrentWeapon()];
				_SetEquipParamsInfo( (int)UI_TEXT_IN_STRING_TABLE.eHitPoint,    pItemEntry.m_iMaxHP, equip_item.m_iMaxHP, pEntry );
                _SetEquipParamsInfo( (int)UI_TEXT_IN_STRING_TABLE.eAttack,      pItemEntry.m_iAtk,   equip_item.m_iAtk,   pEntry );
                // These stats are divided by 100 and go to the float overload, which adds "%"; for
                // example, 250 is shown as "+ 2.5%".
                _SetEquipParamsInfo( (int)UI_TEXT_IN_STRING_TABLE.eDefense,     pItemEntry.m_iDef/100.0f,     equip_item.m_iDef/100.0f,       pEntry );
                _SetEquipParamsInfo( (int)UI_TEXT_IN_STRING_TABLE.eAngryMeter,  pItemEntry.m_iAngryCharge/100.0f,equip_item.m_iAngryCharge/100.0f,  pEntry );
                _SetEquipParamsInfo( (int)UI_TEXT_IN_STRING_TABLE.eKnightMeter, pItemEntry.m_iKnightCharge/100.0f,  equip_item.m_iKnightCharge/100.0f,    pEntry );
                _SetEquipParamsInfo( (int)UI_TEXT_IN_STRING_TABLE.eAttackSpeed, pItemEntry.m_iAtkSpeed/100.0f,equip_item.m_iAtkSpeed/100.0f,  pEntry );
				_SetEquipParamsInfo( (int)UI_TEXT_IN_STRING_TABLE.eMoveSpeed,pItemEntry.m_iMoveSpeed/100.0f, equip_item.m_iMoveSpeed/100.0f,   pEntry );
            } else if (store_item.m_iType == 2) {
                ItemTableEntry equip_item = CommonData.m_pItemTable.m_mapEntry[PC.GetEquipArmor( pItemEntry.m_iPartID )];
				_SetEquipParamsInfo( (int)UI_TEXT_IN_STRING_TABLE.eHitPoint,    pItemEntry.m_iMaxHP, equip_item.m_iMaxHP, pEntry );
                _SetEquipParamsInfo( (int)UI_TEXT_IN_STRING_TABLE.eAttack,      pItemEntry.m_iAtk,   equip_item.m_iAtk,   pEntry );
                _SetEquipParamsInfo( (int)UI_TEXT_IN_STRING_TABLE.eDefense,     pItemEntry.m_iDef/100.0f,     equip_item.m_iDef/100.0f,       pEntry );
                _SetEquipParamsInfo( (int)UI_TEXT_IN_STRING_TABLE.eAngryMeter,  pItemEntry.m_iAngryCharge/100.0f,equip_item.m_iAngryCharge/100.0f,  pEntry );
                _SetEquipParamsInfo( (int)UI_TEXT_IN_STRING_TABLE.eKnightMeter, pItemEntry.m_iKnightCharge/100.0f,  equip_item.m_iKnightCharge/100.0f,    pEntry );
                _SetEquipParamsInfo( (int)UI_TEXT_IN_STRING_TABLE.eAttackSpeed, pItemEntry.m_iAtkSpeed/100.0f,equip_item.m_iAtkSpeed/100.0f,  pEntry );
                _SetEquipParamsInfo( (int)UI_TEXT_IN_STRING_TABLE.eMoveSpeed,   pItemEntry.m_iMoveSpeed/100.0f,equip_item.m_iMoveSpeed/100.0f,    pEntry );
            } else if (store_item.m_iType == 3) {
                ItemTableEntry equip_item = CommonData.m_pItemTable.m_mapEntry[PC.GetEquipHorse()];
				_SetEquipParamsInfo( (int)UI_TEXT_IN_STRING_TABLE.eHitPoint,    pItemEntry.m_iMaxHP, equip_item.m_iMaxHP, pEntry );
                _SetEquipParamsInfo( (int)UI_TEXT_IN_STRING_TABLE.eAttack,      pItemEntry.m_iAtk,   equip_item.m_iAtk,   pEntry );
                _SetEquipParamsInfo( (int)UI_TEXT_IN_STRING_TABLE.eDefense,     pItemEntry.m_iDef/100.0f,     equip_item.m_iDef/100.0f,       pEntry );
                _SetEquipParamsInfo( (int)UI_TEXT_IN_STRING_TABLE.eAngryMeter,  pItemEntry.m_iAngryCharge/100.0f,equip_item.m_iAngryCharge/100.0f,  pEntry );
                _SetEquipParamsInfo( (int)UI_TEXT_IN_STRING_TABLE.eKnightMeter, pItemEntry.m_iKnightCharge/100.0f,    equip_item.m_iKnightCharge/100.0f,     pEntry );
                _SetEquipParamsInfo( (int)UI_TEXT_IN_STRING_TABLE.eAttackSpeed, pItemEntry.m_iAtkSpeed/100.0f,equip_item.m_iAtkSpeed/100.0f,  pEntry );
                _SetEquipParamsInfo( (int)UI_TEXT_IN_STRING_TABLE.eMoveSpeed,   pItemEntry.m_iMoveSpeed/100.0f,equip_item.m_iMoveSpeed/100.0f,   pEntry );
            } else if (store_item.m_iType == 4) {
                // Type 4 keeps its bundle quantity, which both views show as "x" and the number.
                pEntry.m_sItemNumber = store_item.m_iNums.ToString();
            } else if (store_item.m_iType == 5) {
				// Type 5 shows a new count only when the current quantity differs from the
				// original one.
				if(store_item.m_iNums!=store_item.m_iOriginalNums){
					pEntry.m_sNewCount = store_item.m_iNums.ToString();
				} else {
					pEntry.m_sNewCount = string.Empty;
				}
			}
			// A changed cost shows the original price with a strike line, except for type 5.
			if(store_item.m_fCost!=store_item.m_fOriginalCost && 
				store_item.m_iType != 5/*Player Bank出現打折又劃線的效果會很怪*/){
				pEntry.m_sOriginalPrice = store_item.m_fOriginalCost.ToString("N0");
			} else {
				pEntry.m_sOriginalPrice = string.Empty;
			}

            pEntry.m_sIcon          = pItemEntry.m_sIcon;
            pEntry.m_iStoreID       = store_item.m_iID;
            pEntry.m_iItemID        = store_item.m_iItemID;
            pEntry.m_iType          = store_item.m_iType;
            pEntry.m_iPart          = pItemEntry.m_iPartID;
            pEntry.m_iState         = (int)_GetItemState( store_item );
            // Table money types start at 1, so subtracting 1 gives the index into
            // m_ShowcaseCostIcon.
            pEntry.m_iMoneyType     = store_item.m_iMoneyType - 1;
            pEntry.m_sItemCount     = PC.GetItemCount(store_item.m_iItemID).ToString();
			pEntry.m_sLvLimit       = CommonData.UIContent(1103) + " " + store_item.m_iLvLimit;
			// With a nonzero RoleMode, icons listed in CommonData.roleIcon get a role suffix; for
			// example, RoleMode 2 turns an icon name X into "X_2".
			if(MPlayerPrefab.GetInt("RoleMode", 0) != 0 && CommonData.roleIcon.Contains(pEntry.m_sIcon))
				pEntry.m_sIcon += "_" + MPlayerPrefab.GetInt("RoleMode", 0).ToString();
			
			// Type 5 prices are formatted by operator: "C" gives the current culture's currency
			// format, "N0" groups thousands with no decimals, and UIContent 1108 adds a prefix.
			// Other types always use N0.
			if (store_item.m_iType == 5) {
				if( CommonData.Operator == CommonData.OPERATOR.OPERATOR_NONCN ) {
					pEntry.m_sCost = store_item.m_fCost.ToString("C");
					
				} else if(CommonData.Operator == CommonData.OPERATOR.OPERATOR_KR) {
					pEntry.m_sCost = CommonData.UIContent(1108) + store_item.m_fCost.ToString("N0");
					
				} else if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_EU) {
					if(store_item.m_iMoneyType == 5)
						pEntry.m_sCost = store_item.m_fCost.ToString("C");
					else
						pEntry.m_sCost = store_item.m_fCost.ToString();
					
				} else if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_IS || CommonData.Operator == CommonData.OPERATOR.OPERATOR_WO) {
					if(store_item.m_iMoneyType == 5)
						pEntry.m_sCost = store_item.m_fCost.ToString("C");
					else
						pEntry.m_sCost = store_item.m_fCost.ToString();
					
				} else if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_TW_CHT || CommonData.Operator == CommonData.OPERATOR.OPERATOR_TW_TWM) {			
					if(store_item.m_iMoneyType == 5)
						pEntry.m_sCost = CommonData.UIContent(1108) + store_item.m_fCost.ToString("N0");
					else
						pEntry.m_sCost = store_item.m_fCost.ToString();
				} else if(CommonData.Operator == CommonData.OPERATOR.OPERATOR_INC) {
					if(store_item.m_iMoneyType == 5)
						pEntry.m_sCost = CommonData.UIContent(1108) + store_item.m_fCost.ToString();
					else
						pEntry.m_sCost = store_item.m_fCost.ToString();
				} else {
					if(store_item.m_iMoneyType == 5)
						pEntry.m_sCost = CommonData.UIContent(1108) + store_item.m_fCost.ToString();
					else
						pEntry.m_sCost = store_item.m_fCost.ToString();
				}
			} else {
				pEntry.m_sCost = store_item.m_fCost.ToString("N0");
			}
	

            // Types above 3 get the icon cover frame, both on the card and on the board.
            if (store_item.m_iType > 3) {
				pEntry.m_bIconCover = true;
			}

            if (PC.HaveItem(store_item.m_iItemID)) {
                pEntry.m_bOwner = true;
            }
            // Items above the player's level are locked, except equipment types below 4 the player
            // already owns.
            if (PC.LV < store_item.m_iLvLimit) {
                pEntry.m_bLocked = true;
                if( (pEntry.m_iType < 4) && pEntry.m_bOwner ) {	//裝備已經有且lose了lock
                    pEntry.m_bLocked = false;
                }
            }
			
            liEntry.Add( pEntry );
			
			// The badge counts only for store ids in StorePage's new list whose type has a
			// toggleBarNew entry that is set; the Length check comes before the index type minus 1
			// is read.
			hasNewToggle = hasNewToggle || (StorePage.m_liToggleNewItems.Contains(store_item.m_iID)
				&& StorePage.toggleBarNew.Length>=store_item.m_iType
				&& StorePage.toggleBarNew[store_item.m_iType - 1]);
        }
    
		hasNewToggle = hasNewToggle && addToggleNew && type.Contains(STORE_SEARCH_TYPE.eSale.ToString());		//只有sale設hasnew為真才出toggle(希望出現在對應的類別裡面)
		m_vShowcase.Add( liEntry );
		// The column shows a badge only when its type key has not been seen before or has not been
		// cleared.
		m_bToggleNew.Add(hasNewToggle && (!m_dToggleNewType.ContainsKey(type) || m_dToggleNewType[type]));	//針對這次input給output
		m_liToggleNewType.Add(type);
		// Records the key the first time it is seen, so a later clear can mark it false.
		if(!m_dToggleNewType.ContainsKey(type))
			m_dToggleNewType.Add(type, true);	//填補新的type
	}
	
	//刻意都重複一次....
    private void _SetEquipParamsInfo( int ui_id, int item_param, int equpi_param, CShowcaseEntry showcase ) {
        string sParam = string.Empty;
        string sStr = CommonData.UIContent(ui_id);
        if( item_param > 0 ) {
            sParam = sStr + " + " + item_param;
        } else if( item_param < 0 ) {
            sParam = sStr + " - " + Mathf.Abs(item_param);
        } 

        string sCompare = string.Empty;
        if( item_param - equpi_param > 0 ) {
            sCompare = " (+" + (item_param-equpi_param).ToString() + ")";
        } else if( item_param - equpi_param < 0 ) {
            sCompare = " (" + (item_param-equpi_param).ToString() + ")";
        } 

        if(sParam.Length > 0 || sCompare.Length > 0) {
            if(sParam.Length > 0) {
                showcase.m_vBaseParams.Add(sParam);
            } else {
                sParam = sStr;
            }
            showcase.m_vParams.Add(sParam);
            showcase.m_vCompare.Add(sCompare);
            if( item_param - equpi_param >= 0 ) {
                showcase.m_vPlus.Add(true);
            } else {
                showcase.m_vPlus.Add(false);
            }
        }
    }
    /// <summary>
    /// The same rules as the int overload, with "%" added to the value and to the difference; a
    /// difference of 0 still counts as plus.
    /// </summary>
    private void _SetEquipParamsInfo( int ui_id, float item_param, float equpi_param, CShowcaseEntry showcase ) {
        string sParam = string.Empty;
        string sStr = CommonData.UIContent(ui_id);
        if( item_param > 0 ) {
            sParam = sStr + " + " + item_param + "%";
        } else if( item_param < 0 ) {
            sParam = sStr + " - " + Mathf.Abs(item_param)+ "%";
        }

        string sCompare = string.Empty;
        if( item_param - equpi_param > 0 ) {
            sCompare = " (+" + (item_param-equpi_param).ToString() + "%)";
        } else if( item_param - equpi_param < 0 ) {
            sCompare = " (" + (item_param-equpi_param).ToString() + "%)";
        }

        if(sParam.Length > 0 || sCompare.Length > 0) {
            if(sParam.Length > 0) {
                showcase.m_vBaseParams.Add(sParam);
            } else {
                sParam = sStr;
            }
            showcase.m_vParams.Add(sParam);
            showcase.m_vCompare.Add(sCompare);
            if( item_param - equpi_param >= 0 ) {
                showcase.m_vPlus.Add(true);
            } else {
                showcase.m_vPlus.Add(false);
            }
        }
    }

    /// <summary>
    /// Applies the first rule that matches: equipped, then owned, then the table's own state 1 to
    /// 4, and otherwise none. An owned item therefore never shows the sale or new states.
    /// </summary>
    private STORE_ITEM_STATE _GetItemState( StoreTableEntry store_item ) {
        STORE_ITEM_STATE state = STORE_ITEM_STATE.eNone;
        if( PC.IsEquiped(store_item.m_iItemID) || PC.IsEquippedItem(store_item.m_iItemID)) {
            state = STORE_ITEM_STATE.eEquipped;
        } else if( PC.HaveItem(store_item.m_iItemID) ) {
            state = STORE_ITEM_STATE.eOwned;
        } else if( store_item.m_iState == 1 ) {
            state = STORE_ITEM_STATE.eSale;
        } else if( store_item.m_iState == 2 ) {
            state = STORE_ITEM_STATE.eLimitedTime;
        } else if( store_item.m_iState == 3 ) {
            state = STORE_ITEM_STATE.eNew;
        } else if( store_item.m_iState == 4 ) {
            state = STORE_ITEM_STATE.eEvent;
        }

        return state;
    }
	
    /// <summary>
    /// Returns a new sorted list of the category's entries that match the search type. An unknown
    /// category gives an empty list, and any search type without its own case filters by part id
    /// equal to index.
    /// </summary>
    private List<StoreTableEntry> _GetProductList( STORE_CATEGORY cotegory, STORE_SEARCH_TYPE search_type, int index ) {
        List<StoreTableEntry> liStore = new List<StoreTableEntry>();

        List<StoreTableEntry> liCategory;
        switch( cotegory ) {
            case STORE_CATEGORY.eWeapon:
                liCategory = CommonData.m_pStoreTable.m_vWeapon;
                break;
            case STORE_CATEGORY.eArmor:
                liCategory = CommonData.m_pStoreTable.m_vArmor;
                break;
            case STORE_CATEGORY.eHorse:
                liCategory = CommonData.m_pStoreTable.m_vHorse;
                break;
            case STORE_CATEGORY.eItem:
                liCategory = CommonData.m_pStoreTable.m_vItem;
                break;
            case STORE_CATEGORY.eBank:
                liCategory = CommonData.m_pStoreTable.m_vBank;
                break;
            default:
                return liStore;
        }
        switch( search_type ) {
            case STORE_SEARCH_TYPE.eAll:
                foreach( StoreTableEntry store_item in liCategory ) {
                    liStore.Add( store_item );
                }
                break;
            case STORE_SEARCH_TYPE.eUnlocked:
                foreach( StoreTableEntry store_item in liCategory ) {
                    // Uses a strict less-than, so items whose limit equals the player's level are
                    // left out of the Unlocked column.
                    if( store_item.m_iLvLimit < PC.LV ) {
                        liStore.Add( store_item );
                    }
                }
                break;
            case STORE_SEARCH_TYPE.eOwned:
                foreach( StoreTableEntry store_item in liCategory ) {
                    if( PC.HaveItem(store_item.m_iItemID) ) {
                        liStore.Add( store_item );
                    }
                }
                break;
            case STORE_SEARCH_TYPE.eEquipped:
                foreach( StoreTableEntry store_item in liCategory ) {
                    if( PC.IsEquiped(store_item.m_iItemID) ) {
                        liStore.Add( store_item );
                    }
                }
                break;
            // Type 5 is on sale when its quantity differs from the original; other types are on
            // sale when the cost differs from the original cost.
            case STORE_SEARCH_TYPE.eSale:
                foreach( StoreTableEntry store_item in liCategory ) {
					if(store_item.m_iType == 5){
						if(store_item.m_iNums != store_item.m_iOriginalNums){
							liStore.Add(store_item);
						}
					}else{
                    	if(store_item.m_fCost != store_item.m_fOriginalCost) {
                        	liStore.Add( store_item );
						}
                    }
                }
                break;
            default:    // store_item type
                foreach( StoreTableEntry store_item in liCategory ) {
                    if( store_item.m_iPartID == index ) {
                        liStore.Add( store_item );
                    }
                }
                break;
        }

        // Uses StoreTableEntry's own ordering through List.Sort.
        liStore.Sort();

        return liStore;
    }

    /// <summary>
    /// For store types below 4, returns the first row in the column whose item the player lacks. It
    /// returns 0 when every item is owned, when the column does not exist, or for store types of 4
    /// and above.
    /// </summary>
    private int _FindPlayerWantEquip(int col, int store_type) {
        if( col >= m_vShowcase.Count ) {
            return 0;
        }
        int result = 0;
        if( store_type < 4 ) {
            for( int x=0; x!=m_vShowcase[col].Count; ++x ) {
                if( !PC.HaveItem(m_vShowcase[col][x].m_iItemID) ) {
                    result = x;
                    break;
                }
            }
        }
        return result;
    }
#endregion
}
