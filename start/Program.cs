/*
 * Parses the command line, opens the module link or an offline module, identifies an online module
 * and runs its window. It returns 1 on bad arguments or when the module does not answer, and 0
 * after the window closes.
 */
using System;
using System.Net.Sockets;
using System.Windows.Forms;
using IOModule;

namespace LANNOTRA
{
    public static class Program
    {
        /// <summary>
        /// GPSModule HOST:PORT [AA] [--remote] [--slot N] [--debug] [--log]
        /// GPSModule --offline NAME [AA] [--remote] [--slot N] [--debug]
        /// Opens the window of the module at address AA (hex, default 01).
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            string link = null;
            string offlineName = null;
            byte address = 1;
            bool remote = false;
            bool debug = false;
            int slot = -1;
            // --offline and --slot take the next argument. Any other argument containing ':' is
            // HOST:PORT, and the rest is a hex address, so "1A" selects 26.
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--offline": offlineName = args[++i]; break;
                    case "--remote": remote = true; break;
                    case "--slot": slot = int.Parse(args[++i]); break;
                    case "--debug": debug = true; break;
                    case "--log": Utility.LogProtocol = true; break;
                    default:
                        if (args[i].Contains(":")) link = args[i];
                        else address = Convert.ToByte(args[i], 16);
                        break;
                }
            }
            bool offline = offlineName != null;
            if (!offline && link == null)
            {
                Console.Error.WriteLine("usage: GPSModule HOST:PORT [AA] [--remote] [--slot N] [--debug] [--log] | --offline NAME [AA]");
                return 1;
            }

            CIO io = null;
            try
            {
                // A failed TCP connection throws SocketException, which is caught below and leaves
                // io null.
                io = offline ? new CIO(offlineName, address)
                             : new CIO(link.Split(':')[0], int.Parse(link.Split(':')[1]), address);
            }
            catch (SocketException) { }
            // Offline modules skip Identify; online ones must answer, with the checksum off or on.
            if (io == null || (!offline && io.Identify() != 0))
            {
                Console.Error.WriteLine("The module at {0}, address {1:X2}, does not answer.", link, address);
                return 1;
            }
            // Set after the link exists and before the window is created.
            io.isRemote = remote;
            io.slotLocate = slot;
            io.ifDebug = debug ? 1 : 0;

            Application.EnableVisualStyles();
            // Blocks until the window closes.
            Application.Run(new frmGPS(io, offline));
            return 0;
        }
    }
}
