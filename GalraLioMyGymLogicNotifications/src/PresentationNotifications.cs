using System;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Presentation.Base;
using UnifiedNotifications;

namespace GalraLio.MyGym.Logic.Notifications
{
    /// <summary>
    /// Presenter side of <see cref="LogicNotifications"/>: turns a reminder id into a local
    /// notification of the platform service. The id doubles as the localization key of the text,
    /// and any arguments (a character's name) are put into that text.
    /// </summary>
    public class PresentationNotifications : BasePresenter<PresentationNotifications, LogicNotifications>
    {
        public void ClearLocalNotifications()
        {
            UnifiedNotificationsService.ClearLocalNotifications();
        }

        public void CancelLocalNotification(string id, bool cancelPending, bool cancelShown)
        {
            UnifiedNotificationsService.CancelLocalNotification(id, cancelPending, cancelShown);
        }

        /// <summary>
        /// With cancelPrevious false, an earlier notification of the same id stays scheduled (the
        /// daily reminders share one id).
        /// </summary>
        public void SetNotification(string id, DateTime when, bool cancelPrevious, params object[] args)
        {
            var notification = UnifiedNotificationsService.CreateLocalNotification();
            if (notification == null)
            {
                return;
            }

            notification.Text = Loc.Get(id, args);
            UnifiedNotificationsService.ScheduleLocalNotification(id, when, notification, cancelPrevious);
        }
    }
}
