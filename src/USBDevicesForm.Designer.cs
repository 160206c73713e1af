namespace USBAutorun
{
    partial class USBDevicesForm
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
            this.labelDevices = new System.Windows.Forms.Label();
            this.listBoxDevices = new System.Windows.Forms.ListBox();
            this.labelFilePathName = new System.Windows.Forms.Label();
            this.textBoxFilePathName = new System.Windows.Forms.TextBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelDevices
            // 
            this.labelDevices.AutoSize = true;
            this.labelDevices.Location = new System.Drawing.Point(12, 9);
            this.labelDevices.Name = "labelDevices";
            this.labelDevices.Size = new System.Drawing.Size(49, 13);
            this.labelDevices.TabIndex = 0;
            this.labelDevices.Text = "Devices:";
            // 
            // listBoxDevices
            // 
            this.listBoxDevices.FormattingEnabled = true;
            this.listBoxDevices.HorizontalScrollbar = true;
            this.listBoxDevices.Location = new System.Drawing.Point(12, 25);
            this.listBoxDevices.Name = "listBoxDevices";
            this.listBoxDevices.Size = new System.Drawing.Size(460, 160);
            this.listBoxDevices.TabIndex = 1;
            // 
            // labelFilePathName
            // 
            this.labelFilePathName.AutoSize = true;
            this.labelFilePathName.Location = new System.Drawing.Point(12, 194);
            this.labelFilePathName.Name = "labelFilePathName";
            this.labelFilePathName.Size = new System.Drawing.Size(84, 13);
            this.labelFilePathName.TabIndex = 2;
            this.labelFilePathName.Text = "Program to run:";
            // 
            // textBoxFilePathName
            // 
            this.textBoxFilePathName.Location = new System.Drawing.Point(12, 210);
            this.textBoxFilePathName.Name = "textBoxFilePathName";
            this.textBoxFilePathName.Size = new System.Drawing.Size(460, 20);
            this.textBoxFilePathName.TabIndex = 3;
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(316, 240);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 4;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(397, 240);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 5;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // USBDevicesForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(484, 275);
            this.Controls.Add(this.labelDevices);
            this.Controls.Add(this.listBoxDevices);
            this.Controls.Add(this.labelFilePathName);
            this.Controls.Add(this.textBoxFilePathName);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "USBDevicesForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "USB Devices";
            this.Load += new System.EventHandler(this.USBDevicesForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelDevices;
        private System.Windows.Forms.ListBox listBoxDevices;
        private System.Windows.Forms.Label labelFilePathName;
        private System.Windows.Forms.TextBox textBoxFilePathName;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
