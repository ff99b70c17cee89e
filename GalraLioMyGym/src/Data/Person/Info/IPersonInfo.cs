/*
 * Exposes a character's identity, state, position, appearance, room, current exercise and flags as
 * get-only properties, plus a method that returns its ICharacterActor. Holders of this interface
 * can read a character but cannot change it through the interface.
 */
using System;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actors;

namespace GalraLio.MyGym.Data.Person.Info
{
    /// <summary>What the views and other systems may read of a character.</summary>
    public interface IPersonInfo
    {
        int id { get; }
        string name { get; }
        PersonState state { get; }
        RoomCoordinates position { get; }
        float heading { get; }
        PersonAppearance appearance { get; }
        string roomName { get; }
        RoomType roomType { get; }

        int workoutEquipmentId { get; }
        Exercise workoutExercise { get; }
        /// <summary>
        /// exerciseTotalTime is a float length, while exerciseEndTime and spawnTime are DateTime
        /// points in time.
        /// </summary>
        float exerciseTotalTime { get; }
        DateTime exerciseEndTime { get; }
        DateTime spawnTime { get; }

        bool isTraining { get; }
        bool isNotLeavingOrDead { get; }
        bool isSelectable { get; }
        bool isPlayerControllable { get; }
        bool canBeTrainedByPlayer { get; }
        bool useExtendedIdleAnimation { get; }
        int stoppedAvoidanceDelta { get; }

        /// <summary>The character's view in the scene (its portrait, animations).</summary>
        ICharacterActor GetActor();
    }
}
