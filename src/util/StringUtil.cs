/*
 * Static string helpers: null and empty tests, null-to-empty conversion, and padding to a minimum
 * length, where padding failures are logged through ATLog instead of thrown.
 */
using System;

using com.draderio.lib.util.diagnotics;

namespace com.draderio.lib.util
{
    public sealed class StringUtil
    {
        private static readonly string TAG = "StringUtil";

        public static bool isNullOrEmpty( string str )
        {
            return str == null || str.Length == 0;
        }

        public static string getNull( string str )
        {
            return str ?? "";
        }

        /// <summary>
        /// Prepends one pad char per missing position, so ("7", 3, '0') gives "007"; a str already
        /// at least length long, or a length of zero or less, comes back unchanged.
        /// </summary>
        public static string padLeft( string str, int length, char pad )
        {
            // A null str throws on its Length inside this try, is logged, and comes back as null.
            try
            {
                if (str.Length >= length)
                {
                    return str;
                }

                int n = length - str.Length;

                for ( int i = 0; i < n; i++ ) 
                {
                    str = pad.ToString() + str;
                }
            }
            catch ( Exception e ) {
                ATLog.e( TAG, e, "ERROR. padLeft([{0}], {1}, [{2}]) - Failed to pad left", str, length, pad );
                return str;
            }

            return str;
        }

        /// <summary>
        /// Mirror of padLeft that appends on the right, so ("ab", 4, '.') gives "ab..".
        /// </summary>
        public static string padRight( string str, int length, char pad )
        {
            try 
            {
                if ( str.Length >= length ) 
                {
                    return str;
                }

                int n = length - str.Length;

                for ( int i = 0 ; i < n ; i++ ) 
                {
                    str += pad.ToString();
                }
            }
            catch ( Exception e ) {
                ATLog.e( TAG, e, "ERROR. padRight([{0}], {1}, [{2}]) - Failed to pad right", str, length, pad );                
                return str;
            }

            return str;            
        }
    }
}
