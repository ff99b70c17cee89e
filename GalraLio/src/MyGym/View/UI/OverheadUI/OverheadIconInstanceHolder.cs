/*
 * Abstract base for holders of an overhead icon instance; it exposes the icon and a persistent
 * flag that only subclasses set, and leaves Cleanup to them.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.UI.OverheadUI
{
    public abstract class OverheadIconInstanceHolder
    {
        #region Properties
        public OverheadUIIcon icon { get; protected set; }
        public bool persistent { get; protected set; }
        #endregion

        #region Methods
        public abstract void Cleanup();
        #endregion
    }
}
