/*
 * Holds a received message's sequence id, message type and decoded object, as handed to
 * OnMessageReceived subscribers.
 */
using com.garrarel.snowstorm.communication.channel;

namespace com.garrarel.snowstorm.communication.processable
{
    public class ProcessedInboundMessage
    {
        public readonly int SequenceId;
        public readonly int MessageType;
        public readonly object Message;

        public ProcessedInboundMessage(AbstractChannel channel, int sequenceId, int messageType, object message)
        {
            SequenceId = sequenceId;
            MessageType = messageType;
            Message = message;
        }
    }
}
