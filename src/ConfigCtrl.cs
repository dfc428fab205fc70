/*
 * Shows a module's communication settings as labelled rows after reading the module's
 * configuration and recording the baud code and data format it holds. Each row's handler writes
 * its edit straight into io.module. UpdateModuleConfig merges and sends the edits and, on success,
 * moves the link to the new address and checksum. Control captions are saved to and loaded from a
 * per-form Name=Text language file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using IOModule;
using Utility;

namespace LANNOTRA
{
    /// <summary>
    /// The Configuration tab: the module's address, baud rate and checksum, with parity and response
    /// delay where the firmware has them. What it shows is kept in io.module as the user edits it.
    /// </summary>
    public class ConfigCtrl : UserControl
    {
        public string assemName = typeof(ConfigCtrl).Assembly.GetName().Name;
        public string assemVer = typeof(ConfigCtrl).Assembly.GetName().Version.ToString();

        /// <summary>
        /// Index is the baud code minus 3: code 6 selects index 3, "9600", and codes 03 to 0A cover
        /// the eight entries.
        /// </summary>
        static readonly string[] bauds = { "1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200" };
        static readonly string[] parities = { "N,8,1", "N,8,2", "E,8,1", "O,8,1" };

        CIO io;
        bool offline;
        bool supportDelay;
        // the baud code and data format that the module holds, to tell what a write changes
        byte moduleBaud;
        byte moduleFF;
        /// <summary>
        /// Top of the next row; each AddRow call places its row here and moves this down 32 pixels.
        /// </summary>
        int rowTop = 10;

        public ConfigCtrl(CIO io, bool offline, bool supportParity, bool supportDelay, bool supportModbusEngineer, bool supportModuleTypeCode)
        {
            this.io = io;
            this.offline = offline;
            this.supportDelay = supportDelay;
            ModuleInfo m = io.module;
            if (!offline)
            {
                CmdDebug cmd = new CmdDebug("ReadConfig");
                // ReadConfig has to fill io.module before the module's baud and data format are
                // recorded below. Its result is not checked, so a failed read leaves the earlier
                // values in place.
                io.ReadConfig(ref cmd);
                // The first three characters of the delay answer, the prefix and the address, are
                // skipped, and the rest is read as hex.
                if (supportDelay && io.Send(ref cmd, "~" + io.AA + "RD") == 0)
                    m.Delay = Convert.ToByte(cmd.Answer.Substring(3), 16);
            }
            // Baseline that UpdateModuleConfig merges into and compares with; it moves only when a
            // write succeeds.
            moduleBaud = m.Baud;
            moduleFF = m.DataFormat;
            Size = new Size(440, 200);

            TextBox txtAddress = new TextBox { Name = "txtCfgAddress", Text = m.Address.ToString("X2") };
            txtAddress.TextChanged += (s, e) =>
            {
                byte address;
                // Text that is not hex or exceeds FF, such as "1FF", fails to parse and leaves
                // m.Address unchanged.
                if (byte.TryParse(txtAddress.Text, NumberStyles.HexNumber, null, out address)) m.Address = address;
            };
            AddRow("lbCfgAddress", "Address (hex)", txtAddress);

            // Handlers are attached after AddList sets the initial index, so building the list
            // does not write back to io.module.
            ComboBox cbBaud = AddList("cbCfgBaud", "Baud Rate", bauds, m.Baud - 3);
            cbBaud.SelectedIndexChanged += (s, e) => m.Baud = (byte)(cbBaud.SelectedIndex + 3);

            if (supportParity)
            {
                ComboBox cbParity = AddList("cbCfgParity", "Parity", parities, m.Parity);
                cbParity.SelectedIndexChanged += (s, e) => m.Parity = (byte)cbParity.SelectedIndex;
            }

            // Checksum reads and sets bit 0x40 of m.DataFormat, so ticking this box edits the data
            // format that UpdateModuleConfig merges.
            CheckBox ckChecksum = new CheckBox { Name = "ckCfgChecksum", Text = "Enabled", Checked = m.Checksum };
            ckChecksum.CheckedChanged += (s, e) => m.Checksum = ckChecksum.Checked;
            AddRow("lbCfgChecksum", "Checksum", ckChecksum);

            if (supportDelay)
            {
                NumericUpDown nudDelay = new NumericUpDown { Name = "nudCfgDelay", Maximum = 30, Value = m.Delay };
                nudDelay.ValueChanged += (s, e) => m.Delay = (byte)nudDelay.Value;
                AddRow("lbCfgDelay", "Response Delay (ms)", nudDelay);
            }
        }

        /// <summary>
        /// Rows stack in call order. The label sits at x 10, 3 pixels lower to line up with the
        /// input's text, and the input sits at x 170, 120 wide.
        /// </summary>
        void AddRow(string name, string text, Control input)
        {
            Controls.Add(new Label { Name = name, Text = text, Location = new Point(10, rowTop + 3), Size = new Size(150, 20) });
            input.Location = new Point(170, rowTop);
            input.Width = 120;
            Controls.Add(input);
            rowTop += 32;
        }

        ComboBox AddList(string name, string text, string[] items, int index)
        {
            ComboBox list = new ComboBox { Name = name, DropDownStyle = ComboBoxStyle.DropDownList };
            list.Items.AddRange(items);
            list.SelectedIndex = index;
            // The label's name is the list's name with "cb" swapped for "lb", so "cbCfgBaud" is
            // labelled by "lbCfgBaud" in the language file.
            AddRow(name.Replace("cb", "lb"), text, list);
            return list;
        }

        public void GetConfig(ref byte typeCode, ref byte dataFormat)
        {
            typeCode = io.module.TypeCode;
            dataFormat = io.module.DataFormat;
        }

        /// <summary>
        /// Writes what is shown to the module (%AANNTTCCFF, then ~AARDVV where the delay is shown).
        /// Data format bits outside userSet keep the module's value. Returns 0 when written.
        /// </summary>
        public short UpdateModuleConfig(byte userSet)
        {
            ModuleInfo m = io.module;
            // Bits set in userSet come from the edited value and the rest from the module:
            // moduleFF 0x80, edited 0x40 and userSet 0x40 give 0xC0.
            byte ff = (byte)((moduleFF & ~userSet) | (m.DataFormat & userSet));
            m.DataFormat = ff;
            if (offline) return 0;

            CmdDebug cmd = new CmdDebug("SetConfig");
            // The third byte holds the baud code in its low six bits and the parity in its top
            // two, so baud 6 with parity 2 sends 86.
            short ret = io.Send(ref cmd, string.Format("%{0}{1:X2}{2:X2}{3:X2}{4:X2}",
                io.AA, m.Address, m.TypeCode, m.Baud | m.Parity << 6, ff));
            if (ret == 0)
            {
                // From here on the link talks with the new address and with the checksum bit of
                // the merged format, so the delay command below already uses them.
                io.Address = m.Address;
                io.Checksum = m.Checksum;
                moduleBaud = m.Baud;
                moduleFF = ff;
                // The delay is sent only after the configuration was accepted. Its result replaces
                // ret, but the baseline has already moved.
                if (supportDelay) ret = io.Send(ref cmd, "~" + io.AA + "RD" + m.Delay.ToString("X2"));
            }

            // A refused write is graded 5 when it tried to change the baud or checksum against the
            // baseline, and 3 otherwise; a missing answer is graded 2.
            if (ret == 0)
                EventCenter.ConfigEvent(1, "Set Module Configurations", "Configuration written to module " + io.AA);
            else if (ret < 0)
                EventCenter.ConfigEvent(2, cmd.Name, "No answer from module " + io.AA);
            else if (m.Baud != moduleBaud || ((m.DataFormat ^ moduleFF) & 0x40) != 0)
                EventCenter.ConfigEvent(5, cmd.Name, cmd.Command + " -> " + cmd.Answer);
            else
                EventCenter.ConfigEvent(3, cmd.Name, cmd.Command + " -> " + cmd.Answer);
            return ret;
        }

        #region UI language

        /// <summary>The form's language file beside the program, for example Language/frmGPS.lng.</summary>
        static string LanguageFile(Control.ControlCollection controls)
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language");
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, controls.Owner.Name + ".lng");
        }

        /// <summary>The named controls whose Text is a caption, child controls included.</summary>
        static IEnumerable<Control> Captions(Control.ControlCollection controls)
        {
            foreach (Control c in controls)
            {
                // Unnamed controls are skipped; children are searched whatever their parent's
                // type, each after its parent.
                if (c.Name != string.Empty && (c is Label || c is ButtonBase || c is TabPage)) yield return c;
                foreach (Control child in Captions(c.Controls)) yield return child;
            }
        }

        /// <summary>Adds "Name=Text" lines for the controls that the file lacks; keeps the lines it has.</summary>
        public void SaveUILanguage(Control.ControlCollection controls)
        {
            string file = LanguageFile(controls);
            List<string> lines = File.Exists(file) ? File.ReadAllLines(file).ToList() : new List<string>();
            // The key of an existing line is the text before its first '='; a line without one
            // counts whole.
            HashSet<string> names = new HashSet<string>(lines.Select(l => l.Split('=')[0]));
            foreach (Control c in Captions(controls))
                if (names.Add(c.Name)) lines.Add(c.Name + "=" + c.Text);
            File.WriteAllLines(file, lines);
        }

        public void LoadUILanguage(Control.ControlCollection controls)
        {
            Dictionary<string, string> texts = new Dictionary<string, string>();
            // The language file must exist, as SaveUILanguage leaves it; otherwise ReadAllLines
            // throws.
            foreach (string line in File.ReadAllLines(LanguageFile(controls)))
            {
                int eq = line.IndexOf('=');
                // Lines without '=' or with an empty name are skipped. Values may contain '=', and
                // a later line for the same name wins.
                if (eq > 0) texts[line.Substring(0, eq)] = line.Substring(eq + 1);
            }
            string text;
            foreach (Control c in Captions(controls))
                if (texts.TryGetValue(c.Name, out text)) c.Text = text;
        }

        #endregion
    }
}
