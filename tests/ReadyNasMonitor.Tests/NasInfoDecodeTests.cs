using System;
using System.Linq;
using ReadyNasMonitor.Logic.Enumerations;
using ReadyNasMonitor.Model;
using Xunit;

namespace ReadyNasMonitor.Tests
{
    public class NasInfoDecodeTests
    {
        private static NasInfo decode(string answer)
        {
            var nas = new NasInfo();
            nas.Decode(answer);
            return nas;
        }

        [Fact]
        public void DecodesEveryKindOfDevice()
        {
            var nas = decode(NasAnswer.Build(
                "model!!0!!type=nv::arch=padre::mode=1::status=ok::descr=ReadyNAS NV+",
                "disk!!1!!status=ok::descr=Channel 1: WDC WD20EARS-00MVWB0 1863 GB, 34C/93F",
                "volume!!1!!status=ok::descr=Volume C: RAID Level X, Redundant. 1222 GB (33%) of 3705 GB used",
                "fan!!1!!status=ok::descr=1744RPM::type=SYS",
                "fan!!2!!status=ok::descr=2100RPM::type=CPU",
                "temp!!1!!status=ok::descr=35C/95F::expected=0-60C/32-140F",
                "ups!!1!!status=ok::descr=UPS 1: APC Back-UPS RS 1500 battery charge: 100%, 73 minutes",
                "power!!1!!status=ok::descr=12.125::expected=12",
                "boot!!1!!USB flash"));

            Assert.True(nas.AreDataOk);
            Assert.Equal("00:0d:a2:01:02:03", nas.MacAddress);
            Assert.Equal("nas-home", nas.Name);
            Assert.Equal("127.0.0.1", nas.Ip);
            Assert.Equal("4.1.7", nas.Raidiator);
            Assert.Equal(new DateTime(2010, 8, 20, 1, 5, 0), nas.RaidiatorDate);

            Assert.Equal("NV+", nas.Model.Model);
            Assert.Equal("1", nas.Model.Mode);
            Assert.Equal("PADRE", nas.Model.Architecture);

            var disk = nas.Disks.Single();
            Assert.Equal(1, disk.Channel);
            Assert.Equal("WDC WD20EARS-00MVWB0", disk.DriveType);
            Assert.Equal(1863 * 1024, disk.CapacityMB);
            Assert.Equal(34, disk.Degrees);
            Assert.Equal(93, disk.Fahrenheits);
            Assert.Equal(DiskState.Running, disk.State);

            var volume = nas.Volumes.Single();
            Assert.Equal("C", volume.Letter);
            Assert.Equal("RAID Level X", volume.Raid);
            Assert.Equal("Redundant", volume.Redundant);
            Assert.Equal(1222 * 1024, volume.UsedMB);
            Assert.Equal(3705 * 1024, volume.TotalSpaceMB);
            Assert.Equal(32.98, volume.UsedPercentage);
            Assert.False(volume.IsResyncing);

            Assert.Equal(new[] { 1744, 2100 }, nas.Fans.Select(f => f.CurrentRpm));
            Assert.Equal(FanType.System, nas.Fans[0].Type);
            Assert.Equal(FanType.Cpu, nas.Fans[1].Type);

            var temperature = nas.Temperatures.Single();
            Assert.Equal(35, temperature.Degrees);
            Assert.Equal(95, temperature.Fahrenheits);
            Assert.Equal(60, temperature.MaxExpectedDegrees);
            Assert.Equal(140, temperature.MaxExpectedFahrenheits);

            Assert.True(nas.Ups.IsPresent);
            Assert.Equal("UPS 1: APC Back-UPS RS 1500", nas.Ups.Name);
            Assert.Equal(100, nas.Ups.Charge);
            Assert.Equal(73, nas.Ups.Remaining);

            var power = nas.Powers.Single();
            Assert.Equal(12.125, power.Current);
            Assert.Equal(12, power.Expected);

            Assert.Equal("USB flash", nas.Boot.Current);
            Assert.True(nas.Boot.IsPresent);

            Assert.Equal(9, nas.AllDevices.Count);
            Assert.Empty(nas.LostEntries);
        }

        [Fact]
        public void DecodesResyncingAndSleepingDisksAndAResyncingVolume()
        {
            var nas = decode(NasAnswer.Build(
                "disk!!1!!status=resync::descr=Channel 1: WDC WD20EARS-00MVWB0 1863 GB, 36C/96F [Resyncing 45%, 1:23 left]",
                "disk!!2!!status=ok::descr=Channel 2: ST2000DL003-9VT166 2 TB, 30C/86F [Sleeping]",
                "volume!!1!!status=resync::descr=Volume C: RAID Level 1, Not redundant, 2:10 left, 12.5 MB/s. 100 GB (10%) of 1000 GB used"));

            Assert.True(nas.AreDataOk);

            var resyncing = nas.Disks[0];
            Assert.Equal(DiskState.Resyncing, resyncing.State);
            Assert.Equal(45, resyncing.ResyncingPercentage);
            Assert.Equal("1:23 left", resyncing.ResyncingTimeLeft);
            Assert.Equal(36, resyncing.Degrees);

            var sleeping = nas.Disks[1];
            Assert.Equal(DiskState.Sleeping, sleeping.State);
            Assert.Equal("Sleeping", sleeping.Sleeping);
            Assert.Equal(30, sleeping.Degrees);
            Assert.Equal(2 * 1024 * 1024, sleeping.CapacityMB);
            Assert.Equal(2, sleeping.CapacityTB);

            var volume = nas.Volumes.Single();
            Assert.True(volume.IsResyncing);
            Assert.Equal("Not redundant", volume.Redundant);
            Assert.Equal("2:10 left", volume.ResyncingTimeLeft);
            Assert.Equal("12.5 MB/s", volume.ResyncingSpeed);
            Assert.Equal(10, volume.UsedPercentage);
        }

        [Fact]
        public void AUpsThatIsNotPresentHasNoChargeAndDevicesOfAnEarlierDecodeAreCleared()
        {
            var nas = decode(NasAnswer.Build(
                "ups!!1!!status=ok::descr=UPS 1: APC Back-UPS RS 1500 battery charge: 100%, 73 minutes",
                "fan!!1!!status=ok::descr=1744RPM::type=SYS"));

            nas.Decode(NasAnswer.Build("ups!!1!!status=not_present::descr=Not present"));

            Assert.True(nas.AreDataOk);
            Assert.False(nas.Ups.IsPresent);
            Assert.False(nas.Ups.HasError);
            Assert.Equal("Not Present", nas.Ups.Name);
            Assert.Equal(0, nas.Ups.Charge);
            Assert.Equal(0, nas.Ups.Remaining);

            var fan = nas.Fans.Single();
            Assert.False(fan.IsPresent);
            Assert.Equal(0, fan.CurrentRpm);
            Assert.Equal(1, fan.Number);
        }

        [Fact]
        public void AVolumeTotalWithDecimalsKeepsItsDecimals()
        {
            var nas = decode(NasAnswer.Build(
                "volume!!1!!status=ok::descr=Volume C: RAID Level X, Redundant. 740.41 GB (27%) of 2.67 TB used"));

            var volume = nas.Volumes.Single();
            Assert.Equal(2799698, volume.TotalSpaceMB);
            Assert.Equal(27.08, volume.UsedPercentage);
        }

        [Theory]
        [InlineData(NasAnswer.Header + "00:0d:a2:01:02:03\tnas-home\t127.0.0.1\tfan!!1!!status=ok::descr=1744RPM::type=SYS")]
        [InlineData(NasAnswer.Header + "00:0d:a2:01:02:03\tnas-home\t127.0.0.1\tups!!1!!status=ok::descr=UPS 1: APC battery charge: 100%, unknown\nfan!!1!!status=ok::descr=1744RPM::type=SYS\t" + NasAnswer.Raidiator)]
        public void APartMissingFromTheAnswerLosesNoOtherDevice(string answer)
        {
            var nas = decode(answer);

            Assert.True(nas.AreDataOk);
            Assert.Equal("nas-home", nas.Name);
            Assert.Equal(1744, nas.Fans.Single().CurrentRpm);
        }

        [Theory]
        [InlineData("")]
        [InlineData(NasAnswer.Header)]
        [InlineData(NasAnswer.Header + "00:0d:a2:01:02:03\tnas-home\t127.0.0.1")]
        public void AnAnswerTooShortOrWithTooFewFieldsIsNotOk(string answer)
        {
            var nas = decode(NasAnswer.Build("fan!!1!!status=ok::descr=1744RPM::type=SYS"));

            nas.Decode(answer);

            Assert.False(nas.AreDataOk);
            Assert.Equal("", nas.MacAddress);
            Assert.False(nas.Fans.Single().IsPresent);
        }
    }
}
