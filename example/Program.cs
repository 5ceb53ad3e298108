// The start: what a COM client does with SelnoFen, from a console.
// Usage: example.exe [address]   (an AT388 on WiFi; the port is ReaderEx's fixed 3000)
using System;
using System.Threading;
using com.draderio.lib.extension.interop;
using com.draderio.lib.extension.interop.types;

class Program
{
    static int Main(string[] args)
    {
        // Without an argument it connects to the loopback address.
        string address = args.Length > 0 ? args[0] : "127.0.0.1";
        // idle is set when an action reports Stop and connected when the state becomes Connected;
        // both are set from event callbacks, so Main blocks on them instead of polling.
        var idle = new ManualResetEventSlim();
        var connected = new ManualResetEventSlim();
        var reader = new SelnoFen();

        // The handlers are attached before Open, so state changes raised while it connects still
        // reach them.
        reader.OnSystemConnectionState += s => { Console.WriteLine("connection: " + s); if (s == ConnectionState.Connected) connected.Set(); };
        reader.OnSystemAction += (code, action) => { Console.WriteLine("action: " + action + " " + code); if (action == ActionState.Stop) idle.Set(); };
        reader.OnSystemBatteryState += b => Console.WriteLine("battery: " + b);
        reader.OnSystemKeyEvent += (code, state) => Console.WriteLine("key: " + code + " " + state);
        reader.OnSystemTriggerMode += m => Console.WriteLine("trigger mode: " + m);
        reader.OnRfidUhfInventory += (epc, rssi, phase, freq) => Console.WriteLine("tag: " + epc + " rssi " + rssi);
        reader.OnRfidUhfAccessResult += (code, action, epc, data, rssi, phase, freq) =>
            Console.WriteLine("access: " + action + " " + code + " epc " + epc + " data " + data);
        reader.OnRfidUhfPowerGainChange += p => Console.WriteLine("power: " + p);
        reader.OnBarcodeDecodeData += (type, id, data) => Console.WriteLine("barcode: " + type + " " + data);

        ResultCode rc = reader.Open(ReaderType.AT388, ConnectType.WiFi, address);
        Console.WriteLine("Open: " + rc);
        // A NoError result from Open is not enough: the Connected state must also arrive within 10
        // seconds, or the reader is disposed and the exit code is 1.
        if (rc != ResultCode.NoError || !connected.Wait(10000))
        {
            Console.WriteLine("not connected");
            reader.Dispose();
            return 1;
        }

        Console.WriteLine("name: " + reader.GetReaderName());
        Console.WriteLine("version: " + reader.GetSystemVersion());
        Console.WriteLine("serial number: " + reader.GetSerialNumber());
        Console.WriteLine("UHF version: " + reader.GetRfidUhfVersion());
        Console.WriteLine("UHF power: " + reader.GetPower());

        // Each operation ends with a Stop action. The reader then sends a stop of its own on its
        // event thread, so the next command waits a moment for it.
        Action waitIdle = () => { idle.Wait(3000); idle.Reset(); Thread.Sleep(200); };

        // Clears any Stop seen during connection, so the first waitIdle waits for the stop of this
        // inventory.
        idle.Reset();
        Console.WriteLine("Inventory6C: " + reader.Inventory6C());
        // Tags are printed through OnRfidUhfInventory for about a second before the inventory is
        // stopped.
        Thread.Sleep(1000);
        Console.WriteLine("StopUhfOperation: " + reader.StopUhfOperation());
        waitIdle();

        // The data read arrives later through OnRfidUhfAccessResult, and waitIdle then waits up to
        // 3 seconds for its Stop.
        Console.WriteLine("ReadMemory6C: " + reader.ReadMemory6C(BankType.EPC, 2, 6, "00000000"));
        waitIdle();

        // StopDecode is called only after a Stop has arrived or the 3-second wait has run out.
        Console.WriteLine("StartDecode: " + reader.StartDecode());
        waitIdle();
        reader.StopDecode();

        connected.Reset();
        reader.Close();
        // The pause leaves time for the events raised by Close before Dispose.
        Thread.Sleep(1000);
        reader.Dispose();
        return 0;
    }
}
