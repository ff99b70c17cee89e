/*
 * Contract for an offer identified by its view id.
 */
namespace GalraLio.MyGym.View.UI.Windows.Offers {
	public interface IOffer {
		string ViewId { get; }
	}
}
