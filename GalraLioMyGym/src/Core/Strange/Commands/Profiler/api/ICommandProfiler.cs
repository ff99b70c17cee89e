/*
 * Contract for timing commands: StartWatch opens a measurement, CheckPointWatch records one into
 * Logs, and ToClear hands the logs over.
 */
using System.Collections.Generic;
using strange.extensions.command.api;

namespace GalraLio.MyGym.Core.Strange.Commands.Profiler.api
{
    public interface ICommandProfiler
    {
        float WarningTime { set; }
        bool PrintToConsole { set; }

        List<ICommandLog> Logs { get; }
        List<ICommandLog> ToClear { get; }

        void StartWatch(ICommand command);
        void CheckPointWatch(ICommand command);
    }
}
