/*
 * Two-way save hook: restore from a SaveData, or build a new one.
 */
using GalraLio.MyGym.Logic.Core.Saves.Data;

namespace GalraLio.MyGym.Logic.Core
{
    public interface ISaver
    {
        void LoadFromSave(SaveData saveData);
        SaveData CreateSave();
    }
}
