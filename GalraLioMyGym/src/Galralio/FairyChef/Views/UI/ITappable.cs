/*
 * Contract for a UI element that takes taps, ranked by a Priority.
 */
namespace Galralio.FairyChef.Views.UI
{
    using GalraLio.MyGym.Logic.Serialization;

    public interface ITappable
    {
        Priority TapPriority { get; }
        bool OnTap();
    }
}
