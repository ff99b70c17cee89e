/*
 * Re-enables saving and asks for an immediate save, except in demo mode, where the command does
 * nothing.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core;

namespace GalraLio.MyGym.Strange.Commands.Technical
{
    public class TryUnblockSavesCommand : Command
    {
        #region Dependencies

        [Inject] public LocallySavedData LocallySavedData { get; set; }
        [Inject] public SaveRequested SaveRequested { get; set; }
        [Inject] public ChangeSaveBehaviour ChangeSaveBehaviour { get; set; }
        [Inject] public Game Game { get; set; }

        #endregion


        #region Commands execution

        public override void Execute()
        {
            if (Game.IsInDemoMode)
                return;

            // Saving is switched back on in LocallySavedData and through the ChangeSaveBehaviour
            // signal with the Initial blocking context before the save request goes out. That way
            // the OnThisFrame save is dispatched only after both have been told saving is enabled.
            LocallySavedData.EnableAutoSave();

            ChangeSaveBehaviour.Dispatch(SaveBehaviour.SaveEnabled, SaveBlockingContext.Initial);
            SaveRequested.Dispatch(SaveType.OnThisFrame);
        }

        #endregion
    }
}
