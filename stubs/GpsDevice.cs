// Stand-in for the GPS I/O module itself (not the device's firmware): a small console program that
// listens on a loopback TCP port, as a serial-to-Ethernet converter would, and answers the module's
// ASCII commands from its own state. Position, fix and satellite count come from its command line,
// UTC from the clock.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GpsDevice
{
    public class Device
    {
        public string Name = "GPS-IO";
        public string Firmware = "A2.10";
        public byte Address = 1;
        public byte TypeCode = 0;
        public byte Baud = 6;
        public byte Parity = 0;
        public byte Format = 0;
        public byte Delay = 0;
        /// <summary>INIT mode: only then may the baud rate and the checksum change.</summary>
        public bool Init = false;
        public string[] Position = { "2451.7219", "N", "12100.9660", "E" };
        public int Fix = 1;
        public int Satellites = 8;

        byte dout = 0;
        byte status = 0;
        bool wdtOn = false;
        byte wdtTimeout = 0x0A;
        DateTime hostOk = DateTime.Now;
        string date = "000000";
        TcpListener listener;

        /// <summary>Listens on 127.0.0.1:port (0: any free port); returns the port.</summary>
        public int Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
        }

        void Serve(TcpClient client)
        {
            try
            {
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    StringBuilder frame = new StringBuilder();
                    int b;
                    while ((b = stream.ReadByte()) >= 0)
                    {
                        if (b != '\r')
                        {
                            frame.Append((char)b);
                            continue;
                        }
                        string answer;
                        lock (this) answer = Answer(frame.ToString());
                        frame.Clear();
                        if (answer == null) continue;
                        byte[] bytes = Encoding.ASCII.GetBytes(answer + "\r");
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
            }
            catch (System.IO.IOException) { }
        }

        static string Sum(string text)
        {
            return (text.Sum(c => c) & 0xFF).ToString("X2");
        }

        static byte Hex(string text)
        {
            return Convert.ToByte(text, 16);
        }

        /// <summary>The answer to one frame (CR removed), or null where the module keeps silent.</summary>
        public string Answer(string frame)
        {
            bool checksum = (Format & 0x40) != 0;
            if (checksum)
            {
                if (frame.Length < 3 || Sum(frame.Substring(0, frame.Length - 2)) != frame.Substring(frame.Length - 2)) return null;
                frame = frame.Substring(0, frame.Length - 2);
            }
            string reply;
            try
            {
                reply = Reply(frame);
            }
            catch (FormatException)
            {
                reply = "?" + Address.ToString("X2");
            }
            return reply == null ? null : reply + (checksum ? Sum(reply) : "");
        }

        string Reply(string cmd)
        {
            DateTime now = DateTime.Now;
            if (wdtOn && (now - hostOk).TotalMilliseconds > wdtTimeout * 100)
            {
                status |= 0x04;
                dout = 0;
            }
            if (cmd == "~**")
            {
                hostOk = now;
                return null;
            }
            string aa = Address.ToString("X2");
            if (cmd.Length < 3 || cmd.Substring(1, 2) != aa) return null;
            string rest = cmd.Substring(3);
            string ok = "!" + aa;
            switch (cmd[0] + rest)
            {
                case "$M": return ok + Name;
                case "$F": return ok + Firmware;
                case "$2": return ok + TypeCode.ToString("X2") + (Baud | Parity << 6).ToString("X2") + Format.ToString("X2");
                case "$D":
                    date = DateTime.UtcNow.ToString("ddMMyy");
                    return ok;
                case "#":
                    return ok + string.Join(",", DateTime.UtcNow.ToString("HHmmss.fff"), Position[0], Position[1],
                        Position[2], Position[3], Fix, Satellites);
                case "#4": return ok + date;
                case "@": return ">" + dout.ToString("X2") + "00";
                case "~0": return ok + status.ToString("X2");
                case "~1":
                    status = 0;
                    hostOk = now;
                    return ok;
                case "~2": return ok + (wdtOn ? "1" : "0") + wdtTimeout.ToString("X2");
                case "~RD": return ok + Delay.ToString("X2");
            }
            if (cmd[0] == '@' && rest.Length == 1)
            {
                if ((status & 0x04) != 0) return "!";
                dout = (byte)(Hex(rest) & 1);
                return ">";
            }
            if (cmd[0] == '~' && rest.Length == 4 && rest.StartsWith("RD"))
            {
                byte delay = Hex(rest.Substring(2));
                if (delay > 0x1E) return "?" + aa;
                Delay = delay;
                return ok;
            }
            if (cmd[0] == '~' && rest.Length == 4 && rest[0] == '3')
            {
                wdtOn = rest[1] == '1';
                wdtTimeout = Hex(rest.Substring(2));
                hostOk = now;
                return ok;
            }
            if (cmd[0] == '%' && rest.Length == 8)
            {
                byte nn = Hex(rest.Substring(0, 2)), tt = Hex(rest.Substring(2, 2));
                byte cc = Hex(rest.Substring(4, 2)), ff = Hex(rest.Substring(6, 2));
                int baud = cc & 0x3F;
                if (tt != TypeCode || baud < 3 || baud > 0x0A) return "?" + aa;
                if (!Init && (baud != Baud || ((ff ^ Format) & 0x40) != 0)) return "?" + aa;
                Address = nn;
                Baud = (byte)baud;
                Parity = (byte)(cc >> 6);
                Format = ff;
                return "!" + nn.ToString("X2");
            }
            return "?" + aa;
        }

        /// <summary>
        /// GpsDevice [--port N] [--address AA] [--pos ddmm.mmmm,N,dddmm.mmmm,E] [--fix P] [--sats S] [--init]
        /// </summary>
        static void Main(string[] args)
        {
            Device device = new Device();
            int port = 5000;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--init": device.Init = true; break;
                    case "--port": port = int.Parse(args[++i]); break;
                    case "--address": device.Address = Hex(args[++i]); break;
                    case "--pos": device.Position = args[++i].Split(','); break;
                    case "--fix": device.Fix = int.Parse(args[++i]); break;
                    case "--sats": device.Satellites = int.Parse(args[++i]); break;
                }
            }
            port = device.Start(port);
            Console.WriteLine("GPS module stand-in, address {0:X2}, on 127.0.0.1:{1}", device.Address, port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
