public class OpenSerialPortEvent : BaseEvent {
	public readonly int protoid = 1551;
	public string portname;

	public OpenSerialPortEvent() : base( 1551) {    }
}

public class CloseSerialPortEvent : BaseEvent {
    public readonly int protoid = 1552; 
    public CloseSerialPortEvent() : base(1552) { }
}


public class SendSerialProtoEvent : BaseEvent {

	public readonly int protoid = 1553;
	public byte[] data;

	public SendSerialProtoEvent() : base( 1553) {}

}

public class SendRCInputStatusEvent : BaseEvent {

	public readonly int protoid = 1554;
	public Input_Device_Status_RC input;

	public SendRCInputStatusEvent() : base( 1554) {}

	public SendRCInputStatusEvent(Input_Device_Status_RC _input) : base( 1554) {
		this.input = _input;
	}
}

public class UpdateSerialPortStatusEvent : BaseEvent {

	public readonly int protoid = 1555;
	public string msg;

	public UpdateSerialPortStatusEvent() : base( 1555) {}

	public UpdateSerialPortStatusEvent(string _msg) : base( 1555) {
		this.msg = _msg;
	}
}
