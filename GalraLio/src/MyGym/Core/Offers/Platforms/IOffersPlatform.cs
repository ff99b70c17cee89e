/*
 * Platform-level offers contract built on the delegate types declared beside IOffers. It raises
 * the same events except onMomentAvailabilityChanged and takes the same set-only user details. It
 * has no moment-availability property.
 */
using System;

namespace GalraLio.MyGym.Core.Offers.Platforms
{
    // platform can only provide data and initialize systems
    public interface IOffersPlatform
    {
        event SessionStartedEvent onSessionStarted;

        event SessionFailedToStartEvent onSessionFailedToStart;

        event SaveMomentFinishedEvent onSaveMomentFinished;

        event SaveMomentFailedEvent onSaveMomentFailed;

        event ContentEvent onContent;

        event ShowNotificationEvent onShowNotification;
        event ClickNotificationEvent onClickNotification;
        event DismissNotificationEvent onDismissNotification;

        event ShowModalEvent onShowModal;
        event DismissModalEvent onDismissModal;

        event ShowPoptartEvent onShowPoptart;
        event DismissPoptartEvent onDismissPoptart;

        event VideoShowEvent onVideoShow;
        event VideoDismissEvent onVideoDismiss;
        event VideoFinishedEvent onVideoFinished;

        DateTime Birthday { set; }

        string UserId { set; }

        string UserEmail { set; }

        string Gender { set; }

        /// <summary>
        /// Named PlatformName here, while IOffers exposes the counterpart as CurrentPlatformName.
        /// </summary>
        string PlatformName { get; }

        void SaveMoment (string momentID);

        void SaveMoment (string momentID, double value);

        void ShowPoptart ();
    }
}
