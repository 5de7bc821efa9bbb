/*
 * Carries one event as a BaseObj tagged EVENT, stamped with its UTC creation time, with any
 * attached payload objects held in m_lstData.
 */
using System;
using System.Collections.Generic;

namespace MSLib.Units
{
    [Serializable]
    public class EventObj : BaseObj
    {
        public EVENT_TYPE m_nCommand;
        public SUB_EVENT_TYPE m_nSubCommand;
        public DateTime m_tEvent;
        public Int32 m_nParam;
        public Int32 m_nParam2;
        public UInt32 m_nUID;
        public string m_strLogMsg;
        public List<BaseObj> m_lstData;
        public UInt16 m_lSessionID;

        public EventObj()
        {
            m_nCommand = EVENT_TYPE.NONE;
            m_nUID = 0;
            m_strLogMsg = null;

            m_nBaseType = BASE_OBJ_TYPE.EVENT;
            m_tEvent = DateTime.UtcNow;
            m_lstData = new List<BaseObj>();
        }
        ~EventObj()
        {
            m_lstData = null;
        }

        /// <summary>
        /// MemberwiseClone is shallow: the copy shares m_lstData with the original, so adding to
        /// one list shows in both.
        /// </summary>
        public EventObj Copy()
        {
            return (EventObj)this.MemberwiseClone();
        }
    }
}
