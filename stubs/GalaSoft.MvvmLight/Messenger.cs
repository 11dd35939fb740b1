// Stand-in for GalaSoft.MvvmLight.Messaging.Messenger (MvvmLightLibs, not served by NuGet here).
// Only the members ReadyNasMonitor calls; delivery is handed on to CommunityToolkit.Mvvm's WeakReferenceMessenger.
using System;
using CommunityToolkit.Mvvm.Messaging;

namespace GalaSoft.MvvmLight.Messaging
{
    /// <summary>
    /// Delivers each message sent to the recipients registered for its type.
    /// </summary>
    public class Messenger
    {
        private static readonly Messenger defaultMessenger = new Messenger();

        public static Messenger Default
        {
            get { return defaultMessenger; }
        }

        public void Register<TMessage>(object recipient, Action<TMessage> action) where TMessage : class
        {
            WeakReferenceMessenger.Default.Register<object, TMessage>(recipient, (r, m) => action(m));
        }

        public void Send<TMessage>(TMessage message) where TMessage : class
        {
            WeakReferenceMessenger.Default.Send(message);
        }

        public void Unregister(object recipient)
        {
            WeakReferenceMessenger.Default.UnregisterAll(recipient);
        }
    }
}
