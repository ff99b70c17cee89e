using System;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;

namespace GalraLio.MyGym.Logic.Serialization
{
    /// <summary>
    /// Load order ranks for persistents; Highest is int.MaxValue, so nothing can rank above it.
    /// </summary>
    public enum Priority
    {
        /// <summary>The tutorial loads after the systems whose state it checks.</summary>
        Tutorial = 25,
        Low = 50,
        Simple = 100,
        /// <summary>Add-on installer of the wheel of fortune.</summary>
        WheelOfFortune = 300,
        High = 500,
        /// <summary>Add-on installers that add rooms come before the rest.</summary>
        AddonRooms = 600,
        Highest = int.MaxValue,
    }

    public enum SaveBehaviour
    {
        SaveDisabled,
        SaveEnabled
    }

    public enum ScheduledSaveType
    {
        SaveOnThisFrame,
        SaveSoon
    }

    /// <summary>
    /// Load lifecycle: OnPreLoad, then OnLoaded with the result, then OnPostLoad with the time
    /// passed since the save. OnLoadSkipped is the path taken when nothing is loaded.
    /// </summary>
    public interface IPersistent
    {
        Priority LoadPriority { get; }
        void OnPreLoad();
        void OnLoaded(bool success);
        void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC);
        void OnLoadSkipped();
        void InitDefaultData();
    }

    public interface IPersistentMulti
    {
        IPersistent[] Persistents { get; }
    }

    public interface IPersistent<T> : IPersistent where T : IComponentSave
    {
        T Serialize();
        /// <summary>
        /// Returns false when the save could not be applied.
        /// </summary>
        bool Deserialize(T save);
        
    }
}
