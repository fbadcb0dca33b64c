// Stand-in of Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle and their parts): each control
// is written as a line of text in screen pixels, and takes the click or the typed text of an
// event pass (Player.cs) as Unity's controls would.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, MiddleLeft, MiddleCenter }

    public enum ScaleMode { ScaleToFit }

    public class GUIContent
    {
        public string text;

        public GUIContent(string text)
        {
            this.text = text;
        }
    }

    public class GUIStyleState
    {
        public Color textColor;
        public Texture2D background;

        internal GUIStyleState Copy() { return (GUIStyleState)MemberwiseClone(); }
    }

    public class GUIStyle
    {
        public int fontSize;
        public TextAnchor alignment;
        public bool wordWrap;
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyleState hover = new GUIStyleState();
        public GUIStyleState active = new GUIStyleState();
        public GUIStyleState focused = new GUIStyleState();
        public GUIStyleState onNormal = new GUIStyleState();
        public RectOffset border = new RectOffset();
        public RectOffset padding = new RectOffset();
        public RectOffset margin = new RectOffset();

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
            normal = other.normal.Copy();
            hover = other.hover.Copy();
            active = other.active.Copy();
            focused = other.focused.Copy();
            onNormal = other.onNormal.Copy();
            border = other.border.Copy();
            padding = other.padding.Copy();
            margin = other.margin.Copy();
        }

        // A fixed-pitch font: a character is half the font size wide, a line 1.25 times as tall.
        public Vector2 CalcSize(GUIContent content)
        {
            string[] lines = (content.text ?? string.Empty).Split('\n');
            int size = fontSize > 0 ? fontSize : 13;
            return new Vector2(lines.Max(l => l.Length) * size * 0.5f + padding.horizontal,
                               lines.Length * size * 1.25f + padding.vertical);
        }
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle();
        public GUIStyle button = new GUIStyle { alignment = TextAnchor.MiddleCenter, margin = new RectOffset(4, 4, 4, 4) };
        public GUIStyle textField = new GUIStyle();
        public GUIStyle window = new GUIStyle { padding = new RectOffset(6, 6, 20, 6) };
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static GUISkin skin = new GUISkin();
        public static Color color = Color.white;

        internal static List<string> drawn = new List<string>();
        internal static Vector2? click;
        internal static string typed;
        internal static int focus = -1;
        internal static bool modal;
        static bool modalDrawn;
        static bool inModal;
        static int control;
        static Vector2 origin;
        static readonly Stack<Vector2> origins = new Stack<Vector2>();

        // A pass draws every behaviour's OnGUI once; a modal window drawn in the last pass takes its clicks.
        internal static void BeginPass()
        {
            drawn = new List<string>();
            control = 0;
            modal = modalDrawn;
            modalDrawn = false;
        }

        internal static void BeginBehaviour()
        {
            origin = Vector2.zero;
            origins.Clear();
            inModal = false;
            GUILayout.Begin(new Rect(0, 0, Screen.width, Screen.height), true);
        }

        static Rect ToScreen(Rect r)
        {
            return new Rect(r.x + origin.x, r.y + origin.y, r.width, r.height);
        }

        static void Draw(string kind, Rect r, string text)
        {
            r = ToScreen(r);
            drawn.Add(string.Join(" ", kind, Math.Round(r.x), Math.Round(r.y), Math.Round(r.width), Math.Round(r.height),
                                  (text ?? string.Empty).Replace("\n", "\\n")));
        }

        // Whether the control at r takes this pass's click; the first control under it does.
        static bool Hit(Rect r)
        {
            control++;
            if (click == null || (modal && !inModal) || !ToScreen(r).Contains(click.Value))
                return false;
            click = null;
            return true;
        }

        static Rect DoWindow(int id, Rect rect, WindowFunction func, string text, GUIStyle style, bool isModal)
        {
            Draw("window", rect, text);
            origins.Push(origin);
            origin += new Vector2(rect.x, rect.y);
            GUILayout.Begin(new Rect(style.padding.left, style.padding.top, rect.width - style.padding.horizontal, rect.height - style.padding.vertical));
            inModal = isModal;
            modalDrawn |= isModal;
            func(id);
            inModal = false;
            GUILayout.End();
            origin = origins.Pop();
            return rect;
        }

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            return DoWindow(id, clientRect, func, text, skin.window, false);
        }

        public static Rect ModalWindow(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style)
        {
            return DoWindow(id, clientRect, func, text, style, true);
        }

        // Windows are drawn in call order and never dragged, so focus and dragging change nothing.
        public static void FocusWindow(int windowID)
        {
        }

        public static void DragWindow()
        {
        }

        /// <summary>
        /// The two show flags are ignored, and no scrollbars are drawn. Content outside position is
        /// neither clipped nor hidden. Unity draws scrollbars and clips the view to position.
        /// </summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical)
        {
            scrollPosition.x = Math.Clamp(scrollPosition.x, 0, Math.Max(0, viewRect.width - position.width));
            scrollPosition.y = Math.Clamp(scrollPosition.y, 0, Math.Max(0, viewRect.height - position.height));
            origins.Push(origin);
            origin += new Vector2(position.x, position.y) - scrollPosition;
            return scrollPosition;
        }

        public static void EndScrollView()
        {
            origin = origins.Pop();
        }

        /// <summary>
        /// The scale mode is ignored, and only the texture's name and rect are written. Unity
        /// scales the image into position as scaleMode says.
        /// </summary>
        public static void DrawTexture(Rect position, Texture2D image, ScaleMode scaleMode)
        {
            Draw("texture", position, image.name);
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Draw("label", position, text);
        }

        public static string TextField(Rect position, string text, GUIStyle style)
        {
            int id = control;
            if (Hit(position))
                focus = id;
            // Typed text is only appended to the end of the focused field. There is no cursor,
            // deletion or selection, unlike Unity's text field editing.
            if (id == focus && typed != null)
                text += typed;
            Draw("textfield", position, text);
            return text;
        }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            return Button(position, new GUIContent(text), style);
        }

        public static bool Button(Rect position, GUIContent content, GUIStyle style)
        {
            Draw("button", position, content.text);
            return Hit(position);
        }
    }

    public class GUILayoutOption
    {
        internal float width;
    }

    // Stacks its controls top-down in the area of the screen, a window or a scroll view.
    public static class GUILayout
    {
        static Rect area;
        static float y;
        static readonly Stack<(Rect, float)> groups = new Stack<(Rect, float)>();

        internal static void Begin(Rect r, bool top = false)
        {
            if (top)
                groups.Clear();
            else
                groups.Push((area, y));
            area = r;
            y = 0;
        }

        internal static void End()
        {
            (area, y) = groups.Pop();
        }

        static Rect Next(string text, GUIStyle style, GUILayoutOption[] options)
        {
            // Only the first option's width is read, and the style's margin is left out. So
            // consecutive controls touch with no gap, where Unity's layout applies every option
            // and the margins between elements.
            Rect r = new Rect(area.x, area.y + y, options.Length > 0 ? options[0].width : area.width, style.CalcSize(new GUIContent(text)).y);
            y += r.height;
            return r;
        }

        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption { width = width };
        }

        public static void Space(float pixels)
        {
            y += pixels;
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            GUI.Label(Next(text, style, options), text, style);
        }

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return GUI.Button(Next(text, style, options), text, style);
        }

        // The view fills the rest of the area; its content is never taller, so it does not scroll.
        public static Vector2 BeginScrollView(Vector2 scrollPosition)
        {
            Rect view = new Rect(area.x, area.y + y, area.width, area.height - y);
            y = area.height;
            scrollPosition = GUI.BeginScrollView(view, scrollPosition, new Rect(0, 0, view.width, view.height), false, false);
            Begin(new Rect(0, 0, view.width, view.height));
            return scrollPosition;
        }

        public static void EndScrollView()
        {
            End();
            GUI.EndScrollView();
        }
    }
}
