/*
 * Keeps a NAS's alarms in one private list and holds its parent NasInfo only through a weak
 * reference. New alarms get a name built from device keyword and number, made unique by a time
 * stamp on a clash. Lookups compare names and keywords ignoring case. The device number is passed
 * through DoubleUtil.Clean with 2 both when stored and when searched, so both sides are treated
 * the same way before they are compared.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ReadyNasMonitor.Logic.Enumerations;
using ReadyNasMonitor.Logic.Utils;
using ReadyNasMonitor.Model;

namespace ReadyNasMonitor.Logic.Alarms
{
    [Serializable]
    internal class AlarmManager : BindableObject
    {
        private readonly ObservableCollection<AlarmBase> alarms = new ObservableCollection<AlarmBase>();
        private readonly WeakReference parentNasRef;

        public AlarmManager(NasInfo nasInfo)
        {
            if (nasInfo == null)
                throw new ArgumentNullException("nasInfo");

            parentNasRef = new WeakReference(nasInfo);
        }

        public ObservableCollection<AlarmBase> Alarms
        {
            // Each get builds a new collection sorted by Name, so adding to or removing from the
            // result does not change the stored alarms.
            get { return new ObservableCollection<AlarmBase>(alarms.OrderBy(a => a.Name)); }
        }

        public NasInfo ParentNas
        {
            get
            {
                if (parentNasRef == null) return null;
                // Once the NasInfo has been collected this returns null, so callers must handle a
                // missing parent.
                if (parentNasRef.IsAlive == false) return null;

                return (NasInfo) parentNasRef.Target;
            }
        }

        public T CreateAlarm<T>(string keyword, double number) where T : AlarmBase, new()
        {
            T alarm = new T
                          {
                              DeviceName = keyword,
                              DeviceNumber = DoubleUtil.Clean(number, 2)
                          };

            alarm.Name = keyword + " " + alarm.DeviceNumber;

            // On a case-insensitive name clash, the time of day down to milliseconds is appended,
            // so a second "Disk 1" gets a longer, distinct name.
            if (alarms.Where(aa => string.Compare(aa.Name, alarm.Name, true) == 0).Any())
                alarm.Name += string.Format(" {0}", DateTime.Now.ToString("HHmmssfff"));

            // New alarms always start inactive with the AlwaysActive life cycle, whatever the
            // subclass.
            alarm.IsActive = false;
            alarm.LifeCycle = AlarmLifeCycle.AlwaysActive;

            alarms.Add(alarm);

            return alarm;
        }

        public AlarmBase GetAlarmByName(string name)
        {
            return alarms.Where(a => string.Compare(a.Name, name, true) == 0).FirstOrDefault();
        }

        public AlarmBase GetAlarmByDevice(string keyword, double number)
        {
            // Cleaned the same way as in CreateAlarm, so a value given here can be compared with
            // the stored number.
            number = DoubleUtil.Clean(number, 2);
            return alarms.Where(a => string.Compare(a.DeviceName, keyword, true) == 0
                                     && DoubleUtil.AreClose(number, a.DeviceNumber)).FirstOrDefault();
        }

        public bool DeleteAlarm(AlarmBase alarm)
        {
            // Returns false when the alarm is not in this manager.
            return alarms.Remove(alarm);
        }
    }
}
