using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using GpsDevice;
using IOModule;
using Utility;
using Xunit;
using static LANNOTRA.Tests.Harness;

namespace LANNOTRA.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void Set_Module_Configurations_writes_a_new_baud_rate_and_checksum()
        {
            int port = new Device { Init = true }.Start(0);
            CIO io = new CIO("127.0.0.1", port, 1);
            io.Identify();
            using (frmGPS form = Open(io))
            {
                Find<ComboBox>(form, "cbCfgBaud").SelectedItem = "19200";
                Find<CheckBox>(form, "ckCfgChecksum").Checked = true;
                Assert.Equal(new[] { 1 }, Grades(() => Click(form, "btnSetting")));
            }
            CIO again = new CIO("127.0.0.1", port, 1);
            Assert.Equal(0, again.Identify());
            Assert.True(again.Checksum);
            Assert.Equal(7, again.module.Baud);
        }

        [Theory]
        [InlineData("baud", 5)]
        [InlineData("type", 3)]
        [InlineData("silent", 2)]
        public void A_refused_or_unanswered_write_raises_its_grade(string fault, int grade)
        {
            CIO io = fault == "silent" ? new CIO("127.0.0.1", Peer(null), 1) : Link(new Device());
            using (frmGPS form = Open(io))
            {
                if (fault == "baud") Find<ComboBox>(form, "cbCfgBaud").SelectedItem = "19200";
                if (fault == "type") io.module.TypeCode = 0x55;
                Assert.Equal(new[] { grade }, Grades(() => Click(form, "btnSetting")));
            }
        }

        [Fact]
        public void A_translated_line_shows_when_the_window_loads()
        {
            // The file lives under the test binaries' own folder. The finally block deletes it so
            // that later windows load their default texts.
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language", "frmGPS.lng");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, new[] { "btnExit=Beenden" });
            try
            {
                using (frmGPS form = Open(Link(new Device())))
                    Assert.Equal("Beenden", Find<Button>(form, "btnExit").Text);
                // The window is expected to add missing keys to the file, each with its default
                // English text.
                Assert.Contains("btnSetting=Set Module Configurations", File.ReadAllLines(file));
            }
            finally { File.Delete(file); }
        }
    }

    public class DoWdtTests
    {
        [Fact]
        public void A_DO_set_from_the_tab_reaches_the_module_and_comes_back()
        {
            CIO io = Link(new Device());
            using (frmGPS form = Open(io))
            {
                CheckBox do0 = Find<CheckBox>(form, "ckDO0");
                Click(form, "ckDO0");
                CmdDebug cmd = new CmdDebug("ReadDO");
                io.Send(ref cmd, "@01");
                Assert.Equal(">0100", cmd.Answer);
                do0.Checked = false;
                ((DOCtrl)do0.Parent).UpdateDO();
                Assert.True(do0.Checked);
            }
        }

        [Fact]
        public void A_host_watchdog_timeout_shows_ignores_DO_and_resets()
        {
            using (frmGPS form = Open(Link(new Device())))
            {
                Label status = Find<Label>(form, "lbWDTStatus");
                WDTCtrl wdt = (WDTCtrl)status.Parent;
                Find<CheckBox>(form, "ckWDTEnable").Checked = true;
                Find<NumericUpDown>(form, "nudWDTTimeout").Value = 3;
                Click(form, "btnWDTSet");
                Thread.Sleep(600);
                wdt.UpdateWDT();
                Assert.Equal("Host watchdog timed out", status.Text);
                Assert.Equal(new[] { 4 }, Grades(() => Click(form, "ckDO0")));
                Click(form, "btnWDTReset");
                wdt.UpdateWDT();
                Assert.Equal("Host watchdog OK", status.Text);
            }
        }
    }

    public class RemoteTests
    {
        [Fact]
        public void Write_Configurations_in_remote_mode_leaves_an_ini_file_with_the_change_and_the_comment()
        {
            // The link has a name and an address but no host. Offline mode titles the window with
            // firmware 0000 and saves to GPS-IO_01.ini instead of writing to the module.
            CIO io = new CIO("GPS-IO", 1) { isRemote = true };
            using (frmGPS form = Open(io, true))
            {
                Assert.Equal("GPS-IO Firmware[0000] [Offline Configuration]", form.Text);
                Find<ComboBox>(form, "cbCfgBaud").SelectedItem = "19200";
                Find<TextBox>(form, "txtIniComment").Text = "roof unit";
                Click(form, "btnSetting");
            }
            string[] ini = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GPS-IO_01.ini"));
            Assert.Contains("Baud=07", ini);
            Assert.Contains("Comment=roof unit", ini);
        }

        [Fact]
        public void An_87K_module_in_remote_mode_opens_and_writes_its_configuration_to_the_module()
        {
            CIO io = Link(new Device());
            io.isRemote = true;
            io.module.ru87K = true;
            List<string> errors = new List<string>();
            // ExceptionEvent is static, so the finally block removes the handler before any other
            // test runs.
            EventCenter.ExceptionHandler record = (source, message) => errors.Add(message + ": " + source);
            EventCenter.ExceptionEvent += record;
            try
            {
                using (frmGPS form = Open(io))
                    Assert.Equal(new[] { 1 }, Grades(() => Click(form, "btnSetting")));
            }
            finally { EventCenter.ExceptionEvent -= record; }
            Assert.Empty(errors);
        }
    }
}
