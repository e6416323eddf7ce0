/*
 * Once Steam reports it is initialized, sets the shared login flag, player ID and persona name,
 * then runs both login calls; the command-line name is set either way.
 */
using Steamworks;
using UnityEngine;

public class IGameCenterSteam : IGameCenter {
	
	public override void Init()
	{
		if (SteamManager.Initialized)
		{
			m_bLoginGameCenter = true;
			IGameCenter.m_sPlayerID = SteamUser.GetSteamID().ToString();
			IGameCenter.m_sPlayerName = SteamFriends.GetPersonaName();
			MPlayerPrefab.Login();
			K1DBRequest.Login();
			Debug.Log( "PlayerID : " + IGameCenter.m_sPlayerID );
			Debug.Log( "PlayerName : " + IGameCenter.m_sPlayerName );
		}
		
		CommandLine.UseName("Steamworks");
	}
}
