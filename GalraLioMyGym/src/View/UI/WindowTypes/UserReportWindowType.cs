/*
 * Marker type that identifies the user report window in window requests.
 */
namespace GalraLio.MyGym.View.UI.WindowTypes
{
    public sealed class UserReportWindowType : WindowType
    {
    }
}
