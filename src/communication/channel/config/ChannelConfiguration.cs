/*
 * Base for channel settings. Its constructor is protected, so only subclasses create instances,
 * and Builder holds the heartbeat values as unsigned integers.
 */
namespace com.garrarel.snowstorm.communication.channel.config
{
    public class ChannelConfiguration
    {
        protected ChannelConfiguration(uint heartBeatDelay, uint heartBeatTimeout)
        {
        }

        public class Builder
        {
            public uint HeartbeatDelay;
            public uint HeartbeatTimeout;
        }
    }
}
