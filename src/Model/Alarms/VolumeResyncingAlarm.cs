/*
 * Fires when the volume whose number matches DeviceNumber reports that it is resyncing, and names
 * the volume by its letter in a localizable message. Each check looks the volume up again in the
 * NasInfo it is given. A missing volume keeps the alarm silent and yields a fixed fallback text.
 * Equality is AlarmBase's.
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
    class VolumeResyncingAlarm : AlarmBase, IEquatable<VolumeResyncingAlarm>
    {
        readonly string langSection;
        public VolumeResyncingAlarm()
        {
            // The section name is the full upper-cased type name, which keys the MESSAGE and HELP
            // lookups.
            langSection = GetType().ToString().ToUpper();
            Message = LangProvider.Instance.GetStringDefault(langSection, "MESSAGE", "Volume {0}: is resyncing.\n[{1}]");
        }

        public override string MessageFormatHelp
        {
            get { return LangProvider.Instance.GetStringDefault(langSection, "HELP", "0:Volume letter, 1:Volume instance"); }
        }

        public override bool MustBeFired(NasInfo nasInfo)
        {
            // Volumes are matched on Number with DoubleUtil.AreClose, even though the message
            // shows the Letter. With no match the result is null and the alarm does not fire.
            Volume v = nasInfo.Volumes.Where(v1 => DoubleUtil.AreClose(v1.Number, DeviceNumber)).FirstOrDefault();
            if (v == null)
                return false;
            return v.IsResyncing;
        }

        public override string GetFormattedMessage(NasInfo nasInfo)
        {
            Volume v = nasInfo.Volumes.Where(v1 => DoubleUtil.AreClose(v1.Number, DeviceNumber)).FirstOrDefault();
            if (v == null)
                return "Unknown device " + DeviceName + " " + DeviceNumber.ToString();
            // Arguments map as {0} letter, {1} volume instance, {2} Line, {3} Status.
            return string.Format(Message, v.Letter, v, v.Line, v.Status);
        }

        #region comparison

        /// <summary>
        /// Equality is decided entirely by AlarmBase.Equals, which adds no field of its own.
        /// </summary>
        public bool Equals(VolumeResyncingAlarm other)
        {
            return base.Equals(other);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return Equals(obj as VolumeResyncingAlarm);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static bool operator ==(VolumeResyncingAlarm left, VolumeResyncingAlarm right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(VolumeResyncingAlarm left, VolumeResyncingAlarm right)
        {
            return !Equals(left, right);
        }

        #endregion
    }
}
