using GalraLio.MyGym.View.CameraHelpers;
using HutongGames.PlayMaker;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.Cameras
{
    /// <summary>
    /// Переместить камеру к указанным координатам.
    /// </summary>
    public class MoveCameraToPointStep : TutorialStep
    {
        /// <summary>
        /// Координата камеры по X.
        /// </summary>
        public FsmFloat X;

        /// <summary>
        /// Координата камеры по Z.
        /// </summary>
        public FsmFloat Z;

        /// <summary>
        /// Зум камеры.
        /// </summary>
        public FsmFloat Zoom;

        /// <summary>
        /// Повернуть ли камеру.
        /// </summary>
        public FsmFloat Rotation;

        /// <summary>
        /// "Перемещение завершено".
        /// </summary>
        public FsmEvent FinishEvent;

        /// <summary>
        /// Moves the camera to the ground point (X, 0, Z) and sends FinishEvent when the move
        /// completes. For example, X = 5 and Z = -3 target (5, 0, -3).
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            var cameraMovement = new CameraMovement
            {
                Position = new Vector3(this.X.Value, 0, this.Z.Value),
                OnComplete = (result) => base.Fsm.Event(this.FinishEvent)
            };
            // Zoom and Rotation are applied only when they are set in the FSM.
            if (!this.Zoom.IsNone)
            {
                cameraMovement.Zoom = this.Zoom.Value;
            }
            if (!this.Rotation.IsNone)
            {
                cameraMovement.Rotation = this.Rotation.Value;
            }
            // This uses false as the second argument and keeps old callbacks, unlike
            // MoveCameraToTransformStep.
            CameraController.instance.Animate(cameraMovement, false);
        }
    }
}
