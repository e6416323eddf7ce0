// Stand-in for the Unity engine (UnityEngine): only the types and members the game calls.
namespace UnityEngine
{
    public class GUI
    {
        public delegate void WindowFunction(int id);
    }
    public class GUILayout {}
    public sealed class GUILayoutOption {}
    public class GUIStyle {}
    public class GUISkin : ScriptableObject {}
    public class GUIContent {}
    public class GUIUtility {}
    public class Event {}
    public enum EventType { MouseDown, MouseUp, MouseMove, MouseDrag, KeyDown, KeyUp, ScrollWheel, Repaint, Layout, DragUpdated, DragPerform, Ignore, Used }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextAlignment { Left, Center, Right }
    public class Font : Object {}
    public class RectOffset {}
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum ImagePosition { ImageLeft, ImageAbove, ImageOnly, TextOnly }
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
    public enum TextClipping { Overflow, Clip }
}
