using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Estate.Events
{
    /// <inheritdoc />
    public class EquipmentUpgradedEvent : StaticEvent<EquipmentUpgradedEvent.Delegate, Equipment, int>
    {
        /// <summary>
        /// Вызывает когда произведён успешный апгрейд оборудования.
        /// </summary>
        /// <param name="equipment">Апгрейжденное оборудование</param>
        /// <param name="newUpgradeLevel">Обновлённый уровень оборудования</param>
        public delegate void Delegate(Equipment equipment, int newUpgradeLevel);
    }
}
