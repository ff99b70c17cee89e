/*
 * Adds gameplay behaviour to the room manager. It runs a coroutine per room that grows the room's
 * visitor queue and moves queued persons inside. It also handles finished expansions or unlocks
 * and sends at most one "expansion availability changed" notice per frame. runningQueues holds the
 * names of rooms whose queue job is already running, and roomsExpandAvailabilityUpdatedJob holds
 * the pending notice. Queue jobs start from OnGameStarted through StartQueuesFilling, or from
 * GetPersonQueueCandidateZoneName for rooms without auto-fill limits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.PlayerProfile.Events;
using GalraLio.MyGym.Logic.Rooms.Events;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Presentation.Facades.Interfaces.Club;
using UnityEngine;
using Logic.FacadesBase;
using PlayerProfileUpdatedEvent = GalraLio.MyGym.Logic.PlayerProfile.Events.PlayerProfileUpdatedEvent;

namespace GalraLio.MyGym.Logic.Rooms.Facade
{
	public class LogicRoomManagerGame : LogicRoomManagerBase
	{
		[Inject]
		public IPersonManager PersonManager { get; set; }

		[Inject]
		public ShoppingProvider ShoppingProvider { get; set; }

		[Inject]
		public LogicTutorial Tutorial { get; set; }

		[Inject]
		public LogicSportsmen LogicSportsmen { get; set; }

		[Inject]
		public GameStarted GameStarted { get; set; }

		/// <summary>
		/// Seconds each queue job waits between iterations, so a room admits or spawns at most one
		/// person per interval.
		/// </summary>
		[SerializeField]
		protected float queueUpdateRate = 2;

		/// <summary>
		/// Both queue start paths check and add to this list first, so a room never gets two queue
		/// jobs from this class.
		/// </summary>
		protected List<string> runningQueues = new List<string>(initialRoomDataCapacity);

		/// <summary>
		/// Non-null while a deferred availability send is pending; further schedule requests are
		/// dropped until it is cleared.
		/// </summary>
		protected IEnumerator roomsExpandAvailabilityUpdatedJob = null;

		protected override void Subscribe(IPresentationClub presentationClub)
		{
			base.Subscribe(presentationClub);

			// Unsubscribe must remove these same three handlers.
			StaticEvent<RoomSizeUpdatedEvent.Delegate, Room>.Event += OnRoomSizeUpdated;
			StaticEvent<LevelUpEvent.Delegate, int>.Event += OnLevelUp;
			StaticEvent<PlayerProfileUpdatedEvent.Delegate>.Event += OnPlayerProfileUpdatedEvent;
		}

		protected override void Unsubscribe(IPresentationClub presentationClub)
		{
			base.Unsubscribe(presentationClub);

			StaticEvent<RoomSizeUpdatedEvent.Delegate, Room>.Event -= OnRoomSizeUpdated;
			StaticEvent<LevelUpEvent.Delegate, int>.Event -= OnLevelUp;
			StaticEvent<PlayerProfileUpdatedEvent.Delegate>.Event -= OnPlayerProfileUpdatedEvent;
		}

		protected override void PreStart()
		{
			base.PreStart();
		}

		protected override void CleanUp()
		{
			base.CleanUp();

			// Clearing the field after stopping the job lets a later schedule start again; left
			// non-null, no notice would be scheduled anymore.
			if (roomsExpandAvailabilityUpdatedJob != null)
			{
				Coroutiner.StopCoroutine(roomsExpandAvailabilityUpdatedJob);
				roomsExpandAvailabilityUpdatedJob = null;
			}
		}

		/// <summary>
		/// Succeeds only for a known room and an index below its current maximum queue places. With
		/// queueRunThreshold 2, places 0 and 1 get run true and place 2 gets false. On failure both
		/// outputs are cleared.
		/// </summary>
		public override bool
			GetPersonQueueCandidateZoneName(Person person, int queueIndex, out string queueZoneName, out bool run)
		{
			if (person != null && Rooms.TryGetValue(person.roomName, out var room))
			{
				var roomSetup = room.SetupData;

				if (queueIndex < GetRoomCurrentQueueMaxPlaces(roomSetup, true))
				{
					queueZoneName = queueZoneNamePrefix + queueIndex;
					run = queueIndex < roomSetup.queueRunThreshold;

					// start to create new visitors, if not filled queue for club
					if (roomSetup.autoFillUpQueueLimit == 0
					    && roomSetup.autoFillUpRoomLimit == 0
					    && !runningQueues.Contains(room.Name))
					{
						// StartQueuesFilling skips rooms whose auto-fill limits are both zero, so
						// their queue job starts here on the first queue request.
						runningQueues.Add(room.Name);
						Coroutiner.StartCoroutine(QueueFillAndEntranceJob(room));
					}

					return true;
				}
			}

			queueZoneName = null;
			run = false;

			return false;
		}

		protected override void RoomsPostInit()
		{
			base.RoomsPostInit();

			ScheduleRoomsExpandAvailabilityUpdatedEvent();
		}

		protected override void BindRoomsData()
		{
			base.BindRoomsData();

			foreach (var r in Rooms.Values)
			{
				r.OnExpandOrUnlockComplete += OnExpandOrUnlockCompleteEvent;
			}
		}

		void OnExpandOrUnlockCompleteEvent(Room room)
		{
			Analytics.GameEvent($"{room.Name}Expand",
				new GameEventParam("Level", PlayerProfile.level), new GameEventParam("Expand level", room.ExpandLevel));
			if (room.Type == RoomType.SportClub)
			{
				Analytics.GameEvent($"Unlock {room.Name}",
					new GameEventParam("Level", PlayerProfile.level));
			}
			ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

			// This class handles the event itself in OnRoomSizeUpdated when subscribed.
			StaticEvent<RoomSizeUpdatedEvent.Delegate, Room>.Send(room);

			presenter.SetSize(room.Name, room.ExpandLevel, room.CurrentSize, room.Blocks, true);

			SendOnRoomUnlockCompleteEvent(room.Type);

			ScheduleRoomsExpandAvailabilityUpdatedEvent();
		}

		void OnRoomSizeUpdated(Room room)
		{
			// Only a sport club at expand level 1 gets one sportsman; Random.value below 0.5 picks
			// female.
			if (room.Type == RoomType.SportClub && room.ExpandLevel == 1)
			{
				var create = 1;
				for (var i = 0; i < create; i++)
				{
					LogicSportsmen.CreateSportsman(SportsmanType.Sportsman_0
						, UnityEngine.Random.value < 0.5f ? PersonAppearance.Gender.Female : PersonAppearance.Gender.Male, new SpendingInfo("", ""));
				}

				ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
			}
		}

		void OnLevelUp(int level)
		{
			ScheduleRoomsExpandAvailabilityUpdatedEvent();
		}

		void OnPlayerProfileUpdatedEvent()
		{
			ScheduleRoomsExpandAvailabilityUpdatedEvent();
		}

		/// <summary>
		/// A level-up and a profile update in the same frame therefore produce one notice.
		/// </summary>
		void ScheduleRoomsExpandAvailabilityUpdatedEvent()
		{
			if (roomsExpandAvailabilityUpdatedJob == null)
			{
				roomsExpandAvailabilityUpdatedJob = SendRoomsExpandAvailabilityUpdatedEventJob();
				Coroutiner.StartCoroutine(roomsExpandAvailabilityUpdatedJob);
			}
		}

		IEnumerator SendRoomsExpandAvailabilityUpdatedEventJob()
		{
			// Waits one frame; the field is cleared only after the send, so requests made during
			// that frame merge into this one.
			yield return 0;

			SendOnRoomsExpandAvailabilityUpdatedEvent();

			roomsExpandAvailabilityUpdatedJob = null;
		}

		public override void OnGameStarted(GameStartedData startedData)
		{
			base.OnGameStarted(startedData);

			// dont spawn people for first level if tutorial is active, it migh break tutorials
			if (PlayerProfile.level < 3 && Tutorial.TutorialsEnabled)
			{
				return;
			}

			StartQueuesFilling();
		}

		/// <summary>
		/// Only rooms with a positive auto-fill limit start here; repeated calls skip rooms already
		/// running.
		/// </summary>
		public override void StartQueuesFilling()
		{
			foreach (var room in Rooms.Values)
			{
				// start queue handling
				if ((room.SetupData.autoFillUpQueueLimit > 0 || room.SetupData.autoFillUpRoomLimit > 0)
				    && !runningQueues.Contains(room.Name))
				{
					runningQueues.Add(room.Name);
					Coroutiner.StartCoroutine(QueueFillAndEntranceJob(room));
				}
			}
		}

		/// <summary>
		/// Loops without end. Each tick either lets the first queued person enter when the room
		/// needs someone, or spawns (unless a running tutorial blocks this room). It spawns
		/// straight into the room while auto-fill is needed, otherwise into the queue while places
		/// are free.
		/// </summary>
		private IEnumerator QueueFillAndEntranceJob(Room room)
		{
			var lastSpawnTime = -1f;
			yield return null;

			UpdateQueue(room);

			var rsdi = room.SetupData;
			if (rsdi.delayQueueStart > 0)
				yield return new WaitForSeconds(rsdi.delayQueueStart);
			else
				yield return null;

			while (true)
			{
				var clubZoneCandidate = room.FirstPersonInQueue;
				if (clubZoneCandidate != null && room.NeedsPerson())
				{
					clubZoneCandidate.EnterRoom(Person.EntranceMode.ImmediateEntranceFast);
					UpdateQueue(room);
				}
				else if (!rsdi.noSpawnWhenTutorialRunning || !Tutorial.IsAnyTutorialRunning)
				{
					if (room.NeedsPersonAutoFillUp())
					{
						room.Spawn(Person.EntranceMode.ImmediateEntranceFast);
					}
					else
					{
						var numberOfPersonsInQueue = room.NumberOfPersonsInQueue;

						var maxNumberOfSlots = GetRoomCurrentQueueMaxPlaces(rsdi, true);
						if (numberOfPersonsInQueue < maxNumberOfSlots)
						{
							// A queue spawn is certain for the first spawn, for an empty queue, or
							// below adaptiveSpawnRateStartLevel. Otherwise its chance grows with
							// seconds since the last queue spawn and with free places, becoming
							// certain once the product reaches 1.
							if (lastSpawnTime < 0
							    || numberOfPersonsInQueue == 0
							    || PlayerProfile.level < rsdi.adaptiveSpawnRateStartLevel
							    || UnityEngine.Random.value < (Time.time - lastSpawnTime) *
							    (rsdi.queueSpawnChancePerFreeSlotPerMinute / 60) *
							    (maxNumberOfSlots - numberOfPersonsInQueue))
							{
								lastSpawnTime = Time.time;
								room.Spawn(Person.EntranceMode.GoToQueue);
							}
						}
					}
				}

				yield return new WaitForSeconds(queueUpdateRate);
			}
		}

		void UpdateQueue(Room room)
		{
			// Ordered by spawnTime, persons get zone prefix plus 0, 1, 2, so after the front
			// person enters everyone behind moves up one place.
			var sortedPersons = PersonManager.persons.Values.Where(x =>
					x.state == PersonState.InQueue && x.roomName == room.Name)
				.OrderBy(x => x.spawnTime);

			var i = 0;
			foreach (var p in sortedPersons)
			{
				var newTargetName = queueZoneNamePrefix + i;
				p.MoveInQueue(newTargetName);

				++i;
			}
		}
	}
}
