/*
 * Ends the network session by calling Logout on the injected Session.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Network;

namespace GalraLio.MyGym.Strange.Commands.Technical.Reloading
{
    public class LogOutFromSessionCommand : Command
    {
        [Inject] public Core.Network.Session Session { get; set; }

        public override void Execute()
        {
            Session.Logout();
        }
    }
}
