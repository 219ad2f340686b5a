/*
 * Thrown by TCPHandshakeReader when the server's reply carries a status other than OK.
 */
using System;

namespace com.garrarel.snowstorm.communication.channel.tcp.exception
{
    public class TCPHandshakeException : Exception
    {
        public TCPHandshakeException(String message)
            : base(message)
        {
        }
    }
}
