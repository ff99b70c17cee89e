/*
 * Tutorial sequence whose need depends only on a flag in the injected TutorialSharedState, not on
 * player level or rooms. Whatever code sets LinaGymTutorialNeeded controls when it runs.
 */
namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    using GalraLio.MyGym.Logic.Tutorial;

    public class LinaGymTutorialSequence : TutorialSequence
    {
        [Inject]
        public TutorialSharedState TutorialSharedState { get; set; }

        #region Overrides of TutorialSequence

        public override bool IsNeeded
        {
            get
            {
                return TutorialSharedState.LinaGymTutorialNeeded;
            }
        }

        public override string Id { get { return "LinaGymTutorialSequence"; } }

        #endregion
    }
}
