/*
 * One step of a CustomFlowBinder flow. It records the command types added through To. Join binds
 * them after the Emitter signal, in sequence, with a release command last. Ready and HasStart
 * track progress, and Guard stores an ID mask that IsSet tests against other ids.
 */
using System;
using System.Collections.Generic;
using strange.extensions.command.api;
using GalraLio.MyGym.Utils;

namespace GalraLio.MyGym.Core.Custom
{
    public class FlowModule
    {
        public Type Emitter;
        public ID Id;

        public volatile bool Ready;
        public volatile bool HasStart;

        private readonly List<Type> commands;
        private string _identifier;
        private ID _guard;

        public FlowModule(string identifier, Type signal,  ID id)
        {
            Id = id;
            Emitter = signal;
            _identifier = identifier;
            commands = new List<Type>();
        }

        public string StartKey => "Dynamic.StartupModule_" + _identifier;

        public string ReleaseKey => "Dynamic.ReleaseModule_" + _identifier;

        public void To<TCommand>() where TCommand : ICommand
        {
            commands.Add(typeof(TCommand));
        }

        public void Join(Type processor, ICommandBinder contextCommandBinder)
        {
            ICommandBinding binder = contextCommandBinder.Bind(Emitter);
            foreach (var type in commands) binder.To(type);
            // The release command is bound last and the whole binding runs in sequence, so it runs
            // only after the module's own commands.
            binder.To(TypeFactory.CreateType(ReleaseKey, processor, "Module")).InSequence();
        }

        public void Guard(ID mask)
        {
            _guard = mask;
        }

        public bool IsSet(ID id)
        {
            // True when mask and id share a bit: a mask of 6 matches an id of 4, but not an id of
            // 8.
            return (_guard & id) != 0;
        }
    }
}
