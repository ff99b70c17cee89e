/*
 * Component for a hint window instance that destroys its whole game object when KillWindow is
 * called.
 */
using UnityEngine;
using JetBrains.Annotations;

namespace GalraLio.MyGym.View.UI.HintWindow
{
	[AddComponentMenu("Kingdom/View/UI/Hint Window/Hint Window")]
	[System.Obsolete("Update code before use!")]
	public class HintWindow : MonoBehaviour
	{
		private void Start()
		{
		}

		public void KillWindow()
		{
			Destroy(gameObject);
		}
	}
}
