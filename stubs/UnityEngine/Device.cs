// Stand-in for the Unity engine (UnityEngine): Screen, Input, SystemInfo and QualitySettings of a
// headless player. The screen has a fixed size that a test or the player stand-in may change; the
// input state is held here and may be set by the player stand-in (nothing is pressed by default;
// its one finger, SetTouch, is a touch and the mouse's left button, as Unity simulates the mouse
// with touches).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 326f;
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Return = 13, Escape = 27, O = 111,
        LeftShift = 304, LeftAlt = 308, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    /// <summary>Input state of the headless player: held here, settable by the player stand-in.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        static readonly HashSet<string> s_Buttons = new HashSet<string>();
        static readonly HashSet<string> s_ButtonsDown = new HashSet<string>();
        static readonly HashSet<string> s_ButtonsUp = new HashSet<string>();

        public static Vector3 mousePosition { get; set; }
        public static bool mousePresent { get; set; }
        public static bool touchSupported { get; set; }
        public static string inputString { get; set; } = "";
        static readonly List<Touch> s_Touches = new List<Touch>();

        /// <summary>The fingers on the screen: none, or the player stand-in's one (SetTouch).</summary>
        public static int touchCount { get { return s_Touches.Count; } }
        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= s_Touches.Count) throw new ArgumentException("Index out of bounds.");
            return s_Touches[index];
        }

        /// <summary>
        /// Puts the player stand-in's finger on the screen at a point, moves it there when it is
        /// already down, or lifts it (null). Unity simulates the mouse with touches: the finger is
        /// also the mouse's left button, and the mouse is where the finger is.
        /// </summary>
        public static void SetTouch(Vector2? position)
        {
            if (position == null)
            {
                if (s_Touches.Count == 0) return;
                s_Touches.Clear();
                SetKey(KeyCode.Mouse0, false);
                return;
            }
            var at = position.Value;
            bool began = s_Touches.Count == 0;
            var touch = new Touch
            {
                fingerId = 0,
                position = at,
                deltaPosition = began ? Vector2.zero : at - s_Touches[0].position,
                phase = began ? TouchPhase.Began : TouchPhase.Moved
            };
            s_Touches.Clear();
            s_Touches.Add(touch);
            mousePosition = at;
            if (began) SetKey(KeyCode.Mouse0, true);
        }
        public static bool anyKey { get { return s_Held.Count > 0 || s_Buttons.Count > 0; } }

        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
        public static bool GetMouseButton(int button) { return s_Held.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return s_Down.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return s_Up.Contains(KeyCode.Mouse0 + button); }
        public static bool GetButton(string buttonName) { return s_Buttons.Contains(buttonName); }
        public static bool GetButtonDown(string buttonName) { return s_ButtonsDown.Contains(buttonName); }
        public static bool GetButtonUp(string buttonName) { return s_ButtonsUp.Contains(buttonName); }
        /// <summary>No pointer or stick moves headless.</summary>
        public static float GetAxis(string axisName) { return 0f; }

        /// <summary>Presses (true) or releases (false) a key for the next frame (player stand-in, tests).</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && s_Held.Add(key)) s_Down.Add(key);
            if (!pressed && s_Held.Remove(key)) s_Up.Add(key);
        }
        /// <summary>Presses (true) or releases (false) a virtual button such as "Cancel".</summary>
        public static void SetButton(string buttonName, bool pressed)
        {
            if (pressed && s_Buttons.Add(buttonName)) s_ButtonsDown.Add(buttonName);
            if (!pressed && s_Buttons.Remove(buttonName)) s_ButtonsUp.Add(buttonName);
        }

        /// <summary>Ends the frame for the input: "down" and "up" states last one frame.</summary>
        internal static void EndFrame()
        {
            s_Down.Clear(); s_Up.Clear(); s_ButtonsDown.Clear(); s_ButtonsUp.Clear();
            // A finger that stays down is still in the next frame.
            for (int i = 0; i < s_Touches.Count; i++)
                s_Touches[i] = new Touch { fingerId = s_Touches[i].fingerId, position = s_Touches[i].position, phase = TouchPhase.Stationary };
        }
    }

    public static class SystemInfo
    {
        static string s_Id;
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }

        /// <summary>A stable id of this installation, kept in persistentDataPath/device_id.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_Id != null) return s_Id;
                var path = System.IO.Path.Combine(Application.persistentDataPath, "device_id");
                try
                {
                    if (System.IO.File.Exists(path)) s_Id = System.IO.File.ReadAllText(path).Trim();
                    if (string.IsNullOrEmpty(s_Id))
                    {
                        s_Id = Guid.NewGuid().ToString("N");
                        System.IO.File.WriteAllText(path, s_Id);
                    }
                }
                catch (Exception) { s_Id = s_Id ?? Guid.NewGuid().ToString("N"); }
                return s_Id;
            }
        }
    }

    public static class QualitySettings
    {
        public static int asyncUploadTimeSlice { get; set; } = 2;
        public static int qualityLevel { get; private set; }
        public static void SetQualityLevel(int index) { qualityLevel = index; }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { qualityLevel = index; }
    }
}
