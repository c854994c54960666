/// <summary>
/// Event types posted to the remote-control serial port loop (open, close, send raw bytes, send an
/// input status frame), plus one posted back to the main loop with a port status string. Each
/// stores its EventType value both as its base id, which EventLoop dispatches on, and in a readonly
/// protoid field.
/// </summary>
public class OpenSerialPortEvent : BaseEvent {
	public readonly int protoid = (int)EventType.OpenPort;
	public string portname;

	public OpenSerialPortEvent() : base((int)EventType.OpenPort) {    }
}

public class CloseSerialPortEvent : BaseEvent {
    public readonly int protoid = (int)EventType.ClosePort; 
    public CloseSerialPortEvent() : base((int)EventType.ClosePort) { }
}


public class SendSerialProtoEvent : BaseEvent {

	public readonly int protoid = (int)EventType.SendRCRobotDataToSerialPort;
	public byte[] data;

	public SendSerialProtoEvent() : base((int)EventType.SendRCRobotDataToSerialPort) {}

}

public class SendRCInputStatusEvent : BaseEvent {

	public readonly int protoid = (int)EventType.RCSerialSendLogSignal;
	/// <summary>
	/// SerialPortThread.OnSendInputStatus marshals this struct as the payload of a framed message.
	/// </summary>
	public Input_Device_Status_RC input;

	public SendRCInputStatusEvent() : base((int)EventType.RCSerialSendLogSignal) {}

	public SendRCInputStatusEvent(Input_Device_Status_RC _input) : base((int)EventType.RCSerialSendLogSignal) {
		this.input = _input;
	}
}

public class UpdateSerialPortStatusEvent : BaseEvent {

	public readonly int protoid = (int)EventType.UpdateRCPortStatus;
	/// <summary>
	/// Text such as "Connected : COM3" or "OpenFailed: COM3"; SerialPortManager checks only for the
	/// Connected prefix.
	/// </summary>
	public string msg;

	public UpdateSerialPortStatusEvent() : base((int)EventType.UpdateRCPortStatus) {}

	public UpdateSerialPortStatusEvent(string _msg) : base((int)EventType.UpdateRCPortStatus) {
		this.msg = _msg;
	}
}
