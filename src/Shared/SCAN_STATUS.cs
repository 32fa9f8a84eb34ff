namespace IXTABEX.Communicate.APFP
{
    /// <summary>
    /// Authentication status of a device reply, numbered as DeviceInformationPage.ConvertAuthStatusString
    /// maps the same messages.
    /// </summary>
    public enum SCAN_STATUS : byte
    {
        WRONGPW = 1,
        TIMEOUT = 2,
        USER = 3,
    }
}
