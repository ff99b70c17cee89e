/*
 * Makes random picks of gym equipment, of exercises with a tier that depends on the player level,
 * and of exercise types. Candidate lists gated by level are built from DataTables, cached in
 * fields, and rebuilt by UpdateAvailability or lazily when empty. The multi-item equipment pick
 * reads the relevancy list built alongside, so one of those refreshes has to run before it. Single
 * picks avoid repeating the last one or two indices chosen.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using EstateItemType = GalraLio.MyGym.Data.Estate.EstateType.Subtype;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests
{
    public class ExerciseEquipSelector
    {
        /// <summary>
        /// Pairs one equipment entry with the flag that UpdateRelevancy rewrites before each multi
        /// pick.
        /// </summary>
        private class RandomEquipItem
        {
            public RandomEquipItem(EstateType equip)
            {
                this.equip = equip;
            }

            public EstateType equip { get; private set; }
            public bool isRelevant;
        }

        /// <summary>
        /// Decides whether a piece of equipment may be offered in the current multi pick.
        /// </summary>
        public delegate bool RelevancyFunc(EstateType equip);

        /// <summary>
        /// These are the tier 1 and tier 2 chances in percent at fatigue 0, 0.5 and 1; RandomTier
        /// interpolates between them, and tier 3 takes whatever remains.
        /// </summary>
        private static readonly float TIER_1_PROBABILITY_FATIGUE_0   = 90f;
        private static readonly float TIER_2_PROBABILITY_FATIGUE_0   = 5f;
        private static readonly float TIER_1_PROBABILITY_FATIGUE_50  = 35f;
        private static readonly float TIER_2_PROBABILITY_FATIGUE_50  = 35f;
        private static readonly float TIER_1_PROBABILITY_FATIGUE_100 = 5f;
        private static readonly float TIER_2_PROBABILITY_FATIGUE_100 = 15f;

        /// <summary>
        /// Kept in step with equipmentAvailable, because UpdateAvailableEquipment adds to and
        /// clears both lists together.
        /// </summary>
        private List<RandomEquipItem> equipmentRelevancy = new List<RandomEquipItem>(16);

        private List<EstateType>   equipmentAvailable    = new List<EstateType>(16);
        private List<ExerciseType> availableExerciseTypes = new List<ExerciseType>(4);

        /// <summary>
        /// Indices into equipmentAvailable of the last and second-to-last single picks, used to
        /// avoid repeats.
        /// </summary>
        private int prevEquipId1 = EquipmentData.InvalidId;
        private int prevEquipId2 = EquipmentData.InvalidId;

        /// <summary>
        /// Same history as above, for indices into availableExerciseTypes.
        /// </summary>
        private int prevExerciseType1 = -1;
        private int prevExerciseType2 = -1;

        /// <summary>
        /// Returns count items: distinct relevant ones when enough pass the filters, otherwise
        /// every one that passes plus single picks that may repeat.
        /// </summary>
        public List<EstateType> GetRandomEquipment(int level, bool isSimple, RelevancyFunc relevancyFunc, int count)
        {
            // Relevancy is recomputed on every call over the list last built by
            // UpdateAvailableEquipment; if that list is empty, nothing passes.
            UpdateRelevancy(relevancyFunc);

            List<EstateType> filteredEquip = new List<EstateType>();

            foreach (var equipItem in equipmentRelevancy)
            {
                if (equipItem.isRelevant == false)
                    continue;

                if (isSimple)
                {
                    if (equipItem.equip.IsSimple())
                    {
                        filteredEquip.Add(equipItem.equip);
                    }
                }
				else
					filteredEquip.Add(equipItem.equip);
            }

            var equipments = new List<EstateType>();
            // Draws without replacement, since each drawn item is removed. Example: 5 candidates
            // and count 2 draw an index in 0..4, then one in 0..3.
            if (filteredEquip.Count >= count)
            {
                while (equipments.Count < count)
                {
                    int rnd = UnityEngine.Random.Range(0, filteredEquip.Count);
                    equipments.Add(filteredEquip[rnd]);
                    filteredEquip.Remove(filteredEquip[rnd]);
                }

                return equipments;
            }

            equipments.AddRange(filteredEquip);
            if (level > 1)
                Debug.LogWarningFormat("RandomEquip : filteredEquip.Count ({0}) < count ({1}), simple = {2}, level = {3}",
                    filteredEquip.Count, count, isSimple, level);
            // The shortfall is filled with single picks from the full level list, which ignore
            // relevancy and the simple filter and may repeat items already taken.
            for (int i = filteredEquip.Count; i < count; i++)
            {
                equipments.Add(GetRandomEquipment(level));
            }

            return equipments;
        }

        public EstateType GetRandomEquipment(int level)
        {
            // The list is built lazily on first use.
            if (equipmentAvailable.Count == 0)
                UpdateAvailableEquipment(level);

            // With one item above level 2 a refresh is tried, and it rebuilds only if the first
            // item's level requirement differs from level.
            if (level > 2 && equipmentAvailable.Count == 1)
            {
                Debug.LogError("IMPOSIBRU PlayerProfile.level > 2 && equipmentAvailable.Count == 1");
                UpdateAvailableEquipment(level);
            }

            // Null is returned when nothing is unlocked at this level.
            if (equipmentAvailable.Count == 0)
            {
                Debug.LogErrorFormat(string.Format("No available equipment to select. Level: {0}.", level));
                return null;
            }

            if (equipmentAvailable.Count == 1)
            {
                return equipmentAvailable[0];
            }

            // Starting from the last index makes the loop below draw at least once.
            int rnd = prevEquipId1;

            // With two items the pick alternates: after index 0 comes 1, and after anything else
            // comes 0.
            if (equipmentAvailable.Count == 2)
            {
                if (prevEquipId1 == 0)
                    rnd = 1;
                else
                    rnd = 0;
            }

            // Redraws until the index differs from both previous picks; with three or more items
            // such an index always exists.
            if (equipmentAvailable.Count >= 3)
            {
                while (rnd == prevEquipId1 || rnd == prevEquipId2)
                {
                    rnd = UnityEngine.Random.Range(0, equipmentAvailable.Count);
                }
            }

            // Shifts the history so the next call avoids both this pick and the one before it.
            prevEquipId2 = prevEquipId1;
            prevEquipId1 = rnd;

            return equipmentAvailable[rnd];
        }

        public Exercise GetRandomExercise(int level, EstateType estateType, bool needSimple)
        {
            // Simple exercises are always tier 1.
            int tier = needSimple ? 1 : RandomTier(level);
            foreach (Exercise exercise in estateType.exercises)
            {
                if (exercise.tier == tier)
                    return exercise;
            }

            Debug.LogErrorFormat(string.Format("Can't find random exercise with desired tear. Level: {0}, Tier: {1}", level, tier));
            // Falls back to the first exercise when no entry has the wanted tier.
            return estateType.exercises[0]; //will use first as fallback 
        }

        /// <summary>
        /// Same as the overload above, but for a random unlocked equipment, looking up exercises by
        /// id in DataTables.
        /// </summary>
        public Exercise GetRandomExercise(int level)
        {
            var estateType = GetRandomEquipment(level);
            int tier = RandomTier(level);
            var exercises = DataTables.instance.exercises;

            foreach (int exerciseId in estateType.exercisesIds)
            {
                var exercise = exercises[exerciseId];
                if (exercise.tier == tier)
                    return exercise;
            }

            Debug.LogErrorFormat(string.Format("Can't find random exercise with desired tear. Level: {0}, Tier: {1}", level, tier));
            return exercises[estateType.exercisesIds[0]]; //will use first as fallback 
        }
        
        public ExerciseType GetRandomExerciseType(int level)
        {
            // The list is built lazily here and also rebuilt by UpdateAvailability.
            if (availableExerciseTypes.Count == 0)
                UpdateAvailableExercises(level);

            if (availableExerciseTypes.Count == 0)
            {
                Debug.LogErrorFormat(string.Format("No available exercise type to select. Level: {0}.", level));
                return ExerciseType.Unknown;
            }

            if (availableExerciseTypes.Count == 1)
            {
                return availableExerciseTypes[0];
            }

            // Uses the same no-repeat scheme as GetRandomEquipment, over at most four types.
            int rnd = prevExerciseType1;

            if (availableExerciseTypes.Count == 2)
            {
                if (prevExerciseType1 == 0)
                    rnd = 1;
                else
                    rnd = 0;
            }

            if (availableExerciseTypes.Count >= 3)
            {
                while (rnd == prevExerciseType1 || rnd == prevExerciseType2)
                {
                    rnd = UnityEngine.Random.Range(0, availableExerciseTypes.Count);
                }
            }

            prevExerciseType2 = prevExerciseType1;
            prevExerciseType1 = rnd;

            return availableExerciseTypes[rnd];
        }

        /// <summary>
        /// Refreshes both candidate lists for the given level.
        /// </summary>
        public void UpdateAvailability(int level)
        {
            UpdateAvailableExercises(level);
            UpdateAvailableEquipment(level);
        }

        /// <summary>
        /// Runs the predicate over every entry, overwriting the flags left by the last call.
        /// </summary>
        private void UpdateRelevancy(RelevancyFunc func)
        {
            foreach (var equip in equipmentRelevancy)
            {
                equip.isRelevant = func(equip.equip);
            }
        }

        /// <summary>
        /// Example with the fixed fatigue of 0.5: both chances lerp to 35, and the roll is an
        /// integer from 1 to 99, so 1..35 gives tier 1, 36..70 tier 2 and 71..99 tier 3.
        /// </summary>
        private int RandomTier(int level)
        {
            var playerLevel = level;
            // With fatigue fixed at 0.5, only the first branch below runs, and its Lerp factor is
            // 1.
            var fatigue     = 0.5f;

            // Levels up to 6 always get tier 1.
            if (playerLevel <= 6)
                return 1;

            var pTier1 = 0f;
            var pTier2 = 0f;

            if (fatigue <= 0.5)
            {
                pTier1 = Mathf.Lerp(TIER_1_PROBABILITY_FATIGUE_0, TIER_1_PROBABILITY_FATIGUE_50, fatigue * 2);
                pTier2 = Mathf.Lerp(TIER_2_PROBABILITY_FATIGUE_0, TIER_2_PROBABILITY_FATIGUE_50, fatigue * 2);
            }
            else
            {
                pTier1 = Mathf.Lerp(TIER_1_PROBABILITY_FATIGUE_50, TIER_1_PROBABILITY_FATIGUE_100, (fatigue - 0.5f) * 2);
                pTier2 = Mathf.Lerp(TIER_2_PROBABILITY_FATIGUE_50, TIER_2_PROBABILITY_FATIGUE_100, (fatigue - 0.5f) * 2);
            }

            // The integer overload of UnityEngine.Random.Range excludes its upper bound, so 100 is
            // never rolled.
            var rnd = UnityEngine.Random.Range(1, 100);

            int tier = 1;
            if (rnd <= pTier1)
                tier = 1;
            else if (rnd <= pTier1 + pTier2)
                tier = 2;
            else
                tier = 3;
            // Caps the tier at 2 up to level 10 and at 3 above it; for example, a roll of 80 at
            // level 8 yields tier 2.
            return Mathf.Min(tier, playerLevel > 10 ? 3 : 2);
        }

        private void UpdateAvailableEquipment(int level)
        {
            // An existing list is kept when its first item's level requirement equals level;
            // otherwise both lists are cleared and refilled.
            if (equipmentAvailable.Count > 0)
            {
                if (equipmentAvailable[0].levelRequirement == level)
                    return;

                equipmentAvailable.Clear();
                equipmentRelevancy.Clear();
            }

            foreach (var item in DataTables.instance.estateTypes)
            {
                if (item.Value.levelRequirement > level)
                    continue;

                // Only equipment that offers at least one exercise becomes a candidate.
                if (item.Value.itemType == EstateItemType.Equipment && item.Value.exercisesIds.Length > 0)
                {
                    equipmentAvailable.Add(item.Value);

                    equipmentRelevancy.Add(new RandomEquipItem(item.Value));
                }
            }
        }

        private void UpdateAvailableExercises(int playerLevel)
        {
            // Rebuilt from scratch on each call, unlike the equipment list.
            availableExerciseTypes.Clear();

            // A type is added once for each stat area that any unlocked equipment raises, and list
            // order follows first discovery.
            foreach (var exercise in DataTables.instance.exercises.Values)
            {
                var equip = exercise.equipment;
                
                if (equip == null)
                    continue;

                if (equip.itemType != EstateItemType.Equipment)
                    continue;

                if (equip.levelRequirement > playerLevel)
                    continue;

                if (equip.stats.arms > 0 && !availableExerciseTypes.Contains(ExerciseType.Arms))
                    availableExerciseTypes.Add(ExerciseType.Arms);
            
                if (equip.stats.cardio > 0 && !availableExerciseTypes.Contains(ExerciseType.Cardio))
                    availableExerciseTypes.Add(ExerciseType.Cardio);

                if (equip.stats.legs > 0 && !availableExerciseTypes.Contains(ExerciseType.Legs))
                    availableExerciseTypes.Add(ExerciseType.Legs);

                if (equip.stats.torso > 0 && !availableExerciseTypes.Contains(ExerciseType.Torso))
                    availableExerciseTypes.Add(ExerciseType.Torso);
            }
        }
    }
}
