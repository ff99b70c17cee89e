/*
 * On Awake, publishes itself as the static instance and caches the intro and car cut-scene
 * components found among its children.
 */
using UnityEngine;

namespace GalraLio.MyGym.Logic.Tutorial.CutScenes
{
	public class CutScenes : MonoBehaviour
	{
		public static CutScenes instance;
		[HideInInspector]
		public IntroCutScene introCutScene;
		[HideInInspector]
		public CarCutScene carCutScene;

		void Awake()
		{
			// Each CutScenes that awakes overwrites instance, so the latest one wins.
			instance = this;

			introCutScene = GetComponentInChildren<IntroCutScene>();
			carCutScene = GetComponentInChildren<CarCutScene>();
		}
	}
}
