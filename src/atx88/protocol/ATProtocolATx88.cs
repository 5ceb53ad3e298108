/*
 * Implements a framed request/response protocol over an ATransport, where each outgoing frame is
 * the prefix byte, a command byte, a sub byte, optional data and the two suffix bytes. send()
 * registers a Packet in mPackets, writes it, and polls until the background receiver thread fills
 * in its response or the timeout passes; post() only writes. The receiver thread started by
 * start() reads transport chunks into mRecvData and sends flow-control frames. It finds each frame
 * by its prefix and dispatches on the command byte to a parse method, which returns where the next
 * frame starts. Replies are matched to pending Packets by command and sub, while events and action
 * stops go to the listener. start() must have run for send() to get a reply, and stop() ends the
 * thread.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Collections.Generic;

using com.draderio.lib.reader.protocol;
using com.draderio.lib.transport;
using com.draderio.lib.types;
using com.draderio.lib.protocol;
using com.draderio.lib.util.collections;
using com.draderio.lib.util.diagnotics;
using System.Threading;
using com.draderio.lib.util;

namespace com.draderio.lib.atx88.protocol
{
    /// <summary>
    /// One instance owns all protocol traffic for its transport, and its receiver thread is the
    /// only reader of mRecvData.
    /// </summary>
    public sealed class ATProtocolATx88 : ATProtocol
    {
        //=========================================================================================
        #region Private / Protected Field members

        private static readonly int MAX_BUFFER = 4096;

        /// <summary>
        /// Count of waiting transport bytes below which a paused device is resumed with an XOn
        /// frame; between this and MAX_BUFFER the flow state is left unchanged.
        /// </summary>
        private static readonly int MIN_BUFFER = 1024;

        /// <summary>
        /// Marks the start of every frame; the receiver thread locates frames by searching
        /// mRecvData for this byte.
        /// </summary>
        private static readonly byte PACK_PREFIX = 0x7E;

        /// <summary>
        /// Every frame ends with these two bytes in this order; PACK_SUFFIX is the pattern searched
        /// for to find a frame's end.
        /// </summary>
        private static readonly byte PACK_SUFFIX1 = 0x0D;
        private static readonly byte PACK_SUFFIX2 = 0x0A;

        private static readonly byte[] PACK_SUFFIX = new byte[] { PACK_SUFFIX1, PACK_SUFFIX2 };

        /// <summary>
        /// Smallest whole frame: prefix, command, sub and the two suffix bytes, with no data. The
        /// receiver waits until at least this many bytes are queued from a prefix before reading
        /// the command.
        /// </summary>
        private static readonly byte MIN_PACK_LENGTH = 5;

        private static readonly byte MIN_RES_PACK_LENGTH = 9;
        /// <summary>
        /// Minimum number of bytes the param, action and debug parsers require between the data
        /// start and the suffix; for an R/H reply it is also the offset of the length byte.
        /// </summary>
        private static readonly byte RES_CODE_LENGTH = 4;

        /// <summary>
        /// Stop-response frame preceded by the two suffix bytes that end the frame before it;
        /// parseEvent uses it as one possible end of a barcode event.
        /// </summary>
        private static readonly byte[] PACK_STOP_RESPONSE = new byte[] {
            PACK_SUFFIX1, PACK_SUFFIX2, PACK_PREFIX, 0x41, 0x73, 0x30, 0x30, 0x30, 0x30, PACK_SUFFIX1, PACK_SUFFIX2
        };

        /// <summary>
        /// Suffix of one frame followed by the start of a barcode event frame; marks where a
        /// barcode event's data stops.
        /// </summary>
        private static readonly byte[] PACK_PREFIX_FOR_BARCODE = new byte[] {
            PACK_SUFFIX1, PACK_SUFFIX2, PACK_PREFIX, 0x65, 0x43
        };

        /// <summary>
        /// Suffix of one frame followed by the start of a tag event frame; also a possible end of a
        /// barcode event.
        /// </summary>
        private static readonly byte[] PACK_PREFIX_FOR_TAG = new byte[] {
            PACK_SUFFIX1, PACK_SUFFIX2, PACK_PREFIX, 0x65, 0x54
        };

        /// <summary>
        /// Receives action-stopped and event notifications from the receiver thread; may be null,
        /// in which case those notifications are dropped.
        /// </summary>
        private com.draderio.lib.protocol.IProtocolEventListener mListener;

        private Thread mRecvThread;
        /// <summary>
        /// Loop flag of the receiver thread; start() sets it before starting the thread, and stop()
        /// clears it and then joins.
        /// </summary>
        private bool mIsAliveRecvThread;

        /// <summary>
        /// Received bytes not yet consumed; positions into it wrap modulo its queue size. Only the
        /// receiver thread and the parse methods it calls use it.
        /// </summary>
        private ByteQueue mRecvData;

        /// <summary>
        /// Requests sent by send() that are still waiting for a reply. Both the caller's thread and
        /// the receiver thread use it, so adds, removes and searches run under lock(mPackets).
        /// </summary>
        private List<Packet> mPackets;

        #endregion

        //=========================================================================================
        #region Public Constructors

        public ATProtocolATx88(com.draderio.lib.transport.ATransport transport, com.draderio.lib.protocol.IProtocolEventListener listener)
            : base(transport)
        {
            // TAG names this class in every log line written by the instance.
            TAG = typeof(ATProtocolATx88).Name;

            mListener = listener;

            mRecvThread = null;
            mIsAliveRecvThread = false;

            mRecvData = new ByteQueue();

            mPackets = new List<Packet>();
        }

        #endregion

        //=========================================================================================
        #region Public Implements (ATProtocol)

        public sealed override bool start()
        {
            // Drops requests left from an earlier run so they are not matched to new replies.
            mPackets.Clear();

            mRecvThread = new Thread(new ThreadStart(RecvThreadProc));
            // Background thread, so it does not keep the process alive if stop() is never called.
            mRecvThread.IsBackground = true;
            // Set before Start() so the loop condition is already true when the thread first runs.
            mIsAliveRecvThread = true;
            mRecvThread.Start();

            ATLog.i(TAG, ATProtocol.LEVEL_L4, "INFO, start()");

            return true;
        }

        public sealed override void stop()
        {
            // Calling stop() before start() does nothing.
            if (mRecvThread == null)
            {
                return;
            }

            // Only a still-running thread is signalled and joined; Join blocks the caller until
            // the receive loop sees the cleared flag and returns.
            if (mRecvThread.IsAlive)
            {
                mIsAliveRecvThread = false;
                mRecvThread.Join();
                mRecvThread = null;
            }

            // Pending requests are discarded; a send() still polling on another thread keeps its
            // own Packet, which nothing can match any longer.
            mPackets.Clear();

            ATLog.i(TAG, ATProtocol.LEVEL_L4, "INFO, stop()");
        }

        /// <summary>
        /// Writes one frame without registering it in mPackets, so no caller waits on it and a
        /// param or debug reply to it finds no matching packet. Returns InvalidSendPacket if the
        /// frame cannot be built, and SendFail if the transport write returns zero or less.
        /// </summary>
        public sealed override ResultCode post(byte cmd, byte sub, byte[] data)
        {
            byte[] packet = null;

            // Action commands ('a') have their own sub-code names; every other command is
            // described with the parameter sub-code table.
            string subcode = (cmd == 'a') ? ActSubCmdToString(sub) : SubCmdToString(sub);
            ATLog.i(TAG, ATProtocol.LEVEL_L4, string.Format("INFO. [{0}][{1}][{2}]"
                , CmdToString(cmd), subcode, Dump.dump(data)));

            if ((packet = ATProtocolATx88.build(cmd, sub, data)) == null)
            {
                ATLog.e(TAG, "ERROR. post([{0}], [{1}], [{2}]) - Failed to build send packet", Convert.ToChar(cmd), Convert.ToChar(sub), Dump.dump(data));
                return ResultCode.InvalidSendPacket;
            }

            if (mTransport.write(packet) <= 0)
            {
                ATLog.e(TAG, "ERROR. post([{0}], [{1}], [{2}]) - Failed to send packet", Convert.ToChar(cmd), Convert.ToChar(sub), Dump.dump(data));
                return ResultCode.SendFail;
            }

            ATLog.i(TAG, ATProtocol.LEVEL_IO, "<<< SEND. [{0:d4}], [{1}]", packet.Length, Dump.dump(packet));

            return ResultCode.NoError;
        }

        /// <summary>
        /// Sends a frame and blocks the calling thread until the receiver thread stores a reply in
        /// its Packet or timeout milliseconds pass. The reply is found by command and sub, so this
        /// relies on start() having been called.
        /// </summary>
        public sealed override Response send(byte cmd, byte sub, byte[] data, Int32 timeout)
        {
            Packet packet = new Packet(cmd, sub, data);

            string subcode = (cmd == 'a') ? ActSubCmdToString(sub) : SubCmdToString(sub);
            ATLog.i(TAG, ATProtocol.LEVEL_L4, string.Format("INFO. [{0}][{1}][{2}]"
                , CmdToString(cmd), subcode, Dump.dump(data)));

            // Built from the packet's own fields, so the bytes written match what findPacket later
            // compares against.
            var raw = packet.toBytes();

            if (raw == null)
            {
                ATLog.e(TAG, "ERROR. send([{0}], [{1}], [{2}], {3}) - Failed to build send packet"
                    , Convert.ToChar(cmd), Convert.ToChar(sub), Dump.dump(data), timeout);

                return new Response(ResultCode.InvalidSendPacket);
            }

            // Registered before writing so a reply that arrives right after the write already has
            // a packet to land in.
            lock (mPackets)
            {
                mPackets.Add(packet);
            }
            ATLog.i(TAG, ATProtocol.LEVEL_L4, "@@@@ DEBUG. send([{0}], [{1}], [{2}], {3}) - Packet count [{4}]"
                , Convert.ToChar(cmd), Convert.ToChar(sub), Dump.dump(data), timeout, mPackets.Count);

            if (mTransport.write(raw) <= 0)
            {
                ATLog.e(TAG, "ERROR. send([{0}], [{1}], [{2}], {3}) - Failed to send packet"
                    , Convert.ToChar(cmd), Convert.ToChar(sub), Dump.dump(data), timeout);

                // Every exit path after registration removes the packet, so mPackets holds only
                // requests still being waited on.
                lock (mPackets)
                {
                    mPackets.Remove(packet);
                }

                return new Response(ResultCode.SendFail); 
            }

            ATLog.i(TAG, ATProtocol.LEVEL_IO, "<<< SEND. [{0:d4}], [{1}]", raw.Length, Dump.dump(raw));

            // Elapsed time is the difference of TickCount values, and int subtraction in the
            // default unchecked context keeps it right across TickCount's wrap-around. Example:
            // with a timeout of 500, the first check after more than 500 ms since the write
            // returns Timeout; checks run about every 10 ms.
            int start = Environment.TickCount;
            while (!packet.isResponse())
            {
                if (((Environment.TickCount - start) > timeout))
                {
                    ATLog.e(TAG, "ERROR. send([{0}], [{1}], [{2}], {3}) - Failed to response timeout"
                        , Convert.ToChar(cmd), Convert.ToChar(sub), Dump.dump(data), timeout);

                    lock (mPackets)
                    {
                        mPackets.Remove(packet);
                    }

                    return new Response(ResultCode.Timeout);
                }
                SysUtil.sleep(10);
            }

            Response ret;
            // An exception while building the Response from the raw reply is reported as
            // InvalidReceivePacket rather than thrown to the caller.
            try
            {
                ret = new Response(packet.getResponse());
            }
            catch
            {
                ATLog.e(TAG, "ERROR. send([{0}], [{1}], [{2}], {3}) - Failed to invalid response"
                    , Convert.ToChar(cmd), Convert.ToChar(sub), Dump.dump(data), timeout);

                lock (mPackets)
                {
                    mPackets.Remove(packet);
                }

                return new Response(ResultCode.InvalidReceivePacket); 
            }

            lock (mPackets)
            {
                mPackets.Remove(packet);
            }
            return ret;
        }

        #endregion

        //=========================================================================================
        #region Private Methods for general

        private static byte[] build(int cmd, int sub, byte[] data)
        {
            byte[] packet = new byte[(data == null ? 0 : data.Length) + MIN_PACK_LENGTH];

            int pos = 0;

            try
            {   // set command
                packet[pos++] = PACK_PREFIX;
                packet[pos++] = (byte)cmd;
                // set sub command
                packet[pos++] = (byte)sub;
                if (data != null && data.Length > 0)
                {   // check data
                    // Data always starts at index 3, right after prefix, cmd and sub.
                    Array.Copy(data, 0, packet, 3, data.Length);
                    pos += data.Length;
                }
                // set suffix
                packet[pos++] = ATProtocolATx88.PACK_SUFFIX1;
                packet[pos++] = ATProtocolATx88.PACK_SUFFIX2;
            }
            catch
            {
                ATLog.e(typeof(ATProtocolATx88).Name, "ERROR. build() - Failed to build packet bytes");
                return null;
            }

            return packet;
        }

        /// <summary>
        /// Returns the first pending request whose command and sub both match, or null. If two
        /// pending sends share a command and sub, the one added earlier gets the reply.
        /// </summary>
        private Packet findPacket(int cmd, int sub)
        {
            ATLog.i(TAG, ATProtocol.LEVEL_L4, "@@@@ DEBUG. findPacket([{0}], [{1}]) - Packet count [{2}]"
                , cmd, sub, mPackets.Count);

            lock (mPackets)
            {
                foreach (Packet packet in mPackets)
                {
                    if (packet.getCommand() == cmd &&
                        packet.getSubCode() == sub)
                    {
                        return packet;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Handles R and W replies whose data starts at pos, just past the sub byte. Returns 0 when
        /// the suffix is not yet queued, so the caller waits for more data. Otherwise it returns
        /// the position just after the suffix, which the caller makes the new queue front, dropping
        /// the frame whether or not it matched a request.
        /// </summary>
        private int parseParam(int pos, int cmd, int sub)
        {
            int suffix = -1;
            int queue_pos = 0;

            byte[] data_target = null;
            Packet packet = null;

            // An R/H reply carries a length byte RES_CODE_LENGTH bytes after pos, and the suffix
            // search starts past pos plus that length plus RES_CODE_LENGTH + 1, so suffix-valued
            // bytes inside that span do not end the frame. Example: a length byte of 10 starts the
            // search at pos + 15, mapped through getPos.
            if ((cmd == 'R') && (sub == 'H'))
            {
                queue_pos = mRecvData.getPos(pos + (mRecvData.peek(pos + ATProtocolATx88.RES_CODE_LENGTH) + ATProtocolATx88.RES_CODE_LENGTH + 1));
            }
            else
            {
                queue_pos = pos;
            }
            if ((suffix = mRecvData.findPattern(queue_pos, ATProtocolATx88.PACK_SUFFIX)) < 0)
            {
                ATLog.e(TAG, "ERROR. parseParam({0}, [{1}], [{2}]) - Failed to find suffix", pos, Convert.ToChar(cmd), Convert.ToChar(sub));
                return 0;
            }
            // Frames with fewer than RES_CODE_LENGTH bytes before the suffix are skipped without
            // matching any request.
            if (mRecvData.getSize(pos, suffix) < ATProtocolATx88.RES_CODE_LENGTH)
            {
                ATLog.e(TAG, "ERROR. parseParam({0}, [{1}], [{2}]) - Not enough receive packet length", pos, Convert.ToChar(cmd), Convert.ToChar(sub));
                return suffix + ATProtocolATx88.PACK_SUFFIX.Length;
            }

            // Replies carry the upper-case command, and adding 0x20 gives the lower-case command
            // to look up in mPackets. For example, 'R' (0x52) becomes 'r' (0x72).
            int target = cmd + 0x20;
            if ((packet = findPacket(target, sub)) == null)
            {
                ATLog.e(TAG, "ERROR. parseParam({0}, [{1}], [{2}]) - Failed to find sub command", pos, Convert.ToChar(cmd), Convert.ToChar(sub));
                return suffix + ATProtocolATx88.PACK_SUFFIX.Length;
            }

            // The stored reply is the bytes from pos up to the suffix; prefix, command, sub and
            // suffix are not part of it.
            if ((data_target = mRecvData.peek(pos, suffix)) == null)
            {
                ATLog.e(TAG, "ERROR. parseParam({0}, [{1}], [{2}]) - Failed to find suffix", pos, Convert.ToChar(cmd), Convert.ToChar(sub));
                return suffix + ATProtocolATx88.PACK_SUFFIX.Length;
            }

            // Setting the response is what ends the polling loop in send().
            packet.setResponse(data_target);

            ATLog.i(TAG, ATProtocol.LEVEL_L4, "INFO. parseParam({0}, [{1}], [{2}]) - [{3}]", pos, Convert.ToChar(cmd), Convert.ToChar(sub), suffix + ATProtocolATx88.PACK_SUFFIX.Length);
            return suffix + ATProtocolATx88.PACK_SUFFIX.Length;
        }

        /// <summary>
        /// Handles A frames. The data up to the suffix is stored as the reply of a pending action
        /// request with the same sub, if there is one. It is also passed to the listener as
        /// PROTOCOL_ACTION_STOPPED whether or not a request matched. Return values follow
        /// parseParam: 0 to wait for more data, otherwise the position past the suffix. Failures
        /// here are logged at info level rather than as errors.
        /// </summary>
        private int parseAction(int pos, int sub)
        {
            int next = -1;

            byte[] data_target = null;
            Packet packet = null;

            if ((next = mRecvData.findPattern(pos, ATProtocolATx88.PACK_SUFFIX)) < 0)
            {
                ATLog.i(TAG, ATProtocol.LEVEL_L4, "ERROR. parseAction({0}, [{1}]) - Failed to find suffix", pos, Convert.ToChar(sub));
                return 0;
            }
            if (mRecvData.getSize(pos, next) < ATProtocolATx88.RES_CODE_LENGTH)
            {
                ATLog.i(TAG, ATProtocol.LEVEL_L4, "ERROR. parseAction({0}, [{1}]) - Not enough receive packet length", pos, Convert.ToChar(sub));
                return next + ATProtocolATx88.PACK_SUFFIX.Length;
            }

            if ((data_target = mRecvData.peek(pos, next)) == null)
            {
                ATLog.i(TAG, ATProtocol.LEVEL_L4, "ERROR. parseAction({0}, [{1}]) - Failed to find suffix", pos, Convert.ToChar(sub));
                return next + ATProtocolATx88.PACK_SUFFIX.Length;
            }

            if ((packet = findPacket(Constant.CMD_ACTION, sub)) != null)
            {
                packet.setResponse(data_target);
            }
            if (mListener != null)
            {
                mListener.onEvent(ProtocolEvents.PROTOCOL_ACTION_STOPPED, sub, data_target);
            }

            ATLog.i(TAG, ATProtocol.LEVEL_L4, "INFO. parseAction({0}, [{1}]) - [{2}]", pos, Convert.ToChar(sub), next + ATProtocolATx88.PACK_SUFFIX.Length);
            return next + ATProtocolATx88.PACK_SUFFIX.Length;
        }

        /// <summary>
        /// Handles e frames, which are never matched to a request and go only to the listener as
        /// PROTOCOL_EVENTS. For most subs the event ends at the first suffix. For sub 'C' the data
        /// runs until the nearest following barcode event, tag event or stop-response frame,
        /// measured by getSize from pos. Such an event is therefore delivered only once one of
        /// those frames is also queued.
        /// </summary>
        private int parseEvent(int pos, int sub)
        {
            int next = -1;
            byte[] data_target = null;

            if (sub == 'C' /*ATP_CMD_SUB_BARCODE*/)
            {
                next = mRecvData.findPattern(pos, ATProtocolATx88.PACK_PREFIX_FOR_BARCODE);

                int other = mRecvData.findPattern(pos, ATProtocolATx88.PACK_PREFIX_FOR_TAG);
                // Example: if a tag event starts 20 bytes from pos and a barcode event 35 bytes
                // from pos, next becomes the tag event's position; a negative position means that
                // pattern is absent.
                if (other >= 0 && (next < 0 || mRecvData.getSize(pos, other) < mRecvData.getSize(pos, next)))
                {
                    next = other;
                }

                other = mRecvData.findPattern(pos, ATProtocolATx88.PACK_STOP_RESPONSE);
                if (other >= 0 && (next < 0 || mRecvData.getSize(pos, other) < mRecvData.getSize(pos, next)))
                {
                    next = other;
                }
            }
            else
            {
                next = mRecvData.findPattern(pos, ATProtocolATx88.PACK_SUFFIX);
            }

            if (next < 0)
            {
                // Nothing usable yet: 0 tells the receive loop to keep the bytes and wait for more
                // data.
                return 0;
            }

            if ((data_target = mRecvData.peek(pos, next)) == null)
            {
                ATLog.e(TAG, "ERROR. parseEvent({0}, [{1}]) - Failed to peek data(return:{2})"
                    , pos, Convert.ToChar(sub), next + ATProtocolATx88.PACK_SUFFIX.Length);
                return next + ATProtocolATx88.PACK_SUFFIX.Length;
            }

            if (mListener != null)
            {
                mListener.onEvent(ProtocolEvents.PROTOCOL_EVENTS, sub, data_target);
            }

            // For sub 'C', next is where the following pattern starts, and each of those patterns
            // begins with the two suffix bytes, so next + 2 lands on the following frame's prefix.
            return next + ATProtocolATx88.PACK_SUFFIX.Length;
        }

        /// <summary>
        /// Handles D frames like parseParam, but always looks up the request under
        /// Constant.CMD_DEBUG with the frame's sub, and has no length-byte case.
        /// </summary>
        private int parseDebug(int pos, int sub)
        {
            int suffix = -1;
            byte[] data_target = null;
            Packet packet = null;

            if ((suffix = mRecvData.findPattern(pos, ATProtocolATx88.PACK_SUFFIX)) < 0)
            {
                ATLog.e(TAG, "ERROR. parseDebug({0}, [{1}]) - Failed to find suffix", pos, Convert.ToChar(sub));
                return 0;
            }
            if (mRecvData.getSize(pos, suffix) < ATProtocolATx88.RES_CODE_LENGTH)
            {
                ATLog.e(TAG, "ERROR. parseDebug({0}, [{1}]) - Not enough receive packet length", pos, Convert.ToChar(sub));
                return suffix + ATProtocolATx88.PACK_SUFFIX.Length;
            }

            int target = Constant.CMD_DEBUG;
            if ((packet = findPacket(target, sub)) == null)
            {
                ATLog.e(TAG, "ERROR. parseDebug({0}, [{1}]) - Failed to find sub command", pos, Convert.ToChar(sub));
                return suffix + ATProtocolATx88.PACK_SUFFIX.Length;
            }

            if ((data_target = mRecvData.peek(pos, suffix)) == null)
            {
                ATLog.e(TAG, "ERROR. parseDebug({0}, [{1}]) - Failed to find suffix", pos, Convert.ToChar(sub));
                return suffix + ATProtocolATx88.PACK_SUFFIX.Length;
            }

            packet.setResponse(data_target);

            ATLog.i(TAG, ATProtocol.LEVEL_L4, "INFO. parseDebug({0}, [{1}]) - [{2}]", pos, Convert.ToChar(sub), suffix + ATProtocolATx88.PACK_SUFFIX.Length);
            return suffix + ATProtocolATx88.PACK_SUFFIX.Length;
        }

        /// <summary>
        /// Handles E frames by logging their data as text. It sets no request's response and raises
        /// no event, so a send() waiting on that command is not released by this frame.
        /// </summary>
        private int parseError(int pos, int sub)
        {
            int next = -1;
            byte[] data_target = null;
            String desc = "";

            if ((next = mRecvData.findPattern(pos, ATProtocolATx88.PACK_SUFFIX)) < 0)
            {
                ATLog.e(TAG, "ERROR. parseError({0}, [{1}]) - Failed to find suffix", pos, Convert.ToChar(sub));
                return 0;
            }

            if ((data_target = mRecvData.peek(pos, next)) == null)
            {
                ATLog.e(TAG, "ERROR. parseError({0}, [{1}]) - Failed to find suffix", pos, Convert.ToChar(sub));
                return next + ATProtocolATx88.PACK_SUFFIX.Length;
            }

            // Under ASCII decoding, bytes above 0x7F become '?'.
            desc = Encoding.ASCII.GetString(data_target);
            ATLog.e(TAG, "INFO. parseError({0}, [{1}]) - [{2}]", pos, Convert.ToChar(sub), desc);
            return next + ATProtocolATx88.PACK_SUFFIX.Length;
        }
        #endregion

        //=========================================================================================
        #region Private Implements

        private void sendXOn()
        {
            // Asks the device to resume sending with a frame holding the letters x, o, n between
            // prefix and suffix.
            mTransport.write(new byte[]{ PACK_PREFIX, (byte)'x', (byte)'o', (byte)'n', PACK_SUFFIX1, PACK_SUFFIX2});
            Trace.WriteLine(string.Format("{0}, sendXOn", TAG));
        }
        private void sendXOff()
        {
            // Pause frame with the same layout and the letters x, o, f, f; sent once when the
            // transport backlog passes MAX_BUFFER.
            mTransport.write(new byte[] { PACK_PREFIX, (byte)'x', (byte)'o', (byte)'f', (byte)'f', PACK_SUFFIX1, PACK_SUFFIX2 });
            Trace.WriteLine(string.Format("{0}, sendXOff", TAG));
        }
        /// <summary>
        /// Receive loop: reads a chunk, updates flow control, and appends the chunk to mRecvData.
        /// It then parses as many whole frames from the queue as it can. It runs until
        /// mIsAliveRecvThread is cleared, which is checked between reads and between frames.
        /// </summary>
        private void RecvThreadProc()
        {
            byte[] data_read = new byte[ATProtocolATx88.MAX_BUFFER];
            int read_count = 0;

            int front = 0;
            int command = 0;
            int subcmd = 0;

            int remains = 0;

            bool bSendXoff = false;

            ATLog.i(TAG, ATProtocol.LEVEL_L4, "+++ INFO. $RecvThreadProc");

            int before_queue_size = 0;
            int queue_size = 0;

            while (mIsAliveRecvThread)
            {
                // A read returning zero or less sleeps 1 ms and retries, so an idle transport does
                // not spin.
                if ((read_count = mTransport.read(data_read)) <= 0)
                {
                    SysUtil.sleep(1);
                    continue;
                }
                // Flow control with hysteresis, driven by bytes still waiting in the transport.
                // Above MAX_BUFFER (4096) an XOff is sent once and bSendXoff is set; only after
                // the count drops below MIN_BUFFER (1024) is an XOn sent and the flag cleared.
                // Example: 5000 sends XOff, 2000 changes nothing, 800 sends XOn.
                remains = mTransport.available();
                if (remains > ATProtocolATx88.MAX_BUFFER)
                {
                    if (!bSendXoff)
                    {
                        sendXOff();
                        bSendXoff = true;
                    }
                }
                else if (remains < ATProtocolATx88.MIN_BUFFER)
                {
                    if (bSendXoff)
                    {
                        sendXOn();
                        bSendXoff = false;
                    }
                }
                try
                {
                    mRecvData.enqueue(data_read, read_count);

                    // Queue size is logged only when it changes, so the IO log does not repeat one
                    // value.
                    queue_size = mRecvData.getQueueSize();
                    if (before_queue_size != queue_size)
                    {
                        before_queue_size = queue_size;
                        ATLog.i(TAG, ATProtocol.LEVEL_IO, "Protocol QueueSize : " + before_queue_size.ToString());
                    }
                }
                catch
                {
                    // If enqueueing throws, the loop returns to reading without parsing.
                    SysUtil.sleep(1);
                    continue;
                }

                // When the chunk has at least two bytes, its second-to-last byte is not
                // PACK_SUFFIX1 and its last byte is not PACK_SUFFIX2, parsing waits for a later
                // read. Chunks shorter than two bytes are always parsed.
                if (read_count >= ATProtocolATx88.PACK_SUFFIX.Length)
                {
                    if ((data_read[read_count - 2] != ATProtocolATx88.PACK_SUFFIX1) &&
                        (data_read[read_count - 1] != ATProtocolATx88.PACK_SUFFIX2))
                    {
                        SysUtil.sleep(0);
                        continue;
                    }
                }

                while (mIsAliveRecvThread)
                {
                    // No prefix in the queue: leave the bytes and wait for the next read.
                    if ((front = mRecvData.findKey(ATProtocolATx88.PACK_PREFIX)) < 0)
                    {
                        SysUtil.sleep(0);
                        break;
                    }
                    // Fewer than MIN_PACK_LENGTH bytes from the prefix on: setFront drops any
                    // bytes before the prefix, and the partial frame stays queued.
                    if (mRecvData.getSize(front) < ATProtocolATx88.MIN_PACK_LENGTH)
                    {
                        mRecvData.setFront(front);
                        SysUtil.sleep(0);
                        break;
                    }
                    // Indices wrap modulo the queue size. front steps over the prefix, reads
                    // command and sub, and ends on the first data byte, which is the pos every
                    // parse method receives. Each byte is masked to 0..255 before use.
                    front++;
                    front %= mRecvData.getQueueSize();
                    command = 0xFF & mRecvData.peek(front++);
                    front %= mRecvData.getQueueSize();
                    subcmd = 0xFF & mRecvData.peek(front++);
                    front %= mRecvData.getQueueSize();

                    // Each parser returns 0 to wait for more data, or the position after the
                    // frame. An unknown command leaves front just after its sub byte, so setFront
                    // drops the prefix, command and sub, and the next search starts from there.
                    switch (command)
                    {
                        case 'R':
                        case 'W':
                            front = parseParam(front, command, subcmd);
                            break;
                        case 'A':
                            front = parseAction(front, subcmd);
                            break;
                        case 'e':
                            front = parseEvent(front, subcmd);
                            break;
                        case 'D':
                            front = parseDebug(front, subcmd);
                            break;
                        case 'E':
                            front = parseError(front, subcmd);
                            break;
                        default:
                            ATLog.e(TAG, "ERROR. Unknown command [0x{0:X2}] {1}", command, front);
                            break;
                    }

                    // A result of 0 keeps the frame queued; the loop returns to reading and
                    // retries the frame after more data arrives.
                    if (front <= 0)
                    {
                        SysUtil.sleep(0);
                        break;
                    }

                    // remove data which were parsed.
                    mRecvData.setFront(front);
                    SysUtil.sleep(0);
                }
            }

            ATLog.i(TAG, ATProtocol.LEVEL_L4, "--- INFO. $ParseThread.run()");
        }

        /// <summary>
        /// Names a command for logs and appends its value as two hex digits; for example 'a' gives
        /// Action(61), and unlisted values give Unknown plus the hex.
        /// </summary>
        private String CmdToString(byte cmd)
        {
            string desc = string.Empty;

            switch (cmd)
            {
                case (byte)'a': desc = "Action"; break;
                case (byte)'d': desc = "Debug"; break;
                case (byte)'e': desc = "Event"; break;
                case (byte)'r': desc = "Get Param"; break;
                case (byte)'w': desc = "Set Param"; break;
                default: desc = "Unknown"; break;
            }
            desc += string.Format("({0:X2})", cmd);

            return desc;
        }

        /// <summary>
        /// Names an action sub-code for logs. Matching is case-sensitive, so 'E' and 'e' differ,
        /// and unlisted codes give Unknown plus the hex value.
        /// </summary>
        private String ActSubCmdToString(byte sub)
        {
            string desc = string.Empty;

            switch ((Char)sub)
            {
                case 'E': desc = "Block Erase"; break;
                case 'W': desc = "Block Write"; break;
                case 'd': desc = "Decode Start"; break;
                case 'a': desc = "Default Parameter"; break;
                case 'Y': desc = "Enter Barcode ByPAss Mode"; break;
                case 'B': desc = "Enter ByPass Mode"; break;
                case 'h': desc = "Hard Reset"; break;
                case 'f': desc = "Inventory"; break;
                case 'k': desc = "Kill"; break;
                case 'C': desc = "Leave ByPass Mode"; break;
                case 'L': desc = "Load Stored TAG"; break;
                case 'l': desc = "Lock"; break;
                case 'p': desc = "Permalock"; break;
                case 'r': desc = "Read Memory"; break;
                case 'D': desc = "Remove All Stored TAG"; break;
                case 'S': desc = "Save Parameter"; break;
                case 'T': desc = "Save Stored TAG"; break;
                case 'b': desc = "Soft Reset"; break;
                case 's': desc = "Stop Operation"; break;
                case 'w': desc = "Write Memory"; break;
                default: desc = "Unknown"; break;
            }
            desc += string.Format("({0:X2})", sub);

            return desc;
        }

        /// <summary>
        /// Names a parameter sub-code for logs. Literals such as 0x_33 use C# digit separators and
        /// equal 0x33, so 0x_33 gives Act Read Len(33).
        /// </summary>
        private String SubCmdToString(byte sub)
        {
            string desc = string.Empty;

            switch (sub)
            {
                case 0x77:  desc = "Access Password"; break;
                case 0x_33: desc = "Act Read Len"; break;
                case 0x47:  desc = "Algorithm"; break;
                case 0x74:  desc = "Auto Off Time"; break;
                case 0x4A:  desc = "Auto Save Mode"; break;
                case 0x48:  desc = "Barcode Param"; break;
                case 0x52:  desc = "Barcode Power"; break;
                case 0x4B:  desc = "Barcode Revision"; break;
                case 0x78:  desc = "Barcode Status"; break;
                case 0x65:  desc = "Battery Remains"; break;
                case 0x62:  desc = "Buzzer"; break;
                case 0x23:  desc = "Comm Type"; break;
                case 0x63:  desc = "Continuous Mode"; break;
                case 0x79:  desc = "Display Off Time"; break;
                case 0x64:  desc = "EPC Mask"; break;
                case 0x44:  desc = "EPC Mask Data"; break;
                case 0x75:  desc = "EPC Mask Mode"; break;
                case 0x_26: desc = "Extend"; break;
                case 0x76:  desc = "Firmware Version"; break;
                case 0x_30: desc = "Idle Time"; break;
                case 0x73:  desc = "Inventory Session"; break;
                case 0x_32: desc = "Inventory Time"; break;
                case 0x6B:  desc = "Key Action"; break;
                case 0x4C:  desc = "LBT"; break;
                case 0x46:  desc = "LBT Frequency"; break;
                case 0x_39: desc = "LBT Mask"; break;
                case 0x6C:  desc = "Limit Tag Count"; break;
                case 0x4D:  desc = "Mask"; break;
                case 0x41:  desc = "Mask Action"; break;
                case 0x42:  desc = "Mask Bank"; break;
                case 0x4F:  desc = "Mask Offset"; break;
                case 0x54:  desc = "Mask Target"; break;
                case 0x45:  desc = "Mask Used"; break;
                case 0x58:  desc = "MAX Q"; break;
                case 0x4E:  desc = "MIN Q"; break;
                case 0x6F:  desc = "Operation Mode"; break;
                case 0x69:  desc = "Operation Time"; break;
                case 0x70:  desc = "Power Gain"; break;
                case 0x61:  desc = "Power Gain Range"; break;
                case 0x67:  desc = "Region"; break;
                case 0x6A:  desc = "Register"; break;
                case 0x68:  desc = "Remote Mode"; break;
                case 0x6D:  desc = "Report Mode"; break;
                case 0x_38: desc = "Report RSSI"; break;
                case 0x56:  desc = "RFID Version"; break;
                case 0x_31: desc = "Same TAG Report Time"; break;
                case 0x55:  desc = "Selection Flag"; break;
                case 0x53:  desc = "Serial Number"; break;
                case 0x66:  desc = "Session Flag"; break;
                case 0x51:  desc = "Start Q"; break;
                case 0x49:  desc = "Stored Mode"; break;
                case 0x43:  desc = "Stored TAG Count"; break;
                case 0x72:  desc = "Time"; break;
                case 0x_34: desc = "Link Profile(current)"; break;
                case 0x_35: desc = "Link Profile(default)"; break;
                case 0x_36: desc = "CW Delay"; break;
                default: desc = "Unknown"; break;
            }
            desc += string.Format("({0:X2})", sub);

            return desc;
        }

        #endregion

        //=========================================================================================
        #region Private Classes

        private sealed class Packet
        {
            /// <summary>
            /// Request held while send() waits: command, sub and data are fixed at construction,
            /// while mRes starts null and is set once a reply is parsed.
            /// </summary>
            private int mCmd;
            private int mSub;
            private byte[] mData;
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
            /// Polled by send()'s thread while the receiver thread calls setResponse, so all access
            /// to mRes is under lock(this). Any non-null array, even an empty one, counts as a
            /// reply.
            /// </summary>
            public bool isResponse()
            {
                lock (this)
                {
                    return mRes != null;
                }
            }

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
            /// Builds the wire frame through build(); returns null if that fails.
            /// </summary>
            public byte[] toBytes()
            {
                return ATProtocolATx88.build(mCmd, mSub, mData);
            }

            public sealed override string ToString()
            {
                return string.Format("[{0}], [{1}], [{2}]", mCmd, mSub, Dump.dump(mData));
            }
        }

        #endregion
    }

}
