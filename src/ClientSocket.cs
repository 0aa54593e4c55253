/*
 * Wraps Unity web requests and a TCP client for a game, routing both through a name table that is
 * decoded from bytes by SetShareIcon. Names without a dot are looked up in that table: CallWWW
 * turns them into URLs, and the clientSocket constructor turns them into a host and port. A
 * connection is made with SockConnect or SockAsyncConnect, and an optional timeout thread races
 * the async completion through finishState. Once connected, a BeginRead loop appends received
 * bytes to MessageBuff, and pre_Decode takes whole messages back out of it. SendMessage writes
 * numbered, encrypted messages. Heartbeat threads or polled calls close the socket when GameHeart
 * has not been called within the configured limit.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LitJson;
using System.IO;
using System.Text.RegularExpressions;

/// <summary>
/// Thin wrapper over UnityEngine.WWW in which every property and Dispose forwards to the wrapped
/// request; the form constructor hands the WWWForm to WWW, which sends it as a POST.
/// </summary>
public class testWWW
{
    public byte[] bytes
    {
        get
        {
            return www.bytes;
        }
    }
    public UnityEngine.Texture2D texture
    {
        get
        {
            return www.texture;
        }
    }
    public string text
    {
        get
        {
            return www.text;
        }
    }
    public string error
    {
        get
        {
            return www.error;
        }
    }
    public bool isDone
    {
        get
        {
            return www.isDone;
        }
    }
    public void Dispose()
    {
        www.Dispose();
    }
    UnityEngine.WWW www;
    public testWWW(string url)
    {
        www = new UnityEngine.WWW(url);
    }
    public testWWW(string url,UnityEngine.WWWForm form)
    {
        www = new UnityEngine.WWW(url,form);
    }
}

/// <summary>
/// Name tables filled from JSON by SetShareIcon: urlArr serves CallWWW, while ipArr and portArr
/// serve the clientSocket constructor.
/// </summary>
public class testData
{
    public Dictionary<string, string> urlArr = new Dictionary<string, string>();
    public Dictionary<string, string> ipArr = new Dictionary<string, string>();
    public Dictionary<string, int> portArr = new Dictionary<string, int>();
}


public class clientSocket : TcpClient
{
    /// <summary>
    /// Cache for IsInMeiguo: -1 means not yet computed, 0 means no and 1 means yes, so the time
    /// zone is read only once per process.
    /// </summary>
    private static int flgInMeiguo = -1;
    private static testData testData = null;
    private static bool IsInMeiguo
    {
        get
        {
            if (flgInMeiguo < 0)
            {
                flgInMeiguo = 0;
                // Offset in whole hours of the local zone at the first call; for example -8 gives
                // 1 and +8 gives 0, and a later zone change is not seen because of the cache.
                int x = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).Hours;
                if(x <= -5 && x >= -10)
                {
                    flgInMeiguo = 1;
                }
            }
            return flgInMeiguo == 1;
        }
    }
    
    /// <summary>
    /// XOR-decodes arr into a buffer of the same length, then maps the UTF-8 text into testData
    /// with LitJson; any exception, such as bad JSON, is swallowed and leaves testData as it was.
    /// </summary>
    public static void SetShareIcon(byte[] arr)
    {
        try
        {
            string key = "REPLACE_WITH_CONFIG_KEY";
            int vLength = arr.Length;
            byte[] buff = new byte[vLength];
            byte[] key2 = Encoding.UTF8.GetBytes(key);
            int kLength = key2.Length;
            for (int i = 0; i < vLength; i++)
            {
                // By C# precedence this is arr[i] ^ ((key2[i % kLength] * i) % 255), so at i = 0
                // the term is 0 and the first byte passes through unchanged.
                buff[i] = (byte)(arr[i] ^ key2[i % kLength] * i % 255);
            }

            testData = LitJson.JsonMapper.ToObject<testData>( Encoding.UTF8.GetString(buff));

        }
        catch
        {
        }
    }
    /// <summary>
    /// Resolves key to a URL and starts the request; SetShareIcon must have set testData first,
    /// because a dotless key dereferences it.
    /// </summary>
    public static testWWW CallWWW( string key,UnityEngine.WWWForm form)
    {
        string url = key;
        // A key containing a dot is taken as a URL as it is.
        if(key.Contains(".") == false)
        {
            if(IsInMeiguo)
            {
                // When the local UTC offset is between -10 and -5 hours, the "_a" variant of the
                // name is looked up instead.
                key = key + "_a";
            }

            // If the name is missing, url keeps the key as passed in, without the "_a" suffix.
            if(testData.urlArr.ContainsKey(key))
            {
                url = testData.urlArr[key];
            }
        }
        if(form!=null)
        {
            return new testWWW(url,form);
        }
        else
        {
            return new testWWW(url);
        }
    }
   
    public string Address;
    public int Port, Count;
    public StateObject StateObj;
    public NetworkStream NetStream;
    public delegate void DataArrivaledHandle(clientSocket socket, MessageDate msg);
    public event DataArrivaledHandle DataArrivaled;
    public delegate void CallBack_Socket_ConnectResult(clientSocket socket, bool isConnect);
    public delegate void ConnectedHandle(clientSocket socket, bool Connected);
    /// <summary>
    /// Milliseconds that CheckTime sleeps; at 0, SockAsyncConnect starts no timeout thread.
    /// </summary>
    public static int ConnectTimeOut = 0;
    /// <summary>
    /// Set to 0 before each async connect; AsyncConnect and CheckTime each try to swap it to 1 with
    /// Interlocked, and only the winner reports the outcome.
    /// </summary>
    public int finishState;
    public int totalBytesRead;  //总共读取的字节
    public int totalBytesWrite; //总共写入的字节

    public event ConnectedHandle ConnectFinish;

    public delegate void DataArrivaledHandle2(clientSocket socket, string log);
    public event DataArrivaledHandle2 DataArrivaled2;

    public delegate void CloseHandle(clientSocket socket);
    public event CloseHandle SocketClose;

    public delegate void SocketErrorHandle(clientSocket socket, string Error);
    public event SocketErrorHandle SocketError;

    public delegate void HeartMsgEvent();
    public event HeartMsgEvent HeartEvent;

    /// <summary>
    /// Incremented once per non-empty read completion.
    /// </summary>
    private int DateArrivaCount;
    /// <summary>
    /// Sequence number stamped on each outgoing message; it runs from 0 to 29999 and is reset on
    /// each connect.
    /// </summary>
    private ushort MsgSendOrder;

    /// <summary>
    /// Queue of received bytes that read_callback fills and pre_Decode drains; its size argument is
    /// taken from BUFFER_SIZE when the object is built, 2048 * 1024 = 2,097,152 by default.
    /// </summary>
    cirularqueue MessageBuff = new cirularqueue(StateObject.BUFFER_SIZE * 1024);
    private void onDataArr(clientSocket socket, MessageDate msg)
    {
        if (DataArrivaled != null)
        {
            DataArrivaled(socket, msg);
        }
    }
    private void onLog(clientSocket socket, string log)
    {
        if (DataArrivaled2 != null)
        {
            DataArrivaled2(socket, log);
        }
    }
    private void onClose(clientSocket socket)
    {
        if (SocketClose != null)
        {
            SocketClose(socket);
        }
    }
    private void onSocketError(clientSocket socket, string Error)
    {
        if (SocketError != null)
        {
            SocketError(socket, Error);
        }
    }

    private void onConnected(clientSocket socket)
    {
        if (ConnectFinish != null)
        {
            // Passes the current Connected value, so the failure paths report false.
            ConnectFinish(socket, Connected);
        }
    }

    /// <summary>
    /// Heartbeat limits and the time of the last GameHeart call, compared against
    /// GameMath.GetCurrTime(1); a value of 0 disables the check.
    /// </summary>
    private int GameNormalHeartTimeOver;
    private int GamePayHeartTimeOver;
    private long LastGameHeartTime;
    private bool IsInPaying;

    /// <summary>
    /// A dotless address is a name in testData.ipArr; the Dictionary indexer throws
    /// KeyNotFoundException if it is absent, and so does a missing portArr entry.
    /// </summary>
    public clientSocket(string address, int port)
    {
        string host = address;
        int nport = port;
        if (address.Contains(".") == false)
        {
            host = testData.ipArr[address];
            // Port 0 means taking the port from the table, while a nonzero port overrides it.
            if(port == 0)
            {
                nport = testData.portArr[address];
            }
        }
        Address = host;
        Port = nport;
        // TcpClient.SendTimeout is in milliseconds, so this is 60 ms.
        SendTimeout = 60;
        SendBufferSize = 2048;
        ReceiveBufferSize = 5120;
        NoDelay = true;
        GameNormalHeartTimeOver = 0;
        GamePayHeartTimeOver = 0;
        LastGameHeartTime = 0;
        IsInPaying = false;
    }
    /// <summary>
    /// Returns the host joined to a type tag with "&amp;&amp;", which getIPType splits apart.
    /// </summary>
    public static string GetIPv6(string mHost, string mPort)
    {
 
        return mHost + "&&ipv4";

    }
    //判断是否返回为IPV6类型
    private void getIPType(string serverIp, string serverPorts, out string newServerIp, out AddressFamily mIPType)
    {
        mIPType = AddressFamily.InterNetwork;
        newServerIp = serverIp;
        try
        {
            //根据服务器ip，端口，获取Ip地址类型(ipv4  or ipv6 )
            string tmpIp = GetIPv6(serverIp, serverPorts);     //""看游戏是否获取到ipv6的ip，否的话下面为空
            if (!string.IsNullOrEmpty(tmpIp))
            {
                // For example, "h&&ipv4" splits to ["h", "ipv4"]; only "ipv6" changes the outputs,
                // so as GetIPv6 stands, the family stays InterNetwork and the IP stays unchanged.
                string[] ip_arr = System.Text.RegularExpressions.Regex.Split(tmpIp, "&&");

                if (ip_arr != null && ip_arr.Length >= 2)
                {
                    string newIpType = ip_arr[1];
                    if (newIpType == "ipv6")
                    {
                        newServerIp = ip_arr[0];
                        mIPType = AddressFamily.InterNetworkV6;
                    }
                }
            }
        }
        catch {}
    }
    public void SockConnect()
    {
            string newServerIp = "";
            AddressFamily mIPType;
            getIPType(Address, Port.ToString(), out newServerIp, out mIPType);
            // newServerIp is non-empty whenever Address is, and then the underlying Socket is
            // replaced by a new one of the chosen family before connecting.
            if (!string.IsNullOrEmpty(newServerIp))
            {
                Address = newServerIp;
                //根据ipv4 或 ipv6 选择new Socket
                Client = new Socket(mIPType, SocketType.Stream, ProtocolType.Tcp);
            }
		try
		{
               IPAddress ipAddress = null;
               try
               {
                   // A parse failure leaves ipAddress null, which selects the Connect overload
                   // that resolves the host name.
                   ipAddress = IPAddress.Parse(Address);
               }
               catch
               {
               }
               MsgSendOrder = 0;
               if (ipAddress != null)
               {
                   Connect(ipAddress, Port);
               }
               else
               {
                   Connect(Address, Port);
               }
			// On success the read loop starts, but ConnectFinish is raised only from the
			// SocketException path here.
			if (Connected)
			{
				NetStream = GetStream();
				AsyncRead(this);
			}

		}
		catch (SocketException ex)
		{
            onSocketError(this, ex.Message);
            onConnected(this);
		}
	}



    private void CheckConnectTime(IAsyncResult Result)
    {
        // Runs CheckTime on a new thread so that the wait does not block the caller of
        // SockAsyncConnect.
        new Thread(CheckTime).Start(Result);
    }

    private void CheckTime(object obj)
    {
        IAsyncResult Result = (IAsyncResult)obj;
        clientSocket client = (clientSocket)Result.AsyncState;
        System.Threading.Thread.Sleep(clientSocket.ConnectTimeOut);
        // The thread reports only if the connect is still pending and it wins the swap of
        // finishState from 0 to 1, so that AsyncConnect stays silent.
        if (client != null && !client.Connected && Interlocked.CompareExchange(ref client.finishState, 1, 0) == 0)
        {
            onConnected(client);
            // The failure is already reported: a connect that fails later throws here, and is let go.
            try
            {
                client.EndConnect(Result);
            }
            catch
            {
            }
            client.Close();
        }
    } 
    /// <summary>
    /// Sets the normal and paying limits and clears the last heartbeat time, so no timeout fires
    /// until GameHeart is next called.
    /// </summary>
    public void SetHeartTimeOver(int NormalTimeOver,int PayTimeOver)
    {
        GameNormalHeartTimeOver = NormalTimeOver;
        GamePayHeartTimeOver = PayTimeOver;
        LastGameHeartTime = 0;
    }

    /// <summary>
    /// Records that the game is alive; type 2 selects the paying limit. When disconnected,
    /// everything is zeroed first, so control falls into the else branch.
    /// </summary>
    public void GameHeart(int type)
    {
        if (Client == null || !Connected)
        {
            GameNormalHeartTimeOver = 0;
            GamePayHeartTimeOver = 0;
            LastGameHeartTime = 0;
            IsInPaying = false;
        }

        if (GameNormalHeartTimeOver > 0)
        {
            if(type == 2)
            {
                IsInPaying = true;
            }else
            {
                IsInPaying = false;
            }
            LastGameHeartTime = GameMath.GetCurrTime(1);
        }
        else
        {
            LastGameHeartTime = 0;
            IsInPaying = false;
        }
    }

    private bool IsExitApp = false;
    /// <summary>
    /// Starts HartTimeOne on a background thread that fires HeartEvent every keeptime milliseconds.
    /// </summary>
    public void OnHeart(int keeptime)
    {
        new Thread(HartTimeOne).Start(keeptime);
    }
    public void ExitAPP()
    {
        IsExitApp = true;
    }
    private void HartTimeOne(object obj)
    {

        int keeptime = (int)obj;
        int spacetime = 0;
        
        while (true)
        {
            if (IsInPaying)
                spacetime = GamePayHeartTimeOver;
            else
                spacetime = GameNormalHeartTimeOver;
            onLog(this,"on HartTimeOne: spacetime=" + spacetime + " LastGameHeartTime=" + LastGameHeartTime);
            // For example, with spacetime 30, LastGameHeartTime 100 and a current time of 131, the
            // difference 31 exceeds 30 and the socket is closed.
            if (spacetime > 0 && LastGameHeartTime > 0 && (GameMath.GetCurrTime(1) - LastGameHeartTime > spacetime))
            {
                //客户端超时
                onLog(this,"begin close socket currtime=" + GameMath.GetCurrTime(1)
                    +" LastGameHeartTime=" + LastGameHeartTime
                    + "spacetime=" + spacetime
                    + " cha=" + (GameMath.GetCurrTime(1) - LastGameHeartTime));
                DisConnect();
            }

            // These exit checks run after the timeout check, so the loop ends as soon as the
            // connection reads as not connected.
            if (IsExitApp)
            {
                break;
            }
            if (Client == null)
            {
                break;
            }
            if (!Connected)
            {
                break;
            }
            else
            {
                if (HeartEvent != null)
                {
                    onLog(this, "on run HeartMsgEvent");
                    HeartEvent();
                    
                }
            // The thread sleeps only on the connected branch, because every other branch has
            // already left the loop.
            Thread.Sleep(keeptime);
            }
        }
    }

    /// <summary>
    /// Single-pass form of HartTimeOne for callers that schedule it themselves: it returns 1 when
    /// polling should stop and 0 after firing HeartEvent.
    /// </summary>
    public int HartTimeOne_IOS()
    {
        int spacetime = 0;
        if (IsInPaying)
            spacetime = GamePayHeartTimeOver;
        else
            spacetime = GameNormalHeartTimeOver;
        if (spacetime > 0 && LastGameHeartTime >0 && (GameMath.GetCurrTime(1) - LastGameHeartTime > spacetime)) 
        {
            //客户端超时
            DisConnect();
        }

            if (IsExitApp)
            {
                return 1;
            }
            if (Client == null)
            {
                return 1;
            }
            if (!Connected)
            {
                return 1;
            }
            else
            {
                if (HeartEvent != null)
                {
                    HeartEvent();
                }
                return 0;
            }
    }


    /// <summary>
    /// Begins a non-blocking connect whose completion goes to AsyncConnect; it returns null if
    /// BeginConnect threw.
    /// </summary>
    public IAsyncResult SockAsyncConnect()
    {
        string newServerIp = "";
        AddressFamily mIPType;
        getIPType(Address, Port.ToString(), out newServerIp, out mIPType);
        if (!string.IsNullOrEmpty(newServerIp))
        {
            Address = newServerIp;
            //根据ipv4 或 ipv6 选择new Socket
            Client = new Socket(mIPType, SocketType.Stream, ProtocolType.Tcp);
        }
        IAsyncResult lastResult = null;
        try
        {
            IPAddress ipAddress = null;
            try
            {
                ipAddress = IPAddress.Parse(Address);
            }
            catch
            {
            }
            MsgSendOrder = 0;
            finishState = 0;
            if (ipAddress != null)
            {
                lastResult = BeginConnect(ipAddress, Port, AsyncConnect, this);
            }
            else
            {
                lastResult = BeginConnect(Address, Port, AsyncConnect, this);
            }
            // The timeout thread is started after BeginConnect, so it holds the real IAsyncResult
            // and its AsyncState.
            if (ConnectTimeOut > 0)
                CheckConnectTime(lastResult);
        }
        catch (SocketException ex)
        {
            onSocketError(this, ex.Message);
            onConnected(this);
        }
        return lastResult;
    }

    private void AsyncConnect(IAsyncResult ias)
    {
        // AsyncState is the clientSocket passed to BeginConnect.
        clientSocket clientSock = (clientSocket)ias.AsyncState;
        // The timeout thread already reported the failure, so this late completion only finishes
        // and closes the socket without reporting again, whether it succeeded or failed.
        if (Interlocked.CompareExchange(ref clientSock.finishState, 1, 0) == 1)
        {
            try
            {
                clientSock.EndConnect(ias);
            }
            catch
            {
            }
            clientSock.Close();
            
        }
        else
        {
            try
            {
                clientSock.EndConnect(ias);
                if (clientSock.Connected)
                {
                    clientSock.NetStream = clientSock.GetStream();
                    clientSock.AsyncRead(this);
                }
                // Raised after the read loop is armed, so the handlers can send right away.
                onConnected(clientSock);
            }
            catch (Exception ex)
            {
                onSocketError(this, ex.Message);
                onConnected(clientSock);
            }
        }
    }
    /// <summary>
    /// Arms one read of up to BUFFER_SIZE bytes into a new StateObject; read_callback re-arms it
    /// after each chunk, and StateObj is replaced on every call.
    /// </summary>
    public void AsyncRead(clientSocket client)
    {
        try
        {
            StateObj = new StateObject();
            StateObject so = StateObj;
            so.workSocket = this;
            NetworkStream stream = GetStream();
            if (stream.CanRead)
            {
                try
                {
                    // An exception from BeginRead is caught without a report, and no read is then
                    // pending.
                    stream.BeginRead(so.buffer, 0, StateObject.BUFFER_SIZE, read_callback, so);
                }
                catch
                {
                }
            }
            else
            {
                onSocketError(this, "stream.CanRead is false ");
            }
        }
        catch (SocketException ex)
        {
            onSocketError(this, ex.Message + "  SocketErrorCode=" + ex.SocketErrorCode + "   NativeErrorCode" + ex.NativeErrorCode + "  ErrorCode" + ex.ErrorCode);       //通讯异常
        }
    }
    private void read_callback(IAsyncResult ar)
    {
        StateObject so = (StateObject)ar.AsyncState;
        NetworkStream stream = NetStream;
        // Once DisConnect has cleared workSocket (and NetStream), a pending read is only completed
        // here and is not re-armed. A dropped connection's error is reported; the disposed stream
        // left by DisConnect is not an error.
        if (so.workSocket == null || !so.workSocket.Connected)
        {
            try
            {
                stream.EndRead(ar);
            }
            catch (IOException ex)
            {
                onSocketError(this, ex.Message);
            }
            catch (Exception)
            {
            }
        }
        else
        {
            try
            {
                int ret = stream.EndRead(ar);
                if (ret > 0)
                {
                    // The count lives on the StateObject, which AsyncRead replaces on each call.
                    so.totalBytesRead += ret;
                    DateArrivaCount += 1;
                    // The bytes are copied into the queue before the read is re-armed, because the
                    // next read reuses so.buffer.
                    MessageBuff.Add2Queue(so.buffer, 0, ret);
                    stream.BeginRead(so.buffer, 0, StateObject.BUFFER_SIZE, read_callback, so);
                }
                else
                {
                    // A read of 0 bytes means the peer closed the connection.
                    onSocketError(this, "connect is disconnect read="+ret);
                    DisConnect();
                }
            }
            catch (SocketException ex)
            {
                onSocketError(this, ex.Message + "  SocketErrorCode=" + ex.SocketErrorCode + "   NativeErrorCode" + ex.NativeErrorCode + "  ErrorCode" + ex.ErrorCode);       //通讯异常
            }
            catch (IOException ex)
            {
                onSocketError(this, ex.Message);
            }
        }
    }
    /// <summary>
    /// StateObj.workSocket is cleared first, so the read still in flight, which closing NetStream
    /// ends, goes to the not-connected branch of read_callback. NetStream is closed before the client.
    /// </summary>
    public void DisConnect()
    {
        if (StateObj != null)
        {
            StateObj.workSocket = null;
            StateObj = null;
        }
        if (NetStream != null)
        {
            NetStream.Close();
            NetStream.Dispose();
            NetStream = null;
        }
        Close();
        Dispose(true);
    }
    /// <summary>
    /// Synchronous write that also counts bytes on StateObj, so AsyncRead must have run first.
    /// </summary>
    private int SendDate(byte[] b)
    {
        StateObj.totalBytesWrite += b.Length;
        NetStream.Write(b, 0, b.Length);
        return 0;
    }

    public void SendMessage(MessageDate msg)
    {
        // The size check comes before numbering, so a rejected message takes no sequence number.
        if (msg.MessageSize > 1024)
        {
            onSocketError(this, " the messageSize is to big  [1024]");
            return;
        }
        msg.MessageOrder = MsgSendOrder;
        MsgSendOrder += 1;
        // For example, after sending order 29999 the counter reaches 30000 and resets, so the next
        // message is 0.
        if (MsgSendOrder == 30000) MsgSendOrder = 0;
        // Encrypts before the buffer is sized, so the buffer uses MessageSize as it stands after
        // encryption.
        msg.EncryptMsg(msg);
        byte[] buff = new byte[MessageDate.MessageHeadSize + msg.MessageSize];
        //判断该Socket已经连接到了远程服务器。
        if (!Connected)
        {
            // The sequence number has already advanced, and this message is dropped.
            DisConnect();
            return;
        }
        msg.MessageHead2Byte(buff);
        Array.Copy(msg.MessageValue, 0, buff, MessageDate.MessageHeadSize, msg.MessageSize);
        SendDate(buff);
    }

    /// <summary>
    /// Peeks at the header without consuming it and takes the header and body only when the whole
    /// message is queued; otherwise it returns null and leaves the bytes for a later call.
    /// </summary>
    public MessageDate pre_Decode()
    {
        MessageDate msg = new MessageDate();
        byte[] msgHead = new byte[MessageDate.MessageHeadSize];
        if (MessageBuff.PreGetQueueDate(msgHead, MessageDate.MessageHeadSize) == true)
        {
            if (msg.byte2MessageHead(msgHead) == true)
            {
                // For example, with MessageSize 100 the queue must hold MessageHeadSize + 100
                // bytes before anything is taken.
                if (MessageBuff.GetUseDateNum() >= msg.MessageSize + MessageDate.MessageHeadSize)
                {
                    MessageBuff.GetQueueDate(msgHead, MessageDate.MessageHeadSize);
                    msg.MessageValue = new byte[msg.MessageSize];
                    MessageBuff.GetQueueDate(msg.MessageValue, msg.MessageSize);
                    return msg;
                }
            }
        }
        return null;
    }

    private bool bSockState = false;
    /// <summary>
    /// Polled edge check: bSockState holds the state from the previous call, so onClose fires only
    /// when a connected socket has become disconnected since then.
    /// </summary>
    public void CheckSockState()
    {
        if (bSockState)
        {
            if (Client == null || !Connected)
            {
                //断开
                onClose(this);
                this.DisConnect();
            }
        }
        if (Client != null)
            bSockState = Connected;
        else
            bSockState = false;
    }
}




//状态对象：用于接收操作
public class StateObject
{
    /// <summary>
    /// Static and mutable: each StateObject and MessageBuff takes its size from this value at the
    /// time it is created.
    /// </summary>
    public static int BUFFER_SIZE = 2048;
    /// <summary>
    /// Filled by BeginRead and read back by read_callback.
    /// </summary>
    public byte[] buffer = new byte[BUFFER_SIZE];	//接收数据缓冲区
    public clientSocket workSocket = null;		//只想接收操作的socket
    public int totalBytesRead;  //总共读取的字节
    public int totalBytesWrite; //总共写入的字节
}
