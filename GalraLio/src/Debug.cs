/*
 * Static logging facade that forwards each log, warning, error, format and exception call
 * unchanged to the replaceable Logger, which is a UnityLogger by default.
 */
using System;

namespace GalraLio
{
    public static class Debug
    {
        /// <summary>
        /// Public static field: assigning another ILogger redirects every call below. Inside
        /// GalraLio this class shadows UnityEngine.Debug.
        /// </summary>
        public static ILogger Logger = new UnityLogger();

        /// <summary>
        /// Each method reads Logger at call time, so a reassignment applies to every later call; if
        /// Logger is null, each call throws NullReferenceException.
        /// </summary>
        public static void Log(object message)
        {
            Logger.Log(message);
        }

        public static void LogWarning(object message)
        {
            Logger.LogWarning(message);
        }

        public static void LogError(object message)
        {
            Logger.LogError(message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Logger.LogFormat(format, args);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            Logger.LogWarningFormat(format ,args);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Logger.LogErrorFormat(format ,args);
        }

        public static void LogException(Exception e)
        {
            Logger.LogException(e);
        }        
    }
}
