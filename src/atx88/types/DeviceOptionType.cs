/*
 * Lists the kinds of optional hardware and features a device can report. Each member carries two
 * strings through the ExtraDescription attribute: a display label and a short lowercase token.
 */
using com.draderio.lib.types;
using System;

namespace com.draderio.lib.atx88.types
{
#pragma warning disable 1591
    /// <summary>
    /// The values run without gaps from 0 to 17. Every member has an explicit number, so adding or
    /// reordering members leaves the existing numbers unchanged.
    /// </summary>
    public enum DeviceOptionType
    {
        /// <summary>
        /// Because its value is zero, Unknown is the default for any field of this type that was
        /// never set.
        /// </summary>
        [ExtraDescription("Unknown", "")]
        Unknown = 0,
        [ExtraDescription("Barcode(1D)", "br1d")]
        Barcode1D = 1,
        [ExtraDescription("Barcode(2D)", "br2d")]
        Barcode2D = 2,
        [ExtraDescription("RFID HF Reader", "hfrfid")]
        RFID_HF = 3,
        [ExtraDescription("RFID UHF Reader", "uhfrfid")]
        RFID_UHF = 4,
        [ExtraDescription("Bluetooth (HID)", "bthid")]
        BT_HID = 5,
        [ExtraDescription("Bluetooth (SPP)", "btspp")]
        BT_SPP = 6,
        [ExtraDescription("Bluetooth (BLE)", "btble")]
        BT_BLE = 7,
        [ExtraDescription("Bluetooth (IAP)", "btiap")]
        BT_IAP = 8,
        [ExtraDescription("USB (HID)", "usbhid")]
        USB_HID = 9,
        [ExtraDescription("USB (VCP)", "usbvcp")]
        USB_VCP = 10,
        [ExtraDescription("GPS", "gps")]
        GPS = 11,
        [ExtraDescription("Real Time Clock", "rtc")]
        RTC = 12,
        /// <summary>
        /// The token nvmem does not match the member name Memory.
        /// </summary>
        [ExtraDescription("NV Memory", "nvmem")]
        Memory = 13,
        [ExtraDescription("LCD", "lcd")]
        LCD = 14,
        [ExtraDescription("Wireless LAN", "wlan")]
        WLAN = 15,
        [ExtraDescription("Customer", "customer")]
        Customer = 16,
        [ExtraDescription("H/W Revision", "hwrevision")]
        HW_Revision = 17,
    }
#pragma warning restore 1591
}
