/*
 * Base for debug-only commands: DebugAction is Conditional on DEBUG, so without that symbol
 * Execute compiles to nothing.
 */
using System.Diagnostics;
using strange.extensions.command.impl;

namespace GalraLio.MyGym.Core.Strange.Commands.Dbg
{
    public abstract class DebugCommand : Command
    {
        [Conditional("DEBUG")]
        protected abstract void DebugAction();

        public sealed override void Execute()
        { DebugAction(); }
    }
}
