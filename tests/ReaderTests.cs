/*
 * Runs the reader classes end to end against ReaderDevice over the network transport.
 * ConnectedReader starts a device, connects a reader to it and routes every reader, UHF and
 * barcode event into a ReaderEvents log, which tests search with a blocking Wait. ReaderTests
 * shares one ConnectedReader across its tests as an xUnit class fixture. Its constructor brings
 * the shared reader back to Stop, gives the device a fresh tag list and clears the log before each
 * test. Tests that need another model or module mix build their own ConnectedReader and dispose
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Globalization;
using com.draderio.lib.atx88;
using com.draderio.lib.diagnostics;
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
using com.draderio.lib.reader;
using com.draderio.lib.reader.events;
using com.draderio.lib.reader.parameters;
using com.draderio.lib.reader.types;
using com.draderio.lib.transport;
using com.draderio.lib.transport.types;
using com.draderio.lib.types;
using stubs;
using Xunit;

namespace tests
{
    // Every reader, module and barcode event as one line of text, in arrival order.
    public class ReaderEvents : IATEAReaderEventListener, IATRfidUhfEventListener, IATBarcodeEventListener
    {
        /// <summary>
        /// Guarded by its own monitor, which Add pulses so Wait wakes as soon as a line is added.
        /// </summary>
        readonly List<string> lines = new List<string>();
        /// <summary>
        /// PulseAll wakes every waiter, and each rechecks its own match.
        /// </summary>
        public void Add(string line) { lock (lines) { lines.Add(line); Monitor.PulseAll(lines); } }
        public void Clear() { lock (lines) lines.Clear(); }
        /// <summary>
        /// Returns a copy, so callers can enumerate it while events keep arriving.
        /// </summary>
        public string[] Lines { get { lock (lines) return lines.ToArray(); } }
        // Waits for a line starting with prefix and returns it (null after ms).
        public string Wait(string prefix, int ms = 5000) => Wait(l => l.StartsWith(prefix), ms);
        /// <summary>
        /// Scans every line logged since the last Clear, not just new ones, so an older match is
        /// returned at once; tests Clear before waiting for a repeat event.
        /// </summary>
        public string Wait(Func<string, bool> match, int ms)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            lock (lines)
            {
                while (true)
                {
                    string hit = lines.FirstOrDefault(match);
                    // Returns the first match, or null once the deadline passes with none.
                    if (hit != null || DateTime.Now >= end) return hit;
                    // Monitor.Wait releases the lock while sleeping so Add can run. The timeout is
                    // kept at least 1 ms because a negative value would mean an infinite wait or
                    // an exception.
                    Monitor.Wait(lines, Math.Max(1, (int)(end - DateTime.Now).TotalMilliseconds));
                }
            }
        }
        public void onReaderStateChanged(ATEAReader r, ConnectState state, object o) => Add("state " + state);
        public void onReaderActionChanged(ATEAReader r, ResultCode code, ActionState action, object o) => Add($"action {code} {action}");
        public void onReaderOperationModeChanged(ATEAReader r, OperationMode mode, object o) => Add("mode " + mode);
        public void onReaderBatteryState(ATEAReader r, int battery, object o) => Add("battery " + battery);
        /// <summary>
        /// The key code and state bytes are shown as characters, as the "key 01" check expects.
        /// </summary>
        public void onKeyEvent(ATEAReader r, byte code, byte state) => Add($"key {(char)code}{(char)state}");
        /// <summary>
        /// RSSI is taken only from a TagExtParam and formatted with the invariant culture; a tag
        /// without one ends in an empty field.
        /// </summary>
        public void onRfidUhfReadTag(ATRfidUhf uhf, string tag, object p) => Add(string.Format(CultureInfo.InvariantCulture, "tag {0} {1}", tag, (p as TagExtParam)?.getRssi()));
        public void onRfidUhfAccessResult(ATRfidUhf uhf, ResultCode code, ActionState action, string epc, string data, object p) => Add($"access {code} {action} {epc} [{data}]");
        public void onRfidUhfPowerGainChanged(ATRfidUhf uhf, int power, object p) => Add("power " + power);
        public void onBarcodeReadData(ATBarcode barcode, BarcodeType type, string codeId, string data, object p) => Add($"barcode {type} [{codeId}] [{data}]");
    }

    // A stand-in on a free port and a reader connected to it over the network transport.
    public sealed class ConnectedReader : IDisposable
    {
        public readonly ReaderDevice Device = new ReaderDevice();
        public readonly ReaderEvents Events = new ReaderEvents();
        /// <summary>
        /// AT388Reader when no create function is given, otherwise whatever it returns.
        /// </summary>
        public readonly ATEAReader Reader;

        /// <summary>
        /// xUnit builds the class fixture through this constructor. It sets a 2D engine code and
        /// one scan payload, which ModuleTests shows decoding as Code128 with code id j.
        /// </summary>
        public ConnectedReader() : this(d => { d.Br2dModule = "0C"; d.Barcode = "6A0123456789"; }, null) { }

        /// <summary>
        /// setup runs on the device before it starts, so version, module codes and tags are in
        /// place when the reader connects.
        /// </summary>
        internal ConnectedReader(Action<ReaderDevice> setup, Func<ATransport, ATEAReader> create)
        {
            // Setting READER_VERBOSE to any value turns on the device's verbose mode.
            Device.Verbose = Environment.GetEnvironmentVariable("READER_VERBOSE") != null;
            setup?.Invoke(Device);
            Device.Start(0);
            var transport = new ATransportNetwork(DeviceType.AT388, "stand-in", "127.0.0.1", Device.Port, false);
            Reader = create == null ? new AT388Reader(transport) : create(transport);
            Reader.addListener(Events);
            // connect returning true only starts the attempt; the outcome is the first state
            // event.
            Assert.True(Reader.connect());
            // Either state ends the wait. A rejected version shows up as Disconnected, so
            // Connected is false rather than the test failing here.
            Connected = Events.Wait(l => l == "state Connected" || l == "state Disconnected", 15000) == "state Connected";
            // The battery wait is skipped when the connection failed.
            FirstBattery = Connected ? Events.Wait("battery", 2000) : null;
            // Listeners only go on modules this reader has; a missing module is null.
            if (Reader.getRfidUhf() != null) Reader.getRfidUhf().addListener(Events);
            if (Reader.getBarcode() != null) Reader.getBarcode().addListener(Events);
        }

        public readonly bool Connected;
        public readonly string FirstBattery;

        // Waits until an action event has put the reader back to Stop.
        public void WaitStop()
        {
            // Polls every 10 ms for up to five seconds, then asserts, so a stuck action fails the
            // test here.
            DateTime end = DateTime.Now.AddSeconds(5);
            while (Reader.getAction() != ActionState.Stop && DateTime.Now < end) Thread.Sleep(10);
            Assert.Equal(ActionState.Stop, Reader.getAction());
            // A Stop reply makes the receive thread post one more stop under the module lock; a
            // command sent before that would hold the lock and wait out its timeout.
            Thread.Sleep(100);
        }

        /// <summary>
        /// Each call builds a new list, so a test's writes, locks and kills do not reach later
        /// tests. Reserved holds kill password 11112222 then access password 12345678, the ones the
        /// access tests use.
        /// </summary>
        public static List<Tag> Tags() => new List<Tag> {
            new Tag("3000E2001122334455667788", "E2801105200070B1", "00000000") { Reserved = "1111222212345678" } };

        /// <summary>
        /// Waits for Disconnected before stopping the device, but does not fail if it never comes.
        /// </summary>
        public void Dispose()
        {
            Reader.disconnect();
            Events.Wait("state Disconnected", 5000);
            Device.Stop();
        }
    }

    /// <summary>
    /// One ConnectedReader serves all tests in this class, so settings a test changes stay on the
    /// device for the next test.
    /// </summary>
    public class ReaderTests : IClassFixture<ConnectedReader>
    {
        /// <summary>
        /// Matches the access password in the tag's Reserved value.
        /// </summary>
        const string PWD = "12345678";
        readonly ConnectedReader c;
        ATEAReader Reader => c.Reader;
        /// <summary>
        /// Read from the reader on each use, not cached.
        /// </summary>
        ATRfidUhf Uhf => c.Reader.getRfidUhf();

        public ReaderTests(ConnectedReader fixture)
        {
            c = fixture;
            // A previous test may have left an action running, and commands sent during it are
            // refused with InOperation.
            c.WaitStop();
            // A fresh tag list undoes earlier writes, locks and kills.
            c.Device.Tags = ConnectedReader.Tags();
            // The firmware version is process-wide: other readers the tests connect change it.
            com.draderio.lib.util.Version.setVersion(Reader.getVersion());
            Uhf.addListener(c.Events);
            Reader.getBarcode().addListener(c.Events);
            // Clearing last drops events from earlier tests and from setup, so Wait sees only this
            // test's lines.
            c.Events.Clear();
        }

        [Fact]
        public void ConnectBringsUpTheModulesAndTheFirstBatteryState()
        {
            Assert.True(c.Connected);
            // The default device reports a bd- version, which gives the ATM UHF module and, with
            // its 2D code, the SPC barcode engine.
            Assert.Equal("bd-2.2.1.6", Reader.getVersion());
            Assert.IsType<ATRfidUhfATM>(Uhf);
            Assert.IsType<ATBarcodeSpcN36XX>(Reader.getBarcode());
            Assert.Null(Reader.getRfidHf());
            // The battery event and getBatteryState give 100, while getBatteryPercentage stays -1
            // on this reader.
            Assert.Equal("battery 100", c.FirstBattery); // level 4 of 4, as 0-100
            Assert.Equal(100, Reader.getBatteryState());
            Assert.Equal(-1, Reader.getBatteryPercentage());
        }

        /// <summary>
        /// Each row gives the version, the UHF, 2D and 1D module codes, and the expected module
        /// classes, null for none.
        /// </summary>
        [Theory]
        [InlineData("bd-2.2.1.6", "06", "0B", "0", typeof(ATRfidUhfATD), typeof(ATBarcodeSsiSE4710))]
        [InlineData("sp-2.2.1.6", "05", "0", "0D", null, typeof(ATBarcodeSsiSE965))]
        [InlineData("dt-2.0.0.1", "01", "0B", "0", null, null)] // another model's prefix: disconnected
        public void ModuleCodesPickTheModulesAndTheVersionPicksTheReader(string version, string uhf, string br2d, string br1d, Type uhfType, Type barcodeType)
        {
            using (var other = new ConnectedReader(d => { d.Version = version; d.UhfModule = uhf; d.Br2dModule = br2d; d.Br1dModule = br1d; }, null))
            {
                // The reader stays connected only if it found a module; the dt- row expects
                // neither, so the connection ends.
                Assert.Equal(uhfType != null || barcodeType != null, other.Connected);
                if (!other.Connected)
                {
                    Assert.NotNull(other.Events.Wait("state Disconnected"));
                    return;
                }
                // GetType on a missing module gives null, matching a null expected type.
                Assert.Equal(uhfType, other.Reader.getRfidUhf()?.GetType());
                Assert.Equal(barcodeType, other.Reader.getBarcode()?.GetType());
                if (uhfType == null) // the UHF (Normal) mode needs a UHF module
                    Assert.Equal(ResultCode.InvalidModule, Assert.Throws<ATException>(() => other.Reader.setOperationMode(OperationMode.Normal)).getCode());
                // Disconnects explicitly to check the final state; Dispose then stops the device.
                other.Reader.disconnect();
                Assert.NotNull(other.Events.Wait("state Disconnected"));
                Assert.Equal(ConnectState.Disconnected, other.Reader.getState());
            }
        }

        [Fact]
        public void DeviceSettingsRoundTrip()
        {
            // Two values, so each set is seen to change what is read back.
            foreach (BuzzerState b in new[] { BuzzerState.High, BuzzerState.Off })
            {
                Reader.setBuzzer(b);
                Assert.Equal(b, Reader.getBuzzer());
            }
            Reader.setUseActionKey(true);
            Assert.True(Reader.getUseActionKey());
            Reader.setUseActionKey(false);
            Assert.False(Reader.getUseActionKey());
            Reader.setAutoOffTime(30);
            Assert.Equal(30, Reader.getAutoOffTime());
            Reader.setOperationMode(OperationMode.Barcode);
            Assert.Equal(OperationMode.Barcode, Reader.getOperationMode());
            // Set back to Normal so later tests on the shared reader keep UHF mode.
            Reader.setOperationMode(OperationMode.Normal);
            Assert.Equal(OperationMode.Normal, Reader.getOperationMode());
            var time = new DateTime(2024, 1, 31, 23, 59, 58);
            Reader.setTime(time);
            // The time round-trips to the second.
            Assert.Equal(time, Reader.getTime());
            Reader.setSerialNo("SN0000000042", "<SERIAL_NO_PASSWORD>");
            Assert.Equal("SN0000000042", Reader.getSerialNo());
            Assert.Equal(ResultCode.InvalidPassword, Assert.Throws<ATException>(() => Reader.setSerialNo("X", "wrong")).getCode());
            Reader.setStoredMode(true);
            Assert.True(Reader.getStoredMode());
            // Stored mode is turned off again for the tests that follow.
            Reader.setStoredMode(false);
            Reader.setButtonNotifyTime(NotifyTimeType.Long);
            Assert.Equal(NotifyTimeType.Long, Reader.getButtonNotifyTime());
            Reader.setButtonNotify(new NotifyMethod(true, false, true));
            // NotifyMethod's three flags are bits 0, 1 and 2: (true, false, true) is 1 + 4 = 5,
            // and (false, true, true) is 2 + 4 = 6.
            Assert.Equal(5, Reader.getButtonNotify().getValue());
            Reader.setAlertNotify(new NotifyMethod(false, true, true));
            Assert.Equal(6, Reader.getAlertNotify().getValue());
        }

        [Fact]
        public void StoredDataCountsFollowSaveAndRemove()
        {
            // The fixture's device starts with no stored tags.
            Assert.Equal(0, Reader.getStoredTagCount());
            // A save that fails to start leaves the reader free for the next command.
            Assert.Equal(ResultCode.InvalidParameter, Reader.saveStoredData(new StoredDataList()));
            Assert.Equal(ActionState.Stop, Reader.getAction());
            var list = new StoredDataList { new StoredDataList.StoredData(DataType.Tag, "3000E2001122334455667788") };
            Assert.Equal(ResultCode.NoError, Reader.saveStoredData(list));
            // Saving runs as an action, so the count is read only after it returns to Stop.
            c.WaitStop();
            Assert.Equal(1, Reader.getStoredTagCount());
            // Loading replays each stored entry as a tag event.
            Assert.Equal(ResultCode.NoError, Reader.loadStoredData());
            Assert.NotNull(c.Events.Wait("tag 3000E2001122334455667788"));
            c.WaitStop();
            Assert.Equal(ResultCode.NoError, Reader.removeAllStoreadData());
            c.WaitStop();
            Assert.Equal(0, Reader.getStoredTagCount());
        }

        [Fact]
        public void ResetAndDefaultParametersEndIdle()
        {
            Reader.setBuzzer(BuzzerState.High);
            // reset reports its end through a Stop action event.
            Assert.Equal(ResultCode.NoError, Reader.reset());
            Assert.NotNull(c.Events.Wait("action NoError Stop"));
            // Cleared so the next Wait cannot match lines from the reset.
            c.Events.Clear();
            Assert.Equal(ResultCode.NoError, Reader.defaultParameter());
            Assert.NotNull(c.Events.Wait("action NoError DefaultParameter"));
            c.WaitStop();
            Assert.Equal(BuzzerState.Low, Reader.getBuzzer()); // the stand-in's default
        }

        [Fact]
        public void KeyAndOperationModeEventsReachTheListener()
        {
            c.Device.SendKey(1);
            Assert.Equal("key 01", c.Events.Wait("key"));
            c.Device.SendMode(1);
            Assert.Equal("mode Barcode", c.Events.Wait("mode"));
            // Without Clear, Wait("mode") would return the earlier "mode Barcode" line.
            c.Events.Clear();
            c.Device.SendMode(0);
            Assert.Equal("mode Normal", c.Events.Wait("mode"));
        }

        [Fact]
        public void InventoryDeliversTagsWithRssiAndStopsOnce()
        {
            // With RSSI reporting on, the device's tag arrives with -62.5.
            Uhf.setReportRssi(true);
            Assert.Equal(ResultCode.NoError, Uhf.inventory6c());
            Assert.Equal("tag 3000E2001122334455667788 -62.5", c.Events.Wait("tag"));
            // A single inventory ends by itself, and WaitStop waits for that.
            c.WaitStop();
            Uhf.setReportRssi(false);
            // Continuous mode runs until stop; the stop reply is not answered by another stop.
            Uhf.setContinuousMode(true);
            c.Events.Clear();
            Assert.Equal(ResultCode.NoError, Uhf.inventory6c());
            // With RSSI reporting off, the field shows 0.
            Assert.Equal("tag 3000E2001122334455667788 0", c.Events.Wait("tag"));
            // While continuous inventory runs, other reader commands are refused with InOperation.
            Assert.Equal(ResultCode.InOperation, Assert.Throws<ATException>(() => Reader.getBuzzer()).getCode());
            Assert.Equal(ResultCode.NoError, Uhf.stop());
            c.WaitStop();
            // Gives any extra stop event time to arrive before counting.
            Thread.Sleep(300);
            // Single counts the whole log since Clear, so a second Stop event would fail it.
            Assert.Single(c.Events.Lines, l => l == "action NoError Stop");
            // Restored so later tests on the shared reader start in single mode.
            Uhf.setContinuousMode(false);
        }

        [Fact]
        public void TagAccessReadsWritesLocksAndKills()
        {
            // The read returns the TID from the tag list, reported with the tag's EPC.
            Access(() => Uhf.readMemory6c(BankType.TID, 0, 4, PWD), "access NoError ReadMemory6c 3000E2001122334455667788 [E2801105200070B1]");
            Access(() => Uhf.writeMemory6c(BankType.User, 0, "ABCD1234", PWD), "access NoError WriteMemory6c 3000E2001122334455667788");
            Assert.Equal("ABCD1234", c.Device.Tags[0].USER);
            // Wrong password; then lock USER, and a write without the password meets the lock.
            Access(() => Uhf.writeMemory6c(BankType.User, 0, "0000", "87654321"), "access InvalidPassword");
            // Only the User bank is locked, using the access password.
            Access(() => Uhf.lock6c(new Lock6cParam(LockState.NoChanged, LockState.NoChanged, LockState.NoChanged, LockState.NoChanged, LockState.Lock), PWD), "access NoError Lock");
            // An empty password on a locked bank gives MemoryLocked and leaves the data as
            // written.
            Access(() => Uhf.writeMemory6c(BankType.User, 0, "0000", ""), "access MemoryLocked");
            Assert.Equal("ABCD1234", c.Device.Tags[0].USER);
            // Kill uses the kill password from the Reserved value.
            Access(() => Uhf.kill6c("11112222"), "access NoError Kill");
            Assert.True(c.Device.Tags[0].Killed);
        }

        /// <summary>
        /// Runs one access operation. Its return code only covers starting it; the result arrives
        /// as an access event, matched by prefix since EPC and data follow.
        /// </summary>
        void Access(Func<ResultCode> op, string expected)
        {
            c.Events.Clear();
            Assert.Equal(ResultCode.NoError, op());
            Assert.StartsWith(expected, c.Events.Wait("access"));
            // Waits for Stop so the next operation is not refused.
            c.WaitStop();
        }

        [Fact]
        public void UhfSettingsRoundTrip()
        {
            PowerRange range = Uhf.getPowerRange();
            // The ATM module reports a 0 to 300 range, and 200 lies inside it.
            Assert.Equal((0, 300), (range.getMin(), range.getMax()));
            Uhf.setPower(200);
            Assert.Equal(200, Uhf.getPower());
            Uhf.setContinuousMode(true);
            Assert.True(Uhf.getContinuousMode());
            Uhf.setContinuousMode(false);
            Uhf.setSessionTarget(SessionTarget.S2);
            Assert.Equal(SessionTarget.S2, Uhf.getSessionTarget());
            Uhf.setSessionFlag(SessionFlag.AB);
            Assert.Equal(SessionFlag.AB, Uhf.getSessionFlag());
            Uhf.setSelectFlag(SelectFlag.SL);
            Assert.Equal(SelectFlag.SL, Uhf.getSelectFlag());
            // Start Q 5 lies between min 2 and max 9.
            Uhf.setStartQ(5); Uhf.setMinQ(2); Uhf.setMaxQ(9);
            Assert.Equal((5, 2, 9), (Uhf.getStartQ(), Uhf.getMinQ(), Uhf.getMaxQ()));
            Uhf.setOperationTime(150); Uhf.setInventoryTime(300); Uhf.setIdleTime(50);
            Assert.Equal((150, 300, 50), (Uhf.getOperationTime(), Uhf.getInventoryTime(), Uhf.getIdleTime()));
            // Mask slot 1 is used, with target SL, action AN, bank EPC, offset 32, pattern 3000
            // and length 16, each field read back.
            Uhf.setSelectMask6c(1, new SelectMask6cParam(true, Mask6cTarget.SL, Mask6cAction.AN, BankType.EPC, 32, "3000", 16));
            SelectMask6cParam mask = Uhf.getSelectMask6c(1);
            Assert.Equal((true, Mask6cTarget.SL, Mask6cAction.AN, BankType.EPC, 32, "3000", 16),
                (mask.isUsed(), mask.getTarget(), mask.getAction(), mask.getBank(), mask.getOffset(), mask.getPattern(), mask.getLength()));
            FreqTableList table = Uhf.getFreqTable();
            Assert.Equal(6, table.getCount());
            // The device's table has six entries, with index 0 at 917300000.
            Assert.Equal(917300000, table.getFrequency(0));
            table.setUsed(0, false);
            Uhf.setFreqTable(table);
            // The device stores the used-slot table under "L" as hex. 0x3E has bits 1 to 5 set and
            // bit 0, the slot just unused, clear.
            Assert.Equal(0x3E, Convert.ToInt64(c.Device.Params["L"], 16));
        }

        // The network transport carries text only (bytes are UTF-8 decoded), so the barcode tests
        // use the SPC engine, whose parameters are ASCII; the SSI engine's binary ones are not.
        [Fact]
        public void BarcodeDecodeDeliversTheScanAndSymbolStatesRoundTrip()
        {
            ATBarcode barcode = Reader.getBarcode();
            // startDecode makes the device send its configured scan.
            Assert.Equal(ResultCode.NoError, barcode.startDecode());
            Assert.Equal("barcode Code128 [j] [0123456789]", c.Events.Wait("barcode"));
            // Decoding is an action, so the test waits for Stop before reading symbol states.
            c.WaitStop();
            SymbolStateList states = barcode.getSymbolState();
            Assert.True(states.getCount() > 1);
            // Flipping entry 1 makes the write a real change.
            states.setUsed(1, !states.getUsed(1));
            barcode.setSymbolState(states);
            SymbolStateList again = barcode.getSymbolState();
            // Every entry read back matches the list that was written, entry 1 included.
            Assert.Equal(Enumerable.Range(0, states.getCount()).Select(states.getUsed), Enumerable.Range(0, again.getCount()).Select(again.getUsed));
        }

        [Fact]
        public void RawProtocolSendGetsTheReply()
        {
            // send waits up to 3000 ms for the reply; 'r','v' asks for the version.
            var response = Reader.getProtocol().send((byte)'r', (byte)'v', null, 3000);
            Assert.Equal(ResultCode.NoError, response.getCode());
            // The data is the bare version text, with the result code split off.
            Assert.Equal("bd-2.2.1.6", System.Text.Encoding.ASCII.GetString(response.getData()));
            // post only sends, so NoError is all there is to check.
            Assert.Equal(ResultCode.NoError, Reader.getProtocol().post((byte)'r', (byte)'v', null));
            // The device's error code comes back as it is: the version cannot be set.
            Assert.Equal(ResultCode.InvalidCommand, Reader.getProtocol().send((byte)'w', (byte)'v', new byte[] { (byte)'1' }, 3000).getCode());
        }

        [Fact]
        public void Atd100ConnectsAndInventories()
        {
            // An ATD100Reader accepts the dt- version that the AT388 reader rejects; the tag list
            // is set before the device starts.
            using (var d100 = new ConnectedReader(d => { d.Version = "dt-2.0.0.1"; d.Tags = ConnectedReader.Tags(); }, t => new ATD100Reader(t)))
            {
                Assert.True(d100.Connected);
                Assert.IsType<ATRfidUhfATD>(d100.Reader.getRfidUhf());
                // This reader has no time command and raises NotSupported.
                Assert.Equal(ResultCode.NotSupported, Assert.Throws<ATException>(() => d100.Reader.getTime()).getCode());
                Assert.Equal(ResultCode.NoError, d100.Reader.getRfidUhf().inventory6c());
                Assert.NotNull(d100.Events.Wait("tag 3000E2001122334455667788"));
                d100.WaitStop();
                // Each reader's module keeps its own listener.
                Assert.Equal(ResultCode.NoError, Uhf.inventory6c());
                Assert.NotNull(c.Events.Wait("tag 3000E2001122334455667788"));
                c.WaitStop();
            }
        }
    }
}
