/*
 * Holds static, process-wide facts about the connected device, parsed from its firmware version
 * string by setVersion. setVersion stores the text up to the first hyphen as a prefix, picks a
 * DeviceType from it and packs up to four dotted numbers into one int, one byte per field. Every
 * other member only reads that shared state. They report Unknown and zero until setVersion runs,
 * and a later call overwrites an earlier one. Version checks choose the full or the 24-bit value
 * by the constant's top byte.
 */
using System;
using com.draderio.lib.util.diagnotics;
using com.draderio.lib.types;

namespace com.draderio.lib.util
{
    public sealed class Version
    {
        private static readonly string TAG = typeof(Version).Name;

        /// <summary>
        /// mask for device version string
        /// </summary>
        private const int MASK = 0xFFFFFF;
        /// <summary>
        /// Any bit set in this top byte marks a constant as a four-field version, compared against
        /// the full value. Otherwise the comparison uses the lower 24 bits that MASK keeps.
        /// </summary>
        private const uint HW_MASK = 0xFF000000;
        /// <summary>
        /// max version count
        /// </summary>
        private const int MAX_VERSION = 4;

        /// <summary>
        /// Each constant packs its fields one byte apiece, high to low, so 0x0502021C is 5, 2, 2,
        /// 28. The V_X constants leave the top byte zero and are therefore compared with the 24-bit
        /// value.
        /// </summary>
        public static readonly int V_5_2_2_28 = 0x0502021C; // 84017692
        public static readonly int V_6_0_0_00 = 0x6000000; // 100663296
        public static readonly int V_X_2_2_1 = 0x20201; // 131585
        public static readonly int V_X_2_2_5 = 0x20205; // 131589
        public static readonly int V_X_2_2_20 = 0x20214; // 131604
        public static readonly int V_X_2_2_18 = 0x20212; // 131602
        public static readonly int V_X_2_2_29 = 0x2021D; // 131613
        public static readonly int V_7_2_5_2 = 0x07020502; // 117572866
        public static readonly int V_7_2_5_13 = 0x07020502 + 11; // 117572877

        // ATS v4.1.0.9
        public static readonly int ATS_V_4_1_0_9 = 0x04010009; // 67174409
        //UT v4.1.1.9
        public static readonly int UT_V_4_1_1_9 = 0x04010109; // 67174665
        // ATS v5.1.1.10
        public static readonly int ATS_V_5_1_1_10 = 0x0501010A; // 83951882
        // BD-200 v2.2.1.7
        public static readonly int BD_V_2_2_1_7 = 0x02020107; // 33685767

        /// <summary>
        /// Each prefix includes its hyphen so it can be matched against mPrefix, which setVersion
        /// stores with the hyphen.
        /// </summary>
        private static readonly string PREFIX_RFBLASTER = "bl-";
        private static readonly string PREFIX_AT188 = "df-";
        private static readonly string PREFIX_AT388_OLD = "sp-";
        private static readonly string PREFIX_AT388 = "bd-";
        private static readonly string PREFIX_ATD100 = "dt-";
        private static readonly string PREFIX_ATS100 = "ats-";
        private static readonly string PREFIX_ASR_R250G = "ar-";
        private static readonly string PREFIX_RP100 = "ut-";
        private static readonly string PREFIX_ATD100N = "pd-";

        /// <summary>
        /// Written only by setVersion; because the fields are static, one device's version is
        /// visible to all callers.
        /// </summary>
        private static string mPrefix = string.Empty;
        private static int mVersion = 0;
        private static int mFullVersion = 0;
        private static DeviceType mType = DeviceType.Unknown;

        /// <summary>
        /// Answers whether the stored prefix belongs to the named reader class. An unlisted class
        /// name, or a prefix from another family, returns false and logs an error.
        /// </summary>
        public static bool isValidDevice(string className)
        {
            bool result = false;

            switch (className)
            {
                case "AT188Reader":
                    if (mPrefix.Equals(PREFIX_AT188))
                        result = true;
                    break;
                case "AT388Reader":
                    if (mPrefix.Equals(PREFIX_AT388_OLD) || mPrefix.Equals(PREFIX_AT388) || mPrefix.Equals(PREFIX_ATS100) || mPrefix.Equals(PREFIX_ASR_R250G) || mPrefix.Equals(PREFIX_RP100))
                        result = true;
                    break;
                case "ATD100Reader":
                    if (mPrefix.Equals(PREFIX_ATD100) || mPrefix.Equals(PREFIX_ATD100N))
                        result = true;
                    break;
            }

            if (!result)
                ATLog.e(TAG, "ERROR. Invalid device - [{0}, {1}]", new object[] { className, mPrefix });

            return result;
        }

        public static void setVersion(string version)
        {
            string temp = "";
            string[] verSpilts = null;
            int outVal = 0;
            int intVal = 0;
            int len = 0;

            // The prefix is stored before the type check, so it is kept even when the method
            // returns early. A string without a hyphen leaves the earlier prefix in place.
            if (version.IndexOf("-") >= 0)
            {
                mPrefix = version.Substring(0, version.IndexOf("-") + 1);
            }

            if (version.StartsWith(PREFIX_RFBLASTER))
            {
                mType = DeviceType.RFPrisma;
                temp = version.Replace(PREFIX_RFBLASTER, "");
            }
            else if (version.StartsWith(PREFIX_AT188))
            {
                mType = DeviceType.AT188N;
                temp = version.Replace(PREFIX_AT188, "");
            }
            else if (version.StartsWith(PREFIX_AT388))
            {
                mType = DeviceType.AT388;
                temp = version.Replace(PREFIX_AT388, "");
            }
            else if (version.StartsWith(PREFIX_AT388_OLD))
            {
                mType = DeviceType.AT388;
                temp = version.Replace(PREFIX_AT388_OLD, "");
            }
            else if (version.StartsWith(PREFIX_ATD100))
            {
                mType = DeviceType.ATD100;
                temp = version.Replace(PREFIX_ATD100, "");
            }
            else if (version.StartsWith(PREFIX_ATS100))
            {
                mType = DeviceType.ATS100;
                temp = version.Replace(PREFIX_ATS100, "");
            }
            else if (version.StartsWith(PREFIX_RP100))
            {
                mType = DeviceType.RP100;
                temp = version.Replace(PREFIX_RP100, "");
            }
            else if (version.StartsWith(PREFIX_ATD100N))
            {
                mType = DeviceType.ATD100N;
                temp = version.Replace(PREFIX_ATD100N, "");
            }
            else
            {
                // An unrecognised prefix, ar- included, sets Unknown and leaves both version
                // numbers as they were.
                mType = DeviceType.Unknown;
                ATLog.e(TAG, "ERROR. setVersion([{0}]) - Failed to not supported device", new object[] { version });
                return;
            }

            verSpilts = temp.Split(".".ToCharArray());
            // Only the first four fields count, so "1.2.3.4.5" is read as 1.2.3.4.
            len = (verSpilts.Length > MAX_VERSION) ? MAX_VERSION : verSpilts.Length;

            for (int i = 0; i < len; i++)
            {
                try
                {
                    // Each field keeps its leading digits, so "2a" reads as 2. A field that starts
                    // with a letter leaves an empty string, int.Parse throws, and the field
                    // becomes 0.
                    int idx = -1;
                    // 영문자 위치 구하기
                    for (int j = 0; j < verSpilts[i].Length; j++)
                    {
                        if (!char.IsNumber(verSpilts[i], j))
                        {
                            idx = j;
                            break;
                        }
                    }

                    if (idx < 0)
                    {
                        outVal = int.Parse(verSpilts[i]);
                    }
                    else
                    {
                        outVal = int.Parse(verSpilts[i].Substring(0, idx)); // 영문만 없앰
                    }
                }
                catch (Exception)
                {
                    outVal = 0;
                }
                intVal = intVal | (outVal << (((len - (i + 1))) << 3));
            }

            mFullVersion = intVal; // full 값으로 비교
            // The 24-bit value drops the first of four fields, turning 0x02020107 into 0x020107;
            // three-field constants are compared with it.
            mVersion = intVal & MASK;
        }

        public static DeviceType getDeviceType()
        {
            return mType;
        }

        public static int getVersion()
        {
            return mVersion;
        }

        public static int getFullVersion()
        {
            return mFullVersion;
        }

        /// <summary>
        /// check whether the version is in the range min &lt;= version &lt; max
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        public static bool isRange(int min, int max)
        {
            // Both bounds need a nonzero top byte for the full version to be compared; otherwise
            // the 24-bit value is used. The range includes min and excludes max.
            if ((((uint)min & HW_MASK) > 0) && (((uint)max & HW_MASK) > 0))
            {
                return (mFullVersion >= min && mFullVersion < max);
            }
            else
            {
                return (mVersion >= min && mVersion < max);
            }
        }

        /// <summary>
        /// Inclusive, so an equal version counts as before; the top byte of ver picks the full or
        /// the 24-bit value.
        /// </summary>
        public static bool isBefore(int ver)
        {
            if (((uint)ver & HW_MASK) > 0)
            {
                return mFullVersion <= ver;
            }
            else
            {
                return mVersion <= ver;
            }
        }

        /// <summary>
        /// Inclusive at or after ver, with the same choice of full or 24-bit value.
        /// </summary>
        public static bool isLaster(int ver)
        {
            if (((uint)ver & HW_MASK) > 0)
            {
                return mFullVersion >= ver;
            }
            else
            {
                return mVersion >= ver;
            }
        }

        public static bool isPrisma()
        {
            return (DeviceType.RFBlaster == mType || DeviceType.RFPrisma == mType);
        }

        /// <summary>
        /// check supported frequency
        /// </summary>
        public static bool IsSupportFrequency
        {
            get
            {
                switch (mType)
                {
                    // AT388 supports it from full version 0x02020107 on, and ATS100 always does;
                    // every other type, Unknown included, does not.
                    case DeviceType.AT388:
                        {
                            if (getFullVersion() >= BD_V_2_2_1_7)
                                return true;
                            else
                                return false;
                        }
                    case DeviceType.ATS100:
                        {
                            return true;
                        }
                    default:
                        {
                            // supported ATS, AT388 only
                            return false;
                        }
                }
            }
        }

        /// <summary>
        /// check supported remaining percentage by battery 
        /// </summary>
        public static bool IsSupportLifePercentage
        {
            get
            {
                // Needs an ATS100 at full version 0x0501010A or later.
                if (mType == DeviceType.ATS100 && getFullVersion() >= ATS_V_5_1_1_10)
                {
                    return true;
                }
                else
                    return false;
            }
        }
    }
}
