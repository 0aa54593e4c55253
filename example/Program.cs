// What a game's script does with clientSocket: connect, send, keep the heartbeat, poll replies
// each frame, fetch a URL. Arguments: PORT URL MESSAGE...
using System;
using System.Text;
using System.Threading;

// Unity logs an exception thrown on a socket thread and goes on; .NET would end the process.
System.Runtime.ExceptionServices.ExceptionHandling.SetUnhandledExceptionHandler(ex => { Console.WriteLine(ex.Message); return true; });

clientSocket sock = new clientSocket("127.0.0.1", int.Parse(args[0]));
ManualResetEventSlim finished = new ManualResetEventSlim();
bool connected = false;
sock.ConnectFinish += (s, ok) => { Console.WriteLine("ConnectFinish: " + ok); connected = ok; finished.Set(); };
sock.SocketError += (s, error) => Console.WriteLine("SocketError: " + error);
sock.SocketClose += s => Console.WriteLine("SocketClose");
sock.DataArrivaled2 += (s, log) => Console.WriteLine("log: " + log);

void Send(string text)
{
    MessageDate msg = new MessageDate();
    msg.MessageValue = Encoding.UTF8.GetBytes(text);
    msg.MessageSize = msg.MessageValue.Length;
    sock.SendMessage(msg);
}

sock.SockAsyncConnect();
finished.Wait();
if (!connected)
{
    return 1;
}
for (int i = 2; i < args.Length; i++)
{
    Send(args[i]);
}
sock.SetHeartTimeOver(10, 30);
sock.HeartEvent += () => Send("heart");
sock.OnHeart(1000);

for (DateTime end = DateTime.Now.AddSeconds(3); DateTime.Now < end; Thread.Sleep(50))
{
    for (MessageDate reply = sock.pre_Decode(); reply != null; reply = sock.pre_Decode())
    {
        Console.WriteLine("reply " + reply.MessageOrder + ": " + Encoding.UTF8.GetString(reply.MessageValue));
        sock.GameHeart(1);
    }
    sock.CheckSockState();
}

testWWW www = clientSocket.CallWWW(args[1], null);
while (!www.isDone)
{
    Thread.Sleep(10);
}
Console.WriteLine(www.error != null ? "WWW error: " + www.error : "WWW: " + www.text.Split('\n')[0]);
www.Dispose();

sock.ExitAPP();
sock.DisConnect();
return 0;
