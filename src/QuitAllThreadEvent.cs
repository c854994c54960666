/// <summary>
/// Event carrying BaseEventID.QUIT_ALL_THREAD_EVENT both as its id and in protoid.
/// </summary>
public class QuitAllThreadEvent : BaseEvent {
	public readonly int protoid = BaseEventID.QUIT_ALL_THREAD_EVENT;

	public QuitAllThreadEvent() : base(BaseEventID.QUIT_ALL_THREAD_EVENT) {}
}
