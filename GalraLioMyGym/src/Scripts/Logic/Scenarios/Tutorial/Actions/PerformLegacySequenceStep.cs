using System.Collections.Generic;
using System.Linq;
using strange.extensions.injector.api;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.Tutorial.Sequences;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    /// <summary>
    /// [PlayMaker actions]
    /// This step is used to run legacy tutorial sequences from tutorial scenario controlled by Playmaker.
    ///
    /// During the Playmaker-controlled scenario we refer to those sequences by ID.
    /// Available IDs are hardcoded in the <see cref="sequences"/>.
    /// </summary>
    public class PerformLegacySequenceStep : TutorialStep
    {
        public string SequenceId;
        /// <summary>
        /// Every step instance builds its own sequence objects. SequenceId must match the ID of one
        /// of them.
        /// </summary>
        private List<TutorSequenceBase> sequences = new List<TutorSequenceBase>()
        {
            new TutorSequenceJuiceBar(),
            new TutorSequenceLaneQuests(),
            new TutorSequenceNewTrainer(),
        };

        [Inject]
        public IInjectionBinder Binder { get; set; }
        
        public override void OnEnter()
        {
            base.OnEnter();

            // First throws InvalidOperationException when no sequence has this SequenceId.
            var sequence = sequences.First(seq => seq.ID == SequenceId);

            // Injection comes before Init so Init can use the bindings. The finish callback is set
            // before Start, so a sequence that ends during Start still completes the step.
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
