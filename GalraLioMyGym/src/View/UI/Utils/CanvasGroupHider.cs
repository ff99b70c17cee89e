/*
 * Fades a CanvasGroup's alpha to hide or show its object over duration seconds with DOTween,
 * optionally deactivating the object when a hide finishes and reactivating it as a show starts.
 * inverted flips the meaning of the value written to IsHidden.
 */
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Utils
{
	[RequireComponent(typeof(CanvasGroup))]
	public class CanvasGroupHider : MonoBehaviour
	{
		[SerializeField, EditorAssigned]
		private bool inverted;
		[SerializeField, EditorAssigned]
		private bool deactivate;
		[SerializeField, EditorAssigned] private float duration = 0.2f;

		private bool isHidden;
		private Tweener tween;
		public bool IsHidden
		{
			set
			{
				// isHidden keeps the effective, already inverted state, so with inverted set the
				// getter returns the opposite of what was written.
				bool hide = inverted ? !value : value;
				
				if (isHidden == hide) return;
				// A running fade is killed so two tweens do not fight over alpha.
				if (tween != null && !tween.IsComplete())
				{
					tween.Kill();
				}

				var cg = GetComponent<CanvasGroup>();
				tween = DOTween.To(() => cg.alpha, alpha => cg.alpha = alpha, hide ? 0 : 1, duration);
				if (deactivate)
				{
					if (hide)
					{
						tween.OnComplete(() => gameObject.SetActive(false));
					}
					else
					{
						// Activation happens at once, before the fade in, so the fade is visible.
						gameObject.SetActive(true);
					}
				}

				isHidden = hide;
			}
			get => isHidden;
		}

		[UsedImplicitly]
		public void Awake()
		{
			// Starts hidden unless inverted, whatever the current alpha; so without inversion the
			// first IsHidden = true returns early.
			isHidden = !inverted;
		}
	}
}
