/*
 * Static helpers move values between byte arrays and text. Bytes are decoded and encoded as ASCII,
 * and numbers and booleans travel as their ASCII digit text, so toInteger parses what toBytes(int)
 * writes. A second pair handles length-prefixed hex byte strings (toEAString and toEABytes), and
 * appendEABytes adds a plain length byte. The parsing methods follow one pattern: null or empty
 * input gives 0, null, "" or false, and parse or range failures are logged and mapped to the same
 * defaults. A returned 0 can therefore also mean the input did not parse.
 */
using System;
using System.Text;
using System.Globalization;

using com.draderio.lib.util.diagnotics;

namespace com.draderio.lib.util.converts {

	public class BitConvert {

		private static readonly string TAG = typeof(BitConvert).Name;

		#region Public Methods

		public static bool isNullOrEmpty(byte[] data) {

			return (data == null || data.Length == 0);

		}

		
		/// <summary>
		/// Maps a radix to parse styles: 10 gives plain signed integers, and 16 gives hex digits
		/// without prefix or sign. Any other value falls back to Any, which still parses decimal
		/// text (allowing currency symbol, thousands separators or exponent), not that base.
		/// </summary>
		private static NumberStyles radixToNumberStyle(int radix){

			var style = NumberStyles.Any;

			switch(radix) {

			case 10:
				
				style = NumberStyles.Integer;
				break;
				
			case 16:
				
				style = NumberStyles.HexNumber;
				break;
				
			default:

				style = NumberStyles.Any;
				break;
				
			}
			
			return style;
			
		}
		
		public static string toEAString(byte[] data, int offset, int length) {
			
			if(isNullOrEmpty(data)) {
				return "";
			}
			
			var str = new StringBuilder();
			
			// The low 7 bits of the first byte give the count of data bytes, clamped to the bytes
			// that follow within length; e.g. {0x83, 0x12, 0xAB, 0x05} yields "12AB05".
			int i_len = (data[offset] & 0x7F);
			if(i_len > length - 1) {
				
				i_len = (length - 1);
				
			}
			
			for(int i = 0 ; i < i_len ; i++) {
				
				str.Append( string.Format("{0:X2}", data[offset + i + 1]) );
				
			}
			
			return str.ToString();
		
			
		}
		
		public static byte[] toEABytes(string data) {

			if(string.IsNullOrEmpty(data)) {

				return null;

			}

			byte[] values = null;

			// Two hex characters per byte; an odd trailing character is dropped.
			int len = data.Length / 2;

			values = new byte[len + 1];

			// The header sets the 0x80 flag and carries the count, which toEAString reads back
			// from the low 7 bits; "12AB05" gives {0x83, 0x12, 0xAB, 0x05}.
			values[0] = (byte)((0x80 | len) & 0xFF);

			for(int i = 0 ; i < len ; i++) {

				// byte.Parse throws on a non-hex pair, and nothing here catches it, so the
				// exception reaches the caller.
				values[i + 1] = byte.Parse(data.Substring(2 * i, 2), NumberStyles.HexNumber);

			}

			return values;

		}

		public static byte[] appendEABytes(byte[] data) {

			if(isNullOrEmpty(data)) {

				return null;

			}

			byte[] values = null;

			try {

				values = new byte[data.Length + 1];

				// Unlike toEABytes, the prefix is the raw length with no flag bit, cut to 8 bits:
				// 300 bytes get prefix 44.
				values[0] = (byte)(data.Length & 0xFF);

		        Array.Copy(data, 0, values, 1, data.Length);

			}
			catch(Exception e) {

				ATLog.e(TAG, "ERROR. {0}", e.Message);
				ATLog.e(TAG, "ERROR. appendEABytes([{0}]) - Failed to add binary length", Dump.dump(data));

				return null;

			}

			return values;

		}
		
		// String
		public static string toString(byte[] data) {
			
			if(isNullOrEmpty(data)) {
				return "";
			}
			
			string str = null;
			
			try {

				// ASCII decoding turns bytes above 0x7F into '?'.
				str = Encoding.ASCII.GetString(data);
				
			}
			catch(Exception e) {
				
				ATLog.e(TAG, "ERROR. {0}", e.Message);
				ATLog.e(TAG, "ERROR. toString([{0}]) - Failed to get string", Dump.dump(data));
				
				return "";
				
			}

			return str;
			
		}
		
		public static string toString(byte[] data, int offset, int length) {
			
			if(isNullOrEmpty(data)) {
				return "";
			}
			
			string str = null;
			
			try {
				
				// An offset or length outside the array makes GetString throw; that is caught and
				// "" returned.
				str = Encoding.ASCII.GetString(data, offset, length);
				
			}
			catch(Exception e) {

				ATLog.e(TAG, "ERROR. {0}", e.Message);
				ATLog.e(TAG, "ERROR. toString([{0}], {1}, {2}) - Failed to get string", Dump.dump(data), offset, length);
				
				return "";
				
			}
			
			return str;
			
		}
		
		// int16
		public static short toShort(byte[] data) {

			if(isNullOrEmpty(data)) {

				return 0;

			}

			short value = 0;
			
			try {

				// Parses decimal text; a value outside -32768..32767 overflows into the catch and
				// 0 is returned.
				value = short.Parse(toString(data));
				
			} 
			catch(Exception e) {

				ATLog.e(TAG, "ERROR. {0}", e.Message);
				ATLog.e(TAG, "ERROR. toShort([{0}]) - Failed to get integer", Dump.dump(data));
				
				return 0x0000;
				
			}

			return value;
			
		}
		
		public static short toShort(byte[] data, int offset, int length) {
			
			if(isNullOrEmpty(data)) {
				return 0;
			}
			
			short value = 0;
			
			try {

				value = short.Parse(toString(data, offset, length));
				
			} 
			catch(Exception e) {

				ATLog.e(TAG, "ERROR. {0}", e.Message);
				ATLog.e(TAG, "ERROR. toShort([{0}], {1}, {2}) - Failed to get integer", Dump.dump(data), offset, length);
				
				
				return 0;
				
			}

			return ((short)value);
			
		}

		public static short toShort(byte[] data, int radix) {

			if(isNullOrEmpty(data)) {

				return 0;

			}

			short value = 0;
			
			try {

				value = short.Parse(toString(data), radixToNumberStyle(radix));
				
			} 
			catch(Exception e) {

				ATLog.e(TAG, "ERROR. {0}", e.Message);
				ATLog.e(TAG, "ERROR. toShort([{0}], {1}) - Failed to get integer", Dump.dump(data), radix);
				
				return 0;
				
			}

			return value;
			
		}
		
		public static short toShort(byte[] data, int offset, int length, int radix) {
			
			if(isNullOrEmpty(data)) {
				return 0;
			}
			
			ushort value = 0;
			
			try {

				// Parses as unsigned and then narrows, so hex "FFFF" reads as 65535 and comes back
				// as -1. Negative text fails the unsigned parse and yields 0.
				value = ushort.Parse(toString(data, offset, length), radixToNumberStyle(radix));
				
			}
			catch(Exception e) {

				ATLog.e(TAG, "ERROR. {0}", e.Message);
				ATLog.e(TAG, "ERROR. toShort([{0}], {1}, {2}, {3}) - Failed to get integer", Dump.dump(data), offset, length, radix);
				
				return 0;
				
			}

			return ((short)value);
			
		}
		

		public static ushort toUShort(byte[] data, int offset, int length, int radix) {
			
			if(isNullOrEmpty(data)) {
				return 0;
			}
			
			ushort value = 0;
			
			try {

				// Same parse as the four-argument toShort, but keeps the unsigned value, so "FFFF"
				// stays 65535.
				value = ushort.Parse(toString(data, offset, length), radixToNumberStyle(radix));
				
			}
			catch(Exception e) {

				ATLog.e(TAG, "ERROR. {0}", e.Message);
				ATLog.e(TAG, "ERROR. toShort([{0}], {1}, {2}, {3}) - Failed to get integer", Dump.dump(data), offset, length, radix);
				
				return 0;
				
			}
			
			return value;
			
		}		
		
		// int32
		public static int toInteger(byte[] data) {
			
			if(isNullOrEmpty(data)) {
				return 0;
			}
			
			int value = 0;
			
			try {

				value = int.Parse(toString(data));
				
			} 
			catch(Exception e) {

				ATLog.e(TAG, "ERROR. {0}", e.Message);
				ATLog.e(TAG, "ERROR. toInteger([{0}]) - Failed to get integer", Dump.dump(data));
				
				return 0;
				
			}
			
			return value;
			
		}
		
		public static int toInteger(byte[] data, int offset, int length) {
			
			if(isNullOrEmpty(data)) {
				return 0;
			}
			
			int value = 0;
			
			try {
				
				value = int.Parse(toString(data, offset, length));
				
			} 
			catch(Exception e) {

				ATLog.e(TAG, "ERROR. {0}", e.Message);
				ATLog.e(TAG, "ERROR. toInteger([{0}], {1}, {2}) - Failed to get integer", Dump.dump(data), offset, length);
				
				return 0;
				
			}
			
			return value;
			
		}
		
		public static int toInteger(byte[] data, int radix) {
			
			if(isNullOrEmpty(data)) {
				return 0;
			}
			
			int value = 0;
			
			try {
				
				value = int.Parse(toString(data), radixToNumberStyle(radix));
				
			} 
			catch(Exception e) {

				ATLog.e(TAG, "ERROR. {0}", e.Message);
				ATLog.e(TAG, "ERROR. toInteger([{0}], {1}) - Failed to get integer", Dump.dump(data), radix);
				
				return 0;
				
			}
			
			return value;
			
		}
		
		public static int toInteger(byte[] data, int offset, int length, int radix) {
			
			if(isNullOrEmpty(data)) {
				return 0;
			}
			
			int value = 0;
			
			try {

				// With radix 16, text such as "FF" gives 255; a "0x" prefix is rejected by the hex
				// style and yields 0.
				value = int.Parse(toString(data, offset, length), radixToNumberStyle(radix));
				
			} 
			catch(Exception e) {

				ATLog.e(TAG, "ERROR. {0}", e.Message);
				ATLog.e(TAG, "ERROR. toInteger([{0}], {1}, {2}, {3}) - Failed to get integer", Dump.dump(data), offset, length, radix);
				
				return 0;
				
			}
			
			return value;
			
		}
		
		
		// int64
		public static long toLong(byte[] data) {
			
			if(isNullOrEmpty(data)) {
				return 0;
			}
			
			long value = 0;
			
			try {
				
				value = long.Parse(toString(data));
				
			} catch(Exception e) {

				ATLog.e(TAG, "ERROR. {0}", e.Message);
				ATLog.e(TAG, "ERROR. toLong([{0}]) - Failed to get long", Dump.dump(data));
				
				return 0;
				
			}
			
			return value;
			
		}
		
		public static long toLong(byte[] data, int radix) {
			
			if(isNullOrEmpty(data)) {
				return 0;
			}
			
			long value = 0;
			
			try {
				
				value = long.Parse(toString(data), radixToNumberStyle(radix));
				
			} catch(Exception e) {

				ATLog.e(TAG, "ERROR. {0}", e.Message);
				ATLog.e(TAG, "ERROR. toLong([{0}], {1}) - Failed to get long", Dump.dump(data), radix);
				
				return 0;
				
			}
			
			return value;
			
		}
	
		// Boolean
		public static bool toBoolean(byte[] data) {
			
			if(isNullOrEmpty(data)) {
				return false;
			}
			
			// Only a positive decimal number counts as true: "1" is true, while "0", "-3" and
			// unparsable text give false.
			return (toInteger(data) > 0) ? true : false;

		}
		
		// To Byte[]
		public static byte[] toBytes(string value) {
			
			// Empty input returns null rather than an empty array.
			if(string.IsNullOrEmpty(value)) {
				return null;
			}
			
			byte[] values = null;
			
			try {

				values = Encoding.ASCII.GetBytes(value);

			}
			catch(Exception) {

				ATLog.e(TAG, "ERROR. toBytes([{0}]) - Failed to convert from string", value);
				
				return null;
				
			}
			
			return values;
			
		}

		public static byte[] toBytes(int value) {
			

			// Writes the decimal digits as ASCII; the formatted text is never empty, so the
			// empty-input null case does not arise here.
			return toBytes(string.Format("{0}", value));
			
		}

		public static byte[] toBytes(long value) {
			
			return toBytes(string.Format("{0}", value));
			
		}
		
		public static byte[] toBytes(bool enabled) {

			// Writes "1" or "0", which toBoolean reads back.
			return toBytes(enabled ? "1" : "0");
			
		}

		#endregion

	}

}
