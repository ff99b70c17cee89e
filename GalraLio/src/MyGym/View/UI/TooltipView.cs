/*
 * Runs one tooltip panel, which Awake registers in the static instance and which is placed beside
 * a target RectTransform. Show retargets the tooltip and, if it is inactive, activates it at alpha
 * 0, reveals it after delay, and can schedule Hide after autoHideDelay. LateUpdate repositions it
 * once after each retarget, or every frame with dynamicMagnet, using the canvas's world camera to
 * work in screen space. Disabling cancels auto-hide and resets autoHideDelay and dynamicMagnet, so
 * they must be set again before each Show.
 */
using System.Collections;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
	public class TooltipView : UIGenericMonoBehaviour
	{
		public static TooltipView instance;

		#region PublicProperties
		/// <summary>
		/// A null title hides the title text and leaves its last content untouched.
		/// </summary>
		public string title
		{
			set
			{
				if (value != null)
				{
					genericView.SetText("titleText", value);
				}
				genericView.SetActive("titleText", value!=null);
			}
		}

		public string description
		{
			set
			{
				genericView.SetText("descriptionText", value);
			}
		}

		public float delay { get; set; }
		public float autoHideDelay { get; set; }


		#endregion PublicProperties

		public Vector2 magnetXMargin = Vector2.zero;
		public float screenMargin = 10;

		private RectTransform magnetTarget;
		
		private bool needUpdate;
		private Camera guiCamera;
		private CanvasGroup canvasGroup;
		private IEnumerator autoHideJob;

		private bool dynamicMagnet;

		private void Awake()
		{
			Canvas canvas = (transform as RectTransform).GetComponentInParent<Canvas>();

			guiCamera = canvas.worldCamera;

			canvasGroup = GetComponent<CanvasGroup>();

			instance = this;
		}

		private void OnDisable()
		{
			if (autoHideJob != null)
			{
				StopCoroutine(autoHideJob);
				autoHideJob = null;
			}

			autoHideDelay = 0;
			dynamicMagnet = false;
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Moving the panel to last sibling draws it above its siblings. If it is already visible
		/// it only moves, with no new delay and no restart of auto-hide. A negative delay falls
		/// back to 0.5 seconds.
		/// </summary>
		public void Show(RectTransform target, bool dynamicMagnet = false)
		{
			transform.SetAsLastSibling();
			MagnetTo(target, dynamicMagnet);
			if (!gameObject.activeSelf)
			{
				gameObject.SetActive(true);
				canvasGroup.alpha = 0;
				StartCoroutine(ShowDelayed(delay >= 0 ? delay : 0.5f));
			}
		}

		/// <summary>
		/// A zero delay still waits one frame before alpha is set to 1.
		/// </summary>
		private IEnumerator ShowDelayed(float delay)
		{
			if (delay > 0)
				yield return new WaitForSeconds(delay);
			else
				yield return null;

			canvasGroup.alpha = 1;
			if (autoHideDelay > 0)
			{
				autoHideJob = AutoHideJob(autoHideDelay);
				StartCoroutine(autoHideJob);
			}
		}

		private IEnumerator AutoHideJob(float hideDelay)
		{
			yield return new WaitForSeconds(hideDelay);

			autoHideJob = null;

			Hide();
		}

		private void MagnetTo(RectTransform target, bool dynamicMagnet = false)
		{
			magnetTarget = target;
			needUpdate = true;
			this.dynamicMagnet = dynamicMagnet;
		}

		/// <summary>
		/// needUpdate makes one reposition happen after each MagnetTo. With dynamicMagnet the
		/// tooltip follows the target every frame.
		/// </summary>
		public void LateUpdate()
		{
			if (dynamicMagnet || needUpdate)
			{
				needUpdate = false;
				UpdateMagnet();
			}
		}

		private Rect RectTransformToScreenSpace(RectTransform rectTransform)
		{
			// rect.min is the bottom-left corner, and doubling the corner-to-centre span gives the
			// full size.
			Vector3 worldMin = rectTransform.TransformPoint(rectTransform.rect.min);
			Vector3 worldCenter = rectTransform.TransformPoint(rectTransform.rect.center);

			Vector2 screenMin = RectTransformUtility.WorldToScreenPoint(guiCamera, worldMin);
			Vector2 screenCenter = RectTransformUtility.WorldToScreenPoint(guiCamera, worldCenter);

			return new Rect(screenMin, (screenCenter - screenMin) * 2);
		}

		/// <summary>
		/// The tooltip is centered over the target, widened by magnetXMargin (x on the left, y on
		/// the right), and clamped screenMargin from the screen edges. Example: screen width 1000,
		/// tooltip width 200, margin 10, target center 50 gives x = 110. It sits above the target
		/// and flips below it when its top would pass the screen top.
		/// </summary>
		private void UpdateMagnet()
		{
			Rect worldRect = RectTransformToScreenSpace(magnetTarget);
			Rect localRect = RectTransformToScreenSpace(transform as RectTransform);

			worldRect.xMin -= magnetXMargin.x;
			worldRect.xMax += magnetXMargin.y;

			float x = worldRect.center.x;
			if (x - (localRect.width/2) - screenMargin < 0)
				x = (localRect.width / 2) + screenMargin;

			if (x + (localRect.width / 2) + screenMargin > Screen.width)
				x = Screen.width - (localRect.width / 2) - screenMargin;

			float y = worldRect.yMax + localRect.height / 2;

			if (y + (localRect.height / 2) + screenMargin > Screen.height)
				y = worldRect.yMin - (localRect.height / 2) ;

			Vector2 newPos = new Vector2(x, y);

			SetPositionInScreenSpace(transform as RectTransform, newPos);

		}

		/// <summary>
		/// Moves the origin from the screen's bottom-left to its center, then scales pixels to
		/// canvas units. Example: screen width 2000, canvas width 1000, x 1500 gives 500 and then
		/// 250.
		/// </summary>
		private static void SetPositionInScreenSpace(RectTransform transform, Vector2 position)
		{
			Vector2 canvasRect = (transform.GetComponentInParent<Canvas>().transform as RectTransform).rect.size;

			position.x -= Screen.width*0.5f;
			position.y -= Screen.height*0.5f;

			position.x *= canvasRect.x/Screen.width;
			position.y *= canvasRect.y/Screen.height;
			

			transform.anchoredPosition = position;
		}
	}
}
