/*
 * Spawns a copy of a hint prefab under the canvas found at Awake on the object named _GUIRoot. It
 * then writes the configured message into the copy's Text component.
 */
using UnityEngine;
using UnityEngine.UI;
using JetBrains.Annotations;

namespace GalraLio.MyGym.View.UI.HintWindow
{
	[AddComponentMenu("Kingdom/View/UI/Hint Window/Show Hint Window")]
	[System.Obsolete("Update code before use!")]
	public class ShowHintWindow : MonoBehaviour
	{
		private Canvas canvas;

		public GameObject hintWindow;
		public string message;

		private void Awake()
		{
			canvas = GameObject.Find("_GUIRoot").GetComponent<Canvas>();
		}

		public void DisplayHintMessage()
		{
			if (canvas != null && hintWindow != null)
			{
				GameObject newHintWindow = Instantiate(hintWindow);

				if (newHintWindow != null)
				{
					// Passing false keeps the prefab's local layout values instead of preserving
					// its world position.
					newHintWindow.transform.SetParent(canvas.transform, false);

					Text hintText = newHintWindow.GetComponent<Text>();

					if (hintText != null)
					{
						hintText.text = this.message;
						hintText.Rebuild(CanvasUpdate.PostLayout);
					}
				}
			}
		}
	}
}
