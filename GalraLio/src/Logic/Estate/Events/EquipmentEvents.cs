/*
 * Declares the equipment event types. Each class derives from StaticEvent with its argument types
 * and nests a Delegate whose parameters match those arguments in order, so Equipment can raise an
 * event through StaticEvent<Delegate, args>.Send with the same values. The classes hold no logic
 * of their own; they only pair each event with the shape of its handler.
 */
namespace Logic.Estate.Events
{
    using Data.Room;
    using Data.XP;
    using global::Core.EventSystem;

    /// <summary>
    /// restored is false when OnPostCreate sends this for newly created equipment.
    /// </summary>
    public class EquipmentBirthEvent : StaticEvent<EquipmentBirthEvent.Delegate, Equipment, bool> { public delegate void Delegate( Equipment equipment, bool restored ); }
    /// <summary>
    /// Carries only the equipment id, not the Equipment object.
    /// </summary>
    public class EquipmentDeathEvent : StaticEvent<EquipmentDeathEvent.Delegate, int> { public delegate void Delegate( int id ); }
    public class EquipmentSelectionEvent : StaticEvent<EquipmentSelectionEvent.Delegate, Equipment, bool> { public delegate void Delegate( Equipment equipment, bool selected ); }

    public class EquipmentStartPendingExerciseEvent : StaticEvent<EquipmentStartPendingExerciseEvent.Delegate, Equipment> { public delegate void Delegate( Equipment equipment ); }
    public class EquipmentSwitchPendingExerciseEvent : StaticEvent<EquipmentSwitchPendingExerciseEvent.Delegate, Equipment> { public delegate void Delegate( Equipment equipment ); }
    public class EquipmentCancelPendingExerciseEvent : StaticEvent<EquipmentCancelPendingExerciseEvent.Delegate, Equipment> { public delegate void Delegate( Equipment equipment ); }
    /// <summary>
    /// restored mirrors the flag passed to StartExercise, and speed is sent as 1 by Equipment.
    /// </summary>
    public class EquipmentStartExerciseEvent : StaticEvent<EquipmentStartExerciseEvent.Delegate, Equipment, bool, int, float> { public delegate void Delegate( Equipment equipment, bool restored, int exerciseAnimation, float speed ); }
    public class EquipmentSwitchExerciseEvent : StaticEvent<EquipmentSwitchExerciseEvent.Delegate, Equipment, int, float> { public delegate void Delegate( Equipment equipment, int exerciseAnimation, float speed ); }
    public class EquipmentEndExerciseEvent : StaticEvent<EquipmentEndExerciseEvent.Delegate, Equipment> { public delegate void Delegate( Equipment equipment ); }

    public class EquipmentPreviewModeChangedEvent : StaticEvent<EquipmentPreviewModeChangedEvent.Delegate, Equipment> { public delegate void Delegate( Equipment equipment ); }
    /// <summary>
    /// The flag tells listeners whether the equipment in edit mode may be sold or stored.
    /// </summary>
    public class EquipmentEditModeEvent : StaticEvent<EquipmentEditModeEvent.Delegate, Equipment, bool> { public delegate void Delegate( Equipment equipment, bool canSellOrStore ); }

    public class EquipmentAssemblyStartEvent : StaticEvent<EquipmentAssemblyStartEvent.Delegate, Equipment> { public delegate void Delegate( Equipment equipment ); }
    /// <summary>
    /// skipped is true only when SkipAssembly finished the assembly early; timed, loaded and
    /// zero-length completions send false.
    /// </summary>
    public class EquipmentAssemblyCompleteEvent : StaticEvent<EquipmentAssemblyCompleteEvent.Delegate, Equipment, bool> { public delegate void Delegate( Equipment equipment, bool skipped ); }
    public class EquipmentAssemblyCompleteConfirmedEvent : StaticEvent<EquipmentAssemblyCompleteConfirmedEvent.Delegate, Equipment> { public delegate void Delegate( Equipment equipment ); }
    /// <summary>
    /// Sent when an exercise breaks the equipment and again for equipment that is still broken
    /// after loading.
    /// </summary>
    public class EquipmentRepairRequiredEvent : StaticEvent<EquipmentRepairRequiredEvent.Delegate, Equipment> { public delegate void Delegate( Equipment equipment ); }
}
