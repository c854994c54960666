public class QuitAllThreadEvent : BaseEvent {
	public readonly int protoid = 1000;

	public QuitAllThreadEvent() : base(1000) {}
}
