/*
 * View model for a rating prompt window, with six collaborators supplied through [Inject]
 * properties that raise change notifications. Its two actions are marked UsedImplicitly because
 * nothing in this code calls them directly. RateUs opens the store, logs an event, hides the
 * window and flags the profile. SendMail hides the window and then dispatches a support request
 * whose topic carries product, profile id and version.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.PlatformSpecific;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Windows.General
{
    /// <summary>
    /// Rating prompt: opens the store or starts a support mail, closing the window in both cases.
    /// </summary>
    public class RateUsViewModel : WindowViewModel
    {
        /// <summary>
        /// Backing fields stay null until injection sets them, and both actions use them without
        /// null checks.
        /// </summary>
        private IStoreOpener storeOpener;
        private IAnalytics analytics;
        private WindowHideRequest windowHideRequest;
        private ILogicPlayerProfile playerProfile;
        private LocallySavedData locallySavedData;
        private ContactSupportRequest contactSupportRequest;

        /// <summary>
        /// Every injected property passes its own name as a literal to OnPropertyChanged, so
        /// renaming a property means updating that string too.
        /// </summary>
        [Inject]
        public IStoreOpener StoreOpener
        {
            get { return storeOpener; }
            set
            {
                // Skips the change notification when the same instance is injected again.
                if (Equals(storeOpener, value)) return;
                storeOpener = value;
                OnPropertyChanged("StoreOpener");
            }
        }
        [Inject]
        public IAnalytics Analytics
        {
            get { return analytics; }
            set
            {
                if (Equals(analytics, value)) return;
                analytics = value;
                OnPropertyChanged("Analytics");
            }
        }
        [Inject]
        public WindowHideRequest WindowHideRequest
        {
            get { return windowHideRequest; }
            set
            {
                if (Equals(windowHideRequest, value)) return;
                windowHideRequest = value;
                OnPropertyChanged("WindowHideRequest");
            }
        }
        [Inject]
        public ILogicPlayerProfile PlayerProfile
        {
            get { return playerProfile; }
            set
            {
                if (Equals(playerProfile, value)) return;
                playerProfile = value;
                OnPropertyChanged("PlayerProfile");
            }
        }
        [Inject]
        public LocallySavedData LocallySavedData
        {
            get { return locallySavedData; }
            set
            {
                if (Equals(locallySavedData, value)) return;
                locallySavedData = value;
                OnPropertyChanged("LocallySavedData");
            }
        }

        [Inject]
        public ContactSupportRequest ContactSupportRequest
        {
            get { return contactSupportRequest; }
            set
            {
                if (Equals(contactSupportRequest, value)) return;
                contactSupportRequest = value;
                OnPropertyChanged("ContactSupportRequest");
            }
        }

        /// <summary>
        /// The profile flag is set last, so an exception from OpenStore, GameEvent or Dispatch
        /// leaves alreadyRateUs false.
        /// </summary>
        [UsedImplicitly]
        public void RateUs()
        {
            StoreOpener.OpenStore();
            Analytics.GameEvent("RateUS");
            WindowHideRequest.Dispatch();
            // Set after opening the store whether or not the player actually leaves a rating.
            PlayerProfile.alreadyRateUs = true;
        }

        [UsedImplicitly]
        public void SendMail()
        {
            // The window is closed before the support request is dispatched.
            WindowHideRequest.Dispatch();

            var userId = LocallySavedData.ProfileId;
            var topic = string.Format("{0} improvements (Player id: {1}, v{2})", Application.productName, userId != string.Empty ? userId : "<none>", Application.version);
            // Only a greeting is prefilled; the player writes the rest.
            var message = string.Format("Hello {0}!\n\n", Application.companyName);

            // Both texts travel in a single SupportRequest through the injected
            // ContactSupportRequest signal.
            ContactSupportRequest.Dispatch(new SupportRequest { Message = message, Topic = topic });
        }
    }
}
