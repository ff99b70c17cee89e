/*
 * Sets the game mode to MainGame through Game.SwitchGameMode, synchronously within Execute.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Logic.Core;

namespace GalraLio.MyGym.Strange.Commands.Technical.Reloading
{
    public class SwitchToMainModeCommand : Command
    {
        [Inject] public Game Game { get; set; }

        public override void Execute()
        {
            Game.SwitchGameMode(GameMode.MainGame);
        }
    }
}
