/*
 * Ends the network session by calling Session.Logout synchronously; the command then finishes with
 * no retain.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Network;

namespace GalraLio.MyGym.Strange.Commands.Technical.Reloading
{
	public class LogOutFromSessionCommand : Command
	{
		[Inject]
		public Session Session
		{
			get;
			set;
		}

		public override void Execute()
		{
			Session.Logout();
		}
	}
}
