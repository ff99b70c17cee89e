/*
 * Opens the in-app purchase success window for the injected item only when no such window is
 * already present, so a second dispatch while one is shown does nothing.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.WindowTypes;
using strange.extensions.command.impl;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Shop
{
    public class OpenIapSuccessfullWindowIfItDoesntExist : Command
    {
        [Inject] public InAppItem Item { get; set; }
        [Inject] public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

        public override void Execute()
        {
            // FindObjectOfType returns only active objects, so a window that exists but is
            // inactive does not stop a new one from being opened.
            InAppSuccessfulWindowViewModel window =
                Object.FindObjectOfType<InAppSuccessfulWindowViewModel>();

            if (window != null) return;

            // The InApp instance selects the window type, and the options carry the item the
            // window shows.
            WindowWithOptionsRequest.Dispatch(new InApp(),
                new InAppWindowOptions
                {
                    Item = Item
                });
        }
    }
}
