using System;
using JetBrains.Annotations;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Advertisements;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Scenarios;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.UI;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.Logic.Tutorial.CutScenes
{
    /// <summary>
    /// Animator-driven cutscene; SwitchToGameCamera, PauseScene and SceneEnd are meant to be called
    /// by animation events.
    /// </summary>
    public class CutScene : Scenario
    {
        public const string NewTrainer = "NewTrainer";
        
        [EditorAssigned][SerializeField] public string id;

        public override string Id => id;

        [EditorAssigned][SerializeField] protected bool SwitchCameraOnStart = true;

        protected virtual string CameraTransitionName => "Camera";
        protected virtual bool SetTransformOnEnd => false;

        private Animator animator;
        private Transform cameraTransitionTransform;
        public event Action CutSceneStopped = () => {};

        private int savedCameraCullingMask;
        private CameraController camera;
        private bool guiCameraOn
        {
            set
            {
                GUIRoot.instance.UICamera.enabled = value;
            }
        }
        
        [UsedImplicitly]
        protected override void Awake()
        {
            base.Awake();
            animator = GetComponent<Animator>();
            camera = CameraController.instance as CameraController;
        }

        public void Play()
        {
            // With camera switching off, the game camera and GUI camera are left as they are.
            // The game camera's mask is cleared so it renders nothing while the cutscene camera is
            // active; SwitchToGameCamera restores the saved mask.
            savedCameraCullingMask = camera.CameraCullingMask;
            if (SwitchCameraOnStart)
            {
                camera.CameraCullingMask = 0;
                guiCameraOn = false;
            }
            // May be null if the child is missing; the transform copy at the end is then skipped.
            cameraTransitionTransform = transform.Find(CameraTransitionName);
            gameObject.SetActive(true);
            animator.enabled = true;
            // Rebind resets the animator so a replay starts from the first frame.
            animator.Rebind();
        }

        [UsedImplicitly]
        public void SwitchToGameCamera()
        {
            //NOTE: по хорошему чтобы активировать камеру или ту кот. управляю я мне достаточно было бы удалять маску rendering к GUICamera node
            // ... однако такого оказалось в дочерних нодах, так что пока хак - просто занулять маску перед отключением этой сцены
            // и восстанавливать ее после
            camera.CameraCullingMask = savedCameraCullingMask;
            if (cameraTransitionTransform != null && SetTransformOnEnd)
            {
                camera.SetCameraTransform(cameraTransitionTransform, true);
            }
            guiCameraOn = true;
        }

        [UsedImplicitly]
        public void PauseScene()
        {
            animator.speed = 0f;
            // The event is raised on pause as well as at the end, so subscribers cannot tell the
            // two apart.
            CutSceneStopped();
        }
        public void ContinueScene()
        {
            animator.speed = 1f;
        }

        [UsedImplicitly]
        public void SceneEnd()
        {
            animator.enabled = false;
            CutSceneStopped();
            // Finish runs last, after the animator is stopped and listeners are notified.
            Finish();
        }
    }

    /// <summary>
    /// Put on the cutscene camera; the MainCamera tag makes Camera.main resolve to it while
    /// enabled, and the game camera is turned off at the same time.
    /// </summary>
    public class CutSceneMainCamera : MonoBehaviour
    {
        private void OnEnable()
        {
            tag = "MainCamera";
            if (CameraController.instance != null) CameraController.instance.mainCameraOn = false;
        }
        private void OnDisable()
        {
            tag = "Untagged";
            if (CameraController.instance != null) CameraController.instance.mainCameraOn = true;
        }
    }
}
