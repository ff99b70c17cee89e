/*
 * Save data built from a parsing result or a model, overriding neither the local nor the initial
 * flag.
 */
namespace GalraLio.MyGym.Logic.Core.Saves.Data
{
    public class RemoteSaveData : SaveData
    {
        public RemoteSaveData(SaveParsingResult result) : base(result)
        {
        }
        public RemoteSaveData(SaveModel model) : base(model)
        {
        }
    }
}
