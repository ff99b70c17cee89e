/*
 * Lock that blocks an item until the gym reaches the size passed to the constructor.
 */
namespace GalraLio.MyGym.View.UI.Windows.Locks
{
    public class GymSizeLock : Lock
    {
        public override bool IsLockedByGymSize => true;

        public override int GymSizeNeeded { get; }

        public GymSizeLock(int gymSizeNeeded)
        {
            GymSizeNeeded = gymSizeNeeded;
        }
    }
}
