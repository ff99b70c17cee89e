/*
 * Serializable pairing of a GameZone with the Sprite used as its icon.
 */
namespace GalraLio.MyGym.View.UI.GlobalView
{
	using UnityEngine;

	[System.Serializable]
	public struct ZoneIcon {
		public GameZone Zone;
		public Sprite Icon;
	}
}
