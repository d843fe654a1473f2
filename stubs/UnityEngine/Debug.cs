// Stand-in for Unity's Debug: messages go to the current Console.Out.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static string Text(object message) => message == null ? "Null" : message.ToString();
        public static void Log(object message) => Console.Out.WriteLine(Text(message));
        public static void LogWarning(object message) => Console.Out.WriteLine("[Warning] " + Text(message));
        public static void LogError(object message) => Console.Out.WriteLine("[Error] " + Text(message));
    }
}
