/*
 * Describes one camera model entry with plain settable properties. Every string defaults to empty
 * and every number to zero, apart from the vendor and the address type. The static factories fill
 * in the name and device ID, and for some kinds a port or the SUNAPI flag. Object initializers run
 * after the constructor, so each factory overrides only the fields it names.
 */
namespace MSLib.MSInfo
{
    /// <summary>
    /// One supported camera model, written by MakeXNSFile under Vendor\{Vendor}\{Name}.
    /// DeviceID picks the driver from MSInfoSp's device ID table.
    /// </summary>
    public class MSInfoVendor
    {
        public string Vendor { get; set; }
        public string Name { get; set; }
        public string AddressType { get; set; }
        public int DeviceID { get; set; }
        public string IP { get; set; }
        public string URL { get; set; }
        public int Update { get; set; }
        public string iPOLiSDDNS { get; set; }
        public string QuavilorDDNS { get; set; }
        public int SUNAPI { get; set; }
        public int Port { get; set; }

        public MSInfoVendor()
        {
            Vendor = "Quavilor";
            Name = "";
            AddressType = "IP";
            DeviceID = 0;
            IP = "";
            URL = "";
            Update = 0;
            iPOLiSDDNS = "";
            QuavilorDDNS = "";
            SUNAPI = 0;
            Port = 0;
        }

        public static MSInfoVendor MakeOnvifType()
        {
            return new MSInfoVendor() { Name = "ONVIF", DeviceID = 14 };
        }

        public static MSInfoVendor MakeSunapiType()
        {
            // Only this factory sets SUNAPI to 1; the tests expect a single SUNAPI line in the
            // written registry file.
            return new MSInfoVendor() { Name = "SUNAPI", DeviceID = 15, SUNAPI = 1 };
        }

        public static MSInfoVendor MakeCommonType()
        {
            return new MSInfoVendor() { Name = "COMMON", DeviceID = 9 };
        }

        public static MSInfoVendor MakeIpcamType(string name)
        {
            return new MSInfoVendor() { Name = name, DeviceID = 5 };
        }

        /// <summary>
        /// The only factory that sets Port; the others leave it 0.
        /// </summary>
        public static MSInfoVendor MakeSsnpType(string name, int port)
        {
            return new MSInfoVendor() { Name = name, DeviceID = 8, Port = port };
        }
    }
}
