// Stand-in for GalaSoft.MvvmLight.ViewModelBase (MvvmLightLibs, not served by NuGet here).
// Only the members ReadyNasMonitor calls; property notification is handed on to CommunityToolkit.Mvvm.
using CommunityToolkit.Mvvm.ComponentModel;
using GalaSoft.MvvmLight.Messaging;

namespace GalaSoft.MvvmLight
{
    /// <summary>
    /// Base class of the view models: raises PropertyChanged and unregisters from the messenger on cleanup.
    /// </summary>
    public abstract class ViewModelBase : ObservableObject
    {
        public void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        public virtual void Cleanup()
        {
            Messenger.Default.Unregister(this);
        }
    }
}
