/*
 * 事件ID定义。每个EventLoop的处理表有2999个槽，与ProtoDef协议号(0-488)共用，所以这里的ID都避开协议号。
 * 收发两端用不同名字的同一事件取同一个值。
 */

//线程间基础事件
public static class BaseEventID
{
    public const int SEND_STUDENTPC_PROTO_EVENT = 324;
    public const int QUIT_ALL_THREAD_EVENT = 1000;

    //ui网络线程
    public const int START_TCP_CONNECT = 1301;
    public const int SEND_CLIENT_TCP_PROTO = 1302;
    public const int CLOSE_CLIENT_TCP = 1303;
    public const int CONNECT_CLIENT_TCP_SUCCESS = 1304;
    public const int CLOSE_CLIENT_TCP_SUCCESS = 1305;
    public const int START_CLIENT_UDP_LISTEN = 1306;
    public const int STOP_CLIENT_UDP_LISTEN = 1307;
    public const int CONNECT_CLIENT_TCP_IASYNCDATA = 1308;

    //机器人消息网关线程
    public const int START_LISTEN_UDP = 1401;
    public const int STOP_LISTEN_UDP = 1402;
    public const int SEND_REFEREE_ROBOT_PROTO = 1403;
    public const int SET_SERVER_IP = 1404;
    public const int SET_LISTEN_PORT = 1405;
}

public enum ClientCommEventDef
{
    /// <summary>
    /// Alias of BaseEventID.CONNECT_CLIENT_TCP_SUCCESS, so the enum cast to int is 1304 and both
    /// forms reach the same handler slot.
    /// </summary>
    CONNECTCLIENTTCPSUCCSS = BaseEventID.CONNECT_CLIENT_TCP_SUCCESS,
}

public enum SystemEventType
{
    Zero = 0,
    /// <summary>
    /// QuitThread is 1000, the same id as BaseEventID.QUIT_ALL_THREAD_EVENT.
    /// </summary>
    QuitThread = BaseEventID.QUIT_ALL_THREAD_EVENT,
}

public static class SerialPortProtoID
{
    public const int SPPID_StudentPcTcpConnection = 323;
}

//遥控器串口
public enum EventType
{
    /// <summary>
    /// Port event blocks are spaced by ten: remote controller 1551-1555, custom controller
    /// 1561-1564, video 1571-1575. A new event stays clear of the next block as long as it keeps
    /// within its own ten.
    /// </summary>
    OpenPort = 1551,
    ClosePort = 1552,
    SendRCRobotDataToSerialPort = 1553,
    RCSerialSendLogSignal = 1554,
    UpdateRCPortStatus = 1555,
}

//自定义控制器串口
public enum CustomControlEventType
{
    OpenCCSPort = 1561,
    CloseCCSPort = 1562,
    SendCCSData = 1563,
    UpdateCCSPortStatus = 1564,
}

//图传串口
public enum VideoPortEventType
{
    SendVideoProto = 1571,
    SendTCInputStatus = 1572,
    OpenAutoIP = 1573,
    OpenNDISaver = 1574,
    UpdateVideoPortStatus = 1575,
}

//UI事件
public enum UIEventTag
{
    /// <summary>
    /// UI ids 501-506 lie above the 0-488 protocol range and below the 2999-slot table size.
    /// </summary>
    UIShowMessage = 501,
    UILoginStatus = 502,
    UIBaseDefenceStatus = 503,
    UIBaseBehit = 505,
    UIBuffChange = 506,
}

public enum UIEventType
{
    /// <summary>
    /// Two names share 502, so a handler registered under either one receives the same events.
    /// </summary>
    LoginStatus = UIEventTag.UILoginStatus,
    ShowLoginStatus = UIEventTag.UILoginStatus,
    BuffChange = UIEventTag.UIBuffChange,
}

public enum EventId
{
    UIBaseBeHitId = UIEventTag.UIBaseBehit,
}

public static class GlobalEvent
{
    public const int UIReset = 321;
    /// <summary>
    /// The same 502 as UIEventType.LoginStatus, given as an int so it can be compared without a
    /// cast.
    /// </summary>
    public const int UILoginStatus = (int)UIEventTag.UILoginStatus;
}
