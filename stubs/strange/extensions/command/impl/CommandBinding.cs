// Stand-in for StrangeIoC (strange.extensions.command.impl): the commands bound to one signal type,
// run together (default) or one after another (InSequence), once only (Once) and from a pool (Pooled).
using System;
using System.Collections.Generic;
using strange.extensions.command.api;
using strange.extensions.signal.api;

namespace strange.extensions.command.impl
{
    public class CommandBinding : ICommandBinding
    {
        internal readonly List<Type> commands = new List<Type>();
        internal readonly Action<IBaseSignal, object[]> listener;

        public CommandBinding(Type signalType, IBaseSignal signal, Action<CommandBinding, object[]> react)
        {
            this.signalType = signalType;
            this.signal = signal;
            listener = (s, args) => react(this, args);
        }

        public Type signalType { get; private set; }

        public IBaseSignal signal { get; private set; }

        public bool isSequence { get; private set; }

        public bool isOneOff { get; private set; }

        public bool isPooled { get; private set; }

        public ICommandBinding To<T>()
        {
            return To(typeof(T));
        }

        /// <summary>
        /// StrangeIoC's binding stores any value passed to To without checking it. This stub throws
        /// at bind time when the value is not a command type.
        /// </summary>
        public ICommandBinding To(object commandType)
        {
            var type = commandType as Type;
            if (type == null || !typeof(ICommand).IsAssignableFrom(type))
                throw new ArgumentException("Bind<" + signalType.Name + ">().To(" + commandType + "): not a command type.");
            commands.Add(type);
            return this;
        }

        public ICommandBinding InSequence()
        {
            isSequence = true;
            return this;
        }

        public ICommandBinding InParallel()
        {
            isSequence = false;
            return this;
        }

        public ICommandBinding Once()
        {
            isOneOff = true;
            return this;
        }

        public ICommandBinding Pooled()
        {
            isPooled = true;
            return this;
        }
    }
}
