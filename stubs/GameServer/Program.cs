// Stand-in for the game's server, which is not part of this library: it listens on 127.0.0.1
// at the port given (9000 when none), unmasks each frame's payload, prints its order and text,
// and sends the payload back in a plain frame with the same order. It serves clients one after
// another until it is stopped.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

int port = args.Length > 0 ? int.Parse(args[0]) : 9000;
TcpListener listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine("GameServer listening on 127.0.0.1:" + port);
while (true)
{
    using (TcpClient client = listener.AcceptTcpClient())
    {
        NetworkStream stream = client.GetStream();
        try
        {
            byte[] head = new byte[MessageDate.MessageHeadSize];
            while (true)
            {
                stream.ReadExactly(head);
                MessageDate msg = new MessageDate();
                msg.byte2MessageHead(head);
                msg.MessageValue = new byte[msg.MessageSize];
                stream.ReadExactly(msg.MessageValue);
                msg.EncryptMsg(msg);
                Console.WriteLine("order " + msg.MessageOrder + ": " + Encoding.UTF8.GetString(msg.MessageValue));
                byte[] reply = new byte[MessageDate.MessageHeadSize + msg.MessageSize];
                msg.MessageHead2Byte(reply);
                msg.MessageValue.CopyTo(reply, MessageDate.MessageHeadSize);
                stream.Write(reply);
            }
        }
        catch (IOException)
        {
            Console.WriteLine("client gone");
        }
    }
}
