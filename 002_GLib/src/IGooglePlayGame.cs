/*
 * Google Play Games version of IGameCenter. Init activates PlayGamesPlatform so that the Social
 * API uses it. StartAuthorize signs the local user in, copies the ID and name into the shared
 * IGameCenter fields, and then logs in through MPlayerPrefab and K1DBRequest.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine.SocialPlatforms;


public class IGooglePlayGame : IGameCenter 
{
    private static string m_sKeylist = string.Empty;

    void Awake()
    {

    }

	// Use this for initialization
	void Start () 
    {

	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    public override void Init()
    {
        PlayGamesPlatform.Activate();
    }

    public void StartAuthorize()
    {
        if (!Social.localUser.authenticated)
        {
            // The callback runs later. On failure only a log line is written, and the shared login
            // fields stay unchanged.
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    IGameCenter.m_bLoginGameCenter = true;
                    IGameCenter.m_sPlayerID = Social.localUser.id;
                    IGameCenter.m_sPlayerName = Social.localUser.userName;
                    MPlayerPrefab.Login();
                    K1DBRequest.Login();

                    Debug.Log("PlayerID : " + Social.localUser.id);
                    Debug.Log("PlayerName : " + Social.localUser.userName);
                }
                else
                {
                    Debug.Log("Google Play Game Authentication failed.");
                }
            });
        }
        else
        {
            // When the user is already authenticated, only the flag and ID are set. The name is
            // not copied, and the two Login calls do not run.
            IGameCenter.m_bLoginGameCenter = true;
            IGameCenter.m_sPlayerID = Social.localUser.id;
        }
    }

    /// <summary>
    /// Authenticated failed will using this
    /// </summary>
    public void CPNRequestNoLogin()
    {
    }

    private void _OnClickLoadSuccess(bool result)
    {
        MPlayerPrefab.LoadGameFromiCloud(m_sKeylist);
    }
}
