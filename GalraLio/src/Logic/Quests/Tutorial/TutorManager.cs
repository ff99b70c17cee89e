/*
 * Keeps an ordered list of tutorial sequences and runs at most one non-parallel sequence at a
 * time, picking the first one whose IsNeeded is true whenever a game start, room, storage,
 * equipment, person or message event arrives. RunSequence and OnSequenceEnded keep two counters of
 * running sequences that ask to block saving or the HUD, and UpdateGameState switches saving and
 * HUD input from those counts. Finished non-repeating sequences are stored by class name in a
 * persisted TutorialSave and pruned from the list on init and after load. No sequence starts until
 * the save system has reported a load or a skipped load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Analytics;
using Data;
using Data.Person;
using Data.Person.Face;
using Logic.Core;
using Logic.Estate;
using Logic.FacadesBase;
using Logic.Persons;
using Logic.Persons.Body;
using Logic.Persons.Events;
using Logic.Persons.Extensions;
using Logic.PlayerProfile;
using Logic.PlayerProfile.Events;
using Logic.Rooms.Events;
using Logic.Serialization;
using Logic.Serialization.Manager;
using Presentation.Facades;
using UnityEngine;
using View.Rooms;
using View.UI;
using Data.Room;
using Core.EventSystem;
using Logic.Estate.Events;
using Logic.Rooms;
using Logic.Serialization.Savers;
using Presentation.Providers;
using View.Rooms.Providers;
using View.UI.Base;
using View.UI.OverheadUI;

namespace Logic.Quests.Tutorial
{
    public class TutorManager : BaseLogicNested, IPersistent
    {
        private PresentationTutorial presenter;
        public PresentationTutorial Presenter
        {
            get
            {
                return this.presenter;
            }
            // Init runs whenever the list is empty at assignment, so the first assignment builds
            // the sequences and an assignment after Destroy builds them again; the sequences
            // receive this presenter.
            set
            {
                this.presenter = value;
                if (this.sequences.Count == 0) this.Init();
            }
        }
        private readonly List<TutorSequenceBase> sequences = new List<TutorSequenceBase>();

        /// <summary>
        /// Parallel sequences are left out, so one can run alongside another without stopping
        /// StartNeededSequences from launching a further sequence.
        /// </summary>
        public bool isRunning => this.sequences.Any(sequence => sequence.IsRunning && !sequence.IsParallel);
        public bool IsTutorialRunning<T>() where T : TutorSequenceBase
        {
            return this.sequences.Any(sequence => sequence.IsRunning && !sequence.IsParallel && sequence is T);
        }

        /// <summary>
        /// Counters are raised before Start so that a sequence which finishes inside Start, such as
        /// one with no steps, lowers them again in OnSequenceEnded. The force block flag stops the
        /// start without touching any counter.
        /// </summary>
        public void RunSequence(TutorSequenceBase sequence)
        {
            if (this.forceBlockTutorialsStart)
            {
                Debug.Log("Force skip tutor start");
                return;
            }

            if (sequence.NeedBlockGameSave) this.saveBlockersCount++;
            if (sequence.NeedBlockHUD) this.hudBlockersCount++;
            UpdateGameState();
            sequence.Start();
        }

        private void SetIgnoreButtonHandlingMode(bool ignore)
        {
            presenter.gui.windows.SetIgnoreButtonHandlingMode(ignore);
            presenter.gui.hud.skipPanel.SetIgnoreButtonHandlingMode(ignore);
        }

        public TutorManager(IGameCore gameCore) : base(gameCore)
        {
            StaticEvent<LevelUpEvent.Delegate, int>.Event += this.OnLevelUp;
        }

        /// <summary>
        /// Registration order sets priority: StartNeededSequences takes the first needed sequence,
        /// so if both the expand and the equipment purchase tutorials are needed, the expand one
        /// runs first. Finished ones are pruned before each remaining sequence's Init, and every
        /// completion callback is routed to OnSequenceEnded.
        /// </summary>
        public void Init()
        {
            if (!DebugHacks.disableTutorialInit)
            {
                this.sequences.Add(new TutorSequenceVisitorQuest(gameCore, Presenter));
                this.sequences.Add(new TutorSquenceFriends(gameCore, Presenter));
                this.sequences.Add(new TutorSquenceExpand(gameCore, Presenter));
                this.sequences.Add(new TutorBuyEquipQuest(gameCore, Presenter));
                this.sequences.Add(new TutorBuyDecorQuest(gameCore, Presenter));
                this.sequences.Add(new TutorDailyQuests(gameCore, Presenter));
                this.sequences.Add(new TutorSequenceSportClubUnlock(gameCore, Presenter));
                this.sequences.Add(new TutorSequenceSportClubOpen(gameCore, Presenter));
                this.sequences.Add(new TutorSequenceLaneQuests(gameCore, Presenter));
                this.sequences.Add(new TutorSportAgencyQuest(gameCore, presenter));
                this.sequences.Add(new TutorSkipExercise(gameCore, presenter));
                this.sequences.Add(new TutorSkipLegExtension(gameCore, presenter));
                this.sequences.Add(new TutorSequenceJuiceBarOpen(gameCore, presenter));
                this.sequences.Add(new TutorSequenceJuiceBar(gameCore, presenter));
                // savedData may still be the default empty record here; the pruning is repeated
                // after load in OnPostLoad or OnLoadSkipped.
                this.ClearFinishedTutorials();
                this.sequences.ForEach(s =>
                {
                    s.Init();
                    s.OnSequenceFinished = this.OnSequenceEnded;
                });

                global::Core.EventSystem.StaticEvent<CharacterBirthEvent.Delegate, Person, bool, CharacterDestination>.Event += this.OnPersonBirth;
                StaticEvent<StorageUpdatedEvent.Delegate, int, int, float>.Event += this.OnStorageUpdated;
                StaticEvent<RoomActivatedEvent.Delegate, string>.Event += this.OnRoomActivated;
                StaticEvent<RoomSizeUpdatedEvent.Delegate, string, RoomData, IRoomSetupDataInfo>.Event += this.OnRoomSizeUpdated;
                StaticEvent<EquipmentBirthEvent.Delegate, Equipment, bool>.Event += this.OnEquipmentBirth;
                this.gameCore.onGameStarted += this.OnGameStarted;
                Debug.Log("Tutorial Initialized.");
            }
            else
            {
                // With no sequences built, UpdateGameState is never reached in this mode, so
                // saving is switched on directly.
                this.gameCore.ChangeSaveGameBehaviour(SaveGameBehaviour.SaveEnabled);
                Debug.Log("Tutorial Initialization disbled, enabling save.");
            }
        }

        /// <summary>
        /// Removes every handler the constructor and Init added, lets each sequence release its own
        /// hooks, then empties the list, which lets a later Presenter assignment run Init again.
        /// </summary>
        public void Destroy()
        {
            StaticEvent<LevelUpEvent.Delegate, int>.Event -= this.OnLevelUp;
            global::Core.EventSystem.StaticEvent<CharacterBirthEvent.Delegate, Person, bool, CharacterDestination>.Event -= this.OnPersonBirth;
            StaticEvent<StorageUpdatedEvent.Delegate, int, int, float>.Event -= this.OnStorageUpdated;
            StaticEvent<RoomActivatedEvent.Delegate, string>.Event -= this.OnRoomActivated;
            StaticEvent<RoomSizeUpdatedEvent.Delegate, string, RoomData, IRoomSetupDataInfo>.Event -= this.OnRoomSizeUpdated;
            StaticEvent<EquipmentBirthEvent.Delegate, Equipment, bool>.Event -= this.OnEquipmentBirth;
            this.gameCore.onGameStarted -= this.OnGameStarted;
            this.sequences.ForEach(i => i.OnDestroy());
            this.sequences.Clear();
            Debug.Log("TUTOR MANAGER DESTROYED");
        }

        private void OnStorageUpdated(int countTotal, int capacity, float capacityRatio)
        {
            this.StartNeededSequences();
        }

        private void OnRoomActivated(string name)
        {
            this.StartNeededSequences();
        }

        private void OnRoomSizeUpdated(string roomName, RoomData roomData, IRoomSetupDataInfo roomSetupData)
        {
            this.StartNeededSequences();
        }

        private void OnEquipmentBirth(Equipment equipment, bool b)
        {
            // When the flag is true no sequence check is made.
            if (b) return;
            this.StartNeededSequences();
        }

        private void OnSequenceEnded(TutorSequenceBase sequence)
        {
            // Non-repeating sequences are recorded by class name and dropped, so renaming a
            // sequence class loses its finished state; repeating ones stay in the list to be
            // picked again when IsNeeded turns true.
            if (!sequence.IsRepeat)
            {
                this.savedData.finishedTutorials.Add(sequence.GetType().Name);
                this.sequences.Remove(sequence);
            }
            // These decrements mirror the increments in RunSequence; the save is scheduled after
            // UpdateGameState so saving can already be re-enabled when the last blocker ends.
            if (sequence.NeedBlockGameSave) this.saveBlockersCount--;
            if (sequence.NeedBlockHUD) this.hudBlockersCount--;
            this.UpdateGameState();
            this.gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            this.StartNeededSequences();
        }

        /// <summary>
        /// Number of running sequences that block saving and the HUD; zero means unblocked.
        /// </summary>
        int saveBlockersCount = 0;
        int hudBlockersCount = 0;

        /// <summary>
        /// Applies both counters to the game; with a parallel and a non-parallel sequence both
        /// blocking saves the count is 2, and after one ends it is 1, so saving stays off until the
        /// second ends.
        /// </summary>
        private void UpdateGameState()
        {
            if (this.saveBlockersCount == 0)
            {
                this.gameCore.ChangeSaveGameBehaviour(SaveGameBehaviour.SaveEnabled);
                Debug.LogFormat("TutorManager: saving turned on, current save blockers count: {0}", saveBlockersCount);
            }
            else
            {
                this.gameCore.ChangeSaveGameBehaviour(SaveGameBehaviour.SaveDisabled);
                Debug.LogFormat("TutorManager: saving turned off, current save blockers count: {0}", saveBlockersCount);
            }

            if (this.hudBlockersCount == 0)
            {
                this.SetIgnoreButtonHandlingMode(false);
                Presenter.EnableHud();
                Debug.LogFormat("TutorManager: hud turned on, current hud blockers count: {0}", hudBlockersCount);
            }
            else
            {
                this.SetIgnoreButtonHandlingMode(true);
                Presenter.DisableHud();
                Debug.LogFormat("TutorManager: hud turned off, current hud blockers count: {0}", hudBlockersCount);
            }

            //disabling character messages
            foreach (View.UI.UIObjLocalizedCustomMessage i in UnityEngine.Object.FindObjectsOfType<View.UI.UIObjLocalizedCustomMessage>())
            {
                // FindObjectsOfType only sees objects active at this moment, so message views
                // created later keep their own flag until the next state update.
                i.canShowMessage = hudBlockersCount == 0;
            }
        }

        public void OnMessageHide()
        {
            // The ToList copy is needed because a handler may finish its sequence, and
            // OnSequenceEnded then removes it from the list being enumerated.
            this.sequences.Where(i => i.IsRunning).ToList().ForEach(s => s.OnMessageHide());
            this.StartNeededSequences();
        }

        public void OnLevelUpWindowHide()
        {
            this.sequences.Where(i => i.IsRunning).ToList().ForEach(s => s.OnLevelUpWindowHide());
            this.StartNeededSequences();
        }

        private void OnPersonBirth(Person person, bool restored, CharacterDestination destenation)
        {
            // Sequences with ForceHandleBirthEvent receive births even when they are not running;
            // the copy guards against removal during iteration.
            this.sequences
                .Where(i => i.IsRunning || i.ForceHandleBirthEvent)
                .ToList()
                .ForEach(s => s.OnPersonBirth(person, restored, destenation));

            this.StartNeededSequences();
        }

        public void OnLevelUp(int level)
        {
        }

        private void OnGameStarted(bool b)
        {
            this.StartNeededSequences();
        }

        /// <summary>
        /// Nothing starts before the save is loaded or skipped, nor while a non-parallel sequence
        /// runs. The candidate is the first in list order that reports IsNeeded and is not already
        /// running; if none qualifies, nothing happens.
        /// </summary>
        void StartNeededSequences()
        {
            if (!saveLoaded)
            {
                Debug.Log("Tutorial sequences loop skipped - game not loaded");
                return;
            }

            if (this.isRunning) return;

            var next = this.sequences.FirstOrDefault(s => s.IsNeeded && !s.IsRunning);
            if (next != null)
            {
                this.RunSequence(next);
            }
        }

        /// <summary>
        /// Collects matches first and removes them afterwards so the list is not changed while it
        /// is being enumerated.
        /// </summary>
        void ClearFinishedTutorials()
        {
            var queue = this.sequences
                .Where(sequence => savedData.finishedTutorials.Contains(sequence.GetType().Name)).ToList();

            foreach (var tutorSequenceBase in queue)
            {
                UnityEngine.Debug.LogFormat("Tutorial - Remove finished ({0}) sequense from queue.", tutorSequenceBase.GetType().Name);
                sequences.Remove(tutorSequenceBase);
            }

            this.RemoveUnnecessaryTutorials();
        }

        void RemoveUnnecessaryTutorials()
        {
            // The juice bar tutorial is dropped once any juicer person exists or the juice bar has
            // any order; one juicer and zero orders is enough.
            int inFirstJB = gameCore.personManager.GetCharactersCount(typeof(PersonJuicer));
            int orderCount = gameCore.juiceBar.orders.Count;
            if (inFirstJB > 0 || orderCount > 0)
                sequences.RemoveAll(a => a is TutorSequenceJuiceBar);
        }

        /// <summary>
        /// True when no sequence of type T remains, which covers finished, pruned and
        /// never-registered sequences; a repeating sequence stays in the list and so never reports
        /// finished.
        /// </summary>
        public bool IsTutorialFinished<T>()
        {
            return !this.sequences.Any(t => t is T);
        }

        private class TutorialSave
        {
            /// <summary>
            /// Class names of completed non-repeating sequences, compared against GetType().Name.
            /// </summary>
            public List<string> finishedTutorials = new List<string>();
            public bool wasReturnFromLinaNoticed = false;
        }

        private TutorialSave savedData = new TutorialSave();

        /// <summary>
        /// Key and type under which the persistence system stores the record.
        /// </summary>
        public string propertyName => nameof(TutorialSave);

        public Type propertyType => typeof(TutorialSave);


        void IPersistent.InitDefaultData()
        {
            return;
        }

        public bool Deserialize(object obj)
        {
            this.savedData = obj as TutorialSave;
            return true;
        }

        public object Serialize()
        {
            return this.savedData;
        }

        /// <summary>
        /// Set by OnLoaded or OnLoadSkipped; StartNeededSequences does nothing until then.
        /// </summary>
        bool saveLoaded = false;

        public void OnPreLoad()
        {
            return;
        }

        public void OnLoaded(bool success)
        {
            Debug.Log("Tutorial save loaded? " + success);
            // The flag is set even when success is false, so tutorials still start after a failed
            // load.
            this.saveLoaded = true;
        }

        public void OnPostLoad(TimeSpan timePassedSinceSave)
        {
            // Repeats the pruning now that savedData holds the loaded record.
            this.ClearFinishedTutorials();
        }

        public void OnLoadSkipped()
        {
            Debug.Log("Tutorial save not loaded - loading skipped");
            this.saveLoaded = true;
            this.ClearFinishedTutorials();
        }

        /// <summary>
        /// When true, RunSequence refuses every start; sequences already running are not stopped.
        /// </summary>
        public bool forceBlockTutorialsStart = false;
    }
}
