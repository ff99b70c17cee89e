/*
 * Runs the sportsmen side of the sport club room: it reads member lists and counts through
 * PersonManager, creates, converts and removes sportsmen, and asks the presenter to refresh the
 * HUD after each change. Capacity comes from the sportsmenStorageCapacity table, indexed by a
 * level that is stored on PersonManager rather than in this component. The expansion cost and the
 * next capacity read the table row one above the current level, and BuyNextExpand raises the level
 * once payment succeeds. Start caches the room name and subscribes to the static cannot-transfer
 * event, Subscribe hooks the training logic's exercise-finish event, and CleanUp removes both
 * handlers.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.Utils;

namespace GalraLio.MyGym.Logic.Facades
{
	public class LogicSportsmen : LogicComponent<PresentationSportsmen, LogicSportsmen>
	{
		//Inject
		[Inject]
		public IPlayerProfileManager PlayerProfile { get; set; }

		[Inject]
		public IPersonManager PersonManager { get; set; }

		[Inject]
		public IRoomManager RoomManager { get; set; }

		/// <summary>
		/// PersonManager is queried again on each read, so every LINQ call below walks the current
		/// sportsmen afresh.
		/// </summary>
		public IEnumerable<PersonSportsman> members { get { return PersonManager.GetSportsmen(); } }

		//Vars
		public string countRatio { get { return ActualSportsmenCount() + "/" + GetSportsmenCapacity(); } }

		/// <summary>
		/// Rebuilt on each read from the table row at level + 1, so it reflects the level at the
		/// moment of reading.
		/// </summary>
		public Cost expandCost { get { return GetExpandCost(); } }

		/// <summary>
		/// Returns -1 once the current level is the last row of the capacity table.
		/// </summary>
		public int nextCapacity { get { return GetNextCapacity(); } }

		/// <summary>
		/// Filled in Start from the SportClub room type; until then it is null, and CanUseMyFeature
		/// reports AvailableForUnlock.
		/// </summary>
		private string roomName;

		//Config
		SportsmenStorageCapacity[] tableCapacity { get { return DataTables.instance.sportsmenStorageCapacity; } }

		//Saved
		int level
		{
			// The level is persisted on PersonManager; this getter and setter only forward to it.
			get
			{
				return PersonManager.sportsmenCapacityLevel;
			}
			set
			{
				PersonManager.sportsmenCapacityLevel = value;
			}
		}

		//Warning: Use Persons selection!
		public int selectedCharacter { get { return PersonManager.selectedCharacterId; } }

		public string RoomName { get { return roomName; } }

		#region Redefined methods

		/// <summary>
		/// The checks run in a fixed order: a missing room name gives AvailableForUnlock, any
		/// non-zero expand level gives CanUse, an active skip gives Pending, and otherwise the
		/// player level is compared with the room's next expand level. For example, player level 3
		/// against a needed level of 5 yields LockedNeededLevel carrying 5.
		/// </summary>
		public CanUseFeatureResult CanUseMyFeature
		{
			get
			{
				if (roomName == null)
					return new CanUseFeatureResult(CanUseFeatureResult.ResultType.AvailableForUnlock);

				var sportClubRoom = RoomManager.Get<SportClubRoom>();
				if (sportClubRoom.ExpandLevel != 0)
					return new CanUseFeatureResult(CanUseFeatureResult.ResultType.CanUse);

				var skippable = sportClubRoom.Skippable;
				if (skippable != null && skippable.SkipMode != SkipMode.None)
					return new CanUseFeatureResult(CanUseFeatureResult.ResultType.Pending);

				var neededLevel = sportClubRoom.GetNextExpandLevel();

				return PlayerProfile.level < neededLevel
					? new CanUseFeatureResult(CanUseFeatureResult.ResultType.LockedNeededLevel, neededLevel)
					: new CanUseFeatureResult(CanUseFeatureResult.ResultType.AvailableForUnlock);
			}
		}

		public bool acceptsTransfers
		{
			get
			{
				// Subtracts the count returned for the Leaving and Sentenced states from the total
				// member count. A transfer is accepted only while capacity is strictly greater, so
				// capacity 10 with 10 remaining members refuses.
				var beyondFilterCount = GetSportsmanCount(null, null, PersonState.Leaving, PersonState.Sentenced);
				return GetSportsmenCapacity() > members.Count() - beyondFilterCount;
			}
		}
		#endregion

        protected override void Subscribe(PresentationSportsmen presenter)
        {
			// The training logic may not be bound, hence the null check; CleanUp detaches the same
			// handler.
			var logicBench = Binder.GetInstance<SportsmanTrainingLogic>();
			if (logicBench != null)
				logicBench.OnExerciseFinish += OnExerciseFinish;
		}

		protected override void Start()
		{
			// A static event outlives this instance, so CleanUp has to remove this handler again.
			StaticEvent<CharacterCannotTransferEvent.Delegate, Person, string, System.Type>.Event += OnCharacterCannotTransferEvent;
			roomName = RoomManager.GetRoomNameOfType(RoomType.SportClub);
		}

		protected override void CleanUp()
		{
			var logicBench = Binder.GetInstance<SportsmanTrainingLogic>();
			if (logicBench != null)
				logicBench.OnExerciseFinish -= OnExerciseFinish;

			StaticEvent<CharacterCannotTransferEvent.Delegate, Person, string, System.Type>.Event -= OnCharacterCannotTransferEvent;
		}

		/// <summary>
		/// Unlike the appearance overload, this one dispatches a gain of one sportsman before
		/// creating it. It returns the new person's id.
		/// </summary>
		public int CreateSportsman(SportsmanType sportsmanType, PersonAppearance.Gender gender, SpendingInfo info, string name = null, string spawnZoneName = null)
		{
			UserGainedSomething.Dispatch("Sportsmen", 1, info, false);
			var sportsman = PersonManager.CreateSportsman(
				RoomType.SportClub, Person.EntranceMode.ImmediateEntranceFast, sportsmanType, gender, name, spawnZoneName);

			//dont save it !!
			presenter.UpdateHUD();
			return sportsman.id;
		}

		public int CreateSportsman(SportsmanType sportsmanType, PersonAppearance appearance, string name = null, string spawnZoneName = null)
		{
			var sportsman = PersonManager.CreateSportsman(
				RoomType.SportClub, Person.EntranceMode.ImmediateEntranceFast, sportsmanType, appearance, name, spawnZoneName);

			//dont save it !!
			presenter.UpdateHUD();
			return sportsman.id;
		}

		/// <summary>
		/// Returns null without creating anything when acceptsTransfers is false, so callers must
		/// handle null.
		/// </summary>
		public PersonSportsman BecameSportsman(PersonVisitor visitor, SportsmanType sportsmanType)
		{
			if (acceptsTransfers)
			{
				var sportsman = PersonManager.BecameSportsman(
					visitor, sportsmanType, RoomType.SportClub, Person.EntranceMode.ImmediateEntranceFast);
				//dont save it !!
				presenter.UpdateHUD();
				return sportsman;
			}
			return null;
		}

		public void RemoveSportsmen(SportsmanType sportsmanType, int count, SpendingInfo info)
		{
			int removedCount = PersonManager.RemoveSportsmen(sportsmanType, count);
			// Dispatches the number actually removed, which may be lower than the count requested.
			UserSpentSomething.Dispatch("Sportsmen", removedCount, info);
			//dont save it !!
			presenter.UpdateHUD();
		}
			
		public PersonSportsman GetMember(int id)
		{
			return PersonManager.GetPerson(id) as PersonSportsman;
		}

		/// <summary>
		/// Bench members.
		/// </summary>
		/// <param name="sportsmanType">Sportsman type.</param>
		/// <param name="roomName">Room name (optional param)</param>
		/// <param name="states">Exclude states (optional param)</param>
		public int GetSportsmanCount(SportsmanType? sportsmanType, string roomName = null, params PersonState [] states)
		{
			return PersonManager.GetSportsmanCount(sportsmanType, roomName, states);
		}
			
		public struct SportsmenSelection
		{
			public bool isTraining;
			public SportsmanType sportsmanType;
			public int count;
		}

		/// <summary>
		/// Skips Sentenced, Leaving and InQueue members, then groups first by the training flag and
		/// then by the current-or-next type. For example, two training members and one idle member
		/// of the same type give two entries, with counts 2 and 1.
		/// </summary>
		public List<SportsmenSelection> GetSportsmenTypes(bool includeTraining = true)
		{
			return members.Where(m =>
					m.state != PersonState.Sentenced &&
					m.state != PersonState.Leaving &&
					m.state != PersonState.InQueue &&
					(includeTraining || !m.isTraining))		
				.Select(m => new { m.isTraining, type = m.currentOrNextSportsmanType })
				.GroupBy(m => m.isTraining)
				.SelectMany(grouping => grouping.GroupBy(m => m.type).Select(p => new SportsmenSelection()
				{
					isTraining = grouping.Key,
					sportsmanType = p.Key,
					count = p.Count()
				}))
				.ToList();
		}

		public PersonSportsman GetSportsman(SportsmanType? sportsmanType, RoomType roomName = RoomType.Invalid, params PersonState [] states)
		{
			return PersonManager.GetSportsman(sportsmanType, roomName, states);
		}

		//Functionality
		public int GetSportsmenCapacity()
		{
			// If the stored level points past the table, it is clamped to the last row and written
			// back to PersonManager.
			if (level >= tableCapacity.Length)
				level = tableCapacity.Length - 1;
			
			return tableCapacity[level].capacity;
		}

		public bool CanExpand()
		{
			var sportClubRoom = RoomManager.Get<SportClubRoom>();
			// Expansion requires the sport club room to have been expanded at least once and a
			// further row to exist in the table.
			return sportClubRoom.ExpandLevel > 0 && level + 1 < tableCapacity.Length;
		}

		private void OnCharacterCannotTransferEvent(Person person, string newRoom, System.Type newPersonType)
		{
			// Reacts only when a visitor fails to become a sportsman in this club's room.
			if (person is PersonVisitor && newRoom == roomName && newPersonType == typeof(PersonSportsman))
			{
				presenter.WarnSportRoomFull();
			}
		}

		void OnExerciseFinish()
		{
			// Null-conditional, so a finish event arriving while no presenter is set does nothing.
			presenter?.UpdateView();
		}

		private Cost GetExpandCost()
		{
			// Maps the four resource amounts of the next table row onto four storable types to
			// build a resources-only cost.
			var nextCapacity = tableCapacity[level + 1];
			var cost = new Cost { type = Cost.CostType.ResourcesOnly };
			cost.AddResource(Storable.OfType<Saw>(), nextCapacity.resource_1);
			cost.AddResource(Storable.OfType<ProductionHelmet>(), nextCapacity.resource_2);
			cost.AddResource(Storable.OfType<Ink>(), nextCapacity.resource_3);
			cost.AddResource(Storable.OfType<Hammer>(), nextCapacity.resource_4);

			return cost;
		}

		private int GetNextCapacity()
		{
			if (level + 1 < tableCapacity.Length)
			{
				var nextCapacity = tableCapacity[level + 1];
				return nextCapacity.capacity;
			}
			else
				return -1;
		}

		public void ShowExpandMembersLimit()
		{
			presenter.ShowExpandMembersLimit();
		}

		/// <summary>
		/// The level rises only when SpendMoney succeeds, and the spending info is tagged with the
		/// target level. The expand window is hidden and the HUD refreshed on every path, including
		/// refusal and failed payment.
		/// </summary>
		public void BuyNextExpand()
		{
			if (!CanExpand()) {
				Debug.LogError("LogicSportsmen::BuyNextExpand : can't expand");
			}
			else
			{
				var spentMoney = PlayerProfile.SpendMoney(expandCost.ToItemPrice(),
					new SpendingInfo(
						"Expand Bench",
						"expand_" + (level + 1)), out _, true, false);
				
				if (spentMoney)
				{
					level++;

					Analytics.GameEvent("SportBench Expand", 
	                    new GameEventParam("Level", PlayerProfile.level), 
	                    new GameEventParam("Expand level", level)
	                );
				}
			}
			presenter.HideExpandWindow();
			presenter.UpdateHUD();
		}

		private int ActualSportsmenCount()
		{
			// Excludes only Sentenced and Leaving, so unlike GetSportsmenTypes it still counts
			// InQueue members.
			return members.Count(item => item.state != PersonState.Sentenced && item.state != PersonState.Leaving);
		}

		/// <summary>
		/// Selects next waiting sportsman with given type and index. If no such one found, looping.
		/// </summary>
		/// <returns>found index+1, 0 if not found.</returns>
		/// <param name="type">Type.</param>
		/// <param name="index">Index of selected type (0-N).</param>
		/// <param name="isTraining">True to select training job</param>
		public int SelectNextSportsman(SportsmanType type, int index, bool isTraining)
		{
			// Counts only members matching both the type and the training flag. The first match is
			// kept as a fallback in case index is never reached.
			var currentIndex = 0;
			PersonSportsman selectedCharacter = null;
			foreach(var member in members)
			{
				var memberType = member.currentOrNextSportsmanType;
				if (memberType == type && member.isTraining == isTraining)
				{
					if (currentIndex == 0)
						selectedCharacter = member;
					// For three matches, index 1 selects the second and returns 2, index 5 falls
					// back to the first and returns 1, and no match at all returns 0.
					if (currentIndex >= index)
					{
						PersonManager.SelectCharacterRequest(member.id);
						return currentIndex+1;
					}
					currentIndex++;
				}
			}
			//Try to select first one if not found given
			if (selectedCharacter != null)
			{
				PersonManager.SelectCharacterRequest(selectedCharacter.id);
				return 1;
			}
			return 0;
		}

		public bool IsSportsmensId(int id)
		{
			return members.Any(s => s.id == id);
		}

		/// <summary>
		/// Returns cost of individual sportsman.
		/// </summary>
		/// <param name="type">Sportsman type</param>
		public static Cost GetSportsmanCost(SportsmanType type)
		{
			// Converts the table's coin price to bucks. An unknown type logs an error and returns
			// the cost without setting its value.
			var cost = new Cost { type = Cost.CostType.BucksOnly };

			if (DataTables.instance.sportsmen.ContainsKey (type)) {
				var coins = DataTables.instance.sportsmen [type].coins;
				cost.value = CurrencyExchange.CoinsToFitBucks (coins);
			} else {
				Debug.LogError ("IMPOSSIBRU: wrong sportsman type");
			}
			return cost;
		}

		/// <summary>
		/// Returns cost of given cart of sportsmens.
		/// </summary>
		/// <param name="members">Sportsmen cart.</param>
		public static Cost GetSportsmanCost(SportsmanCostUnit[] members)
		{
			// Sums the table's bucks prices directly with no coin conversion. Unknown types are
			// logged and contribute nothing.
			var cost = new Cost { type = Cost.CostType.BucksOnly };
			foreach(var member in members)
			{
				if (DataTables.instance.sportsmen.ContainsKey(member.sportsmanType)) {
					var bucks = DataTables.instance.sportsmen [member.sportsmanType].bucks;
					cost.value += bucks;
				} else {
					Debug.LogError ("IMPOSSIBRU: wrong sportsman type");
				}
			}
			return cost;
		}
	}
}
