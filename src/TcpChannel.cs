/*
 * Implements a TCP transport for the base channel. Connecting creates a client, hooks its
 * lost-connection and message events, sends a text handshake, and completes only when the client
 * signals the handshake result. Each inbound byte array is decoded into a frame, deserialized by
 * the codec chosen for the frame's message type, and raised as a processed message. Outbound
 * messages take the reverse path through the codec and frame encoder. Every connect disposes and
 * replaces the client, and Dispose detaches its handlers before disposing it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using com.garrarel.snowstorm.communication.application;
using com.garrarel.snowstorm.communication.channel.config;
using com.garrarel.snowstorm.communication.codec;
using com.garrarel.snowstorm.communication.channel.tcp.config;
using com.garrarel.snowstorm.communication.driver;
using com.garrarel.snowstorm.communication.frame.decoder.tcp;
using com.garrarel.snowstorm.communication.frame.encoder.tcp;
using com.garrarel.snowstorm.communication.protocol;
using com.garrarel.snowstorm.communication.processable;
using allalor.common.log;

namespace com.garrarel.snowstorm.communication.channel.tcp
{
    public class TcpChannel : AbstractChannel
    {
        public readonly TcpChannelConfiguration Configuration;

        protected TcpFrameDecoder frameDecoder;
        protected TcpFrameEncoder frameEncoder;
        protected SnowstormTcpClient tcpClient;

        public TcpChannel(CommunicationDriverBase driver,
                 Application application,
                 AbstractCodec gameMessagesCodec,
                 TcpChannelConfiguration configuration,
                 bool debug
        )
            : base(driver, application, gameMessagesCodec, EProtocol.Tcp, configuration, debug)
        {
            Configuration = configuration;

            frameEncoder = new TcpFrameEncoder();
            frameDecoder = new TcpFrameDecoder();
        }

        protected override void Dispose(bool disposing)
        {
            // Handlers are removed before disposal so later events from the old client no longer
            // reach this channel. Setting the field to null lets a later connect or dispose skip
            // it.
            if (disposing && tcpClient != null)
            {
                tcpClient.OnConnectionLost -= tcpClient_OnConnectionLost;
                tcpClient.OnMessageReceived -= tcpClient_OnMessageReceived;

                tcpClient.Dispose();
                tcpClient = null;
            }
            
            base.Dispose(disposing);
        }

        protected virtual void tcpClient_OnConnectionLost()
        {            
            // The loss is reported only while connected and not disconnecting, so a deliberate
            // disconnect that closes the socket is not raised as an I/O error.
            if (Connected && !Disconnecting) RaiseConnectionLost(EConnectionLossCause.IOError);
        }

        protected virtual void tcpClient_OnMessageReceived(byte[] receivedContent)
        {
            ProcessedInboundMessage receivedMessage;
            try
            {
                receivedMessage = PrepareMessage(receivedContent);
            }
            catch (TypeLoadException ex)
            {
                // The inner exception's message is preferred when one is set.
                Log.Error("Failed to instantiate inbound message class, reason follows :: {0}", (ex.InnerException ?? ex).Message);
                // Both handlers rethrow after logging, so a message that fails to decode is never
                // raised and the error reaches the client that invoked the event.
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("Failed to deserialize inbound message\n\tCaught exception = {0}\n\tBytes deserialized = '{1}'.", ex, ByteArrayToString(receivedContent));
                throw;
            }

            RaiseMessageReceived(receivedMessage);
        }

        /// <summary>
        /// Renders bytes as comma-separated decimal values for the log, e.g. {0x0A, 0xFF} becomes
        /// "10,255". Null gives an empty string.
        /// </summary>
        private string ByteArrayToString(byte[] bytes)
        {
            if (bytes == null)
            {
                return string.Empty;
            }
            var reformated = bytes.Select(b => b.ToString()).ToArray();
            return string.Join(",", reformated);
        }

        protected override void ConnectImpl(Action<Exception> completionCallback)
        {
            // Any client from an earlier connect is detached and disposed first, so a reconnect
            // does not leave two clients feeding this channel.
            if (tcpClient != null)
            {
                tcpClient.OnConnectionLost -= tcpClient_OnConnectionLost;
                tcpClient.OnMessageReceived -= tcpClient_OnMessageReceived;
                tcpClient.Dispose();

                tcpClient = null;
            }
                        
            this.tcpClient = new SnowstormTcpClient(this);
            tcpClient.OnConnectionLost += tcpClient_OnConnectionLost;
            tcpClient.OnMessageReceived += tcpClient_OnMessageReceived;

            // A null exception means the socket connected. Only then is the handshake sent;
            // otherwise the error goes straight to the caller.
            tcpClient.Connect(RemoteHost, RemotePort, exception => 
            {
                if (exception != null)
                {
                    completionCallback(exception);
                }
                else
                {
                    // The handler is declared before it is assigned so the lambda can unsubscribe
                    // itself. It runs once and forwards the handshake outcome, null or an
                    // exception, to the caller.
                    Action<Exception> tcpHandshakeHandler = null;
                    tcpHandshakeHandler = tcpHandshakeException =>
                    {
                        tcpClient.OnTCPHandshakeComplete -= tcpHandshakeHandler;
                        completionCallback(tcpHandshakeException);
                    };
                    // The handler is subscribed before Send so a quick handshake reply cannot be
                    // signalled before anyone is listening.
                    tcpClient.OnTCPHandshakeComplete += tcpHandshakeHandler;

                    tcpClient.Send(PrepareHandshakeMessage());
                }
            });
        }

        /// <summary>
        /// Builds "Name: value" header lines, each ending in CRLF, and closes the block with an
        /// empty CRLF line before UTF-8 encoding. For example, an application named Demo yields
        /// "Application: Demo\r\n".
        /// </summary>
        protected virtual byte[] PrepareHandshakeMessage()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}: {1}\r\n", "Token", Driver.Session.AccessToken);
            sb.AppendFormat("{0}: {1}\r\n", "Application", Application.Name);
            sb.AppendFormat("{0}: {1}\r\n", "Version", Application.Version);
            sb.AppendFormat("{0}: {1}\r\n", "Content-Type", GameMessagesCodec.ContentType.HeaderRepresentation);
            sb.Append("\r\n");
            
            string handshakeMessage = sb.ToString();
            return Encoding.UTF8.GetBytes(handshakeMessage);
        }

        /// <summary>
        /// Calls back as soon as Disconnect returns, without waiting for any event from the client.
        /// </summary>
        protected override void DisconnectImpl(Action completionCallback)
        {
            tcpClient.Disconnect();
            completionCallback();
        }

        /// <summary>
        /// The frame supplies the sequence id and message type. The type selects the codec, and the
        /// deserialized object is wrapped with this channel as its source.
        /// </summary>
        protected virtual ProcessedInboundMessage PrepareMessage(byte[] receivedContent)
        {
            TcpFrameDecoder.Frame frame = frameDecoder.Decode(receivedContent);

            AbstractCodec codec = GetCodecForMessageType(frame.MessageType);
            Object deserializedMessage = codec.Deserialize(frame.MessageContent, this);
            ProcessedInboundMessage rewrappedMessage = new ProcessedInboundMessage(this, frame.SequenceId, frame.MessageType, deserializedMessage);

            return rewrappedMessage;
        }

        protected byte[] PrepareMessage(ProcessableOutboundMessage message)
        {            
            // The writer is disposed first, which flushes all frame bytes. ToArray still works on
            // the closed MemoryStream afterwards.
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                {
                    AbstractCodec codec = GetCodecForMessageType(message.MessageType);
                    byte[] serializedMessage = codec.Serialize(message, this);
                    frameEncoder.EncodeFrame(binaryWriter, message, serializedMessage);
                }

                return memoryStream.ToArray();
            }
        }

        protected override void SendMessageImpl(ProcessableOutboundMessage message)
        {
            byte[] processedPayload = PrepareMessage(message);

            // Null and empty payloads are logged and dropped instead of being written to the
            // client.
            if (processedPayload != null)
            {
                if (processedPayload.Length > 0)
                {
                    tcpClient.Send(processedPayload);
                }
                else
                {
                    Log.Error("Trying to send empty message.");
                }
            }
            else
            {
                Log.Error("Processing error, result was expected to be a byte[].");
            }
        }
    }
}
