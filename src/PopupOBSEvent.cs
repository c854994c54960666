/// <summary>
/// 开启播报
/// </summary>
public class StartListenUDPEvent : BaseEvent {


	public StartListenUDPEvent() : base( 1401) { }


}
/// <summary>
/// 关闭播报
/// </summary>
public class StopListenUDPEvent : BaseEvent {

    public StopListenUDPEvent() : base(1402) { }

}
