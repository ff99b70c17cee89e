/*
 * Contract for any view that can report the WindowType it belongs to.
 */
namespace GalraLio.MyGym.View.UI.Base {
    using UI;

    public interface IWindowTypeProvider {
        WindowType Type { get; }
    }
}
