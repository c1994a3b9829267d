// Stand-in for the Unity engine: Input, whose state the host sets.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Keys, buttons, axes and mouse as set by the host; a press or release shows for the next frame only.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, int> s_keyDown = new Dictionary<KeyCode, int>();
        static readonly HashSet<string> s_buttons = new HashSet<string>();
        static readonly Dictionary<string, int> s_buttonDown = new Dictionary<string, int>();
        static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();

        // ---- host setters ----
        /// <summary>Host: presses or releases a key (GetKeyDown/Up are true during the next frame).</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down == s_keys.Contains(key)) return;
            if (down) { s_keys.Add(key); s_keyDown[key] = Time.frameCount + 1; }
            else s_keys.Remove(key);
        }

        /// <summary>Host: presses or releases a virtual button.</summary>
        public static void SetButton(string name, bool down)
        {
            if (down == s_buttons.Contains(name)) return;
            if (down) { s_buttons.Add(name); s_buttonDown[name] = Time.frameCount + 1; }
            else s_buttons.Remove(name);
        }
        /// <summary>Host: sets an axis value (GetAxis returns it).</summary>
        public static void SetAxis(string name, float value) => s_axes[name] = value;

        public static bool GetKey(KeyCode key) => s_keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_keyDown.TryGetValue(key, out var f) && f == Time.frameCount;
        public static bool GetButtonDown(string name) => s_buttonDown.TryGetValue(name, out var f) && f == Time.frameCount;
        public static float GetAxis(string name) => s_axes.TryGetValue(name, out var v) ? v : 0f;

        internal static void Reset()
        {
            s_keys.Clear(); s_keyDown.Clear(); s_buttons.Clear(); s_buttonDown.Clear(); s_axes.Clear();
        }
    }
}
