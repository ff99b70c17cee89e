/*
 * Runs a gym visitor and the visitor quest that drives what it does. The quest logic object is
 * attached lazily by SetupVisitorQuest, which is called on room entry and on load (unless the
 * visitor is queued), and it is mirrored by visitorQuestData in the saved person data. Selecting,
 * kicking, claiming and quitting all act through that quest. Quit removes the quest and, depending
 * on the reward type, turns the person into a sportsman or a juicer, or sends them away. State
 * changes advance the body appearance from quest progress and schedule a save on the same frame.
 */
using Core;
using Data;
using Data.Person;
using Data.Person.Info;
using Data.Quests.Visitor;
using Data.Room;
using Logic.Estate;
using Logic.Persons.Events;
using Logic.Quests.Visitor;
using Logic.Serialization;
using Logic.Sportsmen;

namespace Logic.Persons
{
    /// <summary>
    /// This person class implements all functionality of a visitor.
    /// Note that this class is also inherited from when client becomes a sportsman or juicer.
    /// </summary>
    public class PersonVisitor : Person, IPersonVisitorInfo
	{
        /// <summary>
        /// Starts with no quest logic attached; SetupVisitorQuest fills it in once the visitor
        /// enters the room or is loaded.
        /// </summary>
        public PersonVisitor(IPersonManager personManager, PersonVisitorData personVisitorData)
            : base(personManager, personVisitorData)
        {
            this.visitorQuest = null;
        }


		/// <summary>
		/// Carries over the same quest logic object from the converted person, so the converted
		/// person keeps that quest and no second one is created.
		/// </summary>
		protected PersonVisitor(IPersonManager personManager, PersonVisitorData personVisitorData, PersonVisitor convertFrom)
			: base(personManager, personVisitorData, convertFrom)
	    {
	        this.visitorQuest = convertFrom.visitorQuest;
	    }

        #region CharacterInterface

        public override bool usesPortraits { get { return true; } }

        #endregion

        #region CharacterLogic

        /// <summary>
        /// Gets the visitor person's data.
        /// </summary>
        /// <value>The data.</value>
        public new PersonVisitorData data { get { return base.data as PersonVisitorData; } }

        #endregion

        #region CharacterLogic - Quest

        /// <summary>
        /// Becomes null after a kick or a quit clears it, and SetupVisitorQuest then has nothing to
        /// attach.
        /// </summary>
        public VisitorQuestData visitorQuestData { get { return data.visitorQuestData; } }

        #endregion

        #region CharacterLogic - Movement

        public override string spawnRoomZoneName { get { return visitorSpawnRoomZoneName; } }
		public override string despawnRoomZoneName { get { return visitorDespawnRoomZoneName; } }
		public override string lobbyRoomZoneName { get { return visitorLobbyRoomZoneName; } }
		/// <summary>
		/// Idling uses the whole room as the destination instead of a named zone.
		/// </summary>
		public override string idleZoneName { get { return visitorIdleZoneName; } }

        private static readonly string visitorSpawnRoomZoneName    = "visitor_spawn";
        private static readonly string visitorDespawnRoomZoneName  = "visitor_despawn";
        private static readonly string visitorLobbyRoomZoneName    = "visitor_lobby";
        private static readonly string visitorIdleZoneName         = CharacterDestination.wholeRoom;

        #endregion

        #region CharacterLogic - Quest

		/// <summary>
		/// Null until SetupVisitorQuest runs, and again after a kick or a quit; every
		/// quest-dependent method checks for null first, except Quit.
		/// </summary>
		public VisitorQuestLogic visitorQuest { get; protected set; }

        #endregion

        #region CharacterLogic

        /// <summary>
        /// Creates a visitor for the given data if the data is exactly of the visitor type.
        /// </summary>
        public static Person Instantiate(IPersonManager personManager, PersonData personData, bool strict)
        {
            // Compares the exact runtime type, so data of any type derived from PersonVisitorData
            // makes this return null.
            if (personData.GetType() == typeof(PersonVisitorData))
            {
                var personVisitorData = personData as PersonVisitorData;
                return new PersonVisitor(personManager, personVisitorData);
            }

            return null;
        }

        /// <summary>
        /// Event that is called when this person is created and setup.
        /// </summary>
        /// <param name="entranceMode">Entrance mode of the person.</param>
        public override void OnPostCreate(EntranceMode entranceMode)
        {
            // The idle task is installed before the base post-create handling runs.
            SetTask(new Tasks.TaskIdle(this, idleZoneName));

            base.OnPostCreate(entranceMode);
        }

        /// <summary>
        /// Event that is called when character is loaded from a save.
        /// </summary>
        public override void OnLoaded()
        {
            // Queued visitors get no quest on load; EnterRoom attaches it once they are delivered.
            if (state != PersonState.InQueue)
            {
                SetupVisitorQuest();
            }
            
            SetTask(new Tasks.TaskIdle(this, idleZoneName));
        }

        #endregion

        #region CharacterLogic - Quest

        public VisitorQuestType? GetVisitorQuestCurrentObjectiveType()
        {
            // Yields null when there is no quest or the quest has no current objective.
            return visitorQuest?.currentObjective?.type;
        }

        public VisitorQuestObjectiveData GetVisitorQuestCurrentObjectiveData()
        {
            return visitorQuest?.currentObjective?.GetData();
        }

        /// <summary>
        /// Marks character as delivered to the room.
        /// </summary>
        public override void EnterRoom(EntranceMode entranceMode)
        {
            base.EnterRoom(entranceMode);
            // Runs after the base entry handling, so the quest is attached only once the visitor
            // is actually in the room.
            SetupVisitorQuest();
    	}

        /// <summary>
        /// Requests selection of a visitor as a response to a click on this person.
        /// </summary>
        public override bool SelectRequest()
        {
            return isSelectable;
        }

        /// <summary>
        /// Character got selected.
        /// </summary>
        public override void OnSelected()
        {
            base.OnSelected();

			// Selecting the visitor marks the quest as seen, and a visitor whose exercise is done
			// but whose quest is unfinished is set back to Idle.
			if (visitorQuest != null)
            {
				visitorQuest.WasSeen();
                if (data.state == PersonState.ExerciseComplete
                    && !visitorQuest.completed)
                {
    				personManager.SetCharacterState(this, PersonState.Idle);
    			}
            }
        }

        public override bool KickRequest()
        {
			// A kick is allowed only with a quest, and then either while Idle with a task
			// assignable, or after an exercise finished for a quest whose reward is becoming a
			// sportsman.
			if (visitorQuest != null && ((data.state == PersonState.Idle && canSetTask)
                || (data.state == PersonState.ExerciseComplete && visitorQuest.reward.rewardType == Quests.Base.QuestRewardType.BecameSportsmen)))
            {
                LeaveRoom(true);

                visitorQuest.OnVisitorKick();
                // Clearing both the logic and the saved data keeps SetupVisitorQuest from
                // reattaching the quest after a reload.
                visitorQuest = null;
                data.visitorQuestData = null;

                PersistentCore.instance.analytics.GameEvent("Kick Visitor");

                return true;
            }

            return false;
        }

		/// <summary>
		/// Removes the visitor quest.
		/// </summary>
		public override void Quit()
		{
			// The reward type is read before the quest is removed and nulled, because the branch
			// below depends on it.
			var rewardType = visitorQuest.reward.rewardType;

			personManager.gameCore.quests.visitorQuests.RemoveQuest(visitorQuest);
			visitorQuest = null;
            data.visitorQuestData = null;

			if (rewardType == Quests.Base.QuestRewardType.BecameSportsmen)
			{
				personManager.SetCharacterState(this, PersonState.Leaving);
				EventSystem.StaticEvent<CharacterLeavingRoomEvent.Delegate, Person, bool>.Send(this, false);			    

				// If no sportsman is produced, the person just leaves the room.
				var sportsman = personManager.gameCore.sportsmen.BecameSportsman(this, SportsmanType.Sportsman_0);
				if (sportsman == null)
				{
					LeaveRoom(false);
				}
			}
			else
			{
                string juiceRoomName = personManager.gameCore.roomManager.GetRoomNameOfType(Data.Room.RoomType.JuiceBar);
                // Example: 3 of 4 juice-bar clients means there is room at the bar (entry
                // JuiceBar); with 4 of 4 and a queue at 1 of 3 places the person joins the queue
                // (JuiceBarQueue); if both are full the person leaves.
                bool spaceInJuiceBar = personManager.gameCore.juiceBar.GetCurrentClientsCount() < personManager.gameCore.juiceBar.GetMaxClientsCount();
                bool spaceInQueue = personManager.gameCore.roomManager.GetNumberOfPersonsInQueue(juiceRoomName) < personManager.gameCore.roomManager.GetRoomCurrentQueueMaxPlaces(juiceRoomName, false);

                if (spaceInJuiceBar || spaceInQueue) //-V3022
                {
    				personManager.SetCharacterState(this, PersonState.Leaving);
    				EventSystem.StaticEvent<CharacterLeavingRoomEvent.Delegate, Person, bool>.Send(this, false);

    				var juicer = personManager.gameCore.personManager.BecameJuicer(this, personManager.gameCore.roomManager.GetRoomNameOfType(RoomType.JuiceBar), !spaceInJuiceBar ? EntranceMode.JuiceBarQueue : EntranceMode.JuiceBar);
    				if (juicer == null)
    				{
    					LeaveRoom(false);
    				}
    			}
				else
				{
					LeaveRoom(false);
				}
			}
		}

        public override bool CanUseEquipment(Logic.Estate.Equipment equipment, int tier)
        {
            // Without a quest no equipment can be used, even when the level requirement is met.
            return equipment.meetsLevelRequirement && visitorQuest != null && visitorQuest.CanUseEquipment(equipment.data.estateType, tier);
        }

		public override Data.Quests.QuestStage? GetQuestStage()
		{
			return visitorQuest?.questStage;
		}

		/// <summary>
		/// Claim the reward received for the visitor.
		/// </summary>
		/// <returns><c>true</c>, if quest was claimed, <c>false</c> otherwise.</returns>
		public override bool ClaimQuestRequest()
		{
			if (visitorQuest != null && visitorQuest.completed)
			{
				// A sportsman reward cannot be claimed while the sports room is full; the player
				// is warned and the quest stays unclaimed.
				if (visitorQuest.reward.rewardType == Quests.Base.QuestRewardType.BecameSportsmen)
				{
                    if (!personManager.gameCore.sportsmen.CanAdd())
                    {
                        personManager.gameCore.sportsmen.WarnSportRoomFull();
                        return false;
                    }
				}

				// A successful claim is saved on this frame.
				if (visitorQuest.Claim())
				{
                    personManager.gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

					return true;
				}
			}

			return false;
		}

        public override void OnStateChanged(PersonState oldState, PersonState newState)
        {
            base.OnStateChanged(oldState, newState);

			// Any state other than Idle drops the selection.
			if (newState != PersonState.Idle)
				personManager.DeselectCharacterIfSelectedRequest(id);

			if (newState == PersonState.ExerciseComplete)
			{
                // Body type only moves forward: Skinny becomes Normal once at least half the
                // objectives are done (e.g. 2 of 4), and any type other than Strong becomes Strong
                // when the quest is completed.
                if (data.appearance.bodyType != PersonAppearance.BodyType.Strong && visitorQuest != null)
				{
					if (visitorQuest.completed)
					{
                        data.appearance.bodyType = PersonAppearance.BodyType.Strong;
                        EventSystem.StaticEvent<CharacterAppearanceChangedEvent.Delegate, Person>.Send(this);
					}
					else if (data.appearance.bodyType == PersonAppearance.BodyType.Skinny && visitorQuest.objectivesCompleted >= visitorQuest.objectivesCount / 2)
					{
                        data.appearance.bodyType = PersonAppearance.BodyType.Normal;
                        EventSystem.StaticEvent<CharacterAppearanceChangedEvent.Delegate, Person>.Send(this);
					}
				}
			}

            // Every state change is saved on this frame.
            personManager.gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
        }

        #endregion

        #region Utils - Quest

        private void SetupVisitorQuest()
        {
            // Nothing happens if a quest is already attached, there is no saved quest data, or the
            // quest system is not available yet.
            if (visitorQuest == null && visitorQuestData != null && this.personManager.gameCore.quests != null)
            {
                // An existing quest registered for this visitor id is reused; a new one is built
                // from the saved data only when none is found.
                visitorQuest = this.personManager.gameCore.quests.visitorQuests.GetVisitorQuest(visitorQuestData.visitorId);
                if (visitorQuest == null)
                {
                    visitorQuest = personManager.gameCore.quests.visitorQuests.NewVisitorQuest(visitorQuestData);
                }

                // The display name is copied onto the quest each time it is attached.
                visitorQuest.visitorName = data.name;
            }
        }

        #endregion
	}
}
