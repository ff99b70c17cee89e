/*
 * Tutorial step that grants one free spin, makes the scene's wheel view refresh its overhead UI,
 * and finishes inside the same OnEnter call.
 */
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.View.WheelOfFortune;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class GiveFreeSpinStep : TutorialStep
    {
        [Inject]
        public LogicWheelOfFortune WheelOfFortune { get; set; }
        
        public override void OnEnter()
        {
            base.OnEnter();
            WheelOfFortune.GiveFreeSpin();
            Object.FindObjectOfType<WheelOfFortuneView3d>().UpdateOverheadUI();
            Finish();
        }
    }
}
