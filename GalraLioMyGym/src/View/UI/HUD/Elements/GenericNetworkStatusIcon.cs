/*
 * Serializable pairing of a network status value with the Sprite that shows it.
 */
namespace GalraLio.MyGym.View.UI.HUD.Elements {
	using Core.Network;
	using UnityEngine;

	[System.Serializable]
	public struct GenericNetworkStatusIcon {
		public GenericNetworkStatus status;
		public Sprite icon;
	}
}
