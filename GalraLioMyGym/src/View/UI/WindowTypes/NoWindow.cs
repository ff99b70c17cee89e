/*
 * An empty WindowType subclass, told apart only by its runtime type.
 */
namespace GalraLio.MyGym.View.UI.WindowTypes
{
    public class NoWindow : WindowType
    {
    }
}
