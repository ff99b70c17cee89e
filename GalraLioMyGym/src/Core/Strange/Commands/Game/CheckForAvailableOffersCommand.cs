/*
 * Opens the special-offers window when any offers are pending, and keeps the command retained
 * until OffersWindowClosed fires; with no offers it returns and finishes at once.
 */
using System.Linq;
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.SpecialOffers;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.Offers;

namespace GalraLio.MyGym.Core.Strange.Commands.Game
{
    public class CheckForAvailableOffersCommand : Command
    {
        [Inject]
        public IOffersProvider SpecialOffers { get; set; }

        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

        [Inject]
        public OffersWindowClosed OffersWindowClosed { get; set; }

        private GUIRoot gui;

        public override void Execute()
        {
            var pendingOffers = SpecialOffers.FetchPendingOffers();

            if (!pendingOffers.Any())
            {
                return;
            }

            // Retain comes before the dispatch so the command is still alive when the close signal
            // arrives; AddOnce drops the listener after its first call, so no removal is needed.
            Retain();
            OffersWindowClosed.AddOnce(OnWindowClosed);
            WindowWithOptionsRequest.Dispatch(new View.UI.WindowTypes.SpecialOffers(), new SpecialOffersWindowOptions()
            {
                Offers = pendingOffers.ToArray()
            });
        }

        private void OnWindowClosed()
        {
            Release();
        }
    }
}
