/*
 * Picks one offers platform at start-up by scanning every loaded assembly for a class that
 * implements IOffersPlatform and has a public parameterless constructor. It then forwards the
 * game's calls and user details to that platform and re-raises the platform's events to the game's
 * listeners. The user detail setters remember the last value they forwarded, so an unchanged value
 * is not sent again. A moment becomes available when the platform reports a saved moment with a
 * true result, failures clear it, and ShowPoptart uses it up. With no platform, every call does
 * nothing.
 */
namespace GalraLio.MyGym.Core.Offers
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Reflection;

    using GalraLio.MyGym.Core.Network;
    using GalraLio.MyGym.Core.Offers.Platforms;

    using UnityEngine;

    using Debug = UnityEngine.Debug;

    // Offers loader hides the logic which platform is currently running and delegates all calls to it.
    public sealed class OffersManager : IOffers
    {
        #region Private Fields

        /// <summary>
        /// Init subscribes to this session's login event, so the session must be set before Init
        /// runs.
        /// </summary>
        [Inject]
        public Session Session { get; set; }

        // Construtor parameters list - used by all offers platforms.
        static readonly Type[] platformConstructorParameters = Type.EmptyTypes;

        // Current platform delegates all calls to.
        IOffersPlatform platform = null;

        // Events - forwarding platform's events to the game itself.
        public event SessionStartedEvent onSessionStarted;
        public event SessionFailedToStartEvent onSessionFailedToStart;
        public event SaveMomentFinishedEvent onSaveMomentFinished;
        public event SaveMomentFailedEvent onSaveMomentFailed;
        /// <summary>
        /// This class raises this event itself, each time IsMomentAvaialble is assigned; it is not
        /// forwarded from the platform.
        /// </summary>
        public event MomentAvailabilityChanged onMomentAvailabilityChanged;
        public event ContentEvent onContent;
        public event ShowNotificationEvent onShowNotification;
        public event ClickNotificationEvent onClickNotification;
        public event DismissNotificationEvent onDismissNotification;
        public event ShowModalEvent onShowModal;
        public event DismissModalEvent onDismissModal;
        public event ShowPoptartEvent onShowPoptart;
        public event DismissPoptartEvent onDismissPoptart;
        public event VideoShowEvent onVideoShow;
        public event VideoDismissEvent onVideoDismiss;
        public event VideoFinishedEvent onVideoFinished;

        // Cache default values - we don't want to set up unchanged properties.
        DateTime cachedBirthday = DateTime.MinValue;

        string cachedUserId = null;
        DateTime IOffers.Birthday
        {
            set
            {
                // The value is cached only when it is forwarded, so nothing is stored while
                // platform is null. Setting the same birthday twice sends it to the platform once.
                if (platform != null && cachedBirthday != value)
                    platform.Birthday = cachedBirthday = value;
            }
        }
        /// <summary>
        /// Public, unlike the other details, so OnLoginSuccess can assign it. The cache starts at
        /// null, so assigning null is never forwarded. Example: setting "42" and then "42" again
        /// reaches the platform once.
        /// </summary>
        public string UserId
        {
            set
            {
                if (platform != null && cachedUserId != value)
                    platform.UserId = cachedUserId = value;
            }
        }

        string cachedUserEmail = null;
        string IOffers.UserEmail
        {
            set
            {
                if (platform != null && cachedUserEmail != value)
                    platform.UserEmail = cachedUserEmail = value;
            }
        }

        string cachedGender = null;
        string IOffers.Gender
        {
            set
            {
                if (platform != null && cachedGender != value)
                    platform.Gender = cachedGender = value;
            }
        }

        #endregion

        #region IOffers implementation

        /// <summary>
        /// Used as the prefix in log messages, and empty while no platform is running.
        /// </summary>
        public string CurrentPlatformName => (platform == null) ? String.Empty : platform.PlatformName;

        bool momentAvaialble = false;
        public bool IsMomentAvaialble
        {
            get { return momentAvaialble; }
            // Raises the change event on every assignment, even when the new value equals the old
            // one.
            private set { momentAvaialble = value; onMomentAvailabilityChanged?.Invoke(value); }
        }

        #endregion

        #region Initialization

        [PostConstruct]
        public void Init()
        {
            // Try to determine current platform from all types that implement IOffersPlatform interface
            // and have a public parameterless constructor.
            var platformInterfaceType = typeof(IOffersPlatform);
            // Scans the types in every loaded assembly and excludes the interface itself, so only
            // implementing types remain.
            var platformTypes = AppDomain.CurrentDomain.GetAssemblies()
                                         .SelectMany(s => s.GetTypes())
                                         .Where(p => p != platformInterfaceType && platformInterfaceType.IsAssignableFrom(p));

            foreach (var platformType in platformTypes)
            {
                var constructorInfo = platformType.GetConstructor(platformConstructorParameters);
                if (constructorInfo != null)
                {
                    // Invoking with null arguments calls the parameterless constructor found
                    // above.
                    var instance = constructorInfo.Invoke(null);

                    // Instantiate platform and subscribe on eventts o avoid them loss on a platform deletion.
                    if (instance is IOffersPlatform && instance != null)
                    {
                        Debug.Log($"Offers platform {platformType.Name} instantiated.");

                        platform = instance as IOffersPlatform;
                        platform.onSessionStarted += OnSessionStarted;
                        platform.onSessionFailedToStart += OnSessionFailedToStart;
                        platform.onSaveMomentFinished += OnSaveMomentFinished;
                        platform.onSaveMomentFailed += OnSaveMomentFailed;
                        platform.onContent += OnContent;
                        platform.onShowNotification += OnShowNotification;
                        platform.onClickNotification += OnClickNotification;
                        platform.onDismissNotification += OnDismissNotification;
                        platform.onShowModal += OnShowModal;
                        platform.onDismissModal += OnDismissModal;
                        platform.onShowPoptart += OnShowPoptart;
                        platform.onDismissPoptart += OnDismissPoptart;
                        platform.onVideoShow += OnVideoShow;
                        platform.onVideoDismiss += OnVideoDismiss;
                        platform.onVideoFinished += OnVideoFinished;

                        // Only the first type that constructs is used, and the remaining types are
                        // never instantiated.
                        break;
                    }
                }
                else
                {
                    // Reached when the type has no public parameterless constructor.
                    Debug.Log($"Skipping offers platform {platformType.Name}: not supported or disabled.");
                }
            }

            if (platform == null)
            {
                Debug.LogWarning($"No Offers platform was instantiated - offers disabled.");
            }

            // Subscribed even when there is no platform, in which case the UserId setter ignores
            // the value.
            Session.onLoginSuccess += OnLoginSuccess;
        }

        #endregion

        #region Public Functions

        void IOffers.SaveMoment(string momentID)
        {
            platform?.SaveMoment(momentID);
        }

        void IOffers.SaveMoment(string momentID, double value)
        {
            platform?.SaveMoment(momentID, value);
        }

        /// <summary>
        /// Shows at most one poptart per available moment. The flag is cleared before the platform
        /// call, so a repeated call does nothing until the platform again reports a saved moment
        /// with a true result.
        /// </summary>
        void IOffers.ShowPoptart()
        {
            if (IsMomentAvaialble)
            {
                IsMomentAvaialble = false;
                platform?.ShowPoptart();
            }
        }

        #endregion

        #region Event Handlers

        void OnSessionStarted()
        {
            onSessionStarted?.Invoke();
        }

        void OnSessionFailedToStart(string errorMessage)
        {
            DebugLogWarning($"OnSessionFailedToStart: Message: '{errorMessage}'.");
            // A failed session leaves no moment to show, so any pending availability is dropped
            // before listeners hear of the failure.
            IsMomentAvaialble = false;
            onSessionFailedToStart?.Invoke(errorMessage);
        }

        void OnSaveMomentFinished(bool result)
        {
            // Only a true result makes a moment available, while false leaves the current state
            // and is still passed on. Example: the platform reports true, the flag becomes true
            // and listeners get true, and ShowPoptart later sets it back to false.
            if (result)
                IsMomentAvaialble = result;

            onSaveMomentFinished?.Invoke(result);
        }

        void OnSaveMomentFailed(string errorMessage)
        {
            DebugLogWarning($"OnSaveMomentFailed: Message: '{errorMessage}'.");
            // Clearing the flag here stops ShowPoptart from acting on a moment that failed to
            // save.
            IsMomentAvaialble = false;
            onSaveMomentFailed?.Invoke(errorMessage);
        }

        void OnContent(Content content)
        {
            onContent?.Invoke(content);
        }

        void OnShowNotification()
        {
            onShowNotification?.Invoke();
        }

        void OnDismissNotification()
        {
            onDismissNotification?.Invoke();
        }

        void OnClickNotification()
        {
            onClickNotification?.Invoke();
        }

        void OnShowModal()
        {
            onShowModal?.Invoke();
        }

        void OnDismissModal()
        {
            onDismissModal?.Invoke();
        }

        void OnShowPoptart()
        {
            onShowPoptart?.Invoke();
        }

        void OnDismissPoptart()
        {
            onDismissPoptart?.Invoke();
        }

        void OnVideoShow()
        {
            onVideoShow?.Invoke();
        }

        void OnVideoFinished()
        {
            onVideoFinished?.Invoke();
        }

        void OnVideoDismiss()
        {
            onVideoDismiss?.Invoke();
        }

        #endregion

        #region Logging

        /// <summary>
        /// The compiler drops calls to this method unless DEBUG is defined, whereas warnings below
        /// are always logged.
        /// </summary>
        [Conditional("DEBUG")]
        void DebugLog(string message)
        {
            Debug.Log($"[Offers ({CurrentPlatformName})]: {message}");
        }

        void DebugLogWarning(string message)
        {
            Debug.LogWarning($"[Offers ({CurrentPlatformName})]: {message}");
        }

        #endregion

        #region Event Handlers

        private void OnLoginSuccess(LoginData loginData)
        {
            // Goes through the cached setter, so a later login with the same profileId is not
            // forwarded again.
            UserId = loginData.profileId;
        }

        #endregion
    }
}
