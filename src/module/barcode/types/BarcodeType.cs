/*
 * Names barcode symbologies and a few other read results as int constants, numbered one apart from
 * NoRead at 0x00 to PostalSel at 0x6f, with Unknown set apart at -1. Each member carries an
 * ExtraDescription attribute whose string is its display text, which can be read through
 * reflection to turn a value into a readable label. The values are explicit, so moving a member
 * within the list does not change its number, but changing a value changes what any numeric
 * conversion produces.
 */
using com.draderio.lib.types;
using System.Text;

namespace com.draderio.lib.module.barcode.types
{
    /// <summary>
    /// The underlying type is the default int, so default(BarcodeType) and any uninitialised field
    /// of this type read as NoRead, not Unknown. Casting any int is allowed: (BarcodeType)112 names
    /// no member, Enum.IsDefined returns false for it and ToString gives "112". The 112 members
    /// from 0x00 to 0x6f plus Unknown make 113 members, and no two share a value.
    /// </summary>
    public enum BarcodeType
    {
        /// <summary>
        /// Zero is both the default value and the no-read result, so code that must tell "never
        /// set" apart from "scanned but not decoded" cannot do so through this value alone.
        /// </summary>
        [ExtraDescription("No Read")]
        NoRead = 0x00,                      // 0
        /// <summary>
        /// The trailing decimal comment repeats each hex value (0x01 is 1 here, and 0x0a further on
        /// is 10); when adding or editing a member, both must change together or the comments will
        /// disagree with the code.
        /// </summary>
        [ExtraDescription("4State US")]
        StateUS = 0x01,                     // 1
        [ExtraDescription("4State US4")]
        StateUS4 = 0x02,                    // 2
        [ExtraDescription("Aztec Code")]
        AztecCode = 0x03,                   // 3
        [ExtraDescription("Aztec Rune Code")]
        AztecRuneCode = 0x04,               // 4
        [ExtraDescription("Bookland")]
        Bookland = 0x05,                    // 5
        /// <summary>
        /// The description text "Chinese 2 of 5" is what a label lookup returns, not the member
        /// name ChinaPost, so the two can differ and searches by label must use the attribute
        /// string.
        /// </summary>
        [ExtraDescription("Chinese 2 of 5")]
        ChinaPost = 0x06,                   // 6
        [ExtraDescription("Codabar")]
        Codabar = 0x07,                     // 7
        [ExtraDescription("Codablock A")]
        CodablockA = 0x08,                  // 8
        [ExtraDescription("Codablock F")]
        CodablockF = 0x09,                  // 9
        [ExtraDescription("Code 11")]
        Code11 = 0x0a,                      // 10
        [ExtraDescription("Code 128")]
        Code128 = 0x0b,                     // 11
        [ExtraDescription("Code 16K")]
        Code16K = 0x0c,                     // 12
        [ExtraDescription("Code 32")]
        Code32 = 0x0d,                      // 13
        [ExtraDescription("Code 39")]
        Code39 = 0x0e,                      // 14
        [ExtraDescription("Code 39 Full ASCII")]
        Code39FullASCII = 0x0f,             // 15
        [ExtraDescription("Code 49")]
        Code49 = 0x10,                      // 16
        [ExtraDescription("Code 93")]
        Code93 = 0x11,                      // 17
        [ExtraDescription("Coupon Code")]
        CouponCode = 0x12,                  // 18
        [ExtraDescription("Cue CAT Code")]
        CueCATCode = 0x13,                  // 19
        [ExtraDescription("Data Matrix")]
        DataMatrix = 0x14,                  // 20
        [ExtraDescription("Discrete 2 of 5")]
        D2of5 = 0x15,                       // 21
        /// <summary>
        /// EAN-13 and its add-on forms are three separate values, 0x16, 0x17 and 0x18, so a test
        /// for the whole EAN-13 family must match all three; the same split holds for EAN-8, UPCA,
        /// UPCE and UPCE1.
        /// </summary>
        [ExtraDescription("EAN-13")]
        EAN13 = 0x16,                       // 22
        [ExtraDescription("EAN-13 + 2")]
        EAN13_2 = 0x17,                     // 23
        [ExtraDescription("EAN-13 + 5")]
        EAN13_5 = 0x18,                     // 24
        [ExtraDescription("EAN-8")]
        EAN8 = 0x19,                        // 25
        [ExtraDescription("EAN-8 + 2")]
        EAN8_2 = 0x1a,                      // 26
        [ExtraDescription("EAN-8 + 5")]
        EAN8_5 = 0x1b,                      // 27
        [ExtraDescription("French Lottery")]
        FrenchLottery = 0x1c,               // 28
        /// <summary>
        /// The GS1-prefixed members run contiguously from 0x1d to 0x23 (29 to 35), but
        /// RSS_ExpandedCoupon at 0x4a and the composite members from 0x5a also carry GS1 DataBar
        /// descriptions, so a range check on 0x1d to 0x23 alone misses them.
        /// </summary>
        [ExtraDescription("GS1 Composite Code")]
        GS1_Composite = 0x1d,               // 29
        [ExtraDescription("GS1 DataBar Expanded")]
        GS1_Expanded = 0x1e,                // 30
        [ExtraDescription("GS1 DataBar Limited")]
        GS1_Limited = 0x1f,                 // 31
        [ExtraDescription("GS1 DataBar-14")]
        GS1_14 = 0x20,                      // 32
        [ExtraDescription("GS1 Datamatrix")]
        GS1_Datamatrix = 0x21,              // 33
        [ExtraDescription("GS1 QR")]
        GS1_QR = 0x22,                      // 34
        [ExtraDescription("GS1-128")]
        GS1_128 = 0x23,                     // 35
        [ExtraDescription("Han Xin")]
        HanXin = 0x24,                      // 36
        [ExtraDescription("IATA")]
        IATA = 0x25,                        // 37
        [ExtraDescription("InfoMail")]
        InfoMail = 0x26,                    // 38
        /// <summary>
        /// IntelMail at 0x27 and USPS_One_IntelMail at 0x6d both have descriptions that name
        /// Intelligent Mail, yet they are distinct values, so matching that symbology means testing
        /// both.
        /// </summary>
        [ExtraDescription("Intelligent Mail Bar Code")]
        IntelMail = 0x27,                   // 39
        [ExtraDescription("Interleaved 2 of 5")]
        I2of5 = 0x28,                       // 40
        [ExtraDescription("ISBT-128")]
        ISBT_128 = 0x29,                    // 41
        [ExtraDescription("ISBT-128 Concat.")]
        ISBT_128Concat = 0x2a,              // 42
        [ExtraDescription("ISSN")]
        ISSN = 0x2b,                        // 43
        [ExtraDescription("ITF")]
        ITF = 0x2c,                         // 44
        [ExtraDescription("KIX Post")]
        KixPost = 0x2d,                     // 45
        [ExtraDescription("Korean 3 of 5")]
        KoreaPost = 0x2e,                   // 46
        [ExtraDescription("Macro Micro PDF")]
        MacroMicroPDF = 0x2f,               // 47
        [ExtraDescription("Macro PDF-417")]
        MacroPDF417 = 0x30,                 // 48
        [ExtraDescription("Macro QR Code")]
        MacroQRCode = 0x31,                 // 49
        [ExtraDescription("Matrix 2 of 5")]
        M2of5 = 0x32,                       // 50
        [ExtraDescription("Maxicode")]
        Maxicode = 0x33,                    // 51
        [ExtraDescription("Micro PDF")]
        MicroPDF = 0x34,                    // 52
        [ExtraDescription("Micro PDF CCA")]
        MicroPDF_CCA = 0x35,                // 53
        [ExtraDescription("Micro QR Code")]
        MicroQRCode = 0x36,                 // 54
        [ExtraDescription("MSI")]
        MSI = 0x37,                         // 55
        [ExtraDescription("Multipacket Format")]
        MultipacketFormat = 0x38,           // 56
        [ExtraDescription("NEC 2 of 5")]
        N2of5 = 0x39,                       // 57
        [ExtraDescription("NW7")]
        NW7 = 0x3a,                         // 58
        [ExtraDescription("OCRB")]
        OCRB = 0x3b,                        // 59
        /// <summary>
        /// FNC3 is labelled as a parameter rather than a symbology, so a value here says the read
        /// carried a parameter code, and it shares the numbering with real barcode types.
        /// </summary>
        [ExtraDescription("Parameter (FNC3)")]
        FNC3 = 0x3c,                        // 60
        [ExtraDescription("PDF-417")]
        PDF417 = 0x3d,                      // 61
        [ExtraDescription("Planet (US)")]
        Planet_US = 0x3e,                   // 62
        [ExtraDescription("Postal (Australia)")]
        Postal_Australia = 0x3f,            // 63
        [ExtraDescription("Postal (Canadian)")]
        Postal_Canadian = 0x40,             // 64
        [ExtraDescription("Postal (Dutch)")]
        Postal_Dutch = 0x41,                // 65
        [ExtraDescription("Postal (Japan)")]
        Postal_Japan = 0x42,                // 66
        [ExtraDescription("Postal (UK)")]
        Postal_UK = 0x43,                   // 67
        [ExtraDescription("Postal-4i")]
        Postal4i = 0x44,                    // 68
        [ExtraDescription("Postbar (CA)")]
        Postbar_CA = 0x45,                  // 69
        [ExtraDescription("Postnet (US)")]
        Postnet_US = 0x46,                  // 70
        [ExtraDescription("QR Code")]
        QRCode = 0x47,                      // 71
        /// <summary>
        /// RFIDRaw and RFIDURI, and Signature at 0x4c, are not barcode symbologies yet sit in the
        /// same number sequence, so code that treats every non-NoRead value as a barcode will
        /// include them.
        /// </summary>
        [ExtraDescription("RFID Raw")]
        RFIDRaw = 0x48,                     // 72
        [ExtraDescription("RFID URI")]
        RFIDURI = 0x49,                     // 73
        [ExtraDescription("RSS (GS1 Databar) Expanded Coupon")]
        RSS_ExpandedCoupon = 0x4a,          // 74
        [ExtraDescription("Scanlet Webcode")]
        ScanletWebcode = 0x4b,              // 75
        [ExtraDescription("Signature")]
        Signature = 0x4c,                   // 76
        [ExtraDescription("Straight 2 of 5 IATA")]
        R2of5 = 0x4d,                       // 77
        [ExtraDescription("Telepen")]
        Telepen = 0x4e,                     // 78
        [ExtraDescription("TLC-39")]
        TLC39 = 0x4f,                       // 79
        [ExtraDescription("Trioptic")]
        Trioptic = 0x50,                    // 80
        [ExtraDescription("UPCA")]
        UPCA = 0x51,                        // 81
        [ExtraDescription("UPCA + 2")]
        UPCA_2 = 0x52,                      // 82
        [ExtraDescription("UPCA + 5")]
        UPCA_5 = 0x53,                      // 83
        [ExtraDescription("UPCE")]
        UPCE = 0x54,                        // 84
        [ExtraDescription("UPCE + 2")]
        UPCE_2 = 0x55,                      // 85
        [ExtraDescription("UPCE + 5")]
        UPCE_5 = 0x56,                      // 86
        [ExtraDescription("UPCE1")]
        UPCE1 = 0x57,                       // 87
        [ExtraDescription("UPCE1 + 2")]
        UPCE1_2 = 0x58,                     // 88
        [ExtraDescription("UPCE1 + 5")]
        UPCE1_5 = 0x59,                     // 89
        /// <summary>
        /// The composite run spans 0x5a to 0x6c (90 to 108): eight CC-A pairings from 0x5a to 0x61,
        /// eight CC-B pairings from 0x62 to 0x69, then CC-C with GS1-128 at 0x6a and the generic
        /// CC-A/B and CC-C at 0x6b and 0x6c.
        /// </summary>
        [ExtraDescription("Composite (CC-A + EAN-13)")]
        Composite_CCA_EAN13 = 0x5a,         // 90
        [ExtraDescription("Composite (CC-A + EAN-8)")]
        Composite_CCA_EAN8 = 0x5b,          // 91
        [ExtraDescription("Composite (CC-A + GS1 DataBar Expanded)")]
        Composite_CCA_GS1Expanded = 0x5c,   // 92
        [ExtraDescription("Composite (CC-A + GS1 DataBar Limited)")]
        Composite_CCA_GS1Limited = 0x5d,    // 93
        [ExtraDescription("Composite (CC-A + GS1 DataBar-14)")]
        Composite_CCA_GS1 = 0x5e,           // 94
        [ExtraDescription("Composite (CC-A + GS1-128)")]
        Composite_CCA_GS1128 = 0x5f,        // 95
        [ExtraDescription("Composite (CC-A + UPC-A)")]
        Composite_CCA_UPCA = 0x60,          // 96
        [ExtraDescription("Composite (CC-A + UPC-E)")]
        Composite_CCA_UPCE = 0x61,          // 97
        [ExtraDescription("Composite (CC-B + EAN-13)")]
        Composite_CCB_EAN13 = 0x62,         // 98
        [ExtraDescription("Composite (CC-B + EAN-8)")]
        Composite_CCB_EAN8 = 0x63,          // 99
        [ExtraDescription("Composite (CC-B + GS1 DataBar Expanded)")]
        Composite_CCB_GS1Expanded = 0x64,   // 100
        [ExtraDescription("Composite (CC-B + GS1 DataBar Limited)")]
        Composite_CCB_GS1Limited = 0x65,    // 101
        [ExtraDescription("Composite (CC-B + GS1 DataBar-14)")]
        Composite_CCB_GS1 = 0x66,           // 102
        [ExtraDescription("Composite (CC-B + GS1-128)")]
        Composite_CCB_GS1128 = 0x67,        // 103
        [ExtraDescription("Composite (CC-B + UPC-A)")]
        Composite_CCB_UPCA = 0x68,          // 104
        [ExtraDescription("Composite (CC-B + UPC-E)")]
        Composite_CCB_UPCE = 0x69,          // 105
        [ExtraDescription("Composite (CC-C + GS1-128)")]
        Composite_CCC_GS1128 = 0x6a,        // 106
        /// <summary>
        /// The generic composite values are separate from the paired ones above, so a composite
        /// check must cover 0x5a to 0x6c and not only the pairings.
        /// </summary>
        [ExtraDescription("Composite CC-A/B")]
        Composite_CCAB = 0x6b,              // 107
        [ExtraDescription("Composite CC-C")]
        Composite_CCC = 0x6c,               // 108
        [ExtraDescription("USPS 4CB/One Code/Intelligent Mail")]
        USPS_One_IntelMail = 0x6d,          // 109
        [ExtraDescription("UPU FICS Postal")]
        UPUFICSPostal = 0x6e,               // 110
        /// <summary>
        /// PostalSel at 0x6f (111) is the highest contiguous value, so the next free value for a
        /// new member is 0x70 (112), which keeps the sequence free of gaps.
        /// </summary>
        [ExtraDescription("Postal Select")]
        PostalSel = 0x6f,                   // 111

        /// <summary>
        /// Unknown is -1 and lies outside the contiguous range, so a check such as value &gt;= 0x00
        /// &amp;&amp; value &lt;= 0x6f excludes it, and ordering comparisons place it below NoRead.
        /// Casting -1 gives this member, and its description is the label shown for it.
        /// </summary>
        [ExtraDescription("Unknown type")]
        Unknown = -1,
    }
}
