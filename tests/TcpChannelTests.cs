using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using com.garrarel.snowstorm.communication.channel;
using com.garrarel.snowstorm.communication.channel.tcp.config;
using com.garrarel.snowstorm.communication.channel.tcp.exception;
using com.garrarel.snowstorm.communication.channel.tcp.readers.exceptions;
using com.garrarel.snowstorm.communication.processable;
using example;
using stubs;
using Xunit;

public class TcpChannelTests
{
    /// <summary>
    /// Callbacks arrive on background threads; queueing them lets each test check their order.
    /// </summary>
    private readonly BlockingCollection<object> events = new BlockingCollection<object>();

    private AbstractChannel Connect(string token, int port)
    {
        AbstractChannel channel = Program.NewChannel(token);
        channel.OnMessageReceived += m => events.Add(m.SequenceId + " " + m.MessageType + " " + m.Message);
        channel.OnConnectionLost += cause => events.Add(cause);
        channel.Connect("127.0.0.1", port, exception => events.Add(exception ?? (object)"connected"));
        return channel;
    }

    /// <summary>
    /// Fails the test if nothing arrives within five seconds.
    /// </summary>
    private object Next()
    {
        object next;
        Assert.True(events.TryTake(out next, 5000));
        return next;
    }

    [Fact]
    public void MessageMakesTheRoundTripAndDisconnectRaisesNoLoss()
    {
        using (var server = new GameServer())
        using (AbstractChannel channel = Connect("token", server.Port))
        {
            Assert.Equal("connected", Next());
            channel.SendMessage(new ProcessableOutboundMessage(1, 7, "hello"));
            Assert.Equal("1 7 hello", Next());

            channel.Disconnect(() => events.Add(channel.Connected));
            Assert.False((bool)Next());
            object lost;
            // An intentional disconnect must raise no connection loss within 500 ms.
            Assert.False(events.TryTake(out lost, 500));
        }
    }

    [Fact]
    public void ServerGoingAwayRaisesConnectionLost()
    {
        var server = new GameServer();
        using (Connect("token", server.Port))
        {
            Assert.Equal("connected", Next());
            // Closing the server side must surface as an IOError loss.
            server.Dispose();
            Assert.Equal(EConnectionLossCause.IOError, Next());
        }
    }

    [Fact]
    public void ConnectReportsRefusalsAndUnreadableReplies()
    {
        var server = new GameServer();
        // The stub server refuses an empty token.
        Connect("", server.Port);
        Assert.IsType<TCPHandshakeException>(Next());
        server.Dispose();
        // The listener is stopped now, so the TCP connect itself fails.
        Connect("token", server.Port);
        Assert.IsType<SocketException>(Next());

        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Connect("token", ((IPEndPoint)listener.LocalEndpoint).Port);
        Socket cut = listener.AcceptSocket();
        // One header line, then end of stream before the blank line.
        cut.Send(Encoding.UTF8.GetBytes("Status: OK\r\n"));
        cut.Shutdown(SocketShutdown.Send);
        Assert.IsType<TCPHandshakeReaderException>(Next());
        listener.Stop();
    }

    [Fact]
    public void BuilderRefusesNonPositiveValuesAndFallsBackToConnectionTimeOut()
    {
        // Each leaves the other value unset, and Build rejects it.
        Assert.Throws<ArgumentOutOfRangeException>(() => new TcpChannelConfiguration.Builder { WriteTimeout = 1 }.Build());
        Assert.Throws<ArgumentOutOfRangeException>(() => new TcpChannelConfiguration.Builder { ConnectionPollRate = 1 }.Build());
#pragma warning disable 618
        // ConnectionTimeOut is obsolete; it fills WriteTimeout when that is unset.
        Assert.Equal(3, new TcpChannelConfiguration.Builder { ConnectionPollRate = 1, ConnectionTimeOut = 3 }.Build().WriteTimeout);
    }
}
