/*
 * Serializable record for a device unit. It holds capability, vendor, model and version strings,
 * the network address and ports, login fields, and a few mirroring and DDNS values. Every field
 * gets an empty or zero default.
 */
using System;

namespace MSLib.Units
{
    [Serializable]
    public class Device : Unit
    {
        // パラメータ
        public byte[] m_byteOID;
        public UNIT_CAP m_nUnitCap; 
        public string m_strVendorName; 
        public string m_strModelName; 
        public string m_strVersion; 
        public string m_strMACAddress; 
        public int m_nAddressType; 
        public string m_strAddress; 
        public int m_nDevicePort; 
        public int m_nHttpPort; 
        public string m_strUserID; 
        public string m_strPassword; 
        public int m_nEnc;
        //ミラーリング用
        public int m_nPriority; 
        public int m_nActivateCameraCount;
        public bool m_bReconnect;
        //Auto IP Setting
        public string m_strDDNSID; 
        //DDNS用
        public string m_strDisplayName; 

        public Device()
        {
            m_nUnitCap = UNIT_CAP.NONE;
            m_strVendorName = "";
            m_strModelName = "";
            m_strVersion = "";
            m_strMACAddress = "";
            m_nAddressType = 0;
            m_strAddress = "";
            m_nDevicePort = 0;
            m_nHttpPort = 0;
            m_strUserID = "";
            m_strPassword = "";
            m_nEnc = 0;
            // The OID buffer is always created as 10 zero bytes.
            m_byteOID = new byte[10];
            m_nActivateCameraCount = 0;
            m_bReconnect = false;
            m_strDDNSID = "";
            //DDNS用
            m_strDisplayName = "";
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy: numbers and string references are duplicated, but
        /// the copy and the original share one m_byteOID array.
        /// </summary>
        public Device Copy()
        {
            return (Device)this.MemberwiseClone();
        }

        ~Device()
        {
        }


    }
}
