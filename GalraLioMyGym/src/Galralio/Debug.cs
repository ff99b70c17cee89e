/*
 * Wraps logging behind a swappable logger kept in a static field, so callers write GalraLio.Debug
 * much as they would Unity's Debug, while output goes wherever that logger sends it; DrawLine goes
 * straight to Unity.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace GalraLio
{
    public static class Debug
    {
        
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
            Logger.LogFormat(format, args);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Logger.LogFormat(format, args);
        }

        public static void LogException(Exception e)
        {
            Logger.LogException(e);
        }

        public static void DrawLine(Vector3 p0, Vector3 p1)
        {
            global::UnityEngine.Debug.DrawLine(p0, p1);
        }

        /// <summary>
        /// When no name is passed, C# fills in the caller's member name, so a call from Start logs
        /// "Start() start"; setting error sends it to the error channel instead.
        /// </summary>
        public static void LogMethodStart(bool error = false, [CallerMemberName] string methodName = "" )
        {
            if (error)
            {
                Logger.LogError($"{methodName}() start");
            }
            else
            {
                Logger.Log($"{methodName}() start");
            }
        }

        /// <summary>
        /// The logging methods read this field at each call, so replacing it redirects their later
        /// output.
        /// </summary>
        internal static ILogger Logger = new UnityLogger();
    }
}
