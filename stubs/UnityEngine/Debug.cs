// Stand-in for the Unity engine (UnityEngine): Debug, printing log lines to the console (stdout),
// with "Warning:"/"Error:"/"Exception:" prefixes.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static void Write(string prefix, string message)
        {
            Console.Out.WriteLine(prefix + message);
            Console.Out.Flush();
        }
        static string Str(object message) { return message == null ? "Null" : message.ToString(); }
        static string Format(string format, object[] args) { return args == null || args.Length == 0 ? format : string.Format(format, args); }

        public static void Log(object message) { Write("", Str(message)); }
        public static void LogWarning(object message) { Write("Warning: ", Str(message)); }
        public static void LogError(object message) { Write("Error: ", Str(message)); }
        public static void LogException(Exception exception) { Write("Exception: ", Str(exception)); }
        public static void LogFormat(string format, params object[] args) { Write("", Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { Write("Warning: ", Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", Format(format, args)); }

        /// <summary>Pauses the editor in Unity; nothing to pause headless.</summary>
        public static void Break() { }
        /// <summary>
        /// Draws nothing in this stub, unlike Unity, which draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }
}
