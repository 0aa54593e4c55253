/*
 * Tests drive clientSocket against real loopback sockets, listeners and temp files, and they wait
 * on its worker threads by polling. ConfigTests feeds a masked JSON config through SetShareIcon
 * and then checks how constructors and CallWWW resolve names from it. SocketTests builds byte
 * frames by hand as head, order and payload to check receiving, sending, heartbeat, drops and the
 * ring queue. Host counts exceptions that escape onto socket threads, so a test can compare that
 * count before and after the work it does.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

static class Host
{
    // As Unity does, an exception thrown on a socket thread is logged and the process goes on;
    // the tests count them, as none should escape the library's callbacks.
    public static int Unhandled;

    /// <summary>
    /// ModuleInitializer runs Init before any test, so the handler is already in place when the
    /// first socket thread starts; Interlocked is used because several threads may raise exceptions
    /// at once.
    /// </summary>
    [ModuleInitializer]
    internal static void Init()
    {
        System.Runtime.ExceptionServices.ExceptionHandling.SetUnhandledExceptionHandler(ex => { Console.WriteLine(ex.Message); Interlocked.Increment(ref Unhandled); return true; });
    }

    /// <summary>
    /// Polls up to 500 times with 10 ms sleeps, which gives about five seconds, then fails the test
    /// if the condition never held.
    /// </summary>
    public static void WaitFor(Func<bool> done)
    {
        bool ok = done();
        for (int i = 0; i < 500 && !ok; i++)
        {
            Thread.Sleep(10);
            ok = done();
        }
        Assert.True(ok);
    }
}

// These set the static config, so they share one class and do not run in parallel.
public class ConfigTests
{
    static void Load(string ip, string url)
    {
        // Both names map to the same URL; the "srv" port of 4321 lets the constructor tests tell a
        // configured port apart from one that is passed in.
        string json = "{\"urlArr\":{\"page\":\"" + url + "\",\"page_a\":\"" + url + "\"},"
            + "\"ipArr\":{\"srv\":\"" + ip + "\"},\"portArr\":{\"srv\":4321}}";
        byte[] key = Encoding.UTF8.GetBytes("REPLACE_WITH_CONFIG_KEY");
        byte[] data = Encoding.UTF8.GetBytes(json);
        for (int i = 0; i < data.Length; i++)
        {
            // Multiplication and % bind tighter than ^, so each byte is XORed with (key byte × i)
            // % 255; at i = 0 the mask is 0 and the first byte stays as it is.
            data[i] = (byte)(data[i] ^ key[i % key.Length] * i % 255);
        }
        clientSocket.SetShareIcon(data);
    }

    static testWWW Fetch(testWWW www)
    {
        Host.WaitFor(() => www.isDone);
        return www;
    }

    [Fact]
    public void SetShareIcon_LoadsMaskedConfig_AndKeepsItOnBadBytes()
    {
        Load("127.0.0.2", "x");
        Assert.Equal("127.0.0.2", new clientSocket("srv", 0).Address);
        // These four bytes do not unmask into the expected config, and the next line checks that
        // the address loaded earlier is still there.
        clientSocket.SetShareIcon(new byte[] { 1, 2, 3, 250 });
        Assert.Equal("127.0.0.2", new clientSocket("srv", 0).Address);
    }

    [Fact]
    public async Task CallWWW_ReadsKeyedAndDottedUrls_AndPostsWithAForm()
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "body");
        string url = new Uri(file).AbsoluteUri;
        Load("127.0.0.1", url);
        // The first call passes the config key "page" and the second passes the file URL itself;
        // both must read the same body.
        Assert.Equal("body", Fetch(clientSocket.CallWWW("page", null)).text);
        Assert.Equal("body", Fetch(clientSocket.CallWWW(url, null)).text);

        // Binding to port 0 lets the OS pick a free port, and the listener is then stopped so
        // HttpListener can take a prefix on that port.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        string http = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
        free.Stop();
        using HttpListener listener = new HttpListener();
        listener.Prefixes.Add(http);
        listener.Start();
        Task<HttpListenerContext> request = listener.GetContextAsync();
        // A non-null form must make CallWWW issue a POST, which the listener checks once the
        // request arrives.
        testWWW www = clientSocket.CallWWW(http, new UnityEngine.WWWForm());
        HttpListenerContext context = await request.WaitAsync(TimeSpan.FromSeconds(5));
        Assert.Equal("POST", context.Request.HttpMethod);
        context.Response.Close();
        Assert.Null(Fetch(www).error);
    }

    [Fact]
    public void Constructor_TakesHostAndPortByName()
    {
        Load("127.0.0.3", "x");
        clientSocket byName = new clientSocket("srv", 0);
        Assert.Equal("127.0.0.3", byName.Address);
        Assert.Equal(4321, byName.Port);
        // With port 0 the configured 4321 is used; a nonzero port is kept as given.
        Assert.Equal(77, new clientSocket("srv", 77).Port);
        Assert.Throws<KeyNotFoundException>(() => new clientSocket("nobody", 0));
    }
}

public class SocketTests
{
    static int Port(TcpListener listener)
    {
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    // A client connected as a game connects it, and the listener's end of that connection.
    static (clientSocket, Socket) Connect(TcpListener listener)
    {
        listener.Start();
        clientSocket sock = new clientSocket("127.0.0.1", Port(listener));
        sock.SockConnect();
        Socket server = listener.AcceptSocket();
        server.ReceiveTimeout = 5000;
        return (sock, server);
    }

    [Fact]
    public void SockConnect_ReceivesFramesOneByOne()
    {
        using TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        var (sock, server) = Connect(listener);
        Assert.True(sock.Connected);
        // Two frames in one send: 2,0 gives size 2 and 7,1 gives order 7 + 1×256 = 263 with
        // payload "hi"; then size 1, order 8, payload 33 ('!'). Both must be decoded in turn, and
        // then null.
        server.Send(new byte[] { 2, 0, 7, 1, 104, 105, 1, 0, 8, 0, 33 });
        MessageDate msg = null;
        Host.WaitFor(() => (msg = sock.pre_Decode()) != null);
        Assert.Equal(263, msg.MessageOrder);
        Assert.Equal("hi", Encoding.UTF8.GetString(msg.MessageValue));
        Assert.Equal("!", Encoding.UTF8.GetString(sock.pre_Decode().MessageValue));
        Assert.Null(sock.pre_Decode());
        sock.DisConnect();
    }

    [Fact]
    public void SockConnect_ToAClosedPort_ReportsTheErrorThenFalse()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        clientSocket sock = new clientSocket("127.0.0.1", Port(listener));
        listener.Stop();
        List<string> events = new List<string>();
        sock.SocketError += (s, error) => events.Add("error");
        sock.ConnectFinish += (s, ok) => events.Add("finish " + ok);
        sock.SockConnect();
        Assert.Equal(new[] { "error", "finish False" }, events);
    }

    [Fact]
    public void SockAsyncConnect_ReportsRefused_ThenConnectsOnRetry()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = Port(listener);
        listener.Stop();
        clientSocket sock = new clientSocket("127.0.0.1", port);
        List<bool> finished = new List<bool>();
        sock.ConnectFinish += (s, ok) => finished.Add(ok);
        sock.SockAsyncConnect();
        Host.WaitFor(() => finished.Count == 1);
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        sock.SockAsyncConnect();
        Host.WaitFor(() => finished.Count == 2);
        Assert.Equal(new[] { false, true }, finished);
        sock.DisConnect();
        listener.Stop();
    }

    [Fact]
    public void SockAsyncConnect_TimesOutOnce_AndAFailureAfterItEscapesNoThread()
    {
        // A listener with a full accept queue leaves the next connect pending.
        using Socket listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        listener.Bind(new IPEndPoint(IPAddress.Loopback, 0));
        // A backlog of 0 filled by queued keeps the client's connect pending, so only the timeout
        // can end it.
        listener.Listen(0);
        EndPoint end = listener.LocalEndPoint;
        using Socket queued = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        queued.Connect(end);
        int unhandled = Host.Unhandled;
        clientSocket sock = new clientSocket("127.0.0.1", ((IPEndPoint)end).Port);
        List<bool> finished = new List<bool>();
        sock.ConnectFinish += (s, ok) => finished.Add(ok);
        // ConnectTimeOut is static, so the finally block resets it and the other tests are not
        // affected.
        clientSocket.ConnectTimeOut = 200;
        try
        {
            sock.SockAsyncConnect();
            // The pending socket is captured before the timeout so the test can later see that its
            // handle was closed.
            Socket pending = sock.Client;
            Host.WaitFor(() => finished.Count == 1);
            // Closing the listener makes the dropped connect fail late; the test expects no second
            // ConnectFinish and no exception escaping to Host.
            listener.Close();
            Host.WaitFor(() => pending.SafeHandle.IsClosed);
            Thread.Sleep(200);
        }
        finally
        {
            clientSocket.ConnectTimeOut = 0;
        }
        Assert.Equal(new[] { false }, finished);
        Assert.Equal(unhandled, Host.Unhandled);
    }

    [Fact]
    public void SendMessage_WritesHeadAndMaskedPayload_InOrder()
    {
        using TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        var (sock, server) = Connect(listener);
        List<string> errors = new List<string>();
        sock.SocketError += (s, error) => errors.Add(error);
        foreach (string text in new[] { "ab", new string('x', 1025), "ab" })
        {
            MessageDate msg = new MessageDate();
            msg.MessageValue = Encoding.UTF8.GetBytes(text);
            msg.MessageSize = msg.MessageValue.Length;
            sock.SendMessage(msg);
        }
        Assert.Single(errors);
        byte[] got = new byte[12];
        new NetworkStream(server).ReadExactly(got);
        // EncryptMsg XORs each byte with (order + i) % 255. At order 0 "ab" stays 97, 98^1; at
        // order 1 it becomes 97^1, 98^2. The 1025-byte message raises the one error and adds no
        // bytes, and the two frames that remain carry orders 0 and 1.
        Assert.Equal(new byte[] { 2, 0, 0, 0, 97, 98 ^ 1, 2, 0, 1, 0, 97 ^ 1, 98 ^ 2 }, got);
        sock.DisConnect();
    }

    [Fact]
    public void PreDecode_WaitsForTheWholeFrame()
    {
        using TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        var (sock, server) = Connect(listener);
        server.Send(new byte[] { 3, 0, 1, 0, 97 });
        // Waiting until all 5 bytes have arrived makes the null below mean that the frame is
        // incomplete (size 3 but only 1 payload byte), not that the data has not arrived yet.
        Host.WaitFor(() => sock.StateObj.totalBytesRead == 5);
        Assert.Null(sock.pre_Decode());
        server.Send(new byte[] { 98, 99 });
        MessageDate msg = null;
        Host.WaitFor(() => (msg = sock.pre_Decode()) != null);
        Assert.Equal("abc", Encoding.UTF8.GetString(msg.MessageValue));
        sock.DisConnect();
    }

    [Fact]
    public void Heartbeat_BeatsWhileConnected_AndDisconnectsAfterTheTimeOut()
    {
        using TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        var (sock, server) = Connect(listener);
        int beats = 0;
        sock.HeartEvent += () => beats++;
        // While connected, the call must return 0 and raise HeartEvent once.
        Assert.Equal(0, sock.HartTimeOne_IOS());
        Assert.Equal(1, beats);
        sock.SetHeartTimeOver(1, 1);
        sock.GameHeart(1);
        // After sleeping past the 1-second settings, the next call must return 1 and leave the
        // socket disconnected, with no further beat.
        Thread.Sleep(2100);
        Assert.Equal(1, sock.HartTimeOne_IOS());
        Assert.False(sock.Connected);
        Assert.Equal(1, beats);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void CheckSockState_RaisesSocketCloseOncePerDrop_AndAResetIsReported(bool reset)
    {
        using TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        var (sock, server) = Connect(listener);
        int unhandled = Host.Unhandled;
        int closes = 0;
        List<string> errors = new List<string>();
        sock.SocketClose += s => closes++;
        sock.SocketError += (s, error) => errors.Add(error);
        sock.CheckSockState();
        if (reset)
        {
            // A linger of zero makes Close send a reset instead of a normal shutdown; both ways
            // must give exactly one SocketClose and one SocketError.
            server.LingerState = new LingerOption(true, 0);
        }
        server.Close();
        Host.WaitFor(() =>
        {
            sock.CheckSockState();
            return closes > 0;
        });
        // This extra check after the drop must not raise SocketClose a second time.
        sock.CheckSockState();
        Assert.Equal(1, closes);
        Assert.Single(errors);
        Assert.Equal(unhandled, Host.Unhandled);
    }

    [Fact]
    public void DisConnect_WithAReadInFlight_ClosesAndNothingEscapesTheReadCallback()
    {
        using TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        var (sock, server) = Connect(listener);
        int unhandled = Host.Unhandled;
        // The read started by the connect is still pending, so its callback runs on a closed
        // stream; the test expects NetStream to be null and no exception to escape.
        sock.DisConnect();
        Thread.Sleep(200);
        Assert.False(sock.Connected);
        Assert.Null(sock.NetStream);
        Assert.Equal(unhandled, Host.Unhandled);
    }

    [Fact]
    public void CirularQueue_WrapsRoundItsEnd_AndRefusesWhatDoesNotFit()
    {
        cirularqueue queue = new cirularqueue(5);
        byte[] got = new byte[4];
        // In a ring of 5, taking these 3 bytes moves head to 3 and leaves 0 bytes used.
        Assert.Equal(0, queue.Add2Queue(new byte[] { 1, 2, 3 }, 0, 3));
        Assert.True(queue.GetQueueDate(got, 3));
        // Bytes 4,5,6,7 start at index 3, so 4 and 5 fill indexes 3–4 and 6 and 7 wrap to 0–1; 4
        // bytes are then used and 1 is free, so the 2-byte add returns -1.
        Assert.Equal(3, queue.Add2Queue(new byte[] { 9, 4, 5, 6, 7 }, 1, 4));
        Assert.Equal(-1, queue.Add2Queue(new byte[] { 8, 8 }, 0, 2));
        // Reading crosses the end in the same way, leaving head at (3 + 4) % 5 = 2 with nothing
        // queued, so even a 1-byte peek fails.
        Assert.True(queue.GetQueueDate(got, 4));
        Assert.Equal(new byte[] { 4, 5, 6, 7 }, got);
        Assert.False(queue.PreGetQueueDate(got, 1));
    }
}
