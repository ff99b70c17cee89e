/*
 * Darkens the screen around a highlighted region and shows a tutorial message panel on the left or
 * right side. Callers pick a target through ShowRectAt or ShowBlockRect, which hand it to the
 * nested targeter as a pair of getters for the region's center and half-size. Turning
 * isRectShowing on then activates the shadow root. While it is showing, Update polls the targeter
 * every frame, and UpdateShadowRect resizes five image parts (four around the hole, one over it)
 * only when the center or size has changed. The text and avatar methods work independently of the
 * shadow.
 */
using System;
using UnityEngine;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine.UI;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine.Events;

namespace GalraLio.MyGym.View.UI
{
	public class TutorialMsgView : UIBaseView
	{
		public UnityEvent onHideHandler = new UnityEvent();
		private TutorialShadowTargeter shadowTargeter;

		private bool isRectShowingBuffer;

		// Пять частей сетки вокруг выделяемой области
		RectTransform leftPart;
		RectTransform rightPart;
		RectTransform topPart;
		RectTransform bottomPart;
		RectTransform centerPart;

		Color defaultColor;

		public override WindowType Type { get { return new TutorialMsg (); } }

		bool isRectShowing
		{
			get { return isRectShowingBuffer; }
			set
			{
				// Lays the parts out before the root becomes visible, so the first shown frame
				// uses the new target rather than stale sizes.
				if(value) UpdateShadowRect();
				genericView.SetActive("rectRoot", value);
				isRectShowingBuffer = value;
			}
		}

		string content
		{
			set
			{
				genericView.SetText("descriptionTextLeft", value);
				genericView.SetText("descriptionTextRight", value);
			}
		}

		Sprite customAvatarSprite
		{
			set
			{
				// A null sprite shows the default avatar on both sides and hides the custom one.
				genericView.SetActive("defaultAvatarLeft", value == null);
				genericView.SetActive("customAvatarLeft", value != null);
				genericView.SetActive("defaultAvatarRight", value == null);
				genericView.SetActive("customAvatarRight", value != null);

				genericView.SetSprite("customAvatarLeft", value);
				genericView.SetSprite("customAvatarRight", value);
			}
		}

		protected override void Awake()
		{ 
			leftPart = genericView.GetComponent<RectTransform>("leftShadowPart");
			rightPart = genericView.GetComponent<RectTransform>("rightShadowPart");
			topPart = genericView.GetComponent<RectTransform>("topShadowPart");
			bottomPart = genericView.GetComponent<RectTransform>("bottomShadowPart");
			centerPart = genericView.GetComponent<RectTransform>("centerShadowPart");

			// Captured before any call to SetShadowVisibility, so the edge parts' original tint
			// can be restored after a transparent show.
			defaultColor = leftPart.GetComponent<Image>().color;

			// Setting false skips UpdateShadowRect, which is why this can run before
			// shadowTargeter is created below.
			isRectShowing = false;

			shadowTargeter = new TutorialShadowTargeter(GetComponent<RectTransform>(), Camera.main);
		}

		/// <summary>
		/// Выводит указанное сообщения под подсветкой (если есть).
		/// </summary>
		public void ShowTextHint(string message, bool anchoredAtLeftSide, Sprite customAvatar = null)
		{
			content = message;
			customAvatarSprite = customAvatar;
			genericView.SetActive("messagePanelLeft", anchoredAtLeftSide);
			genericView.SetActive("messagePanelRight", !anchoredAtLeftSide);
		}

		/// <summary>
		/// Убирает сообщения.
		/// </summary>
		public void HideTextHint()
		{
			genericView.SetActive("messagePanelLeft", false);
			genericView.SetActive("messagePanelRight", false);
			genericView.SetSprite("customAvatarLeft", null);
			genericView.SetSprite("customAvatarRight", null);
		}
			
		/// <summary>
		/// Подсвечивает определенную область UI - например, кнопку. Для указания того, что нужно нажать.
		/// </summary>
		public void ShowRectAt(IWorldPositionProvider provider, Vector2 rectTargetSize, Vector2 rectTargetOffset, bool isShadowVisible)
		{
			// targetSize is treated as a half-extent: the hole spans from center minus size to
			// center plus size, so (50,30) gives a 100 by 60 hole.
			shadowTargeter.SetTarget(provider, rectTargetSize, rectTargetOffset);

			isRectShowing = true;
			SetShadowVisibility(isShadowVisible);

			// Обновляем позицию так как обновление происходит только при срабатывании UpdateShadowRect()
			// Этот UpdateShadowRect() срабатывает только при установке isRectShowing сразу выше.
			RectTransform rect = GetComponent<RectTransform>();
			rect.anchoredPosition += Vector2.one;		// Для срабатывания UpdateShadowRect()
			rect.anchoredPosition -= Vector2.one;
		}

		/// <summary>
		/// Отображает сплошную затемняющую панель на всем экране. Для обучения, когда нужно чтоб игрок не мог касаться интерфейса.
		/// </summary>
		public void ShowBlockRect(bool isShadowVisible)
		{
			// With no target, the center and size are both zero, so UpdateShadowRect gives the
			// right part the whole view and every other part zero width, darkening the full
			// screen.
			shadowTargeter.SetTarget();

			isRectShowing = true;
			SetShadowVisibility(isShadowVisible);
		}

		/// <summary>
		/// Подсвечивает определенную область UI - например, кнопку. Для указания того, что нужно нажать.
		/// </summary>
		public void ShowRectAt(RectTransform rectTransform, Vector2 offset, bool isShadowVisible)
		{
			shadowTargeter.SetTarget(rectTransform, offset);

			isRectShowing = true;
			SetShadowVisibility(isShadowVisible);
		}

		private void SetShadowVisibility(bool isShadowVisible)
		{
			// Transparent colors keep the parts laid out while hiding them; the center part is
			// white when visible, not the edge tint.
			Color color = isShadowVisible ? defaultColor : new Color(0,0,0,0);

			leftPart.GetComponent<Image>().color = color;
			rightPart.GetComponent<Image>().color = color;
			topPart.GetComponent<Image>().color = color;
			bottomPart.GetComponent<Image>().color = color;
			centerPart.GetComponent<Image>().color = isShadowVisible ? new Color(1, 1, 1, 1) : new Color(0, 0, 0, 0);
		}

		/// <summary>
		/// Убирает выделяющую область.
		/// </summary>
		public void HideRect()
		{
			// The targeter's buffer is not reset, so showing the same unchanged target again keeps
			// the previous layout without recomputing it.
			isRectShowing = false;
		}

		void Update()
		{
			if(isRectShowing)
			{
				// Polling each frame lets the hole follow moving targets, while WasUpdated limits
				// the RectTransform writes to frames where something changed.
				UpdateShadowRect();
			}
		}

		private void UpdateShadowRect()
		{
			// This returns early unless the center or size changed since the last layout. The
			// first check always lays the parts out, even for a zero center and zero size.
			if(!shadowTargeter.WasUpdated())
				return;

			Vector2 center = shadowTargeter.rectScreenCenter;
			Vector2 size = shadowTargeter.rectSize;
			Vector2 viewSize = GetComponent<RectTransform>().rect.size;

			// Example: center (100,200) and size (20,10) give first (80,190) and second (120,210).
			// Left is 80 wide at x 0, right starts at x 120 and fills to the view's width, bottom
			// and top are 40 wide below and above the hole, and the center part covers 40 by 20 at
			// (80,190).
			Vector2 first = center - size;
			Vector2 second = center + size;

			leftPart.anchoredPosition = Vector2.zero;
			leftPart.sizeDelta = new Vector2(first.x, viewSize.y);

			rightPart.anchoredPosition = new Vector2(second.x, 0);
			rightPart.sizeDelta = new Vector2(viewSize.x - second.x, viewSize.y);

			bottomPart.anchoredPosition = new Vector2(first.x, 0);
			bottomPart.sizeDelta = new Vector2(second.x - first.x, first.y);

			topPart.anchoredPosition = new Vector2(first.x, second.y);
			topPart.sizeDelta = new Vector2(second.x - first.x, viewSize.y - second.y);

			centerPart.anchoredPosition = first;
			centerPart.sizeDelta = second - first;
		}

		private class TutorialShadowTargeter
		{
            #region Debug
            /// <summary>
            /// Holds the stack of the last SetTarget call, which is logged when a getter throws
            /// later during Update, so the error points at whoever set the target.
            /// </summary>
            private string dbgSetTargetStack = string.Empty;
			#endregion

			readonly RectTransform root;
			readonly Camera mainCamera;

			/// <summary>
			/// The getters are re-run on each read, so the region is recomputed from the live
			/// target every time WasUpdated runs.
			/// </summary>
			Func<Vector2> rectSizeGetter;
			Func<Vector2> rectScreenCenterGetter;

			/// <summary>
			/// Values from the last reported change; isBufferSet marks whether any have been stored
			/// yet.
			/// </summary>
			Vector2 centerBuffer;
			Vector2 sizeBuffer;
			bool isBufferSet;

			private TutorialShadowTargeter()
			{}

			public TutorialShadowTargeter(RectTransform root, Camera mainCamera)
			{
				this.root = root;
				this.mainCamera = mainCamera;
			}

			public Vector2 rectSize{ get { return rectSizeGetter(); } }

			public Vector2 rectScreenCenter{ get { return rectScreenCenterGetter(); } }

			public void SetTarget(IWorldPositionProvider provider, Vector2 targetSize, Vector2 targetOffset)
			{
                #region Debug
                dbgSetTargetStack = StackTraceUtility.ExtractStackTrace();
                #endregion

                rectScreenCenterGetter = () => 
				{
                    try
					{
						Vector3 targetPosition = provider.GetWorldPosition();
						Vector2 viewSize = root != null ? root.rect.size : Vector2.zero;

						// Viewport coordinates run from 0 to 1, so (0.5,0.25) in an 800 by 600
						// view becomes (400,150) before the offset is added.
						Vector2 rectCenterIn01Coordinates = mainCamera.WorldToViewportPoint(targetPosition);
						Vector2 result = rectCenterIn01Coordinates;
						result.x *= viewSize.x;
						result.y *= viewSize.y;
						
						return result + targetOffset;
					}
					catch(System.Exception ex)
					{
						// On failure the center falls back to zero, placing the hole at the origin
						// instead of interrupting the frame.
						Debug.LogError(string.Format("TutorialShadowTargeter.SetTarget (Provider version). Call stack: \n{0}", dbgSetTargetStack));
						Debug.LogException(ex);
						return Vector2.zero;
					}
				};
				rectSizeGetter = () => targetSize;
			}

			public void SetTarget()
			{
                #region Debug
                dbgSetTargetStack = StackTraceUtility.ExtractStackTrace();
                #endregion

                rectScreenCenterGetter = () =>
				{
                    try
					{
                        // Both values are zero, so the product is zero whatever the camera
                        // returns.
                        Vector3 targetPosition = new Vector3(0, 0, 0);
                        Vector2 viewSize = new Vector2(0, 0);

						Vector2 rectCenterIn01Coordinates = mainCamera.WorldToViewportPoint(targetPosition);
						Vector2 result = rectCenterIn01Coordinates;
						result.x *= viewSize.x;
						result.y *= viewSize.y;
						
						return result;
					}
					catch(System.Exception ex)
					{
						Debug.LogError(string.Format("TutorialShadowTargeter.SetTarget (No params version). Call stack: \n{0}", dbgSetTargetStack));
						Debug.LogException(ex);
						return Vector2.zero;
					}
				};
				rectSizeGetter = () => new Vector2(0, 0);
			}

			public void SetTarget(RectTransform rectTransform, Vector2 offset)
			{
                #region Debug
                dbgSetTargetStack = StackTraceUtility.ExtractStackTrace();
                #endregion

                rectScreenCenterGetter = () =>
				{
                    try
					{
						// The rect's center is taken into world space and then into root-local
						// space, so a target nested under other transforms is measured in the
						// root's frame.
						Vector3 targetPosition = rectTransform.TransformPoint(rectTransform.rect.center);
						Vector2 viewSize = root != null ? root.rect.size : Vector2.zero;

						Vector2 targetLocalCoordinates = root != null ? root.InverseTransformPoint(targetPosition) : Vector3.zero;
						// Так как якорь корневого компонента - мы получаем экранные координаты (-x..x),(-y..y), то есть 0 по центру, а нам нужны абсолютные экранные координаты (0..x), (0..y)
						Vector2 result = targetLocalCoordinates + (viewSize / 2.0f);

						// Example: local (-100,50) in an 800 by 600 root becomes (300,350), and
						// then the offset is added.
						return result + offset;
					}
                    catch(System.Exception ex)
					{
						Debug.LogError(string.Format("TutorialShadowTargeter.SetTarget (RectTransform version). Call stack: \n{0}", dbgSetTargetStack));
                        Debug.LogException(ex);
                        return Vector2.zero;
					}
                };
				// Half of the rect's size, matching the half-extent use in UpdateShadowRect, so a
				// 200 by 80 button yields a 200 by 80 hole.
				rectSizeGetter = () => rectTransform.rect.size / 2.0f;
			}

			public bool WasUpdated()
			{
				Vector2 center = rectScreenCenter;
				Vector2 size = rectSize;

				bool isDifferent = (!isBufferSet || (center != centerBuffer) || (size != sizeBuffer));

				if(isDifferent)
				{
					centerBuffer = center;
					sizeBuffer = size;
					isBufferSet = true;
					return true;
				}
				else
				{
					return false;
				}
			}
		}
	}
}
