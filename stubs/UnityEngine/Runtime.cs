// Stand-in for the Unity engine (UnityEngine): only the types and members the game calls.
namespace UnityEngine
{
    public static class Time {}
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
    }
    public enum RuntimePlatform { WindowsPlayer }
    public enum SystemLanguage { English }
    public static class Debug {}
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public static class PlayerPrefs {}
    public static class Resources {}
    public class TextAsset : Object {}
    public class AsyncOperation : YieldInstruction {}
    public class WWW : System.IDisposable { public void Dispose() {} }
    public sealed class WWWForm {}
    public static class SystemInfo {}
    public static class SleepTimeout {}
    public static class QualitySettings {}
    public static class Handheld {}
    public static class iPhone {}
}
