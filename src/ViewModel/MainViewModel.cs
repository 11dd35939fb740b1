/*
 * Exposes the NAS monitor to the main view and relays its events as property changes and Messenger
 * notifications. The constructor wires the events of the monitor, its Requester and its Nas to
 * handlers, applies the IP and timing settings, builds the commands and seeds deviceCounter from
 * saved settings. On each completed cycle with valid data, monitor_CycleCompleted updates the box
 * temperature and compares device counts, MAC and IP with deviceCounter and the settings. When any
 * of these differ, it saves them and sends BuildMetersUi before NewNasInformation. IsStarted
 * starts or stops the Requester and announces meter activation; Cleanup stops it and detaches the
 * handlers.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Timers;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using ReadyNasMonitor.Logic;
using ReadyNasMonitor.Logic.Enumerations;
using ReadyNasMonitor.Logic.Utils;
using ReadyNasMonitor.Messaging;
using ReadyNasMonitor.Model;
using ReadyNasMonitor.Model.Devices;
using System;

namespace ReadyNasMonitor.ViewModel
{
   /// <summary>
   /// Manage the application via the ViewModel Pattern.
   /// 
   /// ViewModel provides specific data for the view and also can be used to invoke commmands
   /// on the view model.
   /// 
   /// </summary>
   public class MainViewModel : ViewModelBase
   {
      /// <summary>
      /// Five slots indexed by NbDeviceChecking values, holding the device counts the meters were
      /// last built for; the array itself is handed out in BuildMeterInfos, so later updates change
      /// the array held by any message already sent.
      /// </summary>
      private readonly int[] deviceCounter = new int[5];
      /// <summary>
      /// Process admin rights
      /// </summary>
      private readonly bool isProcessElevated = UacHelper.IsProcessElevated;
      /// <summary>
      /// ReadyNas monitor
      /// </summary>
      private readonly NasMonitor monitor = new NasMonitor();
      #region
      /// <summary>
      /// Command to launch authorize application
      /// </summary>
      public RelayCommand AuthorizeApplicationCommand { get; set; }
      /// <summary>
      /// Command to display parameters window
      /// </summary>
      public RelayCommand DisplayParametersCommand { get; set; }
      /// <summary>
      /// Command to reset settings
      /// </summary>
      public RelayCommand ResetSettingsCommand { get; set; }
      /// <summary>
      /// Command to launch admin
      /// </summary>
      public RelayCommand LaunchAdminCommand { get; set; }
      /// <summary>
      /// Command to locate the NAS
      /// </summary>
      public RelayCommand LocateNasCommand { get; set; }

      #endregion

      #region observable properties
      /// <summary>
      /// Reads as started only when the Requester state is Idle or Pausing; any other state,
      /// including InError and TimeOut, reads as stopped.
      /// </summary>
      public bool IsStarted
      {
         get { return (Requester.State == RequesterState.Idle || Requester.State == RequesterState.Pausing); }
         set
         {
            bool oldValue = (Requester.State == RequesterState.Idle || Requester.State == RequesterState.Pausing);
            // Returning early when nothing changes keeps Start or Stop from being called twice and
            // avoids sending a duplicate activation message.
            if (value == oldValue)
               return;

            if (value)
               Requester.Start();
            else
               Requester.Stop();

            // Meters are told to activate or deactivate after Start or Stop is called; IsStarted
            // is raised here and again from requester_PropertyChanged whenever State changes.
            Messenger.Default.Send(new NotificationMessage(
               value ? MessageConstants.ActivateMeters.ToString() : MessageConstants.DeactivateMeters.ToString()));
            RaisePropertyChanged("IsStarted");
         }
      }

      public bool IsInError
      {
         // True in InError or TimeOut; having no setter, it is raised only from
         // requester_PropertyChanged when State changes.
         get { return (Requester.State == RequesterState.InError) || (Requester.State == RequesterState.TimeOut); }
      }

      /// <summary>
      /// Indicate if current process has admin rights
      /// </summary>
      public bool IsProcessElevated
      {
         get { return isProcessElevated; }
      }

      /// <summary>
      /// ReadyNas Monitor component
      /// </summary>
      public NasMonitor Monitor
      {
         get { return monitor; }
      }

      public Requester Requester
      {
         get { return monitor.Requester; }
      }

      /// <summary>
      /// ReadyNas information
      /// </summary>
      public NasInfo NasInfo
      {
         get { return monitor.Nas; }
      }

      /// <summary>
      /// ip of the ReadyNas
      /// </summary>
      public string Ip
      {
         get
         {
            return monitor.Ip;
         }
         set
         {
            if (monitor == null)
               return;

            // Unchanged IPs raise no event; this comparison is case-sensitive, unlike the one in
            // displayParameters, and the new IP is not written to settings here.
            if (value == monitor.Ip)
               return;

            monitor.Ip = value;
            RaisePropertyChanged("Ip");
         }
      }

      private double boxTemperature;
      public double BoxTemperature
      {
         get { return boxTemperature; }
         set
         {
            // Changes smaller than 0.1 degree are dropped, so going from 40.0 to 40.05 raises no
            // event, while going from 40.0 to 40.1 does.
            if (Math.Abs(value - boxTemperature) < 0.1)
               return;

            boxTemperature = value;
            RaisePropertyChanged("BoxTemperature");
         }
      }

      private bool boxTemperatureInError;
      public bool BoxTemperatureInError
      {
         get { return boxTemperatureInError; }
         set
         {
            if (value == boxTemperatureInError)
               return;

            boxTemperatureInError = value;
            RaisePropertyChanged("BoxTemperatureInError");
         }
      }
      #endregion

      #region lifecycle

      /// <summary>
      /// Constructor
      /// </summary>
      public MainViewModel()
      {
         //first we ensure trace logging is initialized
         if (string.IsNullOrWhiteSpace(Properties.Settings.Default.TracePath))
         {
            // When no trace path is saved, it defaults to ReadyNasMonitor\XmlTraces under the
            // user's Personal folder and is persisted at once.
            Properties.Settings.Default.TracePath = Path.Combine(
               Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ReadyNasMonitor"), "XmlTraces");
            Properties.Settings.Default.Save();
         }

         // connect events from monitor
         monitor.PropertyChanged += monitor_PropertyChanged;
         monitor.Requester.PropertyChanged += requester_PropertyChanged;
         monitor.Nas.PropertyChanged += nas_PropertyChanged;
         // CycleCompleted drives all meter updates; every handler attached here is removed again
         // in Cleanup.
         monitor.CycleCompleted += monitor_CycleCompleted;
         //set IP from settings
         monitor.Ip = Properties.Settings.Default.NasIp;
         // Interval and timeout come straight from settings and are not reapplied by
         // displayParameters or ResetSettingsCommand.
         monitor.Requester.RequestInterval = Properties.Settings.Default.RequestInterval;
         monitor.Requester.TimeOutInterval = Properties.Settings.Default.RequestTimeout;

         //initialize commands
         AuthorizeApplicationCommand = new RelayCommand(authorizeApplication, () => IsProcessElevated);
         DisplayParametersCommand = new RelayCommand(displayParameters);
         // Admin can be launched only while IsStarted is true.
         LaunchAdminCommand = new RelayCommand(launchAdmin, () => IsStarted);
         ResetSettingsCommand = new RelayCommand(() =>
         {
            // Monitoring stops first; the counters are then reloaded from the reset settings so
            // deviceCounter matches what Reset stored.
            IsStarted = false;
            Properties.Settings.Default.Reset();
            Properties.Settings.Default.Save();

            deviceCounter[(int)NbDeviceChecking.NbDisk] = Properties.Settings.Default.NbDisks;
            deviceCounter[(int)NbDeviceChecking.NbVolumes] = Properties.Settings.Default.NbVolumes;
            deviceCounter[(int)NbDeviceChecking.NbFans] = Properties.Settings.Default.NbFans;
            deviceCounter[(int)NbDeviceChecking.NbPowers] = Properties.Settings.Default.NbPowers;
            deviceCounter[(int)NbDeviceChecking.NbUps] = Properties.Settings.Default.NbUps;

            NasInfo.Name = "?";
            BoxTemperature = 0;
            BoxTemperatureInError = false;
            // BuildMetersUi is sent with null content here, rather than a BuildMeterInfos as in
            // monitor_CycleCompleted.
            Messenger.Default.Send(new NotificationMessage<BuildMeterInfos>(this,
               null, MessageConstants.BuildMetersUi.ToString()));
         });
         // Uses the saved IP, which can differ from monitor.Ip when Ip was changed through the
         // property without saving.
         LocateNasCommand = new RelayCommand(() => { Udp.LocateNas(Properties.Settings.Default.NasIp); });

         //initialize meter build state
         deviceCounter[(int)NbDeviceChecking.NbDisk] = Properties.Settings.Default.NbDisks;
         deviceCounter[(int)NbDeviceChecking.NbVolumes] = Properties.Settings.Default.NbVolumes;
         deviceCounter[(int)NbDeviceChecking.NbFans] = Properties.Settings.Default.NbFans;
         deviceCounter[(int)NbDeviceChecking.NbPowers] = Properties.Settings.Default.NbPowers;
         deviceCounter[(int)NbDeviceChecking.NbUps] = Properties.Settings.Default.NbUps;

         //listen to start monitor
         Messenger.Default.Register<NotificationMessage>(this,
            (nm) =>
            {
               // Only a notification whose text is StartMonitor starts monitoring; any other
               // notification is ignored.
               if (nm.Notification == MessageConstants.StartMonitor.ToString())
                  IsStarted = true;
            });
      }

      #endregion

      #region handlers

      /// <summary>
      /// Runs after each request cycle; a cycle whose AreDataOk is false leaves the properties and
      /// counters unchanged and sends nothing.
      /// </summary>
      private void monitor_CycleCompleted(object sender, EventArgs e)
      {
         //ignore bad results
         if (!monitor.Nas.AreDataOk)
            return;

         //update query counter
         monitor.Nas.QueryCycle = monitor.Requester.Cycles;

         //update box temperature
         Temperature box = monitor.Nas.Temperatures.Where(t => DoubleUtil.AreClose(t.Number, 1)).FirstOrDefault();
         // The box temperature is the entry whose Number DoubleUtil.AreClose matches to 1; if no
         // such entry exists, the reading falls back to 0 with no error.
         if (box != null)
         {
            BoxTemperature = box.Degrees;
            // An error only when strictly above MaxExpectedDegrees: a reading of 55 against a
            // maximum of 55 is not an error.
            BoxTemperatureInError = box.Degrees > box.MaxExpectedDegrees;
         }
         else
         {
            BoxTemperature = 0;
            BoxTemperatureInError = false;
         }

         //if device counter has changed, we rebuild the ui
         if (monitor.Nas.MacAddress != Properties.Settings.Default.NasMac || monitor.Nas.Ip != Properties.Settings.Default.NasIp
            || deviceCounter[(int)NbDeviceChecking.NbDisk] != monitor.Nas.Disks.Count || deviceCounter[(int)NbDeviceChecking.NbVolumes] != monitor.Nas.Volumes.Count
            || deviceCounter[(int)NbDeviceChecking.NbFans] != monitor.Nas.Fans.Count || deviceCounter[(int)NbDeviceChecking.NbPowers] != monitor.Nas.Powers.Count
            || deviceCounter[(int)NbDeviceChecking.NbUps] != (monitor.Nas.Ups.IsPresent ? 1 : 0))
         {
            //update our counters
            deviceCounter[(int)NbDeviceChecking.NbDisk] = monitor.Nas.Disks.Count;
            deviceCounter[(int)NbDeviceChecking.NbVolumes] = monitor.Nas.Volumes.Count;
            deviceCounter[(int)NbDeviceChecking.NbFans] = monitor.Nas.Fans.Count;
            deviceCounter[(int)NbDeviceChecking.NbPowers] = monitor.Nas.Powers.Count;
            // A UPS counts as 1 when present and 0 otherwise, matching how NbUps is compared in
            // the condition above.
            deviceCounter[(int)NbDeviceChecking.NbUps] = monitor.Nas.Ups.IsPresent ? 1 : 0;

            //save counters to settings for later use
            Properties.Settings.Default.NbDisks = monitor.Nas.Disks.Count;
            Properties.Settings.Default.NbVolumes = monitor.Nas.Volumes.Count;
            Properties.Settings.Default.NbFans = monitor.Nas.Fans.Count;
            Properties.Settings.Default.NbPowers = monitor.Nas.Powers.Count;
            Properties.Settings.Default.NbUps = monitor.Nas.Ups.IsPresent ? 1 : 0;
            // MAC and IP are saved with the counts so the next cycle's comparison passes until the
            // NAS or its address changes; the saved IP is the one the NAS reported, which
            // LocateNasCommand and displayParameters then use.
            Properties.Settings.Default.NasMac = monitor.Nas.MacAddress;
            Properties.Settings.Default.NasIp = monitor.Nas.Ip;
            Properties.Settings.Default.Save();

            //prepare the message
            BuildMeterInfos infos = new BuildMeterInfos() { Counts = deviceCounter, Info = monitor.Nas };

            //then send message to tell believer to build meters
            Messenger.Default.Send(new NotificationMessage<BuildMeterInfos>(this,
               infos, MessageConstants.BuildMetersUi.ToString()));
         }

         //send message that provides new nas information
         Messenger.Default.Send(new NotificationMessage<NasInfo>(this, monitor.Nas, MessageConstants.NewNasInformation.ToString()));
      }

      /// <summary>
      /// Any NAS property change is reported as a change of the whole NasInfo, so bindings re-read
      /// every path through it.
      /// </summary>
      private void nas_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         RaisePropertyChanged("NasInfo");
      }

      private void requester_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         // Requester is re-announced for every change; IsStarted and IsInError derive from State,
         // so they are raised only for that property.
         RaisePropertyChanged("Requester");

         if (e.PropertyName != "State")
            return;

         RaisePropertyChanged("IsStarted");
         RaisePropertyChanged("IsInError");
      }

      private void monitor_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         RaisePropertyChanged("Monitor");
      }

      #endregion

      #region commands

      /// <summary>
      /// Authorize application through firewall
      /// </summary>
      private void authorizeApplication()
      {
         // The command can run only when the process is elevated; the outcome goes out as a
         // FirewallOk or FirewallFailed message instead of being returned.
         if (FirewallHelper.AuthorizeApplication())
            Messenger.Default.Send(new NotificationMessage(this, MessageConstants.FirewallOk.ToString()));
         else
            Messenger.Default.Send(new NotificationMessage(this, MessageConstants.FirewallFailed.ToString()));
      }

      /// <summary>
      /// Display parameters panel
      /// </summary>
      private void displayParameters()
      {
         // The IP is captured before the dialog opens so that a change made in the dialog can be
         // detected afterwards.
         string previousIp = Properties.Settings.Default.NasIp;

         ParametersView parametersView = new ParametersView();
         parametersView.ShowInTaskbar = false;
         parametersView.ShowDialog();
         // Settings are saved however the dialog closes, because the result of ShowDialog is not
         // checked.
         Properties.Settings.Default.Save();

         // The comparison ignores case, so an IP differing only in letter case is not a change; on
         // a real change, monitoring stops and the monitor takes the new IP, but monitoring is not
         // restarted here.
         if (string.Compare(previousIp, Properties.Settings.Default.NasIp, true) != 0)
         {
            IsStarted = false;
            monitor.Ip = Properties.Settings.Default.NasIp;
         }
         // NewNasInformation is sent every time the dialog closes, so listeners refresh even
         // without a new cycle.
         Messenger.Default.Send(new NotificationMessage<NasInfo>(this, monitor.Nas, MessageConstants.NewNasInformation.ToString()));
         ViewModelLocator.ClearParameters();
      }

      /// <summary>
      /// Launches admin in browser
      /// </summary>
      private void launchAdmin()
      {
         // Nothing opens until the NAS has reported an IP; after that, the admin path is opened
         // over HTTPS on that IP.
         if (string.IsNullOrWhiteSpace(NasInfo.Ip))
            return;

         Process.Start("https://" + NasInfo.Ip + "/admin");
      }
      #endregion

      /// <summary>
      /// Payload of BuildMetersUi: Counts is the deviceCounter array itself, indexed by
      /// NbDeviceChecking, and Info is the monitor's Nas.
      /// </summary>
      public class BuildMeterInfos
      {
         public int[] Counts { get; set; }
         public NasInfo Info { get; set; }
      }

      /// <summary>
      /// Called when an instance of this view model is deleted
      /// </summary>
      public override void Cleanup()
      {
         //shutdown 
         monitor.Requester.Stop();

         // remove events from monitor
         monitor.PropertyChanged -= monitor_PropertyChanged;
         // Detaching mirrors the constructor, so the monitor, its Requester and its Nas no longer
         // call into this view model.
         monitor.Requester.PropertyChanged -= requester_PropertyChanged;
         monitor.Nas.PropertyChanged -= nas_PropertyChanged;
         monitor.CycleCompleted -= monitor_CycleCompleted;

         //base
         base.Cleanup();
      }
   }
}
