/*
 * Runs a command-line round trip against a local GameServer. The first argument becomes the
 * session token, each later argument is sent as one message, and each received message is printed.
 * Main blocks on the connect callback through a TaskCompletionSource, then counts received
 * messages with a CountdownEvent before disconnecting.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using com.garrarel.snowstorm.communication.application;
using com.garrarel.snowstorm.communication.channel.tcp;
using com.garrarel.snowstorm.communication.channel.tcp.config;
using com.garrarel.snowstorm.communication.driver;
using com.garrarel.snowstorm.communication.processable;
using stubs;

namespace example
{
    public static class Program
    {
        public static TcpChannel NewChannel(string token)
        {
            // Builds a text channel for one token; ConnectionPollRate and WriteTimeout are the
            // only configuration values set here.
            return new TcpChannel(new CommunicationDriverBase(new Session(token)), new Application("example", "1"), new TextCodec(),
                new TcpChannelConfiguration.Builder { ConnectionPollRate = 1000, WriteTimeout = 500 }.Build(), false);
        }

        static void Main(string[] args)
        {
            using (var server = new GameServer())
            using (TcpChannel channel = NewChannel(args[0]))
            {
                var connected = new TaskCompletionSource<Exception>();
                channel.Connect("127.0.0.1", server.Port, connected.SetResult);
                // Blocks until the channel reports the connect result; null means no error.
                Exception failure = connected.Task.Result;
                if (failure != null)
                {
                    Console.WriteLine(failure.GetType().Name + ": " + failure.Message);
                    return;
                }

                // One signal per message argument: with arguments "tok a b" the count is 2, and
                // with only a token it is 0, so Wait returns at once.
                var received = new CountdownEvent(args.Length - 1);
                channel.OnMessageReceived += message =>
                {
                    Console.WriteLine("Received {0}: {1}", message.SequenceId, message.Message);
                    received.Signal();
                };
                for (int i = 1; i < args.Length; i++)
                {
                    channel.SendMessage(new ProcessableOutboundMessage(i, 1, args[i]));
                }
                // Gives up after 5000 ms even if some replies never came, so Disconnect still
                // runs.
                received.Wait(5000);
                channel.Disconnect(() => Console.WriteLine("Disconnected."));
            }
        }
    }
}
