// Stand-in for StrangeIoC (strange.extensions.command.impl): the base of the game's commands. A
// command is built and injected for each dispatch (the signal's values injected by their types), runs
// Execute, and is done when Execute returns unless it called Retain; then it is done at Release.
// Fail stops the sequence it belongs to.
using System;
using strange.extensions.command.api;
using strange.extensions.injector.api;

namespace strange.extensions.command.impl
{
    public class Command : ICommand
    {
        public IInjectionBinder injectionBinder { get; set; }

        public ICommandBinder commandBinder { get; set; }

        public bool retain { get; private set; }

        public object data { get; set; }

        public int sequenceId { get; set; }

        public virtual void Execute()
        {
            throw new NotImplementedException(GetType().FullName + " must override Execute.");
        }

        public void Retain()
        {
            retain = true;
        }

        public void Release()
        {
            retain = false;
            commandBinder?.ReleaseCommand(this);
        }

        public void Fail()
        {
            retain = false;
            commandBinder?.Stop(this);
        }

        internal void Reset()
        {
            retain = false;
            data = null;
            sequenceId = 0;
        }
    }
}
