/*
 * Lock for items that need a gym room expansion. It keeps the room name it was given and formats
 * it into the shopUnlockRequired message.
 */
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Shop.Items;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.Locks
{
    public class GymExpandLock : Lock
    {
		private readonly string room;

		public GymExpandLock(string room)
		{
			this.room = room;
		}

		public override bool IsLockedByGymExpand
		{
			get
			{
				return true;
			}
		}

		public override string RoomNeeded
		{
			get
			{
				return Loc.Get("shopUnlockRequired", room);
			}
		}

	}
}
