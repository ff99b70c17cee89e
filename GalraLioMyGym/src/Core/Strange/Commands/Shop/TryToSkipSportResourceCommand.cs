/*
 * Tries to skip the sport resource shown by the injected shop item view model, and clears the
 * item's lock with a NoLock when the result is Skipped.
 */
using System;
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.Locks;

namespace GalraLio.MyGym.Core.Strange.Commands.Shop
{
    public class TryToSkipSportResourceCommand : Command
    {
        [Inject]
        public SportResourcesShopItemViewModel ViewModel { get; set; }

        public override async void Execute()
        {
            var item = ViewModel.Data;
            var skipResult = await item.TrySkipAsync();
            // Any other skip result leaves the current lock in place.
            if (skipResult == Logic.Common.SkipLogic.SkipResult.Skipped)
            {
                ViewModel.Lock = new NoLock();
            }
        }
    }
}
