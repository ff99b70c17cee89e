/*
 * Links the visitor quest list view and the HUD visitor panel to the VisitorQuestsManager logic,
 * and keeps both in step with selection and exercise events. The constructor wires view callbacks,
 * class-level events and the parent's character and equipment interaction providers. OnDestroy
 * removes every one of these subscriptions and must be called, or the static events keep calling
 * into this instance. Showing the list schedules a coroutine that rebuilds the items one frame
 * later and then appends an extra style entry once the player level allows it. Selection changes
 * then only refresh the rewards and selection state of the matching item, and clicking an item
 * either opens the style window or raises SelectVisitorById.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Data.Login.PlayerProfile;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.Company;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.Presentation.Helpers;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.HUD.PersonPanel;
using GalraLio.MyGym.View.UI.Quests;

namespace GalraLio.MyGym.Presentation.Quests
{
    public class PresentationQuestsVisitor : BasePresentationNested<VisitorQuestsManager, PresentationQuests>
    {
        private VisitorQuestsView view;
        private IEnumerator updateViewJob;
        /// <summary>
        /// Maps each timer-mode view item to the quest whose OnTrySkipQuest is attached to its
        /// skipHandler, so the next rebuild can detach them before items are reused. Without this,
        /// a reused item would pile up handlers and skip several quests on one click.
        /// </summary>
        private readonly Dictionary<VisitorQuestsViewItem, VisitorQuestLogic> skipQuests = new Dictionary<VisitorQuestsViewItem, VisitorQuestLogic>();
        /// <summary>
        /// Raised with the clicked item's idx, which for normal-mode items is the visitor id.
        /// </summary>
        public event Action<int> SelectVisitorById;

        [Inject] public VisitorQuestsUpdated VisitorQuestsUpdated { get; set; }

        public PresentationQuestsVisitor(VisitorQuestsManager logic, PresentationQuests parentFacade) 
            : base(logic, parentFacade)
        {
            // Set visitor handlers
            this.view = this.gui.visitorQuests;
            // Showing the view only schedules a rebuild, and the live-update callback only
            // refreshes timers, so the list is not rebuilt every tick.
            this.view.OnUpdateContentOnShow_Callback = this.ScheduleUpdateView;
            this.view.OnItemSelected_Callback = this.OnItemSelected;
            this.view.OnLiveUpdate_Callback = this.UpdateTimers;
            this.view.OnHide_Callback = this.OnHide;

            // Set own handlers
            SetSelectionEvent.Event += OnSetSelectionEvent;
            CharacterTypeChangedEvent.Event += OnCharacterTypeChangedEvent;

            // Character and Equipment selection providers.
            this.parent.characterInteractionProvider.onCharacterSelected += OnCharacterSelected;
            this.parent.characterInteractionProvider.onCharacterDeselected += OnCharacterDeselected;
            this.parent.characterInteractionProvider.onEndExercise += OnEndExercise;
            this.parent.equipmentInteractionProvider.onEquipmentSelected += OnEquipmentSelected;
            this.parent.equipmentInteractionProvider.onEquipmentDeselected += OnEquipmentDeselected;
        }

        public void OnDestroy()
        {
            SetSelectionEvent.Event -= OnSetSelectionEvent;
            CharacterTypeChangedEvent.Event -= OnCharacterTypeChangedEvent;
            this.parent.characterInteractionProvider.onCharacterSelected -= OnCharacterSelected;
            this.parent.characterInteractionProvider.onCharacterDeselected -= OnCharacterDeselected;
            this.parent.characterInteractionProvider.onEndExercise -= OnEndExercise;
            this.parent.equipmentInteractionProvider.onEquipmentSelected -= OnEquipmentSelected;
            this.parent.equipmentInteractionProvider.onEquipmentDeselected -= OnEquipmentDeselected;
        }
        
        /// <summary>
        /// Writes the "quests/capacity" label (for example, 4 quests and capacity 6 give "4/6") and
        /// dispatches the same pair through the signal. It runs after UpdateViewJob has sized the
        /// list to the quest count. Once the player level reaches the first expand level, it grows
        /// the list by one, so the extra item always sits after all quest items.
        /// </summary>
        private void UpdateStyleAndCapacity()
        {
            string roomName = logic.roomManager.GetRoomNameOfType(RoomType.Club);
            var capacity = logic.roomManager.roomCapacity.GetStyleCapacity(roomName);
            var questsCount = this.logic.ActualQuestsCount();

            view.txtVisitorCount = $"{questsCount}/{capacity}";
            
            VisitorQuestsUpdated.Dispatch(questsCount, capacity);
            
            var result = logic.playerProfile.level >= logic.roomManager.roomCapacity.GetFirstExpandLevel(roomName);
            
            if (result)
            {
                view.UpdateItemsCount(view.items.Count + 1);
                var newViewItem = view.items[view.items.Count - 1];
                int totalPoints = logic.roomManager.roomCapacity.GetTotalStylePoints(roomName, -1);
                newViewItem.SetNextVisitorMode(logic.roomManager.roomCapacity.GetStyleLevelForNextVisitor(totalPoints, roomName));
                // An idx of -1 is the marker OnItemSelected uses to open the style window instead
                // of selecting a visitor.
                newViewItem.idx = -1;
            }            
        }

        private void OnHide()
        {
            view.SetSelectedItem(null,false);
        }

        /// <summary>
        /// updateViewJob stays non-null until the coroutine finishes. Repeated calls before that
        /// start no second job, so a burst of requests gives one rebuild.
        /// </summary>
        public void ScheduleUpdateView()
        {
            if (updateViewJob == null)
            {
                updateViewJob = UpdateViewJob();
                parent.StartCoroutine(updateViewJob);
            }
        }

        /// <summary>
        /// Indexes view.items by quest position, so it relies on UpdateViewJob having made the list
        /// at least as long as logic.quests. Only quests with a running timer get their time and
        /// skip price refreshed.
        /// </summary>
        public void UpdateTimers()
        {
            if (logic.quests == null)
            {
                UnityEngine.Debug.LogError("PresentationQuestsVisitor logic.quests == null");
                return;
            }

            for (int questIdx = 0; questIdx < logic.quests.Count; questIdx++)
            {
                VisitorQuestLogic questLogic = logic.quests[questIdx];
                VisitorQuestsViewItem viewItem = view.items[questIdx];

                if (questLogic.Timer != null)
                {
                    viewItem.time = questLogic.RefreshTime;
                    viewItem.skipPrice = questLogic.PriceToSkip().value;
                }
            }
        }
        
        /// <summary>
        /// Marks as selected only the item whose idx equals visitorId and clears the rest. Nothing
        /// happens while the list is hidden.
        /// </summary>
        public void OnSelectVisitor(int visitorId)
        {
            if (view.isVisible)
            {
                int count = view.items.Count;
                for (int i = 0; i < count; i++)
                {
                    VisitorQuestsViewItem item = view.items[i];
                    item.selected = (visitorId == item.idx);
                }
            }
        }
        
        /// <summary>
        /// Fills the HUD visitor panel for a selected person. It returns at once unless the person
        /// is a PersonVisitor, and a person that also casts to PersonTrainerClient is shown as
        /// working with a trainer.
        /// </summary>
        private void UpdateVisitorInfo(Person person)
        {
            var result = logic.trainers.canUseMyFeature;
            
            bool isTrainersFeatureEnabled = result.canUse;
            bool isAvailableSomeone = logic.trainers.availableSomeone;
            
            // Visitor
            PersonVisitor visitor = person as PersonVisitor;
            PersonTrainerClient trainerClient = person as PersonTrainerClient;
            bool isTrainerClient = trainerClient != null;

            if (visitor == null)
            {
                return;
            }

            gui.hud.personPanel.ShowVisitor();

            HUDVisitorPanel visitorPanel = gui.hud.personPanel.visitor;
            VisitorQuestLogic questLogic = visitor.visitorQuest;

            // A visitor without a quest hides the panel instead of showing stale data from a
            // previous visitor.
            if (questLogic == null)
            {
                UnityEngine.Debug.LogErrorFormat("Visitor id{0} {1} has no quest", visitor.id, visitor.name);
                visitorPanel.gameObject.SetActive(false);
                return;
            }
            
            bool visitorHaveSkill = logic.trainers.IsAvailableWithSkill(questLogic.TrainerLevel);
            
            visitorPanel.personName = person.name;
            visitorPanel.portrait = this.parent.characterInteractionProvider.GetPortrait(person.id);

            // The assign button needs four things at once: the trainer feature enabled, the
            // visitor allowing assignment, some trainer available, and one with the quest's
            // TrainerLevel skill. For example, with the feature on, a trainer free but unskilled,
            // no trainer client and an unfinished quest, the assign button is off and
            // btnNotTrainerWithSkill is on.
            visitorPanel.btnAssignTrainerOn = isTrainersFeatureEnabled && 
                                              visitor.canAssignTrainer && 
                                              isAvailableSomeone &&
                                              visitorHaveSkill;
            
            visitorPanel.workingWithTrainerOn = isTrainersFeatureEnabled && 
                                                isTrainerClient;
            
            visitorPanel.btnTrainerNotAvailable = isTrainersFeatureEnabled && 
                                                  !isAvailableSomeone && 
                                                  !isTrainerClient && 
                                                  !questLogic.Completed;
            
            visitorPanel.btnNotTrainerWithSkill = isTrainersFeatureEnabled &&
                                                  isAvailableSomeone &&
                                                  !isTrainerClient &&
                                                  !questLogic.Completed &&
                                                  !visitorHaveSkill;

            // Trainer clients take the trainer panel's background and lose claim and kick. Other
            // visitors can claim only a completed quest and can be kicked only while Idle.
            if (trainerClient != null)
            {
                visitorPanel.bgColor = gui.hud.personPanel.trainer.bgColor;
                visitorPanel.btnClaimOn = false;
                visitorPanel.btnKickOn = false;
                
            }
            else
            {
                visitorPanel.bgColor = UnityEngine.Color.white;
                visitorPanel.btnClaimOn = questLogic.Completed;
                visitorPanel.btnKickOn = visitor.state == PersonState.Idle;
            }
         
            // The panel has three task slots. Slots past ObjectivesCount are marked empty, so a
            // quest with 2 objectives leaves slot 2 empty.
            for (int iObjective = 0; iObjective < 3; iObjective++)
            {
                if (iObjective < questLogic.ObjectivesCount)
                {
                    VisitorQuestObjectiveLogic objectiveLogic = questLogic.Objectives[iObjective];

                    visitorPanel.tasks[iObjective].empty = false;
                    visitorPanel.tasks[iObjective].tier = 0;

                    // Exercise objectives show the exercise icon and its tier. Other objectives
                    // show a state icon chosen by exercise type, with the tier left at 0.
                    if (objectiveLogic.Type == VisitorQuestObjectiveLogic.ObjectiveType.Exercise)
                    {
                        visitorPanel.tasks[iObjective].exerciseSprite = GUICollections.instance.exerciseSpritesList.array[objectiveLogic.Exercise.icon];
                        visitorPanel.tasks[iObjective].tier = objectiveLogic.Exercise.tier;
                    }
                    else
                    {
                        visitorPanel.tasks[iObjective].exerciseSprite = GUICollections.instance.stateSpritesList.array[GUICollections.GetIconIdxForExerciseType(questLogic.Objectives[iObjective].ExerciseType)];
                    }

                    visitorPanel.tasks[iObjective].txtCount = FormatVisitorQuestObjectiveProgress(objectiveLogic);
                    visitorPanel.tasks[iObjective].done = objectiveLogic.Completed;
                }
                else
                {
                    visitorPanel.tasks[iObjective].empty = true;
                }

                // Rewards are estimated for the selected equipment when one is selected and its
                // actor resolves. Otherwise the quest's base Reward is shown.
                IEquipmentActor selectedEquipmentActor = null;
                if (this.parent.equipmentInteractionProvider.selectedEquipmentId != EquipmentData.InvalidId)
                {
                    selectedEquipmentActor = this.parent.equipmentInteractionProvider.GetEquipmentActor(this.parent.equipmentInteractionProvider.selectedEquipmentId);
                }

                if (selectedEquipmentActor != null)
                {
                    visitorPanel.rewards = questLogic.CalculateEstimatedRewards(selectedEquipmentActor.equipmentInfo);
                }
                else
                {
                    visitorPanel.rewards = new QuestEstimatedRewards(questLogic.Reward);
                }
            }
        }
        
        /// <summary>
        /// Only a selection refreshes the panel; a deselection changes nothing here.
        /// </summary>
        private void OnSetSelectionEvent(Person person, bool selected, bool focus)
        {
            if (person is PersonVisitor)
            {
                if (selected)
                {
                    UpdateVisitorInfo(person);
                }
            }
        }
        
        private void OnCharacterTypeChangedEvent(Person person)
        {
            if (person is PersonVisitor)
            {
                UpdateVisitorInfo(person);
            }
        }

        /// <summary>
        /// Reacts only when the finished exercise belongs to the currently selected visitor, and
        /// hands the refresh to the parent's DelayedInvoke with zero delay instead of running it
        /// inside the event.
        /// </summary>
        private void OnEndExercise(IPersonInfo personInfo, int equipmentId, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags)
        {
            PersonVisitor visitor = personInfo as PersonVisitor;
            if (visitor != null && visitor.id == this.parent.characterInteractionProvider.selectedCharacterId)
            {
                this.parent.DelayedInvoke(() => UpdateVisitorInfo(visitor), 0.0f);
            }
        }
        
        private void OnCharacterSelected(IPersonInfo personInfo, bool focus)
        {
            PersonSelectionChanged(personInfo.id, true);
        }

        private void OnCharacterDeselected(IPersonInfo personInfo)
        {
            PersonSelectionChanged(personInfo.id, false);
        }

        /// <summary>
        /// Both equipment handlers ignore which equipment changed. EquipmentSelectionChanged reads
        /// the current selection from the provider itself.
        /// </summary>
        private void OnEquipmentSelected(int equipmentId, IEquipmentInfo equipmentInfo)
        {
            EquipmentSelectionChanged(equipmentId);
        }

        private void OnEquipmentDeselected(int equipmentId)
        {
            EquipmentSelectionChanged(equipmentId);
        }

        /// <summary>
        /// The level check matches the one in UpdateStyleAndCapacity, so idx -1 opens the style
        /// window only while that extra item is added. Every other click forwards the item's idx to
        /// SelectVisitorById.
        /// </summary>
        private void OnItemSelected(VisitorQuestsViewItem item)
        {
            if (item != null)
            {
                var roomName = logic.roomManager.GetRoomNameOfType(RoomType.Club);
                var result = logic.playerProfile.level >= logic.roomManager.roomCapacity.GetFirstExpandLevel(roomName);
                if (result && item.idx == -1)
                {
                    gui.styleWindow.Show();
                }
                else
                {
                    SelectVisitorById?.Invoke(item.idx);
                }
            }   
        }

        /// <summary>
        /// Estimates rewards with the selected equipment only when this item is selected and some
        /// equipment is selected. In every other case it passes null to CalculateEstimatedRewards.
        /// </summary>
        private void UpdateNormalModeItem(VisitorQuestLogic quest, VisitorQuestsViewItem viewItem)
        {
            IEquipmentInfo selectedEquipmentInfo = null;
            if (parent.equipmentInteractionProvider.selectedEquipmentId != EquipmentData.InvalidId && viewItem.selected)
            {
                IEquipmentActor selectedEquipmentActor = this.parent.equipmentInteractionProvider.GetEquipmentActor(this.parent.equipmentInteractionProvider.selectedEquipmentId);
                if (selectedEquipmentActor != null)
                {
                    selectedEquipmentInfo = selectedEquipmentActor.equipmentInfo;
                }
            }
            
            viewItem.SetNormalMode(quest.ObjectivesCount, quest.ObjectivesCompleted, quest.CalculateEstimatedRewards(selectedEquipmentInfo));            
        }

        /// <summary>
        /// Rebuilds the whole list. It detaches the old skip handlers, resizes the items to the
        /// quest count, fills each item in timer or normal mode, then appends the style entry.
        /// </summary>
        private IEnumerator UpdateViewJob()
        {
            // Waiting one frame lets requests made in the same frame share this single rebuild.
            yield return null;

            List<VisitorQuestLogic> questsList = logic.quests;

            // Handlers must be detached before UpdateItemsCount may reuse these items for other
            // quests.
            foreach (var pair in skipQuests)
            {
                pair.Key.skipHandler -= pair.Value.OnTrySkipQuest;
            }
            skipQuests.Clear();

            view.UpdateItemsCount(questsList.Count);

            for (int questIdx = 0; questIdx < questsList.Count; questIdx++)
            {
                VisitorQuestLogic quest = questsList[questIdx];
                VisitorQuestsViewItem viewItem = view.items[questIdx];
                viewItem.isTrainerClient = this.logic.trainers.IsTrainerClient(quest.VisitorId);

                // A quest with a Timer is shown as a countdown with a skip price and skip handler,
                // and its idx is left untouched. Otherwise the quest is shown as a normal item
                // tied to its visitor.
                if (quest.Timer != null)
                {
                    viewItem.SetTimerMode();
                    viewItem.time = quest.RefreshTime;
                    viewItem.skipPrice = quest.PriceToSkip().value;
                    viewItem.skipHandler += quest.OnTrySkipQuest;
                    skipQuests[viewItem] = quest;
                }
                else
                {
                    viewItem.selected = parent.characterInteractionProvider.selectedCharacterId == quest.VisitorId;
                    UpdateNormalModeItem(quest, viewItem);
                    
                    // Set visitor data
                    var character = parent.characterInteractionProvider.GetCharacterActor(quest.VisitorId);
                    // A visitor whose actor is not found gets an empty name, but the item still
                    // carries its id.
                    viewItem.visitorName = character == null ? string.Empty : character.personInfo.name;
                    viewItem.idx = quest.VisitorId;
                }
            }
            
            UpdateStyleAndCapacity();
            
            // Clearing the handle last allows the next ScheduleUpdateView to start a fresh job.
            updateViewJob = null;
        }
        
        /// <summary>
        /// Updates the first normal-mode item whose idx is personId and then stops. Timer-mode
        /// items and the style entry are skipped by the itemType check.
        /// </summary>
        private void PersonSelectionChanged(int personId, bool selected)
        {
            if (view.isVisible)
            {
                foreach (var viewItem in view.items)
                {
                    if (viewItem.itemType == VisitorQuestsViewItemType.NormalMode)
                    {
                        if (viewItem.idx == personId)
                        {
                            viewItem.selected = selected;

                            VisitorQuestLogic questLogic = logic.GetVisitorQuest(personId);
                            if (questLogic != null)
                            {
                                UpdateNormalModeItem(questLogic, viewItem);
                            }

                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes rewards for the selected character's item. It does nothing while the list is
        /// hidden or no character is selected.
        /// </summary>
        private void EquipmentSelectionChanged(int equipmentId)
        {
            if (view.isVisible && parent.characterInteractionProvider.selectedCharacterId != PersonData.InvalidId)
            {
                foreach (var viewItem in view.items)
                {
                    if (viewItem.itemType == VisitorQuestsViewItemType.NormalMode)
                    {
                        if (viewItem.idx == parent.characterInteractionProvider.selectedCharacterId)
                        {
                            VisitorQuestLogic questLogic = logic.GetVisitorQuest(viewItem.idx);
                            if (questLogic != null)
                            {
                                UpdateNormalModeItem(questLogic, viewItem);
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// For example, 3 iterations done of 5 gives "3/5".
        /// </summary>
        private string FormatVisitorQuestObjectiveProgress(VisitorQuestObjectiveLogic quest)
        {
            var format = "{0}/{1}";
            string result;

            result = string.Format(string.Format(format, quest.IterationsDone, quest.IterationsGoal));

            return result;
        }
    }
}
