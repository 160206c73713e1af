// Stand-in for WMI (System.Management), for running under Mono, where System.Management throws
// NotImplementedException. Built only when not building on Windows; a Windows build uses the real
// System.Management.
//
// The devices plugged in now are the lines of a text file: DeviceID, a tab, Name. Its path is the
// environment variable PNP_DEVICES_FILE, else pnp-devices.txt in the current folder; no file means
// no devices. ManagementObjectSearcher answers "SELECT <properties or *> FROM Win32_PnpEntity" from it.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        public ManagementObjectSearcher(string queryString)
        {
            Query = new ObjectQuery(queryString);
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
}
