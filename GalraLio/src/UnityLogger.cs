/*
 * Implements ILogger by handing each call straight to Unity's console, so log output lands where
 * Unity shows it; subclasses can override the six message methods, but LogException is not
 * virtual.
 */
using System;

namespace GalraLio
{
    /// <summary>
    /// Default logger behind GalraLio.Debug; every member forwards its arguments unchanged to
    /// UnityEngine.Debug.
    /// </summary>
    public class UnityLogger : ILogger
    {
        /// <inheritdoc />
        public virtual void Log(object message)
        {
            // The full UnityEngine prefix is needed because, inside namespace GalraLio, a bare
            // Debug would resolve to GalraLio.Debug rather than Unity's class.
            UnityEngine.Debug.Log(message);
        }
        
        /// <inheritdoc />
        public virtual void LogWarning(object message)
        {
            UnityEngine.Debug.LogWarning(message);
        }
        
        /// <inheritdoc />
        public virtual void LogError(object message)
        {
            UnityEngine.Debug.LogError(message);
        }
        
        /// <inheritdoc />
        public virtual void LogFormat(string format, params object[] args)
        {
            // The params array is passed on as the same array, so Unity formats it with the
            // standard composite-format rules.
            UnityEngine.Debug.LogFormat(format ,args);
        }
        
        /// <inheritdoc />
        public virtual void LogWarningFormat(string format, params object[] args)
        {
            UnityEngine.Debug.LogWarningFormat(format ,args);
        }
        
        /// <inheritdoc />
        public virtual void LogErrorFormat(string format, params object[] args)
        {
            UnityEngine.Debug.LogErrorFormat(format ,args);
        }
        
        /// <inheritdoc />
        public void LogException(Exception e)
        {
            // Unity logs the exception as an error entry together with its stack trace.
            UnityEngine.Debug.LogException(e);
        }
    }
}
