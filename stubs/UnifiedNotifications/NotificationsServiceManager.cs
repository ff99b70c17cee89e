// Stand-in for the Unified Notifications plugin's platform layer (UnifiedNotifications and
// UnifiedNotifications.Private), under the game's own UnifiedNotificationsService facade: a desktop
// manager that keeps scheduled local notifications in memory and writes each one to the console
// when it is presented or scheduled (there is no system tray here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnifiedNotifications
{
    public interface ILocalNotification
    {
        string Title { get; set; }
        string Text { get; set; }
    }
}

namespace UnifiedNotifications.Private
{
    public interface INotificationsServiceManager
    {
        ILocalNotification CreateLocalNotification();
        void ScheduleLocalNotification(string id, DateTime when, ILocalNotification notification, bool cancelPrevious);
        void PresentLocalNotificationNow(string id, ILocalNotification notification);
        void CancelLocalNotification(string id, bool cancelPending, bool cancelShown);
        void ClearLocalNotifications(bool cancelPending, bool cancelShown);
    }

    public abstract class NotificationsServiceManagerBase : INotificationsServiceManager
    {
        /// <summary>The manager for this platform (the in-memory desktop one).</summary>
        public static INotificationsServiceManager Instantiate() { return new DesktopNotificationsServiceManager(); }

        public abstract ILocalNotification CreateLocalNotification();
        public abstract void ScheduleLocalNotification(string id, DateTime when, ILocalNotification notification, bool cancelPrevious);
        public abstract void PresentLocalNotificationNow(string id, ILocalNotification notification);
        public abstract void CancelLocalNotification(string id, bool cancelPending, bool cancelShown);
        public abstract void ClearLocalNotifications(bool cancelPending, bool cancelShown);
    }

    public sealed class DesktopNotificationsServiceManager : NotificationsServiceManagerBase
    {
        sealed class LocalNotification : ILocalNotification
        {
            public string Title { get; set; }
            public string Text { get; set; }
        }

        readonly List<KeyValuePair<string, KeyValuePair<DateTime, ILocalNotification>>> pending = new List<KeyValuePair<string, KeyValuePair<DateTime, ILocalNotification>>>();
        readonly List<string> shown = new List<string>();

        public IEnumerable<string> PendingIds { get { return pending.Select(p => p.Key).ToList(); } }

        public override ILocalNotification CreateLocalNotification() { return new LocalNotification(); }

        public override void ScheduleLocalNotification(string id, DateTime when, ILocalNotification notification, bool cancelPrevious)
        {
            if (cancelPrevious) pending.RemoveAll(p => p.Key == id);
            pending.Add(new KeyValuePair<string, KeyValuePair<DateTime, ILocalNotification>>(id, new KeyValuePair<DateTime, ILocalNotification>(when, notification)));
            Console.WriteLine("[Notifications] scheduled " + id + " at " + when.ToString("u") + ": " + Describe(notification));
        }

        public override void PresentLocalNotificationNow(string id, ILocalNotification notification)
        {
            shown.Add(id);
            Console.WriteLine("[Notifications] " + id + ": " + Describe(notification));
        }

        public override void CancelLocalNotification(string id, bool cancelPending, bool cancelShown)
        {
            if (cancelPending) pending.RemoveAll(p => p.Key == id);
            if (cancelShown) shown.RemoveAll(s => s == id);
        }

        public override void ClearLocalNotifications(bool cancelPending, bool cancelShown)
        {
            if (cancelPending) pending.Clear();
            if (cancelShown) shown.Clear();
        }

        static string Describe(ILocalNotification n)
        {
            return n == null ? "<empty>" : (n.Title + " - " + n.Text);
        }
    }
}
