/*
 * Window options that carry an array of offer types for a special offers window.
 */
using GalraLio.MyGym.Logic.SpecialOffers;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI.Windows.Offers
{
    public class SpecialOffersWindowOptions : IWindowOptions
    {
        public OfferType[] Offers { get; set; }
    }
}
