/*
 * Translates between the scanner's text command format and the library's symbology types. The four
 * getBytes builders turn a range of types into ';'-joined, '.'-closed command bytes, either as '?'
 * queries or with '1'/'0' flags. getSymbolState parses the scanner's ACK-marked reply back into a
 * SymbolStateList, and onReadBarcode turns each scan's one-byte identifier into a type for the
 * listeners. The outgoing and reply directions rest on one pair of tables: the six-character
 * command names and their prefix-matched reverse, so adding a symbology means editing both. The
 * subclasses supply mModule, mBarcodeNames and mDefaultState, and getVersion locks mModule while
 * it queries.
 */
using System;
using System.Text;

using com.draderio.lib.diagnostics;
using com.draderio.lib.module.barcode.module;
using com.draderio.lib.module.barcode.parameters;
using com.draderio.lib.module.barcode.types;
using com.draderio.lib.types;
using com.draderio.lib.util.converts;
using com.draderio.lib.util.diagnotics;
using com.draderio.lib.device;

namespace com.draderio.lib.module.barcode.spc
{
    /// <summary>
    /// Base for scanners driven by the text command format: settings are sent as six-character
    /// command names joined by ';' and closed by '.', and replies come back in the same shape, each
    /// entry ending in the ACK character.
    /// </summary>
    public abstract class ATBarcodeSpc : ATBarcode, ATModuleBarcode.IModuleBarcodeEventListener
    {
        /// <summary>
        /// Length of a command name such as "C39ENA"; in a reply the value digit sits right after
        /// it, at index 6.
        /// </summary>
        private static readonly int COMMAND_LEN = 6;
        /// <summary>
        /// Each reply entry the scanner accepted ends with this character; entries without it are
        /// skipped when parsing.
        /// </summary>
        private static readonly string RESULT_ACK = "\u0006";

        public ATBarcodeSpc(IReader reader) : base(reader)
        {
            // Base constructors run first, so a subclass that assigns TAG in its own constructor
            // replaces this value with its own name, as both variants here do.
            TAG = typeof(ATBarcodeSpc).Name;
        }

        #region Override Super
        /// <summary>
        /// Sends the fixed start-up option string once; a failure is logged and reported as false
        /// rather than thrown.
        /// </summary>
        override public bool initMoudle()
        {
            try
            {
                // The option string is sent as is, without the '.' terminator the builders append.
                mModule.setBarcodeParam(BitConvert.toBytes("DFMCA3;PREBK2995C80;SUFBK2990D0A;SHWNRD1"));
            }
            catch (ATException e)
            {
                ATLog.e(TAG, e, "ERROR. initReader() - Failed to set barcode param init SPC code");
                // Only an ATException becomes a false result; any other exception type passes
                // straight through to the caller.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the firmware version under the module lock so no other command interleaves with
        /// the query. A failure is stored, logged and rethrown, and the reader's error state is
        /// only reset after a successful read.
        /// </summary>
        override public string getVersion()
        {
            // Either the module call below overwrites this, or the method throws, so the empty
            // start value is never returned.
            String version = "";

            assertAction();

            lock (mModule)
            {
                try
                {
                    // Only this call sits inside the try; whatever string the module returns is
                    // logged and handed back without any check.
                    version = mModule.getVersion();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getVersion() - Failed to get barcode version [{0}]", mReader.getLastError().toString());
                    throw e;
                }

                mReader.resetError();
            }

            // The log line runs after the lock is released, so the lock covers only the module
            // call and the error reset.
            ATLog.i(TAG, LEVEL, "INFO. getVersion() - [{0}]", version);
            return version;
        }

        override public bool isSuportSelPost()
        {
            // Postal selection is always reported as supported; getSymbolPostState and
            // setSymbolPostState serve it through the PostalCodes parameter.
            return true;
        }

        /// <summary>
        /// The postal set is the engine's POSTAL setting.
        /// </summary>
        override public BarcodePostType getSymbolPostState()
        {
            // Casting an int to an enum does no range check, so a stored number with no matching
            // BarcodePostType member still comes back as that number.
            return (BarcodePostType)getBarcodeParam(spc.param.ParamName.PostalCodes).Value;
        }

        override public void setSymbolPostState(BarcodePostType post)
        {
            // The enum's underlying integer is what gets stored, so renumbering BarcodePostType
            // changes the value written for the same member.
            setBarcodeParam(new spc.param.ParamValue(spc.param.ParamName.PostalCodes, (int)post));
        }

        /// <summary>
        /// Builds a query for the symbologies in names[start, end): each known name gets a '?'
        /// suffix. For Code39 and EAN13 the result is "C39ENA?;E13ENA?.". An empty range gives an
        /// empty array, with no '.'.
        /// </summary>
        override protected byte[] getBytes(BarcodeType[] names, int start, int end)
        {
            StringBuilder sb = new StringBuilder();
            string name = "";
            // end is exclusive: start 0, end 2 visits indexes 0 and 1. An end past names.Length
            // throws IndexOutOfRangeException.
            for (int index = start; index < end; index++)
            {
                // The separator is written before the name lookup, so a type with no command name
                // leaves a stray ';' in the output.
                if (sb.Length > 0)
                {
                    // Leading unmapped types leave no trace, because ';' is only written once the
                    // builder holds text; only an unmapped type after a mapped one leaves a ';'.
                    sb.Append(";");
                }

                name = getBytes(names[index]);
                if (!name.Equals(""))
                {
                    sb.Append(name);
                    sb.Append("?");
                }
            }

            if (sb.Length > 0)
            {
                // The single '.' terminates the whole command, not each entry.
                sb.Append(".");
            }

            // Encoding.Default depends on the platform's default encoding; every character written
            // here is plain ASCII.
            byte[] ret = Encoding.Default.GetBytes(sb.ToString());

            // The log shows the full array length, not the size of the range that was encoded.
            ATLog.i(TAG, LEVEL, "INFO. getBytes({0}, {1}, {2}) - [{3}]", names.Length, start, end, Dump.dump(ret));
            return ret;
        }

        /// <summary>
        /// Builds a set command from per-type flags: name followed by '1' or '0', e.g.
        /// "C39ENA1;E13ENA0.". enabled must be indexable over the same range as names.
        /// </summary>
        override protected byte[] getBytes(BarcodeType[] names, bool[] enabled, int start, int end)
        {
            StringBuilder builder = new StringBuilder();
            string name = "";

            // enabled is read at the same absolute index as names, not offset by start, so for
            // start 5 the first flag used is enabled[5].
            for (int index = start; index < end; index++)
            {
                if (builder.Length > 0)
                {
                    builder.Append(";");
                }

                name = getBytes(names[index]);
                if (!name.Equals(""))
                {
                    builder.Append(name);
                    // The flag is appended only after a mapped name, so an unmapped type loses its
                    // flag along with its name, unlike the SymbolStateList builder.
                    builder.Append(enabled[index] ? "1" : "0");
                }
            }

            if (builder.Length > 0)
            {
                builder.Append(".");
            }

            byte[] ret = Encoding.Default.GetBytes(builder.ToString());

            ATLog.i(TAG, LEVEL, "INFO. getBytes({0}, {1}, {2}) - [{3}]", names.Length, start, end, Dump.dump(ret));
            return ret;
        }

        /// <summary>
        /// Same as the per-type form, but every type in the range gets the same single flag value.
        /// </summary>
        override protected byte[] getBytes(BarcodeType[] names, bool enabled, int start, int end)
        {
            StringBuilder builder = new StringBuilder();
            string name = "";

            for (int index = start; index < end; index++)
            {
                if (builder.Length > 0)
                {
                    builder.Append(";");
                }

                name = getBytes(names[index]);
                if (!name.Equals(""))
                {
                    builder.Append(name);
                    // Suits switching a whole block at once. For example, names [Codabar, Code39]
                    // with enabled false, start 0 and end 2 gives "CBRENA0;C39ENA0.".
                    builder.Append(enabled ? "1" : "0");
                }
            }

            if (builder.Length > 0)
            {
                builder.Append(".");
            }

            byte[] ret = Encoding.Default.GetBytes(builder.ToString());

            ATLog.i(TAG, LEVEL, "INFO. getBytes({0}, {1}, {2}) - [{3}]", names.Length, start, end, Dump.dump(ret));
            return ret;
        }

        /// <summary>
        /// Unlike the other builders, the flag digit is written even when the type has no command
        /// name, so an unmapped type still produces a bare "0" or "1" entry.
        /// </summary>
        override protected byte[] getBytes(SymbolStateList list, int start, int end)
        {
            StringBuilder builder = new StringBuilder();
            string name = "";

            // start and end index the list itself, with the same half-open range as the array
            // builders.
            for (int index = start; index < end; index++)
            {
                if (builder.Length > 0)
                {
                    builder.Append(";");
                }

                name = getBytes(list.getType(index));
                if (!name.Equals(""))
                {
                    builder.Append(name);
                }
                // For example, a list holding Code39 (used) then an unmapped type (unused) gives
                // "C39ENA1;0.".
                builder.Append(list.getUsed(index) ? "1" : "0");
            }

            if (builder.Length > 0)
            {
                builder.Append(".");
            }

            byte[] ret = Encoding.Default.GetBytes(builder.ToString());

            ATLog.i(TAG, LEVEL, "INFO. getBytes({0}, {1}, {2}) - [{3}]", list.getCount(), start, end, Dump.dump(ret));
            return ret;
        }

        /// <summary>
        /// Parses a reply such as "C39ENA1", ACK, ";", "E13ENA0", ACK, ".". The '.' is stripped,
        /// and the split gives two entries that both end in ACK. Code39 with digit 1 is added as
        /// enabled and EAN13 with digit 0 as disabled. The list keeps reply order and holds only
        /// acknowledged entries with a known name.
        /// </summary>
        override protected SymbolStateList getSymbolState(byte[] data)
        {
            SymbolStateList list = new SymbolStateList();
            string[] values = null;
            string stringValue = Encoding.Default.GetString(data);
            // Only one trailing '.' is removed. This has to happen before the ACK test below, or a
            // final entry followed by '.' would not end in ACK and would be skipped.
            if (stringValue.EndsWith("."))
            {
                stringValue = stringValue.Substring(0, stringValue.Length - 1);
            }

            // Empty pieces from a leading, trailing or doubled ';' fail the ACK test and are
            // dropped.
            values = stringValue.Split(";".ToCharArray());

            BarcodeType type;
            int num = 0;
            foreach (string value in values)
            {
                if (value.EndsWith(RESULT_ACK))
                {
                    // The ACK is still on the entry here; the prefix match below ignores
                    // everything after the six-character name.
                    type = getBarcodeType(value);
                    // An entry whose prefix matches no command name maps to Unknown and is left
                    // out of the list.
                    if (type != BarcodeType.Unknown && type != BarcodeType.NoRead)
                    {
                        try
                        {
                            // Reads the single digit at index 6; a non-digit or a too-short entry
                            // is treated as 0 (disabled). Any value above zero counts as enabled.
                            num = int.Parse(value.Substring(COMMAND_LEN, 1));
                        }
                        catch (Exception)
                        {
                            num = 0;
                        }

                        list.add(type, (num > 0));
                    }
                }
            }

            // The log reports how many entries were kept, not how many the reply held.
            ATLog.i(TAG, LEVEL, "INFO. getSymbolState([{0}]) - [{1}]", Dump.dump(data), list.getCount());
            return list;
        }

        /// <summary>
        /// Called by the module for each scan. code is the scanner's one-byte identifier; it is
        /// mapped to a symbology and also passed on as its character form, with the data unchanged.
        /// </summary>
        public void onReadBarcode(int code, String data, object parameters)
        {
            // The (byte) cast keeps only the low eight bits, so 0x162 maps the same as 0x62, which
            // gives Code39.
            BarcodeType type = getBarcodeType((byte)code);
            // Convert.ToChar turns the identifier into its character, so 0x62 becomes "b"; a
            // negative code makes Convert.ToChar throw OverflowException.
            string message = string.Format("{0}", Convert.ToChar(code));

            // The last argument is null, so the parameters object received from the module is not
            // forwarded to listeners.
            mListeners.generateBarcodeReadData(this, type, message, data, null);

            // This log runs only after the listeners return, so an exception from a listener skips
            // it.
            ATLog.i(TAG, LEVEL, "INFO. onReadBarcode({0:X2}, [{1}])", code, data);
        }

        #endregion

        #region Protected Function
        /// <summary>
        /// Maps a symbology to its six-character command name. Types with no name return "", which
        /// the builders use to skip them. Keep this table in step with the string-to-type mapping
        /// below.
        /// </summary>
        protected string getBytes(BarcodeType type)
        {
            // "" is the value every builder tests with Equals("") to decide whether a type is
            // written.
            string name = "";
            switch (type)
            {
                case BarcodeType.Codabar:
                    name = "CBRENA";
                    break;
                case BarcodeType.Code39:
                    name = "C39ENA";
                    break;
                case BarcodeType.Code32:
                    name = "C39B32";
                    break;
                case BarcodeType.I2of5:
                    name = "I25ENA";
                    break;
                case BarcodeType.N2of5:
                    name = "N25ENA";
                    break;
                case BarcodeType.Code93:
                    name = "C93ENA";
                    break;
                case BarcodeType.R2of5:
                    name = "R25ENA";
                    break;
                case BarcodeType.IATA:
                    name = "A25ENA";
                    break;
                case BarcodeType.M2of5:
                    name = "X25ENA";
                    break;
                case BarcodeType.Code11:
                    name = "C11ENA";
                    break;
                case BarcodeType.Code128:
                    name = "128ENA";
                    break;
                case BarcodeType.ISBT_128:
                    name = "ISBENA";
                    break;
                case BarcodeType.GS1_128:
                    name = "GS1ENA";
                    break;
                case BarcodeType.UPCA:
                    name = "UPBENA";
                    break;
                case BarcodeType.UPCE:
                    // UPEEN0 and UPEEN1 differ only in their sixth character, so both are
                    // full-length names and the reply digit still lands at index 6.
                    name = "UPEEN0";
                    break;
                case BarcodeType.UPCE1:
                    name = "UPEEN1";
                    break;
                case BarcodeType.EAN13:
                    name = "E13ENA";
                    break;
                case BarcodeType.EAN8:
                    name = "EA8ENA";
                    break;
                case BarcodeType.Bookland:
                    name = "E13ISB";
                    // E13ENA and E13ISB share "E13"; the reverse lookup tells EAN13 and Bookland
                    // apart by the remaining three characters.
                    break;
                case BarcodeType.MSI:
                    name = "MSIENA";
                    break;
                case BarcodeType.GS1_14:
                    name = "RSSENA";
                    break;
                case BarcodeType.GS1_Limited:
                    name = "RSLENA";
                    break;
                case BarcodeType.GS1_Expanded:
                    name = "RSEENA";
                    break;
                case BarcodeType.Trioptic:
                    name = "TRIENA";
                    break;
                case BarcodeType.CodablockA:
                    name = "CBAENA";
                    break;
                case BarcodeType.CodablockF:
                    name = "CBFENA";
                    break;
                case BarcodeType.PDF417:
                    name = "PDFENA";
                    break;
                case BarcodeType.MicroPDF:
                    name = "PDFMAC";
                    break;
                case BarcodeType.GS1_Composite:
                    name = "MPDENA";
                    break;
                case BarcodeType.TLC39:
                    name = "T39ENA";
                    break;
                case BarcodeType.QRCode:
                    name = "QRCENA";
                    break;
                case BarcodeType.DataMatrix:
                    name = "IDMENA";
                    break;
                case BarcodeType.Maxicode:
                    name = "MAXENA";
                    break;
                case BarcodeType.AztecCode:
                    name = "AZTENA";
                    break;
                case BarcodeType.HanXin:
                    // HX_ENA is six characters including '_', so COMMAND_LEN still points at its
                    // value digit.
                    name = "HX_ENA";
                    break;
                case BarcodeType.ChinaPost:
                    name = "CPCENA";
                    break;
                case BarcodeType.KoreaPost:
                    name = "KPCENA";
                    break;
                case BarcodeType.PostalSel:
                    // PostalSel has a command name here but appears in neither variant's symbology
                    // list.
                    name = "POSTAL";
                    break;
                default:
                    // Types reported only by scans, such as InfoMail, the postal types, Code49 and
                    // Telepen, fall here and cannot be switched by the builders.
                    name = "";
                    break;
            }

            // The log records the requested type, not the name that was found.
            ATLog.i(TAG, LEVEL, "INFO. getBytes([{0}])", type.toString());
            return name;
        }

        /// <summary>
        /// Reverse of the name table, matched by prefix so the value digit and ACK after the name
        /// don't matter. "C39ENA" is tested before "C39B32", and both share "C39", so each full
        /// six-character name must stay unique.
        /// </summary>
        protected BarcodeType getBarcodeType(string name)
        {
            // Called with whole reply entries such as "E13ENA1" followed by ACK; only the first
            // six characters decide the type.
            BarcodeType ret = BarcodeType.Unknown;
            if (name.StartsWith("CBRENA"))
            {
                ret = BarcodeType.Codabar;
            }
            else if (name.StartsWith("C39ENA"))
            {
                ret = BarcodeType.Code39;
            }
            else if (name.StartsWith("C39B32"))
            {
                ret = BarcodeType.Code32;
            }
            else if (name.StartsWith("I25ENA"))
            {
                ret = BarcodeType.I2of5;
            }
            else if (name.StartsWith("N25ENA"))
            {
                ret = BarcodeType.N2of5;
            }
            else if (name.StartsWith("C93ENA"))
            {
                ret = BarcodeType.Code93;
            }
            else if (name.StartsWith("R25ENA"))
            {
                ret = BarcodeType.R2of5;
            }
            else if (name.StartsWith("A25ENA"))
            {
                ret = BarcodeType.IATA;
            }
            else if (name.StartsWith("X25ENA"))
            {
                ret = BarcodeType.M2of5;
            }
            else if (name.StartsWith("C11ENA"))
            {
                ret = BarcodeType.Code11;
            }
            else if (name.StartsWith("128ENA"))
            {
                ret = BarcodeType.Code128;
            }
            else if (name.StartsWith("ISBENA"))
            {
                ret = BarcodeType.ISBT_128;
            }
            else if (name.StartsWith("GS1ENA"))
            {
                ret = BarcodeType.GS1_128;
            }
            else if (name.StartsWith("UPBENA"))
            {
                ret = BarcodeType.UPCA;
            }
            else if (name.StartsWith("UPEEN0"))
            {
                // A test on "UPEEN" alone could not tell UPCE from UPCE1; the sixth character
                // does.
                ret = BarcodeType.UPCE;
            }
            else if (name.StartsWith("UPEEN1"))
            {
                ret = BarcodeType.UPCE1;
            }
            else if (name.StartsWith("E13ENA"))
            {
                ret = BarcodeType.EAN13;
            }
            else if (name.StartsWith("EA8ENA"))
            {
                ret = BarcodeType.EAN8;
            }
            else if (name.StartsWith("E13ISB"))
            {
                ret = BarcodeType.Bookland;
            }
            else if (name.StartsWith("MSIENA"))
            {
                ret = BarcodeType.MSI;
            }
            else if (name.StartsWith("RSSENA"))
            {
                ret = BarcodeType.GS1_14;
            }
            else if (name.StartsWith("RSLENA"))
            {
                ret = BarcodeType.GS1_Limited;
            }
            else if (name.StartsWith("RSEENA"))
            {
                ret = BarcodeType.GS1_Expanded;
            }
            else if (name.StartsWith("TRIENA"))
            {
                ret = BarcodeType.Trioptic;
            }
            else if (name.StartsWith("CBAENA"))
            {
                ret = BarcodeType.CodablockA;
            }
            else if (name.StartsWith("CBFENA"))
            {
                ret = BarcodeType.CodablockF;
            }
            else if (name.StartsWith("PDFENA"))
            {
                ret = BarcodeType.PDF417;
            }
            else if (name.StartsWith("PDFMAC"))
            {
                ret = BarcodeType.MicroPDF;
            }
            else if (name.StartsWith("MPDENA"))
            {
                ret = BarcodeType.GS1_Composite;
            }
            else if (name.StartsWith("T39ENA"))
            {
                ret = BarcodeType.TLC39;
            }
            else if (name.StartsWith("QRCENA"))
            {
                ret = BarcodeType.QRCode;
            }
            else if (name.StartsWith("IDMENA"))
            {
                ret = BarcodeType.DataMatrix;
            }
            else if (name.StartsWith("MAXENA"))
            {
                ret = BarcodeType.Maxicode;
            }
            else if (name.StartsWith("AZTENA"))
            {
                ret = BarcodeType.AztecCode;
            }
            else if (name.StartsWith("HX_ENA"))
            {
                ret = BarcodeType.HanXin;
            }
            else if (name.StartsWith("CPCENA"))
            {
                ret = BarcodeType.ChinaPost;
            }
            else if (name.StartsWith("KPCENA"))
            {
                ret = BarcodeType.KoreaPost;
            }
            else if (name.StartsWith("POSTAL"))
            {
                ret = BarcodeType.PostalSel;
            }
            else
            {
                // Unknown is the no-match result, and getSymbolState drops entries that get it.
                ret = BarcodeType.Unknown;
            }

            // Logs every lookup, including misses, with the entry as received, so ACK characters
            // appear in the log.
            ATLog.i(TAG, LEVEL, "INFO. getBarcodeType({0}) - [{1}]", name, ret.toString());
            return ret;
        }

        /// <summary>
        /// Maps the scan identifier byte to a symbology. Any byte not listed yields NoRead, not
        /// Unknown, and listeners still receive the data with that type.
        /// </summary>
        protected BarcodeType getBarcodeType(byte type)
        {
            // Several types with command names, such as IATA, Bookland, Trioptic and
            // GS1_Composite, have no identifier case here and so never come out of this mapping.
            switch (type)
            {
                // Identifiers are compared as raw byte values; cases are independent, so their
                // order does not affect the result.
                case 0x2C:
                    return BarcodeType.InfoMail;
                case 0x3C:
                    return BarcodeType.Code32;
                case 0x3F:
                    return BarcodeType.KoreaPost;
                case 0x41:
                    return BarcodeType.Postal_Australia;
                case 0x42:
                    return BarcodeType.Postal_UK;
                case 0x43:
                    return BarcodeType.Postal_Canadian;
                case 0x44:
                    return BarcodeType.EAN8;
                case 0x45:
                    return BarcodeType.UPCE;
                case 0x48:
                    return BarcodeType.HanXin;
                case 0x49:
                    return BarcodeType.GS1_128;
                case 0x4A:
                    return BarcodeType.Postal_Japan;
                case 0x4B:
                    return BarcodeType.KixPost;
                case 0x4C:
                    return BarcodeType.Planet_US;
                case 0x4D:
                    return BarcodeType.IntelMail;
                case 0x4E:
                    return BarcodeType.Postal4i;
                case 0x50:
                    return BarcodeType.Postnet_US;
                case 0x51:
                    return BarcodeType.ChinaPost;
                case 0x52:
                    return BarcodeType.MicroPDF;
                case 0x54:
                    return BarcodeType.TLC39;
                case 0x56:
                    return BarcodeType.CodablockA;
                case 0x59:
                    return BarcodeType.N2of5;
                case 0x61:
                    return BarcodeType.Codabar;
                case 0x62:
                    return BarcodeType.Code39;
                case 0x63:
                    return BarcodeType.UPCA;
                case 0x64:
                    return BarcodeType.EAN13;
                case 0x65:
                    return BarcodeType.I2of5;
                case 0x66:
                    return BarcodeType.R2of5;
                case 0x67:
                    return BarcodeType.MSI;
                case 0x68:
                    return BarcodeType.Code11;
                case 0x69:
                    return BarcodeType.Code93;
                case 0x6A:
                    return BarcodeType.Code128;
                case 0x6C:
                    return BarcodeType.Code49;
                case 0x6D:
                    return BarcodeType.M2of5;
                case 0x71:
                    return BarcodeType.CodablockF;
                case 0x72:
                    return BarcodeType.PDF417;
                case 0x73:
                    return BarcodeType.QRCode;
                case 0x74:
                    return BarcodeType.Telepen;
                case 0x77:
                    return BarcodeType.DataMatrix;
                case 0x78:
                    return BarcodeType.Maxicode;
                case 0x79:
                    return BarcodeType.GS1_14;
                case 0x7A:
                    return BarcodeType.AztecCode;
                case 0x7B:
                    return BarcodeType.GS1_Limited;
                case 0x7D:
                    return BarcodeType.GS1_Expanded;
                default:
                    return BarcodeType.NoRead;
            }
        }
        #endregion
    }
}
