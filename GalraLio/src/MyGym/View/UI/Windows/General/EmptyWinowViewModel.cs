/*
 * A window view model that adds nothing to its base class.
 */
namespace GalraLio.MyGym.View.UI.Windows.General
{
	public class EmptyWinowViewModel : WindowViewModel
	{
	}
}
