// Stand-in for Unity's Input, Touch, KeyCode, Event and Screen (engine core). The host or a test sets the mouse,
// touches and keys through the stand-in's own calls (MoveMouse, PressMouse, ReleaseMouse, SetTouches, PressKey);
// a press or release shows as Down/Up during the next frame, and reaches OnGUI as an Event.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Return = 13,
        Escape = 27,
        Space = 32,
        S = 115
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly bool[] held = new bool[3];
        static readonly bool[] down = new bool[3];
        static readonly bool[] up = new bool[3];
        static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly List<Event> events = new List<Event>();
        static Touch[] currentTouches = new Touch[0];

        public static Vector3 mousePosition { get; private set; }

        public static Touch[] touches
        {
            get { return (Touch[])currentTouches.Clone(); }
        }

        public static int touchCount
        {
            get { return currentTouches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return currentTouches[index];
        }

        public static bool GetMouseButton(int button)
        {
            return held[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return down[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return up[button];
        }

        public static bool GetKey(KeyCode key)
        {
            return keysHeld.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        // ----- driven by the host and the tests -----

        public static void MoveMouse(Vector3 position)
        {
            mousePosition = position;
        }

        public static void PressMouse(int button)
        {
            held[button] = true;
            down[button] = true;
            events.Add(new Event { type = EventType.MouseDown, button = button, mousePosition = GuiPosition() });
        }

        public static void ReleaseMouse(int button)
        {
            held[button] = false;
            up[button] = true;
            events.Add(new Event { type = EventType.MouseUp, button = button, mousePosition = GuiPosition() });
        }

        public static void PressKey(KeyCode key)
        {
            keysHeld.Add(key);
            keysDown.Add(key);
            events.Add(new Event { type = EventType.KeyDown, keyCode = key });
        }

        public static void ReleaseKey(KeyCode key)
        {
            keysHeld.Remove(key);
            events.Add(new Event { type = EventType.KeyUp, keyCode = key });
        }

        public static void SetTouches(params Touch[] value)
        {
            currentTouches = value ?? new Touch[0];
        }

        // OnGUI puts y at the top of the screen.
        static Vector2 GuiPosition()
        {
            return new Vector2(mousePosition.x, Screen.height - mousePosition.y);
        }

        internal static List<Event> TakeEvents()
        {
            var taken = new List<Event>(events);
            events.Clear();
            return taken;
        }

        internal static void EndFrame()
        {
            for (int i = 0; i < 3; i++)
                down[i] = up[i] = false;
            keysDown.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            for (int i = 0; i < 3; i++)
                held[i] = false;
            keysHeld.Clear();
            events.Clear();
            currentTouches = new Touch[0];
            mousePosition = Vector3.zero;
        }
    }

    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
        KeyDown = 4,
        KeyUp = 5,
        Repaint = 7,
        Layout = 8,
        Used = 12
    }

    public class Event
    {
        public static Event current { get; set; }

        public EventType type { get; set; }
        public KeyCode keyCode { get; set; }
        public int button { get; set; }
        public Vector2 mousePosition { get; set; }

        public void Use()
        {
            type = EventType.Used;
        }
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1080 by 1920 until SetResolution changes it; Unity reports the real
        /// window or device size.
        /// </summary>
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        /// <summary>
        /// The value is fixed at 420 unless set; Unity reports the device's own value, and 0 when
        /// it is unknown.
        /// </summary>
        public static float dpi { get; set; } = 420f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        /// <summary>
        /// The new size applies at once, and the fullscreen argument is ignored; in Unity the
        /// switch takes effect only when the current frame ends.
        /// </summary>
        public static void SetResolution(int newWidth, int newHeight, bool fullscreen)
        {
            width = newWidth;
            height = newHeight;
        }

        internal static void Reset()
        {
            SetResolution(1080, 1920, true);
            dpi = 420f;
            orientation = ScreenOrientation.Portrait;
            sleepTimeout = SleepTimeout.SystemSetting;
        }
    }
}
