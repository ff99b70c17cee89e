/*
 * A StaticEvent whose handlers receive the Equipment plus an int, which the delegate names
 * newUpgradeLevel.
 */
using Core.EventSystem;


namespace Logic.Estate.Events
{
    public class EquipmentUpgradedEvent : StaticEvent<EquipmentUpgradedEvent.Delegate, Equipment, int>
    {
        public delegate void Delegate(Equipment equipment, int newUpgradeLevel);
    }
}
