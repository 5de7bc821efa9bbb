/*
 * Serializable root class holding only an object-type tag, which starts as NONE.
 */
using System;

namespace MSLib.Units
{
    // 基底クラス
    [Serializable]
    public class BaseObj
    {
        public BASE_OBJ_TYPE m_nBaseType;
 
        public BaseObj()
        {
            m_nBaseType = BASE_OBJ_TYPE.NONE;
        }
    }
}
