//图传串口线程的事件, ID见EventDef.cs中的VideoPortEventType

//发送图传协议, protoid为ProtoDef协议号(401-408), proto为协议结构体
public class VideoSendSerialProtoEvent : BaseEvent {

	/// <summary>
	/// The base event ID is always SendVideoProto here; protoid carries which video protocol to
	/// send.
	/// </summary>
	public readonly int protoid;
	/// <summary>
	/// Stays null until the sender sets it after construction; typed as object so any protocol
	/// struct can use the same event.
	/// </summary>
	public object proto;

	public VideoSendSerialProtoEvent(int _protoid) : base((int)VideoPortEventType.SendVideoProto) {
		protoid = _protoid;
	}
}

//经图传链路发送键鼠状态
public class SendTCInputStatusEvent : BaseEvent {

	/// <summary>
	/// Unlike VideoSendSerialProtoEvent, protoid here is fixed to the event type, not a ProtoDef
	/// number.
	/// </summary>
	public readonly int protoid = (int)VideoPortEventType.SendTCInputStatus;
	public Input_Device_Status_TC input;

	public SendTCInputStatusEvent(Input_Device_Status_TC _input) : base((int)VideoPortEventType.SendTCInputStatus) {
		this.input = _input;
	}
}

//打开(isOpen=true)或关闭AutoIP工具, path为工具所在目录
public class SendOpenAutoIPEvent : BaseEvent {

	public readonly int protoid = (int)VideoPortEventType.OpenAutoIP;
	/// <summary>
	/// These fields are filled by the sender after the parameterless constructor runs.
	/// </summary>
	public bool isOpen;
	public string path;

	public SendOpenAutoIPEvent() : base((int)VideoPortEventType.OpenAutoIP) {}
}

//打开(isOpen=true)或关闭NDI Saver工具, path为工具所在目录
public class SendOpenNDISaverEvent : BaseEvent {

	public readonly int protoid = (int)VideoPortEventType.OpenNDISaver;
	/// <summary>
	/// Same pattern as SendOpenAutoIPEvent: the sender sets isOpen and path after construction.
	/// </summary>
	public bool isOpen;
	public string path;

	public SendOpenNDISaverEvent() : base((int)VideoPortEventType.OpenNDISaver) {}
}

//图传串口状态: "Connected : COMn" / "Disconnected : ..." / "OpenFailed: ..."
public class UpdateVideoSerialPortStatusEvent : BaseEvent {

	public readonly int protoid = (int)VideoPortEventType.UpdateVideoPortStatus;
	/// <summary>
	/// VideoSerialPortManager reads this text: only a leading "Connected" marks the port open, and
	/// the port name is what follows "Connected : ".
	/// </summary>
	public string msg;

	public UpdateVideoSerialPortStatusEvent(string _msg) : base((int)VideoPortEventType.UpdateVideoPortStatus) {
		this.msg = _msg;
	}
}
