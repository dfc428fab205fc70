using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using IOModule;
using Utility;

namespace LANNOTRA
{
    /// <summary>The DO tab: one check box per DO channel, read from and written to the module.</summary>
    public class DOCtrl : UserControl
    {
        public string assemName = typeof(DOCtrl).Assembly.GetName().Name;
        public string assemVer = typeof(DOCtrl).Assembly.GetName().Version.ToString();

        CIO io;
        bool offline;
        CheckBox[] ckDO;

        public DOCtrl(CIO io, bool offline)
        {
            this.io = io;
            this.offline = offline;
            ckDO = new CheckBox[io.module.doCh];
            for (int i = 0; i < ckDO.Length; i++)
            {
                ckDO[i] = new CheckBox { Name = "ckDO" + i, Text = "DO" + i, Location = new Point(10, 10 + 30 * i) };
                ckDO[i].Click += ckDO_Click;
                Controls.Add(ckDO[i]);
            }
            Size = new Size(150, 20 + 30 * ckDO.Length);
        }

        /// <summary>@AAD with the ticked channels; "!" means the module ignored it after a host watchdog timeout.</summary>
        void ckDO_Click(object sender, EventArgs e)
        {
            if (offline) return;
            int bits = ckDO.Select((c, i) => c.Checked ? 1 << i : 0).Sum();
            CmdDebug cmd = new CmdDebug("SetDO");
            if (io.Send(ref cmd, "@" + io.AA + bits.ToString("X")) == 0 && cmd.Answer.StartsWith("!"))
                EventCenter.ConfigEvent(4, cmd.Name, "DO ignored: the host watchdog has timed out");
        }

        /// <summary>@AA: shows the DO bits, the high byte of the answer.</summary>
        public void UpdateDO()
        {
            if (offline) return;
            CmdDebug cmd = new CmdDebug("ReadDO");
            if (io.Send(ref cmd, "@" + io.AA) != 0) return;
            int bits = Convert.ToInt32(cmd.Answer.Substring(1, 2), 16);
            for (int i = 0; i < ckDO.Length; i++)
                ckDO[i].Checked = (bits >> i & 1) != 0;
        }
    }
}
