/*
 * Finds the first active BridgeBinder.PresenterSpawner in the loaded scenes and has it add its
 * presenters, synchronously within Execute.
 */
using strange.extensions.command.impl;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    using UnityEngine;

    public class InitPresentersCommand : Command
    {
        public override void Execute()
        {
            BridgeBinder.PresenterSpawner spawner = Object.FindObjectOfType<BridgeBinder.PresenterSpawner>();
            spawner.AddPresenters();
        }
    }
}
