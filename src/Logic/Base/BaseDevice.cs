using System;
using ReadyNasMonitor.Logic.Utils;

namespace ReadyNasMonitor.Logic.Base
{
    /// <summary>
    ///     A device of the NAS, as a line of its status: keyword!!number!!line.
    /// </summary>
    [Serializable]
    public class BaseDevice : BindableObject, IEquatable<BaseDevice>
    {
        private string keyword;
        private double number;
        private string line;
        private string status;
        private bool hasError;

        /// <summary>
        ///     Keyword of the status line (DISK, FAN, ...).
        /// </summary>
        public string Keyword
        {
            get { return keyword ?? ""; }
            set
            {
                if (value == keyword)
                {
                    return;
                }

                keyword = value;
                RaisePropertyChanged("Keyword");
            }
        }

        /// <summary>
        ///     Number of the device among those of its keyword.
        /// </summary>
        public double Number
        {
            get { return number; }
            set
            {
                if (DoubleUtil.AreClose(value, number))
                {
                    return;
                }

                number = value;
                RaisePropertyChanged("Number");
            }
        }

        /// <summary>
        ///     Raw content of the status line; empty when the device was not in the last decode.
        /// </summary>
        public string Line
        {
            get { return line ?? ""; }
            set
            {
                if (value == line)
                {
                    return;
                }

                line = value;
                RaisePropertyChanged("Line");
                RaisePropertyChanged("IsPresent");
            }
        }

        /// <summary>
        ///     Status given by the NAS (ok, resync, not_present, ...).
        /// </summary>
        public string Status
        {
            get { return status ?? ""; }
            set
            {
                if (value == status)
                {
                    return;
                }

                status = value;
                RaisePropertyChanged("Status");
                RaisePropertyChanged("IsPresent");
            }
        }

        /// <summary>
        ///     True when the status line could not be decoded.
        /// </summary>
        public bool HasError
        {
            get { return hasError; }
            set
            {
                if (value == hasError)
                {
                    return;
                }

                hasError = value;
                RaisePropertyChanged("HasError");
            }
        }

        /// <summary>
        ///     True when the device was in the last decode and the NAS does not say it is absent.
        /// </summary>
        public bool IsPresent
        {
            get { return !string.IsNullOrEmpty(line) && Status != "not_present"; }
        }

        /// <summary>
        ///     Forgets what the last decode said; keyword and number stay.
        /// </summary>
        public virtual void Clear()
        {
            Line = string.Empty;
            Status = string.Empty;
            HasError = false;
        }

        public override string ToString()
        {
            return string.Format("Keyword: {0}, Number: {1}, Status: {2}, HasError: {3}", Keyword, Number, Status, HasError);
        }

        public bool Equals(BaseDevice other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Equals(other.keyword, keyword) && other.number.Equals(number) && Equals(other.line, line) && Equals(other.status, status) && other.hasError.Equals(hasError);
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

            return Equals(obj as BaseDevice);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int result = keyword != null ? keyword.GetHashCode() : 0;
                result = (result * 397) ^ number.GetHashCode();
                result = (result * 397) ^ (line != null ? line.GetHashCode() : 0);
                result = (result * 397) ^ (status != null ? status.GetHashCode() : 0);
                result = (result * 397) ^ hasError.GetHashCode();
                return result;
            }
        }

        public static bool operator ==(BaseDevice left, BaseDevice right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(BaseDevice left, BaseDevice right)
        {
            return !Equals(left, right);
        }
    }
}
