namespace USBAutorun
{
    /// <summary>
    /// Kinds of device update queued by WndProc for the background worker
    /// </summary>
    public enum UpdateTypes
    {
        NOP,
        Connected,
        Disconnected
    }
}
