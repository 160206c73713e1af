/*
 * Runs as a tray application that watches for device arrival and removal and, when a registered
 * device appears, starts that device's configured program and reports its output. WndProc only
 * queues a Connected or Disconnected marker. A BackgroundWorker drains that queue, sleeping 100 ms
 * between passes. For each marker it takes a fresh WMI list of Plug and Play device IDs, compares
 * it with the previous snapshot, and reports registered devices that appeared or vanished through
 * ReportProgress, which routes code 1 to Connected and 0 to Disconnected. Registered devices live
 * in USBDevicesIDToUse, which is loaded from and saved to devices.conf as DataSet XML with a
 * version header row.
 */
using System;
using System.Windows.Forms;
using System.Management;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;


namespace USBAutorun
{
    public partial class USBAutorunForm : Form
    {

        #region User defined variables 
        /// <summary>
        /// Delegate types used to pass a call through Control.Invoke, so that work started off the
        /// UI thread runs on the thread that owns the controls.
        /// </summary>
        private delegate void controlUpdateDeletgate(string text);
        private delegate void deviceUpdateDeletgate(DeviceEntity entity);
        /// <summary>
        /// Cached delegates: each one is created on its first cross-thread call and then reused.
        /// </summary>
        private controlUpdateDeletgate _textLogUpdateDelegate;
        private deviceUpdateDeletgate _disConnectUpdateDelegate;
        private deviceUpdateDeletgate _connectUpdateDelegate;
        #endregion

        #region Present Constants
        /// <summary>
        /// Window message and wParam codes for device-change notifications; WndProc acts only on
        /// arrival and remove-complete.
        /// </summary>
        const int WM_DEVICECHANGE = 0x219;
        const int DBT_DEVICEARRIVAL        = 0x8000;
        const int DBT_DEVICEREMOVEPENDING  = 0x8003;
        const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        /// <summary>
        /// Table names shared by createDataset, insertHeader, ReadDeviceFile and writeToDeviceFile;
        /// the first also names the DataSet itself.
        /// </summary>
        const string sTemplateTableName = "Devices";
        const string sTemplateTableNameHeader = "DevicesHeader";
        #endregion

        #region Objects
        /// <summary>
        /// Stamped into the header row on every write; on load, a file whose header holds a
        /// different version is rewritten with this one.
        /// </summary>
        private Version dsVersion = new Version(1, 0, 0, 0);
        /// <summary>
        /// Last known set of device IDs, used as the baseline for each diff; the worker replaces
        /// the whole list after every handled event instead of editing it.
        /// </summary>
        private List<string> _currentUSBDeviceIDs = new List<string>();
        /// <summary>
        /// A single searcher is shared by the constructor, the worker and getConnectedDeviceName;
        /// its query selects only DeviceID.
        /// </summary>
        private ManagementObjectSearcher searcher = new ManagementObjectSearcher(
         _selectAll);

        /// <summary>
        /// FIFO of pending change kinds. WndProc fills it on the UI thread and the worker drains
        /// it; all access goes through pushUpdate and popUpdate, which take the same lock.
        /// </summary>
        private volatile List<UpdateTypes> _updateQue = new List<UpdateTypes>();

        /// <summary>
        /// Registered devices, matched by DeviceID against the IDs WMI reports; saved after the
        /// select or unselect dialog returns OK.
        /// </summary>
        public List<DeviceEntity> USBDevicesIDToUse; 
        #endregion

        #region Const Strings
        /// <summary>
        /// Win32_PnpEntity lists every Plug and Play device, not only USB ones, so only the match
        /// against registered IDs limits which devices trigger an action.
        /// </summary>
        const string _selectAll = "SELECT DeviceID FROM Win32_PnpEntity";
        /// <summary>
        /// Relative path, so it resolves against the process's current directory.
        /// </summary>
        const string _deviceFileName = "devices.conf";
        #endregion
        
        /// <summary>
        /// Init Form
        /// </summary>
        public USBAutorunForm()
        {
            // Any failure is only shown in a message box and the form is still built; if it
            // happens before the worker starts, no device change is ever processed.
            try
            {
                InitializeComponent();
                // ReadDeviceFile returns an empty list, not null, when the file is missing or
                // unreadable.
                USBDevicesIDToUse = ReadDeviceFile();//Writes Registered Devices to DevicesIDToUse List

                if (USBDevicesIDToUse == null)
                    USBDevicesIDToUse = new List<DeviceEntity>();          

                // Snapshot of the devices already present, so they are not reported as new
                // arrivals when the first event comes in.
                ManagementObjectCollection collection = searcher.Get();    //Gets connected Usb devices
                
                foreach (ManagementObject device in collection)
                {
                    _currentUSBDeviceIDs.Add(device["DeviceID"].ToString());
                }

                // Started only after the baseline snapshot exists, because the worker diffs
                // against it.
                backgroundWorker.RunWorkerAsync();      //Launch new thread for update connected devices
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.ToString(), "Init Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #region Update Que methods
        /// <summary>
        /// Called from WndProc on the UI thread while the worker may be popping at the same moment.
        /// </summary>
        private void pushUpdate(UpdateTypes type)
        {
            lock(this)
            {
                _updateQue.Add(type);
            }

        }
        /// <summary>
        /// Removes the oldest entry, so events are handled in arrival order; NOP means the queue is
        /// empty, and the worker then does nothing on that pass.
        /// </summary>
        private UpdateTypes popUpdate()
        {
            lock(this)
            {
                if (_updateQue.Count > 0)
                {
                    UpdateTypes t = _updateQue[0];
                    _updateQue.RemoveAt(0);

                    return t;
                }

                return UpdateTypes.NOP;
            }
        } 
        #endregion

        /// <summary>
        /// Can be called from any thread. Off the UI thread it uses Invoke, which blocks the caller
        /// until the text is appended; the worker's error path relies on this.
        /// </summary>
        public void UpdateLogInvoke(string text)
        {
            if (textBoxLog.InvokeRequired)
            {
                if (_textLogUpdateDelegate == null)
                    _textLogUpdateDelegate = new controlUpdateDeletgate(updateLog);

                textBoxLog.Invoke(_textLogUpdateDelegate, new object[] { text });
            }
            else
            {
                updateLog(text);
            }
        }
        /// <summary>
        /// Each line starts with the local time, for example "10:15:02 Devices is saved!".
        /// </summary>
        private void updateLog(string text)
        {
            textBoxLog.AppendText(DateTime.Now.ToLongTimeString() + " " + text + Environment.NewLine);
        }


        #region Convert to main thread

        /// <summary>
        /// Makes sure Connected runs on the UI thread; Invoke returns only after it has finished.
        /// </summary>
        private void connectInvoke(DeviceEntity device)
        {
            if (InvokeRequired)
            {
                if (_connectUpdateDelegate == null)
                    _connectUpdateDelegate = new deviceUpdateDeletgate(Connected);

                Invoke(_connectUpdateDelegate, new object[] { device });
            }
            else
            {
                Connected(device);
            }
        }

        /// <summary>
        /// Same routing as connectInvoke, for Disconnected.
        /// </summary>
        private void disconnectInvoke(DeviceEntity device)
        {
            if (InvokeRequired)
            {
                if (_disConnectUpdateDelegate == null)
                    _disConnectUpdateDelegate = new deviceUpdateDeletgate(Disconnected);

                Invoke(_disConnectUpdateDelegate, new object[] { device });
            }
            else
            {
                Disconnected(device);
            }
        } 
        #endregion

        /// <summary>
        /// Windows Callback
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            // Exceptions in the handling are swallowed, and the finally block always passes the
            // message on to base.WndProc.
            try
            {
                if (m.Msg == WM_DEVICECHANGE)
                {
                    // Only enqueues work; the WMI query and the diff run on the worker, so they do
                    // not hold up the message loop.
                    if (m.WParam.ToInt32() == DBT_DEVICEARRIVAL)
                    {
                        UpdateUSBDevice(UpdateTypes.Connected);

                    }
                    else if (m.WParam.ToInt32() == DBT_DEVICEREMOVECOMPLETE)
                    {
                        UpdateUSBDevice(UpdateTypes.Disconnected);
                    }
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                base.WndProc(ref m);
            }
        }
        /// <summary>
        /// Called when device was connected
        /// </summary>
        /// <param name="device"></param>
        private void Connected(DeviceEntity device)
        {
            // Any failure while starting the program, such as a missing file, is logged and shown
            // as an error balloon.
            try
            {
                // Null arrives when getDeviceFromLocalList found no registered entry for the ID.
                if (device != null)
                {
                    notifyIcon.ShowBalloonTip(500, "Autorun in progress", device.DeviceName + " Connecting", ToolTipIcon.None);
                    
                    // The program is started directly rather than through the shell, without a
                    // window and with stdout captured, so FilePathName must name an executable.
                    Process proc = new Process();
                    proc.StartInfo.CreateNoWindow = true;
                    proc.StartInfo.RedirectStandardOutput = true;     
                    proc.StartInfo.UseShellExecute = false;

                    proc.StartInfo.FileName = device.FilePathName;

                    proc.Start();
                    // Standard output is read while the program runs, so a program that writes more
                    // than the pipe buffer can hold does not block; after the 30000 ms timeout it is
                    // left running.
                    Task<string> readOutput = proc.StandardOutput.ReadToEndAsync();
                    proc.WaitForExit(30000);

                    // If the program is still running at the timeout, nothing further is shown or
                    // logged for this device.
                    if(proc.HasExited)
                    {
                        // The process has exited and its pipe has closed, so the read completes
                        // and Result holds all captured output.
                        string output = readOutput.Result;
                        notifyIcon.ShowBalloonTip(1000, device.DeviceName + " is Connected and Autorun processed", output, ToolTipIcon.None);
                        // Calls updateLog directly, which depends on this method running on the UI
                        // thread.
                        updateLog(device.DeviceName + " Connected");
                        updateLog(output);
                    }
                }
                else
                {
                    notifyIcon.ShowBalloonTip(500, "USB Device Error", "Device is not recognized!", ToolTipIcon.Error);
                    updateLog("Device is not recognized!");
                }
            }
            catch (Exception exp)
            {              
                updateLog(exp.ToString());
                notifyIcon.ShowBalloonTip(1000, "Error", exp.Message, ToolTipIcon.Error);
            }
        }
        /// <summary>
        /// Called when device was disconnected.
        /// </summary>
        /// <param name="device"></param>
        private void Disconnected(DeviceEntity device)
        {
            // A null device throws here; the exception is swallowed and nothing is shown.
            try
            {
                notifyIcon.ShowBalloonTip(500, "Disconnected", device.DeviceName + " is Disconnected", ToolTipIcon.None);
                updateLog(device.DeviceName + " is Disconnected");
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Show Main Form
        /// </summary>
        private void notifyIcon_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                ShowMainForm();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Restores the icon that hideMainForm turned off.
        /// </summary>
        private void ShowMainForm()
        {
            this.ShowIcon = true;
            this.Show();
        }

        /// <summary>
        /// Closing Main Form
        /// </summary>
        private void USBAutorunForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // Only closes started by the user show the prompt; closes for other reasons go
                // ahead directly.
                if (e.CloseReason == CloseReason.UserClosing)
                {
                    DialogResult result =  MessageBox.Show("Yes: Close" + Environment.NewLine + "No:  Minimize to Tray", 
                        "Close?",  MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

                    // Yes lets the close go ahead, after which FormClosed disposes the tray icon.
                    // No and Cancel both cancel the close and hide the form to the tray.
                    if (result == DialogResult.No || result == DialogResult.Cancel)
                    {
                        e.Cancel = true;
                        hideMainForm();
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Takes the icon out of the tray, which under Mono otherwise keeps the process alive
        /// </summary>
        private void USBAutorunForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            notifyIcon.Dispose();
        }
        /// <summary>
        /// Hiding instead of closing keeps the form, and with it the worker, alive.
        /// </summary>
        private void hideMainForm()
        {
            this.ShowIcon = false;
            this.Hide();
        }
        /// <summary>
        /// Registers new USb devices
        /// </summary>
        private void selectDevicesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the device dialog in Select mode with this form as its owner; on OK,
                // USBDevicesIDToUse is saved as it stands once the dialog has closed.
                USBDevicesForm devices = new USBDevicesForm(SelectTypes.Select);           
                devices.Owner = this;

                if (devices.ShowDialog() == DialogResult.OK)
                {
                    writeToDeviceFile(USBDevicesIDToUse);
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Reads registered devices from xml file
        /// </summary>
        public List<DeviceEntity> ReadDeviceFile()
        {
            // Created before the try block, so the catch returns whatever was parsed, for example
            // an empty list when the file does not exist.
            List<DeviceEntity> devices = new List<DeviceEntity>();
            DataSet ds;
            
            try
            {
                ds = createDataset();
                // createDataset sets up the expected tables, so the file's own schema is skipped:
                // reading it into tables that already exist would throw.
                ds.ReadXml(_deviceFileName, XmlReadMode.IgnoreSchema);

                // A cast throws if a column is DBNull, and the load then stops with the rows read
                // so far.
                foreach (DataRow dr in ds.Tables[sTemplateTableName].Rows)
                {
                    devices.Add(new DeviceEntity((string)dr["Name"],
                                                 (string)dr["ID"],
                                                 (string)dr["FilePathName"]));
                }

                if(new Version(Convert.ToString(ds.Tables[sTemplateTableNameHeader].Rows[0]["Version"])) != dsVersion)
                {
                    writeToDeviceFile(devices);
                }

                return devices;
            }
            catch (Exception)
            {
                return devices;
            }
        }
        /// <summary>
        /// Writes Devices List Array to xml file
        /// </summary>
        private bool writeToDeviceFile(List<DeviceEntity> list)
        {
            // A fresh DataSet is built on every call, so the file is replaced completely by the
            // contents of list.
            DataSet ds;
            DataRow xmldr;
            
            try
            {
                ds = createDataset();
                // The header row is written first so that ReadDeviceFile finds it at Rows[0].
                insertHeader(ds);

                foreach(DeviceEntity device in list)
                {
                    xmldr = ds.Tables[sTemplateTableName].NewRow();
                    xmldr["Name"] = device.DeviceName;
                    xmldr["ID"] = device.DeviceID;
                    xmldr["FilePathName"] = device.FilePathName;
                    ds.Tables[sTemplateTableName].Rows.Add(xmldr);
                }

                // The schema is written with the data, but ReadDeviceFile skips it.
                ds.WriteXml(_deviceFileName, XmlWriteMode.WriteSchema);
                updateLog("Devices is saved!");
                return true;
            }
            catch (Exception exp)
            {
                // On failure the user sees the message and the method returns false.
                MessageBox.Show(exp.Message);
                return false;
            }
        }
        /// <summary>
        /// Adds exactly one header row, holding dsVersion as text.
        /// </summary>
        private void insertHeader(DataSet ds)
        {
            var row = ds.Tables[sTemplateTableNameHeader].NewRow();
            row["Version"] = dsVersion.ToString();
            ds.Tables[sTemplateTableNameHeader].Rows.Add(row);
        }


        /// <summary>
        /// Gives reading and writing the same table and column layout.
        /// </summary>
        private DataSet createDataset()
        {
              //Create Columns
            DataSet ds = new DataSet(sTemplateTableName);
            DataTable headerTable = ds.Tables.Add(sTemplateTableNameHeader);
            headerTable.Columns.Add("Version", typeof(string));

            DataTable dt = ds.Tables.Add(sTemplateTableName);
            dt.Columns.Add("Version", typeof(string));
            dt.Columns.Add("ID", typeof(string));
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("FilePathName", typeof(string));

            return ds;
        }

        /// <summary>
        /// Only enqueues the marker; the worker thread does the actual comparison.
        /// </summary>
        private void UpdateUSBDevice(UpdateTypes type)
        {
            pushUpdate(type);
        }

        /// <summary>
        /// Loops until cancellation is requested and handles at most one queued event per pass. The
        /// sleep sits in finally, so passes that throw also wait 100 ms before the next attempt.
        /// </summary>
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            UpdateTypes update;
            ManagementObjectCollection collection = null;

            while (!backgroundWorker.CancellationPending)
            {
                try
                {
                    update = popUpdate();

                    if (update != UpdateTypes.NOP)
                    {
                        List<string> updatedDeviceIDs = new List<string>();

                        // The query string is set again before each Get.
                        searcher.Query.QueryString = _selectAll;   //Get Connected USB devices
                        collection = searcher.Get();

                        List<string> _tempDeviceIDs = new List<string>();

                        foreach (ManagementObject device in collection)
                        {
                            _tempDeviceIDs.Add(device["DeviceID"].ToString());
                        }

                        // Arrival: every current ID goes into the new snapshot, unregistered ones
                        // included.
                        if (update == UpdateTypes.Connected)    
                        {
                            foreach (string deviceID in _tempDeviceIDs)
                            {
                                updatedDeviceIDs.Add(deviceID);

                                bool exists = false;

                                foreach (string usedDeviceID in _currentUSBDeviceIDs)
                                {
                                    if (deviceID == usedDeviceID)
                                    {
                                        exists = true;
                                        break;
                                    }
                                }

                                // Example: the snapshot is {A,B}, the new list is {A,B,C} and C is
                                // registered, so C is reported as connected and the snapshot
                                // becomes {A,B,C}.
                                if (!exists && existsInDevicesToUse(deviceID))
                                {
                                    backgroundWorker.ReportProgress(1, getDeviceFromLocalList(deviceID));   //if device do not exist, report connected device
                                }
                            }
                        }
                        else if (update == UpdateTypes.Disconnected)
                        {
                            // Removal: example, the snapshot is {A,B,C}, the new list is {A,B} and
                            // C is registered, so C is reported as disconnected.
                            foreach (string deviceID in _currentUSBDeviceIDs)
                            {
                                bool exists = false;

                                foreach (string device in _tempDeviceIDs)
                                {
                                    if (device == deviceID)
                                    {
                                        exists = true;
                                        break;
                                    }
                                }

                                if (!exists && existsInDevicesToUse(deviceID))
                                {
                                    backgroundWorker.ReportProgress(0, getDeviceFromLocalList(deviceID));   //if device do not exist in new list report disconnected device
                                }
                            }

                            // Rebuilds the snapshot from the same query result.
                            foreach (ManagementObject device in collection)      //Fill list with current device
                            {
                                updatedDeviceIDs.Add(device["DeviceID"].ToString());
                            }
                        }

                        // If any step above throws, this line is skipped and the old snapshot
                        // stays, so the next event is diffed against it.
                        _currentUSBDeviceIDs = updatedDeviceIDs;       //Update current device list
                    }
                }
                catch (Exception exp)
                {
                    UpdateLogInvoke(exp.ToString());
                }
                finally
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Walks the searcher's current results and returns the Name of the matching DeviceID;
        /// returns an empty string when nothing matches or anything throws.
        /// </summary>
        private string getConnectedDeviceName(string deviceID)
        {
            try
            {
                ManagementObjectCollection collection = searcher.Get();

                foreach (ManagementObject device in collection)
                {
                    if (device["DeviceID"].ToString() == deviceID)
                    {
                        return device["Name"].ToString();
                    }
                }
                return "";
            }
            catch(Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Linear scan of the registered list by DeviceID; any exception counts as not registered.
        /// </summary>
        private bool existsInDevicesToUse(string deviceID)
        {
            try
            {
                foreach (DeviceEntity device in USBDevicesIDToUse)
                {
                    if (device.DeviceID == deviceID)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch(Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Returns the first registered entry with this ID, or null, which Connected reports as an
        /// unrecognized device.
        /// </summary>
        private DeviceEntity getDeviceFromLocalList(string deviceID)
        {
            try
            {
                foreach (DeviceEntity device in USBDevicesIDToUse)
                {
                    if (device.DeviceID == deviceID)
                    {
                        return device;
                    }
                }
                return null;
            }
            catch(Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// ProgressPercentage is used as an event code here, not as a percentage: 1 means
        /// connected, 0 means disconnected, and any other value is ignored.
        /// </summary>
        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                switch (e.ProgressPercentage)
                {
                    case 1:
                        connectInvoke((DeviceEntity)e.UserState);
                        break;
                    case 0:
                        disconnectInvoke((DeviceEntity)e.UserState);
                        break;
                }
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// Unregisters previous created USB device
        /// </summary>
        private void unSelectUSBDeviceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Same flow as selecting, but the dialog opens in UnSelect mode.
                USBDevicesForm devices = new USBDevicesForm(SelectTypes.UnSelect);
                devices.Owner = this;

                if (devices.ShowDialog() == DialogResult.OK)
                {
                    writeToDeviceFile(USBDevicesIDToUse);
                }
            }
            catch (Exception)
            {
            }
        }

        private void toolStripMenuItemOpen_Click(object sender, EventArgs e)
        {
            ShowMainForm();
        }

        /// <summary>
        /// Close raises FormClosing, so this path goes through the same handler as the window's
        /// close button.
        /// </summary>
        private void toolStripMenuItemClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The form flashes up once and is then hidden, leaving the app in the tray until the user
        /// double-clicks the icon or picks Open.
        /// </summary>
        private void USBAutorunForm_Shown(object sender, EventArgs e)
        {
            hideMainForm();
        }

        private void toolStripButtonDonation_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the donation page; any failure to start it is ignored.
                Process.Start("https://www.paypal.com/cgi-bin/webscr?cmd=_donations&business=YOUR_PAYPAL_BUTTON_ID&lc=US&item_name=USBAutorun&currency_code=USD&bn=PP%2dDonationsBF%3abtn_donate_SM%2egif%3aNonHosted");
            }
            catch (Exception)
            {
                
            }
        }

    }
}
