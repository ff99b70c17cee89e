/*
 * Keeps callbacks keyed by exercise and calls them when a piece of equipment is placed or finishes
 * an exercise, if its estate type supports that exercise. Subscribe and unsubscribe only stage
 * changes in two pending lists. Each notification first merges those lists into the active list
 * and then calls the matching callbacks with that equipment. A subscription can also fire once
 * right away against EquipmentList, which must be set before subscribing with fireNowIfFree.
 */
using MyGym.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate.Info;

namespace GalraLio.MyGym.Logic.Estate.Facade
{
	[StrangelyInstantiated]
	public class EquipmentRegistry : IEquipmentSubscription
	{
		List<(Exercise, Action<IEquipmentInfo>)> addedSubscribers = new List<(Exercise, Action<IEquipmentInfo>)>();
		List<(Exercise, Action<IEquipmentInfo>)> removedSubscribers = new List<(Exercise, Action<IEquipmentInfo>)>();
		List<(Exercise, Action<IEquipmentInfo>)> subscribers = new List<(Exercise, Action<IEquipmentInfo>)>();

		public IDictionary<int, Equipment> EquipmentList { get; set; }

		public void ExerciseCompleted(IEquipmentInfo equip) => OnEquipmentProbablyBecomeAvailable(equip);

		public void EquipmentPlaced(IEquipmentInfo equip) => OnEquipmentProbablyBecomeAvailable(equip);

		void OnEquipmentProbablyBecomeAvailable(IEquipmentInfo equip)
		{
			// removing what need to be removed and adding what need to be added
			subscribers = subscribers.Except(removedSubscribers).Union(addedSubscribers).ToList();
			// Clearing both pending lists after the merge applies each staged change once; Union
			// also drops duplicate pairs, so a pair subscribed twice is still called once per
			// notification.
			addedSubscribers.Clear();
			removedSubscribers.Clear();

			// Matching uses only the estate type's exercise list, and usability is not checked
			// here; callbacks stay registered after they are called.
			var satisfiedSubscribers = subscribers.Where(tuple => equip.estateType.exercises.Contains(tuple.Item1));

			foreach (var subscriber in satisfiedSubscribers)
			{
				subscriber.Item2(equip);
			}
		}

		// toDoWhenExerciseBecomesAvailable should !!!NEVER!!! use us to sub/unsub something during its execution!!!
		public void SubscribeToExercise(Exercise exercise, Action<IEquipmentInfo> toDoWhenExerciseBecomesAvailable, bool fireNowIfFree = false, int? preferableId = default)
		{
			var subscriber = (exercise, toDoWhenExerciseBecomesAvailable);
			addedSubscribers.Add(subscriber);
			// Tuples compare item by item and delegates compare by target and method, so
			// subscribing the same pair again cancels a pending unsubscribe of it.
			removedSubscribers.Remove(subscriber);

			if (!fireNowIfFree)
				return;

			var compatiblePairs = EquipmentList.Where(pair => pair.Value.isUsable).Where(pair => pair.Value.estateType.exercises.Contains(exercise)).ToList();

			// The preferred id wins only if that equipment is usable and supports the exercise;
			// otherwise the first compatible entry in dictionary enumeration order is used.
			if (preferableId != null)
			{
				var preferableEquip = compatiblePairs.Select(pair => pair.Value).FirstOrDefault(equip => equip.id == preferableId);
				if (preferableEquip != null)
				{
					toDoWhenExerciseBecomesAvailable(preferableEquip);
					return;
				}
			}

			var compatibleEquip = compatiblePairs.Select(pair => pair.Value).FirstOrDefault();
			if (compatibleEquip != null)
				toDoWhenExerciseBecomesAvailable(compatibleEquip);
		}

		public void UnsubscribeFromExercise(Exercise exercise, Action<IEquipmentInfo> toDoWhenExerciseBecomesAvailable)
		{
			var subscriber = (exercise, toDoWhenExerciseBecomesAvailable);
			// The removal takes effect at the next notification; an unsubscribe right after a
			// subscribe leaves the pair in neither list, so it never becomes active.
			removedSubscribers.Add(subscriber);
			addedSubscribers.Remove(subscriber);
		}
	}
}
