/*
 * Declares a StaticEvent whose handlers receive only the Equipment passed with it.
 */
using Core.EventSystem;


namespace Logic.Estate.Events
{
    public class EquipmentStartUnlockingEvent : StaticEvent<EquipmentStartUnlockingEvent.Delegate, Equipment>
    {
        public delegate void Delegate(Equipment equipment);
    }
}
