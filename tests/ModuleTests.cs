/*
 * Exercises the UHF and barcode module classes without a device. Wire plays both the reader and
 * its protocol, so each command a module sends is captured as text and answered with a canned
 * reply. PumpEvent feeds incoming device events straight into a module. Events turns the listener
 * callbacks, which arrive on other threads, into a queue of text lines that tests take one at a
 * time with a timeout. Command tests compare the captured frame list, and event tests compare the
 * single line a pumped payload produces.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using com.draderio.lib.device;
using com.draderio.lib.module.barcode;
using com.draderio.lib.module.barcode.events;
using com.draderio.lib.module.barcode.parameters;
using com.draderio.lib.module.barcode.spc;
using com.draderio.lib.module.barcode.ssi;
using com.draderio.lib.module.barcode.types;
using com.draderio.lib.module.rfid.uhf;
using com.draderio.lib.module.rfid.uhf.atm;
using com.draderio.lib.module.rfid.uhf.events;
using com.draderio.lib.module.rfid.uhf.parameters;
using com.draderio.lib.module.rfid.uhf.types;
using com.draderio.lib.protocol;
using com.draderio.lib.types;
using Xunit;
using SpcParam = com.draderio.lib.module.barcode.spc.param.ParamName;
using SsiParam = com.draderio.lib.module.barcode.ssi.param.ParamName;
using SsiParamValue = com.draderio.lib.module.barcode.ssi.param.ParamValue;

namespace tests
{
    /// <summary>
    /// Every test builds its module on a fresh Wire, so frame lists and replies never carry over
    /// between tests.
    /// </summary>
    public class ModuleTests
    {
        // Plays reader and device for a module: records each frame as text "<cmd><sub><data>" and
        // answers "0000" followed by what Reply gives for that frame.
        class Wire : IProtocol, IReader
        {
            /// <summary>
            /// Holds the frames from both send and post in call order; tests compare the whole list
            /// or its last entry.
            /// </summary>
            public readonly List<string> Frames = new List<string>();
            /// <summary>
            /// Maps a recorded frame to the text after the "0000" prefix. The default empty reply
            /// leaves just "0000", and tests swap in a lambda to feed values such as a
            /// continuous-mode flag or a parameter list.
            /// </summary>
            public Func<string, string> Reply = f => "";
            /// <summary>
            /// Backs getAction and setAction so the module can set its action state and read it
            /// back.
            /// </summary>
            ActionState action;
            ResultCode last;
            /// <summary>
            /// The command and sub-command bytes become the first two characters, so send('r','c')
            /// is recorded as "rc"; null data adds nothing.
            /// </summary>
            static string Text(byte cmd, byte sub, byte[] data) => (char)cmd + "" + (char)sub + (data == null ? "" : Encoding.ASCII.GetString(data));
            /// <summary>
            /// post records the frame but never consults Reply, and reports NoError.
            /// </summary>
            public ResultCode post(byte cmd, byte sub, byte[] data) { Frames.Add(Text(cmd, sub, data)); return ResultCode.NoError; }
            /// <summary>
            /// send records the frame before calling Reply, so a Reply lambda can keep state from
            /// the same frame, as SpcPostTypeRoundTrips does with what a write carried.
            /// </summary>
            public Response send(byte cmd, byte sub, byte[] data, int timeout)
            {
                string f = Text(cmd, sub, data);
                Frames.Add(f);
                return new Response(Encoding.ASCII.GetBytes("0000" + Reply(f)));
            }
            public void checkError() { }
            public ActionState getAction() => action;
            /// <summary>
            /// The module sees an AT388 device type whatever module class the test constructs.
            /// </summary>
            public DeviceType getDeviceType() => DeviceType.AT388;
            public IProtocol getProtocol() => this;
            public ResultCode getLastError() => last;
            public void resetError() => last = ResultCode.NoError;
            public void setAction(ActionState state) => action = state;
            public void setLastError(ResultCode code) => last = code;
        }

        // Listener events are delivered on pool threads: each lands here as one line of text.
        class Events : IATRfidUhfEventListener, IATBarcodeEventListener
        {
            /// <summary>
            /// Filled by the listener callbacks and drained by Next and None; BlockingCollection
            /// lets the test thread wait for a line added on another thread.
            /// </summary>
            readonly BlockingCollection<string> lines = new BlockingCollection<string>();
            /// <summary>
            /// Takes the oldest line, failing the test if none arrives within 5000 ms.
            /// </summary>
            public string Next() { Assert.True(lines.TryTake(out string s, 5000), "no event"); return s; }
            /// <summary>
            /// True when nothing arrives within ms; a line that does arrive is consumed.
            /// </summary>
            public bool None(int ms) => !lines.TryTake(out string s, ms);
            /// <summary>
            /// Reads RSSI and phase from whichever of TagExtParam or TagExtParamEx the event
            /// carries, formatted with the invariant culture so -62.5 keeps its decimal point.
            /// </summary>
            static string Ext(object p) => string.Format(CultureInfo.InvariantCulture, "{0} {1}",
                (p as TagExtParam)?.getRssi() ?? (p as TagExtParamEx)?.getRssi(), (p as TagExtParam)?.getPhase() ?? (p as TagExtParamEx)?.getPhase());
            /// <summary>
            /// Each callback reduces its event to one line, so a whole event is checked with one
            /// string.
            /// </summary>
            public void onRfidUhfReadTag(ATRfidUhf uhf, string tag, object p) => lines.Add($"tag {tag} {Ext(p)}");
            public void onRfidUhfAccessResult(ATRfidUhf uhf, ResultCode code, ActionState action, string epc, string data, object p) => lines.Add($"access {code} {action} {epc} [{data}]");
            public void onRfidUhfPowerGainChanged(ATRfidUhf uhf, int power, object p) => lines.Add($"power {power}");
            /// <summary>
            /// Code id and data are bracketed so an empty code id still shows as "[]".
            /// </summary>
            public void onBarcodeReadData(ATBarcode barcode, BarcodeType type, string codeId, string data, object p) => lines.Add($"{type} [{codeId}] [{data}]");
        }

        static string Counted(string text) => (char)text.Length + text;

        /// <summary>
        /// readMemory6c(User, 16, 4) gives "ar3,10,4": User is bank 3 and 16 is 10 hex.
        /// writeMemory6c(EPC, 2, "ABCDE") pads to 000ABCDE, which is two words, giving
        /// "aw1,2,2,000A,BCDE".
        /// </summary>
        [Theory]
        [InlineData("read", "ar3,10,4")]            // bank decimal, word offset and count hex
        [InlineData("write", "aw1,2,2,000A,BCDE")]  // data left-padded to whole words, one chunk per word
        [InlineData("lock", "al09,0d")]             // lock bits, lock|unlock bits; kill = bit 4 .. user = bit 0
        [InlineData("permalock", "ap14,14")]
        [InlineData("kill", "ak12345678")]
        public void UhfAccessOpsSendTheirFrames(string op, string frame)
        {
            // Answering "1" to the continuous-mode query "rc" makes the module see it as on, which
            // is why "wc0" appears before the command.
            var wire = new Wire { Reply = f => f == "rc" ? "1" : "" };
            var uhf = new ATRfidUhfATM(ModuleRfidUhfType.I900MA, wire);
            // Lock states map from bit 4 down to bit 0, so Lock on bits 3 and 0 gives 09 and
            // Unlock on bit 2 adds 04 in the second field, 0d. PermalLock in the first and third
            // places sets bits 4 and 2, 14, in both fields.
            ResultCode rc =
                op == "read" ? uhf.readMemory6c(BankType.User, 16, 4, "12345678") :
                op == "write" ? uhf.writeMemory6c(BankType.EPC, 2, "ABCDE", "12345678") :
                op == "lock" ? uhf.lock6c(new Lock6cParam(LockState.NoChanged, LockState.Lock, LockState.Unlock, LockState.NoChanged, LockState.Lock), "12345678") :
                op == "permalock" ? uhf.permaLock6c(new PermaLock6cParam(PermalockState.PermalLock, PermalockState.NoChanged, PermalockState.PermalLock, PermalockState.NoChanged, PermalockState.NoChanged), "12345678") :
                uhf.kill6c("12345678");
            // The return code covers sending the command; no access result event is pumped in this
            // test.
            Assert.Equal(ResultCode.NoError, rc);
            // Continuous mode is saved and turned off and the password loaded before the action.
            Assert.Equal(new[] { "rc", "wc0", "ww12345678", frame }, wire.Frames);
        }

        /// <summary>
        /// Each payload is the text after the event id: 'T' for a read tag, and 'A' for an access
        /// result whose first field is the result code and second the one-letter action.
        /// </summary>
        [Theory]
        [InlineData(false, 'T', "3000E200,FD8F,0040", "tag 3000E200 0 0")] // RSSI report off: extra fields ignored
        [InlineData(true, 'T', "3000E200,FD8F,0040", "tag 3000E200 -62.5 180")]
        [InlineData(false, 'A', "0000,r,3000E200,1234,ABCD", "access NoError ReadMemory6c 3000E200 [1234ABCD]")]
        [InlineData(false, 'A', "F003,w,3000E200,1234", "access NoTagReply WriteMemory6c 3000E200 []")] // only a read carries data
        [InlineData(true, 'A', "F003", "access NoTagReply Stop  []")] // RSSI report on, result code alone
        public void UhfPumpEventReportsTagsAndAccessResults(bool rssi, char id, string payload, string expected)
        {
            var wire = new Wire();
            var uhf = new ATRfidUhfATM(ModuleRfidUhfType.I900MA, wire);
            var events = new Events();
            uhf.addListener(events);
            // The RSSI report setting changes how a payload is parsed: with it off, fields after
            // the EPC are ignored and RSSI and phase read as 0.
            uhf.setReportRssi(rssi);
            // Next blocks until the pumped event reaches the listener.
            uhf.PumpEvent(id, Encoding.ASCII.GetBytes(payload));
            Assert.Equal(expected, events.Next());
        }

        [Fact]
        public void UhfClearListenerStopsDelivery()
        {
            var uhf = new ATRfidUhfATM(ModuleRfidUhfType.I900MA, new Wire());
            var events = new Events();
            uhf.addListener(events);
            // clearListener drops the listener added just before, so the pumped tag has nobody to
            // reach.
            uhf.clearListener();
            uhf.PumpEvent('T', Encoding.ASCII.GetBytes("3000E200"));
            // None waits 500 ms and passes only if no line arrived.
            Assert.True(events.None(500));
        }

        [Fact]
        public void FreqTableWritesBackOnlyTheUsedSlots()
        {
            // Slots 0, 1 and 3 exist (mask B), only slot 1 is used (table 2).
            var wire = new Wire { Reply = f => f == "rL" ? "2" : f == "r9" ? "B" : f.StartsWith("rF") ? "36A5D9A0" : "" };
            // Replies: rL, the used-slot table, gives 2; r9, the slot mask, gives B, binary 1011;
            // each rF slot read gives the same value.
            var uhf = new ATRfidUhfATM(ModuleRfidUhfType.I900MA, wire);
            // getFreqTable reads the table and the mask first, then one rF frame per set mask bit,
            // so slot 2 is skipped.
            FreqTableList table = uhf.getFreqTable();
            Assert.Equal(new[] { "rL", "r9", "rF0", "rF1", "rF3" }, wire.Frames);
            // The list is indexed by position, not slot: index 1 is slot 1 and index 2 is slot 3.
            // Table 2 sets bit 1, so only index 1 is used.
            Assert.Equal(new[] { false, true, false }, Enumerable.Range(0, table.getCount()).Select(table.isUsed));
            Assert.Equal(0x2L, table.getTable());
            table.setUsed(1, false);
            // Index 2 is slot 3, so after clearing index 1 the written table has only bit 3 set,
            // which is 8.
            table.setUsed(2, true);
            uhf.setFreqTable(table);
            // The table goes out as zero-padded hex after "wL".
            Assert.Equal("wL0000000000008", wire.Frames.Last());
        }

        /// <summary>
        /// SSI payloads start with a two-character type code, then a code id whose length depends
        /// on the type, then the data. The SPC payload starts with 6A, which as a hex character
        /// code is j.
        /// </summary>
        [Theory]
        [InlineData(false, "03B0123456789", "Code128 [B] [0123456789]")] // SSI: one-character code id
        [InlineData(false, "1B]d1HELLO", "DataMatrix []d1] [HELLO]")]     // SSI 2D: three-character code id
        [InlineData(false, "33ABC", "FNC3 [] [ABC]")]                    // SSI: no code id
        [InlineData(true, "6A0123456789", "Code128 [j] [0123456789]")]   // SPC: code id is the code's letter
        public void BarcodeScanDecodesTypeCodeIdAndData(bool spc, string payload, string expected)
        {
            var wire = new Wire();
            // Both engines share the ATBarcode listener and PumpEvent interface; only the payload
            // parsing differs.
            ATBarcode barcode = spc ? (ATBarcode)new ATBarcodeSpcN36XX(wire) : new ATBarcodeSsiSE4710(wire);
            var events = new Events();
            barcode.addListener(events);
            // 'C' is the event id for a scan.
            barcode.PumpEvent('C', Encoding.ASCII.GetBytes(payload));
            Assert.Equal(expected, events.Next());
        }

        [Fact]
        public void SpcParametersAreAskedAndParsedByName()
        {
            var wire = new Wire { Reply = f => Counted("BEPLVL2\u0006;BEPBEP1\u0006.") };
            var values = new ATBarcodeSpcN36XX(wire).getBarcodeParam(new[] { SpcParam.BeepVolume, SpcParam.Beep });
            // Both names go out together in one rH frame as NAME? items joined by ';', so Single
            // also checks that nothing else was sent.
            Assert.Equal("rH" + Counted("BEPLVL?;BEPBEP?"), wire.Frames.Single());
            // Values come back keyed by parameter name, parsed from the digits after each name.
            Assert.Equal(2, values[SpcParam.BeepVolume].Value);
            Assert.Equal(1, values[SpcParam.Beep].Value);
        }

        [Fact]
        public void SsiParametersAreWrittenCodeByCode()
        {
            var wire = new Wire();
            var barcode = new ATBarcodeSsiSE4710(wire);
            // An 0xF4 code takes a two-byte value, high byte first: 300 is 01 2C.
            barcode.setBarcodeParam(new SsiParamValue(SsiParam.BottomPixel, 300));
            Assert.Equal("wH" + Counted("??;\u0001,"), wire.Frames.Last());
            // A type with no code on this engine gets no state byte either.
            var states = new SymbolStateList();
            states.add(BarcodeType.AztecRuneCode, true);
            states.add(BarcodeType.UPCA, false);
            barcode.setSymbolState(states);
            Assert.Equal("wH" + Counted("\u0001\u0000"), wire.Frames.Last());
        }

        [Fact]
        public void SpcPostTypeRoundTrips()
        {
            // Acts as the device's parameter store: a write saves its payload and a later read
            // gets it back.
            string stored = "";
            var wire = new Wire();
            wire.Reply = f => { if (f.StartsWith("wH")) stored = f.Substring(3); return f.StartsWith("rH") ? Counted(stored + "\u0006") : ""; };
            var barcode = new ATBarcodeSpcN36XX(wire);
            barcode.setSymbolPostState(BarcodePostType.Postnet_InteliMail);
            Assert.Equal("wH" + Counted("POSTAL16"), wire.Frames.Last());
            // getSymbolPostState parses the echoed POSTAL16 back into the same post type.
            Assert.Equal(BarcodePostType.Postnet_InteliMail, barcode.getSymbolPostState());
            Assert.Equal("rH" + Counted("POSTAL?"), wire.Frames.Last());
        }
    }
}
