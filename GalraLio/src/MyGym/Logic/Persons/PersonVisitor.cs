/*
 * Models a gym visitor who carries a visitor quest and can be turned into a sportsman, juicer or
 * trainer client. The quest logic is looked up or created from the visitor's saved quest data when
 * the visitor enters a room, or when it is loaded while not queued. It is dropped together with
 * that data when the visitor is kicked or quits. Each state change can upgrade the body type as
 * objectives complete, and each one schedules a save. The Became* methods build new data from the
 * current data and return a new person constructed from this one.
 */
using System;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Data.Quests.Juicer;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Persons.Tasks;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Logic.Serialization;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Persons {
	public class PersonVisitor : Person, IPersonVisitorInfo {
		private static readonly string visitorSpawnRoomZoneName = "visitor_spawn";
		private static readonly string visitorDespawnRoomZoneName = "visitor_despawn";
		private static readonly string visitorLobbyRoomZoneName = "visitor_lobby";
		/// <summary>
		/// Idle visitors may wander anywhere in the room rather than in a named zone.
		/// </summary>
		private static readonly string visitorIdleZoneName = CharacterDestination.wholeRoom;

		public override bool canBeTrainedByPlayer => true;
		public override string spawnRoomZoneName => visitorSpawnRoomZoneName;
		public override string despawnRoomZoneName => visitorDespawnRoomZoneName;
		public override string lobbyRoomZoneName => visitorLobbyRoomZoneName;
		public override string idleZoneName => visitorIdleZoneName;
		public VisitorQuestData visitorQuestData => data.visitorQuestData;
		public bool canAssignTrainer => GetCanAssignTrainer();
		/// <summary>
		/// Skipping is offered only in these four states and only while a quest exists that is
		/// neither completed nor claimed; GetSkipAllCost returns -1 otherwise.
		/// </summary>
		public bool canSkipAll =>
			state.In(PersonState.Idle, PersonState.WorkoutPending, PersonState.Workout, PersonState.ExerciseComplete)
			&& visitorQuest != null && !visitorQuest.Claimed && !visitorQuest.Completed;

		public VisitorQuestLogic visitorQuest { get; protected set; }
		/// <summary>
		/// Hides the base property, casting the stored data to the visitor-specific type so visitor
		/// fields can be read.
		/// </summary>
		protected new PersonVisitorData data => (PersonVisitorData) base.data;

		public PersonVisitor(IPersonManager personManager, PersonVisitorData personVisitorData) :
			base(personManager, personVisitorData) {
			visitorQuest = null;
		}

		protected PersonVisitor(IPersonManager personManager, PersonVisitorData personVisitorData, PersonVisitor convertFrom) :
			base(personManager, personVisitorData, convertFrom) {
			// Carries the same quest object over, so a person converted from this visitor keeps
			// its quest progress.
			visitorQuest = convertFrom.visitorQuest;
		}

		public static Person Instantiate(IPersonManager personManager, PersonData personData, bool strict) {
			// Compares the exact runtime type, so only PersonVisitorData itself produces a
			// visitor; every other data type yields null.
			if (personData.GetType() == typeof(PersonVisitorData)) {
				var visitorData = personData as PersonVisitorData;
				return new PersonVisitor(personManager, visitorData);
			}

			return null;
		}

		public VisitorQuestType? GetVisitorQuestCurrentObjectiveType() {
			return visitorQuest != null && visitorQuest.CurrentObjective != null ? ((VisitorQuestType?) visitorQuest.CurrentObjective.Type) : null;
		}

		public VisitorQuestObjectiveData GetVisitorQuestCurrentObjectiveData() {
			return visitorQuest == null || visitorQuest.CurrentObjective == null ? null : visitorQuest.CurrentObjective.GetData();
		}

		/// <summary>
		/// Puts the visitor into Leaving and raises the leaving event before building sportsman
		/// data from the current data, forced to the Strong body type; both old and new data are
		/// returned through the out parameters.
		/// </summary>
		public PersonSportsman BecameSportsman(SportsmanType sportsmanType, out PersonVisitorData oldData, out PersonSportsmanData newData) {
			ChangeState(PersonState.Leaving);
			StaticEvent<CharacterLeavingRoomEvent.Delegate, Person, bool>.Send(this, false);
			oldData = data;
			newData = new PersonSportsmanData(data, sportsmanType);
			newData.appearance.bodyType = PersonAppearance.BodyType.Strong;
			return new PersonSportsman(personManager, newData, this);
		}

		public PersonJuicer BecameJuicer(out PersonVisitorData oldData, out PersonJuicerData newData) {
			ChangeState(PersonState.Leaving);
			StaticEvent<CharacterLeavingRoomEvent.Delegate, Person, bool>.Send(this, false);
			oldData = data;
			// The new juice quest is keyed by this person's id.
			var juiceQuestData = new JuiceQuestData(id);
			newData = new PersonJuicerData(data, juiceQuestData);
			return new PersonJuicer(personManager, newData, this);
		}

		/// <summary>
		/// Unlike the other conversions, this one neither changes state nor raises the leaving
		/// event.
		/// </summary>
		public PersonTrainerClient BecameTrainerClient(out PersonVisitorData oldData, out PersonTrainerClientData newData) {
			oldData = data;
			newData = new PersonTrainerClientData(data);
			return new PersonTrainerClient(personManager, newData, this);
		}

		public int GetSkipAllCost() {
			if (!canSkipAll) {
				return -1;
			}

			// Objectives that can use the current exercise's equipment are charged once, by the
			// exercise's remaining time, instead of their own skip cost. Example: two matching
			// objectives with 30 s left add GetSkipCost(30) once, and one other incomplete
			// objective adds its own cost.
			var skipAllCost = 0;
			var taskExercise = FindTask<TaskExercise>(true);
			var addedExerciseCost = false;
			foreach (var objective in visitorQuest.Objectives) {
				if (taskExercise != null && objective.CanUseEquipment(taskExercise.taskExercise.equipment, taskExercise.taskExercise.tier)) {
					if (!addedExerciseCost) {
						// Rounded to the nearest second; an end time already in the past gives a
						// negative count, which is passed on as is.
						var secondsRemaining = Mathf.RoundToInt((float) (exerciseEndTime - DateTime.UtcNow).TotalSeconds);
						skipAllCost += DynamicPrice.GetSkipCost(secondsRemaining);
						addedExerciseCost = true;
					}

					continue;
				}

				if (!objective.Completed) {
					skipAllCost += objective.GetSkipCost();
				}
			}

			return skipAllCost;
		}

		/// <summary>
		/// Ends the current activity according to state, then completes every objective. Moving to
		/// ExerciseComplete lets OnStateChanged update the body type. visitorQuest is used without
		/// a null check, so callers should check canSkipAll first.
		/// </summary>
		public void SkipAll() {
			if (state == PersonState.Workout) {
				SkipExercise(true);
			}
			else if (state == PersonState.WorkoutPending || state == PersonState.Idle) {
				ResetTasks();
			}
			else if (state == PersonState.ExerciseComplete) {
				ResetTasks();
				// Going through Idle means the following change to ExerciseComplete starts from a
				// different state.
				ChangeState(PersonState.Idle);
			}

			visitorQuest.CompleteAllObjectives();
			ChangeState(PersonState.ExerciseComplete);
		}

		public override void OnPostCreate(EntranceMode entranceMode) {
			SetTask(new TaskIdle());
			base.OnPostCreate(entranceMode);
		}

		public override void OnLoaded() {
			// Queued visitors get their quest later, when EnterRoom runs.
			if (state != PersonState.InQueue) {
				SetupVisitorQuest();
			}

			SetTask(new TaskIdle());
		}

		public override bool CanUseEquipment(Equipment equipment, int tier) {
			// Equipment is usable only if it meets its level requirement and an unfinished quest
			// accepts its estate type and tier.
			return equipment.meetsLevelRequirement && visitorQuest != null && !visitorQuest.Completed && visitorQuest.CanUseEquipment(equipment.estateType, tier);
		}

		public override bool CanUseEquipment(Equipment equipment) {
			return equipment.meetsLevelRequirement && visitorQuest != null && !visitorQuest.Completed && visitorQuest.CanUseEquipment(equipment.estateType);
		}

		public override QuestStage? GetQuestStage() {
			return visitorQuest != null ? ((QuestStage?) visitorQuest.QuestStage) : null;
		}

		/// <summary>
		/// Claims only a completed, unclaimed quest. A sportsman reward is refused, with a
		/// cannot-transfer event naming the sport club, while sportsmen accept no transfers, unless
		/// forceClaim skips that check.
		/// </summary>
		public override bool ClaimQuestRequest(bool forceClaim = false) {
			if (visitorQuest != null && visitorQuest.Completed && !visitorQuest.Claimed) {
				if (!forceClaim) {
					if (visitorQuest.Reward.rewardType == QuestRewardType.BecameSportsmen &&
					    !personManager.gameCore.sportsmen.acceptsTransfers) {
						StaticEvent<CharacterCannotTransferEvent.Delegate, Person, string, Type>
							.Send(
								this, personManager.gameCore.roomManager.GetRoomNameOfType(RoomType.SportClub),
								typeof(PersonSportsman));
						return false;
					}
				}

				if (visitorQuest.Claim()) {
					personManager.gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
					return true;
				}
			}

			return false;
		}

		public override void OnStateChanged(PersonState oldState, PersonState newState) {
			base.OnStateChanged(oldState, newState);
			if (newState != PersonState.Idle) {
				personManager.DeselectCharacterIfSelectedRequest(id);
			}

			// Strong visitors are left alone. A completed quest makes the body Strong. A Weak body
			// becomes Normal once at least half the objectives are done, using integer division:
			// with 5 objectives, 5/2 = 2 completed is enough.
			if (newState == PersonState.ExerciseComplete && data.appearance.bodyType != PersonAppearance.BodyType.Strong && visitorQuest != null) {
				if (visitorQuest.Completed) {
					data.appearance.bodyType = PersonAppearance.BodyType.Strong;
					StaticEvent<CharacterAppearanceChangedEvent.Delegate, Person>.Send(this);
				}
				else if (data.appearance.bodyType == PersonAppearance.BodyType.Weak &&
				         visitorQuest.ObjectivesCompleted >= visitorQuest.ObjectivesCount / 2) {
					data.appearance.bodyType = PersonAppearance.BodyType.Normal;
					StaticEvent<CharacterAppearanceChangedEvent.Delegate, Person>.Send(this);
				}
			}

			personManager.gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
		}

		public override void EnterRoom(EntranceMode? entranceMode = null, MovementSettings movementSettings = null) {
			base.EnterRoom(entranceMode, movementSettings);
			SetupVisitorQuest();
		}

		public override bool SelectRequest() {
			return isSelectable;
		}

		public override void OnSelected() {
			base.OnSelected();
			if (visitorQuest != null) {
				visitorQuest.WasSeen();
				// A visitor whose exercise finished but whose quest is still open goes back to
				// Idle when selected.
				if (this.data.state == PersonState.ExerciseComplete && !visitorQuest.Completed) {
					ChangeState(PersonState.Idle);
				}
			}
		}

		/// <summary>
		/// A completed but unclaimed quest is force-claimed instead of kicking. Otherwise the quest
		/// is told of the kick and dropped with its saved data, and the visitor leaves.
		/// </summary>
		public override bool KickRequest() {
			if (canSetTask) {
				if (visitorQuest != null) {
					if (visitorQuest.Completed && !visitorQuest.Claimed) {
						return ClaimQuestRequest(true);
					}

					visitorQuest.OnVisitorKick();
					visitorQuest = null;
					data.visitorQuestData = null;
				}

				LeaveRoom(true);
				PersistentCore.instance.Analytics.GameEvent("Kick Visitor");
				return true;
			}

			return false;
		}

		public override void Quit() {
			if (!canSetTask) {
				return;
			}
			
			// The reward type is captured before the quest is removed, because it decides where
			// the visitor goes next.
			QuestRewardType? rewardType = null;
			if (visitorQuest != null) {
				rewardType = visitorQuest.Reward.rewardType;
				personManager.gameCore.quests.visitorQuests.RemoveQuest(visitorQuest);
			}
			visitorQuest = null;
			data.visitorQuestData = null;

			// With no quest, rewardType is null and the juice bar branch is taken. If any
			// conversion fails, execution falls through to LeaveRoom(false).
			if (rewardType == QuestRewardType.BecameSportsmen) {
				var became = personManager.gameCore.sportsmen.BecameSportsman(this, SportsmanType.Sportsman_0);
				if (became != null) {
					return;
				}
			}
			else {
				var juiceBarRoomName = personManager.gameCore.roomManager.GetRoomNameOfType(RoomType.JuiceBar);
				var juiceBarHasSeats = personManager.gameCore.juiceBar.GetCurrentClientsCount() < personManager.gameCore.juiceBar.GetMaxClientsCount();
				var hasPlacesInQueue = personManager.gameCore.roomManager.GetNumberOfPersonsInQueue(juiceBarRoomName) <
				                       personManager.gameCore.roomManager.GetRoomCurrentQueueMaxPlaces(juiceBarRoomName, false);
				if (juiceBarHasSeats || hasPlacesInQueue) {
					// Enters directly when a seat is free, otherwise joins the queue.
					var became = personManager.BecameJuicer(this, personManager.gameCore.roomManager.GetRoomNameOfType(RoomType.JuiceBar), juiceBarHasSeats ? EntranceMode.Auto : EntranceMode.ToQueue);
					if (became != null) {
						return;
					}
				}
			}

			LeaveRoom(false);
		}

		/// <summary>
		/// Does nothing once a quest is set or the quest manager is absent. An existing quest for
		/// the visitor id is reused before a new one is created from the saved data.
		/// </summary>
		protected void SetupVisitorQuest() {
			if (visitorQuest == null && visitorQuestData != null && personManager.gameCore.quests != null) {
				visitorQuest = personManager.gameCore.quests.visitorQuests.GetVisitorQuest(visitorQuestData.visitorId);
				if (visitorQuest == null) {
					visitorQuest = personManager.gameCore.quests.visitorQuests.NewVisitorQuest(visitorQuestData);
				}
			}
		}

		/// <summary>
		/// Trainer clients, and visitors with no quest or a finished one, cannot get a trainer;
		/// otherwise the answer follows canSetTask.
		/// </summary>
		private bool GetCanAssignTrainer() {
			if (this is PersonTrainerClient) {
				return false;
			}

			if (visitorQuest == null || visitorQuest.Completed) {
				return false;
			}

			return canSetTask;
		}
	}
}
