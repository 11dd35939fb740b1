/*
 * Fires when the matching disk's current temperature falls outside a configurable Range, and
 * formats a localizable message that includes the temperature and the range. The alarm owns its
 * Range from construction and forwards any property change on it as a "Range" change of the alarm
 * itself, so listeners bound to the alarm see edits to the bounds. MustBeFired and
 * GetFormattedMessage share the disk lookup through getDisk. Equality and hashing extend
 * AlarmBase's with the Range.
 */
using System;
using System.ComponentModel;
using System.Linq;

using ReadyNasMonitor.Model.Devices;
using ReadyNasMonitor.Logic;
using ReadyNasMonitor.Logic.Alarms;
using ReadyNasMonitor.Logic.Base;
using ReadyNasMonitor.Logic.Utils;

namespace ReadyNasMonitor.Model.Alarms
{
    /// <summary>
    ///     An alarm launched when a disk outside a range.
    /// </summary>
    [Serializable]
    class DiskTemperatureAlarm : AlarmBase, IEquatable<DiskTemperatureAlarm>
    {
        #region fields

        readonly string langSection;

        /// <summary>
        ///     Temperature vslue range.
        /// </summary>
        public Range Range { get; private set; }
        #endregion

        public DiskTemperatureAlarm()
        {
            langSection = GetType().ToString().ToUpper();
            // Range is created here and its setter is private, so this subscription covers the
            // only Range instance the alarm ever holds.
            Range = new Range();
            Range.PropertyChanged += rangePropertyChanged;

            Message = LangProvider.Instance.GetStringDefault(langSection, "MESSAGE", "Disk #{0} reached {1}° and is outside the validation range {2}\n[{3}]");
        }

        public override string MessageFormatHelp
        {
            get { return LangProvider.Instance.GetStringDefault(langSection, "HELP", "0:Disk number, 1:Current temperature (in current unit), 2:Validation range, 3:Disk instance, 4:Raw data, 5:Status."); }
        }

        /// <summary>
        /// Any change inside the range is reported as a single "Range" change, whatever property
        /// name it carried.
        /// </summary>
        void rangePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("Range");
        }

        private Disk getDisk(NasInfo nasInfo)
        {
            // Matches the disk number with DoubleUtil.AreClose and returns null when no disk in
            // the snapshot matches.
            return nasInfo.Disks.Where(f => DoubleUtil.AreClose(f.Number, DeviceNumber)).FirstOrDefault();
        }

        public override bool MustBeFired(NasInfo nasInfo)
        {
            Disk d = getDisk(nasInfo);

            // With no matching disk the alarm stays silent; otherwise Range.IsValueOutsideRange
            // decides.
            return d != null && Range.IsValueOutsideRange(d.CurrentTemperature);
        }

        public override string GetFormattedMessage(NasInfo nasInfo)
        {
            Disk d = getDisk(nasInfo);
            if (d != null)
            {
                // The six arguments map to {0}..{5} as number, temperature, range, disk, Line and
                // Status, the order listed in the help text.
                return string.Format(Message, d.Number, d.CurrentTemperature, Range, d, d.Line, d.Status);
            }

            // Here a missing disk gives an empty string rather than a fallback text.
            return string.Empty;
        }

        #region comparison

        public bool Equals(DiskTemperatureAlarm other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;

            // Range is compared with the static object.Equals, so two null ranges count as equal.
            return base.Equals(other) && Equals(other.Range, Range);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;

            return Equals(obj as DiskTemperatureAlarm);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines the base hash and the Range hash. For example, a base hash of 1 and a
                // null Range give 397. The unchecked block lets the multiplication wrap on
                // overflow.
                return (base.GetHashCode() * 397) ^ (Range != null ? Range.GetHashCode() : 0);
            }
        }

        public static bool operator ==(DiskTemperatureAlarm left, DiskTemperatureAlarm right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(DiskTemperatureAlarm left, DiskTemperatureAlarm right)
        {
            return !Equals(left, right);
        }
        #endregion
    }
}
