using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using IOModule;
using Utility;

namespace LANNOTRA
{
    /// <summary>A comment box; in remote mode the module's configuration and the comment go to its ini file.</summary>
    public class iniComment : UserControl
    {
        public string assemName = typeof(iniComment).Assembly.GetName().Name;
        public string assemVer = typeof(iniComment).Assembly.GetName().Version.ToString();

        CIO io;
        TextBox txtComment = new TextBox { Name = "txtIniComment", Location = new Point(70, 3), Width = 195 };

        public iniComment(CIO io)
        {
            this.io = io;
            Controls.Add(new Label { Name = "lbIniComment", Text = "Comment", Location = new Point(0, 6), Width = 65 });
            Controls.Add(txtComment);
            Size = new Size(267, 30);
        }

        /// <summary>Writes the configuration as io.module holds it, and the comment, to ID_AA.ini beside the program.</summary>
        public void ToRemote()
        {
            ModuleInfo m = io.module;
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, m.ID + "_" + io.AA + ".ini");
            File.WriteAllLines(file, new string[] {
                "[" + m.ID + "]",
                "Address=" + m.Address.ToString("X2"),
                "TypeCode=" + m.TypeCode.ToString("X2"),
                "Baud=" + m.Baud.ToString("X2"),
                "Parity=" + m.Parity,
                "DataFormat=" + m.DataFormat.ToString("X2"),
                "Delay=" + m.Delay.ToString("X2"),
                "Comment=" + txtComment.Text });
            EventCenter.ConfigEvent(1, "Write Configurations to I/O Module", "Saved to " + file);
        }
    }
}
