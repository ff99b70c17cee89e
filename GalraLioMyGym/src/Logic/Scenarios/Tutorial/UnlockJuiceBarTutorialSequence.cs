/*
 * Tutorial shown when the juice bar is available to unlock. Init refuses once the feature is
 * already usable.
 */
using GalraLio.MyGym.Logic.JuiceBar.Facade;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    public class UnlockJuiceBarTutorialSequence : TutorialSequence
    {
        [Inject] public LogicJuiceBar LogicJuiceBar { get; set; }


        public override string Id => "TutorSequenceJuiceBarOpen";
        public override bool IsNeeded => LogicJuiceBar.CanUseMyFeature.Type == CanUseFeatureResult.ResultType.AvailableForUnlock;

        public override bool Init()
        {
            return LogicJuiceBar.CanUseMyFeature.Type != CanUseFeatureResult.ResultType.CanUse;
        }
    }
}
