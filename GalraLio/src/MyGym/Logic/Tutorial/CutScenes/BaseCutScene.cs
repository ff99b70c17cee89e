/*
 * Runs an animator-driven cut scene: the object hides itself on start, and Play blanks the game
 * camera's culling mask, turns off the UI camera and restarts the animator. Animator state events
 * then call SwitchToGameCamera, which restores the mask and UI camera and can move the game camera
 * to a child transform, and later SceneEnd, which stops and hides the scene. Play must run first,
 * because it saves the mask that is restored.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.UI;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Tutorial.CutScenes
{
    public class BaseCutScene : MonoBehaviour
    {
        #region properties
        
        protected virtual string CameraTransitionName => "Camera";
        protected virtual bool SetTransformOnEnd => false;

        #endregion

        #region private data

        private Animator animator;
        private Transform cameraTransitionTransform;
        private int savedCameraCullingMask;

        #endregion

        #region private properties

        private bool guiCameraOn
        {
            set => GUIRoot.instance.UICamera.enabled = value;
        }

        #endregion

        /// <summary>
        /// Caches the animator
        /// </summary>
        [UsedImplicitly]
        private void Awake()
        {
            animator = GetComponent<Animator>();
        }

        /// <summary>
        /// Hides gameobject until played
        /// </summary>
        [UsedImplicitly]
        private void Start()
        {
            gameObject.SetActive(false);
        }

        public void Play()
        {
            savedCameraCullingMask = CameraController.instance.CameraCullingMask;
            // Mask 0 makes the game camera render no layers until SwitchToGameCamera restores it.
            CameraController.instance.CameraCullingMask = 0;
            // Null when no child has this name, so the camera is not moved.
            cameraTransitionTransform = transform.Find(CameraTransitionName);
            guiCameraOn = false;
            gameObject.SetActive(true);
            animator.enabled = true;
            // Rebind resets the animator, so each Play starts the animation afresh.
            animator.Rebind();
        }

        [UsedImplicitly] // invoked by animator state
        public void SwitchToGameCamera()
        {
            CameraController.instance.CameraCullingMask = savedCameraCullingMask;
            if (cameraTransitionTransform != null && SetTransformOnEnd)
            {
                CameraController.instance.SetCameraTransform(cameraTransitionTransform, true);
            }
            guiCameraOn = true;
        }

        [UsedImplicitly] // invoked by animator state
        public void SceneEnd()
        {
            animator.enabled = false;
            gameObject.SetActive(false);
        }
    }
}
