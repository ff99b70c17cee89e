/*
 * Drives the trainer UI: the trainers list window, the HUD trainer panel and the icons shown above
 * trainer actors. Awake wires the window's refresh callback, window-close handling, the static
 * level-up and state-change events and the rename signal. Start hooks the HUD buttons, creates one
 * hidden portrait per trainer slot and then subscribes to selection events, and OnDestroy unhooks
 * every one of these. UpdateTrainersView fills each slot with either trainer details or a hire
 * entry, offering assign actions while a visitor is pending. Refused trainers get a clickable icon
 * that searches for equipment to use or buy, and XP updates show a level-up or XP particle icon.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Trainers;
using GalraLio.MyGym.Logic.Trainers.Facade;
using GalraLio.MyGym.Logic.Persons.Facade;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.HUD.PersonPanel;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.OverheadUI.Data;
using GalraLio.MyGym.View.UI.OverheadUI.Components;
using GalraLio.MyGym.View.UI.Trainers;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.Dialogs;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.Actors.Helpers;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;

namespace GalraLio.MyGym.Presentation.Facades
{
	public class PresentationTrainers : BasePresenter<PresentationTrainers, LogicTrainers>
	{
		private TrainersView view;
		/// <summary>
		/// Id of the last trainer shown in the HUD panel, used to restore that trainer's portrait
		/// when a non-trainer is selected.
		/// </summary>
		private int lastTrainerId;
		/// <summary>
		/// One portrait per trainer slot, indexed by slot; built in Start and handed to list items
		/// by UpdateTrainersView.
		/// </summary>
		private CharacterPortrait[] portraits;

		[Inject]
		public IPlayerProfileManager PlayerProfile { get; set; }

		[Inject]
		public IModalDialog ModalDialog { get; set; }

		[Inject]
		public ILogicPersonManager LogicPersonManager { get; set; }

		[Inject]
		public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

		[Inject]
		public TrainerChangedNameSignal TrainerChangedNameSignal { private get; set; }

		[SerializeField]
		protected SingleActionIcon characterOverheadTrainerLevelUpPrefab;

		/// <summary>
		/// The XP icon's instance is expected to carry a TrainerParticlesXP component;
		/// SetOverheadUIXP looks it up there.
		/// </summary>
		[SerializeField]
		protected SingleActionIcon characterOverheadTrainerXPPrefab;

		[SerializeField]
		protected SingleActionIcon characterOverheadIconPrefab;

		protected override void Awake()
		{
			view = gui.trainers;
			// The list is rebuilt through UpdateTrainersView whenever the view refreshes its
			// content on show.
			view.OnUpdateContentOnShow_Callback = UpdateTrainersView;

			gui.windows.OnWindowCloseEvent += OnWindowClose;

			// These are static events, so they keep a reference to this component until OnDestroy
			// removes the handlers.
			StaticEvent<Logic.Persons.Events.CharacterLevelUpEvent.Delegate, Person, int>.Event += CharacterLevelUpEvent;
			StaticEvent<Logic.Persons.Events.CharacterStateChangedEvent.Delegate, Person, PersonState, PersonState>.Event += OnCharacterStateChangedEvent;

			TrainerChangedNameSignal.AddListener(OnNameChanged);
		}

		protected override void OnDestroy()
		{
			StaticEvent<SetSelectionEvent.Delegate, Person, bool, bool>.Event -= OnSetSelectionEvent;
			StaticEvent<Logic.Persons.Events.CharacterLevelUpEvent.Delegate, Person, int>.Event -= CharacterLevelUpEvent;
			StaticEvent<Logic.Persons.Events.CharacterStateChangedEvent.Delegate, Person, PersonState, PersonState>.Event -= OnCharacterStateChangedEvent;
			gui.windows.OnWindowCloseEvent -= OnWindowClose;

			TrainerChangedNameSignal.RemoveListener(OnNameChanged);
		}

		protected override void Start()
		{
			base.Start();
			// The selected visitor is remembered before the view opens, so it is already in place
			// when the refresh on show runs.
			gui.hud.personPanel.visitor.OnAssignTrainer = () =>
			{
				logic.RememberSelectedVisitor();
				view.Show();
			};

			gui.hud.personPanel.trainer.OnOpenTrainersView = view.Show;

			// Portrait appearance is taken per slot index rather than per trainer, so a slot keeps
			// its portrait whichever trainer fills it.
			var maxCount = logic.MaxTrainersCount;
			portraits = new CharacterPortrait[maxCount];
			for (int idx = 0; idx < maxCount; ++idx)
			{
				var app = logic.GetTrainerAppearance(idx);
				portraits[idx] = characterInteractionProvider.GetPortrait(app, nameof(IPersonTrainerInfo));
				portraits[idx].Hide();
			}

			StaticEvent<SetSelectionEvent.Delegate, Person, bool, bool>.Event += OnSetSelectionEvent;
		}

		/// <summary>
		/// Slots are filled in order: trainers take the first slots, the next slot gets the hire
		/// button and any later slots are in Hire mode without it. For example, with 4 slots and 2
		/// trainers, slots 0 and 1 show info, slot 2 shows the hire price and slot 3 is a Hire slot
		/// with no button.
		/// </summary>
		public void UpdateTrainersView()
		{
			var maxCount = logic.MaxTrainersCount;
			var trainers = logic.Trainers.ToArray();

			view.list.UpdateItemsCount(maxCount);
			var trainerViewItems = view.list.items;
			for (int i = 0; i < maxCount; ++i)
			{
				var trainerViewItem = trainerViewItems[i];

				if (i < trainers.Length)
				{
					var trainer = trainers[i];

					trainerViewItem.idx = i;
					trainerViewItem.mode = TrainersViewItem.ViewMode.Info;
					trainerViewItem.level = Loc.Get("idLevel") + " " + trainer.level.ToString();
					trainerViewItem.nameOfPerson = trainer.name;
					trainerViewItem.expProgress = trainer.expProgress;
					trainerViewItem.expTxt = trainer.expTxt;
					trainerViewItem.levelUpOn = trainer.canLevelUp;
					trainerViewItem.actionLevelUp = trainer.LevelUp;
					// A trainer is full only when it has no free client slot and is not waiting
					// for a level-up.
					trainerViewItem.isFull = !trainer.hasFreeSlot && !trainer.canLevelUp;
					trainerViewItem.actionShowInfo = UpdateTrainerInfoView;
					// Assignment is offered only while a visitor is pending, the trainer cannot
					// level up and has a free slot. Otherwise both flags are cleared, so values
					// from an earlier refresh do not linger on a reused item.
					if (logic.GoingToAssign && !trainer.canLevelUp && trainer.hasFreeSlot)
					{
						var canAssign = trainer.CanAssignVisitor(logic.VisitorToAssign);
						trainerViewItem.canAssign = canAssign;
						trainerViewItem.skillTooLow = !canAssign;
						if (canAssign)
						{
							// The closure reads trainerViewItem.idx when clicked, not when built.
							trainerViewItem.actionAssign = delegate
							{
								// A null result means no assignment happened, and the view stays
								// as it is; on success the client is selected, a refresh is queued
								// with zero delay and the view is hidden.
								var assignedClient = logic.AssignVisitorToTrainer(trainerViewItem.idx);
								if (assignedClient != null)
								{
									characterInteractionProvider.SelectCharacter(assignedClient.id);
									DelayedInvoke(UpdateTrainersView, 0f);
									view.Show(false);
								}
							};
						}
					}
					else
					{
						trainerViewItem.canAssign = false;
						trainerViewItem.skillTooLow = false;
					}

					// Client views are matched to trainer.clients by index, so the item must hold
					// at least as many client views as the trainer has clients.
					for (int j = 0; j < trainer.clients.Length; ++j)
					{
						var clientInfoView = trainerViewItem.clients[j];
						var clientModel = trainer.clients[j];
						clientInfoView.state = clientModel.state;
						clientInfoView.lvlUnlock = clientModel.lvlUnlock;
						// Iteration counts are written only for in-progress clients; in other
						// states the view keeps whatever counts it had before.
						if (clientModel.state == TrainerClientType.InProgress)
						{
							clientInfoView.iterationsDone = clientModel.iterationsDone;
							clientInfoView.iterationsGoal = clientModel.iterationsGoal;
						}
					}
				}
				else
				{
					var hireBtnOn = i == trainers.Length;
					trainerViewItem.hireBtnOn = hireBtnOn;
					trainerViewItem.mode = TrainersViewItem.ViewMode.Hire;
					if (hireBtnOn)
					{
						trainerViewItem.hirePrice = logic.HireCost;
						// HireTrainer receives two callbacks: the first hides the window and the
						// second does nothing.
						trainerViewItem.actionHire = () => logic.HireTrainer(() => view.Hide(), () => { });
					}
				}

				// Every slot gets its portrait, whether it is an info slot or a hire slot.
				trainerViewItem.portrait = portraits[i];
			}
		}

		private void UpdateTrainerInfoView(IPersonTrainerInfo trainer)
		{
			if (trainer == null)
			{
				Debug.LogError("UpdateTrainerInfoView trainer is NULL");
				return;
			}

			WindowWithOptionsRequest.Dispatch(
				new TrainerInfoWindowType(),
				new TrainerInfoWindowOptions(trainer));
		}

		/// <summary>
		/// An index outside the current trainer list is ignored without any message.
		/// </summary>
		private void UpdateTrainerInfoView(int idx)
		{
			var trainer = logic.Trainers.ToArray();
			if (idx >= 0 && idx < trainer.Length)
			{
				UpdateTrainerInfoView(trainer[idx]);
			}
		}

		private void OnSetSelectionEvent(Person person, bool selected, bool focus)
		{
			// Deselection leaves the panel untouched; only a selection refreshes it.
			if (selected)
				UpdateTrainerPanelInfo(person);
		}

		private void UpdateTrainerPanelInfo(Person person)
		{
			var trainer = person as PersonTrainer;
			var trainerPanel = gui.hud.personPanel.trainer;
			if (trainer == null)
			{
				// When a non-trainer is selected while the panel is still active, the portrait of
				// the last trainer shown is put back.
				if (lastTrainerId != PersonData.InvalidId && trainerPanel.isActiveAndEnabled)
					trainerPanel.portrait = LogicPersonManager.GetPersonById(lastTrainerId).GetActor().GetPortrait();
				return;
			}

			lastTrainerId = trainer.id;

			gui.hud.personPanel.ShowTrainer();
			trainerPanel.personName = person.name;
			trainerPanel.portrait = person.GetActor().GetPortrait();
			trainerPanel.level = Loc.Get("idLevel") + " " + trainer.level;
			trainerPanel.expProgress = trainer.expProgress;
			trainerPanel.expTxt = trainer.expTxt;
			trainerPanel.levelUpOn = trainer.canLevelUp;
			trainerPanel.OnLevelUpClick = trainer.LevelUp;
			trainerPanel.OnInfoClick = () => UpdateTrainerInfoView(trainer);

			var clientInfoViews = trainerPanel.clients;
			for (int j = 0; j < trainer.clients.Length; ++j)
			{
				var clientInfoView = clientInfoViews[j];
				var clientModel = trainer.clients[j];
				clientInfoView.state = clientModel.state;
				clientInfoView.lvlUnlock = clientModel.lvlUnlock;
				if (clientModel.state == TrainerClientType.InProgress)
				{
					clientInfoView.iterationsDone = clientModel.iterationsDone;
					clientInfoView.iterationsGoal = clientModel.iterationsGoal;
				}
			}
		}

		/// <summary>
		/// The rename applies only when the info object is a Person. The panel's name is then
		/// written without checking which trainer the panel currently shows.
		/// </summary>
		private void OnNameChanged(IPersonTrainerInfo person, string newName)
		{
			var trainer = person as Person;
			if (trainer != null)
			{
				trainer.name = newName;
				var trainerPanel = gui.hud.personPanel.trainer;
				trainerPanel.personName = person.name;
			}
		}

		/// <summary>
		/// Non-trainers are ignored. For a trainer, the windows return to their default, the
		/// trainer is selected and centred on screen, the panel is refreshed and then the level-up
		/// animation plays.
		/// </summary>
		private void CharacterLevelUpEvent(Person person, int newLevel)
		{
			var trainer = person as PersonTrainer;

			if (trainer == null)
				return;

			gui.windows.OnShowDefault();

			characterInteractionProvider.SelectCharacter(person.id);

			ICharacterActor actor = characterInteractionProvider.GetCharacterActorBy(person.id);

			if (actor != null)
			{
				CameraController.instance.CenterCameraOn(actor.gameObject.transform.position);
			}

			UpdateTrainerPanelInfo(trainer);
			gui.hud.personPanel.trainer.playLvlUpAnim();
		}

		private void OnWindowClose(WindowType type)
		{
			// Only closing the trainer info window resets the panel portrait to the currently
			// selected trainer's portrait.
			if (!(type is TrainerInfoWindowType))
				return;
			var selectedTrainer = logic.SelectedTrainer();
			if (selectedTrainer != null)
			{
				var trainerPanel = gui.hud.personPanel.trainer;
				trainerPanel.portrait = selectedTrainer.GetActor().GetPortrait();
			}
		}

		private void OnCharacterStateChangedEvent(Person person, PersonState oldState, PersonState newState)
		{
			var trainer = person as PersonTrainer;

			if (trainer == null)
				return;

			// Returning early when the old state is already Refused means a Refused-to-Refused
			// change does not rebuild the icon; only entering Refused from another state places
			// it.
			if (oldState == PersonState.Refused)
				return;

			if (newState == PersonState.Refused)
			{
				SetOverheadUIRefused(trainer);
			}
		}

		private void SetOverheadUIRefused(PersonTrainer trainer)
		{
			var actor = characterInteractionProvider.GetCharacterActorBy(trainer.id);
			if (actor != null)
			{
				// Any current icon is removed first, so the refused icon replaces rather than
				// stacks.
				actor.RemoveOverheadUIIcon();

				var data = new OverheadUIDataCharacter();
				data.state = OverheadUIDataCharacter.State.Bored;

				var iconHolder = new OverheadIconInstanceHolder<SingleActionIcon>(characterOverheadIconPrefab, null, false);
				data.ApplyData(iconHolder.instance);
				iconHolder.icon.FrontIcon = false;
				iconHolder.instance.onClick.AddListener(() => TryResolveRefusedState(trainer));
				actor.SetOverheadUIIcon(iconHolder, true);
			}
		}

		private Equipment EquipForTrainerByState(IEnumerable<Equipment> equipments, PersonTrainerClient client, EquipmentState state)
		{
			// Returns the client's pick among equipment in the given state, or null when the
			// client finds none.
			return client.SelectSuitableEquipment(equipments, equip => equip.state == state);
		}

		private void FocusAndSelect(Equipment equip)
		{
			var locActor = equipmentInteractionProvider.GetEquipmentActor(equip.id);
			CameraController.instance.CenterCameraOn(locActor.gameObject.transform.position);
			equipmentInteractionProvider.SelectEquipmentRequest(locActor.id, allowDeselectionIfSelected: false);
		}

		/// <summary>
		/// Candidates are equipment in the trainer's room, in one of four states, whose trainer
		/// level requirement does not exceed the trainer's level; for example, a level 3 trainer
		/// skips equipment needing level 5. Each client with a person is tried in turn. For each
		/// one, states are checked in the priority order complete, assembling, repairing and
		/// broken, and the first match is focused. Failing that, the first estate type the client
		/// needs that can be bought opens a purchase prompt. If nothing fits, the search moves on
		/// to the next client.
		/// </summary>
		private void TryResolveRefusedState(PersonTrainer trainer)
		{
			var equipments =
				logic.Equipments
					.Where(e => (e.roomName == trainer.roomType) &&
								(e.state == EquipmentState.AssemblyComplete
								|| e.state == EquipmentState.Assembling
								|| e.state == EquipmentState.Repairing
								|| e.state == EquipmentState.Broken)
								&& !(e.estateType.trainerLevelRequirement > trainer.level))
					.ToArray();

			// This query is deferred, so the player level filter is applied each time a client's
			// SelectSuitableEstateType enumerates it.
			var estateTypes = DataTables.instance.estateTypes.Values.Where(e => e.levelRequirement <= PlayerProfile.level);

			foreach (var client in trainer.clients)
			{
				var testClient = client.client;
				if (testClient == null)
					continue;
				var equip = EquipForTrainerByState(equipments, testClient, EquipmentState.AssemblyComplete);
				if (equip != null)
				{
					FocusAndSelect(equip);
					return;
				}

				equip = EquipForTrainerByState(equipments, testClient, EquipmentState.Assembling);
				if (equip != null)
				{
					FocusAndSelect(equip);
					return;
				}

				equip = EquipForTrainerByState(equipments, testClient, EquipmentState.Repairing);
				if (equip != null)
				{
					FocusAndSelect(equip);
					return;
				}

				equip = EquipForTrainerByState(equipments, testClient, EquipmentState.Broken);
				if (equip != null)
				{
					FocusAndSelect(equip);
					return;
				}

				var estateTypesNeeded = testClient.SelectSuitableEstateType(estateTypes);
				// If every needed type is unaffordable, the loop falls through to the next client
				// without a message.
				if (estateTypesNeeded.Count > 0)
				{
					foreach (var estateType in estateTypesNeeded)
					{
						if (logic.CanBuyEstateType(estateType))
						{
							ConfirmBuyEquip(estateType);
							return;
						}
					}
				}
				else
				{
					Debug.LogError("ACHTUNG: estateTypesNeeded.Count == 0");
				}
			}
		}

		/// <summary>
		/// Being async void, this returns to its caller at the await; the shop opens, on the
		/// equipment category showing this estate type, only after the player confirms.
		/// </summary>
		private async void ConfirmBuyEquip(EstateType estateType)
		{
			var confirmed = await ModalDialog.ProposeToBuyEquipForTrainer(estateType);
			if (confirmed)
			{
				WindowWithOptionsRequest.Dispatch(new XShop(), new ShopWindowOptions
				{
					Category = ShopItemType.Equipment,
					ShowEstateType = estateType
				});
			}
		}

		/// <summary>
		/// The level-up icon takes priority over XP feedback whenever the trainer can level up.
		/// </summary>
		public void OnXpUpdate(PersonTrainer trainer, int xp)
		{
			if (trainer.canLevelUp)
				SetOverheadUILevelUp(trainer);
			else
				SetOverheadUIXP(trainer, xp);
		}

		private void SetOverheadUILevelUp(PersonTrainer trainer)
		{
			var actor = characterInteractionProvider.GetCharacterActorBy(trainer.id);
			if (actor != null)
			{
				var sa = new OverheadIconInstanceHolder<SingleActionIcon>(characterOverheadTrainerLevelUpPrefab, null, false);
				// Clicking the icon levels the trainer up directly.
				sa.instance.onClick.AddListener(trainer.LevelUp);
				actor.RemoveOverheadUIIcon();
				actor.SetOverheadUIIcon(sa, true);
			}
		}

		private void SetOverheadUIXP(PersonTrainer trainer, int xp)
		{
			var actor = characterInteractionProvider.GetCharacterActorBy(trainer.id);
			if (actor != null)
			{
				TrainerParticlesXP trainerParticlesExp = null;

				// An XP icon already on the actor is reused, so repeated gains play on the same
				// particles instead of replacing the icon each time.
				if (actor.overheadUIIcon != null)
				{
					trainerParticlesExp = actor.overheadUIIcon.GetComponent<TrainerParticlesXP>();
				}

				if (trainerParticlesExp == null)
				{
					var sa = new OverheadIconInstanceHolder<SingleActionIcon>(characterOverheadTrainerXPPrefab, null, false);
					actor.RemoveOverheadUIIcon();
					actor.SetOverheadUIIcon(sa, true);
					trainerParticlesExp = sa.icon.GetComponent<TrainerParticlesXP>();
				}

				if (trainerParticlesExp)
				{
					// Particles play after 0.5 seconds; the inner null check uses Unity's object
					// comparison, so an icon destroyed during the wait is skipped.
					DelayedInvoke(() =>
					{
						if (trainerParticlesExp != null)
							trainerParticlesExp.Play(xp);
					}, 0.5f);
				}
			}
		}
	}
}

#pragma warning restore 1591
