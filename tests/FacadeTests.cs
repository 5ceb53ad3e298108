/*
 * Tests the SelnoFen facade end to end against a ReaderDevice served on local port 3000. One
 * FacadeFixture is shared by every test in the "facades" collection: it seeds the device with one
 * tag, starts it, records every SelnoFen event as a text line in a locked list, takes SelnoFen's
 * private ReaderEx by reflection and opens the WiFi connection. Tests call facade methods, wait
 * with Saw for a log line with a given prefix, and call Idle between reader operations. Blocking
 * WaitResponse calls go to ReaderEx directly and use its own ResultCode and parameter types.
 * Because the device and connection are shared, tests put back what they change where they can.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using com.draderio.lib.extension;
using com.draderio.lib.extension.interop;
using com.draderio.lib.extension.interop.types;
using stubs;
using Xunit;
using L = com.draderio.lib.types;
using U = com.draderio.lib.module.rfid.uhf;

namespace tests
{
    // One SelnoFen, connected to the stand-in on ReaderEx's fixed WiFi port 3000, and the
    // ReaderEx it owns (for the blocking WaitResponse forms, which SelnoFen does not offer).
    public class FacadeFixture : IDisposable
    {
        /// <summary>
        /// Tests change this device's tags, params and stored data directly, and it then answers
        /// the facade's commands with them.
        /// </summary>
        public readonly ReaderDevice Dev = new ReaderDevice();
        public readonly SelnoFen S = new SelnoFen();
        public readonly ReaderEx Rx;
        readonly List<string> events = new List<string>();
        /// <summary>
        /// Stays -1 until the first battery event arrives; BatteryKeyAndTriggerModeEvents compares
        /// it with the device's BatteryPercent.
        /// </summary>
        public int Battery = -1;                 // the reader reports it once, soon after connecting

        public FacadeFixture()
        {
            // Shown in Char format, this EPC is the "ABCDEFGHIJKL" Inventory6CWithStop expects. It
            // is the last entry in Tags, which the cleanup in LockPermalockAndKill keeps.
            Dev.Tags.Add(new Tag("4142434445464748494A4B4C", "E2801105", "00000000"));
            Dev.Br2dModule = "0C";               // SPC engine: SSI replies (bytes >= 0x80) do not survive the WiFi transport
            Dev.Params["2"] = "300";             // inventory 300 + idle 100 ms: the FCC limit of 400 the library checks
            Dev.Start(3000);
            S.OnSystemConnectionState += s => Log("state " + s);
            S.OnSystemAction += (c, a) => Log("action " + a + " " + c);
            S.OnSystemBatteryState += b => Battery = b;
            S.OnSystemKeyEvent += (c, s) => Log("key " + c + " " + s);
            S.OnSystemTriggerMode += m => Log("mode " + m);
            S.OnRfidUhfInventory += (epc, r, p, f) => Log("tag " + epc);
            S.OnRfidUhfAccessResult += (c, a, epc, d, r, p, f) => Log("access " + a + " " + c + " " + d);
            S.OnRfidUhfPowerGainChange += p => Log("power " + p);
            S.OnBarcodeDecodeData += (t, id, d) => Log("barcode " + d);
            // The field is found by its private name. If that field were missing, GetField would
            // return null and the constructor would throw.
            Rx = (ReaderEx)typeof(SelnoFen).GetField("_readerEx", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(S);
            // Open asserts, so a failed connection fails the fixture and with it every test in the
            // collection.
            Open();
        }

        public void Open()
        {
            Assert.Equal(ResultCode.NoError, S.Open(ReaderType.AT388, ConnectType.WiFi, "127.0.0.1"));
            // Open returns before the link is up. This waits up to 5 s until ReaderEx reports
            // Connected and the action state is Stop.
            Assert.True(Until(() => Rx.Connected && S.GetAction() == ActionState.Stop));
        }

        void Log(string e) { lock (events) events.Add(e); }
        public void Clear() { lock (events) events.Clear(); }
        /// <summary>
        /// Returns the first logged event starting with prefix, polling up to 5 s, or null on
        /// timeout, so callers wrap it in Assert.NotNull. Events logged earlier in the same test
        /// also match, because the log is cleared only when each test is constructed.
        /// </summary>
        public string Saw(string prefix) { string e = null; Until(() => { lock (events) return (e = events.FirstOrDefault(x => x.StartsWith(prefix))) != null; }); return e; }

        public static bool Until(Func<bool> done, int ms = 5000)
        {
            // Polls every 20 ms. With the default ms of 5000 that is about 250 checks before
            // giving up and returning false.
            for (int t = Environment.TickCount; !done(); Thread.Sleep(20))
                if (Environment.TickCount - t > ms) return false;
            return true;
        }

        public void Dispose()
        {
            S.Dispose();                                 // while connected: the late Disconnected still tears down
            // The device is stopped only after the client has seen the disconnect.
            Assert.True(Until(() => !Rx.Connected));
            Dev.Stop();
        }
    }

    /// <summary>
    /// xUnit builds one FacadeFixture for the whole collection and runs the collection's tests one
    /// at a time, so they never share the connection concurrently.
    /// </summary>
    [CollectionDefinition("facades")]
    public class FacadeCollection : ICollectionFixture<FacadeFixture> { }

    [Collection("facades")]
    public class FacadeTests
    {
        readonly FacadeFixture F;
        readonly SelnoFen S;
        readonly ReaderEx Rx;
        const string Pwd = "00000000";

        /// <summary>
        /// Clearing the log here means Saw sees only events from after this test started.
        /// </summary>
        public FacadeTests(FacadeFixture f) { F = f; S = f.S; Rx = f.Rx; f.Clear(); }

        // Back to Stop, and a moment for the stop the reader sends itself on its event thread
        // (a command sent in that moment waits out its 3 s timeout).
        void Idle() { Assert.True(FacadeFixture.Until(() => S.GetAction() == ActionState.Stop)); Thread.Sleep(200); }

        [Fact]
        public void OpenCloseAndConnectionState()
        {
            Assert.Equal(ConnectionState.Connected, S.GetConnectionState());
            S.Close();
            Assert.NotNull(F.Saw("state Disconnected"));
            Assert.Equal(ConnectionState.Disconnected, S.GetConnectionState());
            Assert.Equal(ResultCode.InvalidModule, S.SetPower(100));       // no reader: its error code
            // Reconnects so the tests that follow find the reader connected again.
            F.Open();
            Assert.NotNull(F.Saw("state Connected"));
        }

        [Fact]
        public void DeviceInfo()
        {
            Assert.Equal(ReaderType.AT388, S.GetReaderType());
            Assert.Equal("Handheld ReaderEx", S.GetReaderName());
            Assert.Equal("127.0.0.1", S.GetAddress());
            Assert.Contains("2.2.1.6", S.GetSystemVersion());
            Assert.Equal("STANDIN00001", S.GetSerialNumber());
            Assert.Equal(ActionState.Stop, S.GetAction());
            Assert.True(S.IsAvailableRfidUhf() && S.IsAvailableBarcode() && !S.IsAvailableRfidHf());
        }

        // Set, read back, then put the old value back.
        void RoundTrip(string name, object value)
        {
            // Looks up the Get and Set pair by name, so the name must match SelnoFen exactly.
            // Values are boxed, and Assert.Equal on objects uses Equals: int 10 matches a returned
            // int 10, and enums match by type and value. If the set or the comparison fails, the
            // assert throws before the old value is restored.
            MethodInfo get = typeof(SelnoFen).GetMethod("Get" + name), set = typeof(SelnoFen).GetMethod("Set" + name);
            object old = get.Invoke(S, null);
            Assert.Equal(ResultCode.NoError, set.Invoke(S, new[] { value }));
            Assert.Equal(value, get.Invoke(S, null));
            Assert.Equal(ResultCode.NoError, set.Invoke(S, new[] { old }));
        }

        [Theory]
        [InlineData("EnableActionKey", true)]
        [InlineData("AutoOffTime", 10)]
        [InlineData("TriggerMode", TriggerMode.Barcode)]
        [InlineData("ButtonNotifyTime", NotifyTimeType.Long)]
        [InlineData("EnableStoredMode", true)]
        public void DeviceSettings(string name, object value) => RoundTrip(name, value);

        [Fact]
        public void DeviceMaintenance()
        {
            Assert.Equal(ResultCode.NoError, S.SetTime("20240102030405"));
            // Only the prefix up to the hour is compared, so seconds passing between set and get
            // do not fail the test.
            Assert.StartsWith("2024010203", S.GetTime());
            NotifyMethod n = new NotifyMethod();
            ((INotifyMethod)n).setValue(3);
            Assert.Equal(ResultCode.NoError, S.SetButtonNotify(n));
            Assert.Equal(3, ((INotifyMethod)S.GetButtonNotify()).getValue());
            Assert.Equal(ResultCode.NoError, S.SetAlertNotify(n));
            Assert.Equal(3, ((INotifyMethod)S.GetAlertNotify()).getValue());
            // Reset and Default both change device state; Idle then waits for the reader to
            // settle.
            Assert.Equal(ResultCode.NoError, S.Reset());
            Assert.Equal(ResultCode.NoError, S.Default());
            Idle();
            // Puts the inventory time back to 300 ms, so that inventory 300 plus idle 100 again
            // totals the 400 the library checks.
            F.Dev.Params["2"] = "300";
        }

        [Fact]
        public void StoredData()
        {
            // One stored tag, so the count is 1 before the load and 0 after RemoveAllStoredData.
            F.Dev.StoredTags = new List<string> { "3000111122223333" };
            Assert.Equal(1, S.GetCountOfStoreData());
            Assert.Equal(ResultCode.NoError, S.LoadStoredData());
            Assert.NotNull(F.Saw("action Stop"));
            Assert.Equal(ResultCode.NoError, S.RemoveAllStoredData());
            Idle();
            Assert.Equal(0, S.GetCountOfStoreData());
        }

        [Fact]
        public void BatteryKeyAndTriggerModeEvents()
        {
            Assert.Equal(F.Dev.BatteryPercent, F.Battery);          // this firmware reports percent
            F.Dev.SendKey();
            Assert.NotNull(F.Saw("key "));
            // Mode 1 is reported as Barcode. The next line sends mode 0, leaving the device as the
            // other tests expect.
            F.Dev.SendMode(1);
            Assert.NotNull(F.Saw("mode Barcode"));
            F.Dev.SendMode(0);
        }

        [Fact]
        public void Inventory6CWithStop()
        {
            // With continuous mode the inventory keeps reporting until StopUhfOperation, so Saw
            // sees the first tag event of a running inventory.
            Assert.Equal(ResultCode.NoError, S.SetEnableContinuousMode(true));
            Assert.Equal(ResultCode.NoError, S.Inventory6C());
            Assert.Equal("tag ABCDEFGHIJKL", F.Saw("tag "));                 // Char format
            Assert.Equal(ResultCode.NoError, S.StopUhfOperation());
            Idle();
            Assert.Equal(ResultCode.NoError, S.SetEnableContinuousMode(false));
        }

        [Fact]
        public void ReadWriteMemory()
        {
            // The WaitResponse forms block until the reply and return a result object whose
            // ResultCode is the library's own type, not the facade's.
            Assert.Equal(L.ResultCode.NoError, Rx.WriteMemory6CWaitResponse(U.types.BankType.User, 0, "1122", Pwd).ResultCode);
            Idle();
            var r = Rx.ReadMemory6CWaitResponse(U.types.BankType.User, 0, 1, Pwd);
            Assert.Equal(L.ResultCode.NoError, r.ResultCode);
            Assert.Equal("1122", r.Data);
            Idle();
            // After a wait the events flow again.
            Assert.Equal(ResultCode.NoError, S.WriteMemory6C(BankType.User, 0, "AB", Pwd));   // Char: 4142
            Assert.NotNull(F.Saw("access WriteMemory6c NoError"));
            Idle();
            Assert.Equal(ResultCode.NoError, S.ReadMemory6C(BankType.User, 0, 1, Pwd));
            Assert.NotNull(F.Saw("access ReadMemory6c NoError 4142"));
            Idle();
        }

        [Fact]
        public void LockPermalockAndKill()
        {
            // Reserved "12345678" then "00000000" gives kill password 0x12345678 and access
            // password 0, so Pwd "00000000" matches the access password and Kill6C uses
            // "12345678". The tag is inserted at index 0, ahead of the fixture's tag.
            var tag = new Tag("3000AAAA", "E280", "0000") { Reserved = "1234567800000000" };
            F.Dev.Tags.Insert(0, tag);
            try
            {
                var lp = new Lock6cParam();
                lp.setUser(LockState.Lock);
                Assert.Equal(ResultCode.NoError, S.Lock6C(lp, Pwd));
                Assert.NotNull(F.Saw("access Lock NoError"));
                Idle();
                // UserArea is bit value 1, so a lock on USER alone leaves Locked at 1.
                Assert.Equal(Tag.UserArea, tag.Locked);
                var lu = new U.parameters.Lock6cParam();
                lu.setUser(U.parameters.LockState.Unlock);
                Assert.Equal(L.ResultCode.NoError, Rx.Lock6CWaitResponse(lu, Pwd).ResultCode);
                Idle();
                Assert.Equal(0, tag.Locked);

                var pp = new PermaLock6cParam();
                pp.setUser(PermalockState.Permalock);
                Assert.Equal(ResultCode.NoError, S.Permalock6C(pp, Pwd));
                Assert.NotNull(F.Saw("access PermaLock NoError"));
                Idle();
                var pu = new U.parameters.PermaLock6cParam();
                // PermalLock is the library's own spelling of this enum member.
                pu.setTid(U.parameters.PermalockState.PermalLock);
                Assert.Equal(L.ResultCode.NoError, Rx.Permalock6CWaitResponse(pu, Pwd).ResultCode);
                Idle();
                // USER (1) and TID (2) are permalocked by the two calls, so the expected value is
                // 3.
                Assert.Equal(Tag.UserArea | Tag.TidArea, tag.Permalocked);

                Assert.Equal(ResultCode.NoError, S.Kill6C("12345678"));
                Assert.NotNull(F.Saw("access Kill NoError"));
                Idle();
                Assert.True(tag.Killed);
                // The first tag is killed, so a fresh tag with the same kill password is put first
                // for the ReaderEx form of Kill; Tags[0] then refers to it.
                F.Dev.Tags.Insert(0, new Tag("3000BBBB") { Reserved = "1234567800000000" });
                Assert.Equal(L.ResultCode.NoError, Rx.Kill6CWaitResponse("12345678").ResultCode);
                Idle();
                Assert.True(F.Dev.Tags[0].Killed);
            }
            finally
            {
                // Removes every tag but the last, which is the tag the fixture added, so later
                // tests see only that tag.
                F.Dev.Tags.RemoveAll(t => t != F.Dev.Tags.Last());
            }
        }

        [Theory]
        [InlineData("Power", 250)]
        [InlineData("EnableContinuousMode", true)]
        [InlineData("EnableReportRssi", true)]
        [InlineData("OperationTime", 300)]
        [InlineData("InventoryTime", 200)]
        [InlineData("IdleTime", 50)]
        [InlineData("EnableFilterMode", true)]
        [InlineData("AlgorithmType", AlgorithmType.FixedQ)]
        [InlineData("StartQ", 5)]
        [InlineData("MinQ", 1)]
        [InlineData("MaxQ", 14)]
        [InlineData("QuerySL", QuerySL.SL)]
        [InlineData("QueryTarget", QueryTarget.B)]
        [InlineData("QuerySession", QuerySession.S2)]
        [InlineData("CurrentLinkProfile", 2)]
        [InlineData("DefaultLinkProfile", 3)]
        [InlineData("CWDelay", 1)]
        public void UhfSettings(string name, object value) => RoundTrip(name, value);

        [Fact]
        public void UhfInfoAndPowerEvent()
        {
            IPowerRange range = S.GetPowerRange();
            Assert.Equal(0, range.getMin());
            Assert.Equal(300, range.getMax());
            Assert.Equal(GlobalBandType.Korea, S.GetGlobalBandType());
            Assert.Equal("UHF stand-in 1.0", S.GetRfidUhfVersion());
            // The device pushes a power change of 280, which must reach OnRfidUhfPowerGainChange.
            // The next line sets 300, the top of the reported range.
            F.Dev.SendPower(280);
            Assert.NotNull(F.Saw("power 280"));
            Assert.Equal(ResultCode.NoError, S.SetPower(300));
        }

        [Fact]
        public void SelectMasks()
        {
            var m = new SelectMask6cParam();
            ISelectMask6cParam im = m;
            m.setTarget(Mask6cTarget.SL);
            m.setAction(Mask6cAction.NB);
            m.setBank(BankType.EPC);
            // The length of 16 equals the bits in the four hex digits of the pattern.
            im.setOffset(32);
            im.setPattern("3000");
            im.setLength(16);
            im.setUsed(true);
            Assert.Equal(ResultCode.NoError, S.SetSelectMask6c(1, m));
            ISelectMask6cParam got = S.GetSelectMask6c(1);
            Assert.True(got.isUsed());
            Assert.Equal(Mask6cAction.NB, ((SelectMask6cParam)got).getAction());
            Assert.Equal(32, got.getOffset());
            Assert.Equal(16, got.getLength());
            Assert.Equal(ResultCode.NoError, S.SetSelectMask6cBank(1, BankType.TID));
            Assert.Equal(BankType.TID, S.GetSelectMask6cBank(1));
            Assert.Equal(ResultCode.NoError, S.SetSelectMask6cEnabled(1, false));
            Assert.False(S.GetSelectMask6cEnabled(1));
        }

        [Fact]
        public void Barcode()
        {
            Assert.Equal("Barcode stand-in 1.0", S.GetBarcodeVersion());
            Assert.Equal(ResultCode.NoError, S.StartDecode());
            // Only the end of the data is checked, since Saw returns the whole "barcode " line.
            Assert.EndsWith("0123456789", F.Saw("barcode "));
            Idle();
            Assert.Equal(ResultCode.NoError, S.DefaultSymbols());
            Assert.Equal(ResultCode.NoError, S.EnableAllSymbols(true));
            SymbolStateList list = S.GetSymbolState();
            Assert.True(((ISymbolStateList)list).getCount() > 0);
            ((ISymbolStateList)list).setUsed(0, false);
            Assert.Equal(ResultCode.NoError, S.SetSymbolState(list));
            Assert.False(((ISymbolStateList)S.GetSymbolState()).getUsed(0));
        }

        [Fact]
        public void HarmlessMistakes()
        {
            // ATS100 is refused before any connection attempt, with the facade's NotSupported.
            Assert.Equal(ResultCode.NotSupported, S.Open(ReaderType.ATS100, ConnectType.WiFi, "127.0.0.1"));
            // AT188N is likewise refused by ReaderEx.
            Assert.Equal(L.ResultCode.NotSupported, Rx.ConnectReader(L.DeviceType.AT188N, com.draderio.lib.transport.types.ConnectType.Wifi, "127.0.0.1"));
            // AT388 is supported, but the reader is already connected, so the second connect
            // fails. The next line checks that the existing connection survives.
            Assert.Equal(L.ResultCode.ConnectFail, Rx.ConnectReader(L.DeviceType.AT388, com.draderio.lib.transport.types.ConnectType.Wifi, "127.0.0.1"));
            Assert.True(S.GetConnectionState() == ConnectionState.Connected);
        }
    }
}
