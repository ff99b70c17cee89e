/*
 * Runs a one-step tutorial when some visitor quest has more than one objective and the level-up
 * window is not active, and blocks game saves meanwhile. Start builds the step: it shows a
 * message, selects that visitor, points an overhead arrow at the HUD visitor panel and moves the
 * camera toward the visitor. The Do action and the camera lambda share the captured local visitor,
 * which stays null until the Do action has run.
 */
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;
namespace GalraLio.MyGym.Logic.Quests.Tutorial
{
	public class TutorSequenceVisitorMultiObjectives : TutorSequenceBase
	{
		public TutorSequenceVisitorMultiObjectives(IGameCore gameCore, PresentationTutorial presenter)
			: base(gameCore, presenter) { }

		public override bool NeedBlockGameSave { get { return true; } }

		public override bool IsNeeded
		{
			get
			{
				return
					GetMultiObjectivesVisitor() != null && !presenter.gui.levelUp.isActiveAndEnabled;
			}
		}

		public override void Init()
		{
			// A non-empty step list means Init has already run once, so it logs and returns
			// without calling base.Init.
			if (Steps.Count > 0)
			{
				Debug.LogError("Trying to initialize TutorSequenceVisitorQuest for second time");
				return;
			}

			base.Init();
		}

		public override void Start()
		{
			Persons.Person visitor = null;
			AddStep().DebugName("look at visitor")
				.ShowTutorialMessage(Loc.Get("moreExercisesShowMessageHeader"),
					Loc.Get("moreExercisesShowMessageText"))
				.Do(() =>
				{
					// The visitor is looked up when the step runs, not when Start runs. It can be
					// null if the quest ended, and then no character is selected.
					visitor = GetMultiObjectivesVisitor();
					if (visitor != null)
						gameCore.personManager.SelectCharacterRequest(visitor.id);
				})
				.ShowOverheadArrowAt(delegate() { return presenter.gui.hud.personPanel.visitor.transform; },
					new Vector3(-225f, -200f, 0), new Vector3(0, 0, 180))
				.MoveCamera(() => presenter.GetWorldPositionProvider(visitor))
				.DoAtFinish(() =>
				{
				});

			base.Start();
		}

		private Persons.Person GetMultiObjectivesVisitor()
		{
			// Takes the first quest in list order with two or more objectives, or null if there is
			// none.
			VisitorQuestLogic quest = gameCore.quests.visitorQuests.quests.FirstOrDefault(q => q.ObjectivesCount > 1);
			return quest != null ? gameCore.personManager.GetPerson(quest.VisitorId) : null;
		}
	}
}
