using System;
using System.IO;
using System.Linq;
using ReadyNasMonitor.Logic;
using ReadyNasMonitor.Logic.Utils;
using Xunit;

namespace ReadyNasMonitor.Tests
{
    public class IniFileTests : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), "rnm-" + Guid.NewGuid().ToString("N") + ".ini");

        public IniFileTests()
        {
            File.WriteAllLines(path, new[]
            {
                "# texts of the main window",
                "[MAINWINDOW]",
                "FWOK = Pare-feu ouvert.",
                "FWFAIL=Echec",
                "not a key value line",
                "",
                "[LOGGER]",
                "HEADER=Journal {0}",
                "LINE={0}={1}",
            });
        }

        public void Dispose()
        {
            File.Delete(path);
        }

        [Fact]
        public void ReadsSectionsKeysAndCommentsAndCountsBadLines()
        {
            var ini = new IniFile(path);

            Assert.True(ini.ReadOk);
            Assert.Equal(1, ini.ErrorCount);
            Assert.Equal("Pare-feu ouvert.", ini.GetValue("MAINWINDOW", "FWOK"));
            Assert.Equal("", ini.GetValue("MAINWINDOW", "HEADER"));
            Assert.Equal("{0}={1}", ini.GetValue("LOGGER", "LINE"));
            Assert.Equal(new[] { "LOGGER", "MAINWINDOW" }, ini.GetSections());
            Assert.Equal(new[] { "FWFAIL", "FWOK" }, ini.GetSectionKeys("MAINWINDOW"));
            Assert.Equal(new[] { "texts of the main window" }, ini.GetComments(""));
        }

        [Fact]
        public void ChangesDeletesPurgesAndSavesWithItsCommentStyle()
        {
            var ini = new IniFile(path);
            ini.SetValue("MAINWINDOW", "FWOK", "Open");
            ini.SetValue("ALARM", "MESSAGE", "Alarm {0}");
            ini.DeleteEntry("MAINWINDOW", "FWFAIL");
            ini.DeleteSection("LOGGER");

            Assert.Equal("", ini.GetValue("LOGGER", "HEADER"));
            Assert.True(ini.Save());

            Assert.Equal(new[] { "#texts of the main window", "[ALARM]", "MESSAGE=Alarm {0}", "[MAINWINDOW]", "FWOK=Open" }, File.ReadAllLines(path));
            var saved = new IniFile(path);
            Assert.Equal("Alarm {0}", saved.GetValue("ALARM", "MESSAGE"));
            Assert.Equal(new[] { "ALARM", "MAINWINDOW" }, saved.GetSections());
        }

        [Fact]
        public void AMissingFileIsEmptyAndCreatedOnSave()
        {
            File.Delete(path);
            var ini = new IniFile(path);

            Assert.False(ini.ReadOk);
            Assert.Empty(ini.GetSections());

            ini.SetValue("S", "K", "V");
            ini.Save();
            Assert.Equal(new[] { "[S]", "K=V" }, File.ReadAllLines(path));
        }

        [Fact]
        public void LangProviderAnswersFromItsFileElseWithTheDefault()
        {
            var lang = new LangProvider(path);

            Assert.Equal("Journal {0}", lang.GetStringDefault("LOGGER", "HEADER", "Log {0}"));
            Assert.Equal("Log {0}", lang.GetStringDefault("LOGGER", "FOOTER", "Log {0}"));
            Assert.Equal("Firewall", new LangProvider(path + ".missing").GetStringDefault("MAINWINDOW", "FWOK", "Firewall"));
        }
    }
}
