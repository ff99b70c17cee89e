using GalraLio.MyGym.View.UI.Windows;

namespace GalraLio.MyGym.View.UI
{
    /// <summary>
    /// Feature-locked window whose only difference is reporting the JuiceBarLocked window type.
    /// </summary>
    public class JuiceBarLockedWindow : FeatureLockedWindow
    {
        #region Properties
        public override WindowTypes Type => WindowTypes.JuiceBarLocked;
        #endregion
    }
}
