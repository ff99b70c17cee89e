/*
 * Declares a tutorial whose need is not computed here but read from a flag on the shared tutorial
 * state, so other code controls it by setting that flag.
 */
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Quests;
using GalraLio.MyGym.Logic.Tutorial;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    public class LinaGymTutorialSequence : TutorialSequence
    {
        [Inject]
        public TutorialSharedState TutorialSharedState { get; set; }

        public override bool IsNeeded
        {
            get
            {
                return TutorialSharedState.LinaGymTutorialNeeded;
            }
        }
       
        public override string Id => "LinaGymTutorialSequence";
    }
}
