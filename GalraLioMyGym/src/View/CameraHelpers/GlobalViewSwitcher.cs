/*
 * Switches global view from the camera's zoom distance by subscribing to the zoom event of the
 * CameraController on the same object. When the distance crosses distanceToEnableGlobalView, it
 * updates the shared GlobalViewData flag and dispatches SwitchGlobalViewSignal. It acts only while
 * the game is in main mode.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;
using JetBrains.Annotations;
using UnityEngine;
using strange.extensions.mediation.impl;

namespace GalraLio.MyGym.View.CameraHelpers
{
    public class GlobalViewSwitcher : strange.extensions.mediation.impl.View
    {
        [Inject] public SwitchGlobalViewSignal SwitchGlobalViewSignal { get; set; }
        [Inject] public GlobalViewData GlobalViewData { get; set; }
        [Inject] public Game Game { get; set; }

        [SerializeField] [EditorAssigned] protected float distanceToEnableGlobalView;

        private CameraController cameraController;

        protected override void Start()
        {
            base.Start();
            cameraController = GetComponent<CameraController>();
            cameraController.onCameraZoomEvent += OnOnCameraZoomEvent;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (cameraController == null)
                return;
            cameraController.onCameraZoomEvent -= OnOnCameraZoomEvent;
        }

        /// <summary>
        /// The flag makes the signal fire once per crossing rather than every frame, and a distance
        /// exactly at the threshold enables global view. Outside main mode the flag keeps its last
        /// value.
        /// </summary>
        private void OnOnCameraZoomEvent(float distToFloor)
        {
            if (!Game.IsInMainMode) return;
            if(distToFloor >= distanceToEnableGlobalView) 
            {
                if(!GlobalViewData.IsGlobalViewEnabled) 
                {
                    GlobalViewData.IsGlobalViewEnabled = true;
                    SwitchGlobalViewSignal.Dispatch(true);
                }
            }

            if(distToFloor < distanceToEnableGlobalView) 
            {
                if(GlobalViewData.IsGlobalViewEnabled) 
                {
                    GlobalViewData.IsGlobalViewEnabled = false;
                    SwitchGlobalViewSignal.Dispatch(false);
                }
            }
        }
    }
}
