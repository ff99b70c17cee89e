/*
 * Signal carrying a special offer and an Action callback.
 */
using System;
using strange.extensions.signal.impl;
using GalraLio.MyGym.Logic.SpecialOffers;

namespace GalraLio.MyGym.Core.Strange.Signals
{
	[Implements]
	public class TryToBuyInGameOffer : Signal<SpecialOffer, Action>
	{
	}
}
