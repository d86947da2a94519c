// Stand-in for Unity's immediate-mode GUI (plain, not Unity's code): GUI, GUIContent, GUIStyle, Event, GUITexture.
// Nothing is drawn. Controls return plain values: Button/RepeatButton return true only for a control the host
// presses with GUI.Press(label or control name) (cleared by the next frame), TextField returns its text.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIContent
    {
        public string text = "";
        public static GUIContent none { get { return new GUIContent(); } }
    }

    [System.Serializable]
    public class GUIStyle
    {
        public int fontSize;
        public static GUIStyle none { get { return new GUIStyle(); } }
    }

    public class Event
    {
        public KeyCode keyCode;
        public static Event current = new Event();
    }

    public static class GUI
    {
        public static Matrix4x4 matrix = Matrix4x4.identity;
        static readonly HashSet<string> pressed = new HashSet<string>();
        static string nextControlName;

        // host side: a press lasts until the end of the frame (Input.NextFrame clears it)
        public static void Press(string labelOrControlName) { pressed.Add(labelOrControlName); }
        internal static void NextFrame() { pressed.Clear(); }

        static bool Hit(string label)
        {
            string n = nextControlName; nextControlName = null;
            return (label != null && pressed.Contains(label)) || (n != null && pressed.Contains(n));
        }

        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void DrawTexture(Rect position, Texture image) { }
        public static bool Button(Rect position, GUIContent content, GUIStyle style) { return Hit(content != null ? content.text : null); }
        public static bool RepeatButton(Rect position, string text) { return Hit(text); }
        public static string TextField(Rect position, string text, GUIStyle style) { nextControlName = null; return text; }
        public static void SetNextControlName(string name) { nextControlName = name; }
        public static void FocusControl(string name) { }
    }

    // GUITexture was removed from recent Unity; LoadingScreenRandomizer still sets its texture.
    public class GUITexture : Behaviour
    {
        public Texture texture;
    }
}
