using System;
using System.IO;
using System.Windows;

namespace ReadyNasMonitor.Logic {
    /// <summary>
    /// Service logger (static class).
    /// </summary>
    public static class Logger {
        private const string LANG_SECTION = "LOGGER";

        // Available log level values
        public static Enumerations.LogLevel Level {
            get { return Properties.Settings.Default.LogLevel; }
            // Each setter saves the settings at once, so a change persists even if the application
            // exits without saving.
            set { Properties.Settings.Default.LogLevel = value; Properties.Settings.Default.Save(); }
        }

        // Logfile directory
        public static string Directory {
            get { return Properties.Settings.Default.LogDirectory; }
            set { Properties.Settings.Default.LogDirectory = value; Properties.Settings.Default.Save(); }
        }

        //Logfile trace details
        public static bool FullTrace {
            get { return Properties.Settings.Default.LogFullTrace; }
            set { Properties.Settings.Default.LogFullTrace = value; Properties.Settings.Default.Save(); }
        }

        /// <summary>
        /// Opens explorer with log folder.
        /// </summary>
        public static void OpenLogFolder() {
            System.Diagnostics.Process logFolder = new System.Diagnostics.Process();
            logFolder.StartInfo.FileName = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "explorer.exe");
            logFolder.StartInfo.Arguments = LogFolder;
            logFolder.Start();
        }

        /// <summary>
        /// Returns full specified log folder.
        /// </summary>
        public static string LogFolder {
            // An empty or whitespace directory falls back to the user's Personal folder, and a
            // "ReadyNasMonitor" subfolder is always appended, e.g. "D:\Logs" gives
            // "D:\Logs\ReadyNasMonitor".
            get { return Path.Combine(String.IsNullOrWhiteSpace(Properties.Settings.Default.LogDirectory) ? Environment.GetFolderPath(Environment.SpecialFolder.Personal) : Properties.Settings.Default.LogDirectory, "ReadyNasMonitor"); }
        }

        /// <summary>
        /// Appends line in log file, if level is Debug.
        /// </summary>
        /// <param name="message">
        /// Description message
        /// </param>
        /// <param name="exception">
        /// Exception object used to get and write exception message.
        /// </param>
        public static void Append(string message, Exception exception, Enumerations.LogLevel level = Enumerations.LogLevel.Error) {
            // Serializes writers so the exists checks, header creation and append are not
            // interleaved between threads.
            lock (Logger.Locker) {
                // A message is written only when its level is not above the configured level in
                // the enum order.
                if (Properties.Settings.Default.LogLevel < level) {
                    //Do not log
                    return;
                }

                string logFolder = LogFolder;
                // One file per local calendar day, so a new file starts after midnight.
                string logPath = Path.Combine(logFolder, String.Format("RNM_Log_{0}.txt", DateTime.Now.ToString("yyyyMMdd")));

                try {
                    if (!System.IO.Directory.Exists(logFolder)) {
                        // Create if not exitst
                        System.IO.Directory.CreateDirectory(logFolder);
                    }

                    if (!File.Exists(logPath)) {
                        // Create if does not exist
                        using (StreamWriter tw = File.CreateText(logPath)) {
                            // The header is written only when the day's file is first created.
                            tw.WriteLine(LangProvider.Instance.GetStringDefault(LANG_SECTION, "HEADER", "ReadyNasMonitor Log File - {0}"), DateTime.Now);
                        }
                    }

                    // Write log line
                    using (StreamWriter tw = File.AppendText(logPath)) {
                        // Fields are time, level right-aligned to six characters, message and
                        // exception message, separated by semicolons.
                        tw.WriteLine(String.Format("{0}; {1,6};{2};{3}", DateTime.Now.ToString("HH:mm:ss.fff"), level, message, (exception != null) ? exception.Message : String.Empty));
                        if (Properties.Settings.Default.LogFullTrace && exception != null) {
                            tw.WriteLine(exception.StackTrace);
                        }
                    }
                } catch (Exception) { }
            }
        }

        /// <summary>
        /// Public, so other code can lock on it to coordinate with log writes.
        /// </summary>
        public static object Locker = new object();
    }
}
