/*
 * Drives the friend page: it fetches friend IDs (through Game Center when logged in, otherwise
 * from a query of all player IDs), loads their rows into CFriendEntry objects, and draws them as a
 * scrolling list with a pinned hired-friend slot, a tab menu, a page indicator and a morale bonus
 * panel. Awake wires the scroll menu callbacks and starts the request, and OnGetFriendList fills
 * the two maps that every draw callback reads. Selection and hiring are tracked as friend ID
 * strings. Selecting a friend copies their equipment onto the preview player m_PC, and hiring
 * persists the entry through CFriendEntry's PlayerPrefs helpers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FriendPage : MonoBehaviour
{
    static public bool m_bTest = false;

    public GUISkin m_Skin;
    public CMainPlayer m_PC;
    private MPlayerViewer m_pViewer;
    private MPlayerViewer m_pSFXViewer;
    public Texture m_tForegroundTexture;
    public Texture m_tShadowTexture;
    public Texture[] m_tTypeMenuItems;
    public Texture[] m_tSelectedTypeMenuItems;
    public Texture m_tLockedMenuItem;
    public Texture m_tFriendEntry;
    public Texture m_tFriendHired;
    public Texture m_tFriendSelected;
    public Texture m_tFriendSource;
    public Texture m_tFriendValues;
    public Texture[] m_tFriendValue1Icons;
    public Texture[] m_tFriendValue2Icons;
    public Texture m_tChainsTexture;
    public Texture[] m_tIndicatorTextures;

    private Rect m_rTypeBtnRect;
    private Rect m_rFriendEntryBtnRect;
    private CUIFadeInOut m_uiMorale;
    private CUIScrollMenu m_uiTypeScrollMenu;
    private CUIScrollMenu m_uiFriendScrollMenu;

    private bool isDataLoaded;

    public bool m_bLoadFriendModel = true;// static bustModel load flag

    // layout
    Vector2 m_vShadowTexturePos = new Vector2( 23.0f, 301.0f );
    Vector2 m_vFriendHiredPos = new Vector2( -4.0f, -5.0f );
    Vector2 m_vFriendPicturePos = new Vector2( 25.0f, 14.0f );
    Vector2 m_vFriendSourcePos = new Vector2( 18.0f, 59.0f );
    Vector2 m_vChainsTexturePos = new Vector2( 112.0f, 84.0f );
    Vector2 m_vIndicatorTexturesPos = new Vector2( 493.0f, 320.0f );

	Rect m_rMaskRect = new Rect( 23.0f, 0.0f, 442.0f, 308.0f );
    Rect m_rMoraleRect = new Rect( 580.0f, 250.0f, 380.0f, 400.0f );
	Rect m_rActiveFriendRect = new Rect( 28.0f, 126.0f, 440.0f, 96.0f );    
    Rect m_rInviteBtnRect = new Rect( 27.0f, 603.0f, 442.0f, 70.0f );
    Rect m_rFriendNameRect = new Rect( 108.0f, 32.0f, 256.0f, 32.0f );
    Rect m_rFriendLevelRect = new Rect( -40.0f, -24.0f, 440.0f, 96.0f );
    float m_FriendPictureScale = 0.4117647f;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy; OnGetFriendList checks it to drop results that arrive
    /// after the page is gone.
    /// </summary>
    static private FriendPage m_Instance;
    /// <summary>
    /// Starts from the count saved by the last load, so the morale panel has a value before the
    /// query returns, then takes the size of the loaded list.
    /// </summary>
    static public int m_iFriendCount = 0;                   // 紀錄朋友人數
    private int m_iCurrentType;
    /// <summary>
    /// Empty when nobody is hired. An ID missing from m_mapFriendList is drawn as a grayed blank
    /// slot.
    /// </summary>
    private string m_sHiredFriendID = string.Empty;         // 目前雇用的對象
    private string m_sSelectedFriendID = string.Empty;      // 目前選取中的朋友

    /// <summary>
    /// Maps a scroll menu row index to a friend ID. It is filled in the same loop as
    /// m_mapFriendList, so row i and the entry's m_iFriendIdx agree.
    /// </summary>
    private Dictionary<int, string> m_mapFriendIdxToID = new Dictionary<int, string>();
    private Dictionary<string, CFriendEntry> m_mapFriendList = new Dictionary<string, CFriendEntry>();    
    /// <summary>
    /// Caches head textures by resource name so repeated OnGUI draws don't reload them.
    /// </summary>
    private Dictionary<string, Texture> m_mapHeadTextures = new Dictionary<string, Texture>();

    /// <summary>
    /// Returns the count stored by SetFreindCount, or 0 before any list has loaded.
    /// </summary>
    public static int GetFreindCount()
    {
        return MPlayerPrefab.GetInt("Friend_Count", 0);
    }

    private static void SetFreindCount(int iNum)
    {
        MPlayerPrefab.SetInt("Friend_Count", iNum);
        MPlayerPrefab.Save();
    }
    static public FriendPage Instance
    {
        get { return m_Instance; }
    }

    /// <summary>
    /// Only successful loads are cached, so a name that fails to load calls Resources.Load again on
    /// every request and returns null.
    /// </summary>
    private Texture GetHeadTexture(string sFileName)
    {
        if (m_mapHeadTextures.ContainsKey(sFileName))
        {
            return m_mapHeadTextures[sFileName];
        }

        Texture tTemp = (Texture)Resources.Load(sFileName, typeof(Texture)) as Texture;
        if (tTemp != null)
        {
            m_mapHeadTextures.Add(sFileName, tTemp);
            return tTemp;
        }

        return null;
    }

    void OnDestroy()
    {
        // Clearing the static instance is what makes a late OnGetFriendList return early.
        m_Instance = null;
        MRelease.ClearAllObjectPoint(this);
    }

    void Awake()
    {
        m_Instance = this;

        while (!CommonData.ReadyToUse) { }

        MPlayerPrefab.CheckInit();
        
        // Uses the last saved count until the fresh list arrives.
        m_iFriendCount = GetFreindCount();

        // new main player and it's hud
        GameObject PlayerInstance = new GameObject("MainPlayer");
        // A new GameObject hosts the preview player, whose equipment is replaced by the selected
        // friend's.
        m_PC = PlayerInstance.AddComponent<CMainPlayer>();


        // morale and friend bonus UI
        m_uiMorale = gameObject.AddComponent<CUIFadeInOut>();
        // The morale panel starts hidden; Update fades it in only on the second tab.
        m_uiMorale.m_fnOnGUI = OnGUI_Morale;
        m_uiMorale.Hide();

        // type scroll menu
        m_uiTypeScrollMenu = (CUIScrollMenu)GameObject.Find( "TypeScrollMenu" ).GetComponent( "CUIScrollMenu" );
        m_uiTypeScrollMenu.m_fnOnGUI = OnTypeScrollMenuGUI;
        m_uiTypeScrollMenu.bLocked = true;// not support scroll

        // friend scroll menu
        m_uiFriendScrollMenu = (CUIScrollMenu)GameObject.Find( "FriendScrollMenu" ).GetComponent( "CUIScrollMenu" );
        m_uiFriendScrollMenu.m_fnOnGUI = OnFriendScrollMenuGUI;
        m_uiFriendScrollMenu.bAlwaysDraggableY = true;

        // setup button rects
        m_rTypeBtnRect = new Rect( 0,0, m_uiTypeScrollMenu.m_fGridWidth, m_uiTypeScrollMenu.m_fGridHeight );
        m_rFriendEntryBtnRect = new Rect( 0,0, m_uiFriendScrollMenu.m_fGridWidth, m_uiFriendScrollMenu.m_fGridHeight );

        if( m_tFriendEntry )
        {
            m_rFriendEntryBtnRect.width = (float)m_tFriendEntry.width;
            m_rFriendEntryBtnRect.height = (float)m_tFriendEntry.height;
        }

        if (IGameCenter.IsLoggedInGameCenter)
        {
            IGameCenter.DoAuthenticateLocalPlayerWithFriends();

        }
        else
        {
            K1DBRequest.Test_GetAllPlayerID(delegate(DBResultSet rs)
            {
                // The array is sized by RowCount. A slot stays null if FetchRow fails before the
                // loop ends.
                string[] friendIDs = new string[rs.RowCount()];
                for (int i = 0; i < friendIDs.Length; ++i)
                {
                    if (rs.FetchRow())
                    {
                        friendIDs[i] = rs.GetFieldString(0);
                    }
                }
                OnGetFriendIDs(friendIDs);
            });
        }


        // This uses whatever the map holds now; OnGetFriendList sets the row count again once the
        // rows arrive.
        m_uiFriendScrollMenu.m_iRowCount = m_mapFriendList.Count;

        // get hired friend ID
        m_sHiredFriendID = m_sSelectedFriendID = CFriendEntry.GetHiredFriendID();
    }

    public void OnGetFriendIDs(string[] sFriendIDs)
    {
        K1DBRequest.LoadFriendList( sFriendIDs, OnGetFriendList );
    }

    void OnGetFriendList(DBResultSet rs)
    {
        // If we have left the page before the data returned, don't do anything.
        if (m_Instance == null)
        {
            return;
        }

        // Both maps are cleared so a repeated response rebuilds the list instead of adding to it.
        // A duplicate ID within one result would make Dictionary.Add throw.
        m_mapFriendList.Clear();
        m_mapFriendIdxToID.Clear();

        int i=0;
        while( rs.FetchRow() )
        {
            // The column layout is ID, name, level, then one column per equipment slot in
            // ITEM_TYPE order, read by pre-incrementing iColID.
            int iColID = 0;
            string sFriendID = rs.GetField( iColID ).ToString();

            m_mapFriendList.Add( sFriendID, new CFriendEntry( sFriendID ) );
            m_mapFriendIdxToID.Add( i, sFriendID );
            CFriendEntry pFriendEntry = m_mapFriendList[sFriendID];

            pFriendEntry.m_iFriendIdx = i;
            pFriendEntry.m_sName = rs.GetField( ++iColID ).ToString();
            pFriendEntry.m_iLevel = rs.GetFieldInt( ++iColID );
            for( int j=0; j<pFriendEntry.m_iEquipID.Length; ++j )
            {
                pFriendEntry.m_iEquipID[j] = rs.GetFieldInt( ++iColID );
            }
            ++i;
        }

        // Persisting the count lets the next visit show bonuses before the query finishes.
        SetFreindCount(m_mapFriendList.Count);
        m_iFriendCount = m_mapFriendList.Count;

        // friends list
        m_uiFriendScrollMenu.m_iRowCount = m_mapFriendList.Count;
        // Initialize runs after the row count is set, so the menu builds the right number of rows.
        m_uiFriendScrollMenu.Initialize();
        if( m_mapFriendList.ContainsKey( m_sHiredFriendID ) )
        {
            m_uiFriendScrollMenu.GotoRow( m_mapFriendList[m_sSelectedFriendID].m_iFriendIdx, 3000 );// go to selected one
        }

        _ShowFriendCharacter( m_sSelectedFriendID );
        // Stops the loading icon in OnGUI.
        isDataLoaded = true;

    }

    void Start()
    {
        if ( CommonData.Operator == CommonData.OPERATOR.OPERATOR_KR )
			TStoreIAP.Instance.InitActivity();

        CUICommon.AutoReplaceAllFontsAndTextures(this, "ScenePageData/FriendPage/ENG/");
        CUICommon.Scale(GameObject.Find("_BG").GetComponent<GUITexture>());
        CUICommon.Scale(GameObject.Find("_Black").GetComponent<GUITexture>());

        // Operator-specific fonts replace the font of the skin's "Name" style, which draws friend
        // names.
        if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_TW)
        {
            GUIStyle style = m_Skin.GetStyle("Name");
            if (style != null)
            {
                style.font = (Font)Resources.Load("Font/2_TW", typeof(Font));
            }
        }
        else if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_KR)
        {
            GUIStyle style = m_Skin.GetStyle("Name");
            if (style != null)
            {
                style.font = (Font)Resources.Load("Font/2_KR", typeof(Font));
            }
        }

		// Replaces any texture assigned to this field in the inspector.
		m_tFriendSource = (Texture)Resources.Load("ScenePageData/FriendPage/ENG/facebook", typeof(Texture));


        // load user profile for preview model
        m_PC.LoadData();
        m_PC.SetCharacterType( 1 );// CHARACTER_TYPE_KNIGHT
        m_PC.SwitchKnightMode( false );

        // camera for soldier
        GameObject PCViewerCameraInstance = GameObject.Find("PCViewerCamera");
        // Prefers PCViewerCamera and falls back to PCViewerCamera_nonpro; if neither exists,
        // m_pViewer stays null.
        if (PCViewerCameraInstance != null)
        {
            m_pViewer = PCViewerCameraInstance.GetComponent<MPlayerViewer>();
            m_pViewer.SetPlayer(m_PC);
        }
        else
        {
            PCViewerCameraInstance = GameObject.Find("PCViewerCamera_nonpro");
            if (PCViewerCameraInstance)
            {
                m_pViewer = PCViewerCameraInstance.GetComponent<MPlayerViewer>();
                m_pViewer.SetPlayer(m_PC);
            }
        }


        GameObject PCSFXViewerCameraInstance = GameObject.Find("PCSFXViewerCamera");
        if (PCSFXViewerCameraInstance)
        {
            m_pSFXViewer = PCSFXViewerCameraInstance.GetComponent<MPlayerViewer>();
            // The SFX viewer's material comes from the current weapon's shop SFX entry in the item
            // table.
            m_pSFXViewer.SetSFXMaterial(CommonData.m_pItemTable.m_mapEntry[m_PC.GetEquipCurrentWeapon()].m_sShopSFX);
        }

        // player hud
        GameObject PlayerHUDInstance = GameObject.Find("PlayerHUD");
        if (PlayerHUDInstance != null)
        {
            MPlayerHUD pPlayerHUD = PlayerHUDInstance.GetComponent<MPlayerHUD>();
            pPlayerHUD.SetPlayer(m_PC);
        }
        else
        {
            Debug.Log("FriendPage: Have not PlayerHUD!!");
        }

        if ( CommonData.Operator == CommonData.OPERATOR.OPERATOR_EU )
            CUIPrompt.Popup( 18 );

        if( CommonData.UseMADS )
        {
            MPlayerPrefab.SetString( "FromPage", "FriendPage" );// not load user info for check DB setting
        }

    }

    void Update()
    {
        //
        // player
        //
        if ( m_bLoadFriendModel )
        {
            _ShowFriendCharacter( m_sSelectedFriendID );
            m_bLoadFriendModel = false;

        }

        //
        // morale and friend bonus UI
        //
        if( m_iCurrentType == 1 )
        {
            if ( m_uiMorale.state == CUIFadeInOut.State.Hide )
            {
                m_uiMorale.FadeIn( 0.5f );
            }
        }
        else
        {
            if ( m_uiMorale.state == CUIFadeInOut.State.Show )
            {
                m_uiMorale.FadeOut( 0.5f );
            }
        }

    }
    void OnGUI()
    {
        GUI.depth = 0;
        //
        // UI
        //
        GUI.matrix = CUICommon.GUIMatrix;
        if ( m_Skin )
        {
            GUI.skin = m_Skin;
        }
        // wait for server request data
        if ( !isDataLoaded ) 
        {
            CUICommon.LoadingIcon( new Vector2( 250, 450 ) );

        }
        CUICommon.DrawMask( m_rMaskRect, 1.0f );

        if( m_iCurrentType == 0 )// list of my friends
        {
            GUI.BeginGroup( m_rActiveFriendRect );// friend hired

			_DrawFriendEntry( m_sHiredFriendID );

	        // The hired slot reacts only when the hired ID is in the list. The click selects that
	        // friend, plays a sound only if the selection changed, shows their model and scrolls
	        // the list to them.
	        if( GUI.Button( m_rFriendEntryBtnRect, string.Empty, GUIStyle.none )
                && m_mapFriendList.ContainsKey( m_sHiredFriendID ) )
	        {
		        if( m_sSelectedFriendID != m_sHiredFriendID )
		        {
		            PlaySound.PlayGlobalSound("ui_click_01");
		        }
		        m_sSelectedFriendID = m_sHiredFriendID;
		        _ShowFriendCharacter( m_sSelectedFriendID );

                m_uiFriendScrollMenu.GotoRow(m_mapFriendList[m_sHiredFriendID].m_iFriendIdx, 3000);// go to selected one
            }
            GUI.EndGroup();
        }
        else// if friends intro
        {
            GUI.Label( new Rect( 60, 140, 380, 100 ), CommonData.UIContent( 11002 ), "Intro" );
        }

        // header
        Rect rHeaderRect = new Rect( m_rActiveFriendRect );
        rHeaderRect.y -= 30;
        CUICommon.DrawLabel( rHeaderRect, CommonData.UIContent( m_iCurrentType == 0? 11004: 11001 ), "Title" );

        rHeaderRect.y += 30 + m_rFriendEntryBtnRect.height;
        CUICommon.DrawLabel( rHeaderRect, CommonData.UIContent( 11005 ), "Title" );

        // draw shadow
        CUICommon.DrawTexture( m_tShadowTexture, m_vShadowTexturePos );

        // draw foreground
        CUICommon.DrawTexture( m_tForegroundTexture, Vector2.zero );

        
        // The indicator count is the row count clamped to 10, with 0 or 1 rows drawing none.
        // Because the loop below runs only with at least 2 rows, its division never sees a zero
        // row count.
        int iScrollbarIdx = m_uiFriendScrollMenu.m_iRowCount;
        const int MAX_SCROLLBAR_COUNT = 10;
        if( iScrollbarIdx > MAX_SCROLLBAR_COUNT )
        {
            iScrollbarIdx = MAX_SCROLLBAR_COUNT;
        }
        if( iScrollbarIdx <= 1 )
        {
            iScrollbarIdx = 0;
        }

        // indicator
		Vector2 vIndicatorPos = m_vIndicatorTexturesPos;
		// Texture 2 is the top cap, 0 a normal pip, 1 the current pip and 3 the bottom cap.
		CUICommon.DrawTexture( m_tIndicatorTextures[2], vIndicatorPos );
        for( int i=0; i<iScrollbarIdx; ++i )
        {
            vIndicatorPos = m_vIndicatorTexturesPos;
            vIndicatorPos.y += i * m_tIndicatorTextures[0].height + m_tIndicatorTextures[2].height;
            // The current row maps proportionally onto the pips using integer division. For
            // example, 25 rows give 10 pips, and row 12 gives 10*12/25 = 4, highlighting the fifth
            // pip.
            int iCurIndicatorIdx = (iScrollbarIdx * m_uiFriendScrollMenu.iRowIdx / m_uiFriendScrollMenu.m_iRowCount);
            CUICommon.DrawTexture( i == iCurIndicatorIdx? m_tIndicatorTextures[1]: m_tIndicatorTextures[0], vIndicatorPos );
        }
        // Advances past the last pip, or one pip height below the top cap when no pips were drawn,
        // to place the bottom cap.
        vIndicatorPos.y += m_tIndicatorTextures[0].height;
        CUICommon.DrawTexture( m_tIndicatorTextures[3], vIndicatorPos );
    }

    /// <summary>
    /// Each column is one tab. A click sets m_iCurrentType unless the press was part of a drag.
    /// </summary>
    void OnTypeScrollMenuGUI( int iColIdx, int iRowIdx )
    {
        if( m_Skin )
        {
            GUI.skin = m_Skin;
        }

        CUICommon.DrawTexture( iColIdx == m_iCurrentType? m_tSelectedTypeMenuItems[iColIdx]: m_tTypeMenuItems[iColIdx] );

        if( GUI.Button( m_rTypeBtnRect, string.Empty ) && !m_uiTypeScrollMenu.bDragged )
        {
            m_iCurrentType = iColIdx;
        }
    }

    /// <summary>
    /// Draws only the first tab as selectable and every other column as locked, with no click
    /// handling.
    /// </summary>
    void OnTypeScrollMenuGUI_lite( int iColIdx, int iRowIdx )
    {
        if( m_Skin )
        {
            GUI.skin = m_Skin;
        }

        if( iColIdx == 0 )
            CUICommon.DrawTexture( m_uiTypeScrollMenu.iColIdx == 0? m_tSelectedTypeMenuItems[0]: m_tTypeMenuItems[0] );
        else
            CUICommon.DrawTexture( m_tLockedMenuItem );
    }

    void OnFriendScrollMenuGUI( int iColIdx, int iRowIdx )
    {
        if( m_Skin )
        {
            GUI.skin = m_Skin;
        }

        // Throws if a row index has no mapping, so the row count must match the map size.
        string sFriendID = m_mapFriendIdxToID[iRowIdx];

        // Not the last one, draw chains
        if( iRowIdx < m_uiFriendScrollMenu.m_iRowCount - 1 )
        {
            CUICommon.DrawTexture( m_tChainsTexture, m_vChainsTexturePos );
        }

        _DrawFriendEntry( sFriendID );
        
        if( m_sSelectedFriendID == sFriendID )// if select
        {
            CUICommon.DrawTexture( m_tFriendSelected, m_vFriendHiredPos );
        }

        if( m_sHiredFriendID == sFriendID )// if hired
        {
            CUICommon.DrawTexture( m_tFriendHired );
        }

        // Clicks that end a drag are ignored, so scrolling doesn't change the selection.
        if( GUI.Button( m_rFriendEntryBtnRect, string.Empty ) && !m_uiFriendScrollMenu.bDragged )
        {
            // Clicking the already-selected friend on the first tab toggles the hire; clicking any
            // other friend only selects them.
            if( m_sSelectedFriendID == sFriendID && m_iCurrentType == 0)// if is selected and hired
            {
                if( m_sHiredFriendID == sFriendID )// if already hired
                {
                    // Unhiring clears both the field and the stored ID.
                    m_sHiredFriendID = string.Empty;
                    CFriendEntry.ResetHiredFriendID();
                    PlaySound.PlayGlobalSound("ui_shop_fail");
                }
                else
                {
                    m_sHiredFriendID = sFriendID;
                    if( m_mapFriendList.ContainsKey( sFriendID ) )
                    {
                        m_mapFriendList[sFriendID].SaveToPlayerPrefs();// hire
                    }
                    // Flags the hired data as changed so it is refreshed elsewhere.
                    K1DBRequest.IsHiredCountDirty = true;// update saved and current character info
                    PlaySound.PlayGlobalSound("ui_click_02");
                }
            }
            else
            {
                m_sSelectedFriendID = sFriendID;
                _ShowFriendCharacter( m_sSelectedFriendID );
                PlaySound.PlayGlobalSound("ui_click_01");
            }
        }
    }

    /// <summary>
    /// Draws the row and its chain without selection or hire overlays and without click handling.
    /// </summary>
    void OnFriendScrollMenuGUI_lite( int iColIdx, int iRowIdx )
    {
        if( m_Skin )
        {
            GUI.skin = m_Skin;
        }

        string sFriendID = m_mapFriendIdxToID[iRowIdx];

        // Not the last one, draw chains
        if( iRowIdx < m_uiFriendScrollMenu.m_iRowCount - 1 )
        {
            CUICommon.DrawTexture( m_tChainsTexture, m_vChainsTexturePos );
        }

        _DrawFriendEntry( sFriendID );
    }

    void _DrawFriendEntry( string sFriendID )
    {
        // Unknown or empty IDs draw a half-gray blank frame. GUI.color is restored so later draws
        // are not tinted.
        if( !m_mapFriendList.ContainsKey( sFriendID ) )
        {
            Color tmp = GUI.color;
            GUI.color = new Color( 0.5f,0.5f,0.5f,1.0f );
            CUICommon.DrawTexture( m_tFriendEntry );
            GUI.color = tmp;
            return;
        }

        CFriendEntry pFriendEntry = m_mapFriendList[sFriendID];

        CUICommon.DrawTexture( m_tFriendEntry );
        // The head icon is the friend's helmet icon, loaded through the texture cache and drawn
        // scaled.
        CUICommon.DrawTexture( GetHeadTexture( pFriendEntry.sHeadTexture ), m_vFriendPicturePos, m_FriendPictureScale, false );
        CUICommon.DrawTexture( m_tFriendSource, m_vFriendSourcePos );

        CUICommon.DrawLabelWithDynamicFont( m_rFriendNameRect, pFriendEntry.m_sName, "Name" );
        CUICommon.DrawLabel( m_rFriendLevelRect, "Lv." + pFriendEntry.m_iLevel, "Level" );
    }
    /// <summary>
    /// Label IDs for the morale panel, paired by index with the first six friend bonus table
    /// entries.
    /// </summary>
    int[] m_iMoralBonusUIContentIDs = new int[6]
    {
        1122, 1123, 1125, 1121, 1127, 1128,
    };

    void OnGUI_Morale( float fFadeFactor )
    {
        Rect rRect = new Rect( m_rMoraleRect );
        // Slides the panel in from the right: a fade factor of 0 offsets it by 512 units, 0.5 by
        // 256, and 1 leaves it in place.
        rRect.x += ( 1.0f - fFadeFactor ) * 512.0f;

        GUI.DrawTexture( rRect, CUICommon.translucentTexture );
        GUI.BeginGroup( rRect );

        Rect rThe = new Rect( 0,0, m_rMoraleRect.width,m_rMoraleRect.height );

        // ui style
        GUIStyle leftStyle = new GUIStyle( m_Skin.GetStyle( "Morale" ) );

        // label
        string sLabelText = CommonData.UIContent( 11001 );
        GUIStyle titleStyle = new GUIStyle( m_Skin.GetStyle("MoraleTitle") );
        titleStyle.padding = leftStyle.padding;

        // title
        GUI.Label( rThe, sLabelText, titleStyle );

        // left
        leftStyle.alignment = TextAnchor.UpperLeft;
        leftStyle.contentOffset = new Vector2( 20, 80 );
        sLabelText = "";
        // The left column shows each bonus label with its percentage for the current friend count.
        // The doubled newline keeps its rows aligned with the right column.
        for( int i=0; i<6; ++i )
        {
            sLabelText += CommonData.UIContent( m_iMoralBonusUIContentIDs[i] ) + " :  +";
            sLabelText += CommonData.m_pFriendBonusTable.m_aFriendBonusEntries[i].GetBonusPercentage( m_iFriendCount ) + "%\n\n";
        }

        GUI.Label( rThe, sLabelText, leftStyle );

        // right
        leftStyle.alignment = TextAnchor.UpperRight;
		leftStyle.contentOffset = new Vector2(-20, 80);
        sLabelText = "";
        for( int i=0; i<6; ++i )
        {
            // The right column shows progress toward the next threshold as count/threshold. A
            // returned int.MaxValue means no further threshold and prints Max.
            int iRange = CommonData.m_pFriendBonusTable.m_aFriendBonusEntries[i].GetNextRange( m_iFriendCount );

            if( iRange == int.MaxValue )
            {
                sLabelText += "Max\n\n";
            }
            else
            {
                sLabelText += m_iFriendCount + "/" + iRange + "\n\n";
            }
        }

        GUI.Label( rThe, sLabelText, leftStyle );

        // currect supply
        leftStyle.contentOffset = new Vector2(-10, 40);
        sLabelText = CommonData.UIContent( 11003 );
        GUI.Label( rThe, sLabelText, leftStyle );
        

        GUI.EndGroup();
    }


    /// <summary>
    /// Without a known friend, both viewers are disabled when an SFX viewer exists; otherwise the
    /// main viewer's GameObject is deactivated.
    /// </summary>
    void _ShowFriendCharacter( string sFriendID )
    {
        if( !m_mapFriendList.ContainsKey( sFriendID ) )
        {
            if( m_pSFXViewer )
            {
                m_pViewer.gameObject.GetComponent<MPlayerViewer>().enabled = false;
                m_pSFXViewer.gameObject.GetComponent<MPlayerViewer>().enabled = false;
            }
            else
            {
                m_pViewer.gameObject.active = false;
            }
            return;
        }

        // Cloning keeps changes made by CheckEquipID from altering the friend's stored array. The
        // avatar reloads only after the IDs are checked.
        m_PC.m_iEquipID = (int[])m_mapFriendList[sFriendID].m_iEquipID.Clone();
        m_PC.CheckEquipID();
        m_PC.ReLoadAvatar();


        if( m_pSFXViewer )
        {
            m_pViewer.gameObject.GetComponent<MPlayerViewer>().enabled = true;
            m_pSFXViewer.gameObject.GetComponent<MPlayerViewer>().enabled = true;
        }
        else
        {
            m_pViewer.gameObject.active = true;
        }
    }

    /// <summary>
    /// Builds m_iFriendCount fake friends with generated names, levels and stats. It replaces both
    /// maps, just as OnGetFriendList does.
    /// </summary>
    void _CreateTestData()
    {
        CMiscEntry pMiscEntry = CommonData.m_pMiscTable.m_mapEntry[11001];

        // Base equipment IDs come from parameters of misc table entry 11001, one per slot.
        int[] iMinEquipIDs = new int[8]
        {
            pMiscEntry.m_Params[2]	,   // defense          // 防禦
            pMiscEntry.m_Params[1]	,   // head             // 頭部
            pMiscEntry.m_Params[3]	,   // shoes            // 鞋子
            pMiscEntry.m_Params[4] +1,   // clothe           // 胸部
            pMiscEntry.m_Params[5]	,   // right ornament   // 右手飾品
            pMiscEntry.m_Params[7]	,   // gloves           // 手套
            pMiscEntry.m_Params[6]	,   // left ornament    // 左手飾品
            pMiscEntry.m_Params[8]		// horse            // 坐騎
        };

        m_mapFriendList.Clear();
        m_mapFriendIdxToID.Clear();
        for( int i=0; i<m_iFriendCount; ++i )
        {
            string sFriendID = "FriendID_" + (i+1);

            m_mapFriendList.Add( sFriendID, new CFriendEntry( sFriendID ) );
            m_mapFriendIdxToID.Add( i, sFriendID );
            CFriendEntry pFriendEntry = m_mapFriendList[sFriendID];

            pFriendEntry.m_iFriendIdx = i;
            pFriendEntry.m_sName = "Friend_" + (i+1);
            pFriendEntry.m_iLevel = i + 1;

            pFriendEntry.m_iXpGotten = (i+1) * 1234;
            pFriendEntry.m_iXpGiven = (i+1) * 5678;
            pFriendEntry.m_fXpBonus = i+1;
            pFriendEntry.m_fRidingBonus = i+2;
            pFriendEntry.m_iHonorGotten = (i+1) * 987;
            pFriendEntry.m_iHonorGiven = (i+1) * 654;

            
            pFriendEntry.m_iEquipID = (int[])iMinEquipIDs.Clone();
            for( int j=0; j<pFriendEntry.m_iEquipID.Length; ++j )
            {
                // Each friend's IDs step up from the base by i mod 9; for example, friend index 10
                // gets base + 1.
                pFriendEntry.m_iEquipID[j] = iMinEquipIDs[j] + i%9;
            }
        }
    }
}
