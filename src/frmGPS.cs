/*
 * Runs a window for one GPS I/O module. ConfigID builds the per-module controls: configuration,
 * DO, watchdog and signal bars. The constructor may also add a comment panel, and it subscribes to
 * EventCenter. frmGPS_Load fills the About list, applies the UI language and opens the map, and
 * the first Activated event enters RunMonitor on the UI thread. Each pass of the loop refreshes
 * the watchdog, reads a fix, turns NMEA coordinates into signed decimal degrees for a map query,
 * and refreshes the DO control, pumping messages with Application.DoEvents. The loop runs while
 * runFlag is true, and frmGPS_Closing clears it and removes the EventCenter handlers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Protocol;
using IOModule;
using Utility;
namespace LANNOTRA
{
    public class frmGPS : System.Windows.Forms.Form
    {
        #region variables
        private WDTCtrl wdt;
        private ConfigCtrl ioConfig;
        private DOCtrl doCtl;
        private iniComment iniCtrl;  
        private CIO gIO;
        uint navigateTicks = 0;
        private System.Windows.Forms.TabControl tabGPS;
        private System.Windows.Forms.TabPage tbConfiguration;
        private System.Windows.Forms.TabPage tbGPS;
        private System.Windows.Forms.TabPage tbDO;
        private System.Windows.Forms.TabPage tbEvent;
        private System.Windows.Forms.TabPage tbAbout;
        private System.Windows.Forms.TabPage tbWDT;
        private System.Windows.Forms.CheckBox ckLogOption;
        private System.Windows.Forms.Button btnSaveEvent;
        private System.Windows.Forms.ListBox lstEvent;
        private System.Windows.Forms.Button btnClear;
        private System.Windows.Forms.ListBox lstAbout;
        private System.Windows.Forms.StatusBar statusBar;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.TextBox txtPosition;
        private System.Windows.Forms.Label lbPosition;
        private System.Windows.Forms.TextBox txtLongitude;
        private System.Windows.Forms.Label lbLongitude;
        private System.Windows.Forms.TextBox txtLatitude;
        private System.Windows.Forms.Label lbLatitude;
        private System.Windows.Forms.TextBox txtUTC;
        private System.Windows.Forms.Label lbUTC;
        private System.Windows.Forms.CheckBox ckReadGPS;
        private System.Windows.Forms.Button btnSetting;
        private System.Windows.Forms.Button btnUpdateDate;
        private System.Windows.Forms.TextBox txtDate;
        private System.Windows.Forms.Label lbDate;
        private System.Windows.Forms.TabPage tbGoogle;
        private System.Windows.Forms.TextBox txtURL;
        /// <summary>
        /// Twenty bars, created and placed in ConfigID; ReadGPS shows the first cnt of them and
        /// hides the rest.
        /// </summary>
        private Label[] lbSignal = new Label[20];
        private System.Windows.Forms.WebBrowser webMap;
        private TextBox txtGLongitude;
        private TextBox txtGLatitude;
        private Label label2;
        private Label label1;
        private WebBrowser webBrowser1;
        private TextBox textBox1;
        private WebBrowser webBrowser2;
        private TextBox textBox2;
        private WebBrowser webBrowser3;
        private TextBox textBox3;
        private WebBrowser webBrowser4;
        private TextBox textBox4;
        private WebBrowser webBrowser5;
        private TextBox textBox5;
        private TextBox txtSettiles;
        private Label label3;
        private Panel pSignal;


        static int ticks =0;
        static string title = string.Empty;
 

        private string assemName = string.Empty;
        private string assemVer = string.Empty;

        /// <summary>
        /// frmActivated is set on the first Activated event and never cleared, so RunMonitor starts
        /// once and OnConfigEvent ignores earlier events. activated is cleared by Exit and Closing
        /// and gates exception popups.
        /// </summary>
        bool frmActivated = false;
        bool activated = false;
        /// <summary>
        /// Loop condition for RunMonitor. Exit, Closing, a grade 2 config event and a failed
        /// configuration write clear it.
        /// </summary>
        bool runFlag = false;
        bool OfflineFlag = false;
        /// <summary>
        /// Raw NMEA latitude and longitude from the last Get_GPS_Data call. They are fields passed
        /// by ref, so a failed read leaves the previous strings in place.
        /// </summary>
        string fltd = string.Empty;
        string flng = string.Empty;

        bool supportParity = false;
        bool supportDelay = false;
        bool supportModbusEngineer = false;
        bool supportModuleTypeCode = false;

        byte useTT = 0;
        byte useFF = 0;

        bool reflash = false;
        string mapUrl = string.Empty;

        long gpsUpdateTime=0;
		System.ComponentModel.IContainer components = null;
        #endregion

        public frmGPS(CIO io, bool ifOffline)
        {
            #region get external dll version

            // Name and version of the running assembly, shown first on the About tab by LoadVer.
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
            System.Reflection.AssemblyName asmName = asm.GetName();

            assemName = asmName.Name;
            assemVer = asmName.Version.ToString();

            #endregion

            gIO = io;
            activated = false;

            InitializeComponent();

            //***註冊事件***
            EventCenter.doConfigEvent += new EventCenter.ConfigEventHandler(OnConfigEvent);
            // Every handler added here is removed in frmGPS_Closing. A new subscription needs a
            // matching removal there, or EventCenter keeps a reference to this form after it
            // closes.
            EventCenter.ExceptionEvent += new EventCenter.ExceptionHandler(OnExceptionMessage);
            EventCenter.ProtocolChangedEvent += new EventCenter.ProtocolChangedHandler(OnProtocolChanged);

            // Failures are reported through EventCenter.Raise instead of being thrown, so the form
            // is still constructed.
            try
            {
                OfflineFlag = ifOffline;

                // ConfigID adds controls to tab pages, so it must run after InitializeComponent
                // has created them.
                ConfigID();

                // Same query format that ReadGPS builds from a fix. frmGPS_Load navigates here
                // first, and each successful read replaces it.
                mapUrl = "http://maps.google.com/maps?f=q&hl=zh-TW&geocode=&time=&date=&ttype=&q=" + 24.862031.ToString() + "%2C" + 121.01610000000001.ToString();
                // iniCtrl exists only in this branch. Code that uses it must meet the same
                // conditions, as LoadVer and btnSetting_Click do.
                if ((gIO.isRemote || gIO.slotLocate >= 0) && !gIO.module.ru87K)
                {
                    // For a remote module the setting button moves off the Configuration tab onto
                    // the form beside Exit, and the comment panel sits to its right. For a local
                    // slot the panel goes under the button on the tab, and the button takes the
                    // panel's width.
                    if (gIO.isRemote)
                    {
                        tbConfiguration.Controls.Remove(btnSetting);
                        this.Controls.Add(btnSetting);
                        btnSetting.Location = new System.Drawing.Point(btnExit.Left + btnExit.Width + 10, btnExit.Top);
                        btnSetting.Text = "Write Configurations to I/O Module";


                        iniCtrl = new iniComment(gIO);
                        this.Controls.Add(iniCtrl);
                        iniCtrl.Location = new System.Drawing.Point(btnSetting.Left + btnSetting.Width + 10, btnSetting.Top);
                        iniCtrl.Height = btnSetting.Height + 10;
                    }
                    else
                    {
                        iniCtrl = new iniComment(gIO);
                        tbConfiguration.Controls.Add(iniCtrl);
                        iniCtrl.Location = new System.Drawing.Point(btnSetting.Left, btnSetting.Top + btnSetting.Height + 20);
                        iniCtrl.Height = btnSetting.Height + 10;
                        btnSetting.Width = iniCtrl.Width;
                    }
                }
            }
            catch (Exception er)
            {
                EventCenter.Raise(er.Message, "Init UI failed ");
            }
        }

        /// <summary>
        /// 當傳輸通道切換時，可作的事情...
        /// </summary>
        /// <param name="protocol"></param>
        void OnProtocolChanged(int protocol)
        {
            if (gIO.isRemote)
            {
              
            }
        }
        
        #region initialize IO

        private void ConfigID()
        {
            try
            {
                string ID = gIO.module.ID;
                int fw = Firmware;

                // Firmware 0x200 and above enables the delay and parity options and the GPS date
                // controls. ReadGPS also reads the date only on these versions.
                if (fw >= 0x200)
                {
                    supportDelay = true;
                    supportParity = true;

                    btnUpdateDate.Visible = true;
                    txtDate.Visible = true;
                    lbDate.Visible = true;
                }


                // supportModbusEngineer and supportModuleTypeCode keep their false initial values
                // in this form.
                ioConfig = new ConfigCtrl(gIO, OfflineFlag, supportParity, supportDelay, supportModbusEngineer, supportModuleTypeCode);
                tbConfiguration.Controls.Add(ioConfig);

               
                // Bar i is 2+i high with its top at 22-i, so every bar ends at y = 24 and the bars
                // grow to the right. For example, bar 0 spans y 22 to 24 at x 0, and bar 19 spans
                // y 3 to 24 at x 133.
                for (int i = 0; i < lbSignal.Length; i++)
                {
                    lbSignal[i] = new Label();
                    lbSignal[i].Size = new System.Drawing.Size(5, 2 + i);
                    lbSignal[i].Left = i * 7;
                    lbSignal[i].Top = 22 - i;
                    lbSignal[i].BackColor = System.Drawing.Color.Green;
                    pSignal.Controls.Add(lbSignal[i]);
                    lbSignal[i].Visible = false;
                }
                
                doCtl = new DOCtrl(gIO, OfflineFlag);
                tbDO.Controls.Add(doCtl);
                doCtl.Width = doCtl.Width + 250;
                wdt = new WDTCtrl(gIO, OfflineFlag);
                tbWDT.Controls.Add(wdt);
                // With ifDebug equal to 0, the Event Log tab is found by name and removed. Its
                // controls still exist, so OnConfigEvent can keep adding to lstEvent.
                if (gIO.ifDebug == 0)
                {

                    int cnt = 0;

                    foreach (TabPage tb in tabGPS.TabPages)
                    {
                        if (tb.Name == "tbEvent")
                            break;
                        cnt++;
                    }
                    tabGPS.TabPages.RemoveAt(cnt);
                }
                // An auto-configured module that is online cannot be written from this form.
                if (gIO.module.autoConfig && !gIO.isOffline)
                {
                    btnSetting.Enabled = false;
                }
            }
            catch (Exception er)
            {
                EventCenter.Raise(er.Message, "ConfigID failed ");
            }

        }
        #endregion

        #region EventHandle

        /// <summary>
        /// 接收來自ConfigCtrl的事件，顯示要求的事件內容...
        /// </summary>
        /// <param name="exceptionSource"></param>
        /// <param name="msg"></param>
        private void OnExceptionMessage(string exceptionSource, string msg)
        {
            // exceptionSource is the message body and msg is the caption.
            if (activated)
            {
                MessageBox.Show(exceptionSource, msg);
            }
        }

        private void OnConfigEvent(int grade, string title, string message)
        {
            // Events raised before the first activation are dropped, including any raised while
            // the constructor and Load run.
            if (!frmActivated)
            {
                return;
            }
            switch (grade)
            {
                // Grades 0 and 4 only update the status bar. Grade 0 is also logged when "Log All
                // Commands" is checked, and grade 4 never is.
                case 0:
                case 4:
                    if (ckLogOption.Checked)
                    {
                        if (grade == 0) lstEvent.Items.Add(title + "==>" + message);
                    }
                    statusBar.Text = title + "==>" + message;
                    break;
                case 1:
                    MessageBox.Show(message, title);

                    lstEvent.Items.Add(title + "==>" + message);
                    break;
                // Grade 2 stops the monitor loop and closes the form after showing the
                // communication configuration text.
                case 2:
                    if (ckLogOption.Checked) lstEvent.Items.Add(title + "==>" + message);
                    MessageBox.Show(Var.communicationConfigInfo, message);

                    runFlag = false;
                    this.Close();
                    break;
                case 3:
                    lstEvent.Items.Add(title + "==>" + message);
                    MessageBox.Show(Var.communicationConfigError, message);

                    break;
                case 5:
                    MessageBox.Show(Var.possibleInitConfigInfo, title);

                    lstEvent.Items.Add(title + "==>" + message);
                    break;
            }
            // Pumps messages so the list and status bar repaint even when the event arrives during
            // a monitor pass that is holding the UI thread.
            Application.DoEvents();

        }

        #endregion

        /// <summary>
        /// Reads version fields from the controls that ConfigID created, so it must run after the
        /// constructor. frmGPS_Load calls it.
        /// </summary>
        private void LoadVer()
        {
            lstAbout.Items.Add(assemName + ".dll Version :" + assemVer);
            lstAbout.Items.Add(IOModule.assemName + ".dll Version :" + IOModule.assemVer);
            lstAbout.Items.Add(Utility.assemName + ".dll Version :" + Utility.assemVer);
            lstAbout.Items.Add(Protocol.assemName + ".dll Version :" + Protocol.assemVer);

            lstAbout.Items.Add(ioConfig.assemName + ".dll Version :" + ioConfig.assemVer);
            lstAbout.Items.Add(wdt.assemName + ".dll Version :" + wdt.assemVer);
            lstAbout.Items.Add(doCtl.assemName + ".dll Version :" + doCtl.assemVer);
            if (gIO.isRemote && !gIO.module.ru87K) lstAbout.Items.Add(iniCtrl.assemName + ".dll Version :" + iniCtrl.assemVer);
        }
        private void btnExit_Click(object sender, System.EventArgs e)
        {
            // runFlag is cleared before Close so RunMonitor leaves its loop.
            runFlag = false;
            activated = false;
            this.Close();

        }

        /// <summary>
        /// Offline, no command is sent: the method returns 0 and cnt keeps its input value.
        /// </summary>
        short ReadCnt(ref uint cnt, short chIndex)
        {
            short ret = 0;
            CmdDebug p = new CmdDebug("ReadDICnt_" + chIndex.ToString());
            if (!OfflineFlag)
            {
                ret = DIOProtocol.ReadDICnt(gIO, ref p, chIndex, ref cnt);
            }
            return ret;
        }
        /// <summary>
        /// Offline, returns 0 without sending the clear command.
        /// </summary>
        short ClearDICnt(short chIndex)
        {
            short ret = 0;
            CmdDebug p = new CmdDebug("ClearDICnt_" + chIndex.ToString());
            if (!OfflineFlag)
            {
                ret = DIOProtocol.ClearDICnt(gIO, ref p, chIndex);
            }
            return ret;
        }
        #region basic property

        public int Firmware
        {
            // The converted value is compared against 0x200 in ConfigID and ReadGPS and shown as
            // four hex digits in the title.
            get { return Utility.ToFirmware(gIO.module.Firmware); }
        }
        public string ID
        {
            get { return gIO.module.ID; }
        }
        public short DOCh
        {
            get { return gIO.module.doCh; }
        }
        public short DICh
        {
            get { return gIO.module.diCh; }
        }
        public short AICh
        {
            get { return gIO.module.aiCh; }
        }
        #endregion
        /// <summary>
        /// Runs on the UI thread inside frmGPS_Activated and does not return until runFlag is
        /// false. DoEvents at the end of each pass keeps buttons and closing working. An exception
        /// from any step ends the loop through the catch in frmGPS_Activated.
        /// </summary>
        private void RunMonitor()
        {

            while (runFlag)
            {
                wdt.UpdateWDT();
                System.Threading.Thread.Sleep(2);
                ReadGPS();
                System.Threading.Thread.Sleep(3);
                doCtl.UpdateDO();
                Application.DoEvents();
            }
        }
   
        /// <summary>
        /// Reads one fix and copies it into the GPS tab, the map tab and the signal bars. The map
        /// reload is throttled. Nothing is read while offline.
        /// </summary>
        private void ReadGPS()
        {
            string url = string.Empty;
            string utc = string.Empty;
            string ns = string.Empty;
            
            string ew = string.Empty;
            string posInd = string.Empty;
            short cnt = 0;
            string getDate = string.Empty;
                        
            // Indexed by the fix indicator converted with Convert.ToInt16, so "1" shows the SPS
            // text. A value that is not a number from 0 to 6 throws, which stops the monitor loop.
            string[] evMsg = new string[] { "No fix invalid", "GPS SPS Mode ,fix valid",
            "Differential GPS,SPS Mode, fix valid", "Not defined", "Not defined", "Not defined", 
            "Estimated(DR) fix"};
           
            short ret = 0;
            if (!OfflineFlag)
            {
                CmdDebug cmd = new CmdDebug("ReadGPS");
                ret = Protocol.Get_GPS_Data(gIO, ref cmd,  ref utc,  ref ns,  ref fltd,   ref ew,
                                            ref flng,  ref posInd,  ref cnt);
                // The display fields change only on a successful read; otherwise they keep their
                // last values.
                if (ret == 0)
                {
                    this.txtUTC.Text = utc ;
                    this.txtLatitude.Text = "[" + ns + "]" + fltd;
                    this.txtLongitude.Text = "[" + ew + "]" + flng;

                    // Southern and western values get a minus sign. For example, ns "S" with fltd
                    // "3015.0000" becomes 30 + 15/60 = 30.25, shown as "-30.25".
                    if (ns == "N")
                    {
                        txtGLatitude.Text = convStr(fltd);    
                    }
                    else
                        txtGLatitude.Text = "-"+convStr(fltd);

                    if (ew == "E")
                        txtGLongitude.Text = convStr(flng);
                    else
                        txtGLongitude.Text = "-" + convStr(flng);

                    url = "http://maps.google.com/maps?f=q&hl=zh-TW&geocode=&time=&date=&ttype=&q=" +txtGLatitude.Text+"%2C"+txtGLongitude.Text;
                    
                    txtPosition.Text = evMsg[Convert.ToInt16(posInd)];
                    // With cnt = 5, bars 0 to 4 are visible; any cnt of 20 or more shows all of
                    // them.
                    for (int i = 0; i < lbSignal.Length; i++)
                    {
                        if(i < cnt)
                            lbSignal[i].Visible = true;
                        else
                            lbSignal[i].Visible = false;
                    }
                    txtSettiles.Text = cnt.ToString();
                    txtURL.Text= url;
                    mapUrl = url;
                    // The map page is reloaded at most once every 20000 units of Utility.Ticks.
                    // The text fields still update on every loop pass. navigateTicks is first set
                    // in frmGPS_Load, so the first reload waits a full interval after the initial
                    // navigation.
                    if (Utility.Ticks() - navigateTicks >= 20000)
                    {
                       

                        Navigate(txtURL.Text);
                        navigateTicks = Utility.Ticks();    
                    } 

                }
                // The date read runs whenever the module is online with firmware 0x200 or later,
                // even if the position read just failed.
                if (Firmware >= 0x200)
                {
                    cmd = new CmdDebug("ReadGPS_Date");
                    ret = Protocol.Get_GPS_Date(gIO, ref cmd, ref getDate);
                    if (ret == 0)
                    {
                        txtDate.Text = getDate;
                    }
                }
            }          
        }

        #region GoogleMap
        #region Convert string to string 
        /// <summary>
        /// Converts an NMEA "dddmm.mmmm" or "ddmm.mmmm" value to decimal degrees. Everything more
        /// than two characters before the dot is taken as whole degrees, and the rest as minutes.
        /// Example: "12130.5000" has its dot at position 5, so sDeg is "121" and the minutes are
        /// "30.5000". 30.5 / 60 = 0.508333, so the result is "121.508333". A value without a dot is
        /// read as if it ended in one, so an empty value (no fix) gives "0".
        /// </summary>
        string convStr(string gps)
        {
            float fDeg = 0f;          
            // index ends up one past the dot's position. Its start value puts the dot just after
            // the last character when there is none.
            int index = gps.Length + 1;

            int loop = 0 ;
            while (loop < gps.Length)
            {
                if (gps.Substring(loop,1)==".")
                {
                    index = loop+1;
                    break;
                }
                loop++;
            }

            // The last two digits before the dot are minutes. Math.Max covers shorter values: for
            // "5.5", index is 2, so sDeg is empty and the whole string is read as minutes.
            string sDeg = gps.Substring(0, Math.Max(index - 3, 0));

            string stripStr = gps.Substring(sDeg.Length);

            //Convert minute to degree

            fDeg = Utility.Str2Float(stripStr)/ 60f;


            return (Utility.Str2Float(sDeg) + fDeg).ToString();
        }
        #endregion




        #endregion
        #region  frmLoad/proc

        private void frmGPS_Load(object sender, System.EventArgs e)
        {
            try
            {
                // Stays false until frmGPS_Activated sets it, so exception popups are suppressed
                // during loading.
                activated = false;
                Utility.IEbrowserFix();
                LoadVer();

                ioConfig.SaveUILanguage(this.Controls);
                ioConfig.LoadUILanguage(this.Controls);
           
                // Fills useTT and useFF from the configuration control.
                ioConfig.GetConfig(ref useTT, ref useFF);

                System.Threading.Thread.Sleep(100);

                tabGPS.SelectedIndex = 0;

                // navigateTicks is set just before the first navigation so ReadGPS does not reload
                // the map right away.
                this.navigateTicks = Utility.Ticks();
                Navigate(this.mapUrl);
            }
            catch (Exception er)
            {
                EventCenter.Raise(er.Message, "Exception at FormLoad");
            }

            // Remote modules show the firmware and an offline tag. Offline local modules show only
            // the ID, and online ones show the firmware; 0x200, for example, appears as
            // "Firmware[0200]".
            if (gIO.isRemote) this.Text = ID + " Firmware[" + string.Format("{0:X4}", Firmware) + "] [Offline Configuration]";
            else
                if (gIO.isOffline && !gIO.isRemote) this.Text = ID + " [Offline Configuration]";
                else this.Text = ID + " Firmware[" + string.Format("{0:X4}", Firmware) + "]";

            title = this.Text;
            // Passes this window's ID and handle to EventCenter once the title is final.
            EventCenter.ActivatedEvent(this.ID, Handle);
        }

        private void frmGPS_Closing(object sender, CancelEventArgs e)
        {
            // Clearing runFlag here also ends the loop when the form is closed by other means than
            // Exit.
            runFlag = false;
            activated = false;
            if (Utility.LogProtocol)
            {
                gIO.SaveServiceCmd(Document.logPath, ID + "_" + Firmware.ToString("X4") + ".csv", ID);
                ModTable.UpdateModbusRegisterSupportModuleList();
            }
            // A new delegate with the same target and method equals the one added in the
            // constructor, so this removes that subscription.
            EventCenter.doConfigEvent -= new EventCenter.ConfigEventHandler(OnConfigEvent);
            EventCenter.ExceptionEvent -= new EventCenter.ExceptionHandler(OnExceptionMessage);
            EventCenter.ProtocolChangedEvent -= new EventCenter.ProtocolChangedHandler(OnProtocolChanged);
        }

        private void frmGPS_Activated(object sender, System.EventArgs e)
        {
            if (!frmActivated)
            {
                frmActivated = true;
                runFlag = true;
                activated = true;

                ticks = System.DateTime.Now.Second;
                try
                {
                    RunMonitor();
                }
                catch (Exception er)
                {
                    runFlag = false;
                    EventCenter.Raise(er.Message, "Exception at RunMonitor");
                }
            }
        }

        #endregion

        private void btnSetting_Click(object sender, System.EventArgs e)
        {

           
            try
            {
                byte userSet = 0x40;
                short ret = 0;
                // This condition is narrower than the constructor's iniCtrl branch: local-slot
                // modules write through ioConfig. A nonzero result from UpdateModuleConfig stops
                // the loop and closes the form.
                if (gIO.isRemote && !gIO.module.ru87K) iniCtrl.ToRemote();
                else
                {
                    ret = ioConfig.UpdateModuleConfig(userSet);
                    if (ret != 0)
                    {
                        runFlag = false;
                        this.Close();
                    }
                }
            }
            catch (Exception er)
            {
                EventCenter.Raise(er.Message, "Show type code error");
            }
        }

        #region LogMsg

        private void btnClear_Click(object sender, System.EventArgs e)
        {
            lstEvent.Items.Clear();
        }

        private void btnSaveEvent_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Writes each line through Document.TLog under the module ID, in list order. An
                // exception stops at the failing line and is reported.
                for (int i = 0; i < this.lstEvent.Items.Count; i++)
                {
                    Document.TLog(ID, lstEvent.Items[i].ToString());
                    
                }
            }
            catch (Exception er)
            {
                EventCenter.Raise(er.Message, "Exception at SaveEventMessage");
            }


        }
        #endregion

        private void btnUpdateDate_Click(object sender, EventArgs e)
        {
            CmdDebug cmd = new CmdDebug("Update GPS Date");
            // The shown date changes on a later ReadGPS pass, not here.
            Protocol.UpdateGPSDate(gIO, ref cmd);
        }


        #region Web Browser

        private void Navigate(String address)
        {
            if (String.IsNullOrEmpty(address)) return;
            if (address.Equals("about:blank")) return;
            if (!address.StartsWith("http://") &&
                !address.StartsWith("https://"))
            {
                address = "http://" + address;
            }
            try
            {
                // A malformed address is written to the console and the map keeps its current
                // page.
                webMap.Url = new Uri(address);
            }
            catch (System.UriFormatException er)
            {
                Console.WriteLine(er.Message);
                return;
            }
        }
  
        private void txtURL_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The map navigates to the typed address when Enter is pressed.
        /// </summary>
        private void txtURL_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter) Navigate(this.txtURL.Text);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            Navigate(this.txtURL.Text);
        }


        #endregion

        private void frmGPS_Deactivate(object sender, EventArgs e)
        {

        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // These five browsers are created in InitializeComponent but added to no control
                // collection, so the form's own disposal never reaches them and they are disposed
                // here.
                foreach (WebBrowser wb in new WebBrowser[] { webBrowser1, webBrowser2, webBrowser3, webBrowser4, webBrowser5 })
                    wb.Dispose();
            }
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
	
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.tabGPS = new System.Windows.Forms.TabControl();
            this.tbConfiguration = new System.Windows.Forms.TabPage();
            this.btnSetting = new System.Windows.Forms.Button();
            this.tbGPS = new System.Windows.Forms.TabPage();
            this.txtSettiles = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtGLongitude = new System.Windows.Forms.TextBox();
            this.txtGLatitude = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.txtDate = new System.Windows.Forms.TextBox();
            this.lbDate = new System.Windows.Forms.Label();
            this.btnUpdateDate = new System.Windows.Forms.Button();
            this.ckReadGPS = new System.Windows.Forms.CheckBox();
            this.txtPosition = new System.Windows.Forms.TextBox();
            this.lbPosition = new System.Windows.Forms.Label();
            this.txtLongitude = new System.Windows.Forms.TextBox();
            this.lbLongitude = new System.Windows.Forms.Label();
            this.txtLatitude = new System.Windows.Forms.TextBox();
            this.lbLatitude = new System.Windows.Forms.Label();
            this.txtUTC = new System.Windows.Forms.TextBox();
            this.lbUTC = new System.Windows.Forms.Label();
            this.tbGoogle = new System.Windows.Forms.TabPage();
            this.pSignal = new System.Windows.Forms.Panel();
            this.webMap = new System.Windows.Forms.WebBrowser();
            this.txtURL = new System.Windows.Forms.TextBox();
            this.tbDO = new System.Windows.Forms.TabPage();
            this.tbWDT = new System.Windows.Forms.TabPage();
            this.tbEvent = new System.Windows.Forms.TabPage();
            this.ckLogOption = new System.Windows.Forms.CheckBox();
            this.btnSaveEvent = new System.Windows.Forms.Button();
            this.lstEvent = new System.Windows.Forms.ListBox();
            this.btnClear = new System.Windows.Forms.Button();
            this.tbAbout = new System.Windows.Forms.TabPage();
            this.lstAbout = new System.Windows.Forms.ListBox();
            this.statusBar = new System.Windows.Forms.StatusBar();
            this.btnExit = new System.Windows.Forms.Button();
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.webBrowser2 = new System.Windows.Forms.WebBrowser();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.webBrowser3 = new System.Windows.Forms.WebBrowser();
            this.textBox3 = new System.Windows.Forms.TextBox();
            this.webBrowser4 = new System.Windows.Forms.WebBrowser();
            this.textBox4 = new System.Windows.Forms.TextBox();
            this.webBrowser5 = new System.Windows.Forms.WebBrowser();
            this.textBox5 = new System.Windows.Forms.TextBox();
            this.tabGPS.SuspendLayout();
            this.tbConfiguration.SuspendLayout();
            this.tbGPS.SuspendLayout();
            this.tbGoogle.SuspendLayout();
            this.tbEvent.SuspendLayout();
            this.tbAbout.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabGPS
            // 
            this.tabGPS.Controls.Add(this.tbConfiguration);
            this.tabGPS.Controls.Add(this.tbGPS);
            this.tabGPS.Controls.Add(this.tbGoogle);
            this.tabGPS.Controls.Add(this.tbDO);
            this.tabGPS.Controls.Add(this.tbWDT);
            this.tabGPS.Controls.Add(this.tbEvent);
            this.tabGPS.Controls.Add(this.tbAbout);
            this.tabGPS.Location = new System.Drawing.Point(3, 3);
            this.tabGPS.Name = "tabGPS";
            this.tabGPS.SelectedIndex = 0;
            this.tabGPS.Size = new System.Drawing.Size(883, 484);
            this.tabGPS.TabIndex = 0;
            // 
            // tbConfiguration
            // 
            this.tbConfiguration.Controls.Add(this.btnSetting);
            this.tbConfiguration.Location = new System.Drawing.Point(4, 25);
            this.tbConfiguration.Name = "tbConfiguration";
            this.tbConfiguration.Size = new System.Drawing.Size(875, 455);
            this.tbConfiguration.Text = "Configuration";
            // 
            // btnSetting
            // 
            this.btnSetting.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
            this.btnSetting.Location = new System.Drawing.Point(454, 197);
            this.btnSetting.Name = "btnSetting";
            this.btnSetting.Size = new System.Drawing.Size(267, 27);
            this.btnSetting.TabIndex = 119;
            this.btnSetting.Text = "Set Module Configurations";
            this.btnSetting.Click += new System.EventHandler(this.btnSetting_Click);
            // 
            // tbGPS
            // 
            this.tbGPS.Controls.Add(this.txtSettiles);
            this.tbGPS.Controls.Add(this.label3);
            this.tbGPS.Controls.Add(this.txtGLongitude);
            this.tbGPS.Controls.Add(this.txtGLatitude);
            this.tbGPS.Controls.Add(this.label2);
            this.tbGPS.Controls.Add(this.label1);
            this.tbGPS.Controls.Add(this.txtDate);
            this.tbGPS.Controls.Add(this.lbDate);
            this.tbGPS.Controls.Add(this.btnUpdateDate);
            this.tbGPS.Controls.Add(this.ckReadGPS);
            this.tbGPS.Controls.Add(this.txtPosition);
            this.tbGPS.Controls.Add(this.lbPosition);
            this.tbGPS.Controls.Add(this.txtLongitude);
            this.tbGPS.Controls.Add(this.lbLongitude);
            this.tbGPS.Controls.Add(this.txtLatitude);
            this.tbGPS.Controls.Add(this.lbLatitude);
            this.tbGPS.Controls.Add(this.txtUTC);
            this.tbGPS.Controls.Add(this.lbUTC);
            this.tbGPS.Location = new System.Drawing.Point(4, 25);
            this.tbGPS.Name = "tbGPS";
            this.tbGPS.Size = new System.Drawing.Size(875, 455);
            this.tbGPS.Text = "GPS";
            // 
            // txtSettiles
            // 
            this.txtSettiles.Location = new System.Drawing.Point(171, 14);
            this.txtSettiles.Name = "txtSettiles";
            this.txtSettiles.Size = new System.Drawing.Size(175, 23);
            this.txtSettiles.TabIndex = 47;
            this.txtSettiles.Text = "0";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(11, 15);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(154, 22);
            this.label3.Text = "Detected Settiles Count";
            // 
            // txtGLongitude
            // 
            this.txtGLongitude.Location = new System.Drawing.Point(230, 161);
            this.txtGLongitude.Name = "txtGLongitude";
            this.txtGLongitude.Size = new System.Drawing.Size(94, 23);
            this.txtGLongitude.TabIndex = 45;
            // 
            // txtGLatitude
            // 
            this.txtGLatitude.Location = new System.Drawing.Point(230, 130);
            this.txtGLatitude.Name = "txtGLatitude";
            this.txtGLatitude.Size = new System.Drawing.Size(94, 23);
            this.txtGLatitude.TabIndex = 44;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(230, 101);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(127, 22);
            this.label2.Text = "For Google Map";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(101, 101);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(94, 22);
            this.label1.Text = "NMEA Format";
            // 
            // txtDate
            // 
            this.txtDate.Location = new System.Drawing.Point(227, 239);
            this.txtDate.Name = "txtDate";
            this.txtDate.Size = new System.Drawing.Size(94, 23);
            this.txtDate.TabIndex = 32;
            this.txtDate.Text = "0";
            this.txtDate.Visible = false;
            // 
            // lbDate
            // 
            this.lbDate.Location = new System.Drawing.Point(12, 239);
            this.lbDate.Name = "lbDate";
            this.lbDate.Size = new System.Drawing.Size(76, 23);
            this.lbDate.Text = "GPS Date";
            this.lbDate.Visible = false;
            // 
            // btnUpdateDate
            // 
            this.btnUpdateDate.Location = new System.Drawing.Point(349, 240);
            this.btnUpdateDate.Name = "btnUpdateDate";
            this.btnUpdateDate.Size = new System.Drawing.Size(106, 22);
            this.btnUpdateDate.TabIndex = 30;
            this.btnUpdateDate.Text = "Update Date";
            this.btnUpdateDate.Visible = false;
            this.btnUpdateDate.Click += new System.EventHandler(this.btnUpdateDate_Click);
            // 
            // ckReadGPS
            // 
            this.ckReadGPS.Location = new System.Drawing.Point(11, 298);
            this.ckReadGPS.Name = "ckReadGPS";
            this.ckReadGPS.Size = new System.Drawing.Size(175, 25);
            this.ckReadGPS.TabIndex = 23;
            this.ckReadGPS.Text = "Receive GPS Data";
            this.ckReadGPS.Visible = false;
            // 
            // txtPosition
            // 
            this.txtPosition.Location = new System.Drawing.Point(171, 48);
            this.txtPosition.Name = "txtPosition";
            this.txtPosition.Size = new System.Drawing.Size(175, 23);
            this.txtPosition.TabIndex = 9;
            this.txtPosition.Text = "0";
            // 
            // lbPosition
            // 
            this.lbPosition.Location = new System.Drawing.Point(11, 49);
            this.lbPosition.Name = "lbPosition";
            this.lbPosition.Size = new System.Drawing.Size(139, 22);
            this.lbPosition.Text = "Position Fix Indicator";
            // 
            // txtLongitude
            // 
            this.txtLongitude.Location = new System.Drawing.Point(101, 162);
            this.txtLongitude.Name = "txtLongitude";
            this.txtLongitude.Size = new System.Drawing.Size(94, 23);
            this.txtLongitude.TabIndex = 6;
            // 
            // lbLongitude
            // 
            this.lbLongitude.Location = new System.Drawing.Point(15, 163);
            this.lbLongitude.Name = "lbLongitude";
            this.lbLongitude.Size = new System.Drawing.Size(73, 22);
            this.lbLongitude.Text = "Longitude";
            // 
            // txtLatitude
            // 
            this.txtLatitude.Location = new System.Drawing.Point(101, 131);
            this.txtLatitude.Name = "txtLatitude";
            this.txtLatitude.Size = new System.Drawing.Size(94, 23);
            this.txtLatitude.TabIndex = 3;
            // 
            // lbLatitude
            // 
            this.lbLatitude.Location = new System.Drawing.Point(15, 134);
            this.lbLatitude.Name = "lbLatitude";
            this.lbLatitude.Size = new System.Drawing.Size(55, 22);
            this.lbLatitude.Text = "Latitude";
            // 
            // txtUTC
            // 
            this.txtUTC.Location = new System.Drawing.Point(227, 206);
            this.txtUTC.Name = "txtUTC";
            this.txtUTC.Size = new System.Drawing.Size(94, 23);
            this.txtUTC.TabIndex = 1;
            // 
            // lbUTC
            // 
            this.lbUTC.Location = new System.Drawing.Point(12, 209);
            this.lbUTC.Name = "lbUTC";
            this.lbUTC.Size = new System.Drawing.Size(73, 22);
            this.lbUTC.Text = "UTC Time";
            // 
            // tbGoogle
            // 
            this.tbGoogle.Controls.Add(this.pSignal);
            this.tbGoogle.Controls.Add(this.webMap);
            this.tbGoogle.Controls.Add(this.txtURL);
            this.tbGoogle.Location = new System.Drawing.Point(4, 25);
            this.tbGoogle.Name = "tbGoogle";
            this.tbGoogle.Size = new System.Drawing.Size(875, 455);
            this.tbGoogle.Text = "Google Map";
            // 
            // pSignal
            // 
            this.pSignal.Location = new System.Drawing.Point(0, 1);
            this.pSignal.Name = "pSignal";
            this.pSignal.Size = new System.Drawing.Size(109, 28);
            // 
            // webMap
            // 
            this.webMap.Location = new System.Drawing.Point(3, 31);
            this.webMap.Name = "webMap";
            this.webMap.Size = new System.Drawing.Size(869, 421);
            this.webMap.Url = new System.Uri("http://www.google.com");
            // 
            // txtURL
            // 
            this.txtURL.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.txtURL.Location = new System.Drawing.Point(115, 3);
            this.txtURL.Name = "txtURL";
            this.txtURL.Size = new System.Drawing.Size(757, 26);
            this.txtURL.TabIndex = 1;
            this.txtURL.TextChanged += new System.EventHandler(this.txtURL_TextChanged);
            this.txtURL.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtURL_KeyDown);
            // 
            // tbDO
            // 
            this.tbDO.Location = new System.Drawing.Point(4, 25);
            this.tbDO.Name = "tbDO";
            this.tbDO.Size = new System.Drawing.Size(875, 455);
            this.tbDO.Text = "DO";
            // 
            // tbWDT
            // 
            this.tbWDT.Location = new System.Drawing.Point(4, 25);
            this.tbWDT.Name = "tbWDT";
            this.tbWDT.Size = new System.Drawing.Size(875, 455);
            this.tbWDT.Text = "WDT";
            // 
            // tbEvent
            // 
            this.tbEvent.Controls.Add(this.ckLogOption);
            this.tbEvent.Controls.Add(this.btnSaveEvent);
            this.tbEvent.Controls.Add(this.lstEvent);
            this.tbEvent.Controls.Add(this.btnClear);
            this.tbEvent.Location = new System.Drawing.Point(4, 25);
            this.tbEvent.Name = "tbEvent";
            this.tbEvent.Size = new System.Drawing.Size(875, 455);
            this.tbEvent.Text = "Event Log";
            // 
            // ckLogOption
            // 
            this.ckLogOption.Location = new System.Drawing.Point(395, 430);
            this.ckLogOption.Name = "ckLogOption";
            this.ckLogOption.Size = new System.Drawing.Size(147, 15);
            this.ckLogOption.TabIndex = 126;
            this.ckLogOption.Text = "Log All Commands";
            // 
            // btnSaveEvent
            // 
            this.btnSaveEvent.Location = new System.Drawing.Point(13, 429);
            this.btnSaveEvent.Name = "btnSaveEvent";
            this.btnSaveEvent.Size = new System.Drawing.Size(177, 23);
            this.btnSaveEvent.TabIndex = 125;
            this.btnSaveEvent.Text = "Save to path\\log_report\\";
            this.btnSaveEvent.Click += new System.EventHandler(this.btnSaveEvent_Click);
            // 
            // lstEvent
            // 
            this.lstEvent.Location = new System.Drawing.Point(3, 3);
            this.lstEvent.Name = "lstEvent";
            this.lstEvent.Size = new System.Drawing.Size(869, 418);
            this.lstEvent.TabIndex = 124;
            // 
            // btnClear
            // 
            this.btnClear.Location = new System.Drawing.Point(274, 430);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(102, 23);
            this.btnClear.TabIndex = 123;
            this.btnClear.Text = "Clear";
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // tbAbout
            // 
            this.tbAbout.Controls.Add(this.lstAbout);
            this.tbAbout.Location = new System.Drawing.Point(4, 25);
            this.tbAbout.Name = "tbAbout";
            this.tbAbout.Size = new System.Drawing.Size(875, 455);
            this.tbAbout.Text = "About";
            // 
            // lstAbout
            // 
            this.lstAbout.Location = new System.Drawing.Point(0, 0);
            this.lstAbout.Name = "lstAbout";
            this.lstAbout.Size = new System.Drawing.Size(872, 450);
            this.lstAbout.TabIndex = 1;
            // 
            // statusBar
            // 
            this.statusBar.Location = new System.Drawing.Point(0, 524);
            this.statusBar.Name = "statusBar";
            this.statusBar.Size = new System.Drawing.Size(889, 24);
            // 
            // btnExit
            // 
            this.btnExit.Location = new System.Drawing.Point(3, 493);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(84, 24);
            this.btnExit.TabIndex = 129;
            this.btnExit.Text = "Exit";
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // webBrowser1
            // 
            this.webBrowser1.Location = new System.Drawing.Point(3, 34);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.Size = new System.Drawing.Size(796, 349);
            this.webBrowser1.Url = new System.Uri("http://www.google.com");
            // 
            // textBox1
            // 
            this.textBox1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.textBox1.Location = new System.Drawing.Point(0, 2);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(595, 26);
            this.textBox1.TabIndex = 1;
            // 
            // webBrowser2
            // 
            this.webBrowser2.Location = new System.Drawing.Point(3, 34);
            this.webBrowser2.Name = "webBrowser2";
            this.webBrowser2.Size = new System.Drawing.Size(796, 349);
            this.webBrowser2.Url = new System.Uri("http://www.google.com");
            // 
            // textBox2
            // 
            this.textBox2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.textBox2.Location = new System.Drawing.Point(0, 2);
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new System.Drawing.Size(595, 26);
            this.textBox2.TabIndex = 1;
            // 
            // webBrowser3
            // 
            this.webBrowser3.Location = new System.Drawing.Point(3, 34);
            this.webBrowser3.Name = "webBrowser3";
            this.webBrowser3.Size = new System.Drawing.Size(796, 349);
            this.webBrowser3.Url = new System.Uri("http://www.google.com");
            // 
            // textBox3
            // 
            this.textBox3.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.textBox3.Location = new System.Drawing.Point(0, 2);
            this.textBox3.Name = "textBox3";
            this.textBox3.Size = new System.Drawing.Size(595, 26);
            this.textBox3.TabIndex = 1;
            // 
            // webBrowser4
            // 
            this.webBrowser4.Location = new System.Drawing.Point(3, 34);
            this.webBrowser4.Name = "webBrowser4";
            this.webBrowser4.Size = new System.Drawing.Size(796, 349);
            this.webBrowser4.Url = new System.Uri("http://www.google.com");
            // 
            // textBox4
            // 
            this.textBox4.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.textBox4.Location = new System.Drawing.Point(0, 2);
            this.textBox4.Name = "textBox4";
            this.textBox4.Size = new System.Drawing.Size(595, 26);
            this.textBox4.TabIndex = 1;
            // 
            // webBrowser5
            // 
            this.webBrowser5.Location = new System.Drawing.Point(3, 34);
            this.webBrowser5.Name = "webBrowser5";
            this.webBrowser5.Size = new System.Drawing.Size(796, 349);
            this.webBrowser5.Url = new System.Uri("http://www.google.com");
            // 
            // textBox5
            // 
            this.textBox5.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.textBox5.Location = new System.Drawing.Point(0, 2);
            this.textBox5.Name = "textBox5";
            this.textBox5.Size = new System.Drawing.Size(595, 26);
            this.textBox5.TabIndex = 1;
            // 
            // frmGPS
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(889, 548);
            this.Controls.Add(this.statusBar);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.tabGPS);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmGPS";
            this.Text = "GPS Module";
            this.Deactivate += new System.EventHandler(this.frmGPS_Deactivate);
            this.Load += new System.EventHandler(this.frmGPS_Load);
            this.Activated += new System.EventHandler(this.frmGPS_Activated);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmGPS_Closing);
            this.tabGPS.ResumeLayout(false);
            this.tbConfiguration.ResumeLayout(false);
            this.tbGPS.ResumeLayout(false);
            this.tbGoogle.ResumeLayout(false);
            this.tbEvent.ResumeLayout(false);
            this.tbAbout.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
	}
}
