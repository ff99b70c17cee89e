/*
 * Defines an event type built on StaticEvent, whose handlers take one Equipment.
 */
using Core.EventSystem;


namespace Logic.Estate.Events
{
    public class EquipmentEndRepairEvent : StaticEvent<EquipmentEndRepairEvent.Delegate, Equipment>
    {
        public delegate void Delegate(Equipment equipment);
    }
}
