/*
 * Adds nothing to SelectionBorder; it only gives that pulsing border its own type.
 */
namespace GalraLio.MyGym.View.Selections
{
    public class FloorSelectionBorder : SelectionBorder
    {
    }
}
