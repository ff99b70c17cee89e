/*
 * Replaces whatever save SaveHolder holds with a fresh InitialSaveData, so the save handed on is a
 * new, initial one.
 */
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup {
    public class PrepareInitialSaveCommand : strange.extensions.command.impl.Command {

        [Inject]
        public SaveHolder SaveHolder { get; set; }

        public override void Execute() { 
            this.SaveHolder.SetSave(new InitialSaveData());
        }
    }
}
