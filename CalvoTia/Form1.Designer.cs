using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CalvoTia
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Panels start hidden and tiny; other code must show and size them.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            notifyIcon1 = new System.Windows.Forms.NotifyIcon(components);
            contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(components);
            enableVNCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            onlineUpdateSilentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            onlineUpdateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            pictureBox_OnlineUpdate = new System.Windows.Forms.PictureBox();
            panel_Features = new System.Windows.Forms.Panel();
            pictureBox_DCD = new System.Windows.Forms.PictureBox();
            textBox_VH = new System.Windows.Forms.TextBox();
            pictureBox_VH_Off = new System.Windows.Forms.PictureBox();
            pictureBox_VH_On = new System.Windows.Forms.PictureBox();
            textBox_SmartParing = new System.Windows.Forms.TextBox();
            pictureBox_SmartParing_On = new System.Windows.Forms.PictureBox();
            pictureBox_SmartParing_Off = new System.Windows.Forms.PictureBox();
            textBox_RemoteAssistance2 = new System.Windows.Forms.TextBox();
            pictureBox_RemoteAssistance2 = new System.Windows.Forms.PictureBox();
            textBox_OnlineUpdate = new System.Windows.Forms.TextBox();
            pictureBox2 = new System.Windows.Forms.PictureBox();
            pictureBox_Disable_Right = new System.Windows.Forms.PictureBox();
            textBox_DataServer = new System.Windows.Forms.TextBox();
            textBox_License = new System.Windows.Forms.TextBox();
            textBox_ModelName = new System.Windows.Forms.TextBox();
            textBox_ProductSN = new System.Windows.Forms.TextBox();
            textBox_Version = new System.Windows.Forms.TextBox();
            pictureBox_Disable_Left = new System.Windows.Forms.PictureBox();
            pictureBox_DataServer = new System.Windows.Forms.PictureBox();
            pictureBox_ModelName = new System.Windows.Forms.PictureBox();
            pictureBox_ProductSN = new System.Windows.Forms.PictureBox();
            pictureBox_Version = new System.Windows.Forms.PictureBox();
            panel_Status = new System.Windows.Forms.Panel();
            pictureBox_LicenseDisable = new System.Windows.Forms.PictureBox();
            pictureBox_LicenseEnable = new System.Windows.Forms.PictureBox();
            pictureBox_Offline = new System.Windows.Forms.PictureBox();
            pictureBox_Online = new System.Windows.Forms.PictureBox();
            pictureBox_Warning = new System.Windows.Forms.PictureBox();
            pictureBox_Minimize = new System.Windows.Forms.PictureBox();
            panel_Agreement = new System.Windows.Forms.Panel();
            label_InputSN = new System.Windows.Forms.Label();
            textBox_InputSN = new System.Windows.Forms.TextBox();
            button_Confirm = new System.Windows.Forms.Button();
            button_Skip = new System.Windows.Forms.Button();
            webBrowser1 = new System.Windows.Forms.WebBrowser();
            richTextBox_agreement = new System.Windows.Forms.RichTextBox();
            button_Agree = new System.Windows.Forms.Button();
            button_Disagree = new System.Windows.Forms.Button();
            panel_Buttons = new System.Windows.Forms.Panel();
            pictureBox_Features_Enable = new System.Windows.Forms.PictureBox();
            pictureBox_Features_Disable = new System.Windows.Forms.PictureBox();
            pictureBox_Status_Disable = new System.Windows.Forms.PictureBox();
            pictureBox_Status_Enable = new System.Windows.Forms.PictureBox();
            panel_SmartParing_On = new System.Windows.Forms.Panel();
            pictureBox_50G_Button = new System.Windows.Forms.PictureBox();
            pictureBox_24G_Button = new System.Windows.Forms.PictureBox();
            pictureBox_SP_ON_Check = new System.Windows.Forms.PictureBox();
            pictureBox_SP_ON_UnCheck = new System.Windows.Forms.PictureBox();
            pictureBox_SP_ON_Cancel = new System.Windows.Forms.PictureBox();
            pictureBox_SP_On_Confirm = new System.Windows.Forms.PictureBox();
            textBox_SP_ON_NewPWAgain = new System.Windows.Forms.TextBox();
            textBox_SP_ON_NewPW = new System.Windows.Forms.TextBox();
            textBox_SP_ON_PW = new System.Windows.Forms.TextBox();
            textBox_SP_ON_SSID = new System.Windows.Forms.TextBox();
            pictureBox_SmartParing_Setting1 = new System.Windows.Forms.PictureBox();
            panel_SmartParing_Off = new System.Windows.Forms.Panel();
            pictureBox_SP_OFF_Check = new System.Windows.Forms.PictureBox();
            pictureBox_SP_OFF_UnCheck = new System.Windows.Forms.PictureBox();
            pictureBox_SP_OFF_Cancel = new System.Windows.Forms.PictureBox();
            pictureBox_SP_OFF_Confirm = new System.Windows.Forms.PictureBox();
            textBox_SP_OFF_PW = new System.Windows.Forms.TextBox();
            textBox_SP_OFF_SSID = new System.Windows.Forms.TextBox();
            pictureBox6 = new System.Windows.Forms.PictureBox();
            panel_VH_On = new System.Windows.Forms.Panel();
            pictureBox_VH_Off_UnUse = new System.Windows.Forms.PictureBox();
            pictureBox_VH_Off_Use = new System.Windows.Forms.PictureBox();
            treeView_VH_Client = new System.Windows.Forms.TreeView();
            pictureBox_VH_On_Cancel = new System.Windows.Forms.PictureBox();
            pictureBox_VH_On_UnUse = new System.Windows.Forms.PictureBox();
            pictureBox_VH_On_Use = new System.Windows.Forms.PictureBox();
            pictureBox1 = new System.Windows.Forms.PictureBox();
            panel_DCD = new System.Windows.Forms.Panel();
            pictureBox9 = new System.Windows.Forms.PictureBox();
            contextMenuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_OnlineUpdate)).BeginInit();
            panel_Features.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_DCD)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_VH_Off)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_VH_On)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_SmartParing_On)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_SmartParing_Off)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_RemoteAssistance2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_Disable_Right)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_Disable_Left)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_DataServer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_ModelName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_ProductSN)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_Version)).BeginInit();
            panel_Status.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_LicenseDisable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_LicenseEnable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_Offline)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_Online)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_Warning)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_Minimize)).BeginInit();
            panel_Agreement.SuspendLayout();
            panel_Buttons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_Features_Enable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_Features_Disable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_Status_Disable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_Status_Enable)).BeginInit();
            panel_SmartParing_On.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_50G_Button)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_24G_Button)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_SP_ON_Check)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_SP_ON_UnCheck)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_SP_ON_Cancel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_SP_On_Confirm)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_SmartParing_Setting1)).BeginInit();
            panel_SmartParing_Off.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_SP_OFF_Check)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_SP_OFF_UnCheck)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_SP_OFF_Cancel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_SP_OFF_Confirm)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox6)).BeginInit();
            panel_VH_On.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_VH_Off_UnUse)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_VH_Off_Use)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_VH_On_Cancel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_VH_On_UnUse)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_VH_On_Use)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).BeginInit();
            panel_DCD.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(pictureBox9)).BeginInit();
            this.SuspendLayout();
            // 
            // notifyIcon1
            // 
            notifyIcon1.BalloonTipText = "RALSABEX Edge Service";
            notifyIcon1.ContextMenuStrip = contextMenuStrip1;
            notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            notifyIcon1.Text = "RALSABEX Edge Service";
            notifyIcon1.Visible = true;
            notifyIcon1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseDoubleClick);
            // 
            // contextMenuStrip1
            // 
            contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            enableVNCToolStripMenuItem,
            toolStripSeparator2,
            onlineUpdateSilentToolStripMenuItem,
            onlineUpdateToolStripMenuItem,
            toolStripSeparator1,
            exitToolStripMenuItem});
            contextMenuStrip1.Name = "contextMenuStrip1";
            contextMenuStrip1.Size = new System.Drawing.Size(192, 104);
            // 
            // enableVNCToolStripMenuItem
            // 
            enableVNCToolStripMenuItem.Name = "enableVNCToolStripMenuItem";
            enableVNCToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
            enableVNCToolStripMenuItem.Text = "Enable VNC";
            enableVNCToolStripMenuItem.Click += new System.EventHandler(this.enableVNCToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new System.Drawing.Size(188, 6);
            // 
            // onlineUpdateSilentToolStripMenuItem
            // 
            onlineUpdateSilentToolStripMenuItem.Name = "onlineUpdateSilentToolStripMenuItem";
            onlineUpdateSilentToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
            onlineUpdateSilentToolStripMenuItem.Text = "Online Update Silent";
            onlineUpdateSilentToolStripMenuItem.Visible = false;
            onlineUpdateSilentToolStripMenuItem.Click += new System.EventHandler(this.onlineUpdateSilentToolStripMenuItem_Click);
            // 
            // onlineUpdateToolStripMenuItem
            // 
            onlineUpdateToolStripMenuItem.Name = "onlineUpdateToolStripMenuItem";
            onlineUpdateToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
            onlineUpdateToolStripMenuItem.Text = "Online Update";
            onlineUpdateToolStripMenuItem.Click += new System.EventHandler(this.onlineUpdateToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new System.Drawing.Size(188, 6);
            // 
            // exitToolStripMenuItem
            // 
            exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            exitToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
            exitToolStripMenuItem.Text = "Exit";
            exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // pictureBox_OnlineUpdate
            // 
            pictureBox_OnlineUpdate.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_OnlineUpdate.Image")));
            pictureBox_OnlineUpdate.Location = new System.Drawing.Point(212, 0);
            pictureBox_OnlineUpdate.Margin = new System.Windows.Forms.Padding(0);
            pictureBox_OnlineUpdate.Name = "pictureBox_OnlineUpdate";
            pictureBox_OnlineUpdate.Size = new System.Drawing.Size(205, 198);
            pictureBox_OnlineUpdate.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox_OnlineUpdate.TabIndex = 0;
            pictureBox_OnlineUpdate.TabStop = false;
            pictureBox_OnlineUpdate.Click += new System.EventHandler(this.pictureBox_OnlineUpdate_Click);
            // 
            // panel_Features
            // 
            panel_Features.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            panel_Features.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            panel_Features.Controls.Add(pictureBox_DCD);
            panel_Features.Controls.Add(textBox_VH);
            panel_Features.Controls.Add(pictureBox_VH_Off);
            panel_Features.Controls.Add(pictureBox_VH_On);
            panel_Features.Controls.Add(textBox_SmartParing);
            panel_Features.Controls.Add(pictureBox_SmartParing_On);
            panel_Features.Controls.Add(pictureBox_SmartParing_Off);
            panel_Features.Controls.Add(textBox_RemoteAssistance2);
            panel_Features.Controls.Add(pictureBox_RemoteAssistance2);
            panel_Features.Controls.Add(textBox_OnlineUpdate);
            panel_Features.Controls.Add(pictureBox_OnlineUpdate);
            panel_Features.Location = new System.Drawing.Point(535, 13);
            panel_Features.Margin = new System.Windows.Forms.Padding(2);
            panel_Features.Name = "panel_Features";
            panel_Features.Size = new System.Drawing.Size(28, 31);
            panel_Features.TabIndex = 30;
            panel_Features.Visible = false;
            // 
            // pictureBox_DCD
            // 
            pictureBox_DCD.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_DCD.Image")));
            pictureBox_DCD.Location = new System.Drawing.Point(212, 201);
            pictureBox_DCD.Margin = new System.Windows.Forms.Padding(0);
            pictureBox_DCD.Name = "pictureBox_DCD";
            pictureBox_DCD.Size = new System.Drawing.Size(211, 204);
            pictureBox_DCD.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox_DCD.TabIndex = 15;
            pictureBox_DCD.TabStop = false;
            pictureBox_DCD.Visible = false;
            pictureBox_DCD.Click += new System.EventHandler(this.pictureBox_DCD_Click);
            // 
            // textBox_VH
            // 
            textBox_VH.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(47)))), ((int)(((byte)(58)))), ((int)(((byte)(74)))));
            textBox_VH.BorderStyle = System.Windows.Forms.BorderStyle.None;
            textBox_VH.Font = new System.Drawing.Font("Microsoft JhengHei UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            textBox_VH.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(96)))), ((int)(((byte)(109)))), ((int)(((byte)(127)))));
            textBox_VH.Location = new System.Drawing.Point(28, 361);
            textBox_VH.Margin = new System.Windows.Forms.Padding(2);
            textBox_VH.Name = "textBox_VH";
            textBox_VH.ReadOnly = true;
            textBox_VH.Size = new System.Drawing.Size(160, 18);
            textBox_VH.TabIndex = 14;
            textBox_VH.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // pictureBox_VH_Off
            // 
            pictureBox_VH_Off.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_VH_Off.Image")));
            pictureBox_VH_Off.Location = new System.Drawing.Point(0, 201);
            pictureBox_VH_Off.Margin = new System.Windows.Forms.Padding(0);
            pictureBox_VH_Off.Name = "pictureBox_VH_Off";
            pictureBox_VH_Off.Size = new System.Drawing.Size(206, 198);
            pictureBox_VH_Off.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox_VH_Off.TabIndex = 13;
            pictureBox_VH_Off.TabStop = false;
            pictureBox_VH_Off.Click += new System.EventHandler(this.pictureBox_VH_Off_Click);
            // 
            // pictureBox_VH_On
            // 
            pictureBox_VH_On.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_VH_On.Image")));
            pictureBox_VH_On.Location = new System.Drawing.Point(0, 201);
            pictureBox_VH_On.Margin = new System.Windows.Forms.Padding(0);
            pictureBox_VH_On.Name = "pictureBox_VH_On";
            pictureBox_VH_On.Size = new System.Drawing.Size(206, 198);
            pictureBox_VH_On.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox_VH_On.TabIndex = 12;
            pictureBox_VH_On.TabStop = false;
            pictureBox_VH_On.Visible = false;
            pictureBox_VH_On.Click += new System.EventHandler(this.pictureBox_VH_On_Click);
            // 
            // textBox_SmartParing
            // 
            textBox_SmartParing.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(47)))), ((int)(((byte)(58)))), ((int)(((byte)(74)))));
            textBox_SmartParing.BorderStyle = System.Windows.Forms.BorderStyle.None;
            textBox_SmartParing.Font = new System.Drawing.Font("Microsoft JhengHei UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            textBox_SmartParing.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(96)))), ((int)(((byte)(109)))), ((int)(((byte)(127)))));
            textBox_SmartParing.Location = new System.Drawing.Point(453, 160);
            textBox_SmartParing.Margin = new System.Windows.Forms.Padding(2);
            textBox_SmartParing.Name = "textBox_SmartParing";
            textBox_SmartParing.ReadOnly = true;
            textBox_SmartParing.Size = new System.Drawing.Size(160, 18);
            textBox_SmartParing.TabIndex = 11;
            textBox_SmartParing.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // pictureBox_SmartParing_On
            // 
            pictureBox_SmartParing_On.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_SmartParing_On.Image")));
            pictureBox_SmartParing_On.Location = new System.Drawing.Point(424, 0);
            pictureBox_SmartParing_On.Margin = new System.Windows.Forms.Padding(0);
            pictureBox_SmartParing_On.Name = "pictureBox_SmartParing_On";
            pictureBox_SmartParing_On.Size = new System.Drawing.Size(206, 198);
            pictureBox_SmartParing_On.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox_SmartParing_On.TabIndex = 10;
            pictureBox_SmartParing_On.TabStop = false;
            pictureBox_SmartParing_On.Visible = false;
            pictureBox_SmartParing_On.Click += new System.EventHandler(this.pictureBox_SmartParing_On_Click);
            // 
            // pictureBox_SmartParing_Off
            // 
            pictureBox_SmartParing_Off.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_SmartParing_Off.Image")));
            pictureBox_SmartParing_Off.Location = new System.Drawing.Point(424, 0);
            pictureBox_SmartParing_Off.Margin = new System.Windows.Forms.Padding(0);
            pictureBox_SmartParing_Off.Name = "pictureBox_SmartParing_Off";
            pictureBox_SmartParing_Off.Size = new System.Drawing.Size(206, 198);
            pictureBox_SmartParing_Off.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox_SmartParing_Off.TabIndex = 9;
            pictureBox_SmartParing_Off.TabStop = false;
            pictureBox_SmartParing_Off.Click += new System.EventHandler(this.pictureBox_SmartParing_Off_Click);
            // 
            // textBox_RemoteAssistance2
            // 
            textBox_RemoteAssistance2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(47)))), ((int)(((byte)(58)))), ((int)(((byte)(74)))));
            textBox_RemoteAssistance2.BorderStyle = System.Windows.Forms.BorderStyle.None;
            textBox_RemoteAssistance2.Font = new System.Drawing.Font("Microsoft JhengHei UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            textBox_RemoteAssistance2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(96)))), ((int)(((byte)(109)))), ((int)(((byte)(127)))));
            textBox_RemoteAssistance2.Location = new System.Drawing.Point(28, 158);
            textBox_RemoteAssistance2.Margin = new System.Windows.Forms.Padding(2);
            textBox_RemoteAssistance2.Name = "textBox_RemoteAssistance2";
            textBox_RemoteAssistance2.ReadOnly = true;
            textBox_RemoteAssistance2.Size = new System.Drawing.Size(160, 18);
            textBox_RemoteAssistance2.TabIndex = 8;
            textBox_RemoteAssistance2.Text = "Status : Disable";
            textBox_RemoteAssistance2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // pictureBox_RemoteAssistance2
            // 
            pictureBox_RemoteAssistance2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_RemoteAssistance2.Image")));
            pictureBox_RemoteAssistance2.Location = new System.Drawing.Point(0, 0);
            pictureBox_RemoteAssistance2.Margin = new System.Windows.Forms.Padding(0);
            pictureBox_RemoteAssistance2.Name = "pictureBox_RemoteAssistance2";
            pictureBox_RemoteAssistance2.Size = new System.Drawing.Size(206, 198);
            pictureBox_RemoteAssistance2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox_RemoteAssistance2.TabIndex = 7;
            pictureBox_RemoteAssistance2.TabStop = false;
            pictureBox_RemoteAssistance2.Click += new System.EventHandler(this.pictureBox_RemoteAssistance2_Click);
            // 
            // textBox_OnlineUpdate
            // 
            textBox_OnlineUpdate.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(47)))), ((int)(((byte)(58)))), ((int)(((byte)(74)))));
            textBox_OnlineUpdate.BorderStyle = System.Windows.Forms.BorderStyle.None;
            textBox_OnlineUpdate.Font = new System.Drawing.Font("Microsoft JhengHei UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            textBox_OnlineUpdate.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(96)))), ((int)(((byte)(109)))), ((int)(((byte)(127)))));
            textBox_OnlineUpdate.Location = new System.Drawing.Point(240, 158);
            textBox_OnlineUpdate.Margin = new System.Windows.Forms.Padding(2);
            textBox_OnlineUpdate.Name = "textBox_OnlineUpdate";
            textBox_OnlineUpdate.ReadOnly = true;
            textBox_OnlineUpdate.Size = new System.Drawing.Size(160, 18);
            textBox_OnlineUpdate.TabIndex = 6;
            textBox_OnlineUpdate.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // pictureBox2
            // 
            pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            pictureBox2.Location = new System.Drawing.Point(322, 472);
            pictureBox2.Margin = new System.Windows.Forms.Padding(2);
            pictureBox2.Name = "pictureBox2";
            pictureBox2.Size = new System.Drawing.Size(74, 34);
            pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox2.TabIndex = 33;
            pictureBox2.TabStop = false;
            // 
            // pictureBox_Disable_Right
            // 
            pictureBox_Disable_Right.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_Disable_Right.Image")));
            pictureBox_Disable_Right.Location = new System.Drawing.Point(680, 243);
            pictureBox_Disable_Right.Margin = new System.Windows.Forms.Padding(2);
            pictureBox_Disable_Right.Name = "pictureBox_Disable_Right";
            pictureBox_Disable_Right.Size = new System.Drawing.Size(22, 38);
            pictureBox_Disable_Right.TabIndex = 32;
            pictureBox_Disable_Right.TabStop = false;
            pictureBox_Disable_Right.Click += new System.EventHandler(this.pictureBox_Disable_Right_Click);
            // 
            // textBox_DataServer
            // 
            textBox_DataServer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(47)))), ((int)(((byte)(58)))), ((int)(((byte)(74)))));
            textBox_DataServer.BorderStyle = System.Windows.Forms.BorderStyle.None;
            textBox_DataServer.Font = new System.Drawing.Font("Microsoft JhengHei UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            textBox_DataServer.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(96)))), ((int)(((byte)(109)))), ((int)(((byte)(127)))));
            textBox_DataServer.Location = new System.Drawing.Point(28, 349);
            textBox_DataServer.Margin = new System.Windows.Forms.Padding(2);
            textBox_DataServer.Multiline = true;
            textBox_DataServer.Name = "textBox_DataServer";
            textBox_DataServer.ReadOnly = true;
            textBox_DataServer.Size = new System.Drawing.Size(160, 34);
            textBox_DataServer.TabIndex = 11;
            textBox_DataServer.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // textBox_License
            // 
            textBox_License.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(47)))), ((int)(((byte)(58)))), ((int)(((byte)(74)))));
            textBox_License.BorderStyle = System.Windows.Forms.BorderStyle.None;
            textBox_License.Font = new System.Drawing.Font("Microsoft JhengHei UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            textBox_License.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(96)))), ((int)(((byte)(109)))), ((int)(((byte)(127)))));
            textBox_License.Location = new System.Drawing.Point(241, 349);
            textBox_License.Margin = new System.Windows.Forms.Padding(2);
            textBox_License.Multiline = true;
            textBox_License.Name = "textBox_License";
            textBox_License.ReadOnly = true;
            textBox_License.Size = new System.Drawing.Size(160, 34);
            textBox_License.TabIndex = 10;
            textBox_License.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // textBox_ModelName
            // 
            textBox_ModelName.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(47)))), ((int)(((byte)(58)))), ((int)(((byte)(74)))));
            textBox_ModelName.BorderStyle = System.Windows.Forms.BorderStyle.None;
            textBox_ModelName.Font = new System.Drawing.Font("Microsoft JhengHei UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            textBox_ModelName.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(96)))), ((int)(((byte)(109)))), ((int)(((byte)(127)))));
            textBox_ModelName.Location = new System.Drawing.Point(452, 158);
            textBox_ModelName.Margin = new System.Windows.Forms.Padding(2);
            textBox_ModelName.Name = "textBox_ModelName";
            textBox_ModelName.ReadOnly = true;
            textBox_ModelName.Size = new System.Drawing.Size(160, 18);
            textBox_ModelName.TabIndex = 8;
            textBox_ModelName.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // textBox_ProductSN
            // 
            textBox_ProductSN.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(47)))), ((int)(((byte)(58)))), ((int)(((byte)(74)))));
            textBox_ProductSN.BorderStyle = System.Windows.Forms.BorderStyle.None;
            textBox_ProductSN.Font = new System.Drawing.Font("Microsoft JhengHei UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            textBox_ProductSN.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(96)))), ((int)(((byte)(109)))), ((int)(((byte)(127)))));
            textBox_ProductSN.Location = new System.Drawing.Point(239, 158);
            textBox_ProductSN.Margin = new System.Windows.Forms.Padding(2);
            textBox_ProductSN.Name = "textBox_ProductSN";
            textBox_ProductSN.ReadOnly = true;
            textBox_ProductSN.Size = new System.Drawing.Size(160, 18);
            textBox_ProductSN.TabIndex = 7;
            textBox_ProductSN.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // textBox_Version
            // 
            textBox_Version.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(47)))), ((int)(((byte)(58)))), ((int)(((byte)(74)))));
            textBox_Version.BorderStyle = System.Windows.Forms.BorderStyle.None;
            textBox_Version.Font = new System.Drawing.Font("Microsoft JhengHei UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            textBox_Version.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(96)))), ((int)(((byte)(109)))), ((int)(((byte)(127)))));
            textBox_Version.Location = new System.Drawing.Point(28, 158);
            textBox_Version.Margin = new System.Windows.Forms.Padding(2);
            textBox_Version.Name = "textBox_Version";
            textBox_Version.ReadOnly = true;
            textBox_Version.Size = new System.Drawing.Size(160, 18);
            textBox_Version.TabIndex = 6;
            textBox_Version.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // pictureBox_Disable_Left
            // 
            pictureBox_Disable_Left.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_Disable_Left.Image")));
            pictureBox_Disable_Left.Location = new System.Drawing.Point(9, 244);
            pictureBox_Disable_Left.Margin = new System.Windows.Forms.Padding(2);
            pictureBox_Disable_Left.Name = "pictureBox_Disable_Left";
            pictureBox_Disable_Left.Size = new System.Drawing.Size(21, 30);
            pictureBox_Disable_Left.TabIndex = 31;
            pictureBox_Disable_Left.TabStop = false;
            pictureBox_Disable_Left.Click += new System.EventHandler(this.pictureBox_Disable_Left_Click);
            // 
            // pictureBox_DataServer
            // 
            pictureBox_DataServer.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_DataServer.Image")));
            pictureBox_DataServer.Location = new System.Drawing.Point(0, 201);
            pictureBox_DataServer.Margin = new System.Windows.Forms.Padding(0);
            pictureBox_DataServer.Name = "pictureBox_DataServer";
            pictureBox_DataServer.Size = new System.Drawing.Size(206, 198);
            pictureBox_DataServer.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox_DataServer.TabIndex = 3;
            pictureBox_DataServer.TabStop = false;
            // 
            // pictureBox_ModelName
            // 
            pictureBox_ModelName.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            pictureBox_ModelName.Enabled = false;
            pictureBox_ModelName.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_ModelName.Image")));
            pictureBox_ModelName.Location = new System.Drawing.Point(424, 0);
            pictureBox_ModelName.Margin = new System.Windows.Forms.Padding(2);
            pictureBox_ModelName.Name = "pictureBox_ModelName";
            pictureBox_ModelName.Size = new System.Drawing.Size(206, 198);
            pictureBox_ModelName.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox_ModelName.TabIndex = 2;
            pictureBox_ModelName.TabStop = false;
            // 
            // pictureBox_ProductSN
            // 
            pictureBox_ProductSN.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            pictureBox_ProductSN.Enabled = false;
            pictureBox_ProductSN.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_ProductSN.Image")));
            pictureBox_ProductSN.Location = new System.Drawing.Point(212, 0);
            pictureBox_ProductSN.Margin = new System.Windows.Forms.Padding(2);
            pictureBox_ProductSN.Name = "pictureBox_ProductSN";
            pictureBox_ProductSN.Size = new System.Drawing.Size(206, 198);
            pictureBox_ProductSN.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox_ProductSN.TabIndex = 1;
            pictureBox_ProductSN.TabStop = false;
            // 
            // pictureBox_Version
            // 
            pictureBox_Version.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_Version.Image")));
            pictureBox_Version.Location = new System.Drawing.Point(0, 0);
            pictureBox_Version.Margin = new System.Windows.Forms.Padding(0);
            pictureBox_Version.Name = "pictureBox_Version";
            pictureBox_Version.Size = new System.Drawing.Size(206, 198);
            pictureBox_Version.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox_Version.TabIndex = 0;
            pictureBox_Version.TabStop = false;
            // 
            // panel_Status
            // 
            panel_Status.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            panel_Status.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            panel_Status.Controls.Add(textBox_License);
            panel_Status.Controls.Add(pictureBox_LicenseDisable);
            panel_Status.Controls.Add(textBox_DataServer);
            panel_Status.Controls.Add(textBox_ModelName);
            panel_Status.Controls.Add(textBox_ProductSN);
            panel_Status.Controls.Add(textBox_Version);
            panel_Status.Controls.Add(pictureBox_LicenseEnable);
            panel_Status.Controls.Add(pictureBox_DataServer);
            panel_Status.Controls.Add(pictureBox_ModelName);
            panel_Status.Controls.Add(pictureBox_ProductSN);
            panel_Status.Controls.Add(pictureBox_Version);
            panel_Status.Location = new System.Drawing.Point(83, 18);
            panel_Status.Margin = new System.Windows.Forms.Padding(2);
            panel_Status.Name = "panel_Status";
            panel_Status.Size = new System.Drawing.Size(30, 30);
            panel_Status.TabIndex = 29;
            panel_Status.Visible = false;
            // 
            // pictureBox_LicenseDisable
            // 
            pictureBox_LicenseDisable.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            pictureBox_LicenseDisable.Enabled = false;
            pictureBox_LicenseDisable.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_LicenseDisable.Image")));
            pictureBox_LicenseDisable.Location = new System.Drawing.Point(212, 201);
            pictureBox_LicenseDisable.Margin = new System.Windows.Forms.Padding(2);
            pictureBox_LicenseDisable.Name = "pictureBox_LicenseDisable";
            pictureBox_LicenseDisable.Size = new System.Drawing.Size(207, 198);
            pictureBox_LicenseDisable.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox_LicenseDisable.TabIndex = 12;
            pictureBox_LicenseDisable.TabStop = false;
            // 
            // pictureBox_LicenseEnable
            // 
            pictureBox_LicenseEnable.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            pictureBox_LicenseEnable.Enabled = false;
            pictureBox_LicenseEnable.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_LicenseEnable.Image")));
            pictureBox_LicenseEnable.Location = new System.Drawing.Point(212, 201);
            pictureBox_LicenseEnable.Margin = new System.Windows.Forms.Padding(2);
            pictureBox_LicenseEnable.Name = "pictureBox_LicenseEnable";
            pictureBox_LicenseEnable.Size = new System.Drawing.Size(206, 198);
            pictureBox_LicenseEnable.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox_LicenseEnable.TabIndex = 4;
            pictureBox_LicenseEnable.TabStop = false;
            // 
            // pictureBox_Offline
            // 
            pictureBox_Offline.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_Offline.Image")));
            pictureBox_Offline.Location = new System.Drawing.Point(658, 8);
            pictureBox_Offline.Margin = new System.Windows.Forms.Padding(2);
            pictureBox_Offline.Name = "pictureBox_Offline";
            pictureBox_Offline.Size = new System.Drawing.Size(32, 34);
            pictureBox_Offline.TabIndex = 28;
            pictureBox_Offline.TabStop = false;
            pictureBox_Offline.Visible = false;
            // 
            // pictureBox_Online
            // 
            pictureBox_Online.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_Online.Image")));
            pictureBox_Online.Location = new System.Drawing.Point(575, 8);
            pictureBox_Online.Margin = new System.Windows.Forms.Padding(2);
            pictureBox_Online.Name = "pictureBox_Online";
            pictureBox_Online.Size = new System.Drawing.Size(38, 34);
            pictureBox_Online.TabIndex = 27;
            pictureBox_Online.TabStop = false;
            pictureBox_Online.Visible = false;
            // 
            // pictureBox_Warning
            // 
            pictureBox_Warning.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_Warning.Image")));
            pictureBox_Warning.Location = new System.Drawing.Point(617, 8);
            pictureBox_Warning.Margin = new System.Windows.Forms.Padding(2);
            pictureBox_Warning.Name = "pictureBox_Warning";
            pictureBox_Warning.Size = new System.Drawing.Size(36, 34);
            pictureBox_Warning.TabIndex = 26;
            pictureBox_Warning.TabStop = false;
            pictureBox_Warning.Visible = false;
            // 
            // pictureBox_Minimize
            // 
            pictureBox_Minimize.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            pictureBox_Minimize.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_Minimize.Image")));
            pictureBox_Minimize.Location = new System.Drawing.Point(0, 0);
            pictureBox_Minimize.Margin = new System.Windows.Forms.Padding(2);
            pictureBox_Minimize.Name = "pictureBox_Minimize";
            pictureBox_Minimize.Size = new System.Drawing.Size(53, 34);
            pictureBox_Minimize.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox_Minimize.TabIndex = 24;
            pictureBox_Minimize.TabStop = false;
            pictureBox_Minimize.Click += new System.EventHandler(this.pictureBox_Minimize_Click);
            // 
            // panel_Agreement
            // 
            panel_Agreement.Controls.Add(label_InputSN);
            panel_Agreement.Controls.Add(textBox_InputSN);
            panel_Agreement.Controls.Add(button_Confirm);
            panel_Agreement.Controls.Add(button_Skip);
            panel_Agreement.Controls.Add(webBrowser1);
            panel_Agreement.Controls.Add(richTextBox_agreement);
            panel_Agreement.Controls.Add(button_Agree);
            panel_Agreement.Controls.Add(button_Disagree);
            panel_Agreement.Location = new System.Drawing.Point(152, 13);
            panel_Agreement.Name = "panel_Agreement";
            panel_Agreement.Size = new System.Drawing.Size(42, 40);
            panel_Agreement.TabIndex = 37;
            panel_Agreement.Visible = false;
            // 
            // label_InputSN
            // 
            label_InputSN.AutoSize = true;
            label_InputSN.Font = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            label_InputSN.ForeColor = System.Drawing.Color.White;
            label_InputSN.Location = new System.Drawing.Point(1, 360);
            label_InputSN.Name = "label_InputSN";
            label_InputSN.Size = new System.Drawing.Size(161, 16);
            label_InputSN.TabIndex = 8;
            label_InputSN.Text = "Please enter S/N here";
            label_InputSN.Visible = false;
            // 
            // textBox_InputSN
            // 
            textBox_InputSN.Font = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            textBox_InputSN.Location = new System.Drawing.Point(201, 357);
            textBox_InputSN.Name = "textBox_InputSN";
            textBox_InputSN.Size = new System.Drawing.Size(181, 27);
            textBox_InputSN.TabIndex = 7;
            textBox_InputSN.Visible = false;
            // 
            // button_Confirm
            // 
            button_Confirm.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(67)))), ((int)(((byte)(86)))));
            button_Confirm.Font = new System.Drawing.Font("Microsoft JhengHei UI", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            button_Confirm.ForeColor = System.Drawing.Color.White;
            button_Confirm.Location = new System.Drawing.Point(385, 353);
            button_Confirm.Name = "button_Confirm";
            button_Confirm.Size = new System.Drawing.Size(111, 40);
            button_Confirm.TabIndex = 6;
            button_Confirm.Text = "Confirm";
            button_Confirm.UseVisualStyleBackColor = false;
            button_Confirm.Visible = false;
            button_Confirm.Click += new System.EventHandler(this.button_Confirm_Click);
            // 
            // button_Skip
            // 
            button_Skip.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(67)))), ((int)(((byte)(86)))));
            button_Skip.Font = new System.Drawing.Font("Microsoft JhengHei UI", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            button_Skip.ForeColor = System.Drawing.Color.White;
            button_Skip.Location = new System.Drawing.Point(498, 353);
            button_Skip.Name = "button_Skip";
            button_Skip.Size = new System.Drawing.Size(111, 40);
            button_Skip.TabIndex = 5;
            button_Skip.Text = "Skip";
            button_Skip.UseVisualStyleBackColor = false;
            button_Skip.Click += new System.EventHandler(this.button_Skip_Click);
            // 
            // webBrowser1
            // 
            webBrowser1.Location = new System.Drawing.Point(23, 14);
            webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            webBrowser1.Name = "webBrowser1";
            webBrowser1.Size = new System.Drawing.Size(586, 325);
            webBrowser1.TabIndex = 4;
            webBrowser1.Visible = false;
            // 
            // richTextBox_agreement
            // 
            richTextBox_agreement.Font = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            richTextBox_agreement.Location = new System.Drawing.Point(23, 14);
            richTextBox_agreement.Name = "richTextBox_agreement";
            richTextBox_agreement.Size = new System.Drawing.Size(586, 325);
            richTextBox_agreement.TabIndex = 3;
            richTextBox_agreement.Text = "Please agree to the agreement and start the Edge Service";
            richTextBox_agreement.Visible = false;
            // 
            // button_Agree
            // 
            button_Agree.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(67)))), ((int)(((byte)(86)))));
            button_Agree.Font = new System.Drawing.Font("Microsoft JhengHei UI", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            button_Agree.ForeColor = System.Drawing.Color.White;
            button_Agree.Location = new System.Drawing.Point(328, 353);
            button_Agree.Name = "button_Agree";
            button_Agree.Size = new System.Drawing.Size(111, 40);
            button_Agree.TabIndex = 2;
            button_Agree.Text = "Agree";
            button_Agree.UseVisualStyleBackColor = false;
            button_Agree.Visible = false;
            button_Agree.Click += new System.EventHandler(this.button_Agree_Click);
            // 
            // button_Disagree
            // 
            button_Disagree.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(67)))), ((int)(((byte)(86)))));
            button_Disagree.Font = new System.Drawing.Font("Microsoft JhengHei UI", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            button_Disagree.ForeColor = System.Drawing.Color.White;
            button_Disagree.Location = new System.Drawing.Point(189, 353);
            button_Disagree.Name = "button_Disagree";
            button_Disagree.Size = new System.Drawing.Size(112, 40);
            button_Disagree.TabIndex = 1;
            button_Disagree.Text = "Disagree";
            button_Disagree.UseVisualStyleBackColor = false;
            button_Disagree.Visible = false;
            button_Disagree.Click += new System.EventHandler(this.button_Disagree_Click);
            // 
            // panel_Buttons
            // 
            panel_Buttons.Controls.Add(pictureBox_Features_Enable);
            panel_Buttons.Controls.Add(pictureBox_Features_Disable);
            panel_Buttons.Controls.Add(pictureBox_Status_Disable);
            panel_Buttons.Controls.Add(pictureBox_Status_Enable);
            panel_Buttons.Location = new System.Drawing.Point(212, 13);
            panel_Buttons.Name = "panel_Buttons";
            panel_Buttons.Size = new System.Drawing.Size(295, 48);
            panel_Buttons.TabIndex = 38;
            panel_Buttons.Visible = false;
            // 
            // pictureBox_Features_Enable
            // 
            pictureBox_Features_Enable.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_Features_Enable.Image")));
            pictureBox_Features_Enable.Location = new System.Drawing.Point(143, 2);
            pictureBox_Features_Enable.Margin = new System.Windows.Forms.Padding(2);
            pictureBox_Features_Enable.Name = "pictureBox_Features_Enable";
            pictureBox_Features_Enable.Size = new System.Drawing.Size(140, 43);
            pictureBox_Features_Enable.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox_Features_Enable.TabIndex = 40;
            pictureBox_Features_Enable.TabStop = false;
            pictureBox_Features_Enable.Visible = false;
            pictureBox_Features_Enable.Click += new System.EventHandler(this.pictureBox_Features_Enable_Click_1);
            // 
            // pictureBox_Features_Disable
            // 
            pictureBox_Features_Disable.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_Features_Disable.Image")));
            pictureBox_Features_Disable.Location = new System.Drawing.Point(143, 2);
            pictureBox_Features_Disable.Margin = new System.Windows.Forms.Padding(2);
            pictureBox_Features_Disable.Name = "pictureBox_Features_Disable";
            pictureBox_Features_Disable.Size = new System.Drawing.Size(140, 43);
            pictureBox_Features_Disable.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox_Features_Disable.TabIndex = 39;
            pictureBox_Features_Disable.TabStop = false;
            pictureBox_Features_Disable.Click += new System.EventHandler(this.pictureBox_Features_Disable_Click_1);
            // 
            // pictureBox_Status_Disable
            // 
            pictureBox_Status_Disable.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_Status_Disable.Image")));
            pictureBox_Status_Disable.Location = new System.Drawing.Point(4, 2);
            pictureBox_Status_Disable.Margin = new System.Windows.Forms.Padding(2);
            pictureBox_Status_Disable.Name = "pictureBox_Status_Disable";
            pictureBox_Status_Disable.Size = new System.Drawing.Size(140, 43);
            pictureBox_Status_Disable.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox_Status_Disable.TabIndex = 38;
            pictureBox_Status_Disable.TabStop = false;
            pictureBox_Status_Disable.Visible = false;
            pictureBox_Status_Disable.Click += new System.EventHandler(this.pictureBox_Status_Disable_Click_1);
            // 
            // pictureBox_Status_Enable
            // 
            pictureBox_Status_Enable.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_Status_Enable.Image")));
            pictureBox_Status_Enable.Location = new System.Drawing.Point(4, 2);
            pictureBox_Status_Enable.Margin = new System.Windows.Forms.Padding(2);
            pictureBox_Status_Enable.Name = "pictureBox_Status_Enable";
            pictureBox_Status_Enable.Size = new System.Drawing.Size(139, 43);
            pictureBox_Status_Enable.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox_Status_Enable.TabIndex = 37;
            pictureBox_Status_Enable.TabStop = false;
            // 
            // panel_SmartParing_On
            // 
            panel_SmartParing_On.Controls.Add(pictureBox_50G_Button);
            panel_SmartParing_On.Controls.Add(pictureBox_24G_Button);
            panel_SmartParing_On.Controls.Add(pictureBox_SP_ON_Check);
            panel_SmartParing_On.Controls.Add(pictureBox_SP_ON_UnCheck);
            panel_SmartParing_On.Controls.Add(pictureBox_SP_ON_Cancel);
            panel_SmartParing_On.Controls.Add(pictureBox_SP_On_Confirm);
            panel_SmartParing_On.Controls.Add(textBox_SP_ON_NewPWAgain);
            panel_SmartParing_On.Controls.Add(textBox_SP_ON_NewPW);
            panel_SmartParing_On.Controls.Add(textBox_SP_ON_PW);
            panel_SmartParing_On.Controls.Add(textBox_SP_ON_SSID);
            panel_SmartParing_On.Controls.Add(pictureBox_SmartParing_Setting1);
            panel_SmartParing_On.Location = new System.Drawing.Point(623, 69);
            panel_SmartParing_On.Name = "panel_SmartParing_On";
            panel_SmartParing_On.Size = new System.Drawing.Size(37, 28);
            panel_SmartParing_On.TabIndex = 39;
            panel_SmartParing_On.Visible = false;
            // 
            // pictureBox_50G_Button
            // 
            pictureBox_50G_Button.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(67)))), ((int)(((byte)(86)))));
            pictureBox_50G_Button.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_50G_Button.Image")));
            pictureBox_50G_Button.Location = new System.Drawing.Point(331, 230);
            pictureBox_50G_Button.Margin = new System.Windows.Forms.Padding(0);
            pictureBox_50G_Button.Name = "pictureBox_50G_Button";
            pictureBox_50G_Button.Size = new System.Drawing.Size(27, 28);
            pictureBox_50G_Button.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox_50G_Button.TabIndex = 18;
            pictureBox_50G_Button.TabStop = false;
            pictureBox_50G_Button.Visible = false;
            pictureBox_50G_Button.Click += new System.EventHandler(this.pictureBox_50G_Button_Click);
            // 
            // pictureBox_24G_Button
            // 
            pictureBox_24G_Button.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(67)))), ((int)(((byte)(86)))));
            pictureBox_24G_Button.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_24G_Button.Image")));
            pictureBox_24G_Button.Location = new System.Drawing.Point(304, 230);
            pictureBox_24G_Button.Margin = new System.Windows.Forms.Padding(0);
            pictureBox_24G_Button.Name = "pictureBox_24G_Button";
            pictureBox_24G_Button.Size = new System.Drawing.Size(27, 28);
            pictureBox_24G_Button.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox_24G_Button.TabIndex = 17;
            pictureBox_24G_Button.TabStop = false;
            pictureBox_24G_Button.Visible = false;
            pictureBox_24G_Button.Click += new System.EventHandler(this.pictureBox_24G_Button_Click);
            // 
            // pictureBox_SP_ON_Check
            // 
            pictureBox_SP_ON_Check.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(67)))), ((int)(((byte)(86)))));
            pictureBox_SP_ON_Check.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_SP_ON_Check.Image")));
            pictureBox_SP_ON_Check.Location = new System.Drawing.Point(189, 225);
            pictureBox_SP_ON_Check.Margin = new System.Windows.Forms.Padding(0);
            pictureBox_SP_ON_Check.Name = "pictureBox_SP_ON_Check";
            pictureBox_SP_ON_Check.Size = new System.Drawing.Size(36, 35);
            pictureBox_SP_ON_Check.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox_SP_ON_Check.TabIndex = 16;
            pictureBox_SP_ON_Check.TabStop = false;
            pictureBox_SP_ON_Check.Click += new System.EventHandler(this.pictureBox_Check_Click);
            // 
            // pictureBox_SP_ON_UnCheck
            // 
            pictureBox_SP_ON_UnCheck.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(67)))), ((int)(((byte)(86)))));
            pictureBox_SP_ON_UnCheck.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_SP_ON_UnCheck.Image")));
            pictureBox_SP_ON_UnCheck.Location = new System.Drawing.Point(189, 225);
            pictureBox_SP_ON_UnCheck.Margin = new System.Windows.Forms.Padding(0);
            pictureBox_SP_ON_UnCheck.Name = "pictureBox_SP_ON_UnCheck";
            pictureBox_SP_ON_UnCheck.Size = new System.Drawing.Size(36, 35);
            pictureBox_SP_ON_UnCheck.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox_SP_ON_UnCheck.TabIndex = 15;
            pictureBox_SP_ON_UnCheck.TabStop = false;
            pictureBox_SP_ON_UnCheck.Click += new System.EventHandler(this.pictureBox_UnCheck_Click);
            // 
            // pictureBox_SP_ON_Cancel
            // 
            pictureBox_SP_ON_Cancel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(67)))), ((int)(((byte)(86)))));
            pictureBox_SP_ON_Cancel.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_SP_ON_Cancel.Image")));
            pictureBox_SP_ON_Cancel.Location = new System.Drawing.Point(336, 356);
            pictureBox_SP_ON_Cancel.Margin = new System.Windows.Forms.Padding(0);
            pictureBox_SP_ON_Cancel.Name = "pictureBox_SP_ON_Cancel";
            pictureBox_SP_ON_Cancel.Size = new System.Drawing.Size(117, 32);
            pictureBox_SP_ON_Cancel.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox_SP_ON_Cancel.TabIndex = 14;
            pictureBox_SP_ON_Cancel.TabStop = false;
            pictureBox_SP_ON_Cancel.Click += new System.EventHandler(this.pictureBox_SP_ON_Cancel_Click);
            // 
            // pictureBox_SP_On_Confirm
            // 
            pictureBox_SP_On_Confirm.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(67)))), ((int)(((byte)(86)))));
            pictureBox_SP_On_Confirm.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_SP_On_Confirm.Image")));
            pictureBox_SP_On_Confirm.Location = new System.Drawing.Point(152, 356);
            pictureBox_SP_On_Confirm.Margin = new System.Windows.Forms.Padding(0);
            pictureBox_SP_On_Confirm.Name = "pictureBox_SP_On_Confirm";
            pictureBox_SP_On_Confirm.Size = new System.Drawing.Size(127, 32);
            pictureBox_SP_On_Confirm.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox_SP_On_Confirm.TabIndex = 13;
            pictureBox_SP_On_Confirm.TabStop = false;
            pictureBox_SP_On_Confirm.Click += new System.EventHandler(this.pictureBox_SP_ON_Confirm_Click);
            // 
            // textBox_SP_ON_NewPWAgain
            // 
            textBox_SP_ON_NewPWAgain.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(47)))), ((int)(((byte)(58)))), ((int)(((byte)(74)))));
            textBox_SP_ON_NewPWAgain.BorderStyle = System.Windows.Forms.BorderStyle.None;
            textBox_SP_ON_NewPWAgain.Font = new System.Drawing.Font("Microsoft JhengHei UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            textBox_SP_ON_NewPWAgain.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(96)))), ((int)(((byte)(109)))), ((int)(((byte)(127)))));
            textBox_SP_ON_NewPWAgain.Location = new System.Drawing.Point(198, 309);
            textBox_SP_ON_NewPWAgain.Margin = new System.Windows.Forms.Padding(2);
            textBox_SP_ON_NewPWAgain.Name = "textBox_SP_ON_NewPWAgain";
            textBox_SP_ON_NewPWAgain.PasswordChar = '*';
            textBox_SP_ON_NewPWAgain.Size = new System.Drawing.Size(249, 18);
            textBox_SP_ON_NewPWAgain.TabIndex = 12;
            textBox_SP_ON_NewPWAgain.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            textBox_SP_ON_NewPWAgain.LostFocus += new System.EventHandler(this.textBox_SP_ON_NewPWAgain_OnDeFocus);
            // 
            // textBox_SP_ON_NewPW
            // 
            textBox_SP_ON_NewPW.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(47)))), ((int)(((byte)(58)))), ((int)(((byte)(74)))));
            textBox_SP_ON_NewPW.BorderStyle = System.Windows.Forms.BorderStyle.None;
            textBox_SP_ON_NewPW.Font = new System.Drawing.Font("Microsoft JhengHei UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            textBox_SP_ON_NewPW.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(96)))), ((int)(((byte)(109)))), ((int)(((byte)(127)))));
            textBox_SP_ON_NewPW.Location = new System.Drawing.Point(200, 272);
            textBox_SP_ON_NewPW.Margin = new System.Windows.Forms.Padding(2);
            textBox_SP_ON_NewPW.Name = "textBox_SP_ON_NewPW";
            textBox_SP_ON_NewPW.PasswordChar = '*';
            textBox_SP_ON_NewPW.Size = new System.Drawing.Size(249, 18);
            textBox_SP_ON_NewPW.TabIndex = 11;
            textBox_SP_ON_NewPW.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            textBox_SP_ON_NewPW.LostFocus += new System.EventHandler(this.textBox_SP_ON_NewPW_OnDeFocus);
            // 
            // textBox_SP_ON_PW
            // 
            textBox_SP_ON_PW.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(47)))), ((int)(((byte)(58)))), ((int)(((byte)(74)))));
            textBox_SP_ON_PW.BorderStyle = System.Windows.Forms.BorderStyle.None;
            textBox_SP_ON_PW.Font = new System.Drawing.Font("Microsoft JhengHei UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            textBox_SP_ON_PW.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(96)))), ((int)(((byte)(109)))), ((int)(((byte)(127)))));
            textBox_SP_ON_PW.Location = new System.Drawing.Point(198, 197);
            textBox_SP_ON_PW.Margin = new System.Windows.Forms.Padding(2);
            textBox_SP_ON_PW.Name = "textBox_SP_ON_PW";
            textBox_SP_ON_PW.PasswordChar = '*';
            textBox_SP_ON_PW.Size = new System.Drawing.Size(249, 18);
            textBox_SP_ON_PW.TabIndex = 10;
            textBox_SP_ON_PW.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            textBox_SP_ON_PW.LostFocus += new System.EventHandler(this.textBox_SP_ON_PW_OnDeFocus);
            // 
            // textBox_SP_ON_SSID
            // 
            textBox_SP_ON_SSID.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(47)))), ((int)(((byte)(58)))), ((int)(((byte)(74)))));
            textBox_SP_ON_SSID.BorderStyle = System.Windows.Forms.BorderStyle.None;
            textBox_SP_ON_SSID.Font = new System.Drawing.Font("Microsoft JhengHei UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            textBox_SP_ON_SSID.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(96)))), ((int)(((byte)(109)))), ((int)(((byte)(127)))));
            textBox_SP_ON_SSID.Location = new System.Drawing.Point(198, 161);
            textBox_SP_ON_SSID.Margin = new System.Windows.Forms.Padding(2);
            textBox_SP_ON_SSID.Name = "textBox_SP_ON_SSID";
            textBox_SP_ON_SSID.Size = new System.Drawing.Size(249, 18);
            textBox_SP_ON_SSID.TabIndex = 9;
            textBox_SP_ON_SSID.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            textBox_SP_ON_SSID.LostFocus += new System.EventHandler(this.textBox_SP_ON_SSID_OnDeFocus);
            // 
            // pictureBox_SmartParing_Setting1
            // 
            pictureBox_SmartParing_Setting1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_SmartParing_Setting1.Image")));
            pictureBox_SmartParing_Setting1.Location = new System.Drawing.Point(0, 0);
            pictureBox_SmartParing_Setting1.Margin = new System.Windows.Forms.Padding(0);
            pictureBox_SmartParing_Setting1.Name = "pictureBox_SmartParing_Setting1";
            pictureBox_SmartParing_Setting1.Size = new System.Drawing.Size(648, 418);
            pictureBox_SmartParing_Setting1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox_SmartParing_Setting1.TabIndex = 8;
            pictureBox_SmartParing_Setting1.TabStop = false;
            // 
            // panel_SmartParing_Off
            // 
            panel_SmartParing_Off.Controls.Add(pictureBox_SP_OFF_Check);
            panel_SmartParing_Off.Controls.Add(pictureBox_SP_OFF_UnCheck);
            panel_SmartParing_Off.Controls.Add(pictureBox_SP_OFF_Cancel);
            panel_SmartParing_Off.Controls.Add(pictureBox_SP_OFF_Confirm);
            panel_SmartParing_Off.Controls.Add(textBox_SP_OFF_PW);
            panel_SmartParing_Off.Controls.Add(textBox_SP_OFF_SSID);
            panel_SmartParing_Off.Controls.Add(pictureBox6);
            panel_SmartParing_Off.Location = new System.Drawing.Point(12, 463);
            panel_SmartParing_Off.Name = "panel_SmartParing_Off";
            panel_SmartParing_Off.Size = new System.Drawing.Size(52, 37);
            panel_SmartParing_Off.TabIndex = 40;
            panel_SmartParing_Off.Visible = false;
            // 
            // pictureBox_SP_OFF_Check
            // 
            pictureBox_SP_OFF_Check.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(67)))), ((int)(((byte)(86)))));
            pictureBox_SP_OFF_Check.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_SP_OFF_Check.Image")));
            pictureBox_SP_OFF_Check.Location = new System.Drawing.Point(189, 225);
            pictureBox_SP_OFF_Check.Margin = new System.Windows.Forms.Padding(0);
            pictureBox_SP_OFF_Check.Name = "pictureBox_SP_OFF_Check";
            pictureBox_SP_OFF_Check.Size = new System.Drawing.Size(36, 35);
            pictureBox_SP_OFF_Check.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox_SP_OFF_Check.TabIndex = 16;
            pictureBox_SP_OFF_Check.TabStop = false;
            pictureBox_SP_OFF_Check.Click += new System.EventHandler(this.pictureBox_Check2_Click);
            // 
            // pictureBox_SP_OFF_UnCheck
            // 
            pictureBox_SP_OFF_UnCheck.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(67)))), ((int)(((byte)(86)))));
            pictureBox_SP_OFF_UnCheck.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_SP_OFF_UnCheck.Image")));
            pictureBox_SP_OFF_UnCheck.Location = new System.Drawing.Point(189, 225);
            pictureBox_SP_OFF_UnCheck.Margin = new System.Windows.Forms.Padding(0);
            pictureBox_SP_OFF_UnCheck.Name = "pictureBox_SP_OFF_UnCheck";
            pictureBox_SP_OFF_UnCheck.Size = new System.Drawing.Size(36, 35);
            pictureBox_SP_OFF_UnCheck.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox_SP_OFF_UnCheck.TabIndex = 15;
            pictureBox_SP_OFF_UnCheck.TabStop = false;
            pictureBox_SP_OFF_UnCheck.Click += new System.EventHandler(this.pictureBox_UnCheck2_Click);
            // 
            // pictureBox_SP_OFF_Cancel
            // 
            pictureBox_SP_OFF_Cancel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(67)))), ((int)(((byte)(86)))));
            pictureBox_SP_OFF_Cancel.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_SP_OFF_Cancel.Image")));
            pictureBox_SP_OFF_Cancel.Location = new System.Drawing.Point(336, 356);
            pictureBox_SP_OFF_Cancel.Margin = new System.Windows.Forms.Padding(0);
            pictureBox_SP_OFF_Cancel.Name = "pictureBox_SP_OFF_Cancel";
            pictureBox_SP_OFF_Cancel.Size = new System.Drawing.Size(117, 32);
            pictureBox_SP_OFF_Cancel.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox_SP_OFF_Cancel.TabIndex = 14;
            pictureBox_SP_OFF_Cancel.TabStop = false;
            pictureBox_SP_OFF_Cancel.Click += new System.EventHandler(this.pictureBox_SP_OFF_Cancel_Click);
            // 
            // pictureBox_SP_OFF_Confirm
            // 
            pictureBox_SP_OFF_Confirm.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(67)))), ((int)(((byte)(86)))));
            pictureBox_SP_OFF_Confirm.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_SP_OFF_Confirm.Image")));
            pictureBox_SP_OFF_Confirm.Location = new System.Drawing.Point(152, 356);
            pictureBox_SP_OFF_Confirm.Margin = new System.Windows.Forms.Padding(0);
            pictureBox_SP_OFF_Confirm.Name = "pictureBox_SP_OFF_Confirm";
            pictureBox_SP_OFF_Confirm.Size = new System.Drawing.Size(127, 32);
            pictureBox_SP_OFF_Confirm.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox_SP_OFF_Confirm.TabIndex = 13;
            pictureBox_SP_OFF_Confirm.TabStop = false;
            pictureBox_SP_OFF_Confirm.Click += new System.EventHandler(this.pictureBox_SP_OFF_Confirm_Click);
            // 
            // textBox_SP_OFF_PW
            // 
            textBox_SP_OFF_PW.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(47)))), ((int)(((byte)(58)))), ((int)(((byte)(74)))));
            textBox_SP_OFF_PW.BorderStyle = System.Windows.Forms.BorderStyle.None;
            textBox_SP_OFF_PW.Font = new System.Drawing.Font("Microsoft JhengHei UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            textBox_SP_OFF_PW.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(96)))), ((int)(((byte)(109)))), ((int)(((byte)(127)))));
            textBox_SP_OFF_PW.Location = new System.Drawing.Point(198, 197);
            textBox_SP_OFF_PW.Margin = new System.Windows.Forms.Padding(2);
            textBox_SP_OFF_PW.Name = "textBox_SP_OFF_PW";
            textBox_SP_OFF_PW.PasswordChar = '*';
            textBox_SP_OFF_PW.Size = new System.Drawing.Size(249, 18);
            textBox_SP_OFF_PW.TabIndex = 10;
            textBox_SP_OFF_PW.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // textBox_SP_OFF_SSID
            // 
            textBox_SP_OFF_SSID.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(47)))), ((int)(((byte)(58)))), ((int)(((byte)(74)))));
            textBox_SP_OFF_SSID.BorderStyle = System.Windows.Forms.BorderStyle.None;
            textBox_SP_OFF_SSID.Font = new System.Drawing.Font("Microsoft JhengHei UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            textBox_SP_OFF_SSID.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(96)))), ((int)(((byte)(109)))), ((int)(((byte)(127)))));
            textBox_SP_OFF_SSID.Location = new System.Drawing.Point(198, 161);
            textBox_SP_OFF_SSID.Margin = new System.Windows.Forms.Padding(2);
            textBox_SP_OFF_SSID.Name = "textBox_SP_OFF_SSID";
            textBox_SP_OFF_SSID.Size = new System.Drawing.Size(249, 18);
            textBox_SP_OFF_SSID.TabIndex = 9;
            textBox_SP_OFF_SSID.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // pictureBox6
            // 
            pictureBox6.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox6.Image")));
            pictureBox6.Location = new System.Drawing.Point(0, 0);
            pictureBox6.Margin = new System.Windows.Forms.Padding(0);
            pictureBox6.Name = "pictureBox6";
            pictureBox6.Size = new System.Drawing.Size(648, 418);
            pictureBox6.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox6.TabIndex = 8;
            pictureBox6.TabStop = false;
            // 
            // panel_VH_On
            // 
            panel_VH_On.Controls.Add(pictureBox_VH_Off_UnUse);
            panel_VH_On.Controls.Add(pictureBox_VH_Off_Use);
            panel_VH_On.Controls.Add(treeView_VH_Client);
            panel_VH_On.Controls.Add(pictureBox_VH_On_Cancel);
            panel_VH_On.Controls.Add(pictureBox_VH_On_UnUse);
            panel_VH_On.Controls.Add(pictureBox_VH_On_Use);
            panel_VH_On.Controls.Add(pictureBox1);
            panel_VH_On.Location = new System.Drawing.Point(658, 472);
            panel_VH_On.Name = "panel_VH_On";
            panel_VH_On.Size = new System.Drawing.Size(25, 23);
            panel_VH_On.TabIndex = 41;
            panel_VH_On.Visible = false;
            // 
            // pictureBox_VH_Off_UnUse
            // 
            pictureBox_VH_Off_UnUse.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(67)))), ((int)(((byte)(86)))));
            pictureBox_VH_Off_UnUse.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_VH_Off_UnUse.Image")));
            pictureBox_VH_Off_UnUse.Location = new System.Drawing.Point(255, 341);
            pictureBox_VH_Off_UnUse.Margin = new System.Windows.Forms.Padding(0);
            pictureBox_VH_Off_UnUse.Name = "pictureBox_VH_Off_UnUse";
            pictureBox_VH_Off_UnUse.Size = new System.Drawing.Size(114, 38);
            pictureBox_VH_Off_UnUse.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox_VH_Off_UnUse.TabIndex = 19;
            pictureBox_VH_Off_UnUse.TabStop = false;
            // 
            // pictureBox_VH_Off_Use
            // 
            pictureBox_VH_Off_Use.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(67)))), ((int)(((byte)(86)))));
            pictureBox_VH_Off_Use.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_VH_Off_Use.Image")));
            pictureBox_VH_Off_Use.Location = new System.Drawing.Point(101, 344);
            pictureBox_VH_Off_Use.Margin = new System.Windows.Forms.Padding(0);
            pictureBox_VH_Off_Use.Name = "pictureBox_VH_Off_Use";
            pictureBox_VH_Off_Use.Size = new System.Drawing.Size(81, 32);
            pictureBox_VH_Off_Use.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox_VH_Off_Use.TabIndex = 18;
            pictureBox_VH_Off_Use.TabStop = false;
            // 
            // treeView_VH_Client
            // 
            treeView_VH_Client.Font = new System.Drawing.Font("Microsoft JhengHei", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            treeView_VH_Client.Location = new System.Drawing.Point(33, 25);
            treeView_VH_Client.Name = "treeView_VH_Client";
            treeView_VH_Client.Size = new System.Drawing.Size(577, 306);
            treeView_VH_Client.TabIndex = 17;
            // 
            // pictureBox_VH_On_Cancel
            // 
            pictureBox_VH_On_Cancel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(67)))), ((int)(((byte)(86)))));
            pictureBox_VH_On_Cancel.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_VH_On_Cancel.Image")));
            pictureBox_VH_On_Cancel.Location = new System.Drawing.Point(427, 344);
            pictureBox_VH_On_Cancel.Margin = new System.Windows.Forms.Padding(0);
            pictureBox_VH_On_Cancel.Name = "pictureBox_VH_On_Cancel";
            pictureBox_VH_On_Cancel.Size = new System.Drawing.Size(117, 32);
            pictureBox_VH_On_Cancel.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox_VH_On_Cancel.TabIndex = 16;
            pictureBox_VH_On_Cancel.TabStop = false;
            pictureBox_VH_On_Cancel.Click += new System.EventHandler(this.pictureBox_VH_On_Cancel_Click);
            // 
            // pictureBox_VH_On_UnUse
            // 
            pictureBox_VH_On_UnUse.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(67)))), ((int)(((byte)(86)))));
            pictureBox_VH_On_UnUse.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_VH_On_UnUse.Image")));
            pictureBox_VH_On_UnUse.Location = new System.Drawing.Point(255, 341);
            pictureBox_VH_On_UnUse.Margin = new System.Windows.Forms.Padding(0);
            pictureBox_VH_On_UnUse.Name = "pictureBox_VH_On_UnUse";
            pictureBox_VH_On_UnUse.Size = new System.Drawing.Size(114, 38);
            pictureBox_VH_On_UnUse.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox_VH_On_UnUse.TabIndex = 15;
            pictureBox_VH_On_UnUse.TabStop = false;
            pictureBox_VH_On_UnUse.Visible = false;
            pictureBox_VH_On_UnUse.Click += new System.EventHandler(this.pictureBox_VH_On_UnUse_Click);
            // 
            // pictureBox_VH_On_Use
            // 
            pictureBox_VH_On_Use.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(67)))), ((int)(((byte)(86)))));
            pictureBox_VH_On_Use.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_VH_On_Use.Image")));
            pictureBox_VH_On_Use.Location = new System.Drawing.Point(101, 344);
            pictureBox_VH_On_Use.Margin = new System.Windows.Forms.Padding(0);
            pictureBox_VH_On_Use.Name = "pictureBox_VH_On_Use";
            pictureBox_VH_On_Use.Size = new System.Drawing.Size(81, 32);
            pictureBox_VH_On_Use.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox_VH_On_Use.TabIndex = 14;
            pictureBox_VH_On_Use.TabStop = false;
            pictureBox_VH_On_Use.Visible = false;
            pictureBox_VH_On_Use.Click += new System.EventHandler(this.pictureBox_VH_On_Use_Click);
            // 
            // pictureBox1
            // 
            pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            pictureBox1.Location = new System.Drawing.Point(0, 0);
            pictureBox1.Margin = new System.Windows.Forms.Padding(0);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new System.Drawing.Size(648, 418);
            pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox1.TabIndex = 9;
            pictureBox1.TabStop = false;
            // 
            // panel_DCD
            // 
            panel_DCD.Controls.Add(pictureBox9);
            panel_DCD.Location = new System.Drawing.Point(544, 69);
            panel_DCD.Name = "panel_DCD";
            panel_DCD.Size = new System.Drawing.Size(33, 28);
            panel_DCD.TabIndex = 42;
            panel_DCD.Visible = false;
            // 
            // pictureBox9
            // 
            pictureBox9.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox9.Image")));
            pictureBox9.Location = new System.Drawing.Point(0, 0);
            pictureBox9.Margin = new System.Windows.Forms.Padding(0);
            pictureBox9.Name = "pictureBox9";
            pictureBox9.Size = new System.Drawing.Size(648, 418);
            pictureBox9.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox9.TabIndex = 9;
            pictureBox9.TabStop = false;
            // 
            // Form1
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.AutoSize = true;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(61)))), ((int)(((byte)(80)))));
            this.ClientSize = new System.Drawing.Size(703, 512);
            this.Controls.Add(panel_DCD);
            this.Controls.Add(panel_VH_On);
            this.Controls.Add(panel_SmartParing_Off);
            this.Controls.Add(panel_SmartParing_On);
            this.Controls.Add(panel_Buttons);
            this.Controls.Add(panel_Agreement);
            this.Controls.Add(panel_Features);
            this.Controls.Add(pictureBox2);
            this.Controls.Add(pictureBox_Disable_Right);
            this.Controls.Add(pictureBox_Disable_Left);
            this.Controls.Add(panel_Status);
            this.Controls.Add(pictureBox_Offline);
            this.Controls.Add(pictureBox_Online);
            this.Controls.Add(pictureBox_Warning);
            this.Controls.Add(pictureBox_Minimize);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.ShowInTaskbar = false;
            this.Text = "Edge Service";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.Load += new System.EventHandler(this.Form1_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1FormClosing);
            contextMenuStrip1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(pictureBox_OnlineUpdate)).EndInit();
            panel_Features.ResumeLayout(false);
            panel_Features.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_DCD)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_VH_Off)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_VH_On)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_SmartParing_On)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_SmartParing_Off)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_RemoteAssistance2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_Disable_Right)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_Disable_Left)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_DataServer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_ModelName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_ProductSN)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_Version)).EndInit();
            panel_Status.ResumeLayout(false);
            panel_Status.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_LicenseDisable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_LicenseEnable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_Offline)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_Online)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_Warning)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_Minimize)).EndInit();
            panel_Agreement.ResumeLayout(false);
            panel_Agreement.PerformLayout();
            panel_Buttons.ResumeLayout(false);
            panel_Buttons.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_Features_Enable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_Features_Disable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_Status_Disable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_Status_Enable)).EndInit();
            panel_SmartParing_On.ResumeLayout(false);
            panel_SmartParing_On.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_50G_Button)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_24G_Button)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_SP_ON_Check)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_SP_ON_UnCheck)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_SP_ON_Cancel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_SP_On_Confirm)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_SmartParing_Setting1)).EndInit();
            panel_SmartParing_Off.ResumeLayout(false);
            panel_SmartParing_Off.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_SP_OFF_Check)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_SP_OFF_UnCheck)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_SP_OFF_Cancel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_SP_OFF_Confirm)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox6)).EndInit();
            panel_VH_On.ResumeLayout(false);
            panel_VH_On.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_VH_Off_UnUse)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_VH_Off_Use)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_VH_On_Cancel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_VH_On_UnUse)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_VH_On_Use)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).EndInit();
            panel_DCD.ResumeLayout(false);
            panel_DCD.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(pictureBox9)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
