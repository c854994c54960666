/// <summary>
/// Event payload classes for the TCP client and UDP listen flow. Every class passes its BaseEventID
/// constant to the BaseEvent constructor and repeats the same constant in a readonly protoid field,
/// so the two always agree. Payloads are public fields that the sender fills after construction:
/// host and port for a connect request, raw bytes to send, the connected TcpClient, or the
/// IAsyncResult of a pending connect.
/// </summary>
public class StartTcpConnectEvent : BaseEvent
{
    public readonly int protoid = BaseEventID.START_TCP_CONNECT;

    public StartTcpConnectEvent():base(BaseEventID.START_TCP_CONNECT)
    {

    }	
	
	/// <summary>
	/// Target of the connect request; both fields stay at their defaults (null and 0) unless the
	/// sender sets them after construction.
	/// </summary>
	public string ip;
	public int port;
}

public class SendClientTcpProtoEvent : BaseEvent
{
    public readonly int protoid = BaseEventID.SEND_CLIENT_TCP_PROTO;
    public byte[] data;

    public SendClientTcpProtoEvent():base(BaseEventID.SEND_CLIENT_TCP_PROTO)
    {

    }
}

public class CloseClientTcpEvent:BaseEvent
{
    public readonly int protoid = BaseEventID.CLOSE_CLIENT_TCP;
    public CloseClientTcpEvent():base(BaseEventID.CLOSE_CLIENT_TCP)
    {

    }
}

public class ConnectClientTcpSuccssEvent:BaseEvent
{
    public readonly int protoid = BaseEventID.CONNECT_CLIENT_TCP_SUCCESS;
    public ConnectClientTcpSuccssEvent():base(BaseEventID.CONNECT_CLIENT_TCP_SUCCESS){}
    /// <summary>
    /// Overload that stores the connected client; the parameterless form leaves client null.
    /// </summary>
    public ConnectClientTcpSuccssEvent(System.Net.Sockets.TcpClient _tcp):base(BaseEventID.CONNECT_CLIENT_TCP_SUCCESS)
    {
        client = _tcp;
    }
    public System.Net.Sockets.TcpClient client;
}

public class CloseClientTcpSuccess : BaseEvent
{
    public readonly int protoid = BaseEventID.CLOSE_CLIENT_TCP_SUCCESS;
    public CloseClientTcpSuccess():base(BaseEventID.CLOSE_CLIENT_TCP_SUCCESS)
    {

    }
}

public class StartClientUdpListenEvent:BaseEvent
{
    public readonly int protoid = BaseEventID.START_CLIENT_UDP_LISTEN;

    public StartClientUdpListenEvent():base(BaseEventID.START_CLIENT_UDP_LISTEN)
    {
        
    }
}

public class StopClientUdpListenEvent : BaseEvent
{
    public readonly int protoid = BaseEventID.STOP_CLIENT_UDP_LISTEN;
    public StopClientUdpListenEvent():base(BaseEventID.STOP_CLIENT_UDP_LISTEN)
    {

    }
}

public class ClientConnectIAsyncResultEvent : BaseEvent
{
    public readonly int protoid = BaseEventID.CONNECT_CLIENT_TCP_IASYNCDATA;
    public System.IAsyncResult result;

    public ClientConnectIAsyncResultEvent():base(BaseEventID.CONNECT_CLIENT_TCP_IASYNCDATA)
    {

    }
    public ClientConnectIAsyncResultEvent(System.IAsyncResult _res):
        base(BaseEventID.CONNECT_CLIENT_TCP_IASYNCDATA)
    {
        result = _res;
    }
}
