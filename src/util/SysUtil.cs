/*
 * Wraps Thread.Sleep so that a failed sleep is logged through ATLog and swallowed rather than
 * thrown.
 */
using System;
using System.Threading;

using com.draderio.lib.util.diagnotics;

namespace com.draderio.lib.util
{
    public sealed class SysUtil
    {
        private static readonly string TAG = "SysUtil"; 

        /// <summary>
        /// time is in milliseconds; an out-of-range value or an interrupt ends up in the catch
        /// below.
        /// </summary>
        public static void sleep( int time ) 
        {
            try
            {
                Thread.Sleep( time );
            } 
            catch ( Exception e ) {
                ATLog.e( TAG, "ERROR. {0}", e.Message );
                ATLog.e( TAG, "ERROR. sleep({0}) - Failed to sleep thread", time );
            }
        }
    }
}
