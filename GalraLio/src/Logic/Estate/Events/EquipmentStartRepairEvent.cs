/*
 * An event type whose nested delegate limits handlers to a single Equipment parameter.
 */
using Core.EventSystem;


namespace Logic.Estate.Events
{
    public class EquipmentStartRepairEvent : StaticEvent<EquipmentStartRepairEvent.Delegate, Equipment>
    {
        public delegate void Delegate(Equipment equipment);
    }
}
