/*
 * Temperature records one probe's current and maximum-expected readings in both Celsius and
 * Fahrenheit. Current and MaxExpected pick one unit from the static NasInfo.Metric flag. The
 * getters return values passed through DoubleUtil.Clean. Setters ignore values close to the stored
 * one. When a setter does store a value, it raises both its own name and the matching
 * unit-independent property, so views bound to Current or MaxExpected refresh.
 */
namespace ReadyNasMonitor.Model.Devices {
    using System;

    using Logic.Base;
    using Logic.Utils;

    [Serializable]
    public class Temperature : BaseDevice, IEquatable<Temperature> {
        private double degrees;
        private double fahrenheits;
        private double maxExpectedDegrees;
        private double maxExpectedFahrenheits;

        public double Degrees {
            // Celsius values are read through Clean with argument 1. The raw field is kept
            // unchanged for equality and hashing.
            get { return DoubleUtil.Clean( degrees, 1 ); }
            set {
                // The closeness test is against the raw field, not the cleaned value the getter
                // returns.
                if ( DoubleUtil.AreClose( degrees, value ) ) {
                    return;
                }

                degrees = value;

                RaisePropertyChanged( "Degrees" );
                // Current depends on this field when NasInfo.Metric is set, so it is notified too.
                RaisePropertyChanged( "Current" );
            }
        }

        public double Fahrenheits {
            // Fahrenheit values use Clean with argument 2, unlike the Celsius properties.
            get { return DoubleUtil.Clean( fahrenheits, 2 ); }
            set {
                if ( DoubleUtil.AreClose( fahrenheits, value ) ) {
                    return;
                }

                fahrenheits = value;
                RaisePropertyChanged( "Fahrenheits" );
                // Current reads this field when NasInfo.Metric is false.
                RaisePropertyChanged( "Current" );
            }
        }

        public double MaxExpectedDegrees {
            get { return DoubleUtil.Clean( maxExpectedDegrees, 1 ); }
            set {
                if ( DoubleUtil.AreClose( maxExpectedDegrees, value ) ) {
                    return;
                }

                maxExpectedDegrees = value;
                RaisePropertyChanged( "MaxExpectedDegrees" );
                // MaxExpected also reads this value in metric mode, so it is notified as well.
                RaisePropertyChanged( "MaxExpected" );
            }
        }

        public double MaxExpectedFahrenheits {
            get { return DoubleUtil.Clean( maxExpectedFahrenheits, 2 ); }
            set {
                if ( DoubleUtil.AreClose( value, maxExpectedFahrenheits ) ) {
                    return;
                }

                maxExpectedFahrenheits = value;
                RaisePropertyChanged( "MaxExpectedFahrenheits" );
                // This is the Fahrenheit source of MaxExpected, which is notified alongside.
                RaisePropertyChanged( "MaxExpected" );
            }
        }

        public double Current {
            // The unit follows the shared static NasInfo.Metric flag, not anything stored on this
            // probe. Alarms compare this value against their Range, so range bounds are read in
            // the same unit.
            get { return NasInfo.Metric ? Degrees : Fahrenheits; }
        }

        public double MaxExpected {
            get { return NasInfo.Metric ? MaxExpectedDegrees : MaxExpectedFahrenheits; }
        }

        public override void Clear() {
            base.Clear();

            // Going through the setters means change events fire only for fields that were not
            // already close to 0.
            Degrees = 0;
            Fahrenheits = 0;
            MaxExpectedDegrees = 0;
            MaxExpectedFahrenheits = 0;
        }

        public override string ToString() {
            return string.Format( "{0}, Degrees: {1}, Fahrenheits: {2}, MaxExpectedDegrees: {3}, MaxExpectedFahrenheits: {4}", base.ToString(), Degrees, Fahrenheits, MaxExpectedDegrees, MaxExpectedFahrenheits );
        }

        public bool Equals( Temperature other ) {
            if ( ReferenceEquals( null, other ) ) {
                return false;
            }
            if ( ReferenceEquals( this, other ) ) {
                return true;
            }
            // The raw fields are compared with exact double equality, not the cleaned getter
            // values or closeness.
            return base.Equals( other ) && other.degrees.Equals( degrees ) && other.fahrenheits.Equals( fahrenheits ) && other.maxExpectedDegrees.Equals( maxExpectedDegrees ) && other.maxExpectedFahrenheits.Equals( maxExpectedFahrenheits );
        }

        public override bool Equals( object obj ) {
            if ( ReferenceEquals( null, obj ) ) {
                return false;
            }
            if ( ReferenceEquals( this, obj ) ) {
                return true;
            }
            return Equals( obj as Temperature );
        }

        public override int GetHashCode() {
            unchecked {
                int result = base.GetHashCode();
                // Hashing uses the same raw fields that Equals compares, so equal instances get
                // equal hashes.
                result = ( result * 397 ) ^ degrees.GetHashCode();
                result = ( result * 397 ) ^ fahrenheits.GetHashCode();
                result = ( result * 397 ) ^ maxExpectedDegrees.GetHashCode();
                result = ( result * 397 ) ^ maxExpectedFahrenheits.GetHashCode();
                return result;
            }
        }

        public static bool operator ==( Temperature left, Temperature right ) {
            return Equals( left, right );
        }

        public static bool operator !=( Temperature left, Temperature right ) {
            return !Equals( left, right );
        }
    }
}
