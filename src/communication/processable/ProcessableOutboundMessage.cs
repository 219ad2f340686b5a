/*
 * Immutable outbound message: the sequence id and type go into the frame header, while Message is
 * an object left for the codec to serialize.
 */
namespace com.garrarel.snowstorm.communication.processable
{
    public class ProcessableOutboundMessage
    {
        public readonly int SequenceId;
        public readonly int MessageType;
        public readonly object Message;

        public ProcessableOutboundMessage(int sequenceId, int messageType, object message)
        {
            SequenceId = sequenceId;
            MessageType = messageType;
            Message = message;
        }
    }
}
