/*
 * Component whose only behaviour is destroying its own GameObject when KillWindow is called.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HintWindow
{
	[AddComponentMenu("Kingdom/View/UI/Hint Window/Hint Window")]
	[System.Obsolete("Update code before use!")]
	public class HintWindow : MonoBehaviour
	{
		void Start()
		{

		}

		public void KillWindow()
		{
			Destroy(this.gameObject);
		}
	}
}
