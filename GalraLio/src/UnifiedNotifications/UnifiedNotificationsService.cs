/*
 * Static facade over a platform notification manager that is created lazily on first use. Each
 * public call is passed to that manager. If no manager could be created, the calls do nothing and
 * CreateLocalNotification returns null.
 */
using System;
using UnifiedNotifications.Private;
using UnityEngine;

namespace UnifiedNotifications
{
    public sealed class UnifiedNotificationsService
    {
        #region Public
        public static ILocalNotification CreateLocalNotification()
        {
            return manager != null ? manager.CreateLocalNotification() : null;
        }

        public static void ScheduleLocalNotification(string id, DateTime when, ILocalNotification notification, bool cancelPrevious = false)
        {
            if (manager != null)
            { 
                manager.ScheduleLocalNotification(id, when, notification, cancelPrevious);
            }
        }

        public static void PresentLocalNotificationNow(string id, ILocalNotification notification)
        {
            if (manager != null)
            {
                manager.PresentLocalNotificationNow(id, notification);
            }
        }

        public static void CancelLocalNotification(string id, bool cancelPending = true, bool cancelShown = true)
        {
            if (manager != null)
            {
                manager.CancelLocalNotification(id, cancelPending, cancelShown);
            }
        }

        public static void ClearLocalNotifications(bool cancelPending = true, bool cancelShown = true)
        {
            if (manager != null)
            {
                manager.ClearLocalNotifications(cancelPending, cancelShown);
            }
        }
        #endregion Public

        #region Private

        private static INotificationsServiceManager manager_;

        private static INotificationsServiceManager manager
        {
            get
            {
                // A null result leaves manager_ unset, so creation is tried again on the next
                // access.
                if (manager_ == null)
                {
                    manager_ = NotificationsServiceManagerBase.Instantiate();
                }
                return manager_;
            }
        }

        #endregion Private
    }
}
