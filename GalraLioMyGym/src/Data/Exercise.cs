using System;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.DataProcessing.CSV;

namespace GalraLio.MyGym.Data
{
    /// <summary>
    /// One row of the exercises table: an exercise done on a piece of equipment, its tier (1 is
    /// the basic one), how long it takes, what it earns and how it may be interrupted. The
    /// equipment is linked in by DataTables after loading.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(Logic.Serialization.Converters.ExerciseJsonConverter))]
    public class Exercise
    {
        /// <summary>Whether and how the player may cut an exercise short.</summary>
        public enum InterruptType
        {
            Uninterruptable,
            ForFree,
            ForBucks,
            ForBucksNoFree,
        }

        public int id;
        public int tier;
        public string locNameId;
        public int icon;
        public TimeSpan duration;
        public InterruptType interruptType;
        public int characterAnimation;
        public int equipmentSubAnimation;

        public Stats stats { get; } = new Stats();
        public ExerciseProfits profits { get; } = new ExerciseProfits();

        /// <summary>The equipment this exercise is done on (set by DataTables).</summary>
        public EstateType equipment { get; set; }

        [CSVName("cardio")] public void SetCardio(int value) => stats.cardio = value;
        [CSVName("torso")] public void SetTorso(int value) => stats.torso = value;
        [CSVName("arms")] public void SetArms(int value) => stats.arms = value;
        [CSVName("legs")] public void SetLegs(int value) => stats.legs = value;
        [CSVName("coins")] public void SetCoins(int value) => profits.coins = value;
        [CSVName("exp")] public void SetExp(int value) => profits.exp = value;

        /// <summary>A basic (first tier) exercise.</summary>
        public bool IsSimple() => tier <= 1;

        /// <summary>Done on simple equipment (see EstateType.IsSimple); true when no equipment is linked.</summary>
        public bool IsEquipSimple() => equipment == null || equipment.IsSimple();

        public override string ToString() => $"Exercise {id} ({locNameId}, tier {tier})";
    }
}
