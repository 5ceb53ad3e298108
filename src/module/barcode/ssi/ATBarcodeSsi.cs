/*
 * Drives an SSI barcode engine on top of the shared ATBarcode state: mModule for engine access,
 * mReader for error state, and mListeners for delivering scans. Symbology settings travel as byte
 * streams. The getBytes overloads encode a start..end slice of types into per-type engine codes,
 * optionally each followed by a one-byte enable flag, and getSymbolState parses such a stream back
 * into a SymbolStateList through the stream-based getBarcodeType. Decoded scans arrive through
 * onReadBarcode, which maps the numeric code through a separate single-byte table, splits off a
 * prefix and forwards the rest to listeners. Post-processing state is reported as unsupported.
 */
using System;
using System.IO;
using com.draderio.lib.device;
using com.draderio.lib.diagnostics;
using com.draderio.lib.module.barcode.module;
using com.draderio.lib.module.barcode.parameters;
using com.draderio.lib.module.barcode.types;
using com.draderio.lib.types;
using com.draderio.lib.util.diagnotics;

namespace com.draderio.lib.module.barcode.ssi
{
    /// <summary>
    /// Instance that manage the barcode module on SSI reader
    /// </summary>
    public abstract class ATBarcodeSsi : ATBarcode, ATModuleBarcode.IModuleBarcodeEventListener
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reader">reader instance</param>
        public ATBarcodeSsi(IReader reader) : base(reader)
        {
            // Runs after the base constructor has finished, and uses this abstract class's name
            // rather than the runtime subclass name, so every log line from this code carries the
            // same tag.
            TAG = typeof(ATBarcodeSsi).Name;
        }

        /// <summary>
        /// Method that initialize barcode module for use barcode module
        /// </summary>
        /// <returns>result of initialize</returns>
        public sealed override bool initMoudle()
        {
            // Sends one fixed parameter block to the module in a single setBarcodeParam call. Only
            // an ATException from that call is turned into a false result; any other exception
            // type propagates to the caller.
            try
            {
                mModule.setBarcodeParam(new byte[]
                {
                    0x2D, 0x02, 0x5E, 0x01,
                    0xF1, 0xFC, 0x01,
                    0xF0, 0x58, 0x00,
                    0x16, 0x00,
                    0x17, 0x00,
                    0xF1, 0x6B, 0x00,
                    0xF1, 0x6C, 0x00,
                    0x14, 0x00,
                    0x15, 0x00,
                    0xD1, 0x00,
                    0xD2, 0x00,
                    0x12, 0x00,
                    0x13, 0x00,
                    0x1A, 0x00,
                    0x1B, 0x00,
                    0x1C, 0x00,
                    0x1D, 0x00,
                    0x18, 0x00,
                    0x19, 0x00,
                    0x1E, 0x00,
                    0x1F, 0x00
                });
            }
            catch (ATException)
            {

                ATLog.e(TAG, "ERROR. initReader() - Failed to set barcode param init SSI code");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Method that return version on barcode module for SSI reader
        /// </summary>
        /// <returns>barcode module version</returns>
        public sealed override string getVersion()
        {
            // The empty default is never returned on failure, because every ATException is
            // rethrown below, so a returned value always comes from mModule.getVersion().
            string version = "";

            // Runs before the lock is taken, so this check does not hold mModule while it
            // executes.
            this.assertAction();

            // Locking on the module object serializes this query with any other code that locks
            // the same mModule instance.
            lock (mModule)
            {
                try
                {
                    version = mModule.getVersion();
                }
                catch (ATException ex)
                {
                    // The exception is stored through setException and then logged, and the same
                    // ATException object is rethrown to the caller, so the lock is released by the
                    // exception leaving the block.
                    setException(ex);

                    // getLastError is read here, before any resetError call, so the log shows the
                    // reader's error state at the moment of failure.
                    ATLog.e(TAG, "ERROR. getVersion() - Failed to get barcode version [{0}]", mReader.getLastError());
                    throw ex;
                }

                // Reached only on success and still inside the lock, so a successful version query
                // clears the reader's error state.
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getVersion() - [{0}]", version);

            return version;
        }

        /// <summary>
        /// Method that can't use it on SSI
        /// </summary>
        /// <returns>result of can read post-processing information</returns>
        public sealed override bool isSuportSelPost()
        {
            // Always false, which matches the two post-state methods below; both always throw
            // NotSupported.
            return false;
        }

        /// <summary>
        /// Method that not supported on SSI
        /// </summary>
        /// <returns>post-processing information</returns>
        public sealed override BarcodePostType getSymbolPostState()
        {
            ATLog.e(TAG, "ERROR. getSymbolPostState() - Failed to not supported method");
            // No module access happens; the call fails immediately with ResultCode.NotSupported.
            throw new ATException(ResultCode.NotSupported);
        }

        /// <summary>
        /// Method that not supported on SSI
        /// </summary>
        /// <param name="post">post-processing type</param>
        public sealed override void setSymbolPostState(BarcodePostType post)
        {
            ATLog.e(TAG, "ERROR. setSymbolPostState({0}) - Failed to not supported method", post);
            // The post argument is only written to the log, and the module is never touched.
            throw new ATException(ResultCode.NotSupported);
        }

        /// <summary>
        /// Method that convert to byte array from barcode having code id
        /// </summary>
        /// <param name="type">BarcodeType</param>
        /// <param name="writer">result writer</param>
        /// <returns>result for convert byte array</returns>
        protected bool getBytes(BarcodeType type, ref BinaryWriter writer)
        {
            // Appends the engine code for one type to the caller's writer, which every list
            // overload shares across its loop. Codes are one, two or three bytes long. The method
            // returns false only when Write throws. Types that appear in no case, such as Unknown,
            // NoRead, StateUS or the Composite_CCA_/CCB_ variants, fall out of the switch with
            // nothing written and still return true, exactly like the listed no-code group.
            try
            {
                // These codes must stay in step with getBarcodeType(ref BinaryReader). That parser
                // reads one more byte after a leading 0xF0 or 0xF1 and up to two more after 0xF8,
                // so any new code that starts with one of those bytes needs a matching inner case
                // there, or it will decode as Unknown.
                switch (type)
                {
                    case BarcodeType.UPCA: writer.Write(new byte[] { 0x01 }); break;
                    case BarcodeType.UPCE: writer.Write(new byte[] { 0x02 }); break;
                    case BarcodeType.UPCE1: writer.Write(new byte[] { 0x0C }); break;
                    case BarcodeType.EAN8: writer.Write(new byte[] { 0x04 }); break;
                    case BarcodeType.EAN13: writer.Write(new byte[] { 0x03 }); break;
                    case BarcodeType.Bookland: writer.Write(new byte[] { 0x53 }); break;
                    case BarcodeType.CouponCode: writer.Write(new byte[] { 0x55 }); break;
                    case BarcodeType.ISSN: writer.Write(new byte[] { 0xF1, 0x69 }); break;
                    case BarcodeType.Code128: writer.Write(new byte[] { 0x08 }); break;
                    case BarcodeType.GS1_128: writer.Write(new byte[] { 0x0E }); break;
                    case BarcodeType.ISBT_128: writer.Write(new byte[] { 0x54 }); break;
                    case BarcodeType.Code39: writer.Write(new byte[] { 0x00 }); break;
                    case BarcodeType.Trioptic: writer.Write(new byte[] { 0x0D }); break;
                    case BarcodeType.Code32: writer.Write(new byte[] { 0x56 }); break;
                    case BarcodeType.Code93: writer.Write(new byte[] { 0x09 }); break;
                    case BarcodeType.Code11: writer.Write(new byte[] { 0x0A }); break;
                    case BarcodeType.I2of5: writer.Write(new byte[] { 0x06 }); break;
                    case BarcodeType.D2of5: writer.Write(new byte[] { 0x05 }); break;
                    case BarcodeType.Codabar: writer.Write(new byte[] { 0x07 }); break;
                    case BarcodeType.MSI: writer.Write(new byte[] { 0x0B }); break;
                    case BarcodeType.ChinaPost: writer.Write(new byte[] { 0xF0, 0x98 }); break;
                    case BarcodeType.M2of5: writer.Write(new byte[] { 0xF1, 0x6A }); break;
                    case BarcodeType.KoreaPost: writer.Write(new byte[] { 0xF1, 0x45 }); break;
                    case BarcodeType.GS1_14: writer.Write(new byte[] { 0xF0, 0x52 }); break;
                    case BarcodeType.GS1_Limited: writer.Write(new byte[] { 0xF0, 0x53 }); break;
                    case BarcodeType.GS1_Expanded: writer.Write(new byte[] { 0xF0, 0x54 }); break;
                    case BarcodeType.Composite_CCC: writer.Write(new byte[] { 0xF0, 0x55 }); break;
                    case BarcodeType.Composite_CCAB: writer.Write(new byte[] { 0xF0, 0x56 }); break;
                    case BarcodeType.TLC39: writer.Write(new byte[] { 0xF0, 0x73 }); break;
                    case BarcodeType.Postnet_US: writer.Write(new byte[] { 0x59 }); break;
                    case BarcodeType.Planet_US: writer.Write(new byte[] { 0x5A }); break;
                    case BarcodeType.Postal_UK: writer.Write(new byte[] { 0x5B }); break;
                    case BarcodeType.Postal_Japan: writer.Write(new byte[] { 0xF0, 0x22 }); break;
                    case BarcodeType.Postal_Australia: writer.Write(new byte[] { 0xF0, 0x23 }); break;
                    case BarcodeType.KixPost: writer.Write(new byte[] { 0xF0, 0x46 }); break;
                    case BarcodeType.USPS_One_IntelMail: writer.Write(new byte[] { 0xF1, 0x50 }); break;
                    case BarcodeType.UPUFICSPostal: writer.Write(new byte[] { 0xF1, 0x63 }); break;
                    case BarcodeType.PDF417: writer.Write(new byte[] { 0x0F }); break;
                    case BarcodeType.MicroPDF: writer.Write(new byte[] { 0xE3 }); break;
                    case BarcodeType.DataMatrix: writer.Write(new byte[] { 0xF0, 0x24 }); break;
                    case BarcodeType.Maxicode: writer.Write(new byte[] { 0xF0, 0x26 }); break;
                    case BarcodeType.QRCode: writer.Write(new byte[] { 0xF0, 0x25 }); break;
                    case BarcodeType.MicroQRCode: writer.Write(new byte[] { 0xF1, 0x3D }); break;
                    case BarcodeType.AztecCode: writer.Write(new byte[] { 0xF1, 0x3E }); break;
                    // The only three-byte code. The parser accepts it only when the exact byte
                    // sequence appears in order.
                    case BarcodeType.HanXin: writer.Write(new byte[] { 0xF8, 0x04, 0x8F }); break;

                    // These types have no parameter code on this engine. Nothing is written, yet
                    // the method still reports success; callers of the list overloads write no
                    // state byte for them.
                    case BarcodeType.AztecRuneCode:
                    case BarcodeType.CodablockA:
                    case BarcodeType.CodablockF:
                    case BarcodeType.Code16K:
                    case BarcodeType.Code39FullASCII:
                    case BarcodeType.Code49:
                    case BarcodeType.CueCATCode:
                    case BarcodeType.EAN13_2:
                    case BarcodeType.EAN13_5:
                    case BarcodeType.EAN8_2:
                    case BarcodeType.EAN8_5:
                    case BarcodeType.FrenchLottery:
                    case BarcodeType.GS1_Composite:
                    case BarcodeType.GS1_Datamatrix:
                    case BarcodeType.GS1_QR:
                    case BarcodeType.IATA:
                    case BarcodeType.InfoMail:
                    case BarcodeType.IntelMail:
                    case BarcodeType.ISBT_128Concat:
                    case BarcodeType.ITF:
                    case BarcodeType.MacroMicroPDF:
                    case BarcodeType.MacroPDF417:
                    case BarcodeType.MacroQRCode:
                    case BarcodeType.MicroPDF_CCA:
                    case BarcodeType.MultipacketFormat:
                    case BarcodeType.N2of5:
                    case BarcodeType.NW7:
                    case BarcodeType.OCRB:
                    case BarcodeType.FNC3:
                    case BarcodeType.Postal_Canadian:
                    case BarcodeType.Postal_Dutch:
                    case BarcodeType.Postal4i:
                    case BarcodeType.Postbar_CA:
                    case BarcodeType.UPCA_2:
                    case BarcodeType.UPCA_5:
                    case BarcodeType.UPCE_2:
                    case BarcodeType.UPCE_5:
                        break;
                }
            }
            catch (Exception)
            {

                // Any exception from Write is logged here and reported as false. Each list
                // overload then discards its whole buffer and returns null.
                ATLog.e(TAG, "ERROR. getBytes([{0}]) - Failed to convert barcode type to byte array", EnumExtension.toString(type));
                return false;
            }

            // Logged on every successful call, including calls for types that wrote nothing.
            ATLog.i(TAG, LEVEL, "INFO. getBytes([{0}])", EnumExtension.toString(type));

            return true;
        }

        /// <summary>
        /// Method that convert to barcode type from symbol type byte array
        /// </summary>
        /// <param name="reader">byte array</param>
        /// <returns>barcode type</returns>
        protected BarcodeType getBarcodeType(ref BinaryReader reader)
        {
            // Stays Unknown when the first byte is unmatched, when a second or third byte is
            // unmatched, and when the stream ends in the middle of a code.
            BarcodeType name = BarcodeType.Unknown;

            try
            {
                // Consumes exactly one byte. For every single-byte case, decoding ends here.
                byte type = reader.ReadByte();

                // This numbering belongs to the configuration stream and differs from
                // getBarcodeType(byte). For example, 0x1 means UPCA here but Code39 there, so the
                // two tables must not be swapped.
                switch (type)
                {
                    case 0x0: name = BarcodeType.Code39; break;
                    case 0x1: name = BarcodeType.UPCA; break;
                    case 0x2: name = BarcodeType.UPCE; break;
                    case 0x3: name = BarcodeType.EAN13; break;
                    case 0x4: name = BarcodeType.EAN8; break;
                    case 0x5: name = BarcodeType.D2of5; break;
                    case 0x6: name = BarcodeType.I2of5; break;
                    case 0x7: name = BarcodeType.Codabar; break;
                    case 0x8: name = BarcodeType.Code128; break;
                    case 0x9: name = BarcodeType.Code93; break;
                    case 0xA: name = BarcodeType.Code11; break;
                    case 0xB: name = BarcodeType.MSI; break;
                    case 0xC: name = BarcodeType.UPCE1; break;
                    case 0xD: name = BarcodeType.Trioptic; break;
                    case 0xE: name = BarcodeType.GS1_128; break;
                    case 0xF: name = BarcodeType.PDF417; break;
                    case 0x53: name = BarcodeType.Bookland; break;
                    case 0x54: name = BarcodeType.ISBT_128; break;
                    case 0x55: name = BarcodeType.CouponCode; break;
                    case 0x56: name = BarcodeType.Code32; break;
                    case 0x59: name = BarcodeType.Postnet_US; break;
                    case 0x5A: name = BarcodeType.Planet_US; break;
                    case 0x5B: name = BarcodeType.Postal_UK; break;
                    case 0xE3: name = BarcodeType.MicroPDF; break;
                    // The second byte is consumed even when it matches no case. Such a code leaves
                    // name as Unknown after the stream has advanced two bytes.
                    case 0xF0:
                        switch (reader.ReadByte())
                        {
                            case 0x22: name = BarcodeType.Postal_Japan; break;
                            case 0x23: name = BarcodeType.Postal_Australia; break;
                            case 0x24: name = BarcodeType.DataMatrix; break;
                            case 0x25: name = BarcodeType.QRCode; break;
                            case 0x26: name = BarcodeType.Maxicode; break;
                            case 0x46: name = BarcodeType.KixPost; break;
                            case 0x52: name = BarcodeType.GS1_14; break;
                            case 0x53: name = BarcodeType.GS1_Limited; break;
                            case 0x54: name = BarcodeType.GS1_Expanded; break;
                            case 0x55: name = BarcodeType.Composite_CCC; break;
                            case 0x56: name = BarcodeType.Composite_CCAB; break;
                            case 0x73: name = BarcodeType.TLC39; break;
                            case 0x98: name = BarcodeType.ChinaPost; break;
                        }
                        break;
                    // Same two-byte rule as the 0xF0 branch: an unmatched second byte still
                    // consumes it and yields Unknown.
                    case 0xF1:
                        switch (reader.ReadByte())
                        {
                            case 0x3D: name = BarcodeType.MicroQRCode; break;
                            case 0x3E: name = BarcodeType.AztecCode; break;
                            case 0x45: name = BarcodeType.KoreaPost; break;
                            case 0x50: name = BarcodeType.USPS_One_IntelMail; break;
                            case 0x63: name = BarcodeType.UPUFICSPostal; break;
                            case 0x69: name = BarcodeType.ISSN; break;
                            case 0x6A: name = BarcodeType.M2of5; break;
                        }
                        break;
                    // The third byte is read only when the second byte equals 0x04. Any other
                    // second byte leaves the stream two bytes further on with name still Unknown.
                    case 0xF8:
                        if (reader.ReadByte() == 0x04)
                        {
                            if (reader.ReadByte() == 0x8F)
                            {
                                name = BarcodeType.HanXin;
                            }
                        }
                        break;

                }
            }
            catch (IOException)
            {
                // ReadByte at the end of the stream throws EndOfStreamException, which is an
                // IOException, so a code cut short at the end of the data is returned as Unknown.
                ATLog.e(TAG, "ERROR. getBarcodeType() - Failed to convert byte array to barcode type");
                return BarcodeType.Unknown;
            }

            ATLog.i(TAG, LEVEL, "INFO. getBarcodeType() - [{0}]", EnumExtension.toString(name));

            return name;
        }

        /// <summary>
        /// Method that convert to symbol type from barcode type byte
        /// </summary>
        /// <param name="type">barcode type</param>
        /// <returns>symbol type</returns>
        protected BarcodeType getBarcodeType(byte type)
        {
            // Maps the numeric code of a decoded scan, as used by onReadBarcode. This table is
            // separate from the configuration codes above. Any unlisted value returns NoRead, not
            // Unknown. Several results here, such as StateUS, Signature or RFIDRaw, have no
            // configuration code in getBytes(type).
            switch (type)
            {
                case 0x1: return BarcodeType.Code39;
                case 0x2: return BarcodeType.Codabar;
                case 0x3: return BarcodeType.Code128;
                case 0x4: return BarcodeType.D2of5;
                case 0x5: return BarcodeType.IATA;
                case 0x6: return BarcodeType.ITF;
                case 0x7: return BarcodeType.Code93;
                case 0x8: return BarcodeType.UPCA;
                case 0xA: return BarcodeType.EAN8;
                case 0xB: return BarcodeType.EAN13;
                case 0xC: return BarcodeType.Code11;
                case 0xD: return BarcodeType.Code49;
                case 0xE: return BarcodeType.MSI;
                case 0xF: return BarcodeType.GS1_128;
                case 0x10: return BarcodeType.UPCE1;
                case 0x11: return BarcodeType.PDF417;
                case 0x12: return BarcodeType.Code16K;
                case 0x13: return BarcodeType.Code39FullASCII;
                case 0x14: return BarcodeType.UPCE;
                case 0x15: return BarcodeType.Trioptic;
                case 0x16: return BarcodeType.Bookland;
                case 0x17: return BarcodeType.CouponCode;
                case 0x18: return BarcodeType.NW7;
                case 0x19: return BarcodeType.ISBT_128;
                case 0x1A: return BarcodeType.MicroPDF;
                case 0x1B: return BarcodeType.DataMatrix;
                case 0x1C: return BarcodeType.QRCode;
                case 0x1D: return BarcodeType.MicroPDF_CCA;
                case 0x1E: return BarcodeType.Postnet_US;
                case 0x1F: return BarcodeType.Planet_US;
                case 0x20: return BarcodeType.Code32;
                case 0x21: return BarcodeType.ISBT_128Concat;
                case 0x22: return BarcodeType.Postal_Japan;
                case 0x23: return BarcodeType.Postal_Australia;
                case 0x24: return BarcodeType.Postal_Dutch;
                case 0x25: return BarcodeType.Maxicode;
                case 0x26: return BarcodeType.Postbar_CA;
                case 0x27: return BarcodeType.Postal_UK;
                case 0x28: return BarcodeType.MacroPDF417;
                case 0x29: return BarcodeType.MacroQRCode;
                case 0x2C: return BarcodeType.MicroQRCode;
                case 0x2D: return BarcodeType.AztecCode;
                case 0x2E: return BarcodeType.AztecRuneCode;
                case 0x2F: return BarcodeType.FrenchLottery;
                case 0x30: return BarcodeType.GS1_14;
                case 0x31: return BarcodeType.GS1_Limited;
                case 0x32: return BarcodeType.GS1_Expanded;
                case 0x33: return BarcodeType.FNC3;
                case 0x34: return BarcodeType.StateUS;
                case 0x35: return BarcodeType.StateUS4;
                case 0x36: return BarcodeType.ISSN;
                case 0x37: return BarcodeType.ScanletWebcode;
                case 0x38: return BarcodeType.CueCATCode;
                case 0x39: return BarcodeType.M2of5;
                case 0x48: return BarcodeType.UPCA_2;
                case 0x49: return BarcodeType.UPCE_2;
                case 0x4A: return BarcodeType.EAN8_2;
                case 0x4B: return BarcodeType.EAN13_2;
                case 0x50: return BarcodeType.UPCE1_2;
                case 0x51: return BarcodeType.Composite_CCA_GS1128;
                case 0x52: return BarcodeType.Composite_CCA_EAN13;
                case 0x53: return BarcodeType.Composite_CCA_EAN8;
                case 0x54: return BarcodeType.Composite_CCA_GS1Expanded;
                case 0x55: return BarcodeType.Composite_CCA_GS1Limited;
                case 0x56: return BarcodeType.Composite_CCA_GS1;
                case 0x57: return BarcodeType.Composite_CCA_UPCA;
                case 0x58: return BarcodeType.Composite_CCA_UPCE;
                case 0x59: return BarcodeType.Composite_CCC_GS1128;
                case 0x5A: return BarcodeType.TLC39;
                case 0x61: return BarcodeType.Composite_CCB_GS1128;
                case 0x62: return BarcodeType.Composite_CCB_EAN13;
                case 0x63: return BarcodeType.Composite_CCB_EAN8;
                case 0x64: return BarcodeType.Composite_CCB_GS1Expanded;
                case 0x65: return BarcodeType.Composite_CCB_GS1Limited;
                case 0x66: return BarcodeType.Composite_CCB_GS1;
                case 0x67: return BarcodeType.Composite_CCB_UPCA;
                case 0x68: return BarcodeType.Composite_CCB_UPCE;
                case 0x69: return BarcodeType.Signature;
                case 0x72: return BarcodeType.ChinaPost;
                case 0x73: return BarcodeType.KoreaPost;
                case 0x88: return BarcodeType.UPCA_5;
                case 0x89: return BarcodeType.UPCE_5;
                case 0x8A: return BarcodeType.EAN8_5;
                case 0x8B: return BarcodeType.EAN13_5;
                case 0x90: return BarcodeType.UPCE1_5;
                case 0x99: return BarcodeType.MultipacketFormat;
                case 0x9A: return BarcodeType.MacroMicroPDF;
                case 0xA0: return BarcodeType.OCRB;
                case 0xB4: return BarcodeType.RSS_ExpandedCoupon;
                case 0xB7: return BarcodeType.HanXin;
                case 0xC1: return BarcodeType.GS1_Datamatrix;
                case 0xC2: return BarcodeType.GS1_QR;
                case 0xE0: return BarcodeType.RFIDRaw;
                case 0xE1: return BarcodeType.RFIDURI;
                default: return BarcodeType.NoRead;
            }
        }

        /// <summary>
        /// Method that return byte data for set to reader
        /// </summary>
        /// <param name="names">symbol type array</param>
        /// <param name="start">start index</param>
        /// <param name="end">end index</param>
        /// <returns>byte array</returns>
        protected sealed override byte[] getBytes(BarcodeType[] names, int start, int end)
        {
            // Encodes only the type codes, with no enable bytes, for names[start] up to but not
            // including names[end].
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            BinaryReader reader = null;

            byte[] data = null;

            // end is exclusive. For example, start 2 and end 5 encodes names[2], names[3] and
            // names[4]. The loop sits outside any try, so an end beyond names.Length throws
            // IndexOutOfRangeException out of this method.
            for (int i = start; i < end; i++)
            {
                // One failed type aborts the whole call with null; no partial array is returned.
                if (!getBytes(names[i], ref bw))
                {

                    ATLog.e(TAG, "ERROR. getBytes({0}, {1}, {2}) - Failed to convert barcode type [{3}, {4}]", names.Length, start, end, names[i], i);
                    return null;
                }
            }

            try
            {
                // Flush pushes buffered bytes into the MemoryStream, and Seek rewinds it. Without
                // the rewind, the ReadBytes below would start at the end of the stream and return
                // an empty array.
                bw.Flush();
                bw.Seek(0, SeekOrigin.Begin);
            }
            catch (IOException)
            {

                ATLog.e(TAG, "ERROR. getBytes({0}, {1}, {2}) - Failed to flush barcode type", names.Length, start, end);
                return null;
            }

            // The reader wraps the same MemoryStream the writer filled, so it reads back exactly
            // the bytes written above.
            reader = new BinaryReader(bw.BaseStream);
            try
            {
                // Reads the full stream length from position zero, which yields the whole encoded
                // buffer. For example, [UPCA, QRCode] gives 01 F0 25.
                data = reader.ReadBytes((int)ms.Length);
            }
            catch (Exception)
            {

                ATLog.e(TAG, "ERROR. getBytes({0}) - ReadBytes from memoryStream", ms.Length);
                return null;
            }


            // All three objects wrap the same MemoryStream. Closing the reader first already
            // closes that stream, and the later Close and Dispose calls on the closed stream do
            // not throw.
            reader.Close();
            bw.Close();
            ms.Close();
            ms.Dispose();

            reader = null;
            bw = null;
            ms = null;


            // The dump of the final bytes lets a logged configuration be compared against what the
            // parser expects.
            ATLog.i(TAG, LEVEL, "INFO. getBytes({0}, {1}, {2}) - [{3}]", names.Length, start, end, Dump.dump(data));

            return data;
        }

        /// <summary>
        /// Method that return byte data for set to reader
        /// </summary>
        /// <param name="names">symbol type list</param>
        /// <param name="enabled">symbol type enabled list</param>
        /// <param name="start">start index</param>
        /// <param name="end">end index</param>
        /// <returns>byte array</returns>
        protected sealed override byte[] getBytes(BarcodeType[] names, bool[] enabled, int start, int end)
        {
            // Encodes each written code followed by one enable byte taken from enabled[i], which
            // must hold at least end entries. For example, names [UPCA, EAN13_2, QRCode] with
            // enabled [true, false, true] gives 01 01 F0 25 01: EAN13_2 has no code, so it adds
            // nothing at all.
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            BinaryReader reader = null;

            byte[] data = null;

            for (int i = start; i < end; i++)
            {
                // The stream position is recorded before the call so the check below can tell
                // whether any code bytes were written.
                long pos = bw.BaseStream.Position;
                if (!getBytes(names[i], ref bw))
                {
                    ATLog.e(TAG, "ERROR. getBytes({0}, {1}, {2}) - Failed to convert barcode type [{3}, {4}]", names.Length, start, end, names[i], i);
                    return null;
                }

                // Adds the enable byte only after a code that was actually written, so every code
                // in the output is followed by exactly one flag. getSymbolState relies on that
                // layout.
                if (bw.BaseStream.Position != pos)
                    bw.Write(Convert.ToByte(enabled[i] ? 1 : 0));
            }

            try
            {
                bw.Flush();
                // Same rewind as the other overloads; it is required so ReadBytes starts at the
                // first encoded byte.
                bw.Seek(0, SeekOrigin.Begin);
            }
            catch (IOException)
            {
                ATLog.e(TAG, "ERROR. getBytes({0}, {1}, {2}) - Failed to flush barcode type", names.Length, start, end);
                return null;
            }

            reader = new BinaryReader(bw.BaseStream);
            try
            {
                data = reader.ReadBytes((int)ms.Length);
            }
            catch (Exception)
            {

                ATLog.e(TAG, "ERROR. getBytes({0}) - ReadBytes from memoryStream", ms.Length);
                return null;
            }


            reader.Close();
            bw.Close();
            ms.Close();
            ms.Dispose();

            reader = null;
            bw = null;
            ms = null;

            ATLog.i(TAG, LEVEL, "INFO. getBytes({0}, {1}, {2}) - [{3}]", names.Length, start, end, Dump.dump(data));

            return data;
        }

        /// <summary>
        /// Method that return byte data for set to reader
        /// </summary>
        /// <param name="names">symbol type array</param>
        /// <param name="enabled">symbol type enabled true</param>
        /// <param name="start">start index</param>
        /// <param name="end">end index</param>
        /// <returns>byte array</returns>
        protected sealed override byte[] getBytes(BarcodeType[] names, bool enabled, int start, int end)
        {
            // Same layout as the per-entry overload, except that the single enabled flag is used
            // for every written code. For example, [UPCA, QRCode] with false gives 01 00 F0 25 00.
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            BinaryReader reader = null;

            byte[] data = null;

            // The range is end-exclusive and unchecked, as in the other overloads.
            for (int i = start; i < end; i++)
            {
                long pos = bw.BaseStream.Position;
                if (!getBytes(names[i], ref bw))
                {

                    ATLog.e(TAG, "ERROR. getBytes({0}, {1}, {2}) - Failed to convert barcode type [{3}, {4}]", names.Length, start, end, names[i], i);
                    return null;
                }

                // Every type written in the range gets the same state byte.
                if (bw.BaseStream.Position != pos)
                    bw.Write(Convert.ToByte(enabled ? 1 : 0));

            }

            try
            {
                bw.Flush();
                bw.Seek(0, SeekOrigin.Begin);
            }
            catch (IOException)
            {

                ATLog.e(TAG, "ERROR. getBytes({0}, {1}, {2}) - Failed to flush barcode type", names.Length, start, end);
                return null;
            }

            reader = new BinaryReader(bw.BaseStream);
            try
            {
                data = reader.ReadBytes((int)ms.Length);
            }
            catch (Exception)
            {

                ATLog.e(TAG, "ERROR. getBytes({0}) - ReadBytes from memoryStream", ms.Length);
                return null;
            }


            reader.Close();
            bw.Close();
            ms.Close();
            ms.Dispose();

            reader = null;
            bw = null;
            ms = null;

            ATLog.i(TAG, LEVEL, "INFO. getBytes({0}, {1}, {2}) - [{3}]", names.Length, start, end, Dump.dump(data));

            return data;
        }

        /// <summary>
        /// Method that return byte data for set to reader
        /// </summary>
        /// <param name="list">symbol stat list</param>
        /// <param name="start">start index</param>
        /// <param name="end">end index</param>
        /// <returns>byte array</returns>
        protected sealed override byte[] getBytes(SymbolStateList list, int start, int end)
        {
            // Takes each type from list.getType(i) and its enable byte from list.getUsed(i). The
            // range is end-exclusive, and list.getCount() appears only in log text, so the caller
            // must keep end within the list.
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            BinaryReader reader = null;

            byte[] data = null;

            for (int i = start; i < end; i++)
            {
                long pos = bw.BaseStream.Position;
                // A failure here returns null and drops everything encoded so far for this call.
                if (!getBytes(list.getType(i), ref bw))
                {
                    ATLog.e(TAG, "ERROR. getBytes({0}, {1}, {2}) - Failed to convert symbol state list [{3}, {4}]", list.getCount(), start, end, list.getType(i), i);
                    return null;
                }

                // As in the array overloads, types that wrote no code get no used byte, so the
                // output stays a sequence of code-plus-flag pairs.
                if (bw.BaseStream.Position != pos)
                    bw.Write(Convert.ToByte(list.getUsed(i) ? 1 : 0));
            }

            try
            {
                bw.Flush();
                // The rewind before reading back is needed here as well.
                bw.Seek(0, SeekOrigin.Begin);
            }
            catch (IOException)
            {

                ATLog.e(TAG, "ERROR. getBytes({0}, {1}, {2}) - Failed to flush symbol state list", list.getCount(), start, end);
                return null;
            }

            reader = new BinaryReader(bw.BaseStream);
            try
            {
                data = reader.ReadBytes((int)ms.Length);
            }
            catch (Exception)
            {

                ATLog.e(TAG, "ERROR. getBytes({0}) - ReadBytes from memoryStream", ms.Length);
                return null;
            }


            reader.Close();
            bw.Close();
            ms.Close();
            ms.Dispose();

            reader = null;
            bw = null;
            ms = null;

            ATLog.i(TAG, LEVEL, "INFO. getBytes({0}, {1}, {2}) - [{3}]", list.getCount(), start, end, Dump.dump(data));

            return data;
        }

        /// <summary>
        /// Method that return symbol state list from byte data
        /// </summary>
        /// <param name="data">byte data</param>
        /// <returns>symbol state list</returns>
        protected sealed override SymbolStateList getSymbolState(byte[] data)
        {
            // Reverses the code-plus-flag layout written by the list overloads and collects the
            // recognized entries in their stream order.
            BarcodeType type;
            SymbolStateList result = new SymbolStateList();

            // The stream wraps the caller's array directly. A null data argument fails in the
            // MemoryStream constructor, outside the try below.
            MemoryStream ms = new MemoryStream(data);
            BinaryReader reader = new BinaryReader(ms);

            try
            {
                // Every pass consumes at least one byte, so the loop ends once the whole array has
                // been read or a read throws.
                while (reader.BaseStream.Position != reader.BaseStream.Length)
                {
                    type = getBarcodeType(ref reader);

                    // For an Unknown type, no flag byte is read, so the next pass treats the byte
                    // that follows as the start of a new code. A result whose underlying value is
                    // zero is skipped the same way.
                    if (type != BarcodeType.Unknown && (int)type != 0)
                    {
                        // Any nonzero flag counts as enabled. For example, 01 01 F0 25 00 yields
                        // UPCA true and QRCode false.
                        result.add(type, reader.ReadByte() > 0);
                    }
                }
            }
            catch (IOException)
            {
                ATLog.e(TAG, "ERROR. getSymbolState([{0}]) - Failed to convert symbol state list", Dump.dump(data));
                // A code at the very end with no flag byte after it makes ReadByte throw. The
                // entries parsed so far are then returned rather than an empty list.
                return result;
            }

            reader.Close();
            ms.Close();
            ms.Dispose();
            reader = null;
            ms = null;

            // Logs the input dump together with the number of entries recovered.
            ATLog.i(TAG, LEVEL, "INFO. getSymbolState([{0}]) - [{1}]", Dump.dump(data), result.getCount());

            return result;
        }

        /// <summary>
        /// Listener callback for a decoded scan. code is narrowed to a byte, which in C#'s default
        /// unchecked context keeps only the low eight bits; for example, 0x108 becomes 0x08, which
        /// maps to UPCA. The parameters argument is not used.
        /// </summary>
        public void onReadBarcode(int code, string data, object parameters)
        {
            BarcodeType bt = getBarcodeType((byte)code);

            string prefix = "";
            string barcodeData = "";

            // The number of leading characters treated as a prefix depends on the mapped type. An
            // unrecognized code maps to NoRead and goes through the default branch.
            switch (bt)
            {
                case BarcodeType.StateUS:
                case BarcodeType.StateUS4:
                case BarcodeType.DataMatrix:
                case BarcodeType.GS1_Datamatrix:
                case BarcodeType.GS1_QR:
                case BarcodeType.HanXin:
                case BarcodeType.Maxicode:
                case BarcodeType.MicroQRCode:
                case BarcodeType.Planet_US:
                case BarcodeType.Postal_Australia:
                case BarcodeType.Postal_Dutch:
                case BarcodeType.Postal_Japan:
                case BarcodeType.Postal_UK:
                case BarcodeType.Postbar_CA:
                case BarcodeType.Postnet_US:
                case BarcodeType.QRCode:
                case BarcodeType.Signature:
                    // Splits off three characters. For example, QRCode with data "abcHELLO" gives
                    // prefix "abc" and data "HELLO". Data shorter than three characters makes
                    // Substring throw ArgumentOutOfRangeException out of this callback.
                    prefix = data.Substring(0, 3);
                    barcodeData = data.Substring(3);
                    break;
                case BarcodeType.MultipacketFormat:
                case BarcodeType.FNC3:
                    // These two types keep the whole string as data, with an empty prefix.
                    prefix = "";
                    barcodeData = data;
                    break;
                default:
                    // Splits off one character, so "xDATA" gives "x" and "DATA". Empty data makes
                    // Substring(0, 1) throw, and null data throws before any branch is taken.
                    prefix = data.Substring(0, 1);
                    barcodeData = data.Substring(1);
                    break;
            }

            // Listeners receive the mapped type, the prefix and the remaining text, with null as
            // the final argument instead of the incoming parameters.
            mListeners.generateBarcodeReadData(this, bt, prefix, barcodeData, null);

            // Logged only after the listeners have been notified, so an exception thrown by a
            // listener skips this line.
            ATLog.i(TAG, LEVEL, "INFO. onReadBarcode({0:X2}, [{1}])", code, data);
        }
    }
}
