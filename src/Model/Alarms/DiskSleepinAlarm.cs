/*
 * Fires an alarm when the disk whose number matches the alarm's DeviceNumber reports that it is
 * sleeping, and builds the user-facing text from a localizable format string. MustBeFired and
 * GetFormattedMessage each look the disk up again in the NasInfo snapshot they receive, so the
 * same snapshot should be passed to both. Equality adds nothing beyond AlarmBase's.
 */
using System;
using System.Linq;
using ReadyNasMonitor.Model.Devices;
using ReadyNasMonitor.Logic;
using ReadyNasMonitor.Logic.Alarms;
using ReadyNasMonitor.Logic.Utils;

namespace ReadyNasMonitor.Model.Alarms
{
    [Serializable]
    class DiskSleepinAlarm : AlarmBase, IEquatable<DiskSleepinAlarm>
    {
        readonly string langSection;
        public DiskSleepinAlarm()
        {
            // The section name is the full type name in upper case, and both the MESSAGE and HELP
            // lookups use it.
            langSection = GetType().ToString().ToUpper();
            Message = LangProvider.Instance.GetStringDefault(langSection, "MESSAGE", "Disk {0} is sleeping.\n[{1}]");
        }

        public override string MessageFormatHelp
        {
            get { return LangProvider.Instance.GetStringDefault(langSection, "HELP", "0:Disk number, 1:Disk instance, 2:Raw data, 3: Status."); }
        }

        public override bool MustBeFired(NasInfo nasInfo)
        {
            // The number is matched with DoubleUtil.AreClose rather than ==. FirstOrDefault yields
            // null when no disk matches, and then the alarm does not fire.
            Disk d = nasInfo.Disks.Where(v => DoubleUtil.AreClose(v.Number, DeviceNumber)).FirstOrDefault();

            return d != null && d.IsSleeping;
        }

        public override string GetFormattedMessage(NasInfo nasInfo)
        {
            Disk d = nasInfo.Disks.Where(v => DoubleUtil.AreClose(v.Number, DeviceNumber)).FirstOrDefault();
            // A missing disk yields a fixed English text naming the device instead of the
            // formatted message.
            if (d == null)
                return "Unknown device " + DeviceName + " " + DeviceNumber.ToString();
            // Argument order must match the help text: {0} number, {1} disk instance, {2} Line,
            // {3} Status.
            return string.Format(Message, d.Number, d, d.Line, d.Status);
        }

        #region comparison

        public bool Equals(DiskSleepinAlarm other)
        {
            return base.Equals(other);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return Equals(obj as DiskSleepinAlarm);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// The static object.Equals handles null on either side before it calls Equals(object).
        /// </summary>
        public static bool operator ==(DiskSleepinAlarm left, DiskSleepinAlarm right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(DiskSleepinAlarm left, DiskSleepinAlarm right)
        {
            return !Equals(left, right);
        }

        #endregion
    }
}
