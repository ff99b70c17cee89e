/*
 * Tracks which tutorial sequences still need to run, starts them one at a time through the
 * scenario runner, and records finished ones in a persisted save model. When the game starts, the
 * provider's sequences are filtered by saved progress and game mode, injected, and kept only if
 * Init succeeds. Starting a sequence may hide the HUD and disable saving. Completing it undoes
 * those changes, stores its id, saves, and queues the next needed sequence. A forced-start signal
 * can also start a sequence by id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Strange.Signals.Tutorial;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Scenarios;
using GalraLio.MyGym.Logic.Scenarios.Tutorial;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Presentation.Facades;
using Tutor;
using UnityEngine;
using Advertisement = GalraLio.MyGym.Core.Advertisement;

namespace GalraLio.MyGym.Logic.Tutorial
{
    public class LogicTutorial : LogicComponent<PresentationTutorial, LogicTutorial>, IPersistent<TutorialSaveModel>
    {
        private int saveBlockersCount;
        private int hudBlockersCount;
        private bool saveLoaded;
        private bool initialStartComplete;
        private bool isInitialStart;
        
        private List<TutorSequenceBase> sequences = new List<TutorSequenceBase>(32);
        private TutorialSaveModel savedData = new TutorialSaveModel();
        private TutorialSequence currentTutorial;
        private List<TutorialSequence> tutSequences = new List<TutorialSequence>();

        [Inject]
        public GameStarted GameStarted { get; set; }

        [Inject]
        public ChangeSaveBehaviour ChangeSaveBehaviour { get; set; }

        [Inject]
        public Game Game { get; set; }

        [Inject]
        public ITutorialsProvider TutorialsProvider { get; set; }

        [Inject]
        public IScenarioRunner ScenarioRunner { get; set; }
        
        [Inject]
        public ForceTutorialStart ForceTutorialStart { get; set; }
        
        [Inject] public Advertisement.TutorialStateProvider TutorialStateProvider { get; set; }

        public PresentationTutorial Presenter => _presenter;

        public bool ForceBlockTutorialsStart { get; set; }

        public Priority LoadPriority => Priority.Tutorial;
        
        public bool IsAnyTutorialRunning => currentTutorial != null;

        /// <summary>
        /// Registers this instance with the advertisement tutorial state provider once injection
        /// has finished.
        /// </summary>
        [PostConstruct]
        public void PostConstruct()
        {
            TutorialStateProvider.LogicTutorial = this;
        }

        /// <summary>
        /// Only the base sequence list is destroyed here, not the scenario sequences in
        /// tutSequences.
        /// </summary>
        protected override void CleanUp()
        {
            sequences.ForEach(i => i.OnDestroy());
            sequences.Clear();
        }

        public bool IsTutorialRunning<T>()
        {
            return currentTutorial is T;
        }

        /// <summary>
        /// True when no remaining sequence is of type T. That covers completed ones, which are
        /// removed, and types that were never kept at game start because of mode, saved progress or
        /// a failed Init.
        /// </summary>
        public bool IsTutorialFinished<T>()
        {
            return tutSequences.All(s =>
                !(s is T));
        }

        /// <summary>
        /// Picks the needed sequence with the highest Priority. For example, needed sequences with
        /// priorities 3 and 5 start the 5. The sort is stable, so on a tie the earlier one in the
        /// list wins.
        /// </summary>
        public void StartNeededSequences()
        {
            var seq = tutSequences.Where(s => s.IsNeeded)
                .OrderByDescending(sequence => sequence.Priority).FirstOrDefault();
            if (seq != null)
            {
                StartTutorial(seq.Id);
            }
        }

        public override void OnGameStarted(bool isInitialSave)
        {
            base.OnGameStarted(isInitialSave);
            isInitialStart = isInitialSave;
            // Relies on savedData already holding the loaded progress, because finished ids are
            // filtered out here.
            tutSequences = TutorialsProvider.GetSequences()
                .Where(sequence => !savedData.FinishedTutorials.Contains(sequence.Id))
                .Where(sequence => sequence.IsAvailableOn(Game.Mode))
                .ToList();

            foreach (var tutSequence in tutSequences)
            {
                Binder.injector.Inject(tutSequence, false);
            }

            // Init runs after injection, so sequences can use injected members during Init. A
            // false result drops that sequence for the session.
            tutSequences = tutSequences
                .Where(sequence => sequence.Init())
                .ToList();

            ForceTutorialStart.AddListener(StartTutorial);

            ClearFinishedTutorials();
        }

        /// <summary>
        /// Throws if the id is not among the remaining sequences, including an id that has already
        /// been completed. HUD and save blocking are applied before the scenario runs.
        /// </summary>
        private void StartTutorial(string id)
        {
            var tut = tutSequences.FirstOrDefault(sequence => sequence.Id == id);
            if (tut == null)
            {
                throw new Exception($"Can not fnd tutorial '{id}'");
            }
            if (tut.BlockHud)
            {
                Presenter.SetHudState(false);
            }
            if (tut.NeedBlockGameSave)
            {
                ChangeSaveBehaviour.Dispatch(SaveBehaviour.SaveDisabled, SaveBlockingContext.Tutorial);
            }
            ScenarioRunner.Run(tut);
            currentTutorial = tut;
        }

        /// <summary>
        /// Requires a running tutorial, because currentTutorial is dereferenced without a check.
        /// </summary>
        public void CompleteCurrentTutorial()
        {
            ScenarioRunner.Stop(currentTutorial.Id);

            // Saving is re-enabled only in main mode. In any other mode it stays disabled after a
            // save-blocking tutorial.
            if (currentTutorial.NeedBlockGameSave && Game.IsInMainMode)
            {
                ChangeSaveBehaviour.Dispatch(SaveBehaviour.SaveEnabled, SaveBlockingContext.Tutorial);
            }
        
            if (currentTutorial.BlockHud)
            {
                Presenter.SetHudState(true);
            }

            // The id is recorded before the immediate save, so the completion is persisted and the
            // sequence is skipped on later starts.
            savedData.FinishedTutorials.Add(currentTutorial.Id);
            tutSequences.Remove(currentTutorial);
            currentTutorial = null;

            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            // Defers picking the next sequence through the coroutiner rather than starting it
            // inside this call.
            Coroutiner.DelayedInvoke(StartNeededSequences, 0f);
        }

        private void ClearFinishedTutorials()
        {
            sequences = sequences.Where(sequence =>
                !savedData.FinishedTutorials.Contains(sequence.ID)).ToList();
        }

        void IPersistent.InitDefaultData()
        {
        }

        bool IPersistent<TutorialSaveModel>.Deserialize(TutorialSaveModel obj)
        {
            // Replaces the model outright. Serialize returns this same instance, so later
            // additions to FinishedTutorials appear in the next save.
            savedData = obj;
            return true;
        }

        TutorialSaveModel IPersistent<TutorialSaveModel>.Serialize()
        {
            return savedData;
        }

        void IPersistent.OnPreLoad()
        {
        }

        void IPersistent.OnLoaded(bool success)
        {
            saveLoaded = true;
        }

        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            ClearFinishedTutorials();
        }

        void IPersistent.OnLoadSkipped()
        {
            saveLoaded = true;
            ClearFinishedTutorials();
        }
    }
}
