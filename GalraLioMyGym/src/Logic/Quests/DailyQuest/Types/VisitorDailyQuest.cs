/*
 * Makes a daily quest that advances by one step for each visitor quest completion signal received
 * while it is subscribed. Its hint picks a random selectable visitor other than the currently
 * selected character and prefers one who is not training. Windows are then hidden so the selection
 * is visible.
 */
using System.Linq;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.View.UI;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
	public class VisitorDailyQuest : DailyQuest
	{
		public VisitorDailyQuest(DailyQuestData data, IQuestRewardModifier<global::GalraLio.MyGym.Logic.Quests.DailyQuest.DailyQuest>[] modifiers = null) : base(data, modifiers)
		{
		}

		[Inject] public QuestCompleted<VisitorQuestLogic, VisitorQuestData> VisitorQuestCompleted { get; set; }
		[Inject] public WindowHideRequest WindowHideRequest { get; set; }
		[Inject] public IPersonManager PersonManager { get; set; }

		public override DailyQuestType DailyQuestType => DailyQuestType.VisitorQuest;

		public override string Title => Loc.Get("dailyQuestTypeVisitorQuestQuestSubTitle");
		public override Sprite Icon => Icons.General.Visitor;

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

		/// <summary>
		/// With no candidate visitors the hint reports an error. Otherwise the list is shuffled and
		/// the first non-training visitor is picked. For example, with visitor A training and
		/// visitor B idle, B is selected. If every candidate is training, the first one after the
		/// shuffle is used.
		/// </summary>
		public override QuestHintResult PerformHint()
		{
			var availableVisitors = PersonManager.persons.Values
				.OfType<PersonVisitor>()
				.Where(visitor => visitor.id != PersonManager.selectedCharacterId)
				.Where(visitor => visitor.isSelectable)
				.ToList();

			if (!availableVisitors.Any())
			{
				return QuestHintResult.Error;
			}

			availableVisitors.Shuffle();
			var visitorToHint = availableVisitors.FirstOrDefault(visitor => !visitor.isTraining);
			var selectedVisitorId = visitorToHint?.id ?? availableVisitors.First().id;
			PersonManager.SelectCharacterRequest(selectedVisitorId);
			WindowHideRequest.Dispatch();
			return QuestHintResult.Ok;
		}
	}
}
