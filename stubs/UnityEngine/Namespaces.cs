// Stand-in for the Unity engine (UnityEngine): only the types and members the game calls.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile { string userName { get; } string id { get; } }
    public interface ILocalUser : IUserProfile { bool authenticated { get; } void Authenticate(Action<bool> callback); }
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
    }

    // Default platform: one local user, reports kept in Social.Host_Achievements / Host_Scores.
    public class Local : ISocialPlatform, ILocalUser
    {
        public ILocalUser localUser { get { return this; } }
        public string userName { get { return "LocalUser"; } }
        public string id { get { return "0"; } }
        public bool authenticated { get; private set; }
        public void Authenticate(Action<bool> callback) { authenticated = true; if (callback != null) callback(true); }
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { Social.Host_Achievements[achievementID] = progress; if (callback != null) callback(true); }
        public void ReportScore(long score, string board, Action<bool> callback) { Social.Host_Scores[board] = score; if (callback != null) callback(true); }
    }
}

namespace UnityEngine.Events
{
    // Nothing calls it; kept because the game's "using UnityEngine.Events;" needs a type in this namespace.
    public delegate void UnityAction();
}

namespace UnityEngine.Profiling
{
    public static class Profiler { public static long usedHeapSize { get { return GC.GetTotalMemory(false); } } }
}
