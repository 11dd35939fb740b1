/*
 * Range holds a pair of bounds and a normal or inverted mode, and tests a value against them.
 * Alarms use IsValueOutsideRange to decide whether they must fire. The setters keep the minimum at
 * or below the maximum by moving the other bound when needed. Each setter raises a property-change
 * notification so listeners see edits. Equality and hashing use the exact stored values.
 */
namespace ReadyNasMonitor.Logic.Base {
    using System;
    using Logic.Utils;

    [Serializable]
    public class Range : BindableObject, IEquatable<Range> {
        private bool invertedRange;
        private double maximumRpm;
        private double minimumRpm;
        /// <summary>
        /// Upper-cased full type name, such as "READYNASMONITOR.LOGIC.BASE.RANGE". It is the
        /// section key for looking up the localized ToString formats.
        /// </summary>
        private readonly string langSection;

        public double MinimumRpm {
            get { return minimumRpm; }
            set {
                // Values within DoubleUtil closeness count as unchanged, so tiny floating
                // differences raise no event.
                if ( DoubleUtil.AreClose( value, minimumRpm ) ) {
                    return;
                }

                // This raises the maximum first so that minimum never exceeds maximum. Example:
                // with min 0 and max 0, setting 5 moves max to 5 (5 <= old min 0 is false, so
                // nothing bounces back), then min becomes 5.
                if ( value >= maximumRpm ) {
                    MaximumRpm = value;
                }

                minimumRpm = value;
                RaisePropertyChanged( "MinimumRpm" );
            }
        }

        public double MaximumRpm {
            get { return maximumRpm; }
            set {
                if ( DoubleUtil.AreClose( value, maximumRpm ) ) {
                    return;
                }

                // This mirrors MinimumRpm. Example: with min 0 and max 0, setting -10 first moves
                // min to -10, then max becomes -10.
                if ( value <= minimumRpm ) {
                    MinimumRpm = value;
                }

                maximumRpm = value;
                RaisePropertyChanged( "MaximumRpm" );
            }
        }

        public bool InvertedRange {
            get { return invertedRange; }
            set {
                if ( value == invertedRange ) {
                    return;
                }

                invertedRange = value;
                RaisePropertyChanged( "InvertedRange" );
            }
        }

        /// <summary>
        /// In normal mode this returns true when the value lies inside [min, max], with both ends
        /// inclusive up to closeness. In inverted mode it returns true only when the value is
        /// strictly below min or strictly above max. Example: with the range [10, 20], the value 20
        /// gives true in normal mode and false when inverted.
        /// </summary>
        public bool IsValueOutsideRange( double value ) {
            if ( !invertedRange ) {
                return DoubleUtil.GreaterThanOrClose( value, minimumRpm ) && DoubleUtil.LessThanOrClose( value, maximumRpm );
            }
            else {
                return ( DoubleUtil.LessThan( value, minimumRpm ) || DoubleUtil.GreaterThan( value, maximumRpm ) );
            }
        }

        public Range() {
            langSection = GetType().ToString().ToUpper();
        }

        public override string ToString() {
            if ( !InvertedRange ) {
                return string.Format( LangProvider.Instance.GetStringDefault( langSection, "NORMAL", "[{0},{1}]" ), minimumRpm.Clean( 0 ), maximumRpm.Clean( 0 ) );
            }
            else {
                return string.Format( LangProvider.Instance.GetStringDefault( langSection, "INVERTED", "x < {0} and x > {1}" ), minimumRpm.Clean( 0 ), maximumRpm.Clean( 0 ) );
            }
        }

        public bool Equals( Range other ) {
            if ( ReferenceEquals( null, other ) ) {
                return false;
            }
            if ( ReferenceEquals( this, other ) ) {
                return true;
            }
            // This uses exact double equality, not the closeness the setters use.
            return other.minimumRpm.Equals( minimumRpm ) && other.maximumRpm.Equals( maximumRpm ) && other.invertedRange.Equals( invertedRange );
        }

        public override bool Equals( object obj ) {
            if ( ReferenceEquals( null, obj ) ) {
                return false;
            }
            if ( ReferenceEquals( this, obj ) ) {
                return true;
            }
            // This requires the exact type Range, so an instance of a derived type never equals a
            // Range.
            if ( obj.GetType() != typeof( Range ) ) {
                return false;
            }
            return Equals( (Range)obj );
        }

        public override int GetHashCode() {
            unchecked {
                int result = minimumRpm.GetHashCode();
                result = ( result * 397 ) ^ maximumRpm.GetHashCode();
                result = ( result * 397 ) ^ invertedRange.GetHashCode();
                return result;
            }
        }

        /// <summary>
        /// The static object.Equals treats two nulls as equal and one null as unequal, then calls
        /// the virtual Equals.
        /// </summary>
        public static bool operator ==( Range left, Range right ) {
            return Equals( left, right );
        }

        public static bool operator !=( Range left, Range right ) {
            return !Equals( left, right );
        }

    }
}
