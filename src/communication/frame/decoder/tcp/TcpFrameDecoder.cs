/*
 * Splits one frame body, already stripped of its length prefix, into sequence id, message type and
 * payload.
 */
using System.IO;

namespace com.garrarel.snowstorm.communication.frame.decoder.tcp
{
    public class TcpFrameDecoder
    {
        public Frame Decode(byte[] content)
        {
            var reader = new BinaryReader(new MemoryStream(content));
            // The two little-endian ints take 8 bytes, so a 13-byte body yields a 5-byte payload;
            // a body under 8 bytes makes ReadInt32 throw.
            return new Frame(reader.ReadInt32(), reader.ReadInt32(), reader.ReadBytes(content.Length - 8));
        }

        public class Frame
        {
            public readonly int SequenceId;
            public readonly int MessageType;
            public readonly byte[] MessageContent;

            public Frame(int sequenceId, int messageType, byte[] messageContent)
            {
                SequenceId = sequenceId;
                MessageType = messageType;
                MessageContent = messageContent;
            }
        }
    }
}
