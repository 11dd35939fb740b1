using System.Linq;
using ReadyNasMonitor.Logic.Alarms;
using ReadyNasMonitor.Logic.Base;
using ReadyNasMonitor.Logic.Enumerations;
using ReadyNasMonitor.Model;
using ReadyNasMonitor.Model.Alarms;
using Xunit;

namespace ReadyNasMonitor.Tests
{
    public class AlarmTests
    {
        private readonly NasInfo nas = new NasInfo();
        private readonly AlarmManager manager;

        public AlarmTests()
        {
            nas.Decode(NasAnswer.Build(
                "disk!!1!!status=resync::descr=Channel 1: WDC WD20EARS-00MVWB0 1863 GB, 36C/96F [Resyncing 45%, 1:23 left]",
                "disk!!2!!status=ok::descr=Channel 2: ST2000DL003-9VT166 1863 GB, 30C/86F [Sleeping]",
                "volume!!1!!status=resync::descr=Volume C: RAID Level 1, Not redundant, 2:10 left, 12.5 MB/s. 100 GB (10%) of 1000 GB used",
                "temp!!1!!status=ok::descr=35C/95F::expected=0-60C/32-140F",
                "ups!!1!!status=ok::descr=UPS 1: APC Back-UPS RS 1500 battery charge: 80%, 40 minutes"));
            manager = new AlarmManager(nas);
        }

        private AlarmBase create(string kind, double number)
        {
            switch (kind)
            {
                case "DiskTemperature": return manager.CreateAlarm<DiskTemperatureAlarm>("DISK", number);
                case "Temperature": return manager.CreateAlarm<TemperatureAlarm>("TEMP", number);
                case "UpsCharge": return manager.CreateAlarm<UpsChargeAlarm>("UPS", number);
                case "VolumeLeftMB": return manager.CreateAlarm<VolumeLeftMBAlarm>("VOLUME", number);
                case "VolumePercentage": return manager.CreateAlarm<VolumePercentageAlarm>("VOLUME", number);
                case "DiskResyncing": return manager.CreateAlarm<DiskRecynsingAlarm>("DISK", number);
                case "DiskSleeping": return manager.CreateAlarm<DiskSleepinAlarm>("DISK", number);
                default: return manager.CreateAlarm<VolumeResyncingAlarm>("VOLUME", number);
            }
        }

        private static Range rangeOf(AlarmBase alarm)
        {
            return (Range)alarm.GetType().GetProperty("Range").GetValue(alarm);
        }

        [Fact]
        public void TheManagerCreatesFindsAndDeletesAlarms()
        {
            AlarmBase first = manager.CreateAlarm<DiskTemperatureAlarm>("DISK", 1.004);
            AlarmBase second = manager.CreateAlarm<DiskSleepinAlarm>("DISK", 1);

            Assert.Equal("DISK 1", first.Name);
            Assert.Equal(1, first.DeviceNumber);
            Assert.False(first.IsActive);
            Assert.Equal(AlarmLifeCycle.AlwaysActive, first.LifeCycle);
            Assert.StartsWith("DISK 1 ", second.Name);
            Assert.NotEqual(first.Name, second.Name);

            Assert.Same(first, manager.GetAlarmByName("disk 1"));
            Assert.Same(second, manager.GetAlarmByName(second.Name));
            Assert.Same(first, manager.GetAlarmByDevice("disk", 1.001));
            Assert.Null(manager.GetAlarmByDevice("DISK", 2));
            Assert.Equal(new[] { first, second }, manager.Alarms);

            Assert.True(manager.DeleteAlarm(first));
            Assert.Same(second, manager.GetAlarmByDevice("DISK", 1));
        }

        [Theory]
        [InlineData("DiskTemperature", 1, 36)]
        [InlineData("Temperature", 1, 35)]
        [InlineData("UpsCharge", 1, 80)]
        [InlineData("VolumeLeftMB", 1, 900 * 1024)]
        [InlineData("VolumePercentage", 1, 10)]
        public void ARangeAlarmFiresWhenTheValueIsInItsRangeOrOutsideItsInvertedRange(string kind, double number, double value)
        {
            AlarmBase alarm = create(kind, number);
            Range range = rangeOf(alarm);

            range.MaximumRpm = value + 5;
            range.MinimumRpm = value - 5;
            Assert.True(alarm.MustBeFired(nas));

            range.InvertedRange = true;
            Assert.False(alarm.MustBeFired(nas));

            range.MinimumRpm = value + 1;
            Assert.True(alarm.MustBeFired(nas));

            range.InvertedRange = false;
            Assert.False(alarm.MustBeFired(nas));
        }

        [Fact]
        public void ARangeHoldsItsBoundsAndAMinimumAboveTheMaximumMovesIt()
        {
            var range = new Range { MaximumRpm = 40 };
            range.MinimumRpm = 30;

            Assert.True(range.IsValueOutsideRange(30));
            Assert.True(range.IsValueOutsideRange(40));
            Assert.False(range.IsValueOutsideRange(40.01));

            range.InvertedRange = true;
            Assert.False(range.IsValueOutsideRange(30));
            Assert.True(range.IsValueOutsideRange(29.99));

            range.MinimumRpm = 50;
            Assert.Equal(50, range.MaximumRpm);
        }

        [Theory]
        [InlineData("DiskResyncing", 1, true)]
        [InlineData("DiskResyncing", 2, false)]
        [InlineData("DiskSleeping", 2, true)]
        [InlineData("DiskSleeping", 1, false)]
        [InlineData("VolumeResyncing", 1, true)]
        [InlineData("VolumeResyncing", 2, false)]
        public void AStateAlarmFiresOnlyForItsDeviceInThatState(string kind, double number, bool expected)
        {
            Assert.Equal(expected, create(kind, number).MustBeFired(nas));
        }

        [Fact]
        public void MessagesAreFilledWithTheDeviceValues()
        {
            AlarmBase temperature = create("DiskTemperature", 1);
            rangeOf(temperature).MaximumRpm = 40;
            rangeOf(temperature).MinimumRpm = 35;

            Assert.StartsWith("Disk #1 reached 36° and is outside the validation range [35,40]\n[Keyword: DISK, Number: 1, Status: resync", temperature.GetFormattedMessage(nas));
            Assert.Equal("Ups battery charge (80%) is outside valid range ([0,0]).", create("UpsCharge", 1).GetFormattedMessage(nas));
            Assert.Equal("", create("VolumePercentage", 3).GetFormattedMessage(nas));
            Assert.Equal("Unknown device DISK 3", create("DiskSleeping", 3).GetFormattedMessage(nas));
        }
    }
}
