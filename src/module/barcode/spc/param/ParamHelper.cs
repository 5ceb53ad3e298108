/*
 * Translates between barcode engine settings and the ASCII text exchanged with the engine. The
 * three GetBytes overloads build outgoing text: a set command appends a decimal value to the
 * setting's command, and the query forms append "?" to one command or to several commands joined
 * by ";". GetParamList works the other way. It cuts a reply into entries that end in ACK, matches
 * each entry's leading text to a name through startWith, and reads the rest as a decimal value.
 * Both directions rely on getCommand as the single table from name to command text, so changing an
 * entry there changes both what is sent and which replies are recognised. The class holds no state
 * apart from its log tag, so its methods can be called in any order.
 */
using System;
using System.Linq;
using System.Text;

using com.draderio.lib.util.collections;
using com.draderio.lib.util.diagnotics;

namespace com.draderio.lib.module.barcode.spc.param
{
    /// <summary>
    /// Builds the ASCII command text sent to the barcode engine and parses the engine's replies
    /// back into setting values. Each setting is addressed by a six-character command from
    /// getCommand.
    /// </summary>
    public sealed class ParamHelper
    {
        /// <summary>
        /// Passed to ATLog.e by the catch in the set overload of GetBytes and by both catches in
        /// GetParamList, so those log lines are labelled with this class's name.
        /// </summary>
        private static string TAG = typeof(ParamHelper).Name;

        /// <summary>
        /// Builds a "set" command: the setting's command followed by its decimal value, with no
        /// separator. For example, BeepVolume with value 2 becomes "BEPLVL2". A negative value
        /// keeps its minus sign, as in "BEPLVL-1".
        /// </summary>
        public static byte[] GetBytes(ParamValue value)
        {
            // Holds the command text and then the value digits, which are converted to bytes in
            // one step below.
            StringBuilder builder = new StringBuilder();

            // A name with no mapping adds an empty command, so only the value is sent.
            builder.Append(getCommand(value.Name));
            // The "{0}" format writes the integer as plain decimal digits, and no separator is
            // placed between command and value. For example, Baudrate with value 9 gives
            // "232BAD9".
            builder.Append(string.Format("{0}", value.Value));

            // Starts as null and is replaced only when GetBytes returns normally, so taking the
            // catch path leaves null as the result.
            byte[] buffer = null;
            try
            {
                // If encoding fails, the error is logged and null is returned, so callers must
                // handle a null buffer.
                buffer = Encoding.ASCII.GetBytes(builder.ToString());
            }
            catch (Exception e)
            {
                // Only the exception message is logged, not its type or stack trace.
                ATLog.e(TAG, e.Message);
            }

            // Holds the encoded command, or null if encoding threw.
            return buffer;
        }

        /// <summary>
        /// Builds a "query" command for one setting: its command followed by "?". For example,
        /// BeepVolume becomes "BEPLVL?".
        /// </summary>
        public static byte[] GetBytes(ParamName name)
        {
            // Unlike the set overload, no value is appended, so the result depends only on the
            // name.
            StringBuilder builder = new StringBuilder();

            builder.Append(getCommand(name));
            // The "?" in place of a value turns the command into a query. An unmapped name gives
            // just "?".
            builder.Append("?");

            // There is no try/catch here, so any exception from encoding reaches the caller
            // instead of becoming a null result.
            return System.Text.Encoding.ASCII.GetBytes(builder.ToString());
        }

        /// <summary>
        /// Builds one query for several settings, each followed by "?" and separated by ";". For
        /// example, BeepVolume and Beep become "BEPLVL?;BEPBEP?". An empty array gives an empty
        /// byte array.
        /// </summary>
        public static byte[] GetBytes(ParamName[] names)
        {
            // Collects every query in one string, so all of them are sent as a single command.
            StringBuilder builder = new StringBuilder();

            // The array must not be null, because foreach over null throws. Duplicate names are
            // not removed, so [Beep, Beep] gives "BEPBEP?;BEPBEP?".
            foreach (ParamName name in names)
            {
                // The separator goes only between entries, never before the first one.
                if(builder.Length > 0)
                {
                    // The test checks the builder, not the loop index, and an unmapped name still
                    // writes "?". So [unmapped, Beep] gives "?;BEPBEP?" with the separator still
                    // in place.
                    builder.Append(";");
                }
                // Each name goes through the same getCommand lookup used by the single query, so
                // the two query forms send identical text for one name.
                builder.Append(getCommand(name));
                builder.Append("?");
            }

            // The same encoding call as the single query, with no try/catch around it.
            return System.Text.Encoding.ASCII.GetBytes(builder.ToString());
        }

        /// <summary>
        /// Parses a reply into name/value pairs. Each entry is the text between the last ';' or
        /// control byte and an ACK byte (0x06). For example, "BEPLVL2" followed by 0x06 gives
        /// BeepVolume = 2. Empty input returns an empty list.
        /// </summary>
        public static ParamValueList GetParamList(byte[] data)
        {
            // Filled only with entries that end in ACK, resolve to a known name and carry decimal
            // text. The list is returned even when it stays empty, so the result is never null.
            ParamValueList list = new ParamValueList();

            // Reused on every loop pass. It is always reassigned before it is read, so a value
            // from an earlier entry never leaks into a later one.
            string tag="";
            // Like tag, overwritten for each accepted entry before it is added to the list.
            int value=0;

            // Set by startWith for each decoded entry and compared with Unknown before use.
            ParamName name;

            // data must not be null, because data.Length below throws, and that throw happens
            // outside any try block. spos is the first byte of the current entry, epos is the
            // index of the control byte that ends it, and length is the difference between them.
            int spos=0, epos=0, length=0;

            // spos marks where the current entry starts. It moves past every ';' and every control
            // byte that is not ACK, so only the text right before an ACK is read.
            for(int i=0; i<data.Length; i++)
            {
                // Printable bytes (above 0x1F) belong to the current entry. The only printable
                // byte that matters here is ';', which starts a new entry.
                if(data[i] > 0x1F)
                {
                    // ';' is 0x3B and therefore printable, so it can only be seen inside this
                    // branch.
                    if (data[i] == ';')
                    {
                        // The next entry begins right after the separator, so the ';' itself never
                        // appears in a tag.
                        spos = i+1;
                    }
                    // Every other printable byte simply stays part of the entry. Its text is read
                    // only when an ACK arrives.
                    continue;
                }

                // Recorded for every control byte, but only used when that byte is ACK.
                epos = i;
                // A control byte other than ACK ends the entry without a value being accepted. The
                // entry is dropped and parsing starts again after it.
                if(data[i] != 0x06)
                {
                    // Moving the start past a non-ACK control byte drops whatever came before it.
                    // For example, "BEPLVL2" followed by 0x0D and then 0x06 yields no entry,
                    // because the 0x06 then sees an empty span.
                    spos = i+1;
                    // Skips decoding for this byte, so no entry is produced from it.
                    continue;
                }

                // Only the slice conversion is guarded here; name matching and value parsing
                // follow outside this try.
                try
                {
                    // If no printable byte came before the ACK, the length is zero and the tag is
                    // empty.
                    length = epos-spos;
                   
                    // Traced example: "BEPLVL2", 0x06, ";", "BEPBEP1", 0x06. The first ACK is at
                    // index 7 with spos 0, giving length 7 and tag "BEPLVL2". The ';' at index 8
                    // sets spos to 9. The ACK at 16 gives length 7 and tag "BEPBEP1". spos is not
                    // moved at an ACK, so a following entry is read from its own start only when a
                    // ';' or another control byte comes before it.
                    tag = System.Text.Encoding.ASCII.GetString(data, spos, length);
                }
                catch (Exception e)
                {
                    // An entry whose bytes cannot be decoded is logged and skipped, and parsing
                    // goes on with the rest of the reply.
                    ATLog.e(TAG, e.Message);
                    // Skips to the next byte without changing spos, matching what happens after an
                    // accepted entry.
                    continue;
                }

                // Entries whose prefix matches no known command are ignored rather than added as
                // Unknown.
                name = startWith(tag);
                // An entry whose text startWith cannot resolve produces nothing, and no error is
                // logged for it.
                if(name != ParamName.Unknown)
                {
                    // The value is the decimal text that follows the command prefix. For example,
                    // "232BAD5" leaves "5", which gives 5.
                    try
                    {
                        // The substring starts after the matched command's own length, not a fixed
                        // six, so the split follows whatever getCommand returns. A leading minus
                        // sign parses, so "BEPLVL-1" gives -1. An entry holding only the command,
                        // such as "BEPLVL", leaves an empty string, and digits beyond the int
                        // range overflow; both throw and are caught below.
                        value = System.Convert.ToInt32(tag.Substring(getCommand(name).Length), 10);
                    }
                    catch (Exception e)
                    {
                        // An entry whose value is not decimal text is logged and skipped.
                        ATLog.e(TAG, e.Message);
                        // The entry is dropped without adding a partial or default value to the
                        // list.
                        continue;
                    }
                    // The list keys entries by name, so the same name appearing twice in one reply
                    // reaches Add twice for one key.
                    list.Add(new ParamValue(name, value));
                }
            }
            // Entries appear in the order their ACK bytes occur in the reply.
            return list;
        }

        /// <summary>
        /// Returns the first name, in enum declaration order, whose command is a prefix of the tag.
        /// This means the enum order decides the result when several names map to the same command
        /// text.
        /// </summary>
        private static ParamName startWith(string tag)
        {
            // Enum.GetValues yields the values in ascending order of their underlying numbers, and
            // that order decides which name wins among several matches. Each call scans the whole
            // enum and calls getCommand once per value.
            foreach(ParamName n in Enum.GetValues(typeof(ParamName)))
            {
                // Because matching uses prefixes, the trailing value digits do not matter:
                // "BEPLVL2" and "BEPLVL15" both start with "BEPLVL". Commands that share only part
                // of their text, such as "232BAD" and "232WRD", are still told apart, because all
                // six characters must match.
                if(tag.StartsWith(getCommand(n)))
                {
                    // The first match ends the scan, so later names with the same command text are
                    // never returned.
                    return n;
                }
            }
            // Reached only when no command is a prefix of the tag; GetParamList then discards the
            // entry.
            return ParamName.Unknown;
        }

        /// <summary>
        /// Maps each setting to the command prefix the engine uses. The text must match the engine
        /// exactly, since it is sent as-is and also used to recognise replies. Any name not listed
        /// maps to an empty string.
        /// </summary>
        private static string getCommand(ParamName name)
        {
            // A pure lookup with no state. The same name always gives the same text, for both
            // outgoing commands and reply matching.
            switch (name)
            {
                case ParamName.Default: return "DEFALT";
                case ParamName.Revision: return "REVINF";
                case ParamName.RevisionDecoder: return "REV_DR";
                case ParamName.RevisionDriver: return "REV_SD";
                case ParamName.TerminalId: return "TERMID";
                // The serial settings all begin with "232", and only the last three characters
                // separate them, for example "232BAD" and "232CTS".
                case ParamName.Baudrate: return "232BAD";
                case ParamName.WordLength: return "232WRD";
                case ParamName.ReceiverTimeout: return "232LPT";
                case ParamName.RtsCts: return "232CTS";
                case ParamName.XonXoff: return "232XON";
                case ParamName.AckNak: return "232ACK";
                case ParamName.TtlLevel: return "232INV";
                case ParamName.ImageVga: return "IMGVGA";
                // The beeper and LED settings here mostly share the "BEP" start. BeepOnBELChar
                // ("BELBEP") and LedPolarity ("GRDINV") do not, so the group cannot be found by
                // its start alone.
                case ParamName.PowerUpBeeper: return "BEPPWR";
                case ParamName.BeepOnBELChar: return "BELBEP";
                case ParamName.TriggerClick: return "BEPTRG";
                case ParamName.Beep: return "BEPBEP";
                case ParamName.BeepVolume: return "BEPLVL";
                case ParamName.BeepFreq: return "BEPFG1";
                case ParamName.BeepError: return "BEPFQ2";
                case ParamName.BeepDuration: return "BEPBIP";
                case ParamName.Led: return "BEPLED";
                case ParamName.LedPolarity: return "GRDINV";
                case ParamName.BeepErrNumber: return "BEPERR";
                case ParamName.BeepNumber: return "BEPRPT";
                case ParamName.BeepPolarity: return "BEPINV";
                case ParamName.GoodReadDelay: return "DLYGRD";
                case ParamName.TriggerMode: return "TRGMOD";
                case ParamName.ManualTriggerMode: return "PAPHHF";
                case ParamName.IlluminationManual: return "PWRNOL";
                case ParamName.ReadTimeout: return "TRGSTO";
                case ParamName.LowPowerTimeout: return "TRGLPT";
                case ParamName.LedAfterDecode: return "TRGPCK";
                case ParamName.LedTimeout: return "TRGOTO";
                case ParamName.PresentSensitifity: return "TRGPMS";
                case ParamName.PresentaionMode: return "PAPPST";
                case ParamName.IdleIllumination: return "PWRIDL";
                case ParamName.PresentationCenteringEnable: return "PDCWIN";
                case ParamName.PresentationCenteringTop: return "PDCTOP";
                case ParamName.PresentationCenteringBottom: return "PDCBOT";
                case ParamName.PresentationCenteringLeft: return "PDCLFT";
                case ParamName.PresentationCenteringRight: return "PDCRGT";
                // Both poor-quality entries use unrelated prefixes ("DEC" and "PDF"), so each must
                // be looked up by name.
                case ParamName.PoorQuality1DCodes: return "DECLDI";
                case ParamName.PoorQuality1PDFCodes: return "PDFXPR";
                case ParamName.CodeGate: return "AOSCGD";
                case ParamName.HandlHeldScanning: return "PAPHHC";
                case ParamName.PresentationScanning: return "PAPPSC";
                case ParamName.HandsFreeTimeout: return "TRGPTO";
                case ParamName.RereadDelay: return "DLYRRD";
                case ParamName.LedPowerLevel: return "PWRLDC";
                case ParamName.RereadDelay2D: return "DLY2RR";
                case ParamName.CharActMode: return "HSTCEN";
                case ParamName.ActiveChar: return "HSTACH";
                case ParamName.EndCharAct: return "HSTCGD";
                case ParamName.CharActTimeout: return "HSTCDT";
                case ParamName.CharDeactMode: return "HSTDEN";
                case ParamName.DeactChar: return "HSTDCH";
                case ParamName.IlluminationLights: return "SCNLED";
                case ParamName.ImagerTimeout: return "SDRTIM";
                case ParamName.AimerDelay: return "SCNDLY";
                case ParamName.AimerMode: return "SCNAIM";
                case ParamName.CenterWindow: return "DECWIN";
                case ParamName.CenterWindowLeft: return "DECLFT";
                case ParamName.CenterWindowRight: return "DECRGT";
                case ParamName.CenterWindowTop: return "DECTOP";
                case ParamName.CenterWindowBottom: return "DECBOT";
                // CenterWin40 returns the same text as CenterWindowTop, and CenterWin60 the same
                // text as CenterWindowBottom. The two names in each pair send identical commands,
                // and a reply for "DECTOP" or "DECBOT" is reported under whichever of the pair
                // startWith reaches first.
                case ParamName.CenterWin40: return "DECTOP";
                case ParamName.CenterWin60: return "DECBOT";
                case ParamName.DecodeMode: return "DECMOD";
                case ParamName.EnterSequence: return "SEQBLK";
                case ParamName.DefaultSequence: return "SEQDFT";
                case ParamName.RequireSequence: return "SEQ_EN";
                case ParamName.MultipleSymbols: return "SHOTGN";
                case ParamName.NoRead: return "SHWNRD";
                case ParamName.PrintWeight: return "PRTWGT";
                case ParamName.VideoReverse: return "VIDREV";
                case ParamName.WorkingOrientation: return "ROTATN";
                case ParamName.AddAllCRSuffix: return "VSUFCR";
                // Prefix and suffix commands end in "2" and the data format commands below end in
                // "3". These trailing digits are part of the command text, not values.
                case ParamName.AddPrefix: return "PREBK2";
                case ParamName.ClearOnePrefix: return "PRECL2";
                case ParamName.ClearAllPrefix: return "PRECA2";
                case ParamName.AddSuffix: return "SUFBK2";
                case ParamName.ClearOneSuffix: return "SUFCL2";
                case ParamName.ClearAllSuffix: return "SUFCA2";
                case ParamName.FuncCodeTransmit: return "RMVFNC";
                case ParamName.IntercharacterDelay: return "DLYCHR";
                case ParamName.IntercharacterDelayLength: return "DLYCRX";
                case ParamName.CharacterTriggerDelay: return "DLY_XX";
                case ParamName.InterfunctionDelay: return "DLYFNC";
                case ParamName.IntermessageDealy: return "DLYMSG";
                case ParamName.DefaultDataFormat: return "DFMDF3";
                case ParamName.EnterDataFormat: return "DFMBK3";
                case ParamName.ClearOneDataFormat: return "DFMCL3";
                case ParamName.ClearAllDataFormat: return "DFMCA3";
                case ParamName.DataFormatter: return "DFM_EN";
                case ParamName.AlternateDataFormats1: return "VSAF_1";
                case ParamName.AlternateDataFormats2: return "VSAF_2";
                case ParamName.AlternateDataFormats3: return "VSAF_3";
                case ParamName.DataFormat: return "ALTFNM";
                // Applies to all symbologies at once, while the cases that follow address one
                // symbology each.
                case ParamName.AllSymbol: return "ALLENA";
                // Most symbologies share one pattern: a three-character start followed by DFT or
                // DEF for defaults, ENA for enable, and MIN or MAX for length bounds. For example,
                // CodabarLengthMin with value 4 sends "CBRMIN4", and its query is "CBRMIN?".
                case ParamName.CodabarDefault: return "CBRDFT";
                case ParamName.Codabar: return "CBRENA";
                case ParamName.CodabarStartStopChar: return "CBRSSX";
                case ParamName.CodabarCheckChar: return "CBRCK2";
                case ParamName.CodabarConcatenation: return "CBRCCT";
                case ParamName.CodabarLengthMin: return "CBRMIN";
                case ParamName.CodabarLengthMax: return "CBRMAX";
                case ParamName.Code39Default: return "C39DFT";
                case ParamName.Code39: return "C39ENA";
                case ParamName.Code39StartStopChar: return "C39SSX";
                case ParamName.Code39CheckChar: return "C39CK2";
                case ParamName.Code39LengthMin: return "C39MIN";
                case ParamName.Code39LengthMax: return "C39MAX";
                case ParamName.Code39Append: return "C39APP";
                case ParamName.Code39Pharmaceutical: return "C39B32";
                case ParamName.Code39FullAscii: return "C39ASC";
                case ParamName.Code39CodePage: return "C39DCP";
                // This group uses "DEF" where Codabar and Code39 use "DFT". Both endings occur in
                // the table, so each default command must be copied exactly rather than built from
                // the pattern.
                case ParamName.I2of5Default: return "I25DEF";
                case ParamName.I2of5: return "I25ENA";
                case ParamName.I2of5CheckDigit: return "I25CK2";
                case ParamName.I2of5LengthMin: return "I25MIN";
                case ParamName.I2of5LengthMax: return "I25MAX";
                case ParamName.NEC2of5Default: return "N25DFT";
                case ParamName.NEC2of5: return "N25ENA";
                case ParamName.NEC2of5CheckDigit: return "N25CK2";
                case ParamName.NEC2of5LengthMin: return "N25MIN";
                case ParamName.NEC2of5LengthMax: return "N25MAX";
                case ParamName.Code93Default: return "C93DEF";
                case ParamName.Code93: return "C93ENA";
                case ParamName.Code93LengthMin: return "C93MIN";
                case ParamName.Code93LengthMax: return "C93MAX";
                case ParamName.Code93Append: return "C93APP";
                case ParamName.Code93CodePage: return "C93DCP";
                case ParamName.R2of5Default: return "R25DEF";
                case ParamName.R2of5: return "R25ENA";
                case ParamName.R2of5LengthMin: return "R25MIN";
                case ParamName.R2of5LengthMax: return "R25MAX";
                case ParamName.A2of5Default: return "A25DEF";
                case ParamName.A2of5: return "A25ENA";
                case ParamName.A2of5LengthMin: return "A25MIN";
                case ParamName.A2of5LengthMax: return "A25MAX";
                case ParamName.X2of5Default: return "X25DFT";
                case ParamName.X2of5: return "X25ENA";
                case ParamName.X2of5LengthMin: return "X25MIN";
                case ParamName.X2of5LengthMax: return "X25MAX";
                case ParamName.Code11Default: return "C11DFT";
                case ParamName.Code11: return "C11ENA";
                case ParamName.Code11CheckDigit: return "C11CK2";
                case ParamName.Code11LengthMin: return "C11MIN";
                case ParamName.Code11LengthMax: return "C11MAX";
                // The Code128 commands start with digits ("128"), which are still plain ASCII.
                // IsbtConcatenation sits in this group but uses its own "ISB" start.
                case ParamName.Code128Default: return "128DFT";
                case ParamName.Code128: return "128ENA";
                case ParamName.IsbtConcatenation: return "ISBENA";
                case ParamName.Code128LengthMin: return "128MIN";
                case ParamName.Code128LengthMax: return "128MAX";
                case ParamName.Code128Append: return "128APP";
                case ParamName.Code128CodePage: return "128DCP";
                case ParamName.GS1128Default: return "GS1DFT";
                case ParamName.GS1128: return "GS1ENA";
                case ParamName.GS1128LengthMin: return "GS1MIN";
                case ParamName.GS1128LengthMax: return "GS1MAX";
                case ParamName.TelepenDefault: return "TELDEF";
                case ParamName.Telepen: return "TELENA";
                case ParamName.TelepenOutput: return "TELOLD";
                case ParamName.TelepenLengthMin: return "TELMIN";
                case ParamName.TelepenLengthMax: return "TELMAX";
                case ParamName.UPCADefault: return "UPADFT";
                case ParamName.UPCA: return "UPAENA";
                case ParamName.UPCACheckDigit: return "UPACKX";
                case ParamName.UPCANumberSystem: return "UPANSX";
                case ParamName.UPCA2DigitAdd: return "UPAAD2";
                case ParamName.UPCA5DigitAdd: return "UPAAD5";
                case ParamName.UPCAAddReq: return "UPAARQ";
                case ParamName.UPCAAddSep: return "UPAADS";
                case ParamName.UPCACouponCode: return "CPNENA";
                case ParamName.CouponGS1DataBarOutput: return "CPNGS1";
                // ConvertUPCAtoEAN13 returns the same "UPAENA" as UPCA. Setting either one sends
                // the same command, and a reply for it resolves to whichever name startWith finds
                // first.
                case ParamName.ConvertUPCAtoEAN13: return "UPAENA";
                case ParamName.UPCE0Default: return "UPEDFT";
                case ParamName.UPCE0: return "UPEEN0";
                case ParamName.UPCE0Expand: return "UPEEXP";
                case ParamName.UPCE0CheckDigit: return "UPECKX";
                case ParamName.UPCE0NumberSystem: return "UPENSX";
                case ParamName.UPCE02DigitAdd: return "UPEAD2";
                case ParamName.UPCE05DigitAdd: return "UPEAD5";
                case ParamName.UPCE0AddReq: return "UPEARQ";
                case ParamName.UPCE0AddSep: return "UPEADS";
                // UPCE1 has no separate default or length commands here; only its enable command
                // ("UPEEN1") is mapped.
                case ParamName.UPCE1: return "UPEEN1";
                case ParamName.EAN13Default: return "E13DFT";
                case ParamName.EAN13: return "E13ENA";
                case ParamName.EAN13CheckDigit: return "E13CKX";
                case ParamName.EAN132DigitAdd: return "E13AD2";
                case ParamName.EAN135DigitAdd: return "E13AD5";
                case ParamName.EAN13AddReq: return "E13ARQ";
                case ParamName.EAN13AddSep: return "E13ADS";
                case ParamName.IsbnTranslate: return "E13ISB";
                case ParamName.EAN8Default: return "EA8DFT";
                case ParamName.EAN8: return "EA8ENA";
                case ParamName.EAN8CheckDigit: return "EA8CKX";
                case ParamName.EAN82DigitAdd: return "EA8AD2";
                case ParamName.EAN85DigitAdd: return "EA8AD5";
                case ParamName.EAN8AddReq: return "EA8ARQ";
                case ParamName.EAN8AddSep: return "EA8ADS";
                case ParamName.MSIDefault: return "MSIDFT";
                case ParamName.MSI: return "MSIENA";
                case ParamName.MSICheckChar: return "MSICHK";
                case ParamName.MSILengthMin: return "MSIMIN";
                case ParamName.MSILengthMax: return "MSIMAX";
                case ParamName.RSS14Default: return "RSSDFT";
                case ParamName.RSS14: return "RSSENA";
                case ParamName.RSSLimitDefault: return "RSLDFT";
                case ParamName.RSSLimit: return "RSLENA";
                case ParamName.RSSExpDefault: return "RSEDFT";
                case ParamName.RSSExp: return "RSEENA";
                case ParamName.RSSExpLengthMin: return "RSEMIN";
                case ParamName.RSSExpLengthMax: return "RSEMAX";
                case ParamName.TriopticCode: return "TRIENA";
                case ParamName.CodablockADefault: return "CBADFT";
                case ParamName.CodablockA: return "CBAENA";
                case ParamName.CodablockALengthMin: return "CBAMIN";
                case ParamName.CodablockALengthMax: return "CBAMAX";
                case ParamName.CodablockFDefault: return "CBFDFT";
                case ParamName.CodablockF: return "CBFENA";
                case ParamName.CodablockFLengthMin: return "CBFMIN";
                case ParamName.CodablockFLengthMax: return "CBFMAX";
                case ParamName.PDF417Default: return "PDFDFT";
                case ParamName.PDF417: return "PDFENA";
                case ParamName.PDF417LengthMin: return "PDFMIN";
                case ParamName.PDF417LengthMax: return "PDFMAX";
                case ParamName.MacroPDF417: return "PDFMAC";
                case ParamName.MicroPDFDefault: return "MPDDEF";
                case ParamName.MicroPDF: return "MPDENA";
                case ParamName.MicroPDFLengthMin: return "MPDMIN";
                case ParamName.MicroPDFLengthMax: return "MPDMAX";
                // The composite code settings share "COM", but the UPC/EAN version setting is also
                // in this group, and GS1Emulation uses "EAN" instead.
                case ParamName.ComCode: return "COMENA";
                case ParamName.UPCEANVersion: return "COMUPC";
                case ParamName.ComCodeLengthMin: return "COMMIN";
                case ParamName.ComCodeLengthMax: return "COMMAX";
                case ParamName.ComCodeEmulation: return "COMEMU";
                case ParamName.GS1Emulation: return "EANEMU";
                case ParamName.TLC39: return "T39ENA";
                case ParamName.ChinaPostDefault: return "CPCDEF";
                case ParamName.ChinaPost: return "CPCENA";
                case ParamName.ChinaPostLengthMin: return "CPCMIN";
                case ParamName.ChinaPostLengthMax: return "CPCMAX";
                case ParamName.KoreaPostDefault: return "KPCDEF";
                case ParamName.KoreaPost: return "KPCENA";
                case ParamName.KoreaPostLengthMin: return "KPCMIN";
                case ParamName.KoreaPostLengthMax: return "KPCMAX";
                case ParamName.KoreaPostCheckDigit: return "KPCCHK";
                case ParamName.QRCodeDefault: return "QRCDFT";
                case ParamName.QRCode: return "QRCENA";
                case ParamName.QRCodeLengthMin: return "QRCMIN";
                case ParamName.QRCodeLengthMax: return "QRCMAX";
                case ParamName.QRCodeAppend: return "QRCAPP";
                case ParamName.QRCodePage: return "QRCDCP";
                case ParamName.MatrixDefault: return "IDMDFT";
                case ParamName.Matrix: return "IDMENA";
                case ParamName.MatrixLengthMin: return "IDMMIN";
                case ParamName.MatrixLengthMax: return "IDMMAX";
                case ParamName.MatrixAppend: return "IDMAPP";
                case ParamName.MatrixCodePage: return "IDMDCP";
                case ParamName.MaxiCodeDefault: return "MAXDFT";
                case ParamName.MaxiCode: return "MAXENA";
                case ParamName.MaxiCodeLengthMin: return "MAXMIN";
                case ParamName.MaxiCodeLengthMax: return "MAXMAX";
                case ParamName.AztecCodeDefault: return "AZTDEF";
                case ParamName.AztecCode: return "AZTENA";
                case ParamName.AztecCodeLengthMin: return "AZTMIN";
                case ParamName.AztecCodeLengthMax: return "AZTMAX";
                case ParamName.AztecAppend: return "AZTAPP";
                case ParamName.AztecCodePage: return "AZTDCP";
                case ParamName.AztecCodeRunes: return "AZTRUN";
                case ParamName.HanXinCodeDefault: return "HX_DFT";
                case ParamName.HanXinCode: return "HX_ENA";
                case ParamName.HanXinCodeLengthMin: return "HX_MIN";
                case ParamName.HanXinCodeLengthMax: return "HX_MAX";
                case ParamName.PostalCodes: return "POSTAL";
                case ParamName.AustralianPostInterpretation: return "AUSINT";
                case ParamName.PlanetCodeCheckDigit: return "PLNCKX";
                case ParamName.PostnetCheckDigit: return "NETCKX";
                // The image settings use three starts, "IMG", "SNP" and one "IMGDFT" default. They
                // go through the same set and query forms as the decoding settings.
                case ParamName.ImageDefault: return "IMGDFT";
                case ParamName.ImageStyle: return "SNPSTY";
                case ParamName.ImageBeep: return "SNPBEP";
                case ParamName.ImageExposure: return "SNPEXP";
                case ParamName.ImageFrameRate: return "SNPFRM";
                case ParamName.ImageGain: return "SNPGAN";
                case ParamName.ImageDelta: return "SNPDEL";
                case ParamName.ImageLed: return "SNPLED";
                case ParamName.ImageTrigger: return "SNPTRG";
                case ParamName.ImageUpdate: return "SNPTRY";
                case ParamName.ImageWhite: return "SNPWHT";
                case ParamName.ImagePercentage: return "SNPPCT";
                case ParamName.ImageFilter: return "IMGINF";
                case ParamName.ImageCompensation: return "IMGCOR";
                case ParamName.ImagePixelDepth: return "IMGBPP";
                case ParamName.ImageSharpenEdges: return "IMGEDG";
                case ParamName.ImageFormat: return "IMGFMT";
                case ParamName.ImageHistogram: return "IMGHIS";
                case ParamName.ImageInvertX: return "IMGNVX";
                case ParamName.ImageInvertY: return "IMGNVY";
                case ParamName.ImageFlySpec: return "IMGFSP";
                case ParamName.ImageRotate: return "IMGROT";
                case ParamName.ImageQuality: return "IMGJQF";
                case ParamName.ImageGamma: return "IMGGAM";
                case ParamName.ImageCropLeft: return "IMGWNL";
                case ParamName.ImageCropBottom: return "IMGWNB";
                case ParamName.ImageCropMargin: return "IMGMAR";
                case ParamName.ImageProtocol: return "IMGXFR";
                case ParamName.ImageShipEvery: return "IMGSUB";
                case ParamName.ImageDocFilter: return "IMGUSH";
                case ParamName.ImageShipHistogram: return "IMGHST";
                // The OCR settings are the last mapped names. Anything not listed above falls to
                // the default branch.
                case ParamName.OCRDefault: return "OCRDEF";
                case ParamName.OCR: return "OCRENA";
                case ParamName.OCRTemplate: return "OCRTMP";
                case ParamName.OCRVarG: return "OCRGPG";
                case ParamName.OCRVarH: return "OCRGPH";
                case ParamName.OCRCheckChar: return "OCRCHK";
                // An empty command is a prefix of every tag, so in startWith any name that reaches
                // this branch matches whatever tag it is tested against. In GetBytes it leaves
                // only the value digits, or only "?", to be sent.
                default: return string.Empty;
            }
        }
    }
}
