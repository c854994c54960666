/*
 * Event payload classes, each passing a fixed event id to the BaseEvent constructor and carrying
 * the fields its handlers read, such as a TCP connection, raw bytes to send, a robot id or game
 * progress.
 */
using System.Net.Sockets;
using UnityEngine;

public class ResetAllModuleEvent : BaseEvent
{
    public readonly int protoid = GlobalEvent.UIReset;

    public ResetAllModuleEvent() : base(GlobalEvent.UIReset)
    {

    }
}

public class VideoCaptureEvent:BaseEvent
{
    public int status;
    /// <summary>
    /// Kept equal to the id passed to the base constructor.
    /// </summary>
    public readonly int protoid = 322;

    public VideoCaptureEvent() : base(322)
    {

    }
}

public class StudentPcTcpConnectionEvent : BaseEvent
{
    public TcpClient tcp;

    public StudentPcTcpConnectionEvent() : base(SerialPortProtoID.SPPID_StudentPcTcpConnection)
    {
    }
}

public class SendStudentPcProtoEvent : BaseEvent
{
    public byte[] data;

    public SendStudentPcProtoEvent() : base(BaseEventID.SEND_STUDENTPC_PROTO_EVENT)
    {
    }

    /// <summary>
    /// Stores the given array reference as the payload; the bytes are not copied.
    /// </summary>
    public SendStudentPcProtoEvent(byte[] _data): base(BaseEventID.SEND_STUDENTPC_PROTO_EVENT)
    {
        data = _data;
    }
}

public class RightClieckMapEvent : BaseEvent
{
    public int robotid;

    public RightClieckMapEvent() : base(325)
    {
    }
}

// 通知game进度
public class GameProgressNotifyEvent : BaseEvent
{
    public int curProgress;
    public bool isPause;
    public GameProgressNotifyEvent() : base(326)
    {
        
    }
}
