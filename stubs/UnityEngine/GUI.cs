// Stand-in for part of Unity's UnityEngine (not the real engine; written from the game's calls):
// immediate-mode GUI (draws nothing; remembers the texts drawn this frame), GUIStyle, GUIContent, GUIUtility,
// and the legacy GUIElements GUITexture / GUIText.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        private static int groupDepth;
        private static string nextControlName;
        private static string focusedControl = "";

        // Stand-in only: the texts drawn by GUI.Label / GUI.TextArea in this frame's OnGUI pass.
        public static readonly List<string> labelsThisFrame = new List<string>();

        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        internal static void BeginFrame()
        {
            labelsThisFrame.Clear();
        }

        // Each script's OnGUI starts from a fresh GUI state, as in Unity.
        internal static void BeginBehaviour()
        {
            color = Color.white;
            matrix = Matrix4x4.identity;
            groupDepth = 0;
        }

        internal static void Reset()
        {
            BeginBehaviour();
            labelsThisFrame.Clear();
            nextControlName = null;
            focusedControl = "";
        }

        /// <summary>
        /// Position and style are ignored and nothing is drawn; only the text is recorded in
        /// labelsThisFrame, whereas Unity draws the label on screen.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style)
        {
            nextControlName = null;
            labelsThisFrame.Add(text ?? "");
        }

        public static void DrawTexture(Rect position, Texture image)
        {
        }

        /// <summary>
        /// No keyboard editing happens, so the text comes back unchanged apart from being cut to
        /// maxLength, unlike Unity, where the returned text includes what the user typed.
        /// </summary>
        public static string TextArea(Rect position, string text, int maxLength, GUIStyle style)
        {
            nextControlName = null;
            text = text ?? "";
            if (maxLength >= 0 && text.Length > maxLength) text = text.Substring(0, maxLength);
            labelsThisFrame.Add(text);
            return text;
        }

        /// <summary>
        /// Only the nesting depth is counted; Unity also clips to the rectangle and shifts later
        /// controls into its space.
        /// </summary>
        public static void BeginGroup(Rect position)
        {
            groupDepth++;
        }

        public static void EndGroup()
        {
            if (groupDepth == 0)
            {
                Debug.LogError("GUI Error: You are popping more GUIClips than you are pushing. Make sure they are balanced.");
                return;
            }
            groupDepth--;
        }

        public static void SetNextControlName(string name)
        {
            nextControlName = name;
        }

        /// <summary>
        /// The stored name changes no control's behaviour here, unlike Unity, where it moves
        /// keyboard focus to the control of that name.
        /// </summary>
        public static void FocusControl(string name)
        {
            focusedControl = name ?? "";
        }
    }

    public static class GUIUtility
    {
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
        {
            var pivot = new Vector3(pivotPoint.x, pivotPoint.y, 0f);
            var m = Matrix4x4.TRS(pivot, Quaternion.Euler(0f, 0f, angle), Vector3.one) * Matrix4x4.TRS(-pivot, Quaternion.identity, Vector3.one);
            GUI.matrix = m * GUI.matrix;
        }
    }

    public class GUIContent
    {
        public GUIContent()
        {
        }

        public GUIContent(string text)
        {
            this.text = text;
        }

        public string text { get; set; } = "";
    }

    [Serializable]
    public sealed class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;

        internal GUIStyleState Copy() => new GUIStyleState { textColor = textColor };
    }

    [Serializable]
    public sealed class GUIStyle
    {
        private const int DefaultFontSize = 13;

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            alignment = other.alignment;
            font = other.font;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            wordWrap = other.wordWrap;
            normal = other.normal.Copy();
        }

        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; } = FontStyle.Normal;
        public bool wordWrap { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();

        private float lineHeight => Size * 1.25f;

        private int Size => fontSize > 0 ? fontSize : DefaultFontSize;
        private float CharWidth => Size * 0.55f;

        // About fontSize * 0.55 px per character and fontSize * 1.25 px per line.
        public Vector2 CalcSize(GUIContent content)
        {
            var lines = Lines(content);
            int longest = 0;
            foreach (var l in lines) longest = Math.Max(longest, l.Length);
            return new Vector2(longest * CharWidth, lines.Length * lineHeight);
        }

        public float CalcHeight(GUIContent content, float width)
        {
            if (!wordWrap) return Lines(content).Length * lineHeight;
            int perLine = Math.Max(1, (int)(width / CharWidth));
            int count = 0;
            foreach (var line in Lines(content)) count += WrappedLineCount(line, perLine);
            return count * lineHeight;
        }

        private static string[] Lines(GUIContent content)
        {
            var text = content != null && content.text != null ? content.text : "";
            return text.Replace("\r\n", "\n").Split('\n');
        }

        // Greedy word wrap; a word longer than a line is broken.
        private static int WrappedLineCount(string line, int perLine)
        {
            int lines = 1, used = 0;
            foreach (var word in line.Split(' '))
            {
                int len = word.Length;
                int need = used == 0 ? len : used + 1 + len;
                if (need <= perLine)
                {
                    used = need;
                    continue;
                }
                if (used > 0) lines++;
                while (len > perLine)
                {
                    lines++;
                    len -= perLine;
                }
                used = len;
            }
            return lines;
        }
    }

    public class GUIElement : Behaviour
    {
    }

    public sealed class GUITexture : GUIElement
    {
        public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Texture texture { get; set; }
        public Rect pixelInset { get; set; }

        internal override void CopyBuiltinState(Component src, Dictionary<Object, Object> map)
        {
            var g = (GUITexture)src;
            color = g.color;
            texture = g.texture;
            pixelInset = g.pixelInset;
        }
    }

    public sealed class GUIText : GUIElement
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor anchor { get; set; }
        public Vector2 pixelOffset { get; set; }

        internal override void CopyBuiltinState(Component src, Dictionary<Object, Object> map)
        {
            var g = (GUIText)src;
            text = g.text;
            color = g.color;
            fontSize = g.fontSize;
            fontStyle = g.fontStyle;
            anchor = g.anchor;
            pixelOffset = g.pixelOffset;
        }
    }
}
