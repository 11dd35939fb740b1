/*
 * Volume space alarms find the volume whose number matches DeviceNumber in a NasInfo snapshot.
 * They fire when its remaining megabytes pass the alarm's Range test, and produce a localized
 * message about it. The alarm owns a Range whose change events are forwarded as a "Range" change
 * on the alarm. Equality adds Range value equality to the base alarm's equality.
 */
namespace ReadyNasMonitor.Model.Alarms {
    using System;
    using System.ComponentModel;
    using System.Linq;

    using Devices;
    using Logic;
    using Logic.Alarms;
    using Logic.Base;
    using Logic.Utils;

    [Serializable]
    internal class VolumeLeftMBAlarm : AlarmBase, IEquatable<VolumeLeftMBAlarm> {
        private readonly string langSection;

        public VolumeLeftMBAlarm() {
            langSection = GetType().ToString().ToUpper();

            Range = new Range();
            // Each edit to the range's bounds or mode is re-raised as "Range" on this alarm.
            Range.PropertyChanged += rangePropertyChanged;
            // {0} is the volume letter, {1} is megabytes left and {2} is the range, in the order
            // GetFormattedMessage supplies them.
            Message = LangProvider.Instance.GetStringDefault( langSection, "MESSAGE", "There are only {1} MB left on Volume {0}: (outside range {2})." );
        }

        public Range Range { get; private set; }

        public override string MessageFormatHelp {
            get { return LangProvider.Instance.GetStringDefault( langSection, "HELP", "0:Volume letter, 1:MB Left, 2:Range, 3:Volume instance, 4:Raw data, 5:Status." ); }
        }

        private void rangePropertyChanged( object sender, PropertyChangedEventArgs e ) {
            RaisePropertyChanged( "Range" );
        }

        private Volume getVolume( NasInfo nasInfo ) {
            // Numbers are matched by DoubleUtil closeness. Only the first matching volume is used,
            // and null is returned when none matches.
            return nasInfo.Volumes.Where( v => DoubleUtil.AreClose( v.Number, DeviceNumber ) ).FirstOrDefault();
        }

        public override bool MustBeFired( NasInfo nasInfo ) {
            Volume volume = getVolume( nasInfo );

            // No matching volume means no alarm. Otherwise the MBLeft value goes through the range
            // test.
            return ( volume != null && Range.IsValueOutsideRange( volume.MBLeft ) );
        }

        public override string GetFormattedMessage( NasInfo nasInfo ) {
            Volume volume = getVolume( nasInfo );

            // Six arguments are passed, indexed 0–5 as listed in MessageFormatHelp. The empty
            // string is returned when the volume is absent.
            return volume != null ? string.Format( Message, volume.Letter, volume.MBLeft, Range, volume, volume.Line, volume.Status ) : string.Empty;
        }

        public bool Equals( VolumeLeftMBAlarm other ) {
            if ( ReferenceEquals( null, other ) ) {
                return false;
            }
            if ( ReferenceEquals( this, other ) ) {
                return true;
            }
            // Equality covers both the base alarm state and the Range, compared by value.
            return base.Equals( other ) && Equals( other.Range, Range );
        }

        public override bool Equals( object obj ) {
            if ( ReferenceEquals( null, obj ) ) {
                return false;
            }
            if ( ReferenceEquals( this, obj ) ) {
                return true;
            }
            return Equals( obj as VolumeLeftMBAlarm );
        }

        public override int GetHashCode() {
            unchecked {
                return ( base.GetHashCode() * 397 ) ^ ( Range != null ? Range.GetHashCode() : 0 );
            }
        }

        public static bool operator ==( VolumeLeftMBAlarm left, VolumeLeftMBAlarm right ) {
            return Equals( left, right );
        }

        public static bool operator !=( VolumeLeftMBAlarm left, VolumeLeftMBAlarm right ) {
            return !Equals( left, right );
        }
    }
}
