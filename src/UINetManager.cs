/*
 * 与比赛服务器的TCP连接（主线程侧）：连接、发送、关闭都投递到ui网络线程。
 * 帧格式见 Utility.SimulatorProtoPack：u16长度(含协议号) + u16协议号 + 协议体，小端。
 */
using System;

public class UINetManager
{
    private static UINetManager m_instance;
    public static UINetManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new UINetManager();
            }
            return m_instance;
        }
    }

    private UINetManager()
    {
        // The handler is wired only once Instance is first touched; the network thread posts the
        // close notice to the main loop.
        ThreadPool.MainLoop.AddEvent(BaseEventID.CLOSE_CLIENT_TCP_SUCCESS, new Action<CloseClientTcpSuccess>(OnCloseConnect));
    }

    //连接服务器，已有的连接会被替换
    public void Connect(string ip, int port)
    {
        StartTcpConnectEvent ev = new StartTcpConnectEvent();
        ev.ip = ip;
        ev.port = port;
        // Only posts the request; the socket work, including replacing an old connection, happens
        // later on the UI network thread.
        ThreadPool.UINetLoop.PostEvent(ev);
    }

    //主线程与自定义控制器线程都会调用，只投递事件
    public void SendProto(int id, byte[] data)
    {
        SendClientTcpProtoEvent ev = new SendClientTcpProtoEvent();
        // Framing happens on the caller's thread before posting, so the network thread only writes
        // finished bytes.
        ev.data = Utility.SimulatorProtoPack(data, (UInt16)id);
        ThreadPool.UINetLoop.PostEvent(ev);
    }

    public void CloseConnect()
    {
        // OnCloseConnect runs later, and only if a connection existed, because the thread posts
        // CloseClientTcpSuccess only after closing a live socket.
        ThreadPool.UINetLoop.PostEvent(new CloseClientTcpEvent());
    }

    //连接关闭或被服务器断开，回到未登录状态，自动登录会重试
    private void OnCloseConnect(CloseClientTcpSuccess ev)
    {
        ClientDataManager.Instance.LoginStatus = (int)LoginStatusEnum.LOGSTATUS_INIT;
        Debuger.Log(DebugLogEnum.GAMESERVICE, "Server TCP Closed");
    }
}
