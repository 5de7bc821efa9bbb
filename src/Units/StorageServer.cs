/*
 * Server subtype for a recording server, adding login fields, a master MAC address and fixed
 * tables of activated cameras and alarm outputs.
 */
using System;

namespace MSLib.Units
{
    [Serializable]
    public class StorageServer : Server
    {

        public string m_strUserID;
        public string m_strPassword;
        public string m_strMasterMAC;
        public UInt32[] m_arrActivatedCamUID;
        public UInt32[] m_arrActivatedAlarmOutUID;

        public StorageServer()
        {
            m_nType = UNIT_TYPE.STORAGE_SERVER;
            // The unit gets fixed defaults for UID, name and login fields, which callers may
            // overwrite.
            m_nUID = 9;
            m_strName = "Recording Server";
            m_strUserID = "admin";
            m_strPassword = "mnr2MPYnw6maOj88cjDRdu==";
            m_strMasterMAC = "";
            m_lstPeerAddress.Add(string.Format("{0}", "127.0.0.1"));
            // Fixed capacities: 512 camera entries and 32 alarm-output entries, all starting at
            // zero.
            m_arrActivatedCamUID = new UInt32[512];
            m_arrActivatedAlarmOutUID = new UInt32[32];
        }

        public StorageServer Copy()
        {
            return (StorageServer)this.MemberwiseClone();
        }
        
    }
}
