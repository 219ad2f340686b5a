// Stand-in for the game's server: on 127.0.0.1 it answers one client's handshake, then echoes its frames.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace stubs
{
    public class GameServer : IDisposable
    {
        public readonly int Port;

        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private TcpClient client;

        public GameServer()
        {
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            try
            {
                client = listener.AcceptTcpClient();
                NetworkStream stream = client.GetStream();
                string handshake = "";
                int b;
                while (!handshake.EndsWith("\r\n\r\n") && (b = stream.ReadByte()) >= 0)
                {
                    handshake += (char)b;
                }
                bool accepted = !handshake.StartsWith("Token: \r\n");
                stream.Write(Encoding.UTF8.GetBytes(accepted ? "Status: OK\r\n\r\n" : "Status: Refused\r\n\r\n"));
                if (accepted) stream.CopyTo(stream);
                client.Close();
            }
            catch (Exception)
            {
                // Dispose ends the serving.
            }
        }

        public void Dispose()
        {
            listener.Stop();
            if (client != null) client.Close();
        }
    }
}
