// Stand-in for Unity's Input (plain, not Unity's code): a device whose state the host sets.
// Host members: Input.SetKey(KeyCode, bool), Input.SetAxis(string, float), Input.SetMouseButton(int, bool),
// Input.SetMousePosition(Vector3), Input.SetTouch(Vector2[, finger]) / ClearTouches(), Input.SetAcceleration(Vector3).
// The touch also presses mouse button 0 (Unity's simulateMouseWithTouches, on by default).
// GetKeyDown and GetMouseButtonDown/Up are true for the frame after the change: the frame loop calls Input.NextFrame()
// at the end of each frame, which clears them and turns Began touches into Stationary ones.
// Input.ResetInputAxes() puts everything back to idle. Input.location is disabled unless the environment variable GAME_DEVICE_LOCATION="lat,lng" is set.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Return = 13, Escape = 27, UpArrow = 273, DownArrow = 274, F1 = 282
    }

    public enum TouchPhase { Began, Moved, Stationary }

    public struct Touch
    {
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

    public struct LocationInfo
    {
        public float latitude, longitude, altitude, horizontalAccuracy;
        public double timestamp;
    }

    public class LocationService
    {
        public LocationServiceStatus status { get; private set; }
        public LocationInfo lastData { get; private set; }

        static bool Configured(out float lat, out float lng)
        {
            lat = lng = 0f;
            string v = System.Environment.GetEnvironmentVariable("GAME_DEVICE_LOCATION");
            if (string.IsNullOrEmpty(v)) return false;
            string[] p = v.Split(',');
            return p.Length == 2 && float.TryParse(p[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out lat)
                && float.TryParse(p[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out lng);
        }

        public bool isEnabledByUser { get { float a, b; return Configured(out a, out b); } }

        public void Start()
        {
            float lat, lng;
            if (!Configured(out lat, out lng)) { status = LocationServiceStatus.Failed; return; }
            status = LocationServiceStatus.Running;
            lastData = new LocationInfo
            {
                latitude = lat, longitude = lng, horizontalAccuracy = 10f,
                timestamp = (System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalSeconds
            };
        }
        public void Stop() { status = LocationServiceStatus.Stopped; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly List<Touch> touchList = new List<Touch>();

        public static Vector3 mousePosition;
        public static Vector3 acceleration;
        public static readonly LocationService location = new LocationService();

        // host side
        public static void SetKey(KeyCode key, bool isDown)
        {
            if (isDown && held.Add(key)) down.Add(key);
            else if (!isDown) held.Remove(key);
        }
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
        public static void SetMouseButton(int button, bool isDown)
        {
            if (isDown && !mouseHeld[button]) mouseDown[button] = true;
            if (!isDown && mouseHeld[button]) mouseUp[button] = true;
            mouseHeld[button] = isDown;
        }
        public static void SetMousePosition(Vector3 position) { mousePosition = position; }
        public static void SetAcceleration(Vector3 value) { acceleration = value; }
        // Fingers land in order: finger N begins when fingers 0 to N-1 are down.
        public static void SetTouch(Vector2 position, int finger = 0)
        {
            if (touchList.Count == finger) touchList.Add(new Touch { position = position, phase = TouchPhase.Began });
            else
            {
                Touch t = touchList[finger];
                t.deltaPosition = position - t.position;
                t.phase = t.deltaPosition == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
                t.position = position;
                touchList[finger] = t;
            }
            mousePosition = position;
            SetMouseButton(0, true);
        }
        public static void ClearTouches()
        {
            if (touchList.Count > 0) SetMouseButton(0, false);
            touchList.Clear();
        }

        // Unity's own reset; the host also calls it between runs: every key, button, axis and touch back to idle.
        public static void ResetInputAxes()
        {
            held.Clear(); down.Clear(); axes.Clear(); touchList.Clear();
            for (int b = 0; b < 3; b++) mouseHeld[b] = mouseDown[b] = mouseUp[b] = false;
            mousePosition = acceleration = Vector3.zero;
            location.Stop();
        }

        internal static void NextFrame()
        {
            down.Clear();
            GUI.NextFrame();
            for (int b = 0; b < 3; b++) mouseDown[b] = mouseUp[b] = false;
            for (int i = 0; i < touchList.Count; i++)
            {
                Touch t = touchList[i];
                t.phase = TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                touchList[i] = t;
            }
        }

        // game side
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static float GetAxis(string axisName) { float v; axes.TryGetValue(axisName, out v); return v; }
        public static bool GetMouseButton(int button) { return mouseHeld[button]; }
        public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return mouseUp[button]; }
        public static int touchCount { get { return touchList.Count; } }
        public static Touch GetTouch(int index) { return touchList[index]; }
    }
}
