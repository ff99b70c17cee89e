/*
 * Owns the list of special offers, loading them from the save and merging them with the offer
 * table in DataTables. Offers ask for activation through an event, and the provider approves only
 * when no other offer of that type is active. On approval it suspends the other offers of that
 * type and queues the type for FetchPendingOffers. After a load or a skipped load, RefreshOffers
 * injects, filters, hooks and starts the offers, and CleanUp unhooks and disposes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using strange.extensions.context.api;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Logic.SpecialOffers
{
    public class SpecialOffersProvider : LogicComponent,
        IPersistent<SpecialOffersSaveModel>,
        ISpecialOffersProvider
    {
        private List<SpecialOffer> offers = new List<SpecialOffer>();

        private readonly List<OfferType> pendingOffers = new List<OfferType>();

        public bool AnyAvailable => offers.Any(offer => offer.IsActive);

        /// <summary>
        /// Builds new shop items on each access; an offer whose product info is missing gives a
        /// null entry.
        /// </summary>
        public List<OfferShopItem> ShopItems =>
            offers.Select(offer => offer.ShopItem).ToList();

        /// <summary>
        /// Returns a copy and clears the queue, so each queued type is handed out once.
        /// </summary>
        public List<OfferType> FetchPendingOffers()
        {
            List<OfferType> offers = pendingOffers.ToList();
            pendingOffers.Clear();
            return offers;
        }

        public List<SpecialOffer> GetAvailableOffersByType(params OfferType[] types)
        {
            return offers.Where(offer => offer.IsActive && types.Contains(offer.Info.Type)).ToList();
        }


        /// <summary>
        /// Offers are injected before filtering because the ShopItem filter needs the injected
        /// store, and handlers are attached only to offers that survive. An offer missing from the
        /// table is kept only while active. For example, a saved Waiting offer whose id was removed
        /// is dropped, while an Activated one stays.
        /// </summary>
        private void RefreshOffers()
        {
            var balances = DataTables.instance.specialOffers;

            foreach (SpecialOfferInfo balance in balances)
            {
                SpecialOffer offer = offers.FirstOrDefault(specialOffer => specialOffer.Id == balance.Id);

                if (offer == null)
                    offers.Add(new SpecialOffer(balance, SpecialOfferState.Waiting));
                else
                    offer.UpdateInfo(balance);
            }

            offers.ForEach(offer => Binder.injector.Inject(offer)); 
            
            offers = offers
                .Where(offer => offer.IsAvailableForThisBuild)
                .Where(offer => offer.ShopItem != null)
                .Where(offer => offer.IsActive || balances.Any(info => info.Id == offer.Id))
                .ToList();

            foreach (SpecialOffer offer in offers)
            {
                offer.ActivationRequested += OnOfferActivationRequested;
                offer.OfferComplete += OnOfferComplete;
            }

            offers.ForEach(offer => offer.Start());
        }

        /// <summary>
        /// Any completion, whether a purchase or outdating, lifts suspension from the other offers
        /// of the same type.
        /// </summary>
        private void OnOfferComplete(SpecialOffer specialOffer)
        {
            foreach (SpecialOffer offer in 
                offers.Where(o => o.Type == specialOffer.Type && o.IsSuspended))
            {
                offer.Unsuspend();
            }
        }

        /// <summary>
        /// A request is ignored while another offer of the same type is active, so at most one
        /// offer per type is approved at a time.
        /// </summary>
        private void OnOfferActivationRequested(SpecialOffer offer)
        {
            if (offers.Any(o => o.IsActive && o.Type == offer.Type))
                return;
            
            pendingOffers.Add(offer.Type);

            foreach (SpecialOffer o in offers)
            {
                if (o.Type == offer.Type && o != offer)
                    o.Suspend();
            }
            
            offer.ApproveActivation();
        }

        protected override void CleanUp()
        {
            foreach (SpecialOffer offer in offers)
            {
                offer.ActivationRequested -= OnOfferActivationRequested;
                offer.OfferComplete -= OnOfferComplete;
                offer.Dispose();
            }
        }
        
        #region Save / Load

        Priority IPersistent.LoadPriority => Priority.Low;

        void IPersistent.OnPreLoad() { }
        void IPersistent.OnLoaded(bool success) { }

        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            RefreshOffers();
        }

        void IPersistent.OnLoadSkipped()
        {
            RefreshOffers();
        }

        void IPersistent.InitDefaultData() { }

        SpecialOffersSaveModel IPersistent<SpecialOffersSaveModel>.Serialize()
        {
            return new SpecialOffersSaveModel
            {
                Offers = offers.Select(offer => offer.Save()).ToList()
            };
        }

        /// <summary>
        /// Rebuilds offers from saved info and state only. Injection, filtering and subscriptions
        /// wait for RefreshOffers in OnPostLoad or OnLoadSkipped.
        /// </summary>
        bool IPersistent<SpecialOffersSaveModel>.Deserialize(SpecialOffersSaveModel obj)
        {
            offers = obj.Offers.Select(data => new SpecialOffer(data.OfferInfo, data.State)).ToList();
            return true;
        }

        #endregion
    }
}
