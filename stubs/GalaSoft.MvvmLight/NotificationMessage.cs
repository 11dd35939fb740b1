// Stand-in for GalaSoft.MvvmLight.Messaging.NotificationMessage and NotificationMessage<T>
// (MvvmLightLibs, not served by NuGet here). Only the members ReadyNasMonitor calls.
namespace GalaSoft.MvvmLight.Messaging
{
    /// <summary>
    /// A message that carries a notification string (the sender is not kept: nothing reads it).
    /// </summary>
    public class NotificationMessage
    {
        public NotificationMessage(string notification)
            : this(null, notification)
        {
        }

        public NotificationMessage(object sender, string notification)
        {
            Notification = notification;
        }

        public string Notification { get; private set; }
    }

    /// <summary>
    /// A message that carries a notification string and a content.
    /// </summary>
    public class NotificationMessage<T>
    {
        public NotificationMessage(object sender, T content, string notification)
        {
            Content = content;
            Notification = notification;
        }

        public T Content { get; private set; }

        public string Notification { get; private set; }
    }
}
