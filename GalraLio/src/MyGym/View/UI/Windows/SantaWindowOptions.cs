/*
 * Options for the Santa window, carrying only its category.
 */
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI.Windows
{
    public class SantaWindowOptions : IWindowOptions
    {
        public SantaWindowCategory Category { get; set; }
    }
}
