/*
 * Request message as a BaseObj tagged REQUEST. m_Requestor is a stack of manager type and sequence
 * id pairs: PushRequestor adds one, PopRequestor removes the latest, and the Peek methods read it
 * without removing it. RequestDBObj adds a query mode and a query object.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MSLib.Units
{
    [Serializable]
    public class RequestObj : BaseObj
    {
        public REQ_TYPE m_nCommand;
        public SUB_REQ_TYPE m_nSubCommand;
        public UInt32 m_nSeqID;
        public UInt32 m_nStorageUID;
        public UInt16 m_lSessionID;
        public Int32 m_nParam;
        public Stack<Requestor> m_Requestor;
        public List<BaseObj> m_lstData;
        public bool m_bSyncResponse;                        // DB Sync 응답인지 (true : Sync / false : Async)
        public SOLRALIX_PROTOCOL_TYPE m_ProtocolType;            // 송신 Protocol Type (WVNP / MSFTP)
        public RES_CODE m_nResCode;                         // MSFTP ResCode

        public RequestObj()
        {
            m_nCommand = REQ_TYPE.NONE;
            m_nSeqID = 0;
            m_nStorageUID = 0;
            m_nParam = 0;
            m_nResCode = RES_CODE.NOERR;

            m_bSyncResponse = false;
            m_nBaseType = BASE_OBJ_TYPE.REQUEST;
            m_Requestor = new Stack<Requestor>();
            m_lstData = new List<BaseObj>();
            m_ProtocolType = SOLRALIX_PROTOCOL_TYPE.WVNP;
        }
        ~RequestObj()
        {
            m_Requestor = null;
            m_lstData = null;
        }

        public RequestObj Copy()
        {
            RequestObj objNew = (RequestObj)this.MemberwiseClone();

            // Stack(IEnumerable) pushes items in enumeration order and ToArray lists the top
            // first, so one copy reverses the stack and the second restores it. After pushes A, B,
            // C, ToArray gives [C,B,A], temp has A on top, and the final stack again has C on top.
            // m_lstData is still shared with the original.
            Stack<Requestor> temp = new Stack<Requestor>(m_Requestor.ToArray());

            objNew.m_Requestor = new Stack<Requestor>(temp.ToArray());
            
            return objNew;
        }

        public void PushRequestor(MAN_TYPE nManType, UInt32 nSeqID)
        {
            Requestor objRequestor = new Requestor(nManType, nSeqID);
            // Request Stack에 추가
            m_Requestor.Push(objRequestor);
        }

        /// <summary>
        /// Returns -1 and leaves the ref arguments untouched when the stack is empty. Otherwise it
        /// returns how many entries remain, so 0 means the last one was just popped.
        /// </summary>
        public int PopRequestor(ref MAN_TYPE nManType, ref UInt32 nSeqID)
        {
            if (m_Requestor.Count <= 0)
                return -1;

            Requestor objRequestor = m_Requestor.Pop();

            nManType = objRequestor.m_nManType;
            nSeqID = objRequestor.m_nSeqID;

            return m_Requestor.Count;
        }

        /// <summary>
        /// Returns 0 on an empty stack, which cannot be told apart from a stored sequence id of 0.
        /// </summary>
        public UInt32 PeekLastSeqID()
        {
            if (m_Requestor.Count <= 0)
                return 0;

            Requestor objReq = m_Requestor.Peek();

            return objReq.m_nSeqID;
        }

        /// <summary>
        /// Returns MAN_TYPE.NONE on an empty stack.
        /// </summary>
        public MAN_TYPE PeekLastManType()
        {
            if (m_Requestor.Count <= 0)
                return MAN_TYPE.NONE;

            Requestor objReq = m_Requestor.Peek();

            return objReq.m_nManType;
        }

        // Wrapping Class
        [Serializable]
        public class Requestor
        {
            public MAN_TYPE m_nManType;
            public UInt32 m_nSeqID;

            public Requestor(MAN_TYPE nManType, UInt32 nSeqID)
            {
                m_nManType = nManType;
                m_nSeqID = nSeqID;
            }
        }
    }

    [Serializable]
    public class RequestDBObj : RequestObj
    {
        public QUERY_MODE m_nQryMode;
        public BaseObj m_qryObj;

        /// <summary>
        /// The base constructor runs first, so all request defaults are already set when the query
        /// mode is initialized.
        /// </summary>
        public RequestDBObj()
        {
            m_nQryMode = QUERY_MODE.NONE_MODE;
        }
    }
}
