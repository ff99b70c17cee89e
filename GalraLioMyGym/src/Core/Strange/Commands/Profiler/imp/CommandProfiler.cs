/*
 * Measures how long each command takes, using an injected time observer. StartWatch stores a start
 * time point per command instance; CheckPointWatch turns the elapsed run and pause time into a log
 * entry, optionally prints it to the Unity console, and drops the watch unless the command is
 * retained. A retained command is checkpointed twice: once when it retains, timed from its start
 * and labelled retrain, and again on release, timed from the retain point and labelled release.
 * Logs build up until ToClear swaps them out.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using strange.extensions.command.api;
using GalraLio.MyGym.Core.Custom.api;
using GalraLio.MyGym.Core.Strange.Commands.Profiler.api;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Profiler.imp
{
    public class CommandProfiler : ICommandProfiler
    {
        [Inject] public ITimeObserver TimeObserver { get; set; }
        
        /// <summary>
        /// Open watches keyed by command instance.
        /// </summary>
        private readonly Dictionary<ICommand, CommandTimePoint> stack = new Dictionary<ICommand, CommandTimePoint>();
        public float WarningTime { private get; set; } = 0.5f;
        public bool PrintToConsole { private get; set; }

        public List<ICommandLog> Logs { get; private set; } = new List<ICommandLog>();

        /// <summary>
        /// Swaps in a new empty list and returns the old one, so each read yields only logs
        /// recorded since the previous read.
        /// </summary>
        public List<ICommandLog> ToClear
        {
            get
            {
                var toClear = Logs;
                Logs = new List<ICommandLog>();
                return toClear;
            }
        }

        public void StartWatch(ICommand command)
        {
            // A command already being watched keeps its first start point; the repeat call only
            // warns.
            if (stack.ContainsKey(command))
            {
                Debug.LogWarning($"Already [{command}]");
                return;
            }

            stack[command] = new CommandTimePoint(TimeObserver.CurrentTimePoint());
        }

        public void CheckPointWatch(ICommand command)
        {
            if (stack.TryGetValue(command, out var timePoint))
            {
                // Label is release if a retain point was already stored, otherwise retrain for a
                // retained command, otherwise execute.
                string react = timePoint.HasRetain ? "release" : command.retain ? "retrain" : "execute";
                ITimePoint elapsedTimePoint;

                if (command.retain)
                {
                    // Stores the retain moment for the later release checkpoint, while this step's
                    // elapsed time still counts from the start.
                    timePoint.timeRetain = TimeObserver.CurrentTimePoint();
                    elapsedTimePoint = TimeObserver.ElapsedTimePoint(timePoint.timeSince);
                }
                else
                {
                    // After a retain, only the time since retaining is measured, so the release
                    // entry excludes time already reported.
                    elapsedTimePoint =
                        TimeObserver.ElapsedTimePoint(timePoint.HasRetain ? timePoint.timeRetain : timePoint.timeSince);
                }

                Logs.Add(new CommandLog(command.ToString(), elapsedTimePoint.TimeSince,
                    elapsedTimePoint.TimePause, react));

                if (PrintToConsole)
                {
                    var stringBuilder =
                        new StringBuilder(elapsedTimePoint.TimeSince.ToString("N2", CultureInfo.InvariantCulture))
                            .Append("s ");

                    // Entries at or above WarningTime, 0.5 s by default, print as warnings: 0.49 s
                    // is logged normally, 0.5 s as a warning.
                    if (elapsedTimePoint.TimeSince < WarningTime)
                    {
                        Debug.Log(stringBuilder.Append("<color=green>")
                            .Append("[")
                            .Append(command)
                            .Append("]</color> ")
                            .Append(react));
                    }
                    else
                    {
                        Debug.LogWarning(stringBuilder.Append("<color=brown>")
                            .Append("[")
                            .Append(command)
                            .Append("]</color> ")
                            .Append(react));
                    }
                }

                // Retained commands keep their watch so the release checkpoint can still find the
                // start and retain points.
                if (!command.retain)
                {
                    stack.Remove(command);
                }
            }
            else
            {
                // A checkpoint without a matching StartWatch produces no log, only this warning.
                Debug.LogWarning($"Unset  <color=red>[{command}]</color>");
            }
        }
    }
    
    /// <summary>
    /// Immutable log entry; time and pause come from the observer's elapsed point.
    /// </summary>
    struct CommandLog : ICommandLog
    {
        public CommandLog(string command, float time, float pause, string react)
        {
            name = command;
            this.time = time;
            this.react = react;
            this.pause = pause;
        }

        public string name { get; }
        public float time { get; }
        public float pause { get; }
        public string react { get; }
    }

    /// <summary>
    /// Start point of a watch plus the optional retain point set on the first retained checkpoint.
    /// </summary>
    class CommandTimePoint
    {
        public ITimePoint timeRetain;
        public readonly ITimePoint timeSince;

        public CommandTimePoint(ITimePoint timeSincePointPoint) => timeSince = timeSincePointPoint;
        public bool HasRetain => timeRetain != null;
    }
}
