namespace PartnerServer
{
    partial class PartnerSrv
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
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PartnerSrv));
            this.txtLog = new System.Windows.Forms.TextBox();
            this.btnConnect = new System.Windows.Forms.Button();
            this.Conned = new System.Windows.Forms.ColumnHeader();
            this.Enabled = new System.Windows.Forms.ColumnHeader();
            this.ClerkID = new System.Windows.Forms.ColumnHeader();
            this.Fiscode = new System.Windows.Forms.ColumnHeader();
            this.Host = new System.Windows.Forms.ColumnHeader();
            this.Type = new System.Windows.Forms.ColumnHeader();
            this.Handle = new System.Windows.Forms.ColumnHeader();
            this.listViewCM = new System.Windows.Forms.ListView();
            this.Handletxt = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
            this.lbCurHandle = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel4 = new System.Windows.Forms.ToolStripStatusLabel();
            this.Label1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel_FendeDex = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel5 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel_Partner = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel7 = new System.Windows.Forms.ToolStripStatusLabel();
            this.label_StatusCm = new System.Windows.Forms.Label();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPage_Operatiuni = new System.Windows.Forms.TabPage();
            this.checkBox_RunAtStartup = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.pictureBox_Partner = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.button_Ascunde = new System.Windows.Forms.Button();
            this.button_RaportX = new System.Windows.Forms.Button();
            this.button_RaportZ = new System.Windows.Forms.Button();
            this.pictureBoxCM = new System.Windows.Forms.PictureBox();
            this.tabPage_Licenta = new System.Windows.Forms.TabPage();
            this.button_CopyClipBoard = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.button_SaveCodActivare = new System.Windows.Forms.Button();
            this.textBox_Licenta = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label_SerieFiscalaCm = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label_StatusCmLicenta = new System.Windows.Forms.Label();
            this.tabPage_Jurnal = new System.Windows.Forms.TabPage();
            this.fileSystemWatcher = new System.IO.FileSystemWatcher();
            this.backgroundWorker_ListareBonuri = new System.ComponentModel.BackgroundWorker();
            this.timer_ListareBonuri = new System.Windows.Forms.Timer(this.components);
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.imageList16x16 = new System.Windows.Forms.ImageList(this.components);
            this.label2 = new System.Windows.Forms.Label();
            this.linkLabel_Documentatie = new System.Windows.Forms.LinkLabel();
            this.toolStripMenuItem_InchideBon = new System.Windows.Forms.ToolStripMenuItem();
            this.configurariToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.startToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.stopToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip1.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.tabPage_Operatiuni.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Partner)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxCM)).BeginInit();
            this.tabPage_Licenta.SuspendLayout();
            this.tabPage_Jurnal.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher)).BeginInit();
            this.SuspendLayout();
            // 
            // txtLog
            // 
            this.txtLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtLog.ForeColor = System.Drawing.Color.Transparent;
            this.txtLog.Location = new System.Drawing.Point(3, 3);
            this.txtLog.Multiline = true;
            this.txtLog.Name = "txtLog";
            this.txtLog.ReadOnly = true;
            this.txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtLog.Size = new System.Drawing.Size(530, 287);
            this.txtLog.TabIndex = 5;
            // 
            // btnConnect
            // 
            this.btnConnect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnConnect.Location = new System.Drawing.Point(375, 139);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new System.Drawing.Size(124, 25);
            this.btnConnect.TabIndex = 16;
            this.btnConnect.Text = "Test conexiune";
            this.btnConnect.UseVisualStyleBackColor = true;
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // Conned
            // 
            this.Conned.Text = "Conned";
            this.Conned.Width = 52;
            // 
            // Enabled
            // 
            this.Enabled.Text = "Enabled";
            this.Enabled.Width = 57;
            // 
            // ClerkID
            // 
            this.ClerkID.Text = "ClerkID";
            this.ClerkID.Width = 59;
            // 
            // Fiscode
            // 
            this.Fiscode.Text = "Fiscode";
            this.Fiscode.Width = 79;
            // 
            // Host
            // 
            this.Host.Text = "Host";
            this.Host.Width = 123;
            // 
            // Type
            // 
            this.Type.Text = "Type";
            this.Type.Width = 51;
            // 
            // Handle
            // 
            this.Handle.Text = "Handle";
            this.Handle.Width = 69;
            // 
            // listViewCM
            // 
            this.listViewCM.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.Handle,
            this.Type,
            this.Host,
            this.Fiscode,
            this.ClerkID,
            this.Enabled,
            this.Conned});
            this.listViewCM.Dock = System.Windows.Forms.DockStyle.Top;
            this.listViewCM.FullRowSelect = true;
            this.listViewCM.GridLines = true;
            this.listViewCM.Location = new System.Drawing.Point(3, 3);
            this.listViewCM.Name = "listViewCM";
            this.listViewCM.Size = new System.Drawing.Size(530, 110);
            this.listViewCM.TabIndex = 15;
            this.listViewCM.UseCompatibleStateImageBehavior = false;
            this.listViewCM.View = System.Windows.Forms.View.Details;
            this.listViewCM.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listViewCM_ItemSelectionChanged);
            // 
            // Handletxt
            // 
            this.Handletxt.Name = "Handletxt";
            this.Handletxt.Size = new System.Drawing.Size(0, 19);
            // 
            // toolStripStatusLabel2
            // 
            this.toolStripStatusLabel2.Name = "toolStripStatusLabel2";
            this.toolStripStatusLabel2.Size = new System.Drawing.Size(0, 19);
            // 
            // lbCurHandle
            // 
            this.lbCurHandle.BorderStyle = System.Windows.Forms.Border3DStyle.Raised;
            this.lbCurHandle.ForeColor = System.Drawing.Color.DodgerBlue;
            this.lbCurHandle.Name = "lbCurHandle";
            this.lbCurHandle.Size = new System.Drawing.Size(64, 19);
            this.lbCurHandle.Text = "CurHandle";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel4,
            this.lbCurHandle,
            this.toolStripStatusLabel2,
            this.Handletxt,
            this.Label1,
            this.toolStripStatusLabel_FendeDex,
            this.toolStripStatusLabel5,
            this.toolStripStatusLabel_Partner,
            this.toolStripStatusLabel7});
            this.statusStrip1.Location = new System.Drawing.Point(0, 345);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(583, 24);
            this.statusStrip1.TabIndex = 17;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel4
            // 
            this.toolStripStatusLabel4.Name = "toolStripStatusLabel4";
            this.toolStripStatusLabel4.Size = new System.Drawing.Size(10, 19);
            this.toolStripStatusLabel4.Text = " ";
            // 
            // Label1
            // 
            this.Label1.AutoSize = false;
            this.Label1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(100, 19);
            // 
            // toolStripStatusLabel_FendeDex
            // 
            this.toolStripStatusLabel_FendeDex.IsLink = true;
            this.toolStripStatusLabel_FendeDex.Name = "toolStripStatusLabel_FendeDex";
            this.toolStripStatusLabel_FendeDex.Size = new System.Drawing.Size(110, 19);
            this.toolStripStatusLabel_FendeDex.Text = "www.app-vendor.example";
            this.toolStripStatusLabel_FendeDex.Click += new System.EventHandler(this.toolStripStatusLabel_Click);
            // 
            // toolStripStatusLabel5
            // 
            this.toolStripStatusLabel5.Name = "toolStripStatusLabel5";
            this.toolStripStatusLabel5.Size = new System.Drawing.Size(55, 19);
            this.toolStripStatusLabel5.Text = "                ";
            // 
            // toolStripStatusLabel_Partner
            // 
            this.toolStripStatusLabel_Partner.IsLink = true;
            this.toolStripStatusLabel_Partner.Name = "toolStripStatusLabel_Partner";
            this.toolStripStatusLabel_Partner.Size = new System.Drawing.Size(116, 19);
            this.toolStripStatusLabel_Partner.Text = "www.register-vendor.example";
            this.toolStripStatusLabel_Partner.Click += new System.EventHandler(this.toolStripStatusLabel_Click);
            // 
            // toolStripStatusLabel7
            // 
            this.toolStripStatusLabel7.Name = "toolStripStatusLabel7";
            this.toolStripStatusLabel7.Size = new System.Drawing.Size(13, 19);
            this.toolStripStatusLabel7.Text = "  ";
            // 
            // label_StatusCm
            // 
            this.label_StatusCm.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label_StatusCm.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_StatusCm.Location = new System.Drawing.Point(327, 108);
            this.label_StatusCm.Name = "label_StatusCm";
            this.label_StatusCm.Size = new System.Drawing.Size(209, 37);
            this.label_StatusCm.TabIndex = 21;
            this.label_StatusCm.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabPage_Operatiuni);
            this.tabControl.Controls.Add(this.tabPage_Licenta);
            this.tabControl.Controls.Add(this.tabPage_Jurnal);
            this.tabControl.Location = new System.Drawing.Point(18, 12);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(544, 319);
            this.tabControl.TabIndex = 22;
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
            // 
            // tabPage_Operatiuni
            // 
            this.tabPage_Operatiuni.Controls.Add(this.checkBox_RunAtStartup);
            this.tabPage_Operatiuni.Controls.Add(this.groupBox1);
            this.tabPage_Operatiuni.Controls.Add(this.button_Ascunde);
            this.tabPage_Operatiuni.Controls.Add(this.button_RaportX);
            this.tabPage_Operatiuni.Controls.Add(this.button_RaportZ);
            this.tabPage_Operatiuni.Controls.Add(this.btnConnect);
            this.tabPage_Operatiuni.Controls.Add(this.pictureBoxCM);
            this.tabPage_Operatiuni.Controls.Add(this.label_StatusCm);
            this.tabPage_Operatiuni.Location = new System.Drawing.Point(4, 22);
            this.tabPage_Operatiuni.Name = "tabPage_Operatiuni";
            this.tabPage_Operatiuni.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_Operatiuni.Size = new System.Drawing.Size(536, 293);
            this.tabPage_Operatiuni.TabIndex = 0;
            this.tabPage_Operatiuni.Text = "Operațiuni";
            this.tabPage_Operatiuni.UseVisualStyleBackColor = true;
            // 
            // checkBox_RunAtStartup
            // 
            this.checkBox_RunAtStartup.AutoSize = true;
            this.checkBox_RunAtStartup.Location = new System.Drawing.Point(6, 9);
            this.checkBox_RunAtStartup.Name = "checkBox_RunAtStartup";
            this.checkBox_RunAtStartup.Size = new System.Drawing.Size(232, 17);
            this.checkBox_RunAtStartup.TabIndex = 26;
            this.checkBox_RunAtStartup.Text = "Pornește aplicația automat la start Windows";
            this.checkBox_RunAtStartup.UseVisualStyleBackColor = true;
            this.checkBox_RunAtStartup.CheckedChanged += new System.EventHandler(this.checkBox_RunAtStartup_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.groupBox1.BackColor = System.Drawing.Color.Transparent;
            this.groupBox1.Controls.Add(this.pictureBox_Partner);
            this.groupBox1.Controls.Add(this.pictureBox1);
            this.groupBox1.Location = new System.Drawing.Point(6, 194);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(524, 92);
            this.groupBox1.TabIndex = 25;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Aplicație dezvoltată de                                                             " +
    "      în colaborare cu ";
            // 
            // pictureBox_Partner
            // 
            this.pictureBox_Partner.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox_Partner.Image = global::PartnerServer.Properties.Resources.partner_logo_new;
            this.pictureBox_Partner.Location = new System.Drawing.Point(298, 20);
            this.pictureBox_Partner.Name = "pictureBox_Partner";
            this.pictureBox_Partner.Size = new System.Drawing.Size(217, 65);
            this.pictureBox_Partner.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox_Partner.TabIndex = 7;
            this.pictureBox_Partner.TabStop = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.Image = global::PartnerServer.Properties.Resources.SiglaFendeDex;
            this.pictureBox1.Location = new System.Drawing.Point(10, 18);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(265, 65);
            this.pictureBox1.TabIndex = 6;
            this.pictureBox1.TabStop = false;
            // 
            // button_Ascunde
            // 
            this.button_Ascunde.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_Ascunde.Image = global::PartnerServer.Properties.Resources.control_270;
            this.button_Ascunde.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button_Ascunde.Location = new System.Drawing.Point(12, 137);
            this.button_Ascunde.Name = "button_Ascunde";
            this.button_Ascunde.Size = new System.Drawing.Size(305, 41);
            this.button_Ascunde.TabIndex = 23;
            this.button_Ascunde.Text = "Ascunde";
            this.button_Ascunde.UseVisualStyleBackColor = true;
            this.button_Ascunde.Click += new System.EventHandler(this.button_Ascunde_Click);
            // 
            // button_RaportX
            // 
            this.button_RaportX.Image = global::PartnerServer.Properties.Resources.receipt_shred;
            this.button_RaportX.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button_RaportX.Location = new System.Drawing.Point(12, 37);
            this.button_RaportX.Name = "button_RaportX";
            this.button_RaportX.Size = new System.Drawing.Size(305, 41);
            this.button_RaportX.TabIndex = 4;
            this.button_RaportX.Text = "Raport X";
            this.button_RaportX.UseVisualStyleBackColor = true;
            this.button_RaportX.Click += new System.EventHandler(this.button_RaportX_Click);
            // 
            // button_RaportZ
            // 
            this.button_RaportZ.Image = global::PartnerServer.Properties.Resources.receipt_text;
            this.button_RaportZ.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button_RaportZ.Location = new System.Drawing.Point(12, 84);
            this.button_RaportZ.Name = "button_RaportZ";
            this.button_RaportZ.Size = new System.Drawing.Size(305, 41);
            this.button_RaportZ.TabIndex = 5;
            this.button_RaportZ.Text = "Raport Z";
            this.button_RaportZ.UseVisualStyleBackColor = true;
            this.button_RaportZ.Click += new System.EventHandler(this.button_RaportZ_Click);
            // 
            // pictureBoxCM
            // 
            this.pictureBoxCM.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBoxCM.Image = global::PartnerServer.Properties.Resources.casad;
            this.pictureBoxCM.Location = new System.Drawing.Point(375, 9);
            this.pictureBoxCM.Name = "pictureBoxCM";
            this.pictureBoxCM.Size = new System.Drawing.Size(127, 96);
            this.pictureBoxCM.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxCM.TabIndex = 20;
            this.pictureBoxCM.TabStop = false;
            // 
            // tabPage_Licenta
            // 
            this.tabPage_Licenta.Controls.Add(this.button_CopyClipBoard);
            this.tabPage_Licenta.Controls.Add(this.label5);
            this.tabPage_Licenta.Controls.Add(this.linkLabel1);
            this.tabPage_Licenta.Controls.Add(this.button_SaveCodActivare);
            this.tabPage_Licenta.Controls.Add(this.textBox_Licenta);
            this.tabPage_Licenta.Controls.Add(this.label4);
            this.tabPage_Licenta.Controls.Add(this.label_SerieFiscalaCm);
            this.tabPage_Licenta.Controls.Add(this.label3);
            this.tabPage_Licenta.Controls.Add(this.label_StatusCmLicenta);
            this.tabPage_Licenta.Location = new System.Drawing.Point(4, 22);
            this.tabPage_Licenta.Name = "tabPage_Licenta";
            this.tabPage_Licenta.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_Licenta.Size = new System.Drawing.Size(536, 293);
            this.tabPage_Licenta.TabIndex = 2;
            this.tabPage_Licenta.Text = "Licență";
            this.tabPage_Licenta.UseVisualStyleBackColor = true;
            // 
            // button_CopyClipBoard
            // 
            this.button_CopyClipBoard.Location = new System.Drawing.Point(155, 95);
            this.button_CopyClipBoard.Name = "button_CopyClipBoard";
            this.button_CopyClipBoard.Size = new System.Drawing.Size(216, 31);
            this.button_CopyClipBoard.TabIndex = 30;
            this.button_CopyClipBoard.Text = "Copiază cod de activare în ClipBoard";
            this.button_CopyClipBoard.UseVisualStyleBackColor = true;
            this.button_CopyClipBoard.Click += new System.EventHandler(this.button_CopyClipBoard_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(93, 246);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(359, 13);
            this.label5.TabIndex = 29;
            this.label5.Text = "Pentru coduri de activare vă rugăm să ne contactați la numărul de telefon :";
            // 
            // linkLabel1
            // 
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.linkLabel1.Location = new System.Drawing.Point(192, 266);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(136, 13);
            this.linkLabel1.TabIndex = 28;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "Telefon : 000 0000000";
            // 
            // button_SaveCodActivare
            // 
            this.button_SaveCodActivare.Location = new System.Drawing.Point(155, 192);
            this.button_SaveCodActivare.Name = "button_SaveCodActivare";
            this.button_SaveCodActivare.Size = new System.Drawing.Size(213, 31);
            this.button_SaveCodActivare.TabIndex = 27;
            this.button_SaveCodActivare.Text = "Salvează cod activare";
            this.button_SaveCodActivare.UseVisualStyleBackColor = true;
            this.button_SaveCodActivare.Click += new System.EventHandler(this.button_SaveCodActivare_Click);
            // 
            // textBox_Licenta
            // 
            this.textBox_Licenta.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBox_Licenta.Location = new System.Drawing.Point(247, 149);
            this.textBox_Licenta.Name = "textBox_Licenta";
            this.textBox_Licenta.Size = new System.Drawing.Size(124, 21);
            this.textBox_Licenta.TabIndex = 26;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(151, 154);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(87, 13);
            this.label4.TabIndex = 25;
            this.label4.Text = "Cod activare :";
            // 
            // label_SerieFiscalaCm
            // 
            this.label_SerieFiscalaCm.AutoSize = true;
            this.label_SerieFiscalaCm.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_SerieFiscalaCm.Location = new System.Drawing.Point(244, 72);
            this.label_SerieFiscalaCm.Name = "label_SerieFiscalaCm";
            this.label_SerieFiscalaCm.Size = new System.Drawing.Size(19, 13);
            this.label_SerieFiscalaCm.TabIndex = 24;
            this.label_SerieFiscalaCm.Text = "...";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(153, 72);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(85, 13);
            this.label3.TabIndex = 23;
            this.label3.Text = "Serie fiscală :";
            // 
            // label_StatusCmLicenta
            // 
            this.label_StatusCmLicenta.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.label_StatusCmLicenta.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_StatusCmLicenta.Location = new System.Drawing.Point(155, 31);
            this.label_StatusCmLicenta.Name = "label_StatusCmLicenta";
            this.label_StatusCmLicenta.Size = new System.Drawing.Size(209, 37);
            this.label_StatusCmLicenta.TabIndex = 22;
            this.label_StatusCmLicenta.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // tabPage_Jurnal
            // 
            this.tabPage_Jurnal.Controls.Add(this.txtLog);
            this.tabPage_Jurnal.Controls.Add(this.listViewCM);
            this.tabPage_Jurnal.Location = new System.Drawing.Point(4, 22);
            this.tabPage_Jurnal.Name = "tabPage_Jurnal";
            this.tabPage_Jurnal.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_Jurnal.Size = new System.Drawing.Size(536, 293);
            this.tabPage_Jurnal.TabIndex = 1;
            this.tabPage_Jurnal.Text = "Jurnal";
            this.tabPage_Jurnal.UseVisualStyleBackColor = true;
            // 
            // fileSystemWatcher
            // 
            this.fileSystemWatcher.EnableRaisingEvents = true;
            this.fileSystemWatcher.Filter = "*.inp";
            this.fileSystemWatcher.NotifyFilter = System.IO.NotifyFilters.FileName | System.IO.NotifyFilters.LastWrite;
            this.fileSystemWatcher.SynchronizingObject = this;
            this.fileSystemWatcher.Changed += new System.IO.FileSystemEventHandler(this.fileSystemWatcher_Changed);
            this.fileSystemWatcher.Created += new System.IO.FileSystemEventHandler(this.fileSystemWatcher_Created);
            // 
            // backgroundWorker_ListareBonuri
            // 
            this.backgroundWorker_ListareBonuri.WorkerReportsProgress = true;
            this.backgroundWorker_ListareBonuri.WorkerSupportsCancellation = true;
            this.backgroundWorker_ListareBonuri.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_ListareBonuri_DoWork);
            // 
            // timer_ListareBonuri
            // 
            this.timer_ListareBonuri.Interval = 500;
            this.timer_ListareBonuri.Tick += new System.EventHandler(this.timer_ListareBonuri_Tick);
            // 
            // notifyIcon
            // 
            this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
            this.notifyIcon.Text = "Server Partner";
            this.notifyIcon.Visible = true;
            this.notifyIcon.Click += new System.EventHandler(this.notifyIcon_Click);
            // 
            // imageList16x16
            // 
            this.imageList16x16.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList16x16.ImageStream")));
            this.imageList16x16.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList16x16.Images.SetKeyName(0, "control_power.png");
            this.imageList16x16.Images.SetKeyName(1, "control_pause.png");
            this.imageList16x16.Images.SetKeyName(2, "control.png");
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 208);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(0, 13);
            this.label2.TabIndex = 24;
            // 
            // linkLabel_Documentatie
            // 
            this.linkLabel_Documentatie.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.linkLabel_Documentatie.Image = global::PartnerServer.Properties.Resources.information;
            this.linkLabel_Documentatie.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.linkLabel_Documentatie.Location = new System.Drawing.Point(457, 9);
            this.linkLabel_Documentatie.Name = "linkLabel_Documentatie";
            this.linkLabel_Documentatie.Size = new System.Drawing.Size(102, 15);
            this.linkLabel_Documentatie.TabIndex = 27;
            this.linkLabel_Documentatie.TabStop = true;
            this.linkLabel_Documentatie.Text = "Documentație";
            this.linkLabel_Documentatie.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.linkLabel_Documentatie.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_Documentatie_LinkClicked);
            // 
            // toolStripMenuItem_InchideBon
            // 
            this.toolStripMenuItem_InchideBon.Image = global::PartnerServer.Properties.Resources.control_stop_square;
            this.toolStripMenuItem_InchideBon.Name = "toolStripMenuItem_InchideBon";
            this.toolStripMenuItem_InchideBon.Size = new System.Drawing.Size(147, 22);
            this.toolStripMenuItem_InchideBon.Text = "Inchide bon";
            // 
            // configurariToolStripMenuItem
            // 
            this.configurariToolStripMenuItem.Image = global::PartnerServer.Properties.Resources.gear;
            this.configurariToolStripMenuItem.Name = "configurariToolStripMenuItem";
            this.configurariToolStripMenuItem.Size = new System.Drawing.Size(147, 22);
            this.configurariToolStripMenuItem.Text = "Configurari";
            // 
            // startToolStripMenuItem
            // 
            this.startToolStripMenuItem.Enabled = false;
            this.startToolStripMenuItem.Image = global::PartnerServer.Properties.Resources.control;
            this.startToolStripMenuItem.Name = "startToolStripMenuItem";
            this.startToolStripMenuItem.Size = new System.Drawing.Size(147, 22);
            this.startToolStripMenuItem.Text = "Start";
            // 
            // stopToolStripMenuItem
            // 
            this.stopToolStripMenuItem.Image = global::PartnerServer.Properties.Resources.control_pause;
            this.stopToolStripMenuItem.Name = "stopToolStripMenuItem";
            this.stopToolStripMenuItem.Size = new System.Drawing.Size(147, 22);
            this.stopToolStripMenuItem.Text = "Stop";
            // 
            // PartnerSrv
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(583, 369);
            this.Controls.Add(this.linkLabel_Documentatie);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.statusStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PartnerSrv";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Server casa de marcat Partner 200/600 - versiunea 1.6";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form_Closing);
            this.Load += new System.EventHandler(this.PartnerSrv_Load);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.tabControl.ResumeLayout(false);
            this.tabPage_Operatiuni.ResumeLayout(false);
            this.tabPage_Operatiuni.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Partner)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxCM)).EndInit();
            this.tabPage_Licenta.ResumeLayout(false);
            this.tabPage_Licenta.PerformLayout();
            this.tabPage_Jurnal.ResumeLayout(false);
            this.tabPage_Jurnal.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox txtLog;
        private System.Windows.Forms.Button btnConnect;
        private System.Windows.Forms.ColumnHeader Conned;
        private System.Windows.Forms.ColumnHeader Enabled;
        private System.Windows.Forms.ColumnHeader ClerkID;
        private System.Windows.Forms.ColumnHeader Fiscode;
        private System.Windows.Forms.ColumnHeader Host;
        private System.Windows.Forms.ColumnHeader Type;
        private System.Windows.Forms.ColumnHeader Handle;
        private System.Windows.Forms.ListView listViewCM;
        private System.Windows.Forms.ToolStripStatusLabel Handletxt;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel2;
        private System.Windows.Forms.ToolStripStatusLabel lbCurHandle;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.PictureBox pictureBoxCM;
        private System.Windows.Forms.Label label_StatusCm;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabPage_Operatiuni;
        private System.Windows.Forms.TabPage tabPage_Jurnal;
        private System.IO.FileSystemWatcher fileSystemWatcher;
        private System.ComponentModel.BackgroundWorker backgroundWorker_ListareBonuri;
        private System.Windows.Forms.Timer timer_ListareBonuri;
        private System.Windows.Forms.NotifyIcon notifyIcon;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_InchideBon;
        private System.Windows.Forms.Button button_RaportX;
        private System.Windows.Forms.Button button_RaportZ;
        private System.Windows.Forms.ToolStripMenuItem configurariToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem startToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem stopToolStripMenuItem;
        private System.Windows.Forms.ImageList imageList16x16;
        private System.Windows.Forms.Button button_Ascunde;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.PictureBox pictureBox_Partner;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel_Partner;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel4;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.CheckBox checkBox_RunAtStartup;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel_FendeDex;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel5;
        private System.Windows.Forms.TabPage tabPage_Licenta;
        private System.Windows.Forms.Label label_SerieFiscalaCm;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label_StatusCmLicenta;
        private System.Windows.Forms.Button button_SaveCodActivare;
        private System.Windows.Forms.TextBox textBox_Licenta;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.LinkLabel linkLabel1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel7;
        private System.Windows.Forms.ToolStripStatusLabel Label1;
        private System.Windows.Forms.LinkLabel linkLabel_Documentatie;
        private System.Windows.Forms.Button button_CopyClipBoard;

    }
}
