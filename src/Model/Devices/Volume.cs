/*
 * Holds the state of one storage volume as a change-notifying model: each setter stores a value
 * and raises a property-changed notification only when it differs, also notifying any derived
 * property built from it, such as UsedGB. Getters turn null strings into empty ones and pass
 * doubles through DoubleUtil.Clean, and the resync text reads as empty unless IsResyncing is true.
 * Clear resets every field through the setters, so listeners hear each reset. Equality and hashing
 * use the raw backing fields plus the base state, so a null Letter and an empty one are unequal
 * even though both display as empty.
 */
namespace ReadyNasMonitor.Model.Devices
{
    using System;
    using Logic.Base;
    using Logic.Utils;

    [Serializable]
    public class Volume : BaseDevice, IEquatable<Volume>
    {
        #region Properties

        private string letter;

        public string Letter
        {
            get
            {
                // The field may hold null, since the setter stores whatever it is given, but
                // readers always get a non-null string.
                return (this.letter != null ? this.letter : "");
            }

            set
            {
                // String equality is ordinal and null-aware, so setting the same text again raises
                // nothing.
                if (value == this.letter)
                {
                    return;
                }

                this.letter = value;
                this.RaisePropertyChanged("Letter");
            }
        }

        private string raid;

        public string Raid
        {
            get
            {
                return (this.raid != null ? this.raid : "");
            }

            set
            {
                if (this.raid == value)
                {
                    return;
                }

                this.raid = value;
                this.RaisePropertyChanged("Raid");
            }
        }

        private string redundant;

        public string Redundant
        {
            get
            {
                return (this.redundant != null ? this.redundant : "");
            }

            set
            {
                if (this.redundant == value)
                {
                    return;
                }

                this.redundant = value;
                this.RaisePropertyChanged("Redundant");
            }
        }

        private double usedMb;

        public double UsedMB
        {
            get
            {
                // The second Clean argument is 0 for the size values and 2 for UsedPercentage.
                return DoubleUtil.Clean(this.usedMb, 0);
            }

            set
            {
                // When DoubleUtil.AreClose judges the values equal, nothing is stored or raised,
                // so the old value stays in place.
                if (DoubleUtil.AreClose(value, this.usedMb))
                {
                    return;
                }

                this.usedMb = value;

                this.RaisePropertyChanged("UsedMB");
                // UsedGB has no setter and is computed from UsedMB, so its binding only refreshes
                // because of this second notification.
                this.RaisePropertyChanged("UsedGB");
            }
        }

        private double usedPercentage;

        public double UsedPercentage
        {
            get
            {
                return DoubleUtil.Clean(this.usedPercentage, 2);
            }

            set
            {
                if (DoubleUtil.AreClose(this.usedPercentage, value))
                {
                    return;
                }

                this.usedPercentage = value;

                this.RaisePropertyChanged("UsedPercentage");
                // UsedPercentageInteger is derived from this field and cannot raise its own
                // change.
                this.RaisePropertyChanged("UsedPercentageInteger");
            }
        }

        public int UsedPercentageInteger
        {
            get
            {
                // This reads the raw field rather than the cleaned getter, and the cast truncates
                // toward zero, so 99.9 gives 99.
                return (int)this.usedPercentage;
            }
        }

        private double totalSpaceMB;

        public double TotalSpaceMB
        {
            get
            {
                return DoubleUtil.Clean(this.totalSpaceMB, 0);
            }

            set
            {
                if (DoubleUtil.AreClose(this.totalSpaceMB, value))
                {
                    return;
                }

                this.totalSpaceMB = value;
                this.RaisePropertyChanged("TotalSpaceMB");
                // TotalSpaceGB is derived from this value, so it must be notified alongside it.
                this.RaisePropertyChanged("TotalSpaceGB");
            }
        }

        public double UsedGB
        {
            get
            {
                // This divides the cleaned megabyte value by 1024, so 2048 MB gives 2 GB before
                // the final Clean.
                return DoubleUtil.Clean(this.UsedMB / 1024, 0);
            }
        }

        public double TotalSpaceGB
        {
            get
            {
                return DoubleUtil.Clean(this.TotalSpaceMB / 1024, 0);
            }
        }

        public double MBLeft
        {
            get
            {
                // This is computed on each read from the two cleaned values: with 1000 MB total
                // and 250 MB used it gives 750. It has no backing field of its own.
                return DoubleUtil.Clean(this.TotalSpaceMB - this.UsedMB, 0);
            }
        }

        private bool isResyncing;

        public bool IsResyncing
        {
            get
            {
                return this.isResyncing;
            }

            set
            {
                if (value == this.isResyncing)
                {
                    return;
                }

                this.isResyncing = value;
                this.RaisePropertyChanged("IsResyncing");
            }
        }

        private string resyncingTimeLeft = string.Empty;

        public string ResyncingTimeLeft
        {
            get
            {
                // The stored text is kept but hidden while no resync runs, so it can be set before
                // or after the flag changes.
                if (!this.IsResyncing)
                {
                    return string.Empty;
                }

                return this.resyncingTimeLeft != null ? this.resyncingTimeLeft : string.Empty;
            }

            set
            {
                if (value == this.resyncingTimeLeft)
                {
                    return;
                }

                this.resyncingTimeLeft = value;
                this.RaisePropertyChanged("ResyncingTimeLeft");
            }
        }

        private string resyncingSpeed = string.Empty;

        public string ResyncingSpeed
        {
            get
            {
                if (!this.IsResyncing)
                {
                    return string.Empty;
                }

                return (this.resyncingSpeed != null ? this.resyncingSpeed : "");
            }

            set
            {
                if (value == this.resyncingSpeed)
                {
                    return;
                }

                this.resyncingSpeed = value;
                this.RaisePropertyChanged("ResyncingSpeed");
            }
        }

        #endregion

        #region Methods
        public override void Clear()
        {
            // The base state is reset first, then each local field goes through its setter so that
            // change notifications fire.
            base.Clear();

            this.Letter = string.Empty;
            this.Raid = string.Empty;
            this.Redundant = string.Empty;
            this.UsedMB = 0;
            this.UsedPercentage = 0;
            this.TotalSpaceMB = 0;
            this.IsResyncing = false;
            this.ResyncingTimeLeft = string.Empty;
            this.ResyncingSpeed = string.Empty;
        }

        public override string ToString()
        {
            // The text shows cleaned getter values, and the resync fields appear empty when
            // IsResyncing is false, so two unequal volumes can print the same string.
            return string.Format("{0}, Letter: {1}, Raid: {2}, Redundant: {3}, UsedMb: {4}, UsedPercentage: {5}, TotalSpaceMB: {6}, IsResyncing: {7}, ResyncingTimeLeft: {8}, ResyncingSpeed: {9}", 
                base.ToString(),
                this.Letter,
                this.Raid,
                this.Redundant,
                this.UsedMB,
                this.UsedPercentage,
                this.TotalSpaceMB,
                this.IsResyncing,
                this.ResyncingTimeLeft,
                this.ResyncingSpeed
            );
        }

        public bool Equals(Volume other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The static object.Equals handles null strings on either side, and double.Equals
            // compares exactly, without the AreClose tolerance the setters use.
            return base.Equals(other) && Equals(other.letter, this.letter) && Equals(other.raid, this.raid) && Equals(other.redundant, this.redundant) && other.usedMb.Equals(this.usedMb) && other.usedPercentage.Equals(this.usedPercentage) && other.totalSpaceMB.Equals(this.totalSpaceMB) && other.isResyncing.Equals(this.isResyncing) && Equals(other.resyncingTimeLeft, this.resyncingTimeLeft) && Equals(other.resyncingSpeed, this.resyncingSpeed);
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

            // For a non-Volume object the cast gives null, and the typed overload then returns
            // false.
            return this.Equals(obj as Volume);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // This combines the same fields that Equals compares, so equal volumes hash alike.
                // The multiply-and-xor steps run unchecked, so overflow wraps instead of throwing.
                int hashCode = base.GetHashCode();
                hashCode = (hashCode * 397) ^ (this.letter != null ? this.letter.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.raid != null ? this.raid.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.redundant != null ? this.redundant.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ this.usedMb.GetHashCode();
                hashCode = (hashCode * 397) ^ this.usedPercentage.GetHashCode();
                hashCode = (hashCode * 397) ^ this.totalSpaceMB.GetHashCode();
                hashCode = (hashCode * 397) ^ this.isResyncing.GetHashCode();
                hashCode = (hashCode * 397) ^ (this.resyncingTimeLeft != null ? this.resyncingTimeLeft.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.resyncingSpeed != null ? this.resyncingSpeed.GetHashCode() : 0);
                return hashCode;
            }
        }

        public static bool operator ==(Volume left, Volume right)
        {
            // Two null operands compare equal and one null operand compares unequal. Otherwise the
            // call reaches the Equals(object) override.
            return Equals(left, right);
        }

        public static bool operator !=(Volume left, Volume right)
        {
            return !Equals(left, right);
        }
        #endregion
    }
}
