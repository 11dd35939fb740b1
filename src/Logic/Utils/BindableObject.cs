using System;
using System.ComponentModel;

namespace ReadyNasMonitor.Logic.Utils
{
    /// <summary>
    /// Base class of the objects that tell their bindings when a property changes.
    /// </summary>
    [Serializable]
    public class BindableObject : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged; an empty name tells that every property changed.
        /// </summary>
        /// <param name="propertyName">name of the property</param>
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
