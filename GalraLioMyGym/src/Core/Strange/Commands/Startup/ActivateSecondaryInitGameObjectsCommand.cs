/*
 * Turns on the scene objects tagged "SecondaryInit" by dispatching one activation request through
 * the SetGameObjectActiveStateByTag signal, whose handlers do the search and activation.
 */
using GalraLio.MyGym.Core.Strange.Commands.Technical;
using GalraLio.MyGym.Core.Strange.Signals;
using strange.extensions.command.impl;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    public class ActivateSecondaryInitGameObjectsCommand : Command
    {
        [Inject]
        public SetGameObjectActiveStateByTag SetGameObjectActiveStateByTag { get; set; }

        public override void Execute()
        {
            SetGameObjectActiveStateByTag.Dispatch(new SetGameObjectActiveStateByTagRequest
            {
                ActivationState = true,
                Tag = "SecondaryInit"
            });
        }
    }
}
