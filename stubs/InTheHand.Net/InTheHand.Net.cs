// Stand-in for the InTheHand.Net (32feet) Bluetooth library, which no registry serves.
// It holds only the types and members that ATransportBluetooth calls: an RFCOMM socket
// (Windows address family 32) connected to a device address and service class.
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;

namespace InTheHand.Net
{
    public class BluetoothAddress
    {
        public ulong Value { get; private set; }

        public static BluetoothAddress Parse(string address)
        {
            return new BluetoothAddress { Value = ulong.Parse(address.Replace(":", "").Replace("-", ""), NumberStyles.HexNumber) };
        }
    }

    public class BluetoothEndPoint : EndPoint
    {
        public const AddressFamily Bluetooth = (AddressFamily)32;
        private readonly BluetoothAddress mAddress;
        private readonly Guid mService;

        public BluetoothEndPoint(BluetoothAddress address, Guid service)
        {
            mAddress = address;
            mService = service;
        }

        public override AddressFamily AddressFamily { get { return Bluetooth; } }

        // SOCKADDR_BTH: family (2), device address (8), service class (16), port (4)
        public override SocketAddress Serialize()
        {
            SocketAddress sa = new SocketAddress(Bluetooth, 30);
            byte[] addr = BitConverter.GetBytes(mAddress.Value);
            byte[] service = mService.ToByteArray();
            for (int i = 0; i < 8; i++) sa[2 + i] = addr[i];
            for (int i = 0; i < 16; i++) sa[10 + i] = service[i];
            return sa;
        }
    }
}

namespace InTheHand.Net.Bluetooth
{
    public static class BluetoothService
    {
        public static readonly Guid SerialPort = new Guid("00001101-0000-1000-8000-00805F9B34FB");
    }
}

namespace InTheHand.Net.Sockets
{
    public class BluetoothClient
    {
        public Socket Client { get; private set; }

        public BluetoothClient()
        {
            Client = new Socket(BluetoothEndPoint.Bluetooth, SocketType.Stream, (ProtocolType)3);
        }

        public bool Connected { get { return Client != null && Client.Connected; } }

        public IAsyncResult BeginConnect(BluetoothEndPoint remote, AsyncCallback callback, object state)
        {
            return Client.BeginConnect(remote, callback, state);
        }

        public void EndConnect(IAsyncResult ar)
        {
            Client.EndConnect(ar);
        }

        public void Close()
        {
            Client.Close();
        }
    }
}
