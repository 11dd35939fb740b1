/*
 * Raises an alarm when the disk whose number matches DeviceNumber reports that it is resyncing,
 * and builds the alarm text from a localizable format string. Each call to MustBeFired and
 * GetFormattedMessage looks the disk up again in the NasInfo snapshot it is given. Equality defers
 * entirely to the base class and adds no fields of its own.
 */
using System;
using System.Linq;
using ReadyNasMonitor.Logic;
using ReadyNasMonitor.Logic.Alarms;
using ReadyNasMonitor.Logic.Utils;
using ReadyNasMonitor.Model.Devices;

namespace ReadyNasMonitor.Model.Alarms {
    [Serializable]
    internal class DiskRecynsingAlarm : AlarmBase, IEquatable<DiskRecynsingAlarm> {
        private readonly string langSection;

        public DiskRecynsingAlarm() {
            // The section key is the upper-cased full type name, so each alarm type reads its own
            // MESSAGE and HELP entries from the language provider.
            langSection = GetType().ToString().ToUpper();
            Message = LangProvider.Instance.GetStringDefault(langSection, "MESSAGE", "Disk {0} is resyncing.\n[{1}]");
        }

        public override string MessageFormatHelp {
            get { return LangProvider.Instance.GetStringDefault(langSection, "HELP", "0:Disk number, 1:Disk instance, 2:Raw data, 3:Status"); }
        }

        public override bool MustBeFired(NasInfo nasInfo) {
            // FirstOrDefault yields null when no disk number matches, and a null disk keeps the
            // alarm from firing.
            Disk disk = nasInfo.Disks.Where(v => DoubleUtil.AreClose(v.Number, DeviceNumber)).FirstOrDefault();
            return disk != null && disk.IsResyncing;
        }

        public override string GetFormattedMessage(NasInfo nasInfo) {
            Disk disk = nasInfo.Disks.Where(v => DoubleUtil.AreClose(v.Number, DeviceNumber)).FirstOrDefault();
            if (disk == null) {
                return "Unknown device " + DeviceName + " " + DeviceNumber;
            }
            // The arguments follow the HELP order: {0} is the number, {1} is the disk through its
            // ToString, {2} is the raw line and {3} is the status; a user format that refers to
            // {4} or higher makes string.Format throw.
            return string.Format(Message, disk.Number, disk, disk.Line, disk.Status);
        }

        #region Equals & GetHasCode

        public bool Equals(DiskRecynsingAlarm other) {
            return base.Equals(other);
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) {
                return false;
            }
            if (ReferenceEquals(this, obj)) {
                return true;
            }
            return Equals(obj as DiskRecynsingAlarm);
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        public static bool operator ==(DiskRecynsingAlarm left, DiskRecynsingAlarm right) {
            return Equals(left, right);
        }

        public static bool operator !=(DiskRecynsingAlarm left, DiskRecynsingAlarm right) {
            return !Equals(left, right);
        }

        #endregion
    }
}
