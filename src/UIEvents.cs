/// <summary>
/// Defines the payloads for UI events. Each class passes its UIEventTag to BaseEvent and keeps the
/// same tag in a readonly protoid. The parameterless constructors leave the data fields at their
/// defaults for the sender to assign.
/// </summary>
public class UIShowMessageEvent : BaseEvent
{
    public readonly int protoid = (int)UIEventTag.UIShowMessage;
    public string msg;

    public UIShowMessageEvent() : base((int)UIEventTag.UIShowMessage) { }
    public UIShowMessageEvent(string _msg) : base((int)UIEventTag.UIShowMessage)
    {
        msg = _msg;
    }
}

public class UILoginStatusEvent : BaseEvent
{
    public readonly int protoid = (int)UIEventTag.UILoginStatus;
    public string msg;

    public UILoginStatusEvent() : base((int)UIEventTag.UILoginStatus) { }
    public UILoginStatusEvent(string _msg) : base((int)UIEventTag.UILoginStatus)
    {
        msg = _msg;
    }
}
/// <summary>
/// This class has only the parameterless constructor, so shieldTeamID and isShield must be set
/// after construction.
/// </summary>
public class UIBaseDefenceStatusEvent : BaseEvent
{
    public readonly int protoid = (int)UIEventTag.UIBaseDefenceStatus;
    public int shieldTeamID;
    public int isShield;

    public UIBaseDefenceStatusEvent() : base((int)UIEventTag.UIBaseDefenceStatus) { }
}
public class UIBaseBeHitEvent : BaseEvent
{
    public readonly int protoid = (int)UIEventTag.UIBaseBehit;
    public int teamid;

    public UIBaseBeHitEvent() : base((int)UIEventTag.UIBaseBehit) { }
    public UIBaseBeHitEvent(int _teamid) : base((int)UIEventTag.UIBaseBehit)
    {
        teamid = _teamid;
    }
}

public class UIBuffChangeEvent : BaseEvent
{
    public readonly int protoid = (int)UIEventTag.UIBuffChange;
    public int robotid;
    public int op;
    public BuffData buffdata;

    public UIBuffChangeEvent() : base((int)UIEventTag.UIBuffChange) { }
    /// <summary>
    /// Only buffdata is set here; robotid and op stay 0 unless assigned afterwards.
    /// </summary>
    public UIBuffChangeEvent(BuffData _buffdata) : base((int)UIEventTag.UIBuffChange)
    {
        buffdata = _buffdata;
    }
}
