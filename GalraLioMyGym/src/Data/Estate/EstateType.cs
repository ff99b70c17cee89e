using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.DataProcessing.CSV;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Data.Estate
{
    /// <summary>
    /// One row of the estate types table: a kind of equipment or decor the player can own. The
    /// parser fills the public fields from the columns of the same name and calls the CSVName
    /// methods; the properties are linked in by DataTables after loading.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(Logic.Serialization.Converters.EstateTypeJsonConverter))]
    public class EstateType
    {
        /// <summary>
        /// Equipment and Training are names of the generic item, a training machine: the callers
        /// read one as the other (e.g. an idle Generic machine shows its Training selector).
        /// </summary>
        public enum Subtype
        {
            Generic,
            Equipment = Generic,
            Training = Generic,
            ActiveDecor,
            Decor,
            Sport,
            Door,
            Gadget,
            AdvertisingTV,
        }

        public int id;
        public string locNameId;
        public Subtype itemType;
        public int levelRequirement;
        public int trainerLevelRequirement;
        public int style;
        public TimeSpan assemblyTime;
        public int sellPrice;
        public bool keepIfWasStatic;
        /// <summary>Id of the resource this item stands for, where it is one.</summary>
        public int resourceId;

        /// <summary>Ids of the exercises done on it, by tier; a negative id is an unused slot.</summary>
        public int[] exercisesIds { get; set; } = new int[0];
        /// <summary>How many of it may be owned for each gym size (expand level - 1).</summary>
        public int[] countForGymSize { get; set; } = new int[0];

        /// <summary>The exercises of exercisesIds (null for unused or unknown ids).</summary>
        public Exercise[] exercises { get; set; } = new Exercise[0];
        /// <summary>The stats of its final (tier 3) exercise.</summary>
        public Stats stats { get; set; } = new Stats();
        public ItemPrice price { get; set; }
        /// <summary>Prices of the first, second, ... copy bought, when they differ.</summary>
        public List<ItemPrice> multiPrice { get; set; }

        [CSVName("exercises_ids")] public void SetExercises(string value) => exercisesIds = ParseIntList(value);
        [CSVName("count_for_gym_size")] public void SetCountForGymSize(string value) => countForGymSize = ParseIntList(value);

        /// <summary>Visitors can exercise on it (equipment and active decor).</summary>
        public bool isUsable => itemType == Subtype.Equipment || itemType == Subtype.ActiveDecor;

        /// <summary>The tier index of one of its exercises, or -1.</summary>
        public int GetExerciseTier(Exercise exercise) => exercise == null ? -1 : Array.IndexOf(exercises, exercise);

        /// <summary>Usable without a trainer.</summary>
        public bool IsSimple() => trainerLevelRequirement <= 0;

        public override string ToString() => $"{itemType} {id} ({locNameId})";

        private static int[] ParseIntList(string value) =>
            value.Split(new[] { ';', '|', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
    }
}
