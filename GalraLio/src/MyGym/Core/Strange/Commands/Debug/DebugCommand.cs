/*
 * A base command whose sealed Execute calls DebugAction, which is marked Conditional on DEBUG, so
 * the call is compiled out when DEBUG is not defined.
 */
using System.Diagnostics;
using strange.extensions.command.impl;

namespace GalraLio.MyGym.Core.Strange.Commands.Debug
{
	public abstract class DebugCommand : Command
	{
		public sealed override void Execute() { DebugAction(); }

		[Conditional("DEBUG")] // Execute in debug mode only
		protected abstract void DebugAction();
	}
}
