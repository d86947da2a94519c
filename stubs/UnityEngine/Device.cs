// Stand-in for Unity's device and settings classes (plain, not Unity's code): Screen, SystemInfo, QualitySettings,
// TouchScreenKeyboard, Gizmos. Fixed values of a 1280x720 phone; settings are plain state.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width = 1280, height = 720;
        public static float dpi = 320f;
    }

    public static class SystemInfo
    {
        public static int systemMemorySize = 3072;
        public static int graphicsMemorySize = 1024;
    }

    public static class QualitySettings
    {
        public static int masterTextureLimit;
        public static float shadowDistance = 150f;
    }

    public enum TouchScreenKeyboardType { Default = 0 }

    // Host side: set `text` and `done` on the keyboard that Open returned (TouchScreenKeyboard.last).
    public class TouchScreenKeyboard
    {
        public string text;
        public bool done;
        public static TouchScreenKeyboard last;
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline)
        {
            return last = new TouchScreenKeyboard { text = text };
        }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }
}

namespace UnityEngine
{
    // Not Unity's: Engine.Reset() calls Peripherals.Reset() to put the device and settings stand-ins back to their start.
    internal static class Peripherals
    {
        internal static void Reset()
        {
            Input.ResetInputAxes();
            GUI.matrix = Matrix4x4.identity;
            Event.current = new Event();
            TouchScreenKeyboard.last = null;
            AudioListener.pause = false;
            AudioListener.volume = 1f;
            QualitySettings.masterTextureLimit = 0;
            QualitySettings.shadowDistance = 150f;
        }
    }
}
