/*
 * Encodes outbound messages as UTF-8 text and decodes inbound bytes back into strings, declared as
 * text/plain.
 */
using System.Text;
using com.garrarel.snowstorm.communication.channel;
using com.garrarel.snowstorm.communication.codec;
using com.garrarel.snowstorm.communication.processable;

namespace example
{
    public class TextCodec : AbstractCodec
    {
        public override ContentType ContentType
        {
            get { return new ContentType("text/plain"); }
        }

        public override byte[] Serialize(ProcessableOutboundMessage message, AbstractChannel channel)
        {
            // Message must be a string, or the cast throws; "hé" becomes 3 bytes.
            return Encoding.UTF8.GetBytes((string)message.Message);
        }

        public override object Deserialize(byte[] content, AbstractChannel channel)
        {
            return Encoding.UTF8.GetString(content);
        }
    }
}
