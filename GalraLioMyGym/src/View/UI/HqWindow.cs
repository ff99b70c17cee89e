/*
 * HQ window that copies the new-trainers flag from its options into the view model; the default
 * options leave that flag false.
 */
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI
{
    using UnityEngine;

    [RequireComponent(typeof(UIGenericView))]
    public class HqWindow : Windows.General.Window<HqViewModel, HqWindowOptions>
    {
        public override WindowType Type => new HQ();
        protected override HqWindowOptions DefaultOptions => new HqWindowOptions();
        protected override void ParseOptions(HqWindowOptions opts)
        {
            ViewModel.NewTrainersAvailable = opts.NewTrainersAvailable;
        }
    }
}
