/*
 * A signal carrying a special offer together with its new SpecialOfferState.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.Logic.SpecialOffers;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class SpecialOfferStateChanged: Signal<SpecialOffer, SpecialOfferState>
    {
        
    }
}
