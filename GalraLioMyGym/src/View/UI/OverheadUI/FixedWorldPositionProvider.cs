/*
 * Supplies a constant world position, set at construction or through the public position field;
 * allowUpdate always reads true and ignores writes, and enabled is only stored.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.UI.OverheadUI
{
	public class FixedWorldPositionProvider : IWorldPositionProvider
	{
        bool IWorldPositionProvider.allowUpdate
        {
            get { return true; }
            set { }
        }

        public bool enabled { get; set; }
        public Vector3 position;

		public FixedWorldPositionProvider(Vector3 pos, bool enabled = true)
        {
            position = pos;
            this.enabled = enabled;
        }

        Vector3 IWorldPositionProvider.GetWorldPosition()
        {
            return position;
        }
    }
}
