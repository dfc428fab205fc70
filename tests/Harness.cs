using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using GpsDevice;
using IOModule;
using LANNOTRA;
using Utility;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LANNOTRA.Tests
{
    /// <summary>The window as the start builds it, on a link to the device stand-in, and what a user does in it.</summary>
    static class Harness
    {
        /// <summary>A stand-in on a free loopback port, and a link to it identified as the start does.</summary>
        public static CIO Link(Device device)
        {
            CIO io = new CIO("127.0.0.1", device.Start(0), device.Address);
            Assert.Equal(0, io.Identify());
            return io;
        }

        /// <summary>A peer on a free loopback port that answers every frame with reply (null: never answers).</summary>
        public static int Peer(string reply)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    byte[] answer = Encoding.ASCII.GetBytes(reply + "\r");
                    int b;
                    while ((b = stream.ReadByte()) >= 0)
                        if (b == '\r' && reply != null) stream.Write(answer, 0, answer.Length);
                }
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        /// <summary>The window shown, so that it loads. With no window manager it is never activated,
        /// so its monitor loop does not start: a test runs the loop's steps itself.</summary>
        public static frmGPS Open(CIO io, bool offline = false)
        {
            frmGPS form = new frmGPS(io, offline);
            form.Show();
            return form;
        }

        public static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        /// <summary>A click on a button or check box, as the user's.</summary>
        public static void Click(Form form, string name)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Find<Control>(form, name), new object[] { EventArgs.Empty });
        }

        /// <summary>One of the window's own steps, such as ReadGPS.</summary>
        public static void Run(frmGPS form, string method)
        {
            typeof(frmGPS).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
        }

        /// <summary>The grades of the config events that action raises.</summary>
        public static List<int> Grades(Action action)
        {
            List<int> grades = new List<int>();
            EventCenter.ConfigEventHandler record = (grade, title, message) => { if (grade > 0) grades.Add(grade); };
            EventCenter.doConfigEvent += record;
            try { action(); }
            finally { EventCenter.doConfigEvent -= record; }
            return grades;
        }
    }
}
