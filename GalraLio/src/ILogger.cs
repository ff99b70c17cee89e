/*
 * A logging sink with plain, warning and error levels, each in object and format-string forms,
 * plus exceptions.
 */
using System;

namespace GalraLio
{
	public interface ILogger
	{
		void Log(object message);
		void LogWarning(object message);
		void LogError(object message);
		void LogFormat(string format, params object[] args);
		void LogWarningFormat(string format, params object[] args);
		void LogErrorFormat(string format, params object[] args);
		void LogException(Exception e);
	}
}
