/*
 * Lists the option modules that can be identified on a shipped device, with each member tagged
 * with a display name and a short key string; getModuleInfo casts a member to int.
 */
namespace com.draderio.lib.atx88.types
{
	using com.draderio.lib.types;

	/// <summary>
    /// <b> 제품 출고 후 식별되는 옵션 정보 </b>
	/// <para>제품 오시후 제품 정보를 식별하기 위해 조회 되는 옵션 정보 리스트</para>
	/// </summary>
	public enum DeviceOptionType
	{
		/// <summary>
		/// Unknown is value 0, the enum's default, and is the only member whose key string is
		/// empty.
		/// </summary>
		[ExtraDescription("Unknown", "")] Unknown,
		[ExtraDescription("Barcode(1D)", "br1d")] Barcode1D,
		[ExtraDescription("Barcode(2D)", "br2d")] Barcode2D,
		[ExtraDescription("RFID HF Reader", "hfrfid")] RFID_HF,
		[ExtraDescription("RFID UHF Reader", "uhfrfid")] RFID_UHF,
		[ExtraDescription("Bluetooth (HID)", "bthid")] BT_HID,
		[ExtraDescription("Bluetooth (SPP)", "btspp")] BT_SPP,
		[ExtraDescription("Bluetooth (BLE)", "btble")] BT_BLE,
		[ExtraDescription("Bluetooth (IAP)", "btiap")] BT_IAP,
		[ExtraDescription("USB (HID)", "usbhid")] USB_HID,
		[ExtraDescription("USB (VCP)", "usbvcp")] USB_VCP,
		[ExtraDescription("GPS", "gps")] GPS,
		[ExtraDescription("Real Time Clock", "rtc")] RTC,
		/// <summary>
		/// The member name Memory and its key "nvmem" differ, so look it up by the member, not by
		/// the key text.
		/// </summary>
		[ExtraDescription("NV Memory", "nvmem")] Memory,
		[ExtraDescription("LCD", "lcd")] LCD,
		[ExtraDescription("Wireless LAN", "wlan")] WLAN,
		/// <summary>
		/// Values follow declaration order, so Customer is 16; inserting or reordering members
		/// changes the int that getModuleInfo returns.
		/// </summary>
		[ExtraDescription("Customer", "customer")] Customer,
		[ExtraDescription("H/W Revision", "hwrevision")] HW_Revision
	}
}
