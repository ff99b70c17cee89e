using UnityEngine;

namespace GalraLio.MyGym.View.UI.OverheadUI
{
	/// <summary>
	/// Fixes position at construction and doesn't update position after that.
	/// </summary>
	public class FixedWorldPositionProvider : IWorldPositionProvider
	{
		/// <summary>
		/// Updates are always reported as allowed; the setter ignores the value.
		/// </summary>
		bool IWorldPositionProvider.allowUpdate { get { return true; } set {} }
		
		public bool enabled { get; set; }
		
		public Vector3 position;
		
		/// <summary>
		/// The position is copied at construction; later moves of the source are not followed.
		/// </summary>
		public FixedWorldPositionProvider(Vector3 pos, bool enabled = true)
		{
			this.position = pos;
			this.enabled = enabled;
		}

		Vector3 IWorldPositionProvider.GetWorldPosition()
		{
			return position;
		}
	}
}
