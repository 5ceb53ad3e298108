/*
 * Holds one EPC filter entry for ATRfidUhf's addEpcMask and getEpcMask: a starting offset, a
 * pattern string and a length. No value is checked, so the length need not match the pattern.
 */
namespace com.draderio.lib.module.rfid.uhf.parameters
{
    public sealed class EpcMaskParam
    {
        private int mOffset;
        private string mPattern;
        private int mLength;

        public EpcMaskParam()
        {
            mOffset = 0;
            mPattern = "";
            mLength = 0;
        }

        public EpcMaskParam(int offset, int length, string pattern)
        {
            mOffset = offset;
            mPattern = pattern;
            mLength = length;
        }

        public int getOffset() { return mOffset; }
        public void setOffset(int offset) { mOffset = offset; }

        public string getPattern() { return mPattern; }
        public void setPattern(string pattern) { mPattern = pattern; }
        public int getLength() { return mLength; }
        public void setLength(int length) { mLength = length; }

        public override string ToString()
        {
            // Prints offset, bracketed pattern and length; offset 32, pattern "3000" and length 16
            // print as "32, [3000], 16".
            return string.Format("{0}, [{1}], {2}", mOffset, mPattern, mLength);
        }
    }
}
