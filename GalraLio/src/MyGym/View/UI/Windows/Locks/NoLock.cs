/*
 * Lock meaning the item is available: only IsLocked is overridden to false, so every reason flag
 * stays false.
 */
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI.Windows.Locks;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.Locks
{
    public class NoLock : Lock
    {
        public override bool IsLocked
        {
            get { return false; }
        }
    }
}
