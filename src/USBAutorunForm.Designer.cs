namespace USBAutorun
{
    partial class USBAutorunForm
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
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(USBAutorunForm));
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemClose = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripTop = new System.Windows.Forms.ToolStrip();
            this.textBoxLog = new System.Windows.Forms.TextBox();
            this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.toolStripDropDownButtonUSBDevices = new System.Windows.Forms.ToolStripDropDownButton();
            this.selectDevicesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.unSelectUSBDeviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripButtonDonation = new System.Windows.Forms.ToolStripButton();
            this.contextMenuStrip.SuspendLayout();
            this.toolStripTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // notifyIcon
            // 
            this.notifyIcon.ContextMenuStrip = this.contextMenuStrip;
            this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
            this.notifyIcon.Text = "USB Auto Run";
            this.notifyIcon.Visible = true;
            this.notifyIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseDoubleClick);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemOpen,
            this.toolStripMenuItemClose});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(104, 48);
            // 
            // toolStripMenuItemOpen
            // 
            this.toolStripMenuItemOpen.Name = "toolStripMenuItemOpen";
            this.toolStripMenuItemOpen.Size = new System.Drawing.Size(103, 22);
            this.toolStripMenuItemOpen.Text = "Open";
            this.toolStripMenuItemOpen.Click += new System.EventHandler(this.toolStripMenuItemOpen_Click);
            // 
            // toolStripMenuItemClose
            // 
            this.toolStripMenuItemClose.Name = "toolStripMenuItemClose";
            this.toolStripMenuItemClose.Size = new System.Drawing.Size(103, 22);
            this.toolStripMenuItemClose.Text = "Close";
            this.toolStripMenuItemClose.Click += new System.EventHandler(this.toolStripMenuItemClose_Click);
            // 
            // toolStripTop
            // 
            this.toolStripTop.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripTop.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripDropDownButtonUSBDevices,
            this.toolStripButtonDonation});
            this.toolStripTop.Location = new System.Drawing.Point(0, 0);
            this.toolStripTop.Name = "toolStripTop";
            this.toolStripTop.Size = new System.Drawing.Size(486, 28);
            this.toolStripTop.TabIndex = 0;
            this.toolStripTop.Text = "toolStripTop";
            // 
            // textBoxLog
            // 
            this.textBoxLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxLog.Location = new System.Drawing.Point(0, 28);
            this.textBoxLog.Multiline = true;
            this.textBoxLog.Name = "textBoxLog";
            this.textBoxLog.ReadOnly = true;
            this.textBoxLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxLog.Size = new System.Drawing.Size(486, 200);
            this.textBoxLog.TabIndex = 1;
            // 
            // backgroundWorker
            // 
            this.backgroundWorker.WorkerReportsProgress = true;
            this.backgroundWorker.WorkerSupportsCancellation = true;
            this.backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_DoWork);
            this.backgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker_ProgressChanged);
            // 
            // toolStripDropDownButtonUSBDevices
            // 
            this.toolStripDropDownButtonUSBDevices.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectDevicesToolStripMenuItem,
            this.unSelectUSBDeviceToolStripMenuItem});
            this.toolStripDropDownButtonUSBDevices.Image = global::USBAutorun.Properties.Resources.USBAutorun;
            this.toolStripDropDownButtonUSBDevices.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDropDownButtonUSBDevices.Name = "toolStripDropDownButtonUSBDevices";
            this.toolStripDropDownButtonUSBDevices.Size = new System.Drawing.Size(100, 25);
            this.toolStripDropDownButtonUSBDevices.Text = "USB &Devices";
            // 
            // selectDevicesToolStripMenuItem
            // 
            this.selectDevicesToolStripMenuItem.Image = global::USBAutorun.Properties.Resources.Search;
            this.selectDevicesToolStripMenuItem.Name = "selectDevicesToolStripMenuItem";
            this.selectDevicesToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.selectDevicesToolStripMenuItem.Text = "&Select USB Device";
            this.selectDevicesToolStripMenuItem.Click += new System.EventHandler(this.selectDevicesToolStripMenuItem_Click);
            // 
            // unSelectUSBDeviceToolStripMenuItem
            // 
            this.unSelectUSBDeviceToolStripMenuItem.Image = global::USBAutorun.Properties.Resources.Pensil;
            this.unSelectUSBDeviceToolStripMenuItem.Name = "unSelectUSBDeviceToolStripMenuItem";
            this.unSelectUSBDeviceToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.unSelectUSBDeviceToolStripMenuItem.Text = "&UnSelect USB Device";
            this.unSelectUSBDeviceToolStripMenuItem.Click += new System.EventHandler(this.unSelectUSBDeviceToolStripMenuItem_Click);
            // 
            // toolStripButtonDonation
            // 
            this.toolStripButtonDonation.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonDonation.Image = global::USBAutorun.Properties.Resources.btn_donate_SM;
            this.toolStripButtonDonation.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButtonDonation.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonDonation.Name = "toolStripButtonDonation";
            this.toolStripButtonDonation.Size = new System.Drawing.Size(78, 25);
            this.toolStripButtonDonation.Text = "Donation";
            this.toolStripButtonDonation.Click += new System.EventHandler(this.toolStripButtonDonation_Click);
            // 
            // USBAutorunForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(486, 228);
            this.Controls.Add(this.textBoxLog);
            this.Controls.Add(this.toolStripTop);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "USBAutorunForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "USB Autorun";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.USBAutorunForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.USBAutorunForm_FormClosed);
            this.Shown += new System.EventHandler(this.USBAutorunForm_Shown);
            this.contextMenuStrip.ResumeLayout(false);
            this.toolStripTop.ResumeLayout(false);
            this.toolStripTop.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.NotifyIcon notifyIcon;
        private System.Windows.Forms.ToolStrip toolStripTop;
        private System.Windows.Forms.TextBox textBoxLog;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButtonUSBDevices;
        private System.Windows.Forms.ToolStripMenuItem selectDevicesToolStripMenuItem;
        private System.ComponentModel.BackgroundWorker backgroundWorker;
        private System.Windows.Forms.ToolStripMenuItem unSelectUSBDeviceToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemOpen;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemClose;
        private System.Windows.Forms.ToolStripButton toolStripButtonDonation;
    }
}
