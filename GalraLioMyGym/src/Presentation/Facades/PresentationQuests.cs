/*
 * Connects quest logic to the scene. Subscribe receives the logic and builds presenters for
 * visitor quests, the daily bonus and juice quests, injects their dependencies and links each
 * logic part back to its presenter. When the visitor quests presenter asks for a visitor by id,
 * that character is selected and the camera moves toward it using the controller cached in Awake.
 * Through IQuestsInteractionProvider the class hands out quest logic per character id and reports
 * whether a tutorial is running.
 */
#pragma warning disable 1591

using UnityEngine;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Quests.Juicer;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Quests;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.Rooms;

namespace GalraLio.MyGym.Presentation.Facades
{
	[DisallowMultipleComponent]
	[AddComponentMenu("Kingdom/Presentation/Facades/Presentation Quests")]
	public class PresentationQuests : BasePresenter<PresentationQuests, LogicQuests>, IQuestsInteractionProvider
	{
		private CameraController camControl;

		[Inject]
		public Logic.Tutorial.LogicTutorial LogicTutorial { get; set; }

		/// <summary>
		/// Each of these three is null until Subscribe runs, which is why OnDestroy checks before
		/// using them.
		/// </summary>
		public PresentationQuestsVisitor visitorQuests { get; private set; }
		public PresentationQuestsJuicer juiceQuests { get; private set; }
		public PresentationDailyBonus dailyBonus { get; private set; }

		public override void Subscribe(LogicQuests questsLogic)
		{
			logic = questsLogic;

			visitorQuests = new PresentationQuestsVisitor(logic.visitorQuests, this);
			visitorQuests.SelectVisitorById += SelectVisitorById;
			dailyBonus = new PresentationDailyBonus(logic.DailyBonus, this);
			juiceQuests = new PresentationQuestsJuicer(logic.juiceQuests, this);

			// Injection runs before the logic parts get their presenter references, so a
			// presenter's injected properties are already set by the time logic can reach it.
			Binder.injector.Inject(dailyBonus);
			Binder.injector.Inject(juiceQuests);
			Binder.injector.Inject(visitorQuests);

			logic.visitorQuests.presenter = visitorQuests;
			logic.juiceQuests.presenter = juiceQuests;
			logic.DailyBonus.presenter = dailyBonus;
		}

		protected override void Awake()
		{
			base.Awake();
			// Cached once here and used by SelectVisitorById, which dereferences it without a null
			// check.
			camControl = Camera.main.GetComponent<CameraController>();
		}

		protected override void Start()
		{
			base.Start();
		}

		protected override void OnDestroy()
		{
			// These checks cover a component destroyed before Subscribe ever ran.
			if (juiceQuests != null)
				juiceQuests.OnDestroy();
			if (visitorQuests != null)
				visitorQuests.OnDestroy();
			base.OnDestroy();
		}

		public IRoomView GetClubView()
		{
			return clubInteractionProvider.GetRoomOfType(Data.Room.RoomType.Club);
		}

		private void SelectVisitorById(int id)
		{
			characterInteractionProvider.SelectCharacter(id);

			var actor = characterInteractionProvider.GetCharacterActorBy(id);
			if (actor != null)
			{
				// The offset comes from the normalized screen point of the HUD focus anchor and is
				// added to the actor position before centring, so the camera aims at a point
				// shifted from the actor rather than at the actor itself.
				var worldOffset = camControl.GetWorldOffsetForNormalizedScreenPoint(gui.hud.focusPointRight025.anchorMin);

				camControl.CenterCameraOn(actor.position + worldOffset);
			}
		}

		/// <summary>
		/// Passes the lookup straight to the visitor quest logic, keyed by character id.
		/// </summary>
		VisitorQuestLogic IQuestsInteractionProvider.GetVisitorQuest(int characterId)
		{
			return logic.visitorQuests.GetVisitorQuest(characterId);
		}

		/// <summary>True while a blocking tutorial runs; false before injection.</summary>
		bool IQuestsInteractionProvider.isTutorialRunning => LogicTutorial != null && LogicTutorial.IsAnyTutorialRunning;

		/// <summary>
		/// Passes the lookup straight to the juice quest logic, keyed by character id.
		/// </summary>
		JuiceQuestLogic IQuestsInteractionProvider.GetJuiceQuest(int characterId)
		{
			return logic.juiceQuests.GetQuest(characterId);
		}
	}
}

#pragma warning restore 1591
