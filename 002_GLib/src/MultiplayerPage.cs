/*
 * Runs a real-time PvP lobby screen that lists the open rooms, shows a chosen player's equipment
 * in a 3D viewer and starts or accepts matches. Awake registers the static instance, builds two
 * CMainPlayer components, hooks the scroll menu's per-row drawing and joins the lobby with
 * OnGuestJoinRoom as the handler for incoming guests. Start binds the viewers and HUD and starts
 * FetchData, which makes sure a PvP UID and a name exist before it builds mainPlayerEntry and sets
 * isDataLoaded. Each OnGUI call rebuilds the row-to-room map from RealTimePvp.RoomList, draws the
 * local entry, the challenge button and the indicator column, while OnPlayerScrollMenuGUI draws
 * one room per row and sets the selected and enemy ids. A challenge goes through JoinRoom and an
 * accepted guest through OnGuestJoinRoom; both write the same multiplayer prefs and load
 * LoadingPage with Fighting_01 as the next page.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MultiplayerPage : MonoBehaviour
{
    public GUISkin  m_Skin;

    public CMainPlayer  m_PC;
    //! Main PC for HUD only
    public CMainPlayer  mainPC;
    private MPlayerViewer m_pViewer;
    private MPlayerViewer m_pSFXViewer;

    public Texture  m_tForegroundTexture;
    public Texture  m_tShadowTexture;
    public Texture  m_tLockedMenuItem;

    public Texture  m_tPlayerEntry;
    public Texture  m_tPlayerTargeted;
    public Texture  m_tPlayerSelected;
    public Texture  m_tChainsTexture;
    public Texture[] m_tIndicatorTextures;

    public Texture pvpKillIcon;
    public Texture rewardIconMask;

    public Texture vsTexture;
    public Texture2D playerTexture;
    public Texture2D opponentTexture;

    /// <summary>
    /// Layout constants in the coordinate space set by CUICommon.GUIMatrix; several are relative to
    /// the enclosing GUI group or scroll cell rather than to the screen.
    /// </summary>
    private Vector2 m_vShadowTexturePos         = new Vector2(23f, 301f);
    private Vector2 m_vPvpEnemyPos              = new Vector2(-4f, -5f);
    private Vector2 m_vPlayerPicturePos         = new Vector2(20f, 14f);
    private Vector2 m_vPlayerSourcePos          = new Vector2(18f, 59f);
    private Vector2 m_vChainsTexturePos         = new Vector2(112f, 84f);
    private Vector2 m_vIndicatorTexturesPos     = new Vector2(493f, 320f);
    private Vector2 rewardIconPosition          = new Vector2(17f, 10f);
    private Vector2 rewardMoneyPosition         = new Vector2(270f, 40f);

    private Rect    m_rMaskRect                 = new Rect(23f, 0f, 442f, 308f);
    private Rect    m_rActivePlayerRect         = new Rect(28f, 126f, 440f, 96f);
    private Rect    m_rChallengeBtnRect         = new Rect(27f, 603f, 442f, 70f);
    /// <summary>
    /// Hit area shared by the local entry and every room row; Awake sizes it to the scroll menu's
    /// grid cell, or to the m_tPlayerEntry texture when one is assigned.
    /// </summary>
    private Rect    m_rPlayerEntryBtnRect;
    private Rect    m_rPlayerNameRect           = new Rect(100f, 32f, 256f, 32f);
    private Rect    m_rPlayerLevelRect          = new Rect(-40f, -24f, 440f, 96f);

    private Rect vsRect = new Rect(294, 192, 192, 192);
    private Rect playerNameRect = new Rect(0, 300, 390, 64);
    private Rect opponentNameRect = new Rect(390, 300, 390, 64);
    private Rect rewardMoneyRect;


    /// <summary>
    /// Scale factors handed to CUICommon.DrawTexture; playerPictureScale shrinks each head texture
    /// inside an entry plate.
    /// </summary>
    private float playerPictureScale = 0.4117647f;
    private float rewardIconScale = 0.609375f;
    private float rewardIconMaskScale = 0.62903225f;
    /// <summary>
    /// Filled in once by _ShowCharacter after the viewer camera has a render texture; playerRect
    /// gets a negative width, so the player snapshot is drawn horizontally flipped.
    /// </summary>
    private Rect playerRect;
    private Rect opponentRect;

    //! UIScorllMenu
    private CUIScrollMenu   m_uiTypeScrollMenu;
    private CUIScrollMenu   m_uiPlayerScrollMenu;
    //! static Pointer of MultiplayerPage
    private static MultiplayerPage m_Instance;

    //! Currently selected PC
    private bool            isMainPcSelected = true;

    private CPvpEntry       mainPlayerEntry;

    /// <summary>
    /// 0 makes _SwitchScrollMenu show a fixed list of 10 reward rows; any other value shows the
    /// room list.
    /// </summary>
    private int             m_iCurrentType = 1;

    /// <summary>
    /// Room key picked as the challenge target; the challenge button is enabled only while RoomList
    /// contains this key.
    /// </summary>
    private string          m_sPvpEnemyID = string.Empty;
    private string          m_sSelectedPlayerID = string.Empty;

    //! Purpose: Relational map index -> ID
    private Dictionary<int, string>     m_mapOpponentIdxToID = new Dictionary<int, string>();
    private Dictionary<int,string>[]    m_mapPlayerIdxToID = new Dictionary<int, string>[2] { new Dictionary<int, string>(), new Dictionary<int, string>() };
    //! Purpose: Relational map ID -> Instance
    private Dictionary<string, CPvpEntry>[]   m_mapPlayerList = new Dictionary<string, CPvpEntry>[2] { new Dictionary<string, CPvpEntry>(), new Dictionary<string, CPvpEntry>() };
    //! Purpose: Store the texture of player head sprite
    private Dictionary<string, Texture> m_mapHeadTextures = new Dictionary<string, Texture>();

    /// <summary>
    /// Set at the end of FetchData; until then OnGUI shows a loading icon, row drawing returns at
    /// once and entries skip the rank and level labels.
    /// </summary>
    private bool isDataLoaded = false;
    private bool isGettingReward = false;

    private int listIndex = 0;

    private int maxEntry = 10;

    /// <summary>
    /// Row to scroll to in reward mode; only values 0 to 9 are used.
    /// </summary>
    private int             matchedReward = -1;
    private PvpReward[]     rewardList = new PvpReward[10];


    GUIStyle yellowTextStyle = GUIStyle.none;
    GUIStyle greenTextStyle = GUIStyle.none;
    GUIStyle disabledChallengeBtnStyle = GUIStyle.none;
    GUIStyle disabledRewardBtnStyle = GUIStyle.none;

    public    MultiplayerPage()
    {
    }

    public static MultiplayerPage Instance
    {
        get { return m_Instance; }
    }

    public static int targetOnslaught { get; private set; }

    public static int targetWave { get; private set; }

    /// <summary>
    /// Resources.Load results are cached by file name; a failed load is not cached, so it is tried
    /// again on each call and returns null.
    /// </summary>
    Texture GetHeadTexture(string sFileName)
    {
        if (m_mapHeadTextures.ContainsKey(sFileName))
            return m_mapHeadTextures[sFileName];
        else
        {
            Texture pTexture = Resources.Load(sFileName, typeof(Texture)) as Texture;
            if (pTexture != null)
            {
                m_mapHeadTextures.Add(sFileName, pTexture);
                return pTexture;
            }
        }
        return null;
    }

    void OnDestroy()
    {
        // Closes any open dialog and clears the static instance, so Instance returns null once the
        // page is gone.
        CUICheckDialog.CloseImmediate();
        m_Instance = null;
        MRelease.ClearAllObjectPoint(this);
    }

    void    Awake()
    {
        // Set first so static code such as the guest dialog's draw callback can reach this page's
        // skin through Instance.
        m_Instance = this;

        while (!CommonData.ReadyToUse)
            ;

        // Both components sit on one GameObject: m_PC is re-equipped to show whichever player is
        // selected, while mainPC keeps the local player's own data for the HUD and the local
        // entry.
        GameObject obj = new GameObject("MainPlayer");
        m_PC = obj.AddComponent<CMainPlayer>();

        mainPC = obj.AddComponent<CMainPlayer>();
        mainPC.LoadData();

        m_uiPlayerScrollMenu = (CUIScrollMenu)GameObject.Find("PlayerScrollMenu").GetComponent(
            typeof(CUIScrollMenu) );
        m_uiPlayerScrollMenu.m_fnOnGUI = OnPlayerScrollMenuGUI; 
        m_uiPlayerScrollMenu.bAlwaysDraggableY = true;

        // Starts from the scroll menu's cell size; the texture size below replaces it when
        // m_tPlayerEntry is set.
        m_rPlayerEntryBtnRect = new Rect(0f, 0f, m_uiPlayerScrollMenu.m_fGridWidth, m_uiPlayerScrollMenu.m_fGridHeight);
        if (m_tPlayerEntry)
        {
            m_rPlayerEntryBtnRect.width = m_tPlayerEntry.width;
            m_rPlayerEntryBtnRect.height = m_tPlayerEntry.height;
        }

        // With rewardMoneyPosition (270, 40) this gives a 300x40 rect at (310, 42).
        rewardMoneyRect = new Rect(rewardMoneyPosition.x + 40f, rewardMoneyPosition.y + 2, 300, 40);

        // Incoming guests are passed to OnGuestJoinRoom from here on.
        JoinLobby();
    }

    //! Use this for initialization
    void    Start()
    {
        CDaemon<CommandLineUI>.Create();

        CUICommon.Scale(GameObject.Find("_BG").GetComponent<GUITexture>());
        CUICommon.Scale(GameObject.Find("_Black").GetComponent<GUITexture>());
        CUICommon.Scale(GameObject.Find("_Stela").GetComponent<GUITexture>());
        Debug.Log("CUICommon.Scale finish.");

        // The local data is loaded into m_PC and character type 1 set, with knight mode off,
        // before the viewer is bound to it.
        m_PC.LoadData();
    	m_PC.SetCharacterType( 1 );
    	m_PC.SwitchKnightMode(false);
        Debug.Log("Load PC finish.");

        GameObject obj = GameObject.Find("PCViewerCamera");
        if (obj != null)
        {
            m_pViewer = obj.GetComponent<MPlayerViewer>();
            m_pViewer.SetPlayer( m_PC );
        }

        GameObject sfxObj = GameObject.Find("PCSFXViewerCamera");
        if (sfxObj)
        {
            m_pSFXViewer = sfxObj.GetComponent<MPlayerViewer>();
            // The SFX material comes from the item-table entry for the currently equipped weapon,
            // so that weapon ID must be a key in m_mapEntry.
            m_pSFXViewer.SetSFXMaterial(CommonData.m_pItemTable.m_mapEntry[m_PC.GetEquipCurrentWeapon()].m_sShopSFX);
        }

        GameObject hudObj = GameObject.Find("PlayerHUD");
        if (hudObj != null)
        {
            MPlayerHUD hud = hudObj.GetComponent<MPlayerHUD>();
            hud.SetPlayer(mainPC);
        }
        else
            Debug.Log("MultiplayerPage: Have not PlayerHUD!!");

        Debug.Log("HUD finish.");

        // The selected id still has its initial value here; FetchData later shows mainPC's
        // equipment directly.
        _ShowCharacter(m_sSelectedPlayerID);
        StartCoroutine(FetchData());
        Debug.Log("FetchData finish.");

        // These styles copy from m_Skin, so it must be assigned before Start; the disabled copies
        // drop the hover background so the greyed boxes show no hover highlight.
        yellowTextStyle = new GUIStyle(m_Skin.label);
        yellowTextStyle.normal.textColor = Color.yellow;

        greenTextStyle = new GUIStyle(m_Skin.label);
        greenTextStyle.normal.textColor = Color.green;

        disabledChallengeBtnStyle = new GUIStyle(m_Skin.GetStyle("ChallengeBtn"));
        disabledChallengeBtnStyle.hover.background = null;

        disabledRewardBtnStyle = new GUIStyle(m_Skin.GetStyle("RewardBtn"));
        disabledRewardBtnStyle.hover.background = null;

        Debug.Log("Start finish.");
    }

    /// <summary>
    /// Temporarily makes rt the active render texture, copies its pixels into a new Texture2D with
    /// ReadPixels and restores the previous target; the caller must call Apply to upload the result
    /// and owns the new texture.
    /// </summary>
    public static Texture2D GetRTPixels(RenderTexture rt)
    {
        RenderTexture currentActiveRT = RenderTexture.active;
        RenderTexture.active = rt;
        Texture2D tex = new Texture2D(rt.width, rt.height);
        tex.ReadPixels(new Rect(0, 0, tex.width, tex.height), 0, 0);
        RenderTexture.active = currentActiveRT;

        return tex;
    }

    //! Use IEnumerator to wait until all necessary datas have already fetched
    System.Collections.IEnumerator FetchData()
    {
        // The UID is created once and persisted, so later visits reuse it.
        if (MPlayerPrefab.GetString("PvP_UID") == string.Empty)
        {
            MPlayerPrefab.SetString("PvP_UID", System.Guid.NewGuid().ToString());
            MPlayerPrefab.Save();
        }

        // CheckPvpName may open a name dialog; the loop below yields one frame at a time until a
        // non-blank name has been saved.
        CheckPvpName();

        while (MPlayerPrefab.GetString("MulPvP_Name").Trim() == string.Empty)
        {
            yield return null;
        }
        
        // The local entry is built from prefs only after a name exists.
        mainPlayerEntry = new CPvpEntry();
        mainPlayerEntry.LoadFormPlayerPrefs();

        isDataLoaded = true;
        isMainPcSelected = true;
        m_sPvpEnemyID = m_sSelectedPlayerID = string.Empty;
        // isMainPcSelected stays true here because the int[] overload of _ShowCharacter does not
        // reset it.
        _ShowCharacter(mainPC.m_iEquipID);
    }
		
    /// <summary>
    /// Assigns indices 0..n-1 to the room keys and sets the row count to n; with 3 rooms the rows
    /// are 0, 1 and 2 and the count is 3.
    /// </summary>
    void RefreshRoom()
    {
        m_mapOpponentIdxToID.Clear();

        {
            int idx = 0;
            foreach (var key in RealTimePvp.RoomList.Keys)
            {
                m_mapOpponentIdxToID.Add(idx++, key);
            }
        }



        m_uiPlayerScrollMenu.m_iRowCount = m_mapOpponentIdxToID.Count;
    }

    void CheckPvpName()
    {
        // With no saved name a dialog opens; a confirmed non-blank name is saved and marked dirty,
        // and the recursive call then finds it and stops, while blank input re-prompts and
        // cancelling goes back to MainPage through LoadingPage.
        if (MPlayerPrefab.GetString("MulPvP_Name") == string.Empty)
        {
            _PvpRename(result =>
            {
                if (result)
                {
                    string inputText = CUICheckDialog.GetTextFeildString();
                    if (!string.IsNullOrEmpty(inputText.Trim()))
                    {
                        MPlayerPrefab.SetString("MulPvP_Name", inputText);
                        MPlayerPrefab.Save();
                        K1DBRequest.IsPvpDataDirty = true;
                    }
                    CheckPvpName();
                }
                else
                {
                    MPlayerPrefab.SetString("NextLoadingPage", "MainPage");
                    CommonData.LoadScene("LoadingPage");
                }
            });
        }
        // Runs straight away on every call, whether or not a dialog opened, so after a name is
        // saved the recursive call sends the update again.
        K1DBRequest.UpdatePvpPlayer(mainPC);
    }

    /// <summary>
    /// Blank or cancelled input leaves the name unchanged; a valid one updates prefs, the server
    /// copy and the in-memory entry, so the label changes at once.
    /// </summary>
    void PvpRename()
    {
        _PvpRename(result =>
        {
            if (result)
            {
                string inputText = CUICheckDialog.GetTextFeildString();
                if (!string.IsNullOrEmpty(inputText.Trim()))
                {
                    MPlayerPrefab.SetString("MulPvP_Name", inputText);
                    MPlayerPrefab.Save();
                    K1DBRequest.IsPvpDataDirty = true;
                    K1DBRequest.UpdatePvpPlayer(mainPC);
                    if (mainPlayerEntry != null)
                    {
                        mainPlayerEntry.m_sName = inputText;
                    }
                }
            }
        });
    }

    /// <summary>
    /// The callback receives the dialog's result; callers read the typed text from CUICheckDialog
    /// afterwards.
    /// </summary>
    void _PvpRename(System.Action<bool> callback)
    {
        CUICheckDialog.Popup(CommonData.UIContent(30002), string.Empty, 
            CommonData.UIContent(204003), CommonData.UIContent(204004),
            true, callback);
    }

    //! OnGUI needs drawing
    void    OnGUI()
    {
        // OnGUI runs several times per frame (layout and repaint events), so the row map always
        // follows the current RoomList.
        RefreshRoom();

        GUI.depth = 0;
        GUI.matrix = CUICommon.GUIMatrix;
    	if( m_Skin )
    	{
    		GUI.skin = m_Skin;
    	}

        if (!isDataLoaded)
        {
            CUICommon.LoadingIcon(new Vector2(250, 450));
        }

        GUI.BeginGroup(m_rActivePlayerRect);
        {
            if (mainPlayerEntry != null)
            {
                // A click while the local player is already selected opens rename; any click
                // selects the local player, clears both target ids and shows mainPC's equipment.
                if (GUI.Button(m_rPlayerEntryBtnRect, string.Empty, GUIStyle.none))
                {
                    if (isMainPcSelected)
                    {
                        PvpRename();
                    }
                    isMainPcSelected = true;
                    m_sPvpEnemyID = m_sSelectedPlayerID = string.Empty;
                    _ShowCharacter(mainPC.m_iEquipID);
                }
                _DrawPlayerEntry(mainPlayerEntry);
            }
        }
        GUI.EndGroup();

        // Without a live target room the button is drawn as an inert grey box instead of a
        // clickable button.
        if (!RealTimePvp.RoomList.ContainsKey(m_sPvpEnemyID))
        {
            var bg = GUI.color;
            GUI.color = Color.gray;
            GUI.Box(m_rChallengeBtnRect, string.Empty, disabledChallengeBtnStyle);
            GUI.color = bg;
        }
        else if (GUI.Button(m_rChallengeBtnRect, string.Empty, "ChallengeBtn"))
        {
            // The previous snapshot is destroyed before a new one is captured.
            if (opponentTexture != null)
                Destroy(opponentTexture);

            // Captured by the closures below, so the opponent's name stays on the dialog even if
            // the room later leaves RoomList.
            CPvpEntry target = GetPvpEntry(m_sPvpEnemyID);

            // Vector2.up*20 becomes (0, 20, 0), turning the model 20 degrees; the capture waits
            // one frame so the viewer camera renders that pose before its pixels are read.
            m_PC.KnightModel.transform.localEulerAngles = Vector2.up*20;
            CDaemon.CallAfterOneFrame(()=>
            {
                opponentTexture = GetRTPixels(m_pViewer.gameObject.GetComponent<Camera>().targetTexture);
                opponentTexture.Apply();

                JoinRoom(m_sPvpEnemyID);

                CUICheckDialog.Popup(CommonData.UIContent(320008), string.Empty, string.Empty, string.Empty,
                                     (System.Action<bool>) null, (System.Action<bool>) null);

                // The dialog's rect is set one frame after the popup call.
                CDaemon.CallAfterOneFrame(() =>
                {
                    CUICheckDialog.CustomRect = new Rect(-10, 10, 780, 400);
                });

                CUICheckDialog.SetButtonPosType(1);
                // Draws the versus layout over the waiting dialog: the flipped player snapshot on
                // the left, the opponent on the right and the vs texture between them.
                CUICheckDialog.onGuiCallback = () =>
                {
                    var bg = GUI.skin;
                    GUI.skin = m_Skin;

                    GUI.DrawTexture(playerRect, playerTexture);
                    GUI.DrawTexture(opponentRect, opponentTexture);
                    GUI.DrawTexture(vsRect, vsTexture);

                    if (mainPlayerEntry != null)
                        CUICommon.DrawLabelWithDynamicFont(playerNameRect, mainPlayerEntry.m_sName, "Name1");

                    if (target != null)
                        CUICommon.DrawLabelWithDynamicFont(opponentNameRect, target.m_sName, "Name1");

                    GUI.skin = bg;
                };
            });
        }

        Rect indexRect = new Rect(m_rActivePlayerRect);
        indexRect.y -= 30;
        CUICommon.DrawLabel( indexRect, CommonData.UIContent(30011), "Title" );

        indexRect.x += 60;
        indexRect.y += 30 + m_rPlayerEntryBtnRect.height;
        CUICommon.DrawTexture( m_tShadowTexture, m_vShadowTexturePos );
        CUICommon.DrawTexture( m_tForegroundTexture, Vector2.zero );

        // Example: 25 rooms cap the pips at 10, and with iRowIdx 12 the lit pip is 10*12/25 = 4
        // (integer division), the fifth; a row count of 1 or 0 gives no pips, so the division
        // never runs with a zero count.
        int iTotalMenuItem = m_uiPlayerScrollMenu.m_iRowCount;
        if (iTotalMenuItem > 10)
            iTotalMenuItem = 10;
        if (iTotalMenuItem <= 1)
            iTotalMenuItem = 0;

        // The top cap (index 2) is drawn first, the pips (0 normal, 1 current) are stacked below
        // it and the bottom cap (3) one pip height after the last position.
        Vector2 pos = m_vIndicatorTexturesPos;
        CUICommon.DrawTexture( m_tIndicatorTextures[2], pos );
        for (int i = 0; i < iTotalMenuItem; ++i)
        {
            pos = m_vIndicatorTexturesPos;
            pos.y += i * m_tIndicatorTextures[0].height + m_tIndicatorTextures[2].height;
            int current_indicator = iTotalMenuItem * m_uiPlayerScrollMenu.iRowIdx / m_uiPlayerScrollMenu.m_iRowCount;
            CUICommon.DrawTexture( i == current_indicator ? m_tIndicatorTextures[1] : m_tIndicatorTextures[0], pos );
        }
        pos.y += m_tIndicatorTextures[0].height;
        CUICommon.DrawTexture( m_tIndicatorTextures[3], pos );
    }

    /// <summary>
    /// Jumps back to row 0 with float.MaxValue, then calls GotoRow with 2000f for the row of
    /// interest; in room mode 14 rooms give 10 rows, and the target row is used only when its
    /// entryIndex is below maxEntry.
    /// </summary>
    private void _SwitchScrollMenu()
    {
        if (m_iCurrentType == 0)
        {
            m_uiPlayerScrollMenu.m_iRowCount = 10;
            m_uiPlayerScrollMenu.Initialize();
            m_uiPlayerScrollMenu.GotoRow(0, float.MaxValue);

            if (matchedReward >= 0 && matchedReward < 10)
            {
                m_uiPlayerScrollMenu.GotoRow(matchedReward, 2000f);
            }
        }
        else
        {
            m_uiPlayerScrollMenu.m_iRowCount = System.Math.Min(maxEntry, RealTimePvp.RoomList.Count);
            m_uiPlayerScrollMenu.Initialize();
            m_uiPlayerScrollMenu.GotoRow(0, float.MaxValue);

            if (RealTimePvp.RoomList.ContainsKey(m_sPvpEnemyID) && 
                RealTimePvp.RoomList[m_sPvpEnemyID].player.entryIndex < maxEntry)
            {
                m_uiPlayerScrollMenu.GotoRow(
                    RealTimePvp.RoomList[m_sPvpEnemyID].player.entryIndex,
                    2000f);
            }
        }
    }

    void OnPlayerScrollMenuGUI(int iColIdx, int iRowIdx)
    {
        // Rows draw nothing until FetchData has finished.
        if (!isDataLoaded)
            return;

        if( m_Skin != null )
        {
            GUI.skin = m_Skin;
        }

        {
            // The chain texture links each row to the next, so the last row has none.
            if (iRowIdx < m_uiPlayerScrollMenu.m_iRowCount - 1)
            {
                CUICommon.DrawTexture(m_tChainsTexture, m_vChainsTexturePos);
            }

            // The map can be smaller than the menu's row count, so extra rows keep only their
            // chain.
            if (iRowIdx >= m_mapOpponentIdxToID.Count)
                return;

            string sPlayerID = m_mapOpponentIdxToID[iRowIdx];
            _DrawPlayerEntry(sPlayerID);

            if (m_sSelectedPlayerID == sPlayerID)
            {
                CUICommon.DrawTexture(m_tPlayerSelected, m_vPvpEnemyPos);
            }

            //! Pvp target
            if (m_sPvpEnemyID == sPlayerID)
            {
                CUICommon.DrawTexture(m_tPlayerTargeted);
            }

            // The click is ignored when the press ended a drag; a real click selects the row,
            // makes it the challenge target and shows its equipment in the viewer.
            if (GUI.Button(m_rPlayerEntryBtnRect, string.Empty) && !m_uiPlayerScrollMenu.bDragged)
            {
                m_sSelectedPlayerID = sPlayerID;
                _ShowCharacter(m_sSelectedPlayerID);

                PlaySound.PlayGlobalSound("ui_click_01");

                if (m_sPvpEnemyID != m_sSelectedPlayerID)
                {
                    m_sPvpEnemyID = m_sSelectedPlayerID;
                }
            }
        }
    }

    /// <summary>
    /// Returns null for an unknown uid, and also when the room's host comment carried no player.
    /// </summary>
    CPvpEntry GetPvpEntry(string uid)
    {
        if (RealTimePvp.RoomList.ContainsKey(uid))
        {
            return RealTimePvp.RoomList[uid].player;
        }
        return null;
    }

    /// <summary>
    /// A room with no player entry is drawn as a blank grey plate.
    /// </summary>
    void _DrawPlayerEntry(string sPlayerID)
    {
        CPvpEntry pvpEntry = GetPvpEntry(sPlayerID);
        if (pvpEntry == null)
        {
            var col = GUI.color;
            GUI.color = new Color(.5f, .5f, .5f, 1f);
            CUICommon.DrawTexture(m_tPlayerEntry);
            GUI.color = col;
            return;
        }

        _DrawPlayerEntry(pvpEntry);
    }

    /// <summary>
    /// Draws plate, head and name; before data is loaded it stops there, the rank label appears
    /// only for entries whose listIndex is 1, and the local entry never shows a level.
    /// </summary>
    void _DrawPlayerEntry(CPvpEntry entry)
    {
        CUICommon.DrawTexture(m_tPlayerEntry);
        CUICommon.DrawTexture(GetHeadTexture(entry.sHeadTexture), m_vPlayerPicturePos, playerPictureScale, false);
        CUICommon.DrawLabelWithDynamicFont(m_rPlayerNameRect, entry.m_sName, "Name");

        if (!isDataLoaded)
            return;

        if (entry.listIndex == 1)
        {
            CUICommon.DrawLabel(new Rect(m_vPlayerPicturePos.x-10, m_vPlayerPicturePos.y + 5, 40, 40), entry.rank.ToString());
        }
        if (entry == mainPlayerEntry)
            return;
        CUICommon.DrawLabel(m_rPlayerLevelRect, string.Format("Lv.{0}", entry.m_iLevel), "Level");
    }

    void    _ShowCharacter(string sPlayerID)
    {
        // Any call by id clears the local-player selection; an id with no entry turns both viewer
        // components off.
        isMainPcSelected = false;

        CPvpEntry entry = GetPvpEntry(sPlayerID);
        if (entry == null)
        {
            m_pViewer.gameObject.GetComponent<MPlayerViewer>().enabled = false;
            m_pSFXViewer.gameObject.GetComponent<MPlayerViewer>().enabled = false;
            return;
        }

        _ShowCharacter(entry.m_iEquipID);
    }

    /// <summary>
    /// The array is cloned so later changes to the source entry do not alter m_PC's equipment; the
    /// avatar is then validated and reloaded and both viewers are enabled again.
    /// </summary>
    void _ShowCharacter(int[] equips)
    {
        m_PC.m_iEquipID = (int[])equips.Clone();
        m_PC.CheckEquipID();
        m_PC.ReLoadAvatar();

        m_pViewer.gameObject.GetComponent<MPlayerViewer>().enabled = true;
        m_pSFXViewer.gameObject.GetComponent<MPlayerViewer>().enabled = true;

        // Runs only until playerTexture exists: it waits for the viewer camera's render texture,
        // then lays out the versus rects. With a 256-wide texture the opponent spans x 362 to 618
        // and the flipped player rect (x 418, width -256) spans 162 to 418, each 100 px off the
        // centre line at 390.
        if (playerTexture==null)
        {
            const float offset = 100;
            RenderTexture rt = null;
            Camera viewerCamera = m_pViewer.gameObject.GetComponent<Camera>();
            CDaemon.UntilCall( () => (rt = viewerCamera.targetTexture) != null,
                () =>
                {
                    opponentRect.width = rt.width;
                    opponentRect.height = rt.height;
                    opponentRect.x = 390 - opponentRect.width * 0.5f + offset;
                    opponentRect.y = -100;

                    playerRect.width = -opponentRect.width;
                    playerRect.height = opponentRect.height;
                    playerRect.x = 390 - playerRect.width * 0.5f - offset;
                    playerRect.y = opponentRect.y;

                    // Animation is paused for three frames, then the viewer's current image is
                    // captured as the player snapshot before it resumes.
                    var anim = m_PC.KnightModel.GetComponent<Animation>();
                    anim.enabled = false;

                    CDaemon.CallAfterFrames(3, () =>
                    {
                        anim.enabled = true;
                        var rt2 = m_pViewer.gameObject.GetComponent<Camera>().targetTexture;

                        playerTexture = GetRTPixels(rt2);
                        playerTexture.Apply();
                    });
                });
        }
    }

    #region Multiplayer Methods

    public static void JoinLobby()
    {
        CDaemon<RealTimePvp>.Instance.JoinLobby(OnGuestJoinRoom);
    }

    /// <summary>
    /// Join a room that available.
    /// </summary>
    /// <param name="roomId">Specific room.</param>
    public static void JoinRoom(string roomId = null)
    {
        // In manual mode a null roomId picks the first room not hosted by this player; with none,
        // FirstOrDefault yields a null key and only a log follows. Outside manual mode it joins
        // the lobby and retries after 2 seconds.
        if (RealTimePvp.manualMatch)
        {
            if (roomId == null)
            {
                var match = RealTimePvp.RoomList
                    .FirstOrDefault(x => x.Key != Network.player.guid);
                roomId = match.Key;
            }

            if (roomId != null)
            {
                CDaemon<RealTimePvp>.Instance.JoinRoom(roomId, ok =>
                {
                    Debug.Log("JoinRoom: " + ok);
                    // On failure it disconnects, rejoins the lobby and closes the waiting dialog;
                    // on success it writes the match prefs and keeps PvpController alive across
                    // the scene load.
                    if (!ok)
                    {
                        Network.Disconnect();
                        JoinLobby();
                        CUICheckDialog.Close();
                    }
                    else
                    {
                        CUICheckDialog.CloseImmediate();

                        MPlayerPrefab.SetInt("Selected_Multiplayer_Level", 1);
                        MPlayerPrefab.SetInt("Selected_Multiplayer_Onslaught", 1);
                        MPlayerPrefab.SetInt("Selected_Multiplayer_Wave", 1);

                        MPlayerPrefab.SetString("NextLoadingPage", "Fighting_01");

                        DontDestroyOnLoad(PvpController.Instance);

                        CommonData.LoadScene("LoadingPage");
                    }
                });
            }
            else
            {
                Debug.Log(string.Format("Room [{0}] not found", roomId ?? "null"));
            }
        }
        else
        {
            CDaemon<RealTimePvp>.Instance.JoinLobby();
            CDaemon.DelayCall(2f, () => JoinRoom(roomId));
        }
    }

    public static bool m_bTest = false;

    /// <param name="acceptCallback">true: ready to go; false: not ready yet.</param>
    private static void OnGuestJoinRoom(CPvpEntry guest, System.Action<bool> acceptCallback)
    {
        // The dialog gets 15 + 1 = 16 seconds, and the countdown is measured from the same expiry
        // time.
        var closeDialog = false;
        const float EXPIRED_DURATION = 15f;

        var duration = EXPIRED_DURATION;
        duration += 1;
        var expired = Time.realtimeSinceStartup + duration;

        CUICheckDialog.Popup(
            CommonData.UIContent(30011),
            string.Empty,
            CommonData.UIContent(4101),
            CommonData.UIContent(4102),
            result =>
            {
                // Accept writes the same prefs and scene load as a successful JoinRoom, then
                // reports true; decline reports false.
                if (result)
                {
                    closeDialog = true;
                    CUICheckDialog.CloseImmediate();

                    MPlayerPrefab.SetInt("Selected_Multiplayer_Level", 1);
                    MPlayerPrefab.SetInt("Selected_Multiplayer_Onslaught", 1);
                    MPlayerPrefab.SetInt("Selected_Multiplayer_Wave", 1);

                    MPlayerPrefab.SetString("NextLoadingPage", "Fighting_01");

                    DontDestroyOnLoad(PvpController.Instance);

                    CommonData.LoadScene("LoadingPage");
                    acceptCallback(true);
                }
                else
                {
                    closeDialog = true;
                    acceptCallback(false);
                }
            }, (System.Action<bool>)null,
            duration);
        
        
        CUICheckDialog.SetButtonPosType(1);

        CUICheckDialog.onGuiCallback = () =>
        {
            var timeLeft = expired - Time.realtimeSinceStartup;

            var bg = GUI.skin;
            // Relies on Instance, which is null once the page has been destroyed.
            GUI.skin = Instance.m_Skin;

            var content = CommonData.UIContent(320007);
            content = content.Replace("%NAME", guest.m_sName);
            // %NAME and %TIME are filled in on each redraw; 10.4 seconds left shows 10, and the
            // value never drops below 0.
            content = content.Replace("%TIME", Mathf.Max(0, (int)timeLeft).ToString());
            CUICommon.DrawLabelWithDynamicFont(new Rect(10f, 0, 640, 200),
                content, "Content");
        

            GUI.skin = bg;
        };
    }
    #endregion
}
