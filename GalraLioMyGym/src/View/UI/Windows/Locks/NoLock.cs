/*
 * Lock that reports unlocked; every reason flag and requirement keeps the base's false, empty or
 * zero default.
 */
namespace GalraLio.MyGym.View.UI.Windows.Locks
{
    public class NoLock : Lock
    {
        public override bool IsLocked => false;
    }
}
