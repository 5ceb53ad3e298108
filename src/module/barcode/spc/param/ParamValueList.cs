/*
 * Holds parameter values both in insertion order and in a name-keyed table, so lookups go by name
 * while serialization follows the order of adding. Adds, Clear and Remove lock the instance while
 * they change both collections together. GetBytes joins each value's bytes from ParamHelper into
 * one array.
 */
using System.Collections.Generic;
using System.Text;

using com.draderio.lib.util.collections;

namespace com.draderio.lib.module.barcode.spc.param
{
    public sealed class ParamValueList
    {
        private List<ParamValue> m_List;
        /// <summary>
        /// Lookup by name; holds the same objects as m_List.
        /// </summary>
        private Dictionary<ParamName, ParamValue> m_Table;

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

        public int Count
        {
            get { return m_List.Count; }
        }

        public ParamValue this[ParamName name]
        {
            get
            {
                // Returns null for an unknown name rather than throwing.
                if (m_Table.ContainsKey(name) == false) return null;
                return this.m_Table[name];
            }
        }

        public void Add(ParamName name)
        {
            Add(new ParamValue(name));
        }

        public void Add(ParamName[] names)
        {
            foreach (ParamName name in names)
            {
                Add(name);
            }
        }

        public void Add(ParamName name, int value)
        {
            Add(new ParamValue(name, value));
        }

        public void Add(ParamValue value)
        {
            lock (this)
            {
                m_List.Add(value);
                // Dictionary.Add throws ArgumentException when the name is already present, so
                // each name can be added only once.
                m_Table.Add(value.Name, value);
            }
        }

        public void Add(ParamValue[] values)
        {
            foreach (ParamValue value in values)
            {
                Add(value);
            }
        }

        public void Clear()
        {
            lock (this)
            {
                m_List.Clear();
                m_Table.Clear();
            }
        }

        public void Remove(ParamName name)
        {
            lock (this)
            {
                if (m_Table.ContainsKey(name) == false) return;

                ParamValue value = m_Table[name];

                m_Table.Remove(name);
                // List.Remove matches by reference here, since ParamValue does not override
                // Equals, so it removes the exact instance taken from the table.
                m_List.Remove(value);
            }
        }

        public int GetValue(ParamName name)
        {
            // An absent name yields 0, the same as a stored zero, so GetBoolean reads it as false.
            if (m_Table.ContainsKey(name) == false) return 0;
            return m_Table[name].Value;
        }

        public bool GetBoolean(ParamName name)
        {
            return GetValue(name) > 0;
        }

        private void Init()
        {
            m_List = new List<ParamValue>();
            m_Table = new Dictionary<ParamName, ParamValue>();
        }

        internal byte[] GetBytes()
        {
            ByteQueue queue = new ByteQueue();

            foreach(ParamValue value in m_List)
            {
                // A 0x3b separator goes only between entries: for values A, B, C the output is A,
                // 0x3b, B, 0x3b, C.
                if(queue.getSize() > 0)
                {
                    queue.enqueue(new byte[] { 0x3b });
                }

                queue.enqueue(ParamHelper.GetBytes(value));
            }
            
            return queue.peek(queue.getFront(), queue.getTail());
        }
    }
}
