using HutongGames.PlayMaker;
using GalraLio.MyGym.View.CameraHelpers;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.Cameras
{
	/// <summary>
	/// Переместить камеру к точке.
	/// </summary>
	public class QuicMoveCameraStep : TutorialStep
	{
		/// <summary>
		/// Координата X.
		/// </summary>
		public FsmFloat X;

		/// <summary>
		/// Координата Z.
		/// </summary>
		public FsmFloat Z;

		/// <summary>
		/// Moves the camera at once, with no animation. The camera keeps its current height and
		/// only x and z change.
		/// </summary>
		public override void OnEnter()
		{
			base.OnEnter();
			GameObject gameObject = CameraController.instance.gameObject;
			gameObject.transform.position = new Vector3(this.X.Value, gameObject.transform.position.y, this.Z.Value);
			base.Finish();
		}
	}
}
