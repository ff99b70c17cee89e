#region

using System.Collections.Generic;
using System.Threading.Tasks;
using Soomla.Traceback;
using strange.extensions.injector.api;
using UnityEngine;

#endregion

namespace GalraLio.MyGym.Core.Analytics.Platforms
{
    /// <summary>
    /// Second step of built-in Analytics initialization and
    /// settings games customization. 
    /// </summary>
    public sealed class SoomlaTracebackPlatform : IAnalyticsPlatform
    {
        [Inject]
        public SoomlaGlobalContext SoomlaGlobalContext { get; set; }

        private bool payingUserTrackPending = false;
        private bool payingUserTracked = false;

        /// <summary>
        /// Subscribes in the constructor. The handlers use SoomlaGlobalContext, so it must be
        /// injected before the controller raises either event.
        /// </summary>
        public SoomlaTracebackPlatform(IAnalyticsPlatformController controller)
        {
            controller.onSetCustomerId += OnSetCustomerId;
            controller.onSetInAppsCountEvent += OnSetInAppsCountEvent;
        }

        Task<bool> IAnalyticsPlatform.InitAsync()
        {
            // Nothing to prepare here; Traceback is initialized once a customer id arrives.
            return Task.FromResult(true);
        }

        private void OnSetCustomerId(string id)
        {
            // Second try to initialize CustomerID:
            // This is here due to PlayGames Authentification is not available sometimes inside game
            if (!SoomlaGlobalContext.IsInitialized && SoomlaGlobalContext.IsSupported)
            {
                // An empty id leaves Traceback uninitialized, so a later call can still try.
                if (!string.IsNullOrEmpty(id))
                {
                    // For example, id "abc" on Android gives "abc.Android".
                    string userId = string.Format("{0}.{1}", id, Application.platform.ToString());
                    Debug.Log(string.Format("Initializing Soomla Traceback. 2nd try, using our User Id: '{0}'...", userId));
                    SoomlaGlobalContext.Init(userId);
                    if (SoomlaGlobalContext.IsInitialized)
                    {
                        // Sends the paying-user tag that arrived before initialization.
                        if(payingUserTrackPending)
                        {
                            TrackPayingUser();
                            payingUserTrackPending = false;
                        } 
                    }
                }
            }
        }

        private void OnSetInAppsCountEvent(int count)
        {
            // A count of zero neither tags the user nor clears a pending tag.
            if (count > 0)
            {
                if (SoomlaGlobalContext.IsInitialized)
                {
                    TrackPayingUser();
                }
                else
                {
                    payingUserTrackPending = true;  // The first "paying time" this event could be fired earlier than Soomla could be initialized, so we register it
                }
            }
        }

        private void TrackPayingUser()
        {
            // The flag is per instance, so the tag is added at most once per platform object.
            if (!payingUserTracked)
            {
                List<string> tags = new List<string>();
                tags.Add("WasInApps");
                SoomlaTraceback.AddTags(tags);
                payingUserTracked = true; // Tags persists forever, so no need to re-post them anymore
            }
        }
    }
}
