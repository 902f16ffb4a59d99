/*
 * Lets a user edit one camera's PTZ presets and preset tours, drive the camera live, and watch its
 * stream next to the editors. ActivatePage fills three binding lists from ConfigurableObject:
 * presets, tours, and the preset entries of the selected tour. Grid selection changes then rebind
 * the tour-preset grid and run a chain of button-state checks. Preset create, rename, delete and
 * call, and every pan, tilt and zoom move, go straight to the camera's server through a fresh
 * client per action; authType and statisticsReportLastVersion, set by getSettings, choose between
 * the token and basic call variants. SavePage writes the tour list back, and PlayerStop releases
 * the native RTSP player whenever the page is hidden, deactivated or finalized.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Drawing;
using SymConfig;
using SymCamera;
using System.Net.Http;
using QUARIRIA.ZallaRio.PTZTours;
using WaveVMSApi;

namespace QUARIRIA.ZallaRio.ConfigPages
{
    /// <summary>
    /// Configuration page for the PTZ tours tab of a camera.
    /// </summary>
	[Guid("F4EE7626-786F-4209-9CB7-F59EE5E72171")]
    [ProgId("QUARIRIA.ZallaRio.ConfigPages.TourPage")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public partial class TourPage : ManagedControl
    {
        /// <summary>
        /// Column positions in TourList as the designer adds them: description is 0, auto-resume
        /// check box 1, resume wait time 2, default-tour check box 3. These must move if the column
        /// order changes.
        /// </summary>
        private const int AUTO_CONTINUE_COLUMN_INDEX = 1;
        private const int AUTO_CONTINUE_WAIT_TIMEOUT_COLUMN_INDEX = 2;
        private const int DEFAULT_COLUMN_INDEX = 3;

        /// <summary>
        /// Tours shown in TourList through TourBindingSource; reloaded from ConfigurableObject on
        /// activation and written back item by item in SavePage.
        /// </summary>
        private BindingList<IPTZPresetTour> m_toursBindingList = new BindingList<IPTZPresetTour>();
        /// <summary>
        /// Camera presets shown in PresetList; PresetBindingSource is only pointed at this list
        /// once presets or tours exist, so the grid stays empty before that.
        /// </summary>
        private BindingList<IPTZPresetData> m_presetItemList = new BindingList<IPTZPresetData>();
        private BindingList<IPTZTourPresetDataEx> m_tourPresetList = new BindingList<IPTZTourPresetDataEx>();



        /// <summary>
        /// Authentication scheme passed to every server client; getSettings resets it to "Bearer"
        /// and may switch it to "Basic", and each PTZ call branches on it.
        /// </summary>
        private string authType = "Bearer";

        /// <summary>
        /// Server version string parsed by getSettings; an empty or blank value makes the next PTZ
        /// action call getSettings again before building a client.
        /// </summary>
        private string statisticsReportLastVersion;

        /// <summary>
        /// Native live-stream player; null whenever no stream is open, which the size handlers and
        /// PlayerStop check before touching it.
        /// </summary>
        private RtspPlayer.RtspPlayerCS rtspPlayer = null;
        private bool firsttime = true;

        /// <summary>
        /// True only between ActivatePage finishing and DeactivatePage; SavePage uses it to decide
        /// whether the grids hold the data to save or it must reload from the object.
        /// </summary>
        private bool m_pageActivated = false;
        /// <summary>
        /// Last image size reported by the player; zero means unknown, and UpdateFrameSize then
        /// fits the video box to the group box instead of to the image.
        /// </summary>
        private int m_nImageWidth = 0;
        private int m_nImageHeight = 0;
        /// <summary>
        /// When false, UpdateFrameSize ignores the image size; nothing in this class changes it
        /// from true.
        /// </summary>
        private bool m_bAspectRatio = true;

        public TourPage()
            : base(Resources.PTZToursTab)
        {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            m_configPageId = "2";
            DebugLog("Constructor: DesignMode" + DesignMode.ToString());
            InitializeComponent();

            if(!this.DesignMode)
            {
                // Replaces the element types the designer assigned, so the preset grids start
                // empty at run time and only the tour grid is bound to live data.
                PresetBindingSource.DataSource = null;
                TourPresetDataBindingSource.DataSource = null;
                TourBindingSource.DataSource = m_toursBindingList;
            }

            // Each move button sends a continuous move on MouseDown and a zero-speed move on
            // MouseUp, so the camera moves only while the button is held.
            Btn_PTZ_Up.MouseDown += Btn_PTZ_Up_MouseDown;
            Btn_PTZ_Up.MouseUp += Btn_PTZ_Up_MouseUp;
            Btn_PTZ_Left.MouseDown += Btn_PTZ_Left_MouseDown;
            Btn_PTZ_Left.MouseUp += Btn_PTZ_Left_MouseUp;
            Btn_PTZ_Right.MouseDown += Btn_PTZ_Right_MouseDown;
            Btn_PTZ_Right.MouseUp += Btn_PTZ_Right_MouseUp;
            Btn_PTZ_Down.MouseDown += Btn_PTZ_Down_MouseDown;
            Btn_PTZ_Down.MouseUp += Btn_PTZ_Down_MouseUp;
            Btn_PTZ_ZoomIn.MouseDown += Btn_PTZ_ZoomIn_MouseDown;
            Btn_PTZ_ZoomIn.MouseUp += Btn_PTZ_ZoomIn_MouseUp;
            Btn_PTZ_ZoomOut.MouseDown += Btn_PTZ_ZoomOut_MouseDown;
            Btn_PTZ_ZoomOut.MouseUp += Btn_PTZ_ZoomOut_MouseUp;

            Btn_PTZ_PresetSet.Click += Btn_PTZ_PresetSet_Click;
            Btn_PTZ_PresetDelete.Click += Btn_PTZ_PresetDelete_Click;
            Btn_PTZ_PresetNew.Click += Btn_PTZ_PresetNew_Click;


            // With the TrackBar's default Maximum of 10 left unchanged by the designer, this start
            // value gives a speed ratio of 5 / 10 = 0.5 in the move handlers.
            trackBar_PTZ_Speed.Value = 5;

            Btn_PTZ_PresetCall.Click += Btn_PTZ_PresetCall_Click;
            PresetList.SelectionChanged += PresetList_SelectionChanged;

            btnDelete.Click += BtnDelete_Click;
            btnAdd.Click += BtnAdd_Click;
            btnMoveDown.Click += BtnMoveDown_Click;
            btnMoveUp.Click += BtnMoveUp_Click;
            btnMoveLeft.Click += BtnMoveLeft_Click;
            btnMoveRight.Click += BtnMoveRight_Click;

            this.SizeChanged += TourPage_SizeChanged;
            groupBox_Video.SizeChanged += GroupBox_Video_SizeChanged;

            // Hiding the page, for example when another tab is shown, stops the stream even if
            // DeactivatePage does not run.
            this.VisibleChanged += TourPage_VisibleChanged;
        }

        private void TourPage_VisibleChanged(object sender, EventArgs e)
        {
            DebugLog("TourPage_VisibleChanged(" + Visible.ToString() + ")");
            if (!Visible)
            {
                PlayerStop();
            }
        }

        /// <summary>
        /// Tears the player down in a fixed order: close the media, disconnect, destroy the viewer,
        /// destroy the player, then dispose. Setting the field to null afterwards makes further
        /// calls do nothing, so it is fine to call from several paths.
        /// </summary>
        private void PlayerStop()
        {
            if (rtspPlayer != null)
            {
                rtspPlayer.MediaClose();
                rtspPlayer.Disconnect();
                rtspPlayer.ViewerDestory();
                rtspPlayer.PlayerDestroy();
                rtspPlayer.Dispose();
            }
            rtspPlayer = null;
        }

        /// <summary>
        /// The finalizer stops the player as a last resort; it runs on the finalizer thread, not
        /// the UI thread.
        /// </summary>
        ~TourPage()
        {
            DebugLog("~TourPage");
            PlayerStop();
        }

        /// <summary>
        /// Appends a new tour entry wrapping each selected preset to the selected tour's preset
        /// list. Nothing checks for repeats, so the same preset can appear in a tour more than
        /// once; nothing happens if no tour list is bound.
        /// </summary>
        private void BtnMoveRight_Click(object sender, EventArgs e)
        {
            if (PresetList.SelectedRows != null && PresetList.SelectedRows.Count > 0)
            {
                BindingList<IPTZTourPresetDataEx> tourPresetList = this.TourPresetDataBindingSource.DataSource as BindingList<IPTZTourPresetDataEx>;
                if (tourPresetList!=null)
                {
                    // The loop runs from the last selected row back to the first.
                    for (int i = PresetList.SelectedRows.Count - 1; i > -1; i--)
                    {
                        IPTZPresetData pTZPresetData = PresetList.SelectedRows[i].DataBoundItem as IPTZPresetData;
                        tourPresetList.Add(new PTZTourPresetData(pTZPresetData));
                    }
                    CheckPresetButtonState();
                }
            }
        }

        /// <summary>
        /// Removing a row from this data-bound grid takes its item out of the bound tour-preset
        /// list as well; the loop runs backwards because removal shrinks SelectedRows.
        /// </summary>
        private void BtnMoveLeft_Click(object sender, EventArgs e)
        {
            if (TourPresetList.SelectedRows != null && TourPresetList.SelectedRows.Count > 0)
            {
                for (int i = TourPresetList.SelectedRows.Count - 1; i > -1; i--)
                {
                    TourPresetList.Rows.Remove(TourPresetList.SelectedRows[i]);
                }
                CheckTourPresetButtonState();
            }
        }

        /// <summary>
        /// Moves the first selected tour entry one place up by removing it and reinserting it; for
        /// example an entry at index 2 goes to index 1. An entry already at index 0 stays put.
        /// </summary>
        private void BtnMoveUp_Click(object sender, EventArgs e)
        {
            if (TourPresetList.SelectedRows != null && TourPresetList.SelectedRows.Count > 0)
            {
                BindingList<IPTZTourPresetDataEx> tourPresetList = TourPresetDataBindingSource.DataSource as BindingList<IPTZTourPresetDataEx>;
                if (tourPresetList != null)
                {
                    IPTZTourPresetDataEx pTZTourPresetData = TourPresetList.SelectedRows[0].DataBoundItem as IPTZTourPresetDataEx;
                    int index = tourPresetList.IndexOf(pTZTourPresetData);
                    if (index > 0)
                    {
                        tourPresetList.RemoveAt(index);
                        tourPresetList.Insert(index - 1, pTZTourPresetData);

                        // Selecting cell 0 of the moved row selects the whole row because the grid
                        // uses full-row selection, so the entry stays selected and the up/down
                        // button states follow it.
                        TourPresetList.ClearSelection();
                        TourPresetList.Rows[index - 1].Cells[0].Selected = true;
                    }
                    CheckTourPresetButtonState();
                }
            }                
        }

        /// <summary>
        /// Mirror of BtnMoveUp_Click: the entry at index i goes to i + 1 unless it is already last.
        /// </summary>
        private void BtnMoveDown_Click(object sender, EventArgs e)
        {
            if (TourPresetList.SelectedRows != null && TourPresetList.SelectedRows.Count > 0)
            {
                BindingList<IPTZTourPresetDataEx> tourPresetList = TourPresetDataBindingSource.DataSource as BindingList<IPTZTourPresetDataEx>;
                if (tourPresetList != null)
                {
                    IPTZTourPresetDataEx pTZTourPresetData = TourPresetList.SelectedRows[0].DataBoundItem as IPTZTourPresetDataEx;
                    int index = tourPresetList.IndexOf(pTZTourPresetData);
                    if (index < tourPresetList.Count - 1)
                    {
                        tourPresetList.RemoveAt(index);
                        tourPresetList.Insert(index + 1, pTZTourPresetData);

                        TourPresetList.ClearSelection();
                        TourPresetList.Rows[index + 1].Cells[0].Selected = true;
                    }
                    CheckTourPresetButtonState();
                }
            }
        }

        /// <summary>
        /// Shows the add dialog with the descriptions of the existing tours and, on OK, builds a
        /// new tour from its answers. The wait time is stored only when auto-resume is chosen,
        /// otherwise 0. The first tour ever added is always the default regardless of the dialog.
        /// </summary>
        private void BtnAdd_Click(object sender, EventArgs e)
        {
            using (AddTourItemUI addDialog = new AddTourItemUI(m_toursBindingList.ToList().Select(tour => tour.Description).ToList<string>()))

            {
                if (DialogResult.OK == addDialog.ShowDialog())
                {
                    IPTZPresetTour presetTour = new PTZPresetTour()
                    {
                        AutoRestart = addDialog.AutoStart,
                        AutoRestartDwell = addDialog.AutoStart ? addDialog.WaitTime : 0,
                        DefaultTour = m_toursBindingList.Count > 0 ? addDialog.DefaultTour : true,
                        Description = addDialog.Description
                    };
                    m_toursBindingList.Add(presetTour);

                    // Keeps a single default tour: the new default clears the flag on every other
                    // tour.
                    if (presetTour.DefaultTour)
                    {
                        foreach (var item in m_toursBindingList)
                        {
                            if (item != presetTour)
                            {
                                item.DefaultTour = false;
                            }
                        }
                    }

                    // Selects the new row and then calls the selection handler directly, so the
                    // tour-preset grid shows the new tour's empty list.
                    ReselectTour(presetTour);
                    TourList_SelectionChanged(null, null);

                    // The first tour added also makes the preset grid show presets, since it
                    // starts unbound.
                    if (PresetBindingSource.DataSource == null)
                    {
                        PresetBindingSource.DataSource = m_presetItemList;
                    }

                    CheckTourButtonState();
                }
            }
        }

        /// <summary>
        /// Removes the first selected tour, then fixes up the default flag and moves the selection
        /// to the first remaining tour. When no tours remain, both preset grids are unbound, so
        /// presets cannot be added to a tour that does not exist.
        /// </summary>
        private void BtnDelete_Click(object sender, EventArgs e)
        {
            IPTZPresetTour presetTour = null;
            if (TourList.SelectedRows != null && TourList.SelectedRows.Count > 0)
            {
                presetTour = TourList.SelectedRows[0].DataBoundItem as IPTZPresetTour;
                if (presetTour != null)
                {                    
                    m_toursBindingList.Remove(presetTour);
                }
            }

            // AssignDefaultTour works from the grid's current row, so after a removal it may make
            // that row the default if no single default is left.
            AssignDefaultTour();

            if (m_toursBindingList != null && m_toursBindingList.Count>0)
            {
                ReselectTour(m_toursBindingList[0]);

                if (this.PresetBindingSource.DataSource == null)
                {
                    this.PresetBindingSource.DataSource = m_presetItemList;
                }

            }
            else
            {
                TourPresetDataBindingSource.DataSource = null;
                PresetBindingSource.DataSource = null;
            }

            CheckTourButtonState();
        }

        /// <summary>
        /// Start of a chain: this method sets add and delete, then calls CheckPresetButtonState,
        /// which calls CheckTourPresetButtonState. Calling it therefore refreshes every tour and
        /// preset button. Delete needs a selected tour; add is always on.
        /// </summary>
        private void CheckTourButtonState()
        {
            DebugLog("CheckTourButtonState");
            btnAdd.Enabled = true;
            if (TourList.SelectedRows != null && TourList.SelectedRows.Count > 0)
            {
                this.btnDelete.Enabled = true;
            }
            else
            {
                btnDelete.Enabled = false;
            }

            CheckPresetButtonState();
        }

        /// <summary>
        /// Adding presets to a tour needs both a selected tour and a selected preset; removing
        /// needs only a selected tour entry, which is why btnMoveLeft gets the same test in both
        /// branches.
        /// </summary>
        private void CheckPresetButtonState()
        {
            DebugLog("CheckPresetButtonState");
            if (TourList.SelectedRows != null && TourList.SelectedRows.Count > 0 && PresetList.SelectedRows != null && PresetList.SelectedRows.Count > 0)
            {
                btnMoveRight.Enabled = true;

                if (TourPresetList.SelectedRows != null && TourPresetList.SelectedRows.Count > 0)
                {
                    btnMoveLeft.Enabled = true;
                }
                else
                {
                    btnMoveLeft.Enabled = false;
                }
            }
            else
            {
                btnMoveRight.Enabled = false;
                if (TourPresetList.SelectedRows != null && TourPresetList.SelectedRows.Count > 0)
                {
                    btnMoveLeft.Enabled = true;
                }
                else
                {
                    btnMoveLeft.Enabled = false;
                }

            }

            CheckTourPresetButtonState();
        }

        /// <summary>
        /// Up and down depend on where the first selected entry sits in the bound list: index 0
        /// disables up, the last index disables down, any index in between enables both. Without a
        /// selected tour, entry or bound list, both are off.
        /// </summary>
        private void CheckTourPresetButtonState()
        {
            DebugLog("CheckTourPresetButtonState");
            BindingList<IPTZTourPresetDataEx> tourPresetList = this.TourPresetDataBindingSource.DataSource as BindingList<IPTZTourPresetDataEx>;

            if (this.TourList.SelectedRows != null && this.TourList.SelectedRows.Count > 0 &&
                this.TourPresetList.SelectedRows != null && this.TourPresetList.SelectedRows.Count > 0 &&
                tourPresetList != null)
            {
                IPTZTourPresetDataEx pTZTourPresetData = TourPresetList.SelectedRows[0].DataBoundItem as IPTZTourPresetDataEx;
                int index = tourPresetList.IndexOf(pTZTourPresetData);

                if (index == 0)
                {
                    this.btnMoveUp.Enabled = false;
                    this.btnMoveDown.Enabled = true;
                }
                else if (index == tourPresetList.Count - 1)
                {
                    this.btnMoveUp.Enabled = true;
                    this.btnMoveDown.Enabled = false;
                }
                else
                {
                    this.btnMoveUp.Enabled = true;
                    this.btnMoveDown.Enabled = true;
                }
            }
            else
            {
                this.btnMoveUp.Enabled = false;
                this.btnMoveDown.Enabled = false;
            }
        }

        /// <summary>
        /// Copies the selected preset's description into the name box, which is what
        /// Btn_PTZ_PresetSet_Click uses as the new name when renaming; an empty selection clears
        /// the box.
        /// </summary>
        private void PresetList_SelectionChanged(object sender, EventArgs e)
        {
            if (PresetList.SelectedRows != null && PresetList.SelectedRows.Count > 0)
            {
                PTZPresetData pTZPresetData = (PTZPresetData)(PresetList.SelectedRows[0].DataBoundItem as IPTZPresetData);
                textBox_PTZ_PresetName.Text = pTZPresetData.Description;
            }
            else
            {
                textBox_PTZ_PresetName.Text = "";
            }
        }

        /// <summary>
        /// Sends the camera to the selected preset. The server version is looked up first if
        /// unknown, then the token or basic variant is called according to authType; a non-zero
        /// Error is shown to the user and nothing else changes.
        /// </summary>
        private void Btn_PTZ_PresetCall_Click(object sender, EventArgs e)
        {
            if (PresetList.SelectedRows != null && PresetList.SelectedRows.Count > 0)
            {
                PTZPresetData pTZPresetData = (PTZPresetData)(PresetList.SelectedRows[0].DataBoundItem as IPTZPresetData);
                IIPConnectionSettings ipconfiginfo = (IIPConnectionSettings)ConfigurableObject;
                WaveVMSApi.WaveServerAPIClient oClient;
                WaveVMSApi.WaveResult oRes;

                IVideoChannelProvider videoChannel = (IVideoChannelProvider)ConfigurableObject;

                if (string.IsNullOrWhiteSpace(statisticsReportLastVersion))
                {
                    getSettings(ipconfiginfo);
                }

                oClient = new WaveVMSApi.WaveServerAPIClient(ipconfiginfo.IPAddress, ipconfiginfo.Username, ipconfiginfo.Password, authType, "https");
                if (authType == "Bearer")
                {
                    oClient.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);
                    oClient.GetSessionTokenClient();
                    oRes = oClient.postActivatePresetPtz(videoChannel.VideoChannel.TrimBrackets(), pTZPresetData.PresetId, 1);
                    if (oRes.Error != 0)
                    {
                        MessageBox.Show(oRes.ErrorMessage);
                    }
                }
                else
                {
                    oRes = oClient.ActivatePresetPtz(videoChannel.VideoChannel.TrimBrackets(), pTZPresetData.PresetId, 1);
                    if (oRes.Error != 0)
                    {
                        MessageBox.Show(oRes.ErrorMessage);
                    }
                }

            }
        }

        /// <summary>
        /// Suggests a name for a new preset and clears the preset selection; with no selection, the
        /// next Set click creates a preset instead of renaming one.
        /// </summary>
        private void Btn_PTZ_PresetNew_Click(object sender, EventArgs e)
        {
            int number = NewPresetDataNumber();
            textBox_PTZ_PresetName.Text = "Preset " + number.ToString();

            PresetList.ClearSelection();
        }

        /// <summary>
        /// After a Yes confirmation, deletes the selected preset on the server and removes it from
        /// the local list only when the server reports no error. The name box and selection are
        /// cleared on every path, including when nothing was selected.
        /// </summary>
        private void Btn_PTZ_PresetDelete_Click(object sender, EventArgs e)
        {
            IIPConnectionSettings ipconfiginfo = (IIPConnectionSettings)ConfigurableObject;
            IVideoChannelProvider videoChannel = (IVideoChannelProvider)ConfigurableObject;
            if (PresetList.SelectedRows != null && PresetList.SelectedRows.Count > 0)
            {
                if (MessageBox.Show("Do you continue to delete a preset?", "Delete", MessageBoxButtons.YesNo) != DialogResult.Yes)
                {
                    return;
                }

                IPTZPresetData pTZPresetData = PresetList.SelectedRows[0].DataBoundItem as IPTZPresetData;
                PTZPresetData data = (PTZPresetData)pTZPresetData;

                WaveVMSApi.WaveServerAPIClient oClient;
                WaveVMSApi.WaveResult oRes;

                if (string.IsNullOrWhiteSpace(statisticsReportLastVersion))
                {
                    getSettings(ipconfiginfo);
                }
                oClient = new WaveVMSApi.WaveServerAPIClient(ipconfiginfo.IPAddress, ipconfiginfo.Username, ipconfiginfo.Password, authType, "https");
                if (authType == "Bearer")
                {
                    oClient.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);
                    oClient.GetSessionTokenClient();
                    oRes = oClient.postRemovePresetPtz(videoChannel.VideoChannel.TrimBrackets(), data.PresetId);
                    if (oRes.Error != 0)
                    {
                        MessageBox.Show(oRes.ErrorMessage);
                    }
                    else
                    {
                        m_presetItemList.Remove(pTZPresetData);
                        PresetList.Refresh();
                    }
                }
                else
                {
                    oRes = oClient.RemovePresetPtz(videoChannel.VideoChannel.TrimBrackets(), data.PresetId);
                    if (oRes.Error != 0)
                    {
                        MessageBox.Show(oRes.ErrorMessage);
                    }
                    else
                    {
                        m_presetItemList.Remove(pTZPresetData);
                        PresetList.Refresh();
                    }
                }
            }
            textBox_PTZ_PresetName.Text = "";
            PresetList.ClearSelection();
            PresetList.Refresh();
        }

        /// <summary>
        /// Returns one more than the largest numeric PresetData among the loaded presets, counting
        /// values that do not parse as 0. For example "1", "3" and "abc" give max(1, 3, 0) + 1 = 4;
        /// an empty list gives 1.
        /// </summary>
        private int NewPresetDataNumber()
        {
            int number = 1;
            if (m_presetItemList.Count > 0)
            {
                number = m_presetItemList.Max(x =>
                {
                    int presetNumber;
                    return int.TryParse(x.PresetData, out presetNumber) ? presetNumber : 0;
                }) + 1;
            }
            return number;
        }

        /// <summary>
        /// Creates or renames a preset on the server from the trimmed name in the box. With no
        /// preset selected it creates one; with a preset selected and a tour-preset list bound it
        /// renames that preset; with a selection but no such list it creates one. The local list
        /// changes only after the server call succeeds.
        /// </summary>
        private void Btn_PTZ_PresetSet_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(textBox_PTZ_PresetName.Text))
            {
                MessageBox.Show("The preset name is empty.");
                return;
            }
            IIPConnectionSettings ipconfiginfo = (IIPConnectionSettings)ConfigurableObject;
            IVideoChannelProvider videoChannel = (IVideoChannelProvider)ConfigurableObject;

            if (string.IsNullOrWhiteSpace(statisticsReportLastVersion))
            {
                getSettings(ipconfiginfo);
            }
            string presetname = textBox_PTZ_PresetName.Text.Trim();
            if (PresetList.SelectedRows == null || PresetList.SelectedRows.Count == 0)

            {
                // Names are compared case-insensitively, so "Door" and "DOOR" count as the same
                // preset name.
                if (m_presetItemList.FirstOrDefault(x => x.Description.ToUpper() == presetname.ToUpper()) != null)
                {
                    MessageBox.Show("The preset name exists already.");
                    return;
                }

                // A fresh GUID serves as both the server preset id and the local UniqueReference,
                // which RefreshTourPresets later uses to match tour entries back to presets.
                Guid presetId = Guid.NewGuid();

                WaveVMSApi.WaveServerAPIClient oClient;
                oClient = new WaveVMSApi.WaveServerAPIClient(ipconfiginfo.IPAddress, ipconfiginfo.Username, ipconfiginfo.Password, authType, "https");
                if (authType == "Bearer")
                {
                    oClient.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);
                    oClient.GetSessionTokenClient();
                    WaveVMSApi.WaveResult oRes = oClient.postCreatePresetPtz(videoChannel.VideoChannel.TrimBrackets(), presetId.ToString(), presetname);
                    if (oRes.Error != 0)
                    {
                        MessageBox.Show(oRes.ErrorMessage);
                        return;
                    }
                    // The number is taken after the server call succeeds, so it is one above the
                    // current highest numeric PresetData.
                    PTZPresetData pTZPresetData1 = new PTZPresetData(presetname, NewPresetDataNumber());
                    pTZPresetData1.PresetId = presetId.ToString();
                    pTZPresetData1.UniqueReference = presetId.ToString();

                    m_presetItemList.Add(pTZPresetData1);
                    PresetList.Refresh();
                }
                else
                {
                    WaveVMSApi.WaveResult oRes = oClient.CreatePresetPtz(videoChannel.VideoChannel.TrimBrackets(), presetId.ToString(), presetname);
                    if (oRes.Error != 0)
                    {
                        MessageBox.Show(oRes.ErrorMessage);
                        return;
                    }
                    PTZPresetData pTZPresetData2 = new PTZPresetData(presetname, NewPresetDataNumber());
                    pTZPresetData2.PresetId = presetId.ToString();
                    pTZPresetData2.UniqueReference = presetId.ToString();

                    m_presetItemList.Add(pTZPresetData2);
                    PresetList.Refresh();
                }
            }
            else
            {

                if (TourPresetDataBindingSource.DataSource is BindingList<IPTZTourPresetDataEx> && PresetList.SelectedRows != null && PresetList.SelectedRows.Count > 0)
                {
                    IPTZPresetData pTZPreset = PresetList.SelectedRows[0].DataBoundItem as IPTZPresetData;
                    // Here a name clash is allowed only with the selected preset itself, so a
                    // rename that only changes case or keeps the same name still passes.
                    IPTZPresetData existingPreset = m_presetItemList.FirstOrDefault(x => x.Description.ToUpper() == presetname.ToUpper());
                    if (existingPreset != null && existingPreset != pTZPreset)
                    {
                        MessageBox.Show("THe preset name exists already.");
                        return;
                    }

                    PTZPresetData data = (PTZPresetData)pTZPreset;

                    WaveVMSApi.WaveServerAPIClient oClient;
                    WaveVMSApi.WaveResult oRes;

                    if (string.IsNullOrWhiteSpace(statisticsReportLastVersion))
                    {
                        getSettings(ipconfiginfo);
                    }
                    oClient = new WaveVMSApi.WaveServerAPIClient(ipconfiginfo.IPAddress, ipconfiginfo.Username, ipconfiginfo.Password, authType, "https");
                    if (authType == "Bearer")
                    {
                        oClient.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);
                        oClient.GetSessionTokenClient();
                        oRes = oClient.postUpdatePresetPtz(videoChannel.VideoChannel.TrimBrackets(), data.PresetId, presetname);
                        if (oRes.Error != 0)
                        {
                            MessageBox.Show(oRes.ErrorMessage);
                            return;
                        }
                        // Only the description changes locally; PresetId and UniqueReference stay
                        // the same, so tour entries still point at this preset.
                        data.Description = presetname;

                        PresetList.Refresh();
                    }
                    else
                    {
                        oRes = oClient.UpdatePresetPtz(videoChannel.VideoChannel.TrimBrackets(), data.PresetId, presetname);
                        if (oRes.Error != 0)
                        {
                            MessageBox.Show(oRes.ErrorMessage);
                            return;
                        }
                        data.Description = presetname;

                        PresetList.Refresh();
                    }
                }
                else
                {

                    // Same creation path as when nothing is selected, used when a preset row is
                    // selected but no tour-preset list is bound.
                    Guid presetId = Guid.NewGuid();

                    WaveVMSApi.WaveServerAPIClient oClient;
                    oClient = new WaveVMSApi.WaveServerAPIClient(ipconfiginfo.IPAddress, ipconfiginfo.Username, ipconfiginfo.Password, authType, "https");
                    if (authType == "Bearer")
                    {
                        oClient.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);
                        oClient.GetSessionTokenClient();
                        WaveVMSApi.WaveResult oRes = oClient.postCreatePresetPtz(videoChannel.VideoChannel.TrimBrackets(), presetId.ToString(), presetname);
                        if (oRes.Error != 0)
                        {
                            MessageBox.Show(oRes.ErrorMessage);
                            return;
                        }
                        PTZPresetData pTZPresetData1 = new PTZPresetData(presetname, NewPresetDataNumber());
                        pTZPresetData1.PresetId = presetId.ToString();
                        pTZPresetData1.UniqueReference = presetId.ToString();

                        m_presetItemList.Add(pTZPresetData1);
                        PresetList.Refresh();
                    }
                    else
                    {
                        WaveVMSApi.WaveResult oRes = oClient.CreatePresetPtz(videoChannel.VideoChannel.TrimBrackets(), presetId.ToString(), presetname);
                        if (oRes.Error != 0)
                        {
                            MessageBox.Show(oRes.ErrorMessage);
                            return;
                        }

                        PTZPresetData pTZPresetData2 = new PTZPresetData(presetname, NewPresetDataNumber());
                        pTZPresetData2.PresetId = presetId.ToString();
                        pTZPresetData2.UniqueReference = presetId.ToString();

                        m_presetItemList.Add(pTZPresetData2);
                        PresetList.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Releasing any move button sends zero speeds on all three axes, which stops the
        /// continuous move; the directions passed with zero speed do not change the result.
        /// </summary>
        private void Btn_PTZ_ZoomOut_MouseUp(object sender, MouseEventArgs e)
        {
            TiltDirectionEnum vertDir = TiltDirectionEnum.PTZ_TILT_UP;
            PanDirectionEnum horDir = PanDirectionEnum.PTZ_PAN_LEFT;
            ZoomDirectionEnum zoomDir = ZoomDirectionEnum.PTZ_ZOOM_IN;
            PanTiltZoom(0.0f, horDir, 0.0f, vertDir, 0.0f, zoomDir);
        }

        private void Btn_PTZ_ZoomOut_MouseDown(object sender, MouseEventArgs e)
        {
            TiltDirectionEnum vertDir = TiltDirectionEnum.PTZ_TILT_UP;
            PanDirectionEnum horDir = PanDirectionEnum.PTZ_PAN_LEFT;
            ZoomDirectionEnum zoomDir = ZoomDirectionEnum.PTZ_ZOOM_OUT;
            // Speed is the slider position as a fraction of its maximum, between 0 and 1; the
            // direction becomes a sign later in PanTiltZoom.
            double speed = (double)trackBar_PTZ_Speed.Value / (double)trackBar_PTZ_Speed.Maximum;
            PanTiltZoom(0.0f, horDir, 0.0f, vertDir, speed, zoomDir);
        }

        private void Btn_PTZ_ZoomIn_MouseUp(object sender, MouseEventArgs e)
        {
            TiltDirectionEnum vertDir = TiltDirectionEnum.PTZ_TILT_UP;
            PanDirectionEnum horDir = PanDirectionEnum.PTZ_PAN_LEFT;
            ZoomDirectionEnum zoomDir = ZoomDirectionEnum.PTZ_ZOOM_IN;
            PanTiltZoom(0.0f, horDir, 0.0f, vertDir, 0.0f, zoomDir);
        }

        private void Btn_PTZ_ZoomIn_MouseDown(object sender, MouseEventArgs e)
        {
            TiltDirectionEnum vertDir = TiltDirectionEnum.PTZ_TILT_UP;
            PanDirectionEnum horDir = PanDirectionEnum.PTZ_PAN_LEFT;
            ZoomDirectionEnum zoomDir = ZoomDirectionEnum.PTZ_ZOOM_IN;
            double speed = (double)trackBar_PTZ_Speed.Value / (double)trackBar_PTZ_Speed.Maximum;
            PanTiltZoom(0.0f, horDir, 0.0f, vertDir, speed, zoomDir);
        }

        private void Btn_PTZ_Right_MouseUp(object sender, MouseEventArgs e)
        {
            TiltDirectionEnum vertDir = TiltDirectionEnum.PTZ_TILT_UP;
            PanDirectionEnum horDir = PanDirectionEnum.PTZ_PAN_LEFT;
            ZoomDirectionEnum zoomDir = ZoomDirectionEnum.PTZ_ZOOM_IN;
            PanTiltZoom(0.0f, horDir, 0.0f, vertDir, 0.0f, zoomDir);
        }

        /// <summary>
        /// Only the pan speed is non-zero, so the tilt direction passed here does not affect the
        /// move.
        /// </summary>
        private void Btn_PTZ_Right_MouseDown(object sender, MouseEventArgs e)
        {
            TiltDirectionEnum vertDir = TiltDirectionEnum.PTZ_TILT_DOWN;
            PanDirectionEnum horDir = PanDirectionEnum.PTZ_PAN_RIGHT;
            ZoomDirectionEnum zoomDir = ZoomDirectionEnum.PTZ_ZOOM_IN;
            double speed = (double)trackBar_PTZ_Speed.Value / (double)trackBar_PTZ_Speed.Maximum;
            PanTiltZoom(speed, horDir, 0.0f, vertDir, 0.0f, zoomDir);
        }

        private void Btn_PTZ_Left_MouseUp(object sender, MouseEventArgs e)
        {
            TiltDirectionEnum vertDir = TiltDirectionEnum.PTZ_TILT_UP;
            PanDirectionEnum horDir = PanDirectionEnum.PTZ_PAN_LEFT;
            ZoomDirectionEnum zoomDir = ZoomDirectionEnum.PTZ_ZOOM_IN;
            PanTiltZoom(0.0f, horDir, 0.0f, vertDir, 0.0f, zoomDir);
        }

        private void Btn_PTZ_Left_MouseDown(object sender, MouseEventArgs e)
        {
            TiltDirectionEnum vertDir = TiltDirectionEnum.PTZ_TILT_DOWN;
            PanDirectionEnum horDir = PanDirectionEnum.PTZ_PAN_LEFT;
            ZoomDirectionEnum zoomDir = ZoomDirectionEnum.PTZ_ZOOM_IN;
            double speed = (double)trackBar_PTZ_Speed.Value / (double)trackBar_PTZ_Speed.Maximum;
            PanTiltZoom(speed, horDir, 0.0f, vertDir, 0.0f, zoomDir);
        }

        private void Btn_PTZ_Down_MouseUp(object sender, MouseEventArgs e)
        {
            TiltDirectionEnum vertDir = TiltDirectionEnum.PTZ_TILT_UP;
            PanDirectionEnum horDir = PanDirectionEnum.PTZ_PAN_LEFT;
            ZoomDirectionEnum zoomDir = ZoomDirectionEnum.PTZ_ZOOM_IN;
            PanTiltZoom(0.0f, horDir, 0.0f, vertDir, 0.0f, zoomDir);
        }

        /// <summary>
        /// Only tilt is non-zero; PTZ_TILT_DOWN makes PanTiltZoom negate it, so a slider at 5 of 10
        /// sends a tilt of -0.5.
        /// </summary>
        private void Btn_PTZ_Down_MouseDown(object sender, MouseEventArgs e)
        {
            TiltDirectionEnum vertDir = TiltDirectionEnum.PTZ_TILT_DOWN;
            PanDirectionEnum horDir = PanDirectionEnum.PTZ_PAN_LEFT;
            ZoomDirectionEnum zoomDir = ZoomDirectionEnum.PTZ_ZOOM_IN;
            double speed = (double)trackBar_PTZ_Speed.Value / (double)trackBar_PTZ_Speed.Maximum;
            PanTiltZoom(0.0f, horDir, speed, vertDir, 0.0f, zoomDir);
        }

        private void Btn_PTZ_Up_MouseUp(object sender, MouseEventArgs e)
        {
            TiltDirectionEnum vertDir = TiltDirectionEnum.PTZ_TILT_UP;
            PanDirectionEnum horDir = PanDirectionEnum.PTZ_PAN_LEFT;
            ZoomDirectionEnum zoomDir = ZoomDirectionEnum.PTZ_ZOOM_IN;
            PanTiltZoom(0.0f, horDir, 0.0f, vertDir, 0.0f, zoomDir);
        }

        private void Btn_PTZ_Up_MouseDown(object sender, MouseEventArgs e)
        {
            TiltDirectionEnum vertDir = TiltDirectionEnum.PTZ_TILT_UP;
            PanDirectionEnum horDir = PanDirectionEnum.PTZ_PAN_LEFT;
            ZoomDirectionEnum zoomDir = ZoomDirectionEnum.PTZ_ZOOM_IN;
            double speed = (double)trackBar_PTZ_Speed.Value / (double)trackBar_PTZ_Speed.Maximum;
            PanTiltZoom(0.0f, horDir, speed, vertDir, 0.0f, zoomDir);
        }

        /// <summary>
        /// Turns each axis's ratio and direction into one signed speed: pan left, tilt down and
        /// zoom out are negative. For example pan 0.5 left gives -0.5, and zoom 0.5 in stays 0.5. A
        /// new client is built per call, and the server's reply is not checked here.
        /// </summary>
        private void PanTiltZoom(double panSpeedRatio, PanDirectionEnum panDirection, double tiltSpeedRatio, TiltDirectionEnum tiltDirection, double zoomSpeedRatio, ZoomDirectionEnum zoomDirection)
        {
            IIPConnectionSettings ipconfiginfo = (IIPConnectionSettings)ConfigurableObject;
            IVideoChannelProvider videoChannel = (IVideoChannelProvider)ConfigurableObject;


            double panSpeed = panSpeedRatio;
            if (panDirection == PanDirectionEnum.PTZ_PAN_LEFT)
            {
                panSpeed *= -1.0f;
            }

            double tiltSpeed = tiltSpeedRatio;
            if (tiltDirection == TiltDirectionEnum.PTZ_TILT_DOWN)
            {
                tiltSpeed *= -1.0f;
            }

            double zoomSpeed = zoomSpeedRatio;
            if (zoomDirection == ZoomDirectionEnum.PTZ_ZOOM_OUT)
            {
                zoomSpeed *= -1.0f;
            }

            if (string.IsNullOrWhiteSpace(statisticsReportLastVersion))
            {
                getSettings(ipconfiginfo);
            }

            WaveVMSApi.WaveServerAPIClient oClient;
            oClient = new WaveVMSApi.WaveServerAPIClient(ipconfiginfo.IPAddress, ipconfiginfo.Username, ipconfiginfo.Password, authType, "https");
            if (authType == "Bearer")
            {
                oClient.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);
                oClient.GetSessionTokenClient();
                oClient.postContinuousMovePtz(videoChannel.VideoChannel.TrimBrackets(), panSpeed, tiltSpeed, zoomSpeed);
            }
            else
            {
                oClient.ContinuousMovePtz(videoChannel.VideoChannel.TrimBrackets(), panSpeed, tiltSpeed, zoomSpeed);
            }
        }

        //
        // NOTE
        //
        // A lot of instructions on the web state that overriding dispose is the place to 
        // clean up your managed objects. Actually you want to detect a pending 'Close',
        // for a tabbed control then the 'Destroy handle' event is the one you use 
        // to clean up your resources. i.e. in the tabbed control this method, which is overridden
        // is the proper place to release the ConfigurableObject reference and possibly stop a
        // thread you spawned.
        //
        protected override void DestroyHandle()
        {
            // Only logs; the player is released in DeactivatePage, the visibility handler and the
            // finalizer rather than here.
            DebugLog("DestroyHandle");
            base.DestroyHandle();
        }

        /// <summary>
        /// Loads presets and tours from ConfigurableObject, binds the grids, then opens the live
        /// stream. The version and auth scheme are always looked up again here. The stream is
        /// attempted only when that lookup gave a version. The flag SavePage checks is set last.
        /// </summary>
        protected override void ActivatePage()
        {
            DebugLog("ActivatePage");

            base.ActivatePage();

            string videoChannel1 = "";

            IVideoChannelProvider videoChannel;
            IIPConnectionSettings ipconfiginfo;
            IStreamingMediaURL url;

            videoChannel = (IVideoChannelProvider)ConfigurableObject;
            ipconfiginfo = (IIPConnectionSettings)ConfigurableObject;
            url = (IStreamingMediaURL)ConfigurableObject;

            DebugLog("IVideoChannelProvider null: " + (videoChannel==null).ToString()); 
            if(videoChannel !=null)
            { 
                // The bracket-free channel id becomes the stream path below; it stays empty when
                // the object does not provide a channel.
                videoChannel1 = videoChannel.VideoChannel.TrimBrackets();
            }

            DebugLog("IIPConnectionSettings null: "+ (ipconfiginfo==null).ToString());

            LoadPresets();

            LoadPresetTours();

            // Presets are bound here only when some exist; otherwise the preset grid stays unbound
            // until a tour is added.
            if (PresetBindingSource.DataSource == null && m_presetItemList.Count>0)
            {
                this.PresetBindingSource.DataSource = m_presetItemList;
            }
            // Drops tour entries whose preset is no longer loaded and refreshes entry descriptions
            // before any tour is shown.
            RefreshTourPresets();

            CheckTourButtonState();

            getSettings(ipconfiginfo);

            if (!string.IsNullOrWhiteSpace(statisticsReportLastVersion))
            {
                string hostaddress = ipconfiginfo.IPAddress;
                string username = ipconfiginfo.Username;
                string password = ipconfiginfo.Password;
                // With token authentication, the player logs in with the session's authorization
                // value as the user name and an empty password. If getting the session fails, the
                // plain credentials are kept.
                if (authType == "Bearer")
                {
                    WaveVMSApi.WaveRESTClient oClient = new WaveVMSApi.WaveRESTClient(hostaddress, username, password, authType, "https");
                    oClient.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);
                    CreateSessionResult oRes = oClient.GetCreateSessionTokenClient();
                    if ((oRes.Error == 0) && (oRes.Response != null))
                    {
                        username = oClient.GetAuthorizationParam();
                        password = "";
                    }
                }

                // The viewer draws into pictureBox_Video; the player is created only after the
                // viewer succeeds, and the delegates are passed along with this control's handle.
                rtspPlayer = new RtspPlayer.RtspPlayerCS();
                RtspPlayer.fTypedefViewerEventCallback viewerCallback = new RtspPlayer.fTypedefViewerEventCallback(DoViewerEventCallback);

                if (!rtspPlayer.ViewerCreate(pictureBox_Video.Handle, this.pictureBox_Video.Handle, viewerCallback, this.Handle))
                {
                    DebugLog("Rtsp Player: ViewerCreate failed");
                }
                else
                {
                    RtspPlayer.fTypedefEventCallback callback = new RtspPlayer.fTypedefEventCallback(DoEventCallback);
                    var hostname = "";
                    int port = 443;
                    // The address may carry a port after a colon: "cam:8443" gives host "cam" and
                    // port 8443, while a bare host keeps port 443. A non-numeric port makes
                    // int.Parse throw.
                    var hosts = ipconfiginfo.IPAddress.Split(':');
                    if (hosts.Length == 1)
                        hostname = hosts[0];
                    else if (hosts.Length > 1)
                    {
                        hostname = hosts[0];
                        port = int.Parse(hosts[1]);
                    }

                    var streamType = string.Format("/{0}", videoChannel1);

                    if (rtspPlayer.PlayerCreate(callback, this.Handle))
                    {
                        // The same port is passed for both port arguments, and the stream path is
                        // "/" followed by the channel id.
                        rtspPlayer.ConnectionInfo_Set(hostname, port, port, username, password, streamType, authType);

                        var err = rtspPlayer.Connect();

                        if (err == RtspPlayer.XPlayerManagerError.PM_ERROR_NOERROR)
                        {
                            hostname += ":" + port.ToString();

                            err = rtspPlayer.LiveOpen();
                            DebugLog(string.Format("PlayLive LiveOpen ERR:{0}", err.ToString()));

                            // The image size read right after opening lets UpdateFrameSize below
                            // fit the video box to the stream's aspect ratio.
                            rtspPlayer.GetImageSize(ref m_nImageWidth, ref m_nImageHeight);
                        }
                        else
                        {
                            DebugLog(string.Format("PlayLive Connect ERR:{0}", err.ToString()));
                        }
                    }
                    else
                    {
                        DebugLog("PlayLive PlayerCreate failed");
                    }
                }
            }

            UpdateFrameSize();

            // Called directly so the tour-preset grid is bound to whatever tour row is selected
            // after the reload.
            TourList_SelectionChanged(null, null);

            m_pageActivated = true;
        }

        protected override void DeactivatePage()
        {
            // Cleared first so a SavePage during or after deactivation reloads from the object
            // instead of reading the grids.
            m_pageActivated = false;

            DebugLog("DeactivatePage");
            
            PlayerStop();

            base.DeactivatePage();
        }

        protected override void DebugLog(String txt)
        {
            // The hash code in eight hex digits tags each line, which separates log output from
            // several page instances.
            Trace.WriteLine(txt, "[TOURPage][" + GetHashCode().ToString("X8") + "]");
        }

        protected override void LoadPage()
        {
            DebugLog("LoadPage");
            base.LoadPage();
        }

        /// <summary>
        /// Rebuilds the preset list from the object's indexed presets; if the object does not
        /// provide them, the list stays empty.
        /// </summary>
        private void LoadPresets()
        {
            m_presetItemList.Clear();
            IPTZPresetSettings ptzSettings = (IPTZPresetSettings)ConfigurableObject;

            if (ptzSettings!=null)
            {
                DebugLog("LoadPresets not null");
                for (int i = 0; i < ptzSettings.PTZPresetDataCount; i++)
                {
                    m_presetItemList.Add(ptzSettings[i]);
                }
            }
            else
            {
                DebugLog("loadpresets ptzsettings null");
            }
        }

        /// <summary>
        /// Rebuilds the tour list from the object. The inner loop only logs each entry's preset
        /// details and changes no data; each tour is added whether or not it has entries.
        /// </summary>
        private void LoadPresetTours()
        {
            DebugLog("LoadPresetTours Enter");

            m_toursBindingList.Clear();


            IPTZPresetTours presetTours = (IPTZPresetTours)ConfigurableObject;
            if (presetTours != null)
            {
                for (int i = 0; i < presetTours.PTZPresetTourCount; i++)
                {
                    IPTZPresetTour presetTour = presetTours[i];

                    DebugLog(string.Format("Tour: {0} {1} ", presetTour.Description, presetTour.UniqueReference));

                    DebugLog("Preset Count: " + presetTour.PTZTourPresetDataCount.ToString());
                    if (presetTour.PTZTourPresetDataCount > 0)
                    {
                        for (int j = 0; j < presetTour.PTZTourPresetDataCount; j++)
                        {
                            IPTZTourPresetData item = presetTour[j];
                            PTZTourPresetData ptzpresetdata = (PTZTourPresetData)item;
                            if (ptzpresetdata == null)
                            {
                                DebugLog("Preset-null: " + item.PTZPresetData.Description);
                            }
                            else
                            {
                                PTZPresetData ptzpresetdata1 = (PTZPresetData)item.PTZPresetData;
                                if (ptzpresetdata1 == null)
                                {
                                    DebugLog("Preset: " + item.PTZPresetData.Description);
                                }
                                else
                                {
                                    DebugLog("Preset: " + ptzpresetdata1.Description + " ID: " + ptzpresetdata1.PresetId + " Uni: " + ptzpresetdata1.UniqueReference);
                                }
                            }
                        }
                    }
                    m_toursBindingList.Add(presetTours[i]);
                }
            }
            DebugLog("LoadPresetTours Leave");
        }

        /// <summary>
        /// When preset list has changed, change the corresponding preset list in the tours.
        /// </summary>
        private void RefreshTourPresets()
        {

            DebugLog("RefreshTourPresets");
            IPTZPresetTours presetTours = ConfigurableObject as IPTZPresetTours;
            if (presetTours != null)
            {
                // Keys are lower-cased UniqueReferences, so matching ignores case; two presets
                // whose references differ only by case make Dictionary.Add throw.
                Dictionary<string, IPTZPresetData> presetDatas = new Dictionary<string, IPTZPresetData>();
                foreach (IPTZPresetData item in m_presetItemList)
                {
                    presetDatas.Add(item.UniqueReference.ToLower(), item);
                }

                foreach (IPTZPresetTour item in m_toursBindingList)
                {
                    IPTZPresetTourEx presetTour = (IPTZPresetTourEx)item;
                    BindingList<IPTZTourPresetDataEx> tourPresetDataList = presetTour.GetTourPresetDataList();
                    if (tourPresetDataList!=null)
                    {
                        int i = 0;
                        // The index advances only when an entry is kept, because RemoveAt shifts
                        // the next entry into position i. For [A, X, B] with X unknown: A is kept
                        // (i = 1), X is removed (i stays 1), B is checked at 1, and the loop ends
                        // at i = 2.
                        while (i <tourPresetDataList.Count)
                        {
                            IPTZTourPresetDataEx tourPresetData = tourPresetDataList[i];
                            if (tourPresetData.PTZPresetData != null)
                            {
                                IPTZPresetData pTZPresetData;
                                if (!presetDatas.TryGetValue(tourPresetData.PTZPresetData.UniqueReference.ToLower(), out pTZPresetData))
                                {
                                    tourPresetDataList.RemoveAt(i);
                                }
                                else
                                {
                                    tourPresetData.Description = pTZPresetData.Description;
                                    i++;
                                }
                            }
                            else
                            {
                                tourPresetDataList.RemoveAt(i);
                            }
                        }
                    }
                }
            
            }
        }

        /// <summary>
        /// If the page was never activated, the lists are first loaded from the object so the save
        /// writes back the existing tours rather than empty ones. If it was, pending grid edits are
        /// committed so a value still being typed reaches the bound tour. The target's tours are
        /// then cleared and replaced in list order.
        /// </summary>
        protected override void SavePage(object configurableObject)
        {
            if (!m_pageActivated)
            {
                LoadPresets();
                LoadPresetTours();
                RefreshTourPresets();
            }
            else
            {
                if (TourList.IsCurrentCellDirty)
                {
                    TourList.CommitEdit(DataGridViewDataErrorContexts.CurrentCellChange);
                }

                if (TourPresetList.IsCurrentCellDirty)
                {
                    TourPresetList.CommitEdit(DataGridViewDataErrorContexts.CurrentCellChange);
                }                
            }

            IPTZPresetToursEx ptzPresetToursEx = configurableObject as IPTZPresetToursEx;
            if (ptzPresetToursEx!=null)
            {
                ptzPresetToursEx.ClearTours();
                foreach (IPTZPresetTour item in m_toursBindingList)
                {
                    ptzPresetToursEx.AddTour(item);
                }
            }

            base.SavePage(configurableObject);
        }

        #region Tours List Handling

        /// <summary>
        /// Clears the selection on every bound row and selects the rows whose UniqueReference
        /// matches, ignoring case. A null argument leaves the selection untouched.
        /// </summary>
        private void ReselectTour(IPTZPresetTour requiredPresetTour)
        {
            if (requiredPresetTour == null)
            {
                return;
            }

            foreach (DataGridViewRow row in this.TourList.Rows)
            {
                IPTZPresetTour preset = row.DataBoundItem as IPTZPresetTour;
                if (row != null && preset != null)
                {
                    row.Selected = false;
                    if (preset.UniqueReference.Equals(requiredPresetTour.UniqueReference, StringComparison.InvariantCultureIgnoreCase))
                    {
                        row.Selected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Check-box edits are committed at once, so CellValueChanged and the default-tour rule run
        /// on the click itself rather than when the user leaves the cell.
        /// </summary>
        private void TourList_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (TourList.IsCurrentCellDirty)
            {
                DataGridViewCell currentCell = TourList.CurrentCell;
                if (currentCell!=null)
                {
                    if (currentCell.ColumnIndex == DEFAULT_COLUMN_INDEX ||
                        currentCell.ColumnIndex == AUTO_CONTINUE_COLUMN_INDEX)
                    {
                        TourList.CommitEdit(DataGridViewDataErrorContexts.CurrentCellChange);
                    }
                }
            }
        }

        private void TourList_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            AssignDefaultTour();
        }

        /// <summary>
        /// Enforces one default tour whenever the number of defaults is not exactly one. Checking a
        /// second row leaves that row as the only default. Unchecking the only default sets it back
        /// to true. Nothing happens without a current row and cell.
        /// </summary>
        private void AssignDefaultTour()
        {
            DataGridViewRow currentRow = TourList.CurrentRow;
            DataGridViewCell currentCell = TourList.CurrentCell;
            if (currentRow != null && currentCell != null)
            {
                if (m_toursBindingList.ToList().Count(tour => tour.DefaultTour) != 1)
                {
                    IPTZPresetTour preset = currentRow.DataBoundItem as IPTZPresetTour;
                    if (preset != null)
                    {
                        // Uncheck the default tour indicator on all other rows
                        foreach (var item in m_toursBindingList)
                        {
                            if (preset != item)
                            {
                                item.DefaultTour = false;
                            }
                        }
                        // Force the current row to have the default tour indicator
                        preset.DefaultTour = true;
                    }
                }
            }
        }

        /// <summary>
        /// The resume wait time can only be edited while the tour's auto-resume box is checked;
        /// otherwise the edit is cancelled before it starts.
        /// </summary>
        private void TourList_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            DataGridViewRow currentRow = TourList.CurrentRow;
            if (currentRow != null)
            {
                if (e.ColumnIndex == AUTO_CONTINUE_WAIT_TIMEOUT_COLUMN_INDEX)
                {
                    IPTZPresetTour preset = currentRow.DataBoundItem as IPTZPresetTour;
                    if (preset != null)
                    {
                        e.Cancel = !preset.AutoRestart;
                    }
                }
            }
        }

        #endregion              
    

        /// <summary>
        /// Points the tour-preset grid at the selected tour's own entry list, so moves and removals
        /// there change that tour directly. With no selected row, the previous binding is kept.
        /// </summary>
        private void TourList_SelectionChanged(object sender, EventArgs e)
        {
            if (this.TourList.SelectedRows != null && this.TourList.SelectedRows.Count > 0)
            {
                DebugLog("TourList_SelectionChanged");
                IPTZPresetTourEx presetTourEx = TourList.SelectedRows[0].DataBoundItem as IPTZPresetTourEx;
                if (presetTourEx != null)
                {
                    TourPresetDataBindingSource.DataSource = presetTourEx.GetTourPresetDataList();
                }
             }
        }

        /// <summary>
        /// Recomputes the up/down buttons for the entry now selected in the tour-preset grid.
        /// </summary>
        private void TourPresetList_SelectionChanged(object sender, EventArgs e)
        {
            CheckTourPresetButtonState();
        }

        private void getSettings(IIPConnectionSettings iPConnectionSettings)
        {
            if (iPConnectionSettings == null) return;
            getSettings(iPConnectionSettings.IPAddress, iPConnectionSettings.Username, iPConnectionSettings.Password);
        }

        /// <summary>
        /// Asks the server's web home with token authentication and reads the version from the
        /// Server header. A major version of "4" switches authType to "Basic"; any other keeps
        /// "Bearer". On failure the version becomes empty, so the next PTZ action repeats this
        /// lookup.
        /// </summary>
        private void getSettings(string hostaddress, string username, string password)
        {
            authType = "Bearer";
            var oClient = new WaveVMSApi.WaveRESTClient(hostaddress, username, password, "Bearer", "https");
            WaveVMSApi.WaveResult oRes = oClient.getWebHome();
            if (oRes.Error == 0)
            {
                DebugLog("getSettings: " + oRes.Server);
                statisticsReportLastVersion = WaveVMSApi.Utility.GetVersionFromHeaderServer(oRes.Server);
                if (statisticsReportLastVersion.Split('.')[0] == "4")
                {
                    authType = "Basic";
                }

            }
            else
            {
                statisticsReportLastVersion = "";
                DebugLog("getSettings: " + oRes.Error.ToString() + ": " + oRes.ErrorMessage);
            }
        
        }

        private void getSettingsAsync(IIPConnectionSettings iPConnectionSettings)
        {
            if (iPConnectionSettings == null) return;
            getSettingsAsync(iPConnectionSettings.IPAddress, iPConnectionSettings.Username, iPConnectionSettings.Password);
        }

        /// <summary>
        /// Async variant of getSettings; since it returns void, callers cannot await it, and
        /// authType and the version change only when the response arrives.
        /// </summary>
        private async void getSettingsAsync(string hostaddress, string username, string password)
        {
            authType = "Bearer";
            var oClient = new WaveVMSApi.WaveRESTClient(hostaddress, username, password, "Bearer", "https");
            WaveVMSApi.WaveResult oRes = await oClient.getWebHomeAsync();
            if (oRes.Error == 0)
            {
                DebugLog("getSettingsAsync: " + oRes.Server);
                statisticsReportLastVersion = WaveVMSApi.Utility.GetVersionFromHeaderServer(oRes.Server);
                if (statisticsReportLastVersion.Split('.')[0] == "4")
                {
                    authType = "Basic";
                }

            }
            else
            {
                statisticsReportLastVersion = "";
                DebugLog("getSettingsAsync: " + oRes.Error.ToString() + ": " + oRes.ErrorMessage);
            }

        }

        /// <summary>
        /// Logs each player event by its enum name; events cause no other action.
        /// </summary>
        private void DoEventCallback(int eventType, int systemID, IntPtr eventParam, IntPtr pUserData)
        {
            RtspPlayer.PlayManagerEventType e = (RtspPlayer.PlayManagerEventType)eventType;
            DebugLog(string.Format("DoEventCallback({0})", e.ToString()));
        }

        private void DoViewerEventCallback(int eventType, int vieweID, IntPtr eventParam, IntPtr pUserData)
        {
        }


        #region Video frame layout
        /// <summary>
        /// On a page resize, the image size is refreshed from the player, or reset to zero when no
        /// player exists, before the video box is laid out again.
        /// </summary>
        private void TourPage_SizeChanged(object sender, EventArgs e)
        {
            DebugLog("TourPage_SizeChanged(" + Size.ToString() + ")");
            if (rtspPlayer != null)
            {
                rtspPlayer.GetImageSize(ref m_nImageWidth, ref m_nImageHeight);
                DebugLog("TourPage_SizeChanged " + string.Format("Image size: W={0} H={1}", m_nImageWidth, m_nImageHeight));
            }
            else
            {
                DebugLog("TourPage_SizeChanged ");
                m_nImageWidth = 0;
                m_nImageHeight = 0;
            }
            UpdateFrameSize();
        }

        /// <summary>
        /// Same handling as the page resize, for when only the video group box changes size.
        /// </summary>
        private void GroupBox_Video_SizeChanged(object sender, EventArgs e)
        {
            DebugLog("GroupBox_Video_SizeChanged(" + Size.ToString() + ")/(" + groupBox_Video.Size.ToString() + ")");
            if (rtspPlayer!=null)
            {
                rtspPlayer.GetImageSize(ref m_nImageWidth, ref m_nImageHeight);
                DebugLog("GroupBox_Video_SizeChanged " + string.Format("Image size: W={0} H={1}", m_nImageWidth, m_nImageHeight));
            }
            else
            {
                m_nImageWidth = 0;
                m_nImageHeight = 0;
                DebugLog("GroupBox_Video_SizeChanged ");
            }
            UpdateFrameSize();
        }

        /// <summary>
        /// Sizes and centres the video box inside the group box with a 15-pixel margin on each
        /// side. It fits the image's aspect ratio, or the group box's own inner area when the image
        /// size is unknown.
        /// </summary>
        private void UpdateFrameSize()
        {
            float imgAspHori, imgAspVer;
            float ctrlAspHori, ctrlAspVer;

            imgAspHori = m_nImageWidth;
            imgAspVer = m_nImageHeight;

            /* Label aspect */
            ctrlAspHori = 1;
            ctrlAspVer = 1;

            /* Dashboard space */
            Size gvSize = groupBox_Video.Size;
            int wMARGIN = 15; /* To avoid panel borders and see always the full panel. */
            int hMARGIN = 15;

            if (m_nImageHeight > 0 && m_nImageWidth > 0 && m_bAspectRatio)
            {
                // For a 1920 by 1080 image, ctrlAspHori is about 1.78 and ctrlAspVer 0.5625.
                ctrlAspHori = imgAspHori / imgAspVer;
                ctrlAspVer = imgAspVer / imgAspHori;
            }
            else
            {
                imgAspHori = gvSize.Width - wMARGIN * 2;
                imgAspVer = gvSize.Height - hMARGIN * 2;
                ctrlAspHori = imgAspHori / imgAspVer;
                ctrlAspVer = imgAspVer / imgAspHori;
            }

            float gvAspHori, gvAspVer;
            float gvWidth, gvHeight;
            gvAspHori = gvSize.Width;
            gvAspVer = gvSize.Height;
            float gvAspRatio = gvAspHori / gvAspVer;

            // An image wider than the group box ratio is fitted to the width, otherwise to the
            // height. In a 458 by 291 box (ratio about 1.57), a 1920 by 1080 image gets width 458
            // - 30 = 428 and height 428 * 0.5625 = 240.75.
            if (ctrlAspHori >= gvAspRatio)
            {
                gvWidth = gvSize.Width - wMARGIN * 2;
                gvHeight = gvWidth * ctrlAspVer;
            }
            else
            {
                gvHeight = gvSize.Height - hMARGIN * 2;
                gvWidth = gvHeight * ctrlAspHori;
            }
            Point pt;
            pt = new Point();
            // The cast applies to the difference before the integer division: the example above
            // gives X = 30 / 2 = 15 and Y = (int)50.25 / 2 = 25, and the box becomes 428 by 240.
            pt.X = (int)(gvSize.Width - gvWidth) / 2;
            pt.Y = (int)(gvSize.Height - gvHeight) / 2;
            pictureBox_Video.Location = pt;
            pictureBox_Video.Size = new Size((int)gvWidth, (int)gvHeight);
        }
        #endregion
    }
}
