// Stand-in for the Unity engine (UnityEngine): only the types and members the game calls.
namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser {}
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

namespace UnityEngine.Profiling
{
    public static class Profiler {}
}
