/*
 * Static trace logger: each call writes "tag message" through Trace.WriteLine, with the message
 * built by string.Format. Error calls write regardless of level. Level-taking info calls write
 * only when their level is at or below the shared static threshold mLevel, which the getter,
 * setter, property and isLogging all read or change.
 */
using System;
using System.Diagnostics;

namespace com.draderio.lib.util.diagnotics
{
    public static class ATLog
    {
        /// <summary>
        /// Smaller numbers are more severe; DEBUG and L1 share the value 2.
        /// </summary>
        public static readonly int ERROR = 0;
        public static readonly int WARN = 1;
        public static readonly int DEBUG = 2;
        public static readonly int L1 = 2;
        public static readonly int L2 = 3;
        public static readonly int L3 = 4;
        public static readonly int L4 = 5;
        public static readonly int INFO = 6;
        public static readonly int INTER = 7;
        public static readonly int IO = 8;
        public static readonly int DUMP = 9;

        private static readonly int DEFAULT_LOG_LEVEL = ERROR;
        private static readonly string PREFIX_DEBUG = "D";
        private static readonly string PREFIX_VERBOSE = "V";
        private static readonly string PREFIX_INFO = "I";
        private static readonly string PREFIX_WARN = "W";
        private static readonly string PREFIX_ERROR = "E";
        private static readonly int REMAIN_FILE_COUNT = 3;

        /// <summary>
        /// Starts at ERROR (0), so by default an i call with level L2 (3) is dropped and only level
        /// 0 or lower passes.
        /// </summary>
        private static int mLevel = DEFAULT_LOG_LEVEL;
        private static readonly string TAG = typeof( ATLog ).Name;

        public static void e( string tag, string format, params object[] args )
        {
            // A null tag, format or args makes the call return without writing; a call with no
            // extra arguments gets an empty array, not null, and still writes.
            if ( tag == null || format == null || args == null ) 
            {
                return;
            }

            Trace.WriteLine( string.Format( "{0} {1}", tag, string.Format( format, args ) ) );
        }

        public static void e( string tag, Exception e, string format, params object[] args )
        {
            Trace.WriteLine( string.Format( "{0} {1}", tag, string.Format( format, args ) ) );
        }

        public static void i( string tag, int level, string format, params object[] args )
        {
            // Example: with mLevel set to L3 (4), a level L2 (3) call writes and an INFO (6) call
            // returns here.
            if ( level > mLevel ) 
            {
                return;
            }

            i( tag, format, args );
        }

        /// <summary>
        /// Writes unconditionally, with no level check.
        /// </summary>
        public static void i( string tag, string format, params object[] args )
        {
            Trace.WriteLine( string.Format( "{0} {1}", tag, string.Format( format, args ) ) );
        }

        public static int getLogLevel() 
        {
            return ATLog.mLevel;
        }

        public static void setLogLevel( int level ) 
        {
            ATLog.mLevel = level;
        }

        public static int LogLevel
        {
            get 
            {
                return ATLog.mLevel;
            }

            set
            {
                ATLog.mLevel = value;
            }
        }

        public static bool isLogging( int level ) 
        {
            return level <= ATLog.mLevel;
        }
    }
}
