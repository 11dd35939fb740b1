using System;
using ReadyNasMonitor.Logic.Base;
using ReadyNasMonitor.Logic.Enumerations;
using ReadyNasMonitor.Logic.Utils;

namespace ReadyNasMonitor.Model.Devices
{
    /// <summary>
    ///     A disk of the NAS.
    /// </summary>
    [Serializable]
    public class Disk : BaseDevice, IEquatable<Disk>
    {
        private int channel;
        private string driveType;
        private double capacityMb;
        private double degrees;
        private double fahrenheits;
        private bool isResyncing;
        private double resyncingPercentage;
        private string resyncingTimeLeft;
        private string sleeping;

        /// <summary>
        ///     Channel (slot) of the disk.
        /// </summary>
        public int Channel
        {
            get { return channel; }
            set
            {
                if (value == channel)
                {
                    return;
                }

                channel = value;
                RaisePropertyChanged("Channel");
            }
        }

        /// <summary>
        ///     Maker and model of the disk.
        /// </summary>
        public string DriveType
        {
            get { return driveType ?? ""; }
            set
            {
                if (value == driveType)
                {
                    return;
                }

                driveType = value;
                RaisePropertyChanged("DriveType");
            }
        }

        public double CapacityMB
        {
            get { return DoubleUtil.Clean(capacityMb, 2); }
            set
            {
                if (DoubleUtil.AreClose(value, capacityMb))
                {
                    return;
                }

                capacityMb = value;
                RaisePropertyChanged("CapacityMB");
                RaisePropertyChanged("CapacityGB");
                RaisePropertyChanged("CapacityTB");
            }
        }

        public double CapacityGB
        {
            get { return DoubleUtil.Clean(capacityMb / 1024, 2); }
        }

        public double CapacityTB
        {
            get { return DoubleUtil.Clean(capacityMb / 1024 / 1024, 2); }
        }

        public double Degrees
        {
            get { return degrees; }
            set
            {
                if (DoubleUtil.AreClose(value, degrees))
                {
                    return;
                }

                degrees = value;
                RaisePropertyChanged("Degrees");
                RaisePropertyChanged("CurrentTemperature");
            }
        }

        public double Fahrenheits
        {
            get { return fahrenheits; }
            set
            {
                if (DoubleUtil.AreClose(value, fahrenheits))
                {
                    return;
                }

                fahrenheits = value;
                RaisePropertyChanged("Fahrenheits");
                RaisePropertyChanged("CurrentTemperature");
            }
        }

        /// <summary>
        ///     Temperature in the unit of the application.
        /// </summary>
        public double CurrentTemperature
        {
            get { return NasInfo.Metric ? Degrees : Fahrenheits; }
        }

        public bool IsResyncing
        {
            get { return isResyncing; }
            set
            {
                if (value == isResyncing)
                {
                    return;
                }

                isResyncing = value;
                RaisePropertyChanged("IsResyncing");
                RaisePropertyChanged("State");
            }
        }

        public double ResyncingPercentage
        {
            get { return resyncingPercentage; }
            set
            {
                if (DoubleUtil.AreClose(value, resyncingPercentage))
                {
                    return;
                }

                resyncingPercentage = value;
                RaisePropertyChanged("ResyncingPercentage");
            }
        }

        public string ResyncingTimeLeft
        {
            get { return resyncingTimeLeft ?? ""; }
            set
            {
                if (value == resyncingTimeLeft)
                {
                    return;
                }

                resyncingTimeLeft = value;
                RaisePropertyChanged("ResyncingTimeLeft");
            }
        }

        /// <summary>
        ///     What the NAS says of a disk that is not resyncing, between brackets; empty when the disk is awake.
        /// </summary>
        public string Sleeping
        {
            get { return sleeping ?? ""; }
            set
            {
                if (value == sleeping)
                {
                    return;
                }

                sleeping = value;
                RaisePropertyChanged("Sleeping");
                RaisePropertyChanged("IsSleeping");
                RaisePropertyChanged("State");
            }
        }

        public bool IsSleeping
        {
            get { return !string.IsNullOrWhiteSpace(sleeping); }
        }

        public DiskState State
        {
            get
            {
                if (!IsPresent)
                {
                    return DiskState.NotPresent;
                }

                if (IsResyncing)
                {
                    return DiskState.Resyncing;
                }

                if (IsSleeping)
                {
                    return DiskState.Sleeping;
                }

                return Status == "ok" && !HasError ? DiskState.Running : DiskState.Unknown;
            }
        }

        public override void Clear()
        {
            base.Clear();
            Channel = 0;
            DriveType = string.Empty;
            CapacityMB = 0;
            Degrees = 0;
            Fahrenheits = 0;
            IsResyncing = false;
            ResyncingPercentage = 0;
            ResyncingTimeLeft = string.Empty;
            Sleeping = string.Empty;
        }

        public override string ToString()
        {
            return string.Format("{0}, Channel: {1}, DriveType: {2}, CapacityMB: {3}, Degrees: {4}, Fahrenheits: {5}, State: {6}, ResyncingPercentage: {7}, ResyncingTimeLeft: {8}",
                base.ToString(), Channel, DriveType, CapacityMB, Degrees, Fahrenheits, State, ResyncingPercentage, ResyncingTimeLeft);
        }

        public bool Equals(Disk other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return base.Equals(other) && other.channel == channel && Equals(other.driveType, driveType) && other.capacityMb.Equals(capacityMb) && other.degrees.Equals(degrees) && other.fahrenheits.Equals(fahrenheits) && other.isResyncing.Equals(isResyncing) && other.resyncingPercentage.Equals(resyncingPercentage) && Equals(other.resyncingTimeLeft, resyncingTimeLeft) && Equals(other.sleeping, sleeping);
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

            return Equals(obj as Disk);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int result = base.GetHashCode();
                result = (result * 397) ^ channel;
                result = (result * 397) ^ (driveType != null ? driveType.GetHashCode() : 0);
                result = (result * 397) ^ capacityMb.GetHashCode();
                result = (result * 397) ^ degrees.GetHashCode();
                result = (result * 397) ^ fahrenheits.GetHashCode();
                result = (result * 397) ^ isResyncing.GetHashCode();
                result = (result * 397) ^ resyncingPercentage.GetHashCode();
                result = (result * 397) ^ (resyncingTimeLeft != null ? resyncingTimeLeft.GetHashCode() : 0);
                result = (result * 397) ^ (sleeping != null ? sleeping.GetHashCode() : 0);
                return result;
            }
        }

        public static bool operator ==(Disk left, Disk right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(Disk left, Disk right)
        {
            return !Equals(left, right);
        }
    }
}
