/*
 * Signal carrying an InAppItem plus an Action callback, tagged Implements with
 * StrangeSignalBinder.
 */
using System;
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    [Implements(typeof(StrangeSignalBinder))]
    public class TryToBuyInAppItem : Signal<InAppItem, Action> { }
}
