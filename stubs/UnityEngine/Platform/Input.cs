// Stand-in for the Unity engine's Input: answers from the state that the host or a test sets through EngineHost.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Backspace = 8,
        Escape = 27,
        Space = 32
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static Vector3 s_MousePosition;
        internal static readonly List<Touch> s_Touches = new List<Touch>();
        /// <summary>Pressed keys, mouse buttons ("mouse0") and buttons ("button:Fire1"), now and at the end of the last frame.</summary>
        internal static readonly HashSet<string> s_Down = new HashSet<string>(), s_DownLastFrame = new HashSet<string>();
        internal static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static bool s_MultiTouch = true;

        internal static void Reset()
        {
            s_MousePosition = Vector3.zero;
            s_Touches.Clear();
            s_Down.Clear();
            s_DownLastFrame.Clear();
            s_Axes.Clear();
            s_MultiTouch = true;
        }

        internal static void EndFrame()
        {
            s_DownLastFrame.Clear();
            s_DownLastFrame.UnionWith(s_Down);
        }

        static bool Held(string id) { return s_Down.Contains(id); }
        static bool Pressed(string id) { return s_Down.Contains(id) && !s_DownLastFrame.Contains(id); }
        static bool Released(string id) { return !s_Down.Contains(id) && s_DownLastFrame.Contains(id); }

        public static Vector3 mousePosition { get { return s_MousePosition; } }
        public static bool GetMouseButton(int button) { return Held("mouse" + button); }
        public static bool GetMouseButtonDown(int button) { return Pressed("mouse" + button); }
        public static bool GetMouseButtonUp(int button) { return Released("mouse" + button); }
        public static bool GetKey(KeyCode key) { return Held("key" + (int)key); }
        public static bool GetKeyDown(KeyCode key) { return Pressed("key" + (int)key); }
        public static bool GetButtonDown(string buttonName) { return Pressed("button:" + buttonName); }
        public static bool GetButtonUp(string buttonName) { return Released("button:" + buttonName); }

        /// <summary>
        /// An axis that was never set gives 0 here, and a set value comes back exactly as set,
        /// unlike Unity, which throws ArgumentException for an axis not defined in the input
        /// settings and smooths keyboard and joystick axes by their sensitivity and gravity.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float v;
            return s_Axes.TryGetValue(axisName, out v) ? v : 0f;
        }

        public static int touchCount { get { return s_Touches.Count; } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }
        public static bool multiTouchEnabled { get { return s_MultiTouch; } set { s_MultiTouch = value; } }

        /// <summary>No joystick is attached.</summary>
        public static string[] GetJoystickNames() { return new string[0]; }
    }
}
