/*
 * Declares a static event whose handlers take the single Equipment starting to unlock.
 */
using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Estate.Events
{
    public class EquipmentStartUnlockingEvent : StaticEvent<EquipmentStartUnlockingEvent.Delegate, Equipment>
    {
        public delegate void Delegate(Equipment equipment);
    }
}
