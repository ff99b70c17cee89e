/*
 * Contract that looks up the Window prefab for a WindowType.
 */
namespace GalraLio.MyGym.View.UI.Windows {
    using General;

    public interface IWindowPrefabProvider {
        Window GetWindowById(WindowType id);
    }
}
