/*
 * Switches the game to the MainGame mode through the injected Game.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Logic.Core;

namespace GalraLio.MyGym.Strange.Commands.Technical.Reloading
{
    public class SwitchToMainModeCommand : Command
    {
        [Inject] public Logic.Core.Game Game { get; set; }

        public override void Execute()
        {
            Game.SwitchGameMode(GameMode.MainGame);
        }
    }
}
