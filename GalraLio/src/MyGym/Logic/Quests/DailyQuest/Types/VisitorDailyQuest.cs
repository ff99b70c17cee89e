/*
 * Advances a daily quest each time a visitor quest finishes, and offers a hint that selects a
 * visitor for the player. Subscribe adds a listener to the injected QuestCompleted signal and
 * Unsubscribe removes it. Each dispatch calls CompleteStep once, whichever visitor quest
 * completed. PerformHint reads the person manager, selects a character, then dispatches
 * WindowHideRequest.
 */
using System.Linq;
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Icons;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
    public class VisitorDailyQuest : global::GalraLio.MyGym.Logic.Quests.DailyQuest.DailyQuest
    {
        public VisitorDailyQuest(global::GalraLio.MyGym.Data.Quests.DailyQuest.DailyQuestData data, IQuestRewardModifier<global::GalraLio.MyGym.Logic.Quests.DailyQuest.DailyQuest >[] modifiers = null) : base(data, modifiers)
        {
        }

        [Inject]
        public QuestCompleted<VisitorQuestLogic, VisitorQuestData> VisitorQuestCompleted { get; set; }

        [Inject]
        public WindowHideRequest WindowHideRequest { get; set; }

        [Inject]
        public IPersonManager PersonManager { get; set; }
        
        public override DailyQuestType DailyQuestType => DailyQuestType.VisitorQuest;

        public override string Title => Loc.Get("dailyQuestTypeVisitorQuestQuestSubTitle");

        public override Sprite Icon => General.Visitor;

        public override void Subscribe()
        {
            VisitorQuestCompleted.AddListener(OnVisitorQuestCompleted);
        }

        private void OnVisitorQuestCompleted(VisitorQuestLogic visitorQuestLogic)
        {
            CompleteStep();
        }

        public override void Unsubscribe()
        {
            VisitorQuestCompleted.RemoveListener(OnVisitorQuestCompleted);
        }

        public override QuestHintResult PerformHint()
        {
            // Candidates are visitors that are selectable and are not the character already
            // selected. An empty result means there is nothing to hint at, so Error is returned.
            var visitors = PersonManager.persons.Values.OfType<PersonVisitor>()
                .Where(visitor => visitor.id != PersonManager.selectedCharacterId).Where(visitor => visitor.isSelectable).ToList();
            if (visitors.Any() == false)
            {
                return QuestHintResult.Error;
            }
            visitors.Shuffle();
            // After shuffling, the first visitor that is not training is preferred. If every
            // candidate is training, it falls back to the first one in shuffled order. For
            // example, visitor A training and visitor B idle gives B.
            var visitorToHint = visitors.FirstOrDefault(visitor => !visitor.isTraining);
            PersonManager.SelectCharacterRequest(visitorToHint?.id ?? visitors.First().id);
            WindowHideRequest.Dispatch();
            return QuestHintResult.Ok;
        }
    }
}
