// Stand-in for GalaSoft.MvvmLight.Threading.DispatcherHelper (MvvmLightLibs, not served by NuGet here).
// Only the members ReadyNasMonitor calls.
using System.Windows.Threading;

namespace GalaSoft.MvvmLight.Threading
{
    /// <summary>
    /// Keeps the dispatcher of the UI thread so that other threads can hand work to it.
    /// </summary>
    public static class DispatcherHelper
    {
        public static Dispatcher UIDispatcher { get; private set; }

        /// <summary>
        /// Must be called on the UI thread.
        /// </summary>
        public static void Initialize()
        {
            if (UIDispatcher == null)
            {
                UIDispatcher = Dispatcher.CurrentDispatcher;
            }
        }
    }
}
