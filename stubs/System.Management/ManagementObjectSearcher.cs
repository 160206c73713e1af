// Stand-in for Windows' device services, for running under Mono, where System.Management (WMI)
// throws NotImplementedException and no WM_DEVICECHANGE is ever sent. Built only when not building
// on Windows; a Windows build uses the real System.Management.
//
// The devices plugged in now are the lines of a text file: DeviceID, a tab, Name. Its path is the
// environment variable PNP_DEVICES_FILE, else pnp-devices.txt in the current folder; no file means
// no devices. ManagementObjectSearcher answers "SELECT <properties or *> FROM Win32_PnpEntity" from
// it, and a watcher sends WM_DEVICECHANGE to the open forms when device IDs appear in it or leave it.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        public ManagementObjectSearcher(string queryString)
        {
            Query = new ObjectQuery(queryString);
            DeviceChangeBroadcast.Start();
        }

        public ObjectQuery Query { get; private set; }

        public ManagementObjectCollection Get()
        {
            Match query = Regex.Match(Query.QueryString ?? "",
                @"^\s*SELECT\s+(.+?)\s+FROM\s+Win32_PnpEntity\s*$", RegexOptions.IgnoreCase);
            if (!query.Success)
                throw new NotSupportedException("Only SELECT ... FROM Win32_PnpEntity is answered here: " + Query.QueryString);

            string[] selected = query.Groups[1].Value.Split(',').Select(p => p.Trim()).ToArray();
            bool all = selected.Length == 1 && selected[0] == "*";
            var devices = new List<ManagementObject>();

            foreach (KeyValuePair<string, string> device in PnpDevicesFile.Read())
            {
                var properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                if (all || selected.Contains("DeviceID", StringComparer.OrdinalIgnoreCase))
                    properties["DeviceID"] = device.Key;
                if (all || selected.Contains("Name", StringComparer.OrdinalIgnoreCase))
                    properties["Name"] = device.Value;
                devices.Add(new ManagementObject(properties));
            }
            return new ManagementObjectCollection(devices);
        }
    }

    public class ObjectQuery
    {
        public ObjectQuery(string queryString)
        {
            QueryString = queryString;
        }

        public string QueryString { get; set; }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> _objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            _objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return _objects.GetEnumerator();
        }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> _properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            _properties = properties;
        }

        /// <summary>
        /// Only the properties that the query selected are there; any other throws, as in WMI.
        /// </summary>
        public object this[string propertyName]
        {
            get
            {
                object value;
                if (!_properties.TryGetValue(propertyName, out value))
                    throw new ArgumentException("Not found", propertyName);
                return value;
            }
        }
    }

    internal static class PnpDevicesFile
    {
        /// <summary>
        /// The devices plugged in now, DeviceID to Name, in the file's order.
        /// </summary>
        public static List<KeyValuePair<string, string>> Read()
        {
            string path = Environment.GetEnvironmentVariable("PNP_DEVICES_FILE");
            if (string.IsNullOrEmpty(path))
                path = "pnp-devices.txt";

            var devices = new List<KeyValuePair<string, string>>();
            if (!File.Exists(path))
                return devices;

            foreach (string line in File.ReadAllLines(path))
            {
                if (line.Trim().Length == 0)
                    continue;
                string[] parts = line.Split(new[] { '\t' }, 2);
                devices.Add(new KeyValuePair<string, string>(parts[0].Trim(), parts.Length > 1 ? parts[1].Trim() : null));
            }
            return devices;
        }
    }

    /// <summary>
    /// Polls the devices file and, when device IDs appear or leave, hands WM_DEVICECHANGE with
    /// DBT_DEVICEARRIVAL or DBT_DEVICEREMOVECOMPLETE to each open form on its own UI thread.
    /// </summary>
    internal static class DeviceChangeBroadcast
    {
        const int WM_DEVICECHANGE = 0x219;
        const int DBT_DEVICEARRIVAL = 0x8000;
        const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        private static readonly MethodInfo _wndProc = typeof(Control).GetMethod("WndProc",
            BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(Message).MakeByRefType() }, null);
        private static readonly object _startLock = new object();
        private static Thread _watcher;

        public static void Start()
        {
            lock (_startLock)
            {
                if (_watcher != null)
                    return;
                _watcher = new Thread(Watch) { IsBackground = true, Name = "PnP devices file watcher" };
                _watcher.Start();
            }
        }

        private static void Watch()
        {
            HashSet<string> known = CurrentIDs();
            while (true)
            {
                Thread.Sleep(250);
                try
                {
                    HashSet<string> now = CurrentIDs();
                    if (known.Except(now).Any())
                        Send(DBT_DEVICEREMOVECOMPLETE);
                    if (now.Except(known).Any())
                        Send(DBT_DEVICEARRIVAL);
                    known = now;
                }
                catch (Exception)
                {
                    // A file caught half written or a form closing meanwhile: the next poll retries.
                }
            }
        }

        private static HashSet<string> CurrentIDs()
        {
            return new HashSet<string>(PnpDevicesFile.Read().Select(d => d.Key));
        }

        private static void Send(int code)
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (!form.IsHandleCreated || form.IsDisposed)
                    continue;
                Form target = form;
                target.BeginInvoke((MethodInvoker)delegate
                {
                    _wndProc.Invoke(target, new object[] { Message.Create(target.Handle, WM_DEVICECHANGE, (IntPtr)code, IntPtr.Zero) });
                });
            }
        }
    }
}
