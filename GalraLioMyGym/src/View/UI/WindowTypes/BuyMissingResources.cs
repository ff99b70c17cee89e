/*
 * Marker type that identifies the buy-missing-resources window in window requests.
 */
namespace GalraLio.MyGym.View.UI.WindowTypes
{
    public class BuyMissingResources : WindowType
    {
    }
}
