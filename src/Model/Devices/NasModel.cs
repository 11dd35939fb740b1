/*
 * NasModel stores the mode, model and architecture text of a device. It adds these to what
 * BaseDevice provides. The getters present a null field as an empty string. The setters raise a
 * change notification only when the stored value really changes. Clear, ToString, equality and
 * hashing all extend the BaseDevice versions with these three fields.
 */
namespace ReadyNasMonitor.Model.Devices {
    using System;

    using Logic.Base;

    [Serializable]
    public class NasModel : BaseDevice, IEquatable<NasModel> {
        private string architecture;
        private string mode;
        private string model;

        public string Mode {
            // A null field reads as "", so bindings never receive null.
            get { return mode ?? ""; }
            set {
                // This compares against the raw field. Assigning "" while the field is still null
                // therefore counts as a change and raises the event.
                if ( mode == value ) {
                    return;
                }

                mode = value;
                RaisePropertyChanged( "Mode" );
            }
        }

        public string Model {
            get { return model ?? ""; }
            set {
                if ( model == value ) {
                    return;
                }

                model = value;
                RaisePropertyChanged( "Model" );
            }
        }

        public string Architecture {
            get { return architecture ?? ""; }
            set {
                if ( architecture == value ) {
                    return;
                }

                architecture = value;
                RaisePropertyChanged( "Architecture" );
            }
        }

        /// <summary>
        /// Base state is cleared first. Then the three fields go through their setters, so each
        /// raises a change only if it was not already empty.
        /// </summary>
        public override void Clear() {
            base.Clear();

            Mode = string.Empty;
            Model = string.Empty;
            Architecture = string.Empty;
        }

        public override string ToString() {
            return string.Format( "{0}, Mode: {1}, Model: {2}, Architecture: {3}", base.ToString(), Mode, Model, Architecture );
        }

        public bool Equals( NasModel other ) {
            if ( ReferenceEquals( null, other ) ) {
                return false;
            }
            if ( ReferenceEquals( this, other ) ) {
                return true;
            }
            // This compares the raw fields rather than the getters. A null field and an empty
            // field are therefore unequal here, even though both read as "".
            return base.Equals( other ) && Equals( other.mode, mode ) && Equals( other.model, model ) && Equals( other.architecture, architecture );
        }

        public override bool Equals( object obj ) {
            if ( ReferenceEquals( null, obj ) ) {
                return false;
            }
            if ( ReferenceEquals( this, obj ) ) {
                return true;
            }
            return Equals( obj as NasModel );
        }

        public override int GetHashCode() {
            unchecked {
                int result = base.GetHashCode();
                // A null field contributes 0. Each step multiplies the running hash by 397 and
                // XORs in the next field.
                result = ( result * 397 ) ^ ( mode != null ? mode.GetHashCode() : 0 );
                result = ( result * 397 ) ^ ( model != null ? model.GetHashCode() : 0 );
                result = ( result * 397 ) ^ ( architecture != null ? architecture.GetHashCode() : 0 );
                return result;
            }
        }

        public static bool operator ==( NasModel left, NasModel right ) {
            return Equals( left, right );
        }

        public static bool operator !=( NasModel left, NasModel right ) {
            return !Equals( left, right );
        }
    }
}
