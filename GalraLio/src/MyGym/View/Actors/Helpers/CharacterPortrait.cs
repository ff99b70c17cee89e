/*
 * Moves a character object between its starting parent and a display parent given by the caller.
 * Awake records the starting parent and puts the whole hierarchy on the "Hidden" layer. Show takes
 * the target parent's layer, reparents and activates the object; Hide deactivates it and reparents
 * it back. Each time the component is enabled, a coroutine waits one second and then sets a
 * passive idle animation at a slightly randomized speed, through a body controller that is found
 * or added on first use.
 */
using System;
using System.Collections;
using UnityEngine;


namespace GalraLio.MyGym.View.Actors.Helpers
{
	public class CharacterPortrait : MonoBehaviour
	{

		private Transform			originalParent;
		private Animator			animator;
		private CharacterBodyController	bodyController_;

		public CharacterBodyController bodyController
		{
			get
			{
				// Looks up the controller on this object only on first use, adds one if none
				// exists, and caches the result for later calls.
				if (bodyController_ == null) {
					bodyController_ = GetComponent<CharacterBodyController>();
					if (bodyController_ == null) {
						bodyController_ = gameObject.AddComponent<CharacterBodyController>();
					}
				}
				return bodyController_;
			}
		}


		void Awake () {

			animator = GetComponent<Animator>();
			if (animator != null) {
				// AlwaysAnimate keeps the animator updating even when the object is not being
				// rendered.
				animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
			}

			originalParent		= transform.parent;

			transform.SetLayerRecursive(LayerMask.NameToLayer("Hidden"));
		}

		void OnEnable()
		{
			StartCoroutine(RandomizeAnimations());

		}

		public void Show(Transform newParent)
		{
			transform.SetLayerRecursive(newParent.gameObject.layer);
			// Passing false keeps the local position, rotation and scale, so they now apply
			// relative to the new parent.
			transform.SetParent(newParent, false);
			if (!gameObject.activeSelf) {
				gameObject.SetActive(true);
			}
		}

		public void Hide()
		{
			if (gameObject.activeSelf) {
				gameObject.SetActive(false);
			}
			transform.SetParent(originalParent, false);
		}

		public Bounds GetHeadBounds()
		{
			return new Bounds();
		}

		private IEnumerator RandomizeAnimations()
		{
			yield return new WaitForSeconds(1.0f);

			// Recheck after the delay, because the component or object can be disabled or
			// deactivated while the coroutine waits.
			if (enabled && gameObject.activeInHierarchy) {
				CharacterBodyController bodyControllerLocal = bodyController;
				if (bodyControllerLocal != null && bodyControllerLocal.runtimeCharacterSetupData != null) {
					// The third argument is a random float from 0.98 to 1.05, so each enable can
					// get a different value.
					bodyControllerLocal.SetAnimation(CharacterBodyController.animCategoryIdlePassive, -1, UnityEngine.Random.Range(0.98f, 1.05f));
				}
			}
		}
	}
}
