/*
 * Presenter for the visitor quests list and the selected visitor's HUD panel, nested under the
 * quests presenter. Showing the list schedules a single coroutine that waits a frame and then
 * rebuilds the items. Quests still on a timer show the time left and a skip price; the rest show
 * objectives, reward and visitor name. Afterwards the club capacity text is set and, from a
 * certain level, a next-visitor slot is appended. Selection, exercise-end and equipment events
 * from the parent's interaction providers refresh the matching item or the panel, and OnDestroy
 * removes every subscription the constructor makes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Trainers.Facade;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.HUD;
using GalraLio.MyGym.View.UI.HUD.PersonPanel;
using GalraLio.MyGym.View.UI.Quests;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GalraLio.MyGym.Presentation.Quests
{
    public class PresentationQuestsVisitor : BasePresentationNested<VisitorQuestsManager, PresentationQuests>
    {
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public IRoomManager RoomManager { get; set; }
        [Inject] public VisitorQuestsUpdated VisitorQuestsUpdated { get; set; }
        [Inject] public LogicTrainers LogicTrainers { get; set; }
        [Inject] public WindowRequestSignal WindowRequestSignal { get; set; }
        [Inject] public Game Game { get; set; }

        private readonly VisitorQuestsView view;
        /// <summary>
        /// The running rebuild coroutine, or null. ScheduleUpdateView starts a new one only while
        /// this is null, and the coroutine clears it when it finishes.
        /// </summary>
        private IEnumerator updateViewJob;

        /// <summary>
        /// Raised with the idx of a clicked list item, which for normal items is the visitor id.
        /// </summary>
        public event Action<int> SelectVisitorById;

        public PresentationQuestsVisitor(VisitorQuestsManager logic, PresentationQuests parentFacade) : base(logic, parentFacade)
        {
            view = gui.visitorQuests;
            // Showing the list only schedules a rebuild; the live-update callback refreshes timers
            // in place.
            view.OnUpdateContentOnShow_Callback = ScheduleUpdateView;
            view.OnItemSelected_Callback = OnItemSelected;
            view.OnLiveUpdate_Callback = UpdateTimers;
            view.OnHide_Callback = OnHide;

            StaticEvent<SetSelectionEvent.Delegate, Person, bool, bool>.Event += OnSetSelectionEvent;
            StaticEvent<CharacterTypeChangedEvent.Delegate, Person>.Event += OnCharacterTypeChangedEvent;
            parent.characterInteractionProvider.onCharacterSelected += OnCharacterSelected;
            parent.characterInteractionProvider.onCharacterDeselected += OnCharacterDeselected;
            parent.characterInteractionProvider.onEndExercise += OnEndExercise;
            parent.equipmentInteractionProvider.onEquipmentSelected += OnEquipmentSelected;
            parent.equipmentInteractionProvider.onEquipmentDeselected += OnEquipmentDeselected;
        }


        /// <summary>
        /// Must be called to drop the static and provider subscriptions made in the constructor.
        /// </summary>
        public void OnDestroy()
        {
            StaticEvent<SetSelectionEvent.Delegate, Person, bool, bool>.Event -= OnSetSelectionEvent;
            StaticEvent<CharacterTypeChangedEvent.Delegate, Person>.Event -= OnCharacterTypeChangedEvent;
            parent.characterInteractionProvider.onCharacterSelected -= OnCharacterSelected;
            parent.characterInteractionProvider.onCharacterDeselected -= OnCharacterDeselected;
            parent.characterInteractionProvider.onEndExercise -= OnEndExercise;
            parent.equipmentInteractionProvider.onEquipmentSelected -= OnEquipmentSelected;
            parent.equipmentInteractionProvider.onEquipmentDeselected -= OnEquipmentDeselected;
        }
        
        /// <summary>
        /// Writes active quests over club style capacity (for example 4/6) to the view and the
        /// signal. From the first expand level on, it appends one next-visitor item with idx -1,
        /// which OnItemSelected treats as the style-window button.
        /// </summary>
        private void UpdateStyleAndCapacity()
        {
            int capacity = RoomManager.RoomCapacity.GetStyleCapacity(RoomType.Club);
            int activeQuestsCount = logic.ActualQuestsCount();

            view.txtVisitorCount = activeQuestsCount + "/" + capacity;
            VisitorQuestsUpdated.Dispatch(activeQuestsCount, capacity);

            if (PlayerProfile.level >= RoomManager.RoomCapacity.GetFirstExpandLevel(RoomType.Club))
            {
                // Grows the list one past the quest items; it runs right after the rebuild job
                // sized the list to the quest count.
                view.UpdateItemsCount(view.items.Count + 1);
                var item = view.items[view.items.Count - 1];
                int gymStylePoints = RoomManager.RoomCapacity.GetTotalStylePoints(RoomType.Club);
                item.SetNextVisitorMode(RoomManager.RoomCapacity.GetStyleLevelForNextVisitor(gymStylePoints));
                item.idx = -1;
            }
        }

        private void OnHide()
        {
            view.SetSelectedItem(null);
        }

        public void ScheduleUpdateView()
        {
            // Skips when a rebuild is already pending or the game has not started, so repeated
            // show callbacks before the job runs cause a single rebuild.
            if (updateViewJob == null && Game.HasStarted)
            {
                updateViewJob = UpdateViewJob();
                parent.StartCoroutine(updateViewJob);
            }
        }

        private void UpdateTimers()
        {
            if (logic.Quests == null) {
                Debug.LogError("PresentationQuestsVisitor logic.quests == null");
                return;
            }

            // Assumes quest i maps to view item i, as laid out by the rebuild job; mismatched
            // counts or null entries are logged and skipped instead of throwing.
            for (int i = 0; i < logic.Quests.Count; i++) {
                var quest = logic.Quests[i];
                if (view.items.Count < i + 1) {
                    Debug.LogError($"Update timers error: quests.count is {logic.Quests.Count}, viewItem.count is {view.items.Count}, they should be equal! Skipping this quest");
                    continue;
                }
                var viewItem = view.items[i];

                if (quest == null || viewItem == null) {
                    Debug.LogError($"Update timers error: quest = {quest}, viewItem = {viewItem}");
                    continue;
                }

                float timeLeft = quest.TimeLeft;

                // Expired timers are left untouched here; only a rebuild switches an item's mode.
                if (timeLeft <= 0)
                    continue;
                ItemPrice skipCost = quest.SkipCost;
                viewItem.time = PrintHelper.GetTimeString(timeLeft);
                // A missing skip cost or missing FitBucks part shows a skip price of 0.
                viewItem.skipPrice = skipCost?.FitBucks()?.Amount ?? 0;
            }
            
        }

        public void OnSelectVisitor(int visitorId)
        {
            // Does nothing while the list is hidden; otherwise it selects the items whose idx
            // equals the visitor id and clears all others.
            if (view.isVisible)
            {
                int itemsSize = view.items.Count;
                for (int i = 0; i < itemsSize; i++)
                {
                    var item = view.items[i];
                    item.selected = visitorId == item.idx;
                }
            }
        }

        private void UpdateVisitorInfo(Person person)
        {
            bool isTrainerAllowed = LogicTrainers.CanUseMyFeature.CanUse;
            bool canAssignSomeone = LogicTrainers.CanAssignSomeone;

            // Trainer clients are detected by a second cast; a person that is not a PersonVisitor
            // returns before any panel change.
            var visitor = person as PersonVisitor;
            var trainerClient = person as PersonTrainerClient;
            bool isTrainerClient = trainerClient != null;

            if (visitor == null)
                return;

            // The panel is only shown for visitors with a card, but its contents are filled either
            // way.
            if (visitor.HaveVisitorCard)
            {
                gui.hud.personPanel.ShowVisitor();
            }

            var panel = gui.hud.personPanel.visitor;
            var quest = visitor.visitorQuest;

            // A visitor without a quest logs an error and hides the panel.
            if (quest == null)
            {
                Debug.LogErrorFormat("Visitor id{0} {1} has no quest", visitor.id, visitor.name);
                panel.gameObject.SetActive(false);
                return;
            }

            bool trainerLevelIsSuitable = LogicTrainers.IsAvailableWithSkill(quest.TrainerLevel);
            panel.personName = person.name;
            panel.portrait = person.GetActor().GetPortrait();
            // Assign is offered only when the trainer feature is usable, the visitor allows it,
            // some trainer can be assigned, and the quest's trainer level is available.
            panel.btnAssignTrainerOn = isTrainerAllowed && visitor.canAssignTrainer && canAssignSomeone && trainerLevelIsSuitable;
            panel.workingWithTrainerOn = isTrainerAllowed && isTrainerClient;
            // The two hints split on canAssignSomeone: either no trainer is free, or trainers are
            // free but none has the needed skill. Both stay hidden for trainer clients and
            // completed quests.
            panel.btnTrainerNotAvailable = isTrainerAllowed && !canAssignSomeone && !isTrainerClient && !quest.Completed;
            panel.btnNotTrainerWithSkill = isTrainerAllowed && canAssignSomeone && !isTrainerClient && !quest.Completed && !trainerLevelIsSuitable;
            bool isTrainer = trainerClient != null;
            panel.bgColor = isTrainer ? gui.hud.personPanel.trainer.bgColor : Color.white;

            // Trainer clients never get the claim button; other visitors get it once the quest is
            // completed.
            panel.btnClaimOn = !isTrainer && quest.Completed;
            panel.btnKickOn = person.state == PersonState.Idle;

            // Fills exactly three task slots; slots past the objective count are marked empty, so
            // two objectives leave slot 2 empty.
            for (int i = 0; i < 3; i++)
            {
                if (i < quest.ObjectivesCount)
                {
                    VisitorQuestObjectiveLogic questProgress = quest.Objectives[i];
                    panel.tasks[i].empty = false;
                    panel.tasks[i].tier = 0;

                    // Exercise objectives use the exercise's icon index and tier; other types use
                    // a state icon chosen by exercise type and keep tier 0.
                    if (questProgress.Type == VisitorQuestType.Exercise)
                    {
                        panel.tasks[i].exerciseSprite = SingletonResource<GUICollections>.instance.exerciseSpritesList.array[questProgress.Exercise.icon];
                        panel.tasks[i].tier = questProgress.Exercise.tier;
                    }
                    else
                    {
                        panel.tasks[i].exerciseSprite = SingletonResource<GUICollections>.instance.stateSpritesList.array[
                            GUICollections.GetIconIdxForExerciseType(quest.Objectives[i].ExerciseType)];
                    }

                    panel.tasks[i].txtCount = FormatVisitorQuestObjectiveProgress(questProgress);
                    panel.tasks[i].done = questProgress.Completed;
                }
                else
                {
                    panel.tasks[i].empty = true;
                }

                // With a piece of equipment selected, the reward shown is the estimate for that
                // equipment; otherwise it is the quest's base reward.
                IEquipmentActor equipmentActor = null;
                if (parent.equipmentInteractionProvider.selectedEquipmentId != EquipmentData.InvalidId)
                    equipmentActor = parent.equipmentInteractionProvider.GetEquipmentActor(parent.equipmentInteractionProvider.selectedEquipmentId);
                if (equipmentActor != null)
                {
                    panel.SetQuestReward(quest.CalculateEstimatedRewardsForEquipment(equipmentActor.equipmentInfo),
                        quest.ShouldBecomeSportsman);
                }
                else
                {
                    panel.SetQuestReward(quest.Reward, quest.ShouldBecomeSportsman);
                }
            }
        }

        private void OnSetSelectionEvent(Person person, bool selected, bool focus)
        {
            // Only selecting a visitor refreshes the panel; deselection does not.
            if (person is PersonVisitor && selected)
                UpdateVisitorInfo(person);
        }

        private void OnCharacterTypeChangedEvent(Person person)
        {
            if (person is PersonVisitor)
                UpdateVisitorInfo(person);
        }

        private void OnEndExercise(Data.Person.Info.IPersonInfo personInfo, int equipmentId, Data.Exercise exercise, Data.Person.ExerciseInitiator initiator, Logic.Persons.ExerciseFlags flags)
        {
            var visitor = personInfo as PersonVisitor;
            // Only an exercise ending for the currently selected character refreshes the panel,
            // deferred through the parent's delayed invoke with zero delay.
            if (visitor?.id == parent.characterInteractionProvider.selectedCharacterId)
                parent.DelayedInvoke(() => { UpdateVisitorInfo(visitor); }, 0.0f);
        }

        private void OnCharacterSelected(Data.Person.Info.IPersonInfo personInfo, bool focus)
        {
            PersonSelectionChanged(personInfo.id, true);
        }

        private void OnCharacterDeselected(Data.Person.Info.IPersonInfo personInfo)
        {
            PersonSelectionChanged(personInfo.id, false);
        }

        private void OnEquipmentSelected(int equipmentId, Data.Estate.Info.IEquipmentInfo equipmentInfo)
        {
            EquipmentSelectionChanged(equipmentId);
        }

        /// <summary>
        /// Selection and deselection are handled alike, because EquipmentSelectionChanged reads the
        /// provider's current selection rather than the id passed in.
        /// </summary>
        private void OnEquipmentDeselected(int equipmentId)
        {
            EquipmentSelectionChanged(equipmentId);
        }

        private void OnItemSelected(VisitorQuestsViewItem item)
        {
            if (item != null)
            {
                // The idx -1 slot added by UpdateStyleAndCapacity opens the style window instead
                // of selecting a visitor, but only from the level at which that slot exists.
                if (PlayerProfile.level >= RoomManager.RoomCapacity.GetFirstExpandLevel(RoomType.Club) &&
                    item.idx == -1)
                {
                    WindowRequestSignal.Dispatch(new View.UI.WindowTypes.Style());
                    return;
                }

                SelectVisitorById?.Invoke(item.idx);
            }
        }

        private void UpdateNormalModeItem(VisitorQuestLogic quest, VisitorQuestsViewItem viewItem)
        {
            IEquipmentInfo equipmentInfo = null;
            // Update visitor quest
            // Because visitor quests doesn't care about claimation after exercise end, this is important to have actual value of quest reward
            if (parent.equipmentInteractionProvider.selectedEquipmentId != EquipmentData.InvalidId &&
                viewItem.selected)
            {
                // Only a selected item is priced against the selected equipment; an unknown actor
                // falls back to the base reward.
                IEquipmentActor equipmentActor = parent.equipmentInteractionProvider.GetEquipmentActor(parent.equipmentInteractionProvider.selectedEquipmentId);
                if (equipmentActor != null)
                    equipmentInfo = equipmentActor.equipmentInfo;
            }
            viewItem.SetNormalMode(
                quest.ObjectivesCount,
                quest.ObjectivesCompleted,
                equipmentInfo != null ? quest.CalculateEstimatedRewardsForEquipment(equipmentInfo) : quest.Reward,
                quest.ShouldBecomeSportsman);
        }

        private IEnumerator UpdateViewJob()
        {
            // Defers the rebuild by one frame; ScheduleUpdateView calls during that time are
            // ignored because the job is still set.
            yield return null;

            if (view.isVisible)
            {
                List<VisitorQuestLogic> questsList = logic.Quests;
                // Sizes the list to the quest count before UpdateStyleAndCapacity appends the
                // next-visitor slot.
                view.UpdateItemsCount(questsList.Count);

                for (int i = 0; i < questsList.Count; i++)
                {
                    VisitorQuestLogic quest = questsList[i];
                    VisitorQuestsViewItem viewItem = view.items[i];
                    viewItem.isTrainerClient = LogicTrainers.IsTrainerClient(quest.VisitorId);

                    float timeLeft = quest.TimeLeft;

                    if (timeLeft > 0)
                    {
                        ItemPrice skipCost = quest.SkipCost;
                        viewItem.SetTimerMode();
                        viewItem.time = PrintHelper.GetTimeString(timeLeft);
                        viewItem.skipPrice = skipCost?.FitBucks()?.Amount ?? 0;
                        // The skip handler casts the quest to ISkippable and starts an
                        // asynchronous skip with a null argument.
                        viewItem.skipHandler += () => ((ISkippable)quest).TrySkipAsync(null);
                    }
                    else
                    {
                        // Selection is set before UpdateNormalModeItem, because that method uses
                        // it to decide whether to price the reward against the selected equipment.
                        viewItem.selected = parent.characterInteractionProvider.selectedCharacterId == quest.VisitorId;
                        UpdateNormalModeItem(quest, viewItem);
                        ICharacterActor characterActor = parent.characterInteractionProvider.GetCharacterActorBy(quest.VisitorId);
                        viewItem.visitorName = characterActor != null ? characterActor.personInfo.name : string.Empty;
                        viewItem.idx = quest.VisitorId;
                    }
                }
            }

            // Runs even when the list is hidden, so the capacity text and signal stay current, and
            // then frees the job slot for the next schedule.
            UpdateStyleAndCapacity();
            updateViewJob = null;
        }

        private void PersonSelectionChanged(int personId, bool selected)
        {
            if (view.isVisible)
            {
                foreach (var viewItem in view.items)
                {
                    // Only normal items are matched by visitor id; the first match is updated and
                    // the search stops.
                    if (viewItem.itemType == VisitorQuestsViewItem.ItemType.Normal && viewItem.idx == personId)
                    {
                        viewItem.selected = selected;
                        VisitorQuestLogic quest = logic.GetVisitorQuest(personId);
                        if (quest != null)
                        {
                            UpdateNormalModeItem(quest, viewItem);
                        }

                        break;
                    }
                }
            }
        }

        private void EquipmentSelectionChanged(int equipmentId)
        {
            // Equipment changes only affect the selected character's item, since only a selected
            // item shows equipment-specific rewards.
            if (view.isVisible && parent.characterInteractionProvider.selectedCharacterId != PersonData.InvalidId)
            {
                foreach (var viewItem in view.items)
                {
                    if (viewItem.itemType == VisitorQuestsViewItem.ItemType.Normal &&
                        viewItem.idx == parent.characterInteractionProvider.selectedCharacterId)
                    {
                        VisitorQuestLogic quest = logic.GetVisitorQuest(viewItem.idx);
                        if (quest != null)
                        {
                            UpdateNormalModeItem(quest, viewItem);
                        }
                    }
                }
            }
        }

        private string FormatVisitorQuestObjectiveProgress(VisitorQuestObjectiveLogic quest)
        {
            // For example, 2 of 5 iterations reads 2/5.
            return $"{quest.IterationsDone}/{quest.IterationsGoal}";
        }
    }

}
