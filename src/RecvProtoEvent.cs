/// <summary>
/// Event whose id is the protocol id; header and proto hold untyped objects.
/// </summary>
public class RecvProtoEvent : BaseEvent {

	public RecvProtoEvent(int _protoid) : base(_protoid) {
	}
	public object header;
	public object proto;
}
