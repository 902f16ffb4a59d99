/*
 * Shows the licenses that the license client holds for this product and lets the user add one in
 * three ways: online key activation, offline request and activation codes, or a license file; it
 * also lets the user remove a selected license. The constructor fills the LicenseEnvironment
 * machine-code and device-id byte lists when they are empty, wires the event handlers and points
 * the LicenseHandler singleton at LicenseClientDefine.DataHostAddress. Each action builds a new
 * LicenseController for that host and reports its ErrorMessage when Error is nonzero. Most actions
 * then call RefreshLicenseList, which reloads activeLicensesBindingList from
 * LicenseController.GetLicenses and rewrites the status label. Handler status-change events also
 * lead to RefreshLicenseList, run on the UI thread, and the page drops that subscription while it
 * is hidden.
 */
using LicenseClientCS;
using LicenseWebAPI.Controllers.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using LicenseWebAPI.Dto;


namespace QUARIRIA.ZallaRio.ConfigPages
{
    /// <summary>
    /// Configuration page hosted through ManagedControl, whose ActivatePage, DeactivatePage,
    /// LoadPage and SavePage hooks it overrides; only LoadPage adds work of its own.
    /// </summary>
    public class LicenseLocalPage : ManagedControl
    {
        /// <summary>
        /// Container that owns bindingSource_ActiveLicenses, because InitializeComponent creates
        /// that component with this container; Dispose releases it through this field.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button Btn_About;
        private System.Windows.Forms.GroupBox groupBox_LicenseMessage;
        private System.Windows.Forms.Label label_License_Status_Message;
        private System.Windows.Forms.Label label_NewLicense_Title;
        private System.Windows.Forms.GroupBox groupBox_ActiveLicenses;
        private System.Windows.Forms.DataGridView dataGridView_ActiveLicenses;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnLicenseKey;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnExpires;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnStatus;
        private System.Windows.Forms.Button Btn_License_Detail;
        private System.Windows.Forms.Button Btn_License_Deactivate;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TabControl tabControl_Activation;
        private System.Windows.Forms.TabPage tabPage_Internet;
        private System.Windows.Forms.Button Btn_Internet_License_Active;
        private System.Windows.Forms.Label label_Internet_LicenseKey;
        private System.Windows.Forms.MaskedTextBox maskedTextBox_Internet_LicenseKey;
        private System.Windows.Forms.TabPage tabPage_Manual;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button Btn_LicenseFile_License_Active;
        private System.Windows.Forms.Button Btn_LicenseFile_Browse;
        private System.Windows.Forms.TextBox textBox_LicenseFile_Filename;
        private System.Windows.Forms.Label label_LicenseFile_Filename;
        private System.Windows.Forms.Button Btn_Manual_License_Active;
        private System.Windows.Forms.MaskedTextBox maskedTextBox_Manual_ActiveCode;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button Btn_Manual_RequestCode_Generate;
        private System.Windows.Forms.MaskedTextBox maskedTextBox_Manual_RequestCode;
        private System.Windows.Forms.Label label_Manual_RequestCode;
        private System.Windows.Forms.MaskedTextBox maskedTextBox_Manual_LicenseKey;
        private System.Windows.Forms.Label label_Manual_LicenseKey;
        private System.Windows.Forms.BindingSource bindingSource_ActiveLicenses;

        /// <summary>
        /// Rows for the license grid; RefreshLicenseList clears this list and refills it on each
        /// refresh, so it always mirrors the latest GetLicenses call and never accumulates stale
        /// entries.
        /// </summary>
        private BindingList<LicenseInfoModel> activeLicensesBindingList = new BindingList<LicenseInfoModel>();

        /// <summary>
        /// The base constructor receives the tab resource; the rest of setup depends on
        /// InitializeComponent having created the controls first.
        /// </summary>
        public LicenseLocalPage() : base(Resources.LicenseManageTab)
        {
            m_configPageId = "2";
            DebugLog("Constructor start");

            InitializeComponent();
            DebugLog("Constructor");


            // The binding source is linked to the list only outside the designer, so design-time
            // rendering does not touch runtime data.
            if (!this.DesignMode)
            {
                bindingSource_ActiveLicenses.DataSource = activeLicensesBindingList;
            }

            // Machine codes are generated only while the list is empty, so building another page
            // instance does not append the address a second time.
            if (LicenseEnvironment.ByteMachineCodes.Count == 0)
            {
                DebugLog("ByteMachineCodes generate");
                Dictionary<string, byte[]> ip4AndPhysicalAddresses = null;
                // Three lookups are tried in turn: primary, then up, then any IPv4 interface; a
                // later one runs only when the earlier one returns null or an empty dictionary.
                ip4AndPhysicalAddresses = LicenseWebAPI.Local.NetworkUtil.GetPrimaryIp4AndPhysicalAddress();
                if (ip4AndPhysicalAddresses == null || ip4AndPhysicalAddresses.Count == 0)
                {
                    ip4AndPhysicalAddresses = LicenseWebAPI.Local.NetworkUtil.GetUpIp4AndPhysicalAddress();
                    if (ip4AndPhysicalAddresses == null || ip4AndPhysicalAddresses.Count == 0)
                    {
                        ip4AndPhysicalAddresses = LicenseWebAPI.Local.NetworkUtil.GetIp4AndPhysicalAddress();
                    }
                }
                if (ip4AndPhysicalAddresses != null && ip4AndPhysicalAddresses.Count > 0)
                {
                    // Only the first entry's physical address is appended; if every lookup came
                    // back empty, ByteMachineCodes stays empty and the next construction tries
                    // again.
                    string ip4Address = ip4AndPhysicalAddresses.First().Key;
                    byte[] phsycialAddress = ip4AndPhysicalAddresses.First().Value;

                    LicenseEnvironment.ByteMachineCodes.AddRange(phsycialAddress);
                }
            }
            if (LicenseEnvironment.ByteDeviceIds.Count == 0)
            {
                DebugLog("ByteDeviceIds generate");
                // The OS serial loses its hyphens before ASCII encoding, so "AB-12" becomes "AB12"
                // and adds the bytes 0x41 0x42 0x31 0x32. A null return from GetOSSerialNumber
                // would throw here, because Replace is called on it.
                string osSerial = LicenseWebAPI.Local.HardwareInfo.GetOSSerialNumber();
                osSerial = osSerial.Replace("-", "");
                byte[] bsOsSerial = System.Text.Encoding.ASCII.GetBytes(osSerial);

                LicenseEnvironment.ByteDeviceIds.AddRange(bsOsSerial);
            }


            // Clears the sample texts that InitializeComponent puts into the input boxes and the
            // status label, so the page opens empty.
            maskedTextBox_Internet_LicenseKey.Text = "";

            maskedTextBox_Manual_ActiveCode.Text = "";
            maskedTextBox_Manual_LicenseKey.Text = "";
            maskedTextBox_Manual_RequestCode.Text = "";

            textBox_LicenseFile_Filename.Text = "";

            label_License_Status_Message.Text = "";

            // Handlers are attached in code rather than in InitializeComponent, so every button
            // and grid event is wired here.
            Btn_LicenseFile_License_Active.Click += Btn_LicenseFile_License_Active_Click;
            Btn_License_Detail.Click += Btn_License_Detail_Click;
            dataGridView_ActiveLicenses.SelectionChanged += DataGridView_ActiveLicenses_SelectionChanged;
            Btn_Internet_License_Active.Click += Btn_Internet_License_Active_Click;
            Btn_Manual_License_Active.Click += Btn_Manual_License_Active_Click;
            Btn_Manual_RequestCode_Generate.Click += Btn_Manual_RequestCode_Generate_Click;
            Btn_LicenseFile_Browse.Click += Btn_LicenseFile_Browse_Click;
            Btn_License_Deactivate.Click += Btn_License_Deactivate_Click;

            maskedTextBox_Internet_LicenseKey.TextChanged += MaskedTextBox_Internet_LicenseKey_TextChanged;
            maskedTextBox_Manual_LicenseKey.TextChanged += MaskedTextBox_Manual_LicenseKey_TextChanged;

            groupBox_LicenseMessage.Text = $"This software is ";

            Btn_About.Click += Btn_About_Click;
            DebugLog("Constructor end");

            this.VisibleChanged += LicenseLocalPage_VisibleChanged;

            // The status subscription is added only while the handler reports that it is not
            // running.
            if (!LicenseHandler.Singletone().IsRunning())
            {
                LicenseHandler.Singletone().StatusChanged += License_StatusChanged;
            }

            // Every LicenseController created later uses this same DataHostAddress, so the handler
            // and the page talk to one host; the interval of 60 is in whatever unit
            // SetCheckInterval expects.
            LicenseHandler.Singletone().ConnectString(LicenseClientDefine.DataHostAddress, "", "");
            LicenseHandler.Singletone().SetCheckInterval(60);
        }

        /// <summary>
        /// The finalizer detaches from the singleton's StatusChanged event; it does this as a
        /// finalizer rather than through Dispose, which leaves the event alone.
        /// </summary>
        ~LicenseLocalPage()
        {
            DebugLog($"~LicenseLocalPage");
            LicenseHandler.Singletone().StatusChanged -= License_StatusChanged;
        }

        /// <summary>
        /// Hiding the page removes the status handler, so refreshes stop while it is not shown.
        /// Showing it again re-adds the handler under the same not-running check as the
        /// constructor.
        /// </summary>
        private void LicenseLocalPage_VisibleChanged(object sender, EventArgs e)
        {
            DebugLog($"LicenseManagePage_VisibleChanged({Visible.ToString()})");

            if (!this.Visible)
            {
                LicenseHandler.Singletone().StatusChanged -= License_StatusChanged;
                return;
            }
            if (!LicenseHandler.Singletone().IsRunning())
            {
                LicenseHandler.Singletone().StatusChanged += License_StatusChanged;
            }
        }
        /// <summary>
        /// Shows the about dialog modally, owned by this page.
        /// </summary>
        private void Btn_About_Click(object sender, EventArgs e)
        {
            SoftwareAboutDlg dlg = new SoftwareAboutDlg();
            dlg.ShowDialog(this);
        }
        /// <summary>
        /// A new license key makes the earlier request and activation codes meaningless for it, so
        /// both are cleared and must be generated and entered again.
        /// </summary>
        private void MaskedTextBox_Manual_LicenseKey_TextChanged(object sender, EventArgs e)
        {
            maskedTextBox_Manual_RequestCode.Text = "";
            maskedTextBox_Manual_ActiveCode.Text = "";
        }
        private void MaskedTextBox_Internet_LicenseKey_TextChanged(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// The method is async void and awaits on the UI thread, so the code after each await still
        /// runs there and may touch controls; the try block turns any exception into a message box.
        /// </summary>
        private async void Btn_License_Deactivate_Click(object sender, EventArgs e)
        {
            LicenseInfoModel info = null;
            // Takes the row of the first selected cell and reads the LicenseInfoModel bound to it;
            // with nothing selected, info stays null and the user is asked to select one.
            if (dataGridView_ActiveLicenses.SelectedCells != null && dataGridView_ActiveLicenses.SelectedCells.Count > 0)
            {
                var cell = dataGridView_ActiveLicenses.SelectedCells[0];
                var row = cell.OwningRow;
                info = (LicenseInfoModel)row.DataBoundItem;
            }
            if (info == null)
            {
                MessageBoxShow("Select a license");
                return;
            }
            if (MessageBox.Show(this, "Are you sure you want to remove a selected license?", "Deactive", MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                return;
            }
            string licenseKey = info.LicenseKey;

            try
            {
                LicenseController controller = new LicenseController(LicenseClientDefine.DataHostAddress, "http");

                var result = await controller.LicenseRemoveAsync(licenseKey);

                // On a nonzero Error the server message is shown, and the user may choose a
                // forced, synchronous removal of the same key. The list is refreshed afterwards
                // either way.
                if (result.Error != 0)
                {
                    MessageBoxShow(result.ErrorMessage);
                    if (MessageBox.Show("Are you sure you want to permanently remove this license?", "Deactive", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        controller.LicenseRemoveForce(licenseKey);
                    }
                }
                RefreshLicenseList();
                MessageBoxShow("License: " + licenseKey + " removed");

            }
            catch (Exception ex)
            {
                MessageBoxShow(ex.Message);
            }
        }
        /// <summary>
        /// Lets the user pick a .enc file; only an OK or Yes result copies the path into the text
        /// box, and a cancelled dialog leaves the earlier path as it was.
        /// </summary>
        private void Btn_LicenseFile_Browse_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "License File(*.enc)|*.enc";
            DialogResult result = dlg.ShowDialog();

            if (result == DialogResult.Yes || result == DialogResult.OK)
            {
                textBox_LicenseFile_Filename.Text = dlg.FileName;
            }
        }

        /// <summary>
        /// The offline flow's first step: both code boxes are cleared first, so a failed request
        /// never leaves an old request code next to the new key.
        /// </summary>
        private void Btn_Manual_RequestCode_Generate_Click(object sender, EventArgs e)
        {
            maskedTextBox_Manual_ActiveCode.Text = "";
            maskedTextBox_Manual_RequestCode.Text = "";

            string licenseKey = maskedTextBox_Manual_LicenseKey.Text;
            if (string.IsNullOrWhiteSpace(licenseKey))
            {
                MessageBoxShow("Invalid license key");
                return;
            }
            // Keys are upper-cased before every server call, so "ab12c" and "AB12C" are sent the
            // same way.
            licenseKey = licenseKey.ToUpper();

            try
            {
                LicenseController controller = new LicenseController(LicenseClientDefine.DataHostAddress, "http");
                LicenseResult result = controller.GetRequestCode(licenseKey);

                if (result.Error != 0)
                {
                    MessageBoxShow(result.ErrorMessage);
                    return;

                }
                // The request code comes from result.GetValue() and is used later as an input to
                // Btn_Manual_License_Active_Click.
                maskedTextBox_Manual_RequestCode.Text = result.GetValue();
            }
            catch (Exception ex)
            {
                MessageBoxShow(ex.Message);
            }
        }

        /// <summary>
        /// The offline flow's second step: key, request code and activation code are checked in
        /// that order, and the first blank one stops with its own message; each is then
        /// upper-cased.
        /// </summary>
        private void Btn_Manual_License_Active_Click(object sender, EventArgs e)
        {
            string licenseKey = maskedTextBox_Manual_LicenseKey.Text;
            if (string.IsNullOrWhiteSpace(licenseKey))
            {
                MessageBoxShow("Invalid license key");
                return;
            }
            licenseKey = licenseKey.ToUpper();


            string requestCode = maskedTextBox_Manual_RequestCode.Text;
            if (string.IsNullOrWhiteSpace(requestCode))
            {
                MessageBoxShow("Invalid Request Code");
                return;
            }
            requestCode = requestCode.ToUpper();

            string activeCode = maskedTextBox_Manual_ActiveCode.Text;
            if (string.IsNullOrWhiteSpace(activeCode))
            {
                MessageBoxShow("Invalid Activation Code");
                return;
            }
            activeCode = activeCode.ToUpper();


            // Product identity sent with the activation, copied from SymmetryApp.
            ProductInfoDto myProduct = new ProductInfoDto()
            {
                Name = SymmetryApp.Name,
                Description = SymmetryApp.Description,
                Title = SymmetryApp.Title,
                ProductCode = SymmetryApp.ProductCode
            };


            try
            {
                LicenseController controller = new LicenseController(LicenseClientDefine.DataHostAddress, "http");
                LicenseInfoResult result = controller.ManualLicenseActive(licenseKey, requestCode, activeCode, myProduct);

                // On error code 857, if the user confirms, the key is force-removed and the same
                // activation is sent again once. Each path after a server reply refreshes the grid
                // before returning.
                if (result.Error != 0)
                {
                    MessageBoxShow(result.ErrorMessage);
                    if (result.Error == 857
                        && MessageBox.Show("Do you want to re-active it?", "Active", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        controller.LicenseRemoveForce(licenseKey);

                        result = controller.ManualLicenseActive(licenseKey, requestCode, activeCode, myProduct);
                        if (result.Error != 0)
                        {
                            RefreshLicenseList();
                            MessageBoxShow(result.ErrorMessage);
                            return;
                        }
                        RefreshLicenseList();

                        // A reply with Error 0 can still carry no LicenseInfo; that case counts as
                        // a failed activation, not a success.
                        if (result.LicenseInfo == null)
                        {
                            MessageBoxShow("A license activation failed");
                            return;
                        }
                        MessageBoxShow("License: " + licenseKey + " activated");
                        return;
                    }
                    RefreshLicenseList();
                    return;

                }
                RefreshLicenseList();

                if (result.LicenseInfo == null)
                {
                    MessageBoxShow("A license activation failed");
                    return;
                }
                MessageBoxShow("License: " + licenseKey + " activated");

            }
            catch (Exception ex)
            {
                MessageBoxShow(ex.Message);
            }
        }

        /// <summary>
        /// Online version of the manual flow: only the key and SymmetryApp.ProductCode are sent. It
        /// uses the same 857 retry-after-forced-removal branch, and the synchronous
        /// LicenseRemoveForce runs between the two awaited activations.
        /// </summary>
        private async void Btn_Internet_License_Active_Click(object sender, EventArgs e)
        {
            string licenseKey = maskedTextBox_Internet_LicenseKey.Text;
            if (string.IsNullOrWhiteSpace(licenseKey))
            {
                MessageBoxShow("Invalid license key");
                return;
            }
            licenseKey = licenseKey.ToUpper();

            try
            {
                LicenseController controller = new LicenseController(LicenseClientDefine.DataHostAddress, "http");

                var result = await controller.LicenseActiveAsync(licenseKey, SymmetryApp.ProductCode);

                if (result.Error != 0)
                {
                    MessageBoxShow(result.ErrorMessage);
                    if (result.Error == 857
                        && MessageBox.Show("Do you want to re-active it?", "Active", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        controller.LicenseRemoveForce(licenseKey);
                        result = await controller.LicenseActiveAsync(licenseKey, SymmetryApp.ProductCode);
                        if (result.Error != 0)
                        {
                            RefreshLicenseList();
                            MessageBoxShow(result.ErrorMessage);
                            return;
                        }
                        RefreshLicenseList();

                        if (result.LicenseInfo == null)
                        {
                            MessageBoxShow("A license activation failed");
                            return;
                        }
                        MessageBoxShow("License: " + licenseKey + " activated");
                        return;
                    }
                    RefreshLicenseList();
                    return;
                }
                RefreshLicenseList();

                if (result.LicenseInfo == null)
                {
                    MessageBoxShow("A license activation failed");
                    return;
                }
                MessageBoxShow("License: " + licenseKey + " activated");

            }
            catch (Exception ex)
            {
                MessageBoxShow(ex.Message);
            }
        }
        /// <summary>
        /// Reads the bound item of the first selected row; the value is not used anywhere.
        /// </summary>
        void DataGridView_ActiveLicenses_SelectionChanged(object sender, EventArgs e)
        {
            if (dataGridView_ActiveLicenses.SelectedRows != null
                && dataGridView_ActiveLicenses.SelectedRows.Count > 0)
            {
                var li = dataGridView_ActiveLicenses.SelectedRows[0].DataBoundItem;
            }
        }

        /// <summary>
        /// Uses SelectedRows, which the grid's FullRowSelect mode fills when a cell is clicked; the
        /// bound item is handed to LicenseDetailDlg and shown modally.
        /// </summary>
        private void Btn_License_Detail_Click(object sender, EventArgs e)
        {
            if (dataGridView_ActiveLicenses.SelectedRows != null
                && dataGridView_ActiveLicenses.SelectedRows.Count > 0)
            {
                var li = dataGridView_ActiveLicenses.SelectedRows[0].DataBoundItem as LicenseInfoModel;

                var detailDlg = new LicenseDetailDlg();
                detailDlg.LicenseInfo = li;
                detailDlg.ShowDialog();
            }
        }
        /// <summary>
        /// Adds a license from the chosen file path. Unlike the activation handlers, an error
        /// return skips the refresh, and on success the reported key comes from the result rather
        /// than from a text box.
        /// </summary>
        private void Btn_LicenseFile_License_Active_Click(object sender, EventArgs e)
        {
            string licenseFile = textBox_LicenseFile_Filename.Text;
            if (string.IsNullOrWhiteSpace(licenseFile))
            {
                MessageBoxShow("Select a license file");
                return;
            }
            try
            {
                LicenseController controller = new LicenseController(LicenseClientDefine.DataHostAddress, "http");

                var result = controller.LicenseFileAdd(licenseFile);

                if (result.Error != 0)
                {
                    MessageBoxShow(result.ErrorMessage);
                    return;

                }
                RefreshLicenseList();
                if (result.LicenseInfo == null)
                {
                    MessageBoxShow("A license activation failed");
                    return;
                }
                MessageBoxShow("License: " + result.LicenseInfo.LicenseKey + " added");
            }
            catch (Exception ex)
            {
                MessageBoxShow(ex.Message);
            }
        }


        /// <summary>
        /// StatusChanged may be raised off the UI thread. In that case the refresh is marshalled
        /// through Invoke on the status label, because RefreshLicenseList changes bound data and
        /// label text.
        /// </summary>
        private void License_StatusChanged(object sender, LicenseStatusChangedEventArg e)
        {
            if (label_License_Status_Message.InvokeRequired)
            {
                label_License_Status_Message.Invoke(new MethodInvoker(() =>
                {
                    this.RefreshLicenseList();
                }));
            }
            else
            {
                this.RefreshLicenseList();
            }
        }

        /// <summary>
        /// Sorts every license into three counters by comparing LicenseStatus with the enum names
        /// Expired and Activated; any other status goes to constLicenses.
        /// </summary>
        private void RefreshLicenseList()
        {
            int numExpiredLicenses = 0;
            int numActivatedLicenses = 0;
            int constLicenses = 0;


            // Clearing first keeps the refill free of duplicates; an exception thrown by
            // GetLicenses leaves the list empty.
            activeLicensesBindingList.Clear();

            LicenseEntireResource licenses = LicenseController.GetLicenses(SymmetryApp.ProductCode);
            foreach (var info in licenses.Licenses)
            {
                if (info.LicenseStatus == LicenseClientStatus.Expired.ToString())
                {
                    numExpiredLicenses++;
                }
                else if (info.LicenseStatus == LicenseClientStatus.Activated.ToString())
                {
                    numActivatedLicenses++;
                }
                else
                {
                    constLicenses++;
                }
                activeLicensesBindingList.Add(info);
            }

            // With no licenses, an expiry is shown unless Created falls on today's UTC date. For a
            // Created of day D and a DemoMaxDays of N, the label reads "expired by" D+N in short
            // date form.
            if (licenses.Licenses.Count == 0)
            {
                if (licenses.Created.Date != DateTime.UtcNow.Date)
                {
                    DateTime expiredDateTime = licenses.Created.AddDays(LicenseClientDefine.DemoMaxDays);
                    label_License_Status_Message.Text = $"No activated license. This software is expired by {expiredDateTime.ToShortDateString()}";
                }
                else
                {
                    label_License_Status_Message.Text = $"No activated license.";
                }
            }
            else
            {

                // Builds one line per nonzero counter, in the order expired, activated, other. For
                // example, 1 expired, 2 activated and 0 other gives "1 expired license(s)" and "2
                // activated license(s)" on two lines; the newline goes only between lines, never
                // first.
                string txt = "";
                if (numExpiredLicenses > 0)
                {
                    txt += (string.IsNullOrWhiteSpace(txt) ? "" : Environment.NewLine) + string.Format("{0} expired license(s)", numExpiredLicenses);
                }
                if (numActivatedLicenses > 0)
                {
                    txt += (string.IsNullOrWhiteSpace(txt) ? "" : Environment.NewLine) + string.Format("{0} activated license(s)", numActivatedLicenses);
                }
                if (constLicenses > 0)
                {
                    txt += (string.IsNullOrWhiteSpace(txt) ? "" : Environment.NewLine) + string.Format("{0} license(s)", constLicenses);
                }

                label_License_Status_Message.Text = txt;
            }
        }


        /// <summary>
        /// Every trace line from this page starts with the [LicenseLocalPage] tag, so its messages
        /// can be filtered.
        /// </summary>
        protected override void DebugLog(string txt)
        {
            Trace.WriteLine("[LicenseLocalPage]" + txt);
        }

        protected override void ActivatePage()
        {
            DebugLog("ActivatePage");
            base.ActivatePage();
        }

        protected override void DeactivatePage()
        {
            DebugLog("DeactivatePage");
            base.DeactivatePage();
        }

        /// <summary>
        /// The license list is read only when the page loads, after the base load, and not when the
        /// page is activated; the logging overrides around it only delegate to the base.
        /// </summary>
        protected override void LoadPage()
        {
            DebugLog("LoadPage Start");
            base.LoadPage();

            RefreshLicenseList();
            DebugLog("LoadPage End");
        }

        protected override void SavePage(object configurableObject)
        {
            DebugLog("SavePage");
            base.SavePage(configurableObject);
        }

        /// <summary>
        /// The page is the owner of the box, so the message stays modal to the window that hosts
        /// it.
        /// </summary>
        private void MessageBoxShow(string message)
        {
            MessageBox.Show(this, message);
        }

        /// <summary>
        /// Disposing the components container also disposes the binding source it owns; the base
        /// class disposes the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the controls. Layout stays suspended and the grid and binding
        /// source stay in their ISupportInitialize phase until every property is set, and the three
        /// grid columns read LicenseKey, ExpireDate and LicenseStatus through DataPropertyName.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.Btn_About = new System.Windows.Forms.Button();
            this.groupBox_LicenseMessage = new System.Windows.Forms.GroupBox();
            this.label_License_Status_Message = new System.Windows.Forms.Label();
            this.label_NewLicense_Title = new System.Windows.Forms.Label();
            this.groupBox_ActiveLicenses = new System.Windows.Forms.GroupBox();
            this.dataGridView_ActiveLicenses = new System.Windows.Forms.DataGridView();
            this.ColumnLicenseKey = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnExpires = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnStatus = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Btn_License_Detail = new System.Windows.Forms.Button();
            this.Btn_License_Deactivate = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.tabControl_Activation = new System.Windows.Forms.TabControl();
            this.tabPage_Internet = new System.Windows.Forms.TabPage();
            this.Btn_Internet_License_Active = new System.Windows.Forms.Button();
            this.label_Internet_LicenseKey = new System.Windows.Forms.Label();
            this.maskedTextBox_Internet_LicenseKey = new System.Windows.Forms.MaskedTextBox();
            this.tabPage_Manual = new System.Windows.Forms.TabPage();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.Btn_LicenseFile_License_Active = new System.Windows.Forms.Button();
            this.Btn_LicenseFile_Browse = new System.Windows.Forms.Button();
            this.textBox_LicenseFile_Filename = new System.Windows.Forms.TextBox();
            this.label_LicenseFile_Filename = new System.Windows.Forms.Label();
            this.Btn_Manual_License_Active = new System.Windows.Forms.Button();
            this.maskedTextBox_Manual_ActiveCode = new System.Windows.Forms.MaskedTextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.Btn_Manual_RequestCode_Generate = new System.Windows.Forms.Button();
            this.maskedTextBox_Manual_RequestCode = new System.Windows.Forms.MaskedTextBox();
            this.label_Manual_RequestCode = new System.Windows.Forms.Label();
            this.maskedTextBox_Manual_LicenseKey = new System.Windows.Forms.MaskedTextBox();
            this.label_Manual_LicenseKey = new System.Windows.Forms.Label();
            this.bindingSource_ActiveLicenses = new System.Windows.Forms.BindingSource(this.components);
            this.groupBox_LicenseMessage.SuspendLayout();
            this.groupBox_ActiveLicenses.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_ActiveLicenses)).BeginInit();
            this.tabControl_Activation.SuspendLayout();
            this.tabPage_Internet.SuspendLayout();
            this.tabPage_Manual.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource_ActiveLicenses)).BeginInit();
            this.SuspendLayout();
            // 
            // Btn_About
            // 
            this.Btn_About.Location = new System.Drawing.Point(487, 186);
            this.Btn_About.Name = "Btn_About";
            this.Btn_About.Size = new System.Drawing.Size(113, 23);
            this.Btn_About.TabIndex = 15;
            this.Btn_About.Text = "About";
            this.Btn_About.UseVisualStyleBackColor = true;
            // 
            // groupBox_LicenseMessage
            // 
            this.groupBox_LicenseMessage.Controls.Add(this.label_License_Status_Message);
            this.groupBox_LicenseMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox_LicenseMessage.Location = new System.Drawing.Point(2, 176);
            this.groupBox_LicenseMessage.Name = "groupBox_LicenseMessage";
            this.groupBox_LicenseMessage.Size = new System.Drawing.Size(480, 69);
            this.groupBox_LicenseMessage.TabIndex = 14;
            this.groupBox_LicenseMessage.TabStop = false;
            this.groupBox_LicenseMessage.Text = "This software is licensed to";
            // 
            // label_License_Status_Message
            // 
            this.label_License_Status_Message.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label_License_Status_Message.Location = new System.Drawing.Point(9, 20);
            this.label_License_Status_Message.Name = "label_License_Status_Message";
            this.label_License_Status_Message.Size = new System.Drawing.Size(459, 40);
            this.label_License_Status_Message.TabIndex = 0;
            this.label_License_Status_Message.Text = "No activated license. This software is expired by 3/30/2023.";
            // 
            // label_NewLicense_Title
            // 
            this.label_NewLicense_Title.AutoSize = true;
            this.label_NewLicense_Title.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_NewLicense_Title.Location = new System.Drawing.Point(2, 260);
            this.label_NewLicense_Title.Name = "label_NewLicense_Title";
            this.label_NewLicense_Title.Size = new System.Drawing.Size(88, 17);
            this.label_NewLicense_Title.TabIndex = 13;
            this.label_NewLicense_Title.Text = "New License";
            // 
            // groupBox_ActiveLicenses
            // 
            this.groupBox_ActiveLicenses.Controls.Add(this.dataGridView_ActiveLicenses);
            this.groupBox_ActiveLicenses.Controls.Add(this.Btn_License_Detail);
            this.groupBox_ActiveLicenses.Controls.Add(this.Btn_License_Deactivate);
            this.groupBox_ActiveLicenses.Controls.Add(this.label1);
            this.groupBox_ActiveLicenses.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox_ActiveLicenses.ForeColor = System.Drawing.SystemColors.ControlText;
            this.groupBox_ActiveLicenses.Location = new System.Drawing.Point(3, 3);
            this.groupBox_ActiveLicenses.Name = "groupBox_ActiveLicenses";
            this.groupBox_ActiveLicenses.Size = new System.Drawing.Size(609, 163);
            this.groupBox_ActiveLicenses.TabIndex = 12;
            this.groupBox_ActiveLicenses.TabStop = false;
            this.groupBox_ActiveLicenses.Text = "Active Licenses";
            // 
            // dataGridView_ActiveLicenses
            // 
            this.dataGridView_ActiveLicenses.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView_ActiveLicenses.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnLicenseKey,
            this.ColumnExpires,
            this.ColumnStatus});
            this.dataGridView_ActiveLicenses.Location = new System.Drawing.Point(17, 23);
            this.dataGridView_ActiveLicenses.Name = "dataGridView_ActiveLicenses";
            this.dataGridView_ActiveLicenses.RowHeadersVisible = false;
            this.dataGridView_ActiveLicenses.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView_ActiveLicenses.Size = new System.Drawing.Size(570, 87);
            this.dataGridView_ActiveLicenses.TabIndex = 9;
            // 
            // ColumnLicenseKey
            // 
            this.ColumnLicenseKey.DataPropertyName = "LicenseKey";
            this.ColumnLicenseKey.HeaderText = "License Key";
            this.ColumnLicenseKey.Name = "ColumnLicenseKey";
            this.ColumnLicenseKey.ReadOnly = true;
            this.ColumnLicenseKey.Width = 250;
            // 
            // ColumnExpires
            // 
            this.ColumnExpires.DataPropertyName = "ExpireDate";
            this.ColumnExpires.HeaderText = "Expires";
            this.ColumnExpires.Name = "ColumnExpires";
            this.ColumnExpires.ReadOnly = true;
            this.ColumnExpires.Width = 120;
            // 
            // ColumnStatus
            // 
            this.ColumnStatus.DataPropertyName = "LicenseStatus";
            this.ColumnStatus.HeaderText = "Status";
            this.ColumnStatus.Name = "ColumnStatus";
            this.ColumnStatus.ReadOnly = true;
            this.ColumnStatus.Width = 120;
            // 
            // Btn_License_Detail
            // 
            this.Btn_License_Detail.AutoSize = true;
            this.Btn_License_Detail.Location = new System.Drawing.Point(379, 123);
            this.Btn_License_Detail.Name = "Btn_License_Detail";
            this.Btn_License_Detail.Size = new System.Drawing.Size(100, 31);
            this.Btn_License_Detail.TabIndex = 8;
            this.Btn_License_Detail.Text = "Detail";
            this.Btn_License_Detail.UseVisualStyleBackColor = true;
            // 
            // Btn_License_Deactivate
            // 
            this.Btn_License_Deactivate.AutoSize = true;
            this.Btn_License_Deactivate.Location = new System.Drawing.Point(487, 123);
            this.Btn_License_Deactivate.Name = "Btn_License_Deactivate";
            this.Btn_License_Deactivate.Size = new System.Drawing.Size(100, 31);
            this.Btn_License_Deactivate.TabIndex = 7;
            this.Btn_License_Deactivate.Text = "Remove";
            this.Btn_License_Deactivate.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.SystemColors.ControlText;
            this.label1.Location = new System.Drawing.Point(17, 116);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(570, 2);
            this.label1.TabIndex = 6;
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.SystemColors.ControlText;
            this.label2.Location = new System.Drawing.Point(2, 278);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(605, 2);
            this.label2.TabIndex = 11;
            this.label2.Text = "label2";
            // 
            // tabControl_Activation
            // 
            this.tabControl_Activation.Controls.Add(this.tabPage_Internet);
            this.tabControl_Activation.Controls.Add(this.tabPage_Manual);
            this.tabControl_Activation.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabControl_Activation.Location = new System.Drawing.Point(2, 288);
            this.tabControl_Activation.Name = "tabControl_Activation";
            this.tabControl_Activation.SelectedIndex = 0;
            this.tabControl_Activation.Size = new System.Drawing.Size(602, 305);
            this.tabControl_Activation.TabIndex = 10;
            // 
            // tabPage_Internet
            // 
            this.tabPage_Internet.Controls.Add(this.Btn_Internet_License_Active);
            this.tabPage_Internet.Controls.Add(this.label_Internet_LicenseKey);
            this.tabPage_Internet.Controls.Add(this.maskedTextBox_Internet_LicenseKey);
            this.tabPage_Internet.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabPage_Internet.Location = new System.Drawing.Point(4, 25);
            this.tabPage_Internet.Name = "tabPage_Internet";
            this.tabPage_Internet.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_Internet.Size = new System.Drawing.Size(594, 276);
            this.tabPage_Internet.TabIndex = 0;
            this.tabPage_Internet.Text = "Internet Activation";
            this.tabPage_Internet.UseVisualStyleBackColor = true;
            // 
            // Btn_Internet_License_Active
            // 
            this.Btn_Internet_License_Active.AutoSize = true;
            this.Btn_Internet_License_Active.Location = new System.Drawing.Point(204, 52);
            this.Btn_Internet_License_Active.Name = "Btn_Internet_License_Active";
            this.Btn_Internet_License_Active.Size = new System.Drawing.Size(160, 27);
            this.Btn_Internet_License_Active.TabIndex = 2;
            this.Btn_Internet_License_Active.Text = "Activate License";
            this.Btn_Internet_License_Active.UseVisualStyleBackColor = true;
            // 
            // label_Internet_LicenseKey
            // 
            this.label_Internet_LicenseKey.AutoSize = true;
            this.label_Internet_LicenseKey.Location = new System.Drawing.Point(19, 24);
            this.label_Internet_LicenseKey.Name = "label_Internet_LicenseKey";
            this.label_Internet_LicenseKey.Size = new System.Drawing.Size(73, 15);
            this.label_Internet_LicenseKey.TabIndex = 1;
            this.label_Internet_LicenseKey.Text = "License Key";
            // 
            // maskedTextBox_Internet_LicenseKey
            // 
            this.maskedTextBox_Internet_LicenseKey.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.maskedTextBox_Internet_LicenseKey.Location = new System.Drawing.Point(110, 20);
            this.maskedTextBox_Internet_LicenseKey.Mask = "AAAAA-AAAAA-AAAAA-AAAAA-AAAAA";
            this.maskedTextBox_Internet_LicenseKey.Name = "maskedTextBox_Internet_LicenseKey";
            this.maskedTextBox_Internet_LicenseKey.Size = new System.Drawing.Size(256, 23);
            this.maskedTextBox_Internet_LicenseKey.TabIndex = 0;
            this.maskedTextBox_Internet_LicenseKey.Text = "A375C131C6C6BE099F07B4A3C";
            // 
            // tabPage_Manual
            // 
            this.tabPage_Manual.Controls.Add(this.label5);
            this.tabPage_Manual.Controls.Add(this.label4);
            this.tabPage_Manual.Controls.Add(this.Btn_LicenseFile_License_Active);
            this.tabPage_Manual.Controls.Add(this.Btn_LicenseFile_Browse);
            this.tabPage_Manual.Controls.Add(this.textBox_LicenseFile_Filename);
            this.tabPage_Manual.Controls.Add(this.label_LicenseFile_Filename);
            this.tabPage_Manual.Controls.Add(this.Btn_Manual_License_Active);
            this.tabPage_Manual.Controls.Add(this.maskedTextBox_Manual_ActiveCode);
            this.tabPage_Manual.Controls.Add(this.label3);
            this.tabPage_Manual.Controls.Add(this.Btn_Manual_RequestCode_Generate);
            this.tabPage_Manual.Controls.Add(this.maskedTextBox_Manual_RequestCode);
            this.tabPage_Manual.Controls.Add(this.label_Manual_RequestCode);
            this.tabPage_Manual.Controls.Add(this.maskedTextBox_Manual_LicenseKey);
            this.tabPage_Manual.Controls.Add(this.label_Manual_LicenseKey);
            this.tabPage_Manual.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabPage_Manual.Location = new System.Drawing.Point(4, 25);
            this.tabPage_Manual.Name = "tabPage_Manual";
            this.tabPage_Manual.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_Manual.Size = new System.Drawing.Size(594, 276);
            this.tabPage_Manual.TabIndex = 1;
            this.tabPage_Manual.Text = "Manual Activation";
            this.tabPage_Manual.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            this.label5.BackColor = System.Drawing.SystemColors.ControlText;
            this.label5.Location = new System.Drawing.Point(12, 154);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(570, 2);
            this.label5.TabIndex = 13;
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.SystemColors.ControlText;
            this.label4.Location = new System.Drawing.Point(12, 93);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(570, 2);
            this.label4.TabIndex = 12;
            // 
            // Btn_LicenseFile_License_Active
            // 
            this.Btn_LicenseFile_License_Active.AutoSize = true;
            this.Btn_LicenseFile_License_Active.Location = new System.Drawing.Point(417, 235);
            this.Btn_LicenseFile_License_Active.Name = "Btn_LicenseFile_License_Active";
            this.Btn_LicenseFile_License_Active.Size = new System.Drawing.Size(160, 27);
            this.Btn_LicenseFile_License_Active.TabIndex = 11;
            this.Btn_LicenseFile_License_Active.Text = "Activate License";
            this.Btn_LicenseFile_License_Active.UseVisualStyleBackColor = true;
            // 
            // Btn_LicenseFile_Browse
            // 
            this.Btn_LicenseFile_Browse.AutoSize = true;
            this.Btn_LicenseFile_Browse.Location = new System.Drawing.Point(125, 174);
            this.Btn_LicenseFile_Browse.Name = "Btn_LicenseFile_Browse";
            this.Btn_LicenseFile_Browse.Size = new System.Drawing.Size(125, 27);
            this.Btn_LicenseFile_Browse.TabIndex = 10;
            this.Btn_LicenseFile_Browse.Text = "Browse...";
            this.Btn_LicenseFile_Browse.UseVisualStyleBackColor = true;
            // 
            // textBox_LicenseFile_Filename
            // 
            this.textBox_LicenseFile_Filename.Location = new System.Drawing.Point(15, 206);
            this.textBox_LicenseFile_Filename.Name = "textBox_LicenseFile_Filename";
            this.textBox_LicenseFile_Filename.Size = new System.Drawing.Size(569, 21);
            this.textBox_LicenseFile_Filename.TabIndex = 9;
            // 
            // label_LicenseFile_Filename
            // 
            this.label_LicenseFile_Filename.AutoSize = true;
            this.label_LicenseFile_Filename.Location = new System.Drawing.Point(11, 179);
            this.label_LicenseFile_Filename.Name = "label_LicenseFile_Filename";
            this.label_LicenseFile_Filename.Size = new System.Drawing.Size(73, 15);
            this.label_LicenseFile_Filename.TabIndex = 8;
            this.label_LicenseFile_Filename.Text = "License File";
            // 
            // Btn_Manual_License_Active
            // 
            this.Btn_Manual_License_Active.AutoSize = true;
            this.Btn_Manual_License_Active.Location = new System.Drawing.Point(417, 111);
            this.Btn_Manual_License_Active.Name = "Btn_Manual_License_Active";
            this.Btn_Manual_License_Active.Size = new System.Drawing.Size(160, 27);
            this.Btn_Manual_License_Active.TabIndex = 7;
            this.Btn_Manual_License_Active.Text = "Activate License";
            this.Btn_Manual_License_Active.UseVisualStyleBackColor = true;
            // 
            // maskedTextBox_Manual_ActiveCode
            // 
            this.maskedTextBox_Manual_ActiveCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.maskedTextBox_Manual_ActiveCode.Location = new System.Drawing.Point(125, 111);
            this.maskedTextBox_Manual_ActiveCode.Mask = "AAAAA-AAAAA-AAAAA-AAAAA-AAAAA";
            this.maskedTextBox_Manual_ActiveCode.Name = "maskedTextBox_Manual_ActiveCode";
            this.maskedTextBox_Manual_ActiveCode.Size = new System.Drawing.Size(286, 23);
            this.maskedTextBox_Manual_ActiveCode.TabIndex = 6;
            this.maskedTextBox_Manual_ActiveCode.Text = "AKKDAIAIDI9AKAKCCASDACEFG";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 117);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(90, 15);
            this.label3.TabIndex = 5;
            this.label3.Text = "Activation Code";
            // 
            // Btn_Manual_RequestCode_Generate
            // 
            this.Btn_Manual_RequestCode_Generate.Location = new System.Drawing.Point(417, 50);
            this.Btn_Manual_RequestCode_Generate.Name = "Btn_Manual_RequestCode_Generate";
            this.Btn_Manual_RequestCode_Generate.Size = new System.Drawing.Size(160, 28);
            this.Btn_Manual_RequestCode_Generate.TabIndex = 4;
            this.Btn_Manual_RequestCode_Generate.Text = "Generate Code";
            this.Btn_Manual_RequestCode_Generate.UseVisualStyleBackColor = true;
            // 
            // maskedTextBox_Manual_RequestCode
            // 
            this.maskedTextBox_Manual_RequestCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.maskedTextBox_Manual_RequestCode.Location = new System.Drawing.Point(125, 52);
            this.maskedTextBox_Manual_RequestCode.Mask = "AAAAA-AAAAA-AAAAA-AAAAA-AAAAA";
            this.maskedTextBox_Manual_RequestCode.Name = "maskedTextBox_Manual_RequestCode";
            this.maskedTextBox_Manual_RequestCode.Size = new System.Drawing.Size(286, 23);
            this.maskedTextBox_Manual_RequestCode.TabIndex = 3;
            this.maskedTextBox_Manual_RequestCode.Text = "AKKDAIAIDI9AKAKCCASDACEFG";
            // 
            // label_Manual_RequestCode
            // 
            this.label_Manual_RequestCode.AutoSize = true;
            this.label_Manual_RequestCode.Location = new System.Drawing.Point(12, 55);
            this.label_Manual_RequestCode.Name = "label_Manual_RequestCode";
            this.label_Manual_RequestCode.Size = new System.Drawing.Size(85, 15);
            this.label_Manual_RequestCode.TabIndex = 2;
            this.label_Manual_RequestCode.Text = "Request Code";
            // 
            // maskedTextBox_Manual_LicenseKey
            // 
            this.maskedTextBox_Manual_LicenseKey.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.maskedTextBox_Manual_LicenseKey.Location = new System.Drawing.Point(125, 15);
            this.maskedTextBox_Manual_LicenseKey.Mask = "AAAAA-AAAAA-AAAAA-AAAAA-AAAAA";
            this.maskedTextBox_Manual_LicenseKey.Name = "maskedTextBox_Manual_LicenseKey";
            this.maskedTextBox_Manual_LicenseKey.Size = new System.Drawing.Size(286, 23);
            this.maskedTextBox_Manual_LicenseKey.TabIndex = 1;
            this.maskedTextBox_Manual_LicenseKey.Text = "A375C131C6C6BE099F07B4A3C";
            // 
            // label_Manual_LicenseKey
            // 
            this.label_Manual_LicenseKey.AutoSize = true;
            this.label_Manual_LicenseKey.Location = new System.Drawing.Point(12, 19);
            this.label_Manual_LicenseKey.Name = "label_Manual_LicenseKey";
            this.label_Manual_LicenseKey.Size = new System.Drawing.Size(73, 15);
            this.label_Manual_LicenseKey.TabIndex = 0;
            this.label_Manual_LicenseKey.Text = "License Key";
            // 
            // LicenseLocalPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.Btn_About);
            this.Controls.Add(this.groupBox_LicenseMessage);
            this.Controls.Add(this.label_NewLicense_Title);
            this.Controls.Add(this.groupBox_ActiveLicenses);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tabControl_Activation);
            this.Name = "LicenseLocalPage";
            this.Size = new System.Drawing.Size(609, 596);
            this.groupBox_LicenseMessage.ResumeLayout(false);
            this.groupBox_ActiveLicenses.ResumeLayout(false);
            this.groupBox_ActiveLicenses.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_ActiveLicenses)).EndInit();
            this.tabControl_Activation.ResumeLayout(false);
            this.tabPage_Internet.ResumeLayout(false);
            this.tabPage_Internet.PerformLayout();
            this.tabPage_Manual.ResumeLayout(false);
            this.tabPage_Manual.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource_ActiveLicenses)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
