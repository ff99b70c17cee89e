/*
 * Tutorial sequence for the wheel unlock. It is needed once the player reaches the unlock level,
 * and Init succeeds only if a scene object named WheelOfFortuneBase exists.
 */
using GalraLio.MyGym.Logic.Facades;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    public class WheelOfFortuneTutorialSequence : TutorialSequence
    {
        [Inject] public LogicWheelOfFortune LogicWheelOfFortune { get; set; }
        
        public override string Id => "TutorSequenceWheelOfFortuneUnlock";
        public override bool IsNeeded => LogicWheelOfFortune.IsAvailable;

        public override bool Init()
        {
            return GameObject.Find("WheelOfFortuneBase") != null;
        }
    }
}
