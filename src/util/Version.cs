/*
 * Keeps one device's version string as process-wide static state. setVersion stores the text up to
 * the first dash as the prefix, chooses a DeviceType from it, and packs up to four dot-separated
 * numbers, one per byte, into mFullVersion, while mVersion keeps the low three bytes. The
 * comparison helpers choose between the two by whether their argument has a top byte.
 * isValidDevice and the support properties check the stored type, prefix and version. Until
 * setVersion runs, the type is Unknown, both versions are 0 and the prefix is empty.
 */
namespace com.draderio.lib.util
{
    using com.draderio.lib.types;
    using com.draderio.lib.util.diagnotics;
    using System;

    public class Version
    {
        /// <summary>
        /// Reader class names that isValidDevice accepts, each checked against the prefixes of its
        /// own family.
        /// </summary>
        private const string CLS_AT188READER = "AT188Reader";
        private const string CLS_AT388READER = "AT388Reader";
        private const string CLS_ATD100READER = "ATD100Reader";
        private const string CLS_ATT739READER = "ATT739Reader";
        /// <summary>
        /// These constants use setVersion's packing, one part per byte, so V_5_2_2_28 is
        /// 0x0502021C; those with a nonzero top byte are compared with mFullVersion, and the V_X_
        /// ones are compared with mVersion.
        /// </summary>
        public static readonly int V_5_2_2_28 = 0x0502021C;
        public static readonly int V_6_0_0_00 = 0x6000000;
        public static readonly int V_X_2_2_1 = 0x20201;
        public static readonly int V_X_2_2_5 = 0x20205;
        public static readonly int V_X_2_2_20 = 0x20214;
        public static readonly int V_X_2_2_18 = 0x20212;
        public static readonly int V_X_2_2_29 = 0x2021d;
        public static readonly int V_7_2_5_2 = 0x7020502;
        public static readonly int V_7_2_5_13 = 0x702050d;
        public static readonly int ATS_V_4_1_0_9 = 0x4010009;
        public static readonly int UT_V_4_1_1_9 = 0x4010109;
        public static readonly int ATS_V_5_1_1_10 = 0x0501010A;
        public static readonly int ATS2_V_5_1_2_00 = 0x05010200;
        public static readonly int BD_V_2_2_1_7 = 0x2020107;
        private const uint HW_MASK = 0xff000000;
        private const int MASK = 0xffffff;
        private const int MAX_VERSION = 4;
        /// <summary>
        /// Shared by every caller; each setVersion call overwrites the type, the prefix and, unless
        /// it returns early, both versions.
        /// </summary>
        private static int mFullVersion = 0;
        private static string mPrefix = string.Empty;
        private static DeviceType mType = DeviceType.Unknown;
        private static int mVersion = 0;
        /// <summary>
        /// Each prefix ends with its dash, as mPrefix is cut, except the ATT739 ones, which are a
        /// bare V or v.
        /// </summary>
        private static readonly string PREFIX_AT188 = "df-";
        private static readonly string PREFIX_AT188NP = "pa-";
        private static readonly string PREFIX_AT388 = "bd-";
        private static readonly string PREFIX_AT388_OLD = "sp-";
        private static readonly string PREFIX_ASR_R250G = "ar-";
        private static readonly string PREFIX_ATD100 = "dt-";
        private static readonly string PREFIX_ATD100N = "pd-";
        private static readonly string PREFIX_ATS100 = "ats-";
        private static readonly string PREFIX_ATS200 = "ats2-";
        private static readonly string PREFIX_ATT739 = "V";
        private static readonly string PREFIX_ATT739_v = "v";
        private static readonly string PREFIX_RFBLASTER = "bl-";
        private static readonly string PREFIX_RP100 = "ut-";
        private static readonly string TAG = typeof(Version).Name;

        public static DeviceType getDeviceType()
        {
            return mType;
        }

        public static int getFullVersion()
        {
            return mFullVersion;
        }

        public static int getVersion()
        {
            return mVersion;
        }

        public static bool isBefore(int ver)
        {
            // Widening to long also catches a negative ver, because its sign extension sets the
            // top-byte bits.
            if ((ver & 0xff000000L) > 0L)
            {
                return (mFullVersion <= ver);
            }
            return (mVersion <= ver);
        }

        public static bool isLaster(int ver)
        {
            if ((ver & 0xff000000L) > 0L)
            {
                return (mFullVersion >= ver);
            }
            return (mVersion >= ver);
        }

        /// <summary>
        /// True for RFBlaster or RFPrisma; setVersion stores bl- strings as RFPrisma.
        /// </summary>
        public static bool isPrisma()
        {
            if (mType != DeviceType.RFBlaster)
            {
                return (mType == DeviceType.RFPrisma);
            }
            return true;
        }

        public static bool isRange(int min, int max)
        {
            if (((min & 0xff000000L) > 0L) && ((max & 0xff000000L) > 0L))
            {
                return ((mFullVersion >= min) && (mFullVersion < max));
            }
            return ((mVersion >= min) && (mVersion < max));
        }

        /// <summary>
        /// Uses mPrefix from the last setVersion call: AT388Reader accepts six prefixes, ar- among
        /// them, ATT739Reader is accepted whatever the prefix, and any other name gives false with
        /// an error logged.
        /// </summary>
        public static bool isValidDevice(string className)
        {
            bool valid = false;
            switch (className)
            {
                case CLS_AT188READER:
                    if (mPrefix.Equals(PREFIX_AT188) || mPrefix.Equals(PREFIX_AT188NP))
                    {
                        valid = true;
                    }
                    break;

                case CLS_AT388READER:
                    if (mPrefix.Equals(PREFIX_AT388_OLD) || mPrefix.Equals(PREFIX_AT388) || mPrefix.Equals(PREFIX_ATS100) || mPrefix.Equals(PREFIX_ATS200) || mPrefix.Equals(PREFIX_ASR_R250G) || mPrefix.Equals(PREFIX_RP100))
                    {
                        valid = true;
                    }
                    break;

                case CLS_ATD100READER:
                    if (mPrefix.Equals(PREFIX_ATD100) || mPrefix.Equals(PREFIX_ATD100N))
                    {
                        valid = true;
                    }
                    break;

                case CLS_ATT739READER:
                    valid = true;
                    break;
            }
            if (!valid)
            {
                ATLog.e(TAG, "ERROR. Invalid device - [{0}, {1}]", new object[] { className, mPrefix });
            }
            return valid;
        }

        public static void setVersion(string version)
        {
            string rest = "";
            string[] tokens = null;
            int packed = 0;
            int value = 0;
            int length = 0;
            // mPrefix changes only when the string has a dash, so a dashless V string keeps the
            // prefix from an earlier call, or the empty start value.
            if (version.IndexOf("-") >= 0)
            {
                mPrefix = version.Substring(0, version.IndexOf("-") + 1);
            }
            // Prefixes are tried in this order, and Replace removes every occurrence of the
            // matched prefix, not just the leading one; ar- matches no branch, so an ar- string
            // ends as Unknown even though its prefix was stored.
            if (version.StartsWith(PREFIX_RFBLASTER))
            {
                mType = DeviceType.RFPrisma;
                rest = version.Replace(PREFIX_RFBLASTER, "");
            }
            else if (version.StartsWith(PREFIX_AT188))
            {
                mType = DeviceType.AT188N;
                rest = version.Replace(PREFIX_AT188, "");
            }
            else if (version.StartsWith(PREFIX_AT188NP))
            {
                mType = DeviceType.AT188NP;
                rest = version.Replace(PREFIX_AT188NP, "");
            }
            else if (version.StartsWith(PREFIX_AT388))
            {
                mType = DeviceType.AT388;
                rest = version.Replace(PREFIX_AT388, "");
            }
            else if (version.StartsWith(PREFIX_AT388_OLD))
            {
                mType = DeviceType.AT388;
                rest = version.Replace(PREFIX_AT388_OLD, "");
            }
            else if (version.StartsWith(PREFIX_ATD100))
            {
                mType = DeviceType.ATD100;
                rest = version.Replace(PREFIX_ATD100, "");
            }
            else if (version.StartsWith(PREFIX_ATS100))
            {
                mType = DeviceType.ATS100;
                rest = version.Replace(PREFIX_ATS100, "");
            }
            else if (version.StartsWith(PREFIX_ATS200))
            {
                mType = DeviceType.ATS200;
                rest = version.Replace(PREFIX_ATS200, "");
            }
            else if (version.StartsWith(PREFIX_RP100))
            {
                mType = DeviceType.RP100;
                rest = version.Replace(PREFIX_RP100, "");
            }
            else if (version.StartsWith(PREFIX_ATD100N))
            {
                mType = DeviceType.ATD100N;
                rest = version.Replace(PREFIX_ATD100N, "");
            }
            else if (version.StartsWith(PREFIX_ATT739) || version.StartsWith(PREFIX_ATT739_v))
            {
                mType = DeviceType.ATT739;
                // V and v are each one character, so dropping PREFIX_ATT739.Length characters
                // strips either letter.
                rest = version.Substring(PREFIX_ATT739.Length);
            }
            else
            {
                mType = DeviceType.Unknown;
                ATLog.e(TAG, "ERROR. setVersion([{0}]) - Failed to not supported device", new object[] { version });
                // This early return leaves mFullVersion and mVersion holding whatever an earlier
                // call stored.
                return;
            }
            tokens = rest.Split(".".ToCharArray());
            // Only the first four parts count, so 1.2.3.4.5 packs the same as 1.2.3.4.
            length = (tokens.Length > 4) ? 4 : tokens.Length;
            for (int i = 0; i < length; i++)
            {
                try
                {
                    int index = -1;
                    // The loop keeps the last non-digit position and the token is cut there, so
                    // 28a gives 28, but 12rc gives 12r, which fails to parse.
                    for (int j = 0; j < tokens[i].Length; j++)
                    {
                        if (!char.IsNumber(tokens[i], j))
                        {
                            index = j;
                        }
                    }
                    if (index < 0)
                    {
                        value = int.Parse(tokens[i]);
                    }
                    else
                    {
                        value = int.Parse(tokens[i].Substring(0, index));
                    }
                }
                catch (Exception)
                {
                    // Any parse failure, an empty token included, counts as 0, so 1..3 packs as
                    // 1.0.3.
                    value = 0;
                }
                packed |= value << (((length - (i + 1)) * 8) & 0x1f);
            }
            mFullVersion = packed;
            mVersion = packed & 0xffffff;
        }

        public static bool IsSupportFrequency
        {
            get
            {
                switch (mType)
                {
                    case DeviceType.AT388:
                        return (getFullVersion() >= BD_V_2_2_1_7);

                    case DeviceType.AT188N:
                    case DeviceType.ATS100:
                    case DeviceType.AT188NP:
                    case DeviceType.ATS200:
                        return true;

                    case DeviceType.ATD100:
                    case DeviceType.ATD100N:
                    case DeviceType.ATT739:
                        return false;
                }
                return false;
            }
        }

        public static bool IsSupportLifePercentage
        {
            get
            {
                switch (mType)
                {
                    case DeviceType.ATS100:
                        return (getFullVersion() >= ATS_V_5_1_1_10);

                    case DeviceType.ATS200:
                        return (getFullVersion() >= ATS2_V_5_1_2_00);
                }
                return false;
            }
        }
    }
}
