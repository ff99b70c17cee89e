/*
 * A cutscene that, when it ends, moves the game camera to the transform of its child named Cam3.
 */
using GalraLio.MyGym.Core;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.Logic.Tutorial.CutScenes
{
    public class CarCutScene : CutScene
    {
        protected override string CameraTransitionName => "Cam3";
        protected override bool SetTransformOnEnd => true;
    }
}
