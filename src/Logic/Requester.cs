using System;
using System.Threading;
using ReadyNasMonitor.Logic.Enumerations;
using ReadyNasMonitor.Logic.Utils;

namespace ReadyNasMonitor.Logic
{
    /// <summary>
    /// Asks the NAS for its status every RequestInterval, on a thread of its own, once started.
    /// When the NAS does not answer, it switches itself off until it is started again.
    /// </summary>
    public class Requester : BindableObject
    {
        private readonly object locker = new object();
        private ManualResetEvent stopEvent;
        private string ip = string.Empty;
        private int requestInterval;
        private int timeOutInterval;
        private int cycles;
        private RequesterState state = RequesterState.Stopped;

        /// <summary>
        /// Raised after each request, on the requester's thread.
        /// </summary>
        public event EventHandler<RequesterEventArgs> RequestProcessed;

        #region Properties

        /// <summary>
        /// IP address of the NAS
        /// </summary>
        public string Ip
        {
            get { return ip; }
            set
            {
                if (value == ip)
                {
                    return;
                }
                ip = value;
                RaisePropertyChanged("Ip");
            }
        }

        /// <summary>
        /// Time between two requests, in milliseconds
        /// </summary>
        public int RequestInterval
        {
            get { return requestInterval; }
            set
            {
                if (value == requestInterval)
                {
                    return;
                }
                requestInterval = value;
                RaisePropertyChanged("RequestInterval");
            }
        }

        /// <summary>
        /// Time to wait for an answer, in milliseconds
        /// </summary>
        public int TimeOutInterval
        {
            get { return timeOutInterval; }
            set
            {
                if (value == timeOutInterval)
                {
                    return;
                }
                timeOutInterval = value;
                RaisePropertyChanged("TimeOutInterval");
            }
        }

        /// <summary>
        /// Number of requests sent since the application started
        /// </summary>
        public int Cycles
        {
            get { return cycles; }
        }

        /// <summary>
        /// Stopped, Idle after an answer, InError or TimeOut after a failed request (no longer asking)
        /// </summary>
        public RequesterState State
        {
            get { return state; }
            private set
            {
                if (value == state)
                {
                    return;
                }
                state = value;
                RaisePropertyChanged("State");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Starts asking the NAS, also after a failed request; the first request goes at once.
        /// </summary>
        public void Start()
        {
            lock (locker)
            {
                if (stopEvent != null)
                {
                    return;
                }
                stopEvent = new ManualResetEvent(false);
                new Thread(run) { IsBackground = true, Name = "Requester" }.Start(stopEvent);
                State = RequesterState.Idle;
            }
        }

        /// <summary>
        /// Stops asking; a request on its way is not reported.
        /// </summary>
        public void Stop()
        {
            lock (locker)
            {
                if (stopEvent != null)
                {
                    stopEvent.Set();
                    stopEvent = null;
                }
                State = RequesterState.Stopped;
            }
        }

        private void run(object parameter)
        {
            ManualResetEvent stop = (ManualResetEvent)parameter;
            do
            {
                Interlocked.Increment(ref cycles);
                RaisePropertyChanged("Cycles");

                string result = Udp.GetNasInfo(Ip, TimeOutInterval);
                RequesterState outcome = result == null ? RequesterState.TimeOut
                    : result.Length == 0 ? RequesterState.InError
                    : RequesterState.Success;

                lock (locker)
                {
                    if (stop.WaitOne(0))
                    {
                        return;
                    }
                    State = outcome == RequesterState.Success ? RequesterState.Idle : outcome;
                    if (outcome != RequesterState.Success)
                    {
                        stop.Set();
                        stopEvent = null;
                    }
                }

                EventHandler<RequesterEventArgs> handler = RequestProcessed;
                if (handler != null)
                {
                    handler(this, new RequesterEventArgs(outcome, result));
                }
            }
            while (!stop.WaitOne(RequestInterval));
        }

        #endregion
    }
}
