/*
 * Supplies a world position that follows a transform while updates are allowed. Switching updates
 * off snapshots the transform's current position into cachedPosition, and GetWorldPosition returns
 * that snapshot until updates are switched back on. The enabled flag is only stored here.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.UI.OverheadUI
{
	public class DynamicWorldPositionProvider : IWorldPositionProvider
	{
        bool IWorldPositionProvider.allowUpdate {
            get => _allowUpdate;
            set {
                if (_allowUpdate == value) return;

                if (!value) cachedPosition = transform.position;
                _allowUpdate = value;
            }
        }
        
        public bool enabled { get; set; }

        private Transform transform;
        public Vector3 cachedPosition;
        private bool _allowUpdate;
        
		public DynamicWorldPositionProvider(Transform transform, bool enabled = true)
        {
            this.transform = transform;
            this.enabled = enabled;
            _allowUpdate = true;
        }

        Vector3 IWorldPositionProvider.GetWorldPosition()
        {
            return _allowUpdate ? transform.position : cachedPosition;
        }
    }
}
