/*
 * Drives an ATT739Reader connected over TCP to a local ReaderDevice, whose UHF side is the RM87X
 * module backed by a tag list the tests fill in. Each test calls Connect, which starts the device,
 * waits for the Connected state, picks up the module and adds the shared tag to it. Each test ends
 * with Close, which disconnects and waits for Disconnected before stopping the device. Tag
 * operations report through listener events, so tests read the next event line and then check the
 * tag object the module changed.
 */
using System.Collections.Concurrent;
using System.Linq;
using com.draderio.lib.atx88;
using com.draderio.lib.module.rfid.uhf;
using com.draderio.lib.module.rfid.uhf.events;
using com.draderio.lib.module.rfid.uhf.module.rm87x;
using com.draderio.lib.module.rfid.uhf.parameters;
using com.draderio.lib.module.rfid.uhf.rm87x;
using com.draderio.lib.module.rfid.uhf.types;
using com.draderio.lib.reader;
using com.draderio.lib.reader.events;
using com.draderio.lib.reader.types;
using com.draderio.lib.transport;
using com.draderio.lib.transport.types;
using com.draderio.lib.types;
using Xunit;
using ReaderDevice = stubs.ReaderDevice;
using ModuleTag = Draderio.NetAPI.Core.Tag;

namespace tests
{
    // ATT739Reader over the TCP stand-in (it only carries the connection state) with the RM87X
    // module, whose tags live in the Draderio.NetAPI stand-in reader that initReader creates.
    public class RM87XTests
    {
        /// <summary>
        /// Reader state changes go to a log that WaitFor searches; tag and access events go to a
        /// queue read in order.
        /// </summary>
        class Events : IATEAReaderEventListener, IATRfidUhfEventListener
        {
            public readonly BlockingCollectionLog<ConnectState> States = new BlockingCollectionLog<ConnectState>();
            public readonly BlockingCollection<string> Lines = new BlockingCollection<string>();
            /// <summary>
            /// Fails the test if no tag or access line arrives within 5000 ms.
            /// </summary>
            public string Next() { Assert.True(Lines.TryTake(out string s, 5000), "no event"); return s; }
            public void onReaderStateChanged(ATEAReader r, ConnectState state, object o) => States.Add(state);
            /// <summary>
            /// Action, mode, battery and key events are not checked by these tests.
            /// </summary>
            public void onReaderActionChanged(ATEAReader r, ResultCode code, ActionState action, object o) { }
            public void onReaderOperationModeChanged(ATEAReader r, OperationMode mode, object o) { }
            public void onReaderBatteryState(ATEAReader r, int battery, object o) { }
            public void onKeyEvent(ATEAReader r, byte code, byte state) { }
            public void onRfidUhfReadTag(ATRfidUhf uhf, string tag, object p) => Lines.Add("tag " + tag);
            /// <summary>
            /// The EPC is left out of the line, so checks depend only on result, action and data.
            /// </summary>
            public void onRfidUhfAccessResult(ATRfidUhf uhf, ResultCode code, ActionState action, string epc, string data, object p) => Lines.Add($"access {code} {action} [{data}]");
            public void onRfidUhfPowerGainChanged(ATRfidUhf uhf, int power, object p) { }
        }

        /// <summary>
        /// xUnit makes a new instance of the test class for each test, so each test gets its own
        /// device and tag object.
        /// </summary>
        readonly ReaderDevice dev = new ReaderDevice();
        readonly Events ev = new Events();
        ATT739Reader reader;
        ATRfidUhf uhf;
        /// <summary>
        /// The User bank holds four zero words. AccessPassword and KillPassword are the passwords
        /// the lock and kill tests pass.
        /// </summary>
        ModuleTag tag = new ModuleTag { EPC = "300833B2DDD9014000000001", User = "0000000000000000", AccessPassword = "11112222", KillPassword = "00001111" };

        void Connect()
        {
            // Port 0 lets the device pick a port, which dev.Port then reports to the transport.
            dev.Start(0);
            reader = new ATT739Reader(new ATransportNetwork(DeviceType.ATT739, "att739", "127.0.0.1", dev.Port, false));
            reader.addListener(ev);
            Assert.True(reader.connect());
            // connect can return true and the reader still end up Disconnected, as a rejected
            // version does, so the test waits for the Connected state.
            Assert.True(ev.States.WaitFor(ConnectState.Connected));
            // The module is fetched after Connected and the listener is added to it, so tag and
            // access events reach ev too.
            uhf = reader.getRfidUhf();
            uhf.addListener(ev);
            // The tag is added after connecting, into the module reader reached through a static
            // field. Tests later check this same object for the module's changes.
            ATModuleRfidUhfRM87X.m_RM87XIRP1Reader.Tags.Add(tag);
        }

        void Close()
        {
            // Waiting for Disconnected before stopping the device lets the reader finish
            // disconnecting first.
            reader.disconnect();
            Assert.True(ev.States.WaitFor(ConnectState.Disconnected));
            dev.Stop();
        }

        [Fact]
        public void ConnectsWithRm87xModuleAndItsVersion()
        {
            Connect();
            Assert.IsType<ATRfidUhfRM87X>(uhf);
            Assert.Equal(ModuleRfidUhfType.RM871, uhf.getType());
            // The module and the reader both report V1.0.0 from this device.
            Assert.Equal("V1.0.0", uhf.getVersion());
            Assert.Equal("V1.0.0", reader.getVersion());
            Close();
        }

        [Fact]
        public void InventoryReportsTheModuleTags()
        {
            Connect();
            // A second tag, so the inventory has to report more than the one Connect added.
            ATModuleRfidUhfRM87X.m_RM87XIRP1Reader.Tags.Add(new ModuleTag { EPC = "E2000001" });
            // Continuous mode keeps the inventory running until stop, so both tags can be waited
            // for.
            uhf.setContinuousMode(true);
            Assert.Equal(ResultCode.NoError, uhf.inventory6c());
            // Until polls a snapshot of the queue without taking from it, and passes once both
            // EPCs have appeared, in any order.
            Assert.True(FacadeFixture.Until(() => ev.Lines.ToArray() is string[] l
                && System.Array.IndexOf(l, "tag 300833B2DDD9014000000001") >= 0 && System.Array.IndexOf(l, "tag E2000001") >= 0));
            // stop ends the continuous inventory and returns the reader to the Stop action.
            Assert.Equal(ResultCode.NoError, uhf.stop());
            Assert.Equal(ActionState.Stop, reader.getAction());
            Close();
        }

        [Fact]
        public void WritesAndReadsMemory()
        {
            Connect();
            // Writing 1234ABCD at word offset 1 replaces words 1 and 2 of the four-word User bank:
            // 0000 0000 0000 0000 becomes 0000 1234 ABCD 0000.
            Assert.Equal(ResultCode.NoError, uhf.writeMemory6c(BankType.User, 1, "1234ABCD", "11112222"));
            Assert.Equal("access NoError WriteMemory6c []", ev.Next());
            Assert.Equal("00001234ABCD0000", tag.User);
            // Reading two words from offset 1 with an empty password returns exactly the written
            // data.
            Assert.Equal(ResultCode.NoError, uhf.readMemory6c(BankType.User, 1, 2, ""));
            Assert.Equal("access NoError ReadMemory6c [1234ABCD]", ev.Next());
            Close();
        }

        [Fact]
        public void LockNeedsThePasswordAndGuardsWrites()
        {
            Connect();
            // Only the last state, the User bank, is Lock; the rest are NoChanged.
            var userLock = new Lock6cParam(LockState.NoChanged, LockState.NoChanged, LockState.NoChanged, LockState.NoChanged, LockState.Lock);
            // A password that differs from the tag's AccessPassword is refused with
            // InvalidPassword.
            uhf.lock6c(userLock, "99999999");
            Assert.Equal("access InvalidPassword Lock []", ev.Next());
            uhf.lock6c(userLock, "11112222");
            Assert.Equal("access NoError Lock []", ev.Next());
            // Index 3 is the User bank's entry.
            Assert.True(tag.Locked[3]);
            // With User locked, a write without the password is refused with MemoryLocked.
            uhf.writeMemory6c(BankType.User, 0, "AAAA", "");
            Assert.Equal("access MemoryLocked WriteMemory6c []", ev.Next());
            Close();
        }

        [Fact]
        public void KillsTheTag()
        {
            Connect();
            // 00001111 matches the tag's KillPassword.
            uhf.kill6c("00001111");
            Assert.Equal("access NoError Kill []", ev.Next());
            Assert.True(tag.Killed);
            Close();
        }

        [Fact]
        public void PowerGetSet()
        {
            Connect();
            PowerRange range = uhf.getPowerRange();
            // The range tops out at 300, and 250 lies inside it.
            Assert.Equal(300, range.getMax());
            uhf.setPower(250);
            Assert.Equal(250, uhf.getPower());
            // The band change takes a password argument; the table read after it reflects the
            // North America band.
            uhf.setGlobalBand(GlobalBandType.NorthAmerica, "GLOBAL_BAND_PASSWORD");
            FreqTableList table = uhf.getFreqTable();
            // getFrequency is read for every index; 50 distinct values means the table lists 50
            // different channels.
            int[] channels = Enumerable.Range(0, table.getCount()).Select(table.getFrequency).ToArray();
            Assert.Equal(50, channels.Distinct().Count());
            Assert.Contains(920750, channels);
            Close();
        }
    }
}
