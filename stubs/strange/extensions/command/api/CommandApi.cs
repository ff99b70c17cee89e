// Stand-in for StrangeIoC (strange.extensions.command.api): commands and the binder that runs them
// when a signal is dispatched.
using System;

namespace strange.extensions.command.api
{
    public interface ICommand
    {
        void Execute();
        void Retain();
        void Release();
        void Fail();

        /// <summary>True between Retain and Release: the command is still working.</summary>
        bool retain { get; }

        /// <summary>The values the signal carried; passed on to the next command of a sequence.</summary>
        object data { get; set; }

        /// <summary>The command's place in its sequence (0 for the first).</summary>
        int sequenceId { get; set; }
    }

    public interface ICommandBinding
    {
        ICommandBinding To<T>();
        ICommandBinding To(object commandType);
        ICommandBinding InSequence();
        ICommandBinding InParallel();
        ICommandBinding Once();
        ICommandBinding Pooled();
    }

    public interface ICommandBinder
    {
        /// <summary>Binds a signal type; its instance becomes a singleton of the injection binder.</summary>
        ICommandBinding Bind<T>();
        ICommandBinding Bind(Type signalType);

        /// <summary>Called when Execute returns and when a retained command is released.</summary>
        void ReleaseCommand(ICommand command);

        /// <summary>Stops a failed command: a sequence it belongs to goes no further.</summary>
        void Stop(ICommand command);
    }
}
