using UnityEngine;

namespace GalraLio.MyGym.View.UI.Utils
{
    /// <summary>
    /// Exposes a write-only position so a binding can move this transform.
    /// </summary>
    public class PositionFollower : MonoBehaviour
    {
        #region Settable Params

        /// <summary>
        /// Sets transform position with new value.
        /// </summary>
        public Vector3 Position { set => transform.position = value; }

        #endregion
    }
}
