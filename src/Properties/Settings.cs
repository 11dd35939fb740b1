using System.Configuration;
using System.Windows;
using ReadyNasMonitor.Logic.Enumerations;

namespace ReadyNasMonitor.Properties
{
    /// <summary>
    /// User settings of the application, saved in the user's application data.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        #region window

        [UserScopedSetting]
        [DefaultSettingValue("Empty")]
        public Rect MainWindowPosition
        {
            get { return (Rect)this["MainWindowPosition"]; }
            set { this["MainWindowPosition"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Normal")]
        public WindowState MainWindowState
        {
            get { return (WindowState)this["MainWindowState"]; }
            set { this["MainWindowState"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool AllowMultipleInstances
        {
            get { return (bool)this["AllowMultipleInstances"]; }
            set { this["AllowMultipleInstances"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool AutoStartWithWindows
        {
            get { return (bool)this["AutoStartWithWindows"]; }
            set { this["AutoStartWithWindows"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool IsOnByDefault
        {
            get { return (bool)this["IsOnByDefault"]; }
            set { this["IsOnByDefault"] = value; }
        }

        #endregion

        #region NAS and requests

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string NasIp
        {
            get { return (string)this["NasIp"]; }
            set { this["NasIp"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string NasMac
        {
            get { return (string)this["NasMac"]; }
            set { this["NasMac"] = value; }
        }

        /// <summary>
        /// Time between two requests, in milliseconds.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("5000")]
        public int RequestInterval
        {
            get { return (int)this["RequestInterval"]; }
            set { this["RequestInterval"] = value; }
        }

        /// <summary>
        /// Time to wait for an answer, in milliseconds.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("3000")]
        public int RequestTimeout
        {
            get { return (int)this["RequestTimeout"]; }
            set { this["RequestTimeout"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int NbDisks
        {
            get { return (int)this["NbDisks"]; }
            set { this["NbDisks"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int NbVolumes
        {
            get { return (int)this["NbVolumes"]; }
            set { this["NbVolumes"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int NbFans
        {
            get { return (int)this["NbFans"]; }
            set { this["NbFans"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int NbPowers
        {
            get { return (int)this["NbPowers"]; }
            set { this["NbPowers"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int NbUps
        {
            get { return (int)this["NbUps"]; }
            set { this["NbUps"] = value; }
        }

        #endregion

        #region simple alarms and meter ranges

        [UserScopedSetting]
        [DefaultSettingValue("50")]
        public double SimpleAlarmDiskTemperature
        {
            get { return (double)this["SimpleAlarmDiskTemperature"]; }
            set { this["SimpleAlarmDiskTemperature"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("4000")]
        public double SimpleAlarmFanSpeed
        {
            get { return (double)this["SimpleAlarmFanSpeed"]; }
            set { this["SimpleAlarmFanSpeed"] = value; }
        }

        /// <summary>
        /// Fraction of the expected voltage.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0.05")]
        public double SimpleAlarmPowerPercentage
        {
            get { return (double)this["SimpleAlarmPowerPercentage"]; }
            set { this["SimpleAlarmPowerPercentage"] = value; }
        }

        /// <summary>
        /// Fraction of the full charge.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0.5")]
        public double SimpleAlarmUpsPercentage
        {
            get { return (double)this["SimpleAlarmUpsPercentage"]; }
            set { this["SimpleAlarmUpsPercentage"] = value; }
        }

        /// <summary>
        /// Fraction of the volume used.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0.9")]
        public double SimpleAlarmVolumePercentage
        {
            get { return (double)this["SimpleAlarmVolumePercentage"]; }
            set { this["SimpleAlarmVolumePercentage"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("20")]
        public double SimpleRangeDiskMinimum
        {
            get { return (double)this["SimpleRangeDiskMinimum"]; }
            set { this["SimpleRangeDiskMinimum"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("60")]
        public double SimpleRangeDiskMaximum
        {
            get { return (double)this["SimpleRangeDiskMaximum"]; }
            set { this["SimpleRangeDiskMaximum"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public double SimpleRangeFanMinimum
        {
            get { return (double)this["SimpleRangeFanMinimum"]; }
            set { this["SimpleRangeFanMinimum"] = value; }
        }

        /// <summary>
        /// 0 lets the meter take the maximum of the NAS model.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public double SimpleRangeFanMaximum
        {
            get { return (double)this["SimpleRangeFanMaximum"]; }
            set { this["SimpleRangeFanMaximum"] = value; }
        }

        /// <summary>
        /// Fraction of the expected voltage shown on each side of it.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0.1")]
        public double SimpleRangePowerPercentage
        {
            get { return (double)this["SimpleRangePowerPercentage"]; }
            set { this["SimpleRangePowerPercentage"] = value; }
        }

        #endregion

        #region log and trace

        [UserScopedSetting]
        [DefaultSettingValue("Alarm")]
        public LogLevel LogLevel
        {
            get { return (LogLevel)this["LogLevel"]; }
            set { this["LogLevel"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LogDirectory
        {
            get { return (string)this["LogDirectory"]; }
            set { this["LogDirectory"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool LogFullTrace
        {
            get { return (bool)this["LogFullTrace"]; }
            set { this["LogFullTrace"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool LogAlarms
        {
            get { return (bool)this["LogAlarms"]; }
            set { this["LogAlarms"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool LogLosts
        {
            get { return (bool)this["LogLosts"]; }
            set { this["LogLosts"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool ActivateTrace
        {
            get { return (bool)this["ActivateTrace"]; }
            set { this["ActivateTrace"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string TracePath
        {
            get { return (string)this["TracePath"]; }
            set { this["TracePath"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool TraceByDay
        {
            get { return (bool)this["TraceByDay"]; }
            set { this["TraceByDay"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool XmlCompact
        {
            get { return (bool)this["XmlCompact"]; }
            set { this["XmlCompact"] = value; }
        }

        #endregion
    }
}
