/*
 * Signal carrying a SpecialOfferBase together with a SpecialOfferState.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.Logic.SpecialOffers;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class SpecialOfferStateChanged : Signal<SpecialOfferBase, SpecialOfferState>
    {
        
    }
}
