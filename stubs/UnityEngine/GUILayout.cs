// Stand-in for the Unity engine (UnityEngine): automatic IMGUI layout, a simple one-pass layout that remembers
// each group's measured size from the previous pass to share out flexible space.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal enum Type { Width, Height, MinWidth, MaxWidth, MinHeight, MaxHeight }
        internal readonly Type type;
        internal readonly float value;
        internal GUILayoutOption(Type type, float value) { this.type = type; this.value = value; }
    }

    public class GUILayout
    {
        internal class Group
        {
            public bool V;
            public int Kind, Key;                       // Kind 0 group, 1 area/window, 2 scroll view
            public float X, Y, AW = -1, AH = -1, Cur, Cross, Fixed;
            public int Flex;
            public Rect Outer;
            public GUIStyle Style;
            public GUILayoutOption[] Opt;
            public float LastFixed;
            public int LastFlex;
        }

        static readonly Stack<Group> s_Stack = new Stack<Group>();
        internal static readonly Dictionary<int, Vector4> s_Mem = new Dictionary<int, Vector4>();   // fixed sum, flex count, content w, content h
        internal static readonly Dictionary<int, float> s_Frames = new Dictionary<int, float>();      // a scroll view's height on the last pass
        static int s_KeyBase, s_Seq;
        internal static Rect s_Last;

        internal static void Host_Reset(int callback)
        {
            s_Stack.Clear();
            s_KeyBase = (callback + 1) * 100000;
            s_Seq = 0;
            s_Last = new Rect(0, 0, 1, 1);
            Push(true, 1, new Rect(0, 0, Screen.width, Screen.height), GUIStyle.none, null, Screen.width, Screen.height);
        }

        static Group Top { get { if (s_Stack.Count == 0) Push(true, 1, new Rect(0, 0, Screen.width, Screen.height), GUIStyle.none, null, Screen.width, Screen.height); return s_Stack.Peek(); } }

        static Group Push(bool vertical, int kind, Rect outer, GUIStyle style, GUILayoutOption[] opt, float aw, float ah)
        {
            style = style ?? GUIStyle.none;
            Group g = new Group { V = vertical, Kind = kind, Key = s_KeyBase + (++s_Seq), Outer = outer, Style = style, Opt = opt };
            g.X = outer.x + style.padding.left; g.Y = outer.y + style.padding.top;
            g.AW = aw < 0 ? -1 : Math.Max(0, aw - style.padding.horizontal);
            g.AH = ah < 0 ? -1 : Math.Max(0, ah - style.padding.vertical);
            g.Cur = vertical ? g.Y : g.X;
            Vector4 m;
            if (s_Mem.TryGetValue(g.Key, out m)) { g.LastFixed = m.x; g.LastFlex = (int)m.y; }
            s_Stack.Push(g);
            return g;
        }

        static Vector2 Pop(out Group g)
        {
            g = s_Stack.Count > 1 ? s_Stack.Pop() : s_Stack.Peek();
            Vector2 content = g.V ? new Vector2(g.Cross, g.Cur - g.Y) : new Vector2(g.Cur - g.X, g.Cross);
            s_Mem[g.Key] = new Vector4(g.Fixed, g.Flex, content.x, content.y);
            return content;
        }

        static float Opt(GUILayoutOption[] o, GUILayoutOption.Type t, float def)
        {
            if (o != null) foreach (GUILayoutOption x in o) if (x != null && x.type == t) return x.value;
            return def;
        }

        static float Clamp(float v, GUILayoutOption[] o, bool w)
        {
            v = Math.Max(v, Opt(o, w ? GUILayoutOption.Type.MinWidth : GUILayoutOption.Type.MinHeight, float.MinValue));
            return Math.Min(v, Opt(o, w ? GUILayoutOption.Type.MaxWidth : GUILayoutOption.Type.MaxHeight, float.MaxValue));
        }

        static Vector2 Next(Group p) { return p.V ? new Vector2(p.X, p.Cur) : new Vector2(p.Cur, p.Y); }

        /// <summary>
        /// Items are placed edge to edge here because this stub ignores style margins, whereas
        /// Unity's layout keeps a style's margin between neighbouring elements.
        /// </summary>
        static void Add(Group p, Rect r)
        {
            if (p.V) { p.Cur = r.y + r.height; p.Cross = Math.Max(p.Cross, r.x + r.width - p.X); p.Fixed += r.height; }
            else { p.Cur = r.x + r.width; p.Cross = Math.Max(p.Cross, r.y + r.height - p.Y); p.Fixed += r.width; }
            s_Last = r;
        }

        internal static Rect Item(GUIContent c, GUIStyle s, GUILayoutOption[] o, bool stretch, float fw = -1, float fh = -1)
        {
            Group p = Top;
            s = s ?? GUIStyle.none;
            Vector2 cs = fw >= 0 ? new Vector2(fw, fh) : s.CalcSize(c);
            float w = Opt(o, GUILayoutOption.Type.Width, -1);
            if (w < 0) w = stretch && p.V && s.stretchWidth && s.fixedWidth <= 0 && p.AW >= 0 ? Math.Max(p.AW, cs.x) : cs.x;
            w = Clamp(w, o, true);
            float h = Opt(o, GUILayoutOption.Type.Height, -1);
            if (h < 0) h = stretch && !p.V && s.stretchHeight && s.fixedHeight <= 0 && p.AH >= 0 ? p.AH : (fh < 0 && s.wordWrap ? s.CalcHeight(c, w) : cs.y);
            h = Clamp(h, o, false);
            Vector2 n = Next(p);
            Rect r = new Rect(n.x, n.y, w, h);
            Add(p, r);
            return r;
        }

        static GUIContent C(string t) { return new GUIContent(t); }

        public static GUILayoutOption Width(float width) { return new GUILayoutOption(GUILayoutOption.Type.Width, width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(GUILayoutOption.Type.Height, height); }
        public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption(GUILayoutOption.Type.MinWidth, minWidth); }
        public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption(GUILayoutOption.Type.MaxWidth, maxWidth); }
        public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption(GUILayoutOption.Type.MinHeight, minHeight); }
        public static GUILayoutOption MaxHeight(float maxHeight) { return new GUILayoutOption(GUILayoutOption.Type.MaxHeight, maxHeight); }

        public static void Label(string text, params GUILayoutOption[] options) { Label(C(text), GUI.skin.label, options); }
        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { GUI.Label(Item(content, style, options, true), content, style); }
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { Box(C(text), style, options); }
        public static void Box(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { GUI.Box(Item(content, style, options, true), content, style); }
        public static bool Button(string text, params GUILayoutOption[] options) { return Button(C(text), GUI.skin.button, options); }
        public static bool Button(GUIContent content, params GUILayoutOption[] options) { return Button(content, GUI.skin.button, options); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return Button(C(text), style, options); }
        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.Button(Item(content, style, options, true), content, style); }
        public static bool RepeatButton(string text, GUIStyle style, params GUILayoutOption[] options) { return RepeatButton(C(text), style, options); }
        public static bool RepeatButton(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoButton(Item(content, style, options, true), content, style, "RepeatButton", true); }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return Toggle(value, C(text), GUI.skin.toggle, options); }
        public static bool Toggle(bool value, GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.Toggle(Item(content, style, options, true), value, content, style); }
        public static string TextField(string text, params GUILayoutOption[] options) { return TextField(text, -1, GUI.skin.textField, options); }
        public static string TextField(string text, int maxLength, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoText(Item(C(text), style, options, true), text, maxLength, style, false); }

        public static void Space(float pixels)
        {
            Group p = Top;
            p.Cur += pixels;
            p.Fixed += pixels;
        }

        public static void FlexibleSpace()
        {
            Group p = Top;
            float avail = p.V ? p.AH : p.AW;
            // The space is sized from the totals stored on the previous pass, so it adds nothing
            // on a group's first pass or when the group's extent along its axis is unknown,
            // whereas Unity measures everything in its Layout event before placing anything.
            if (avail >= 0 && p.LastFlex > 0) p.Cur += Math.Max(0, (avail - p.LastFixed) / p.LastFlex);
            p.Flex++;
        }

        static void BeginGroup(bool vertical, GUIStyle style, GUILayoutOption[] options)
        {
            Group p = Top;
            Vector2 n = Next(p);
            float aw = Opt(options, GUILayoutOption.Type.Width, p.V ? (p.AW >= 0 ? Math.Max(0, p.AW) : -1) : -1);
            float ah = Opt(options, GUILayoutOption.Type.Height, p.V ? -1 : p.AH);
            Push(vertical, 0, new Rect(n.x, n.y, 0, 0), style, options, aw, ah);
        }

        static void EndGroup()
        {
            Group g;
            Vector2 content = Pop(out g);
            if (g.Kind != 0 || s_Stack.Count == 0) return;
            Group p = Top;
            float w = content.x + g.Style.padding.horizontal, h = content.y + g.Style.padding.vertical;
            float ow = Opt(g.Opt, GUILayoutOption.Type.Width, -1), oh = Opt(g.Opt, GUILayoutOption.Type.Height, -1);
            if (ow >= 0) w = ow; else if (p.V && p.AW >= 0) w = Math.Max(w, p.AW);
            if (oh >= 0) h = oh; else if (!p.V && p.AH >= 0) h = Math.Max(h, p.AH);
            Rect r = new Rect(g.Outer.x, g.Outer.y, Clamp(w, g.Opt, true), Clamp(h, g.Opt, false));
            // The group's background is drawn only here, after its contents, because its size is
            // known only at this point; Unity draws it when the group begins, beneath its
            // contents.
            if (g.Style != GUIStyle.none) GUI.Box(r, GUIContent.none, g.Style);
            Add(p, r);
        }

        public static void BeginHorizontal(params GUILayoutOption[] options) { BeginGroup(false, GUIStyle.none, options); }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { BeginGroup(false, style, options); }
        public static void EndHorizontal() { EndGroup(); }
        public static void BeginVertical(params GUILayoutOption[] options) { BeginGroup(true, GUIStyle.none, options); }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { BeginGroup(true, style, options); }
        public static void EndVertical() { EndGroup(); }

        public static void BeginArea(Rect screenRect) { BeginArea(screenRect, GUIStyle.none); }
        public static void BeginArea(Rect screenRect, GUIStyle style)
        {
            if (style != null && style != GUIStyle.none) GUI.Box(screenRect, GUIContent.none, style);
            GUI.PushGroup(new Vector2(screenRect.x, screenRect.y), screenRect);
            Push(true, 1, new Rect(0, 0, screenRect.width, screenRect.height), style, null, screenRect.width, screenRect.height);
        }
        public static void EndArea() { Group g; Pop(out g); GUI.PopGroup(); }

        internal static void Host_BeginWindow(Rect r, GUIStyle style) { Push(true, 1, new Rect(0, 0, r.width, r.height), style, null, r.width, r.height); }
        internal static void Host_EndWindow() { Group g; Pop(out g); }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, GUIStyle background, params GUILayoutOption[] options)
        {
            Group p = Top;
            int key = s_KeyBase + s_Seq + 1;
            Vector4 m;
            s_Mem.TryGetValue(key, out m);
            float vbar = verticalScrollbar != null && verticalScrollbar != GUIStyle.none ? verticalScrollbar.fixedWidth + verticalScrollbar.margin.left : 0;
            float hbar = horizontalScrollbar != null && horizontalScrollbar != GUIStyle.none ? horizontalScrollbar.fixedHeight + horizontalScrollbar.margin.top : 0;
            float w = Opt(options, GUILayoutOption.Type.Width, -1), h = Opt(options, GUILayoutOption.Type.Height, -1);
            if (w < 0) w = p.V && p.AW >= 0 ? p.AW : m.z + vbar;
            // In a column of known height a scroll view takes at most what its siblings left on the last pass.
            float last;
            s_Frames.TryGetValue(key, out last);
            if (h < 0) h = !p.V && p.AH >= 0 ? p.AH : p.V && p.AH >= 0 ? Math.Min(m.w, Math.Max(0, p.AH - p.LastFixed + last)) : m.w;
            w = Clamp(w, options, true); h = s_Frames[key] = Clamp(h, options, false);
            bool showV = alwaysShowVertical || m.w > h, showH = alwaysShowHorizontal || m.z > w;
            float cw = w - (showV ? vbar : 0), ch = h - (showH ? hbar : 0);
            scrollPosition = new Vector2(Math.Max(0, Math.Min(scrollPosition.x, m.z - cw)), Math.Max(0, Math.Min(scrollPosition.y, m.w - ch)));
            Vector2 n = Next(p);
            Rect frame = new Rect(n.x, n.y, w, h);
            if (background != null && background != GUIStyle.none) GUI.Box(frame, GUIContent.none, background);
            GUI.PushGroup(new Vector2(n.x - scrollPosition.x, n.y - scrollPosition.y), new Rect(n.x, n.y, cw, ch));
            Group g = Push(true, 2, new Rect(0, 0, 0, 0), GUIStyle.none, options, cw, -1);
            g.Outer = frame;
            return scrollPosition;
        }
        public static void EndScrollView()
        {
            Group g;
            Pop(out g);
            GUI.PopGroup();
            if (g.Kind == 2 && s_Stack.Count > 0) Add(Top, g.Outer);
        }
    }

    public class GUILayoutUtility
    {
        public static Rect GetRect(float width, float height) { return GUILayout.Item(null, GUIStyle.none, null, false, width, height); }
        public static Rect GetRect(float width, float height, GUIStyle style) { return GUILayout.Item(null, style, null, false, width, height); }
        public static Rect GetRect(GUIContent content, GUIStyle style) { return GUILayout.Item(content, style, null, true); }
        public static Rect GetRect(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUILayout.Item(content, style, options, true); }
        /// <summary>
        /// This returns the most recently placed rect on every pass, whereas Unity gives a
        /// placeholder rect of 0,0,1,1 during the Layout event.
        /// </summary>
        public static Rect GetLastRect() { return GUILayout.s_Last; }
    }
}
