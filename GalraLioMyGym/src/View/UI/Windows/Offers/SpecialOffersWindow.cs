/*
 * Shows the special offers window. The options say which offer types to show, and ParseOptions
 * passes that array to the view model. With no options, five offer types are requested. Clicks on
 * the background are ignored, so they do not trigger any action from this window.
 */
using GalraLio.MyGym.Logic.SpecialOffers;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI.Windows.Offers
{
    public class SpecialOffersWindow : Window<SpecialOffersViewModel, SpecialOffersWindowOptions>
    {
        public override LeanTweenType? TweenType => LeanTweenType.notUsed;

        public override WindowType Type => new SpecialOffers();

        protected override SpecialOffersWindowOptions DefaultOptions
        {
            get
            {
                // A new array is built on every read, so no caller can change the defaults another
                // caller gets.
                return new SpecialOffersWindowOptions
                {
                    Offers = new[]
                    {
                        OfferType.Season, OfferType.Generic, OfferType.Promo, OfferType.UnityPromo, OfferType.Remote
                    }
                };
            }
        }

        protected override void ParseOptions(SpecialOffersWindowOptions opts)
        {
            ViewModel.ShowOffers(opts.Offers);
        }

        /// <summary>
        /// The body is empty, so a background click does nothing here.
        /// </summary>
        public override void OnBackgroundClick()
        {
        }
    }

    public class SpecialOffersWindowOptions : IWindowOptions
    {
        public OfferType[] Offers { get; set; }
    }
}
