// Stand-in for Unity's Input and KeyCode: a key pressed through the driver is down during the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        A = 97,
    }

    public static class Input
    {
        static HashSet<KeyCode> next = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        internal static void Press(KeyCode key) => next.Add(key);
        internal static void BeginFrame() { down = next; next = new HashSet<KeyCode>(); }
        internal static void EndFrame() => down.Clear();
        internal static void Clear() { next.Clear(); down.Clear(); }
    }
}
