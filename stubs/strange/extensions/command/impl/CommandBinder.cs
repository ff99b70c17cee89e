// Stand-in for StrangeIoC (strange.extensions.command.impl): the signal command binder. Bind<S>()
// takes the signal S from the injection binder (binding it as a singleton if it is not bound yet, so
// the instance injected where it is dispatched is the one listened to) and listens to it. On dispatch
// the bound commands are built and injected (each value the signal carries is bound by its declared
// type for that injection only), then run together, or in sequence: the next one starts when the
// previous is released (at once when it did not Retain); Fail stops the sequence.
using System;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.command.api;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using strange.extensions.pool.impl;
using strange.extensions.signal.api;
using strange.framework.api;

namespace strange.extensions.command.impl
{
    public class CommandBinder : ICommandBinder
    {
        private readonly Dictionary<Type, CommandBinding> bindings = new Dictionary<Type, CommandBinding>();

        /// <summary>Commands of parallel bindings that are still running (retained).</summary>
        protected HashSet<ICommand> activeCommands = new HashSet<ICommand>();

        /// <summary>Commands of sequences that are still running, with their binding.</summary>
        protected Dictionary<ICommand, ICommandBinding> activeSequences = new Dictionary<ICommand, ICommandBinding>();

        /// <summary>Pools of the commands of Pooled bindings, by command type.</summary>
        protected Dictionary<Type, Pool> pools = new Dictionary<Type, Pool>();

        public bool usePooling { get; set; } = true;

        [Inject]
        public IInjectionBinder injectionBinder { get; set; }

        public ICommandBinding Bind<T>()
        {
            return Bind(typeof(T));
        }

        public ICommandBinding Bind(Type signalType)
        {
            CommandBinding binding;
            if (bindings.TryGetValue(signalType, out binding)) return binding;
            if (!typeof(IBaseSignal).IsAssignableFrom(signalType))
                throw new ArgumentException("commandBinder.Bind<" + signalType.FullName + ">(): not a signal type.");
            if (injectionBinder == null) throw new InvalidOperationException("The command binder has no injection binder.");

            var ib = injectionBinder as InjectionBinder;
            if (ib == null || ib.GetBinding(signalType, null) == null) injectionBinder.Bind(signalType).ToSingleton();
            var signal = (IBaseSignal)injectionBinder.GetInstance(signalType);

            binding = new CommandBinding(signalType, signal, ReactTo);
            bindings[signalType] = binding;
            signal.AddListener(binding.listener);
            return binding;
        }

        private void ReactTo(CommandBinding binding, object[] args)
        {
            if (binding.isOneOff)
            {
                binding.signal.RemoveListener(binding.listener);
                bindings.Remove(binding.signalType);
            }
            if (binding.commands.Count == 0) return;
            if (binding.isSequence)
            {
                next(binding, args, 0);
            }
            else
            {
                foreach (var type in binding.commands.ToArray()) invokeCommand(type, binding, args, 0);
            }
        }

        /// <summary>Runs the command at position depth of a sequence with the signal's values (data).</summary>
        protected void next(ICommandBinding binding, object data, int depth)
        {
            var b = (CommandBinding)binding;
            if (depth < b.commands.Count) invokeCommand(b.commands[depth], b, data, depth);
        }

        private void invokeCommand(Type type, CommandBinding binding, object data, int depth)
        {
            var command = createCommand(type, binding, data);
            command.sequenceId = depth;
            if (binding.isSequence) activeSequences[command] = binding;
            else activeCommands.Add(command);
            executeCommand(command);
            ReleaseCommand(command);
        }

        protected virtual void executeCommand(ICommand command)
        {
            if (command == null) return;
            command.Execute();
        }

        private ICommand createCommand(Type type, CommandBinding binding, object data)
        {
            var injector = injectionBinder.injector as Injector;
            if (injector == null) throw new InvalidOperationException("The injection binder has no injector that can build commands.");
            var args = data as object[] ?? new object[0];
            var types = binding.signal.GetTypes();
            // StrangeIoC's signal command binder reports this conflict as a SignalException. This
            // stub throws an InjectionException, so code that catches the former will not catch
            // this.
            if (types.Distinct().Count() != types.Count)
                throw new InjectionException("Signal " + binding.signalType.FullName + " carries two values of one type, so command " +
                                             type.FullName + " cannot receive them by type.");

            var temporary = new List<IInjectionBinding>();
            try
            {
                for (int i = 0; i < types.Count && i < args.Length; i++)
                {
                    var tb = (InjectionBinding)injectionBinder.Bind(types[i]).ToValue(args[i]);
                    tb.valueNeedsInjection = false;
                    temporary.Add(tb);
                }

                object instance;
                if (binding.isPooled && usePooling)
                {
                    Pool pool;
                    if (!pools.TryGetValue(type, out pool))
                    {
                        pool = new Pool { poolType = type, instanceProvider = new Provider(injector) };
                        pools[type] = pool;
                    }
                    instance = pool.GetInstance();
                    (instance as Command)?.Reset();
                }
                else
                {
                    instance = injector.CreateInstance(type);
                }
                var command = (ICommand)instance;
                var c = command as Command;
                if (c != null)
                {
                    c.injectionBinder = injectionBinder;
                    c.commandBinder = this;
                }
                injector.Inject(command, false);
                command.data = data;
                return command;
            }
            finally
            {
                foreach (var tb in temporary) ((InjectionBinding)tb).owner.Remove((InjectionBinding)tb);
            }
        }

        public virtual void ReleaseCommand(ICommand command)
        {
            if (command.retain) return;
            var type = command.GetType();
            if (usePooling && pools.ContainsKey(type)) pools[type].ReturnInstance(command);
            if (activeCommands.Contains(command))
            {
                activeCommands.Remove(command);
            }
            else if (activeSequences.ContainsKey(command))
            {
                var binding = activeSequences[command];
                var payload = command.data;
                activeSequences.Remove(command);
                next(binding, payload, command.sequenceId + 1);
            }
        }

        public virtual void Stop(ICommand command)
        {
            activeCommands.Remove(command);
            activeSequences.Remove(command);
            var type = command.GetType();
            if (usePooling && pools.ContainsKey(type)) pools[type].ReturnInstance(command);
        }

        private sealed class Provider : IInstanceProvider
        {
            private readonly Injector injector;

            public Provider(Injector injector)
            {
                this.injector = injector;
            }

            public object GetInstance(Type key)
            {
                return injector.CreateInstance(key);
            }
        }
    }
}
