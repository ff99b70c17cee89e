/*
 * Options for the locked-feature window: a coming-soon flag, or a custom description used when the
 * flag is off.
 */
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI
{
    public class FeatureLockedWindowOptions : IWindowOptions
    {
        public bool IsComingSoon { get; set; }
        
        public string Description { get; set; }
    }
}
