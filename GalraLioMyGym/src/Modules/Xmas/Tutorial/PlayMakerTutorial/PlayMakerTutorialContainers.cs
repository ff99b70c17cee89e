/*
 * Wraps a tutor sequence type so the tutorial system can run it as a TutorialSequence. The wrapper
 * creates one TTutorSequence instance and reports that instance's Id and IsNeeded as its own. It
 * injects dependencies into the instance in Init and again in Start, then initializes and starts
 * it. When the sequence reports that it has finished, the wrapper destroys it, completes the
 * current tutorial and re-enables equipment editing. The sealed classes at the end bind the
 * wrapper to specific Xmas sequences.
 */
using strange.extensions.injector.api;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Scenarios.Tutorial;
using GalraLio.MyGym.Logic.Tutorial;

namespace GalraLio.MyGym.Modules.Xmas.Tutorial.PlayMakerTutorial
{
    public abstract class BaseXmasPlayMakerTutorial<TTutorSequence> : TutorialSequence where TTutorSequence : TutorSequenceBase
    {
        private TutorSequenceBase _tutorSequence;
        /// <summary>
        /// The instance is created on first read through the parameterless constructor, so
        /// TTutorSequence needs one; every later read returns that same object.
        /// </summary>
        protected TutorSequenceBase TutorSequence =>
            _tutorSequence ?? (_tutorSequence = (TutorSequenceBase)System.Activator.CreateInstance(typeof(TTutorSequence)));
        
        [Inject]
        public IInjectionBinder Binder { private get; set; }

        public override string Id => TutorSequence.ID;
        public override bool IsNeeded => TutorSequence.IsNeeded;

        [Inject]
        public LogicTutorial LogicTutorial { protected get; set; }

        [Inject]
        public IEquipmentManager EquipmentManager { private get; set; }

        public override bool Init()
        {
            if (!base.Init())
            {
                return false;
            }
            
            // A failed base Init returns before this line, so the sequence is left uninjected in
            // that case.
            Binder.injector.Inject(TutorSequence, false);
            return true;
        }

        protected override void Start()
        {
            base.Start();

            Binder.injector.Inject(TutorSequence, false);
            
            TutorSequence.Init();
            // The callback is attached after Init and before Start, so a sequence that finishes
            // inside Start still reaches OnSequenceFinished.
            TutorSequence.OnSequenceFinished = OnSequenceFinished;
            TutorSequence.Start();
        }

        /// <summary>
        /// The finished sequence is torn down first, then the tutorial is marked complete and
        /// equipment editing is re-enabled.
        /// </summary>
        private void OnSequenceFinished(TutorSequenceBase tutorSequenceBase)
        {
            tutorSequenceBase.OnDestroy();
            LogicTutorial.CompleteCurrentTutorial();
            EquipmentManager.canEditEquip = true;
        }
    }

    public sealed class PlayMakerTutorSequenceXmasFriendsLinaGifts : BaseXmasPlayMakerTutorial<TutorSequenceXmasFriendsLinaGifts> { }
    public sealed class PlayMakerTutorSequenceXmasTree : BaseXmasPlayMakerTutorial<TutorSequenceXmasTree> { }
    public sealed class PlayMakerTutorSequenceXmasOpenGifts : BaseXmasPlayMakerTutorial<TutorSequenceXmasOpenGifts> { }
    public sealed class PlayMakerTutorSequenceXmasFriendsGifts : BaseXmasPlayMakerTutorial<TutorSequenceXmasFriendsGifts> { }
    public sealed class PlayMakerTutorSequenceXmasQuestRewards : BaseXmasPlayMakerTutorial<TutorSequenceXmasQuestRewards> { }
    public sealed class PlayMakerTutorSequenceXmasDailyRewards : BaseXmasPlayMakerTutorial<TutorSequenceXmasDailyRewards> { }
}
