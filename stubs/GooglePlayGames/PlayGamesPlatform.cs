// Stand-in for the Google Play Games sign-in SDK: signs in one local player and keeps what the game reports.
namespace GooglePlayGames
{
    using System;
    using UnityEngine;
    using UnityEngine.SocialPlatforms;

    // The Google Play platform: one local player signs in; reports go where Social keeps them.
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        static PlayGamesPlatform m_Instance;
        public static PlayGamesPlatform Instance { get { return m_Instance ?? (m_Instance = new PlayGamesPlatform()); } }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return this; } }
        public string userName { get { return Environment.UserName; } }
        // Stable across runs: a hash of the user name.
        public string id
        {
            get
            {
                uint h = 2166136261;
                foreach (char c in userName) h = (h ^ c) * 16777619;
                return "g" + h;
            }
        }
        public bool authenticated { get; private set; }
        public void Authenticate(Action<bool> callback) { authenticated = true; if (callback != null) callback(true); }
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { if (authenticated) Social.Host_Achievements[achievementID] = progress; if (callback != null) callback(authenticated); }
        public void ReportScore(long score, string board, Action<bool> callback) { if (authenticated) Social.Host_Scores[board] = score; if (callback != null) callback(authenticated); }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum ResponseStatus {}
    public interface OnStateLoadedListener {}
}

namespace GooglePlayGames.BasicApi.Events
{
    public interface IEvent {}
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Invitation {}
    public class TurnBasedMatch {}
}

namespace GooglePlayGames.BasicApi.Nearby
{
    public struct EndpointDetails {}
}

namespace GooglePlayGames.BasicApi.Quests
{
}

namespace GooglePlayGames.BasicApi.SavedGame
{
}
