// Stand-in for the Unity engine (UnityEngine): IMGUI styles, skins and contents, only what the game calls.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public class GUIContent
    {
        public string text;
        public Texture image;
        public string tooltip;
        static readonly GUIContent s_None = new GUIContent("");
        public static GUIContent none { get { return s_None; } }
        public GUIContent() : this("") {}
        public GUIContent(string text) { this.text = text; }
        public GUIContent(Texture image) { this.image = image; text = ""; }
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.black;
        internal GUIStyleState Copy() { return new GUIStyleState { background = background, textColor = textColor }; }
    }

    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() {}
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }
        public Rect Add(Rect rect) { return new Rect(rect.x - left, rect.y - top, rect.width + horizontal, rect.height + vertical); }
        internal RectOffset Copy() { return new RectOffset(left, right, top, bottom); }
    }

    public class Font : Object {}

    public class GUIStyle
    {
        public string name = "";
        public Font font;
        public int fontSize;
        public TextAnchor alignment;
        public bool wordWrap, stretchWidth = true, stretchHeight;
        public float fixedWidth, fixedHeight;
        public Vector2 contentOffset;
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), onNormal = new GUIStyleState();
        public RectOffset padding = new RectOffset(), margin = new RectOffset();

        static GUIStyle s_None;
        public static GUIStyle none { get { if (s_None == null) s_None = new GUIStyle { name = "none" }; return s_None; } }

        public GUIStyle() {}
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            name = other.name; font = other.font; fontSize = other.fontSize; alignment = other.alignment; wordWrap = other.wordWrap;
            stretchWidth = other.stretchWidth; stretchHeight = other.stretchHeight; fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight; contentOffset = other.contentOffset;
            normal = other.normal.Copy(); hover = other.hover.Copy(); active = other.active.Copy(); onNormal = other.onNormal.Copy();
            padding = other.padding.Copy(); margin = other.margin.Copy();
        }

        public static implicit operator GUIStyle(string str) { return GUI.skin.GetStyle(str); }

        static readonly Regex s_Tags = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>", RegexOptions.Compiled);
        /// <summary>
        /// Text is measured with a line height of 1.2 and a character width of 0.55 times the font
        /// size (14 when unset), not from the font's glyphs as in Unity. For example, a
        /// 10-character line at the default size is 77 wide before padding.
        /// </summary>
        float LineHeight { get { return (fontSize > 0 ? fontSize : 14) * 1.2f; } }
        float CharWidth { get { return (fontSize > 0 ? fontSize : 14) * 0.55f; } }
        string[] Lines(GUIContent c)
        {
            string t = c == null || c.text == null ? "" : c.text;
            if (t.IndexOf('<') >= 0) t = s_Tags.Replace(t, "");
            return t.Replace("\r", "").Split('\n');
        }

        public Vector2 CalcSize(GUIContent content)
        {
            string[] lines = Lines(content);
            float w = 0;
            foreach (string l in lines) w = Math.Max(w, l.Length * CharWidth);
            float h = lines.Length * LineHeight;
            if (content != null && content.image != null)
            {
                if (w == 0) { w = content.image.width; h = content.image.height; }
                else { w += content.image.width; h = Math.Max(h, content.image.height); }
            }
            return new Vector2(fixedWidth > 0 ? fixedWidth : w + padding.horizontal, fixedHeight > 0 ? fixedHeight : h + padding.vertical);
        }

        public float CalcHeight(GUIContent content, float width)
        {
            if (fixedHeight > 0) return fixedHeight;
            if (!wordWrap) return CalcSize(content).y;
            float avail = Math.Max(CharWidth, width - padding.horizontal);
            int n = 0;
            foreach (string l in Lines(content)) n += Math.Max(1, (int)Math.Ceiling(l.Length * CharWidth / avail));
            float h = n * LineHeight;
            if (content != null && content.image != null) h = Math.Max(h, content.image.height);
            return h + padding.vertical;
        }

        public void CalcMinMaxWidth(GUIContent content, out float minWidth, out float maxWidth)
        {
            maxWidth = CalcSize(content).x;
            if (!wordWrap || fixedWidth > 0) { minWidth = maxWidth; return; }
            int longest = 0;
            foreach (string l in Lines(content))
                foreach (string w in l.Split(' ')) longest = Math.Max(longest, w.Length);
            minWidth = longest * CharWidth + padding.horizontal;
        }
    }

    public class GUISkin : ScriptableObject
    {
        public Font font;
        /// <summary>
        /// The paddings, margins and alignments here are fixed values, not those of Unity's
        /// built-in default skin.
        /// </summary>
        public GUIStyle box = Make("box", 4, 4, 4, 4, TextAnchor.UpperCenter, true), button = Make("button", 6, 6, 3, 3, TextAnchor.MiddleCenter, false),
            toggle = Make("toggle", 15, 0, 3, 3, TextAnchor.UpperLeft, false), label = Make("label", 2, 2, 1, 2, TextAnchor.UpperLeft, true),
            textField = Make("textfield", 3, 3, 3, 3, TextAnchor.UpperLeft, false), textArea = Make("textarea", 3, 3, 3, 3, TextAnchor.UpperLeft, true),
            window = Make("window", 8, 8, 18, 8, TextAnchor.UpperCenter, false),
            horizontalScrollbar = Make("horizontalscrollbar", 0, 0, 0, 0, TextAnchor.UpperLeft, false),
            verticalScrollbar = Make("verticalscrollbar", 0, 0, 0, 0, TextAnchor.UpperLeft, false);
        public GUIStyle[] customStyles = new GUIStyle[0];

        public GUISkin()
        {
            horizontalScrollbar.fixedHeight = 15; horizontalScrollbar.margin = new RectOffset(4, 4, 1, 4);
            verticalScrollbar.fixedWidth = 15; verticalScrollbar.margin = new RectOffset(1, 4, 4, 4);
            label.normal.textColor = button.normal.textColor = box.normal.textColor = window.normal.textColor = Color.white;
        }

        static GUIStyle Make(string n, int l, int r, int t, int b, TextAnchor a, bool wrap)
        {
            return new GUIStyle { name = n, padding = new RectOffset(l, r, t, b), margin = new RectOffset(4, 4, 4, 4), alignment = a, wordWrap = wrap };
        }

        IEnumerable<GUIStyle> All()
        {
            yield return box; yield return button; yield return toggle; yield return label; yield return textField; yield return textArea;
            yield return window; yield return horizontalScrollbar; yield return verticalScrollbar;
            if (customStyles != null) foreach (GUIStyle s in customStyles) yield return s;
        }

        public GUIStyle FindStyle(string styleName)
        {
            foreach (GUIStyle s in All())
                if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
            return null;
        }

        // A stand-in skin holds no authored styles: a missing name gets a plain style kept in customStyles.
        public GUIStyle GetStyle(string styleName)
        {
            // For an unknown name, Unity logs a warning and returns its error style instead of
            // adding a new one.
            GUIStyle s = FindStyle(styleName);
            if (s != null) return s;
            s = new GUIStyle { name = styleName, font = font };
            List<GUIStyle> list = new List<GUIStyle>(customStyles ?? new GUIStyle[0]);
            list.Add(s);
            customStyles = list.ToArray();
            return s;
        }
    }
}
