namespace USBAutorun
{
    /// <summary>
    /// What USBDevicesForm does: register a connected device or unregister a registered one
    /// </summary>
    public enum SelectTypes
    {
        Select,
        UnSelect
    }
}
