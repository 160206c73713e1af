namespace USBAutorun
{
    /// <summary>
    /// A registered device and the program to run when it is connected
    /// </summary>
    public class DeviceEntity
    {
        public DeviceEntity(string name, string id, string filePathName)
        {
            DeviceName = name;
            DeviceID = id;
            FilePathName = filePathName;
        }

        public string DeviceName { get; private set; }
        public string DeviceID { get; private set; }
        public string FilePathName { get; private set; }
    }
}
