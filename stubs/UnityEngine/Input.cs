// Stand-in for the Unity engine (UnityEngine): only the types and members the game calls.
namespace UnityEngine
{
    public static class Input {}
    public struct Touch {}
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { None }
    public class TouchScreenKeyboard {}
    public static class Screen {}
    public enum ScreenOrientation { Unknown }
    public enum DeviceOrientation { Unknown }
    public static class Cursor {}
}
