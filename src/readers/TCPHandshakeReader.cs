/*
 * Parses the server's handshake reply: header lines of the form "Name: value" up to a blank line,
 * accepting only a Status of OK.
 */
using System.IO;
using com.garrarel.snowstorm.communication.channel.tcp.exception;
using com.garrarel.snowstorm.communication.channel.tcp.readers.exceptions;

namespace com.garrarel.snowstorm.communication.channel.tcp.readers
{
    static class TCPHandshakeReader
    {
        public static void Read(Stream stream)
        {
            string line, status = null;
            while ((line = ReadLine(stream)) != "")
            {
                if (line.IndexOf(": ") <= 0) throw new TCPHandshakeReaderException("Unreadable handshake line: " + line);
                // Substring(8) skips "Status: ", so "Status: OK" yields "OK"; a later Status line
                // overrides an earlier one.
                if (line.StartsWith("Status: ")) status = line.Substring(8);
            }
            if (status != "OK") throw new TCPHandshakeException("Handshake refused: " + status);
        }

        private static string ReadLine(Stream stream)
        {
            string line = "";
            // Reading byte by byte leaves every byte after the blank line in the stream for frame
            // reading.
            for (int b = stream.ReadByte(); b != '\n'; b = stream.ReadByte())
            {
                if (b < 0) throw new TCPHandshakeReaderException("Handshake reply cut short.");
                line += (char)b;
            }
            return line.TrimEnd('\r');
        }
    }
}
