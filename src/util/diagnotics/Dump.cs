/*
 * Renders arrays as one-line text for logs: bytes as space-separated two-digit uppercase hex, ints
 * as a braced comma list, and object arrays element by element. Each element type has three
 * overloads, and the shorter ones forward to the offset-and-length form. That form returns
 * "[NULL]" for a null array and "" for an offset outside the array, and it clips a length that
 * runs past the end.
 */
using System.Text;

namespace com.draderio.lib.util.diagnotics
{
    public sealed class Dump
    {
        /// <summary>
        /// Example: {0x0A, 0xFF} gives "0A FF".
        /// </summary>
        public static string dump( byte[] buf )
        {
            if ( buf == null )
            {
                return "[NULL]";
            }

            if ( buf.Length == 0 )
            {
                return "";
            }

            return dump( buf, 0, buf.Length );
        }

        public static string dump( byte[] buf, int length )
        {
            if ( buf == null )
            {
                return "[NULL]";
            }

            if ( buf.Length == 0 )
            {
                return "";
            }

            return dump( buf, 0, length );
        }

        public static string dump( byte[] buf, int offset, int length )
        {
            if ( buf == null ) 
            {
                return "[NULL]";
            }

            if ( buf.Length == 0 )
            {
                return "";
            }

            StringBuilder sb = new StringBuilder();

            // This check comes before any output, so an offset of -1 or one equal to buf.Length
            // yields "".
            if ( offset < 0 || offset >= buf.Length ) 
            {
                return "";
            }

            // Clipping example: with 10 bytes, offset 8 and length 5, length becomes 2 and only
            // indexes 8 and 9 are printed; a zero or negative length prints nothing.
            if ( offset + length > buf.Length ) 
            {
                length = buf.Length - offset;
            }

            for ( int i = offset ; i < offset + length ; i++ )
            {
                // The separator goes before every element but the first, so no trailing space is
                // left.
                if ( sb.Length > 0 )
                {
                    sb.Append( " " );
                }

                sb.AppendFormat( "{0:X02}", buf[ i ] );
            }

            return sb.ToString();
        }

        public static string dump( int[] buf )
        {
            if ( buf == null )
            {
                return "[NULL]";
            }

            if ( buf.Length == 0 ) 
            {
                return "";
            }

            return dump( buf, 0, buf.Length );
        }

        public static string dump( int[] buf, int length )
        {
            if ( buf == null )
            {
                return "[NULL]";
            }

            if ( buf.Length == 0 ) 
            {
                return "";
            }

            return dump( buf, 0, length );
        }

        /// <summary>
        /// Same range rules as the byte form, but decimal output wrapped in braces, e.g. {1, 2, 3}
        /// gives "{1, 2, 3}"; a zero or negative length after a valid offset gives "{}".
        /// </summary>
        public static string dump( int[] buf, int offset, int length )
        {
            if ( buf == null )
            {
                return "[NULL]";
            }

            if ( buf.Length == 0 )
            {
                return "";
            }

            StringBuilder sb = new StringBuilder();

            if ( offset < 0 || offset >= buf.Length )
            {
                return "";
            }
            
            if ( offset + length > buf.Length ) 
            {
                length = buf.Length - offset;
            }

            for ( int i = offset ; i < offset + length ; i++ )
            {
                if ( sb.Length > 0 ) 
                {
                    sb.Append( ", " );
                }

                sb.Append( string.Format( "{0}", buf[ i ] ) );
            }

            // The doubled braces in the format are literal braces around the joined list.
            return string.Format( "{{{0}}}", sb.ToString() );
        }

        /// <summary>
        /// There is no empty check here, but an empty array still returns "" through the offset
        /// test, not "{}".
        /// </summary>
        public static string dump( object[] buf )
        {
            if ( buf == null ) 
            {
                return "[NULL]";
            }

            return dump( buf, 0, buf.Length );
        }

        public static string dump( object[] buf, int length )
        {
            if ( buf == null ) 
            {
                return "[NULL]";
            }

            return dump( buf, 0, length );
        }

        public static string dump( object[] buf, int offset, int length )
        {
            if ( buf == null ) 
            {
                return "[NULL]";
            }

            StringBuilder sb = new StringBuilder();

            if ( offset < 0 || offset >= buf.Length ) 
            {
                return "";
            }
            
            if ( offset + length > buf.Length ) 
            {
                length = buf.Length - offset;
            }

            for ( int i = offset ; i < offset + length ; i++ )
            {
                if ( sb.Length > 0 ) 
                {
                    sb.Append( ", " );
                }

                // Only int, string and byte elements are printed; any other element, null
                // included, adds only its separator. Traced: {1, 2.5, 3} gives "{1, , 3}", while
                // {2.5, 3} gives "{3}" because a skipped first element leaves the builder empty.
                if ( buf[ i ] is int ) 
                {
                    sb.Append( string.Format( "{0}", (int) buf[ i ] ) );
                } 
                else if ( buf[ i ] is string ) 
                {
                    sb.Append( string.Format( "{0}", (string) buf[ i ] ) );
                } 
                else if ( buf[ i ] is byte ) 
                {
                    // A boxed byte prints as two hex digits, not in decimal like an int.
                    sb.Append( string.Format( "{0:X2}", (byte) buf[ i ] ) );
                }
            }

            return string.Format( "{{{0}}}", sb.ToString() );
        }
    }
}
