/*
 * Plays an animator-driven cut scene that can temporarily take over the view. Play saves the game
 * camera's culling mask, and when switching it blanks that mask, disables the UI camera and finds
 * the transition child; SwitchToGameCamera restores both and can move the game camera onto that
 * child. PauseScene freezes the animator and SceneEnd disables it and finishes the scenario, and
 * both notify CutSceneStopped subscribers.
 */
using System;
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Scenarios;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.UI;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Tutorial.CutScenes {
    public class CutScene : Scenario {
        public const string NewTrainer = "NewTrainer";

        [SerializeField] [EditorAssigned] public string id;
        [SerializeField] [EditorAssigned] protected bool SwitchCameraOnStart = true;

        private Animator animator;
        private Transform cameraTransitionTransform;
        private int savedCameraCullingMask;

        public event Action CutSceneStopped {
            add => cutSceneStopped += value;
            remove => cutSceneStopped -= value;
        }

        protected virtual string CameraTransitionName => "Camera";
        protected virtual bool SetTransformOnEnd => false;
        public override string Id => id;

        private bool guiCameraOn {
            set => GUIRoot.instance.UICamera.enabled = value;
        }

        /// <summary>
        /// Starts with an empty handler so PauseScene and SceneEnd can invoke it without a null
        /// check.
        /// </summary>
        private event Action cutSceneStopped = () => { };

        [UsedImplicitly]
        protected override void Awake() {
            base.Awake();
            animator = GetComponent<Animator>();
        }

        public void Play() {
            // Scenes that keep the game camera skip the camera switch but still play.
            // Saved before zeroing so SwitchToGameCamera can restore exactly what was rendered.
            savedCameraCullingMask =
                CameraController.instance.CameraCullingMask;
            if (SwitchCameraOnStart) {
                CameraController.instance.CameraCullingMask = 0;
                // Find returns null when no child has this name, in which case SwitchToGameCamera
                // leaves the camera transform alone.
                cameraTransitionTransform = transform.Find(CameraTransitionName);
                guiCameraOn = false;
            }

            gameObject.SetActive(true);
            animator.enabled = true;
            // Rebind resets the animator to its default state so replaying starts from the
            // beginning.
            animator.Rebind();
        }

        [UsedImplicitly]
        public void SwitchToGameCamera() {
            CameraController.instance.CameraCullingMask = savedCameraCullingMask;
            // Moves the game camera only when the transition child was found and the subclass opts
            // in.
            if (cameraTransitionTransform != null && SetTransformOnEnd) {
                CameraController.instance.SetCameraTransform(
                    cameraTransitionTransform,
                    true);
            }

            guiCameraOn = true;
        }

        [UsedImplicitly]
        public void PauseScene() {
            animator.speed = 0;
            cutSceneStopped();
        }

        /// <summary>
        /// Resumes at normal speed without notifying subscribers.
        /// </summary>
        public void ContinueScene() => animator.speed = 1;

        [UsedImplicitly]
        public void SceneEnd() {
            animator.enabled = false;
            cutSceneStopped();
            Finish();
        }
    }
}
