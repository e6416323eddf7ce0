/*
 * Android game-center implementation that forwards login and friend requests to IFacebook, but
 * only when CommonData.UseFriend is true. Otherwise each of its methods does nothing.
 */
using UnityEngine;

public class IGameCenterAndroid : IGameCenter
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
	    
    }

    bool _CheckOperator()
    {
        if (!CommonData.UseFriend) return false;
        return true;
    }

    public override void Init()
    {
        if (_CheckOperator())
        {
            IFacebook.Instance.Init();
        }
    }

    public override void InviteFriends()
    {
        if (_CheckOperator())
        {
            IFacebook.Instance.InviteFriends();
        }
    }

    public override void AuthenticateLocalPlayerWithFriends()
    {
        // Requests the friend list rather than starting a login.
        if (_CheckOperator())
        {
            IFacebook.Instance.InviteFriends();
        }
    }

    public void StartAuthorize()
    {
        if (_CheckOperator())
        {
            IFacebook.Instance.StartAuthorize();
        }
    }

    public void ResponseLogin(string id, string pc_name)
    {
        if (_CheckOperator())
        {
            // The player state is stored before MPlayerPrefab.Login and K1DBRequest.Login run.
            IGameCenter.m_bLoginGameCenter = true;
            IGameCenter.m_sPlayerID = id;
            IGameCenter.m_sPlayerName = pc_name;

            MPlayerPrefab.Login();
            K1DBRequest.Login();
        }
    }
}
