/*
 * Runs gym persons during normal play. It creates visitors with quest data and fixed first
 * objectives, tracks which single character is selected, and handles kicking, quest claims and
 * paid skipping. Selection is driven both by direct requests and by static equipment, room and
 * view events. Those subscriptions are made in PreStart and undone in CleanUp. Loading happens in
 * two steps: OnLoaded rebuilds persons from saved data, then OnPostLoad restores them and runs an
 * OfflineTrainer over the time that passed since the save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Data;
using static GalraLio.MyGym.Data.BalanceData;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Persons.Tasks;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Rooms;
using UnityEngine;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Logic.Estate.Events;
using GalraLio.MyGym.Logic.Rooms.Events;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Logic.Player.Wallet;
using RoomDeactivatedEvent = GalraLio.MyGym.Logic.Rooms.Events.RoomDeactivatedEvent;

namespace GalraLio.MyGym.Logic.Persons.Facade
{
	public class LogicPersonManagerGame : LogicPersonManagerBase
	{
		/// <summary>
		/// Set only while SelectCharacterRequest sends its selection events. Any selection request
		/// that arrives during that time is rejected.
		/// </summary>
		bool selectionLoopGuard;
		/// <summary>
		/// Found in the scene in PreStart; OnSwitchGlobalView uses it to hide the exercise selector
		/// panel.
		/// </summary>
		GUIRoot _gui;

		[Inject]
		public LogicTutorial LogicTutorial { get; set; }

		[Inject]
		public IWallet Wallet { get; set; }

		[Inject]
		public SwitchGlobalViewSignal SwitchGlobalViewSignal { private get; set; }

		public override bool hasSelection => selectedCharacterId_ != PersonData.InvalidId;
		public override int selectedCharacterId => selectedCharacterId_;

		public void OnCharacterPositionUpdated(int id, RoomCoordinates position, float heading)
		{
			var person = GetPerson(id);
			if (person != null)
			{
				person.UpdatePosition(position, heading);
			}
		}

		protected override void PreStart()
		{
			base.PreStart();

			// FindObjectOfType returns null if no GUIRoot is active, and OnSwitchGlobalView would
			// then fail when it reads _gui.hud.
			_gui = UnityEngine.Object.FindObjectOfType<GUIRoot>();

			// Static events hold their handlers past this object's life, so CleanUp must remove
			// these same handlers.
			StaticEvent<EquipmentSelectionEvent.Delegate, Equipment, bool>.Event += OnEquipmentSelectionEvent;
			StaticEvent<RoomDeactivatedEvent.Delegate, RoomType>.Event += OnRoomDeactivatedEvent;

			SwitchGlobalViewSignal.AddListener(OnSwitchGlobalView);
		}

		protected override void CleanUp()
		{
			base.CleanUp();

			StaticEvent<EquipmentSelectionEvent.Delegate, Equipment, bool>.Event -= OnEquipmentSelectionEvent;
			StaticEvent<RoomDeactivatedEvent.Delegate, RoomType>.Event -= OnRoomDeactivatedEvent;

			SwitchGlobalViewSignal.RemoveListener(OnSwitchGlobalView);
		}

		#region Fixed Visitors

		/// <summary>
		/// Builds an Exercise objective with the given iteration goal. It uses the first exercise
		/// of the estate type at index equipId in DataTables.
		/// </summary>
		static VisitorQuestObjectiveData PrepareQuestData(int equipId, int number) =>
			new VisitorQuestObjectiveData
			{
				type = VisitorQuestType.Exercise,
				iterationsGoal = number,
				exercise = DataTables.instance.estateTypes[equipId].exercises[0]
			};

		/// <summary>
		/// Keyed by new person id. For example, the visitor that gets id 3 is given one iteration
		/// of the first exercise of estate type 5.
		/// </summary>
		IDictionary<int, VisitorQuestObjectiveData> predefinedTasks = new Dictionary<int, VisitorQuestObjectiveData>
		{
			{ 3, PrepareQuestData(5, 1) },
			{ 4, PrepareQuestData(1, 1) },
			{ 5, PrepareQuestData(5, 1) },
			{ 6, PrepareQuestData(1, 1) },
			{ 7, PrepareQuestData(5, 1) },
			{ 8, PrepareQuestData(7, 1) },
			{ 9, PrepareQuestData(1, 1) },
			{ 10, PrepareQuestData(7, 1) },
		};
		#endregion

		public override PersonVisitor CreateVisitor(RoomType roomName, Person.EntranceMode entranceMode, string spawnZoneName = null, List<VisitorQuestObjectiveData> predefined = null)
		{
			int newId = persons.ProposeKey();

			var questData = new VisitorQuestData(newId);
			var visitorData = new PersonVisitorData(newId, 100, roomName, questData);
			persistentData.PersonsData.Add(visitorData);
			RandomizeAppearance(ref visitorData.appearance, PersonAppearance.ViewType.Talking, true, false);
			visitorData.name = GenerateRandomName(visitorData.appearance.gender, true);
			visitorData.appearance.bodyType = default(PersonAppearance.BodyType);

			PersonVisitor visitor = new PersonVisitor(visitorData);
			Binder.injector.Inject(visitor);
			persons.Add(newId, visitor);
			if (predefined != null)
				visitor.PredefinedQuestObjectives = predefined;
			// This check runs after the predefined argument is applied. A fixed entry for newId
			// therefore replaces any list the caller passed.
			if (predefinedTasks.ContainsKey(newId))
				visitor.PredefinedQuestObjectives = new List<VisitorQuestObjectiveData>{predefinedTasks[newId]};
			visitor.OnCreated(presenter, spawnZoneName);
			visitor.OnPostCreate(entranceMode);

			SaveRequested.Dispatch(SaveType.OnThisFrame);
			return visitor;
		}

		/// <summary>
		/// Returns true when the selection ends up as requested, including when id is already
		/// selected; that case sends no events. Passing PersonData.InvalidId deselects: newPerson
		/// stays null, the id is stored and only the old person gets deselection calls.
		/// </summary>
		public override bool SelectCharacterRequest(int id)
		{
			if (!characterSelectionEnabled || selectionLoopGuard)
			{
				return false;
			}

			var equipmentManager = Binder.GetInstance<IEquipmentManager>();

			Person oldPerson = null;
			Person newPerson = null;

			if (selectedCharacterId_ != PersonData.InvalidId)
			{
				persons.TryGetValue(selectedCharacterId_, out oldPerson);
			}

			if (id == PersonData.InvalidId)
			{
				// Do nothing for now
			}
			else
			{
				if (selectedCharacterId_ != PersonData.InvalidId && id == selectedCharacterId_)
				{
					return true; 
				}

				// Selecting someone is refused while equipment is in edit mode or when the id is
				// unknown. Deselecting with InvalidId is still allowed in both cases.
				if (equipmentManager.isInEditMode ||
					!persons.TryGetValue(id, out newPerson))
				{
					return false; // Failed select
				}
			}

			// The new person may refuse through SelectRequest. In that case the stored id and the
			// old selection stay unchanged.
			if (newPerson == null || newPerson.SelectRequest())
			{
				selectedCharacterId_ = id;

				// Handlers of the events sent below may call SelectCharacterRequest again; the
				// guard makes those calls return false instead of starting another round of
				// events.
				selectionLoopGuard = true; // Set guard from causing infinite sounds
				if (oldPerson != null)
				{
					oldPerson.OnDeselected();
					StaticEvent<SetSelectionEvent.Delegate, Person, bool, bool>.Send(oldPerson, false, true);
				}
				if (newPerson != null)
				{
					newPerson.OnSelected();
					StaticEvent<SetSelectionEvent.Delegate, Person, bool, bool>.Send(newPerson, true, false);
				}
				selectionLoopGuard = false;
				return true; // Success select
			}
			else
			{
				return false; // Failed select
			}
		}

		public override void DeselectCharacterIfSelectedRequest(int id)
		{
			if (persons.TryGetValue(id, out var person))
			{
				DeselectCharacterIfSelectedRequest(person);
			}
		}

		/// <summary>
		/// Reads the current id before looking it up. When nothing is selected the lookup finds
		/// nobody and nothing happens.
		/// </summary>
		public override void DeselectCharacterIfSelectedRequest()
		{
			int selectedId = selectedCharacterId;
			if (persons.TryGetValue(selectedId, out var person))
			{
				DeselectCharacterIfSelectedRequest(person);
			}
		}

		public override bool KickRequest(int id)
		{
			if (persons.TryGetValue(id, out var person))
			{
				// A save is asked for only when the person accepts the kick.
				if (person.KickRequest())
				{
					SaveRequested.Dispatch(SaveType.OnThisFrame);
					return true;
				}
			}

			return false;
		}

		public override bool ClaimQuestRequest(Person person)
		{
			return person.ClaimQuestRequest(false);
		}

		public override bool ClaimQuestRequest(int id)
		{
			if (persons.TryGetValue(id, out var person))
			{
				return ClaimQuestRequest(person);
			}
			return false;
		}

		public override void SetCharactersSelectionMode(bool allowSelection)
		{
			Debug.Log($"Setting character selection mode to {allowSelection}");
			// The current selection is cleared before the flag is switched off.
			// SelectCharacterRequest returns false while selection is disabled, so doing it in the
			// other order would leave the old selection in place.
			if (!allowSelection)
			{
				if (selectedCharacterId_ != PersonData.InvalidId)
					SelectCharacterRequest(PersonData.InvalidId);
			}

			characterSelectionEnabled = allowSelection;
		}

		/// <summary>
		/// A null cost returns false. A cost of zero or less skips payment. Otherwise the money
		/// must be spent first, and only visitors whose CanSkipAll is true are skipped.
		/// </summary>
		public override bool SkipAll()
		{
			var cost = SkipCostForAllVisitors;

			if (cost != null)
			{
				if (cost.value <= 0 || PlayerProfile.SpendMoney(cost.ToItemPrice(), new SpendingInfo("Skip", "All")))
				{
					var visitors = persons.Values.OfType<PersonVisitor>().Where(p => p.CanSkipAll);
					foreach (var v in visitors)
						v.SkipAll();

					SaveRequested.Dispatch(SaveType.OnThisFrame);

					Analytics.GameEvent("SkipAll",
						new GameEventParam("Cost", cost),
						new GameEventParam("Level", PlayerProfile.level),
						new GameEventParam("Current FitBucks", Wallet.GetAmountOf(CurrencyType.FitBucks)));

					return true;
				}
			}

			return false;
		}

		#region Internal

		/// <summary>
		/// Clears the selection along with the base reset, so a failed load never leaves an id that
		/// points to a removed person.
		/// </summary>
		protected override void Reinit()
		{
			base.Reinit();

			selectedCharacterId_ = PersonData.InvalidId;
		}

		public override void OnLoaded(bool success)
		{
			if (success)
			{
				// Sentenced entries are removed from saved data before the rebuild, and persons
				// already in the map are skipped so Add never gets a duplicate key.
				persistentData.PersonsData.RemoveAll(x => x.state == PersonState.Sentenced);
				foreach (var data in persistentData.PersonsData)
				{
					if (persons.ContainsKey(data.id))
					{
						continue;
					}

					var newPerson = Person.InstantiateFromData(data);
					if (newPerson != null)
					{
						Binder.injector.Inject(newPerson);
						persons.Add(newPerson.id, newPerson);
					}
					else
					{
						Debug.LogError($"Invalid TileCharacterData.type `{data.GetType().Name}` in save data!");
					}
				}

				// Sentenced persons still in the map are recorded once in sentencedPersons. Every
				// other person gets OnLoaded.
				foreach (var person in persons.Values)
				{
					if (person.state == PersonState.Sentenced)
					{
						if (!sentencedPersons.Contains(person.id))
						{
							sentencedPersons.Add(person.id);
						}
					}
					else
					{
						person.OnLoaded();
					}
				}
			}
			else
			{
				persons.Clear();
				Reinit();
			}
		}

		public override void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
		{
			// Restore equipments state first
			List<Person> personsList = persons.Values.ToList();
			foreach (var person in personsList)
			{
				person.OnRestored(presenter);
			}

			var roomManager = Binder.GetInstance<IRoomManager>();
			var equipmentManager = Binder.GetInstance<IEquipmentManager>();
			// The trainer is built with the equipment and persons as they stand before the
			// OnPostLoad calls below. Its Simulate call runs only after every person has had
			// OnPostLoad.
			var trainer = new OfflineTrainer(default(RoomType), equipmentManager.Equipments, persons, loadTimeUTC, timePassedSinceSave);

			// Now update persons
			foreach (var person in personsList)
			{
				person.OnPostLoad(timePassedSinceSave, loadTimeUTC);
			}

			trainer.Simulate();
		}

		#endregion

		#region Event Handling

		/// <summary>
		/// Selecting occupied equipment selects its occupant, and deselecting it drops that
		/// occupant if it is the one selected. Selecting free, usable equipment sends the selected
		/// person there, but only if that person can be trained by the player and can take a task.
		/// </summary>
		void OnEquipmentSelectionEvent(Equipment equipment, bool selected)
		{
			if (equipment != null)
			{
				if (equipment.isOccupied)
				{
					if (selected && (equipment.occupantCharacterId != selectedCharacterId_))
					{
						SelectCharacterRequest(equipment.occupantCharacterId);
					}
					else if (!selected && equipment.occupantCharacterId == selectedCharacterId_)
					{
						DeselectCharacterIfSelectedRequest(equipment.occupantCharacterId);
					}
				}
				else
				{
					if (selected && equipment.isUsable)
					{
						if (selectedCharacterId_ != PersonData.InvalidId && persons.TryGetValue(selectedCharacterId_, out var person) && person.canBeTrainedByPlayer && person.CanSetTask)
						{
							// Uses -1 and 0f for the destination's extra arguments and
							// MoveToEquipment from the balance data for the movement.
							person.SetTask(new TaskGoto(new EquipmentDestination(equipment, -1, 0f), DataTables.instance.balanceData.Characters.Movement.MoveToEquipment, false));
						}
					}
				}
			}
		}

		/// <summary>
		/// Does nothing unless this person is the one selected. The event uses false for its last
		/// flag, where the deselect inside SelectCharacterRequest uses true.
		/// </summary>
		void DeselectCharacterIfSelectedRequest(Person person)
		{
			if (person.id == selectedCharacterId_)
			{
				selectedCharacterId_ = PersonData.InvalidId;

				person.OnDeselected();
				StaticEvent<SetSelectionEvent.Delegate, Person, bool, bool>.Send(person, false, false);
			}
		}

		/// <summary>
		/// Any room deactivation drops the current selection, whatever the room type.
		/// </summary>
		void OnRoomDeactivatedEvent(RoomType roomType)
		{
			DeselectCharacterIfSelectedRequest(selectedCharacterId);
		}

		void OnSwitchGlobalView(bool status)
		{
			// Only switching the global view on hides the exercise selector and deselects;
			// switching it off does nothing.
			if (!status)
			{
				return;
			}

			_gui.hud.exerciseSelectorPanel.Hide();
			DeselectCharacterIfSelectedRequest(selectedCharacterId);
		}
		#endregion

		#region Internal

		int selectedCharacterId_ = PersonData.InvalidId;
		bool characterSelectionEnabled = true;

		#endregion
	}
}
