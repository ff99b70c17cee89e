/*
 * Command binder that hooks the profiler into Strange's command lifecycle. executeCommand starts a
 * watch just before each command runs, and ReleaseCommand records a checkpoint as the command is
 * released, returned to its pool or advanced in a sequence. A retained command gets only a
 * checkpoint here, without being released.
 */
using System;
using System.Collections.Generic;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.context.api;
using GalraLio.MyGym.Core.Strange.Commands.Profiler.api;
using Object = System.Object;

namespace GalraLio.MyGym.Core.Strange.Commands.Profiler.imp
{
    public class CommandBinderProfiler : CommandBinder
    {
        [Inject] public ICommandProfiler CommandProfiler { get; set; }
        

        public override void ReleaseCommand(ICommand command)
        {
            if (!command.retain)
            {
                var type = command.GetType();
                if (usePooling && pools.ContainsKey(type))
                {
                    pools[type].ReturnInstance(command);
                    // A pooled command that is neither active nor in a sequence reaches no branch
                    // below, so its checkpoint is recorded here; active or sequenced ones are
                    // recorded below instead, avoiding a double entry.
                    if (!activeCommands.Contains(command) && !activeSequences.ContainsKey(command))
                        stopWatchExecute(command);
                }

                if (activeCommands.Contains(command))
                {
                    stopWatchExecute(command);
                    activeCommands.Remove(command);
                }
                else if (activeSequences.ContainsKey(command))
                {
                    stopWatchExecute(command);
                    var ci = activeSequences[command];
                    var payload = command.data;
                    activeSequences.Remove(command);
                    // The sequence advances only after the checkpoint, so this command's log is
                    // written before the next command's watch starts.
                    next(ci, payload, command.sequenceId + 1);
                }
            }
            else
            {
                // For a retained command this records its retain step while the command stays
                // alive.
                stopWatchExecute(command);
            }
        }

        protected override void executeCommand(ICommand command)
        {
            if (command == null) return;
            // The watch must start before Execute so the measured time covers the command's own
            // work.
            CommandProfiler.StartWatch(command);
            command.Execute();
        }
        
        private void stopWatchExecute(ICommand command)
        {
            CommandProfiler.CheckPointWatch(command);
        }
    }
}
