/*
 * Raises an alarm when the used percentage of the volume matching DeviceNumber falls outside a
 * user-set Range, and formats a localizable message about it. The Range object is created once in
 * the constructor and its setter is private. Its change notifications are forwarded as a change of
 * the alarm's own Range property, so listeners on the alarm see edits to the bounds. Equality and
 * hashing combine the base class result with the Range.
 */
using System;
using System.ComponentModel;
using System.Linq;
using ReadyNasMonitor.Logic;
using ReadyNasMonitor.Logic.Alarms;
using ReadyNasMonitor.Logic.Base;
using ReadyNasMonitor.Logic.Utils;

namespace ReadyNasMonitor.Model.Alarms {
    [Serializable]
    internal class VolumePercentageAlarm : AlarmBase, IEquatable<VolumePercentageAlarm> {
        private readonly string langSection;

        public VolumePercentageAlarm() {
            langSection = GetType().ToString().ToUpper();
            Range = new Range();
            // Without this subscription, editing the range's bounds would raise no change
            // notification on the alarm itself.
            Range.PropertyChanged += rangePropertyChanged;
            Message = LangProvider.Instance.GetStringDefault(langSection, "MESSAGE", "Volume {0}: is using {1}% (outside range : {2}).");
        }
        
        public Range Range { get; private set; }

        public override string MessageFormatHelp {
            get { return LangProvider.Instance.GetStringDefault(langSection, "HELP", "0:Volume letter, 1:Used percentage, 2:Range, 3:Volume instance, 4:Raw data, 5:Status."); }
        }

        private void rangePropertyChanged(object sender, PropertyChangedEventArgs e) {
            RaisePropertyChanged("Range");
        }

        private Model.Devices.Volume getVolume(NasInfo nasInfo) {
            return nasInfo.Volumes.Where(v => DoubleUtil.AreClose(v.Number, DeviceNumber)).FirstOrDefault();
        }

        public override bool MustBeFired(NasInfo nasInfo) {
            Model.Devices.Volume volume = getVolume(nasInfo);
            // A missing volume never fires; otherwise the decision rests on
            // Range.IsValueOutsideRange for the current percentage.
            return volume != null && Range.IsValueOutsideRange(volume.UsedPercentage);
        }

        public override string GetFormattedMessage(NasInfo nasInfo) {
            Model.Devices.Volume volume = getVolume(nasInfo);
            if (volume != null) {
                // The argument order matches the HELP text: {0} is the letter, {1} is the
                // percentage, {2} is the Range through its ToString, {3} is the volume, {4} is the
                // raw line and {5} is the status.
                return string.Format(Message, volume.Letter, volume.UsedPercentage, Range, volume, volume.Line, volume.Status);
            }
            // The disk alarm reports an unknown device, but an unmatched volume yields an empty
            // message here.
            return string.Empty;
        }

        #region Equals & GetHashCode

        public bool Equals(VolumePercentageAlarm other) {
            if (ReferenceEquals(null, other)) {
                return false;
            }
            if (ReferenceEquals(this, other)) {
                return true;
            }
            return base.Equals(other) && Equals(other.Range, Range);
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) {
                return false;
            }
            if (ReferenceEquals(this, obj)) {
                return true;
            }
            return Equals(obj as VolumePercentageAlarm);
        }

        public override int GetHashCode() {
            return base.GetHashCode() * 397 ^ (Range != null ? Range.GetHashCode() : 0);
        }

        public static bool operator ==(VolumePercentageAlarm left, VolumePercentageAlarm right) {
            return Equals(left, right);
        }

        public static bool operator !=(VolumePercentageAlarm left, VolumePercentageAlarm right) {
            return !Equals(left, right);
        }

        #endregion
    }
}
