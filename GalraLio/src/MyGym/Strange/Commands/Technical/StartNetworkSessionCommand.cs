/*
 * Tries to start a network session, waiting five seconds between failed attempts, for as long as
 * the application is playing. Once a login returns OK, it initializes messaging and stops.
 */
using System.Threading.Tasks;
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Network;
using UnityEngine;

namespace GalraLio.MyGym.Strange.Commands.Technical
{
    public class StartNetworkSessionCommand : Command
    {
        [Inject] public Session Session { get; set; }
        [Inject] public Network.Messages.Messaging Messaging { get; set; }

        public override async void Execute()
        {
            Retain();
            // The loop also ends when play mode stops, so no retries outlive the session in the
            // editor.
            while (Application.isPlaying)
            {
                Task<LoginStatus> task = Session.TryStartSession();
                await task;
                
                // The first attempt releases the command, so the start goes on while it retries.
                if (retain) Release();
                if (task.Result == LoginStatus.OK)
                {
                    Messaging.Init();
                    break;
                }
                
                // With 5000 ms between tries, three failed logins mean about 15 seconds of waiting
                // before the fourth attempt.
                await Task.Delay(5000);
            }
        }
    }
}
