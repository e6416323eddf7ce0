// Stand-in for the Unity engine (UnityEngine): only the types and members the game calls.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public class GUI
    {
        public delegate void WindowFunction(int id);

        /// <summary>
        /// Not in Unity: each entry records a control that a call would have drawn. Its rectangle
        /// is in screen space, after groups, clipping and GUI.matrix are applied.
        /// </summary>
        public class Host_DrawItem
        {
            public string Kind, Text, Texture;
            public Rect Rect;
            public int Depth;
            public float Alpha;
            public bool Enabled;
            public override string ToString() { return Kind + " '" + Text + "' [" + Texture + "] (" + Rect.x + "," + Rect.y + "," + Rect.width + "," + Rect.height + ") d=" + Depth + (Enabled ? "" : " disabled") + (Alpha <= 0 ? " invisible" : ""); }
        }
        public static List<Host_DrawItem> Host_Drawn = new List<Host_DrawItem>();

        static Matrix4x4 s_Matrix = Matrix4x4.identity;
        static GUISkin s_Skin, s_DefaultSkin;
        internal static Vector2 s_Off;
        internal static Rect s_Clip;
        static readonly Stack<KeyValuePair<Vector2, Rect>> s_Groups = new Stack<KeyValuePair<Vector2, Rect>>();
        static readonly Dictionary<object, int> s_Depths = new Dictionary<object, int>();
        static readonly HashSet<string> s_Logged = new HashSet<string>();
        static readonly Dictionary<int, Vector2> s_WinMove = new Dictionary<int, Vector2>();
        static int s_CurWindow = -1, s_DragWindow = -1;
        static Vector2 s_PrevMouse;
        static bool s_TextPending;
        static KeyCode[] s_Keys;

        public static Matrix4x4 matrix { get { return s_Matrix; } set { s_Matrix = value; } }
        public static Color color = Color.white, backgroundColor = Color.white, contentColor = Color.white;
        public static bool enabled = true;
        public static int depth;
        public static GUISkin skin
        {
            get { if (s_Skin == null) s_Skin = DefaultSkin; return s_Skin; }
            set { s_Skin = value == null ? DefaultSkin : value; }
        }
        static GUISkin DefaultSkin { get { if (s_DefaultSkin == null) { s_DefaultSkin = new GUISkin(); s_DefaultSkin.name = "DefaultSkin"; } return s_DefaultSkin; } }

        static Vector2 MP(Matrix4x4 m, Vector2 p) { Vector3 r = m.MultiplyPoint3x4(new Vector3(p.x, p.y, 0)); return new Vector2(r.x, r.y); }
        internal static Vector2 Host_ScreenToLocal(Vector2 screen) { Vector2 p = MP(s_Matrix.inverse, screen); return new Vector2(p.x - s_Off.x, p.y - s_Off.y); }
        internal static Vector2 Host_LocalToScreen(Vector2 local) { return MP(s_Matrix, new Vector2(local.x + s_Off.x, local.y + s_Off.y)); }

        internal static bool Hit(Rect r)
        {
            Event e = Event.current;
            if (e == null) return false;
            Vector2 p = e.mousePosition;
            return r.Contains(p) && s_Clip.Contains(new Vector2(p.x + s_Off.x, p.y + s_Off.y));
        }

        internal static void PushGroup(Vector2 offsetDelta, Rect clipLocal)
        {
            s_Groups.Push(new KeyValuePair<Vector2, Rect>(s_Off, s_Clip));
            Rect c = new Rect(clipLocal.x + s_Off.x, clipLocal.y + s_Off.y, clipLocal.width, clipLocal.height);
            float x0 = Math.Max(c.xMin, s_Clip.xMin), y0 = Math.Max(c.yMin, s_Clip.yMin);
            s_Clip = new Rect(x0, y0, Math.Max(0, Math.Min(c.xMax, s_Clip.xMax) - x0), Math.Max(0, Math.Min(c.yMax, s_Clip.yMax) - y0));
            s_Off = new Vector2(s_Off.x + offsetDelta.x, s_Off.y + offsetDelta.y);
        }

        internal static void PopGroup()
        {
            if (s_Groups.Count == 0) return;
            KeyValuePair<Vector2, Rect> g = s_Groups.Pop();
            s_Off = g.Key; s_Clip = g.Value;
        }

        /// <summary>
        /// Nothing is rendered here, unlike Unity. On the repaint pass a control only appends an
        /// entry to Host_Drawn, and a control lying wholly outside the current clip adds no entry.
        /// </summary>
        internal static void Record(string kind, Rect r, GUIContent c, GUIStyle s)
        {
            Event e = Event.current;
            if (e == null || e.rawType != EventType.Repaint) return;
            float x0 = Math.Max(r.x + s_Off.x, s_Clip.xMin), y0 = Math.Max(r.y + s_Off.y, s_Clip.yMin);
            float x1 = Math.Min(r.x + s_Off.x + r.width, s_Clip.xMax), y1 = Math.Min(r.y + s_Off.y + r.height, s_Clip.yMax);
            if (x1 < x0 || y1 < y0) return;
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            for (int i = 0; i < 4; i++)
            {
                Vector2 p = MP(s_Matrix, new Vector2((i & 1) == 0 ? x0 : x1, (i & 2) == 0 ? y0 : y1));
                minX = Math.Min(minX, p.x); minY = Math.Min(minY, p.y); maxX = Math.Max(maxX, p.x); maxY = Math.Max(maxY, p.y);
            }
            Texture tex = c != null && c.image != null ? c.image : (s != null && s.normal != null && s.normal.background != null ? s.normal.background : null);
            Host_Drawn.Add(new Host_DrawItem { Kind = kind, Text = c != null ? c.text : null, Texture = tex != null ? tex.name : null,
                Rect = new Rect(minX, minY, maxX - minX, maxY - minY), Depth = depth, Alpha = color.a, Enabled = enabled });
        }

        public static Vector2? Host_FindDrawn(string textOrTextureName)
        {
            for (int pass = 0; pass < 2; pass++)
                for (int i = Host_Drawn.Count - 1; i >= 0; i--)
                {
                    Host_DrawItem d = Host_Drawn[i];
                    bool clickable = d.Kind == "Button" || d.Kind == "RepeatButton" || d.Kind == "Toggle" || d.Kind == "TextField" || d.Kind == "TextArea";
                    if ((pass == 0) != clickable || d.Alpha <= 0) continue;
                    if (d.Texture == textOrTextureName || (d.Text != null && (d.Text == textOrTextureName || Regex.Replace(d.Text, "<[^>]*>", "").Trim() == textOrTextureName)))
                        return new Vector2(d.Rect.x + d.Rect.width / 2, d.Rect.y + d.Rect.height / 2);
                }
            return null;
        }

        /// <summary>
        /// Not in Unity: this runs every OnGUI callback once per pass for one frame. Unity sends a
        /// Layout event before each other event, but here only one Layout pass runs, just before
        /// Repaint. No ScrollWheel or MouseMove events are made, and at most one MouseDrag is made
        /// per frame.
        /// </summary>
        public static void Host_RunOnGUI(List<Action> callbacks)
        {
            Vector3 m = Input.mousePosition;
            Vector2 sp = new Vector2(m.x, Screen.height - m.y);
            List<Event> passes = new List<Event>();
            for (int b = 0; b < 3; b++)
                if (Input.GetMouseButtonDown(b)) passes.Add(new Event(EventType.MouseDown, sp) { button = b });
            if (Input.GetMouseButton(0) && !Input.GetMouseButtonDown(0) && (sp.x != s_PrevMouse.x || sp.y != s_PrevMouse.y)) passes.Add(new Event(EventType.MouseDrag, sp));
            for (int b = 0; b < 3; b++)
                if (Input.GetMouseButtonUp(b)) passes.Add(new Event(EventType.MouseUp, sp) { button = b });
            if (s_Keys == null)
            {
                List<KeyCode> kc = new List<KeyCode>();
                foreach (KeyCode k in Enum.GetValues(typeof(KeyCode)))
                    if (k != KeyCode.None && !k.ToString().StartsWith("Mouse") && !k.ToString().StartsWith("Joystick") && !kc.Contains(k)) kc.Add(k);
                s_Keys = kc.ToArray();
            }
            string typed = Input.inputString ?? "";
            s_TextPending = typed.Length > 0;
            bool anyKey = false;
            foreach (KeyCode k in s_Keys)
                if (Input.GetKeyDown(k)) { anyKey = true; passes.Add(new Event(EventType.KeyDown, sp) { keyCode = k, character = typed.Length > 0 ? typed[0] : '\0' }); }
            if (!anyKey && typed.Length > 0) passes.Add(new Event(EventType.KeyDown, sp) { character = typed[0] });
            foreach (KeyCode k in s_Keys)
                if (Input.GetKeyUp(k)) passes.Add(new Event(EventType.KeyUp, sp) { keyCode = k });
            passes.Add(new Event(EventType.Layout, sp));
            passes.Add(new Event(EventType.Repaint, sp));

            List<int> order = new List<int>();
            for (int i = 0; i < callbacks.Count; i++) order.Add(i);
            object[] keys = new object[callbacks.Count];
            for (int i = 0; i < keys.Length; i++) keys[i] = KeyOf(callbacks[i]);
            Func<int, int> depthOf = i => { int d; return keys[i] != null && s_Depths.TryGetValue(keys[i], out d) ? d : 0; };
            foreach (Event pass in passes)
            {
                bool paint = pass.rawType == EventType.Repaint || pass.rawType == EventType.Layout;
                if (pass.rawType == EventType.Repaint) Host_Drawn.Clear();
                List<int> sorted = new List<int>(order);
                // Lower depth is in front: input goes front to back, layout and painting back to front (stable).
                sorted.Sort((a, b) => { int c = paint ? depthOf(b).CompareTo(depthOf(a)) : depthOf(a).CompareTo(depthOf(b)); return c != 0 ? c : a.CompareTo(b); });
                Event ev = pass;
                foreach (int i in sorted)
                {
                    Action cb = callbacks[i];
                    if (cb == null) continue;
                    Event.current = ev;
                    s_Matrix = Matrix4x4.identity;
                    color = backgroundColor = contentColor = Color.white;
                    enabled = true;
                    depth = depthOf(i);
                    s_Skin = null;
                    s_Groups.Clear();
                    s_Off = new Vector2(0, 0);
                    s_Clip = new Rect(-100000, -100000, 200000, 200000);
                    s_CurWindow = -1;
                    GUIUtility.Host_BeginCallback(i);
                    GUILayout.Host_Reset(i);
                    try { cb(); }
                    catch (Exception ex)
                    {
                        string msg = "OnGUI exception in " + (keys[i] is Object ? keys[i].GetType().Name : cb.Method.Name) + ": " + ex;
                        if (s_Logged.Add(msg)) Console.Error.WriteLine(msg);
                    }
                    s_Depths[keys[i]] = depth;
                    if (Event.current != null) ev = Event.current;   // a callback may set Event.current, as Unity lets later ones see it
                }
                if (pass.rawType == EventType.MouseUp) { GUIUtility.hotControl = 0; s_DragWindow = -1; }
            }
            List<object> stale = new List<object>();
            foreach (object k in s_Depths.Keys) if (Array.IndexOf(keys, k) < 0) stale.Add(k);
            foreach (object k in stale) s_Depths.Remove(k);
            s_PrevMouse = sp;
            Event.current = null;
        }

        // The host wraps each OnGUI in a fresh closure every frame: the behaviour it captured identifies it across frames.
        static object KeyOf(Action cb)
        {
            if (cb == null) return null;
            object t = cb.Target;
            for (int depthLimit = 0; t != null && depthLimit < 3; depthLimit++)
            {
                object next = null;
                foreach (System.Reflection.FieldInfo f in t.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                {
                    object v = f.GetValue(t);
                    if (v is Object) return v;
                    if (v != null && next == null && f.FieldType.IsClass && f.FieldType.Name.Contains("<>")) next = v;
                }
                t = next;
            }
            return cb;
        }

        internal static bool DoButton(Rect r, GUIContent c, GUIStyle s, string kind, bool repeat)
        {
            int id = GUIUtility.GetControlID(FocusType.Passive);
            Event e = Event.current;
            if (e == null) return false;
            switch (e.type)
            {
                case EventType.MouseDown:
                    if (enabled && Hit(r)) { GUIUtility.hotControl = id; e.Use(); }
                    return false;
                case EventType.MouseDrag:
                    if (GUIUtility.hotControl == id) e.Use();
                    return false;
                case EventType.MouseUp:
                    if (GUIUtility.hotControl != id) return false;
                    GUIUtility.hotControl = 0; e.Use();
                    return Hit(r);
                case EventType.Repaint:
                    Record(kind, r, c, s);
                    return repeat && GUIUtility.hotControl == id && Hit(r);
            }
            return false;
        }

        /// <summary>
        /// Unlike Unity's text fields, there is no cursor or selection. Typed characters are only
        /// appended and backspace removes the last one, so arrow keys, delete and the clipboard
        /// have no effect.
        /// </summary>
        internal static string DoText(Rect r, string text, int maxLength, GUIStyle s, bool multi)
        {
            int id = GUIUtility.GetControlID(FocusType.Keyboard);
            Event e = Event.current;
            text = text ?? "";
            if (e == null) return text;
            if (e.type == EventType.MouseDown && enabled && Hit(r)) { GUIUtility.keyboardControl = id; e.Use(); }
            else if (e.type == EventType.KeyDown && GUIUtility.keyboardControl == id && s_TextPending && enabled)
            {
                s_TextPending = false;
                foreach (char ch in Input.inputString)
                {
                    if (ch == '\b') { if (text.Length > 0) text = text.Substring(0, text.Length - 1); }
                    else if ((ch == '\n' || ch == '\r') && !multi) continue;
                    else if (maxLength <= 0 || text.Length < maxLength) text += ch == '\r' ? '\n' : ch;
                }
                e.Use();
            }
            else if (e.type == EventType.Repaint) Record(multi ? "TextArea" : "TextField", r, new GUIContent(text), s);
            return text;
        }

        public static bool Button(Rect position, string text) { return DoButton(position, new GUIContent(text), skin.button, "Button", false); }
        public static bool Button(Rect position, Texture image) { return DoButton(position, new GUIContent(image), skin.button, "Button", false); }
        public static bool Button(Rect position, string text, GUIStyle style) { return DoButton(position, new GUIContent(text), style, "Button", false); }
        public static bool Button(Rect position, Texture image, GUIStyle style) { return DoButton(position, new GUIContent(image), style, "Button", false); }
        public static bool Button(Rect position, GUIContent content, GUIStyle style) { return DoButton(position, content, style, "Button", false); }
        public static bool RepeatButton(Rect position, string text, GUIStyle style) { return DoButton(position, new GUIContent(text), style, "RepeatButton", true); }

        public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return Toggle(position, value, new GUIContent(text), style); }
        public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style)
        {
            GUIStyle st = style != null && value && style.onNormal != null && style.onNormal.background != null ? new GUIStyle(style) { normal = style.onNormal } : style;
            return DoButton(position, content, st, "Toggle", false) ? !value : value;
        }

        public static string TextField(Rect position, string text, int maxLength) { return DoText(position, text, maxLength, skin.textField, false); }
        public static string TextArea(Rect position, string text) { return DoText(position, text, -1, skin.textArea, true); }

        public static void Label(Rect position, string text) { Record("Label", position, new GUIContent(text), skin.label); }
        public static void Label(Rect position, string text, GUIStyle style) { Record("Label", position, new GUIContent(text), style); }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { Record("Label", position, content, style); }
        public static void Box(Rect position, string text) { Record("Box", position, new GUIContent(text), skin.box); }
        public static void Box(Rect position, string text, GUIStyle style) { Record("Box", position, new GUIContent(text), style); }
        public static void Box(Rect position, GUIContent content, GUIStyle style) { Record("Box", position, content, style); }

        public static void DrawTexture(Rect position, Texture image) { if (image != null) Record("Texture", position, new GUIContent(image), null); }

        public static void BeginGroup(Rect position) { PushGroup(new Vector2(position.x, position.y), position); }
        public static void EndGroup() { PopGroup(); }

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { return DoWindow(id, clientRect, func, new GUIContent(text), skin.window); }
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style) { return DoWindow(id, clientRect, func, new GUIContent(text), style); }
        /// <summary>
        /// Here ModalWindow acts just like Window and does not block input to other controls, as
        /// Unity's modal window does.
        /// </summary>
        public static Rect ModalWindow(int id, Rect clientRect, WindowFunction func, string text) { return DoWindow(id, clientRect, func, new GUIContent(text), skin.window); }

        /// <summary>
        /// The window function runs at once, inside the caller's OnGUI and in call order. Unity
        /// defers window functions until the caller's other controls are done and orders windows by
        /// focus.
        /// </summary>
        static Rect DoWindow(int id, Rect r, WindowFunction func, GUIContent content, GUIStyle style)
        {
            Vector2 mv;
            if (s_WinMove.TryGetValue(id, out mv)) { r.x += mv.x; r.y += mv.y; s_WinMove.Remove(id); }
            Record("Window", r, content, style);
            int prev = s_CurWindow;
            s_CurWindow = id;
            PushGroup(new Vector2(r.x, r.y), r);
            GUILayout.Host_BeginWindow(r, style);
            try { if (func != null) func(id); }
            finally { GUILayout.Host_EndWindow(); PopGroup(); s_CurWindow = prev; }
            return r;
        }

        public static void DragWindow()
        {
            Rect position = new Rect(0, 0, 100000, 100000);
            Event e = Event.current;
            if (e == null || s_CurWindow < 0) return;
            if (e.type == EventType.MouseDown && Hit(position)) { s_DragWindow = s_CurWindow; e.Use(); }
            else if (e.type == EventType.MouseDrag && s_DragWindow == s_CurWindow)
            {
                Vector2 a = MP(s_Matrix.inverse, s_PrevMouse), b = MP(s_Matrix.inverse, e.Host_Screen);
                Vector2 mv;
                s_WinMove.TryGetValue(s_CurWindow, out mv);
                s_WinMove[s_CurWindow] = new Vector2(mv.x + b.x - a.x, mv.y + b.y - a.y);
                e.Use();
            }
        }

        // A name given to the next control stays with the id it takes; focus by name finds that id.
        internal static string s_NextName;
        internal static readonly Dictionary<string, int> s_Named = new Dictionary<string, int>();
        internal static void Host_NameControl(int id) { if (s_NextName != null) s_Named[s_NextName] = id; s_NextName = null; }
        public static void SetNextControlName(string name) { s_NextName = name; }
        public static void FocusControl(string name) { int id; GUIUtility.keyboardControl = name != null && s_Named.TryGetValue(name, out id) ? id : 0; }
        public static string GetNameOfFocusedControl()
        {
            foreach (KeyValuePair<string, int> n in s_Named) if (n.Value == GUIUtility.keyboardControl && n.Value != 0) return n.Key;
            return "";
        }
    }

    public class GUIUtility
    {
        public static int hotControl, keyboardControl;
        static int s_IdBase, s_IdCount;
        internal static void Host_BeginCallback(int index) { s_IdBase = (index + 1) * 1000000; s_IdCount = 0; }
        /// <summary>
        /// The focus argument is ignored. Ids simply count up from a base taken from the callback's
        /// index, which Host_BeginCallback sets before each callback runs.
        /// </summary>
        public static int GetControlID(FocusType focus) { int id = s_IdBase + (++s_IdCount); GUI.Host_NameControl(id); return id; }
        public static Vector2 ScreenToGUIPoint(Vector2 screenPoint) { return GUI.Host_ScreenToLocal(screenPoint); }
        public static Vector2 GUIToScreenPoint(Vector2 guiPoint) { return GUI.Host_LocalToScreen(guiPoint); }
        public static Rect ScreenToGUIRect(Rect screenRect) { Vector2 p = ScreenToGUIPoint(new Vector2(screenRect.x, screenRect.y)); return new Rect(p.x, p.y, screenRect.width, screenRect.height); }
        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
        {
            Vector3 p = new Vector3(pivotPoint.x + GUI.s_Off.x, pivotPoint.y + GUI.s_Off.y, 0);
            GUI.matrix = Matrix4x4.TRS(p, Quaternion.identity, new Vector3(scale.x, scale.y, 1)) * Matrix4x4.TRS(-p, Quaternion.identity, new Vector3(1, 1, 1)) * GUI.matrix;
        }
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
        {
            Vector3 p = new Vector3(pivotPoint.x + GUI.s_Off.x, pivotPoint.y + GUI.s_Off.y, 0);
            GUI.matrix = Matrix4x4.TRS(p, Quaternion.Euler(0, 0, angle), new Vector3(1, 1, 1)) * Matrix4x4.TRS(-p, Quaternion.identity, new Vector3(1, 1, 1)) * GUI.matrix;
        }
    }

    public class Event
    {
        EventType m_Type;
        internal Vector2 Host_Screen;
        public EventType rawType { get; private set; }
        public KeyCode keyCode;
        public char character;
        public int button;
        public Event(Event other) { m_Type = other.m_Type; rawType = other.rawType; Host_Screen = other.Host_Screen; keyCode = other.keyCode; character = other.character; button = other.button; }
        internal Event(EventType type, Vector2 screen) { m_Type = rawType = type; Host_Screen = screen; }
        public static Event current { get; set; }
        public EventType type { get { return m_Type; } set { m_Type = value; } }
        public Vector2 mousePosition { get { return GUI.Host_ScreenToLocal(Host_Screen); } set { Host_Screen = GUI.Host_LocalToScreen(value); } }
        public bool isMouse { get { return m_Type == EventType.MouseDown || m_Type == EventType.MouseUp || m_Type == EventType.MouseMove || m_Type == EventType.MouseDrag; } }
        public void Use() { m_Type = EventType.Used; }
    }

    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Used = 12, keyDown = 4, repaint = 7 }
    public enum FocusType { Keyboard = 1, Passive = 2 }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextAlignment { Left, Center, Right }
}
