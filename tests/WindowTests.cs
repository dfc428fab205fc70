/*
 * Tests of what the GPS window shows after a ReadGPS step that Run invokes by reflection. They
 * check the degree conversion, the map URL, the fix text and the satellite bars. Other tests cover
 * Get_GPS_Data's failure codes against canned peer replies, the start's exit code, protocol
 * logging, culture-neutral parsing and saving the event log.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GpsDevice;
using IOModule;
using LANNOTRA;
using Utility;
using Xunit;
using static LANNOTRA.Tests.Harness;

namespace LANNOTRA.Tests
{
    public class GpsTests
    {
        /// <summary>
        /// 2451.7219 is 24 degrees plus 51.7219/60, so 24.86203. 12100.9660 gives 121 plus
        /// 0.9660/60, so 121.0161. S and W turn the values negative, for example 3351.0000,S to
        /// -33.85. Empty fields and fix 0 are expected to show -0 and "No fix invalid".
        /// </summary>
        [Theory]
        [InlineData("2451.7219,N,12100.9660,E", 1, 8, "24.86203", "121.0161", "GPS SPS Mode ,fix valid")]
        [InlineData("3351.0000,S,15112.6000,W", 1, 3, "-33.85", "-151.21", "GPS SPS Mode ,fix valid")]
        [InlineData(",,,", 0, 0, "-0", "-0", "No fix invalid")]
        public void ReadGPS_shows_the_position_the_map_url_and_a_bar_per_satellite(string position, int fix, int sats, string lat, string lng, string fixText)
        {
            Device device = new Device { Position = position.Split(','), Fix = fix, Satellites = sats };
            using (frmGPS form = Open(Link(device)))
            {
                Assert.Equal("GPS-IO Firmware[0210]", form.Text);
                Run(form, "ReadGPS");
                Assert.Equal("[" + device.Position[1] + "]" + device.Position[0], Find<TextBox>(form, "txtLatitude").Text);
                Assert.Equal(lat, Find<TextBox>(form, "txtGLatitude").Text);
                Assert.Equal(lng, Find<TextBox>(form, "txtGLongitude").Text);
                Assert.EndsWith("&q=" + lat + "%2C" + lng, Find<TextBox>(form, "txtURL").Text);
                Assert.Equal(fixText, Find<TextBox>(form, "txtPosition").Text);
                // In WinForms a control reads as not Visible while its tab page is hidden. The map
                // tab is selected so that each shown bar counts.
                Find<TabControl>(form, "tabGPS").SelectedTab = Find<TabPage>(form, "tbGoogle");
                Assert.Equal(sats, Find<Panel>(form, "pSignal").Controls.Cast<Control>().Count(bar => bar.Visible));
            }
        }

        [Fact]
        public void Two_windows_open_at_once_each_read_their_own_module()
        {
            using (frmGPS first = Open(Link(new Device())))
            using (frmGPS second = Open(Link(new Device { Position = new[] { "3351.0000", "S", "15112.6000", "W" } })))
            {
                Run(first, "ReadGPS");
                Assert.Equal("[N]2451.7219", Find<TextBox>(first, "txtLatitude").Text);
            }
        }

        [Fact]
        public void Update_Date_sets_the_module_date_from_the_GPS()
        {
            using (frmGPS form = Open(Link(new Device())))
            {
                Run(form, "ReadGPS");
                Assert.Equal("000000", Find<TextBox>(form, "txtDate").Text);
                Click(form, "btnUpdateDate");
                Run(form, "ReadGPS");
                Assert.Equal(DateTime.UtcNow.ToString("ddMMyy"), Find<TextBox>(form, "txtDate").Text);
            }
        }

        /// <summary>
        /// Cases: a peer that never answers gives -1, "?01" gives 1, and a reply whose last two
        /// characters are read as a checksum gives -2. In every case the ref values stay as they
        /// were.
        /// </summary>
        [Theory]
        [InlineData(null, false, -1)]
        [InlineData("?01", false, 1)]
        [InlineData("!01120000.000,2451.7219,N,12100.9660,E,1,800", true, -2)]
        public void A_failed_GPS_read_leaves_the_values_as_they_were(string reply, bool checksum, int result)
        {
            CIO io = new CIO("127.0.0.1", Peer(reply), 1) { Checksum = checksum };
            CmdDebug cmd = new CmdDebug("ReadGPS");
            string utc = "u", ns = "N", lat = "lat", ew = "E", lng = "lng", fix = "1";
            short sats = 5;
            Assert.Equal(result, Protocol.Get_GPS_Data(io, ref cmd, ref utc, ref ns, ref lat, ref ew, ref lng, ref fix, ref sats));
            Assert.Equal("lat", lat);
            Assert.Equal(5, sats);
        }

        [Fact]
        public void The_start_exits_with_1_when_the_module_does_not_answer()
        {
            Assert.Equal(1, Program.Main(new[] { "127.0.0.1:" + Peer(null), "01" }));
        }

        [Fact]
        public void Closing_with_protocol_logging_writes_the_service_commands()
        {
            // LogProtocol is static, so the finally block resets it. The window is closed rather
            // than disposed through using, and the close is expected to write both log files.
            Utility.LogProtocol = true;
            try
            {
                frmGPS form = Open(Link(new Device()));
                Run(form, "ReadGPS");
                form.Close();
                string[] lines = File.ReadAllLines(Path.Combine(Document.logPath, "GPS-IO_0210.csv"));
                Assert.Contains(lines, l => l.StartsWith("GPS-IO,\"#01\",\"!01") && l.EndsWith(",2451.7219,N,12100.9660,E,1,8\""));
                Assert.Equal(new[] { "GPS-IO-MB" }, File.ReadAllLines(Path.Combine(Document.logPath, "ModbusRegisterSupportModules.txt")));
            }
            finally { Utility.LogProtocol = false; }
        }
    }

    public class UtilityTests
    {
        [Fact]
        public void Firmware_and_coordinates_read_the_same_in_any_culture()
        {
            // An empty firmware string gives 0. The de-DE culture uses a comma as its decimal
            // separator, so parsing "30.5000" with the current culture would not give 30.5.
            Assert.Equal(0x210, Utility.ToFirmware("A2.10"));
            Assert.Equal(0, Utility.ToFirmware(""));
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try { Assert.Equal(30.5f, Utility.Str2Float("30.5000")); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
        }

        [Fact]
        public void Save_to_log_report_appends_the_event_log_to_the_module_file()
        {
            CIO io = Link(new Device());
            io.ifDebug = 1;
            using (frmGPS form = Open(io))
            {
                // A GUID makes the entry unique, so the last line of the shared GPS-IO.log can
                // only come from this run.
                string entry = "entry " + Guid.NewGuid();
                Find<ListBox>(form, "lstEvent").Items.Add(entry);
                Click(form, "btnSaveEvent");
                Assert.EndsWith(" " + entry, File.ReadAllLines(Path.Combine(Document.logPath, "GPS-IO.log")).Last());
            }
        }
    }
}
