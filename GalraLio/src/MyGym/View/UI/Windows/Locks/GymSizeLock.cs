/*
 * Lock for items that need a gym size; it raises the gym size flag and reports the size passed in.
 */
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.Locks
{
    public class GymSizeLock : Lock
    {
		public GymSizeLock(int gymSizeNeeded)
		{
			GymSizeNeeded = gymSizeNeeded;
		}

		public override bool IsLockedByGymSize
		{
			get
			{
				return true;
			}
		}

		public override int GymSizeNeeded { get; }
	}
}
