/*
 * Parses one raw status report from a NAS into observable device objects that a bound view can
 * display. Decode clears the previous state, then reads tab-separated fields for the MAC address,
 * host name, IP, a block of device states and an optional RAIDiator version. Each device line is
 * split into a keyword, a number and a body of "::"-separated key=value fragments. The keyword
 * selects a decoder that fills a reused device instance, found by its number, and the device is
 * also listed once in AllDevices. Most decoders catch their own errors and flag only that device,
 * while an error reaching Decode resets everything and leaves AreDataOk false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using ReadyNasMonitor.Logic;
using ReadyNasMonitor.Logic.Alarms;
using ReadyNasMonitor.Logic.Base;
using ReadyNasMonitor.Logic.Enumerations;
using ReadyNasMonitor.Logic.Utils;
using ReadyNasMonitor.Model.Devices;
using ReadyNasMonitor.Properties;

namespace ReadyNasMonitor.Model
{
    /// <summary>
    /// The main NAS model
    /// </summary>
    [Serializable]
    public class NasInfo : BindableObject, IEquatable<NasInfo>
    {
        #region Nested Types

        /// <summary>
        /// Positions of the fields in the tab-split report, used as indexes into the fragments
        /// array in Decode.
        /// </summary>
        enum NasLines
        {
            /// <summary>
            /// The MAC address comes first, with its parts separated by ':' and possibly missing
            /// leading zeros.
            /// </summary>
            Mac = 0,
            Name = 1,
            Ip = 2,
            /// <summary>
            /// The newline-separated device block that decodeStates handles.
            /// </summary>
            States = 3,
            /// <summary>
            /// Optional field; Decode reads it only when the report has more than four fields.
            /// </summary>
            Raidiator = 4
        }
        #endregion

        #region Fields

        public static bool Metric = true;

        // fields that need to be serialized
        private readonly ObservableCollection<Temperature> temperatures = new ObservableCollection<Temperature>();
        private readonly ObservableCollection<Fan> fans = new ObservableCollection<Fan>();
        private readonly ObservableCollection<Volume> volumes = new ObservableCollection<Volume>();
        private readonly ObservableCollection<Disk> disks = new ObservableCollection<Disk>();
        private readonly ObservableCollection<Power> powers = new ObservableCollection<Power>();
        private readonly ObservableCollection<BaseDevice> losts = new ObservableCollection<BaseDevice>();
        private readonly Ups ups = new Ups();
        private readonly NasModel model = new NasModel();
        private readonly Boot boot = new Boot();
        /// <summary>
        /// Built in the constructor rather than inline because it is given this instance.
        /// </summary>
        private readonly AlarmManager alarmManager;
        /// <summary>
        /// Each decoded device appears here once, keyed by keyword and number, so it mixes the
        /// typed collections with the single UPS, model and boot objects.
        /// </summary>
        private readonly ObservableCollection<BaseDevice> allDevices = new ObservableCollection<BaseDevice>();
        /// <summary>
        /// Set to true only at the end of a Decode call that did not throw, and cleared by
        /// ResetData.
        /// </summary>
        private bool areDataOk;
        private string macAddress;
        private string name;
        private string ip;

        /// <summary>
        /// Time of the last Decode call, set even when the input is later rejected.
        /// </summary>
        private DateTime lastDecode;
        private string raidiatorVersion;
        private DateTime raidiatorDate;

        #endregion

        #region Constructors

        public NasInfo()
        {
            // The alarm manager receives a reference to this instance while the constructor is
            // still running.
            alarmManager = new AlarmManager(this);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Query cycle
        /// </summary>
        public int QueryCycle { get; set; }

        /// <summary>
        /// Nas mac address
        /// </summary>
        public string MacAddress
        {
            // Null is read back as an empty string, so bindings never get null.
            get { return macAddress ?? ""; }
            set
            {
                // Setting an equal value returns early, so no change notification fires for an
                // unchanged address.
                if (value == macAddress)
                {
                    return;
                }
                macAddress = value;
                RaisePropertyChanged("MacAddress");
            }
        }

        /// <summary>
        /// Nas hostname
        /// </summary>
        public string Name
        {
            get { return name ?? ""; }
            set
            {
                if (value == name)
                {
                    return;
                }
                name = value;
                RaisePropertyChanged("Name");
                // The font size depends on the name, so it is notified together with it.
                RaisePropertyChanged("NameFontSize");
            }
        }

        /// <summary>
        /// Subjective.
        /// </summary>
        public double NameFontSize
        {
            get
            {
                // Names longer than 10 characters get size 10, and others, including a null name,
                // get 14.667; for example, a 12-character name gives 10.
                return name != null && name.Length > 10
                    ? 10
                    : 14.667;
            }
        }

        /// <summary>
        /// Nas ip address
        /// </summary>
        public string Ip
        {
            get { return ip ?? ""; }
            set
            {
                if (value == ip)
                {
                    return;
                }
                ip = value;
                RaisePropertyChanged("Ip");
            }
        }

        /// <summary>
        /// Collection of temperatures
        /// </summary>
        public ObservableCollection<Temperature> Temperatures
        {
            get { return temperatures; }
        }

        /// <summary>
        /// Collection of fans
        /// </summary>
        public ObservableCollection<Fan> Fans
        {
            get { return fans; }
        }

        /// <summary>
        /// Collection of volumes
        /// </summary>
        public ObservableCollection<Volume> Volumes
        {
            get { return volumes; }
        }

        /// <summary>
        /// Collection of disks
        /// </summary>
        public ObservableCollection<Disk> Disks
        {
            get { return disks; }
        }

        /// <summary>
        /// Collection of unknown status
        /// </summary>
        public ObservableCollection<BaseDevice> LostEntries
        {
            get { return losts; }
        }

        /// <summary>
        /// The NAS UPS capture
        /// </summary>
        public Ups Ups
        {
            get { return ups; }
        }

        /// <summary>
        /// The model of the NAS
        /// </summary>
        public NasModel Model
        {
            get { return model; }
        }

        /// <summary>
        /// Last api call
        /// </summary>
        public DateTime LastDecode
        {
            get { return lastDecode; }
            set
            {
                // Only a different value raises the change notification.
                if (value == lastDecode) return;
                lastDecode = value;
                RaisePropertyChanged("LastDecode");
            }
        }

        /// <summary>
        /// The current raidiator version
        /// </summary>
        public string Raidiator
        {
            // Becomes "?" when decodeRaidiator fails, and is not cleared by ResetData.
            get { return raidiatorVersion ?? ""; }
        }

        /// <summary>
        /// The current radiator version's date
        /// </summary>
        public DateTime RaidiatorDate
        {
            get { return raidiatorDate; }
        }

        /// <summary>
        /// Collection of powers
        /// </summary>
        public ObservableCollection<Power> Powers
        {
            get { return powers; }
        }

        /// <summary>
        /// Gets boot state
        /// </summary>
        public Boot Boot
        {
            get { return boot; }
        }

        /// <summary>
        /// Is the data okay ?
        /// </summary>
        public bool AreDataOk
        {
            get { return areDataOk; }
        }

        /// <summary>
        /// The one collection containing them all
        /// </summary>
        public ObservableCollection<BaseDevice> AllDevices
        {
            get { return allDevices; }
        }


        /// <summary>
        /// The last string that was given to the Decode method, so we can do some fact finding on it when exceptions occur
        /// </summary>
        public string LastRawData { get; private set; }
        #endregion

        #region Methods

        /// <summary>
        /// Decode the content given by api
        /// </summary>
        /// <param name="nasData">the api stream</param>
        public void Decode(string nasData)
        {
            // Decode handles the full report in order: reset, record the call, validate length and
            // field count, normalize the MAC, copy the name and IP, decode devices, then decode
            // the optional version field. Any early return leaves AreDataOk false while LastDecode
            // and LastRawData still describe this call.
            try
            {
                // Reset runs first, so devices missing from this report stay cleared and do not
                // show values from the previous report.
                ResetData();
                LastDecode = DateTime.Now;
                LastRawData = nasData;
                // Raised again explicitly, so listeners hear about the call even when the
                // LastDecode setter saw an unchanged value and stayed silent.
                RaisePropertyChanged("LastDecode");

                if (String.IsNullOrWhiteSpace(nasData))
                {
                    return;
                }

                // Reports of 28 characters or fewer are ignored; longer ones are cut with Mid(28)
                // before being split on tabs.
                if (nasData.Length <= 28)
                {
                    return;
                }
                nasData = nasData.Mid(28);
                var fragments = nasData.Split('\t');
                // Fields 0 to 3 are required, and the version field at index 4 is optional.
                if (fragments.Length < 4)
                {
                    return;
                }

                var nasmacAddress = fragments[(int)NasLines.Mac];
                var splits = nasmacAddress.Split(new[] { ':' });
                // Each colon-separated part is padded to two characters: an empty part becomes
                // "00" and a one-character part gets a leading "0". For example, "a:1b:c" becomes
                // "0a:1b:0c:".
                nasmacAddress = splits.Aggregate("", (current, s) => current + ((s.Length == 0 ? "00" : s.Length < 2 ? "0" : "") + s + ":"));
                // Removes the trailing colon that the aggregate adds after the last part, so
                // "0a:1b:0c:" becomes "0a:1b:0c".
                if (nasmacAddress.EndsWith(":"))
                {
                    nasmacAddress = nasmacAddress.Substring(0, nasmacAddress.Length - 1);
                }

                MacAddress = nasmacAddress;
                Name = fragments[(int)NasLines.Name];
                Ip = fragments[(int)NasLines.Ip];
                // Number parse errors in the device block are not caught inside decodeStates and
                // land in the catch below, which resets all data.
                decodeStates(fragments[(int)NasLines.States]);
                if (fragments.Length > (int)NasLines.Raidiator)
                {
                    decodeRaidiator(fragments[(int)NasLines.Raidiator]);
                }

                // Unknown keywords are written to the log only when the LogLosts setting is on,
                // with one info entry per entry.
                if (losts.Count > 0 && Settings.Default.LogLosts)
                {
                    foreach (var unknown in losts)
                    {
                        Logger.Append("Unknown entry : " + unknown.Keyword + ";" + unknown.Number + ";" + unknown.Line, null, LogLevel.Info);
                    }
                }
                // Reached only after every step above has finished without an exception.
                areDataOk = true;
                RaisePropertyChanged("AreDataOk");
            }
            catch (Exception ex)
            {
                Logger.Append("Decode", ex, LogLevel.Error);
                // A second reset discards the partial results of the failed decode, so AreDataOk
                // stays false.
                ResetData();
            }
        }

        /// <summary>
        /// Reset all data to a state that said that they are not available
        /// </summary>
        public void ResetData()
        {
            // Existing device objects are cleared but kept in their collections, so decodeLine can
            // reuse them by number on the next report.
            areDataOk = false;
            foreach (var baseDevice in allDevices)
            {
                baseDevice.Clear();
            }
            foreach (var baseDevice in losts)
            {
                baseDevice.Clear();
            }
            // The backing fields are set directly, so none of the property setters raises its own
            // notification here.
            macAddress = ip = name = String.Empty;
            // A single notification with an empty property name stands in for separate
            // notifications for each property.
            RaisePropertyChanged("");
        }

        /// <summary>
        /// Decode the distro version
        /// </summary>
        /// <param name="raidiator">the raw string</param>
        private void decodeRaidiator(string raidiator)
        {
            // The version field is split on "!!", and its second piece is split on commas. The
            // first comma piece holds the version after its '=', and the second holds epoch
            // seconds after its '='. For example, "x!!v=6.7,t=100" gives version "6.7" and a time
            // 100 seconds after the epoch start.
            try
            {
                var fragments = raidiator.Split(new[] { "!!" }, StringSplitOptions.None);
                fragments = fragments[1].Split(new[] { ',' });
                var pos = fragments[0].IndexOf("=");
                raidiatorVersion = fragments[0].Right(fragments[0].Length - pos - 1).Trim();
                pos = fragments[1].IndexOf("=");
                raidiatorDate = epochToWin(fragments[1].Right(fragments[1].Length - pos - 1).Trim().NoControlChar());
            }
            catch (Exception e)
            {
                // Any malformed piece, such as a missing "!!" or comma, leads here and gives "?"
                // with the epoch start as the date.
                raidiatorVersion = "?";
                raidiatorDate = new DateTime(1970, 1, 1);
                Logger.Append("Decode RAIDiator", e, LogLevel.Error);

            }
            // Both notifications fire whether parsing succeeded or failed.
            RaisePropertyChanged("Raidiator");
            RaisePropertyChanged("RaidiatorDate");
        }

        /// <summary>
        /// Decode the status of each device
        /// </summary>
        /// <param name="states">the raw string</param>
        private void decodeStates(string states)
        {
            // Each non-blank line must have at least three "!!"-separated parts: keyword, device
            // number and body. Shorter lines are skipped silently, and any parts after the third
            // are ignored.
            if (String.IsNullOrWhiteSpace(states))
            {
                return;
            }
            var lines = states.Split(new[] { '\n' });
            foreach (var aline in lines)
            {
                if (String.IsNullOrWhiteSpace(aline))
                {
                    continue;
                }
                var parts = aline.Split(new[] { "!!" }, StringSplitOptions.None);
                if (parts.Length < 3)
                {
                    continue;
                }
                var kw = parts[0];
                // The number is parsed with the English culture, so "1.5" reads as one and a half
                // on any machine, and a non-numeric value throws out to Decode.
                var num = Double.Parse(parts[1], new CultureInfo("en"));
                var line = parts[2];
                decodeLine(kw, num, line);
            }
        }

        /// <summary>
        /// Decode a specific device
        /// </summary>
        /// <param name="kw">the keyword</param>
        /// <param name="num">the device number</param>
        /// <param name="line">the raw device info</param>
        private void decodeLine(string kw, double num, string line)
        {
            // The keyword is upper-cased, so matching in the switch is case-insensitive. The body
            // is split on "::" into fragments such as "status=ok" that getSubKey searches by
            // prefix.
            kw = kw.ToUpper();
            var fragments = line.Split(new[] { "::" }, StringSplitOptions.None);

            BaseDevice currentDevice;
            switch (kw)
            {
                case "TEMP":
                    // Devices are matched by number within their own type, using AreClose rather
                    // than exact equality. An unmatched number creates and stores a new instance
                    // that later reports reuse.
                    var temp = temperatures.Where(tt => tt.Number.AreClose(num)).FirstOrDefault();
                    if (temp == null)
                    {
                        temp = new Temperature();
                        temperatures.Add(temp);
                    }
                    // The status is stored before decodeTemperature runs. A blank or missing
                    // status flags an error, but the rest of the line is still decoded.
                    temp.Status = getStatus(fragments);
                    if (String.IsNullOrWhiteSpace(temp.Status))
                    {
                        temp.HasError = true;
                    }
                    decodeTemperature(temp, fragments);
                    currentDevice = temp;
                    break;
                case "FAN":
                    var fan = fans.Where(ff => ff.Number.AreClose(num)).FirstOrDefault();
                    if (fan == null)
                    {
                        fan = new Fan();
                        fans.Add(fan);
                    }
                    fan.Status = getStatus(fragments);
                    if (String.IsNullOrWhiteSpace(fan.Status))
                    {
                        fan.HasError = true;
                    }
                    decodeFanSpeed(fan, fragments);
                    currentDevice = fan;
                    break;
                case "UPS":
                    // The UPS, model and boot objects are single instances, so their line number
                    // does not select among several.
                    ups.Status = getStatus(fragments);
                    if (String.IsNullOrWhiteSpace(ups.Status))
                    {
                        ups.HasError = true;
                    }
                    // decodeUps reads ups.Status, so the status must be set on the line above
                    // before this call.
                    decodeUps(ups, fragments);
                    currentDevice = ups;
                    break;
                case "VOLUME":
                    var volume = volumes.Where(vv => vv.Number.AreClose(num)).FirstOrDefault();
                    if (volume == null)
                    {
                        volume = new Volume();
                        volumes.Add(volume);
                    }
                    volume.Status = getStatus(fragments);
                    if (String.IsNullOrWhiteSpace(volume.Status))
                    {
                        volume.HasError = true;
                    }
                    decodeVolume(volume, fragments);
                    currentDevice = volume;
                    break;
                case "DISK":
                    var disk = disks.Where(dd => dd.Number.AreClose(num)).FirstOrDefault();
                    if (disk == null)
                    {
                        disk = new Disk();
                        disks.Add(disk);
                    }
                    disk.Status = getStatus(fragments);
                    if (String.IsNullOrWhiteSpace(disk.Status))
                    {
                        disk.HasError = true;
                    }
                    // decodeDisk reads disk.Status to detect a resync, so the status must be set
                    // before this call.
                    decodeDisk(disk, fragments);
                    currentDevice = disk;
                    break;
                case "MODEL":
                    decodeModel(model, fragments);
                    currentDevice = model;
                    break;
                case "POWER":
                    var power = powers.Where(pp => pp.Number.AreClose(num)).FirstOrDefault();
                    if (power == null)
                    {
                        power = new Power();
                        powers.Add(power);
                    }
                    power.Status = getStatus(fragments);
                    // Power lines are parsed inline without a local catch, so a missing or
                    // non-numeric "descr" or "expected" value throws out to Decode and resets the
                    // whole report.
                    power.Current = Double.Parse(getSubKey(fragments, "descr").Trim(), new CultureInfo("en"));
                    power.Expected = Double.Parse(getSubKey(fragments, "expected").Trim(), new CultureInfo("en"));
                    currentDevice = power;
                    break;
                case "BOOT":
                    // The boot value is the whole first fragment, not a key=value lookup.
                    boot.Current = fragments[0].Trim();
                    currentDevice = boot;
                    break;
                default:
                    // Unknown keywords are matched by number alone, so two unknown keywords with
                    // the same number share one entry in LostEntries.
                    var lost = losts.Where(ll => ll.Number.AreClose(num)).FirstOrDefault();
                    if (lost == null)
                    {
                        lost = new BaseDevice();
                        losts.Add(lost);
                    }
                    currentDevice = lost;
                    break;
            }
            // Identity fields are written after the switch, so every branch, including the unknown
            // one, ends with its keyword, rounded number and raw line set.
            currentDevice.Keyword = kw.Trim();
            currentDevice.Number = num.Clean(2);
            currentDevice.Line = line.Trim();

            // The check compares Keyword with the upper-cased but untrimmed kw, together with a
            // close number. A device is added to AllDevices only on the first report that contains
            // it.
            var isIn = allDevices.Where(e => e.Keyword == kw && e.Number.AreClose(num)).Any();
            if (!isIn)
            {
                allDevices.Add(currentDevice);
            }
        }

        /// <summary>
        /// Returns the corresponding key's value
        /// </summary>
        /// <param name="fragments">the lookup collection</param>
        /// <param name="subkey">the lookup subkey</param>
        /// <returns>the subkey's value</returns>
        private string getSubKey(IEnumerable<string> fragments, string subkey)
        {
            // The first fragment whose leading characters equal subkey is used, so the match is a
            // case-sensitive prefix. The value is everything after the first '='. For example,
            // "status=ok" gives "ok". A missing fragment, or one whose '=' is absent or first,
            // gives an empty string.
            var temp = fragments.Where(f => f.Left(subkey.Length) == subkey).FirstOrDefault();
            if (temp == null)
            {
                return string.Empty;
            }
            var pos = temp.IndexOf("=");
            if (pos <= 0)
            {
                return string.Empty;
            }
            return temp.Right(temp.Length - pos - 1);
        }

        /// <summary>
        /// Decodes the main nas model
        /// </summary>
        /// <param name="nasModel">the destination object to fill</param>
        /// <param name="fragments">split fragments</param>
        private void decodeModel(NasModel nasModel, IEnumerable<string> fragments)
        {
            // type=nv arch=x86_64 mode=1 status=ok descr=ReadyNAS 3130 patch=FR_RFS_OS_X86_64_6.7.4
            try
            {
                // Mode and architecture are copied directly, and the architecture is upper-cased.
                // The model name is the description without its first word, so "ReadyNAS 3130"
                // gives "3130".
                var list = fragments.ToList();
                nasModel.Mode = getSubKey(list, "mode");
                var parts = getSubKey(list, "descr").Split(' ');
                var toAdd = "";
                for (int i = 1; i < parts.Length; i++)
                {
                    toAdd += parts[i] + " ";
                }
                nasModel.Model = toAdd.Trim();
                nasModel.Architecture = getSubKey(list, "arch").ToUpper();
            }
            catch (Exception ex)
            {
                Logger.Append("DecodeModel", ex, LogLevel.Error);
                // Only the model is flagged, and the rest of the report keeps decoding.
                nasModel.HasError = true;
            }
        }

        /// <summary>
        /// Decodes one disk
        /// </summary>
        /// <param name="disk">the destination object to fill</param>
        /// <param name="fragments">split fragments</param>
        private void decodeDisk(Disk disk, IEnumerable<string> fragments)
        {
            // The description holds a channel digit just before the first ':'. After the ':' come
            // comma-separated parts: drive type with size and unit, then a temperature like
            // "35C/95F" with an optional bracketed note, and, during a resync, a third part with
            // the time left.
            try
            {
                var descr = getSubKey(fragments, "descr");
                if (string.IsNullOrWhiteSpace(descr))
                {
                    disk.HasError = true;
                    return;
                }

                var pos = descr.IndexOf(':');
                if (pos < 1)
                {
                    disk.HasError = true;
                    return;
                }
                // Only the one character before ':' is parsed, so "x1: ..." gives channel 1, and a
                // non-digit throws into the catch.
                disk.Channel = Int32.Parse("" + descr[pos - 1]);
                descr = descr.Right(descr.Length - pos - 1).Trim();
                var descrParts = descr.Split(',');
                pos = descrParts[1].IndexOf('[');
                // A '[' after the first character of the temperature part starts a bracketed note,
                // which either carries resync progress or, when not resyncing, text stored in
                // Sleeping.
                if (pos > 0)
                {
                    // resync
                    var right = descrParts[1].Right(descrParts[1].Length - pos);
                    right = right.Replace("[", "").Replace("]", "").Trim();
                    if (disk.Status == "resync")
                    {
                        disk.IsResyncing = true;
                        // The note is reversed so that the last word before '%' can be found from
                        // the front. For example, "resyncing 42.5%" reverses to "%5.24 gnicnyser";
                        // the text after '%' up to the next space is "5.24", which reverses back
                        // to 42.5.
                        var rev = right.ReverseString();
                        var pc = rev.IndexOf('%');
                        rev = rev.Right(rev.Length - pc - 1).Trim();
                        pc = rev.IndexOf(' ');
                        rev = rev.Left(pc).Trim();
                        var perc = Double.Parse(rev.ReverseString(), new CultureInfo("en"));

                        disk.ResyncingPercentage = perc;
                        // The note spans a comma, so the time left lies in the third description
                        // part, with its closing bracket removed.
                        disk.ResyncingTimeLeft = descrParts[2].Replace("]","").Trim();
                    }
                    else if (!string.IsNullOrWhiteSpace(right))
                    {
                        disk.Sleeping = right;
                    }
                    // The note is removed, so the split below sees only the temperature text.
                    descrParts[1] = descrParts[1].Left(pos).Trim();
                }

                var tempInfos = descrParts[1].Split('/');
                var degrees = tempInfos[0].Trim();
                // The last character, the unit letter, is dropped from each value, so "35C/95F"
                // gives 35 and 95.
                degrees = degrees.Left(degrees.Length - 1);
                var fahrenheits = tempInfos[1].Trim();
                fahrenheits = fahrenheits.Left(fahrenheits.Length - 1);
                disk.Degrees = Int32.Parse(degrees);
                disk.Fahrenheits = Int32.Parse(fahrenheits);

                // The first part is read backwards. The last two characters give the unit, the
                // three characters ending with the space before it are skipped, and the word
                // before that is the size. For example, "ST2000 1863 GB" gives unit "GB", size
                // 1863 and drive type "ST2000".
                descr = descrParts[0].Trim().ReverseString();
                var code = descr.Left(2).ReverseString().Trim().ToUpper();
                descr = descr.Right(descr.Length - 3).Trim();
                pos = descr.IndexOf(' ');
                var size = descr.Left(pos).ReverseString().Trim();
                descr = descr.Right(descr.Length - pos - 1).Trim().ReverseString();
                disk.DriveType = descr;
                disk.CapacityMB = Int32.Parse(size);
                // Sizes are converted to megabytes: 1863 GB gives 1863 × 1024 = 1907712, and TB
                // multiplies by 1048576. Any other unit keeps the parsed number.
                if (code == "GB")
                {
                    disk.CapacityMB = disk.CapacityMB * 1024;
                }
                if (code == "TB")
                {
                    disk.CapacityMB = disk.CapacityMB * 1024 * 1024;
                }
            }
            catch (Exception ex)
            {
                Logger.Append("DecodeDisk", ex, LogLevel.Error);
                disk.HasError = true;
            }
        }

        /// <summary>
        /// Decodes one volume
        /// </summary>
        /// <param name="volume">the destination object to fill</param>
        /// <param name="fragments">split fragments</param>
        private void decodeVolume(Volume volume, IEnumerable<string> fragments)
        {
            // After the letter before ':' and the RAID type up to the first comma, the text gives
            // a redundancy note, then "<amount> <unit> (<percent>%)", then the total size. For
            // example, "X-RAID2, Redundant. 740 GB (45%) 2 TB" gives Raid "X-RAID2", Redundant
            // "Redundant", used 757760 MB and total 2097152 MB.
            try
            {                
                var descr = getSubKey(fragments, "descr");
                if (string.IsNullOrWhiteSpace(descr))
                {
                    volume.HasError = true;
                    return;
                }

                //volume=data(2), raid=X-RAID2, state=DEGRADED, 516.95GB redundant, 740.41GB used (45%), 2.67TB free
                var pos = descr.IndexOf(":");
                // The ':' must have at least one character before it, which becomes the volume
                // letter.
                if (pos < 1)
                {
                    volume.HasError = true;
                    return;
                }
                volume.Letter = "" + descr[pos - 1];
                descr = descr.Right(descr.Length - pos - 1);
                
                pos = descr.IndexOf(",");
                if (pos < 0)
                {
                    volume.HasError = true;
                    return;
                }
                volume.Raid = descr.Left(pos).Trim();
                descr = descr.Right(descr.Length - pos - 1).Trim();
                
                // The resync state comes from the status set in decodeLine before this call.
                volume.IsResyncing = volume.Status == "resync";
                if (volume.IsResyncing)
                {
                    // While resyncing, the redundancy note ends at the second '.', because the
                    // note itself holds more comma-separated values. Otherwise it ends at the
                    // first '.', and ';' is used when no matching '.' exists.
                    pos = descr.IndexOf('.');
                    if (pos > 0)
                    {
                        pos = descr.IndexOf('.', pos + 1);
                    }
                }
                else
                {
                    pos = descr.IndexOf('.');
                }
                if (pos < 0)
                {
                    pos = descr.IndexOf(";");
                    if (pos < 0)
                    {
                        volume.HasError = true;
                        return;
                    }
                }
                
                volume.Redundant = descr.Left(pos).Trim();
                descr = descr.Right(descr.Length - pos - 1).Trim();
                if (volume.IsResyncing)
                {
                    // While resyncing, the note is expected to hold three comma-separated values:
                    // redundancy, time left and speed. Fewer values throw into the catch.
                    var bits = volume.Redundant.Split(',');
                    volume.Redundant = bits[0].Trim();
                    volume.ResyncingTimeLeft = bits[1].Trim();
                    volume.ResyncingSpeed = bits[2].Trim();
                }
                // Exactly one '(' is allowed. The text before it is the used amount, and the text
                // inside holds the percentage.
                var parts = descr.Split('(');
                if (parts.Length != 2)
                {
                    volume.HasError = true;
                    return;
                }
                var work = parts[0].Trim();
                // Reversing puts the unit first, so "740 GB" gives unit "GB" and amount "740".
                work = work.ReverseString().Trim();
                pos = work.IndexOf(' ');
                if (pos < 0)
                {
                    volume.HasError = true;
                    return;
                }
                var unit = work.Left(pos).ReverseString().Trim().ToUpper();
                work = work.Right(work.Length - pos).Trim().ReverseString();
                var use = Double.Parse(work, new CultureInfo("en"));
                // The used amount is converted to megabytes: 740 GB gives 757760. KB divides by
                // 1024, and any other unit is kept as megabytes.
                if (unit == "TB")
                {
                    use = use * 1024 * 1024;
                }
                if (unit == "GB")
                {
                    use = use * 1024;
                }
                if (unit == "KB")
                {
                    use = use / 1024;
                }
                volume.UsedMB = use;

                parts = parts[1].Split(')');
                if (parts.Length != 2)
                {
                    volume.HasError = true;
                    return;
                }
                work = parts[0].Trim();
                // The trailing '%' is dropped, so "45%" gives 45. This value is replaced below
                // whenever the total size is known.
                work = work.Left(work.Length - 1);
                volume.UsedPercentage = Double.Parse(work, new CultureInfo("en"));
                work = parts[1].Trim().ToUpper();
                // All digits and dots after the ')' form the total, so "2.67 TB" gives 2.67. The "
                // TB" or " GB" unit must follow a space and cannot be at the start.
                unit = work.Where(c => Char.IsDigit(c) || c == '.').Aggregate("", (current, c) => current + c);
                var total = Double.Parse(unit, new CultureInfo("en"));
                if (work.IndexOf(" TB") > 0)
                {
                    total = total * 1024 * 1024;
                }
                if (work.IndexOf(" GB") > 0)
                {
                    total = total * 1024;
                }
                volume.TotalSpaceMB = total;
                // The percentage is recomputed from the sizes and truncated to two decimals. For
                // example, 757760 / 2097152 × 10000 = 3613.28, which is cut to 3613 and divided by
                // 100 to give 36.13.
                if (!volume.TotalSpaceMB.AreClose(0.0))
                {
                    volume.UsedPercentage = (Int32)((volume.UsedMB / volume.TotalSpaceMB) * 10000) / 100.0;
                }
            }
            catch (Exception ex)
            {
                Logger.Append("DecodeVolume", ex, LogLevel.Error);
                volume.HasError = true;
            }
        }

        /// <summary>
        /// Decodes the UPS
        /// </summary>
        /// <param name="upsDevice">the destination object</param>
        /// <param name="fragments">split fragments</param>
        private void decodeUps(Ups upsDevice, IEnumerable<string> fragments)
        {
            // This decoder has no catch of its own, so a failed charge parse escapes to Decode and
            // resets the whole report. A blank description or a malformed layout flags only the
            // UPS.
            var descr = getSubKey(fragments, "descr");
            if (String.IsNullOrWhiteSpace(descr))
            {
                upsDevice.HasError = true;
                return;
            }
            // An absent UPS keeps its status without being flagged as an error and skips the rest
            // of the parsing.
            if (upsDevice.Status == "not_present")
            {
                return;
            }

            var splits = descr.Split(',');
            if (splits.Length != 2)
            {
                upsDevice.HasError = true;
                return;
            }

            // All digits after the comma are joined, so "34 minutes" gives 34 and "1 h 5 min"
            // gives 15.
            var minutes = splits[1].Where(Char.IsDigit).Aggregate("", (current, c) => current + c);
            int remaining;
            if (!Int32.TryParse(minutes, out remaining))
            {
                upsDevice.HasError = true;
                return;
            }
            upsDevice.Remaining = remaining;

            // The text before the comma is reversed so that its last word, the charge, comes
            // first. For example, "Unit 1500 battery charge: 87%" gives "87%" and a charge of 87.
            var work = splits[0].ReverseString();
            var pos = work.IndexOf(' ');
            var percentage = work.Left(pos).ReverseString();
            pos = percentage.IndexOf("%");
            if (pos < 0)
            {
                upsDevice.HasError = true;
                return;
            }
            percentage = percentage.Left(pos);
            upsDevice.Charge = Double.Parse(percentage, new CultureInfo("en"));
            pos = work.IndexOf(':');
            if (pos < 0)
            {
                upsDevice.HasError = true;
                return;
            }
            // The reversed text is cut at ':', and two words are dropped: first the one joined to
            // ':', then the one before it. What remains, reversed back, is the name, so the
            // example above gives "Unit 1500".
            work = work.Right(work.Length - pos);
            work = work.Trim();
            pos = work.IndexOf(' ');
            if (pos < 0)
            {
                upsDevice.HasError = true;
                return;
            }
            work = work.Right(work.Length - pos);
            work = work.Trim();
            pos = work.IndexOf(' ');
            if (pos < 0)
            {
                upsDevice.HasError = true;
                return;
            }
            work = work.Right(work.Length - pos);
            upsDevice.Name = work.ReverseString().Trim();
        }

        /// <summary>
        /// Decodes one fan
        /// </summary>
        /// <param name="fan">the destination object to fill</param>
        /// <param name="fragments">split fragments</param>
        private void decodeFanSpeed(Fan fan, IEnumerable<string> fragments)
        {
            try
            {
                var list = fragments.ToList();
                // The description is read as an integer after "RPM" is removed, so "1200RPM" gives
                // 1200. A type of exactly "CPU" is a CPU fan, and any other value, including
                // empty, means a system fan.
                fan.CurrentRpm = Int32.Parse(getSubKey(list, "descr").Replace("RPM", ""));
                var type = getSubKey(list, "type").Trim();
                fan.Type = type == "CPU" ? FanType.Cpu : FanType.System;
            }
            catch (Exception ex)
            {
                Logger.Append("DecodeFanSpeed", ex, LogLevel.Error);
                fan.HasError = true;
            }
        }

        /// <summary>
        /// Decodes one temperature
        /// </summary>
        /// <param name="temp">the destination object to fill</param>
        /// <param name="fragments">split fragments</param>
        private void decodeTemperature(Temperature temp, IEnumerable<string> fragments)
        {
            // The current reading is stored before the expected range is parsed, so a missing or
            // malformed "expected" value still flags the sensor while keeping the degrees already
            // set.
            try
            {
                var list = fragments.ToList();
                var descr = getSubKey(list, "descr");
                if (string.IsNullOrWhiteSpace(descr))
                {
                    temp.HasError = true;
                    return;
                }

                //descr=35C/95F
                var splits = descr.Split('/');
                // The trailing unit letter is dropped before parsing with the English culture, so
                // "35C" gives 35.
                var degrees = splits[0].Left(splits[0].Length - 1);
                var cult = new CultureInfo("en");
                temp.Degrees = Double.Parse(degrees, cult);
                var fahrenheits = splits[1].Left(splits[1].Length - 1);
                temp.Fahrenheits = Double.Parse(fahrenheits, cult);

                //expected=0-40C/0-104F
                descr = getSubKey(list, "expected");
                splits = descr.Split('/');
                // Only the upper bound after '-' is kept, so "0-40C" gives 40. An empty or
                // bound-less value makes the index fail and leads to the catch.
                var cdeg = splits[0].Split('-')[1];
                degrees = cdeg.Left(cdeg.Length - 1);
                temp.MaxExpectedDegrees = Double.Parse(degrees, cult);
                var fdeg = splits[1].Split('-')[1];
                fahrenheits = fdeg.Left(fdeg.Length - 1);
                temp.MaxExpectedFahrenheits = Double.Parse(fahrenheits, cult);
            }
            catch (Exception ex)
            {
                Logger.Append("DecodeTemperature", ex, LogLevel.Error);
                temp.HasError = true;
            }
        }

        /// <summary>
        /// Returns the status tag from the line
        /// </summary>
        /// <param name="fragments">the lookup collection</param>
        /// <returns>the status value</returns>
        private string getStatus(IEnumerable<string> fragments)
        {
            // Returns an empty string when no fragment starts with "status", and callers treat
            // that as a device error.
            return getSubKey(fragments, "status");
        }

        /// <summary>
        /// Converts epoch time to windows datetime
        /// </summary>
        /// <param name="epoch">the epoch time</param>
        /// <returns>a valid windows-based datetime structure</returns>
        private DateTime epochToWin(string epoch)
        {
            // The value is parsed as Int32 seconds, so a non-numeric or out-of-range value is
            // logged and gives the epoch start. A valid value is added as seconds, so "100" gives
            // a time 100 seconds after the epoch start.
            var dt = new DateTime(1970, 1, 1);
            Int32 epochTime;
            try
            {
                epochTime = Int32.Parse(epoch);
            }
            catch (Exception ex)
            {
                Logger.Append("EpochToWin", ex, LogLevel.Error);
                return dt;
            }
            return dt.AddSeconds(epochTime);
        }

        /// <summary>
        /// overriden to string method for a better debugging
        /// </summary>
        /// <returns>a better string representation of the object</returns>
        public override string ToString()
        {
            // No device details are printed until a decode has completed successfully.
            if (!areDataOk)
            {
                return "Data are not valid.";
            }
            // The summary lists the IP and name, the model, each volume, temperature, fan and
            // disk, and the UPS, one per line. Power lines appear only when there are any, and the
            // RAIDiator version and date come last.
            return Ip + "; " + Name + Environment.NewLine + Model + Environment.NewLine +
                Volumes.Aggregate("", (current, volume) => current + (volume + Environment.NewLine)) +
                Temperatures.Aggregate("", (current, temperature) => current + (temperature + Environment.NewLine)) +
                Fans.Aggregate("", (current, fan) => current + (fan + Environment.NewLine)) +
                Disks.Aggregate("", (current, disk) => current + (disk + Environment.NewLine)) +
                Ups + Environment.NewLine +
                (powers.Count > 0 ? Powers.Aggregate("", (current, power) => current + (power + Environment.NewLine)) : "") +
                Environment.NewLine + "RAIDiator " + Raidiator + " " + RaidiatorDate;
        }

        /// <summary>
        /// Compares every field. The collections go through object.Equals, which for
        /// ObservableCollection compares references, and the single devices use their own Equals.
        /// LastDecode is included, so two instances with the same data but different decode times
        /// are not equal.
        /// </summary>
        public bool Equals(NasInfo other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return other.areDataOk.Equals(areDataOk) &&
                   Equals(other.macAddress, macAddress) &&
                   Equals(other.name, name) &&
                   Equals(other.ip, ip) &&
                   Equals(other.temperatures, temperatures) &&
                   Equals(other.fans, fans) &&
                   Equals(other.volumes, volumes) &&
                   Equals(other.disks, disks) &&
                   Equals(other.powers, powers) &&
                   Equals(other.losts, losts) &&
                   Equals(other.ups, ups) &&
                   Equals(other.model, model) &&
                   Equals(other.boot, boot) &&
                   other.lastDecode.Equals(lastDecode) &&
                   Equals(other.raidiatorVersion, raidiatorVersion) &&
                   other.raidiatorDate.Equals(raidiatorDate);
        }

        /// <summary>
        /// Requires the exact runtime type NasInfo, so an instance of a derived type never equals a
        /// base instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != typeof(NasInfo))
            {
                return false;
            }
            return Equals((NasInfo)obj);
        }

        /// <summary>
        /// Combines the same fields as Equals using the usual multiply-by-397-and-XOR pattern. The
        /// unchecked block lets the multiplication wrap around on overflow instead of throwing.
        /// Null fields contribute 0.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var result = areDataOk.GetHashCode();
                result = (result * 397) ^ (macAddress != null ? macAddress.GetHashCode() : 0);
                result = (result * 397) ^ (name != null ? name.GetHashCode() : 0);
                result = (result * 397) ^ (ip != null ? ip.GetHashCode() : 0);
                result = (result * 397) ^ (temperatures != null ? temperatures.GetHashCode() : 0);
                result = (result * 397) ^ (fans != null ? fans.GetHashCode() : 0);
                result = (result * 397) ^ (volumes != null ? volumes.GetHashCode() : 0);
                result = (result * 397) ^ (disks != null ? disks.GetHashCode() : 0);
                result = (result * 397) ^ (powers != null ? powers.GetHashCode() : 0);
                result = (result * 397) ^ (losts != null ? losts.GetHashCode() : 0);
                result = (result * 397) ^ (ups != null ? ups.GetHashCode() : 0);
                result = (result * 397) ^ (model != null ? model.GetHashCode() : 0);
                result = (result * 397) ^ (boot != null ? boot.GetHashCode() : 0);
                result = (result * 397) ^ lastDecode.GetHashCode();
                result = (result * 397) ^ (raidiatorVersion != null ? raidiatorVersion.GetHashCode() : 0);
                result = (result * 397) ^ raidiatorDate.GetHashCode();
                return result;
            }
        }

        public static bool operator ==(NasInfo left, NasInfo right)
        {
            // The static object.Equals handles null on either side and otherwise calls the Equals
            // override.
            return Equals(left, right);
        }

        public static bool operator !=(NasInfo left, NasInfo right)
        {
            return !Equals(left, right);
        }
        #endregion
    }
}
