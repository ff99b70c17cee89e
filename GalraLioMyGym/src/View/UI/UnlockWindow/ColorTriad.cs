/*
 * Serializable set of three colors for the neutral, enough and not-enough states.
 */
namespace GalraLio.MyGym.View.UI.UnlockWindow {
	using UnityEngine;

	[System.Serializable]
	public struct ColorTriad {
		[SerializeField]
		public Color NeutralColor;
		[SerializeField]
		public Color EnoughColor;
		[SerializeField]
		public Color NotEnoughColor;
	}
}
