// Stands in for the device's local-notification plugin: keeps the scheduled notifications as the device would.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

public class LocalNotification
{
    public class Notification
    {
        public int id;
        public long delaySeconds;
        public DateTime fireTime;
        public string message;
        public string title;
    }

    static Dictionary<int, Notification> _pending = new Dictionary<int, Notification>();

    /// <summary>
    /// The scheduled notifications by id; a notification stays here until it is cancelled.
    /// </summary>
    public static readonly IReadOnlyDictionary<int, Notification> Pending = new ReadOnlyDictionary<int, Notification>(_pending);

    public static bool Initialized { get; private set; }

    public static void Init()
    {
        Initialized = true;
    }

    /// <summary>
    /// A new notification with the id of a pending one replaces it, as on the device.
    /// </summary>
    public static void SendNotification(int id, int delaySeconds, string message, string title)
    {
        Notification notification = new Notification();
        notification.id = id;
        notification.delaySeconds = delaySeconds;
        notification.fireTime = DateTime.Now.AddSeconds(delaySeconds);
        notification.message = message;
        notification.title = title;
        _pending[id] = notification;
    }

    public static void CancelNotification(int id)
    {
        _pending.Remove(id);
    }
}
