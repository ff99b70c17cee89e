/*
 * Lock that blocks an item until a room is expanded, showing a localized requirement string
 * formatted with the room given at construction.
 */
namespace GalraLio.MyGym.View.UI.Windows.Locks
{
    using Logic.Shop.Items;
    using MyGym.Data;

    public class GymExpandLock : Lock
    {
        private readonly string room;

        public GymExpandLock(string room)
        {
            this.room = room;
        }

        public override bool IsLockedByGymExpand => true;

        public override string RoomNeeded => Loc.Get("shopUnlockRequired", room);

    }
}
