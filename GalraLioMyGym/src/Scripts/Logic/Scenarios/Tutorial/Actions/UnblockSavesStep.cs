/*
 * Tutorial step whose entry runs the shared base setup and then finishes at once.
 */
using GalraLio.MyGym.Logic.Core;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class UnblockSavesStep : TutorialStep
    {
        [Inject]
        public Game Game { get; set; }
        public override void OnEnter()
        {
            base.OnEnter();
            Finish();
        }
    }
}
