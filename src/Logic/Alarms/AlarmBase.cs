using System;
using ReadyNasMonitor.Logic.Enumerations;
using ReadyNasMonitor.Logic.Utils;
using ReadyNasMonitor.Model;

namespace ReadyNasMonitor.Logic.Alarms
{
    /// <summary>
    /// An alarm on one device of the NAS, fired when its rule holds on a decoded NasInfo.
    /// </summary>
    [Serializable]
    public abstract class AlarmBase : BindableObject, IEquatable<AlarmBase>
    {
        private string name;
        private string deviceName;
        private double deviceNumber;
        private bool isActive;
        private AlarmLifeCycle lifeCycle;
        private string message;

        #region Properties

        /// <summary>
        /// Unique name of the alarm
        /// </summary>
        public string Name
        {
            get { return name ?? ""; }
            set
            {
                if (value == name)
                {
                    return;
                }
                name = value;
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// Keyword of the watched device
        /// </summary>
        public string DeviceName
        {
            get { return deviceName ?? ""; }
            set
            {
                if (value == deviceName)
                {
                    return;
                }
                deviceName = value;
                RaisePropertyChanged("DeviceName");
            }
        }

        /// <summary>
        /// Number of the watched device
        /// </summary>
        public double DeviceNumber
        {
            get { return deviceNumber; }
            set
            {
                if (DoubleUtil.AreClose(value, deviceNumber))
                {
                    return;
                }
                deviceNumber = value;
                RaisePropertyChanged("DeviceNumber");
            }
        }

        public bool IsActive
        {
            get { return isActive; }
            set
            {
                if (value == isActive)
                {
                    return;
                }
                isActive = value;
                RaisePropertyChanged("IsActive");
            }
        }

        public AlarmLifeCycle LifeCycle
        {
            get { return lifeCycle; }
            set
            {
                if (value == lifeCycle)
                {
                    return;
                }
                lifeCycle = value;
                RaisePropertyChanged("LifeCycle");
            }
        }

        /// <summary>
        /// Format of the message, see MessageFormatHelp
        /// </summary>
        public string Message
        {
            get { return message ?? ""; }
            set
            {
                if (value == message)
                {
                    return;
                }
                message = value;
                RaisePropertyChanged("Message");
            }
        }

        /// <summary>
        /// What each placeholder of the message stands for
        /// </summary>
        public abstract string MessageFormatHelp { get; }

        #endregion

        #region Methods

        /// <summary>
        /// True when the rule of the alarm holds on the NAS information
        /// </summary>
        public abstract bool MustBeFired(NasInfo nasInfo);

        /// <summary>
        /// The message filled with the values of the device
        /// </summary>
        public abstract string GetFormattedMessage(NasInfo nasInfo);

        public bool Equals(AlarmBase other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return Equals(other.name, name) && Equals(other.deviceName, deviceName) && other.deviceNumber.Equals(deviceNumber) && other.isActive.Equals(isActive) && other.lifeCycle == lifeCycle && Equals(other.message, message);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            return Equals(obj as AlarmBase);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int result = name != null ? name.GetHashCode() : 0;
                result = (result * 397) ^ (deviceName != null ? deviceName.GetHashCode() : 0);
                result = (result * 397) ^ deviceNumber.GetHashCode();
                result = (result * 397) ^ isActive.GetHashCode();
                result = (result * 397) ^ lifeCycle.GetHashCode();
                result = (result * 397) ^ (message != null ? message.GetHashCode() : 0);
                return result;
            }
        }

        #endregion
    }
}
