/*
 * Implements IGameCenter on iOS on top of ServerInterface, and its CB and C methods receive string
 * callbacks. Login needs three callbacks, in any order: the authenticated flag, the player ID and
 * the nickname. Each of them calls _OnAuthenticate, which logs in only once all three are present.
 * The iCloud callbacks show a check dialog with texts from the UI content table, and a successful
 * load asks the player before restoring the saved keys.
 */
using LitJson;
using UnityEngine;

public class IGameCenterIOS : IGameCenter
{
    public IGameCenterIOS()
    {
    }

    void Awake()
    {
    }

    void Start()
    {
    }

    void Update()
    {
    }

    public override void Init()
    {
        ServerInterface.Start();

        // Authentication is requested only when the availability check returns a positive value.
        if (ServerInterface.IsGameCenterAPIAvailable() > 0)
        {
            ServerInterface.AuthenticateLocalPlayer();
        }
    }

    public override void InviteFriends()
    {
        ServerInterface.InviteFriends();
    }

    public override void AuthenticateLocalPlayerWithFriends()
    {
        ServerInterface.AuthenticateLocalPlayerWithFriends();
    }

    public void ShowMessage(string msg)
    {
    }

    public void CBAuthenticate(string state)
    {
        IGameCenter.m_bLoginGameCenter = true;
        _OnAuthenticate();
    }

    public void CBAchievementFailed(string identifier)
    {
    }

    public void CBAchievementSucceeded(string identifier)
    {
    }

    public void CBLeaderboardFailed(string identifier)
    {
    }

    public void CBLeaderboardSucceeded(string identifier)
    {
    }

    public void CBLoadFriendsSucceeded(string identifier)
    {
        if (FriendPage.Instance != null)
        {
            // The identifier is a comma-separated list of friend IDs. It is ignored when no
            // FriendPage exists.
            FriendPage.Instance.OnGetFriendIDs(identifier.Split(','));
        }
    }

    public void CBLoadFriendsFalied(string identifier)
    {
        ServerInterface.MessageBox("LFriend Fail:", identifier);
    }

    public void CBAuthenticatePlayerID(string id)
    {
        IGameCenter.m_sPlayerID = id;
        _OnAuthenticate();
    }

    public void CBAuthenticatePlayerNickname(string nickname)
    {
        IGameCenter.m_sPlayerName = nickname;
        _OnAuthenticate();
    }

    private void _OnAuthenticate()
    {
        // Runs both logins once the flag and both strings are set. Any later call of these three
        // callbacks runs them again.
        if (IGameCenter.m_bLoginGameCenter == true && IGameCenter.m_sPlayerID != null && IGameCenter.m_sPlayerName != null)
        {
            MPlayerPrefab.Login();

            K1DBRequest.Login();
        }
    }

    public void CRateRequestOpenDialog()
    {
        // The four dialog texts come from table entries 200001 to 200004.
        ServerInterface.RateOpenDialog(
            CommonData.m_pUIContentTable.m_mapEntry[200001].m_Text,
            CommonData.m_pUIContentTable.m_mapEntry[200002].m_Text,
            CommonData.m_pUIContentTable.m_mapEntry[200003].m_Text,
            CommonData.m_pUIContentTable.m_mapEntry[200004].m_Text);
    }

    public void CPNRequestNoLogin()
    {
    }

    public void CiCloudSaveSuccess()
    {
        CUICheckDialog.Popup(null, CommonData.m_pUIContentTable.m_mapEntry[12013].m_Text, null, CommonData.m_pUIContentTable.m_mapEntry[12017].m_Text, null, null, 0.0f);
    }

    public void CiCloudSaveFailed()
    {
        CUICheckDialog.Popup(null, CommonData.m_pUIContentTable.m_mapEntry[12014].m_Text, null, CommonData.m_pUIContentTable.m_mapEntry[12017].m_Text, null, null, 0.0f);
    }

    /// <summary>
    /// Static, so the key list survives from the load callback until the player confirms in the
    /// dialog.
    /// </summary>
    private static string m_sKeylist = string.Empty;
    private void _OnClickLoadSuccess(bool result)
    {
        // The dialog's result flag is not checked, so the load runs whichever way the dialog is
        // closed.
        MPlayerPrefab.LoadGameFromiCloud(m_sKeylist);
    }

    public void CiCloudLoadSuccess(string keylist)
    {
        // A null or empty key list shows no dialog at all.
        if (keylist != null && keylist != string.Empty && keylist.Length > 0)
        {
            m_sKeylist = keylist;
            CUICheckDialog.Popup(null, CommonData.m_pUIContentTable.m_mapEntry[12015].m_Text, null, CommonData.m_pUIContentTable.m_mapEntry[12017].m_Text, _OnClickLoadSuccess, null, 0.0f);
        }
    }

    public void CiCloudLoadFailed()
    {
        CUICheckDialog.Popup(null, CommonData.m_pUIContentTable.m_mapEntry[12016].m_Text, null, CommonData.m_pUIContentTable.m_mapEntry[12017].m_Text, null, null, 0.0f);
    }

    public void CiCloudIOSVersionOld()
    {
        CUICheckDialog.Popup(null, CommonData.m_pUIContentTable.m_mapEntry[12018].m_Text, null, CommonData.m_pUIContentTable.m_mapEntry[12017].m_Text, null, null, 0.0f);
    }
}
