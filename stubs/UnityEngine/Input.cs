// Stand-in for the Unity engine (UnityEngine): only the types and members the game calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Fed by the host between frames (Host_*); Host_BeginFrame turns the fed changes into this frame's
    // down/up edges, Host_EndFrame clears them. Touch 0 mirrors the left mouse button.
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_PendDown = new HashSet<KeyCode>(), s_PendUp = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
        static readonly bool[] s_Btn = new bool[3], s_BtnPendDown = new bool[3], s_BtnPendUp = new bool[3], s_BtnDown = new bool[3], s_BtnUp = new bool[3];
        static Vector3 s_Mouse, s_LastMouse, s_MouseDelta;
        static string s_PendText = "", s_Text = "";
        static bool s_TouchActive, s_TouchEndNext;
        static Touch s_Touch;
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        public static string Host_Gamepad;

        public static void Host_SetMouse(float x, float y) { s_Mouse = new Vector3(x, y, 0f); }
        public static void Host_SetButton(int button, bool down)
        {
            if (s_Btn[button] == down) return;
            s_Btn[button] = down;
            if (down) s_BtnPendDown[button] = true; else s_BtnPendUp[button] = true;
        }
        public static void Host_SetKey(KeyCode key, bool down)
        {
            if (down ? !s_Held.Add(key) : !s_Held.Remove(key)) return;
            (down ? s_PendDown : s_PendUp).Add(key);
        }
        public static void Host_Type(string text) { s_PendText += text; }
        public static void Host_SetAxis(string name, float value) { s_Axes[name] = value; }

        public static void Host_BeginFrame()
        {
            s_Down = new HashSet<KeyCode>(s_PendDown); s_Up = new HashSet<KeyCode>(s_PendUp);
            s_PendDown.Clear(); s_PendUp.Clear();
            for (int i = 0; i < 3; i++)
            {
                s_BtnDown[i] = s_BtnPendDown[i]; s_BtnUp[i] = s_BtnPendUp[i];
                s_BtnPendDown[i] = s_BtnPendUp[i] = false;
            }
            s_Text = s_PendText; s_PendText = "";
            s_MouseDelta = s_Mouse - s_LastMouse; s_LastMouse = s_Mouse;

            // A press and release fed between two frames gives Began this frame and Ended the next.
            TouchPhase phase = TouchPhase.Stationary;
            s_TouchActive = true;
            if (s_TouchEndNext) { phase = TouchPhase.Ended; s_TouchEndNext = false; }
            else if (s_BtnDown[0]) { phase = TouchPhase.Began; s_TouchEndNext = s_BtnUp[0]; }
            else if (s_BtnUp[0]) phase = TouchPhase.Ended;
            else if (s_Btn[0]) phase = s_MouseDelta.sqrMagnitude > 0f ? TouchPhase.Moved : TouchPhase.Stationary;
            else s_TouchActive = false;
            s_Touch.phase = phase;
            s_Touch.position = s_Mouse;
            s_Touch.deltaPosition = phase == TouchPhase.Began ? Vector2.zero : (Vector2)s_MouseDelta;
            // Always 1 here, whereas Unity counts repeated taps at the same spot.
            s_Touch.tapCount = 1;
        }

        public static void Host_EndFrame()
        {
            s_Down.Clear(); s_Up.Clear();
            for (int i = 0; i < 3; i++) s_BtnDown[i] = s_BtnUp[i] = false;
            s_Text = ""; s_MouseDelta = Vector3.zero;
        }

        public static Vector3 mousePosition { get { return s_Mouse; } }
        /// <summary>
        /// Always zero in this stub, whereas Unity reports how far the scroll wheel moved this
        /// frame.
        /// </summary>
        public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }
        public static string inputString { get { return s_Text; } }
        public static bool GetMouseButton(int b) { return s_Btn[b]; }
        public static bool GetMouseButtonDown(int b) { return s_BtnDown[b]; }
        public static bool GetMouseButtonUp(int b) { return s_BtnUp[b]; }
        public static bool GetKey(KeyCode k) { return s_Held.Contains(k); }
        public static bool GetKeyDown(KeyCode k) { return s_Down.Contains(k); }
        public static bool GetKeyUp(KeyCode k) { return s_Up.Contains(k); }
        /// <summary>
        /// An unknown key name gives false here in both string overloads, whereas Unity throws an
        /// ArgumentException for a key name it does not know.
        /// </summary>
        public static bool GetKey(string name) { KeyCode k; return ByName(name, out k) && GetKey(k); }
        public static bool GetKeyDown(string name) { KeyCode k; return ByName(name, out k) && GetKeyDown(k); }
        public static bool anyKeyDown { get { return s_Down.Count > 0 || s_BtnDown[0] || s_BtnDown[1] || s_BtnDown[2]; } }

        public static bool touchSupported { get { return false; } }
        /// <summary>
        /// Counts a held or just-released left mouse button as one touch even though touchSupported
        /// is false, whereas in Unity a mouse press does not create touches.
        /// </summary>
        public static int touchCount { get { return s_TouchActive ? 1 : 0; } }
        public static Touch GetTouch(int i)
        {
            if (!s_TouchActive || i != 0) throw new ArgumentException("Index out of bounds.");
            return s_Touch;
        }
        public static string[] GetJoystickNames() { return Host_Gamepad == null ? new string[0] : new[] { Host_Gamepad }; }

        // Axes as in Unity's default input settings, without smoothing; a pad's axes ("X axis", "3rd axis"...) read what
        // the host set, unknown axes 0.
        public static float GetAxis(string axis)
        {
            switch (axis)
            {
                case "Horizontal": return Pair(KeyCode.RightArrow, KeyCode.D) - Pair(KeyCode.LeftArrow, KeyCode.A);
                case "Vertical": return Pair(KeyCode.UpArrow, KeyCode.W) - Pair(KeyCode.DownArrow, KeyCode.S);
                case "Mouse X": return s_MouseDelta.x;
                case "Mouse Y": return s_MouseDelta.y;
                // Unity throws an ArgumentException for an axis that is not in the input settings,
                // where this stub reads the host table instead.
                default: float v; return s_Axes.TryGetValue(axis, out v) ? v : 0f;
            }
        }
        static float Pair(KeyCode a, KeyCode b) { return GetKey(a) || GetKey(b) ? 1f : 0f; }
        public static bool GetButton(string name)
        {
            switch (name)
            {
                case "Jump": return GetKey(KeyCode.Space);
                case "Fire1": return GetKey(KeyCode.LeftControl) || s_Btn[0];
                case "Fire2": return GetKey(KeyCode.LeftAlt) || s_Btn[1];
                case "Fire3": return GetKey(KeyCode.LeftShift) || s_Btn[2];
                // Other button names give false here, whereas Unity throws an ArgumentException
                // for a button that is not in the input settings.
                default: return false;
            }
        }

        // Unity's key names: "a", "1", "up", "left shift", "page up", "[+]", "f5", "joystick button 3"...
        static Dictionary<string, KeyCode> s_Names;
        static bool ByName(string name, out KeyCode k)
        {
            if (s_Names == null)
            {
                s_Names = new Dictionary<string, KeyCode>();
                foreach (KeyCode c in Enum.GetValues(typeof(KeyCode)))
                {
                    string s = c.ToString();
                    if (s.StartsWith("Alpha")) s = s.Substring(5);
                    else if (s.EndsWith("Arrow")) s = s.Substring(0, s.Length - 5);
                    else if (c == KeyCode.KeypadPlus) s = "[+]";
                    else if (c == KeyCode.KeypadMinus) s = "[-]";
                    s = System.Text.RegularExpressions.Regex.Replace(s.Replace("Control", "Ctrl"), "(?<=[a-z])(?=[A-Z0-9])", " ");
                    s_Names[s.ToLowerInvariant()] = c;
                }
            }
            return s_Names.TryGetValue(name ?? "", out k);
        }
    }

    public struct Touch
    {
        public int tapCount;
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        LeftBracket = 91, Backslash = 92, RightBracket = 93,
        A = 97, D = 100, P = 112, S = 115, T = 116, U = 117, W = 119,
        KeypadMinus = 269, KeypadPlus = 270, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        PageUp = 280, PageDown = 281, F5 = 286, F9 = 290, F10 = 291, F11 = 292,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6,
        JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13,
        JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19,
    }

    // No on-screen keyboard on the host: Open gives a plain object the game can read and write.
    public class TouchScreenKeyboard
    {
        public string text { get; set; }
        public bool active { get; set; }
        public bool done { get; set; }
        public bool wasCanceled { get; set; }
        public static TouchScreenKeyboard Open(string text) { return new TouchScreenKeyboard { text = text ?? "", active = true }; }
    }

    public static class Screen
    {
        static int s_Width = 1024, s_Height = 768;
        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }
        /// <summary>
        /// Fixed at 96 here, whereas Unity reports the display's own dpi.
        /// </summary>
        public static float dpi { get { return 96f; } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static int sleepTimeout { get; set; }
        public static bool fullScreen { get; set; }
        public static bool lockCursor { get; set; }
        /// <summary>
        /// The refresh rate is always 60 here, whereas Unity reports the display's actual rate.
        /// </summary>
        public static Resolution currentResolution { get { return new Resolution { width = s_Width, height = s_Height, refreshRate = 60 }; } }
        public static Resolution[] resolutions { get { return new[] { currentResolution }; } }
        /// <summary>
        /// Width and height change at once and the refresh rate argument is ignored, whereas Unity
        /// applies a resolution change only when the current frame finishes.
        /// </summary>
        public static void SetResolution(int w, int h, bool full, int preferredRefreshRate) { s_Width = w; s_Height = h; fullScreen = full; }
    }

    public enum ScreenOrientation { Portrait = 1, LandscapeLeft = 3, Landscape = 3 }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }
}
