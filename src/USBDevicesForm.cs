using System;
using System.Windows.Forms;
using System.Management;
using System.Collections.Generic;


namespace USBAutorun
{
    /// <summary>
    /// Registers a connected device with the program to run for it (Select), or unregisters a
    /// registered one (UnSelect), in the USBDevicesIDToUse list of its owner USBAutorunForm.
    /// </summary>
    public partial class USBDevicesForm : Form
    {
        const string _selectDevices = "SELECT DeviceID, Name FROM Win32_PnpEntity";

        private SelectTypes _selectType;
        private List<DeviceEntity> _listedDevices = new List<DeviceEntity>();

        public USBDevicesForm(SelectTypes selectType)
        {
            InitializeComponent();
            _selectType = selectType;

            // Only a device being registered needs the program to run.
            labelFilePathName.Visible = selectType == SelectTypes.Select;
            textBoxFilePathName.Visible = selectType == SelectTypes.Select;
        }

        private List<DeviceEntity> ownerDevices
        {
            get { return ((USBAutorunForm)Owner).USBDevicesIDToUse; }
        }

        /// <summary>
        /// Lists the connected devices, or the registered ones; Owner is set only after the
        /// constructor, so the list is filled here.
        /// </summary>
        private void USBDevicesForm_Load(object sender, EventArgs e)
        {
            try
            {
                if (_selectType == SelectTypes.Select)
                {
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher(_selectDevices);

                    foreach (ManagementObject device in searcher.Get())
                    {
                        _listedDevices.Add(new DeviceEntity(Convert.ToString(device["Name"]), device["DeviceID"].ToString(), null));
                    }
                }
                else
                {
                    _listedDevices.AddRange(ownerDevices);
                }

                foreach (DeviceEntity device in _listedDevices)
                {
                    listBoxDevices.Items.Add(device.DeviceName + " (" + device.DeviceID + ")");
                }
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message, "USB Devices Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (listBoxDevices.SelectedIndex < 0)
            {
                MessageBox.Show("Select a device.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            DeviceEntity device = _listedDevices[listBoxDevices.SelectedIndex];

            if (_selectType == SelectTypes.Select)
            {
                if (textBoxFilePathName.Text.Trim().Length == 0)
                {
                    MessageBox.Show("Enter the program to run for the device.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                ownerDevices.Add(new DeviceEntity(device.DeviceName, device.DeviceID, textBoxFilePathName.Text.Trim()));
            }
            else
            {
                ownerDevices.Remove(device);
            }

            DialogResult = DialogResult.OK;
        }
    }
}
