/*
 * HQ window whose options carry a single flag, copied into the view model when options are parsed;
 * the default options leave it false.
 */
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
    /// <summary>
    /// RequireComponent makes Unity add a UIGenericView to any object this window is placed on.
    /// </summary>
    [RequireComponent(typeof(UIGenericView))]
    public class HqWindow : Window<HqViewModel, HqWindowOptions>
    { 
        public override WindowTypes Type => WindowTypes.HQ;

        protected override HqWindowOptions DefaultOptions => new HqWindowOptions();

        protected override void ParseOptions(HqWindowOptions options)
        {
            ViewModel.NewTrainersAvailable = options.NewTrainersAvailable;
        }
    }

    public class HqWindowOptions : IWindowOptions
    {
        public bool NewTrainersAvailable { get; set; }
    }
}
