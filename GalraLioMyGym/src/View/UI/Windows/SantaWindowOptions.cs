/*
 * Holds the Santa window's opening option, which is a category value.
 */
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI.Windows
{
    public class SantaWindowOptions : IWindowOptions
    {
        public SantaWindowCategory Category { get; set; }
    }
}
