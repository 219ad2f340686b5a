/*
 * Base for transport channels. The public Connect, Disconnect and SendMessage record state and
 * hand off to abstract Impl methods that subclasses supply. Subclasses report inbound messages and
 * link loss through RaiseMessageReceived and RaiseConnectionLost, which fire the public events and
 * keep Connected current. The driver, application and codec are fixed at construction.
 */
using System;
using com.garrarel.snowstorm.communication.application;
using com.garrarel.snowstorm.communication.channel.config;
using com.garrarel.snowstorm.communication.codec;
using com.garrarel.snowstorm.communication.driver;
using com.garrarel.snowstorm.communication.processable;
using com.garrarel.snowstorm.communication.protocol;

namespace com.garrarel.snowstorm.communication.channel
{
    public abstract class AbstractChannel : IDisposable
    {
        public readonly CommunicationDriverBase Driver;
        public readonly Application Application;
        public readonly AbstractCodec GameMessagesCodec;

        /// <summary>
        /// Events start with an empty delegate, so raising them needs no null check when nobody has
        /// subscribed.
        /// </summary>
        public event Action<ProcessedInboundMessage> OnMessageReceived = delegate { };
        public event Action<EConnectionLossCause> OnConnectionLost = delegate { };

        public string RemoteHost { get; private set; }
        public int RemotePort { get; private set; }
        public bool Connected { get; private set; }
        public bool Disconnecting { get; private set; }

        protected AbstractChannel(CommunicationDriverBase driver, Application application, AbstractCodec gameMessagesCodec,
            EProtocol protocol, ChannelConfiguration configuration, bool debug)
        {
            Driver = driver;
            Application = application;
            GameMessagesCodec = gameMessagesCodec;
        }

        public void Connect(string host, int port, Action<Exception> completionCallback)
        {
            RemoteHost = host;
            RemotePort = port;
            // Connected is set before the caller's callback runs, so the callback already sees the
            // result; any non-null exception leaves it false.
            ConnectImpl(exception =>
            {
                Connected = exception == null;
                completionCallback(exception);
            });
        }

        public void Disconnect(Action completionCallback)
        {
            // Disconnecting stays true from here until the subclass calls back. Then both flags
            // clear before the caller's callback.
            Disconnecting = true;
            DisconnectImpl(() =>
            {
                Connected = false;
                Disconnecting = false;
                completionCallback();
            });
        }

        public void SendMessage(ProcessableOutboundMessage message)
        {
            SendMessageImpl(message);
        }

        protected AbstractCodec GetCodecForMessageType(int messageType)
        {
            return GameMessagesCodec;
        }

        protected void RaiseMessageReceived(ProcessedInboundMessage message)
        {
            OnMessageReceived(message);
        }

        protected void RaiseConnectionLost(EConnectionLossCause cause)
        {
            // Connected is cleared before subscribers hear of the loss, so handlers see the
            // channel as disconnected.
            Connected = false;
            OnConnectionLost(cause);
        }

        public void Dispose()
        {
            // Subclasses release their resources by overriding the virtual overload, which does
            // nothing here.
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        protected abstract void ConnectImpl(Action<Exception> completionCallback);

        protected abstract void DisconnectImpl(Action completionCallback);

        protected abstract void SendMessageImpl(ProcessableOutboundMessage message);
    }
}
