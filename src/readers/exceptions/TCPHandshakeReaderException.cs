/*
 * Specializes the TCP handshake exception with a message-only constructor, so reader failures can
 * be caught separately.
 */
using System;
using com.garrarel.snowstorm.communication.channel.tcp.exception;

namespace com.garrarel.snowstorm.communication.channel.tcp.readers.exceptions
{
    public class TCPHandshakeReaderException : TCPHandshakeException
    {
        public TCPHandshakeReaderException(String message)
            : base(message)
        {

        }

    }
}
