using System;
using System.Globalization;
using System.IO;
using System.Linq;
using IOModule;
using Microsoft.Win32;

namespace LANNOTRA
{
    public static class Utility
    {
        public static readonly string assemName = typeof(Utility).Assembly.GetName().Name;
        public static readonly string assemVer = typeof(Utility).Assembly.GetName().Version.ToString();

        /// <summary>Service command log: CIO keeps each command and answer, written on closing.</summary>
        public static bool LogProtocol = false;

        public static uint Ticks()
        {
            return (uint)Environment.TickCount;
        }

        /// <summary>Invariant culture; empty text (a field the module leaves empty) gives 0.</summary>
        public static float Str2Float(string s)
        {
            return s.Length == 0 ? 0f : float.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Firmware text as the module reports it, its digits read as hex nibbles:
        /// "A2.10" gives 0x210. Empty text (offline) gives 0.
        /// </summary>
        public static int ToFirmware(string firmware)
        {
            string digits = new string(firmware.Where(char.IsDigit).ToArray());
            return digits.Length == 0 ? 0 : Convert.ToInt32(digits, 16);
        }

        /// <summary>
        /// Lets the embedded browser render the map page in its newest mode for this program.
        /// </summary>
        public static void IEbrowserFix()
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(
                    @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION"))
                {
                    key.SetValue(AppDomain.CurrentDomain.FriendlyName, 11001, RegistryValueKind.DWord);
                }
            }
            catch (Exception)
            {
                // no registry for this user: the browser keeps its default mode
            }
        }
    }
}

namespace Utility
{
    public static class EventCenter
    {
        public delegate void ConfigEventHandler(int grade, string title, string message);
        public delegate void ExceptionHandler(string exceptionSource, string msg);
        public delegate void ProtocolChangedHandler(int protocol);
        public delegate void ActivatedHandler(string id, IntPtr handle);

        /// <summary>
        /// grade 0: command and answer; 1: configuration written; 2: no answer to a configuration
        /// write; 3: configuration refused; 4: status line; 5: baud or checksum change refused.
        /// </summary>
        public static event ConfigEventHandler doConfigEvent;
        public static event ExceptionHandler ExceptionEvent;
        public static event ProtocolChangedHandler ProtocolChangedEvent;
        /// <summary>Tells the program that opened a module window that it is up.</summary>
        public static event ActivatedHandler FormActivatedEvent;

        public static void ConfigEvent(int grade, string title, string message)
        {
            if (doConfigEvent != null) doConfigEvent(grade, title, message);
        }

        public static void Raise(string exceptionSource, string msg)
        {
            if (ExceptionEvent != null) ExceptionEvent(exceptionSource, msg);
        }

        public static void ActivatedEvent(string id, IntPtr handle)
        {
            if (FormActivatedEvent != null) FormActivatedEvent(id, handle);
        }
    }

    public static class Var
    {
        public static string communicationConfigInfo =
            "The module does not answer. Check the link settings: host, port, address, baud rate and checksum.";
        public static string communicationConfigError = "The module refused the configuration.";
        public static string possibleInitConfigInfo =
            "A baud rate or checksum change needs the module in INIT mode: set it to INIT, power it up again and retry.";
    }

    public static class Document
    {
        public static string logPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log_report");

        /// <summary>The path of a file in logPath, the folder made when it is missing.</summary>
        public static string LogFile(string fileName)
        {
            Directory.CreateDirectory(logPath);
            return Path.Combine(logPath, fileName);
        }

        public static void TLog(string id, string text)
        {
            File.AppendAllText(LogFile(id + ".log"),
                DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss ") + text + Environment.NewLine);
        }
    }

    /// <summary>The modules that the program knows: channel counts and Modbus register support.</summary>
    public static class ModTable
    {
        class Entry
        {
            public string Name;
            public short DI, DO, AI;
            public bool ModbusRegister;

            public Entry(string name, short di, short dout, short ai, bool modbusRegister)
            {
                Name = name; DI = di; DO = dout; AI = ai; ModbusRegister = modbusRegister;
            }
        }

        static readonly Entry[] modules =
        {
            new Entry("GPS-IO", 0, 1, 0, false),
            new Entry("GPS-IO-MB", 0, 1, 0, true),
        };

        public static void Fill(ModuleInfo module)
        {
            Entry e = modules.FirstOrDefault(m => m.Name == module.ID);
            if (e == null) return;
            module.diCh = e.DI;
            module.doCh = e.DO;
            module.aiCh = e.AI;
        }

        public static void UpdateModbusRegisterSupportModuleList()
        {
            File.WriteAllLines(Document.LogFile("ModbusRegisterSupportModules.txt"),
                modules.Where(m => m.ModbusRegister).Select(m => m.Name));
        }
    }
}
