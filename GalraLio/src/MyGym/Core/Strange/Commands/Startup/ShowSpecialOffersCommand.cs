/*
 * In main mode, when any special offer is available, fetches the pending offers and requests the
 * special-offers window. The command stays retained until a window closes. Outside main mode, or
 * with no offers available, it finishes at once.
 */
using System;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.SpecialOffers;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.Core.Strange.Signals;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup {
    public class ShowSpecialOffersCommand : strange.extensions.command.impl.Command {
        #region Constructor
        public ShowSpecialOffersCommand() {
        }
        #endregion // Constructor

        #region Injections
        [Inject]
        public Game Game { get; set; }

        [Inject]
        public ISpecialOffersProvider SpecialOffers { get; set; }

        [Inject]
        public WindowRequestSignal WindowRequest { get; set; }
        #endregion // Injections

        #region Api
        /// <summary>
        /// Holds the GUIRoot found in Execute so the handler can unsubscribe from the same window
        /// manager.
        /// </summary>
        private GUIRoot gui;
        public override void Execute() {
            if ( !this.Game.IsInMainMode ) {
                return;
            }

            if ( this.SpecialOffers.AnyAvailable ) {
                this.Retain();

                this.SpecialOffers.FetchPendingOffers();

                this.gui = UnityEngine.Object.FindObjectOfType< GUIRoot >();
                this.gui.windows.OnWindowCloseEvent += this.OnWindowClosed;
                this.WindowRequest.Dispatch( WindowTypes.SpecialOffers );
            }
        }
        #endregion // Api

        #region Handlers
        /// <summary>
        /// Runs on the first window close of any type, because the type is not checked. It then
        /// unsubscribes and releases the command, so it acts only once.
        /// </summary>
        private void OnWindowClosed( WindowTypes type ) {
            this.gui.windows.OnWindowCloseEvent -= this.OnWindowClosed;
            this.Release();
        }
        #endregion // Handlers
    }
}
