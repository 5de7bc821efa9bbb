/*
 * Carries frame data as a BaseObj tagged MEDIA. The stream, media and frame types start at NONE
 * and the protocol starts at TCP.
 */
using System;
using System.Collections.Generic;

namespace MSLib.Units
{
    [Serializable]
    public class MediaObj : BaseObj
    {
        public UInt32 m_nMediaID;
        public UInt32 m_nUID;
        public byte[] m_aOID;
        public STREAM_TYPE m_nStreamType;
        public MEDIA_TYPE m_nMediaType;
        public FRAME_TYPE m_nFrameType;
        public CLIENT_PROTOCOL_TYPE m_nPtclType;
        public bool m_bUseGOP;
        public bool m_bCovert;

        public List<byte[]> m_lstFrameData;

        public MediaObj()
        {
            m_nMediaID = 0;
            m_nUID = 0;
            m_nStreamType = STREAM_TYPE.NONE;
            m_nMediaType = MEDIA_TYPE.NONE;
            m_nFrameType = FRAME_TYPE.NONE;
            m_nPtclType = CLIENT_PROTOCOL_TYPE.TCP;
            m_bUseGOP = false;
            m_bCovert = false;

            m_nBaseType = BASE_OBJ_TYPE.MEDIA;
            // Allocated at a fixed ten bytes, all zero.
            m_aOID = new byte[10];
            m_lstFrameData = new List<byte[]>();
        }
        ~MediaObj()
        {
            m_aOID = null;
            m_lstFrameData = null;
        }

        /// <summary>
        /// Shallow copy: m_aOID and m_lstFrameData are shared with the original rather than
        /// duplicated, so changing either array or list affects both objects.
        /// </summary>
        public MediaObj Copy()
        {
            return (MediaObj)this.MemberwiseClone();
        }
    }
}
