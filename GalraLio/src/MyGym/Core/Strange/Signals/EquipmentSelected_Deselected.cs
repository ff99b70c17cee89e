/*
 * Strange signals carrying the equipment actor, dispatched by the demo equipment manager on
 * selection and deselection.
 */
using GalraLio.MyGym.View.Actors;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    [Implements]
    public class EquipmentSelected : strange.extensions.signal.impl.Signal<IEquipmentActor>
    {
    }
    [Implements]
    public class EquipmentDeselected : strange.extensions.signal.impl.Signal<IEquipmentActor>
    {
    }
}
