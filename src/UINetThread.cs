/*
 * ui网络线程：与比赛服务器的TCP连接。连接成功投递 ConnectClientTcpSuccssEvent 到主线程，
 * 收到的协议按 ProtoDef 解析成 RecvProtoEvent 投递到主线程；连接关闭或被服务器断开时投递 CloseClientTcpSuccess。
 */
using System;
using System.Net.Sockets;
using System.Threading;

public class UINetThread : WorkerThread
{
    private TcpClient m_tcp = null;
    /// <summary>
    /// Receive buffer of 128 KB; bytes collect here until SearchPackage finds whole frames, and
    /// m_cacheLen counts the valid bytes at the front.
    /// </summary>
    private byte[] m_cache = new byte[128 * 1024];
    private int m_cacheLen = 0;

    public UINetThread(EventLoop loop) : base(loop)
    {
    }

    protected override void WorkerProc()
    {
        Debuger.Log(DebugLogEnum.GAMESERVICE, "UINet Thread Start");
        m_loop.AddEvent(BaseEventID.START_TCP_CONNECT, new Action<StartTcpConnectEvent>(OnStartConnect));
        m_loop.AddEvent(BaseEventID.CONNECT_CLIENT_TCP_IASYNCDATA, new Action<ClientConnectIAsyncResultEvent>(OnConnectResult));
        m_loop.AddEvent(BaseEventID.SEND_CLIENT_TCP_PROTO, new Action<SendClientTcpProtoEvent>(OnSendProto));
        m_loop.AddEvent(BaseEventID.CLOSE_CLIENT_TCP, new Action<CloseClientTcpEvent>(OnCloseConnect));
        while (true)
        {
            try
            {
                // Each pass handles at most one event; only when the queue is empty is the socket
                // read, with a 1 ms sleep when nothing came in so the loop does not spin.
                var ev = m_loop.GetEvent();
                if (ev == null)
                {
                    if (!OnReceiveTcpProto())
                    {
                        Thread.Sleep(1);
                    }
                }
                else if (ev.id == BaseEventID.QUIT_ALL_THREAD_EVENT)
                {
                    break;
                }
                else
                {
                    m_loop.SendEvent(ev);
                }
            }
            catch (Exception e)
            {
                //网络断开，关闭连接
                Debuger.LogError(DebugLogEnum.GAMESERVICE, "Server TCP Error : " + e.Message);
                // Any exception from a handler or a read, including the "Server Closed" thrown
                // below, drops the connection but keeps the thread running.
                CloseTcp();
            }
        }
        // Reached only through the quit event, so an open connection is closed and the main thread
        // notified before the thread ends.
        CloseTcp();
        Debuger.Log(DebugLogEnum.GAMESERVICE, "UINet Thread Exit");
    }

    //替换已有连接，异步连接的结果回到本线程处理
    private void OnStartConnect(StartTcpConnectEvent ev)
    {
        if (m_tcp != null)
        {
            m_tcp.Close();
        }
        // Dropping cached bytes keeps a partial frame from the old connection from being joined to
        // the new stream.
        m_cacheLen = 0;
        m_tcp = new TcpClient();
        // The callback runs off this thread, so it only posts the result back; passing the
        // TcpClient as state lets OnConnectResult tell which attempt finished.
        m_tcp.BeginConnect(ev.ip, ev.port, result => m_loop.PostEvent(new ClientConnectIAsyncResultEvent(result)), m_tcp);
    }

    private void OnConnectResult(ClientConnectIAsyncResultEvent ev)
    {
        TcpClient tcp = (TcpClient)ev.result.AsyncState;
        try
        {
            tcp.EndConnect(ev.result);
        }
        catch (Exception e)
        {
            Debuger.LogError(DebugLogEnum.GAMESERVICE, "Connect Server Failed : " + e.Message);
            tcp.Close();
            // m_tcp is cleared only if this failed attempt is still the current one, since a newer
            // Connect may already have replaced it.
            if (tcp == m_tcp)
            {
                m_tcp = null;
            }
            return;
        }
        // An attempt that succeeded after being replaced is closed instead of being announced.
        if (tcp != m_tcp)
        {
            tcp.Close();
            return;
        }
        Debuger.Log(DebugLogEnum.GAMESERVICE, "Connect Server Success");
        ThreadPool.MainLoop.PostEvent(new ConnectClientTcpSuccssEvent(tcp));
    }

    private void OnSendProto(SendClientTcpProtoEvent ev)
    {
        if (m_tcp == null || !m_tcp.Connected)
        {
            Debuger.LogError(DebugLogEnum.GAMESERVICE, "Server TCP Is No Connect Can't Send Data");
            return;
        }
        // A write failure throws into WorkerProc's catch, which closes the connection.
        m_tcp.GetStream().Write(ev.data, 0, ev.data.Length);
    }

    private void OnCloseConnect(CloseClientTcpEvent ev)
    {
        CloseTcp();
    }

    private void CloseTcp()
    {
        if (m_tcp == null)
        {
            return;
        }
        m_tcp.Close();
        m_tcp = null;
        m_cacheLen = 0;
        // Posted only when a connection actually existed, so a second close does not notify the
        // main thread again.
        ThreadPool.MainLoop.PostEvent(new CloseClientTcpSuccess());
    }

    private bool OnReceiveTcpProto()
    {
        if (m_tcp == null || !m_tcp.Connected)
        {
            return false;
        }
        NetworkStream stream = m_tcp.GetStream();
        if (!stream.DataAvailable)
        {
            //可读却没有数据，说明服务器已关闭连接
            if (m_tcp.Client.Poll(0, SelectMode.SelectRead))
            {
                throw new Exception("Server Closed");
            }
            return false;
        }
        // Appends after the bytes already held, up to the free space left in the buffer.
        m_cacheLen += stream.Read(m_cache, m_cacheLen, m_cache.Length - m_cacheLen);
        SearchPackage();
        return true;
    }

    //按 长度 + 协议号 + 协议体 拆包
    private void SearchPackage()
    {
        while (m_cacheLen >= 4)
        {
            // The length field counts the ID and body but not itself, hence +2: a field of 6 gives
            // an 8-byte frame with a 4-byte body.
            int frameLen = Utility.GetPackageLenFromSmallEndian(m_cache, 0) + 2;
            // With only part of a frame present, it stays at the start of the buffer until more
            // bytes arrive.
            if (m_cacheLen < frameLen)
            {
                return;
            }
            int id = BitConverter.ToUInt16(m_cache, 2);
            Type protoType = ProtoDef.GetType(id);
            if (protoType == null)
            {
                // An unknown ID is only logged; the frame is still removed below, so it does not
                // block the frames after it.
                Debuger.LogError(DebugLogEnum.GAMESERVICE, "Receive Error Server Proto ID {0}", id);
            }
            else
            {
                byte[] payload = new byte[frameLen - 4];
                Array.Copy(m_cache, 4, payload, 0, payload.Length);
                RecvProtoEvent ev = new RecvProtoEvent(id);
                ev.proto = ProtoManager.BytesToStruct(payload, 0, protoType);
                ThreadPool.MainLoop.PostEvent(ev);
            }
            // Moves the remaining bytes to the front so the next frame starts at offset 0; for
            // example, 10 bytes held with an 8-byte frame leaves 2.
            Array.Copy(m_cache, frameLen, m_cache, 0, m_cacheLen - frameLen);
            m_cacheLen -= frameLen;
        }
    }
}
