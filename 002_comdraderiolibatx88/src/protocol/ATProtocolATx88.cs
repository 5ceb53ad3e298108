/*
 * Carries framed request and reply packets over an ATransport: each frame is PACK_PREFIX, a
 * command byte, a sub byte, optional data and the two suffix bytes. start() launches a background
 * receive thread that reads transport chunks into mRecvData, sends XOn/XOff frames by the
 * transport's available() count, and cuts complete frames from the queue, dispatching each by
 * command byte to a parse method. send() registers a Packet in the locked mPackets list, writes
 * the frame and polls until the receive thread attaches the matching reply or the timeout passes;
 * post() writes without waiting. Action and event frames also reach the IProtocolEventListener.
 * send() can only get a reply after start(), and stop() joins the thread.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Collections.Generic;

using com.draderio.lib.util;
using com.draderio.lib.util.diagnotics;
using com.draderio.lib.util.collections;

using com.draderio.lib.types;
using com.draderio.lib.transport;

using com.draderio.lib.protocol;
using com.draderio.lib.reader.protocol;

namespace com.draderio.lib.atx88.protocol
{
    public class ATProtocolATx88 : ATProtocol
    {
        #region Private Constance Value

        /// <summary>
        /// Size of the read buffer handed to mTransport.read, and the available() count above which
        /// the receive thread sends XOff once.
        /// </summary>
        private static readonly int MAX_BUFFER = 4 * 1024;
        /// <summary>
        /// available() count below which an earlier XOff is lifted with XOn; between the two limits
        /// the flow state is left as it is.
        /// </summary>
        private static readonly int MIN_BUFFER = 1 * 1024;

        /// <summary>
        /// Start byte of every frame built by build(), and the key the receive loop searches for to
        /// find where an incoming frame begins.
        /// </summary>
        private static readonly byte PACK_PREFIX = 0x7E;
        private static readonly byte PACK_SUFFIX1 = 0x0D;
        private static readonly byte PACK_SUFFIX2 = 0x0A;

        /// <summary>
        /// End marker searched with findPattern; the parse methods return the index just past it so
        /// the queue front can skip the whole frame.
        /// </summary>
        private static readonly byte[] PACK_SUFFIX = { PACK_SUFFIX1, PACK_SUFFIX2 };

        /// <summary>
        /// Prefix, command, sub and the two suffix bytes: the overhead build() adds to the data
        /// length, and the least the receive loop waits for after a prefix before it parses.
        /// </summary>
        private static readonly byte MIN_PACK_LENGTH = 5;
        private static readonly byte MIN_RES_PACK_LENGTH = 9;
        /// <summary>
        /// Least payload bytes between the sub byte and the suffix for param, action and debug
        /// replies; shorter frames are dropped. parseParam also reads a barcode reply's length byte
        /// at this offset.
        /// </summary>
        private static readonly byte RES_CODE_LENGTH = 4;

        /// <summary>
        /// One of the three patterns parseEvent takes as the end of a barcode event's data,
        /// together with the two prefixes below.
        /// </summary>
        private static readonly byte[] PACK_STOP_RESPONSE =
        {
            (byte)0x0D, (byte)0x0A, (byte)0x7E,
            (byte)0x41, (byte)0x73, (byte)0x30, (byte)0x30, (byte)0x30, (byte)0x30,
            (byte)0x0D, (byte)0x0A
        };

        /// <summary>
        /// Start of a following barcode event; parseEvent ends the current barcode data where this
        /// pattern begins, if it comes first.
        /// </summary>
        private static readonly byte[] PACK_PREFIX_FOR_BARCODE = 
        {
            (byte)0x0D, (byte)0x0A, (byte)0x7E, (byte)0x65, (byte)0x43
        };

        /// <summary>
        /// Start of a following tag event; parseEvent uses it the same way as the barcode prefix.
        /// </summary>
        private static readonly byte[] PACK_PREFIX_FOR_TAG =
        {
            (byte)0x0D, (byte)0x0A, (byte)0x7E, (byte)0x65, (byte)0x54
        };

        // Response command codes
        private const int RES_ACTION = 0x41;
        private const int RES_DEBUG = 0x44;
        private const int RES_ERROR = 0x45;
        /// <summary>
        /// RES_GET_PARAM and RES_SET_PARAM both go to parseParam, which adds 0x20 to the reply code
        /// to find the request registered by send().
        /// </summary>
        private const int RES_GET_PARAM = 0x52;
        private const int RES_SET_PARAM = 0x57;

        // Barcode event sub code
        private const int EVENT_BARCODE = 0x43;

        #endregion

        #region Private Member Variables

        /// <summary>
        /// Receives action and event frames. It may be null, in which case the parse methods only
        /// complete pending packets.
        /// </summary>
        private IProtocolEventListener mListener;

        private Thread mRecvThread;
        /// <summary>
        /// Loop flag read by both receive loops; stop() clears it and then joins the thread.
        /// </summary>
        private bool mIsAliveRecvThread;

        /// <summary>
        /// Raw received bytes. Only the receive thread and the parse methods it calls touch this
        /// queue, so it is used without a lock.
        /// </summary>
        private ByteQueue mRecvData;

        #endregion

        /// <summary>
        /// Requests waiting in send() for a reply. Callers of send() and the receive thread share
        /// the list, so each add, remove and search in send() and findPacket locks the list itself.
        /// </summary>
        private List<Packet> mPackets;

        #region Packet Class for ATx88

        /// <summary>
        /// Holds one request and a slot for its reply. send() keeps a reference and polls it, while
        /// the receive thread finds it in mPackets and fills in the reply.
        /// </summary>
        private class Packet
        {
            private int mCmd;
            private int mSub;
            
            private byte[] mData;
            /// <summary>
            /// Stays null until the receive thread stores the raw reply; isResponse() turns true at
            /// that moment.
            /// </summary>
            private byte[] mRes;

            public Packet(int cmd, int sub, byte[] data)
            {
                mCmd = cmd;
                mSub = sub;
                mData = data;

                mRes = null;
            }

            public int getCommand()
            {
                return mCmd;
            }

            public int getSubCode()
            {
                return mSub;
            }

            public byte[] getData()
            {
                return mData;
            }

            /// <summary>
            /// Polled every 10 ms by send(); the lock pairs it with setResponse on the receive
            /// thread.
            /// </summary>
            public bool isResponse()
            {
                lock (this)
                {
                    return mRes != null;
                }
            }

            /// <summary>
            /// Called from parseParam, parseAction or parseDebug with the bytes between the sub
            /// byte and the suffix.
            /// </summary>
            public void setResponse(byte[] res)
            {
                lock (this)
                {
                    mRes = res;
                }
            }

            public byte[] getResponse()
            {
                lock (this)
                {
                    return mRes;
                }
            }

            /// <summary>
            /// Same frame layout as post() produces; null if build() fails.
            /// </summary>
            public byte[] toBytes()
            {
                return ATProtocolATx88.build(mCmd, mSub, mData);
            }

            public override string ToString()
            {
                return String.Format("[{0}], [{1}], [{2}]", mCmd, mSub, Dump.dump(mData));
            }
        }

        #endregion

        #region Protected Method For ATProtocol

        /// <summary>
        /// Only sets up state; no thread runs and nothing is read until start() is called.
        /// </summary>
        public ATProtocolATx88(ATransport transport, IProtocolEventListener listener) : base(transport)
        {
            this.TAG = typeof(ATProtocolATx88).Name;

            mListener = listener;

            mRecvThread = null;
            mIsAliveRecvThread = false;

            mRecvData = new ByteQueue();

            mPackets = new List<Packet>();
        }

        /// <summary>
        /// Drops stale pending requests, then starts the receive thread. The flag is set before
        /// Start() so the loop does not exit at once. Always returns true.
        /// </summary>
        public override bool start()
        {
            mPackets.Clear();

            mRecvThread = new Thread(RecvThreadProc);
            // A background thread does not keep the process alive if stop() is never called.
            mRecvThread.IsBackground = true;
            mIsAliveRecvThread = true;
            mRecvThread.Start();

            ATLog.i(TAG, LEVEL_L4, "INFO, start()");

            return true;
        }

        /// <summary>
        /// Returns at once if start() never ran. If the thread is still running, stop() clears the
        /// loop flag and joins the thread, so the thread ends after its current read and parse
        /// pass. The pending list is then cleared, so any send() still waiting can no longer be
        /// matched and ends by timeout.
        /// </summary>
        public override void stop()
        {
            if (mRecvThread == null)
            {
                return;
            }

            if (mRecvThread.IsAlive == true)
            {
                mIsAliveRecvThread = false;
                // Blocks the caller until the loop sees the cleared flag and returns.
                mRecvThread.Join();

                mRecvThread = null;
            }

            mPackets.Clear();

            ATLog.i(TAG, LEVEL_L4, "INFO, stop()");
        }

        /// <summary>
        /// Writes the frame without waiting: the packet is not added to mPackets, so a param or
        /// debug reply to it is logged as unmatched and dropped, while an action reply still
        /// reaches the listener.
        /// </summary>
        public override ResultCode post(byte cmd, byte sub, byte[] data)
        {
            byte[] buffer = null;

            // Action commands have their own sub-code table, so for logging the sub byte is named
            // from a different table.
            string syb = cmd == Commands.ACTION ? ActSubCmdToString(sub) : SubCmdToString(sub);
            ATLog.i(TAG, LEVEL_L4, String.Format("INFO. [{0}][{1}][{2}]", CmdToString(cmd), syb, Dump.dump(data)));

            if ((buffer = build(cmd, sub, data)) == null)
            {
                ATLog.e(TAG, "ERROR. post([{0}], [{1}], [{2}]) - Failed to build send packet",
                  Convert.ToChar(cmd), Convert.ToChar(sub), Dump.dump(data));

                return ResultCode.ER_BUILD_SEND_PACKET;
            }

            // A write count of zero or less counts as failure.
            if (mTransport.write(buffer) <= 0)
            {
                ATLog.e(TAG, "ERROR. post([{0}], [{1}], [{2}]) - Failed to send packet",
                    Convert.ToChar(cmd), Convert.ToChar(sub), Dump.dump(data));

                return ResultCode.ER_SEND_PACKET;
            }

            ATLog.i(TAG, LEVEL_IO, "<<< SEND. [{0:d4}], [{1}]", buffer.Length, Dump.dump(buffer));

            return ResultCode.SUCCESS;
        }

        /// <summary>
        /// Blocks until a reply arrives and returns it wrapped in a Response, or returns a Response
        /// holding ER_BUILD_SEND_PACKET, ER_SEND_PACKET, ER_WAIT_RESOPNSE_TIMEOUT or
        /// ER_INVALID_RESPONSE. Once the packet has been added to mPackets, every return path
        /// removes it again.
        /// </summary>
        public override Response send(byte cmd, byte sub, byte[] data, int timeout)
        {            
            Packet pack = new Packet(cmd, sub, data);
            byte[] buffer = null;

            long tick = 0;

            Response res = null;

            string syb = cmd == Commands.ACTION ? ActSubCmdToString(sub) : SubCmdToString(sub);
            ATLog.i(TAG, LEVEL_L4, String.Format("INFO. [{0}][{1}][{2}]", CmdToString(cmd), syb, Dump.dump(data)));

            if ((buffer = pack.toBytes()) == null)
            {
                ATLog.e(TAG, "ERROR. send([{0}], [{1}], [{2}], {3}) - Failed to build send packet",
                  Convert.ToChar(cmd), Convert.ToChar(sub), Dump.dump(data), timeout);

                return new Response(ResultCode.ER_BUILD_SEND_PACKET);
            }

            // Registered before writing, so a reply that arrives before write() returns can
            // already be matched by the receive thread. If two callers wait on the same command
            // and sub, findPacket gives the reply to the one added first.
            lock (mPackets) { mPackets.Add(pack); }
            ATLog.i(TAG, LEVEL_L4, "@@@@ DEBUG. send([{0}], [{1}], [{2}], {3}) - Packet count [{4}]",
                Convert.ToChar(cmd), Convert.ToChar(sub), Dump.dump(data), timeout, mPackets.Count);

            if (mTransport.write(buffer) <= 0)
            {
                ATLog.e(TAG, "ERROR. send([{0}], [{1}], [{2}], {3}) - Failed to send packet",
                   Convert.ToChar(cmd), Convert.ToChar(sub), Dump.dump(data), timeout);

                // Removed so that a late reply is not stored in a packet no one is waiting on.
                lock (mPackets) { mPackets.Remove(pack); }

                return new Response(ResultCode.ER_SEND_PACKET);
            }

            ATLog.i(TAG, LEVEL_IO, "<<< SEND. [{0:d4}], [{1}]", buffer.Length, Dump.dump(buffer));

            // TickCount is an int that wraps; it is stored widened here and cast back in the check
            // below.
            tick = Environment.TickCount;

            while (pack.isResponse() != true)
            {
                // The unchecked int subtraction still gives the elapsed milliseconds across a
                // wrap: a start of 2147483000 and a current count of -2147483296 give 1000. With a
                // timeout of 1000, the reply is checked about 100 times before giving up.
                if (unchecked(Environment.TickCount - (int)tick) > timeout)
                {
                    ATLog.e(TAG, "ERROR. send([{0}], [{1}], [{2}], {3}) - Failed to response timeout",
                       Convert.ToChar(cmd), Convert.ToChar(sub), Dump.dump(data), timeout);

                    lock (mPackets) { mPackets.Remove(pack); }

                    return new Response(ResultCode.ER_WAIT_RESOPNSE_TIMEOUT);
                }

                // Polling interval; a reply is noticed up to about 10 ms after the receive thread
                // stores it.
                SysUtil.sleep(10);
            }

            try
            {
                // If building a Response from the raw reply bytes throws, the caller gets
                // ER_INVALID_RESPONSE instead.
                res = new Response(pack.getResponse());
            }
            catch (Exception)
            {
                ATLog.e(TAG, "ERROR. send([{0}], [{1}], [{2}], {3}) - Failed to invalid response",
                   Convert.ToChar(cmd), Convert.ToChar(sub), Dump.dump(data), timeout);

                lock (mPackets) { mPackets.Remove(pack); }

                return new Response(ResultCode.ER_INVALID_RESPONSE);
            }

            lock (mPackets) { mPackets.Remove(pack); }
            return res;
        }

        /// <summary>
        /// Builds a frame from cmd and sub, each cut to its low byte, plus optional data. For 2
        /// data bytes the result is 7 bytes: prefix, cmd, sub, d0, d1 and the two suffix bytes.
        /// Null or empty data gives the 5-byte frame. Any exception while filling returns null,
        /// which post() and send() report as ER_BUILD_SEND_PACKET.
        /// </summary>
        private static byte[] build(int cmd, int sub, byte[] data)
        {
            byte[] buffer = new byte[(data == null ? 0 : data.Length) + ATProtocolATx88.MIN_PACK_LENGTH];

            int pos = 0;

            try
            {
                buffer[pos++] = ATProtocolATx88.PACK_PREFIX;

                buffer[pos++] = (byte)cmd;
                buffer[pos++] = (byte)sub;

                if (data != null && data.Length != 0)
                {
                    // Data always starts at index 3, right after the prefix, command and sub.
                    Array.Copy(data, 0, buffer, 3, data.Length);
                    pos += data.Length;
                }

                buffer[pos++] = ATProtocolATx88.PACK_SUFFIX1;
                buffer[pos++] = ATProtocolATx88.PACK_SUFFIX2;
            }
            catch (Exception)
            {
                ATLog.e(typeof(ATProtocolATx88).Name, "ERROR. build() - Failed to build packet bytes");

                return null;
            }

            return buffer;
        }

        /// <summary>
        /// Returns the first match in insertion order. The loop runs on the receive thread under
        /// the list lock.
        /// </summary>
        private Packet findPacket(int cmd, int sub)
        {
            ATLog.i(TAG, LEVEL_L4, "@@@@ DEBUG. findPacket([{0}], [{1}]) - Packet count [{2}]", cmd, sub, mPackets.Count);

            // The lock is held only for the search; the caller stores the reply through the
            // Packet's own lock after this returns.
            lock (mPackets)
            {
                foreach (Packet pack in mPackets)
                {
                    if (pack.getCommand() == cmd && pack.getSubCode() == sub)
                    {
                        return pack;
                    }
                }
            }

            return null;
        }

        #endregion

        #region Private Method For Billing Station

        /// <summary>
        /// Handles get and set param replies; pos points at the first payload byte. Returns 0 when
        /// no suffix is queued yet, so the receive loop waits for more data without moving the
        /// front. Otherwise it returns the index just past the suffix, and the frame is dropped
        /// even if no request matched it.
        /// </summary>
        private int parseParam(int pos, int cmd, int sub)
        {
            int cmd1 = 0;
            
            int front = -1;

            int actPos = 0;

            byte[] buffer = null;

            Packet pack = null;
            
            // A barcode param reply has a length byte at pos + RES_CODE_LENGTH. The suffix search
            // starts after that many payload bytes, so suffix bytes inside the payload are
            // skipped.
            if (cmd == RES_GET_PARAM && sub == SubCommands.BARCODE)
            {
                // Example: a length byte of 10 at pos + 4 moves the search start to pos + 15,
                // which getPos maps to a queue position.
                actPos = mRecvData.getPos(pos + mRecvData.peek(pos + RES_CODE_LENGTH) + RES_CODE_LENGTH + 1);
            }
            else
            {
                actPos = pos;
            }

            // (1) Find suffix
            if ((front = mRecvData.findPattern(actPos, PACK_SUFFIX)) < 0)
            {
                // Returning 0 keeps the partial frame queued until the rest arrives.
                ATLog.e(TAG, "ERROR. parseParam({0}, [{1}], [{2}]) - Failed to find suffix",
                    pos, Convert.ToChar(cmd), Convert.ToChar(sub));

                return 0;
            }

            // (2) Check minimum response packet length
            if (mRecvData.getSize(pos, front) < RES_CODE_LENGTH)
            {
                ATLog.e(TAG, "ERROR. parseParam({0}, [{1}], [{2}]) - Not enough receive packet length",
                    pos, Convert.ToChar(cmd), Convert.ToChar(sub));

                // Too short to hold a reply code: returning past the suffix skips the frame.
                return front + PACK_SUFFIX.Length;
            }

            // (3) Build sub command
            cmd1 = cmd + 0x20;

            // (4) Find packet
            if ((pack = findPacket(cmd1, sub)) == null)
            {
                // No pending send() registered the reply code plus 0x20 with this sub; for
                // example, reply 0x52 looks for 0x72. Replies to post() calls end up here.
                ATLog.e(TAG, "ERROR. parseParam({0}, [{1}], [{2}]) - Failed to find sub command",
                  pos, Convert.ToChar(cmd), Convert.ToChar(sub));

                return front + PACK_SUFFIX.Length;
            }

            // (5) Peek reply data
            if ((buffer = mRecvData.peek(pos, front)) == null)
            {
                ATLog.e(TAG, "ERROR. parseParam({0}, [{1}], [{2}]) - Failed to find suffix",
                    pos, Convert.ToChar(cmd), Convert.ToChar(sub));

                return front + PACK_SUFFIX.Length;
            }

            // (6) Set response
            pack.setResponse(buffer);

            // Once the reply is stored, the waiting send() sees it on its next 10 ms poll.
            ATLog.i(TAG, LEVEL_L4, "INFO. parseParam({0}, [{1}], [{2}]) - [{3}]",
                pos, Convert.ToChar(cmd), Convert.ToChar(sub), front + PACK_SUFFIX.Length);

            return front + PACK_SUFFIX.Length;
        }

        /// <summary>
        /// Gives an action reply both to a matching pending send(), looked up by Commands.ACTION
        /// and this sub with no offset, and to the listener as RES_ACTION. A reply with no pending
        /// request still reaches the listener. Returns 0 or an index past the suffix, as parseParam
        /// does.
        /// </summary>
        private int parseAction(int pos, int sub)
        {
            int front = -1;

            byte[] buffer = null;

            Packet pack = null;

            // (1) Find suffix
            if ((front = mRecvData.findPattern(pos, PACK_SUFFIX)) < 0)
            {
                // Logged at info level; returning 0 leaves the partial frame for the next read.
                ATLog.i(TAG, LEVEL_L4, "ERROR. parseAction({0}, [{1}]) - Failed to find suffix",
                    pos, Convert.ToChar(sub));

                return 0;
            }                
            
            // (2) Check minimum response packet length
            if (mRecvData.getSize(pos, front) < RES_CODE_LENGTH)
            {
                ATLog.i(TAG, LEVEL_L4, "ERROR. parseAction({0}, [{1}]) - Not enough receive packet length",
                    pos, Convert.ToChar(sub));

                // Frames shorter than RES_CODE_LENGTH reach neither the pending request nor the
                // listener.
                return front + PACK_SUFFIX.Length;
            }

            // (3) Peek reply data
            if ((buffer = mRecvData.peek(pos, front)) == null)
            {
                ATLog.i(TAG, LEVEL_L4, "ERROR. parseAction({0}, [{1}]) - Failed to find suffix",
                    pos, Convert.ToChar(sub));

                return front + PACK_SUFFIX.Length;
            }

            // (4) Find packet
            if ((pack = findPacket(Commands.ACTION, sub)) != null)
            {
                pack.setResponse(buffer);
            }

            // (6) onEvent procedure
            if (mListener != null)
            {
                // The listener runs on the receive thread, so parsing of later frames waits until
                // it returns.
                mListener.onEvent(RES_ACTION, sub, buffer);
            }

            ATLog.i(TAG, LEVEL_L4, "INFO. parseAction({0}, [{1}]) - [{2}]", pos, Convert.ToChar(sub), front + PACK_SUFFIX.Length); return front + PACK_SUFFIX.Length;
        }

        /// <summary>
        /// Passes event frames only to the listener, under Commands.EVENT; no pending request is
        /// completed. Returns 0 when no end marker is queued yet.
        /// </summary>
        private int parseEvent(int pos, int sub)
        {
            int front = -1;

            byte[] buffer = null;

            // (1) Find suffix
            if (sub == EVENT_BARCODE)
            {
                // Barcode data ends at the nearest of three patterns: the next barcode event, the
                // next tag event or PACK_STOP_RESPONSE, rather than at the first suffix.
                front = mRecvData.findPattern(pos, PACK_PREFIX_FOR_BARCODE);

                int next = mRecvData.findPattern(pos, PACK_PREFIX_FOR_TAG);
                // The distance from pos, taken with getSize, decides which candidate comes first.
                // For example, a barcode prefix at distance 20 and a tag prefix at distance 12
                // pick the tag prefix.
                if (next >= 0 && (front < 0 || mRecvData.getSize(pos, next) < mRecvData.getSize(pos, front)))
                {
                    front = next;
                }

                next = mRecvData.findPattern(pos, PACK_STOP_RESPONSE);
                if (next >= 0 && (front < 0 || mRecvData.getSize(pos, next) < mRecvData.getSize(pos, front)))
                {
                    front = next;
                }
            }
            else
            {
                // Events with any other sub code end at the first suffix.
                front = mRecvData.findPattern(pos, PACK_SUFFIX);
            }            

            if (front < 0)
            {
                // No end marker yet: the event stays queued until more bytes arrive.
                return 0;
            }

            // (2) Peek reply data
            if ((buffer = mRecvData.peek(pos, front)) == null)
            {
                ATLog.e(TAG, "ERROR. parseEvent({0}, [{1}]) - Failed to peek data(return:{2})",
                    pos, Convert.ToChar(sub), front + PACK_SUFFIX.Length);

                return front + PACK_SUFFIX.Length;
            }

            // (3) onEvent procedure
            if (mListener != null)
            {
                // With a null listener, the event data is read from the queue and then dropped.
                mListener.onEvent(Commands.EVENT, sub, buffer);
            }

            return front + PACK_SUFFIX.Length;
        }

        /// <summary>
        /// Debug replies complete a pending send() registered with Commands.DEBUG and this sub;
        /// they are not passed to the listener. Returns 0 or an index past the suffix, as
        /// parseParam does.
        /// </summary>
        private int parseDebug(int pos, int sub)
        {
            int cmd = 0;

            int front = -1;

            byte[] buffer = null;

            Packet pack = null;

            // (1) Find suffix
            if ((front = mRecvData.findPattern(pos, PACK_SUFFIX)) < 0)
            {
                ATLog.e(TAG, "ERROR. parseDebug({0}, [{1}]) - Failed to find suffix",
                    pos, Convert.ToChar(sub));

                return 0;
            }

            // (2) Check minimum response packet length
            if (mRecvData.getSize(pos, front) < RES_CODE_LENGTH)
            {
                ATLog.e(TAG, "ERROR. parseDebug({0}, [{1}]) - Not enough receive packet length",
                    pos, Convert.ToChar(sub));

                return front + PACK_SUFFIX.Length;
            }

            // (3) Build sub command
            cmd = Commands.DEBUG;

            // (4) Find packet
            if ((pack = findPacket(cmd, sub)) == null)
            {
                // Replies with no pending request, including replies to post(), are dropped here.
                ATLog.e(TAG, "ERROR. parseDebug({0}, [{1}]) - Failed to find sub command",
                  pos, Convert.ToChar(sub));

                return front + PACK_SUFFIX.Length;
            }

            // (5) Peek reply data
            if ((buffer = mRecvData.peek(pos, front)) == null)
            {
                ATLog.e(TAG, "ERROR. parseDebug({0}, [{1}]) - Failed to find suffix",
                    pos, Convert.ToChar(sub));

                return front + PACK_SUFFIX.Length;
            }

            // (6) Set response
            pack.setResponse(buffer);

            ATLog.i(TAG, LEVEL_L4, "INFO. parseDebug({0}, [{1}]) - [{2}]",
                pos, Convert.ToChar(sub), front + PACK_SUFFIX.Length);

            return front + PACK_SUFFIX.Length;
        }

        /// <summary>
        /// Error frames are only logged as ASCII text. No pending request is completed, so a send()
        /// waiting on the failed command ends by timeout.
        /// </summary>
        private int parseError(int pos, int sub)
        {
            int front = -1;

            byte[] buffer = null;

            string str = "";

            // (1) Find suffix
            if ((front = mRecvData.findPattern(pos, PACK_SUFFIX)) < 0)
            {
                ATLog.e(TAG, "ERROR. parseError({0}, [{1}]) - Failed to find suffix",
                    pos, Convert.ToChar(sub));

                return 0;
            }

            // (3) Peek reply data
            if ((buffer = mRecvData.peek(pos, front)) == null)
            {
                ATLog.e(TAG, "ERROR. parseError({0}, [{1}]) - Failed to find suffix",
                    pos, Convert.ToChar(sub));

                return front + PACK_SUFFIX.Length;
            }
            // Bytes outside the ASCII range become '?' in the logged string.
            str = Encoding.ASCII.GetString(buffer);

            ATLog.e(TAG, "INFO. parseError({0}, [{1}]) - [{2}]", pos, Convert.ToChar(sub), str);

            return front + PACK_SUFFIX.Length;
        }
         
        /// <summary>
        /// Writes the fixed frame the receive thread uses to lift an earlier XOff.
        /// </summary>
        private void sendXOn()
        {
            mTransport.write(new byte[] { 0x7E, 0x78, 0x6F, 0x6E, 0x0D, 0x0A });
            Trace.WriteLine(String.Format("{0}, sendXOn", TAG));
        }

        /// <summary>
        /// Writes the fixed frame the receive thread sends once the transport's available() count
        /// exceeds MAX_BUFFER.
        /// </summary>
        private void sendXOff()
        {
            mTransport.write(new byte[] { 0x7E, 0x78, 0x6F, 0x66, 0x66, 0x0D, 0x0A });
            Trace.WriteLine(String.Format("{0}, sendXOff", TAG));
        }

        #endregion

        #region Private Thread Method

        /// <summary>
        /// Reads a chunk, updates flow control, appends the chunk to mRecvData, then parses every
        /// complete frame it can before reading again. Runs until stop() clears mIsAliveRecvThread.
        /// </summary>
        private void RecvThreadProc()
        {
            byte[] buffer = new Byte[MAX_BUFFER];

            int bytes = 0;

            int pos = 0;

            int cmd = 0;
            int sub = 0;

            // Variable for Check XOn/XOff
            int mBufSize = 0;
            // True while an XOff is in effect, so XOff and XOn are each sent once per threshold
            // crossing rather than on every read.
            bool mBufState = false;

            ATLog.i(TAG, LEVEL_L4, "+++ INFO. $RecvThreadProc");

            // Check Buffer Size
            int nBuffferSize = 0;
            // Last logged queue size; the size is logged only when it changes.
            int posBuffferSize = 0;

            while (mIsAliveRecvThread == true)
            {
                bytes = mTransport.read(buffer);

                // Nothing was read: wait 1 ms and poll again.
                if (bytes <= 0)
                {
                    SysUtil.sleep(1);
                    continue;
                }

                // (1) Buffer의 크기가 MAX_BUFFER보다 큰 경우
                mBufSize = mTransport.available();
                // Example: an available() count of 5000 sends XOff, a later 3000 changes nothing,
                // and a later 800 sends XOn.
                if (mBufSize > MAX_BUFFER)
                {
                    if (!mBufState)
                    {
                        sendXOff();
                        mBufState = true;
                    }
                }
                else if (mBufSize < MIN_BUFFER)
                {
                    if (mBufState)
                    {
                        sendXOn();
                        mBufState = false;
                    }
                }

                try
                {
                    // If enqueue throws, this chunk is not queued and the loop goes back to
                    // reading.
                    mRecvData.enqueue(buffer, bytes);

                    // Check Queue Whole size
                    posBuffferSize = mRecvData.getQueueSize();
                    if (nBuffferSize != posBuffferSize)
                    {
                        nBuffferSize = posBuffferSize;
                        ATLog.i(TAG, LEVEL_IO, "Protocol QueueSize : " + nBuffferSize);
                    }
                }
                catch (Exception)
                {
                    SysUtil.sleep(1);
                    continue;
                }

                //
                // (NOTE) Check suffix for spped of processing
                //
                if ((bytes >= PACK_SUFFIX.Length) && (buffer[bytes - 2] != PACK_SUFFIX1 && buffer[bytes - 1] != PACK_SUFFIX2))
                {
                    SysUtil.sleep(0);
                    continue;
                }

                // Parses frames one after another until no prefix is left or a frame is
                // incomplete; each success moves the queue front past the frame.
                while (mIsAliveRecvThread == true)
                {
                    // (1) Find Prefix
                    if ((pos = mRecvData.findKey(PACK_PREFIX)) < 0)
                    {
                        // No prefix is queued: leave the bytes and wait for the next read.
                        SysUtil.sleep(0);
                        break;
                    }

                    // (2) Check Receive packet length
                    if (mRecvData.getSize(pos) < MIN_PACK_LENGTH)
                    {
                        // Drops any bytes before the prefix and waits until the full minimum frame
                        // is queued.
                        mRecvData.setFront(pos);

                        SysUtil.sleep(0);
                        break;
                    }

                    // Positions wrap at getQueueSize(), so each step past a byte is reduced modulo
                    // that size.
                    pos++;
                    pos %= mRecvData.getQueueSize();

                    // (3) Command
                    cmd = 0xFF & mRecvData.peek(pos++);
                    pos %= mRecvData.getQueueSize();

                    // (4) Sub Command
                    sub = 0xFF & mRecvData.peek(pos++);
                    // pos now points at the first payload byte: a prefix at 10 gives the command
                    // at 11, the sub at 12 and the payload from 13.
                    pos %= mRecvData.getQueueSize();

                    // (5) Parse packet
                    switch (cmd)
                    {
                        // Each parse method returns 0 for an incomplete frame, or the index past
                        // the frame's end.
                        case RES_GET_PARAM:
                        case RES_SET_PARAM:
                            pos = parseParam(pos, cmd, sub);
                            break;

                        case RES_ACTION:
                            pos = parseAction(pos, sub);
                            break;

                        case Commands.EVENT:
                            pos = parseEvent(pos, sub);
                            break;

                        case RES_DEBUG:
                            pos = parseDebug(pos, sub);
                            break;

                        case RES_ERROR:
                            pos = parseError(pos, sub);
                            break;

                        // An unknown command leaves pos after the sub byte, so setFront below
                        // drops only the prefix, command and sub, and the search resumes from
                        // there.
                        default:
                            ATLog.e(TAG, "ERROR. Unknown command [0x{0:X2}] {1}", cmd, pos);
                            break;
                    }

                    // A result of 0 means the current frame is incomplete: keep it and read more.
                    if (pos <= 0)
                    {
                        SysUtil.sleep(0);
                        break;
                    }
                    else
                    {
                        // Consumes the parsed frame by moving the queue front to pos.
                        mRecvData.setFront(pos);

                        SysUtil.sleep(0);
                    }
                }
            }

            ATLog.i(TAG, LEVEL_L4, "--- INFO. $ParseThread.run()");
        }

        #endregion

        #region Private Method For Debug

        /// <summary>
        /// Builds a log label for a command byte: the name plus two uppercase hex digits in
        /// parentheses. A byte outside the switch gives Unknown followed by its hex value.
        /// </summary>
        private string CmdToString(byte cmd)
        {
            string label = string.Empty;
            switch (cmd)
            {
                case Commands.ACTION:
                    label = "Action";
                    break;

                case Commands.DEBUG:
                    label = "Debug";
                    break;

                case Commands.EVENT:
                    label = "Event";
                    break;

                case Commands.GET_PARAM:
                    label = "Get Param";
                    break;

                case Commands.SET_PARAM:
                    label = "Set Param";
                    break;

                default:
                    label = "Unknown";
                    break;
            }

            label += string.Format("({0:X2})", cmd);
            return label;
        }

        /// <summary>
        /// Same format for action sub codes; post() and send() use it only when the command is
        /// Commands.ACTION.
        /// </summary>
        private string ActSubCmdToString(byte sub)
        {
            string label = string.Empty;
            switch (sub)
            {
                case ActSubCommands.BLOCK_ERASE:
                    label = "Block Erase";
                    break;

                case ActSubCommands.BLOCK_WRITE:
                    label = "Block Write";
                    break;

                case ActSubCommands.DECODE_START:
                    label = "Decode Start";
                    break;

                case ActSubCommands.DEFAULT_PARAM:
                    label = "Default Parameter";
                    break;

                case ActSubCommands.ENTER_BARCODE_BYPASS_MODE:
                    label = "Enter Barcode ByPAss Mode";
                    break;

                case ActSubCommands.ENTER_BYPASS_MODE:
                    label = "Enter ByPass Mode";
                    break;

                case ActSubCommands.HARD_RESET_REQ:
                    label = "Hard Reset";
                    break;

                case ActSubCommands.INVENTORY:
                    label = "Inventory";
                    break;

                case ActSubCommands.KILL:
                    label = "Kill";
                    break;

                case ActSubCommands.LEAVE_BYPASS_MODE:
                    label = "Leave ByPass Mode";
                    break;

                case ActSubCommands.LOAD_STORED_TAG:
                    label = "Load Stored TAG";
                    break;

                case ActSubCommands.LOCK:
                    label = "Lock";
                    break;

                case ActSubCommands.PERMALOCK:
                    label = "Permalock";
                    break;

                case ActSubCommands.READ_MEMORY:
                    label = "Read Memory";
                    break;

                case ActSubCommands.REMOVE_ALL_STORED_TAG:
                    label = "Remove All Stored TAG";
                    break;

                case ActSubCommands.SAVE_PARAM:
                    label = "Save Parameter";
                    break;

                case ActSubCommands.SAVE_STORED_TAG:
                    label = "Save Stored TAG";
                    break;

                case ActSubCommands.SOFT_RESET_REQ:
                    label = "Soft Reset";
                    break;

                case ActSubCommands.STOP:
                    label = "Stop Operation";
                    break;

                case ActSubCommands.WRITE_MEMORY:
                    label = "Write Memory";
                    break;

                default:
                    label = "Unknown";
                    break;
            }

            label += string.Format("({0:X2})", sub);
            return label;
        }

        /// <summary>
        /// Same format for the sub codes of every other command.
        /// </summary>
        private string SubCmdToString(byte sub)
        {
            string label = string.Empty;
            switch (sub)
            {
                case SubCommands.ACCESS_PASSWORD:
                    label = "Access Password";
                    break;

                case SubCommands.ACTION_READ_LEN:
                    label = "Act Read Len";
                    break;

                case SubCommands.ALGORITHM:
                    label = "Algorithm";
                    break;

                case SubCommands.AUTO_OFF_TIME:
                    label = "Auto Off Time";
                    break;

                case SubCommands.AUTO_SAVE_MODE:
                    label = "Auto Save Mode";
                    break;

                case SubCommands.BARCODE:
                    label = "Barcode Param";
                    break;

                case SubCommands.BARCODE_RF_POWER:
                    label = "Barcode Power";
                    break;

                case SubCommands.BARCODE_REVISION:
                    label = "Barcode Revision";
                    break;

                case SubCommands.BARCODE_STATUS:
                    label = "Barcode Status";
                    break;

                case SubCommands.BATTERY_VOLTAGE:
                    label = "Battery Remains";
                    break;

                case SubCommands.BUZZER:
                    label = "Buzzer";
                    break;

                case SubCommands.COMM_TYPE:
                    label = "Comm Type";
                    break;

                case SubCommands.CONTINUOUS_MODE:
                    label = "Continuous Mode";
                    break;

                case SubCommands.DISPLAY_OFF_TIME:
                    label = "Display Off Time";
                    break;

                case SubCommands.EPC_MASK:
                    label = "EPC Mask";
                    break;

                case SubCommands.EPC_MASK_DATA:
                    label = "EPC Mask Data";
                    break;

                case SubCommands.EPC_MASK_MODE:
                    label = "EPC Mask Mode";
                    break;

                case SubCommands.EXTEND:
                    label = "Extend";
                    break;

                case SubCommands.FIRMWARE_VERSION:
                    label = "Firmware Version";
                    break;

                case SubCommands.IDLE_TIME:
                    label = "Idle Time";
                    break;

                case SubCommands.INVENTORY_SESSION:
                    label = "Inventory Session";
                    break;

                case SubCommands.INTEVTORY_TIME:
                    label = "Inventory Time";
                    break;

                case SubCommands.KEY_ACTION:
                    label = "Key Action";
                    break;

                case SubCommands.LBT:
                    label = "LBT";
                    break;

                case SubCommands.LBT_FREQUENCY:
                    label = "LBT Frequency";
                    break;

                case SubCommands.LBT_MASK:
                    label = "LBT Mask";
                    break;

                case SubCommands.LIMIT_COUNT:
                    label = "Limit Tag Count";
                    break;

                case SubCommands.MASK:
                    label = "Mask";
                    break;

                case SubCommands.MASK_ACTION:
                    label = "Mask Action";
                    break;

                case SubCommands.MASK_BANK:
                    label = "Mask Bank";
                    break;

                case SubCommands.MASK_OFFSET:
                    label = "Mask Offset";
                    break;

                case SubCommands.MASK_TARGET:
                    label = "Mask Target";
                    break;

                case SubCommands.MASK_USED:
                    label = "Mask Used";
                    break;

                case SubCommands.MAXQ:
                    label = "MAX Q";
                    break;

                case SubCommands.MINQ:
                    label = "MIN Q";
                    break;

                case SubCommands.OPERATION_MODE:
                    label = "Operation Mode";
                    break;

                case SubCommands.OPERATION_TIME:
                    label = "Operation Time";
                    break;

                case SubCommands.POWER:
                    label = "Power Gain";
                    break;

                case SubCommands.POWER_RANGE:
                    label = "Power Gain Range";
                    break;

                case SubCommands.REGION:
                    label = "Region";
                    break;

                case SubCommands.REGISTRATION:
                    label = "Register";
                    break;

                case SubCommands.REMOTE_MODE:
                    label = "Remote Mode";
                    break;

                case SubCommands.REPORT_MODE:
                    label = "Report Mode";
                    break;

                case SubCommands.REPORT_RSSI:
                    label = "Report RSSI";
                    break;

                case SubCommands.RFID_VERSION:
                    label = "RFID Version";
                    break;

                case SubCommands.SAME_REPORT_TIME:
                    label = "Same TAG Report Time";
                    break;

                case SubCommands.SELECTION_FLAG:
                    label = "Selection Flag";
                    break;

                case SubCommands.SERIAL_NUMBER:
                    label = "Serial Number";
                    break;

                case SubCommands.SESSION_FLAG:
                    label = "Session Flag";
                    break;

                case SubCommands.START_Q:
                    label = "Start Q";
                    break;

                case SubCommands.STORED_MODE:
                    label = "Stored Mode";
                    break;

                case SubCommands.STORED_TAG_COUNT:
                    label = "Stored TAG Count";
                    break;

                case SubCommands.TIME:
                    label = "Time";
                    break;

                case SubCommands.LINK_PROFILE:
                    label = "Link Profile(current)";
                    break;

                case SubCommands.DEFAULT_LINK_PROFILE:
                    label = "Link Profile(default)";
                    break;

                case SubCommands.CW_DELAY:
                    label = "CW Delay";
                    break;
                    
                default:
                    label = "Unknown";
                    break;
            }

            label += string.Format("({0:X2})", sub);
            return label;
        }

        #endregion        
    }
}
