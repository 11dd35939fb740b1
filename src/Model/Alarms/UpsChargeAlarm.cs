/*
 * UPS charge alarms read the single UPS entry of a NasInfo snapshot. They fire when its charge
 * passes the alarm's Range test. The alarm owns its Range and re-raises any change to it as a
 * "Range" change on itself, so edits to the bounds reach listeners on the alarm. Equality combines
 * the base alarm's equality with the Range's value equality.
 */
namespace ReadyNasMonitor.Model.Alarms {
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    using Devices;
    using Logic;
    using Logic.Alarms;
    using Logic.Base;

    [Serializable]
    public class UpsChargeAlarm : AlarmBase, IEquatable<UpsChargeAlarm> {
        private readonly string langSection;

        public UpsChargeAlarm() {
            langSection = GetType().ToString().ToUpper();

            // The Range has a private setter, so the handler attached next stays on the only range
            // this alarm uses.
            Range = new Range();
            Range.PropertyChanged += rangePropertyChanged;

            // {0} is the charge and {1} is the range, matching the first two arguments built in
            // GetFormattedMessage.
            Message = LangProvider.Instance.GetStringDefault( langSection, "MESSAGE", "Ups battery charge ({0}%) is outside valid range ({1})." );
        }

        public Range Range { get; private set; }

        public override string MessageFormatHelp {
            get { return LangProvider.Instance.GetStringDefault( langSection, "HELP", "0:Charge percent 1:Range 2:Ups instance, 3:Raw data, 4:Status" ); }
        }

        private void rangePropertyChanged( object sender, PropertyChangedEventArgs e ) {
            RaisePropertyChanged( "Range" );
        }

        public override bool MustBeFired( NasInfo nasInfo ) {
            Ups ups = nasInfo.Ups;
            // When the snapshot has no UPS, the alarm does not fire and Range is not consulted.
            return ( ups != null ) && Range.IsValueOutsideRange( ups.Charge );
        }

        public override string GetFormattedMessage( NasInfo nasInfo ) {
            Ups ups = nasInfo.Ups;
            // The arguments are indexed 0–4 as MessageFormatHelp describes. Without a UPS the
            // result is the empty string.
            return ups != null ? string.Format( Message, ups.Charge, Range, ups, ups.Line, ups.Status ) : string.Empty;
        }

        public bool Equals( UpsChargeAlarm other ) {
            if ( ReferenceEquals( null, other ) ) {
                return false;
            }
            if ( ReferenceEquals( this, other ) ) {
                return true;
            }
            // Two alarms are equal only when the base alarm state matches and both Range values
            // compare equal.
            return base.Equals( other ) && Equals( other.Range, Range );
        }

        public override bool Equals( object obj ) {
            if ( ReferenceEquals( null, obj ) ) {
                return false;
            }
            if ( ReferenceEquals( this, obj ) ) {
                return true;
            }
            // A failed `as` cast gives null, which the typed overload turns into false.
            return Equals( obj as UpsChargeAlarm );
        }

        public override int GetHashCode() {
            unchecked {
                return ( base.GetHashCode() * 397 ) ^ ( Range != null ? Range.GetHashCode() : 0 );
            }
        }

        public static bool operator ==( UpsChargeAlarm left, UpsChargeAlarm right ) {
            return Equals( left, right );
        }

        public static bool operator !=( UpsChargeAlarm left, UpsChargeAlarm right ) {
            return !Equals( left, right );
        }
    }
}
