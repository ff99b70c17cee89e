/*
 * Shows available special offers of the requested types one after another inside this window, and
 * hides the window when none are left. ShowOffers fills a queue from the injected provider.
 * TryShowNextOffer takes the head of the queue, resolves a prefab for it and instantiates it as a
 * child. The offer's OfferViewed event feeds back into CloseOffer, which advances to the next
 * offer. A prefab is chosen by the offer's ViewId in this order: a remote asset bundle listed in
 * the data tables, then a matching serialized custom prefab, then the generic prefab.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine.Networking;
using JetBrains.Annotations;
using Newtonsoft.Json.Serialization;
using UnityWeld.Binding;
using strange.extensions.pool.impl;
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.SpecialOffers;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI.Windows.Offers
{
    [UnityWeld.Binding.Binding]
    public class SpecialOffersViewModel : WindowViewModel
    {
        [Inject]
        public IOffersProvider SpecialOffers
        {
            get => specialOffers;
            set
            {
                if (Equals(specialOffers, value))
                    return;

                specialOffers = value;
                OnPropertyChanged(nameof(SpecialOffers));
            }
        }
        
        [Inject]
        public WindowHideRequest WindowHideRequest
        {
            get => windowHideRequest;
            set
            {
                if (Equals(windowHideRequest, value))
                    return;

                windowHideRequest = value;
                OnPropertyChanged(nameof(WindowHideRequest));
            }
        }
        
        [Inject]
        public OffersWindowClosed OffersWindowClosed
        {
            get => offersWindowClosed;
            set
            {
                if (Equals(offersWindowClosed, value))
                    return;

                offersWindowClosed = value;
                OnPropertyChanged(nameof(OffersWindowClosed));
            }
        }
        
        /// <summary>
        /// Offers still to be shown, in display order. Index 0 is taken next.
        /// </summary>
        private List<IOffer> offersQueue = new List<IOffer>();

        private IOffersProvider specialOffers;
        private WindowHideRequest windowHideRequest;
        private OffersWindowClosed offersWindowClosed;

        [SerializeField, JetBrains.Annotations.EditorAssigned]
        protected OfferViewModel genericOfferPrefab;
        [SerializeField, JetBrains.Annotations.EditorAssigned]
        protected List<strange.extensions.mediation.impl.View> customOfferPrefabs;
        private bool isWaitingForDownloadToComplete;
        private IOfferViewModel currentOffer;

        [Binding]
        public bool IsWaitingForDownloadToComplete
        {
            get => isWaitingForDownloadToComplete;
            set
            {
                if (isWaitingForDownloadToComplete == value)
                    return;
                
                isWaitingForDownloadToComplete = value;
                OnPropertyChanged(nameof(IsWaitingForDownloadToComplete));
            }
        }

        public void ShowOffers(OfferType[] offers)
        {
            // Replaces any offers still queued rather than appending to them.
            offersQueue = SpecialOffers.GetAvailableOffersByType(offers);
            TryShowNextOffer();
        }

        public void CloseOffer()
        {
            // if there is an offer opened
            if (currentOffer != null)
            {
                // The handler is detached only when the offer reports that it was destroyed. The
                // next offer is attempted either way.
                if (currentOffer.TryDestroying())
                {
                    
                    currentOffer.OfferViewed -= CloseOffer;
                }
            }

            TryShowNextOffer();
        }

        private async void TryShowNextOffer()
        {
            // An empty queue ends the sequence: the window is asked to hide and the closed signal
            // is sent.
            if (!offersQueue.Any())
            {
                WindowHideRequest.Dispatch();
                SendOffersWindowClosed();
                return;
            }

            IOffer next = offersQueue[0];
            // The offer is removed before the download starts, so a failing offer is not retried.
            offersQueue.RemoveAt(0);
            IsWaitingForDownloadToComplete = true;
            GameObject prefab;
            try
            {
                // A null result from prefab lookup, such as a bundle asset that is not a
                // GameObject, falls back to the generic prefab.
                prefab = await ChooseViewModelFor(next) ?? genericOfferPrefab.gameObject;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                // A failed download or load is logged and the next queued offer is tried, so one
                // broken offer does not stop the others.
                TryShowNextOffer();
                return;
            }
            finally
            {
                IsWaitingForDownloadToComplete = false;
            }

            // The download can finish after the window was closed or this component was destroyed.
            // Unity's overloaded boolean check catches the destroyed case, and nothing is
            // instantiated then.
            if (IsClosed || !this)
                return;

            currentOffer = UnityEngine.Object.Instantiate(prefab, transform, false).GetComponent<IOfferViewModel>();
            // The offer gets SendOffersWindowClosed as its callback, so it can report the window
            // as closed on its own.
            currentOffer.Init(next, SendOffersWindowClosed);
            currentOffer.OfferViewed += CloseOffer;
        }

        private async Task<GameObject> ChooseViewModelFor(IOffer offer)
        {
            // Offers without a ViewId always use the generic prefab.
            if (offer.ViewId == null)
            {
                return genericOfferPrefab.gameObject;
            }
            
            FirebaseSpecialOfferStorage offerStorage =
                DataTables.instance.specialOffersStorage.FirstOrDefault(storage => storage.OfferId == offer.ViewId);
            if (offerStorage != null)
            {
                return await ChooseViewModelFromFirebaseStorage(offerStorage);
            }

            IOfferViewModel prefab = customOfferPrefabs.OfType<IOfferViewModel>().FirstOrDefault(model => model.ViewId == offer.ViewId);
            return (prefab as MonoBehaviour)?.gameObject ?? genericOfferPrefab.gameObject;
        }

        private async Task<GameObject> ChooseViewModelFromFirebaseStorage(FirebaseSpecialOfferStorage offerStorage)
        {
            // The offer version is passed as the bundle version, so Unity's cache reuses a
            // downloaded bundle until that number changes. A CRC of 0 skips the checksum check.
            UnityWebRequest request = UnityWebRequestAssetBundle.GetAssetBundle(offerStorage.FirebaseStorageLink, offerStorage.OfferVersion, 0);
            await request.SendWebRequest();
            Debug.Log("[Special Offer Remote]: Downloaded asset bundle");
            AssetBundle assetBundle = DownloadHandlerAssetBundle.GetContent(request);
            
            AssetBundleRequest loadedWindow = assetBundle.LoadAssetAsync<UnityEngine.Object>(offerStorage.WindowName);
            
            await loadedWindow;
            Debug.Log($"[Special Offer Remote]: Loaded window, returning asset {offerStorage.WindowName}");
            
            // Passing false unloads the bundle data but keeps already loaded objects, so the
            // returned asset stays usable.
            assetBundle.Unload(false);

            // Returns null when the named asset is not a GameObject.
            return loadedWindow.asset as GameObject;
        }

        private void SendOffersWindowClosed()
        {
            OffersWindowClosed.Dispatch();
        }
    }
}
