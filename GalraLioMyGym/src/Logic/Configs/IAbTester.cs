using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Logic.Configs
{
    /// <summary>
    /// Tells which windows are under an A/B test and which variant key each one uses (see
    /// FeaturesTester).
    /// </summary>
    public interface IAbTester
    {
        bool IsWindowTesting(WindowType id);

        string GetWindowKey(WindowType id);
    }
}
