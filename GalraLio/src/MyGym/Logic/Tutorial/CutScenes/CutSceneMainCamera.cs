/*
 * While enabled, the object carries the MainCamera tag and switches the controller's main camera
 * off; disabling restores Untagged and turns the main camera back on, skipping the controller when
 * it is absent.
 */
using GalraLio.MyGym.View.CameraHelpers;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Tutorial.CutScenes {
    public class CutSceneMainCamera : MonoBehaviour {
        private void OnEnable() {
            tag = "MainCamera";
            if (CameraController.instance != null) {
                CameraController.instance.mainCameraOn = false;
            }
        }

        private void OnDisable() {
            tag = "Untagged";
            if (CameraController.instance != null) {
                CameraController.instance.mainCameraOn = true;
            }
        }
    }
}
