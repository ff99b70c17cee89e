/*
 * Runs one of a fixed set of older tutorial sequences, picked by SequenceId, and finishes when it
 * reports completion. The sequence is injected, initialised, given the completion callback and
 * started in that order; on completion it is destroyed before the step finishes.
 */
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using strange.extensions.injector.api;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.Tutorial.Sequences;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class PerformLegacySequenceStep : TutorialStep
    {
        [Inject]
        public IInjectionBinder Binder { get; set; }

        public string SequenceId;

        /// <summary>
        /// Built per step instance, so re-entering reuses the same sequence object.
        /// </summary>
        private List<TutorSequenceBase> sequences = new List<TutorSequenceBase>()
        {
            new TutorSequenceJuiceBar(),
            new TutorSequenceLaneQuests(),
            new TutorSequenceNewTrainer(), 
        };
        
        public override void OnEnter()
        {
            base.OnEnter();
            
            // First throws if no sequence's ID matches.
            TutorSequenceBase sequence = sequences.First(seq => seq.ID == SequenceId);
            
            Binder.injector.Inject(sequence, false);
            
            sequence.Init();
            sequence.OnSequenceFinished = OnSequenceFinished;
            sequence.Start();
        }

        private void OnSequenceFinished(TutorSequenceBase tutorSequenceBase)
        {
            tutorSequenceBase.OnDestroy();
            
            Finish();
        }
    }
}
