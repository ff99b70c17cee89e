/*
 * Juice bar tutorial sequence. It is needed while the feature is available for unlock, and Init
 * refuses to start when the feature is already usable, so a player who already has it gets no
 * tutorial.
 */
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Presentation.Mediators.Tutorial;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    public class UnlockJuiceBarTutorialSequence : TutorialSequence
    {
        [Inject]
        public LogicJuiceBar LogicJuiceBar { get; set; }

        public override string Id => "TutorSequenceJuiceBarOpen";

        public override bool IsNeeded =>
            LogicJuiceBar.CanUseMyFeature.Type == CanUseFeatureResult.ResultType.AvailableForUnlock;

        public override bool Init()
        {
            return LogicJuiceBar.CanUseMyFeature.Type !=
                   CanUseFeatureResult.ResultType.CanUse;
        }
    }
}
