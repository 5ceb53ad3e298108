/*
 * Converts scanner parameters between named settings and the byte layout of a parameter stream, in
 * both directions. GetBytes(ParamName) maps a name to one, two or three code bytes,
 * GetBytes(ParamValue) appends one or two value bytes to those codes, and GetBytes(ParamName[])
 * joins bare codes with no values. GetParamList goes the other way: it walks a byte dump one entry
 * at a time, matches the same code layouts with nested switches, steps over entries it does not
 * know, and adds each known name and value to a ParamValueList. The encode table and the decode
 * switches share no data, so the two must agree by hand on codes, prefix widths and value widths.
 * GetTypeLength is a separate lookup from an int id to 0, 1 or 3.
 */
using System;
using System.Collections.Generic;

namespace com.draderio.lib.module.barcode.ssi.param
{
    /// <summary>
    /// The class has no fields, only static methods, so each call works from its arguments alone
    /// and calls do not affect one another.
    /// </summary>
    public sealed class ParamHelper
    {
        #region Public Methods

        /// <summary>
        /// Returns the code bytes the engine uses for a parameter. Most codes are one byte. The
        /// prefixes 0xF0, 0xF1 and 0xF2 add one more byte, and 0xF4 and 0xF8 add two more. Any new
        /// entry must also be added to GetParamList, or dumps containing it will be skipped there.
        /// Names with no entry return null.
        /// </summary>
        public static byte[] GetBytes(ParamName name)
        {
            // Every case builds a new array, so a caller may change the returned bytes without
            // changing what later calls return.
            switch (name)
            {
                // Codes 0x00 to 0x1F run with no gaps, 32 entries in a row. GetParamList lists
                // them in the same order as decimal 0 to 31, so for example 0x0A here is case 10
                // there, both Code11.
                case ParamName.Code39:
                    return new byte[] { 0x00 };

                case ParamName.UPCA:
                    return new byte[] { 0x01 };

                case ParamName.UPCE:
                    return new byte[] { 0x02 };

                case ParamName.EAN13:
                    return new byte[] { 0x03 };

                case ParamName.EAN8:
                    return new byte[] { 0x04 };

                case ParamName.D2of5:
                    return new byte[] { 0x05 };

                case ParamName.I2of5:
                    return new byte[] { 0x06 };

                case ParamName.Codabar:
                    return new byte[] { 0x07 };

                case ParamName.Code128:
                    return new byte[] { 0x08 };

                case ParamName.Code93:
                    return new byte[] { 0x09 };

                case ParamName.Code11:
                    return new byte[] { 0x0A };

                case ParamName.MSI:
                    return new byte[] { 0x0B };

                case ParamName.UPCE1:
                    return new byte[] { 0x0C };

                case ParamName.TriopticCode39:
                    return new byte[] { 0x0D };

                case ParamName.GS1128:
                    return new byte[] { 0x0E };

                case ParamName.PDF417:
                    return new byte[] { 0x0F };

                case ParamName.DecodeUPCEANSupply:
                    return new byte[] { 0x10 };

                case ParamName.Code39FullASCIIConversion:
                    return new byte[] { 0x11 };

                case ParamName.Code39Length1:
                    return new byte[] { 0x12 };

                case ParamName.Code39Length2:
                    return new byte[] { 0x13 };

                case ParamName.D2of5Length1:
                    return new byte[] { 0x14 };

                case ParamName.D2of5Length2:
                    return new byte[] { 0x15 };

                case ParamName.I2of5Length1:
                    return new byte[] { 0x16 };

                case ParamName.I2of5Length2:
                    return new byte[] { 0x17 };

                case ParamName.CodabarLength1:
                    return new byte[] { 0x18 };

                case ParamName.CodabarLength2:
                    return new byte[] { 0x19 };

                case ParamName.Code93Length1:
                    return new byte[] { 0x1A };

                case ParamName.Code93Length2:
                    return new byte[] { 0x1B };

                case ParamName.Code11Length1:
                    return new byte[] { 0x1C };

                case ParamName.Code11Length2:
                    return new byte[] { 0x1D };

                case ParamName.MSILength1:
                    return new byte[] { 0x1E };

                case ParamName.MSILength2:
                    return new byte[] { 0x1F };

                // 0x20 and 0x21 have no name. If a dump starts an entry with 32 or 33,
                // GetParamList treats it as an unknown one-byte code and skips it together with
                // its value byte.
                case ParamName.UPCAPreamble:
                    return new byte[] { 0x22 };

                case ParamName.UPCEPreamble:
                    return new byte[] { 0x23 };

                case ParamName.UPCE1Preamble:
                    return new byte[] { 0x24 };

                case ParamName.ConvertUPCEtoA:
                    return new byte[] { 0x25 };

                case ParamName.ConvertUPCE1toA:
                    return new byte[] { 0x26 };

                case ParamName.EAN8Extend:
                    return new byte[] { 0x27 };

                // The check-digit codes 0x28 to 0x2F are read back as decimal 40 to 47. For
                // example, TransmitCode39CheckDigit is 0x2B, which is case 43 in GetParamList.
                case ParamName.TransmitUPCACheckDigit:
                    return new byte[] { 0x28 };

                case ParamName.TransmitUPCECheckDigit:
                    return new byte[] { 0x29 };

                case ParamName.TransmitUPCE1CheckDigit:
                    return new byte[] { 0x2A };

                case ParamName.TransmitCode39CheckDigit:
                    return new byte[] { 0x2B };

                case ParamName.TransmitI2of5CheckDigit:
                    return new byte[] { 0x2C };

                case ParamName.TransmitCodeIDCharacter:
                    return new byte[] { 0x2D };

                case ParamName.TransmitMSICheckDigit:
                    return new byte[] { 0x2E };

                case ParamName.TransmitCode11CheckDigit:
                    return new byte[] { 0x2F };

                case ParamName.Code39CheckDigitVerification:
                    return new byte[] { 0x30 };

                case ParamName.I2of5CheckDigitVerification:
                    return new byte[] { 0x31 };

                case ParamName.MSICheckDigit:
                    return new byte[] { 0x32 };

                case ParamName.MSICheckDigitAlgorithm:
                    return new byte[] { 0x33 };

                case ParamName.Code11CheckDigitVerification:
                    return new byte[] { 0x34 };

                // 0x35 has no name, so 53 in a dump is skipped like any unknown single-byte code.
                // The next mapped code, 0x36, appears as 54 in GetParamList.
                case ParamName.CLSIEditing:
                    return new byte[] { 0x36 };

                case ParamName.NOTISEditing:
                    return new byte[] { 0x37 };

                case ParamName.BeepAfterGoodDecode:
                    return new byte[] { 0x38 };

                // From here the single-byte codes are sparse. Each hex value must match its
                // decimal case in GetParamList: 0x43 is 67, 0x4D is 77 and 0x4E is 78.
                case ParamName.BiDirectionalRedundancy:
                    return new byte[] { 0x43 };

                case ParamName.SecurityLevel:
                    return new byte[] { 0x4D };

                case ParamName.RedundancyLevel:
                    return new byte[] { 0x4E };

                case ParamName.UPCEANSupplyRedundancy:
                    return new byte[] { 0x50 };

                case ParamName.ConvertI2of5toEAN13:
                    return new byte[] { 0x52 };

                case ParamName.BooklandEAN:
                    return new byte[] { 0x53 };

                case ParamName.ISBT128:
                    return new byte[] { 0x54 };

                case ParamName.UCCCouponExtendCode:
                    return new byte[] { 0x55 };

                case ParamName.ConvertCode39toCode32:
                    return new byte[] { 0x56 };

                case ParamName.USPostnet:
                    return new byte[] { 0x59 };

                case ParamName.USPlanet:
                    return new byte[] { 0x5A };

                case ParamName.UKPostal:
                    return new byte[] { 0x5B };

                case ParamName.TransmitNoRead:
                    return new byte[] { 0x5E };

                case ParamName.TransmitUSPostalCheckDigit:
                    return new byte[] { 0x5F };

                case ParamName.TransmitUKPostalCheckDigit:
                    return new byte[] { 0x60 };

                case ParamName.SSISuffix1:
                    return new byte[] { 0x68 };

                case ParamName.SSIPrefix:
                    return new byte[] { 0x69 };

                case ParamName.SSISuffix2:
                    return new byte[] { 0x6A };

                case ParamName.BufferCode39:
                    return new byte[] { 0x71 };

                case ParamName.Code128Emul:
                    return new byte[] { 0x7B };

                // Codes of 0x80 and above are still one byte. GetParamList switches on an unsigned
                // byte, so 0x80 arrives there as 128 and never as a negative number.
                case ParamName.PowerMode:
                    return new byte[] { 0x80 };

                case ParamName.DecodeSessionTimeout:
                    return new byte[] { 0x88 };

                case ParamName.TimeoutBetweenDecodesSameSymbol:
                    return new byte[] { 0x89 };

                case ParamName.TriggerModes:
                    return new byte[] { 0x8A };

                case ParamName.BeeperVolume:
                    return new byte[] { 0x8C };

                case ParamName.TimeoutBetweenDecodesDifferentSymbols:
                    return new byte[] { 0x90 };

                case ParamName.BeeperTone:
                    return new byte[] { 0x91 };

                case ParamName.TimeDelaytoLowPowerMode:
                    return new byte[] { 0x92 };

                case ParamName.CheckParity:
                    return new byte[] { 0x97 };

                case ParamName.HostRTSLineState:
                    return new byte[] { 0x9A };

                case ParamName.HostSerialResponseTimeout:
                    return new byte[] { 0x9B };

                case ParamName.BaudRate:
                    return new byte[] { 0x9C };

                case ParamName.StopBits:
                    return new byte[] { 0x9D };

                case ParamName.Parity:
                    return new byte[] { 0x9E };

                case ParamName.SoftwareHandshaking:
                    return new byte[] { 0x9F };

                // 0xB8 appears here as a one-byte code (184 in GetParamList) and again as the
                // third byte of Code128ReducedQuietZone under 0xF8 0x04. Only its position in the
                // dump tells the two apart.
                case ParamName.TransmitMacroPDFControlHeader:
                    return new byte[] { 0xB8 };

                case ParamName.MacroPDFTransmit:
                    return new byte[] { 0xBC };

                case ParamName.Code128Length1:
                    return new byte[] { 0xD1 };

                case ParamName.Code128Length2:
                    return new byte[] { 0xD2 };

                case ParamName.ISBTConcatenationRedundancy:
                    return new byte[] { 0xDF };

                case ParamName.MicroPDF417:
                    return new byte[] { 0xE3 };

                case ParamName.Code32Prefix:
                    return new byte[] { 0xE7 };

                case ParamName.EscapedChar:
                    return new byte[] { 0xE9 };

                case ParamName.ScanDataTransmissionFormat:
                    return new byte[] { 0xEB };

                case ParamName.ParameterScanning:
                    return new byte[] { 0xEC };

                case ParamName.DecodeDataPacketFormat:
                    return new byte[] { 0xEE };

                // 0xEF is the highest one-byte code. 0xF0, 0xF1, 0xF2, 0xF4 and 0xF8 are used as
                // prefixes below. 0xF3 and 0xF5 to 0xF7 have no entry, and GetParamList skips them
                // as unknown one-byte codes with a one-byte value.
                case ParamName.HostCharacterTimeout:
                    return new byte[] { 0xEF };

                // From here on, codes carry a prefix byte. GetParamList relies on each prefix
                // value to know how many code bytes follow.
                case ParamName.DecodeEvent:
                    // Under prefix 0xF0 the second byte picks the setting. In a dump, DecodeEvent
                    // with value 1 reads 240, 0, 1, which GetParamList decodes as prefix, selector
                    // and value.
                    return new byte[] { 0xF0, 0x00 };

                case ParamName.BootUpEvent:
                    return new byte[] { 0xF0, 0x02 };

                case ParamName.ParameterEvent:
                    return new byte[] { 0xF0, 0x03 };

                case ParamName.JapanPostal:
                    return new byte[] { 0xF0, 0x22 };

                case ParamName.AustraliaPost:
                    return new byte[] { 0xF0, 0x23 };

                // The second byte is written in hex here and in decimal under case 240 in
                // GetParamList. DataMatrix is 0x24 here and 36 there.
                case ParamName.DataMatrix:
                    return new byte[] { 0xF0, 0x24 };

                case ParamName.QRCode:
                    return new byte[] { 0xF0, 0x25 };

                case ParamName.Maxicode:
                    return new byte[] { 0xF0, 0x26 };

                case ParamName.DecodingAutoexposure:
                    return new byte[] { 0xF0, 0x29 };

                case ParamName.DecodingIllumination:
                    return new byte[] { 0xF0, 0x2A };

                case ParamName.JPEGImageOptions:
                    return new byte[] { 0xF0, 0x2B };

                case ParamName.SnapshotAimingPattern:
                    return new byte[] { 0xF0, 0x2C };

                case ParamName.ImageCropping:
                    return new byte[] { 0xF0, 0x2D };

                case ParamName.ImageResolution:
                    return new byte[] { 0xF0, 0x2E };

                case ParamName.BitsPerPixel:
                    return new byte[] { 0xF0, 0x2F };

                case ParamName.ImageFileFormatSelection:
                    return new byte[] { 0xF0, 0x30 };

                case ParamName.JPEGQualityValue:
                    return new byte[] { 0xF0, 0x31 };

                case ParamName.DecodeAimingPattern:
                    return new byte[] { 0xF0, 0x32 };

                case ParamName.SnapshotModeTimeout:
                    return new byte[] { 0xF0, 0x43 };

                case ParamName.VideoViewFinder:
                    return new byte[] { 0xF0, 0x44 };

                case ParamName.NetherlandsKIXCode:
                    return new byte[] { 0xF0, 0x46 };

                case ParamName.TargetVideoFrameSize:
                    return new byte[] { 0xF0, 0x48 };

                case ParamName.VideoViewFinderImageSize:
                    return new byte[] { 0xF0, 0x49 };

                case ParamName.MultipacketOption:
                    return new byte[] { 0xF0, 0x4E };

                case ParamName.InterpacketDelay:
                    return new byte[] { 0xF0, 0x4F };

                case ParamName.GS1Databar:
                    return new byte[] { 0xF0, 0x52 };

                case ParamName.GS1DatabarLimited:
                    return new byte[] { 0xF0, 0x53 };

                case ParamName.GS1DatabarExpanded:
                    return new byte[] { 0xF0, 0x54 };

                case ParamName.CompositeCCC:
                    return new byte[] { 0xF0, 0x55 };

                case ParamName.CompositeCCAB:
                    return new byte[] { 0xF0, 0x56 };

                case ParamName.UPCCompositeMode:
                    return new byte[] { 0xF0, 0x58 };

                // 0x68 and 0x69 under 0xF0 are not the same settings as the single-byte codes 0x68
                // and 0x69. The prefix byte decides which table applies.
                case ParamName.ImageCaptureAutoexposure:
                    return new byte[] { 0xF0, 0x68 };

                case ParamName.ImageCaptureIllumination:
                    return new byte[] { 0xF0, 0x69 };

                case ParamName.CompositeTLC39:
                    return new byte[] { 0xF0, 0x73 };

                case ParamName.IntercharacterGapSize:
                    return new byte[] { 0xF0, 0x7D };

                case ParamName.ImageBrightness:
                    return new byte[] { 0xF0, 0x86 };

                case ParamName.ConvertGS1DatabarToUPCEAN:
                    return new byte[] { 0xF0, 0x8D };

                case ParamName.CompositeBeepMode:
                    return new byte[] { 0xF0, 0x8E };

                case ParamName.PicklistMode:
                    return new byte[] { 0xF0, 0x92 };

                case ParamName.C2of5:
                    return new byte[] { 0xF0, 0x98 };

                case ParamName.GS1128EmulMode:
                    return new byte[] { 0xF0, 0xAB };

                case ParamName.LEDIllumination:
                    return new byte[] { 0xF0, 0xAD };

                // Prefix 0xF1 reuses the same second-byte numbers with other meanings. For
                // example, 0x69 is ImageCaptureIllumination under 0xF0 but ISSNEAN under 0xF1, so
                // the prefix must always be kept with its second byte.
                case ParamName.Fuzzy1DProcessing:
                    return new byte[] { 0xF1, 0x02 };

                case ParamName.DecodeMirrorImages:
                    return new byte[] { 0xF1, 0x19 };

                case ParamName.ImageEnhancement:
                    return new byte[] { 0xF1, 0x34 };

                case ParamName.FixedGain:
                    return new byte[] { 0xF1, 0x38 };

                case ParamName.MicroQR:
                    return new byte[] { 0xF1, 0x3D };

                case ParamName.Aztec:
                    return new byte[] { 0xF1, 0x3E };

                case ParamName.BooklandISBNFormat:
                    return new byte[] { 0xF1, 0x40 };

                case ParamName.ISBTConcatenation:
                    return new byte[] { 0xF1, 0x41 };

                case ParamName.CheckISBTTable:
                    return new byte[] { 0xF1, 0x42 };

                case ParamName.K3of5:
                    return new byte[] { 0xF1, 0x45 };

                case ParamName.Inverse1D:
                    return new byte[] { 0xF1, 0x4A };

                case ParamName.QRInverse:
                    return new byte[] { 0xF1, 0x4B };

                case ParamName.DataMatrixInverse:
                    return new byte[] { 0xF1, 0x4C };

                case ParamName.AztecInverse:
                    return new byte[] { 0xF1, 0x4D };

                case ParamName.USPS4CB:
                    return new byte[] { 0xF1, 0x50 };

                case ParamName.PresentationModeFieldofView:
                    return new byte[] { 0xF1, 0x61 };

                case ParamName.UPUFICSPostal:
                    return new byte[] { 0xF1, 0x63 };

                case ParamName.ISSNEAN:
                    return new byte[] { 0xF1, 0x69 };

                // The M2of5 entries use 0x6A, 0x6B, 0x6C, 0x6E and 0x6F. 0x6D has no name, so a
                // dump entry 241, 109 falls to the skip branch of case 241.
                case ParamName.M2of5:
                    return new byte[] { 0xF1, 0x6A };

                case ParamName.M2of5Length1:
                    return new byte[] { 0xF1, 0x6B };

                case ParamName.M2of5Length2:
                    return new byte[] { 0xF1, 0x6C };

                case ParamName.M2of5CheckDigit:
                    return new byte[] { 0xF1, 0x6E };

                case ParamName.TransmitM2of5CheckDigit:
                    return new byte[] { 0xF1, 0x6F };

                case ParamName.MirroredImage:
                    return new byte[] { 0xF1, 0x70 };

                case ParamName.UserParameterPassThrough:
                    return new byte[] { 0xF1, 0x71 };

                case ParamName.BeeperDuration:
                    return new byte[] { 0xF1, 0x74 };

                case ParamName.ContinuousBarCodeRead:
                    return new byte[] { 0xF1, 0x89 };

                case ParamName.ImageEdgeSharpening:
                    return new byte[] { 0xF1, 0x98 };

                case ParamName.ImageRotation:
                    return new byte[] { 0xF1, 0x99 };

                case ParamName.ImageContrastEnhancement:
                    return new byte[] { 0xF1, 0x9A };

                case ParamName.VideoResolution:
                    return new byte[] { 0xF1, 0x9B };

                case ParamName.AimBrightness:
                    return new byte[] { 0xF1, 0x9C };

                case ParamName.IlluminationBrightness:
                    return new byte[] { 0xF1, 0x9D };

                // DecodeUPCEANSupplyAIMID (0xF1 0xA0) is not the same code as the single-byte
                // DecodeUPCEANSupply (0x10). GetParamList reaches the first only through case 241
                // and the second only through case 16.
                case ParamName.DecodeUPCEANSupplyAIMID:
                    return new byte[] { 0xF1, 0xA0 };

                case ParamName.FrameRate:
                    return new byte[] { 0xF1, 0xA2 };

                case ParamName.ValidateConcatenatedParameterBarCodes:
                    return new byte[] { 0xF1, 0xB4 };

                case ParamName.ImageFileMetaData:
                    return new byte[] { 0xF1, 0xB5 };

                case ParamName.MobilePhoneDisplayMode:
                    return new byte[] { 0xF1, 0xCC };

                case ParamName.AustraliaPostFormat:
                    return new byte[] { 0xF1, 0xCE };

                case ParamName.PDFPrioritization:
                    return new byte[] { 0xF1, 0xCF };

                case ParamName.SuppressPowerupBeeps:
                    return new byte[] { 0xF1, 0xD1 };

                case ParamName.UniqueBarCodeReporting:
                    return new byte[] { 0xF1, 0xD3 };

                case ParamName.GS1DatabarLimitedSecurityLevel:
                    return new byte[] { 0xF1, 0xD8 };

                case ParamName.CouponReport:
                    return new byte[] { 0xF1, 0xDA };

                case ParamName.DecodeLEDBehavior:
                    return new byte[] { 0xF1, 0xE8 };

                // Prefix 0xF2 has four entries. Its 0x2A is unrelated to 0xF0 0x2A
                // (DecodingIllumination), and GetParamList keeps them apart with separate case 240
                // and case 242 branches.
                case ParamName.LowLightMotionDetection:
                    return new byte[] { 0xF2, 0x2A };

                case ParamName.CodabarCharDetection:
                    return new byte[] { 0xF2, 0x57 };

                case ParamName.VisualDecodeIndicatorDecodeBlinks:
                    return new byte[] { 0xF2, 0x5B };

                case ParamName.VisualDecodeIndicatorDecodeBlinkDuration:
                    return new byte[] { 0xF2, 0x5C };

                // The 0xF4 codes are three bytes long, and GetParamList reads two value bytes
                // after them.
                case ParamName.BottomPixel:
                    // The second byte of each 0xF4 code is itself 0xF0, 0xF1 or 0xF2. GetParamList
                    // therefore nests a third switch under case 244 for each of them.
                    // GetBytes(ParamValue) looks only at the leading 0xF4 to choose a two-byte
                    // value.
                    return new byte[] { 0xF4, 0xF0, 0x3B };

                case ParamName.LeftPixel:
                    return new byte[] { 0xF4, 0xF0, 0x3C };

                case ParamName.RightPixel:
                    return new byte[] { 0xF4, 0xF0, 0x3D };

                case ParamName.TopPixel:
                    return new byte[] { 0xF4, 0xF0, 0x3E };

                // JPEGSizeValue is F4 F1 31, while JPEGQualityValue is F0 31. They share the last
                // byte but differ in prefix, so they decode to different names and take different
                // value widths.
                case ParamName.JPEGSizeValue:
                    return new byte[] { 0xF4, 0xF1, 0x31 };

                case ParamName.ExposureTime:
                    return new byte[] { 0xF4, 0xF1, 0x37 };

                case ParamName.UserProgrammableSupply1:
                    return new byte[] { 0xF4, 0xF1, 0x43 };

                case ParamName.UserProgrammableSupply2:
                    return new byte[] { 0xF4, 0xF1, 0x44 };

                case ParamName.PDFPrioritizationTimeout:
                    return new byte[] { 0xF4, 0xF1, 0xD0 };

                // The lock and unlock entries differ only in the third byte, 0x22 and 0x23, which
                // GetParamList reads as 34 and 35 under 244, 242.
                case ParamName.LockParameterScanning:
                    return new byte[] { 0xF4, 0xF2, 0x22 };

                case ParamName.UnlockParameterScanning:
                    return new byte[] { 0xF4, 0xF2, 0x23 };

                // The 0xF8 codes are three bytes long, but GetParamList reads only one value byte
                // after them.
                case ParamName.HanXin:
                    // The 0xF8 codes use only 0x04 or 0x05 as the second byte, and these are the
                    // only two sub-cases GetParamList handles under 248. Any other second byte is
                    // skipped there.
                    return new byte[] { 0xF8, 0x04, 0x8F };

                case ParamName.HanXinInverse:
                    return new byte[] { 0xF8, 0x04, 0x90 };

                case ParamName.Code128ReducedQuietZone:
                    return new byte[] { 0xF8, 0x04, 0xB8 };

                case ParamName.IgnoreCode128FNC4:
                    // IgnoreCode128FNC4 (0xE6) comes before 0xB9 and 0xBA in this list. The order
                    // of case labels does not change what a switch returns, so the entries can be
                    // listed in any order.
                    return new byte[] { 0xF8, 0x04, 0xE6 };

                case ParamName.Code39ReducedQuietZone:
                    return new byte[] { 0xF8, 0x04, 0xB9 };

                case ParamName.I2of5ReducedQuietZone:
                    return new byte[] { 0xF8, 0x04, 0xBA };

                // The leading underscore is part of the enum member's name. Its bytes are F8 05
                // 08, which GetParamList decodes through case 248, case 5, case 8.
                case ParamName._1DQuietZoneLevel:
                    return new byte[] { 0xF8, 0x05, 0x08 };

                case ParamName.UPCReducedQuietZone:
                    return new byte[] { 0xF8, 0x05, 0x09 };

                // The null returned here makes both of the other GetBytes overloads throw, so
                // callers must pass a mapped name.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Joins the code bytes of several names in the given order, with no values attached. An
        /// empty array gives an empty result. An unmapped name returns null, and AddRange then
        /// throws ArgumentNullException.
        /// </summary>
        public static byte[] GetBytes(ParamName[] names)
        {
            // The list grows as codes are added, so names with codes of different lengths can be
            // mixed. For example, { Code39, DataMatrix, HanXin } gives 00 F0 24 F8 04 8F.
            var codes = new List<byte>();

            // No value byte follows any code here, so this output is not in the code-then-value
            // layout that GetParamList reads. Passing it to GetParamList would read the next
            // code's first byte as a value.
            foreach (var item in names)
            {
                codes.AddRange(GetBytes(item));
            }

            // ToArray returns a new array. The caller owns it, and nothing keeps a reference to
            // the list.
            return codes.ToArray();
        }

        /// <summary>
        /// Builds one parameter setting as its code bytes followed by its value, one byte, or two
        /// bytes high byte first for 0xF4 codes. For example, DataMatrix with value 1 gives F0 24 01.
        /// </summary>
        public static byte[] GetBytes(ParamValue value)
        {
            // A null value throws NullReferenceException when Name is read. An unmapped name
            // returns null, and that throws at arrCode[0] on the next line.
            var arrCode = GetBytes(value.Name);

            // One value byte is appended, or two for 0xF4 codes, which GetParamList reads
            // back with two value bytes.
            var valueLength = arrCode[0] == 0xF4 ? 2 : 1;
            // The size is the code length plus the value width. One-byte codes give 2,
            // 0xF0/0xF1/0xF2 codes give 3, 0xF8 codes give 4, and 0xF4 codes give 5.
            var bResult = new byte[arrCode.Length + valueLength];

            // The code bytes fill the front of the result unchanged. The value is then written
            // into the last one or two slots, so nothing lies between code and value.
            Array.Copy(arrCode, 0, bResult, 0, arrCode.Length);
            // A value outside the range of its byte count makes the conversion throw
            // OverflowException instead of being truncated.
            if (valueLength == 2)
            {
                // Convert.ToUInt16 accepts 0 to 65535. For example, 300 passes, while -1 or 70000
                // throw OverflowException before any byte of the result is written.
                var wordValue = Convert.ToUInt16(value.Value);
                // The high byte goes first. For 300 (0x012C), shifting right by 8 gives 0x01, and
                // the next line masks 0x2C. ExposureTime = 300 therefore becomes F4 F1 37 01 2C.
                bResult[bResult.Length - 2] = (byte)(wordValue >> 8);
                // Masking with 0xFF keeps the low eight bits, so the cast to byte cannot lose
                // anything this check has not already allowed.
                bResult[bResult.Length - 1] = (byte)(wordValue & 0xFF);
            }
            else
            {
                // Every non-0xF4 code, including the three-byte 0xF8 codes, takes this one-byte
                // path. HanXin = 1 becomes F8 04 8F 01, which matches GetParamList reading one
                // value byte under 248.
                bResult[bResult.Length - 1] = Convert.ToByte(value.Value);
            }
            // The result is a new array built here. Decoding a chain of these results with
            // GetParamList gives back the same names and values, as long as each name is mapped in
            // both places.
            return bResult;
        }

        /// <summary>
        /// Walks a parameter dump laid out as code bytes followed by a value, and collects every
        /// code it recognizes. The code layouts must match what GetBytes(ParamName) produces. An
        /// empty array gives an empty list. If the array ends in the middle of a code or value,
        /// data[i] runs past the end and throws IndexOutOfRangeException.
        /// </summary>
        public static ParamValueList GetParamList(byte[] data)
        {

            // The list starts empty and is returned as is when data is empty. A null data array
            // throws NullReferenceException at data.Length before anything is added.
            var list = new ParamValueList();

            // This is left unassigned on purpose. Every path that reaches Add sets it, and every
            // other path leaves through continue, so the compiler's definite-assignment check
            // covers it.
            ParamName name;
            // The value is overwritten on every path that reaches Add, so the starting 0 is never
            // stored for a decoded entry.
            int value = 0;
            // The value width in bytes, 1 by default. Only the 244 branch sets it to 2.
            int len = 1;

            // The loop's own i++ moves only one byte. The branches below add their own increments,
            // so each pass uses up exactly one whole entry: code bytes plus value bytes.
            for (int i = 0; i < data.Length; i++)
            {
                // This is reset on every entry, because only the 244 branch changes the value
                // length.
                len = 1;

                // Trace of 04 01 F0 24 00. At i=0, code 4 is EAN8, the value read at i=1 is 1, and
                // EAN8=1 is added. At i=2, prefix 240 moves to i=3, where 36 is DataMatrix, and
                // the value 0 is read at i=4. The loop then ends at i=5 with two entries.
                switch (data[i])
                {
                    // Single-byte codes, written in decimal, each equal to the hex code in
                    // GetBytes(ParamName). Case 10 here is 0x0A there (Code11).
                    case 0:
                        name = ParamName.Code39;
                        break;
                    case 1:
                        name = ParamName.UPCA;
                        break;
                    case 2:
                        name = ParamName.UPCE;
                        break;
                    case 3:
                        name = ParamName.EAN13;
                        break;
                    case 4:
                        name = ParamName.EAN8;
                        break;
                    case 5:
                        name = ParamName.D2of5;
                        break;
                    case 6:
                        name = ParamName.I2of5;
                        break;
                    case 7:
                        name = ParamName.Codabar;
                        break;
                    case 8:
                        name = ParamName.Code128;
                        break;
                    case 9:
                        name = ParamName.Code93;
                        break;
                    case 10:
                        name = ParamName.Code11;
                        break;
                    case 11:
                        name = ParamName.MSI;
                        break;
                    case 12:
                        name = ParamName.UPCE1;
                        break;
                    case 13:
                        name = ParamName.TriopticCode39;
                        break;
                    case 14:
                        name = ParamName.GS1128;
                        break;
                    case 15:
                        name = ParamName.PDF417;
                        break;
                    case 16:
                        name = ParamName.DecodeUPCEANSupply;
                        break;
                    case 17:
                        name = ParamName.Code39FullASCIIConversion;
                        break;
                    case 18:
                        name = ParamName.Code39Length1;
                        break;
                    case 19:
                        name = ParamName.Code39Length2;
                        break;
                    case 20:
                        name = ParamName.D2of5Length1;
                        break;
                    case 21:
                        name = ParamName.D2of5Length2;
                        break;
                    case 22:
                        name = ParamName.I2of5Length1;
                        break;
                    case 23:
                        name = ParamName.I2of5Length2;
                        break;
                    case 24:
                        name = ParamName.CodabarLength1;
                        break;
                    case 25:
                        name = ParamName.CodabarLength2;
                        break;
                    case 26:
                        name = ParamName.Code93Length1;
                        break;
                    case 27:
                        name = ParamName.Code93Length2;
                        break;
                    case 28:
                        name = ParamName.Code11Length1;
                        break;
                    case 29:
                        name = ParamName.Code11Length2;
                        break;
                    case 30:
                        name = ParamName.MSILength1;
                        break;
                    case 31:
                        name = ParamName.MSILength2;
                        break;
                    // 32 and 33 have no case, so an entry starting with either byte goes to the
                    // outer default and is skipped with its one value byte.
                    case 34:
                        name = ParamName.UPCAPreamble;
                        break;
                    case 35:
                        name = ParamName.UPCEPreamble;
                        break;
                    case 36:
                        name = ParamName.UPCE1Preamble;
                        break;
                    case 37:
                        name = ParamName.ConvertUPCEtoA;
                        break;
                    case 38:
                        name = ParamName.ConvertUPCE1toA;
                        break;
                    case 39:
                        name = ParamName.EAN8Extend;
                        break;
                    case 40:
                        name = ParamName.TransmitUPCACheckDigit;
                        break;
                    case 41:
                        name = ParamName.TransmitUPCECheckDigit;
                        break;
                    case 42:
                        name = ParamName.TransmitUPCE1CheckDigit;
                        break;
                    case 43:
                        name = ParamName.TransmitCode39CheckDigit;
                        break;
                    case 44:
                        name = ParamName.TransmitI2of5CheckDigit;
                        break;
                    case 45:
                        name = ParamName.TransmitCodeIDCharacter;
                        break;
                    case 46:
                        name = ParamName.TransmitMSICheckDigit;
                        break;
                    case 47:
                        name = ParamName.TransmitCode11CheckDigit;
                        break;
                    case 48:
                        name = ParamName.Code39CheckDigitVerification;
                        break;
                    case 49:
                        name = ParamName.I2of5CheckDigitVerification;
                        break;
                    case 50:
                        name = ParamName.MSICheckDigit;
                        break;
                    case 51:
                        name = ParamName.MSICheckDigitAlgorithm;
                        break;
                    case 52:
                        name = ParamName.Code11CheckDigitVerification;
                        break;
                    // 53 has no case, matching the gap at 0x35 in GetBytes(ParamName).
                    case 54:
                        name = ParamName.CLSIEditing;
                        break;
                    case 55:
                        name = ParamName.NOTISEditing;
                        break;
                    case 56:
                        name = ParamName.BeepAfterGoodDecode;
                        break;
                    case 67:
                        name = ParamName.BiDirectionalRedundancy;
                        break;
                    case 77:
                        name = ParamName.SecurityLevel;
                        break;
                    case 78:
                        name = ParamName.RedundancyLevel;
                        break;
                    case 80:
                        name = ParamName.UPCEANSupplyRedundancy;
                        break;
                    case 82:
                        name = ParamName.ConvertI2of5toEAN13;
                        break;
                    case 83:
                        name = ParamName.BooklandEAN;
                        break;
                    case 84:
                        name = ParamName.ISBT128;
                        break;
                    case 85:
                        name = ParamName.UCCCouponExtendCode;
                        break;
                    case 86:
                        name = ParamName.ConvertCode39toCode32;
                        break;
                    case 89:
                        name = ParamName.USPostnet;
                        break;
                    case 90:
                        name = ParamName.USPlanet;
                        break;
                    case 91:
                        name = ParamName.UKPostal;
                        break;
                    case 94:
                        name = ParamName.TransmitNoRead;
                        break;
                    case 95:
                        name = ParamName.TransmitUSPostalCheckDigit;
                        break;
                    case 96:
                        name = ParamName.TransmitUKPostalCheckDigit;
                        break;
                    case 104:
                        name = ParamName.SSISuffix1;
                        break;
                    case 105:
                        name = ParamName.SSIPrefix;
                        break;
                    case 106:
                        name = ParamName.SSISuffix2;
                        break;
                    case 113:
                        name = ParamName.BufferCode39;
                        break;
                    case 123:
                        name = ParamName.Code128Emul;
                        break;
                    // A byte of 128 or more is matched as a positive int, because data[i] is an
                    // unsigned byte. 128 here is 0x80 (PowerMode).
                    case 128:
                        name = ParamName.PowerMode;
                        break;
                    case 136:
                        name = ParamName.DecodeSessionTimeout;
                        break;
                    case 137:
                        name = ParamName.TimeoutBetweenDecodesSameSymbol;
                        break;
                    case 138:
                        name = ParamName.TriggerModes;
                        break;
                    case 140:
                        name = ParamName.BeeperVolume;
                        break;
                    case 144:
                        name = ParamName.TimeoutBetweenDecodesDifferentSymbols;
                        break;
                    case 145:
                        name = ParamName.BeeperTone;
                        break;
                    case 146:
                        name = ParamName.TimeDelaytoLowPowerMode;
                        break;
                    case 151:
                        name = ParamName.CheckParity;
                        break;
                    case 154:
                        name = ParamName.HostRTSLineState;
                        break;
                    case 155:
                        name = ParamName.HostSerialResponseTimeout;
                        break;
                    case 156:
                        name = ParamName.BaudRate;
                        break;
                    case 157:
                        name = ParamName.StopBits;
                        break;
                    case 158:
                        name = ParamName.Parity;
                        break;
                    case 159:
                        name = ParamName.SoftwareHandshaking;
                        break;
                    case 184:
                        name = ParamName.TransmitMacroPDFControlHeader;
                        break;
                    case 188:
                        name = ParamName.MacroPDFTransmit;
                        break;
                    // 209 and 210 are 0xD1 and 0xD2, the Code128 length settings. They are
                    // single-byte codes even though they are above 0xCF.
                    case 209:
                        name = ParamName.Code128Length1;
                        break;
                    case 210:
                        name = ParamName.Code128Length2;
                        break;
                    case 223:
                        name = ParamName.ISBTConcatenationRedundancy;
                        break;
                    case 227:
                        name = ParamName.MicroPDF417;
                        break;
                    case 231:
                        name = ParamName.Code32Prefix;
                        break;
                    case 233:
                        name = ParamName.EscapedChar;
                        break;
                    case 235:
                        name = ParamName.ScanDataTransmissionFormat;
                        break;
                    case 236:
                        name = ParamName.ParameterScanning;
                        break;
                    case 238:
                        name = ParamName.DecodeDataPacketFormat;
                        break;
                    // 239 (0xEF) is the last single-byte code. Every case below this one is a
                    // prefix that needs at least one more byte before the value.
                    case 239:
                        name = ParamName.HostCharacterTimeout;
                        break;
                    // Prefix 240 takes one more byte to select the code. The value then follows as
                    // one byte.
                    case 240:
                        // This moves i onto the selector byte. If the dump ends right after 240,
                        // the data[i] read next throws IndexOutOfRangeException.
                        i++;
                        switch (data[i])
                        {
                            // Second bytes are decimal forms of the 0xF0 table. 36 is 0x24
                            // (DataMatrix), and 173 is 0xAD (LEDIllumination).
                            case 0:
                                name = ParamName.DecodeEvent;
                                break;
                            case 2:
                                name = ParamName.BootUpEvent;
                                break;
                            case 3:
                                name = ParamName.ParameterEvent;
                                break;
                            case 34:
                                name = ParamName.JapanPostal;
                                break;
                            case 35:
                                name = ParamName.AustraliaPost;
                                break;
                            case 36:
                                name = ParamName.DataMatrix;
                                break;
                            case 37:
                                name = ParamName.QRCode;
                                break;
                            case 38:
                                name = ParamName.Maxicode;
                                break;
                            case 41:
                                name = ParamName.DecodingAutoexposure;
                                break;
                            case 42:
                                name = ParamName.DecodingIllumination;
                                break;
                            case 43:
                                name = ParamName.JPEGImageOptions;
                                break;
                            case 44:
                                name = ParamName.SnapshotAimingPattern;
                                break;
                            case 45:
                                name = ParamName.ImageCropping;
                                break;
                            case 46:
                                name = ParamName.ImageResolution;
                                break;
                            case 47:
                                name = ParamName.BitsPerPixel;
                                break;
                            case 48:
                                name = ParamName.ImageFileFormatSelection;
                                break;
                            case 49:
                                name = ParamName.JPEGQualityValue;
                                break;
                            case 50:
                                name = ParamName.DecodeAimingPattern;
                                break;
                            case 67:
                                name = ParamName.SnapshotModeTimeout;
                                break;
                            case 68:
                                name = ParamName.VideoViewFinder;
                                break;
                            case 70:
                                name = ParamName.NetherlandsKIXCode;
                                break;
                            case 72:
                                name = ParamName.TargetVideoFrameSize;
                                break;
                            case 73:
                                name = ParamName.VideoViewFinderImageSize;
                                break;
                            case 78:
                                name = ParamName.MultipacketOption;
                                break;
                            case 79:
                                name = ParamName.InterpacketDelay;
                                break;
                            case 82:
                                name = ParamName.GS1Databar;
                                break;
                            case 83:
                                name = ParamName.GS1DatabarLimited;
                                break;
                            case 84:
                                name = ParamName.GS1DatabarExpanded;
                                break;
                            case 85:
                                name = ParamName.CompositeCCC;
                                break;
                            case 86:
                                name = ParamName.CompositeCCAB;
                                break;
                            case 88:
                                name = ParamName.UPCCompositeMode;
                                break;
                            case 104:
                                name = ParamName.ImageCaptureAutoexposure;
                                break;
                            case 105:
                                name = ParamName.ImageCaptureIllumination;
                                break;
                            case 115:
                                name = ParamName.CompositeTLC39;
                                break;
                            case 125:
                                name = ParamName.IntercharacterGapSize;
                                break;
                            case 134:
                                name = ParamName.ImageBrightness;
                                break;
                            case 141:
                                name = ParamName.ConvertGS1DatabarToUPCEAN;
                                break;
                            case 142:
                                name = ParamName.CompositeBeepMode;
                                break;
                            case 146:
                                name = ParamName.PicklistMode;
                                break;
                            case 152:
                                name = ParamName.C2of5;
                                break;
                            case 171:
                                name = ParamName.GS1128EmulMode;
                                break;
                            case 173:
                                name = ParamName.LEDIllumination;
                                break;
                            default:
                                // An unknown second byte after a two-byte prefix also skips the
                                // one value byte that follows. The loop's i++ then lands on the
                                // next code.
                                i++;
                                continue;
                        }
                        // This break leaves the prefix switch with name set. Control then falls
                        // through to the value read below, the same as for a one-byte code.
                        break;
                    // Prefix 241 works like 240: one selector byte, then a one-byte value. For
                    // example, 241 25 1 decodes as DecodeMirrorImages = 1, since 25 is 0x19.
                    case 241:
                        // This moves i onto the selector byte after 241. Only the selectors listed
                        // below produce a name.
                        i++;
                        switch (data[i])
                        {
                            case 2:
                                name = ParamName.Fuzzy1DProcessing;
                                break;
                            case 25:
                                name = ParamName.DecodeMirrorImages;
                                break;
                            case 52:
                                name = ParamName.ImageEnhancement;
                                break;
                            case 56:
                                name = ParamName.FixedGain;
                                break;
                            case 61:
                                name = ParamName.MicroQR;
                                break;
                            case 62:
                                name = ParamName.Aztec;
                                break;
                            case 64:
                                name = ParamName.BooklandISBNFormat;
                                break;
                            case 65:
                                name = ParamName.ISBTConcatenation;
                                break;
                            case 66:
                                name = ParamName.CheckISBTTable;
                                break;
                            case 69:
                                name = ParamName.K3of5;
                                break;
                            case 74:
                                name = ParamName.Inverse1D;
                                break;
                            case 75:
                                name = ParamName.QRInverse;
                                break;
                            case 76:
                                name = ParamName.DataMatrixInverse;
                                break;
                            case 77:
                                name = ParamName.AztecInverse;
                                break;
                            case 80:
                                name = ParamName.USPS4CB;
                                break;
                            case 97:
                                name = ParamName.PresentationModeFieldofView;
                                break;
                            case 99:
                                name = ParamName.UPUFICSPostal;
                                break;
                            case 105:
                                name = ParamName.ISSNEAN;
                                break;
                            case 106:
                                name = ParamName.M2of5;
                                break;
                            case 107:
                                name = ParamName.M2of5Length1;
                                break;
                            case 108:
                                name = ParamName.M2of5Length2;
                                break;
                            case 110:
                                name = ParamName.M2of5CheckDigit;
                                break;
                            case 111:
                                name = ParamName.TransmitM2of5CheckDigit;
                                break;
                            case 112:
                                name = ParamName.MirroredImage;
                                break;
                            case 113:
                                name = ParamName.UserParameterPassThrough;
                                break;
                            case 116:
                                name = ParamName.BeeperDuration;
                                break;
                            case 137:
                                name = ParamName.ContinuousBarCodeRead;
                                break;
                            case 152:
                                name = ParamName.ImageEdgeSharpening;
                                break;
                            case 153:
                                name = ParamName.ImageRotation;
                                break;
                            case 154:
                                name = ParamName.ImageContrastEnhancement;
                                break;
                            case 155:
                                name = ParamName.VideoResolution;
                                break;
                            case 156:
                                name = ParamName.AimBrightness;
                                break;
                            case 157:
                                name = ParamName.IlluminationBrightness;
                                break;
                            case 160:
                                name = ParamName.DecodeUPCEANSupplyAIMID;
                                break;
                            case 162:
                                name = ParamName.FrameRate;
                                break;
                            case 180:
                                name = ParamName.ValidateConcatenatedParameterBarCodes;
                                break;
                            case 181:
                                name = ParamName.ImageFileMetaData;
                                break;
                            case 204:
                                name = ParamName.MobilePhoneDisplayMode;
                                break;
                            case 206:
                                name = ParamName.AustraliaPostFormat;
                                break;
                            case 207:
                                name = ParamName.PDFPrioritization;
                                break;
                            case 209:
                                name = ParamName.SuppressPowerupBeeps;
                                break;
                            case 211:
                                name = ParamName.UniqueBarCodeReporting;
                                break;
                            case 216:
                                name = ParamName.GS1DatabarLimitedSecurityLevel;
                                break;
                            case 218:
                                name = ParamName.CouponReport;
                                break;
                            case 232:
                                name = ParamName.DecodeLEDBehavior;
                                break;
                            // Same skip as under 240. i moves onto the unknown selector's value
                            // byte, and the loop's i++ reaches the next entry's first byte.
                            default:
                                i++;
                                continue;
                        }
                        break;
                    // Prefix 242 follows the same selector-then-one-value layout with four known
                    // selectors. For example, 242 92 3 gives
                    // VisualDecodeIndicatorDecodeBlinkDuration = 3.
                    case 242:
                        i++;
                        switch (data[i])
                        {
                            case 42:
                                name = ParamName.LowLightMotionDetection;
                                break;
                            case 87:
                                name = ParamName.CodabarCharDetection;
                                break;
                            case 91:
                                name = ParamName.VisualDecodeIndicatorDecodeBlinks;
                                break;
                            case 92:
                                name = ParamName.VisualDecodeIndicatorDecodeBlinkDuration;
                                break;
                            // An unknown selector under 242 skips its single value byte, the same
                            // as under 240 and 241.
                            default:
                                i++;
                                continue;
                        }
                        break;
                    // Codes under the 244 prefix are three bytes long, and their values take two
                    // bytes instead of one. This is why len is set to 2 here. For example, 244 240
                    // 59 0x01 0x2C reads as BottomPixel = 0x012C = 300.
                    case 244:
                        i++;
                        // len is set before the selector is checked. The unknown-selector branches
                        // leave by continue, and the next pass resets len to 1, so a skipped entry
                        // does not change the width of the next one.
                        len = 2;
                        switch (data[i])
                        {
                            // Here 240, 241 and 242 are the second code byte of a 0xF4 code, not
                            // prefixes of their own. They pick which third-byte table to use.
                            case 240:
                                i++;
                                // i now sits on the third code byte. On a match, the value read
                                // below starts one byte later and takes two bytes.
                                switch (data[i])
                                {
                                    case 59:
                                        name = ParamName.BottomPixel;
                                        break;
                                    case 60:
                                        name = ParamName.LeftPixel;
                                        break;
                                    case 61:
                                        name = ParamName.RightPixel;
                                        break;
                                    case 62:
                                        name = ParamName.TopPixel;
                                        break;
                                    default:
                                        // An unknown third byte under 244 240 is skipped together
                                        // with its two value bytes. The += 2 here and the loop's
                                        // own i++ step past them.
                                        i += 2;
                                        continue;
                                }
                                break;
                            // Second byte 241 under 244 selects the 0xF4 0xF1 table. For example,
                            // 244 241 55 0x00 0x64 gives ExposureTime = 100.
                            case 241:
                                i++;
                                switch (data[i])
                                {
                                    case 49:
                                        name = ParamName.JPEGSizeValue;
                                        break;
                                    case 55:
                                        name = ParamName.ExposureTime;
                                        break;
                                    case 67:
                                        name = ParamName.UserProgrammableSupply1;
                                        break;
                                    case 68:
                                        name = ParamName.UserProgrammableSupply2;
                                        break;
                                    case 208:
                                        name = ParamName.PDFPrioritizationTimeout;
                                        break;
                                    default:
                                        // Same skip as under 244 240. Two value bytes plus the
                                        // loop's i++ bring i to the next entry.
                                        i += 2;
                                        continue;
                                }
                                break;
                            // Second byte 242 under 244 has two known third bytes, 34 and 35.
                            case 242:
                                i++;
                                switch (data[i])
                                {
                                    case 34:
                                        name = ParamName.LockParameterScanning;
                                        break;
                                    case 35:
                                        name = ParamName.UnlockParameterScanning;
                                        break;
                                    default:
                                        // An unknown third byte under 244 242 skips two value
                                        // bytes, like the other 244 sub-tables.
                                        i += 2;
                                        continue;
                                }
                                break;
                            default:
                                // An unknown second byte under 244 skips its third code byte and
                                // two value bytes. The += 3 here and the loop's i++ move past all
                                // of them.
                                i += 3;
                                continue;
                        }
                        // This break exits the 244 case with len still 2, so the value read below
                        // takes two bytes.
                        break;
                    // Prefix 248 takes two more bytes to select the code, but its value stays one
                    // byte long, unlike 244.
                    case 248:
                        // This moves i onto the second code byte of a 248 code, which must be 4 or
                        // 5 to match.
                        i++;
                        switch (data[i])
                        {
                            // Second byte 4 selects the 0xF8 0x04 table. For example, 248 4 143 1
                            // gives HanXin = 1.
                            case 4:
                                i++;
                                switch (data[i])
                                {
                                    case 143:
                                        name = ParamName.HanXin;
                                        break;
                                    case 144:
                                        name = ParamName.HanXinInverse;
                                        break;
                                    case 184:
                                        name = ParamName.Code128ReducedQuietZone;
                                        break;
                                    case 230:
                                        name = ParamName.IgnoreCode128FNC4;
                                        break;
                                    case 185:
                                        name = ParamName.Code39ReducedQuietZone;
                                        break;
                                    case 186:
                                        name = ParamName.I2of5ReducedQuietZone;
                                        break;
                                    default:
                                        // Under 248 the value is one byte (len stays 1), so an
                                        // unknown third byte advances one more position on top of
                                        // the loop's i++.
                                        i++;
                                        continue;
                                }
                                break;
                            // Second byte 5 selects the 0xF8 0x05 table, which has two entries, 8
                            // and 9.
                            case 5:
                                i++;
                                switch (data[i])
                                {
                                    case 8:
                                        name = ParamName._1DQuietZoneLevel;
                                        break;
                                    case 9:
                                        name = ParamName.UPCReducedQuietZone;
                                        break;
                                    default:
                                        // An unknown third byte under 248 5 skips its one value
                                        // byte, the same as under 248 4.
                                        i++;
                                        continue;
                                }
                                break;
                            default:
                                // An unknown second byte under 248 advances two more positions
                                // on top of the loop's i++.
                                i += 2;
                                continue;
                        }
                        // The 248 case exits with len still 1, so the read below takes one value
                        // byte after the third code byte.
                        break;
                    default:
                        // An unknown single-byte code is skipped together with its value byte.
                        // The loop's i++ then lands on the next code.
                        i++;
                        continue;
                }

                // This moves i from the last code byte onto the first value byte. With len 2 it
                // ends on the second value byte, so the loop's i++ reaches the next code.
                i++;

                // len is 1 unless the 244 branch set it to 2 during this pass.
                switch (len)
                {
                    case 1:
                        // The value is one unsigned byte, so one-byte settings decode to values
                        // from 0 to 255.
                        value = data[i];
                        break;
                    case 2:
                        value = 0;
                        // The two-byte value is big-endian, high byte first. For example, 0x00
                        // 0x64 gives 100.
                        value += (data[i] & 0xFF) << 8;
                        // This moves i onto the low byte. i ends on the entry's last byte, so the
                        // loop's i++ starts the next entry.
                        i++;
                        value += (data[i] & 0xFF);
                        break;
                    default:
                        continue;
                }

                // Only entries whose every code byte matched get here. The name and value added
                // are those decoded in this pass.
                list.Add(name, value);
            }

            return list;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Maps an id to a number. The ids listed first give 3, 51 and 153 give 0, and every other
        /// id gives 1, including negative and unknown ones.
        /// </summary>
        internal static int GetTypeLength(int ssiId)
        {
            // For example, 28 and 30 give 3 but 29 gives 1, and 52 gives 3 while 51 gives 0.
            // Neighbouring ids are not grouped by range, so each id must be listed on its own.
            switch (ssiId)
            {
                // Stacked case labels share one return. Adding an id to this block changes its
                // result from 1 to 3.
                case 27:
                case 28:
                case 30:
                case 31:
                case 34:
                case 35:
                case 36:
                case 37:
                case 38:
                case 39:
                case 44:
                case 52:
                case 183:
                    return 3;

                // 51 and 153 are the only ids that give 0, and no other case falls through to this
                // return.
                case 51:
                case 153:
                    return 0;

                // Any int not listed above lands here, including negative ids and ids above 255,
                // so the method never throws.
                default:
                    return 1;
            }
        }

        #endregion
    }
}
