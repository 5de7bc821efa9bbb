/*
 * Serializable server unit that groups the server's configuration objects: registration, disks,
 * recording, network, DDNS, system, sounds, backup and NTP. Its constructor creates a fresh
 * instance of each.
 */
using System;
using System.Collections.Generic;

namespace MSLib.Units
{
    [Serializable]
    public class Server : Unit
    {
        public byte[] m_byteOID;
        public SERVER_MODE m_nServerMode;
        public List<string> m_lstPeerAddress;
        public string m_strVersion;
        public RegInfo m_regInfo;
        public List<DiskInfo> m_lstDiskInfo;
        public RecordInfo m_RecordInfo;
        public NetworkInfo m_NetworkInfo;
        public DDNSInfo m_DDNSInfo;
        public SystemCfg m_SystemCfg;
        public EventSound m_EventSound;
        public string m_strModel;
        public BackupInfo m_BackupInfo;
        public ScheduleRemoteBackupInfo m_SRBackupInfo;
        public NTPInfo m_NTPInfo;
        public Server()
        {
            m_byteOID = new byte[10];
            m_nServerMode = SERVER_MODE.MAIN;
            // Derived constructors add their default peer address to this list, which exists
            // because this constructor runs first.
            m_lstPeerAddress = new List<String>();
            m_strVersion = "";
            m_regInfo = new RegInfo();
            m_lstDiskInfo = new List<DiskInfo>();
            m_RecordInfo = new RecordInfo();
            m_NetworkInfo = new NetworkInfo();
            m_DDNSInfo = new DDNSInfo();
            m_SystemCfg = new SystemCfg();
            m_EventSound = new EventSound();
            m_strModel = "";
            m_BackupInfo = new BackupInfo();
            m_SRBackupInfo = new ScheduleRemoteBackupInfo();
            m_NTPInfo = new NTPInfo();
        }

        /// <summary>
        /// Shallow copy: the copy shares the lists, the OID array and every configuration object
        /// with the original, so changing one changes both.
        /// </summary>
        public Server Copy()
        {
            return (Server)this.MemberwiseClone();
        }
    }
}
