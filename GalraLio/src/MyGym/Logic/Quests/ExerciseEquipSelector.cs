/*
 * Picks random gym equipment, exercises and exercise types for quests, limited to what the given
 * player level unlocks. Available equipment and exercise types are cached in lists and rebuilt
 * from DataTables when empty, or, for equipment, when the cached level no longer matches;
 * UpdateAvailability refreshes both. Single picks avoid repeating the last one or two choices by
 * remembering their indices. Exercise tiers are drawn from fixed percentages, and low levels are
 * capped to the lower tiers.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using UnityEngine;

using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;

#endregion

namespace GalraLio.MyGym.Logic.Quests
{
	public class ExerciseEquipSelector
	{
		public delegate bool RelevancyFunc(EstateType equip);

		/// <summary>
		/// Pairs one available equipment entry with the flag set by the latest relevancy check;
		/// entries are added alongside equipmentAvailable and cleared with it.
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

		#region Tiers Probability

		/// <summary>
		/// Percent chances for tiers 1 and 2 at fatigue 0, 50 and 100; whatever is left of 100 goes
		/// to tier 3.
		/// </summary>
		private static readonly float TIER_1_PROBABILITY_FATIGUE_0 = 90f;
		private static readonly float TIER_2_PROBABILITY_FATIGUE_0 = 5f;

		private static readonly float TIER_1_PROBABILITY_FATIGUE_50 = 35f;
		private static readonly float TIER_2_PROBABILITY_FATIGUE_50 = 35f;

		private static readonly float TIER_1_PROBABILITY_FATIGUE_100 = 5f;
		private static readonly float TIER_2_PROBABILITY_FATIGUE_100 = 15f;

		#endregion

		private List<RandomEquipItem> equipmentRelevancy = new List<RandomEquipItem>(16);
		private List<EstateType> equipmentAvailable = new List<EstateType>(16);
		private List<ExerciseType> availableExerciseTypes = new List<ExerciseType>(4);

		/// <summary>
		/// Indices into the available lists of the last two picks, so that a new pick can differ
		/// from them.
		/// </summary>
		private int prevEquipId1 = EquipmentData.InvalidId;
		private int prevEquipId2 = EquipmentData.InvalidId;
		private int prevExerciseType1 = -1;
		private int prevExerciseType2 = -1;

		#region public members

		/// <summary>
		/// Relevancy is checked only over entries loaded by UpdateAvailableEquipment. When enough
		/// relevant items (and, with isSimple, only simple ones) exist, count of them are drawn
		/// without repeats, because each pick is removed from the pool.
		/// </summary>
		public List<EstateType> GetRandomEquipment(int level, bool isSimple, RelevancyFunc relevancyFunc, int count)
		{
			UpdateRelevancy(relevancyFunc);
			var filteredEquip = new List<EstateType>();
			var randomEquip = new List<EstateType>();
			foreach (var item in equipmentRelevancy)
			{
				if (item.isRelevant)
				{
					if (isSimple)
					{
						if (item.equip.IsSimple())
						{
							filteredEquip.Add(item.equip);
						}
					}
					else
					{
						filteredEquip.Add(item.equip);
					}
				}
			}

			if (filteredEquip.Count >= count)
			{
				while (randomEquip.Count < count)
				{
					int index = UnityEngine.Random.Range(0, filteredEquip.Count);
					randomEquip.Add(filteredEquip[index]);
					filteredEquip.Remove(filteredEquip[index]);
				}
			}
			else
			{
				// Copy all filteredEquip, because no needed relevansy, when count > filteredEquip.Count
				randomEquip.AddRange(filteredEquip);

				if (level > 1)
				{
					Debug.LogWarningFormat(
						"RandomEquip : filteredEquip.Count ({0}) < count ({1}), simple = {2}, level = {3}",
						filteredEquip.Count, count, isSimple, level
						);
				}
				// The shortfall is filled from the whole available set, which can repeat items
				// already added. Example: 2 matches with count 4 gives both matches plus 2 picks
				// from GetRandomEquipment(level).
				for (int i = filteredEquip.Count; i < count; i++)
				{
					randomEquip.Add(GetRandomEquipment(level));
				}
			}

			return randomEquip;
		}

		public EstateType GetRandomEquipment(int level)
		{
			if (equipmentAvailable.Count == 0)
			{
				UpdateAvailableEquipment(level);
			}

			// With a single piece of equipment above level 2, a rebuild is requested once more
			// before picking.
			if (level > 2 && equipmentAvailable.Count == 1)
			{
				Debug.LogError("IMPOSIBRU gameCore.playerProfile.level > 2 && equipmentAvailable.Count == 1");
				UpdateAvailableEquipment(level);
			}

			if (equipmentAvailable.Count == 0)
			{
				Debug.LogErrorFormat(String.Format("No available equipment to select. Level: {0}.", level));
				return null;
			}
			else if (equipmentAvailable.Count == 1)
				return equipmentAvailable[0];

			// Starting from the previous index makes the redraw loop below run at least once.
			int equipId = prevEquipId1;

			// With two items the pick alternates: index 1 follows a previous 0, and index 0
			// follows anything else.
			if (equipmentAvailable.Count == 2)
			{
				if (prevEquipId1 == 0)
				{
					equipId = 1;
				}
				else
				{
					equipId = 0;
				}
			}
			if (equipmentAvailable.Count >= 3)
			{
				// Redraws until the index differs from both previous picks; at least three items
				// means a free index always exists.
				while (equipId == prevEquipId1 || equipId == prevEquipId2)
				{
					equipId = UnityEngine.Random.Range(0, equipmentAvailable.Count);
				}
			}

			// Shifts the history so the next call avoids this pick and the one before it.
			prevEquipId2 = prevEquipId1;
			prevEquipId1 = equipId;
			return equipmentAvailable[equipId];
		}

		public Exercise GetRandomExercise(int level, EstateType estateType, bool needSimple)
		{
			// Returns the first exercise of this equipment with the drawn tier; simple requests
			// always ask for tier 1.
			int tier = needSimple ? 1 : RandomTier(level);

			foreach (Exercise exercise in estateType.exercises)
			{
				if (exercise.tier == tier)
				{
					return exercise;
				}
			}

			Debug.LogErrorFormat(String.Format("Can't find random exercise with desired tear. Level: {0}, Tier: {1}", level, tier));
			return estateType.exercises[0];
		}
		
		public Exercise GetRandomExercise(int level)
		{
			// Tiers are matched through exercise ids resolved in DataTables, not through the
			// equipment's own exercise list.
			EstateType estate = GetRandomEquipment(level);
			int tier = RandomTier(level);
			var exercs = DataTables.instance.exercises;
			foreach (int exerciseId in estate.exercisesIds)
			{
				Exercise exercise = exercs[exerciseId];
				if (exercise.tier == tier)
				{
					return exercise;
				}
			}

			Debug.LogErrorFormat(String.Format("Can't find random exercise with desired tear. Level: {0}, Tier: {1}", level, tier));
			// Falls back to the equipment's first exercise id, which exists because
			// UpdateAvailableEquipment skips equipment without exercises.
			return exercs[estate.exercisesIds[0]];
		}

		public ExerciseType GetRandomExerciseType(int level)
		{
			if (availableExerciseTypes.Count == 0)
			{
				UpdateAvailableExercises(level);
			}

			if (availableExerciseTypes.Count == 0)
			{
				Debug.LogErrorFormat(String.Format("No available exercise type to select. Level: {0}.", level));
				return ExerciseType.Unknown;
			}
			else if (availableExerciseTypes.Count == 1)
				return availableExerciseTypes[0];

			// Same selection as for equipment: alternate between two types, or redraw to avoid the
			// last two picks when there are three or more.
			int exerciseId = prevExerciseType1;

			if (availableExerciseTypes.Count == 2)
			{
				if (prevExerciseType1 == 0)
				{
					exerciseId = 1;
				}
				else
				{
					exerciseId = 0;
				}
			}
			if (availableExerciseTypes.Count >= 3)
			{
				while (exerciseId == prevExerciseType1 || exerciseId == prevExerciseType2)
				{
					exerciseId = UnityEngine.Random.Range(0, availableExerciseTypes.Count);
				}
			}

			prevExerciseType2 = prevExerciseType1;
			prevExerciseType1 = exerciseId;
			return availableExerciseTypes[exerciseId];
		}
		
		public void UpdateAvailability(int level)
		{
			UpdateAvailableExercises(level);
			UpdateAvailableEquipment(level);
		}
		#endregion

		#region Support 

		void UpdateRelevancy(RelevancyFunc func)
		{
			foreach (var item in equipmentRelevancy)
			{
				item.isRelevant = func.Invoke(item.equip);
			}
		}

		/// <summary>
		/// Levels up to 5 always get tier 1. With fatiguePercent fixed at 0.5 the first branch uses
		/// t = 1, giving 35% and 35%. The integer Random.Range(1, 100) yields 1 to 99, so 1–35
		/// gives tier 1, 36–70 tier 2 and 71–99 tier 3; levels 6 to 10 are then capped at tier 2.
		/// </summary>
		int RandomTier(int level)
		{
			int playerLevel = level;
			float fatiguePercent = 0.5f; // Hardcoded, it's fine
			if (playerLevel <= 5)
			{
				return 1;
			}

			float teir1percent = 0f;
			float teir2percent = 0f;
			if (fatiguePercent <= 0.5)
			{
				teir1percent = Mathf.Lerp(TIER_1_PROBABILITY_FATIGUE_0, TIER_1_PROBABILITY_FATIGUE_50, fatiguePercent * 2f);
				teir2percent = Mathf.Lerp(TIER_2_PROBABILITY_FATIGUE_0, TIER_2_PROBABILITY_FATIGUE_50, fatiguePercent * 2f);
			}
			else
			{
				teir1percent = Mathf.Lerp(TIER_1_PROBABILITY_FATIGUE_50, TIER_1_PROBABILITY_FATIGUE_100, (fatiguePercent - 0.5f) * 2f);
				teir2percent = Mathf.Lerp(TIER_2_PROBABILITY_FATIGUE_50, TIER_2_PROBABILITY_FATIGUE_100, (fatiguePercent - 0.5f) * 2f);
			}

			int random = UnityEngine.Random.Range(1, 100);
			int result = 1;

			if (random <= teir1percent)
			{
				result = 1;
			}
			else if (random <= teir1percent + teir2percent)
			{
				result = 2;
			}
			else
			{
				result = 3;
			}

			if (playerLevel <= 10)
			{
				result = Mathf.Min(result, 2);
			}
			
			return result;
		}

		void UpdateAvailableEquipment(int level)
		{
			// The cache is kept when its first entry's levelRequirement equals level; otherwise
			// both lists are cleared together so they stay parallel.
			if (equipmentAvailable.Count > 0)
			{
				if (equipmentAvailable[0].levelRequirement == level)
					return;
				else
				{
					equipmentAvailable.Clear();
					equipmentRelevancy.Clear();
				}
			}
			foreach (var pair in DataTables.instance.estateTypes)
			{
				if (pair.Value.levelRequirement <= level && pair.Value.itemType == EstateType.ItemType.Equipment)
				{
					if (pair.Value.exercisesIds.Length > 0)
					{
						equipmentAvailable.Add(pair.Value);
						equipmentRelevancy.Add(new RandomEquipItem(pair.Value));
					}
				}
			}
		}

		void UpdateAvailableExercises(int level)
		{
			// Rebuilt on every call; each type is added once, in the order first found, when some
			// unlocked equipment has a positive stat for it.
			availableExerciseTypes.Clear();
			foreach (Exercise exercise in DataTables.instance.exercises.Values)
			{
				var equipment = exercise.equipment;

				if (equipment != null && (equipment.itemType == EstateType.ItemType.Equipment) && equipment.levelRequirement <= level)
				{
					if (equipment.stats.arms > 0)
					{
						if (!availableExerciseTypes.Contains(ExerciseType.Arms))
							availableExerciseTypes.Add(ExerciseType.Arms);
					}
					if (equipment.stats.cardio > 0)
					{
						if (!availableExerciseTypes.Contains(ExerciseType.Cardio))
							availableExerciseTypes.Add(ExerciseType.Cardio);
					}
					if (equipment.stats.legs > 0)
					{
						if (!availableExerciseTypes.Contains(ExerciseType.Legs))
							availableExerciseTypes.Add(ExerciseType.Legs);
					}
					if (equipment.stats.torso > 0)
					{
						if (!availableExerciseTypes.Contains(ExerciseType.Torso))
							availableExerciseTypes.Add(ExerciseType.Torso);
					}
				}
			}
		}

		#endregion
	}
}
