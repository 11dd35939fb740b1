using System;
using ReadyNasMonitor.Logic.Enumerations;

namespace ReadyNasMonitor.Logic
{
    /// <summary>
    /// Outcome of one request to the NAS.
    /// </summary>
    public class RequesterEventArgs : EventArgs
    {
        public RequesterEventArgs(RequesterState state, string result)
        {
            State = state;
            Result = result;
        }

        /// <summary>
        /// Success, InError (empty answer) or TimeOut (no answer in time)
        /// </summary>
        public RequesterState State { get; private set; }

        /// <summary>
        /// The answer of the NAS
        /// </summary>
        public string Result { get; private set; }
    }
}
