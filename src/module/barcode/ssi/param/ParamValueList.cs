/*
 * Keeps an ordered set of scanner settings in two structures: a list that fixes insertion order
 * and a dictionary keyed by name for lookups. Add, Clear and Remove change both structures under a
 * lock on the instance so they stay in step, while reads by name take no lock. GetBytes walks the
 * list, so settings are encoded in the order they were added. The name-only constructor and Add
 * overload create entries with value 0.
 */
using System;
using System.Collections.Generic;

using com.draderio.lib.util.collections;

namespace com.draderio.lib.module.barcode.ssi.param
{
    sealed public class ParamValueList
    {
        /** 속성 */
        List<ParamValue>                    m_List;
        /// <summary>
        /// Holds the same ParamValue instances as m_List, indexed by name.
        /// </summary>
        Dictionary<ParamName, ParamValue>   m_Table;

        /** 생성자 */
        public ParamValueList()
        {
            Init();
        }

        public ParamValueList(ParamName[] names)
        {
            Init();
            Add(names);
        }

        public ParamValueList(ParamValue[] values)
        {
            Init();
            Add(values);
        }

        /** 속성 접근자 */
        public int Count
        {
            get
            {
                return m_List.Count;
            }
        }

        /// <summary>
        /// Returns null for a name that is not present rather than throwing.
        /// </summary>
        public ParamValue this[ParamName name]
        {
            get
            {
                if (!m_Table.ContainsKey(name))
                    return null;

                return m_Table[name];
            }
        }
        /** 데이터 조작 */
        public void Add(ParamName name)
        {
            Add(new ParamValue(name));
        }

        public void Add(ParamName[] names)
        {
            // A null array makes foreach throw NullReferenceException.
            foreach (ParamName item in names)
                Add(item);
        }

        public void Add(ParamName name, int value)
        {
            Add(new ParamValue(name, value));
        }

        public void Add(ParamValue value)
        {
            lock(this)
            {
                m_List.Add(value);
                // Dictionary.Add throws ArgumentException for a name already present, so each name
                // can be added only once.
                m_Table.Add(value.Name, value);
            }
        }

        public void Add(ParamValue[] values)
        {
            foreach (ParamValue item in values)
                Add(item);
        }

        public void Clear()
        {
            lock(this)
            {
                m_List.Clear();
                m_Table.Clear();
            }
        }

        public void Remove(ParamName name)
        {
            lock(this)
            {
                if (!m_Table.ContainsKey(name))
                    return;

                ParamValue value = m_Table[name];

                m_Table.Remove(name);
                // Removes the same instance that the table held; a name that is not present leaves
                // both structures unchanged.
                m_List.Remove(value);
            }            
        }

        /** 기타 함수 */
        public int GetValue(ParamName name)
        {
            // A missing name reads as 0, so GetBoolean reports it as off.
            if (!m_Table.ContainsKey(name))
                return 0;

            return m_Table[name].Value;
        }

        public bool GetBoolean(ParamName name)
        {
            return (GetValue(name) > 0); 
        }

        /** 내부 함수 */
        private void Init()
        {
            m_List  = new List<ParamValue>();
            m_Table = new Dictionary<ParamName, ParamValue>();
        }

        /// <summary>
        /// Appends each setting as its name bytes from ParamHelper and then one value byte, or two
        /// bytes high byte first for 0xF4 names. A name whose lookup gives null is left out. For a
        /// two-byte name and Value 5, the setting adds three bytes.
        /// </summary>
        internal byte[] GetBytes()
        {
            ByteQueue queue = new ByteQueue();
            byte[] temp = null;

            foreach (ParamValue param in m_List)
            {
                temp = ParamHelper.GetBytes(param.Name);

                if (temp != null)
                {
                    queue.enqueue(temp);

                    // A first name byte of 0xF4 marks a setting whose value is sent as a 16-bit
                    // word; for example, Value 300 becomes 0x01 then 0x2C.
                    if(temp[0]==0xF4)
                    {
                        // Convert.ToUInt16 throws OverflowException for values outside 0 to 65535.
                        ushort word = Convert.ToUInt16(param.Value);
                        queue.enqueue(new byte[] { (byte)(word >> 8), (byte)(word & 0xFF) });
                    }
                    else // 나머지는 바이너리 값으로 나타냄
                        queue.enqueue(new byte[] { Convert.ToByte(param.Value) });
                }
            }

            // Returns everything queued, from front to tail, as one array.
            return queue.peek(queue.getFront(), queue.getTail());
        }
    }
}
