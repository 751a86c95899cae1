// Stand-in for the immediate-mode GUI (GUI, GUILayout, Event) and the screen, the renderer's
// stand-in: it writes to standard output the text that newly appears on screen, and the keyboard
// a host or test presses and types with.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public sealed class Screen
    {
        private static List<string> shownLastFrame = new List<string>();
        private static List<string> shownThisFrame = new List<string>();

        /// <summary>Where the screen's text goes: standard output unless a test redirects it.</summary>
        public static TextWriter output = Console.Out;

        /// <summary>
        /// The screen size is fixed at 1024 by 768 in this stub, unlike Unity, which reports the
        /// size of the actual game window.
        /// </summary>
        public static int width
        {
            get { return 1024; }
        }

        public static int height
        {
            get { return 768; }
        }

        private static readonly List<string> printed = new List<string>();

        /// <summary>Shows a line of text that has just appeared on screen; it is written at the end of the frame.</summary>
        public static void Print(string text)
        {
            printed.Add(text);
        }

        private static void Write(string text)
        {
            output.WriteLine(text);
            output.Flush();
        }

        internal static void Drawn(string line)
        {
            shownThisFrame.Add(line);
        }

        /// <summary>
        /// Writes the GUI lines drawn this frame that were not drawn the frame before, then the other
        /// text that appeared during the frame.
        /// </summary>
        internal static void EndFrame()
        {
            List<string> previous = shownLastFrame.ToList();
            foreach (string line in shownThisFrame)
            {
                if (previous.Remove(line))
                    continue;
                Write(line);
            }
            shownLastFrame = shownThisFrame;
            shownThisFrame = new List<string>();
            foreach (string text in printed)
                Write(text);
            printed.Clear();
        }

        internal static void Reset()
        {
            shownLastFrame = new List<string>();
            shownThisFrame = new List<string>();
            printed.Clear();
        }
    }

    public enum EventType
    {
        KeyDown = 4,
        Repaint = 7,
        Layout = 8
    }

    public enum KeyCode
    {
        Tab = 9,
        Return = 13,
        BackQuote = 96,
        UpArrow = 273,
        DownArrow = 274
    }

    public sealed class Event
    {
        public static Event current { get; set; }

        public bool isKey
        {
            get { return type == EventType.KeyDown; }
        }

        public EventType type { get; set; }

        public KeyCode keyCode { get; set; }
    }

    public class GUI
    {
        private static GUISkin defaultSkin = new GUISkin();
        private static GUISkin currentSkin;
        private static readonly Queue<KeyCode> pressedKeys = new Queue<KeyCode>();
        private static string typedText = "";
        private static string nextControlName;
        private static string focusedControl;
        private static bool repaint;
        internal static int horizontal;
        internal static List<string> line = new List<string>();

        public static GUISkin skin
        {
            get { return currentSkin ?? defaultSkin; }
            set { currentSkin = value; }
        }

        public static Color color { get; set; } = Color.white;

        public static Color contentColor { get; set; } = Color.white;

        public static int depth { get; set; }

        /// <summary>Presses a key: the next frame's OnGUI receives it as Event.current.</summary>
        public static void PressKey(KeyCode key)
        {
            pressedKeys.Enqueue(key);
        }

        /// <summary>Types text into the focused text field.</summary>
        public static void Type(string text)
        {
            typedText += text;
        }

        /// <summary>
        /// Each queued key press gets its own OnGUI pass, then one Repaint pass runs. This stub
        /// sends no Layout event, unlike Unity, which calls OnGUI with a Layout event before each
        /// other event.
        /// </summary>
        internal static void RunFrame(List<MonoBehaviour> behaviours)
        {
            while (pressedKeys.Count > 0)
                Pass(behaviours, new Event { type = EventType.KeyDown, keyCode = pressedKeys.Dequeue() });
            repaint = true;
            Pass(behaviours, new Event { type = EventType.Repaint });
            repaint = false;
        }

        private static void Pass(List<MonoBehaviour> behaviours, Event e)
        {
            Event.current = e;
            foreach (MonoBehaviour b in behaviours)
            {
                if (!PlayerLoop.IsLive(b))
                    continue;
                depth = 0;
                horizontal = 0;
                PlayerLoop.Call(b, Messages.Methods(b.GetType(), "OnGUI")[0], null);
                FlushLine();
            }
        }

        internal static void Label(string text)
        {
            if (!repaint)
                return;
            line.Add(text);
            if (horizontal == 0)
                FlushLine();
        }

        internal static void FlushLine()
        {
            if (line.Count == 0)
                return;
            // Labels side by side stand apart by their margins: a space between them.
            string text = line.Aggregate((a, b) => a.Length == 0 || b.Length == 0 || char.IsWhiteSpace(a[a.Length - 1]) || char.IsWhiteSpace(b[0]) ? a + b : a + " " + b);
            line.Clear();
            if (text.Trim().Length > 0)
                Screen.Drawn(text);
        }

        public static void Box(Rect position, string text)
        {
            if (!string.IsNullOrEmpty(text))
                Label(text);
        }

        public static string TextField(Rect position, string text)
        {
            string name = nextControlName;
            nextControlName = null;
            if (name != null && name == focusedControl && typedText.Length > 0)
            {
                text += typedText;
                typedText = "";
            }
            return text;
        }

        public static void SetNextControlName(string name)
        {
            nextControlName = name;
        }

        public static void FocusControl(string name)
        {
            focusedControl = name;
        }

        internal static void Reset()
        {
            pressedKeys.Clear();
            typedText = "";
            nextControlName = focusedControl = null;
            currentSkin = null;
            line.Clear();
            Screen.Reset();
        }
    }

    public class GUIContent
    {
        public GUIContent()
        {
            text = "";
        }

        public GUIContent(string text)
        {
            this.text = text;
        }

        public string text { get; set; }
    }

    public sealed class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options)
        {
            GUI.Label(text);
        }

        /// <summary>
        /// Always returns false in this stub, unlike Unity, where the button returns true on the
        /// frame it is clicked. Here it only draws its text in brackets.
        /// </summary>
        public static bool Button(string text, params GUILayoutOption[] options)
        {
            GUI.Label("[" + text + "]");
            return false;
        }

        /// <summary>
        /// Reserves no space in this stub, unlike Unity, which leaves a gap of the given size in
        /// the layout.
        /// </summary>
        public static void Space(float pixels)
        {
        }

        /// <summary>
        /// The width is ignored here and the option carries no size, unlike Unity, whose option
        /// fixes the control's width.
        /// </summary>
        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption();
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
            GUI.FlushLine();
            GUI.horizontal++;
        }

        public static void EndHorizontal()
        {
            GUI.horizontal = Math.Max(0, GUI.horizontal - 1);
            if (GUI.horizontal == 0)
                GUI.FlushLine();
        }

        public static void BeginVertical(params GUILayoutOption[] options)
        {
        }

        public static void EndVertical()
        {
        }

        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        /// <summary>
        /// Returns the position it is given, unlike Unity, which returns the position after the
        /// user scrolls.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            return scrollPosition;
        }

        public static void EndScrollView()
        {
        }
    }

    public sealed class GUILayoutOption
    {
    }

    public sealed class GUISkin : Object
    {
        public Font font { get; set; }

        public GUIStyle label { get; set; } = new GUIStyle();
    }

    public sealed class GUIStyle
    {
        /// <summary>A fixed-width font: 7 by 16 pixels a character.</summary>
        public Vector2 CalcSize(GUIContent content)
        {
            return new Vector2((content.text ?? "").Length * 7f, 16f);
        }
    }

    public class GUIUtility
    {
        private static readonly Dictionary<(Type, int), object> states = new Dictionary<(Type, int), object>();

        public static int keyboardControl { get; set; }

        public static object GetStateObject(Type t, int controlID)
        {
            if (!states.TryGetValue((t, controlID), out object state))
                states[(t, controlID)] = state = Activator.CreateInstance(t);
            return state;
        }
    }

    public class TextEditor
    {
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which moves the editor's cursor to the
        /// character at that position.
        /// </summary>
        public void MoveCursorToPosition(Vector2 position)
        {
        }
    }
}
