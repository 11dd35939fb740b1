/*
 * Shows one NAS device's health as a row of meter controls and can append each reading to an XML
 * trace file. Messenger notifications drive it. They queue work onto the UI dispatcher to turn the
 * meters on or off, rebuild them, or fill them from a new NasInfo. updateMeters first recreates
 * one meter per disk, volume, fan, power supply and UPS through buildUI, then looks each one up by
 * its Tag to set its range, value, alarm and info texts. It then queues createTrace to write the
 * same reading as XML. The areMeterActive flag is shared by the activate/deactivate methods and by
 * each new meter's Loaded handler, so meters added later match the current on/off state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Xml;
using ReadyNasMonitor.Logic.Utils;
using ReadyNasMonitor.Logic;
using ReadyNasMonitor.ViewModel;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Navigation;
using System.Diagnostics;
using GalaSoft.MvvmLight.Messaging;
using ReadyNasMonitor.Messaging;
using ReadyNasMonitor.Model;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Threading;
using System.IO;
using System.Globalization;
using ReadyNasMonitor.Logic.Enumerations;
using Ookii.Dialogs.Wpf;
using System.Windows.Media.Animation;

namespace ReadyNasMonitor
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Section key used for the localized message lookups; it is the runtime type name in upper
        /// case, for example READYNASMONITOR.MAINWINDOW.
        /// </summary>
        readonly string langSection;
        /// <summary>
        /// Trace folder that last failed to be created or written to; createTrace skips any later
        /// trace into this same folder.
        /// </summary>
        private string lastErrorFolder = string.Empty;
        /// <summary>
        /// LastDecode timestamp of the most recent reading handed to createTrace, so the same
        /// reading is not traced twice; MinValue means nothing has been seen yet.
        /// </summary>
        private DateTime lastentry = DateTime.MinValue;

        public MainWindow()
        {
            InitializeComponent();

            // GetType() returns the runtime type, so the key follows the actual class of this
            // window.
            this.langSection = this.GetType().ToString().ToUpper();

            this.Closing += (s, e) =>
            {
                // Releases the view models through the locator when the window is closing.
                ViewModelLocator.Cleanup();
            };

            // Restoring the saved position and building the initial UI wait until Loaded, when the
            // named controls from the XAML exist.
            this.Loaded += mainWindow_Loaded;


            // Messages handling

            Messenger.Default.Register<NotificationMessage>(
                this,
                (n) =>
                {
                    // The firewall results only show a message box. The meter messages below are
                    // queued with BeginInvoke, so they run later on the UI thread that owns the
                    // meter controls.
                    if (n.Notification == MessageConstants.FirewallOk.ToString())
                    {
                        MessageBox.Show(LangProvider.Instance.GetStringDefault(this.langSection, "FWOK", "Firewall has been opened."));
                    }

                    if (n.Notification == MessageConstants.FirewallFailed.ToString())
                    {
                        MessageBox.Show(LangProvider.Instance.GetStringDefault(this.langSection, "FWFAIL", "Failed to open Firewall port."));
                    }

                    if (n.Notification == MessageConstants.ActivateMeters.ToString())
                    {
                        // activateMeters and deactivateMeters return early when the flag already
                        // matches, so repeated messages do nothing.
                        DispatcherHelper.UIDispatcher.BeginInvoke(new Action(activateMeters));
                    }

                    if (n.Notification == MessageConstants.DeactivateMeters.ToString())
                    {
                        DispatcherHelper.UIDispatcher.BeginInvoke(new Action(deactivateMeters));
                    }
                }
                );

            // The BuildMetersUi payload is passed to buildUI unchanged. buildUI only reads its
            // Info, so a payload with Info null just clears the existing meters.
            Messenger.Default.Register<NotificationMessage<ViewModel.MainViewModel.BuildMeterInfos>>
                (
                this,
                (n) =>
                {
                    if (n.Notification == MessageConstants.BuildMetersUi.ToString())
                    {
                        DispatcherHelper.UIDispatcher.BeginInvoke(new Action(() => buildUI(n.Content)));
                    }
                }

                );

            // Each new NasInfo reading refreshes every meter through updateMeters on the UI
            // dispatcher.
            Messenger.Default.Register<NotificationMessage<NasInfo>>
            (
                this,
                (n) =>
                {
                    if (n.Notification == MessageConstants.NewNasInformation.ToString())
                    {
                        DispatcherHelper.UIDispatcher.BeginInvoke(new Action(() => updateMeters(n.Content)));
                    }
                }
            );
        }

        #region meters
        // meters


        private bool areMeterActive = false;

        /// <summary>
        /// Turns every meter off, clears their alarms, and clears the temperature control's error
        /// state, then records the state in areMeterActive.
        /// </summary>
        private void deactivateMeters()
        {
            // Already inactive: nothing to do, and the alarm flags set since then are left as they
            // are.
            if (!areMeterActive) return;

            // Only MiniMeter children are touched; other children of the container panel are
            // skipped by the type filter.
            foreach (MiniMeter m in spControlContainer.Children.Cast<UIElement>().Where(c => c is MiniMeter).Select(c => c as MiniMeter))
            {
                m.IsAlarmOn = false;
                m.IsActive = false;
            }

            this.nasTemperature.IsInError = false;
            this.nasTemperature.IsActive = false;

            areMeterActive = false;
        }

        /// <summary>
        /// Turns on every meter and the temperature control. Alarm flags are not changed here;
        /// updateMeters sets them.
        /// </summary>
        private void activateMeters()
        {
            // Already active: nothing to do.
            if (areMeterActive) return;

            foreach (MiniMeter m in spControlContainer.Children.Cast<UIElement>().Where(c => c is MiniMeter).Select(c => c as MiniMeter))
            {
                m.IsActive = true;
            }

            this.nasTemperature.IsActive = true;

            // New meters created after this point pick up the active state in m_Loaded.
            areMeterActive = true;
        }


        /// <summary>
        /// Sets a single meter active without touching the shared areMeterActive flag; used from
        /// m_Loaded for meters added after the last state change.
        /// </summary>
        private void directActivateMeter(MiniMeter m)
        {
            m.IsActive = true;
        }

        /// <summary>
        /// Sets a single meter inactive without touching the shared flag.
        /// </summary>
        private void directDeactivateMeter(MiniMeter m)
        {
            m.IsActive = false;
        }

        
        /// <summary>
        /// Restores the saved window placement, shows the version, clears the meter row and, if the
        /// monitor was left on at last close, asks the view model to start monitoring.
        /// </summary>
        private void mainWindow_Loaded(object sender, RoutedEventArgs e)
        {


            // Holding Alt while the window loads resets the saved position and state, which
            // recovers a window saved off screen.
            if (Keyboard.Modifiers == ModifierKeys.Alt)
            {
                Properties.Settings.Default.MainWindowPosition = Rect.Empty;
                Properties.Settings.Default.MainWindowState = WindowState.Maximized;
                Properties.Settings.Default.Save();
            }

            // Rect.Empty marks "no saved position", so the window keeps its XAML placement. Only
            // Left and Top are restored; the saved size is not applied.
            if (!Properties.Settings.Default.MainWindowPosition.IsEmpty)
            {
                this.Left = Properties.Settings.Default.MainWindowPosition.Left;
                this.Top = Properties.Settings.Default.MainWindowPosition.Top;
            }

            // A saved Maximized state is not applied here, so the window opens in its XAML state
            // instead.
            if (Properties.Settings.Default.MainWindowState != WindowState.Maximized)
            {
                this.WindowState = Properties.Settings.Default.MainWindowState;
            }

            this.txtVersion.Text = "Version " + Properties.Resources.ApplicationVersion + " (" + Properties.Resources.ApplicationDate + ")";

            // One slot for each NbDeviceChecking value used below, indexed by casting the enum to
            // int, so the array must hold at least as many slots as the largest index plus one.
            int[] counts = new int[5];
            counts[(int)NbDeviceChecking.NbDisk] = ReadyNasMonitor.Properties.Settings.Default.NbDisks;
            counts[(int)NbDeviceChecking.NbVolumes] = ReadyNasMonitor.Properties.Settings.Default.NbVolumes;
            counts[(int)NbDeviceChecking.NbFans] = ReadyNasMonitor.Properties.Settings.Default.NbFans;
            counts[(int)NbDeviceChecking.NbPowers] = ReadyNasMonitor.Properties.Settings.Default.NbPowers;
            counts[(int)NbDeviceChecking.NbUps] = ReadyNasMonitor.Properties.Settings.Default.NbUps;

            // Info is null, so buildUI only removes existing meters and returns; the counts are
            // not read by buildUI.
            buildUI(new ViewModel.MainViewModel.BuildMeterInfos() { Counts = counts, Info = null });

            if (Properties.Settings.Default.IsOnByDefault)
            {
                // IsOnByDefault is saved from the on/off toggle in Window_Closing, so the monitor
                // resumes the way it was left.
                Messenger.Default.Send(new NotificationMessage(MessageConstants.StartMonitor.ToString()));
            }
        }



        /// <summary>
        /// Replaces all MiniMeter children with a fresh set built from infos.Info: disks, then
        /// volumes, fans, power supplies and at most one UPS, in that order. Each meter's Tag is
        /// the key that updateMeters later passes to getDeviceMeter.
        /// </summary>
        private void buildUI(MainViewModel.BuildMeterInfos infos)
        {
            // The meters are gathered into a list before removal, because removing them while
            // enumerating Children would change the collection during the loop.
            List<MiniMeter> metersToDelete = spControlContainer.Children.Cast<UIElement>().Where(c => c is MiniMeter).Select(c => c as MiniMeter).ToList();

            foreach (MiniMeter m in metersToDelete)
            {
                spControlContainer.Children.Remove(m);
            }

            metersToDelete.Clear();

            // With no payload or no Info the container is left with no meters at all.
            if (infos == null)
            {
                return;
            }

            if (infos.Info == null)
            {
                return;
            }







            for (int i = 0; i < infos.Info.Disks.Count; i++)
            {
                // Tag and label match the key used in updateMeters; for example disk number 3
                // gives "HD3".
                string n = "HD" + (int)infos.Info.Disks[i].Number;
                MiniMeter m = new MiniMeter()
                {
                    DeviceName = n,
                    ColorTheme = MiniMeterThemeColor.Blue,
                    Tag = n
                };


                // The meter's active state is set once it has loaded, from areMeterActive, in
                // m_Loaded.
                m.Loaded += new RoutedEventHandler(m_Loaded);
                spControlContainer.Children.Add(m);
            }

            for (int i = 0; i < infos.Info.Volumes.Count; i++)
            {
                // The volume letter is not known yet, so the label starts as "?:" until
                // updateMeters sets it from the volume.
                string n = "VOL" + (int)infos.Info.Volumes[i].Number;
                MiniMeter m = new MiniMeter()
                {
                    DeviceName = "?:",
                    ColorTheme = MiniMeterThemeColor.Green,
                    Tag = n
                };

                m.Loaded += new RoutedEventHandler(m_Loaded);
                spControlContainer.Children.Add(m);
            }

            for (int i = 0; i < infos.Info.Fans.Count; i++)
            {
                // Fan meters use "FAN"+number as their Tag and "Fan"+number as their label, for
                // example FAN2 and Fan2.
                int x = (int)infos.Info.Fans[i].Number;
                string n = "FAN" + x;
                MiniMeter m = new MiniMeter()
                {
                    DeviceName = "Fan" + x,
                    ColorTheme = MiniMeterThemeColor.Red,
                    Tag = n
                };

                m.Loaded += new RoutedEventHandler(m_Loaded);
                spControlContainer.Children.Add(m);
            }

            for (int i = 0; i < infos.Info.Powers.Count; i++)
            {
                // Power meters are tagged from the device Number, for example PWR1. updateMeters
                // looks them up with its own counter that starts at 1.
                int x = (int)infos.Info.Powers[i].Number;
                string n = "PWR" + x;
                MiniMeter m = new MiniMeter()
                {
                    DeviceName = "Pwr" + x,
                    ColorTheme = MiniMeterThemeColor.Red,
                    Tag = n
                };

                m.Loaded += new RoutedEventHandler(m_Loaded);
                spControlContainer.Children.Add(m);
            }

            // The loop runs once when a UPS is present and not at all otherwise, so at most one
            // UPS meter exists.
            for (int x = infos.Info.Ups.IsPresent ? 1 : 0, i = 0; i < x; i++)
            {
                // The concatenation yields "UPS1", the key updateMeters looks up.
                string n = "UPS" + 1;
                MiniMeter m = new MiniMeter()
                {
                    DeviceName = "UPS",
                    ColorTheme = MiniMeterThemeColor.Gray,
                    Tag = n
                };

                m.Loaded += new RoutedEventHandler(m_Loaded);
                spControlContainer.Children.Add(m);
            }
        }

        /// <summary>
        /// Runs once per new meter when it first loads, and applies the current shared on/off state
        /// to it.
        /// </summary>
        void m_Loaded(object sender, RoutedEventArgs e)
        {
            // The meter is read through "sender as MiniMeter"; this handler is only attached to
            // MiniMeter instances in buildUI.
            if (areMeterActive)
            {
                directActivateMeter(sender as MiniMeter);
            }
            else
            {
                directDeactivateMeter(sender as MiniMeter);
            }

            (sender as MiniMeter).Loaded -= new RoutedEventHandler(m_Loaded);
        }

        /// <summary>
        /// Returns the first MiniMeter whose Tag text equals deviceName, ignoring case, or null if
        /// there is none. Non-meter children are turned into null by the "as" cast and then
        /// filtered out.
        /// </summary>
        private MiniMeter getDeviceMeter(string deviceName)
        {
            return spControlContainer.Children.Cast<UIElement>()
                        .Select(c => c as MiniMeter)
                        .Where(m => m != null && string.Compare(m.Tag.ToString(), deviceName, StringComparison.OrdinalIgnoreCase) == 0)
                        .FirstOrDefault();
        }

        /// <summary>
        /// Rebuilds the meter row from the reading, then fills each meter. On a bad reading it
        /// shows placeholders and queues deactivation; otherwise it queues activation and tracing
        /// and sets the meters' values and alarms, logging alarms if that setting is on.
        /// </summary>
        private void updateMeters(NasInfo nasInfo)
        {
            // Every update recreates all meters, so a change in device count is reflected at once,
            // and meter settings from the previous update are not kept.
            buildUI(new ViewModel.MainViewModel.BuildMeterInfos() { Info = nasInfo });

            // A failed reading still leaves freshly built meters; they are then switched off
            // through the queued deactivateMeters.
            if (!nasInfo.AreDataOk)
            {
                Logic.Logger.Append("Update Meters, AreDataOk=false, cycle: " + nasInfo.QueryCycle.ToString(CultureInfo.InvariantCulture), null, LogLevel.Error);

                this.nasModelPanel.Mac = "?";
                this.nasModelPanel.Model = "?";
                this.nasModelPanel.Architecture = "?";
                this.nasModelPanel.Raidiator = "?";

                DispatcherHelper.UIDispatcher.BeginInvoke(new Action(deactivateMeters));
                return;
            }

            // Both calls are queued on the dispatcher, so activation and trace writing run after
            // this method has finished filling the meters.
            DispatcherHelper.UIDispatcher.BeginInvoke(new Action(activateMeters));
            DispatcherHelper.UIDispatcher.BeginInvoke(new Action(() => createTrace(nasInfo)));

            this.nasModelPanel.Mac = nasInfo.MacAddress;
            this.nasModelPanel.Model = nasInfo.Model.Model + " " + nasInfo.Model.Mode;
            this.nasModelPanel.Architecture = nasInfo.Model.Architecture;
            // In a custom date format "/" is the current culture's date separator, so the date
            // text follows the user's locale.
            this.nasModelPanel.Raidiator = nasInfo.Raidiator + " - " + nasInfo.RaidiatorDate.ToString("yyyy/MM/dd");


            foreach (Model.Devices.Disk d in nasInfo.Disks)
            {
                // Key format matches the Tag set in buildUI, for example "HD3".
                MiniMeter meter = getDeviceMeter("HD" + (int)d.Number);

                if (meter != null)
                {
                    meter.Minimum = Properties.Settings.Default.SimpleRangeDiskMinimum;
                    meter.Maximum = Properties.Settings.Default.SimpleRangeDiskMaximum;

                    // Disk value is the temperature, shown against the configured min/max range.
                    meter.Value = d.Degrees;
                    meter.Unit = "C";
                    meter.IsActive = d.IsPresent;
                    // The alarm fires when the temperature reaches the threshold or the disk state
                    // is Unknown; with a threshold of 50, a disk at 50 alarms.
                    meter.IsAlarmOn = (meter.Value >= Properties.Settings.Default.SimpleAlarmDiskTemperature) || (d.State == DiskState.Unknown);
                    meter.Info1 = d.DriveType;
                    meter.Info2 = d.State.ToString();
                    // Capacity unit is chosen by size: at least 1 TB shows TB, for example 1.5
                    // gives "1.5 TB"; below that any GB value above zero shows GB, for example
                    // "500.0 GB"; otherwise MB.
                    meter.Info3 = d.CapacityTB >= 1 ? (d.CapacityTB.ToString("#0.0") + " TB") :
                                            (d.CapacityGB > 0 ? (d.CapacityGB.ToString("#0.0") + " GB") :
                                            (d.CapacityMB.ToString("#0.0") + " MB"));

                    // Alarms are only logged when LogAlarms is set; the meter shows the alarm
                    // either way.
                    if (Properties.Settings.Default.LogAlarms &&
                        meter.IsAlarmOn)
                    {
                        Logger.Append(string.Format(
                            "Disk {0} temperature alarm (Current: {1}°C, Alarm: {2})",
                            (int)d.Number,
                            meter.Value,
                            Properties.Settings.Default.SimpleAlarmDiskTemperature)
                            , null, LogLevel.Alarm);
                    }
                }

            }

            foreach (Model.Devices.Volume v in nasInfo.Volumes)
            {
                MiniMeter meter = getDeviceMeter("VOL" + (int)v.Number);

                if (meter != null)
                {
                    meter.Minimum = 0;
                    meter.Maximum = 100;

                    // Volume meters always use a fixed 0–100 range because the value is a
                    // percentage.
                    meter.Value = v.UsedPercentage;
                    meter.Unit = "%";
                    meter.IsActive = v.IsPresent;
                    // The setting is a fraction scaled by 100 before comparing, for example 0.9
                    // means alarm at 90% used or more.
                    meter.IsAlarmOn = v.UsedPercentage >= Properties.Settings.Default.SimpleAlarmVolumePercentage * 100;
                    meter.Info1 = (v.IsResyncing ?
                        ("!!ReSyncing!! ")
                        : "") + v.Redundant;
                    // Resync speed and time left are only shown while resyncing; otherwise the
                    // line is blank.
                    meter.Info2 = v.IsResyncing ?
                        (v.ResyncingSpeed + " " + v.ResyncingTimeLeft)
                        : "";
                    meter.Info3 = v.Raid + Environment.NewLine + "Used: " + v.UsedGB + " / " + v.TotalSpaceGB + " GB";

                    // The placeholder label from buildUI is replaced by the real drive letter.
                    meter.DeviceName = v.Letter + ":";

                    if (Properties.Settings.Default.LogAlarms &&
                        meter.IsAlarmOn)
                    {
                        // The logged alarm level is the scaled percentage, for example 90 for a
                        // setting of 0.9.
                        Logger.Append(string.Format(
                            "Volume {0} Used Percentage alarm (Current: {1}%, Alarm: {2})",
                            (int)v.Number,
                            meter.Value,
                            (Properties.Settings.Default.SimpleAlarmVolumePercentage * 100))
                            , null, LogLevel.Alarm);
                    }
                }
            }

            foreach (Model.Devices.Fan f in nasInfo.Fans)
            {
                MiniMeter meter = getDeviceMeter("FAN" + (int)f.Number);

                if (meter != null)
                {
                    meter.Minimum = Properties.Settings.Default.SimpleRangeFanMinimum;

                    // A maximum of zero in the settings means "pick by model": the model name in
                    // upper case selects a full-scale rpm, for example "Pro" gives 3500, and
                    // unknown models get 3000.
                    if (DoubleUtil.AreClose(Properties.Settings.Default.SimpleRangeFanMaximum, 0))
                    {
                        switch (nasInfo.Model.Model.ToUpper())
                        {
                            case "NV+":
                            case "DUO":
                            case "NVX":
                                meter.Maximum = 3000;
                                break;
                            case "PRO":
                                meter.Maximum = 3500;
                                break;
                            case "1100":
                                meter.Maximum = 5000;
                                break;
                            case "ULTRA 6":
                                meter.Maximum = 2500;
                                break;

                            default:
                                meter.Maximum = 3000;
                                break;
                        }
                    }
                    else
                    {
                        meter.Maximum = Properties.Settings.Default.SimpleRangeFanMaximum;
                    }

                    meter.Value = f.CurrentRpm;
                    meter.Unit = "R";
                    meter.IsActive = f.IsPresent;
                    // Fan alarm is on only when the speed is strictly above the configured speed.
                    meter.IsAlarmOn = f.CurrentRpm > Properties.Settings.Default.SimpleAlarmFanSpeed;
                    meter.Info1 = "Fan type: " + f.Type;
                    meter.Info2 = "-";
                    meter.Info3 = "-";

                    if (Properties.Settings.Default.LogAlarms &&
                        meter.IsAlarmOn)
                    {
                        Logger.Append(string.Format(
                            "Fan {0} Speed alarm (Current: {1} RPM, Alarm: {2})",
                            (int)f.Number,
                            meter.Value,
                            Properties.Settings.Default.SimpleAlarmFanSpeed)
                            , null, LogLevel.Alarm);
                    }
                }
            }

            {
                // Power meters are looked up by position, PWR1, PWR2 and so on, in the order of
                // nasInfo.Powers, not by each device's Number.
                int powerNumber = 1;
                foreach (Model.Devices.Power p in nasInfo.Powers)
                {
                    MiniMeter meter = getDeviceMeter("PWR" + powerNumber++);

                    if (meter != null)
                    {
                        // The range is Expected ± Expected × the range fraction; for example
                        // Expected 12 and 0.1 give a range of 10.8 to 13.2.
                        meter.Minimum = p.Expected - (p.Expected * Properties.Settings.Default.SimpleRangePowerPercentage);
                        meter.Maximum = p.Expected + (p.Expected * Properties.Settings.Default.SimpleRangePowerPercentage);

                        meter.Value = p.Current;
                        meter.Unit = "V";
                        meter.IsActive = p.IsPresent;
                        // Alarm when the voltage is at or beyond Expected ± Expected × the alarm
                        // fraction; with 12 and 0.05 this means at or below 11.4 or at or above
                        // 12.6.
                        meter.IsAlarmOn =
                            p.Current <= p.Expected - (p.Expected * Properties.Settings.Default.SimpleAlarmPowerPercentage)
                            || p.Current >= p.Expected + (p.Expected * Properties.Settings.Default.SimpleAlarmPowerPercentage);
                        meter.Info1 = "-";
                        meter.Info2 = "-";
                        meter.Info3 = "-";

                        if (Properties.Settings.Default.LogAlarms &&
                            meter.IsAlarmOn)
                        {
                            Logger.Append(string.Format(
                                "Power supply {0} Volt alarm (Current: {1} V, Alarm: {2}, Expected: {3})",
                                (int)p.Number,
                                meter.Value,
                                "+/-" + Properties.Settings.Default.SimpleAlarmPowerPercentage + " %",
                                p.Expected)
                                , null, LogLevel.Alarm);
                        }
                    }
                }

                // buildUI creates the UPS1 meter exactly when Ups.IsPresent is true, so in the
                // present branch the meter comes from the same reading.
                MiniMeter upsMeter = getDeviceMeter("UPS1");
                if (nasInfo.Ups.IsPresent)
                {
                    upsMeter.Minimum = 0;
                    upsMeter.Maximum = 100;

                    upsMeter.Value = nasInfo.Ups.Charge;
                    upsMeter.Unit = "%";
                    upsMeter.IsActive = true;
                    // Alarm when the charge is below the fraction setting × 100; with 0.3, a
                    // charge of 29 alarms and 30 does not.
                    upsMeter.IsAlarmOn = nasInfo.Ups.Charge < Properties.Settings.Default.SimpleAlarmUpsPercentage * 100;
                    upsMeter.Info1 = nasInfo.Ups.Name;
                    upsMeter.Info2 = "Remaining: " + nasInfo.Ups.Remaining + " min.";
                    upsMeter.Info3 = "-";

                    if (Properties.Settings.Default.LogAlarms &&
                        upsMeter.IsAlarmOn)
                    {
                        Logger.Append(string.Format(
                            "UPS Charge alarm (Current: {0} %, Alarm: {1} %)",
                            upsMeter.Value,
                            (Properties.Settings.Default.SimpleAlarmUpsPercentage * 100))
                            , null, LogLevel.Alarm);
                    }
                }
                else
                {
                    // Without a UPS there is normally no UPS1 meter, hence the null check before
                    // switching it off.
                    if (upsMeter != null)
                    {
                        upsMeter.IsActive = false;
                    }
                }
            }
        }

        /// <summary>
        /// Appends one &lt;entry&gt; element describing the reading to the trace file, creating the
        /// folder and a header first if needed. Folder or file creation errors are logged, shown
        /// once in a task dialog, and stop tracing into that folder. Errors while writing an entry
        /// are only logged.
        /// </summary>
        private void createTrace(NasInfo nasInfo)
        {
            // Tracing is opt-in; nothing happens unless ActivateTrace is set.
            if (!Properties.Settings.Default.ActivateTrace)
            {
                return;
            }

            // A reading with the same LastDecode as the last one seen is skipped. The timestamp is
            // recorded before any folder check, so a reading that fails to be written is not
            // retried.
            if (nasInfo.LastDecode == lastentry)
            {
                return;
            }
            lastentry = nasInfo.LastDecode;

            string folder = TraceFolder;
            string traceFile = System.IO.Path.Combine(folder, TraceName);

            // Once a folder has failed, tracing into it stays off for the rest of the session
            // unless the configured path changes.
            if (string.Compare(folder, lastErrorFolder, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return;
            }

            if (!System.IO.Directory.Exists(folder))
            {
                try
                {
                    if (!string.IsNullOrWhiteSpace(lastErrorFolder) &&
                        string.Compare(folder, lastErrorFolder, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return;
                    }

                    System.IO.Directory.CreateDirectory(folder);
                }
                catch (Exception ex)
                {
                    Logger.Append("Xml Trace, create folder", ex);
                    // The dialog has a single OK button and no cancel, and it blocks until the
                    // user closes it.
                    TaskDialog td = new TaskDialog()
                    {
                        AllowDialogCancellation = false,
                        CenterParent = true,
                        Content = ex.Message,
                        MainIcon = TaskDialogIcon.Error,
                        WindowTitle = "Can't create Xml trace folder (see log for exception)"
                    };

                    td.Buttons.Clear();
                    td.Buttons.Add(new TaskDialogButton(ButtonType.Ok));
                    td.ShowDialog();

                    // Remembering the folder stops the same error dialog from appearing on every
                    // reading.
                    lastErrorFolder = folder;
                    return;
                }
            }

            try
            {
                // The header is written only when the file is new. It opens <nasinfo> but never
                // closes it, so entries can keep being appended; the file is only well-formed
                // after a closing tag is added by hand.
                if (!System.IO.File.Exists(traceFile))
                {
                    using (StreamWriter sw = System.IO.File.CreateText(traceFile))
                    {
                        sw.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
                        if (!Properties.Settings.Default.XmlCompact)
                        { sw.WriteLine("<!-- ReadyNasMonitor Xml Trace File -->"); }

                        sw.WriteLine("<!-- (c) Sample Author author@mail.example www.author.example/blog -->");
                        sw.WriteLine("<!-- File created on " + DateTime.Now.ToLongDateString() + " -->");
                        if (!Properties.Settings.Default.XmlCompact)
                        { sw.WriteLine("<!-- To get a well formed xml file, add a closing tag at the end before using it. -->"); }
                        if (!Properties.Settings.Default.XmlCompact)
                        { sw.WriteLine(); }
                        // Compact and normal modes each write exactly one <nasinfo> opening line;
                        // normal mode adds a reminder comment on it.
                        if (!Properties.Settings.Default.XmlCompact)
                        { sw.WriteLine("<nasinfo> <!-- add closing tag at end of file!!! -->"); }
                        if (Properties.Settings.Default.XmlCompact)
                        { sw.WriteLine("<nasinfo>"); }
                        if (!Properties.Settings.Default.XmlCompact)
                        { sw.WriteLine(); }
                        sw.Flush();
                        sw.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Append("Xml Trace, create file", ex);
                TaskDialog td = new TaskDialog()
                {
                    AllowDialogCancellation = false,
                    CenterParent = true,
                    Content = ex.Message,
                    MainIcon = TaskDialogIcon.Error,
                    WindowTitle = "Can't create Xml trace file (see log for exception)"
                };

                td.Buttons.Clear();
                td.Buttons.Add(new TaskDialogButton(ButtonType.Ok));
                td.ShowDialog();

                lastErrorFolder = folder;
                return;
            }


            try
            {
                // Each call opens, appends and closes the file, so the file is never held open
                // between readings.
                using (StreamWriter sw = System.IO.File.AppendText(traceFile))
                {
                    int level = 1;

                    Action<string, int> write;
                    // In compact mode the elements are written without line breaks, so a whole
                    // entry ends up on one line, ended by the WriteLine after </entry>; normal
                    // mode writes one element per line, indented by space().
                    if (Properties.Settings.Default.XmlCompact)
                    {
                        write = (s, level2) => { sw.Write(this.space(level2) + s); };
                    }
                    else
                    {
                        write = (s, level2) => { sw.WriteLine(this.space(level2) + s); };
                    }

                    // Second guard: updateMeters only queues this method after its own AreDataOk
                    // check, and a bad reading leaves no entry in the file.
                    if (!nasInfo.AreDataOk)
                    {
                        return;
                    }


                    write("<entry>", level);
                    // level tracks nesting depth for indentation; each opening tag increments it
                    // and the matching closing tag decrements it back before being written.
                    level++;

                    // makeTag lowercases the value, so these fields appear in lower case in the
                    // trace.
                    write(this.makeTag("date", nasInfo.LastDecode.ToString("yyyy-MM-dd")), level);
                    write(this.makeTag("time", nasInfo.LastDecode.ToString("HH:mm:ss.fff")), level);
                    write(this.makeTag("cycle", nasInfo.QueryCycle.ToString(CultureInfo.InvariantCulture)), level);
                    // IP, MAC, model details, firmware and boot info are only written in normal
                    // mode, to keep compact entries short.
                    if (!Properties.Settings.Default.XmlCompact)
                    { write(this.makeTag("ip", nasInfo.Ip), level); }
                    if (!Properties.Settings.Default.XmlCompact)
                    { write(this.makeTag("mac", nasInfo.MacAddress), level); }
                    if (!Properties.Settings.Default.XmlCompact)
                    { write(this.makeTag("model", nasInfo.Model.Model), level); }
                    if (!Properties.Settings.Default.XmlCompact)
                    { write(this.makeTag("mode", nasInfo.Model.Mode), level); }
                    if (!Properties.Settings.Default.XmlCompact)
                    { write(this.makeTag("architecture", nasInfo.Model.Architecture), level); }
                    if (!Properties.Settings.Default.XmlCompact)
                    { write(this.makeTag("Raidiator", nasInfo.Raidiator), level); }
                    if (!Properties.Settings.Default.XmlCompact)
                    { write(this.makeTag("RaidiatorDate", nasInfo.RaidiatorDate.ToLongDateString()), level); }

                    if (!Properties.Settings.Default.XmlCompact)
                    {
                        // Boot info is only written when present, without error and non-blank.
                        if (nasInfo.Boot.IsPresent && !nasInfo.Boot.HasError && !string.IsNullOrWhiteSpace(nasInfo.Boot.Current))
                        {
                            write(this.makeTag("boot", nasInfo.Boot.Current), level);
                        }
                    }

                    if (nasInfo.Ups.IsPresent)
                    {
                        write("<ups>", level);
                        level++;

                        write(this.makeTag("name", nasInfo.Ups.Name), level);
                        write(this.makeTag("charge", nasInfo.Ups.Charge.ToString(CultureInfo.InvariantCulture)), level);
                        write(this.makeTag("remaining", nasInfo.Ups.Remaining.ToString(CultureInfo.InvariantCulture)), level);

                        level--;
                        write("</ups>", level);
                    }


                    // Volumes and powers sections are left out when empty, while disks, fans and
                    // temperatures always write their wrapper, even if empty.
                    if (nasInfo.Volumes.Count > 0)
                    {
                        write("<volumes>", level);
                        level++;

                        foreach (Model.Devices.Volume v in nasInfo.Volumes)
                        {
                            write("<volume>", level);
                            level++;

                            write(this.makeTag("letter", v.Letter), level);
                            write(this.makeTag("raid", v.Raid), level);
                            write(this.makeTag("redundant", v.Redundant), level);
                            write(this.makeTag("totalmb", v.TotalSpaceMB.ToString(CultureInfo.InvariantCulture)), level);
                            write(this.makeTag("usedmb", v.UsedMB.ToString(CultureInfo.InvariantCulture)), level);
                            write(this.makeTag("usedpercentage", v.UsedPercentage.ToString(CultureInfo.InvariantCulture)), level);
                            write(this.makeTag("freemb", v.MBLeft.ToString(CultureInfo.InvariantCulture)), level);
                            write(this.makeTag("isresyncing", v.IsResyncing.ToString(CultureInfo.InvariantCulture)), level);
                            if (v.IsResyncing)
                            {
                                write(this.makeTag("resyncingspeed", v.ResyncingSpeed), level);
                                write(this.makeTag("resyncingtimeleft", v.ResyncingTimeLeft), level);
                            }

                            level--;
                            write("</volume>", level);
                        }

                        level--;
                        write("</volumes>", level);
                    }

                    write("<disks>", level);
                    level++;

                    foreach (Model.Devices.Disk d in nasInfo.Disks)
                    {
                        write("<disk>", level);
                        level++;

                        write(this.makeTag("channel", d.Channel.ToString(CultureInfo.InvariantCulture)), level);
                        write(this.makeTag("status", d.Status), level);
                        if (!Properties.Settings.Default.XmlCompact)
                        { write(this.makeTag("CapacityMb", d.CapacityMB.ToString("#########0.00", CultureInfo.InvariantCulture)), level); }
                        if (!Properties.Settings.Default.XmlCompact)
                        { write(this.makeTag("Drivetype", d.DriveType), level); }
                        write(this.makeTag("degrees", d.Degrees.ToString(CultureInfo.InvariantCulture)), level);
                        write(this.makeTag("Resyncing", d.IsResyncing.ToString(CultureInfo.InvariantCulture)), level);
                        write(this.makeTag("Sleeping", d.IsSleeping.ToString(CultureInfo.InvariantCulture)), level);

                        level--;
                        write("</disk>", level);
                    }
                    level--;
                    write("</disks>", level);

                    write("<fans>", level);
                    level++;

                    foreach (Model.Devices.Fan f in nasInfo.Fans)
                    {
                        write("<fan>", level);
                        level++;

                        write(this.makeTag("number", f.Number.ToString(CultureInfo.InvariantCulture)), level);
                        write(this.makeTag("status", f.Status), level);
                        write(this.makeTag("type", f.Type.ToString()), level);
                        write(this.makeTag("rpm", f.CurrentRpm.ToString(CultureInfo.InvariantCulture)), level);

                        level--;
                        write("</fan>", level);
                    }

                    level--;
                    write("</fans>", level);

                    if (nasInfo.Powers.Count > 0)
                    {
                        write("<powers>", level);
                        level++;

                        foreach (Model.Devices.Power p in nasInfo.Powers)
                        {
                            write("<power>", level);
                            level++;

                            write(this.makeTag("number", p.Number.ToString(CultureInfo.InvariantCulture)), level);
                            write(this.makeTag("status", p.Status), level);
                            // With "#######.000" a value below 1 has no leading zero, for example
                            // 0.5 gives .500, while 12.1 gives 12.100.
                            write(this.makeTag("volt", p.Current.ToString("#######.000", CultureInfo.InvariantCulture)), level);
                            write(this.makeTag("expected", p.Expected.ToString("#######.000", CultureInfo.InvariantCulture)), level);

                            level--;
                            write("</power>", level);
                        }

                        level--;
                        write("</powers>", level);
                    }

                    write("<temperatures>", level);
                    level++;

                    foreach (Model.Devices.Temperature t in nasInfo.Temperatures)
                    {
                        write("<temperature>", level);
                        level++;

                        write(this.makeTag("number", t.Number.ToString(CultureInfo.InvariantCulture)), level);
                        write(this.makeTag("status", t.Status), level);
                        write(this.makeTag("degrees", t.Degrees.ToString("#######.000", CultureInfo.InvariantCulture)), level);
                        write(this.makeTag("maxexpected", t.MaxExpectedDegrees.ToString("#######.000", CultureInfo.InvariantCulture)), level);

                        level--;
                        write("</temperature>", level);
                    }

                    level--;
                    write("</temperatures>", level);

                    // Entries the reader could not assign to a device are traced with their
                    // keyword, status and raw line.
                    if (nasInfo.LostEntries.Count > 0)
                    {
                        write("<lostentries>", level);
                        level++;

                        foreach (Logic.Base.BaseDevice d in nasInfo.LostEntries)
                        {
                            write("<lostentry>", level);
                            level++;

                            write(this.makeTag("number", d.Number.ToString(CultureInfo.InvariantCulture)), level);
                            write(this.makeTag("keyword", d.Keyword), level);
                            write(this.makeTag("status", d.Status), level);
                            write(this.makeTag("content", d.Line), level);

                            level--;
                            write("</lostentry>", level);
                        }

                        level--;
                        write("</lostentries>", level);
                    }

                    level--;
                    write("</entry>", level);

                    // Ends the single-line compact entry so the next entry starts on its own line.
                    if (Properties.Settings.Default.XmlCompact)
                    {
                        sw.WriteLine();
                    }

                    sw.Flush();
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Append("create xml trace", ex);
            }
        }

        /// <summary>
        /// Builds a one-line element with trimmed, lowercased name and value, and escapes the value
        /// with SecurityElement.Escape; for example ("Raid", "A&amp;B") gives
        /// &lt;raid&gt;a&amp;amp;b&lt;/raid&gt;. A null name or a blank value gives an empty
        /// string, and in normal mode write then emits just the indentation on its own line.
        /// </summary>
        private string makeTag(string name, string value)
        {
            if (name == null || string.IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }

            return string.Format("<{0}>{1}</{0}>", name.Trim().ToLower(), System.Security.SecurityElement.Escape(value.Trim().ToLower()));
        }

        /// <summary>
        /// Indentation of three spaces per level, for example level 2 gives six spaces; compact
        /// mode and levels below 1 get none.
        /// </summary>
        private string space(int level = 0)
        {
            if (Properties.Settings.Default.XmlCompact) return string.Empty;
            if (level < 1) return string.Empty;
            return new string(Enumerable.Repeat(' ', level * 3).ToArray());
        }

        private string TraceName
        {
            // With TraceByDay the file name starts with today's yyyy-MM-dd date, so a new file is
            // started on each day's first entry.
            get { return (Properties.Settings.Default.TraceByDay == false) ? ("rdnmTrace.xml") : (DateTime.Now.ToString("yyyy-MM-dd") + " rdnmTrace.xml"); }
        }

        private static string TraceFolder
        {
            get
            {
                // A blank TracePath is replaced by ReadyNasMonitor\XmlTraces under the user's
                // Documents folder and saved, so the default is set only once.
                if (string.IsNullOrWhiteSpace(Properties.Settings.Default.TracePath))
                {
                    Properties.Settings.Default.TracePath = System.IO.Path.Combine(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "ReadyNasMonitor"), "XmlTraces");
                    Properties.Settings.Default.Save();
                }
                return Properties.Settings.Default.TracePath;
            }
        }

        #endregion

        // dragging, resizing, mouse enter and leave etc...
        private void theThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Moves the window by the distance the thumb was dragged, so dragging the thumb drags
            // the whole window.
            this.Left += e.HorizontalChange;
            this.Top += e.VerticalChange;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Saves the window bounds, state and the on/off toggle for the next start, then marks the
        /// main view model as stopped.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            Properties.Settings.Default.MainWindowPosition = new Rect(this.Left, this.Top, this.Width, this.Height);
            Properties.Settings.Default.MainWindowState = this.WindowState;
            // A toggle in the indeterminate (null) state is saved as off.
            Properties.Settings.Default.IsOnByDefault = btnOnOff.IsChecked ?? false;
            Properties.Settings.Default.Save();

            ViewModelLocator.MainStatic.IsStarted = false;
        }

        private void home_navigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the link's address with the shell. Handled stops the hyperlink from also
            // trying to navigate inside the window.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void theThumb_MouseEnter(object sender, MouseEventArgs e)
        {
            // Switches the handle panel's visual state for hover feedback; the true argument plays
            // the state transitions.
            VisualStateManager.GoToState(leftHandlePanel, "MouseOverState", true);
        }

        private void theThumb_MouseLeave(object sender, MouseEventArgs e)
        {
            VisualStateManager.GoToState(leftHandlePanel, "NormalState", true);
        }

        private void grid_MouseEnter(object sender, MouseEventArgs e)
        {
            // Plays the storyboard resource named OpenNasModelPanel when the pointer enters the
            // grid; leaving it plays CloseNasModelPanel.
            var storyBoard = (Storyboard)FindResource("OpenNasModelPanel");
            if (storyBoard == null)
            {
                return;
            }
            storyBoard.Begin();
        }

        private void grid_MouseLeave(object sender, MouseEventArgs e)
        {
            var storyBoard = (Storyboard)FindResource("CloseNasModelPanel");
                  
            if (storyBoard == null)
            {
                return;
            }
            storyBoard.Begin();
        }


        private void grid1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A left click runs the main view model's admin command with no parameter.
            ViewModelLocator.MainStatic.LaunchAdminCommand.Execute(null);
        }

    }
}
