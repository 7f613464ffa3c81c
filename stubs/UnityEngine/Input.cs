/*
 * Stand-in for the Unity engine: Input. The host holds and releases keys; each frame gives the
 * keys held, pressed and released. GetButton reads the project's input settings: button name to
 * key, set by the start program.
 */
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None,
        A, B, C, D, I, M, O, P, S, V, W,
        UpArrow, DownArrow, LeftArrow, RightArrow,
        Escape
    }

    public static class Input
    {
        /// <summary>
        /// The input settings: each button name with the keys that press it.
        /// </summary>
        public static Dictionary<string, KeyCode[]> buttons = new Dictionary<string, KeyCode[]>();
        /// <summary>
        /// Keys the host holds down now; read at the start of the next frame.
        /// </summary>
        public static HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> now = new HashSet<KeyCode>();
        static HashSet<KeyCode> before = new HashSet<KeyCode>();

        internal static void Reset()
        {
            held.Clear();
            now.Clear();
            before.Clear();
        }

        internal static void NextFrame()
        {
            HashSet<KeyCode> t = before;
            before = now;
            now = t;
            now.Clear();
            now.UnionWith(held);
        }

        public static bool GetKey(KeyCode k)
        {
            return now.Contains(k);
        }

        public static bool GetKeyDown(KeyCode k)
        {
            return now.Contains(k) && !before.Contains(k);
        }

        public static bool GetKeyUp(KeyCode k)
        {
            return !now.Contains(k) && before.Contains(k);
        }

        public static bool GetButton(string name)
        {
            KeyCode[] keys;
            if (!buttons.TryGetValue(name, out keys))
            {
                return false;
            }
            for (int i = 0; i < keys.Length; i++)
            {
                if (now.Contains(keys[i]))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
