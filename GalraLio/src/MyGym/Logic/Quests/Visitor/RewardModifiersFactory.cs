/*
 * Collects reward modifiers for quests of one logic type and hands them out. CreateListFor returns
 * a new array of every modifier added so far, in insertion order, so later additions do not change
 * arrays already returned.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Logic.Quests.Base;

namespace GalraLio.MyGym.Logic.Quests.Visitor
{
    public class RewardModifiersFactory<TQuestLogic> where TQuestLogic : IBaseQuestLogicTime
    {
        private readonly List<IQuestRewardModifier<TQuestLogic>> modifiers = new List<IQuestRewardModifier<TQuestLogic>>();

        public IQuestRewardModifier<TQuestLogic>[] CreateListFor(BaseQuestData questData)
        {
            return modifiers.ToArray();
        }

        public void AddModifier(IQuestRewardModifier<TQuestLogic> modifier)
        {
            modifiers.Add(modifier);
        }
    }
}
