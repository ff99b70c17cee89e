/*
 * Contract for an offer view model with a view id and an OfferViewed event.
 */
namespace GalraLio.MyGym.View.UI.Windows.Offers {
	using System;

	public interface IOfferViewModel {
		string ViewId { get; }
		event Action OfferViewed;

		bool TryDestroying();
		/// <summary>
		/// Takes the next offer along with a callback that reports the offers window as closed.
		/// </summary>
		void Init(IOffer next, Action sendOffersWindowClosed);
	}
}
