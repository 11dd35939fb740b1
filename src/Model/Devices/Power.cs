/*
 * Describes a power reading with a current and an expected value, on top of BaseDevice data. Each
 * setter stores a value only when it is not close to the stored one, then raises a change
 * notification. Each getter passes the stored value through DoubleUtil.Clean with 3. Equality and
 * hashing use the raw fields exactly.
 */
using System;
using ReadyNasMonitor.Logic.Base;
using ReadyNasMonitor.Logic.Utils;

namespace ReadyNasMonitor.Model.Devices
{
    [Serializable]
    public class Power : BaseDevice, IEquatable<Power>
    {
        private double current;
        private double expected;

        public double Current
        {
            // The getter returns DoubleUtil.Clean(current, 3), so the value read can differ from
            // the stored field that Equals compares.
            get { return DoubleUtil.Clean(current, 3); }
            set
            {
                // A value AreClose to the stored one is dropped, so neither the field nor any
                // listener sees it.
                if (DoubleUtil.AreClose(current, value))
                {
                    return;
                }

                current = value;
                RaisePropertyChanged("Current");
            }
        }

        public double Expected
        {
            get { return DoubleUtil.Clean(expected, 3); }
            set
            {
                if (DoubleUtil.AreClose(expected, value))
                {
                    return;
                }

                expected = value;
                RaisePropertyChanged("Expected");
            }
        }

        public override void Clear()
        {
            base.Clear();
            // Because Clear goes through the setters, a notification is raised only when the value
            // was not already close to 0.
            Current = 0;
            Expected = 0;
        }

        public override string ToString()
        {
            return string.Format("{0}, Current: {1}, Expected: {2}", base.ToString(), Current, Expected);
        }

        public bool Equals(Power other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Uses exact double.Equals on the raw fields, not AreClose, so readings that are close
            // but unequal make two Power objects differ.
            return base.Equals(other) && other.current.Equals(current) && other.expected.Equals(expected);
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

            return Equals(obj as Power);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int result = base.GetHashCode();
                // Chains both raw fields into the base hash with multiply-by-397 and xor. The
                // unchecked block allows the multiplication to wrap.
                result = (result * 397) ^ current.GetHashCode();
                result = (result * 397) ^ expected.GetHashCode();
                return result;
            }
        }

        /// <summary>
        /// object.Equals handles null operands before it calls Equals(object).
        /// </summary>
        public static bool operator ==(Power left, Power right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(Power left, Power right)
        {
            return !Equals(left, right);
        }
    }
}
