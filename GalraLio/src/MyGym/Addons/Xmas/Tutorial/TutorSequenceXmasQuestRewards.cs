/*
 * Runs a Christmas tutorial that points out a selected visitor's Xmas-currency quest reward, moves
 * the camera to Santa and has the player tap Santa's overhead icon. The selection, death and
 * type-change handlers subscribed in Init track one qualifying visitor in visitorWithReward.
 * Selecting such a visitor stores it and asks Logic to start needed sequences, which is what makes
 * IsNeeded true. If that visitor dies or stops being a visitor while the sequence runs, the
 * current step is skipped. During the last step the icon's click event is swapped for a tutorial
 * handler, and OnClickSantaIcon puts it back on the tap.
 */
using System.Linq;
using GalraLio.MyGym.Addons.Xmas.Santa;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.View.UI.Dialogs;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.HUD;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.Logic.Currencies;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;

namespace GalraLio.MyGym.Addons.Xmas.Tutorial
{
	public class TutorSequenceXmasQuestRewards : TutorSequenceBase
	{
		private SantaView santaView = null;

		[Inject]
		public XmasTimeline Timeline { get; set; }

		[Inject]
		public XMasTutorialSharedState XMasTutorialSharedState { get; set; }

		[Inject]
		public TreeHandlerProvider TreeHandlerProvider { get; set; }

		[Inject]
		public IPersonManager PersonManager { get; set; }

		public override string ID
		{
			get
			{
				return "TutorSequenceXmasQuestRewards_2017";
			}
		}

		public override bool IsNeeded
		{
			get
			{
				// All three must hold, and the last is only true after OnSetSelectionEvent has
				// stored a qualifying visitor.
				return Timeline.ItsTimeToModifyQuestsRewards &&
					   Logic.IsTutorialFinished<TutorSequenceXmasFriendsGifts>() &&
					   visitorWithReward != null;
			}
		}

		public override bool NeedBlockGameSave
		{
			get
			{
				return true;
			}
		}

		public override bool NeedBlockHUD
		{
			get
			{
				return true;
			}
		}

		public override bool Init()
		{
			if (!base.Init())
				return false;

			// Without a SantaView in the scene, Init fails and no handlers are subscribed.
			santaView = FindObjectOfType<SantaView>();
			if (santaView != null)
			{
				StaticEvent<SetSelectionEvent.Delegate, Person, bool, bool>.Event += OnSetSelectionEvent;
				StaticEvent<CharacterDeathEvent.Delegate, int>.Event += OnCharacterDeathEvent;
				StaticEvent<CharacterTypeChangedEvent.Delegate, Person>.Event += OnCharacterTypeChangedEvent;

				return true;
			}
			return false;
		}

		public override void OnDestroy()
		{
			// Mirrors Init: the handlers were only added when santaView was found, so only then
			// are they removed.
			if (santaView != null)
			{
				StaticEvent<SetSelectionEvent.Delegate, Person, bool, bool>.Event -= OnSetSelectionEvent;
				StaticEvent<CharacterDeathEvent.Delegate, int>.Event -= OnCharacterDeathEvent;
				StaticEvent<CharacterTypeChangedEvent.Delegate, Person>.Event -= OnCharacterTypeChangedEvent;
			}
		}

		/// <summary>
		/// Set only by the selection handler while the sequence is idle. It is cleared on
		/// deselection, or on death or type change while idle.
		/// </summary>
		private PersonVisitor visitorWithReward = null;
		/// <summary>
		/// Fired by MoveCamera's completion callback to release the camera step's Until.
		/// </summary>
		private readonly UnityEvent cameraMovementComplete = new UnityEvent();
		private readonly UnityEvent santaClicked = new UnityEvent();

		private UnityEngine.UI.Button overheadUIButton = null;
		/// <summary>
		/// Holds the icon's own click event while the tutorial listener is installed, so
		/// OnClickSantaIcon can restore it.
		/// </summary>
		private UnityEngine.UI.Button.ButtonClickedEvent originalOnClick = null;

		public override void Start()
		{
			AddStep().DebugName("Message 1")
					 .ShowTutorialMessage(string.Empty, Loc.Get("SantaPopupEarnItems1"), XMasTutorialSharedState.SantaTutorialMessagePortrait, false)
			         .ShowRect(() => (RectTransform)Presenter.gui.hud.personPanel.visitor.transform, true)
			         .ShowOverheadArrowAt(() => Presenter.gui.hud.personPanel.visitor.questRewardView.transform, Vector3.zero, new Vector3(0f, 0f, 180f));
			
			AddStep().DebugName("Camera Movement")
					 .ShowBlockRect(false)
					 .MoveCamera(santaView.transform.position, true, result => cameraMovementComplete.Invoke(), false)
			 		 .LockCameraForStep()
			 		 .Until(cameraMovementComplete)
			 		 .DoAtFinish(() => {
				// Once the camera reaches Santa, the tracked visitor is deselected. The Button on
				// Santa's icon is cached here for the next step to highlight and rewire.
				PersonManager.DeselectCharacterIfSelectedRequest(visitorWithReward.id);
				overheadUIButton = santaView.iconHolder.icon.gameObject.GetComponent<Button>();
			});
			
			AddStep().DebugName("Message 2")
					 .LockCameraForStep()
					 .ShowTutorialMessage(Loc.Get("SantaPopupEarnItems2"), false, XMasTutorialSharedState.SantaTutorialMessagePortrait)
					 .ShowOverheadArrowAt(() => santaView.iconHolder.icon.worldPositionProvider, new Vector3(0f, -10f), new Vector3(0f, 0f, 180f))
					 .ShowRect(() => (RectTransform)overheadUIButton.transform, false)
					 .Do(() => {
							// The icon's own click event is set aside until the tap, so
							// OnClickSantaIcon has to call santaView.OnTap itself.
							originalOnClick = overheadUIButton.onClick;
							// Assigning a fresh event, instead of removing listeners, leaves the
							// original listeners untouched inside originalOnClick.
							overheadUIButton.onClick = new UnityEngine.UI.Button.ButtonClickedEvent();
							overheadUIButton.onClick.AddListener(OnClickSantaIcon);
						})
					 .Until(santaClicked);
			
			base.Start();
		}

		private void OnSetSelectionEvent(Person person, bool selected, bool focus)
		{
			// Selection changes are ignored while running, so visitorWithReward stays fixed. The
			// exact type comparison also rejects subclasses of PersonVisitor.
			if (IsRunning || person.GetType() != typeof(PersonVisitor))
				return;

			PersonVisitor visitor = person as PersonVisitor;
			// Any deselection clears the tracked visitor. Selecting a visitor whose quest has no
			// Xmas rewards leaves it unchanged.
			if (visitor != null && selected)
			{
				if (IsVisitorWithXmasQuestRewards(visitor))
				{
					visitorWithReward = visitor;
					// StartNeededSequences re-checks IsNeeded, which now sees the stored visitor.
					Logic.StartNeededSequences();
				}
			}
			else
			{
				visitorWithReward = null;
			}
		}

		private void OnCharacterDeathEvent(int personId)
		{
			if (visitorWithReward == null || visitorWithReward.id != personId)
				return;

			// While idle, dropping the reference keeps IsNeeded false. While running, the current
			// step is ended instead.
			if (!IsRunning)
				visitorWithReward = null;
			else
				RunNextStep(true);
		}

		private void OnCharacterTypeChangedEvent(Person person)
		{
			// A type change that leaves the person a PersonVisitor is ignored; only a change to
			// another kind counts.
			if (visitorWithReward == null || visitorWithReward.id != person.id || person is PersonVisitor)
				return;

			if (!IsRunning)
				visitorWithReward = null;
			else
				RunNextStep(true);
		}

		private bool IsVisitorWithXmasQuestRewards(PersonVisitor visitor)
		{
			VisitorQuestLogic visitorQuest = visitor.visitorQuest;
			// Qualifies only with an existing, uncompleted quest that has at least one currency
			// reward of candies, snowflakes or toys. A quest paying only other currencies returns
			// false.
			if (visitorQuest != null && !visitorQuest.Completed &&
				visitorQuest.Reward.RewardItems.OfType<CurrencyQuestRewardItem>().Any(
					ri => ri.BaseReward.Type == CurrencyType.XmasCandies ||
						 ri.BaseReward.Type == CurrencyType.XmasSnowflakes ||
						 ri.BaseReward.Type == CurrencyType.XmasToys))
					return true;
			return false;
		}

		private void OnClickSantaIcon()
		{
			// The step is ended first, then the original event is restored so later taps reach
			// Santa normally.
			santaClicked.Invoke();
			overheadUIButton.onClick.RemoveListener(OnClickSantaIcon);
			overheadUIButton.onClick = originalOnClick;
			originalOnClick = null;
			overheadUIButton = null;
			// This tap never reached the original event, so OnTap is called directly. It is
			// deferred through Coroutiner rather than run inside the click handler.
			Coroutiner.DelayedInvoke(() =>
			{
				santaView.OnTap();
			}, 0f);
		}
	}
}
