/*
 * Defines [Serializable] data classes with public fields. Control requests derive from BaseCtrl,
 * which tags them with BASE_OBJ_TYPE.CONTROL and gives each a UID and a parent UID. Settings and
 * info records such as License, DiskInfo and RecordInfo derive from BaseObj directly. Constructors
 * only set defaults, and fields they skip keep the type default, such as 0, null or
 * DateTime.MinValue. Record and Archive offer CopyData to overwrite their settings from another
 * instance, and the settings classes apply their defaults through Initialize.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace MSLib.Units
{
    /// <summary>
    /// A derived constructor runs after this one, so every control object starts with m_nBaseType
    /// set to CONTROL and both UIDs at 0.
    /// </summary>
    [Serializable]
    public class BaseCtrl : BaseObj
    {
        public UInt32 m_nUID;
        public UInt32 m_nParentUID;

        public BaseCtrl()
        {
            m_nUID = 0;
            m_nParentUID = 0;
            m_nBaseType = BASE_OBJ_TYPE.CONTROL;
        }
    }

    [Serializable]
    public class UnitInfo : BaseCtrl
    {
        /// <summary>
        /// A 10-byte zero-filled array; MediaReq, MediaTalkCtrl, SearchTime.RecordTime and
        /// CfgExport allocate their OID arrays at the same length.
        /// </summary>
        public Byte[] m_aOID;
        public string m_strName;
        public UNIT_CAP m_nUnitCap;
        public PTZ_CAP m_nPtzCap;
        public PLAY_CAP m_nPlayCap;
        public PLAY_SPEED_CAP m_nSpeedCap;
        public PLAY_SPEED_CAP m_nSpeedSlowCap;
        public UInt32 m_nStatus;

        public UnitInfo()
        {
            m_nStatus = 0;
            m_nUnitCap = UNIT_CAP.NONE;
            m_nPtzCap = PTZ_CAP.NONE;
            m_nPlayCap = PLAY_CAP.NONE;
            m_nSpeedCap = PLAY_SPEED_CAP.NONE;
            m_nSpeedSlowCap = PLAY_SPEED_CAP.NONE;
            m_strName = "";
            m_aOID = new Byte[10];
        }

        /// <summary>
        /// The finalizer only drops references the object holds and runs when the garbage collector
        /// collects it, so it frees nothing sooner.
        /// </summary>
        ~UnitInfo()
        {
            m_strName = null;
            m_aOID = null;
        }
    }

    [Serializable]
    public class MediaReq : BaseCtrl
    {
        public UInt32 m_nVideoUID;
        public UInt32 m_nMediaID;
        public UInt32 m_nAgentMID;
        public Byte[] m_aOID;
        public STREAM_TYPE m_nStreamType;
        public CLIENT_PROTOCOL_TYPE m_nPtclType;
        public UInt32 m_nMulticastMID;
        public String m_strMulticastIP;
        public UInt16 m_nMulticastPort;
        public UInt16 m_nTtl;
        public DateTime m_tStart;
        public DateTime m_tEnd;
        public UInt32 m_nStartRecID;
        public UInt32 m_nEndRecID;
        public UInt32 m_nStartTime;
        public UInt32 m_nEndTime;
        public bool m_bUseExtDrive;
        public DRIVE_INDEX m_nExtDriveType;
        public int m_nProfileID;

        /// <summary>
        /// Defaults are TCP protocol, profile 1, and 0 for every ID, record ID, time, port and TTL.
        /// m_strMulticastIP stays null and m_tStart and m_tEnd stay DateTime.MinValue until a
        /// caller sets them.
        /// </summary>
        public MediaReq()
        {
            m_nVideoUID = 0;
            m_nMediaID = 0;
            m_nAgentMID = 0;
            m_nStreamType = STREAM_TYPE.NONE;
            m_nPtclType = CLIENT_PROTOCOL_TYPE.TCP;
            m_nMulticastMID = 0;
            m_nMulticastPort = 0;
            m_nTtl = 0;
            m_nStartRecID = 0;
            m_nEndRecID = 0;
            m_bUseExtDrive = false;
            m_nExtDriveType = DRIVE_INDEX.NONE;
            m_aOID = new Byte[10];
            // Profile starts at 1, unlike the other numeric fields, which start at 0.
            m_nProfileID = 1;
            m_nStartTime = 0;
            m_nEndTime = 0;
        }
    }

    [Serializable]
    public class MediaTalkCtrl : BaseCtrl
    {
        public Byte[] m_btOID;
        public MEDIA_CONTROL m_nControl;
        public Byte[] m_btFrameData;

        /// <summary>
        /// Starts in TALK_STOP, and m_btFrameData stays null until a caller supplies a frame.
        /// </summary>
        public MediaTalkCtrl()
        {
            m_nControl = MEDIA_CONTROL.TALK_STOP;
            m_btOID = new Byte[10];
            m_btFrameData = null;
        }
    }

    [Serializable]
    public class MediaCtrl : BaseCtrl
    {
        public UInt32 m_nVideoUID;
        public List<UInt32> m_lstMediaID;
        public MEDIA_CONTROL m_nControl;
        public int m_nSpeed;
        public bool m_isSyncMode;
        public DateTime m_tStart;
        public DateTime m_tEnd;
        public UInt32 m_nRecID;

        /// <summary>
        /// The media ID list starts empty rather than null, so callers can add to it directly.
        /// Control starts at STOP and speed at 0, while m_tStart and m_tEnd keep DateTime.MinValue.
        /// </summary>
        public MediaCtrl()
        {
            m_nVideoUID = 0;
            m_nRecID = 0;
            m_lstMediaID = new List<UInt32>();
            m_nControl = MEDIA_CONTROL.STOP;
            m_nSpeed = 0;
            m_isSyncMode = false;
        }
    }

    [Serializable]
    public class Record : BaseCtrl
    {
        public UInt32 m_nScheduleUID;
        public RECORD_TYPE m_nRecType;
        public UInt32 m_nMotionPreRecTime;
        public UInt32 m_nMotionPostRecTime;
        public UInt32 m_nAlarmPreRecTime;
        public UInt32 m_nAlarmPostRecTime;
        public UInt32 m_nVlossPreRecTime;
        public UInt32 m_nVlossPostRecTime;
        public UInt32 m_nIVPreRecTime;
        public UInt32 m_nIVPostRecTime;

        public REC_FRAME_TYPE m_NormalRecFrameType;
        public int m_NormalRecFPS;
        public REC_FRAME_TYPE m_EventRecFrameType;
        public int m_EventRecFPS;

        public REC_FRAME_TYPE m_NormalMaxRecFrameType;
        public int m_NormalMaxRecFPS;
        public REC_FRAME_TYPE m_EventMaxRecFrameType;
        public int m_EventMaxRecFPS;

        public DRIVE_INDEX m_RecDisk;
        public DRIVE_INDEX m_CurrRecDisk;
        public bool m_isStartManual;

        public int m_nAutoRemoveDay;

        public DRIVE_INDEX m_RemovedRecDisk;
        public UInt32 m_nRemovedScheduleUID;
        

        /// <summary>
        /// Motion, alarm and IV post-record times default to 10; the video-loss post time and all
        /// pre-record times are 0. Normal, event and both max settings record all frames at 30 FPS,
        /// the disks are NONE and auto-remove is 0.
        /// </summary>
        public Record()
        {
            m_isStartManual = false;
            m_nScheduleUID = 0;
            m_nRecType = RECORD_TYPE.NONE;
            m_nMotionPreRecTime = 0;
            m_nMotionPostRecTime = 10;
            m_nAlarmPreRecTime = 0;
            m_nAlarmPostRecTime = 10;
            m_nVlossPreRecTime = 0;
            m_nVlossPostRecTime = 0;
            m_nIVPreRecTime = 0;
            m_nIVPostRecTime = 10;
            m_NormalRecFrameType = REC_FRAME_TYPE.ALL_FRAMES;
            m_NormalRecFPS = 30;
            m_EventRecFrameType = REC_FRAME_TYPE.ALL_FRAMES;
            m_EventRecFPS = 30;
            m_NormalMaxRecFrameType = REC_FRAME_TYPE.ALL_FRAMES;
            m_NormalMaxRecFPS = 30;
            m_EventMaxRecFrameType = REC_FRAME_TYPE.ALL_FRAMES;
            m_EventMaxRecFPS = 30;
            m_RecDisk = DRIVE_INDEX.NONE;
            m_CurrRecDisk = DRIVE_INDEX.NONE;
            m_nAutoRemoveDay = 0;
            m_RemovedRecDisk = DRIVE_INDEX.NONE;
            m_nRemovedScheduleUID = 0;
        }

        /// <summary>
        /// Copies every Record field from source; all are value types, so the two objects share
        /// nothing afterwards. m_nUID, m_nParentUID and the BaseObj fields are not copied, so this
        /// object keeps its identity. A null source throws NullReferenceException.
        /// </summary>
        public void CopyData(Record source)
        {
            m_nScheduleUID = source.m_nScheduleUID;
            m_nRecType = source.m_nRecType;
            m_nMotionPreRecTime = source.m_nMotionPreRecTime;
            m_nMotionPostRecTime = source.m_nMotionPostRecTime;
            m_nAlarmPreRecTime = source.m_nAlarmPreRecTime;
            m_nAlarmPostRecTime = source.m_nAlarmPostRecTime;
            m_nVlossPreRecTime = source.m_nVlossPreRecTime;
            m_nVlossPostRecTime = source.m_nVlossPostRecTime;
            m_nIVPreRecTime = source.m_nIVPreRecTime;
            m_nIVPostRecTime = source.m_nIVPostRecTime;
            m_NormalRecFrameType = source.m_NormalRecFrameType;
            m_NormalRecFPS = source.m_NormalRecFPS;
            m_EventRecFrameType = source.m_EventRecFrameType;
            m_EventRecFPS = source.m_EventRecFPS;
            m_NormalMaxRecFrameType = source.m_NormalMaxRecFrameType;
            m_NormalMaxRecFPS = source.m_NormalMaxRecFPS;
            m_EventMaxRecFrameType = source.m_EventMaxRecFrameType;
            m_EventMaxRecFPS = source.m_EventMaxRecFPS;
            m_RecDisk = source.m_RecDisk;
            m_CurrRecDisk = source.m_CurrRecDisk;
            m_isStartManual = source.m_isStartManual;
            m_nAutoRemoveDay = source.m_nAutoRemoveDay;
            m_RemovedRecDisk = source.m_RemovedRecDisk;
            m_nRemovedScheduleUID = source.m_nRemovedScheduleUID;
        }

    }

    [Serializable]
    public class Archive : BaseCtrl
    {
        public DRIVE_INDEX m_ArchiveDisk;

        public Archive()
        {
            m_ArchiveDisk = DRIVE_INDEX.NONE;
        }

        /// <summary>
        /// Overwrites only the archive disk and leaves the UIDs untouched, like Record.CopyData.
        /// </summary>
        public void CopyData(Archive source)
        {
            m_ArchiveDisk = source.m_ArchiveDisk;
        }
    }


    [Serializable]
    public class SearchTime : BaseCtrl
    {
        /// <summary>
        /// Holds one entry of m_lstRecTime: record type, IV event type, time span and record ID,
        /// with a 10-byte OID.
        /// </summary>
        [Serializable]
        public class RecordTime
        {
            public Byte[] m_aOID;
            public RECORD_TYPE m_nRecType;
            public IV_EVENT_TYPE m_nIVEvtType;
            public DateTime m_tStart;
            public DateTime m_tEnd;
            public UInt32 m_nRecID;

            public RecordTime()
            {
                m_nRecType = RECORD_TYPE.NONE;
                m_nIVEvtType = IV_EVENT_TYPE.NONE;
                m_nRecID = 0;
                m_aOID = new Byte[10];
            }
        }

        public List<UInt32> m_lstUID;
        public STREAM_TYPE m_nMediaType;
        public RECORD_TYPE m_nRecType;
        public IV_EVENT_TYPE m_nIVEvtType;
        public DateTime m_tStart;
        public DateTime m_tEnd;
        public TimeZoneInfo m_TimeZoneInfo;

        public byte[] m_aCalendar;
        public List<RecordTime> m_lstRecTime;

        public bool m_bUseExtDrive;
        public DRIVE_INDEX m_nExtDiskType;

        /// <summary>
        /// Lists start empty, the 31-byte m_aCalendar is zero-filled, the filters are NONE and
        /// m_TimeZoneInfo is null; m_tStart and m_tEnd keep DateTime.MinValue.
        /// </summary>
        public SearchTime()
        {
            m_nMediaType = STREAM_TYPE.NONE;
            m_nRecType = RECORD_TYPE.NONE;
            m_nIVEvtType = IV_EVENT_TYPE.NONE;
            m_bUseExtDrive = false; 
            m_nExtDiskType = DRIVE_INDEX.NONE;
            m_lstUID = new List<UInt32>();
            m_lstRecTime = new List<RecordTime>();
            m_aCalendar = new byte[31];
            m_TimeZoneInfo = null;
        }
    }

    [Serializable]
    public class PtzCtrl : BaseCtrl
    {
        [Serializable]
        public class ListItem
        {
            public UInt32 m_nIndex;
            public string m_strName;

            public ListItem()
            {
                m_nIndex = 0;
                m_strName = "";
            }
        }

        public PTZ_COMMAND m_nCommand;
        public PTZ_ACTION m_nAction;
        public int m_nX, m_nY, m_nZ;
        public int m_nParam;
        public List<ListItem> m_lstItem;

        public int m_nX1, m_nY1, m_nX2, m_nY2;
        public int m_nTileWidth, m_nTileHeight;
        public int m_nHistory;

        public int m_nPan, m_nTilt, m_nZoom;
        public int m_nFrameWidth, m_nFrameHeight;

        /// <summary>
        /// m_nAction, m_nParam, m_nPan, m_nTilt and m_nZoom are not set here and keep their zero
        /// defaults; the item list starts empty.
        /// </summary>
        public PtzCtrl()
        {
            m_nCommand = PTZ_COMMAND.NONE;
            m_nX = 0;
            m_nY = 0;
            m_nZ = 0;
            m_nX1 = m_nY1 = m_nX2 = m_nY2 = 0;
            m_nTileWidth = m_nTileHeight = 0;
            m_nHistory = 0;
            m_nFrameWidth = m_nFrameHeight = 0;
            m_lstItem = new List<ListItem>();
        }
    }


    [Serializable]
    public class SwUpgrade : BaseCtrl
    {
        public UNIT_TYPE m_nUnitType;
        public string m_strFileName;
        public UInt32 m_nFileSize;
        public UInt32 m_nProgress;

        /// <summary>
        /// The unit type starts as NONE, the size and progress as 0 and the file name empty.
        /// </summary>
        public SwUpgrade()
        {
            m_nUnitType = UNIT_TYPE.NONE;
            m_nFileSize = 0;
            m_nProgress = 0;
            m_strFileName = "";
        }
    }


    [Serializable]
    public class CfgImport : BaseCtrl
    {
        public UNIT_TYPE m_nUnitType;
        public string m_strFileName;
        public UInt32 m_nFileSize;
        public UInt32 m_nProgress;
        public int m_nParam;

        /// <summary>
        /// Same defaults as SwUpgrade, plus m_nParam at 0.
        /// </summary>
        public CfgImport()
        {
            m_nUnitType = UNIT_TYPE.NONE;
            m_nFileSize = 0;
            m_nProgress = 0;
            m_nParam = 0;
            m_strFileName = "";
        }
    }


    [Serializable]
    public class CfgExport : BaseCtrl
    {
        public Byte[] m_byteOID;
        public UNIT_TYPE m_nUnitType;
        public string m_strFileName;
        public string m_strFileName2;
        public UInt32 m_nFileSize;

        /// <summary>
        /// Both file name fields start empty, and the OID gets a 10-byte array.
        /// </summary>
        public CfgExport()
        {
            m_nUnitType = UNIT_TYPE.NONE;
            m_nFileSize = 0;
            m_byteOID = new Byte[10];
            m_strFileName = "";
            m_strFileName2 = "";
        }
    }

    /// <summary>
    /// Derives from BaseObj, not BaseCtrl, so it has no UIDs and is not tagged CONTROL. Dates are
    /// kept as strings, and m_bMacro, m_bMap and m_bATMPOS are ints that start at 0.
    /// </summary>
    [Serializable]
    public class License : BaseObj
    {
        public string m_strStartDate;
        public string m_strEndDate;
        public string m_strMACAddress;
        public UNIT_TYPE m_nServerType;
        public string m_strSerialNumber;

        public int m_nDeviceCount;
        public int m_nClientCount;
        public int m_bMacro;
        public int m_bMap;
        public int m_bATMPOS;

        public License()
        {
            m_strStartDate = "";
            m_strEndDate = "";
            m_strMACAddress = "";
            m_nServerType = UNIT_TYPE.NONE;
            m_strSerialNumber = "";
            m_nDeviceCount = 0;
            m_nClientCount = 0;
            m_bMacro = 0;
            m_bMap = 0;
            m_bATMPOS = 0;
        }

    }

    [Serializable]
    public class DeviceIpScan : BaseCtrl
    {
        public int m_nScanWaitTime;
        public string m_strVendorName;
        public string m_strModelName;
        public string m_strDeviceName;
        public string m_strMACAddress;				///< 00AABBCCDDEE
        public string m_strIPAddress;				///< 192.168.1.1
        public string m_strSubnetMask;				///< 255.255.255.0
        public string m_strGateway;					///< 192.168.1.254
        public UInt16 m_nPort;						///< 1 ~ 65535
        public UInt16 m_nHttpPort;					///< 1 ~ 65535
        public bool m_bIpInstall;
        public string m_strModelType;				///<PTZ, Dome, Box, Encoder, Decoder

        /// <summary>
        /// m_nPort and m_nHttpPort are not set here, so they start at 0, outside the 1 ~ 65535
        /// range their comments give.
        /// </summary>
        public DeviceIpScan()
        {
            m_nScanWaitTime = 0;
            m_bIpInstall = false;
            m_strVendorName = "";
            m_strModelName = "";
            m_strDeviceName = "";
            m_strMACAddress = "";
            m_strIPAddress = "";
            m_strSubnetMask = "";
            m_strGateway = "";
            m_strModelType = "";
        }
    }

    [Serializable]
    public class DeviceIpInstall : BaseCtrl
    {
        public int m_nResWaitTime;
        public string m_strVendorName;
        public string m_strModelName;
        public string m_strDeviceName;
        public string m_strMACAddress;				///< 00AABBCCDDEE
        public string m_strIPAddress;				///< 192.168.1.1
        public string m_strSubnetMask;				///< 255.255.255.0
        public string m_strGateway;					///< 192.168.1.254
        public UInt16 m_nPort;						///< 1 ~ 65535
        public UInt16 m_nHttpPort;					///< 1 ~ 65535
        public string m_strPassword;				///< IP Default password
        public RES_CODE m_nResCode;

        /// <summary>
        /// m_nResCode and both ports are not set here and keep their zero defaults.
        /// </summary>
        public DeviceIpInstall()
        {
            m_nResWaitTime = 0;
            m_strVendorName = "";
            m_strModelName = "";
            m_strDeviceName = "";
            m_strMACAddress = "";
            m_strIPAddress = "";
            m_strSubnetMask = "";
            m_strGateway = "";
            m_strPassword = "";
        }
    }

    [Serializable]
    public class SystemInfo : BaseObj
    {
        public string m_strMACAddress;
        public string m_strNIC;
        public string m_strIPAddress;

        /// <summary>
        /// Three empty strings by default; like License, it carries no UIDs.
        /// </summary>
        public SystemInfo()
        {
            m_strMACAddress = "";
            m_strNIC = "";
            m_strIPAddress = "";
        }
    }

    [Serializable]
    public class DeviceID : BaseObj
    {
        public int m_nDeviceID;
        public string m_strSPPath;


        /// <summary>
        /// Starts with device ID 0 and an empty path.
        /// </summary>
        public DeviceID()
        {
            m_nDeviceID = 0;
            m_strSPPath = "";
        }
    }

    [Serializable]
    public class Vendor : BaseObj
    {
        public string m_strVendorName;
        public string m_strDeviceName;
        public int m_nDeviceID;
        public int m_nExistMAC;						///< MAC Address Existence (1=Yes, 0=NO)
        public int m_nUpdate;						///< Version Info Update(1=Yes, 0=NO)
        public string m_strAddressType;				///<"IP" or "URL" 
        public string m_strIP;
        public string m_strURL;						///<URL
        public string m_strQuavilorDDNS;
        public string m_striPOLiSDDNS;

        /// <summary>
        /// Both flags start at 0 (No) and every string is empty, including m_strAddressType, which
        /// is neither "IP" nor "URL" until set.
        /// </summary>
        public Vendor()
        {
            m_strVendorName = "";
            m_strDeviceName = "";
            m_nDeviceID = 0;
            m_nExistMAC = 0;
            m_nUpdate = 0;
            m_strAddressType = "";
            m_strIP = "";
            m_strURL = "";
            m_strQuavilorDDNS = "";
            m_striPOLiSDDNS = "";
        }
    }

    [Serializable]
    public class RegInfo : BaseObj
    {
        public List<DeviceID> m_lstDeviceID;
        public List<Vendor> m_lstVendor;
        public int m_nMaxDeviceCount;

        /// <summary>
        /// Both lists start empty and the device cap defaults to 512.
        /// </summary>
        public RegInfo()
        {
            m_lstDeviceID = new List<DeviceID>();
            m_lstVendor = new List<Vendor>();
            m_nMaxDeviceCount = 512;
        }
    }

    [Serializable]
    public class DiskInfo : BaseObj
    {
        public DRIVE_TYPE m_nDriveType;
        public string m_strName;
        public string m_strVolumeName;
        public ulong m_nFreeSpace;
        public ulong m_nUsedSpace;
        public ulong m_nTotalSpace;
        public DISK_STATUS m_nDiskStatus;
        public FORMAT_STATUS m_nFormatStatus;
        public int m_nFormatRate;
        public int m_nDoFormat;
        public UInt32 m_nStorageUID;
        public string m_strDeviceID;

        public UInt32 m_nWriteBandwidth;

        public DISPLAY_OPTION m_nDisplayOption;

        /// <summary>
        /// Starts as an UNKNOWN drive with RELEASE and FORMATTED status and zero sizes, rate and
        /// bandwidth. m_nStorageUID is not set here and stays 0, and the display option defaults to
        /// WARNING_WRITE_BANDWIDTH_EXCEED.
        /// </summary>
        public DiskInfo()
        {
            m_nDriveType = DRIVE_TYPE.UNKNOWN;
            m_strName = "";
            m_strVolumeName = "";
            m_nFreeSpace = 0;
            m_nUsedSpace = 0;
            m_nTotalSpace = 0;
            m_nDiskStatus = DISK_STATUS.RELEASE;
            m_nFormatStatus = FORMAT_STATUS.FORMATTED;
            m_nFormatRate = 0;
            m_nDoFormat = 0;
            m_strDeviceID = "";

            m_nWriteBandwidth = 0;

            m_nDisplayOption = DISPLAY_OPTION.WARNING_WRITE_BANDWIDTH_EXCEED;
        }
    }


    [Serializable]
    public class RecordInfo : BaseObj
    {
        public int m_nFileSize;
        public int m_nUseAutoRemoveFile;
        public int m_nAutoRemoveDay;
        public int m_nUseOverwrite;
        public int m_nUseAudio;
        public int m_nMinFreeSpace;
        public UInt32 m_nMaxPreRec;

        public int m_bDelRecFile;

        public int m_nUseRecoverRec;


        public RecordInfo()
        {
            Initialize();
        }

        /// <summary>
        /// Public, so a caller can reset a used instance to the constructor's defaults. Those are
        /// file size 300, auto-remove off with 10 days, and overwrite, audio and recover-record on.
        /// Min free space is 2048, max pre-record 60, and record-file deletion is off.
        /// </summary>
        public void Initialize()
        {
            m_nFileSize = 300;
            m_nUseAutoRemoveFile = 0;
            m_nAutoRemoveDay = 10;
            m_nUseOverwrite = 1;
            m_nUseAudio = 1;
            m_nMinFreeSpace = 2048;
            m_nMaxPreRec = 60;
            m_bDelRecFile = 0;
            m_nUseRecoverRec = 1;
        }

    }

    [Serializable]
    public class BackupInfo : BaseObj
    {
        public int m_nRetryCycle;
        public int m_nRetryCount;
        public int m_nUseAutoRemoveFile;
        public int m_nAutoRemoveDay;

        public BackupInfo()
        {
            Initialize();
        }

        /// <summary>
        /// Private, so only the constructor applies these defaults: retry cycle 10, retry count 6,
        /// auto-remove off with 30 days.
        /// </summary>
        private void Initialize()
        {
            m_nRetryCycle = 10;
            m_nRetryCount = 6;
            m_nUseAutoRemoveFile = 0;
            m_nAutoRemoveDay = 30;
        }
    }

    [Serializable]
    public class ScheduleRemoteBackupInfo : BaseObj
    {
            public int m_nFileSize;
            public int m_nMinFreeSpace;
            public int m_nUseAutoRemoveFile;
            public int m_nAutoRemoveDay;
            public int m_nUseOverwrite;
            public int m_nRetryCycle;

            public ScheduleRemoteBackupInfo()
            {
                Initialize();
            }

            /// <summary>
            /// Defaults differ from RecordInfo: min free space 1024 instead of 2048, and
            /// auto-remove on after 30 days instead of off with 10. File size 300, overwrite on and
            /// retry cycle 10 complete the set.
            /// </summary>
            private void Initialize()
            {
                m_nFileSize = 300;
                m_nMinFreeSpace = 1024;
                m_nUseAutoRemoveFile = 1;
                m_nAutoRemoveDay = 30;
                m_nUseOverwrite = 1;
                m_nRetryCycle = 10;
            }
    }
}
