/*
 * Declares delegate types for session, moment, content, notification, modal, poptart and video
 * events, plus an interface that raises them. The interface accepts user details through set-only
 * properties and exposes the platform name and moment availability. It mirrors the events and
 * setters of IOffersPlatform. It adds onMomentAvailabilityChanged and IsMomentAvaialble, and calls
 * its platform property CurrentPlatformName instead of PlatformName.
 */
using System;

namespace GalraLio.MyGym.Core.Offers
{
    public delegate void SessionStartedEvent ();

    public delegate void SessionFailedToStartEvent (string errorMessage);

    public delegate void ContentEvent (Content content);

    public delegate void SaveMomentFinishedEvent (bool result);

    public delegate void SaveMomentFailedEvent (string errorMessage);

    public delegate void MomentAvailabilityChanged (bool state);

    public delegate void ShowNotificationEvent ();
    public delegate void ClickNotificationEvent ();
    public delegate void DismissNotificationEvent ();

    public delegate void ShowModalEvent ();
    public delegate void DismissModalEvent ();

    public delegate void ShowPoptartEvent ();
    public delegate void DismissPoptartEvent ();

    public delegate void VideoShowEvent ();
    public delegate void VideoDismissEvent ();
    public delegate void VideoFinishedEvent ();

    public interface IOffers
    {
        event SessionStartedEvent onSessionStarted;

        event SessionFailedToStartEvent onSessionFailedToStart;

        event SaveMomentFinishedEvent onSaveMomentFinished;

        event SaveMomentFailedEvent onSaveMomentFailed;

        event MomentAvailabilityChanged onMomentAvailabilityChanged;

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

        /// <summary>
        /// Birthday, UserId, UserEmail and Gender are set-only, so callers cannot read them back
        /// through this interface.
        /// </summary>
        DateTime Birthday { set; }

        string UserId { set; }

        string UserEmail { set; }

        /// <summary>
        /// This Gender is a string, not the Gender enum from the Friends namespace.
        /// </summary>
        string Gender { set; }

        string CurrentPlatformName { get; }

        bool IsMomentAvaialble { get; }

        void SaveMoment (string momentID);

        /// <summary>
        /// Overload that records a numeric value along with the moment id.
        /// </summary>
        void SaveMoment (string momentID, double value);

        void ShowPoptart ();
    }
}
