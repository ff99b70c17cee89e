/*
 * Equipment signals: selection and deselection each carry the IEquipmentActor involved, and a
 * state change carries an IEquipmentInfo together with an EquipmentState; all three are marked
 * [Implements].
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.Actors;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    [Implements]
    public class EquipmentSelected : Signal<IEquipmentActor>
    {
    }

    [Implements]
    public class EquipmentDeselected : Signal<IEquipmentActor>
    {
    }

    [Implements]
    public class EquipmentStateChanged : Signal<IEquipmentInfo, EquipmentState>
    {
    }
}
