// Stand-in for the Steamworks sign-in SDK (Steamworks.NET and its SteamManager): signs in one local player.
using System;

namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
        public override string ToString() { return m_SteamID.ToString(); }
    }

    public static class SteamUser
    {
        // A stable id for the local user: the individual-account base plus a hash of the user name.
        public static CSteamID GetSteamID()
        {
            uint h = 2166136261;
            foreach (char c in SteamFriends.GetPersonaName()) h = (h ^ c) * 16777619;
            return new CSteamID(76561197960265728UL + h);
        }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() { return Environment.UserName; }
    }
}

public class SteamManager
{
    public static bool Initialized { get { return true; } }
}
