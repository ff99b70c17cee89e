/*
 * On Awake it becomes the static instance and caches the IntroCutScene and CarCutScene found on
 * itself or its active children, each null when absent.
 */
namespace GalraLio.MyGym.Logic.Quests.Tutorial.CutScenes {

	using UnityEngine;

	public class CutScenes : MonoBehaviour {

		public static CutScenes instance;

		[HideInInspector]
		public IntroCutScene introCutScene;

		[HideInInspector]
		public CarCutScene carCutScene;

		void Awake() {
			instance = this;

			introCutScene = GetComponentInChildren<IntroCutScene>();
			carCutScene = GetComponentInChildren<CarCutScene>();
		}
	}
}
