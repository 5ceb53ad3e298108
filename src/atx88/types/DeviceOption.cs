namespace com.draderio.lib.atx88.types
{
	/// <summary>
	/// Numeric codes for customers and hardware options. Values repeat across groups, for example 0
	/// means both CUSTOMER_DRADERIO and DEVICE_OPTION_NONE, so a value is only meaningful within
	/// its group.
	/// </summary>
	public class DeviceOption
	{
		public const int CUSTOMER_DRADERIO = 0;
		public const int CUSTOMER_MELVARIA = 1;
		public const int CUSTOMER_BRAVALIN = 2;
		public const int CUSTOMER_MELVARIA2 = 3;
		public const int CUSTOMER_ASTERISK = 4;
		
		public const int DEVICE_OPTION_NONE = 0;
		
		public const int RFID_UHF_IMPINJ = 1;
		public const int RFID_UHF_R500 = 2;
		public const int RFID_UHF_R2000 = 3;
		public const int RFID_HF_SRNFC = 4;
        public const int RFID_UHF_IDRO_MA = 5;
        public const int RFID_UHF_RED4S = 6;
		public const int RFID_UHF_RM871 = 16;
        
		public const int BARCODE_2D_SE4710 = 11;
		public const int BARCODE_2D_N3680 = 12;
		public const int BARCODE_1D_SE965 = 13;
		public const int BARCODE_1D_SE955 = 14;
		
		public const int BTH_F1E22 = 21;
		public const int BTH_I482ES = 22;
		public const int BTH_BT53H = 23;
		
		public const int USB_AT91SAM7S = 31;
		
		public const int RTC_ISL1208 = 41;

		/// <summary>
		/// NV_MX25 and NV_MX25L8006 share 51, so a switch cannot list both.
		/// </summary>
		public const int NV_MX25 = 51;
		public const int NV_MX25L8006 = 51;
		public const int NV_MX25L25635 = 52;
		public const int NV_MX25L6406 = 53;

		public const int LCD_P14209 = 61;
		
		public const int WLAN_RAK413 = 71;

		public const int GPS_MAX7 = 81;
	}
}
