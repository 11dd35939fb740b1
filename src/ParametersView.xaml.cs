/*
 * Code-behind for the settings window. When the window closes, the stored settings are applied to
 * the running monitor and to the per-user Windows startup list. Two buttons write the latest
 * decoded data into timestamped text files in the user's documents folder and open them in
 * Notepad: one file holds the raw payload and the other a per-device report. Clicking the trace
 * path text opens a folder picker that writes the chosen folder into the TracePath setting. The
 * handlers read shared state from ViewModelLocator.MainStatic and return quietly when the monitor
 * or data is missing.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using ReadyNasMonitor.Logic.Base;
using ReadyNasMonitor.Model;
using ReadyNasMonitor.Model.Devices;
using ReadyNasMonitor.Properties;
using ReadyNasMonitor.ViewModel;
using Ookii.Dialogs.Wpf;

namespace ReadyNasMonitor {
    public partial class ParametersView {
        public ParametersView() {
            InitializeComponent();
        }

        private void Window_Closing(object sender, CancelEventArgs e) {
            // The registry entry is synced on every close, before the monitor null check, so it is
            // applied even when no monitor exists.
            startup(Settings.Default.AutoStartWithWindows);
            NasMonitor monitor = ViewModelLocator.MainStatic.Monitor;
            if (monitor == null) {
                return;
            }
            // Changes made in the window reach the monitor only here, when the window closes.
            monitor.Ip = Settings.Default.NasIp;
            monitor.Requester.RequestInterval = Settings.Default.RequestInterval;
            monitor.Requester.TimeOutInterval = Settings.Default.RequestTimeout;
        }

        private void startup(bool add) {
            // The current user's Run key is opened writable; if it cannot be opened, the method
            // does nothing.
            RegistryKey registryKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run", true);
            if (registryKey == null) {
                return;
            }
            if (add) {
                // An existing non-blank entry is left as it is, so its stored path is not
                // rewritten even if it points to another executable location.
                if (string.IsNullOrWhiteSpace(registryKey.GetValue("ReadyNas Monitor", string.Empty).ToString())) {
                    // The path is quoted so that a location containing spaces is read as one
                    // command.
                    registryKey.SetValue("ReadyNas Monitor", "\"" + Assembly.GetEntryAssembly().Location + "\"", RegistryValueKind.String);
                }
            } else {
                // Passing false makes the deletion a no-op when the value is absent, instead of
                // throwing.
                registryKey.DeleteValue("ReadyNas Monitor", false);
            }
            registryKey.Close();
        }

        private void btnRawData_Click(object sender, RoutedEventArgs e) {
            NasInfo nasInfo = ViewModelLocator.MainStatic.NasInfo;
            if (nasInfo == null) {
                return;
            }
            NasMonitor monitor = ViewModelLocator.MainStatic.Monitor;
            if (monitor == null) {
                return;
            }
            if (!nasInfo.AreDataOk) {
                return;
            }
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // The timestamp has one-second resolution, so each click normally gets its own file.
            // Two clicks in the same second write to the same name, and the second overwrites the
            // first.
            string file = "ReadyNas Monitor Raw Data " + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + ".txt";
            string fullName = Path.Combine(folder, file);
            string text = "ReadyNas© Monitor version " + Properties.Resources.ApplicationVersion + " (" + Properties.Resources.ApplicationDate + ") by John Smith www.maker-site.example/blog" + Environment.NewLine
                          + "Nas Raw Data decoded on " + nasInfo.LastDecode.ToLongDateString() + " " + nasInfo.LastDecode.ToLongTimeString() + " - Query cycle n° " + monitor.Requester.Cycles
                          + Environment.NewLine + Environment.NewLine + "Store in " + fullName + Environment.NewLine + Environment.NewLine + nasInfo.LastRawData;
            File.WriteAllText(fullName, text);
            Process.Start("notepad.exe", fullName);
        }

        private void btnDetailInfo_Click(object sender, RoutedEventArgs e) {
            NasInfo nasInfo = ViewModelLocator.MainStatic.NasInfo;
            if (nasInfo == null) {
                return;
            }
            NasMonitor monitor = ViewModelLocator.MainStatic.Monitor;
            if (monitor == null) {
                return;
            }
            if (!nasInfo.AreDataOk) {
                return;
            }
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string file = "ReadyNas Monitor Detailed Data " + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + ".txt";
            string fullName = Path.Combine(folder, file);
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("ReadyNas© Monitor version " + Properties.Resources.ApplicationVersion + " (" + Properties.Resources.ApplicationDate + ") by John Smith www.maker-site.example/blog");
            sb.AppendLine("Nas Raw Data decoded on " + nasInfo.LastDecode.ToLongDateString() + " " + nasInfo.LastDecode.ToLongTimeString());
            sb.AppendLine("Store in " + fullName);
            sb.AppendLine();
            sb.AppendLine("Requester Interval: " + monitor.Requester.RequestInterval);
            sb.AppendLine("Requester Timeout: " + monitor.Requester.TimeOutInterval);
            sb.AppendLine("Number of query cycles since application startup: " + monitor.Requester.Cycles);
            sb.AppendLine();
            sb.AppendLine("Server Name: " + nasInfo.Name);
            sb.AppendLine("Nas IP: " + nasInfo.Ip);
            sb.AppendLine("Nas Mac address: " + nasInfo.MacAddress);
            sb.AppendLine();
            sb.AppendLine(nasInfo.Model.ToString());
            sb.AppendLine();
            sb.AppendLine("Raidiator version " + nasInfo.Raidiator + " " + nasInfo.RaidiatorDate.ToLongDateString() + " " + nasInfo.RaidiatorDate.ToLongTimeString());
            sb.AppendLine();
            sb.AppendLine("Boot: " + (nasInfo.Boot.IsPresent ? nasInfo.Boot.ToString() : "n/a"));
            sb.AppendLine();
            foreach (BaseDevice device in nasInfo.AllDevices) {
                // NasModel entries are skipped in this loop because the model is written
                // separately above.
                if (device is NasModel) {
                    continue;
                }
                if (device.IsPresent) {
                    sb.AppendLine(device.ToString());
                } else {
                    // Absent devices are still listed by keyword, and their raw line follows as
                    // for present ones.
                    sb.AppendLine(device.Keyword + " is not present");
                }
                sb.AppendLine("Raw: " + device.Line);
                sb.AppendLine();
            }
            // This section is written only when at least one lost entry exists.
            if (nasInfo.LostEntries.Count > 0) {
                sb.AppendLine();
                sb.AppendLine("Lost entries (devices that can't be decoded by the application). Count = " + nasInfo.LostEntries.Count);
                foreach (BaseDevice device in nasInfo.LostEntries) {
                    sb.AppendLine(device.ToString());
                    sb.AppendLine("Raw: " + device.Line);
                    sb.AppendLine();
                }
            }
            sb.AppendLine();
            sb.AppendLine("--- End of report ---");
            File.WriteAllText(fullName, sb.ToString());
            Process.Start("notepad.exe", fullName);
        }

        private void TextBox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // The sender is expected to be a TextBlock whose Text shows the current trace path;
            // any other sender is ignored.
            TextBlock tb = sender as TextBlock;
            if (tb == null) {
                return;
            }
            
            string path = tb.Text;

            VistaFolderBrowserDialog dialog = new VistaFolderBrowserDialog {
                Description = "Select the folder to save Xml trace files",
                SelectedPath = string.IsNullOrWhiteSpace(path) ? Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ReadyNasMonitor"), "XmlTraces") : path,
                UseDescriptionForTitle = true
            };

            // ShowDialog returns a nullable bool, so only an explicit true counts as a confirmed
            // choice.
            if (dialog.ShowDialog() == true) {
                Settings.Default.TracePath = dialog.SelectedPath;
                return;
            }
            // On cancel, the setting is set back to the text that was shown, which keeps the
            // previous path.
            Settings.Default.TracePath = path;
        }
    }
}
