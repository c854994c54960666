using System.Net.Sockets;
using UnityEngine;

public class ResetAllModuleEvent : BaseEvent
{
    public readonly int protoid = 321;

    public ResetAllModuleEvent() : base(321)
    {

    }
}

public class VideoCaptureEvent:BaseEvent
{
    public int status;
    public readonly int protoid = 322;

    public VideoCaptureEvent() : base(322)
    {

    }
}

public class StudentPcTcpConnectionEvent : BaseEvent
{
    public TcpClient tcp;

    public StudentPcTcpConnectionEvent() : base(323)
    {
    }
}

public class SendStudentPcProtoEvent : BaseEvent
{
    public byte[] data;

    public SendStudentPcProtoEvent() : base(324)
    {
    }

    public SendStudentPcProtoEvent(byte[] _data): base(324)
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
