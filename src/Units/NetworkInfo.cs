/*
 * Serializable settings objects derived from BaseObj; only NetworkInfo carries data, the control
 * ports of the master and storage servers.
 */
using System;

namespace MSLib.Units
{
    [Serializable]
    public class NetworkInfo : BaseObj
    {
        public int m_nMasterControlPort;
        public int m_nStorageControlPort;

        public NetworkInfo()
        {
            // MSInfo.ini의 MasterPort 기본값과 같다
            m_nMasterControlPort = 4505;
            m_nStorageControlPort = 0;
        }
    }

    [Serializable]
    public class DDNSInfo : BaseObj
    {
    }

    [Serializable]
    public class SystemCfg : BaseObj
    {
    }

    [Serializable]
    public class EventSound : BaseObj
    {
    }

    [Serializable]
    public class NTPInfo : BaseObj
    {
    }
}
