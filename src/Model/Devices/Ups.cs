/*
 * Holds the UPS readings parsed for the device, with a change notification for each property and
 * value-based equality. The getters mask the stored values when IsPresent is false. The setters,
 * Equals and GetHashCode work on the raw fields, so an absent unit still compares by what was last
 * stored.
 */
using System;
using ReadyNasMonitor.Logic.Base;
using ReadyNasMonitor.Logic.Utils;

namespace ReadyNasMonitor.Model.Devices {
    [Serializable]
    public class Ups : BaseDevice, IEquatable<Ups> {
        private double charge;
        private string name;
        private int remaining;

        public string Name {
            get {
                // An absent unit reports this fixed text whatever name is stored; a present unit
                // with a null name reports an empty string.
                if (!IsPresent) {
                    return "Not Present";
                }
                return name ?? "";
            }
            set {
                if (value == name) {
                    return;
                }
                name = value;
                RaisePropertyChanged("Name");
            }
        }

        public double Charge {
            // This truncates rather than rounds to one decimal: 87.56 becomes 875.6, then 875,
            // then 87.5. An absent unit reads 0.
            get { return IsPresent ? (int) (charge*10)/10.0 : 0; }
            set {
                // The comparison is against the raw field, not the masked getter value, so setting
                // the same charge again on an absent unit raises no notification.
                if (DoubleUtil.AreClose(value, charge)) {
                    return;
                }
                charge = value;
                RaisePropertyChanged("Charge");
            }
        }

        public int Remaining {
            get {
                if (!IsPresent) {
                    return 0;
                }
                return remaining;
            }
            set {
                if (value == remaining) {
                    return;
                }
                remaining = value;
                RaisePropertyChanged("Remaining");
            }
        }

        public override void Clear() {
            base.Clear();
            Name = string.Empty;
            Charge = 0;
            Remaining = 0;
        }

        public override string ToString() {
            return string.Format("{0}, Name: {1}, Charge: {2}, Remaining: {3}", base.ToString(), Name, Charge, Remaining);
        }

        #region Equals & GetHashCode

        public bool Equals(Ups other) {
            if (ReferenceEquals(null, other)) {
                return false;
            }
            if (ReferenceEquals(this, other)) {
                return true;
            }
            // Charge is compared exactly here, while the setter treats values that
            // DoubleUtil.AreClose accepts as unchanged.
            return base.Equals(other) && Equals(other.name, name) && other.charge.Equals(charge) && other.remaining == remaining;
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) {
                return false;
            }
            if (ReferenceEquals(this, obj)) {
                return true;
            }
            return Equals(obj as Ups);
        }

        public override int GetHashCode() {
            int result = base.GetHashCode();
            result = (result*397) ^ (name != null ? name.GetHashCode() : 0);
            result = (result*397) ^ charge.GetHashCode();
            result = (result*397) ^ remaining;
            return result;
        }

        public static bool operator ==(Ups left, Ups right) {
            return Equals(left, right);
        }

        public static bool operator !=(Ups left, Ups right) {
            return !Equals(left, right);
        }

        #endregion
    }
}
