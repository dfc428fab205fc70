/*
 * Reads, sets and polls the module's host watchdog. The constructor loads the enable flag and
 * timeout, and the Set button writes them back. Each UpdateWDT call sends the host-OK pulse while
 * the watchdog is enabled, then shows the timed-out bit.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using IOModule;

namespace LANNOTRA
{
    /// <summary>The WDT tab: the module's host watchdog, its status and its reset.</summary>
    public class WDTCtrl : UserControl
    {
        public string assemName = typeof(WDTCtrl).Assembly.GetName().Name;
        public string assemVer = typeof(WDTCtrl).Assembly.GetName().Version.ToString();

        CIO io;
        bool offline;
        /// <summary>
        /// Mirrors the module's watchdog state as last read or successfully set, not the check box,
        /// so host OK is sent only for an enabled watchdog.
        /// </summary>
        bool enabled = false;
        CheckBox ckEnable = new CheckBox { Name = "ckWDTEnable", Text = "Enable Host Watchdog", Location = new Point(10, 10), Width = 200 };
        /// <summary>
        /// Timeout in 0.1 s steps: 0 to 255, up to 25.5 s.
        /// </summary>
        NumericUpDown nudTimeout = new NumericUpDown { Name = "nudWDTTimeout", Maximum = 255, Location = new Point(170, 40), Width = 80 };
        Label lbStatus = new Label { Name = "lbWDTStatus", Location = new Point(10, 110), Width = 240 };

        public WDTCtrl(CIO io, bool offline)
        {
            this.io = io;
            this.offline = offline;
            Button btnSet = new Button { Name = "btnWDTSet", Text = "Set Host Watchdog", Location = new Point(10, 70), Width = 180 };
            Button btnReset = new Button { Name = "btnWDTReset", Text = "Reset Module Status", Location = new Point(10, 140), Width = 180 };
            btnSet.Click += btnSet_Click;
            btnReset.Click += btnReset_Click;
            Controls.AddRange(new Control[] { ckEnable, nudTimeout, lbStatus, btnSet, btnReset,
                new Label { Name = "lbWDTTimeout", Text = "Timeout (0.1 s)", Location = new Point(10, 42), Width = 150 } });
            Size = new Size(300, 180);
            if (offline) return;
            CmdDebug cmd = new CmdDebug("ReadWDT");
            if (io.Send(ref cmd, "~" + io.AA + "2") == 0)
            {
                // Character 3 of the answer is the enable flag and characters 4 and 5 are the
                // timeout in hex: "96" gives 150, which is 15.0 s.
                enabled = ckEnable.Checked = cmd.Answer[3] == '1';
                nudTimeout.Value = Convert.ToByte(cmd.Answer.Substring(4, 2), 16);
            }
        }

        void btnSet_Click(object sender, EventArgs e)
        {
            if (offline) return;
            CmdDebug cmd = new CmdDebug("SetWDT");
            // Sends ~AA3, then 1 or 0, then the timeout as two hex digits.
            if (io.Send(ref cmd, "~" + io.AA + "3" + (ckEnable.Checked ? "1" : "0") + ((byte)nudTimeout.Value).ToString("X2")) == 0)
                enabled = ckEnable.Checked;
        }

        void btnReset_Click(object sender, EventArgs e)
        {
            if (offline) return;
            CmdDebug cmd = new CmdDebug("ResetStatus");
            // The result is not checked; the next UpdateWDT shows the status.
            io.Send(ref cmd, "~" + io.AA + "1");
        }

        /// <summary>Host OK (~**) while the watchdog is enabled, then the module status (~AA0, bit 0x04 timed out).</summary>
        public void UpdateWDT()
        {
            if (offline) return;
            CmdDebug cmd = new CmdDebug("HostOK");
            // Host OK waits for no answer, so this call only writes.
            if (enabled) io.Send(ref cmd, "~**", false);
            cmd = new CmdDebug("ReadStatus");
            // Bit 0x04 of the hex status byte after the prefix and address marks a timeout.
            if (io.Send(ref cmd, "~" + io.AA + "0") == 0)
                lbStatus.Text = (Convert.ToByte(cmd.Answer.Substring(3, 2), 16) & 0x04) != 0 ? "Host watchdog timed out" : "Host watchdog OK";
        }
    }
}
