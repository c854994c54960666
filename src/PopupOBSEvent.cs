/// <summary>
/// 开启播报
/// </summary>
public class StartListenUDPEvent : BaseEvent {


	public StartListenUDPEvent() : base(BaseEventID.START_LISTEN_UDP) { }


}
/// <summary>
/// 关闭播报
/// </summary>
public class StopListenUDPEvent : BaseEvent {

    public StopListenUDPEvent() : base(BaseEventID.STOP_LISTEN_UDP) { }

}
