/*
 * Holds the name of the NAS's current boot device on top of the common BaseDevice data, with value
 * equality and a hash code over the base data plus that name. Reading Current never gives null,
 * because a null field reads as an empty string.
 */
using System;
using ReadyNasMonitor.Logic.Base;

namespace ReadyNasMonitor.Model.Devices
{
    /// <summary>
    ///     Current boot device of the NAS.
    /// </summary>
    [Serializable]
    public class Boot : BaseDevice, IEquatable<Boot>
    {
        private string current;

        /// <summary>
        ///     Name of the current boot device.
        /// </summary>
        public string Current
        {
            get { return current ?? ""; }
            // Assigning the same value returns early. No change notification is raised in either
            // case.
            set
            {
                if (value == current)
                {
                    return;
                }

                current = value;
            }
        }

        public override string ToString()
        {
            return string.Format("{0}, Current: {1}", base.ToString(), Current);
        }

        public override void Clear()
        {
            base.Clear();
            // After Clear the field holds an empty string rather than null.
            Current = string.Empty;
        }

        public bool Equals(Boot other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Compares the raw field, so a null name and an empty one are not equal, even though
            // Current reads both as "".
            return base.Equals(other) && Equals(other.current, current);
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

            return Equals(obj as Boot);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null field hashes as 0, which stays consistent with Equals on the raw field.
                return (base.GetHashCode() * 397) ^ (current != null ? current.GetHashCode() : 0);
            }
        }

        public static bool operator ==(Boot left, Boot right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(Boot left, Boot right)
        {
            return !Equals(left, right);
        }
    }
}
