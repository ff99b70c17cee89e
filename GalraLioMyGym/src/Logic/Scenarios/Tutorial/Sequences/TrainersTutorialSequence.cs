using GalraLio.MyGym.Logic.Trainers.Facade;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial.Sequences
{
    /// <summary>
    /// Runs once the trainers feature is usable.
    /// </summary>
    public class TrainersTutorialSequence : TutorialSequence
    {
        [Inject] public LogicTrainers LogicTrainers { get; set; }
        public override bool IsNeeded => LogicTrainers.CanUseMyFeature.Type == CanUseFeatureResult.ResultType.CanUse;
        public override string Id => "TutorSequenceTrainersUnlock";
    }
}
