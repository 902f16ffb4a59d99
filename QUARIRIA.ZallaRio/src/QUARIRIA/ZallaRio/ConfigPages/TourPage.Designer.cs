namespace QUARIRIA.ZallaRio.ConfigPages
{
    partial class TourPage
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            DebugLog("TourPage:Dispose");
            if (rtspPlayer != null)
            {
                rtspPlayer.MediaClose();
                rtspPlayer.Disconnect();
                rtspPlayer.ViewerDestory();
                rtspPlayer.PlayerDestroy();
                rtspPlayer.Dispose();
            }
            rtspPlayer = null;

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TourPage));
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.btnDelete = new QUARIRIA.ZallaRio.ConfigPages.DeleteButton();
            this.btnAdd = new QUARIRIA.ZallaRio.ConfigPages.AddButton();
            this.btnMoveDown = new QUARIRIA.ZallaRio.ConfigPages.ArrowDownButton();
            this.btnMoveUp = new QUARIRIA.ZallaRio.ConfigPages.ArrowUpButton();
            this.btnMoveLeft = new QUARIRIA.ZallaRio.ConfigPages.ArrowLeftButton();
            this.btnMoveRight = new QUARIRIA.ZallaRio.ConfigPages.ArrowRightButton();
            this.TourPresetDataBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.TourBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.Btn_PTZ_PresetCall = new System.Windows.Forms.Button();
            this.PresetBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.Btn_PTZ_Up = new System.Windows.Forms.Button();
            this.Btn_PTZ_Left = new System.Windows.Forms.Button();
            this.Btn_PTZ_Right = new System.Windows.Forms.Button();
            this.Btn_PTZ_Down = new System.Windows.Forms.Button();
            this.Btn_PTZ_ZoomIn = new System.Windows.Forms.Button();
            this.Btn_PTZ_ZoomOut = new System.Windows.Forms.Button();
            this.Btn_PTZ_PresetSet = new System.Windows.Forms.Button();
            this.Btn_PTZ_PresetDelete = new System.Windows.Forms.Button();
            this.label_PTZ_Speed = new System.Windows.Forms.Label();
            this.trackBar_PTZ_Speed = new System.Windows.Forms.TrackBar();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.Btn_PTZ_PresetNew = new System.Windows.Forms.Button();
            this.textBox_PTZ_PresetName = new System.Windows.Forms.TextBox();
            this.label_PTZ_PresetName = new System.Windows.Forms.Label();
            this.PresetList = new System.Windows.Forms.DataGridView();
            this.pTZPresetDataDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Description = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dwellDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TourPresetList = new System.Windows.Forms.DataGridView();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.AutoRestartDwell = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.autoRestartDataGridViewCheckBoxColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.TourList = new System.Windows.Forms.DataGridView();
            this.descriptionDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.defaultTourDataGridViewCheckBoxColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.pictureBox_Video = new System.Windows.Forms.PictureBox();
            this.groupBox_Video = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.TourPresetDataBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TourBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PresetBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar_PTZ_Speed)).BeginInit();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PresetList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TourPresetList)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TourList)).BeginInit();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Video)).BeginInit();
            this.groupBox_Video.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnDelete
            // 
            this.btnDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDelete.Image = ((System.Drawing.Image)(resources.GetObject("btnDelete.Image")));
            this.btnDelete.Location = new System.Drawing.Point(669, 47);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(24, 24);
            this.btnDelete.TabIndex = 22;
            this.toolTip1.SetToolTip(this.btnDelete, "Delete Preset Tour");
            this.btnDelete.UseVisualStyleBackColor = true;
            // 
            // btnAdd
            // 
            this.btnAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAdd.Image = ((System.Drawing.Image)(resources.GetObject("btnAdd.Image")));
            this.btnAdd.Location = new System.Drawing.Point(669, 17);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(24, 24);
            this.btnAdd.TabIndex = 21;
            this.toolTip1.SetToolTip(this.btnAdd, "Add New Preset Tour");
            this.btnAdd.UseVisualStyleBackColor = true;
            // 
            // btnMoveDown
            // 
            this.btnMoveDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnMoveDown.Image = ((System.Drawing.Image)(resources.GetObject("btnMoveDown.Image")));
            this.btnMoveDown.Location = new System.Drawing.Point(669, 47);
            this.btnMoveDown.Name = "btnMoveDown";
            this.btnMoveDown.Size = new System.Drawing.Size(24, 24);
            this.btnMoveDown.TabIndex = 20;
            this.toolTip1.SetToolTip(this.btnMoveDown, "Move Preset Down");
            this.btnMoveDown.UseVisualStyleBackColor = true;
            // 
            // btnMoveUp
            // 
            this.btnMoveUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnMoveUp.Image = ((System.Drawing.Image)(resources.GetObject("btnMoveUp.Image")));
            this.btnMoveUp.Location = new System.Drawing.Point(669, 19);
            this.btnMoveUp.Name = "btnMoveUp";
            this.btnMoveUp.Size = new System.Drawing.Size(24, 24);
            this.btnMoveUp.TabIndex = 19;
            this.toolTip1.SetToolTip(this.btnMoveUp, "Move Preset Up");
            this.btnMoveUp.UseVisualStyleBackColor = true;
            // 
            // btnMoveLeft
            // 
            this.btnMoveLeft.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnMoveLeft.Image = ((System.Drawing.Image)(resources.GetObject("btnMoveLeft.Image")));
            this.btnMoveLeft.Location = new System.Drawing.Point(234, 47);
            this.btnMoveLeft.Name = "btnMoveLeft";
            this.btnMoveLeft.Size = new System.Drawing.Size(24, 24);
            this.btnMoveLeft.TabIndex = 17;
            this.toolTip1.SetToolTip(this.btnMoveLeft, "Remove Preset From Tour");
            this.btnMoveLeft.UseVisualStyleBackColor = true;
            // 
            // btnMoveRight
            // 
            this.btnMoveRight.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnMoveRight.Image = ((System.Drawing.Image)(resources.GetObject("btnMoveRight.Image")));
            this.btnMoveRight.Location = new System.Drawing.Point(234, 19);
            this.btnMoveRight.Name = "btnMoveRight";
            this.btnMoveRight.Size = new System.Drawing.Size(24, 24);
            this.btnMoveRight.TabIndex = 16;
            this.toolTip1.SetToolTip(this.btnMoveRight, "Add Preset To Tour");
            this.btnMoveRight.UseVisualStyleBackColor = true;
            // 
            // TourPresetDataBindingSource
            // 
            this.TourPresetDataBindingSource.DataSource = typeof(QUARIRIA.ZallaRio.PTZTours.IPTZTourPresetDataEx);
            // 
            // TourBindingSource
            // 
            this.TourBindingSource.DataSource = typeof(QUARIRIA.ZallaRio.PTZTours.PTZPresetTour);
            // 
            // Btn_PTZ_PresetCall
            // 
            this.Btn_PTZ_PresetCall.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Btn_PTZ_PresetCall.Location = new System.Drawing.Point(11, 260);
            this.Btn_PTZ_PresetCall.Name = "Btn_PTZ_PresetCall";
            this.Btn_PTZ_PresetCall.Size = new System.Drawing.Size(75, 23);
            this.Btn_PTZ_PresetCall.TabIndex = 23;
            this.Btn_PTZ_PresetCall.Text = "Preset Goto";
            this.Btn_PTZ_PresetCall.UseVisualStyleBackColor = true;
            // 
            // PresetBindingSource
            // 
            this.PresetBindingSource.DataSource = typeof(QUARIRIA.ZallaRio.PTZTours.PTZPresetData);
            // 
            // Btn_PTZ_Up
            // 
            this.Btn_PTZ_Up.Location = new System.Drawing.Point(76, 345);
            this.Btn_PTZ_Up.Name = "Btn_PTZ_Up";
            this.Btn_PTZ_Up.Size = new System.Drawing.Size(75, 23);
            this.Btn_PTZ_Up.TabIndex = 20;
            this.Btn_PTZ_Up.Text = "Up";
            this.Btn_PTZ_Up.UseVisualStyleBackColor = true;
            // 
            // Btn_PTZ_Left
            // 
            this.Btn_PTZ_Left.Location = new System.Drawing.Point(28, 374);
            this.Btn_PTZ_Left.Name = "Btn_PTZ_Left";
            this.Btn_PTZ_Left.Size = new System.Drawing.Size(75, 23);
            this.Btn_PTZ_Left.TabIndex = 21;
            this.Btn_PTZ_Left.Text = "Left";
            this.Btn_PTZ_Left.UseVisualStyleBackColor = true;
            // 
            // Btn_PTZ_Right
            // 
            this.Btn_PTZ_Right.Location = new System.Drawing.Point(123, 374);
            this.Btn_PTZ_Right.Name = "Btn_PTZ_Right";
            this.Btn_PTZ_Right.Size = new System.Drawing.Size(75, 23);
            this.Btn_PTZ_Right.TabIndex = 22;
            this.Btn_PTZ_Right.Text = "Right";
            this.Btn_PTZ_Right.UseVisualStyleBackColor = true;
            // 
            // Btn_PTZ_Down
            // 
            this.Btn_PTZ_Down.Location = new System.Drawing.Point(76, 404);
            this.Btn_PTZ_Down.Name = "Btn_PTZ_Down";
            this.Btn_PTZ_Down.Size = new System.Drawing.Size(75, 23);
            this.Btn_PTZ_Down.TabIndex = 23;
            this.Btn_PTZ_Down.Text = "Down";
            this.Btn_PTZ_Down.UseVisualStyleBackColor = true;
            // 
            // Btn_PTZ_ZoomIn
            // 
            this.Btn_PTZ_ZoomIn.Location = new System.Drawing.Point(205, 337);
            this.Btn_PTZ_ZoomIn.Name = "Btn_PTZ_ZoomIn";
            this.Btn_PTZ_ZoomIn.Size = new System.Drawing.Size(75, 23);
            this.Btn_PTZ_ZoomIn.TabIndex = 24;
            this.Btn_PTZ_ZoomIn.Text = "Zoom In";
            this.Btn_PTZ_ZoomIn.UseVisualStyleBackColor = true;
            // 
            // Btn_PTZ_ZoomOut
            // 
            this.Btn_PTZ_ZoomOut.Location = new System.Drawing.Point(286, 337);
            this.Btn_PTZ_ZoomOut.Name = "Btn_PTZ_ZoomOut";
            this.Btn_PTZ_ZoomOut.Size = new System.Drawing.Size(75, 23);
            this.Btn_PTZ_ZoomOut.TabIndex = 25;
            this.Btn_PTZ_ZoomOut.Text = "Zoom Out";
            this.Btn_PTZ_ZoomOut.UseVisualStyleBackColor = true;
            // 
            // Btn_PTZ_PresetSet
            // 
            this.Btn_PTZ_PresetSet.Location = new System.Drawing.Point(91, 51);
            this.Btn_PTZ_PresetSet.Name = "Btn_PTZ_PresetSet";
            this.Btn_PTZ_PresetSet.Size = new System.Drawing.Size(75, 23);
            this.Btn_PTZ_PresetSet.TabIndex = 26;
            this.Btn_PTZ_PresetSet.Text = "Set";
            this.Btn_PTZ_PresetSet.UseVisualStyleBackColor = true;
            // 
            // Btn_PTZ_PresetDelete
            // 
            this.Btn_PTZ_PresetDelete.Location = new System.Drawing.Point(378, 418);
            this.Btn_PTZ_PresetDelete.Name = "Btn_PTZ_PresetDelete";
            this.Btn_PTZ_PresetDelete.Size = new System.Drawing.Size(75, 23);
            this.Btn_PTZ_PresetDelete.TabIndex = 27;
            this.Btn_PTZ_PresetDelete.Text = "Delete";
            this.Btn_PTZ_PresetDelete.UseVisualStyleBackColor = true;
            // 
            // label_PTZ_Speed
            // 
            this.label_PTZ_Speed.AutoSize = true;
            this.label_PTZ_Speed.Location = new System.Drawing.Point(14, 439);
            this.label_PTZ_Speed.Name = "label_PTZ_Speed";
            this.label_PTZ_Speed.Size = new System.Drawing.Size(38, 13);
            this.label_PTZ_Speed.TabIndex = 28;
            this.label_PTZ_Speed.Text = "Speed";
            // 
            // trackBar_PTZ_Speed
            // 
            this.trackBar_PTZ_Speed.Location = new System.Drawing.Point(62, 435);
            this.trackBar_PTZ_Speed.Name = "trackBar_PTZ_Speed";
            this.trackBar_PTZ_Speed.Size = new System.Drawing.Size(104, 45);
            this.trackBar_PTZ_Speed.SmallChange = 2;
            this.trackBar_PTZ_Speed.TabIndex = 29;
            this.trackBar_PTZ_Speed.TickFrequency = 2;
            this.trackBar_PTZ_Speed.TickStyle = System.Windows.Forms.TickStyle.None;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.Btn_PTZ_PresetNew);
            this.groupBox3.Controls.Add(this.textBox_PTZ_PresetName);
            this.groupBox3.Controls.Add(this.label_PTZ_PresetName);
            this.groupBox3.Controls.Add(this.Btn_PTZ_PresetSet);
            this.groupBox3.Location = new System.Drawing.Point(204, 367);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(258, 85);
            this.groupBox3.TabIndex = 30;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Preset";
            // 
            // Btn_PTZ_PresetNew
            // 
            this.Btn_PTZ_PresetNew.Location = new System.Drawing.Point(9, 51);
            this.Btn_PTZ_PresetNew.Name = "Btn_PTZ_PresetNew";
            this.Btn_PTZ_PresetNew.Size = new System.Drawing.Size(75, 23);
            this.Btn_PTZ_PresetNew.TabIndex = 29;
            this.Btn_PTZ_PresetNew.Text = "New";
            this.Btn_PTZ_PresetNew.UseVisualStyleBackColor = true;
            // 
            // textBox_PTZ_PresetName
            // 
            this.textBox_PTZ_PresetName.Location = new System.Drawing.Point(48, 19);
            this.textBox_PTZ_PresetName.Name = "textBox_PTZ_PresetName";
            this.textBox_PTZ_PresetName.Size = new System.Drawing.Size(199, 20);
            this.textBox_PTZ_PresetName.TabIndex = 28;
            // 
            // label_PTZ_PresetName
            // 
            this.label_PTZ_PresetName.AutoSize = true;
            this.label_PTZ_PresetName.Location = new System.Drawing.Point(7, 22);
            this.label_PTZ_PresetName.Name = "label_PTZ_PresetName";
            this.label_PTZ_PresetName.Size = new System.Drawing.Size(35, 13);
            this.label_PTZ_PresetName.TabIndex = 27;
            this.label_PTZ_PresetName.Text = "Name";
            // 
            // PresetList
            // 
            this.PresetList.AllowUserToAddRows = false;
            this.PresetList.AllowUserToDeleteRows = false;
            this.PresetList.AllowUserToResizeRows = false;
            this.PresetList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left))));
            this.PresetList.AutoGenerateColumns = false;
            this.PresetList.BackgroundColor = System.Drawing.SystemColors.ButtonHighlight;
            this.PresetList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.PresetList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.pTZPresetDataDataGridViewTextBoxColumn});
            this.PresetList.DataSource = this.PresetBindingSource;
            this.PresetList.Location = new System.Drawing.Point(11, 17);
            this.PresetList.Name = "PresetList";
            this.PresetList.RowHeadersVisible = false;
            this.PresetList.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.PresetList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.PresetList.Size = new System.Drawing.Size(217, 233);
            this.PresetList.TabIndex = 21;
            // 
            // pTZPresetDataDataGridViewTextBoxColumn
            // 
            this.pTZPresetDataDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.pTZPresetDataDataGridViewTextBoxColumn.DataPropertyName = "Description";
            this.pTZPresetDataDataGridViewTextBoxColumn.HeaderText = "Description";
            this.pTZPresetDataDataGridViewTextBoxColumn.Name = "pTZPresetDataDataGridViewTextBoxColumn";
            this.pTZPresetDataDataGridViewTextBoxColumn.ReadOnly = true;
            this.pTZPresetDataDataGridViewTextBoxColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Description
            // 
            this.Description.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Description.DataPropertyName = "Description";
            this.Description.HeaderText = "Description";
            this.Description.Name = "Description";
            this.Description.ReadOnly = true;
            this.Description.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dwellDataGridViewTextBoxColumn
            // 
            this.dwellDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dwellDataGridViewTextBoxColumn.DataPropertyName = "Dwell";
            this.dwellDataGridViewTextBoxColumn.FillWeight = 49F;
            this.dwellDataGridViewTextBoxColumn.HeaderText = "Interval (sec)";
            this.dwellDataGridViewTextBoxColumn.MaxInputLength = 3;
            this.dwellDataGridViewTextBoxColumn.Name = "dwellDataGridViewTextBoxColumn";
            this.dwellDataGridViewTextBoxColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // TourPresetList
            // 
            this.TourPresetList.AllowUserToAddRows = false;
            this.TourPresetList.AllowUserToDeleteRows = false;
            this.TourPresetList.AllowUserToResizeRows = false;
            this.TourPresetList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.TourPresetList.AutoGenerateColumns = false;
            this.TourPresetList.BackgroundColor = System.Drawing.SystemColors.ButtonHighlight;
            this.TourPresetList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.TourPresetList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Description,
            this.dwellDataGridViewTextBoxColumn});
            this.TourPresetList.DataSource = this.TourPresetDataBindingSource;
            this.TourPresetList.Location = new System.Drawing.Point(264, 17);
            this.TourPresetList.Name = "TourPresetList";
            this.TourPresetList.RowHeadersVisible = false;
            this.TourPresetList.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.TourPresetList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.TourPresetList.Size = new System.Drawing.Size(402, 268);
            this.TourPresetList.TabIndex = 22;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.Btn_PTZ_PresetCall);
            this.groupBox1.Controls.Add(this.btnMoveDown);
            this.groupBox1.Controls.Add(this.btnMoveUp);
            this.groupBox1.Controls.Add(this.btnMoveLeft);
            this.groupBox1.Controls.Add(this.btnMoveRight);
            this.groupBox1.Controls.Add(this.TourPresetList);
            this.groupBox1.Controls.Add(this.PresetList);
            this.groupBox1.Location = new System.Drawing.Point(475, 154);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(700, 298);
            this.groupBox1.TabIndex = 31;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "PTZ Presets";
            // 
            // AutoRestartDwell
            // 
            this.AutoRestartDwell.DataPropertyName = "AutoRestartDwell";
            this.AutoRestartDwell.HeaderText = "Resume After (sec)";
            this.AutoRestartDwell.MaxInputLength = 3;
            this.AutoRestartDwell.Name = "AutoRestartDwell";
            this.AutoRestartDwell.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.AutoRestartDwell.Width = 110;
            // 
            // autoRestartDataGridViewCheckBoxColumn
            // 
            this.autoRestartDataGridViewCheckBoxColumn.DataPropertyName = "AutoRestart";
            this.autoRestartDataGridViewCheckBoxColumn.HeaderText = "Auto Resume";
            this.autoRestartDataGridViewCheckBoxColumn.Name = "autoRestartDataGridViewCheckBoxColumn";
            // 
            // TourList
            // 
            this.TourList.AllowUserToAddRows = false;
            this.TourList.AllowUserToDeleteRows = false;
            this.TourList.AllowUserToResizeRows = false;
            this.TourList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.TourList.AutoGenerateColumns = false;
            this.TourList.BackgroundColor = System.Drawing.SystemColors.ButtonHighlight;
            this.TourList.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.TourList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.TourList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.descriptionDataGridViewTextBoxColumn,
            this.autoRestartDataGridViewCheckBoxColumn,
            this.AutoRestartDwell,
            this.defaultTourDataGridViewCheckBoxColumn});
            this.TourList.DataSource = this.TourBindingSource;
            this.TourList.Location = new System.Drawing.Point(11, 16);
            this.TourList.Name = "TourList";
            this.TourList.RowHeadersVisible = false;
            this.TourList.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.TourList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.TourList.Size = new System.Drawing.Size(655, 115);
            this.TourList.TabIndex = 12;
            this.TourList.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.TourList_CellBeginEdit);
            this.TourList.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.TourList_CellValueChanged);
            this.TourList.CurrentCellDirtyStateChanged += new System.EventHandler(this.TourList_CurrentCellDirtyStateChanged);
            this.TourList.SelectionChanged += new System.EventHandler(this.TourList_SelectionChanged);
            // 
            // descriptionDataGridViewTextBoxColumn
            // 
            this.descriptionDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.descriptionDataGridViewTextBoxColumn.DataPropertyName = "Description";
            this.descriptionDataGridViewTextBoxColumn.HeaderText = "Description";
            this.descriptionDataGridViewTextBoxColumn.Name = "descriptionDataGridViewTextBoxColumn";
            this.descriptionDataGridViewTextBoxColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // defaultTourDataGridViewCheckBoxColumn
            // 
            this.defaultTourDataGridViewCheckBoxColumn.DataPropertyName = "DefaultTour";
            this.defaultTourDataGridViewCheckBoxColumn.HeaderText = "DefaultTour";
            this.defaultTourDataGridViewCheckBoxColumn.Name = "defaultTourDataGridViewCheckBoxColumn";
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this.btnAdd);
            this.groupBox2.Controls.Add(this.btnDelete);
            this.groupBox2.Controls.Add(this.TourList);
            this.groupBox2.Location = new System.Drawing.Point(475, 7);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(700, 141);
            this.groupBox2.TabIndex = 32;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Preset Tour";
            // 
            // pictureBox_Video
            // 
            this.pictureBox_Video.Location = new System.Drawing.Point(7, 22);
            this.pictureBox_Video.Name = "pictureBox_Video";
            this.pictureBox_Video.Size = new System.Drawing.Size(445, 244);
            this.pictureBox_Video.TabIndex = 33;
            this.pictureBox_Video.TabStop = false;
            // 
            // groupBox_Video
            // 
            this.groupBox_Video.Controls.Add(this.pictureBox_Video);
            this.groupBox_Video.Location = new System.Drawing.Point(4, 7);
            this.groupBox_Video.Name = "groupBox_Video";
            this.groupBox_Video.Size = new System.Drawing.Size(458, 291);
            this.groupBox_Video.TabIndex = 34;
            this.groupBox_Video.TabStop = false;
            this.groupBox_Video.Text = "Video";
            // 
            // TourPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox_Video);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.trackBar_PTZ_Speed);
            this.Controls.Add(this.label_PTZ_Speed);
            this.Controls.Add(this.Btn_PTZ_PresetDelete);
            this.Controls.Add(this.Btn_PTZ_ZoomOut);
            this.Controls.Add(this.Btn_PTZ_ZoomIn);
            this.Controls.Add(this.Btn_PTZ_Down);
            this.Controls.Add(this.Btn_PTZ_Right);
            this.Controls.Add(this.Btn_PTZ_Left);
            this.Controls.Add(this.Btn_PTZ_Up);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox1);
            this.Name = "TourPage";
            this.Size = new System.Drawing.Size(1194, 469);
            ((System.ComponentModel.ISupportInitialize)(this.TourPresetDataBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TourBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PresetBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar_PTZ_Speed)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PresetList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TourPresetList)).EndInit();
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.TourList)).EndInit();
            this.groupBox2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Video)).EndInit();
            this.groupBox_Video.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
#endregion

        private System.Windows.Forms.ToolTip toolTip1;
        private ArrowLeftButton btnMoveLeft;
        private ArrowRightButton btnMoveRight;
        private System.Windows.Forms.BindingSource TourBindingSource;
        private System.Windows.Forms.BindingSource PresetBindingSource;
        private System.Windows.Forms.BindingSource TourPresetDataBindingSource;
        private System.Windows.Forms.Button Btn_PTZ_Up;
        private System.Windows.Forms.Button Btn_PTZ_Left;
        private System.Windows.Forms.Button Btn_PTZ_Right;
        private System.Windows.Forms.Button Btn_PTZ_Down;
        private System.Windows.Forms.Button Btn_PTZ_ZoomIn;
        private System.Windows.Forms.Button Btn_PTZ_ZoomOut;
        private System.Windows.Forms.Button Btn_PTZ_PresetSet;
        private System.Windows.Forms.Button Btn_PTZ_PresetDelete;
        private System.Windows.Forms.Label label_PTZ_Speed;
        private System.Windows.Forms.TrackBar trackBar_PTZ_Speed;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.TextBox textBox_PTZ_PresetName;
        private System.Windows.Forms.Label label_PTZ_PresetName;
        private DeleteButton btnDelete;
        private AddButton btnAdd;
        private System.Windows.Forms.Button Btn_PTZ_PresetNew;
        private ArrowDownButton btnMoveDown;
        private ArrowUpButton btnMoveUp;
        private System.Windows.Forms.Button Btn_PTZ_PresetCall;
        private System.Windows.Forms.DataGridView PresetList;
        private System.Windows.Forms.DataGridView TourPresetList;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.DataGridView TourList;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.DataGridViewTextBoxColumn pTZPresetDataDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn Description;
        private System.Windows.Forms.DataGridViewTextBoxColumn dwellDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn descriptionDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn autoRestartDataGridViewCheckBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn AutoRestartDwell;
        private System.Windows.Forms.DataGridViewCheckBoxColumn defaultTourDataGridViewCheckBoxColumn;
        private System.Windows.Forms.PictureBox pictureBox_Video;
        private System.Windows.Forms.GroupBox groupBox_Video;
    }
}
