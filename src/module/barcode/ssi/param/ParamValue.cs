/*
 * Holds one scanner setting as a fixed name paired with an integer value that can be changed after
 * creation. Boolean reads the value as on only when it is above zero, so zero and negative values
 * both count as off.
 */
using System;

using com.draderio.lib.util.collections;

namespace com.draderio.lib.module.barcode.ssi.param
{
    sealed public class ParamValue
    {
        /** 속성 */
        private ParamName                   m_Name;
        private int                         m_nValue;

        /** 생성자 */
        public ParamValue(ParamName name)
        {
            m_Name      = name;
            // A setting built from a name alone starts at 0, which Boolean reports as off.
            m_nValue    = 0;
        }

        public ParamValue(ParamName name, int value)
        {
            m_Name      = name;
            m_nValue    = value;
        }

        /** 속성 접근자 */
        public ParamName Name
        {
            get
            {
                return m_Name;
            }
        }

        public int Value
        {
            get
            {
                return m_nValue;
            }

            set
            {
                m_nValue = value;
            }
        }

        public bool Boolean
        {
            get
            {
                return (m_nValue > 0);
            }
        }

        public override string ToString()
        {
            return string.Format("{0}, {1}", m_Name, m_nValue);
        }
   }
}
