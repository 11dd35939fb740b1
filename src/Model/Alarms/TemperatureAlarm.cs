/*
 * Temperature alarms find the temperature probe whose number matches the alarm's DeviceNumber in a
 * NasInfo snapshot. They fire when the probe's current reading passes the alarm's Range test, and
 * build a localized message from it. The alarm owns its Range and forwards the range's change
 * events as a "Range" change on the alarm.
 */
namespace ReadyNasMonitor.Model.Alarms {
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Xml.Serialization;

    using Devices;
    using Logic;
    using Logic.Alarms;
    using Logic.Base;
    using Logic.Utils;

    [Serializable]
    internal class TemperatureAlarm : AlarmBase, IEquatable<TemperatureAlarm> {
        private readonly string langSection;

        public TemperatureAlarm() {
            langSection = GetType().ToString().ToUpper();

            // The Range setter is private, so this single instance is the one whose events are
            // wired here.
            Range = new Range();
            // Any bound or mode edit on the range is re-raised as "Range", so listeners bound to
            // the alarm refresh.
            Range.PropertyChanged += rangePropertyChanged;

            // Placeholders {0}–{4} map to the first five arguments of GetFormattedMessage, as
            // MessageFormatHelp lists them.
            Message = LangProvider.Instance.GetStringDefault( langSection, "MESSAGE", "Temperature probe #{2} reached {0}° and is outside the validation range {3} [maximum expected is: {1}°]\n[{4}]" );
        }

        public Range Range { get; private set; }

        public override string MessageFormatHelp {
            get { return LangProvider.Instance.GetStringDefault( langSection, "HELP", "0:Current temperature (in current unit), 1:Max expected (current unit), 2:device number, 3:Validation range, 4:Temperature instance, 5:Raw data, 6:Status." ); }
        }

        private void rangePropertyChanged( object sender, PropertyChangedEventArgs e ) {
            RaisePropertyChanged( "Range" );
        }

        private Temperature getTemp( NasInfo nasInfo ) {
            // The probe number is matched by closeness to DeviceNumber. The first match wins, and
            // null is returned when no probe matches.
            return nasInfo.Temperatures.Where( f => DoubleUtil.AreClose( f.Number, DeviceNumber ) ).FirstOrDefault();
        }

        public override bool MustBeFired( NasInfo nasInfo ) {
            Temperature temp = getTemp( nasInfo );

            // A missing probe never fires. The reading is in Celsius or Fahrenheit depending on
            // NasInfo.Metric.
            return ( temp != null && Range.IsValueOutsideRange( temp.Current ) );

        }

        public override string GetFormattedMessage( NasInfo nasInfo ) {
            Temperature temp = getTemp( nasInfo );

            // The arguments are indexed 0–6 as in MessageFormatHelp. With no matching probe, the
            // message is the empty string.
            return temp != null ? string.Format( Message, temp.Current, temp.MaxExpected, temp.Number, Range, temp, temp.Line, temp.Status ) : string.Empty;
        }

        public bool Equals( TemperatureAlarm other ) {
            if ( ReferenceEquals( null, other ) ) {
                return false;
            }
            if ( ReferenceEquals( this, other ) ) {
                return true;
            }
            // The Range is compared by value through Range's equality, not by reference.
            return base.Equals( other ) && Equals( other.Range, Range );
        }

        public override bool Equals( object obj ) {
            if ( ReferenceEquals( null, obj ) ) {
                return false;
            }
            if ( ReferenceEquals( this, obj ) ) {
                return true;
            }
            // The `as` cast yields null for other types, which the typed Equals rejects. Derived
            // alarm types are still accepted.
            return Equals( obj as TemperatureAlarm );
        }

        public override int GetHashCode() {
            unchecked {
                return ( base.GetHashCode() * 397 ) ^ ( Range != null ? Range.GetHashCode() : 0 );
            }
        }

        public static bool operator ==( TemperatureAlarm left, TemperatureAlarm right ) {
            return Equals( left, right );
        }

        public static bool operator !=( TemperatureAlarm left, TemperatureAlarm right ) {
            return !Equals( left, right );
        }
    }
}
