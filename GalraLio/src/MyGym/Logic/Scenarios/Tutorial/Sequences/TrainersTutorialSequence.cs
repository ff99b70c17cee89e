/*
 * Tutorial sequence for unlocking trainers. It becomes needed once the trainers feature reports it
 * can be used, and it keeps the base Init, which always succeeds.
 */
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Trainers.Facade;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial.Sequences
{
    public class TrainersTutorialSequence : TutorialSequence
    {
        [Inject]
        public LogicTrainers LogicTrainers { get; set; }

        public override bool IsNeeded =>
            LogicTrainers.CanUseMyFeature.Type == CanUseFeatureResult.ResultType.CanUse;

        public override string Id => "TutorSequenceTrainersUnlock";
    }
}
