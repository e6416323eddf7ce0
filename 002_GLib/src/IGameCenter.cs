/*
 * Gives the game one static entry point to a platform login service. The first read of Instance
 * builds a GameObject that survives scene loads and attaches the subclass picked by a data flag.
 * The static Do* wrappers forward to that subclass's virtual methods, and subclasses fill the
 * shared static player fields on login.
 */
using Steamworks;
using UnityEngine;

// unified interface for Game Center and 3rd Game API.
public class IGameCenter : MonoBehaviour
{

	/// <summary>
	/// These are static and protected so every subclass writes the same login state; they stay null
	/// and false until one does.
	/// </summary>
	protected static string m_sPlayerID;
	protected static string m_sPlayerName;
	protected static bool m_bLoginGameCenter = false;
	public static bool IsLoggedInGameCenter {
		get {
			return m_bLoginGameCenter;
		}
	}
	public static string sPlayerID {
		get {
			// Callers get an empty string, never null, before login.
			return (m_sPlayerID != null) ? m_sPlayerID : string.Empty;
		}
	}
	public static string sPlayerName {
		get {
			return (m_sPlayerName != null) ? m_sPlayerName : string.Empty;
		}
	}

	////////////////////////////////////////////////////////////////////////////////
	private static IGameCenter		m_Instance;
	public static IGameCenter Instance
	{
		get
		{
			// Unity's overloaded null check is also true once the component has been destroyed, so
			// a fresh object is then built.
			if(m_Instance == null)
			{
				m_ObjAttached = new GameObject("GameCenter");
				DontDestroyOnLoad(m_ObjAttached);
				if(CommonData.UseGooglePlayGame)
				{
					m_Instance = m_ObjAttached.AddComponent<IGooglePlayGame>();
				}
				else
				{
					m_Instance = m_ObjAttached.AddComponent<IGameCenterAndroid>();
				}
			}
			return m_Instance;
		}
	}
	private static GameObject m_ObjAttached;


	////////////////////////////////////////////////////////////////////////////////
	public static void DoInit()
	{
		if(Instance)
		{
			Instance.Init();
		}
	}
	
	public static void DoInviteFriends()
	{
		if(Instance)
		{
			Instance.InviteFriends();
		}
	}
	
	public static void DoAuthenticateLocalPlayerWithFriends()
	{
		if(Instance)
		{
			Instance.AuthenticateLocalPlayerWithFriends();
		}
	}
	

    ////////////////////////////////////////////////////////////////////////////////
    // Note: below are common interface that can be override by inheritance.
	public virtual void Init()
    {
    }

    public virtual void InviteFriends()
    {
    }

    public virtual void AuthenticateLocalPlayerWithFriends()
    {
	}



}
