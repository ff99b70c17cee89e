/*
 * Shows the special offers window at startup and holds the sequence until a window closes. It does
 * nothing unless the game is in main mode, some offer is available and no-promo debug mode is off.
 * Otherwise it hides the splash, fetches pending offers, subscribes to the GUI window-close event
 * and requests the window.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.SpecialOffers;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;
using strange.extensions.command.impl;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    public class ShowSpecialOffersCommand : Command
    {
        [Inject]
        public Logic.Core.Game Game { get; set; }

        [Inject]
        public IOffersProvider SpecialOffers { get; set; }

        [Inject]
        public WindowRequestSignal WindowRequest { get; set; }

        [Inject]
        public ISplash Splash { get; set; }

        GUIRoot gui;

        public override void Execute()
        {
            if (!Game.IsInMainMode || !SpecialOffers.AnyAvailable || Logic.LocalDebugData.NoPromoMode)
            {
                return;
            }

            Retain();

            Splash.Hide(null);

            SpecialOffers.FetchPendingOffers();
            
            gui = Object.FindObjectOfType<GUIRoot>();
            // The subscription has to be in place before the request is dispatched, so a close
            // cannot be missed.
            gui.windows.OnWindowCloseEvent += OnWindowClosed;

            WindowRequest.Dispatch(new SpecialOffers());
        }

        /// <summary>
        /// Any window type closing releases the command; unsubscribing first keeps later closes
        /// from calling Release again.
        /// </summary>
        void OnWindowClosed(WindowType type)
        {
            gui.windows.OnWindowCloseEvent -= OnWindowClosed;
            Release();
        }
    }
}
