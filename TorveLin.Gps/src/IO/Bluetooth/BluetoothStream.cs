/*
 * Opens an RFCOMM connection to one service of a Bluetooth device and reads and writes it as a
 * network stream. The constructor calls Connect before the base stream exists. Connect serializes
 * a BluetoothEndPoint into the Windows Sockets address layout for the socket to connect to.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace TorveLin.IO.Bluetooth
{
    /// <summary>
    /// A stream on an RFCOMM socket connected to a service of a Bluetooth device. A connection
    /// that cannot be made is an IOException.
    /// </summary>
    public sealed class BluetoothStream : NetworkStream
    {
        /// <summary>
        /// The true hands the socket to the stream, so closing the stream closes the socket.
        /// </summary>
        public BluetoothStream(BluetoothAddress address, Guid serviceGuid)
            : base(Connect(address, serviceGuid), true)
        {
        }

        private static Socket Connect(BluetoothAddress address, Guid serviceGuid)
        {
            Socket socket = null;
            try
            {
                socket = new Socket((AddressFamily)BluetoothAddressFamily.Bluetooth, SocketType.Stream, (ProtocolType)BluetoothProtocolType.RFComm);
                socket.Connect(new BluetoothEndPoint(address, serviceGuid));
                return socket;
            }
            catch (SocketException exception)
            {
                // The socket is null when its constructor itself failed, so there is nothing to
                // close.
                if (socket != null)
                    socket.Close();
                throw new IOException("No connection could be made to the Bluetooth device at " + address + ".", exception);
            }
        }

        /// <summary>
        /// The SOCKADDR_BTH of Windows Sockets: family, device address, service class and port,
        /// packed into 30 bytes.
        /// </summary>
        private sealed class BluetoothEndPoint : EndPoint
        {
            private BluetoothAddress pAddress;
            private Guid pServiceGuid;

            public BluetoothEndPoint(BluetoothAddress address, Guid serviceGuid)
            {
                pAddress = address;
                pServiceGuid = serviceGuid;
            }

            public override AddressFamily AddressFamily
            {
                get { return (AddressFamily)BluetoothAddressFamily.Bluetooth; }
            }

            public override SocketAddress Serialize()
            {
                SocketAddress result = new SocketAddress(AddressFamily, 30);
                // Bytes 2 to 9 take the address as a 64-bit number in the machine's byte order;
                // for 00:11:22:33:44:55 on a little-endian machine they are 55 44 33 22 11 00 00
                // 00.
                byte[] address = BitConverter.GetBytes(pAddress.ToInt64());
                for (int index = 0; index < 8; index++)
                    result[2 + index] = address[index];
                // Bytes 10 to 25 hold the service class; bytes 26 to 29 are not written here.
                byte[] service = pServiceGuid.ToByteArray();
                for (int index = 0; index < 16; index++)
                    result[10 + index] = service[index];
                return result;
            }

            public override EndPoint Create(SocketAddress socketAddress)
            {
                // Returns this endpoint whatever address is passed in.
                return this;
            }
        }
    }
}
