/*
 * Connects the trainer logic to the trainers list window, the trainer info window, the HUD trainer
 * panel and the overhead icons above trainer actors. Awake and Start bind view callbacks and
 * subscribe to static events. OnDestroy removes those subscriptions. View data is re-read from the
 * logic each time a view is shown or an event arrives, so nothing is cached except the portraits
 * and the last trainer shown. Two overhead flows exist. XP gains show particles or a level-up
 * icon. A trainer entering the Refused state gets a clickable icon that walks through equipment
 * and shop options to resolve it.
 */
namespace GalraLio.MyGym.Presentation.Facades
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	
	using GalraLio.MyGym.Presentation.Base;
	using GalraLio.MyGym.Core.Strange.Signals;
	using GalraLio.MyGym.View.UI.HUD;
	using GalraLio.MyGym.View.UI.OverheadUI.Components;
	using GalraLio.MyGym.View.UI;
	using GalraLio.MyGym.View.UI.Trainers;
	using GalraLio.MyGym.Logic.Trainers.Facade;
	using GalraLio.MyGym.View.UI.Windows;
	using GalraLio.MyGym.Logic.Persons.Events;
	using GalraLio.MyGym.View.Actors;
	using GalraLio.MyGym.View.Actors.Helpers;
	using GalraLio.MyGym.View.CameraHelpers;
	using GalraLio.MyGym.Logic.Persons;
	using GalraLio.MyGym.Data.Person;
	using GalraLio.MyGym.Data.Person.Info;
	using GalraLio.MyGym.View.UI.OverheadUI;
	using GalraLio.MyGym.View.UI.OverheadUI.Data;
	using GalraLio.MyGym.Core.EventSystem;
	using GalraLio.MyGym.Core.Strange.Interfaces;
	using GalraLio.MyGym.Logic.Estate;
	using GalraLio.MyGym.Data.Estate;
	using GalraLio.MyGym.View.UI.HUD.PersonPanel;
	using GalraLio.MyGym.Data;
	using GalraLio.MyGym.Logic.Persons.Facade;
	using GalraLio.MyGym.Logic.Persons.Mechanics;
	using GalraLio.MyGym.Logic.Trainers;
	using GalraLio.MyGym.Logic.Shop.Items;
	using GalraLio.MyGym.Core;
	
	public class PresentationTrainers : BasePresenter<PresentationTrainers, LogicTrainers>
	{

		#region View Interfaces
		private TrainersView view;
		private TrainerInfoView viewTrainerInfo;
		/// <summary>
		/// Holds one portrait per trainer slot. It is built in Start from maxTrainersCount and is
		/// indexed by slot in UpdateTrainersView.
		/// </summary>
		private CharacterPortrait[] portraits = null;
		#endregion
		
		[SerializeField]
		protected SingleActionIcon characterOverheadTrainerLevelUpPrefab = null;

		[SerializeField]
		protected SingleActionIcon characterOverheadTrainerXPPrefab = null;

		[SerializeField]
		protected SingleActionIcon characterOverheadIconPrefab = null;

		/// <summary>
		/// Static, so the last trainer shown in the HUD panel is shared by every instance and
		/// outlives this one.
		/// </summary>
		private static PersonTrainer _lastTrainer;

		protected override void Awake()
		{
			viewTrainerInfo = gui.trainerInfo;
			view = gui.trainers;
			view.OnUpdateContentOnShow_Callback = UpdateTrainersView;
			viewTrainerInfo.ShowTrainer = UpdateTrainerInfoView;
			// When the info window hides, passing null makes the HUD panel restore the last
			// trainer's portrait.
			viewTrainerInfo.OnHide_Callback = () => UpdateTrainerPanelInfo(null);
			gui.windows.OnWindowCloseEvent += OnWindowClose;

			EventSystem.StaticEvent<CharacterLevelUpEvent.Delegate, Person, int>.Event += CharacterLevelUpEvent;
			EventSystem.StaticEvent<CharacterStateChangedEvent.Delegate, Person, PersonState, PersonState>.Event += OnCharacterStateChangedEvent;
		}

		protected override void OnDestroy()
		{  
			// This subscription is added in Start, not in Awake, and it is removed here together
			// with the two added in Awake.
			EventSystem.StaticEvent<SetSelectionEvent.Delegate, Person, bool, bool>.Event -= OnSetSelectionEvent;
			EventSystem.StaticEvent<CharacterLevelUpEvent.Delegate, Person, int>.Event -= CharacterLevelUpEvent;
			EventSystem.StaticEvent<CharacterStateChangedEvent.Delegate, Person, PersonState, PersonState>.Event -= OnCharacterStateChangedEvent;

			gui.windows.OnWindowCloseEvent -= OnWindowClose;
		}

		protected override void Start()
		{
			// The selected visitor is remembered before the list opens, so the list can offer
			// Assign buttons for that visitor.
			gui.hud.personPanel.visitor.OnAssignTrainer = () => {
				logic.RememberSelectedVisitor();
				view.Show();
			};
			gui.hud.personPanel.trainer.OnOpenTrainersView = view.Show;

			int max = logic.maxTrainersCount;
			portraits = new CharacterPortrait[max];

			// Portraits are fetched by slot appearance and hidden until a row of the list takes
			// them.
			for(int i = 0; i < max; i++) {
				var appearance = logic.GetTrainerAppearance(i);
				portraits[i] = characterInteractionProvider.GetPortrait(appearance, typeof(IPersonTrainerInfo).Name);
				portraits[i].Hide();
			}

			EventSystem.StaticEvent<SetSelectionEvent.Delegate, Person, bool, bool>.Event += OnSetSelectionEvent;



		}
		
		public void UpdateTrainersView()
		{
			int maxTrainersCount = logic.maxTrainersCount;
			PersonTrainer[] trainers = logic.trainers.ToArray();

			// One row per slot up to maxTrainersCount. For example, with a max of 4 and 2
			// trainers, rows 0 and 1 show info, row 2 shows the hire button, and row 3 stays in
			// Hire mode without a button.
			view.list.UpdateItemsCount(maxTrainersCount);
			List<TrainersViewItem> items = view.list.items;
			
			for(int i = 0; i < maxTrainersCount; ++ i) {
				TrainersViewItem trainerViewItem = items[i];
				if(i < trainers.Length) {

					PersonTrainer trainer = trainers[i];

					trainerViewItem.idx = i;

					trainerViewItem.mode = TrainersViewItem.ViewMode.Info;
					trainerViewItem.level = Loc.Get("idLevel") + " " + trainer.level.ToString();
					trainerViewItem.nameOfPerson = trainer.name;
					trainerViewItem.expProgress = trainer.expProgress;
					trainerViewItem.expTxt = trainer.expTxt;
					trainerViewItem.levelUpOn = trainer.canLevelUp;
					trainerViewItem.actionLevelUp = trainer.LevelUp;

					// A row is full only when there is no free slot and no level-up is pending,
					// since levelling up can open more slots.
					trainerViewItem.isFull = !trainer.hasFreeSlot && !trainer.canLevelUp;
					trainerViewItem.actionShowInfo = UpdateTrainerInfoView;

					// Assignment is offered only during an assign flow, to a trainer that has a
					// free slot and no pending level-up.
					if(logic.goingToAssign && !trainer.canLevelUp && trainer.hasFreeSlot) {
						bool canAssign = trainer.CanAssignVisitor(logic.visitorToAssign);

						trainerViewItem.canAssign = canAssign;
						trainerViewItem.skillTooLow = !canAssign;
						if (canAssign)
						{
							trainerViewItem.actionAssign = () =>
							{
								// The closure reads idx when clicked. After a successful
								// assignment the new client is selected, the list is refreshed
								// with a delay, and the window is closed.
								PersonTrainerClient assignedClient = logic.AssignVisitorToTrainer(trainerViewItem.idx);
								if (assignedClient != null)
								{
									characterInteractionProvider.SelectCharacter(assignedClient.id);

									DelayedInvoke(UpdateTrainersView);

									view.Show(false);
								}
							};
						}
					} else {
						trainerViewItem.canAssign = false;
						trainerViewItem.skillTooLow = false;
					}

					// Indexes the view's client slots by the trainer's client index, so the view
					// needs at least as many slots as the trainer has clients. Iteration counts
					// are copied only for clients in progress.
					for(int k = 0; k < trainer.clients.Length; ++ k) {
						TrainerClientInfoView trainerClientInfo = trainerViewItem.clients[k];
						TrainingClientLogic trainingClientLogic = trainer.clients[k];
						trainerClientInfo.state = trainingClientLogic.state;
						trainerClientInfo.lvlUnlock = trainingClientLogic.lvlUnlock;
						if(trainingClientLogic.state == TrainerClientType.InProgress) {
							trainerClientInfo.iterationsDone = trainingClientLogic.iterationsDone;
							trainerClientInfo.iterationsGoal = trainingClientLogic.iterationsGoal;
						}
					}
				}
				else {
					// Only the first empty slot gets a working hire button. The window hides only
					// when HireTrainer reports success.
					var hireBtn = i == trainers.Length;
					trainerViewItem.hireBtnOn = hireBtn;
					trainerViewItem.mode = TrainersViewItem.ViewMode.Hire;
					if(hireBtn) {
						trainerViewItem.hirePrice = logic.hireCost;
						trainerViewItem.actionHire = () => {
							if(logic.HireTrainer()) {
								view.Hide();
							}
						};
					}
				}
				trainerViewItem.portrait = portraits[i];
			}
		}

		private void UpdateTrainerInfoView(IPersonTrainerInfo trainer)
		{
			// Logs and returns on null, so the info window keeps whatever it showed before.
			if(trainer == null) {
				Debug.LogError("UpdateTrainerInfoView trainer is NULL");
				return;
			}
			var nextUnlock = trainer.nextUnlock;
			// The callback captures this trainer, so a later name edit is written to the trainer
			// that opened the window.
			viewTrainerInfo.OnNameEditFinishCallback = () => OnNameChanged(trainer as Person);
			viewTrainerInfo.Show();
			viewTrainerInfo.nameOfPerson = trainer.name;
			viewTrainerInfo.level = trainer.level;
			viewTrainerInfo.expProgress = trainer.expProgress;
			viewTrainerInfo.expTxt = trainer.expTxt;
			viewTrainerInfo.maxClients = trainer.clientsMax;

			viewTrainerInfo.portrait = characterInteractionProvider.GetPortrait(trainer.id);
			viewTrainerInfo.bestWorkstation = logic.BestWorkstationForTrainer(trainer);
			viewTrainerInfo.coinsBonus = trainer.coinsBonus;

			viewTrainerInfo.nextUnlockSprite = nextUnlock.sprite;
			viewTrainerInfo.nextUnlockText = nextUnlock.text;
		}

		private void UpdateTrainerInfoView(int idx)
		{
			// Bounds-checked, so a stale row index from an older list is ignored.
			PersonTrainer[] trainers = logic.trainers.ToArray();
			if (idx >= 0 && idx < trainers.Length)
			{
				UpdateTrainerInfoView(trainers[idx]);
			}
		}

		private void OnSetSelectionEvent(Person person, bool selected, bool focus)
		{
            // Deselection is ignored. The panel only changes when a person becomes selected.
            if (selected)
            {
				UpdateTrainerPanelInfo(person);
			}
        }


		private void UpdateTrainerPanelInfo(Person person)
		{
			PersonTrainer trainer = person as PersonTrainer;
			HUDTrainerPanel uiTrainer = gui.hud.personPanel.trainer;
            // For a non-trainer, or null from the info window hiding, only the previous trainer's
            // portrait is restored, and only if the panel is active.
            if (trainer == null) {
				if (_lastTrainer != null && uiTrainer.isActiveAndEnabled)
				{ 
					uiTrainer.portrait = characterInteractionProvider.GetPortrait(_lastTrainer.id);
				}
				return;
			}
			_lastTrainer = trainer;
			gui.hud.personPanel.ShowTrainer();
			uiTrainer.personName = person.name;
			uiTrainer.portrait = characterInteractionProvider.GetPortrait(person.id);
			uiTrainer.level = Loc.Get("idLevel") + " " + trainer.level;
			uiTrainer.expProgress = trainer.expProgress;
			uiTrainer.expTxt = trainer.expTxt;
			uiTrainer.levelUpOn = trainer.canLevelUp;
			uiTrainer.OnLevelUpClick = trainer.LevelUp;
			uiTrainer.OnInfoClick = () => {
				UpdateTrainerInfoView(trainer);
			};

			for (int k = 0; k < trainer.clients.Length; ++k)
			{
				TrainerClientInfoView trainerClientInfo = uiTrainer.clients[k];
				TrainingClientLogic trainingClientLogic = trainer.clients[k];
				trainerClientInfo.state = trainingClientLogic.state;
				trainerClientInfo.lvlUnlock = trainingClientLogic.lvlUnlock;
				if (trainingClientLogic.state == TrainerClientType.InProgress)
				{
					trainerClientInfo.iterationsDone = trainingClientLogic.iterationsDone;
					trainerClientInfo.iterationsGoal = trainingClientLogic.iterationsGoal;
				}
			}
		}

		/// <summary>
		/// Reads the name from the shared info window's text field, not from the trainer data.
		/// </summary>
		private void OnNameChanged(Person person)
		{
			TrainerInfoView viewTrainerInfo = gui.trainerInfo;
			person.name = viewTrainerInfo.trainerName.text;
		}

		private void CharacterLevelUpEvent(Person person, int newLevel)
		{
			var trainer = person as PersonTrainer;
			// Reacts only to trainers. It resets windows, selects the trainer, moves the camera to
			// its actor if one exists, refreshes the panel and plays the animation.
			if (trainer != null)
			{
				gui.windows.OnShowDefault();

				characterInteractionProvider.SelectCharacter(person.id);

				var ch = characterInteractionProvider.GetCharacterActor(person.id);
				if (ch != null) {
					CameraController.instance.AutoMoveTo(ch.gameObject);
				}

				UpdateTrainerPanelInfo(trainer);
				gui.hud.personPanel.trainer.playLvlUpAnim();
			}
		}



		private void OnWindowClose(WindowTypes type)
		{
			if(type == WindowTypes.TrainersInfoView) {
				var trainer = logic.SelectedTrainer();
				if(trainer != null) {
					UpdateTrainerPanelInfo(trainer);
				}

				// All list portraits are hidden when the info window closes.
				foreach(var p in portraits) {
					p.Hide();
				}
			}
		}

		private void OnCharacterStateChangedEvent(Person person, PersonState oldState, PersonState newState)
		{
			if (person != null)
            {
				var trainer = person as PersonTrainer;
				if (trainer != null)
                {
					// Acts only on a transition into Refused. Staying Refused, or leaving it,
					// returns early.
					if (oldState == PersonState.Refused || newState != PersonState.Refused)
                    {
						return;
                    }
					SetOverheadUIRefused(trainer);
				}
            }
		}


		private void SetOverheadUIRefused(PersonTrainer trainer)
		{
			var actor = characterInteractionProvider.GetCharacterActor(trainer.id);
			if (actor != null)
			{
				actor.RemoveOverheadUIIcon();
				int actorId = actor.id;
				Action setIcon = null;
				// The closure fetches the actor again by id and shows the Bored icon only while
				// this presenter still exists and the person is still Refused. It is invoked once,
				// right away.
				setIcon = () =>
				{
					ICharacterActor character = characterInteractionProvider.GetCharacterActor(actorId);
					if (this != null && gameObject != null && character.personInfo.state == PersonState.Refused)
					{
						OverheadUIDataCharacter dataIcon = new OverheadUIDataCharacter()
						{
							state = OverheadUIDataCharacter.State.Bored
						};
						OverheadIconInstanceHolder<SingleActionIcon> icon = new OverheadIconInstanceHolder<SingleActionIcon>(characterOverheadIconPrefab);
						dataIcon.ApplyData(icon.instance);
						icon.icon.FrontIcon = false;
						// Clicking the icon captures the trainer, and each click searches again
						// for a way out of the refused state.
						icon.instance.onClick.AddListener(() => {
							TryResolveRefusedState(trainer);
						});

						character.SetOverheadUIIcon(icon, true);
					}
				};
				setIcon();
			}
		}
		private Equipment EquipForTrainerByState(IEnumerable<Equipment> equipments, PersonTrainerClient client, EquipmentState state) {
			// The predicate passed to the client's selection keeps only equipment in the given
			// state.
			return client.SelectSuitableEquipment(equipments, equip => equip.state == state);
		}

		private void FocusAndSelect(Equipment equip) {
			IEquipmentActor equipActor = equipmentInteractionProvider.GetEquipmentActor(equip.id);
			CameraController.instance.AutoMoveTo(equipActor.gameObject);
			equipmentInteractionProvider.SelectEquipmentRequest(equipActor.id, false);
		}

		private void TryResolveRefusedState(PersonTrainer trainer)
		{
			// Candidate equipment is in the trainer's room, is complete, assembling, repairing or
			// broken, and has a trainer level requirement no higher than the trainer's level.
			var trainerEquipments = logic.equipments.Where(e => e.roomName == trainer.roomName && (e.state == EquipmentState.AssemblyComplete || e.state == EquipmentState.Assembling || e.state == EquipmentState.Repairing || e.state == EquipmentState.Broken) &&
				!(e.estateType.trainerLevelRequirement > trainer.level))
				.ToArray();
			// This is a deferred LINQ query, so it is evaluated again with the player's current
			// level each time it is enumerated.
			var usableEquipTypes = DataTables.instance.estateTypes.Values.Where(e => e.levelRequirement <= logic.playerProfile.level);
			// Clients are checked in order, and clients with no visitor are skipped. For each one,
			// complete equipment is preferred, then assembling, repairing and broken equipment.
			// The first match is focused and the method returns.
			foreach (TrainingClientLogic cl in trainer.clients)
			{
				if (cl.client == null)
				{
					continue;
				}
				var ec = EquipForTrainerByState(trainerEquipments, cl.client, EquipmentState.AssemblyComplete);
				if (ec != null)
				{
					FocusAndSelect(ec);
					return;
				}
				var es = EquipForTrainerByState(trainerEquipments, cl.client, EquipmentState.Assembling);
				if (es != null)
				{
					FocusAndSelect(es);
					return;
				}
				var em = EquipForTrainerByState(trainerEquipments, cl.client, EquipmentState.Repairing);
				if (em != null)
				{
					FocusAndSelect(em);
					return;
				}
				var eb = EquipForTrainerByState(trainerEquipments, cl.client, EquipmentState.Broken);
				if (eb != null)
				{
					FocusAndSelect(eb);
					return;
				}
				// If no existing equipment fits, the first suggested type the player can buy opens
				// a purchase prompt. If no type is affordable, the next client is tried.
				var estateTypesNeeded = cl.client.SelectSuitableEstateType(usableEquipTypes);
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
				else {
					Debug.LogError("ACHTUNG: estateTypesNeeded.Count == 0");
				}
			}
		}

		private void ConfirmBuyEquip(EstateType estateType)
		{
			EquipShopItem equipShopItem = logic.getEquipShopItem(estateType);
			// The preview prefab is loaded from Resources by the shop item's mesh name and shown
			// inside the confirm window.
			GameObject prefab = Resources.Load<GameObject>("UI/EquipmentUI3dPrefabs/" + equipShopItem.MeshPrefab);
			GameObject preview = UnityEngine.Object.Instantiate(prefab);
			gui.confirmWnd.On3dObjectConfirm(Loc.Get("msgEquipForTrainHeader"), Loc.Get("msgEquipForTrainMessage"), preview);
			preview.transform.localScale = Vector3.one;
            preview.SetActive(true);
			gui.confirmWnd.OnConfirm = () =>
			{
				// Confirming opens the shop on the Equipment category, pointed at this estate
				// type.
				WindowWithOptionsRequestSignal.Dispatch(WindowTypes.ShopWindow, new ShopWindowOptions()
				{
					Category = ShopItemType.Equipment,
					ShowEstateType = estateType
				});
			};
		}

		public void OnXpUpdate(PersonTrainer trainer, int xp) {
			// A pending level-up replaces the XP particles with the level-up icon.
			if (trainer.canLevelUp) {
				SetOverheadUILevelUp(trainer);
			} else {
                SetOverheadUIXP(trainer, xp);
			}
		}

		private void SetOverheadUILevelUp(PersonTrainer trainer) {
			var actor = characterInteractionProvider.GetCharacterActor(trainer.id);
			if (actor != null) {
				OverheadIconInstanceHolder<SingleActionIcon> icon = new OverheadIconInstanceHolder<SingleActionIcon>(characterOverheadTrainerLevelUpPrefab);
				// Clicking the icon levels the trainer up. needToUpdateOverheadUI is set once the
				// icon is placed.
				icon.instance.onClick.AddListener(trainer.LevelUp);

				actor.RemoveOverheadUIIcon();
				actor.SetOverheadUIIcon(icon, true);
				trainer.needToUpdateOverheadUI = true;
			}
		}

		private void SetOverheadUIXP(PersonTrainer trainer, int xp) {
			var actor = characterInteractionProvider.GetCharacterActor(trainer.id);
			if (actor != null)
			{
				TrainerParticlesXP particlesComponent = null;
				// Reuses the particle component of the current icon if it has one. Otherwise the
				// current icon is replaced by the XP prefab.
				if (actor.overheadUIIcon != null)
				{
					particlesComponent = actor.overheadUIIcon.GetComponent<TrainerParticlesXP>();
				}
				if (particlesComponent == null)
				{
					OverheadIconInstanceHolder<SingleActionIcon> icon = new OverheadIconInstanceHolder<SingleActionIcon>(characterOverheadTrainerXPPrefab);
					actor.RemoveOverheadUIIcon();
					actor.SetOverheadUIIcon(icon, true);
					particlesComponent = icon.icon.GetComponent<TrainerParticlesXP>();
				}
				if (particlesComponent)
				{
					// Particles play after half a second. The closure checks again because the
					// component may be destroyed before then.
					DelayedInvoke(() =>
					{
						if (particlesComponent != null) {
							particlesComponent.Play(xp);
						}
					}, 0.5f);
				}
			}
		}

    }
}
