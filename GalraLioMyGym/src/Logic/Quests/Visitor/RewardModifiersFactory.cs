/*
 * Collects reward modifiers for one quest logic type. CreateListFor returns every modifier added
 * so far, in the order they were added, whatever quest data is passed.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.SportQuest;

namespace GalraLio.MyGym.Logic.Quests.Visitor
{
	public class RewardModifiersFactory<TQuestLogic> where TQuestLogic : IBaseQuestLogicTime
	{
		private readonly List<IQuestRewardModifier<TQuestLogic>> modifiers = new List<IQuestRewardModifier<TQuestLogic>>();

		public IQuestRewardModifier<TQuestLogic>[] CreateListFor(BaseQuestData questData)
		{
			// ToArray gives a new array, so callers cannot change the stored list through the
			// result.
			return modifiers.ToArray();
		}

		public void AddModifier(IQuestRewardModifier<TQuestLogic> modifier)
		{
			modifiers.Add(modifier);
		}
	}
}
