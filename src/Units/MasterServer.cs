/*
 * Server whose type is MASTER_SERVER and whose peer list starts with the loopback address.
 */
using System;

namespace MSLib.Units
{
    [Serializable]
    public class MasterServer : Server
    {
        public MasterServer() : base()
        {
            m_nType = UNIT_TYPE.MASTER_SERVER;
            m_lstPeerAddress.Add(string.Format("{0}", "127.0.0.1"));
        }

        private MasterServer Copy()
        {
            return (MasterServer)this.MemberwiseClone();
        }
    }
}
