/*
 * Keeps three notification flags (beep, vibrate and light) and converts them to and from an
 * integer bit mask in which flag index i is bit i. The BEEP, VIBRATE and LIGHT constants index
 * both the flag array and the display-name array.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;

namespace com.draderio.lib.reader.parameters
{
    public class NotifyMethod
    {
        public static readonly int BEEP = 0;
        public static readonly int VIBRATE = 1;
        public static readonly int LIGHT = 2;
        private static readonly int MAX_METHOD = 3;
        private readonly string[] mNames;
        private bool[] mIsMethods;

        public NotifyMethod()
        {
            mNames = new string[] { "Beep", "Vibrate", "Light" };
            mIsMethods = new bool[MAX_METHOD];
        }

        public NotifyMethod(bool beep, bool vibrate, bool light)
        {
            mNames = new string[] { "Beep", "Vibrate", "Light" };
            mIsMethods = new bool[] { beep, vibrate, light };
        }

        /// <summary>
        /// Decodes the mask at once, so new NotifyMethod(3) has beep and vibrate on and light off.
        /// </summary>
        public NotifyMethod(int value)
        {
            mNames = new string[] { "Beep", "Vibrate", "Light" };
            mIsMethods = new bool[MAX_METHOD];
            setValue(value);
        }

        /// <summary>
        /// Index must be 0 to 2, or IndexOutOfRangeException is thrown; the same holds for
        /// getMethod and setMethods.
        /// </summary>
        public string getName(int index)
        {
            return mNames[index];
        }

        public bool getMethod(int index)
        {
            return mIsMethods[index];
        }

        public void setMethods(int index, bool enabled)
        {
            mIsMethods[index] = enabled;
        }

        /// <summary>
        /// Sums 1 &lt;&lt; i for each set flag, so beep with light gives 1 + 4 = 5.
        /// </summary>
        public int getValue()
        {
            int value = 0;

            for (int i = 0; i < MAX_METHOD; i++)
            {
                if (mIsMethods[i])
                {
                    value += (1 << i);
                }
            }

            return value;
        }

        /// <summary>
        /// Overwrites all three flags and ignores bits above bit 2: 13 (binary 1101) sets beep and
        /// light, clears vibrate and drops bit 3.
        /// </summary>
        public void setValue(int value)
        {
            for (int i = 0; i < MAX_METHOD; i++)
            {
                if ((value & (1 << i)) > 0)
                {
                    mIsMethods[i] = true;
                }
                else
                {
                    mIsMethods[i] = false;
                }
            }
        }

        /// <summary>
        /// Joins the names of set flags in index order, so mask 5 prints "Beep, Light" and no set
        /// flags gives an empty string.
        /// </summary>
        public sealed override String ToString()
        {
            StringBuilder buffer = new StringBuilder();

            for (int i = 0; i < MAX_METHOD; i++)
            {
                if (mIsMethods[i])
                {
                    if (buffer.Length > 0)
                    {
                        buffer.Append(", ");
                    }
                    buffer.Append(mNames[i]);
                }
            }

            return buffer.ToString();
        }
    }
}
