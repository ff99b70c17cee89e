/*
 * Wheel of fortune tutorial sequence, needed whenever the wheel is available. Init succeeds only
 * if a scene object named WheelOfFortuneBase exists, and GameObject.Find searches only active
 * objects.
 */
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Serialization;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    public class WheelOfFortuneTutorialSequence : TutorialSequence
    {
        [Inject]
        public LogicWheelOfFortune LogicWheelOfFortune { get; set; }

        public override string Id => "TutorSequenceWheelOfFortuneUnlock";

        public override bool IsNeeded => LogicWheelOfFortune.IsAvailable;

        public override bool Init()
        {
            return GameObject.Find("WheelOfFortuneBase") != null;
        }
    }
}
