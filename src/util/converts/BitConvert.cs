/*
 * Converts between byte arrays and strings or numbers, treating the bytes as ASCII text, and also
 * builds and reads a length-prefixed hex form (toEABytes, appendEABytes, toEAString). Number
 * parsers decode the bytes with toString, then parse the text. On null, empty or unparsable input
 * they log the failure and return 0 (false for toBoolean), so a returned 0 cannot tell a parsed
 * zero from a failure. toBytes goes the other way, formatting a value and encoding it as ASCII.
 */
using System;
using System.Globalization;
using System.Text;

using com.draderio.lib.util.diagnotics;

namespace com.draderio.lib.util.converts
{
	public sealed class BitConvert
	{
		#region Private Members

		private static readonly String TAG = typeof(BitConvert).Name;

		#endregion

		#region Public Static Methods

		public static bool isNullOrEmpty(byte[] data)
		{
			return (data == null || data.Length == 0);
		}

		/// <summary>
		/// Radix 10 and 16 get matching styles; any other radix falls back to NumberStyles.Any,
		/// which lacks the hex specifier, so its digits are read as decimal text.
		/// </summary>
		private static NumberStyles radixToNumberStyle(int radix)
		{
			NumberStyles style = NumberStyles.Any;

			switch (radix)
			{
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

			return (style);
		}

		public static String toEAString(byte[] data, int offset, int length)
		{
			// The empty check looks at the whole array, not at the offset range.
			if (isNullOrEmpty(data))
			{
				return ("");
			}

			StringBuilder s = new StringBuilder();
			// Only the low 7 bits of the first byte give the count, so the 0x80 flag set by
			// toEABytes is ignored, and the count is capped at the bytes that follow. Example:
			// {0x83, 0x12, 0xAB, 0x05} gives "12AB05".
			int tlvLength = (data[offset] & 0x7F);

			if (tlvLength > length - 1)
			{
				tlvLength = length - 1;
			}

			for (int i = 0; i < tlvLength; i++)
			{
				s.Append(String.Format("{0:X2}", data[offset + i + 1]));
			}

			return s.ToString();
		}

		public static byte[] toEABytes(String data)
		{
			if (String.IsNullOrEmpty(data))
			{
				return (null);
			}

			byte[] retValue = null;

			// An odd trailing character is dropped: "12A" yields one data byte.
			int nDataLength = data.Length / 2;

			retValue = new byte[nDataLength + 1];
			// The header sets bit 7 and holds the byte count; toEAString reads back only the low 7
			// bits, so counts up to 127 round-trip. "12AB05" becomes {0x83, 0x12, 0xAB, 0x05}.
			retValue[0] = (byte)((0x80 | nDataLength) & 0xFF);

			for (int nLoop = 0; nLoop < nDataLength; nLoop++)
			{
				// A pair that is not hex makes Byte.Parse throw; nothing here catches it, so the
				// exception reaches the caller.
				retValue[nLoop + 1] = System.Byte.Parse(data.Substring(2 * nLoop, 2), NumberStyles.HexNumber);
			}

			return (retValue);
		}

		public static byte[] appendEABytes(byte[] data)
		{
			if (isNullOrEmpty(data))
			{
				return (null);
			}

			byte[] retValue = null;

			try
			{
				retValue = new byte[data.Length + 1];
				// Unlike toEABytes, this prefix has no 0x80 flag and keeps only the low 8 bits of
				// the length, e.g. 300 bytes give a prefix of 44.
				retValue[0] = (byte)(data.Length & 0xFF);

				Array.Copy(
					data, 0,
					retValue, 1,
					data.Length);
			}
			catch (Exception e)
			{
				ATLog.e(TAG, "ERROR. {0}", e.Message);
				ATLog.e(TAG, "ERROR. appendEABytes([{0}]) - Failed to add binary length", Dump.dump(data));
				return (null);
			}

			return (retValue);
		}

		public static String toString(byte[] data)
		{
			if (isNullOrEmpty(data))
			{
				return ("");
			}

			String result = null;

			try
			{
				// Bytes above 0x7F decode as '?' under the ASCII encoding.
				result = Encoding.ASCII.GetString(data);
			}
			catch (Exception e)
			{
				ATLog.e(TAG, "ERROR. {0}", e.Message);
				ATLog.e(TAG, "ERROR. toString([{0}]) - Failed to get string", Dump.dump(data));
				return ("");
			}

			return (result);
		}

		public static String toString(byte[] data, int offset, int length)
		{
			if (isNullOrEmpty(data))
			{
				return ("");
			}

            String result = null;

			try
			{
				result = Encoding.ASCII.GetString(data, offset, length);
			}
			catch (Exception e)
			{
				ATLog.e(TAG, "ERROR. {0}", e.Message);
				ATLog.e(TAG, "ERROR. toString([{0}], {1}, {2}) - Failed to get string", Dump.dump(data), offset, length);
				return ("");
			}

			return (result);
		}

		public static short toShort(byte[] data)
		{
			if (isNullOrEmpty(data))
			{
				return (0);
			}

            short retValue = 0;

			try
			{
				// Parsed with NumberStyles.Integer: optional sign, surrounding white space and
				// decimal digits only; out-of-range values throw and end as 0.
				retValue = Int16.Parse(toString(data));
			}
			catch (Exception e)
			{
				ATLog.e(TAG, "ERROR. {0}", e.Message);
				ATLog.e(TAG, "ERROR. toShort([{0}]) - Failed to get integer", Dump.dump(data));
				return (0);
			}

			return (retValue);
		}

		public static short toShort(byte[] data, int offset, int length)
		{
			if (isNullOrEmpty(data))
			{
				return (0);
			}

			short retValue = 0;

			try
			{
				retValue = Int16.Parse(toString(data, offset, length));
			}
			catch (Exception e)
			{
				ATLog.e(TAG, "ERROR. {0}", e.Message);
				ATLog.e(TAG, "ERROR. toShort([{0}], {1}, {2}) - Failed to get integer", Dump.dump(data), offset, length);
				return (0);
			}

			return (retValue);
		}

		public static short toShort(byte[] data, int radix)
		{
			if (isNullOrEmpty(data))
			{
				return (0);
			}

			short retValue = 0;

			try
			{
				retValue = Int16.Parse(toString(data), radixToNumberStyle(radix));
			}
			catch (Exception e)
			{
				ATLog.e(TAG, "ERROR. {0}", e.Message);
				ATLog.e(TAG, "ERROR. toShort([{0}], {1}) - Failed to get integer", Dump.dump(data), radix);
				return (0);
			}

			return (retValue);
		}

		public static short toShort(byte[] data, int offset, int length, int radix)
		{
			if (isNullOrEmpty(data))
			{
				return (0);
			}

			ushort retValue = 0;

			try
			{
				// Parsed unsigned and then cast, so "FFFF" with radix 16 gives 65535 and then -1,
				// and in the default unchecked context "40000" gives -25536; a leading minus sign
				// fails to parse and returns 0.
				retValue = UInt16.Parse(toString(data, offset, length), radixToNumberStyle(radix));
			}
			catch (Exception e)
			{
				ATLog.e(TAG, "ERROR. {0}", e.Message);
				ATLog.e(TAG, "ERROR. toShort([{0}], {1}, {2}, {3}) - Failed to get integer", Dump.dump(data), offset, length, radix);
				return (0);
			}

			return ((short)retValue);
		}

		public static ushort toUShort(byte[] data, int offset, int length, int radix)
		{
			if (isNullOrEmpty(data))
			{
				return (0);
			}

			ushort retValue = 0;

			try
			{
				// Same parsing as the four-argument toShort, but without the cast back to signed.
				retValue = UInt16.Parse(toString(data, offset, length), radixToNumberStyle(radix));
			}
			catch (Exception e)
			{
				ATLog.e(TAG, "ERROR. {0}", e.Message);
				ATLog.e(TAG, "ERROR. toShort([{0}], {1}, {2}, {3}) - Failed to get integer", Dump.dump(data), offset, length, radix);
				return (0);
			}

			return (retValue);
		}

		public static int toInteger(byte[] data)
		{
			if (isNullOrEmpty(data))
			{
				return (0);
			}

			int retValue = 0;

			try
			{
				retValue = Int32.Parse(toString(data));
			}
			catch (Exception e)
			{
				ATLog.e(TAG, "ERROR. {0}", e.Message);
				ATLog.e(TAG, "ERROR. toInteger([{0}]) - Failed to get integer", Dump.dump(data));
				return (0);
			}

			return (retValue);
		}

		public static int toInteger(byte[] data, int offset, int length)
		{
			if (isNullOrEmpty(data))
			{
				return (0);
			}

			int retValue = 0;

			try
			{
				retValue = Int32.Parse(toString(data, offset, length));
			}
			catch (Exception e)
			{
				ATLog.e(TAG, "ERROR. {0}", e.Message);
				ATLog.e(TAG, "ERROR. toInteger([{0}], {1}, {2}) - Failed to get integer", Dump.dump(data), offset, length);
				return (0);
			}

			return (retValue);
		}

		public static int toInteger(byte[] data, int radix)
		{
			if (isNullOrEmpty(data))
			{
				return (0);
			}

			int retValue = 0;

			try
			{
				// With radix 16, "1F" gives 31, while text with a 0x prefix fails to parse and
				// gives 0.
				retValue = Int32.Parse(toString(data), radixToNumberStyle(radix));
			}
			catch (Exception e)
			{
				ATLog.e(TAG, "ERROR. {0}", e.Message);
				ATLog.e(TAG, "ERROR. toInteger([{0}], {1}) - Failed to get integer", Dump.dump(data), radix);
				return (0);
			}

			return (retValue);
		}

		public static int toInteger(byte[] data, int offset, int length, int radix)
		{
			if (isNullOrEmpty(data))
			{
				return (0);
			}

			int retValue = 0;

			try
			{
				retValue = Int32.Parse(toString(data, offset, length), radixToNumberStyle(radix));
			}
			catch (Exception e)
			{
				ATLog.e(TAG, "ERROR. {0}", e.Message);
				ATLog.e(TAG, "ERROR. toInteger([{0}], {1}, {2}, {3}) - Failed to get integer", Dump.dump(data), offset, length, radix);
				return (0);
			}

			return (retValue);
		}

		public static long toLong(byte[] data)
		{
			if (isNullOrEmpty(data))
			{
				return (0L);
			}

            long retValue = 0L;

			try
			{
				retValue = long.Parse(toString(data));
			}
			catch (Exception e)
			{
				ATLog.e(TAG, "ERROR. {0}", e.Message);
				ATLog.e(TAG, "ERROR. toLong([{0}]) - Failed to get long", Dump.dump(data));
				return (0L);
			}

			return (retValue);
		}

		public static long toLong(byte[] data, int radix)
		{
			if (isNullOrEmpty(data))
			{
				return (0L);
			}

			long retValue = 0L;

			try
			{
				retValue = long.Parse(toString(data), radixToNumberStyle(radix));
			}
			catch (Exception e)
			{
				ATLog.e(TAG, "ERROR. {0}", e.Message);
				ATLog.e(TAG, "ERROR. toLong([{0}], {1}) - Failed to get long", Dump.dump(data), radix);
				return (0L);
			}

			return (retValue);
		}

        public static bool toBoolean(byte[] data)
		{
			if (isNullOrEmpty(data))
			{
				return (false);
			}

			// "1" and other positive numbers are true; "0", negative numbers and text that fails
			// to parse are false.
			return (toInteger(data) > 0);
		}

		public static byte[] toBytes(String value)
		{
			if (String.IsNullOrEmpty(value))
			{
				return (null);
			}

			byte[] retValue = null;

			try
			{
				// Characters outside ASCII are encoded as '?'.
				retValue = Encoding.ASCII.GetBytes(value);
			}
			catch (Exception)
			{
				ATLog.e(TAG, "ERROR. toBytes([{0}]) - Failed to convert from string", value);
				return (null);
			}

			return (retValue);
		}

		public static byte[] toBytes(int value)
		{
			// Produces plain decimal text such as "-42", which toInteger reads back.
			return (toBytes(String.Format("{0}", value)));
		}

		public static byte[] toBytes(long value)
		{
			return (toBytes(String.Format("{0}", value)));
		}

		public static byte[] toBytes(bool enabled)
		{
			// Writes "1" or "0", which toBoolean reads back as true or false.
			return (toBytes(enabled ? "1" : "0"));
		}

		#endregion
	}
}
