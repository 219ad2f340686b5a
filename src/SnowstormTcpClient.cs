/*
 * Owns one TCP socket for a channel. Connect starts a background thread that opens the socket,
 * reads the server's handshake reply, then reads length-prefixed frames until the link ends. The
 * completion callback and all three events are raised on that thread, so subscribers run off the
 * caller's thread. Send and Disconnect act on the same socket from whatever thread calls them.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using com.garrarel.snowstorm.communication.channel.tcp.readers;

namespace com.garrarel.snowstorm.communication.channel.tcp
{
    public class SnowstormTcpClient : IDisposable
    {
        public event Action OnConnectionLost = delegate { };
        public event Action<byte[]> OnMessageReceived = delegate { };
        public event Action<Exception> OnTCPHandshakeComplete = delegate { };

        private readonly int connectionPollRate;
        private readonly Socket socket = new Socket(SocketType.Stream, ProtocolType.Tcp);

        public SnowstormTcpClient(TcpChannel channel)
        {
            connectionPollRate = channel.Configuration.ConnectionPollRate;
            socket.SendTimeout = channel.Configuration.WriteTimeout;
        }

        public void Connect(string host, int port, Action<Exception> completionCallback)
        {
            new Thread(() => Run(host, port, completionCallback)) { IsBackground = true }.Start();
        }

        private void Run(string host, int port, Action<Exception> completionCallback)
        {
            try
            {
                socket.Connect(host, port);
            }
            catch (SocketException ex)
            {
                completionCallback(ex);
                return;
            }
            // Success here only means the TCP link is open; the handshake result comes later
            // through OnTCPHandshakeComplete.
            completionCallback(null);

            bool handshakeComplete = false;
            try
            {
                var reader = new BinaryReader(new NetworkStream(socket));
                // The handshake is read straight from the stream before the BinaryReader reads
                // anything, so the reader starts at the first frame.
                TCPHandshakeReader.Read(reader.BaseStream);
                handshakeComplete = true;
                OnTCPHandshakeComplete(null);
                while (socket.IsConnected(connectionPollRate))
                {
                    // Each frame is a little-endian 4-byte length followed by that many bytes,
                    // which go to subscribers without the length.
                    OnMessageReceived(reader.ReadBytes(reader.ReadInt32()));
                }
            }
            catch (Exception ex)
            {
                // After a successful handshake, read errors and end of stream end the loop quietly
                // and surface only as OnConnectionLost.
                if (!handshakeComplete) OnTCPHandshakeComplete(ex);
            }
            socket.Close();
            OnConnectionLost();
        }

        public void Send(byte[] content)
        {
            socket.Send(content);
        }

        public void Disconnect()
        {
            socket.Close();
        }

        public void Dispose()
        {
            Disconnect();
        }
    }
}
