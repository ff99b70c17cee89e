/*
 * Save data with IsInitial true, built from SaveParsingResult.Empty instead of parsed input.
 */
namespace GalraLio.MyGym.Logic.Core.Saves.Data
{
    public class InitialSaveData : SaveData
    {
        public override bool IsInitial => true;
        public InitialSaveData() : base(SaveParsingResult.Empty)
        {
        }
    }
}
