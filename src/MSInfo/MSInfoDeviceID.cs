namespace MSLib.MSInfo
{
    /// <summary>
    /// One device ID of the driver table and the driver DLL (SPPath) that serves it.
    /// </summary>
    public class MSInfoDeviceID
    {
        public int DeviceID { get; set; }
        public string SPPath { get; set; }
    }
}
