/*
 * Holds TCP channel settings, a connection poll rate and a write timeout, on top of the base
 * heartbeat delay and timeout. The constructor is protected, so outside code obtains instances
 * through the nested Builder. The Builder checks that both values are positive before
 * constructing.
 */
using com.garrarel.snowstorm.communication.channel.config;
using System;

namespace com.garrarel.snowstorm.communication.channel.tcp.config
{
    public class TcpChannelConfiguration:ChannelConfiguration
    {
        public readonly int ConnectionPollRate;
        public readonly int WriteTimeout;
        protected TcpChannelConfiguration(int connectionPollRate, int writeTimeout, uint heartBeatDelay, uint heartBeatTimeout): base(heartBeatDelay, heartBeatTimeout)
        {
            ConnectionPollRate = connectionPollRate;
            WriteTimeout = writeTimeout;
        }

        public class Builder : ChannelConfiguration.Builder
        {
            public int ConnectionPollRate;
            [Obsolete("Use WriteTimeout instead.")]
            public int ConnectionTimeOut;
            public int WriteTimeout;

            public Builder()
            {
            }

            public TcpChannelConfiguration Build()
            {
                if (ConnectionPollRate <= 0) throw new ArgumentOutOfRangeException("ConnectionPollRate", "ConnectionPollRate needs to be > 0.");
                // The obsolete ConnectionTimeOut is used only when WriteTimeout is still 0. For
                // example, ConnectionTimeOut 500 with WriteTimeout 0 gives 500, while WriteTimeout
                // 300 keeps 300.
                if (ConnectionTimeOut > 0 && WriteTimeout == 0)
                {
                    WriteTimeout = ConnectionTimeOut;
                }
                // This check runs after the fallback, so a positive ConnectionTimeOut alone is
                // enough to pass.
                if (WriteTimeout <= 0) throw new ArgumentOutOfRangeException("WriteTimeout", "WriteTimeout needs to be > 0 (usually ~500).");

                return new TcpChannelConfiguration(ConnectionPollRate, WriteTimeout, HeartbeatDelay, HeartbeatTimeout);
            }
        }
    }
}
