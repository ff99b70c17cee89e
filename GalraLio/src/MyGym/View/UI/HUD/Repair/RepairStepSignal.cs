/*
 * Strange signal carrying an equipment id, dispatched when help-requested equipment is reselected.
 */
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.UI.OverheadUI;

using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.Repair
{
    public class RepairStepSignal : strange.extensions.signal.impl.Signal<int>
    {
    }
}
