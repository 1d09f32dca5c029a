// Stand-in for the game engine's Input: keys, buttons and raw axes set through EngineLoop (PressKey,
// ReleaseKey, SetAxis, SetMousePosition); a key is "down" in the first frame after it is pressed and "up"
// in the first frame after it is released.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CursorLockMode { None, Locked, Confined }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> down = new HashSet<KeyCode>();
        static HashSet<KeyCode> up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pendingDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pendingUp = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; internal set; }

        internal static void Press(KeyCode key)
        {
            pendingDown.Add(key);
        }

        internal static void Release(KeyCode key)
        {
            pendingUp.Add(key);
        }

        internal static void NextFrame()
        {
            down = new HashSet<KeyCode>(pendingDown.Where(k => !held.Contains(k)));
            held.UnionWith(pendingDown);
            // a key pressed and released between two frames is released one frame later
            up = new HashSet<KeyCode>(pendingUp.Where(k => held.Contains(k) && !pendingDown.Contains(k)));
            held.ExceptWith(up);
            pendingUp.ExceptWith(up);
            pendingDown.Clear();
        }

        internal static void Reset()
        {
            held.Clear();
            down.Clear();
            up.Clear();
            pendingDown.Clear();
            pendingUp.Clear();
            axes.Clear();
            mousePosition = Vector3.zero;
        }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

        public static float GetAxisRaw(string axisName)
        {
            float v;
            return axes.TryGetValue(axisName, out v) ? v : 0f;
        }

        public static float GetAxis(string axisName)
        {
            return GetAxisRaw(axisName);
        }
    }
}
