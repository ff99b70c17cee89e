/*
 * Timing view of a process: its end time, total time and time left.
 */
using System;

namespace GalraLio.MyGym.Logic.Common.SkipLogic
{
	public interface ITimedProcess
	{
		DateTime EndTime { get; }
		float TotalTime { get; }
		float TimeLeft { get; }
	}
}
