/*
 * Placeholder mode that reports the Error type and has no view model.
 */
namespace GalraLio.MyGym.View.UI.Windows.Customize {
    public class NullMode : GymCustomizationMode {
        public NullMode() : base(null) { }

        public override GymCustomizationType Type => GymCustomizationType.Error;
    }
}
