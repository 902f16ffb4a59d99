/*
 * A COM-visible WinForms configuration page that shows the product's license state and lets the
 * user pick the license server's port. The constructor fills the process-wide machine and device
 * byte identifiers once. LoadPage and ActivatePage put the stored server "address:port" entry into
 * the text boxes and then draw the cached license file, without contacting the server. Apply moves
 * the entry to the head of the server config list, then UpdateLicenseData requests a nonce, uses
 * the returned client credentials to fetch license checks, overwrites the cached file and redraws
 * the same labels and fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using LicenseClientCS;
using LicenseWebAPI;
using LicenseWebAPI.Controllers;
using LicenseWebAPI.Controllers.Models;
using LicenseWebAPI.Local;

namespace QUARIRIA.ZallaRio.ConfigPages
{

    /// <summary>
    /// The fixed GUID and ProgID let COM hosts create this page. ClassInterfaceType.None means COM
    /// clients reach it only through the interfaces it implements, not through a generated class
    /// interface.
    /// </summary>
    [Guid("4D4767F4-0F92-44EF-9D91-FDD0A4D556A8")]
    [ProgId("QUARIRIA.ZallaRio.ConfigPages.LicenseManagePage")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class LicenseManagePage : ManagedControl
    {
        /// <summary>
        /// Disposed in Dispose only when it has been assigned.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// Server section: a title, a separator line (label1), the address and port boxes, the
        /// Apply button and the last-update label.
        /// </summary>
        private TableLayoutPanel tableLayoutPanel1;
        private Label label_Server_Title;
        private Label label1;
        private Label label_Server_Address;
        private TextBox textBox_Server_Address;
        private Button BTN_Server_Apply;

        /// <summary>
        /// License section: a heading, a separator (label4), and read-only boxes for the key,
        /// activation date, expiry and status of one chosen license.
        /// </summary>
        private TableLayoutPanel tableLayoutPanel2;
        private Label label4;
        private Label label3;
        private Label label_ActiveDate;
        private Label label_ExpireDate;
        private Label label_LicenseStatus;
        private TextBox textBox_ActiveDate;
        private TextBox textBox_ExpiresDate;
        private TextBox textBox_LicenseStatus;

        private Button BTN_About;
        private GroupBox groupBox_LicenseManage;
        /// <summary>
        /// Status summary shared by UpdateLicenseData and RefreshLicenseList. Both set its text and
        /// switch its color between red and black.
        /// </summary>
        private Label label_License_Status_Message;
        private Label label_LicenseKey;
        private TextBox textBox_LicenseKey;
        private TableLayoutPanel tableLayoutPanel3;
        private TextBox textBox_Server_Port;
        private TableLayoutPanel tableLayoutPanel4;
        private Label label_LastUpdate_Message;

        public LicenseManagePage()
        : base(Resources.LicenseManageTab)
        {
            m_configPageId = "2";
            DebugLog("Constructor start");
            InitializeComponent();
            DebugLog("Constructor");

            //Host Infomation for the licensing

            if (LicenseEnvironment.ByteMachineCodes.Count == 0)
            {
                // ByteMachineCodes is static, so it is filled by the first page built in the
                // process, and later instances keep what is already there.
                DebugLog("ByteMachineCodes generate");
                // Tries three sources in turn: primary addresses, then addresses of interfaces
                // that are up, then any IPv4 address. It stops at the first one that returns a
                // non-empty result.
                Dictionary<string, Byte[]> iplist = NetworkUtil.GetPrimaryIp4AndPhysicalAddress();
                if (iplist == null || iplist.Count == 0)
                {
                    iplist = NetworkUtil.GetUpIp4AndPhysicalAddress();
                    if (iplist == null || iplist.Count == 0)
                    {
                        iplist = NetworkUtil.GetIp4AndPhysicalAddress();
                    }
                }
                if (iplist != null && iplist.Count > 0)
                {
                    string ip4 = iplist.First().Key;
                    // Only the first entry's physical-address bytes become the machine code. The
                    // IPv4 key is read but not stored.
                    Byte[] mac = iplist.First().Value;
                 
                    LicenseEnvironment.ByteMachineCodes.AddRange(mac);
                }
            }

            if (LicenseEnvironment.ByteDeviceIds.Count == 0)
            {
                DebugLog("ByteDeviceIds generate");
                // The OS serial has its dashes removed and is stored as ASCII bytes. The same
                // identifiers are passed to both license server calls.
                string serial = HardwareInfo.GetOSSerialNumber();
                serial = serial.Replace("-", "");
                Byte[] byteDeviceIds = System.Text.Encoding.ASCII.GetBytes(serial);
             
                LicenseEnvironment.ByteDeviceIds.AddRange(byteDeviceIds);
            }

            // Replaces the heading text set in InitializeComponent.
            groupBox_LicenseManage.Text = "This software is ";

            DebugLog("Constructor end");

            this.VisibleChanged += LicenseManagePage_VisibleChanged;

            BTN_About.Click += BTN_About_Click;
            BTN_Server_Apply.Click += BTN_Server_Apply_Click;
                      
            // InitializeComponent fills these boxes and the status label with sample text. They
            // are blanked here so nothing shows until a refresh runs.
            textBox_LicenseKey.Text = "";
            textBox_ActiveDate.Text = "";
            textBox_ExpiresDate.Text = "";
            textBox_LicenseStatus.Text = "";
            label_License_Status_Message.Text = "No license";

        }

        private void BTN_Server_Apply_Click(object sender, EventArgs e)
        {
            // The address box is read-only (see InitializeComponent), so the user normally edits
            // only the port. The address comes from RefreshConfig.
            string addr = textBox_Server_Address.Text;

            if (string.IsNullOrWhiteSpace(addr))
            {
                MessageBoxShow("please enter valid address");
                return;
            }

            string portstr = textBox_Server_Port.Text;
            if (string.IsNullOrWhiteSpace(portstr))
            {
                MessageBoxShow("please enter valid port");
                return;
            }

            // Builds the same "address:port" form that RefreshConfig later splits on ':'. It is
            // lowercased so the lookup below matches regardless of case.
            addr = addr + ":" + portstr;
            addr = addr.ToLower();

            LicensingManager.ManageServerConfigFile config = LicensingManager.ManageServerConfigFile.GetInstance();

            // SingleOrDefault expects at most one matching entry, so two equal stored entries
            // would make it throw. A match means the server is already configured, and only the
            // data is refreshed.
            string data = config.SingleOrDefault(x => x.ToLower() == addr);
            if (!string.IsNullOrWhiteSpace(data))
            {
                UpdateLicenseData();
                return;
            }

            // Together these steps replace the first entry and keep the rest. For example,
            // ["a:1","b:2"] becomes ["b:2"] after RemoveAt, then ["new:7111","b:2"] after Insert.
            // An empty list simply gets the new entry added.
            if (config.Count > 0)
            {
                config.RemoveAt(0);
            }
            if (config.Count == 0)
            {
                config.Add(addr);
            }
            else
            {
                config.Insert(0, addr);
            }

            // The config is saved before the network call, so a failed refresh still leaves the
            // new server stored.
            config.Save();

            UpdateLicenseData();
        }

       

        private void UpdateLicenseData()
        {
            int i_expiredCount = 0;
            int i_activatedCount = 0;
            int i_etcCount = 0;

            // Reads the boxes again and repeats the checks, because this method is also called
            // where Apply did not just validate.
            string addr = textBox_Server_Address.Text;

            if (string.IsNullOrWhiteSpace(addr))
            {
                MessageBoxShow("please enter valid address");
                return;
            }

            string portstr = textBox_Server_Port.Text;
            if (string.IsNullOrWhiteSpace(portstr))
            {
                MessageBoxShow("please enter valid port");
                return;
            }

            string address = addr + ":" + portstr;
            // Step one of the exchange: the call is made with empty client id and secret to get a
            // nonce. Its ClientId and ClientSecret are needed for the license check below, always
            // over plain HTTP.
            GetNonceResult gnr = LicenseWebAPIClient.Create(address, "", "", LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, Uri.UriSchemeHttp).getNonce();

            DebugLog(gnr.ToJson());
            if (gnr.Error != 0)
            {
                MessageBoxShow(gnr.ErrorMessage);
                return;
            }

            LicenseCheckInfoResult lic = LicenseWebAPIClient.Create(address,
                                                                    gnr.ClientId,
                                                                    gnr.ClientSecret,
                                                                    LicenseEnvironment.ByteMachineCodes,
                                                                    LicenseEnvironment.ByteDeviceIds,
                                                                    Uri.UriSchemeHttp).getLicenseCheck(SymmetryApp.ProductCode);


            DebugLog(lic.ToJson());
            // On success the cached file is cleared and rebuilt from the server's list and saved.
            // RefreshLicenseList then shows the same data later. On error the cached file is left
            // as it was.
            if (lic.Error == 0)
            {
                LicenseClientFile licfile = LicenseClientFile.GetInstance();
                licfile.Created = lic.Created;
                licfile.LastUpdate = DateTime.UtcNow;

                licfile.Clear();
               
                foreach (LicenseCheckInfo data in lic.Licenses)
                {
                    // Statuses are compared as enum names. Any status other than Expired or
                    // Activated is counted in i_etcCount.
                    if (data.LicenseStatus == LicenseClientStatus.Expired.ToString())
                    {
                        ++i_expiredCount;
                    }
                    else if (data.LicenseStatus == LicenseClientStatus.Activated.ToString())
                    {
                        ++i_activatedCount;
                    }
                    else
                    {
                        ++i_etcCount;
                    }
                    licfile.Add(data);
                }

                licfile.Save();

                if (lic.Licenses.Count == 0)
                {
                    // With no licenses, an expiry date is shown only when the creation date
                    // differs from today (UTC). It is Created plus DemoMaxDays, so a record
                    // created today shows no date.
                    if (lic.Created.Date != DateTime.UtcNow.Date)
                    {
                        DateTime expDate = lic.Created.AddDays(LicenseClientDefine.DemoMaxDays);
                        label_License_Status_Message.Text = "No activated license. This software is expired by " + expDate.ToShortDateString();
                        label_License_Status_Message.ForeColor = Color.Red;
                    }
                    else
                    {
                        label_License_Status_Message.Text = "No activated license.";
                        label_License_Status_Message.ForeColor = Color.Red;
                    }
                }
                else
                {
                    // Joins the non-zero counts with line breaks. For example, 1 expired and 2
                    // activated give "1 expired license(s)", a line break, then "2 activated
                    // license(s)". Zero counts add nothing.
                    string _status = "";
                    if (i_expiredCount > 0)
                    {
                        _status += string.IsNullOrWhiteSpace(_status) ? "" : Environment.NewLine;
                        _status += $"{i_expiredCount} expired license(s)";
                    }
                    if (i_activatedCount > 0)
                    {
                        _status += string.IsNullOrWhiteSpace(_status) ? "" : Environment.NewLine;
                        _status += $"{i_activatedCount} activated license(s)";
                    }
                    if (i_etcCount > 0)
                    {
                        _status += string.IsNullOrWhiteSpace(_status) ? "" : Environment.NewLine;
                        _status += $"{i_etcCount} license(s)";
                    }
                    label_License_Status_Message.Text = _status;
                    label_License_Status_Message.ForeColor = Color.Black;

                    // Shows the first activated license. Otherwise it shows the first
                    // non-activated one, which exists because the list is non-empty and none are
                    // activated.
                    if (i_activatedCount > 0)
                    {
                        LicenseCheckInfo data = lic.Licenses.FirstOrDefault(x => x.LicenseStatus == LicenseClientStatus.Activated.ToString());

                        textBox_LicenseKey.Text = data.LicenseKey;
                        textBox_ActiveDate.Text = data.ActivatedDate.HasValue ? data.ActivatedDate.Value.ToShortDateString() : "";
                        textBox_ExpiresDate.Text = data.ExpireDate;
                        textBox_LicenseStatus.Text = data.LicenseStatus;
                    }
                    else
                    {
                        LicenseCheckInfo data = lic.Licenses.FirstOrDefault(x => x.LicenseStatus != LicenseClientStatus.Activated.ToString());

                        textBox_LicenseKey.Text = data.LicenseKey;
                        textBox_ActiveDate.Text = data.ActivatedDate.HasValue ? data.ActivatedDate.Value.ToShortDateString() : "";
                        textBox_ExpiresDate.Text = data.ExpireDate;
                        textBox_LicenseStatus.Text = data.LicenseStatus;
                    }
                }
                // LastUpdate is stored in UTC and shown in local time.
                label_LastUpdate_Message.Text = $@"{licfile.LastUpdate.ToLocalTime().ToString()} Update";

                return;
            }
            // Reached only when the license check reports an error. A nonce error has already
            // returned above.
            MessageBoxShow(lic.ErrorMessage);
        }

        private void BTN_About_Click(object sender, EventArgs e)
        {
            // The dialog is modal and owned by this page.
            SoftwareAboutDlg dlg = new SoftwareAboutDlg();

            dlg.ShowDialog(this);
        }

        /// <summary>
        /// Logs visibility changes only; it does not refresh anything.
        /// </summary>
        private void LicenseManagePage_VisibleChanged(object sender, EventArgs e)
        {
            DebugLog($"LicenseManagePage_VisibleChanged({Visible})");
        }

        /// <summary>
        /// Runs only when the garbage collector finalizes the page, and only writes a trace line.
        /// </summary>
        ~LicenseManagePage()
        {
            DebugLog($"~LicenseManagePage");
        }

        private void RefreshConfig()
        {
            string strConfig = "";
            string strAddress = "";
            // 7111 is the port used when no entry is stored or the entry has no ':'.
            string strPort = "7111";

            strConfig = LicensingManager.ManageServerConfigFile.GetInstance().FirstOrDefault();
            if (string.IsNullOrWhiteSpace(strConfig))
            {
                strAddress = SymmetryFinder.Addres_FromInstalledFile();
            }
            else
            {
                // An entry like "host:7111" gives the address and port. An entry with no ':', like
                // "8080", is taken as the port alone, and the address comes from the installed
                // file.
                string[] config = strConfig.Split(':');
                if (config.Length > 1)
                {
                    strAddress = config[0];
                    strPort = config[1];
                }
                else
                {
                    strAddress = SymmetryFinder.Addres_FromInstalledFile();
                    strPort = config[0];
                }
            }

            if (string.IsNullOrWhiteSpace(strAddress))
            {
                // When no address can be found, the boxes keep their previous text and the user is
                // told why.
                MessageBoxShow(@"Symmetry is not installed");
                return;
            }

            textBox_Server_Address.Text = strAddress;
            textBox_Server_Port.Text = strPort;
        }

        /// <summary>
        /// Draws only from the cached license file and never contacts the server. The counting
        /// matches UpdateLicenseData, but the labels read "active" and "unknown".
        /// </summary>
        private void RefreshLicenseList()
        {
            int i_expiredCount = 0;
            int i_activatedCount = 0;
            int i_etcCount = 0;

            LicenseClientFile licfile = LicenseClientFile.GetInstance();
            foreach (LicenseCheckInfo data in licfile)
            {
                if (data.LicenseStatus == LicenseClientStatus.Expired.ToString())
                {
                    ++i_expiredCount;
                }
                else if (data.LicenseStatus == LicenseClientStatus.Activated.ToString())
                {
                    ++i_activatedCount;
                }
                else
                {
                    ++i_etcCount;
                }
            }

            if (licfile.Count == 0)
            {
                // Unlike UpdateLicenseData, the expiry line is shown here even when the file was
                // created today.
                DateTime expire = licfile.Created.AddDays(LicenseClientDefine.DemoMaxDays);
                string _status = Resources.LicensePage_No_License + " This software is expired by " + expire.ToShortDateString();
                label_License_Status_Message.Text = _status;
                label_License_Status_Message.ForeColor = Color.Red;

                int failcount = LicenseClientHandler.Instnace().FailCount;
                int interval = LicenseClientHandler.Instnace().IntervalSec;

                // Adds a warning when the handler has failed more than ten times and at least ten
                // minutes have passed since midnight of LastUpdate's date. Using .Date measures
                // from the start of that day, not from the update time itself.
                if (((DateTime.UtcNow - licfile.LastUpdate.Date).TotalMinutes >= 10) && (failcount > 10))
                {
                    _status += string.IsNullOrWhiteSpace(_status) ? "" : Environment.NewLine;
                    _status += string.Format($"License update required. The License expired.");
                    label_License_Status_Message.Text = _status;
                    label_License_Status_Message.ForeColor = Color.Red;
                }

            }
            else
            {
                string _status = "";
                if (i_expiredCount > 0)
                {
                    _status += string.IsNullOrWhiteSpace(_status) ? "" : Environment.NewLine;
                    _status += $"{i_expiredCount} expired license(s)";
                }
                if (i_activatedCount > 0)
                {
                    _status += string.IsNullOrWhiteSpace(_status) ? "" : Environment.NewLine;
                    _status += $"{i_activatedCount} active license(s)";
                }
                if (i_etcCount > 0)
                {
                    _status += string.IsNullOrWhiteSpace(_status) ? "" : Environment.NewLine;
                    _status += $"{i_etcCount} unknown license(s)";
                }
                label_License_Status_Message.Text = _status;
                label_License_Status_Message.ForeColor = Color.Black;


                int failcount = LicenseClientHandler.Instnace().FailCount;
                int interval = LicenseClientHandler.Instnace().IntervalSec;
                if (((DateTime.UtcNow - licfile.LastUpdate.Date).TotalMinutes >= 10) && (failcount > 10))
                {
                    _status += string.IsNullOrWhiteSpace(_status) ? "" : Environment.NewLine;
                    _status += string.Format($"License update required. The License expired.");
                    label_License_Status_Message.Text = _status;
                    label_License_Status_Message.ForeColor = Color.Red;
                }

                // Prefers the first activated license. Otherwise it shows the first cached entry,
                // which exists because Count is non-zero in this branch.
                if (i_activatedCount > 0)
                {
                    LicenseCheckInfo lic = licfile.FirstOrDefault(x => x.LicenseStatus == LicenseClientStatus.Activated.ToString());

                    textBox_LicenseKey.Text = lic.LicenseKey;
                    textBox_ActiveDate.Text = lic.ActivatedDate.HasValue ? lic.ActivatedDate.Value.ToShortDateString() : "";
                    textBox_ExpiresDate.Text = lic.ExpireDate;
                    textBox_LicenseStatus.Text = lic.LicenseStatus;
                }
                else
                {
                    LicenseCheckInfo lic = licfile.FirstOrDefault();

                    textBox_LicenseKey.Text = lic.LicenseKey;
                    textBox_ActiveDate.Text = lic.ActivatedDate.HasValue ? lic.ActivatedDate.Value.ToShortDateString() : "";
                    textBox_ExpiresDate.Text = lic.ExpireDate;
                    textBox_LicenseStatus.Text = lic.LicenseStatus;
                }
            }
            label_LastUpdate_Message.Text = $@"{licfile.LastUpdate.ToLocalTime().ToString()} Update";
        }

        protected override void DebugLog(string txt)
        {
            // The prefix tags this page's lines in the shared Trace output.
            string log = "[LicenseManagePage]" + txt;
            Trace.WriteLine(log);
        }

        protected override void ActivatePage()
        {
            DebugLog("ActivatePage");
            base.ActivatePage();
            // The config is read before the list is drawn. Neither step calls the server; only
            // Apply does.
            RefreshConfig();
            RefreshLicenseList();         
        }

        protected override void DeactivatePage()
        {
            DebugLog("DeactivatePage");

            base.DeactivatePage();
        }

        protected override void LoadPage()
        {
            DebugLog("LoadPage Start");
            // Same refresh sequence as ActivatePage, run when the host loads the page.
            base.LoadPage();
            RefreshConfig();
            RefreshLicenseList();
            DebugLog("LoadPage End");
        }

        protected override void SavePage(object configurableObject)
        {
            // Nothing from this page is saved here. The server entry is saved by Apply instead.
            DebugLog("SavePage");
            base.SavePage(configurableObject);
        }

       
        private void MessageBoxShow(string message)
        {
            // Passing this as owner keeps the box modal to the page's window.
            MessageBox.Show(this, message);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out the controls inside four table panels. It leaves the address box
        /// read-only and fills some fields with sample text that the constructor then clears. Event
        /// handlers are attached in the constructor, not here.
        /// </summary>
        private void InitializeComponent()
        {
            tableLayoutPanel1 = new TableLayoutPanel();
            label_Server_Title = new Label();
            label1 = new Label();
            label_Server_Address = new Label();
            BTN_Server_Apply = new Button();
            tableLayoutPanel3 = new TableLayoutPanel();
            textBox_Server_Address = new TextBox();
            textBox_Server_Port = new TextBox();
            tableLayoutPanel2 = new TableLayoutPanel();
            label4 = new Label();
            label3 = new Label();
            label_LicenseKey = new Label();
            label_ActiveDate = new Label();
            label_ExpireDate = new Label();
            label_LicenseStatus = new Label();
            textBox_LicenseKey = new TextBox();
            textBox_ActiveDate = new TextBox();
            textBox_ExpiresDate = new TextBox();
            textBox_LicenseStatus = new TextBox();
            BTN_About = new Button();
            groupBox_LicenseManage = new GroupBox();
            label_License_Status_Message = new Label();
            tableLayoutPanel4 = new TableLayoutPanel();
            label_LastUpdate_Message = new Label();
            tableLayoutPanel1.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            groupBox_LicenseManage.SuspendLayout();
            tableLayoutPanel4.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 75F));
            tableLayoutPanel1.Controls.Add(label_Server_Title, 0, 0);
            tableLayoutPanel1.Controls.Add(label1, 0, 1);
            tableLayoutPanel1.Controls.Add(label_Server_Address, 0, 2);
            tableLayoutPanel1.Controls.Add(tableLayoutPanel3, 1, 2);
            tableLayoutPanel1.Controls.Add(tableLayoutPanel4, 1, 3);
            tableLayoutPanel1.Location = new Point(3, 3);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 4;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 3F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            tableLayoutPanel1.Size = new Size(557, 102);
            tableLayoutPanel1.TabIndex = 9;
            // 
            // label_Server_Title
            // 
            label_Server_Title.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label_Server_Title.AutoSize = true;
            tableLayoutPanel1.SetColumnSpan(label_Server_Title, 2);
            label_Server_Title.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label_Server_Title.Location = new Point(3, 0);
            label_Server_Title.Name = "label_Server_Title";
            label_Server_Title.Size = new Size(551, 33);
            label_Server_Title.TabIndex = 0;
            label_Server_Title.Text = "Manage Server";
            label_Server_Title.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            label1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label1.BackColor = Color.Black;
            tableLayoutPanel1.SetColumnSpan(label1, 2);
            label1.Location = new Point(3, 33);
            label1.Name = "label1";
            label1.Size = new Size(551, 3);
            label1.TabIndex = 1;
            label1.Text = "label1";
            // 
            // label_Server_Address
            // 
            label_Server_Address.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label_Server_Address.AutoSize = true;
            label_Server_Address.Location = new Point(3, 36);
            label_Server_Address.Name = "label_Server_Address";
            label_Server_Address.Size = new Size(133, 33);
            label_Server_Address.TabIndex = 2;
            label_Server_Address.Text = "Address";
            label_Server_Address.TextAlign = ContentAlignment.MiddleRight;
            // 
            // BTN_Server_Apply
            // 
            BTN_Server_Apply.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            BTN_Server_Apply.Location = new Point(298, 3);
            BTN_Server_Apply.Name = "BTN_Server_Apply";
            BTN_Server_Apply.Size = new Size(111, 21);
            BTN_Server_Apply.TabIndex = 4;
            BTN_Server_Apply.Text = "&Apply";
            BTN_Server_Apply.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel3
            // 
            tableLayoutPanel3.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tableLayoutPanel3.ColumnCount = 2;
            tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 75F));
            tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            tableLayoutPanel3.Controls.Add(textBox_Server_Address, 0, 0);
            tableLayoutPanel3.Controls.Add(textBox_Server_Port, 1, 0);
            tableLayoutPanel3.Location = new Point(142, 39);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            tableLayoutPanel3.RowCount = 1;
            tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayoutPanel3.Size = new Size(412, 27);
            tableLayoutPanel3.TabIndex = 5;
            // 
            // textBox_Server_Address
            // 
            textBox_Server_Address.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            textBox_Server_Address.Location = new Point(3, 3);
            textBox_Server_Address.Name = "textBox_Server_Address";
            textBox_Server_Address.ReadOnly = true;
            textBox_Server_Address.Size = new Size(303, 20);
            textBox_Server_Address.TabIndex = 3;
            // 
            // textBox_Server_Port
            // 
            textBox_Server_Port.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            textBox_Server_Port.Location = new Point(312, 3);
            textBox_Server_Port.Name = "textBox_Server_Port";
            textBox_Server_Port.Size = new Size(97, 20);
            textBox_Server_Port.TabIndex = 4;
            // 
            // tableLayoutPanel2
            // 
            tableLayoutPanel2.ColumnCount = 2;
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 75F));
            tableLayoutPanel2.Controls.Add(label4, 0, 1);
            tableLayoutPanel2.Controls.Add(label3, 0, 0);
            tableLayoutPanel2.Controls.Add(label_LicenseKey, 0, 2);
            tableLayoutPanel2.Controls.Add(label_ActiveDate, 0, 3);
            tableLayoutPanel2.Controls.Add(label_ExpireDate, 0, 4);
            tableLayoutPanel2.Controls.Add(label_LicenseStatus, 0, 5);
            tableLayoutPanel2.Controls.Add(textBox_LicenseKey, 1, 2);
            tableLayoutPanel2.Controls.Add(textBox_ActiveDate, 1, 3);
            tableLayoutPanel2.Controls.Add(textBox_ExpiresDate, 1, 4);
            tableLayoutPanel2.Controls.Add(textBox_LicenseStatus, 1, 5);
            tableLayoutPanel2.Location = new Point(3, 111);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel2.RowCount = 6;
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 5F));
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 25F));
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 25F));
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 25F));
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 25F));
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayoutPanel2.Size = new Size(557, 155);
            tableLayoutPanel2.TabIndex = 11;
            // 
            // label4
            // 
            label4.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label4.BackColor = SystemColors.ControlText;
            tableLayoutPanel2.SetColumnSpan(label4, 2);
            label4.Location = new Point(3, 25);
            label4.Margin = new Padding(3, 1, 3, 1);
            label4.Name = "label4";
            label4.Size = new Size(551, 3);
            label4.TabIndex = 3;
            label4.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label3
            // 
            label3.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label3.AutoSize = true;
            tableLayoutPanel2.SetColumnSpan(label3, 2);
            label3.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label3.Location = new Point(3, 0);
            label3.Name = "label3";
            label3.Size = new Size(551, 24);
            label3.TabIndex = 0;
            label3.Text = "License Information";
            label3.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label_LicenseKey
            // 
            label_LicenseKey.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label_LicenseKey.AutoSize = true;
            label_LicenseKey.Location = new Point(3, 29);
            label_LicenseKey.Name = "label_LicenseKey";
            label_LicenseKey.Size = new Size(133, 31);
            label_LicenseKey.TabIndex = 4;
            label_LicenseKey.Text = "License Key";
            label_LicenseKey.TextAlign = ContentAlignment.MiddleRight;
            // 
            // label_ActiveDate
            // 
            label_ActiveDate.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label_ActiveDate.AutoSize = true;
            label_ActiveDate.Location = new Point(3, 60);
            label_ActiveDate.Name = "label_ActiveDate";
            label_ActiveDate.Size = new Size(133, 31);
            label_ActiveDate.TabIndex = 7;
            label_ActiveDate.Text = "Activation Date";
            label_ActiveDate.TextAlign = ContentAlignment.MiddleRight;
            // 
            // label_ExpireDate
            // 
            label_ExpireDate.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label_ExpireDate.AutoSize = true;
            label_ExpireDate.Location = new Point(3, 91);
            label_ExpireDate.Name = "label_ExpireDate";
            label_ExpireDate.Size = new Size(133, 31);
            label_ExpireDate.TabIndex = 8;
            label_ExpireDate.Text = "Expires Date";
            label_ExpireDate.TextAlign = ContentAlignment.MiddleRight;
            // 
            // label_LicenseStatus
            // 
            label_LicenseStatus.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label_LicenseStatus.AutoSize = true;
            label_LicenseStatus.Location = new Point(3, 122);
            label_LicenseStatus.Name = "label_LicenseStatus";
            label_LicenseStatus.Size = new Size(133, 33);
            label_LicenseStatus.TabIndex = 9;
            label_LicenseStatus.Text = "Status";
            label_LicenseStatus.TextAlign = ContentAlignment.MiddleRight;
            // 
            // textBox_LicenseKey
            // 
            textBox_LicenseKey.BorderStyle = BorderStyle.None;
            textBox_LicenseKey.Location = new Point(142, 39);
            textBox_LicenseKey.Margin = new Padding(3, 10, 3, 3);
            textBox_LicenseKey.Name = "textBox_LicenseKey";
            textBox_LicenseKey.ReadOnly = true;
            textBox_LicenseKey.Size = new Size(394, 13);
            textBox_LicenseKey.TabIndex = 10;
            textBox_LicenseKey.Text = "1";
            // 
            // textBox_ActiveDate
            // 
            textBox_ActiveDate.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            textBox_ActiveDate.BorderStyle = BorderStyle.None;
            textBox_ActiveDate.Location = new Point(142, 70);
            textBox_ActiveDate.Margin = new Padding(3, 10, 3, 3);
            textBox_ActiveDate.Name = "textBox_ActiveDate";
            textBox_ActiveDate.ReadOnly = true;
            textBox_ActiveDate.Size = new Size(412, 13);
            textBox_ActiveDate.TabIndex = 13;
            textBox_ActiveDate.TabStop = false;
            textBox_ActiveDate.Text = "4";
            // 
            // textBox_ExpiresDate
            // 
            textBox_ExpiresDate.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            textBox_ExpiresDate.BorderStyle = BorderStyle.None;
            textBox_ExpiresDate.Location = new Point(142, 101);
            textBox_ExpiresDate.Margin = new Padding(3, 10, 3, 3);
            textBox_ExpiresDate.Name = "textBox_ExpiresDate";
            textBox_ExpiresDate.ReadOnly = true;
            textBox_ExpiresDate.Size = new Size(412, 13);
            textBox_ExpiresDate.TabIndex = 14;
            textBox_ExpiresDate.Text = "5";
            // 
            // textBox_LicenseStatus
            // 
            textBox_LicenseStatus.BorderStyle = BorderStyle.None;
            textBox_LicenseStatus.Location = new Point(142, 132);
            textBox_LicenseStatus.Margin = new Padding(3, 10, 3, 3);
            textBox_LicenseStatus.Name = "textBox_LicenseStatus";
            textBox_LicenseStatus.ReadOnly = true;
            textBox_LicenseStatus.Size = new Size(395, 13);
            textBox_LicenseStatus.TabIndex = 15;
            textBox_LicenseStatus.Text = "6";
            // 
            // BTN_About
            // 
            BTN_About.Location = new Point(458, 341);
            BTN_About.Name = "BTN_About";
            BTN_About.Size = new Size(102, 24);
            BTN_About.TabIndex = 12;
            BTN_About.Text = "About";
            BTN_About.UseVisualStyleBackColor = true;
            // 
            // groupBox_LicenseManage
            // 
            groupBox_LicenseManage.Controls.Add(label_License_Status_Message);
            groupBox_LicenseManage.Location = new Point(6, 272);
            groupBox_LicenseManage.Name = "groupBox_LicenseManage";
            groupBox_LicenseManage.Size = new Size(551, 63);
            groupBox_LicenseManage.TabIndex = 13;
            groupBox_LicenseManage.TabStop = false;
            groupBox_LicenseManage.Text = "This software is licensed to";
            // 
            // label_License_Status_Message
            // 
            label_License_Status_Message.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label_License_Status_Message.Location = new Point(6, 16);
            label_License_Status_Message.Margin = new Padding(6);
            label_License_Status_Message.Name = "label_License_Status_Message";
            label_License_Status_Message.Size = new Size(536, 38);
            label_License_Status_Message.TabIndex = 1;
            label_License_Status_Message.Text = "No activated license. This software is expired by 3/30/2023.";
            // 
            // tableLayoutPanel4
            // 
            tableLayoutPanel4.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tableLayoutPanel4.ColumnCount = 2;
            tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 71.60194F));
            tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 28.39806F));
            tableLayoutPanel4.Controls.Add(BTN_Server_Apply, 1, 0);
            tableLayoutPanel4.Controls.Add(label_LastUpdate_Message, 0, 0);
            tableLayoutPanel4.Location = new Point(142, 72);
            tableLayoutPanel4.Name = "tableLayoutPanel4";
            tableLayoutPanel4.RowCount = 1;
            tableLayoutPanel4.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanel4.Size = new Size(412, 27);
            tableLayoutPanel4.TabIndex = 6;
            // 
            // label_LastUpdate_Message
            // 
            label_LastUpdate_Message.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label_LastUpdate_Message.Location = new Point(3, 0);
            label_LastUpdate_Message.Name = "label_LastUpdate_Message";
            label_LastUpdate_Message.Size = new Size(289, 27);
            label_LastUpdate_Message.TabIndex = 5;
            label_LastUpdate_Message.Text = "Update";
            label_LastUpdate_Message.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // LicenseManagePage
            // 
            AutoScaleMode = AutoScaleMode.None;
            AutoScroll = true;
            AutoSize = true;
            Controls.Add(groupBox_LicenseManage);
            Controls.Add(BTN_About);
            Controls.Add(tableLayoutPanel2);
            Controls.Add(tableLayoutPanel1);
            Name = "LicenseManagePage";
            Size = new Size(569, 368);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            tableLayoutPanel3.ResumeLayout(false);
            tableLayoutPanel3.PerformLayout();
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            groupBox_LicenseManage.ResumeLayout(false);
            tableLayoutPanel4.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
