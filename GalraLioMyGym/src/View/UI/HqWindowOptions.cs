/*
 * Options for the HQ window, carrying whether new trainers are available.
 */
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI
{
    public class HqWindowOptions : IWindowOptions
    {
        public bool NewTrainersAvailable { get; set; }
    }
}
