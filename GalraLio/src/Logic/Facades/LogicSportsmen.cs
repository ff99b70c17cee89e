/*
 * Presents the sport club's sportsmen to the presentation layer as a Unity component. It wraps an
 * IPersonManager taken from the same GameObject, forwards creation, removal, selection and count
 * queries to it, and then asks the presenter to refresh the HUD. Capacity comes from a per-level
 * row of a data table, with the current level stored on the manager; buying an expansion spends
 * the next row's resources and raises that level. Subscribe sets both presenter and manager, so it
 * must run before any member that uses them. It also hooks the training exercise-finish event,
 * which OnDestroy unhooks.
 */
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Analytics;
using Core.Timer;
using Data;
using Data.Sport;
using Logic.FacadesBase;
using Logic.Persons;
using Presentation.Facades;
using UnityEngine;

namespace Logic.Facades
{
	[DisallowMultipleComponent]
	[AddComponentMenu("Kingdom/Logic/Facades/Logic Sportsmen")]
	[BridgeBinder.BindBridgeInterface(typeof(PresentationSportsmen))]
	public class LogicSportsmen : BaseLogicFacade
	{
		/// <summary>
		/// One result row of GetSportsmenTypes: how many sportsmen of one type share the same
		/// training flag.
		/// </summary>
		public struct SportsmenSelection
		{
			public bool isTraining;

			public Data.Person.SportsmanType sportsmanType;

			public int count;
		}

		private PresentationSportsmen presenter;

		private IPersonManager manager;

		private bool _isDirty = true;

		/// <summary>
		/// Setting this to true also calls presenter.UpdateHUD, so it can only be set after
		/// Subscribe has assigned the presenter.
		/// </summary>
		private bool isDirty
		{
			get
			{
				return _isDirty;
			}
			set
			{
				_isDirty = value;
				if (value)
				{
					presenter.UpdateHUD();
				}
			}
		}

		public IEnumerable<PersonSportsman> members
		{
			get
			{
				return manager.GetSportsmen();
			}
		}

		/// <summary>
		/// Built as "active/capacity", where active excludes sentenced and leaving sportsmen; for
		/// example, 3 active at a capacity of 5 gives "3/5".
		/// </summary>
		public string countRatio
		{
			get
			{
				return ActualSportsmenCount() + "/" + GetSportsmenCapacity();
			}
		}

		public Cost expandCost
		{
			get
			{
				return GetExpandCost();
			}
		}

		/// <summary>
		/// Returns -1 when the current level is already the last table row.
		/// </summary>
		public int nextCapacity
		{
			get
			{
				return GetNextCapacity();
			}
		}

		private SportsmenStorageCapacity[] tableCapacity
		{
			get
			{
				return DataTables.instance.sportsmenStorageCapacity;
			}
		}

		/// <summary>
		/// Lives on the manager, so the expansion level is kept with the manager's data rather than
		/// on this component.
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

		public int SelectedCharacter
		{
			get
			{
				return manager.selectedCharacterId;
			}
		}

		public bool IsSportAgencyEnabled
		{
			get
			{
				return gameCore.sportAgency.canUseMyFeature.canUse;
			}
		}

		public CanUseFeatureResult agencyAvailable
		{
			get
			{
				return gameCore.sportAgency.canUseMyFeature;
			}
		}

		/// <summary>
		/// The bridge binder calls this with the presenter; the manager is looked up with
		/// GetComponent on this same GameObject.
		/// </summary>
		[BridgeBinder.BindBridgeSubscribe]
		private void Subscribe(PresentationSportsmen presenter)
		{
			this.presenter = presenter;
			manager = GetComponent<IPersonManager>();
			gameCore.sportsmanTraining.OnExerciseFinish += OnExerciseFinish;
		}

		private void OnDestroy()
		{
			gameCore.sportsmanTraining.OnExerciseFinish -= OnExerciseFinish;
		}

		/// <summary>
		/// The analytics money event is skipped when info.itemType is empty, as it is in
		/// Debug_CreateSportsman. The sportsman enters the SportClub-type room with a fast
		/// immediate entrance, and its id is returned.
		/// </summary>
		public int CreateSportsman(Data.Person.SportsmanType sportsmanType, Data.Person.PersonAppearance.Gender gender, Analytics.MoneyInfo info, string name = null, string spawnZoneName = null)
		{
			if (info.itemType != "")
			{
				PersistentCore.instance.analytics.AddMoneyEvent("Sportsmen", 1, info.itemType, info.itemId);
			}
			PersonSportsman personSportsman = manager.CreateSportsman(manager.gameCore.roomManager.GetRoomNameOfType(Data.Room.RoomType.SportClub), Person.EntranceMode.ImmediateEntranceFast, sportsmanType, gender, name, spawnZoneName);
			presenter.UpdateHUD();
			return personSportsman.id;
		}

		/// <summary>
		/// Takes a full appearance instead of a gender and sends no analytics event.
		/// </summary>
		public int CreateSportsman(Data.Person.SportsmanType sportsmanType, Data.Person.PersonAppearance appearance, string name = null, string spawnZoneName = null)
		{
			PersonSportsman personSportsman = manager.CreateSportsman(manager.gameCore.roomManager.GetRoomNameOfType(Data.Room.RoomType.SportClub), Person.EntranceMode.ImmediateEntranceFast, sportsmanType, appearance, name, spawnZoneName);
			presenter.UpdateHUD();
			return personSportsman.id;
		}

		public PersonSportsman BecameSportsman(PersonVisitor visitor, Data.Person.SportsmanType sportsmanType)
		{
			PersonSportsman result = manager.BecameSportsman(visitor, sportsmanType, manager.gameCore.roomManager.GetRoomNameOfType(Data.Room.RoomType.SportClub), Person.EntranceMode.ImmediateEntranceFast);
			presenter.UpdateHUD();
			return result;
		}

		public void Debug_CreateSportsman()
		{
			CreateSportsman(Data.Person.SportsmanType.Sportsman_0, Data.Person.PersonAppearance.Gender.Male, new Analytics.MoneyInfo("", ""), "Rabinovich");
		}

		/// <summary>
		/// Analytics records the count the manager reports as removed, which is what the caller
		/// gets back, not the requested count.
		/// </summary>
		public int RemoveSportsmen(Data.Person.SportsmanType sportsmanType, int count, Analytics.MoneyInfo info)
		{
			int removedCount = manager.RemoveSportsmen(sportsmanType, count);
			PersistentCore.instance.analytics.SpendMoneyEvent("Sportsmen", removedCount, info.itemType, info.itemId);
			presenter.UpdateHUD();
			return removedCount;
		}

		/// <summary>
		/// The analytics spend event is sent before the kill request, whatever the request does.
		/// </summary>
		public void KillCharacterRequest(int id, Analytics.MoneyInfo info)
		{
			PersistentCore.instance.analytics.SpendMoneyEvent("Sportsmen", 1, info.itemType, info.itemId);
			manager.KillCharacterRequest(id);
			presenter.UpdateHUD();
		}

		public PersonSportsman GetMember(int id)
		{
			return manager.GetPerson(id) as PersonSportsman;
		}

		public int GetSportsmanCount(Data.Person.SportsmanType? sportsmanType, string roomName = null, params Data.Person.PersonState[] states)
		{
			return manager.GetSportsmanCount(sportsmanType, roomName, states);
		}

		/// <summary>
		/// Drops sentenced, leaving and queued sportsmen, and training ones too when
		/// includeTraining is false. It groups the rest by training flag, then by current-or-next
		/// type, and flattens the result into one row per flag/type pair. Example: two idle type-0
		/// and one training type-0 give {false, 0, 2} and {true, 0, 1}.
		/// </summary>
		public List<SportsmenSelection> GetSportsmenTypes(bool includeTraining = true)
		{
			return (from m in members.Where((PersonSportsman m) => m.data.state != Data.Person.PersonState.Sentenced && m.data.state != Data.Person.PersonState.Leaving)
				where includeTraining || !m.isTraining
				where m.data.state != Data.Person.PersonState.InQueue
				select new
				{
					isTraining = m.isTraining,
					type = m.currentOrNextSportsmanType
				} into m
				group m by m.isTraining into grouping
				select from g in grouping
					group g by g.type into p
					select new SportsmenSelection
					{
						isTraining = grouping.Key,
						sportsmanType = p.Key,
						count = p.Count()
					}).SelectMany((IEnumerable<SportsmenSelection> grouping) => grouping).ToList();
		}

		public PersonSportsman GetSportsman(Data.Person.SportsmanType? sportsmanType, string roomName = null, params Data.Person.PersonState[] states)
		{
			return manager.GetSportsman(sportsmanType, roomName, states);
		}

		/// <summary>
		/// Clamps a stored level that is past the table's last row and writes the clamped value
		/// back to the manager; for example, level 5 with 4 rows becomes 3.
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
		/// Needs the sport club expand stage above zero and at least one table row beyond the
		/// current level.
		/// </summary>
		public bool CanExpand()
		{
			return gameCore.roomManager.GetRoomExpandStage(gameCore.roomManager.GetRoomNameOfType(Data.Room.RoomType.SportClub)) > 0 && level + 1 < tableCapacity.Length;
		}

		/// <summary>
		/// Active count is all members minus those the manager reports as leaving or sentenced. The
		/// comparison is strict, so with capacity 5 and 5 active it returns false.
		/// </summary>
		public bool CanAdd()
		{
			int beyondFilterCount = GetSportsmanCount(null, null, Data.Person.PersonState.Leaving, Data.Person.PersonState.Sentenced);
			return GetSportsmenCapacity() > members.Count() - beyondFilterCount;
		}

		public void WarnSportRoomFull()
		{
			presenter.WarnSportRoomFull();
		}

		private void OnExerciseFinish()
		{
			presenter.UpdateView();
		}

		/// <summary>
		/// Reads row level + 1, so it needs a further row to exist, which CanExpand checks.
		/// </summary>
		private Cost GetExpandCost()
		{
			SportsmenStorageCapacity sportsmenStorageCapacity = tableCapacity[level + 1];
			Cost cost = new Cost();
			cost.type = Cost.CostType.ResourcesOnly;
			cost.AddResource(PlayerProfile.ResourceType.Storage_01, sportsmenStorageCapacity.resource_1);
			cost.AddResource(PlayerProfile.ResourceType.Storage_02, sportsmenStorageCapacity.resource_2);
			cost.AddResource(PlayerProfile.ResourceType.Storage_03, sportsmenStorageCapacity.resource_3);
			cost.AddResource(PlayerProfile.ResourceType.Storage_04, sportsmenStorageCapacity.resource_4);
			return cost;
		}

		private int GetNextCapacity()
		{
			if (level + 1 < tableCapacity.Length)
			{
				return tableCapacity[level + 1].capacity;
			}
			return -1;
		}

		public void ShowExpandMemebersLimit()
		{
			presenter.ExpandMembersLimit();
		}

		/// <summary>
		/// Raises the level only when the spend succeeds. The expand window is hidden and the HUD
		/// refreshed on every path, including a failed spend or a refused expansion.
		/// </summary>
		public void BuyNextExpand()
		{
			if (CanExpand())
			{
				if (playerProfile.SpendMoney(expandCost, new Analytics.MoneyInfo("Expand Bench", "expand_" + (level + 1))))
				{
					level++;
					PersistentCore.instance.analytics.GameEvent("SportBench Expand", new GameEventParam("Level", gameCore.playerProfile.level), new GameEventParam("Expand level", level.ToString()));
				}
			}
			else
			{
				Debug.LogError("LogicSportsmen::BuyNextExpand : can't expand");
			}
			presenter.HideExpandWindow();
			presenter.UpdateHUD();
		}

		private int ActualSportsmenCount()
		{
			return members.Count((PersonSportsman item) => item.data.state != Data.Person.PersonState.Sentenced && item.data.state != Data.Person.PersonState.Leaving);
		}

		/// <summary>
		/// Walks members matching both the type and the training flag. It selects the one at the
		/// 0-based position index and returns that position plus one. If index is past the last
		/// match, it wraps to the first match and returns 1; with no match it selects nothing and
		/// returns 0. Example: with 3 matches, index 1 selects the second and returns 2, while
		/// index 3 selects the first and returns 1.
		/// </summary>
		public int SelectNextSportsman(Data.Person.SportsmanType type, int index, bool isTraining)
		{
			int currentIndex = 0;
			PersonSportsman personSportsman = null;
			foreach (PersonSportsman member in members)
			{
				if (member.currentOrNextSportsmanType != type || member.isTraining != isTraining)
				{
					continue;
				}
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
		/// Prices one sportsman from the table's coins value converted by Cost.CoinsToFitBucks. An
		/// unknown type logs an error and returns the cost with its value left unset.
		/// </summary>
		public static Cost GetSportsmanCost(Data.Person.SportsmanType type)
		{
			Cost cost = new Cost();
			cost.type = Cost.CostType.BucksOnly;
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
		/// Sums the table's bucks field per unit, not the converted coins used by the single-type
		/// overload. Unknown types log an error and add nothing.
		/// </summary>
		public static Cost GetSportsmanCost(SportsmanCostUnit[] members)
		{
			Cost cost = new Cost();
			cost.type = Cost.CostType.BucksOnly;
			foreach (SportsmanCostUnit sportsmanCostUnit in members)
			{
				if (DataTables.instance.sportsmen.ContainsKey(sportsmanCostUnit.sportsmanType))
				{
					int bucks = DataTables.instance.sportsmen[sportsmanCostUnit.sportsmanType].bucks;
					cost.value += bucks;
				}
				else
				{
					Debug.LogError("IMPOSSIBRU: wrong sportsman type");
				}
			}
			return cost;
		}

		/// <summary>
		/// True once the player level reaches the next expand unlock level while the SportClub room
		/// is still at expand stage 0.
		/// </summary>
		public bool IsSportClubUnlockAvailable()
		{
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
