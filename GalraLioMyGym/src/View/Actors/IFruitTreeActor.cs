/*
 * Defines the string-keyed fruit tree actor: whether it is unlocked or can be unlocked, its unlock
 * level and cost, its fruit count against the maximum, and the regrowth timing. Init and
 * UpdateState pass the time left until the next regrowth as a TimeSpan, while regenEndNextTime
 * exposes that moment as a DateTime.
 */
using System;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors
{
    /// <summary>
    /// A juice bar fruit tree: locked or not, its fruit count and its regrowth timer.
    /// </summary>
    public interface IFruitTreeActor : IActor<string>
    {
        bool unlocked { get; }
        bool canUnlock { get; }
        int unlockLevel { get; }
        Cost unlockCost { get; }
        int numFruits { get; }
        int maxFruits { get; }
        TimeSpan regenTotalTime { get; }
        DateTime regenEndNextTime { get; }
        Sprite fruitTypeSprite { get; }
        void Init(IFruitTreeActorSharedDataProvider sharedDataProvider, RoomConductor roomConductor, DisplayMode displayMode, bool unlocked, bool canUnlock, int unlockLevel, Cost unlockCost, int numFruits, int maxFruits, TimeSpan regenTotalTime, TimeSpan regenNextTimeLeft);
        void UpdateState(bool unlocked, bool canUnlock, int numFruits, TimeSpan regenTotalTime, TimeSpan regenNextTimeLeft);
    }
}
