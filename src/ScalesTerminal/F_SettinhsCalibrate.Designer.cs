namespace ScalesTerminal
{
    partial class F_SettinhsCalibrate
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose( bool disposing ) {
            if( disposing && ( components != null ) ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( F_SettinhsCalibrate ) );
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.bTabInfo = new System.Windows.Forms.Button();
            this.bTabCalibrate = new System.Windows.Forms.Button();
            this.bTabHotKey = new System.Windows.Forms.Button();
            this.panelInfo = new System.Windows.Forms.Panel();
            this.lKC_PO = new System.Windows.Forms.Label();
            this.lVerPO = new System.Windows.Forms.Label();
            this.lWCalCode = new System.Windows.Forms.Label();
            this.lWTare = new System.Windows.Forms.Label();
            this.lW_e = new System.Windows.Forms.Label();
            this.lWMin = new System.Windows.Forms.Label();
            this.lWMax = new System.Windows.Forms.Label();
            this.bInfoExit = new System.Windows.Forms.Button();
            this.panelHotKeys = new System.Windows.Forms.Panel();
            this.bSetDivisionZpt = new System.Windows.Forms.Button();
            this.bSetDivisionPoint = new System.Windows.Forms.Button();
            this.picRadioZpt = new System.Windows.Forms.PictureBox();
            this.picRadioPoint = new System.Windows.Forms.PictureBox();
            this.cHotKey = new System.Windows.Forms.ComboBox();
            this.cCtrlKey = new System.Windows.Forms.ComboBox();
            this.bStoreHotKeys = new System.Windows.Forms.Button();
            this.bHotKeysCancel = new System.Windows.Forms.Button();
            this.panelHotKeysSave = new System.Windows.Forms.Panel();
            this.lTextPanelStoreHotKey = new System.Windows.Forms.Label();
            this.bEndOfHotKeySave = new System.Windows.Forms.Button();
            this.panelCalibrate = new System.Windows.Forms.Panel();
            this.tEnterCalCode = new System.Windows.Forms.TextBox();
            this.bEnterCalibrate = new System.Windows.Forms.Button();
            this.bTabTare = new System.Windows.Forms.Button();
            this.panelTare = new System.Windows.Forms.Panel();
            this.dGrid = new System.Windows.Forms.DataGridView();
            this.bTareDelete = new System.Windows.Forms.Button();
            this.bTareAdd = new System.Windows.Forms.Button();
            this.bTareSet = new System.Windows.Forms.Button();
            this.tTareValue = new System.Windows.Forms.TextBox();
            this.panelWarning = new System.Windows.Forms.Panel();
            this.bExitFromCal = new System.Windows.Forms.Button();
            this.lWarningText = new System.Windows.Forms.Label();
            this.panelInfo.SuspendLayout();
            this.panelHotKeys.SuspendLayout();
            ( (System.ComponentModel.ISupportInitialize)( this.picRadioZpt ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.picRadioPoint ) ).BeginInit();
            this.panelHotKeysSave.SuspendLayout();
            this.panelCalibrate.SuspendLayout();
            this.panelTare.SuspendLayout();
            ( (System.ComponentModel.ISupportInitialize)( this.dGrid ) ).BeginInit();
            this.panelWarning.SuspendLayout();
            this.SuspendLayout();
            // 
            // bTabInfo
            // 
            this.bTabInfo.BackColor = System.Drawing.Color.Transparent;
            this.bTabInfo.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.bTabInfo.FlatAppearance.BorderSize = 0;
            this.bTabInfo.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.bTabInfo.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.bTabInfo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bTabInfo.Font = new System.Drawing.Font( "Arial Narrow", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 204 ) ) );
            this.bTabInfo.Location = new System.Drawing.Point( 469, 24 );
            this.bTabInfo.Name = "bTabInfo";
            this.bTabInfo.Size = new System.Drawing.Size( 163, 71 );
            this.bTabInfo.TabIndex = 23;
            this.bTabInfo.UseVisualStyleBackColor = false;
            this.bTabInfo.Click += new System.EventHandler( this.bTabInfo_Click );
            // 
            // bTabCalibrate
            // 
            this.bTabCalibrate.BackColor = System.Drawing.Color.Transparent;
            this.bTabCalibrate.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.bTabCalibrate.FlatAppearance.BorderSize = 0;
            this.bTabCalibrate.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.bTabCalibrate.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.bTabCalibrate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bTabCalibrate.Font = new System.Drawing.Font( "Arial Narrow", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 204 ) ) );
            this.bTabCalibrate.Location = new System.Drawing.Point( 671, 24 );
            this.bTabCalibrate.Name = "bTabCalibrate";
            this.bTabCalibrate.Size = new System.Drawing.Size( 171, 71 );
            this.bTabCalibrate.TabIndex = 25;
            this.bTabCalibrate.UseVisualStyleBackColor = false;
            this.bTabCalibrate.Click += new System.EventHandler( this.bTabCalibrate_Click );
            // 
            // bTabHotKey
            // 
            this.bTabHotKey.BackColor = System.Drawing.Color.Transparent;
            this.bTabHotKey.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.bTabHotKey.FlatAppearance.BorderSize = 0;
            this.bTabHotKey.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.bTabHotKey.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.bTabHotKey.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bTabHotKey.Font = new System.Drawing.Font( "Arial Narrow", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 204 ) ) );
            this.bTabHotKey.Location = new System.Drawing.Point( 265, 24 );
            this.bTabHotKey.Name = "bTabHotKey";
            this.bTabHotKey.Size = new System.Drawing.Size( 171, 71 );
            this.bTabHotKey.TabIndex = 24;
            this.bTabHotKey.UseVisualStyleBackColor = false;
            this.bTabHotKey.Click += new System.EventHandler( this.bTabHotKey_Click );
            // 
            // panelInfo
            // 
            this.panelInfo.BackColor = System.Drawing.Color.Transparent;
            this.panelInfo.Controls.Add( this.lKC_PO );
            this.panelInfo.Controls.Add( this.lVerPO );
            this.panelInfo.Controls.Add( this.lWCalCode );
            this.panelInfo.Controls.Add( this.lWTare );
            this.panelInfo.Controls.Add( this.lW_e );
            this.panelInfo.Controls.Add( this.lWMin );
            this.panelInfo.Controls.Add( this.lWMax );
            this.panelInfo.Controls.Add( this.bInfoExit );
            this.panelInfo.Location = new System.Drawing.Point( 695, 119 );
            this.panelInfo.Name = "panelInfo";
            this.panelInfo.Size = new System.Drawing.Size( 186, 392 );
            this.panelInfo.TabIndex = 26;
            // 
            // lKC_PO
            // 
            this.lKC_PO.Font = new System.Drawing.Font( "Verdana", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 204 ) ) );
            this.lKC_PO.ForeColor = System.Drawing.Color.White;
            this.lKC_PO.Location = new System.Drawing.Point( 34, 298 );
            this.lKC_PO.Name = "lKC_PO";
            this.lKC_PO.Size = new System.Drawing.Size( 104, 32 );
            this.lKC_PO.TabIndex = 7;
            this.lKC_PO.Text = "00 кг";
            this.lKC_PO.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lVerPO
            // 
            this.lVerPO.Font = new System.Drawing.Font( "Verdana", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 204 ) ) );
            this.lVerPO.ForeColor = System.Drawing.Color.White;
            this.lVerPO.Location = new System.Drawing.Point( 34, 259 );
            this.lVerPO.Name = "lVerPO";
            this.lVerPO.Size = new System.Drawing.Size( 104, 32 );
            this.lVerPO.TabIndex = 6;
            this.lVerPO.Text = "00 кг";
            this.lVerPO.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lWCalCode
            // 
            this.lWCalCode.Font = new System.Drawing.Font( "Verdana", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 204 ) ) );
            this.lWCalCode.ForeColor = System.Drawing.Color.White;
            this.lWCalCode.Location = new System.Drawing.Point( 34, 217 );
            this.lWCalCode.Name = "lWCalCode";
            this.lWCalCode.Size = new System.Drawing.Size( 104, 32 );
            this.lWCalCode.TabIndex = 5;
            this.lWCalCode.Text = "00 кг";
            this.lWCalCode.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lWTare
            // 
            this.lWTare.Font = new System.Drawing.Font( "Verdana", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 204 ) ) );
            this.lWTare.ForeColor = System.Drawing.Color.White;
            this.lWTare.Location = new System.Drawing.Point( 34, 159 );
            this.lWTare.Name = "lWTare";
            this.lWTare.Size = new System.Drawing.Size( 104, 32 );
            this.lWTare.TabIndex = 4;
            this.lWTare.Text = "00 кг";
            this.lWTare.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lW_e
            // 
            this.lW_e.Font = new System.Drawing.Font( "Verdana", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 204 ) ) );
            this.lW_e.ForeColor = System.Drawing.Color.White;
            this.lW_e.Location = new System.Drawing.Point( 34, 118 );
            this.lW_e.Name = "lW_e";
            this.lW_e.Size = new System.Drawing.Size( 104, 32 );
            this.lW_e.TabIndex = 3;
            this.lW_e.Text = "00 кг";
            this.lW_e.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lWMin
            // 
            this.lWMin.Font = new System.Drawing.Font( "Verdana", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 204 ) ) );
            this.lWMin.ForeColor = System.Drawing.Color.White;
            this.lWMin.Location = new System.Drawing.Point( 33, 73 );
            this.lWMin.Name = "lWMin";
            this.lWMin.Size = new System.Drawing.Size( 105, 32 );
            this.lWMin.TabIndex = 2;
            this.lWMin.Text = "00 кг";
            this.lWMin.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lWMax
            // 
            this.lWMax.Font = new System.Drawing.Font( "Verdana", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 204 ) ) );
            this.lWMax.ForeColor = System.Drawing.Color.White;
            this.lWMax.Location = new System.Drawing.Point( 34, 39 );
            this.lWMax.Name = "lWMax";
            this.lWMax.Size = new System.Drawing.Size( 104, 32 );
            this.lWMax.TabIndex = 1;
            this.lWMax.Text = "00 кг";
            this.lWMax.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // bInfoExit
            // 
            this.bInfoExit.FlatAppearance.BorderSize = 0;
            this.bInfoExit.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.bInfoExit.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.bInfoExit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bInfoExit.Location = new System.Drawing.Point( 87, 341 );
            this.bInfoExit.Name = "bInfoExit";
            this.bInfoExit.Size = new System.Drawing.Size( 51, 48 );
            this.bInfoExit.TabIndex = 0;
            this.bInfoExit.UseVisualStyleBackColor = true;
            this.bInfoExit.Visible = false;
            this.bInfoExit.Click += new System.EventHandler( this.bInfoExit_Click );
            // 
            // panelHotKeys
            // 
            this.panelHotKeys.BackColor = System.Drawing.Color.Transparent;
            this.panelHotKeys.Controls.Add( this.bSetDivisionZpt );
            this.panelHotKeys.Controls.Add( this.bSetDivisionPoint );
            this.panelHotKeys.Controls.Add( this.picRadioZpt );
            this.panelHotKeys.Controls.Add( this.picRadioPoint );
            this.panelHotKeys.Controls.Add( this.cHotKey );
            this.panelHotKeys.Controls.Add( this.cCtrlKey );
            this.panelHotKeys.Controls.Add( this.bStoreHotKeys );
            this.panelHotKeys.Controls.Add( this.bHotKeysCancel );
            this.panelHotKeys.Location = new System.Drawing.Point( 79, 181 );
            this.panelHotKeys.Name = "panelHotKeys";
            this.panelHotKeys.Size = new System.Drawing.Size( 765, 338 );
            this.panelHotKeys.TabIndex = 27;
            // 
            // bSetDivisionZpt
            // 
            this.bSetDivisionZpt.FlatAppearance.BorderSize = 0;
            this.bSetDivisionZpt.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.bSetDivisionZpt.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.bSetDivisionZpt.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bSetDivisionZpt.Location = new System.Drawing.Point( 67, 193 );
            this.bSetDivisionZpt.Name = "bSetDivisionZpt";
            this.bSetDivisionZpt.Size = new System.Drawing.Size( 215, 36 );
            this.bSetDivisionZpt.TabIndex = 13;
            this.bSetDivisionZpt.UseVisualStyleBackColor = true;
            this.bSetDivisionZpt.Click += new System.EventHandler( this.bSetDivisionZpt_Click );
            // 
            // bSetDivisionPoint
            // 
            this.bSetDivisionPoint.FlatAppearance.BorderSize = 0;
            this.bSetDivisionPoint.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.bSetDivisionPoint.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.bSetDivisionPoint.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bSetDivisionPoint.Location = new System.Drawing.Point( 67, 154 );
            this.bSetDivisionPoint.Name = "bSetDivisionPoint";
            this.bSetDivisionPoint.Size = new System.Drawing.Size( 215, 37 );
            this.bSetDivisionPoint.TabIndex = 12;
            this.bSetDivisionPoint.UseVisualStyleBackColor = true;
            this.bSetDivisionPoint.Click += new System.EventHandler( this.bSetDivisionPoint_Click );
            // 
            // picRadioZpt
            // 
            this.picRadioZpt.Image = ( (System.Drawing.Image)( resources.GetObject( "picRadioZpt.Image" ) ) );
            this.picRadioZpt.Location = new System.Drawing.Point( 34, 204 );
            this.picRadioZpt.Name = "picRadioZpt";
            this.picRadioZpt.Size = new System.Drawing.Size( 18, 17 );
            this.picRadioZpt.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picRadioZpt.TabIndex = 7;
            this.picRadioZpt.TabStop = false;
            this.picRadioZpt.Click += new System.EventHandler( this.picRadioZpt_Click );
            // 
            // picRadioPoint
            // 
            this.picRadioPoint.Image = ( (System.Drawing.Image)( resources.GetObject( "picRadioPoint.Image" ) ) );
            this.picRadioPoint.Location = new System.Drawing.Point( 34, 167 );
            this.picRadioPoint.Name = "picRadioPoint";
            this.picRadioPoint.Size = new System.Drawing.Size( 18, 17 );
            this.picRadioPoint.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picRadioPoint.TabIndex = 6;
            this.picRadioPoint.TabStop = false;
            this.picRadioPoint.Click += new System.EventHandler( this.picRadioPoint_Click );
            // 
            // cHotKey
            // 
            this.cHotKey.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cHotKey.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cHotKey.Font = new System.Drawing.Font( "Arial Narrow", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 204 ) ) );
            this.cHotKey.FormattingEnabled = true;
            this.cHotKey.Items.AddRange( new object[] {
            "<Нет>",
            "B",
            "D",
            "E",
            "I",
            "J",
            "M",
            "Q",
            "R",
            "U"} );
            this.cHotKey.Location = new System.Drawing.Point( 225, 42 );
            this.cHotKey.Name = "cHotKey";
            this.cHotKey.Size = new System.Drawing.Size( 63, 28 );
            this.cHotKey.TabIndex = 11;
            this.cHotKey.SelectedIndexChanged += new System.EventHandler( this.cHotKey_SelectedIndexChanged );
            // 
            // cCtrlKey
            // 
            this.cCtrlKey.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cCtrlKey.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cCtrlKey.Font = new System.Drawing.Font( "Arial Narrow", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 204 ) ) );
            this.cCtrlKey.FormattingEnabled = true;
            this.cCtrlKey.Items.AddRange( new object[] {
            "Left CTRL",
            "Right CTRL",
            "CTRL",
            "PrtScr",
            "ScrlLock"} );
            this.cCtrlKey.Location = new System.Drawing.Point( 53, 40 );
            this.cCtrlKey.Name = "cCtrlKey";
            this.cCtrlKey.Size = new System.Drawing.Size( 88, 28 );
            this.cCtrlKey.TabIndex = 10;
            this.cCtrlKey.SelectedIndexChanged += new System.EventHandler( this.cCtrlKey_SelectedIndexChanged );
            // 
            // bStoreHotKeys
            // 
            this.bStoreHotKeys.FlatAppearance.BorderSize = 0;
            this.bStoreHotKeys.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.bStoreHotKeys.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.bStoreHotKeys.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bStoreHotKeys.Location = new System.Drawing.Point( 432, 277 );
            this.bStoreHotKeys.Name = "bStoreHotKeys";
            this.bStoreHotKeys.Size = new System.Drawing.Size( 234, 48 );
            this.bStoreHotKeys.TabIndex = 2;
            this.bStoreHotKeys.UseVisualStyleBackColor = true;
            this.bStoreHotKeys.Click += new System.EventHandler( this.bStoreHotKeys_Click );
            // 
            // bHotKeysCancel
            // 
            this.bHotKeysCancel.FlatAppearance.BorderSize = 0;
            this.bHotKeysCancel.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.bHotKeysCancel.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.bHotKeysCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bHotKeysCancel.Location = new System.Drawing.Point( 95, 277 );
            this.bHotKeysCancel.Name = "bHotKeysCancel";
            this.bHotKeysCancel.Size = new System.Drawing.Size( 220, 48 );
            this.bHotKeysCancel.TabIndex = 3;
            this.bHotKeysCancel.UseVisualStyleBackColor = true;
            this.bHotKeysCancel.Click += new System.EventHandler( this.bHotKeysCancel_Click );
            // 
            // panelHotKeysSave
            // 
            this.panelHotKeysSave.BackColor = System.Drawing.Color.Transparent;
            this.panelHotKeysSave.BackgroundImage = global::ScalesTerminal.Properties.Resources.DialogForm;
            this.panelHotKeysSave.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panelHotKeysSave.Controls.Add( this.lTextPanelStoreHotKey );
            this.panelHotKeysSave.Controls.Add( this.bEndOfHotKeySave );
            this.panelHotKeysSave.Location = new System.Drawing.Point( 329, 66 );
            this.panelHotKeysSave.Name = "panelHotKeysSave";
            this.panelHotKeysSave.Size = new System.Drawing.Size( 336, 170 );
            this.panelHotKeysSave.TabIndex = 29;
            this.panelHotKeysSave.Visible = false;
            // 
            // lTextPanelStoreHotKey
            // 
            this.lTextPanelStoreHotKey.Font = new System.Drawing.Font( "Arial Narrow", 20.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 204 ) ) );
            this.lTextPanelStoreHotKey.ForeColor = System.Drawing.Color.White;
            this.lTextPanelStoreHotKey.Location = new System.Drawing.Point( 31, 12 );
            this.lTextPanelStoreHotKey.Name = "lTextPanelStoreHotKey";
            this.lTextPanelStoreHotKey.Size = new System.Drawing.Size( 282, 100 );
            this.lTextPanelStoreHotKey.TabIndex = 1;
            this.lTextPanelStoreHotKey.Text = "---";
            this.lTextPanelStoreHotKey.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // bEndOfHotKeySave
            // 
            this.bEndOfHotKeySave.FlatAppearance.BorderSize = 0;
            this.bEndOfHotKeySave.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.bEndOfHotKeySave.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.bEndOfHotKeySave.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bEndOfHotKeySave.ForeColor = System.Drawing.Color.Transparent;
            this.bEndOfHotKeySave.Location = new System.Drawing.Point( 213, 124 );
            this.bEndOfHotKeySave.Name = "bEndOfHotKeySave";
            this.bEndOfHotKeySave.Size = new System.Drawing.Size( 111, 39 );
            this.bEndOfHotKeySave.TabIndex = 0;
            this.bEndOfHotKeySave.UseVisualStyleBackColor = true;
            this.bEndOfHotKeySave.Click += new System.EventHandler( this.bEndOfHotKeySave_Click );
            // 
            // panelCalibrate
            // 
            this.panelCalibrate.BackColor = System.Drawing.Color.Transparent;
            this.panelCalibrate.Controls.Add( this.tEnterCalCode );
            this.panelCalibrate.Controls.Add( this.bEnterCalibrate );
            this.panelCalibrate.Location = new System.Drawing.Point( 132, 359 );
            this.panelCalibrate.Name = "panelCalibrate";
            this.panelCalibrate.Size = new System.Drawing.Size( 712, 160 );
            this.panelCalibrate.TabIndex = 28;
            this.panelCalibrate.Paint += new System.Windows.Forms.PaintEventHandler( this.panelCalibrate_Paint );
            // 
            // tEnterCalCode
            // 
            this.tEnterCalCode.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tEnterCalCode.Font = new System.Drawing.Font( "Arial", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 204 ) ) );
            this.tEnterCalCode.Location = new System.Drawing.Point( 290, 21 );
            this.tEnterCalCode.Name = "tEnterCalCode";
            this.tEnterCalCode.Size = new System.Drawing.Size( 136, 28 );
            this.tEnterCalCode.TabIndex = 2;
            this.tEnterCalCode.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.tEnterCalCode.TextChanged += new System.EventHandler( this.tEnterCalCode_TextChanged );
            this.tEnterCalCode.KeyDown += new System.Windows.Forms.KeyEventHandler( this.tEnterCalCode_KeyDown );
            // 
            // bEnterCalibrate
            // 
            this.bEnterCalibrate.FlatAppearance.BorderSize = 0;
            this.bEnterCalibrate.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.bEnterCalibrate.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.bEnterCalibrate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bEnterCalibrate.Location = new System.Drawing.Point( 204, 100 );
            this.bEnterCalibrate.Name = "bEnterCalibrate";
            this.bEnterCalibrate.Size = new System.Drawing.Size( 220, 47 );
            this.bEnterCalibrate.TabIndex = 1;
            this.bEnterCalibrate.UseVisualStyleBackColor = true;
            this.bEnterCalibrate.Click += new System.EventHandler( this.bEnterCalibrate_Click );
            // 
            // bTabTare
            // 
            this.bTabTare.BackColor = System.Drawing.Color.Transparent;
            this.bTabTare.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.bTabTare.FlatAppearance.BorderSize = 0;
            this.bTabTare.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.bTabTare.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.bTabTare.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bTabTare.Font = new System.Drawing.Font( "Arial Narrow", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 204 ) ) );
            this.bTabTare.Location = new System.Drawing.Point( 66, 24 );
            this.bTabTare.Name = "bTabTare";
            this.bTabTare.Size = new System.Drawing.Size( 171, 71 );
            this.bTabTare.TabIndex = 30;
            this.bTabTare.UseVisualStyleBackColor = false;
            this.bTabTare.Click += new System.EventHandler( this.bTabTare_Click );
            // 
            // panelTare
            // 
            this.panelTare.BackColor = System.Drawing.Color.Transparent;
            this.panelTare.Controls.Add( this.dGrid );
            this.panelTare.Controls.Add( this.bTareDelete );
            this.panelTare.Controls.Add( this.bTareAdd );
            this.panelTare.Controls.Add( this.bTareSet );
            this.panelTare.Controls.Add( this.tTareValue );
            this.panelTare.Location = new System.Drawing.Point( 27, 101 );
            this.panelTare.Name = "panelTare";
            this.panelTare.Size = new System.Drawing.Size( 851, 418 );
            this.panelTare.TabIndex = 31;
            // 
            // dGrid
            // 
            this.dGrid.BackgroundColor = System.Drawing.Color.White;
            this.dGrid.BorderStyle = System.Windows.Forms.BorderStyle.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font( "Arial Narrow", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 204 ) ) );
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.Navy;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dGrid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font( "Arial Narrow", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 204 ) ) );
            dataGridViewCellStyle2.ForeColor = System.Drawing.Color.Navy;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dGrid.DefaultCellStyle = dataGridViewCellStyle2;
            this.dGrid.Location = new System.Drawing.Point( 45, 68 );
            this.dGrid.Name = "dGrid";
            this.dGrid.Size = new System.Drawing.Size( 476, 284 );
            this.dGrid.TabIndex = 5;
            this.dGrid.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler( this.dGrid_MouseDoubleClick );
            // 
            // bTareDelete
            // 
            this.bTareDelete.FlatAppearance.BorderSize = 0;
            this.bTareDelete.FlatAppearance.CheckedBackColor = System.Drawing.Color.Transparent;
            this.bTareDelete.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.bTareDelete.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.bTareDelete.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bTareDelete.Location = new System.Drawing.Point( 438, 26 );
            this.bTareDelete.Name = "bTareDelete";
            this.bTareDelete.Size = new System.Drawing.Size( 95, 30 );
            this.bTareDelete.TabIndex = 3;
            this.bTareDelete.UseVisualStyleBackColor = true;
            this.bTareDelete.Click += new System.EventHandler( this.bTareDel_Click );
            // 
            // bTareAdd
            // 
            this.bTareAdd.FlatAppearance.BorderSize = 0;
            this.bTareAdd.FlatAppearance.CheckedBackColor = System.Drawing.Color.Transparent;
            this.bTareAdd.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.bTareAdd.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.bTareAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bTareAdd.Location = new System.Drawing.Point( 334, 26 );
            this.bTareAdd.Name = "bTareAdd";
            this.bTareAdd.Size = new System.Drawing.Size( 95, 30 );
            this.bTareAdd.TabIndex = 2;
            this.bTareAdd.UseVisualStyleBackColor = true;
            this.bTareAdd.Click += new System.EventHandler( this.bTareAdd_Click );
            // 
            // bTareSet
            // 
            this.bTareSet.FlatAppearance.BorderSize = 0;
            this.bTareSet.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.bTareSet.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.bTareSet.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bTareSet.Location = new System.Drawing.Point( 603, 263 );
            this.bTareSet.Name = "bTareSet";
            this.bTareSet.Size = new System.Drawing.Size( 171, 48 );
            this.bTareSet.TabIndex = 1;
            this.bTareSet.UseVisualStyleBackColor = true;
            this.bTareSet.Click += new System.EventHandler( this.bTareSet_Click );
            // 
            // tTareValue
            // 
            this.tTareValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tTareValue.Font = new System.Drawing.Font( "Arial Narrow", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 204 ) ) );
            this.tTareValue.Location = new System.Drawing.Point( 644, 190 );
            this.tTareValue.Name = "tTareValue";
            this.tTareValue.Size = new System.Drawing.Size( 100, 28 );
            this.tTareValue.TabIndex = 0;
            this.tTareValue.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.tTareValue.TextChanged += new System.EventHandler( this.tTareValue_TextChanged );
            this.tTareValue.KeyDown += new System.Windows.Forms.KeyEventHandler( this.tTareValue_KeyDown );
            // 
            // panelWarning
            // 
            this.panelWarning.BackColor = System.Drawing.Color.Transparent;
            this.panelWarning.BackgroundImage = global::ScalesTerminal.Properties.Resources.DialogForm;
            this.panelWarning.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panelWarning.Controls.Add( this.bExitFromCal );
            this.panelWarning.Controls.Add( this.lWarningText );
            this.panelWarning.Location = new System.Drawing.Point( 232, 179 );
            this.panelWarning.Name = "panelWarning";
            this.panelWarning.Size = new System.Drawing.Size( 392, 193 );
            this.panelWarning.TabIndex = 32;
            this.panelWarning.Visible = false;
            // 
            // bExitFromCal
            // 
            this.bExitFromCal.BackColor = System.Drawing.Color.Transparent;
            this.bExitFromCal.FlatAppearance.BorderSize = 0;
            this.bExitFromCal.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.bExitFromCal.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.bExitFromCal.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bExitFromCal.Location = new System.Drawing.Point( 246, 141 );
            this.bExitFromCal.Name = "bExitFromCal";
            this.bExitFromCal.Size = new System.Drawing.Size( 129, 45 );
            this.bExitFromCal.TabIndex = 2;
            this.bExitFromCal.UseVisualStyleBackColor = false;
            this.bExitFromCal.Click += new System.EventHandler( this.bExitFromCal_Click );
            // 
            // lWarningText
            // 
            this.lWarningText.Font = new System.Drawing.Font( "Arial Narrow", 20.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 204 ) ) );
            this.lWarningText.ForeColor = System.Drawing.Color.White;
            this.lWarningText.Location = new System.Drawing.Point( 27, 12 );
            this.lWarningText.Name = "lWarningText";
            this.lWarningText.Size = new System.Drawing.Size( 341, 165 );
            this.lWarningText.TabIndex = 0;
            this.lWarningText.Text = "---";
            this.lWarningText.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lWarningText.Click += new System.EventHandler( this.lWarningText_Click );
            // 
            // F_SettinhsCalibrate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::ScalesTerminal.Properties.Resources.SettingsTare;
            this.ClientSize = new System.Drawing.Size( 892, 552 );
            this.Controls.Add( this.panelWarning );
            this.Controls.Add( this.panelHotKeysSave );
            this.Controls.Add( this.panelCalibrate );
            this.Controls.Add( this.bTabTare );
            this.Controls.Add( this.panelHotKeys );
            this.Controls.Add( this.panelInfo );
            this.Controls.Add( this.bTabInfo );
            this.Controls.Add( this.bTabCalibrate );
            this.Controls.Add( this.bTabHotKey );
            this.Controls.Add( this.panelTare );
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ( (System.Drawing.Icon)( resources.GetObject( "$this.Icon" ) ) );
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "F_SettinhsCalibrate";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler( this.F_SettinhsCalibrate_FormClosing );
            this.Load += new System.EventHandler( this.F_SettinhsCalibrate_Load );
            this.Shown += new System.EventHandler( this.F_SettinhsCalibrate_Shown );
            this.panelInfo.ResumeLayout( false );
            this.panelHotKeys.ResumeLayout( false );
            this.panelHotKeys.PerformLayout();
            ( (System.ComponentModel.ISupportInitialize)( this.picRadioZpt ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.picRadioPoint ) ).EndInit();
            this.panelHotKeysSave.ResumeLayout( false );
            this.panelCalibrate.ResumeLayout( false );
            this.panelCalibrate.PerformLayout();
            this.panelTare.ResumeLayout( false );
            this.panelTare.PerformLayout();
            ( (System.ComponentModel.ISupportInitialize)( this.dGrid ) ).EndInit();
            this.panelWarning.ResumeLayout( false );
            this.ResumeLayout( false );

        }

        private System.Windows.Forms.Button bTabInfo;
        private System.Windows.Forms.Button bTabCalibrate;
        private System.Windows.Forms.Button bTabHotKey;
        private System.Windows.Forms.Panel panelInfo;
        private System.Windows.Forms.Button bInfoExit;
        private System.Windows.Forms.Label lKC_PO;
        private System.Windows.Forms.Label lVerPO;
        private System.Windows.Forms.Label lWCalCode;
        private System.Windows.Forms.Label lWTare;
        private System.Windows.Forms.Label lW_e;
        private System.Windows.Forms.Label lWMin;
        private System.Windows.Forms.Label lWMax;
        private System.Windows.Forms.Panel panelHotKeys;
        private System.Windows.Forms.Button bStoreHotKeys;
        private System.Windows.Forms.PictureBox picRadioPoint;
        private System.Windows.Forms.PictureBox picRadioZpt;
        private System.Windows.Forms.ComboBox cHotKey;
        private System.Windows.Forms.ComboBox cCtrlKey;
        private System.Windows.Forms.Panel panelCalibrate;
        private System.Windows.Forms.TextBox tEnterCalCode;
        private System.Windows.Forms.Button bEnterCalibrate;
        private System.Windows.Forms.Panel panelHotKeysSave;
        private System.Windows.Forms.Button bTabTare;
        private System.Windows.Forms.Button bSetDivisionZpt;
        private System.Windows.Forms.Button bSetDivisionPoint;
        private System.Windows.Forms.Panel panelTare;
        private System.Windows.Forms.Button bTareDelete;
        private System.Windows.Forms.Button bTareAdd;
        private System.Windows.Forms.Button bTareSet;
        private System.Windows.Forms.TextBox tTareValue;
        private System.Windows.Forms.DataGridView dGrid;
        private System.Windows.Forms.Panel panelWarning;
        private System.Windows.Forms.Button bExitFromCal;
        private System.Windows.Forms.Label lWarningText;
        private System.Windows.Forms.Button bHotKeysCancel;
        private System.Windows.Forms.Button bEndOfHotKeySave;
        private System.Windows.Forms.Label lTextPanelStoreHotKey;
    }
}
