/*
 * Writes one frame as length, sequence id, message type, then payload, in the layout
 * TcpFrameDecoder reads after the length.
 */
using System.IO;
using com.garrarel.snowstorm.communication.processable;

namespace com.garrarel.snowstorm.communication.frame.encoder.tcp
{
    public class TcpFrameEncoder
    {
        public void EncodeFrame(BinaryWriter writer, ProcessableOutboundMessage message, byte[] content)
        {
            // The length excludes itself: a 5-byte payload writes 13.
            writer.Write(8 + content.Length);
            writer.Write(message.SequenceId);
            writer.Write(message.MessageType);
            writer.Write(content);
        }
    }
}
