using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Utility;

namespace LANNOTRA
{
    public static class IOModule
    {
        public static readonly string assemName = typeof(IOModule).Assembly.GetName().Name;
        public static readonly string assemVer = typeof(IOModule).Assembly.GetName().Version.ToString();
    }
}

namespace IOModule
{
    /// <summary>What is known of the module, and the configuration that the Configuration tab shows.</summary>
    public class ModuleInfo
    {
        public string ID = string.Empty;
        public string Firmware = string.Empty;
        public short diCh = 0;
        public short doCh = 0;
        public short aiCh = 0;
        public bool ru87K = false;
        public bool autoConfig = false;

        public byte Address = 1;
        public byte TypeCode = 0;
        /// <summary>Baud code, 03 (1200) to 0A (115200).</summary>
        public byte Baud = 6;
        /// <summary>0 N,8,1; 1 N,8,2; 2 E,8,1; 3 O,8,1.</summary>
        public byte Parity = 0;
        public byte DataFormat = 0;
        /// <summary>Response delay in ms.</summary>
        public byte Delay = 0;

        public bool Checksum
        {
            get { return (DataFormat & 0x40) != 0; }
            set { DataFormat = (byte)(value ? DataFormat | 0x40 : DataFormat & ~0x40); }
        }
    }

    /// <summary>The record of one exchange with the module.</summary>
    public class CmdDebug
    {
        public string Name;
        public string Command = string.Empty;
        public string Answer = string.Empty;
        /// <summary>0 valid answer, 1 refused ("?"), -1 no answer, -2 wrong checksum.</summary>
        public short Result = 0;

        public CmdDebug(string name)
        {
            Name = name;
        }
    }

    /// <summary>The link to one module, over TCP to a serial-to-Ethernet converter.</summary>
    public class CIO
    {
        public ModuleInfo module = new ModuleInfo();
        public bool isRemote = false;
        public bool isOffline = false;
        public int slotLocate = -1;
        public int ifDebug = 0;

        /// <summary>The address and checksum setting that the link talks with.</summary>
        public byte Address;
        public bool Checksum = false;
        public int Timeout = 300;

        TcpClient client;
        NetworkStream stream;
        readonly Dictionary<string, string> serviceCmds = new Dictionary<string, string>();

        /// <summary>A module configured offline: no link.</summary>
        public CIO(string name, byte address)
        {
            isOffline = true;
            Address = module.Address = address;
            module.ID = name;
            ModTable.Fill(module);
        }

        public CIO(string host, int port, byte address)
        {
            Address = module.Address = address;
            client = new TcpClient(host, port);
            client.NoDelay = true;
            stream = client.GetStream();
        }

        public string AA
        {
            get { return Address.ToString("X2"); }
        }

        static string Sum(string text)
        {
            return (Encoding.ASCII.GetBytes(text).Sum(b => b) & 0xFF).ToString("X2");
        }

        /// <summary>
        /// Sends one command and, unless the command has none, waits for its answer (in cmd.Answer,
        /// checksum removed). Returns cmd.Result.
        /// </summary>
        public short Send(ref CmdDebug cmd, string command, bool answered = true)
        {
            cmd.Command = command;
            cmd.Answer = string.Empty;
            cmd.Result = -1;
            try
            {
                while (client.Available > 0) stream.ReadByte();   // a late answer to an earlier command
                byte[] frame = Encoding.ASCII.GetBytes(command + (Checksum ? Sum(command) : "") + "\r");
                stream.Write(frame, 0, frame.Length);
                cmd.Result = answered ? Receive(cmd) : (short)0;
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }

            if (LANNOTRA.Utility.LogProtocol) serviceCmds[command] = cmd.Answer;
            EventCenter.ConfigEvent(0, cmd.Name, command + " -> " + (cmd.Result == -1 ? "(no answer)" : cmd.Answer));
            return cmd.Result;
        }

        short Receive(CmdDebug cmd)
        {
            StringBuilder answer = new StringBuilder();
            DateTime end = DateTime.Now.AddMilliseconds(Timeout);
            while (true)
            {
                int wait = (int)(end - DateTime.Now).TotalMilliseconds;
                if (wait <= 0 || !client.Client.Poll(wait * 1000, SelectMode.SelectRead)) return -1;
                int b = stream.ReadByte();
                if (b < 0) return -1;
                if (b == '\r') break;
                answer.Append((char)b);
            }
            string text = answer.ToString();
            if (Checksum)
            {
                if (text.Length < 3 || Sum(text.Substring(0, text.Length - 2)) != text.Substring(text.Length - 2)) return -2;
                text = text.Substring(0, text.Length - 2);
            }
            cmd.Answer = text;
            return (short)(text.StartsWith("!") || text.StartsWith(">") ? 0 : 1);
        }

        /// <summary>$AA2: type code, baud, parity and data format into module.</summary>
        public short ReadConfig(ref CmdDebug cmd)
        {
            short ret = Send(ref cmd, "$" + AA + "2");
            if (ret != 0) return ret;
            string a = cmd.Answer;
            module.TypeCode = Convert.ToByte(a.Substring(3, 2), 16);
            byte cc = Convert.ToByte(a.Substring(5, 2), 16);
            module.Baud = (byte)(cc & 0x3F);
            module.Parity = (byte)(cc >> 6);
            module.DataFormat = Convert.ToByte(a.Substring(7, 2), 16);
            return 0;
        }

        /// <summary>
        /// Name, firmware and configuration of the module at Address; its channel counts from the
        /// module table. A module that does not answer is tried again with the checksum on.
        /// </summary>
        public short Identify()
        {
            CmdDebug cmd = new CmdDebug("Identify");
            if (Send(ref cmd, "$" + AA + "M") < 0)
            {
                Checksum = true;
                if (Send(ref cmd, "$" + AA + "M") < 0) Checksum = false;
            }
            if (cmd.Result != 0) return cmd.Result;
            module.ID = cmd.Answer.Substring(3);
            if (Send(ref cmd, "$" + AA + "F") != 0) return cmd.Result;
            module.Firmware = cmd.Answer.Substring(3);
            ModTable.Fill(module);
            return ReadConfig(ref cmd);
        }

        /// <summary>The commands sent while protocol logging was on, each with its last answer, as CSV.</summary>
        public void SaveServiceCmd(string path, string fileName, string id)
        {
            Directory.CreateDirectory(path);
            File.WriteAllLines(Path.Combine(path, fileName),
                serviceCmds.Select(c => string.Format("{0},\"{1}\",\"{2}\"", id, c.Key, c.Value)));
        }
    }
}
