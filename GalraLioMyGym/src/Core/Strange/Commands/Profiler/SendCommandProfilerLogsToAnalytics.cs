/*
 * Strange command that drains the profiler's collected command logs and reports each one to
 * analytics as a CommandProfiler game event.
 */
using System;
using System.Linq;
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Commands.Profiler.api;

namespace GalraLio.MyGym.Core.Strange.Commands.Profiler
{
    public class SendCommandProfilerLogsToAnalytics : Command
    {
        [Inject] public IAnalytics Analytics { get; set; }
        [Inject] public ICommandProfiler Profiler { get; set; }

        public override void Execute()
        {
            // Reading ToClear hands over the current log list and leaves the profiler a fresh one,
            // so each log is sent once.
            foreach (var log in Profiler.ToClear)
            {
                // Only the last dot-separated part of the name is kept, so A.B.Foo becomes Foo,
                // and time and pause are rounded to whole values.
                Analytics.GameEvent("CommandProfiler",
                    new GameEventParam("Command", log.name.Split('.').Last()),
                    new GameEventParam("State", log.react),
                    new GameEventParam("Time", Math.Round(log.time)),
                    new GameEventParam("Pause", Math.Round(log.pause))
                );
            }
        }
    }
}
