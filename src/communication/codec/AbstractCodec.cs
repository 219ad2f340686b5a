/*
 * Contract for turning outbound message objects into bytes and received bytes back into objects,
 * plus the content type that names the format.
 */
using com.garrarel.snowstorm.communication.channel;
using com.garrarel.snowstorm.communication.processable;

namespace com.garrarel.snowstorm.communication.codec
{
    public abstract class AbstractCodec
    {
        public abstract ContentType ContentType { get; }

        public abstract byte[] Serialize(ProcessableOutboundMessage message, AbstractChannel channel);

        public abstract object Deserialize(byte[] content, AbstractChannel channel);
    }
}
