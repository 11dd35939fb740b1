/*
 * Owns one Requester and one NasInfo and joins them. Each processed request is marshalled onto the
 * UI dispatcher, where the NasInfo either decodes the result or resets its data. CycleCompleted is
 * then raised on the same dispatcher. Property changes of either object are re-raised as
 * "Requester" or "Nas" so bindings to this monitor refresh. The IP is checked before it reaches
 * the requester.
 */
using System;
using System.Net;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Threading;
using ReadyNasMonitor.Logic;
using ReadyNasMonitor.Logic.Base;
using ReadyNasMonitor.Logic.Enumerations;
using ReadyNasMonitor.Logic.Utils;

namespace ReadyNasMonitor.Model
{
    /// <summary>
    ///     This is the main NAS monitor class, the root of all information
    /// </summary>
    public class NasMonitor : BindableObject
    {
        /// <summary>
        /// Both fields are readonly, so the event subscriptions made in the constructor stay
        /// attached to the same objects for the monitor's lifetime.
        /// </summary>
        private readonly NasInfo nas = new NasInfo();
        private readonly Requester requester = new Requester();
        private string ip = string.Empty;

        public NasMonitor()
        {
            requester.RequestProcessed += requesterRequestProcessed;
            nas.PropertyChanged += nas_PropertyChanged;
            requester.PropertyChanged += requester_PropertyChanged;
        }

        public NasMonitor(string ip)
            : this()
        {
            // Set through the property so the IP check applies; an invalid address leaves the IP
            // empty and the requester's IP unset.
            Ip = ip;
        }

        public string Ip
        {
            get { return ip; }
            set
            {
                // Skipping an unchanged value avoids a redundant PropertyChanged and requester
                // update.
                if (value == ip) return;

                // Verify is a valid IP, keep the current one if not
                IPAddress address;
                if (!IPAddress.TryParse(value, out address)) return;
                ip = value;
                requester.Ip = value;
                RaisePropertyChanged("Ip");
            }
        }

        public NasInfo Nas
        {
            get { return nas; }
        }

        public Requester Requester
        {
            get { return requester; }
        }

        private void requester_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("Requester");
        }

        private void nas_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("Nas");
        }

        private void requesterRequestProcessed(object sender, RequesterEventArgs e)
        {
            // The handler may run off the UI thread, so the NasInfo is only changed through the
            // dispatcher; Success and Pausing both decode the result, and any other state clears
            // the data.
            DispatcherHelper.UIDispatcher.BeginInvoke((Action) (() =>
                                                                {
                                                                    if (e.State == RequesterState.Success
                                                                        || e.State == RequesterState.Pausing)
                                                                        Nas.Decode(e.Result);
                                                                    else
                                                                        Nas.ResetData();
                                                                }));

            // Copying the delegate first keeps a subscriber removed between the check and the call
            // from causing a null invocation.
            EventHandler<EventArgs> handler = CycleCompleted;
            if (handler != null)
            {
                // Queued at Normal priority after the decode callback, which also uses Normal
                // priority, so subscribers see the NasInfo already updated.
                DispatcherHelper.UIDispatcher.BeginInvoke(
                    (Action) (() => handler(this, EventArgs.Empty)), DispatcherPriority.Normal);
            }
        }

        /// <summary>
        ///     Raised when a request cycle is completed, either successful or failed.
        /// </summary>
        public event EventHandler<EventArgs> CycleCompleted;
    }
}
