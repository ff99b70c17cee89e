/*
 * Adds no members, so it carries only WindowViewModel's network, close and change-notification
 * behaviour.
 */
namespace GalraLio.MyGym.View.UI.Windows.General
{
	public class EmptyWinowViewModel : WindowViewModel
	{
	}
}
