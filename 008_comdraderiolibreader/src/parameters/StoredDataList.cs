/*
 * Holds an ordered list of records, each pairing a DataType with a string payload; this is the
 * type the reader's saveStoredData takes. Each StoredData is a mutable pair, read and changed
 * through its get and set methods.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using com.draderio.lib.reader.types;

namespace com.draderio.lib.reader.parameters
{
    public sealed class StoredDataList : List<StoredDataList.StoredData>
    {
        private static readonly long serialVersionUID = 1L;

        public StoredDataList()
        {

        }

        public sealed class StoredData
        {
            /// <summary>
            /// With no arguments a record starts as DataType.Unknown with an empty string, so until
            /// setData is called getData returns an empty string rather than null.
            /// </summary>
            public StoredData()
            {
                mType = DataType.Unknown;
                mData = "";
            }

            public StoredData(DataType type, String data)
            {
                mType = type;
                mData = data;
            }

            public DataType getType()
            {
                return mType;
            }

            public void setType(DataType type)
            {
                mType = type;
            }

            public String getData()
            {
                return mData;
            }

            public void setData(String data)
            {
                mData = data;
            }

            /// <summary>
            /// Prints the type, a comma, then the payload inside square brackets.
            /// </summary>
            public sealed override String ToString()
            {
                return string.Format("{0}, [{1}]", mType, mData);
            }

            private DataType mType;
            private String mData;
        }
    }
}
