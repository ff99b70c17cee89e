/*
 * Turns saving back on, but only in main mode. It re-enables local auto-save, then dispatches that
 * saving is enabled in the initial blocking context, and finally requests a save on this same
 * frame.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Serialization;

namespace GalraLio.MyGym.Core.Strange.Commands.Technical
{
    // т.к. если сохранения на каком-то из стейтов блокируются, то после
    // прохождения через все стейты их необходимо разблокировать
    public class UnblockSavesCommand : Command
    {
        [Inject]
        public LocallySavedData LocallySavedData { get; set; }
        
        [Inject]
        public SaveRequested SaveRequested { get; set; }
        
        [Inject]
        public ChangeSaveBehaviour ChangeSaveBehaviour { get; set; }

        [Inject] public Logic.Core.Game Game { get; set; }
        
        public override void Execute()
        {
            // Outside main mode the command fails and nothing is re-enabled. In a Strange
            // sequence, a failure stops the commands that follow.
            if (!Game.IsInMainMode)
            {
                Fail();
                return;
            }
            
            LocallySavedData.EnableAutoSave();
            ChangeSaveBehaviour.Dispatch(SaveBehaviour.SaveEnabled, SaveBlockingContext.Initial);
            SaveRequested.Dispatch(SaveType.OnThisFrame);
        }
    }
}
