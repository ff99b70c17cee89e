/*
 * Owns the saved special offers and merges them with the offers in the data tables. Deserialize
 * rebuilds offers from their saved info and state. After loading, or when loading is skipped,
 * RefreshOffers updates them from the table, drops those that cannot run, hooks their events and
 * starts them. It allows one active offer per type, suspends rivals while one is active, and
 * queues each activated type for FetchPendingOffers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows.Offers;
using GalraLio.Utils;

namespace GalraLio.MyGym.Logic.SpecialOffers
{
    public class SpecialOffersProvider : LogicComponent, IPersistent<SpecialOffersSaveModel>, IOffersProvider
    {
        private List<SpecialOffer> offers = new List<SpecialOffer>();
        /// <summary>
        /// May hold the same type more than once if several activations happen before a fetch.
        /// </summary>
        private readonly List<OfferType> pendingOffers = new List<OfferType>();

        [Inject] public DataTables DataTables { get; set; }

        public bool AnyAvailable
        {
            get { return offers.Any(offer => offer.IsActive); }
        }

        public List<OfferShopItem> ShopItems
        {
            get
            {
                return 
                    offers.SelectMany(offer => offer.ShopItems)
                          .NotNullOnly()
                          .ToList();
            }
        }

        public List<OfferType> FetchPendingOffers()
        {
            // Copies then clears, so each queued type is returned by one fetch only.
            var result = pendingOffers.ToList();
            pendingOffers.Clear();
            return result;
        }

        public List<IOffer> GetAvailableOffersByType(params OfferType[] types)
        {
            // An empty type list matches nothing.
            return
                offers.Where(offer => offer.IsActive && types.Contains(offer.Info.Type))
                               .Cast<IOffer>()
                               .ToList();
        }

        private void RefreshOffers()
        {
            var offersFromDataTable = DataTables.specialOffers;
            foreach (var balance in offersFromDataTable)
            {
                var offer = offers.FirstOrDefault(specialOffer => specialOffer.Id == balance.Id);
                if (offer == null)
                {
                    // A new table entry starts Waiting; a known one keeps its saved state and
                    // trigger progress.
                    offers.Add(new SpecialOffer(balance, SpecialOfferState.Waiting));
                    continue;
                }

                offer.UpdateInfo(balance);
            }

            // Injection comes before filtering because ShopItems needs the IAP store and binder.
            offers.ForEach(offer => Binder.injector.Inject(offer));

            // Kept offers run on this build, have at least one product the store knows, and are
            // either active or still listed in the table, so an active offer removed from the
            // table lasts until it completes.
            offers = offers.Where(offer => offer.IsAvailableForThisBuild)
                           .Where(offer => offer.ShopItems.Any())
                           .Where(offer => offer.IsActive || offersFromDataTable.Any(info => info.Id == offer.Id))
                           .ToList();

            foreach (var offer in offers)
            {
                offer.ActivationRequested += OnOfferActivationRequested;
                offer.OfferComplete += OnOfferComplete;
            }

            // Started only after event handlers are attached, since a trigger that is already
            // satisfied can request activation during Start.
            offers.ForEach(offer => offer.Start());
        }

        private void OnOfferComplete(SpecialOfferBase specialOffer)
        {
            var suspended = offers
                .Where(o => o.Type == specialOffer.Type && o.IsSuspended);
            
            foreach (var offer in suspended)
            {
                offer.Unsuspend();
            }
        }

        private void OnOfferActivationRequested(SpecialOfferBase offer)
        {
            // A request is refused while another offer of the same type is active.
            if (offers.Any(o => o.IsActive && o.Type == offer.Type))
            {
                return;
            }

            pendingOffers.Add(offer.Type);

            foreach (var o in offers)
            {
                if (o.Type != offer.Type)
                {
                    continue;
                }

                if (o == offer)
                {
                    continue;
                }

                o.Suspend();
            }

            // Approval comes last, after the type is queued and the others are suspended.
            offer.ApproveActivation();
        }

        protected override void CleanUp()
        {
            foreach (var offer in offers)
            {
                offer.ActivationRequested -= OnOfferActivationRequested;
                offer.OfferComplete -= OnOfferComplete;
                offer.Dispose();
            }
        }

        #region IPersistent

        Priority IPersistent.LoadPriority
        {
            get { return Priority.Low; }
        }

        void IPersistent.OnPreLoad()
        {
        }

        void IPersistent.OnLoaded(bool success)
        {
        }

        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            RefreshOffers();
        }

        /// <summary>
        /// Without a save, offers starts empty and every table entry is added as Waiting.
        /// </summary>
        void IPersistent.OnLoadSkipped()
        {
            RefreshOffers();
        }

        void IPersistent.InitDefaultData()
        {
        }

        SpecialOffersSaveModel IPersistent<SpecialOffersSaveModel>.Serialize()
        {
            return new SpecialOffersSaveModel
            {
                Offers = offers.Select(offer => offer.Save()).ToList(),
            };
        }

        bool IPersistent<SpecialOffersSaveModel>.Deserialize(SpecialOffersSaveModel obj)
        {
            // Saved state is restored as is; events and injection wait for RefreshOffers.
            offers = obj.Offers.Select(data => new SpecialOffer(data.OfferInfo, data.State)).ToList();

            return true;
        }

        #endregion
    }
}
