/*
 * A list of stored entries, each pairing a data type with its text. An entry built with no
 * arguments holds DataType.Unknown and an empty string.
 */
namespace com.draderio.lib.reader.parameters
{
    using System.Collections.Generic;

    using com.draderio.lib.reader.types;

    public class StoredDataList  : List<StoredDataList.StoredData>
    {
        private static readonly long serialVersionUID = 1L;

        public class StoredData {
            private DataType mType = DataType.Unknown;
            private string mData = "";

            public StoredData() { }

            public StoredData(DataType type, string data) {
                mType = type;
                mData = data;
            }

            public DataType getType() {
                return mType;
            }

            public void setType(DataType type) {
                mType = type;
            }

            public string getData() {
                return mData;
            }

            public void setData(string data) {
                mData = data;
            }

            /// <summary>
            /// Formats the entry as the type, a comma, and the data in brackets; for example, type
            /// Unknown with data "ABC" gives "Unknown, [ABC]".
            /// </summary>
            public override string ToString()
            {
                return string.Format("{0}, [{1}]", this.mType, this.mData);
            }
        }
    }
}
