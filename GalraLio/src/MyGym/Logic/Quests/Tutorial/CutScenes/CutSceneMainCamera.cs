/*
 * While enabled, this object carries the MainCamera tag, so Camera.main can return it, and
 * CameraController's mainCameraOn is false; disabling untags it and sets the flag back.
 */
namespace GalraLio.MyGym.Logic.Quests.Tutorial.CutScenes {

	using View.CameraHelpers;

	using UnityEngine;

	public class CutSceneMainCamera : MonoBehaviour {

		void OnEnable()
		{
			tag = "MainCamera";
            if (CameraController.instance != null)
                CameraController.instance.mainCameraOn = false;
		}

		void OnDisable()
		{
			tag = "Untagged";
            if (CameraController.instance != null)
                CameraController.instance.mainCameraOn = true;
		}
	}
}
