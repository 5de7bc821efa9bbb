/*
 * Holds two lists of device settings, one mapping numeric device IDs to library file names and one
 * of vendor entries, and builds a default set of both. The constructor allocates empty lists and
 * MakeDefault fills them through collection initializers, so allocation must happen before
 * filling. The property setters replace a list outright, so a caller still holding the old list no
 * longer sees this object's changes.
 */
using System.Collections.Generic;
using MSLib.Units;

namespace MSLib.MSInfo
{
    public class MSInfoSp
    {
        private List<MSInfoDeviceID> deviceIdList;

        /// <summary>
        /// Getter and setter go straight to the backing field with no copy, so edits made through
        /// the returned list change this object.
        /// </summary>
        public List<MSInfoDeviceID> lstMSInfoDeviceID
        {
            get { return deviceIdList; }
            set { this.deviceIdList = value; }
        }

        private List<MSInfoVendor> vendorList;

        public List<MSInfoVendor> lstMSInfoVendor
        {
            get { return vendorList; }
            set { this.vendorList = value; }
        }

        /// <summary>
        /// Both lists must exist before MakeDefault's initializers run, because those call Add on
        /// whatever the properties return; with null lists the first Add would throw
        /// NullReferenceException.
        /// </summary>
        public MSInfoSp()
        {
            lstMSInfoDeviceID = new List<MSInfoDeviceID>();
            lstMSInfoVendor = new List<MSInfoVendor>();
        }

        public static MSInfoSp MakeDefault()
        {
            // The nested braces assign no new lists; they append to the lists from the
            // constructor, giving five device entries and thirty-four vendor entries in the order
            // written. The device IDs 5, 8, 9, 14 and 15 are not contiguous, so an ID cannot serve
            // as a list index. The vendor list holds three generic entries, then sixteen entries
            // built from a model string alone, then fifteen that also pass a second argument of
            // either 80 or 4000.
            MSInfoSp sp = new MSInfoSp()
            {
                lstMSInfoDeviceID =     { new MSInfoDeviceID(){ DeviceID =  5, SPPath = "device_ipcam.dll"  },
                                          new MSInfoDeviceID(){ DeviceID =  8, SPPath = "device_ssnp.dll"    },
                                          new MSInfoDeviceID(){ DeviceID =  9, SPPath = "device_ipcam2.dll"  },
                                          new MSInfoDeviceID(){ DeviceID = 14, SPPath = "device_onvif.dll"   },
                                          new MSInfoDeviceID(){ DeviceID = 15, SPPath = "device_sunapi.dll"  }  },
                lstMSInfoVendor =       { MSInfoVendor.MakeOnvifType(),
                                          MSInfoVendor.MakeSunapiType(),
                                          MSInfoVendor.MakeCommonType(),

                                          MSInfoVendor.MakeIpcamType("SNC-B2315"),
                                          MSInfoVendor.MakeIpcamType("SNC-B2331"),
                                          MSInfoVendor.MakeIpcamType("SNC-B2335"),
                                          MSInfoVendor.MakeIpcamType("SNC-B5368"),
                                          MSInfoVendor.MakeIpcamType("SNC-B5395"),
                                          MSInfoVendor.MakeIpcamType("SNC-B5399"),
                                          MSInfoVendor.MakeIpcamType("SNC-C6225"),
                                          MSInfoVendor.MakeIpcamType("SNC-C7225"),
                                          MSInfoVendor.MakeIpcamType("SNC-C7478"),
                                          MSInfoVendor.MakeIpcamType("SNC-M300"),
                                          MSInfoVendor.MakeIpcamType("SND-3080"),
                                          MSInfoVendor.MakeIpcamType("SND-3080C"),
                                          MSInfoVendor.MakeIpcamType("SND-3081"),
                                          MSInfoVendor.MakeIpcamType("SNB-2000"),
                                          MSInfoVendor.MakeIpcamType("SNB-3000"),
                                          MSInfoVendor.MakeIpcamType("SNV-3080"),

                                          MSInfoVendor.MakeSsnpType("SNC-1300",    80),
                                          MSInfoVendor.MakeSsnpType("SNC-550",   4000),
                                          MSInfoVendor.MakeSsnpType("SNC-570",   4000),
                                          MSInfoVendor.MakeSsnpType("SND-460V",  4000),
                                          MSInfoVendor.MakeSsnpType("SND-560",   4000),
                                          MSInfoVendor.MakeSsnpType("SNP-1000A", 4000),
                                          MSInfoVendor.MakeSsnpType("SNP-3300A", 4000),
                                          MSInfoVendor.MakeSsnpType("SNP-3301",    80),
                                          MSInfoVendor.MakeSsnpType("SNP-3301H",   80),
                                          MSInfoVendor.MakeSsnpType("SNP-3350",    80),
                                          MSInfoVendor.MakeSsnpType("SNP-3370",    80),
                                          MSInfoVendor.MakeSsnpType("SNP-3370TH",  80),
                                          MSInfoVendor.MakeSsnpType("SNP-3750",    80),
                                          MSInfoVendor.MakeSsnpType("SNS-100",   4000),
                                          MSInfoVendor.MakeSsnpType("SNS-400",   4000), }
            };
            // Each call returns a new object with its own lists, so callers may change the result
            // without affecting later defaults.
            return sp;
        }
    }
}
