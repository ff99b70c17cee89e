/*
 * Finds the BridgeBinder component in the loaded scene and has it add its presentation prefabs, as
 * one startup step.
 */
using strange.extensions.command.impl;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    public class InitLogicPresenterPairsCommand : Command
    {
        public override void Execute() {
            var bbinder = UnityEngine.Object.FindObjectOfType<BridgeBinder.BridgeBinder>();
            bbinder.AddPresentationPrefabs();
        }
    }
}
