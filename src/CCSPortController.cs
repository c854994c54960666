/// <summary>
/// Event types for the custom-controller serial port: open a named port, close it, send raw bytes,
/// and report a status message. Each one passes its CustomControlEventType value to the BaseEvent
/// constructor and also keeps that value in a readonly protoid field.
/// </summary>
public class OpenCCSSerialPortEvent : BaseEvent {
	public readonly int protoid = (int)CustomControlEventType.OpenCCSPort;
	public string portname;

	public OpenCCSSerialPortEvent() : base((int)CustomControlEventType.OpenCCSPort) {    }
}

public class CloseCCSSerialPortEvent : BaseEvent {
    public readonly int protoid = (int)CustomControlEventType.CloseCCSPort;
    public CloseCCSSerialPortEvent() : base((int)CustomControlEventType.CloseCCSPort) { }
}


public class SendCCSSerialProtoEvent : BaseEvent {

	public readonly int protoid = (int)CustomControlEventType.SendCCSData;
	public byte[] data;

	public SendCCSSerialProtoEvent() : base((int)CustomControlEventType.SendCCSData) {}

}

public class UpdateCCSSerialProtoEvent : BaseEvent {

	public readonly int protoid = (int)CustomControlEventType.UpdateCCSPortStatus;
	public string msg;

	public UpdateCCSSerialProtoEvent() : base((int)CustomControlEventType.UpdateCCSPortStatus) {}

	/// <summary>
	/// Sets the status text in one step. The parameterless constructor leaves msg null.
	/// </summary>
	public UpdateCCSSerialProtoEvent(string _msg) : base((int)CustomControlEventType.UpdateCCSPortStatus) {
		this.msg = _msg;
	}
}
