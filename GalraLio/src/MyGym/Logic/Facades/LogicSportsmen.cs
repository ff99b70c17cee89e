/*
 * Acts as the go-between for the sportsman presenter and the person manager. It creates, converts,
 * removes, selects and counts sportsman characters, and it tracks the bench capacity level against
 * the sportsmen capacity table. Subscribe must run before any member that reads the manager,
 * because it fetches the manager from the scene's GameCoreBase. Calls that change the roster ask
 * the presenter to refresh the HUD. When an exercise finishes, the view is refreshed, and when a
 * visitor cannot move into the sport club as a sportsman, the presenter warns that the room is
 * full. Static helpers price sportsmen from the data tables.
 */
using System.Linq;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.ResourceLoader;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Presentation.Facades;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Facades
{
	public class LogicSportsmen : LogicComponent<PresentationSportsmen, LogicSportsmen>
	{
		/// <summary>
		/// One row of GetSportsmenTypes: how many listed sportsmen share one type and one training
		/// flag.
		/// </summary>
		public struct SportsmenSelection
		{
			public bool isTraining;

			public SportsmanType sportsmanType;

			public int count;
		}

		private IPersonManager manager;

		public System.Collections.Generic.IEnumerable<PersonSportsman> members => manager.GetSportsmen();

		public string countRatio => ActualSportsmenCount() + "/" + GetSportsmenCapacity();

		public Cost expandCost => GetExpandCost();

		public int nextCapacity => GetNextCapacity();

		private SportsmenStorageCapacity[] tableCapacity => DataTables.instance.sportsmenStorageCapacity;

		/// <summary>
		/// The capacity level is held on the person manager, not in this class, and is used as an
		/// index into tableCapacity.
		/// </summary>
		private int level
		{
			get
			{
				return manager.sportsmenCapacityLevel;
			}
			set
			{
				manager.sportsmenCapacityLevel = value;
			}
		}

		public int selectedCharacter => manager.selectedCharacterId;

		public bool isSportAgencyEnabled => gameCore.sportAgency.canUseMyFeature.canUse;

		public CanUseFeatureResult agencyAvailable => gameCore.sportAgency.canUseMyFeature;

		/// <summary>
		/// The checks run in this order. With no club room the result is AvailableForUnlock, and
		/// any non-zero expand stage gives CanUse. A running unlock timer gives Pending, and a
		/// player level at or above the next unlock level gives AvailableForUnlock. Otherwise the
		/// result is LockedNeededLevel with that level. For example, stage 0, no timer, player
		/// level 4 and unlock level 6 give LockedNeededLevel(6).
		/// </summary>
		public CanUseFeatureResult GetCanUseMyFeature()
		{
			string roomNameOfType = gameCore.roomManager.GetRoomNameOfType(RoomType.SportClub);
			if (roomNameOfType == null)
			{
				return new CanUseFeatureResult(CanUseFeatureResult.ResultType.AvailableForUnlock);
			}
			if (gameCore.roomManager.GetRoomExpandStage(roomNameOfType) != 0)
			{
				return new CanUseFeatureResult(CanUseFeatureResult.ResultType.CanUse);
			}
			if (gameCore.roomManager.GetUnlockTimer(roomNameOfType) != null)
			{
				return new CanUseFeatureResult(CanUseFeatureResult.ResultType.Pending);
			}
			int nextExpandUnlockLevel = gameCore.roomManager.GetNextExpandUnlockLevel(roomNameOfType);
			if (gameCore.playerProfile.level >= nextExpandUnlockLevel)
			{
				return new CanUseFeatureResult(CanUseFeatureResult.ResultType.AvailableForUnlock);
			}
			return new CanUseFeatureResult(CanUseFeatureResult.ResultType.LockedNeededLevel, nextExpandUnlockLevel);
		}

		/// <summary>
		/// Leaving and sentenced sportsmen are still in members but do not take a slot, so they are
		/// subtracted. With capacity 10 and 11 members, 2 of them leaving, 10 &gt; 9 and transfers
		/// are accepted.
		/// </summary>
		public bool acceptsTransfers
		{
			get
			{
				int sportsmanCount = GetSportsmanCount(null, null, PersonState.Leaving, PersonState.Sentenced);
				return GetSportsmenCapacity() > members.Count() - sportsmanCount;
			}
		}

		protected override void Subscribe(PresentationSportsmen presenter)
		{
			// Every member that reads manager depends on this lookup having run.
			manager = Object.FindObjectOfType<GameCoreBase>().personManager;
			gameCore.sportsmanTraining.OnExerciseFinish += OnExerciseFinish;
		}

		protected override void Start()
		{
			StaticEvent<CharacterCannotTransferEvent.Delegate, Person, string, System.Type>.Event += OnCharacterCannotTransferEvent;
		}

		/// <summary>
		/// Detaches both handlers attached in Subscribe and Start.
		/// </summary>
		protected override void CleanUp()
		{
			gameCore.sportsmanTraining.OnExerciseFinish -= OnExerciseFinish;
			StaticEvent<CharacterCannotTransferEvent.Delegate, Person, string, System.Type>.Event -= OnCharacterCannotTransferEvent;
		}

		public int CreateSportsman(SportsmanType sportsmanType, PersonAppearance.Gender gender, MoneyInfo info, string name = null, string spawnZoneName = null)
		{
			// Logs one sportsman as a money event before creating it. The overload below takes a
			// full appearance and logs nothing.
			PersistentCore.instance.Analytics.AddMoneyEvent("Sportsmen", 1, info);
			PersonSportsman personSportsman = manager.CreateSportsman(manager.gameCore.roomManager.GetRoomNameOfType(RoomType.SportClub), Person.EntranceMode.ImmediateEntranceFast, sportsmanType, gender, name, spawnZoneName);
			base.Presenter.UpdateHUD();
			return personSportsman.id;
		}

		public int CreateSportsman(SportsmanType sportsmanType, PersonAppearance appearance, string name = null, string spawnZoneName = null)
		{
			PersonSportsman personSportsman = manager.CreateSportsman(manager.gameCore.roomManager.GetRoomNameOfType(RoomType.SportClub), Person.EntranceMode.ImmediateEntranceFast, sportsmanType, appearance, name, spawnZoneName);
			base.Presenter.UpdateHUD();
			return personSportsman.id;
		}

		/// <summary>
		/// Returns null without converting the visitor when acceptsTransfers reports the bench
		/// full.
		/// </summary>
		public PersonSportsman BecameSportsman(PersonVisitor visitor, SportsmanType sportsmanType)
		{
			if (acceptsTransfers)
			{
				PersonSportsman result = manager.BecameSportsman(visitor, sportsmanType, manager.gameCore.roomManager.GetRoomNameOfType(RoomType.SportClub), Person.EntranceMode.ImmediateEntranceFast);
				base.Presenter.UpdateHUD();
				return result;
			}
			return null;
		}

		public int RemoveSportsmen(SportsmanType sportsmanType, int count, MoneyInfo info)
		{
			int removedCount = manager.RemoveSportsmen(sportsmanType, count);
			// The analytics event uses the number actually removed, which the manager may report
			// as lower than count.
			PersistentCore.instance.Analytics.SpendMoneyEvent("Sportsmen", removedCount, info);
			base.Presenter.UpdateHUD();
			return removedCount;
		}

		public void KillCharacterRequest(int id, MoneyInfo info)
		{
			PersistentCore.instance.Analytics.SpendMoneyEvent("Sportsmen", 1, info);
			manager.KillCharacterRequest(id);
			base.Presenter.UpdateHUD();
		}

		public PersonSportsman GetMember(int id)
		{
			return manager.GetPerson(id) as PersonSportsman;
		}

		public int GetSportsmanCount(SportsmanType? sportsmanType, string roomName = null, params PersonState[] states)
		{
			return manager.GetSportsmanCount(sportsmanType, roomName, states);
		}

		/// <summary>
		/// Drops sentenced, leaving and queued members, and also training ones when includeTraining
		/// is false. The rest are grouped by training flag, then by current-or-next type. For
		/// example, three idle type A sportsmen and one training type A sportsman give (false, A,
		/// 3) and (true, A, 1).
		/// </summary>
		public System.Collections.Generic.List<SportsmenSelection> GetSportsmenTypes(bool includeTraining = true)
		{
			System.Collections.Generic.IEnumerable<PersonSportsman> listedMembers = from m in members
				where m.state != PersonState.Sentenced && m.state != PersonState.Leaving && m.state != PersonState.InQueue && (includeTraining || !m.isTraining)
				select m;
			var typesByTraining = from m in listedMembers
				select new
				{
					isTraining = m.isTraining,
					type = m.currentOrNextSportsmanType
				} into m
				group m by m.isTraining;
			return typesByTraining.SelectMany(grouping => from m in grouping
				group m by m.type into p
				select new SportsmenSelection
				{
					isTraining = grouping.Key,
					sportsmanType = p.Key,
					count = p.Count()
				}).ToList();
		}

		public PersonSportsman GetSportsman(SportsmanType? sportsmanType, string roomName = null, params PersonState[] states)
		{
			return manager.GetSportsman(sportsmanType, roomName, states);
		}

		/// <summary>
		/// A stored level past the table end is clamped to the last row and written back to the
		/// manager. With 5 rows and level 7, level becomes 4.
		/// </summary>
		public int GetSportsmenCapacity()
		{
			if (level >= tableCapacity.Length)
			{
				level = tableCapacity.Length - 1;
			}
			return tableCapacity[level].capacity;
		}

		/// <summary>
		/// Expansion needs the club expanded at least once and a table row after the current level.
		/// </summary>
		public bool CanExpand()
		{
			string roomNameOfType = gameCore.roomManager.GetRoomNameOfType(RoomType.SportClub);
			bool isClubExpanded = gameCore.roomManager.GetRoomExpandStage(roomNameOfType) > 0;
			return isClubExpanded && level + 1 < tableCapacity.Length;
		}

		private void OnCharacterCannotTransferEvent(Person person, string newRoom, System.Type newPersonType)
		{
			// Only a visitor moving into the sport club room as a PersonSportsman triggers the
			// warning.
			if (person is PersonVisitor && newRoom == gameCore.roomManager.GetRoomNameOfType(RoomType.SportClub) && newPersonType == typeof(PersonSportsman))
			{
				base.Presenter.WarnSportRoomFull();
			}
		}

		private void OnExerciseFinish()
		{
			base.Presenter.UpdateView();
		}

		/// <summary>
		/// Reads the row after the current level, so it only makes sense while GetNextCapacity
		/// returns a capacity rather than -1. The four storage resources of that row make up a
		/// resources-only cost.
		/// </summary>
		private Cost GetExpandCost()
		{
			SportsmenStorageCapacity sportsmenStorageCapacity = tableCapacity[level + 1];
			Cost cost = new Cost
			{
				type = Cost.CostType.ResourcesOnly
			};
			cost.AddResource(ResourceType.Storage_01, sportsmenStorageCapacity.resource_1);
			cost.AddResource(ResourceType.Storage_02, sportsmenStorageCapacity.resource_2);
			cost.AddResource(ResourceType.Storage_03, sportsmenStorageCapacity.resource_3);
			cost.AddResource(ResourceType.Storage_04, sportsmenStorageCapacity.resource_4);
			return cost;
		}

		/// <summary>
		/// Returns -1 when the current level is the last table row. With 3 rows and level 2, the
		/// result is -1.
		/// </summary>
		private int GetNextCapacity()
		{
			if (level + 1 < tableCapacity.Length)
			{
				return tableCapacity[level + 1].capacity;
			}
			return -1;
		}

		public void ShowExpandMembersLimit()
		{
			base.Presenter.ShowExpandMembersLimit();
		}

		/// <summary>
		/// The level rises only when the money is actually spent. The expand window is hidden and
		/// the HUD is updated whether or not the purchase happened.
		/// </summary>
		public void BuyNextExpand()
		{
			if (CanExpand())
			{
				// The money label names the target level, level + 1, before the increment.
				if (playerProfile.SpendMoney(expandCost, new MoneyInfo("Expand Bench", "expand_" + (level + 1))))
				{
					level++;
					PersistentCore.instance.Analytics.GameEvent("SportBench Expand", new GameEventParam("Level", gameCore.playerProfile.level), new GameEventParam("Expand level", level));
				}
			}
			else
			{
				Debug.LogError("LogicSportsmen::BuyNextExpand : can't expand");
			}
			base.Presenter.HideExpandWindow();
			base.Presenter.UpdateHUD();
		}

		/// <summary>
		/// Unlike GetSportsmenTypes, members in the queue are counted here.
		/// </summary>
		private int ActualSportsmenCount()
		{
			return members.Count((PersonSportsman item) => item.state != PersonState.Sentenced && item.state != PersonState.Leaving);
		}

		/// <summary>
		/// Cycles through the sportsmen that match both type and training flag. It selects the
		/// first match whose position is at least index and returns that position plus one, for use
		/// as the next index. If none is left, it wraps to the first match and returns 1, and it
		/// returns 0 when nothing matches. With three matches, index 1 selects the second and
		/// returns 2, while index 3 wraps and returns 1.
		/// </summary>
		public int SelectNextSportsman(SportsmanType type, int index, bool isTraining)
		{
			int currentIndex = 0;
			PersonSportsman personSportsman = null;
			foreach (PersonSportsman member in members)
			{
				SportsmanType currentOrNextSportsmanType = member.currentOrNextSportsmanType;
				if (currentOrNextSportsmanType == type && member.isTraining == isTraining)
				{
					if (currentIndex == 0)
					{
						personSportsman = member;
					}
					if (currentIndex >= index)
					{
						manager.SelectCharacterRequest(member.id);
						return currentIndex + 1;
					}
					currentIndex++;
				}
			}
			if (personSportsman != null)
			{
				manager.SelectCharacterRequest(personSportsman.id);
				return 1;
			}
			return 0;
		}

		public bool IsSportsmensId(int id)
		{
			return members.Any((PersonSportsman s) => s.id == id);
		}

		/// <summary>
		/// The table price in coins is converted to bucks with CoinsToFitBucks. An unknown type is
		/// logged and the cost is returned without setting a value.
		/// </summary>
		public static Cost GetSportsmanCost(SportsmanType type)
		{
			Cost cost = new Cost
			{
				type = Cost.CostType.BucksOnly
			};
			if (DataTables.instance.sportsmen.ContainsKey(type))
			{
				int coins = DataTables.instance.sportsmen[type].coins;
				cost.value = Cost.CoinsToFitBucks(coins);
			}
			else
			{
				Debug.LogError("IMPOSSIBRU: wrong sportsman type");
			}
			return cost;
		}

		/// <summary>
		/// Unlike the single-type overload, this one adds each unit's bucks price directly. Unknown
		/// types are logged and skipped.
		/// </summary>
		public static Cost GetSportsmanCost(SportsmanCostUnit[] members)
		{
			Cost cost = new Cost
			{
				type = Cost.CostType.BucksOnly
			};
			foreach (SportsmanCostUnit member in members)
			{
				if (DataTables.instance.sportsmen.ContainsKey(member.sportsmanType))
				{
					int bucks = DataTables.instance.sportsmen[member.sportsmanType].bucks;
					cost.value += bucks;
				}
				else
				{
					Debug.LogError("IMPOSSIBRU: wrong sportsman type");
				}
			}
			return cost;
		}

		public bool IsSportClubUnlockAvailable()
		{
			// These helpers pass the literal room name "SportClub", whereas the methods above look
			// the name up by RoomType.
			int roomExpandStage = gameCore.roomManager.GetRoomExpandStage("SportClub");
			int nextExpandUnlockLevel = gameCore.roomManager.GetNextExpandUnlockLevel("SportClub");
			return playerProfile.level >= nextExpandUnlockLevel && roomExpandStage == 0;
		}

		public int GetSportClubUnlockLevel()
		{
			return gameCore.roomManager.GetNextExpandUnlockLevel("SportClub");
		}

		public int GetExpandStage()
		{
			return gameCore.roomManager.GetRoomExpandStage("SportClub");
		}

		public TimerFloat GetUnlockTime()
		{
			return gameCore.roomManager.GetUnlockTimer("SportClub");
		}
	}
}
