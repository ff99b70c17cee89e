/*
 * An immutable record of whether the save is the initial one, and of the last save date, which may
 * be absent.
 */
using System;

namespace Logic.FacadesBase
{
    public sealed class GameStartedData
    {
        public readonly bool IsInitialSave;
        public readonly DateTime? LastSaveDate;

        public GameStartedData(bool isInitialSave, DateTime? lastSaveDate)
        {
            IsInitialSave = isInitialSave;
            LastSaveDate = lastSaveDate;
        }
    }
}
