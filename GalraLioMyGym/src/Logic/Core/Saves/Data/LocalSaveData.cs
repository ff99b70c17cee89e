/*
 * Save data with IsLocalSave true, built either from a parsing result or from a save model.
 */
namespace GalraLio.MyGym.Logic.Core.Saves.Data
{
    public class LocalSaveData : SaveData
    {
        public override bool IsLocalSave => true;

        public LocalSaveData(SaveParsingResult result) : base(result)
        {
        }

        public LocalSaveData(SaveModel model) : base(model)
        {
        }
    }
}
