/*
 * Base class for every unit, holding identity, type, hierarchy fields and a status bit field.
 * Status can be replaced, have bits set or have bits cleared. Each such change on a camera unit is
 * also logged through SOLRALIXDebug.WriteLine.
 */
using System;

namespace MSLib.Units
{
    // ユニットクラス
    [Serializable]
    public class Unit : BaseObj
    {
        // 共通パラメータ
        public UInt32 m_nUID;
        public UNIT_TYPE m_nType;
        public Int32 m_nDepthP;
        public Int32 m_nDepthL;
        public UInt32 m_nParentPID;
        public UInt32 m_nParentLID;
        public string m_strName;
        /// <summary>
        /// Treated as a set of bit flags by AddUnitStatus and SubtractUnitStatus.
        /// </summary>
        public Int32 m_nStatus;
        public string m_strDescription;
        public EVENT_TYPE m_nEventType;

        public Unit()
        {
            // Replaces the NONE tag set by the BaseObj constructor, which runs first.
            m_nBaseType = BASE_OBJ_TYPE.UNIT;
            m_nUID = 0;
            m_nType = UNIT_TYPE.NONE;
            m_nDepthP = 0;
            m_nDepthL = 0;
            m_nParentPID = 0;
            m_nParentLID = 0;
            m_strName = "";
            m_nStatus = 0;
            m_strDescription = "";
            m_nEventType = EVENT_TYPE.NONE;
        }

        /// <summary>
        /// 状態を設定する
        /// </summary>
        /// <param name="status"></param>
        public void SetUnitStatus(Int32 status)
        {
            m_nStatus = status;

            // Only camera units are logged. This method shows the new value in both slots, while
            // the add and subtract methods show old and new values.
            if (m_nType == UNIT_TYPE.CAMERA)
                MSLib.Diagnostics.SOLRALIXDebug.WriteLine(
                    string.Format(" Unit.SetUnitStatus {0} [{1}.{2}] ",
                    m_strName,
                    status,
                    m_nStatus));


        }

        /// <summary>
        /// 状態を追加する
        /// </summary>
        /// <param name="status"></param>
        public void AddUnitStatus(Int32 status)
        {
            Int32 orgStatus = m_nStatus;
            // Sets the given bits and keeps the rest, so status 5 with 2 added becomes 7.
            m_nStatus |= status;

            if (m_nType == UNIT_TYPE.CAMERA)
                 MSLib.Diagnostics.SOLRALIXDebug.WriteLine(
                     string.Format(" Unit.AddUnitStatus {0} [{1}.{2}] ",
                     m_strName, 
                     orgStatus,
                     m_nStatus));
 
        }

        /// <summary>
        /// 状態を削除する
        /// </summary>
        /// <param name="status"></param>
        public void SubtractUnitStatus(int status)
        {
            Int32 orgStatus = m_nStatus;
            // Clears only the given bits, so status 7 minus 4 becomes 3; bits not currently set
            // stay cleared.
            m_nStatus &= ~status;

            if (m_nType == UNIT_TYPE.CAMERA)
                MSLib.Diagnostics.SOLRALIXDebug.WriteLine(
                    string.Format(" Unit.SubtractUnitStatus {0} [{1}.{2}] ",
                    m_strName,
                    orgStatus,
                    m_nStatus));

        }

        //名称（Propertyで）
        public string Name
        {
            get { return m_strName; }
            set { if (this != null) m_strName = value; }
        }

    }
}
