/*
 * Replaces the save held by SaveHolder with a new InitialSaveData instance, completing
 * synchronously within Execute.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    public class PrepareInitialSaveCommand : Command
    {
        [Inject]
        public SaveHolder SaveHolder { get; set; }

        public override void Execute()
        {
            SaveHolder.SetSave(new InitialSaveData());
        }
    }
}
