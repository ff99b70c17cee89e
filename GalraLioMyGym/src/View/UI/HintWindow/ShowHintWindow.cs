/*
 * Spawns a hint popup on demand. Awake caches the Canvas on the scene object "_GUIRoot".
 * DisplayHintMessage clones the hintWindow prefab under that canvas, writes message into a Text on
 * the clone root and forces a layout rebuild.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HintWindow
{
	[AddComponentMenu("Kingdom/View/UI/Hint Window/Show Hint Window")]
	[System.Obsolete("Update code before use!")]
	public class ShowHintWindow : MonoBehaviour
	{
		private Canvas canvas;

		public GameObject hintWindow;
		public string message;

		void Awake()
		{
			this.canvas = GameObject.Find("_GUIRoot").GetComponent<Canvas>();
		}

		public void DisplayHintMessage()
		{
			if (this.canvas != null && this.hintWindow != null)
			{
				var newHintWindow = Instantiate(this.hintWindow);

				if (newHintWindow != null)
				{
					newHintWindow.transform.SetParent(this.canvas.transform, false);

					var text = newHintWindow.GetComponent<Text>();
					if (text != null)
					{
						text.text = this.message;
						text.Rebuild(CanvasUpdate.PostLayout);
					}
				}
			}
		}
	}
}
