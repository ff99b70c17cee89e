using System;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Rooms;
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data.Person
{
    /// <summary>
    /// Saved state of one character: who it is, where it stands and what exercise it is doing.
    /// The subclasses add what each kind of character needs.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class PersonData
    {
        public const int InvalidId = -1;

        [JsonProperty] public int id = InvalidId;
        [JsonProperty] public int level;
        [JsonProperty] public string name;
        [JsonProperty] public RoomType roomName;
        [JsonProperty] public PersonState state = PersonState.Spawned;
        [JsonProperty] public RoomCoordinates position = RoomCoordinates.InvalidPosition;
        [JsonProperty] public float heading;
        [JsonProperty] public PersonAppearance appearance;
        [JsonProperty] public DateTime spawnTime;

        [JsonProperty] public int workoutEquipmentId = EquipmentData.InvalidId;
        [JsonProperty] public Exercise workoutExercise;
        [JsonProperty] public ExerciseInitiator exerciseInitiator;
        [JsonProperty] public float exerciseTotalTime;
        [JsonProperty] public DateTime exerciseEndTime = DateTime.MinValue;

        public PersonData(int id, int level, RoomType roomName)
        {
            this.id = id;
            this.level = level;
            this.roomName = roomName;
            appearance = new PersonAppearance();
        }

        /// <summary>Copies everything (the appearance and exercise are shared, not cloned).</summary>
        public PersonData(PersonData other)
        {
            id = other.id;
            level = other.level;
            name = other.name;
            roomName = other.roomName;
            state = other.state;
            position = other.position;
            heading = other.heading;
            appearance = other.appearance;
            spawnTime = other.spawnTime;
            workoutEquipmentId = other.workoutEquipmentId;
            workoutExercise = other.workoutExercise;
            exerciseInitiator = other.exerciseInitiator;
            exerciseTotalTime = other.exerciseTotalTime;
            exerciseEndTime = other.exerciseEndTime;
        }

        [JsonConstructor]
        protected PersonData()
        {
        }

        /// <summary>Doing an exercise or about to start one.</summary>
        public bool isTraining => state == PersonState.WorkoutPending || state == PersonState.Workout;

        /// <summary>Still part of the gym: not refused, not leaving and not about to be removed.</summary>
        public bool isNotLeavingOrDead =>
            state != PersonState.Leaving && state != PersonState.Refused && state != PersonState.Sentenced;

        public bool isSelectable => isNotLeavingOrDead;

        /// <summary>The player can give orders to the character only while it waits for them.</summary>
        public bool isPlayerControllable =>
            state == PersonState.Idle || state == PersonState.InQueue || state == PersonState.ExerciseComplete;
    }
}
