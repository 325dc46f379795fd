// Stand-in of the Unity engine: UnityEngine.Input, Touch, KeyCode. Nothing is read from a device:
// the host or a test feeds mouse, touches, keys and axes through StandIn's input calls.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        internal static Vector3 MousePosition;
        internal static readonly bool[] MouseHeld = new bool[3];
        internal static readonly bool[] MouseDown = new bool[3];
        internal static readonly bool[] MouseUp = new bool[3];
        internal static readonly HashSet<KeyCode> KeysHeld = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> KeysUp = new HashSet<KeyCode>();
        internal static readonly List<Touch> Touches = new List<Touch>();
        internal static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get { return MousePosition; } }
        public static bool mousePresent { get; internal set; } = true;
        public static bool multiTouchEnabled { get; set; } = true;
        /// <summary>
        /// Touch support is always reported here, unlike Unity, which reports what the device can
        /// do.
        /// </summary>
        public static bool touchSupported { get { return true; } }
        public static int touchCount { get { return Touches.Count; } }
        public static Touch[] touches { get { return Touches.ToArray(); } }
        public static Touch GetTouch(int index) { return Touches[index]; }

        public static bool GetMouseButton(int button) { return MouseHeld[button]; }
        public static bool GetMouseButtonDown(int button) { return MouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return MouseUp[button]; }

        public static bool GetKey(KeyCode key) { return KeysHeld.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return KeysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return KeysUp.Contains(key); }
        public static bool anyKey { get { return KeysHeld.Count > 0 || MouseHeld.Any(b => b); } }
        public static bool anyKeyDown { get { return KeysDown.Count > 0 || MouseDown.Any(b => b); } }

        /// <summary>
        /// An axis that was never set reads 0 here; Unity throws an ArgumentException for an axis
        /// that is not set up in the Input Manager.
        /// </summary>
        public static float GetAxis(string axisName) { float v; return Axes.TryGetValue(axisName, out v) ? v : 0f; }
        /// <summary>
        /// The raw value is the same as the smoothed one here, while Unity's GetAxis applies
        /// sensitivity and gravity and GetAxisRaw does not.
        /// </summary>
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
        /// <summary>
        /// A button counts as held whenever its fed axis value is not zero, and an unknown name
        /// gives false, where Unity throws an ArgumentException.
        /// </summary>
        public static bool GetButton(string buttonName) { return GetAxis(buttonName) != 0f; }
    }

    public static partial class StandIn
    {
        private static readonly List<Touch> sFedTouches = new List<Touch>();

        /// <summary>Moves the mouse pointer to a screen point (pixels, origin lower left).</summary>
        public static void SetMousePosition(Vector3 screenPoint) { Input.MousePosition = screenPoint; }

        /// <summary>Presses a mouse button; the next frame reports it down.</summary>
        public static void PressMouse(int button)
        {
            if (Input.MouseHeld[button]) return;
            Input.MouseHeld[button] = true;
            Input.MouseDown[button] = true;
        }

        /// <summary>Releases a mouse button; the next frame reports it up.</summary>
        public static void ReleaseMouse(int button)
        {
            if (!Input.MouseHeld[button]) return;
            Input.MouseHeld[button] = false;
            Input.MouseUp[button] = true;
        }

        public static void SetMousePresent(bool present) { Input.mousePresent = present; }

        public static void PressKey(KeyCode key) { if (Input.KeysHeld.Add(key)) Input.KeysDown.Add(key); }

        public static void ReleaseKey(KeyCode key) { if (Input.KeysHeld.Remove(key)) Input.KeysUp.Add(key); }

        public static void SetAxis(string axisName, float value) { Input.Axes[axisName] = value; }

        /// <summary>
        /// Feeds a touch for the next frame. A finger that began or moved reads Stationary in later
        /// frames until it is fed again; an ended or cancelled one is gone after its frame.
        /// </summary>
        public static void FeedTouch(int fingerId, Vector2 position, TouchPhase phase)
        {
            int i = Input.Touches.FindIndex(t => t.fingerId == fingerId);
            Vector2 delta = i >= 0 ? position - Input.Touches[i].position : Vector2.zero;
            // tapCount is always 1 here; Unity counts quick repeated taps.
            Touch touch = new Touch { fingerId = fingerId, position = position, rawPosition = position, deltaPosition = delta, phase = phase, tapCount = 1 };
            if (i >= 0) Input.Touches[i] = touch; else Input.Touches.Add(touch);
        }

        private static void BeginInputFrame()
        {
            for (int i = 0; i < Input.Touches.Count; i++)
            {
                Touch t = Input.Touches[i];
                t.deltaTime = Time.unscaledDeltaTime;
                Input.Touches[i] = t;
            }
        }

        private static void EndInputFrame()
        {
            for (int i = 0; i < 3; i++) { Input.MouseDown[i] = false; Input.MouseUp[i] = false; }
            Input.KeysDown.Clear();
            Input.KeysUp.Clear();
            Input.Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < Input.Touches.Count; i++)
            {
                Touch t = Input.Touches[i];
                t.phase = TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                Input.Touches[i] = t;
            }
        }

        private static void ResetInput()
        {
            Input.MousePosition = Vector3.zero;
            for (int i = 0; i < 3; i++) { Input.MouseHeld[i] = Input.MouseDown[i] = Input.MouseUp[i] = false; }
            Input.KeysHeld.Clear(); Input.KeysDown.Clear(); Input.KeysUp.Clear();
            Input.Touches.Clear();
            Input.Axes.Clear();
            Input.mousePresent = true;
        }
    }
}
