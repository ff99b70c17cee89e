/*
 * Cut scene that uses the transition named "Camera" and sets its transform at the end.
 */
using UnityEngine;

namespace GalraLio.MyGym.Logic.Tutorial.CutScenes
{
	public class IntroCutScene : CutScene
	{
		protected override string CameraTransitionName
		{
			get { return "Camera"; }
		}

		protected override bool SetTransformOnEnd
		{
			get { return true; }
		}
	}
}
