/*
 * Holds four NAS description strings in a WPF user control. Each setter stores the value in its
 * backing field and copies it into the matching text box, so each getter returns the last value
 * set rather than reading the text box back.
 */
using System.Windows;
using System.Windows.Controls;

namespace ReadyNasMonitor {
    public partial class NasModelPanel : UserControl {
        /// <summary>
        /// The fields start empty, so each getter returns an empty string rather than null until
        /// its setter runs.
        /// </summary>
        private string model = string.Empty;
        private string architecture = string.Empty;
        private string macAddress = string.Empty;
        private string raidiator = string.Empty;

        public NasModelPanel() {
            InitializeComponent();
        }

        public string Model {
            set { model = value; txtModel.Text = value; }
            get { return model; }
        }

        public string Architecture {
            set { architecture = value; txtArchitecture.Text = value; }
            get { return architecture; }
        }

        public string Mac {
            set { macAddress = value; txtMac.Text = value; }
            get { return macAddress; }
        }

        public string Raidiator {
            set { raidiator = value; txtRaidiator.Text = value; }
            get { return raidiator; }
        }
    }
}
