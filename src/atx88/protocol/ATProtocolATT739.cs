/*
 * Connects a command-and-response interface to an RFID reader and to a byte-stream transport.
 * Requests that come through send() are answered from static settings kept in this class, or
 * carried out as IRP1 messages through the shared ATModuleRfidUhfRM87X reader. Their results go
 * out as comma-separated ASCII payloads to the instance listener, and as action-state changes to
 * ATDeviceATT739.mListener. Separately, post() frames raw commands as '~', command, sub-code,
 * data, CR LF and writes them to the transport. A background thread started by start() reads the
 * transport into a byte queue, applies XON/XOFF flow control, and splits the stream into packets
 * that the parse methods match to pending requests or forward as events. During continuous
 * inventory, tags arrive through the reader's notification event, which getVersion() subscribes,
 * so getVersion() must run while connected before streamed tags are reported.
 */
using Draderio.NetAPI.Core;
using Draderio.NetAPI.Protocol.IRP1;
using com.draderio.lib.atx88.device;
using com.draderio.lib.module.rfid.uhf.module.rm87x;
using com.draderio.lib.protocol;
using com.draderio.lib.reader.protocol;
using com.draderio.lib.transport;
using com.draderio.lib.types;
using com.draderio.lib.util;
using com.draderio.lib.util.collections;
using com.draderio.lib.util.converts;
using com.draderio.lib.util.diagnotics;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;

namespace com.draderio.lib.atx88.protocol
{
    public class ATProtocolATT739 : ATProtocol
    {
        /// <summary>
        /// Size of the transport read buffer, and also the XOFF threshold: when more than 4096
        /// bytes are still available on the transport, the receive thread sends XOFF once.
        /// </summary>
        private static readonly int MAX_BUFFER = 0x1000;
        /// <summary>
        /// XON threshold: once a paused transport reports fewer than 1024 available bytes, the
        /// thread sends XON. The gap between 1024 and 4096 keeps the pair from toggling on every
        /// read.
        /// </summary>
        private static readonly int MIN_BUFFER = 0x400;

        /// <summary>
        /// Start byte of every frame. The receive loop searches the queue for it before reading the
        /// command and sub-code bytes that follow it.
        /// </summary>
        private static readonly byte PACK_PREFIX = (byte)'~';
        private static readonly byte PACK_PREFIX_e = (byte)'e';
        private static readonly byte PACK_PREFIX_T = (byte)'T';
        private static readonly byte PACK_SUFFIX1 = 0x0d;   // \r
        private static readonly byte PACK_SUFFIX2 = 0x0a;   // \n
        /// <summary>
        /// CR LF terminator that every parser searches for. Each parser returns the index just past
        /// it as the new queue front.
        /// </summary>
        private static readonly byte[] PACK_SUFFIX = new byte[] { 0x0d, 0x0a };
        /// <summary>
        /// Smallest frame: prefix, command, sub-code and the two terminator bytes, which is a frame
        /// with no data. build() sizes its array as the data length plus this value.
        /// </summary>
        private static readonly byte MIN_PACK_LENGTH = 5;
        private static readonly byte MIN_RES_PACK_LENGTH = 9;
        /// <summary>
        /// Length of the result code, such as "0000", that parsers require between the sub-code and
        /// the terminator before they accept a reply.
        /// </summary>
        private static readonly byte RES_CODE_LENGTH = 4;

        /// <summary>
        /// Used only by parseEvent, as one of the boundaries that can end a barcode event. It
        /// begins with the CR LF pair, so a match lands on the preceding terminator.
        /// </summary>
        private static readonly byte[] PACK_STOP_RESPONSE = new byte[] { 0x0D, 0x0A, 0x7E, 0x41, 0x73, 0x30, 0x30, 0x30, 0x30, 0x0D, 0x0A };
        /// <summary>
        /// Event-start patterns that parseEvent uses to find where a barcode event ends. Both begin
        /// with CR LF, so the index found is the end of the previous event's data.
        /// </summary>
        private static readonly byte[] PACK_PREFIX_FOR_BARCODE = new byte[] { 0x0D, 0x0A, 0x7E, 0x65, 0x43 };
        private static readonly byte[] PACK_PREFIX_FOR_TAG = new byte[] { 0x0D, 0x0A, 0x7E, 0x65, 0x54 };

        /// <summary>
        /// These settings are static, so every instance and every caller shares them. send() with
        /// CMD_SET_PARAM writes them and CMD_GET_PARAM reads them back. This one chooses between
        /// startScan() and scanTagOnce() for inventory.
        /// </summary>
        public static bool mIsContinuous = true;
        public static bool mIsRSSIEnable = true;
        /// <summary>
        /// Together with mMaskUsed, decides whether startScan() and startRead() first send a
        /// SelectTag_6C built from mMaskFilter.
        /// </summary>
        public static bool m_IsFilterTag = false;

        /// <summary>
        /// Memory bank passed to SelectTag_6C. send() only ever sets EPCMEM or TIDMEM, and
        /// PARAM_MASK_BANK reports them back as 1 or 2.
        /// </summary>
        public static MemoryBank mMaskBank = MemoryBank.EPCMEM;
        /// <summary>
        /// Mask kept as a hex string. It is converted to bytes for select, read, lock, permalock
        /// and kill, and it starts empty.
        /// </summary>
        public static String mMaskFilter = "";
        /// <summary>
        /// Set through PARAM_MASK_USERD. Masking applies only when both this and m_IsFilterTag are
        /// true.
        /// </summary>
        public static bool mMaskUsed = false;
        public static bool mIsPermaLock = false;

        /// <summary>
        /// Receives tag, access-result and raw packet events through onEvent. It is a different
        /// listener from ATDeviceATT739.mListener, which receives the onActionChanged calls.
        /// </summary>
        private IProtocolEventListener mListener;
        private Thread mRecvThread;
        /// <summary>
        /// Loop flag of the receive thread. stop() clears it and then joins, so the thread ends
        /// after it finishes its current read and parse pass.
        /// </summary>
        private bool mIsAliveRecvThread;

        /// <summary>
        /// Bytes received from the transport. Only the receive thread fills and parses it.
        /// Positions into it are wrapped by its queue size.
        /// </summary>
        private ByteQueue mRecvData;

        /// <summary>
        /// Pending requests that parseParam, parseAction and parseDebug look up by command and
        /// sub-code to attach responses. start() and stop() clear it.
        /// </summary>
        private List<Packet> mPackets;

        /// <summary>
        /// A request together with its reply. The reply is set on the receive thread and read by
        /// other threads, so the reply accessors lock on the instance. A null reply means none has
        /// arrived yet.
        /// </summary>
        private class Packet
        {
            private int mCmd;
            private int mSub;
            private byte[] mData;

            private byte[] mRes;

            public Packet(int cmd, int sub, byte[] data)
            {
                this.mCmd = cmd;
                this.mSub = sub;
                this.mData = data;
                this.mRes = null;
            }

            public int getCommand()
            {
                return this.mCmd;
            }

            public int getSubCode()
            {
                return this.mSub;
            }

            public byte[] getData()
            {
                return this.mData;
            }

            /// <summary>
            /// Becomes true once the receive thread has stored a reply through setResponse.
            /// </summary>
            public Boolean isResponse()
            {
                lock (this)
                {
                    return (this.mRes != null);
                }
            }

            public void setResponse(byte[] res)
            {
                lock (this)
                {
                    this.mRes = res;
                }

            }

            public byte[] getResponse()
            {
                lock (this)
                {
                    return this.mRes;
                }

            }

            /// <summary>
            /// Frames the request again with the same layout that post() sends.
            /// </summary>
            public byte[] toBytes()
            {
                return build(this.mCmd, this.mSub, this.mData);
            }

            override
            public String ToString()
            {
                return string.Format("[{0}], [{1}], [{2}]", this.mCmd, this.mSub, Dump.dump(this.mData));
            }
        }

        private delegate void displayHandle(RXD_TagData msg);

        /// <summary>
        /// The constructor only prepares empty state. No thread runs until start() is called.
        /// </summary>
        public ATProtocolATT739(ATransport transport, IProtocolEventListener listener) : base(transport)
        {
            TAG = typeof(ATProtocolATT739).Name;

            mListener = listener;

            mRecvThread = null;
            mIsAliveRecvThread = false;

            mRecvData = new ByteQueue();

            mPackets = new List<Packet>();
        }

        /// <summary>
        /// Queries the reader with code 39 and returns the ASCII reply cut to at most 18
        /// characters; for example, a 20-character reply keeps its first 18. A failed send returns
        /// an empty string.
        /// </summary>
        public String getSerialNo()
        {
            String temp = "";
            SysQuery_800 sq = new SysQuery_800((byte)39);
            if (ATModuleRfidUhfRM87X.m_RM87XIRP1Reader.Send(sq))
            {
                String serial = Encoding.ASCII.GetString(sq.ReceivedMessage.QueryData);
                if (serial.Length > 18)
                {
                    serial = serial.Substring(0, 18);
                }

                temp = serial;
            }
            else
            {
                return "";
            }
            return temp;
        }

        /// <summary>
        /// The tag-data handler is attached on every call while connected. It is taken off first,
        /// so repeated calls leave it attached once.
        /// </summary>
        public String getVersion()
        {
            String ret = "";
            if (ATModuleRfidUhfRM87X.m_RM87XIRP1Reader.IsConnected)
            {
                ATModuleRfidUhfRM87X.m_RM87XIRP1Reader.OnMessageNotificationReceived -= reader_OnMessageNotificationReceived;
                ATModuleRfidUhfRM87X.m_RM87XIRP1Reader.OnMessageNotificationReceived += reader_OnMessageNotificationReceived;
            }

            // Query code 35. The reply text is trimmed of surrounding whitespace. If Send fails
            // the result is an empty string, but the handler subscription above has still been
            // made when the reader is connected.
            SysQuery_800 sq = new SysQuery_800((byte)35);
            if (ATModuleRfidUhfRM87X.m_RM87XIRP1Reader.Send(sq))
            {
                ret = Encoding.ASCII.GetString(sq.ReceivedMessage.QueryData).Trim();
            }

            return ret;
        }

        /// <summary>
        /// Sends the low byte of mode as the single data byte of the RF flag config. The Send
        /// result is not returned to the caller.
        /// </summary>
        public void setReaderMode(int mode)
        {
            SysConfig_800 sc = new SysConfig_800((byte)SysConfig_800.SubCode.Config_RFF_RF_Flag_6D, new byte[] { (byte)mode });
            ATModuleRfidUhfRM87X.m_RM87XIRP1Reader.Send(sc);
        }

        /// <summary>
        /// Returns the first byte of the query reply as a value from 0 to 255, or 0 when the send
        /// fails.
        /// </summary>
        public int getReaderMode()
        {
            int ret = 0;
            SysQuery_800 sq = new SysQuery_800((byte)SysConfig_800.SubCode.Query_RFF_RF_Flag_6D);
            if (ATModuleRfidUhfRM87X.m_RM87XIRP1Reader.Send(sq))
            {
                ret = (sq.ReceivedMessage.QueryData[0]) & 0xFF;

            }
            return ret;
        }

        /// <summary>
        /// Sends config code 0x00 with the data byte 0xAA. The method returns NoError whether or
        /// not the send succeeds.
        /// </summary>
        public ResultCode resetParams()
        {
            ResultCode ret = ResultCode.NoError;
            SysConfig_800 sc = new SysConfig_800(0x00, new byte[] { 0xAA });
            if (ATModuleRfidUhfRM87X.m_RM87XIRP1Reader.Send(sc))
            {
                return ResultCode.NoError;
            }
            return ret;
        }

        /// <summary>
        /// Returns the first reply byte, or 0x01 when the query fails.
        /// </summary>
        public byte getBuzerControl()
        {
            byte ret = 0x01;
            SysQuery_800 sq = new SysQuery_800((byte)SysConfig_800.SubCode.Query_BuzzerControl_67);
            if (ATModuleRfidUhfRM87X.m_RM87XIRP1Reader.Send(sq))
            {
                ret = (sq.ReceivedMessage.QueryData[0]);
            }
            return ret;
        }

        /// <summary>
        /// Builds a three-byte payload: the on/off flag, then 0x00 and 0x01. The flag is 0x01 only
        /// when x is exactly 1; any other value gives 0x00.
        /// </summary>
        public void setBuzerControl(int x)
        {
            byte[] ret = new byte[3];
            byte buzz = (byte)((x == 1) ? 0x01 : 0x00);
            ret[0] = buzz;
            ret[1] = 0x00;
            ret[2] = 0x01;
            SysConfig_800 sc = new SysConfig_800((byte)SysConfig_800.SubCode.Config_BuzzerControl_67, ret);
            ATModuleRfidUhfRM87X.m_RM87XIRP1Reader.Send(sc);
        }

        /// <summary>
        /// Runs on the reader's notification callback while continuous inventory is active.
        /// Notifications with a non-zero status are dropped. For the rest, the type name is cut to
        /// the part after the last '.', so "A.B.RXD_TagData" becomes "RXD_TagData"; only that type
        /// is passed to display().
        /// </summary>
        public void reader_OnMessageNotificationReceived(BaseReader reader, IMessageNotification msg)
        {
            if (msg.StatusCode != 0)
            {
                return;
            }

            string type = msg.GetMessageType();
            type = type.Substring(type.LastIndexOf('.') + 1);

            if (type == "RXD_TagData")
            {
                display((RXD_TagData)msg);
            }
        }

        /// <summary>
        /// Reports one tag to the instance listener as the ASCII text "&lt;EPC hex&gt;,&lt;RSSI
        /// hex&gt;,0,0". A tag with no RSSI bytes gets "0", so the field is never empty. Nothing is
        /// sent when no listener is set.
        /// </summary>
        private void display(RXD_TagData msg)
        {
            string EPCString = Util.ConvertByteArrayToHexString(msg.ReceivedMessage.EPC);
            string strRSSI = Util.ConvertByteArrayToHexString(msg.ReceivedMessage.RSSI);
            if (mListener != null)
            {
                if (strRSSI == "")
                {
                    strRSSI = "0";
                }
                byte[] response = BitConvert.toBytes(String.Format("{0},{1},0,0", EPCString, strRSSI));
                mListener.onEvent(Constant.CMD_EVENT, Constant.EVENT_TAG_VALUE, response);
            }
        }

        /// <summary>
        /// Clears pending requests and starts the background receive thread. It returns true in
        /// every case.
        /// </summary>
        public override bool start()
        {
            mPackets.Clear();

            mRecvThread = new Thread(new ThreadStart(RecvThreadProc));
            mRecvThread.IsBackground = true;
            mIsAliveRecvThread = true;
            mRecvThread.Start();

            ATLog.i(TAG, LEVEL_L4, "INFO, start()");
            return true;
        }

        /// <summary>
        /// Stops the receive thread by clearing its flag and waiting for it to finish, then drops
        /// pending requests. If no thread was ever started, it returns at once.
        /// </summary>
        public override void stop()
        {
            if (mRecvThread == null)
            {
                return;
            }

            if (mRecvThread.IsAlive)
            {
                mIsAliveRecvThread = false;

                mRecvThread.Join();

                mRecvThread = null;
            }

            mPackets.Clear();

            ATLog.i(TAG, LEVEL_L4, "INFO, stop()");
        }

        /// <summary>
        /// Sends one framed command straight to the transport and does not wait for a reply. The
        /// stop-operation action is the exception: stopScan() carries it out through the RFID
        /// reader, and nothing is written to the transport.
        /// </summary>
        public override ResultCode post(byte cmd, byte sub, byte[] data)
        {
            byte[] packet = null;

            // Action sub-codes and parameter sub-codes use the same byte values, so the command
            // decides which label table is used.
            String strSubCmd = (cmd == Constant.CMD_ACTION) ? ActSubCmdToString(sub) : SubCmdToString(sub);
            ATLog.i(TAG, LEVEL_L4, string.Format("INFO. [{0}][{1}][{2}]",
                CmdToString(cmd), strSubCmd, Dump.dump(data)));

            if (cmd == Constant.CMD_ACTION && sub == Constant.ACT_STOP_OPERATION)
            {
                stopScan();
                return ResultCode.NoError;
            }

            // A null frame means build() threw; this is reported as InvalidSendPacket.
            if ((packet = build(cmd, sub, data)) == null)
            {
                ATLog.e(TAG, "ERROR. post([{0}], [{1}], [{2}]) - Failed to build send packet",
                    Convert.ToChar(cmd), Convert.ToChar(sub), Dump.dump(data));

                return ResultCode.InvalidSendPacket;
            }

            // A write count of zero or less is treated as a lost connection.
            if (mTransport.write(packet) <= 0)
            {
                ATLog.e(TAG, "ERROR. post([{0}], [{1}], [{2}]) - Failed to send packet",
                    Convert.ToChar(cmd), Convert.ToChar(sub), Dump.dump(data));

                return ResultCode.ConnectFail;
            }

            ATLog.i(TAG, LEVEL_IO, "<<< SEND. [{0:d4}], [{1}]",
                packet.Length, Dump.dump(packet));

            return ResultCode.NoError;
        }

        /// <summary>
        /// Handles commands here instead of framing them. Actions run through the RFID reader,
        /// set-parameter updates the static settings, and get-parameter answers from those settings
        /// as "0000,&lt;value&gt;". An unknown command, or a get-parameter sub-code not listed,
        /// returns null. Any action sub-code, listed or not, returns NoError. Actions run
        /// synchronously on the caller's thread.
        /// </summary>
        public override Response send(byte cmd, byte sub, byte[] data, int timeout)
        {
            Packet req = new Packet(cmd, sub, data);

            Response ret = null;

            switch (cmd)
            {
                // Action
                case Constant.CMD_ACTION:
                    switch (sub)
                    {
                        // Continuous mode starts a streamed inventory whose tags arrive later
                        // through reader_OnMessageNotificationReceived. Otherwise one tag is read
                        // synchronously.
                        case Constant.ACT_INVENTORY: // Inventory
                            if (mIsContinuous)
                            {
                                startScan();
                            }
                            else
                            {
                                scanTagOnce();
                            }
                            break;
                        case Constant.ACT_READ_MEMORY: // Read Memory
                            startRead(data);

                            break;
                        case Constant.ACT_WRITE_MEMORY: // Write Memory
                            startWrite(data);
                            break;
                        case Constant.ACT_LOCK: // Lock
                            setLock(data);
                            break;
                        case Constant.ACT_PERMA_LOCK: // Permalock
                            setPermaLock(data);
                            break;
                        case Constant.ACT_KILL: // Kill
                            killTag(data);
                            break;
                    }

                    // NoError is returned even when the action itself failed. Failures reach the
                    // caller only through the listener events that each action sends.
                    ret = new Response(ResultCode.NoError);
                    break;

                // Set Parameter
                case Constant.CMD_SET_PARAM:
                    switch (sub)
                    {
                        case Constant.PARAM_CONTINUOUS_MODE:      // Continuous 연속
                            // 0x31 is the ASCII digit '1'. Any other first byte, '0' included,
                            // turns the option off. An empty data array throws.
                            if (data[0] == 0x31)
                            {
                                mIsContinuous = true;
                            }
                            else
                            {
                                mIsContinuous = false;
                            }
                            break;
                        case Constant.PARAM_REPORT_RSSI:      // Report RSSI
                            if (data[0] == 0x31)
                            {
                                mIsRSSIEnable = true;
                            }
                            else
                            {
                                mIsRSSIEnable = false;
                            }
                            break;
                        case Constant.PARAM_MASK:      // MASK
                            // Keeps the second comma-separated field, so data "1,3000" stores
                            // "3000". Data without a comma throws IndexOutOfRangeException.
                            mMaskFilter = UTF8Encoding.UTF8.GetString(data).Split(",".ToCharArray())[1];
                            break;
                        case Constant.PARAM_MASK_USERD:      // MASK 사용
                            // Reads the third byte. For example, "0,1" has '1' at index 2 and
                            // turns the mask on.
                            if (data[2] == 0x31)    // 사용
                            {
                                mMaskUsed = true;
                            }
                            else                    // 사용안함
                            {
                                mMaskUsed = false;

                            }

                            break;
                        case Constant.PARAM_MASK_BANK:     // 태그 옵션-마스크영역 MASK 영역선택
                            // '1' selects EPC and '2' selects TID. Any other byte leaves the bank
                            // unchanged.
                            if (data[2] == 0x31)
                            {
                                mMaskBank = MemoryBank.EPCMEM;
                            }
                            else if (data[2] == 0x32)
                            {
                                mMaskBank = MemoryBank.TIDMEM;
                            }
                            break;

                        case Constant.PARAM_SELECTION_FLAG:      // 특정태그 검색
                            // Only ASCII '0' turns tag filtering off; any other first byte turns
                            // it on.
                            if (data[0] == 0x30)
                            {
                                m_IsFilterTag = false;
                            }
                            else
                            {
                                m_IsFilterTag = true;
                            }
                            break;

                    }

                    ret = new Response(ResultCode.NoError);
                    break;

                // Get Param
                case Constant.CMD_GET_PARAM:
                    switch (sub)
                    {
                        case Constant.PARAM_CONTINUOUS_MODE:
                            byte[] tempContinuous = null;
                            if (mIsContinuous)
                            {
                                // Get-parameter replies take the form "<result code>,<value>" with
                                // the result "0000". For example, continuous mode on gives
                                // "0000,1".
                                tempContinuous = BitConvert.toBytes(String.Format("{0},{1}", "0000", 1));
                            }
                            else
                            {
                                tempContinuous = BitConvert.toBytes(String.Format("{0},{1}", "0000", 0));
                            }

                            ret = new Response(tempContinuous);
                            break;

                        case Constant.PARAM_REPORT_RSSI:
                            byte[] tempRssi = null;
                            if (mIsRSSIEnable)
                            {
                                tempRssi = BitConvert.toBytes(String.Format("{0},{1}", "0000", 1));
                            }
                            else
                            {
                                tempRssi = BitConvert.toBytes(String.Format("{0},{1}", "0000", 0));
                            }
                            ret = new Response(tempRssi);

                            break;
                        
                        case Constant.PARAM_MASK:
                            // The third field is the mask string length times 8, so a mask of
                            // "3000" gives "0000,3000,32".
                            ret = new Response(BitConvert.toBytes(String.Format("{0},{1},{2}", "0000", mMaskFilter, mMaskFilter.Length * 8)));
                            break;
                        
                        case Constant.PARAM_MASK_USERD:
                            byte[] tempMaskUsed = null;
                            if (mMaskUsed)
                            {
                                tempMaskUsed = BitConvert.toBytes(String.Format("{0},{1}", "0000", 1));
                             }
                            else
                            {
                                tempMaskUsed = BitConvert.toBytes(String.Format("{0},{1}", "0000", 0));
                            }
                            ret = new Response(tempMaskUsed);

                            break;
                        
                        case Constant.PARAM_SELECTION_FLAG:
                            byte[] tempFilter = null;
                            if (m_IsFilterTag)
                            {
                                // The byte is formatted as a decimal number, so the text is
                                // "0000,1" or "0000,0".
                                tempFilter = BitConvert.toBytes(String.Format("{0},{1}", "0000", (byte)0x01));
                            }
                            else
                            {
                                tempFilter = BitConvert.toBytes(String.Format("{0},{1}", "0000", (byte)0x00));
                            }
                            ret = new Response(tempFilter);
                            break;
                        
                        // For a bank other than EPC or TID, tempBank stays null and the Response
                        // carries null.
                        case Constant.PARAM_MASK_BANK:
                            byte[] tempBank = null;
                            if (mMaskBank == MemoryBank.EPCMEM)
                            {
                                tempBank = BitConvert.toBytes(String.Format("{0},{1}", "0000", (byte)1));
                            }
                            else if (mMaskBank == MemoryBank.TIDMEM)
                            {
                                tempBank = BitConvert.toBytes(String.Format("{0},{1}", "0000", (byte)2));
                            }
                            ret = new Response(tempBank);
                            break;
                    }

                    break;

                default:
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Frame layout: '~', command byte, sub-code byte, data, CR, LF. For example, command 0x61
        /// with sub-code 0x66 and data {0x31} gives six bytes. Command and sub-code are cut to
        /// their low byte. Returns null if anything throws while the array is filled.
        /// </summary>
        private static byte[] build(int cmd, int sub, byte[] data)
        {
            byte[] packet = new byte[(data == null ? 0 : data.Length) + MIN_PACK_LENGTH];
            int index = 0;

            try
            {
                packet[index++] = PACK_PREFIX;
                packet[index++] = (byte)cmd;
                packet[index++] = (byte)sub;
                if (data != null && data.Length > 0)
                {
                    // Data starts at offset 3, right after prefix, command and sub-code.
                    // Array.Copy does not move index, so index is advanced by the data length by
                    // hand.
                    Array.Copy(data, 0, packet, 3, data.Length);
                    index += data.Length;
                }
                packet[index++] = PACK_SUFFIX1;
                packet[index++] = PACK_SUFFIX2;
            }
            catch (System.Exception)
            {
                ATLog.e(typeof(ATProtocolATT739).Name, "ERROR. build() - Failed to build packet bytes");
                return null;
            }

            return packet;
        }

        /// <summary>
        /// Starts a continuous EPC inventory. When tag filtering and the mask are both on, it first
        /// sends a SelectTag_6C with the mask bytes and their bit length (bytes times 8, so "3000"
        /// is 2 bytes and 16 bits), so the reader reports only matching tags.
        /// </summary>
        private void startScan()
        {
            if (m_IsFilterTag && mMaskUsed)
            {
                byte[] mask = Util.ConvertHexStringToByteArray(mMaskFilter);

                SelectTag_6C tag = new SelectTag_6C(mMaskBank, 0x00, (byte)(mask.Length * 8), mask);

                ATModuleRfidUhfRM87X.m_RM87XIRP1Reader.Send(tag);
            }

            // The antenna byte is 0x80 incremented once, which is 0x81. Every access method in
            // this class uses this same value.
            ReadTag rt = new ReadTag(ReadTag.ReadMemoryBank.EPC);
            byte ant = 0x80;
            ant++;
            rt.Antenna = ant;

            if (ATModuleRfidUhfRM87X.m_RM87XIRP1Reader != null && ATModuleRfidUhfRM87X.m_RM87XIRP1Reader.IsConnected)
            {
                // Inventory is announced only when the reader accepted the request. The tags
                // themselves are reported later by display().
                if (ATModuleRfidUhfRM87X.m_RM87XIRP1Reader.Send(rt))
                {
                    if (ATDeviceATT739.mListener != null)
                    {
                        ATDeviceATT739.mListener.onActionChanged(ResultCode.NoError, ActionType.Inventory, null);
                    }
                }
            }
        }

        /// <summary>
        /// Sends PowerOff_800 only while the reader is connected, but announces Stop to the device
        /// listener in every case.
        /// </summary>
        private void stopScan()
        {
            if (ATModuleRfidUhfRM87X.m_RM87XIRP1Reader != null && ATModuleRfidUhfRM87X.m_RM87XIRP1Reader.IsConnected)
            {
                ATModuleRfidUhfRM87X.m_RM87XIRP1Reader.Send(new PowerOff_800());
            }
            if (ATDeviceATT739.mListener != null)
            {
                ATDeviceATT739.mListener.onActionChanged(ResultCode.NoError, ActionType.Stop, null);
            }
        }

        /// <summary>
        /// Reads one tag synchronously. When the reply holds at least one tag, only the first is
        /// reported, between Inventory and Stop announcements, in the same
        /// "&lt;EPC&gt;,&lt;RSSI&gt;,0,0" form as display(). When the reply has no message, only
        /// Stop is announced. An empty tag list or a failed send announces nothing.
        /// </summary>
        private void scanTagOnce()
        {
            byte ant = 0x80;
            ant++;
            ReadTag rt = new ReadTag(ReadTag.ReadMemoryBank.EPC, true);
            rt.Antenna = ant;
            if (ATModuleRfidUhfRM87X.m_RM87XIRP1Reader.Send(rt))
            {
                if (rt.ReceivedMessage != null)
                {
                    RXD_TagData[] list = rt.ReceivedMessage.List_RXD_TagData;
                    if (list != null && list.Length > 0)
                    {
                        if (list[0].ReceivedMessage != null)
                        {
                            string EPCString = Util.ConvertByteArrayToHexString(list[0].ReceivedMessage.EPC);
                            String strTID = Util.ConvertByteArrayToHexString(list[0].ReceivedMessage.TID);
                            String strUSER = Util.ConvertByteArrayToHexString(list[0].ReceivedMessage.UserData);
                            string strRSSI = Util.ConvertByteArrayToHexString(list[0].ReceivedMessage.RSSI);
                            if (strRSSI == "")
                            {
                                strRSSI = "0";
                            }
                            ATDeviceATT739.mListener.onActionChanged(ResultCode.NoError, ActionType.Inventory, null);
                            byte[] response1 = BitConvert.toBytes(String.Format("{0},{1},0,0", EPCString, strRSSI));
                            mListener.onEvent(Constant.CMD_EVENT, Constant.EVENT_TAG_VALUE, response1);
                            ATDeviceATT739.mListener.onActionChanged(ResultCode.NoError, ActionType.Stop, null);
                            return;
                        }
                    }
                }
                else
                {
                    ATDeviceATT739.mListener.onActionChanged(ResultCode.NoError, ActionType.Stop, null);
                }
            }

        }

        /// <summary>
        /// Writes tag memory from the ASCII data "bank,offset,count,password,data". The bank is
        /// decimal; offset, count, password and data are hex. For example, "1,2,02,00000000,1234"
        /// writes to bank 1 at offset 0x2 with count 0x02. Only the first byte of the count is
        /// used.
        /// </summary>
        private void startWrite(byte[] data)
        {
            byte Antenna1 = unchecked((byte)(0x80 + 1));

            int index = 0;

            string DATA = UTF8Encoding.UTF8.GetString(data);

            string[] split = DATA.Split(",".ToCharArray());

            // The decimal bank number is cast directly to MemoryBank, so its numeric value must
            // match that enum.
            MemoryBank bank = (MemoryBank)Int32.Parse(split[index++]);

            uint offset = (uint)Convert.ToInt32(split[index++], 16);


            byte[] dataCnt = Util.ConvertHexStringToByteArray(split[index++]);
            byte[] PassWord = Util.ConvertHexStringToByteArray(split[index++]);
            byte[] WriteData = Util.ConvertHexStringToByteArray(split[index]);
            // An empty mask string, so the write is sent with no mask.
            byte[] Mask = Util.ConvertHexStringToByteArray("".Trim());

            IMessage wt = null;
            wt = new WriteTag_6C(Antenna1, WriteData, bank, offset, dataCnt[0], PassWord, Mask, MemoryBank.EPCMEM);
            // Success and failure both end with a Stop announcement. The listener learns the
            // outcome only from the access-result payload.
            if (ATModuleRfidUhfRM87X.m_RM87XIRP1Reader.Send(wt))
            {
                // The write reply reports code "0000", action "w" and the empty mask.
                byte[] response = BitConvert.toBytes(String.Format("{0},{1},{2},{3}", "0000", "w", Util.ConvertByteArrayToHexString(Mask), "").Trim());
                mListener.onEvent(Constant.CMD_EVENT, Constant.EVENT_ACCESS_RESULT, response);
                ATDeviceATT739.mListener.onActionChanged(ResultCode.NoError, ActionType.Stop, null);
            }
            else
            {
                // Failure payload: the code from getErrorCode, "w", then the raw status in
                // decimal. For example, status 0x63 gives "0004,w,99,", because Trim removes only
                // whitespace and the trailing comma stays.
                byte[] err = BitConvert.toBytes(String.Format("{0},{1},{2},{3}",
                        getErrorCode(((IMessageNotification)wt).StatusCode), "w", ((IMessageNotification)wt).StatusCode, "").Trim());
                mListener.onEvent(Constant.CMD_EVENT, Constant.EVENT_ACCESS_RESULT, err);

                ATDeviceATT739.mListener.onActionChanged(ResultCode.NoError, ActionType.Stop, null);
            }
            ATLog.e(TAG, "Return Err >>>>. [{0}]", ((IMessageNotification)wt).ErrInfo);
        }


        /// <summary>
        /// Reads tag memory from the ASCII data "bank,offset,count,password"; the bank is decimal
        /// and the other fields are hex. When filtering and the mask are both on, the mask is sent
        /// as SelectTag_6C and also passed to AccessReadTag. Otherwise an empty mask is used.
        /// </summary>
        private void startRead(byte[] data)
        {
            byte Antenna = unchecked((byte)(0x80 + 1));
            int index = 0;

            string DATA = UTF8Encoding.UTF8.GetString(data);

            string[] split = DATA.Split(",".ToCharArray());

            byte bank = (byte)Int32.Parse(split[index++]);

            uint offset = (uint)Convert.ToInt32(split[index++], 16);


            byte[] dataCnt = Util.ConvertHexStringToByteArray(split[index++]);
            // The password is the fourth field. Any fields after it are ignored.
            byte[] PassWord = Util.ConvertHexStringToByteArray(split[index]);
            byte[] Mask = Util.ConvertHexStringToByteArray("".Trim());
            if (m_IsFilterTag && mMaskUsed)
            {
                Mask = Util.ConvertHexStringToByteArray(mMaskFilter);

                SelectTag_6C tag = new SelectTag_6C(mMaskBank, 0x00, (byte)(Mask.Length * 8), Mask);

                ATModuleRfidUhfRM87X.m_RM87XIRP1Reader.Send(tag);
            }

            AccessReadTag rt = new AccessReadTag(Antenna, PassWord, bank, offset, dataCnt[0], Mask, MemoryBank.EPCMEM);

            if (ATModuleRfidUhfRM87X.m_RM87XIRP1Reader.Send(rt))
            {
                String str = Util.ConvertByteArrayToHexString(rt.ReceivedMessage.TagData);
                byte[] response = BitConvert.toBytes(String.Format("{0},{1},{2},{3},0,0", "0000", 'r', Util.ConvertByteArrayToHexString(Mask), str).Trim());
                ATDeviceATT739.mListener.onActionChanged(ResultCode.NoError, ActionType.ReadMemory, response);
                mListener.onEvent(Constant.CMD_EVENT, Constant.EVENT_ACCESS_RESULT, response);
                ATDeviceATT739.mListener.onActionChanged(ResultCode.NoError, ActionType.Stop, null);
            }
            else
            {
                byte[] err = BitConvert.toBytes(String.Format("{0},{1},{2},{3}",
                        getErrorCode(rt.StatusCode), 'r', rt.StatusCode, "").Trim());
                mListener.onEvent(Constant.CMD_EVENT, Constant.EVENT_ACCESS_RESULT, err);

                ATDeviceATT739.mListener.onActionChanged(ResultCode.NoError, ActionType.Stop, null);
            }
            ATLog.e(TAG, "Return Err >>>>. [{0}]", rt.ErrInfo);
        }

        /// <summary>
        /// Maps a reader status code to a four-character result code for the access-result
        /// payloads. For example, 0x63 gives "0004". Any code not listed yields "FFFF", including
        /// the -1 that the lock methods pass when no message was sent.
        /// </summary>
        private String getErrorCode(int err)
        {
            string errorcode = "FFFF";
            switch (err)
            {
                case 0x60: // RM_DEF_PREFIX_ERR (1 <<0)
                    errorcode = "5000";
                    break;
                case 0x62: // RM_DEF_WRONG_FORMAT_ERR (1 <<2)
                    errorcode = "0003";
                    break;
                case 0x63: // RM_DEF_WRONG_DATA_ERR (1 <<3)
                    errorcode = "0004";
                    break;
                case 0x64: // RM_DEF_NOT_SUPPORT_ERR (1 <<4)
                    errorcode = "F004";
                    break;
                case 0x65: // RM_DEF_NOT_STANDARD_ERR (1 <<5)
                    errorcode = "F004";
                    break;
                case 0x69:
                    errorcode = "7FFE";
                    break;
                case 0x6A:
                    errorcode = "000B";
                    break;
                case 0x6F: // RM_DEF_RF_ERR (1 <<15)
                    errorcode = "000F";
                    break;
            }
            return errorcode;

        }

        /// <summary>
        /// Locks or unlocks memory banks from the ASCII data "lockState,offset,password", all in
        /// hex. When lockState is 0, the second field is the bitmask of banks to unlock; otherwise
        /// lockState itself is the bitmask of banks to lock. One LockMemoryBank_6C is sent for each
        /// set bit, 10 ms apart.
        /// </summary>
        private void setLock(byte[] data)
        {
            int index = 0;

            string param = UTF8Encoding.UTF8.GetString(data);

            string[] split = null;

            split = param.Split(",".ToCharArray());

            uint lockState = (uint)Convert.ToInt32(split[index++], 16);
            uint Offset = (uint)Convert.ToInt32(split[index++], 16);
            byte[] PassWord = Util.ConvertHexStringToByteArray(split[index]);

            byte OP = 0x01; //unlock

            // The mask is only echoed in the success payload; it is not sent with the lock
            // messages.
            byte[] Mask = Util.ConvertHexStringToByteArray(mMaskFilter.Trim());

            IMessage msg = null;

            bool bResult = false;

            int[] banks = new int[5];

            byte Ant = 0x80; Ant++;
            if (lockState == 0) // 0 = unlock
            {
                OP = 0x01; //unlock
                banks = getMemoryBankList((int)Offset);
            }
            else  // 1 = lock 
            {
                OP = 0x00; // lock
                banks = getMemoryBankList((int)lockState);
            }
            // bResult becomes true if any single bank succeeds. msg keeps only the last message
            // sent, and its status feeds the failure code.
            for (int i = 0; i < banks.Length; i++)
            {
                if (banks[i] != 0)
                {
                    byte Target = getTargetBank(banks[i]);
                    msg = new LockMemoryBank_6C(Ant, PassWord, OP, Target);
                    if (ATModuleRfidUhfRM87X.m_RM87XIRP1Reader.Send(msg))
                    {
                        bResult = true;
                    }
                    SysUtil.sleep(10);
                }
            }


            if (bResult)
            {
                ATDeviceATT739.mListener.onActionChanged(ResultCode.NoError, ActionType.Lock, null);
                byte[] response = BitConvert.toBytes(String.Format("{0},{1},{2},{3}", "0000", "l", Util.ConvertByteArrayToHexString(Mask), "").Trim());
                mListener.onEvent(Constant.CMD_EVENT, Constant.EVENT_ACCESS_RESULT, response);
                ATDeviceATT739.mListener.onActionChanged(ResultCode.NoError, ActionType.Stop, null);
            }
            else
            {
                // When no bit is set, msg stays null and -1 maps to "FFFF". The third field is the
                // literal "TEMP".
                byte[] err = BitConvert.toBytes(String.Format("{0},{1},{2},{3}",
                        getErrorCode(msg != null ? ((IMessageNotification)msg).StatusCode : -1), "l", "TEMP", "").Trim());

                mListener.onEvent(Constant.CMD_EVENT, Constant.EVENT_ACCESS_RESULT, err);
                ATDeviceATT739.mListener.onActionChanged(ResultCode.NoError, ActionType.Stop, null);
            }
            ATLog.e(TAG, "SEND >>>>LOCK Values. [lockState: {0}, OffSet: {1}]", split[0], split[1]);
        }

        /// <summary>
        /// Same flow as setLock, but it uses operation code 0x02 on the lock path and 0x03 on the
        /// unlock path, and "p" in the payloads.
        /// </summary>
        private void setPermaLock(byte[] data)
        {
            int index = 0;

            string param = UTF8Encoding.UTF8.GetString(data);

            string[] split = null;

            split = param.Split(",".ToCharArray());

            uint lockState = (uint)Convert.ToInt32(split[index++], 16);
            uint Offset = (uint)Convert.ToInt32(split[index++], 16);
            byte[] PassWord = Util.ConvertHexStringToByteArray(split[index]);

            byte OP = 0x02; //lock

            byte[] Mask = Util.ConvertHexStringToByteArray(mMaskFilter.Trim());

            IMessage msg = null;

            bool bResult = false;

            int[] banks = new int[5];

            byte Ant = 0x80; Ant++;
            if (lockState == 0) // 0 = unlock
            {
                OP = 0x03; //unlock
                banks = getMemoryBankList((int)Offset);
            }
            else  // 1 = lock 
            {
                OP = 0x02; //lock
                banks = getMemoryBankList((int)lockState);
            }


            for (int i = 0; i < banks.Length; i++)
            {
                if (banks[i] != 0)
                {
                    byte Target = getTargetBank(banks[i]);
                    msg = new LockMemoryBank_6C(Ant, PassWord, OP, Target);
                    if (ATModuleRfidUhfRM87X.m_RM87XIRP1Reader.Send(msg))
                    {

                        bResult = true;
                    }
                    SysUtil.sleep(10);
                }
            }

            if (bResult)
            {
                ATDeviceATT739.mListener.onActionChanged(ResultCode.NoError, ActionType.PermaLock, null);
                byte[] response = BitConvert.toBytes(String.Format("{0},{1},{2},{3}", "0000", "p", Util.ConvertByteArrayToHexString(Mask), "").Trim());
                mListener.onEvent(Constant.CMD_EVENT, Constant.EVENT_ACCESS_RESULT, response);
                ATDeviceATT739.mListener.onActionChanged(ResultCode.NoError, ActionType.Stop, null);
            }
            else
            {
                byte[] err = BitConvert.toBytes(String.Format("{0},{1},{2},{3}",
                        getErrorCode(msg != null ? ((IMessageNotification)msg).StatusCode : -1), "p", "TEMP", "").Trim());

                mListener.onEvent(Constant.CMD_EVENT, Constant.EVENT_ACCESS_RESULT, err);
                ATDeviceATT739.mListener.onActionChanged(ResultCode.NoError, ActionType.Stop, null);
            }
            ATLog.e(TAG, "SEND >>>>LOCK Values. [lockState: {0}, OffSet: {1}]", split[0], split[1]);
        }

        /// <summary>
        /// Splits x into its set bits, lowest first, in a five-slot array padded with zeros. For
        /// example, x = 0x12 gives {2, 16, 0, 0, 0}. The array has five slots, so x must have at
        /// most five set bits.
        /// </summary>
        private int[] getMemoryBankList(int x)
        {
            int[] bankList = new int[5];
            int j = 0;
            for (int i = 0; i < 32; i++)
            {
                int mask = 1 << i;
                if ((x & mask) != 0)
                {
                    bankList[j++] = mask;
                    ATLog.e(TAG, "<<<<sumB[{0}] = {1} : Mask={2}>>>>", j, mask, mask);
                }
            }
            return bankList;

        }

        /// <summary>
        /// Turns a single-bit mask into a bank code. The case is 4 minus the whole part of log2(x):
        /// x = 1 gives log 0 and case 4, so 0x03; x = 2 gives case 3, so 0x01. A mask of 64 or more
        /// matches no case and keeps the default 0x02.
        /// </summary>
        private byte getTargetBank(int x)
        {
            int maskTarget = 4;
            byte ret = 0x02;
            switch (maskTarget - (int)Math.Log(x, 2))
            {
                case 0:
                    //값 = 5 : EPC
                    ret = 0x05;
                    break;

                case 1:
                    //값 = 4 : password
                    ret = 0x04;
                    break;

                case 2:
                    //값 = 2 : TID
                    ret = 0x02;
                    break;

                case 3:
                    //값 = 1 : User
                    ret = 0x01;
                    break;

                case 4:
                    //값 = 3 : 
                    ret = 0x03;
                    break;
            }

            return ret;
        }

        private void killTag(byte[] data)
        {
            byte[] KillPWD = data;
            byte[] Mask = Util.ConvertHexStringToByteArray(mMaskFilter.Trim());

            byte Antenna1 = unchecked((byte)(0x80 + 1));
            ATLog.e(TAG, "<<<<data[{0}] = KillPWD {1} >>>>", data, KillPWD);

            IMessage msg = null;
            msg = new KillTag_6C(Antenna1, KillPWD, Mask);

            if (ATModuleRfidUhfRM87X.m_RM87XIRP1Reader.Send(msg))
            {
                ATDeviceATT739.mListener.onActionChanged(ResultCode.NoError, ActionType.Kill, null);
                byte[] response = BitConvert.toBytes(String.Format("{0},{1},{2},{3}", "0000", "k", Util.ConvertByteArrayToHexString(Mask), "").Trim());
                mListener.onEvent(Constant.CMD_EVENT, Constant.EVENT_ACCESS_RESULT, response);
                ATDeviceATT739.mListener.onActionChanged(ResultCode.NoError, ActionType.Stop, null);

            }
            else
            {
                byte[] err = BitConvert.toBytes(String.Format("{0},{1},{2},{3}",
                        getErrorCode(((IMessageNotification)msg).StatusCode), "k", "TEMP", "").Trim());
                mListener.onEvent(Constant.CMD_EVENT, Constant.EVENT_ACCESS_RESULT, err);
                ATDeviceATT739.mListener.onActionChanged(ResultCode.NoError, ActionType.Stop, null);
            }

        }

        /// <summary>
        /// Linear search that returns the first pending request matching both command and sub-code.
        /// A duplicate later in the list is never found.
        /// </summary>
        private Packet findPacket(int cmd, int sub)
        {
            ATLog.i(TAG, LEVEL_L4, "@@@@ DEBUG. findPacket([{0}], [{1}]) - Packet count [{2}]",
                cmd, sub, mPackets.Count);

            foreach (Packet pk in mPackets)
            {
                if (pk.getCommand() == cmd && pk.getSubCode() == sub)
                {
                    return pk;
                }
            }

            return null;
        }

        /**
         * <Program 파라미터 형식>	// Response Packet이지만, ~Sca000000r으로 응답, 메시지가 조금 다름
         *	~ S <cmd> 000 <type000000> r
         *  ~ S <cmd> 000 <값> r
         */
        private int parseParam(int pos, int cmd, int sub)
        {
            // Parses a get or set parameter reply that starts at pos, the byte after the sub-code.
            // Returns 0 while the terminator has not arrived, so the caller waits for more data.
            // Otherwise it returns the index just past CR LF, which becomes the new queue front
            // even when the reply is dropped.
            int requestCmd = 0;
            int suffix = -1;                // suffix에 대한 위치
            int searchPos = 0;
            byte[] res = null;
            Packet pk = null;

            if (cmd == Constant.CMD_GET_PARAM_ACK && sub == Constant.PARAM_BARCODE_PARAM)
            {
                // Barcode parameter replies carry a length byte right after the four-character
                // result code. The terminator search starts past that many data bytes, so a CR LF
                // inside the data is skipped. For example, pos 10 with a length byte of 6 at index
                // 14 starts the search at index 21.
                searchPos = mRecvData.getPos(pos + mRecvData.peek(pos + RES_CODE_LENGTH) + RES_CODE_LENGTH + 1);
            }
            else
            {
                searchPos = pos;
            }

            if ((suffix = mRecvData.findPattern(searchPos, PACK_SUFFIX)) < 0)
            {
                ATLog.e(TAG, "ERROR. parseParam({0}, [{1}], [{2}]) - Failed to find suffix",
                    pos, Convert.ToChar(cmd), Convert.ToChar(sub));

                return 0;
            }


            // A reply shorter than the four-character result code has its terminator, so it is
            // consumed and dropped rather than left blocking the queue.
            if (mRecvData.getSize(pos, suffix) < RES_CODE_LENGTH)
            {
                ATLog.e(TAG, "ERROR. parseParam({0}, [{1}], [{2}]) - Not enough receive packet length",
                    pos, Convert.ToChar(cmd), Convert.ToChar(sub));

                return suffix + PACK_SUFFIX.Length;
            }

            // The acknowledgement byte maps to the request command byte 0x20 higher, the ASCII
            // case offset. For example, 0x52 maps to 0x72, which CmdToString labels Get Param.
            requestCmd = (cmd + 0x20);
            if ((pk = findPacket(requestCmd, sub)) == null)
            {
                ATLog.e(TAG, "ERROR. parseParam({0}, [{1}], [{2}]) - Failed to find sub command",
                    pos, Convert.ToChar(cmd), Convert.ToChar(sub));

                return suffix + PACK_SUFFIX.Length;
            }
            // The reply kept is the bytes from pos up to the terminator: the result code and
            // value, without CR LF.
            if ((res = mRecvData.peek(pos, suffix)) == null)
            {
                ATLog.e(TAG, "ERROR. parseParam({0}, [{1}], [{2}]) - Failed to find suffix",
                    pos, Convert.ToChar(cmd), Convert.ToChar(sub));

                return suffix + PACK_SUFFIX.Length;
            }

            pk.setResponse(res);

            ATLog.i(TAG, LEVEL_L4, "INFO. parseParam({0}, [{1}], [{2}]) - [{3}]", pos, Convert.ToChar(cmd), Convert.ToChar(sub), suffix + PACK_SUFFIX.Length);

            return suffix + PACK_SUFFIX.Length;
        }

        /// <summary>
        /// Parses an action acknowledgement. The bytes between the sub-code and CR LF are attached
        /// to a pending action request if one exists, and are always forwarded to the instance
        /// listener as CMD_ACTION_ACK. It returns 0 when the frame is incomplete, otherwise the
        /// index after the terminator.
        /// </summary>
        private int parseAction(int pos, int sub)
        {
            int suffix = -1;                // suffix에 대한 위치
            byte[] response = null;
            Packet pk = null;

            if ((suffix = mRecvData.findPattern(pos, PACK_SUFFIX)) < 0)
            {
                ATLog.i(TAG, LEVEL_L4, "ERROR. parseAction({0}, [{1}]) - Failed to find suffix",
                    pos, Convert.ToChar(sub));

                return 0;
            }

            if (mRecvData.getSize(pos, suffix) < RES_CODE_LENGTH)
            {
                ATLog.i(TAG, LEVEL_L4, "ERROR. parseAction({0}, [{1}]) - Not enough receive packet length",
                    pos, Convert.ToChar(sub));

                return suffix + PACK_SUFFIX.Length;
            }

            if ((response = mRecvData.peek(pos, suffix)) == null)
            {
                ATLog.i(TAG, LEVEL_L4, "ERROR. parseAction({0}, [{1}]) - Failed to find suffix",
                    pos, Convert.ToChar(sub));

                return suffix + PACK_SUFFIX.Length;
            }

            if ((pk = findPacket(Constant.CMD_ACTION, sub)) != null)
            {
                pk.setResponse(response);
            }

            if (mListener != null)
            {
                mListener.onEvent(Constant.CMD_ACTION_ACK, sub, response);
            }


            ATLog.i(TAG, LEVEL_L4, "INFO. parseAction({0}, [{1}]) - [{2}]",
                pos, Convert.ToChar(sub), suffix + PACK_SUFFIX.Length);
            return suffix + PACK_SUFFIX.Length;
        }

        //00 = tag Enum : gValue = 0x54 (T)
        //01 = barcode Enum : gValue = 0x43 (C) 
        private int parseEvent(int pos, int sub)
        {
            // Forwards the event's bytes, from just after the sub-code up to its boundary, to the
            // instance listener, with the sub-code as the event type. Returns 0 until the boundary
            // is in the queue.
            int suffix = -1;                // suffix에 대한 위치
            byte[] response = null;

            // A barcode event ('C') is not ended by CR LF alone, because barcode data may itself
            // contain CR LF. It ends where the nearest of the next event prefix (barcode or tag)
            // and the stop response starts.
            if (sub == Constant.EVENT_BARCODE_VALUE)
            {
                suffix = mRecvData.findPattern(pos, PACK_PREFIX_FOR_BARCODE);

                //바코드 분석

                int other = mRecvData.findPattern(pos, PACK_PREFIX_FOR_TAG);
                // Keeps the nearer boundary, measured with getSize from pos. A missing match has a
                // negative index and never replaces a found one.
                if (other >= 0 && (suffix < 0 || mRecvData.getSize(pos, other) < mRecvData.getSize(pos, suffix)))
                {
                    suffix = other;
                }

                other = mRecvData.findPattern(pos, PACK_STOP_RESPONSE);
                if (other >= 0 && (suffix < 0 || mRecvData.getSize(pos, other) < mRecvData.getSize(pos, suffix)))
                {
                    suffix = other;
                }
            }
            else
            {
                suffix = mRecvData.findPattern(pos, PACK_SUFFIX);
            }

            if (suffix < 0)
            {
                return 0;
            }
            if ((response = mRecvData.peek(pos, suffix)) == null)
            {
                ATLog.e(TAG, "ERROR. parseEvent({0}, [{1}]) - Failed to peek data(return:{2})",
                    pos, Convert.ToChar(sub), suffix + PACK_SUFFIX.Length);

                return suffix + PACK_SUFFIX.Length;
            }

            if (mListener != null)
            {
                mListener.onEvent(Constant.CMD_EVENT, sub, response);
            }

            // For barcode events, suffix points at the next packet's leading CR LF, so skipping
            // PACK_SUFFIX.Length lands on that packet's '~'.
            return suffix + PACK_SUFFIX.Length;
        }

        /// <summary>
        /// Handles a debug reply the same way as parseParam, but matches it against a pending
        /// request with CMD_DEBUG and the same sub-code.
        /// </summary>
        private int parseDebug(int pos, int sub)
        {
            int requestCmd = 0;
            int suffix = -1;                // suffix에 대한 위치
            byte[] res = null;
            Packet pk = null;

            if ((suffix = mRecvData.findPattern(pos, PACK_SUFFIX)) < 0)
            {
                ATLog.e(TAG, "ERROR. parseDebug({0}, [{1}]) - Failed to find suffix",
                    pos, Convert.ToChar(sub));

                return 0;
            }

            if (mRecvData.getSize(pos, suffix) < RES_CODE_LENGTH)
            {
                ATLog.e(TAG, "ERROR. parseDebug({0}, [{1}]) - Not enough receive packet length",
                    pos, Convert.ToChar(sub));

                return suffix + PACK_SUFFIX.Length;
            }

            requestCmd = Constant.CMD_DEBUG;
            if ((pk = findPacket(requestCmd, sub)) == null)
            {
                ATLog.e(TAG, "ERROR. parseDebug({0}, [{1}]) - Failed to find sub command",
                    pos, Convert.ToChar(sub));

                return suffix + PACK_SUFFIX.Length;
            }

            if ((res = mRecvData.peek(pos, suffix)) == null)
            {
                ATLog.e(TAG, "ERROR. parseDebug({0}, [{1}]) - Failed to find suffix",
                    pos, Convert.ToChar(sub));

                return suffix + PACK_SUFFIX.Length;
            }

            pk.setResponse(res);

            ATLog.i(TAG, LEVEL_L4, "INFO. parseDebug({0}, [{1}]) - [{2}]",
                pos, Convert.ToChar(sub), suffix + PACK_SUFFIX.Length);

            return suffix + PACK_SUFFIX.Length;
        }

        /// <summary>
        /// Error replies are only logged as ASCII text. No pending request is completed and no
        /// listener is told.
        /// </summary>
        private int parseError(int pos, int sub)
        {
            int suffix = -1;                // suffix에 대한 위치
            byte[] response = null;

            string str = "";

            if ((suffix = mRecvData.findPattern(pos, PACK_SUFFIX)) < 0)
            {
                ATLog.e(TAG, "ERROR. parseError({0}, [{1}]) - Failed to find suffix",
                    pos, Convert.ToChar(sub));

                return 0;
            }

            if ((response = mRecvData.peek(pos, suffix)) == null)
            {
                ATLog.e(TAG, "ERROR. parseError({0}, [{1}]) - Failed to find suffix",
                    pos, Convert.ToChar(sub));

                return suffix + PACK_SUFFIX.Length;
            }

            str = Encoding.ASCII.GetString(response);

            ATLog.e(TAG, "INFO. parseError({0}, [{1}]) - [{2}]",
                pos, Convert.ToChar(sub), str);

            return suffix + PACK_SUFFIX.Length;
        }

        /// <summary>
        /// Fixed frames written directly to the transport for flow control. The receive thread
        /// sends them when the available byte count crosses MAX_BUFFER or MIN_BUFFER.
        /// </summary>
        private void sendXOn()
        {
            mTransport.write(new byte[] { 0x7e, 0x78, 0x6F, 0x6E, 0x0D, 0x0A });

            Trace.WriteLine(String.Format("{0}, sendXOn", TAG));
        }

        private void sendXOff()
        {
            mTransport.write(new byte[] { 0x7e, 0x78, 0x6F, 0x66, 0x66, 0x0d, 0x0A });

            Trace.WriteLine(String.Format("{0}, sendXOff", TAG));
        }

        /// <summary>
        /// Receive loop: read a chunk, adjust flow control, and append the chunk to mRecvData. Then
        /// it keeps cutting complete frames from the queue front until none is left complete. Each
        /// parser returns the new front index, or 0 to wait for more bytes.
        /// </summary>
        private void RecvThreadProc()
        {
            byte[] recvBuffer = new byte[MAX_BUFFER];

            int recved = 0;                 // 수신된 크기
            int prefix = 0;                 // 접두어 검색 위치 
            int cmd = 0, sub = 0;           // 명령어 및 서브 명령어
            int available = 0;              // 수신된 데이터 크기
            Boolean isPaused = false;       // 전송 중단 여부

            ATLog.i(TAG, LEVEL_L4, "+++ INFO. $RecvThreadProc");

            int queueSizeLast = 0;
            int queueSizeCurrent = 0;
            while (mIsAliveRecvThread)
            {

                // An empty or failed read sleeps 1 ms and tries again, so an idle link costs one 1
                // ms pause per pass.
                recved = mTransport.read(recvBuffer);

                if (recved <= 0)
                {
                    SysUtil.sleep(1);
                    continue;
                }

                available = mTransport.available();

                // isPaused makes XOFF and XON each go out once per crossing. XOFF goes out when
                // more than 4096 bytes wait, and XON only after the backlog drops below 1024.
                // Between the two thresholds the state is kept.
                if (available > MAX_BUFFER)
                {
                    if (!isPaused)
                    {
                        sendXOff();
                        isPaused = true;
                    }
                }
                else if (available < MIN_BUFFER)
                {
                    if (isPaused)
                    {
                        sendXOn();
                        isPaused = false;
                    }
                }

                try
                {
                    // If enqueueing throws, the chunk is dropped and the loop goes on reading.
                    mRecvData.enqueue(recvBuffer, recved);

                    queueSizeCurrent = mRecvData.getQueueSize();
                    if (queueSizeLast != queueSizeCurrent)
                    {
                        queueSizeLast = queueSizeCurrent;
                        ATLog.i(TAG, LEVEL_IO, "Protocol QueueSize : " + queueSizeLast.ToString());
                    }
                }
                catch (System.Exception)
                {
                    SysUtil.sleep(1);
                    continue;
                }

                // 마지막 2개의 문자가 수신되어야지만, 파싱을 시작한다. 
                if (recved >= PACK_SUFFIX.Length &&
                    recvBuffer[recved - 2] != PACK_SUFFIX1 &&
                    recvBuffer[recved - 1] != PACK_SUFFIX2)
                {
                    SysUtil.sleep(0);
                    continue;
                }

                while (mIsAliveRecvThread)
                {
                    // No '~' in the queue yet, so the loop waits for more data.
                    if ((prefix = mRecvData.findKey(PACK_PREFIX)) < 0)
                    {
                        SysUtil.sleep(0);
                        break;
                    }

                    // Fewer than five bytes from the '~' cannot hold a frame. The front moves to
                    // the '~', so the bytes before it are dropped and parsing resumes there.
                    if (mRecvData.getSize(prefix) < MIN_PACK_LENGTH)
                    {
                        mRecvData.setFront(prefix);
                        SysUtil.sleep(0);
                        break;
                    }

                    // Steps past '~', command and sub-code, wrapping each index by the queue size.
                    // prefix then sits on the first byte after the sub-code, which is where the
                    // parsers start.
                    prefix++;
                    prefix %= mRecvData.getQueueSize();
                    cmd = 0xFF & mRecvData.peek(prefix++);
                    prefix %= mRecvData.getQueueSize();
                    sub = 0xFF & mRecvData.peek(prefix++);
                    prefix %= mRecvData.getQueueSize();
                    switch (cmd)
                    {
                        case Constant.CMD_GET_PARAM_ACK://R
                        case Constant.CMD_SET_PARAM_ACK:
                            prefix = parseParam(prefix, cmd, sub);
                            break;
                        case Constant.CMD_ACTION_ACK:
                            prefix = parseAction(prefix, sub);
                            break;
                        case Constant.CMD_EVENT:
                            prefix = parseEvent(prefix, sub);
                            break;
                        case Constant.CMD_DEBUG_ACK:
                            prefix = parseDebug(prefix, sub);
                            break;
                        case Constant.CMD_ERROR_ACK:
                            prefix = parseError(prefix, sub);
                            break;
                        default:
                            // For an unknown command, prefix still points past the sub-code. The
                            // front therefore moves beyond this header, and the search restarts at
                            // the next '~'.
                            ATLog.e(TAG, "ERROR. Unknown command [0x{0:X2}] {1}", cmd, prefix);
                            break;
                    }
                    // A 0 from a parser means the frame is incomplete. The front stays where it is
                    // and the loop waits for the next read.
                    if (prefix <= 0)
                    {
                        SysUtil.sleep(0);
                        break;
                    }
                    mRecvData.setFront(prefix);
                    SysUtil.sleep(0);

                }
            }

            ATLog.i(TAG, LEVEL_L4, "--- INFO. $ParseThread.run()");
        }

        /**
         * 명령어를 문자열로 변환한다. 
         */
        private String CmdToString(byte cmd)
        {
            // Used only for log text: a label plus the byte in two hex digits. For example, 0x61
            // gives "Action(61)" and an unlisted 0x10 gives "Unknown(10)".
            String ret = String.Empty;
            switch (cmd)
            {
                case 0x61:  // 'a'
                    ret = "Action";
                    break;

                case 0x64:  // 'd'
                    ret = "Debug";
                    break;

                case 0x65:  // 'e'
                    ret = "Event";
                    break;

                case 0x72:  // 'r'
                    ret = "Get Param";
                    break;

                case 0x77:  // 'w'
                    ret = "Set Param";
                    break;

                default:
                    ret = "Unknown";
                    break;
            }
            ret += String.Format("({0:X2})", cmd);
            return ret;
        }

        /**
         * Action Command sub의 문자열로 변환한다. 
         */
        private String ActSubCmdToString(byte sub)
        {
            // Label for action sub-codes in post() log lines. For example, 0x73 gives "Stop
            // Operation(73)".
            String sRet = String.Empty;
            switch (sub)
            {
                case 0x45:      // 'E'
                    sRet = "Block Erase";
                    break;

                case 0x57:      // 'W'
                    sRet = "Block Write";
                    break;

                case 0x64:      // 'd'
                    sRet = "Decode Start";
                    break;

                case 0x61:      // 'a'
                    sRet = "Default Parameter";
                    break;

                case 0x59:      // 'Y'
                    sRet = "Enter Barcode ByPAss Mode";
                    break;

                case 0x42:      // 'B'
                    sRet = "Enter ByPass Mode";
                    break;

                case 0x68:      // 'h'
                    sRet = "Hard Reset";
                    break;

                case 0x66:      // 'f'
                    sRet = "Inventory";
                    break;

                case 0x6B:      // 'k'
                    sRet = "Kill";
                    break;

                case 0x43:      // 'C'
                    sRet = "Leave ByPass Mode";
                    break;

                case 0x4C:      // 'L'
                    sRet = "Load Stored TAG";
                    break;

                case 0x6C:      // 'l'
                    sRet = "Lock";
                    break;

                case 0x70:      // 'p'
                    sRet = "Permalock";
                    break;

                case 0x72:      // 'r'
                    sRet = "Read Memory";
                    break;

                case 0x44:      // 'D'
                    sRet = "Remove All Stored TAG";
                    break;

                case 0x53:      // 'S'
                    sRet = "Save Parameter";
                    break;

                case 0x54:      // 'T'
                    sRet = "Save Stored TAG";
                    break;

                case 0x62:      // 'b'
                    sRet = "Soft Reset";
                    break;

                case 0x73:      // 's'
                    sRet = "Stop Operation";
                    break;

                case 0x77:      // 'w'
                    sRet = "Write Memory";
                    break;

                default:
                    sRet = "Unknown";
                    break;
            }
            sRet += String.Format("({0:X2})", sub);
            return sRet;
        }

        /**
         * Sub 명령어의 문자열로 변환한다. 
         * 
         * @param sub
         * @return
         */
        private String SubCmdToString(byte sub)
        {
            // Label for non-action sub-codes in post() log lines. The same byte can mean something
            // different here than in ActSubCmdToString; for example, 0x73 gives "Inventory
            // Session(73)".
            String sRet = String.Empty;
            switch (sub)
            {
                case 0x77:      // 'w'
                    sRet = "Access Password";
                    break;

                case 0x33:      // '3'
                    sRet = "Act Read Len";
                    break;

                case 0x47:      // 'G'
                    sRet = "Algorithm";
                    break;

                case 0x74:      // 't'
                    sRet = "Auto Off Time";
                    break;

                case 0x4A:      // 'J'
                    sRet = "Auto Save Mode";
                    break;

                case 0x48:      // 'H'
                    sRet = "Barcode Param";
                    break;

                case 0x52:      // 'R'
                    sRet = "Barcode Power";
                    break;

                case 0x4B:      // 'K'
                    sRet = "Barcode Revision";
                    break;

                case 0x78:      // 'x'
                    sRet = "Barcode Status";
                    break;

                case 0x65:      // 'e'
                    sRet = "Battery Remains";
                    break;

                case 0x62:      // 'b'
                    sRet = "Buzzer";
                    break;

                case 0x23:      // '#'
                    sRet = "Comm Type";
                    break;

                case 0x63:      // 'c'
                    sRet = "Continuous Mode";
                    break;

                case 0x79:      // 'y'
                    sRet = "Display Off Time";
                    break;

                case 0x64:      // 'd'
                    sRet = "EPC Mask";
                    break;

                case 0x44:      // 'D'
                    sRet = "EPC Mask Data";
                    break;

                case 0x75:      // 'u'
                    sRet = "EPC Mask Mode";
                    break;

                case 0x26:      // '&'
                    sRet = "Extend";
                    break;

                case 0x76:      // 'v'
                    sRet = "Firmware Version";
                    break;

                case 0x30:      // '0'
                    sRet = "Idle Time";
                    break;

                case 0x73:      // 's'
                    sRet = "Inventory Session";
                    break;

                case 0x32:      // '2'
                    sRet = "Inventory Time";
                    break;

                case 0x6B:      // 'k'
                    sRet = "Key Action";
                    break;

                case 0x4C:      // 'L'
                    sRet = "LBT";
                    break;

                case 0x46:      // 'F'
                    sRet = "LBT Frequency";
                    break;

                case 0x39:      // '9'
                    sRet = "LBT Mask";
                    break;

                case 0x6C:      // 'l'
                    sRet = "Limit Tag Count";
                    break;

                case 0x4D:      // 'M'
                    sRet = "Mask";
                    break;

                case 0x41:      // 'A'
                    sRet = "Mask Action";
                    break;

                case 0x42:      // 'B'
                    sRet = "Mask Bank";
                    break;

                case 0x4F:      // 'O'
                    sRet = "Mask Offset";
                    break;

                case 0x54:      // 'T'
                    sRet = "Mask Target";
                    break;

                case 0x45:      // 'E'
                    sRet = "Mask Used";
                    break;

                case 0x58:      // 'X'
                    sRet = "MAX Q";
                    break;

                case 0x4E:      // 'N'
                    sRet = "MIN Q";
                    break;
                case 0x6F:      // 'o'
                    sRet = "Operation Mode";
                    break;

                case 0x69:      // 'i'
                    sRet = "Operation Time";
                    break;

                case 0x70:      // 'p'
                    sRet = "Power Gain";
                    break;

                case 0x61:      // 'a'
                    sRet = "Power Gain Range";
                    break;

                case 0x67:      // 'g'
                    sRet = "Region";
                    break;

                case 0x6A:      // 'j'
                    sRet = "Register";
                    break;

                case 0x68:      // 'h'
                    sRet = "Remote Mode";
                    break;

                case 0x6D:      // 'm'
                    sRet = "Report Mode";
                    break;

                case 0x38:      // '8'
                    sRet = "Report RSSI";
                    break;

                case 0x56:      // 'V'
                    sRet = "RFID Version";
                    break;

                case 0x31:      // '1'
                    sRet = "Same TAG Report Time";
                    break;

                case 0x55:      // 'U'
                    sRet = "Selection Flag";
                    break;

                case 0x53:      // 'S'
                    sRet = "Serial Number";
                    break;

                case 0x66:      // 'f'
                    sRet = "Session Flag";
                    break;

                case 0x51:      // 'Q'
                    sRet = "Start Q";
                    break;

                case 0x49:      // 'I'
                    sRet = "Stored Mode";
                    break;

                case 0x43:      // 'C'
                    sRet = "Stored TAG Count";
                    break;

                case 0x72:      // 'r'
                    sRet = "Time";
                    break;

                case 0x34:      // '4'
                    sRet = "Link Profile(current)";
                    break;

                case 0x35:      // '5'
                    sRet = "Link Profile(default)";
                    break;

                case 0x36:      // '6'
                    sRet = "CW Delay";
                    break;

                default:
                    sRet = "Unknown";
                    break;
            }
            sRet += String.Format("({0:X2})", sub);
            return sRet;
        }
    }
}
