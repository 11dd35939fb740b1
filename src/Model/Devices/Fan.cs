using System;
using ReadyNasMonitor.Logic.Base;
using ReadyNasMonitor.Logic.Enumerations;

namespace ReadyNasMonitor.Model.Devices
{
    /// <summary>
    ///     A fan of the NAS.
    /// </summary>
    [Serializable]
    public class Fan : BaseDevice, IEquatable<Fan>
    {
        private int currentRpm;
        private FanType type;

        /// <summary>
        ///     Current speed, in rotations per minute.
        /// </summary>
        public int CurrentRpm
        {
            get { return currentRpm; }
            set
            {
                if (value == currentRpm)
                {
                    return;
                }

                currentRpm = value;
                RaisePropertyChanged("CurrentRpm");
            }
        }

        /// <summary>
        ///     What the fan cools.
        /// </summary>
        public FanType Type
        {
            get { return type; }
            set
            {
                if (value == type)
                {
                    return;
                }

                type = value;
                RaisePropertyChanged("Type");
            }
        }

        public override void Clear()
        {
            base.Clear();
            CurrentRpm = 0;
            Type = FanType.System;
        }

        public override string ToString()
        {
            return string.Format("{0}, CurrentRpm: {1}, Type: {2}", base.ToString(), CurrentRpm, Type);
        }

        public bool Equals(Fan other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return base.Equals(other) && other.currentRpm == currentRpm && other.type == type;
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

            return Equals(obj as Fan);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int result = base.GetHashCode();
                result = (result * 397) ^ currentRpm;
                result = (result * 397) ^ type.GetHashCode();
                return result;
            }
        }

        public static bool operator ==(Fan left, Fan right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(Fan left, Fan right)
        {
            return !Equals(left, right);
        }
    }
}
