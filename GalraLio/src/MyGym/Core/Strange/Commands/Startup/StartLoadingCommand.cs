/*
 * Finds the scene's GameCoreBase and starts loading. It then has the GUI root's window set show
 * its default window.
 */
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.View.UI;
using strange.extensions.command.impl;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    public class StartLoadingCommand : Command
    {
        public override void Execute() {
            var gameCoreBase = UnityEngine.Object.FindObjectOfType<GameCoreBase>();
            gameCoreBase.StartLoading();
            UnityEngine.Object.FindObjectOfType<GUIRoot>().windows.OnShowDefault();
        }
    }
}
