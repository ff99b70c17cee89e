namespace GalraLio.MyGym.Core.Offers.Platforms
{
    using System;
    using UnityEngine;

    /// <summary>
    /// Offer wrapper around Kiip specific calls.
    /// </summary>
    public sealed class KiipOffersPlatform : IOffersPlatform
    {
        #region IOffersPlatform events

        public event SessionStartedEvent onSessionStarted;
        public event SessionFailedToStartEvent onSessionFailedToStart;
        public event SaveMomentFinishedEvent onSaveMomentFinished;
        public event SaveMomentFailedEvent onSaveMomentFailed;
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

        #endregion // IOffersPlatform events.

        /// <summary>
        /// Constructor.
        /// </summary>
        public KiipOffersPlatform()
        {
            // Subscribes to Kiip's static events and never unsubscribes, so each instance stays
            // reachable from Kiip and every further instance forwards every callback once more;
            // create one per session.
            Kiip.sessionStartedEvent += this.OnSessionStarted;
            Kiip.sessionFailedToStartEvent += this.OnSessionFailedToStart;
            Kiip.onSaveMomentFinishedEvent += this.OnSaveMomentFinished;
            Kiip.onSaveMomentFailedEvent += this.OnSaveMomentFailed;
            Kiip.onContentEvent += this.OnContent;
            Kiip.onShowNotificationEvent += this.OnShowNotification;
            Kiip.onClickNotificationEvent += this.OnClickNotification;
            Kiip.onDismissNotificationEvent += this.OnDismissNotification;
            Kiip.onShowModalEvent += this.OnShowModal;
            Kiip.onDismissModalEvent += this.OnDismissModal;
            Kiip.onShowPoptartEvent += this.OnShowPoptart;
            Kiip.onDismissPoptartEvent += this.OnDismissPoptart;
            Kiip.onVideoShowEvent += this.OnVideoShow;
            Kiip.onVideoDismissEvent += this.OnVideoDismiss;
            // The Kiip video-finished event is routed to OnVideoFinishedEvent, whose name differs
            // from the other handlers; rename both together.
            Kiip.onVideoFinishedEvent += this.OnVideoFinishedEvent;
        }

        #region IOffersPlatform Implementation

        /// <summary>
        /// Set birthday property for proper segmentation.
        /// </summary>
        DateTime IOffersPlatform.Birthday
        {
            set
            {
                // Setting a segmentation property before Kiip.instance exists drops the value
                // silently, with no queue or later retry, so callers must set these after the Kiip
                // instance is created.
                if (Kiip.instance != null)
                {
                    Kiip.instance.birthday = value;
                }
            }
        }

        /// <summary>
        /// Set user id property for proper segmentation.
        /// </summary>
        String IOffersPlatform.UserId
        {
            set
            {
                if (Kiip.instance != null)
                {
                    Kiip.instance.userId = value;
                }
            }
        }

        /// <summary>
        /// Set user email property for proper segmentation.
        /// </summary>
        String IOffersPlatform.UserEmail
        {
            set
            {
                if (Kiip.instance != null)
                {
                    Kiip.instance.email = value;
                }
            }
        }

        /// <summary>
        /// Set gender property for proper segmentation.
        /// </summary>
        String IOffersPlatform.Gender
        {
            set
            {
                if (Kiip.instance != null)
                {
                    Kiip.instance.gender = value;
                }
            }
        }

        /// <summary>
        /// Returns the name of the platform (for debugging purposes).
        /// </summary>
        String IOffersPlatform.PlatformName
        {
            get
            {
                // Constant label used only to identify this platform in diagnostics.
                return "Kiip";
            }
        }

        /// <summary>
        /// Request a moment to be saved.
        /// This can trigger content to be unlocked, so result of the operation 
        /// will come on a separate callback, SaveMomentFinished.
        /// </summary>
        void IOffersPlatform.SaveMoment(String momentID)
        {
            // Returns before the save completes; the outcome arrives later through
            // onSaveMomentFinished or onSaveMomentFailed, and unlocked rewards through onContent.
            Kiip.saveMoment(momentID);
        }

        /// <summary>
        /// Request a moment to be saved.
        /// This can trigger content to be unlocked, so result of the operation 
        /// will come on a separate callback, SaveMomentFinished.
        /// </summary>
        void IOffersPlatform.SaveMoment(String momentID, Double value)
        {
            // Same as the single-argument overload, with a numeric value passed through unchanged
            // to Kiip.
            Kiip.saveMoment(momentID, value);
        }

        /// <summary>
        /// Show Poptart.
        /// </summary>
        void IOffersPlatform.ShowPoptart()
        {
            // Only asks Kiip to show a poptart; whether it appears is reported through
            // onShowPoptart and onDismissPoptart.
            Kiip.showPoptart();
        }

        #endregion // IOffersPlatform Implementation.

        #region Kiip Handlers Methods

        /// <summary>
        /// Called when Kiip is sucessfully intilized.
        /// </summary>
        private void OnSessionStarted()
        {
            // Each handler reads the event field and invokes it in two steps, so an unsubscribe on
            // another thread between them can leave a null delegate; Kiip callbacks are expected
            // on one thread.
            if (this.onSessionStarted != null)
                this.onSessionStarted();
        }

        /// <summary>
        /// Called when Kiip fails to initialize.
        /// </summary>
        private void OnSessionFailedToStart(String errorMessage)
        {
            // Passes Kiip's error text through unchanged; no retry happens here, so listeners
            // decide whether to try again.
            if (this.onSessionFailedToStart != null)
                this.onSessionFailedToStart(errorMessage);
        }

        /// <summary>
        /// Called when SaveMoment operation finished.
        /// </summary>
        private void OnSaveMomentFinished(bool result)
        {
            // The boolean is Kiip's result as given; failures with an error message arrive
            // separately on onSaveMomentFailed.
            if (this.onSaveMomentFinished != null)
                this.onSaveMomentFinished(result);
        }

        /// <summary>
        /// Called when SaveMoment operation fails.
        /// </summary>
        private void OnSaveMomentFailed(String errorMessage)
        {
            if (this.onSaveMomentFailed != null)
                this.onSaveMomentFailed(errorMessage);
        }

        /// <summary>
        /// Called when a saving of a moment triggered content.
        /// </summary>
        private void OnContent(Kiip.Content content)
        {
            if (this.onContent != null)
                this.onContent(new Content(content.momentId, content.quantity, content.transactionId, content.signature));
        }

        /// <summary>
        /// Called when a Kiip notification is displayed.
        /// </summary>
        private void OnShowNotification()
        {
            if (this.onShowNotification != null)
                this.onShowNotification();
        }

        /// <summary>
        /// Called when a Kiip notification is dismissed.
        /// </summary>
        private void OnDismissNotification()
        {
            if (this.onDismissNotification != null)
                this.onDismissNotification();
        }

        /// <summary>
        /// Called when a Kiip notification is clicked
        /// </summary>
        private void OnClickNotification()
        {
            if (this.onClickNotification != null)
                this.onClickNotification();
        }

        /// <summary>
        /// Called when a Kiip modal is displayed.
        /// </summary>
        private void OnShowModal()
        {
            if (this.onShowModal != null)
                this.onShowModal();
        }

        /// <summary>
        /// Called when a Kiip modal is dismissed.
        /// </summary>
        private void OnDismissModal()
        {
            if (this.onDismissModal != null)
                this.onDismissModal();
        }

        /// <summary>
        /// Called when a Kiip poptart is displayed.
        /// </summary>
        private void OnShowPoptart()
        {
            if (this.onShowPoptart != null)
                this.onShowPoptart();
        }

        /// <summary>
        /// Called when a Kiip poptart is dismissed.
        /// </summary>
        private void OnDismissPoptart()
        {
            if (this.onDismissPoptart != null)
                this.onDismissPoptart();
        }

        /// <summary>
        /// Called when a Kiip video is displayed.
        /// </summary>
        private void OnVideoShow()
        {
            if (this.onVideoShow != null)
                this.onVideoShow();
        }

        /// <summary>
        /// Called when a Kiip video is dismissed.
        /// </summary>
        private void OnVideoDismiss()
        {
            if (this.onVideoDismiss != null)
                this.onVideoDismiss();
        }

        /// <summary>
        /// Called when a Kiip video is finished.
        /// </summary>
        private void OnVideoFinishedEvent()
        {
            if (this.onVideoFinished != null)
                this.onVideoFinished();
        }

        #endregion // Kiip Handlers Methods.
    }
}
