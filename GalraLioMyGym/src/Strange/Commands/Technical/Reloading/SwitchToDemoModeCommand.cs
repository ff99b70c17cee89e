/*
 * Switches the game to the DemoLevel mode through the injected Game.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Logic.Core;

namespace GalraLio.MyGym.Strange.Commands.Technical.Reloading
{
    public class SwitchToDemoModeCommand : Command
    {
        [Inject] public Logic.Core.Game Game { get; set; }

        public override void Execute()
        {
            Game.SwitchGameMode(GameMode.DemoLevel);
        }
    }
}
