// Stand-in for Unity's Input, KeyCode, Touch/TouchPhase and LocationService (headless: state set by the host or a test).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly List<Touch> touchList = new List<Touch>();

        public static Vector3 mousePosition { get; private set; }
        public static bool GetMouseButton(int button) => mouseHeld[button];
        public static bool GetMouseButtonDown(int button) => mouseDown[button];
        public static bool GetMouseButtonUp(int button) => mouseUp[button];

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool anyKey => held.Count > 0 || mouseHeld[0] || mouseHeld[1] || mouseHeld[2];

        /// <summary>
        /// An axis that was never set gives 0 in this stub and is returned without smoothing, while
        /// Unity throws for an axis not defined in its Input Manager and smooths keyboard axes.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;

        public static int touchCount => touchList.Count;
        public static Touch[] touches => touchList.ToArray();

        public static LocationService location { get; } = new LocationService();

        #region Host
        // The host or a test drives the input: press/release keys and buttons, move the mouse, set axes and touches.
        // Down/Up edges last until NextFrame(), which the frame loop calls at the end of each frame.
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed) { if (held.Add(key)) down.Add(key); }
            else if (held.Remove(key)) up.Add(key);
        }

        public static void SetMouseButton(int button, bool pressed)
        {
            if (mouseHeld[button] == pressed) return;
            mouseHeld[button] = pressed;
            (pressed ? mouseDown : mouseUp)[button] = true;
        }

        // Moving the mouse also feeds this frame's "Mouse X"/"Mouse Y" axes (Unity's default sensitivity 0.1).
        public static void SetMousePosition(Vector3 position)
        {
            axes["Mouse X"] = GetAxis("Mouse X") + (position.x - mousePosition.x) * 0.1f;
            axes["Mouse Y"] = GetAxis("Mouse Y") + (position.y - mousePosition.y) * 0.1f;
            mousePosition = position;
        }

        // Axes named "Mouse ..." are per-frame deltas (cleared by NextFrame); others keep their value.
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

        public static void SetTouches(params Touch[] current)
        {
            touchList.Clear();
            touchList.AddRange(current);
        }

        internal static void NextFrame()
        {
            down.Clear();
            up.Clear();
            for (int i = 0; i < 3; i++) mouseDown[i] = mouseUp[i] = false;
            axes.Remove("Mouse X");
            axes.Remove("Mouse Y");
            axes.Remove("Mouse ScrollWheel");
            location.NextFrame();
        }

        internal static void Reset()
        {
            held.Clear();
            for (int i = 0; i < 3; i++) mouseHeld[i] = false;
            axes.Clear();
            touchList.Clear();
            mousePosition = Vector3.zero;
            NextFrame();
            location.Stop();
        }
        #endregion
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    /// <summary>
    /// Carries only position and phase, while Unity's Touch also has fingerId, deltaPosition,
    /// tapCount and other members.
    /// </summary>
    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

    public struct LocationInfo
    {
        public float latitude { get; internal set; }
        public float longitude { get; internal set; }
        public float altitude { get; internal set; }
        public float horizontalAccuracy { get; internal set; }
        public float verticalAccuracy { get; internal set; }
    }

    public class LocationService
    {
        public bool isEnabledByUser => hostEnabledByUser;
        public LocationServiceStatus status { get; private set; }
        public LocationInfo lastData { get; private set; }

        // Like a device: Initializing until the next frame, then Running (or Failed when the user has location off).
        public void Start() { if (status != LocationServiceStatus.Running) status = LocationServiceStatus.Initializing; }
        public void Stop() { status = LocationServiceStatus.Stopped; }

        internal void NextFrame()
        {
            // Leaves Initializing after exactly one frame here, while on a device Unity can stay
            // Initializing for several seconds.
            if (status == LocationServiceStatus.Initializing)
                status = hostEnabledByUser ? LocationServiceStatus.Running : LocationServiceStatus.Failed;
        }

        #region Host
        // A headless machine has no GPS: location is off until the host turns it on and feeds a fix.
        public bool hostEnabledByUser;

        public void SetLastData(float latitude, float longitude, float altitude, float horizontalAccuracy, float verticalAccuracy)
        {
            lastData = new LocationInfo { latitude = latitude, longitude = longitude, altitude = altitude, horizontalAccuracy = horizontalAccuracy, verticalAccuracy = verticalAccuracy };
        }
        #endregion
    }

    // Unity's numbering; the keyboard and mouse keys (OnButton parses any key name from project data).
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
        Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
        RightAlt = 307, LeftAlt = 308, RightCommand = 309, LeftCommand = 310,
        LeftWindows = 311, RightWindows = 312, AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }
}
