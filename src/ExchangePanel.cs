/*
 * Runs the client's mineral exchange panel as a state machine. ExchangePanel holds one
 * ExchangeBaseStatus object at a time. Each subclass constructor picks which of the child panels
 * p1–p4 is visible and fills its labels, and its DoUpdate reads keys and sends exchange orders
 * through Utility.SendGMOrder. Each frame, Update runs the current state, forces Init while the
 * client, robot or station is offline, and forces GoAwayTip while radar_state is 1. It then syncs
 * to the server's station state in CheckExchageStation. Mineral exchange notifications turn
 * Checking or ConfirmExchange into a result state, and result states time out into Aborting.
 */
using System;
using UnityEngine;
using DG.Tweening;
using System.Threading;
using Newtonsoft.Json;
using UnityEngine.UI;

public class ExchangePanel : MonoBehaviour
{

    /// <summary>
    /// Shared client data, assigned from ClientDataManager.Instance in Start, so it is null before
    /// Start runs. This team's station entry is read as exchange_pro_data[ClientTeamID].
    /// </summary>
    [HideInInspector]
    public ClientDataManager m_data;
    private int cur_state;
    /// <summary>
    /// The active state object. A transition always replaces it with a new instance, so per-state
    /// data such as timers starts from zero each time a state is entered.
    /// </summary>
    private ExchangeBaseStatus cur_status;
    /// <summary>
    /// ExchangeState code of the state left by the last SetStatus(Type) call. SetStatus(int) does
    /// not update it. BackToLastStatus reads it to undo a ConfirmStop prompt.
    /// </summary>
    private int last_status;

    /// <summary>
    /// p1 to p4 are alternative child panels, and SetPanel keeps exactly one of them active. Init
    /// uses p1, ConfirmStop uses p2, NotOnRFID and ConfirmExchange use p3, and all other states use
    /// p4.
    /// </summary>
    public GameObject p1;

    public GameObject p2;

    public GameObject p3;

    public GameObject p4;
    public Text p1_label;
    public Text p3_label1;
    public Text p3_label2;
    public Text p4_label;
    public Text p4_label2;

    /// <summary>
    /// Init sets h_able only when every one of its preconditions passes, and h_unable otherwise.
    /// </summary>
    public Image H_bg;
    public Sprite h_unable;

    public Sprite h_able;


    private INotifier notifier;
    /// <summary>
    /// Coin gain from the last successful notification. It must be written before
    /// ExchangeStatusSuccess is constructed, because that constructor formats it into its label.
    /// </summary>
    [HideInInspector]
    public int value;

    /// <summary>
    /// Subscribes both handlers on the main-loop notifier, then enters Init. OnDestroy removes the
    /// same two handlers.
    /// </summary>
    private void Start()
    {
        m_data = ClientDataManager.Instance;
        notifier = new Notifier(ThreadPool.MainLoop);
        notifier.AddEvent(ProtoDef.MineralExchangeNotify, OnMineralExchangeNotify);
        notifier.AddEvent(ProtoDef.CurGameProgressAck, OnCurGameProgress);
        SetStatus(typeof(ExchangeStatusInit));
    }

    private void OnCurGameProgress(RecvProtoEvent ev)
    {
        CurrentProgress cp = (CurrentProgress)ev.proto;
        // A game progress acknowledgement restarts the flow at Init, whatever the current state.
        SetStatus(typeof(ExchangeStatusInit));
    }

    private void OnMineralExchangeNotify(RecvProtoEvent ev)
    {
        MineralExchangeNotify mineralExchangeNotify = (MineralExchangeNotify)ev.proto;
        // Notifications for the other team are ignored, as are mineral types other than 0, 1, 2
        // and 255.
        if (mineralExchangeNotify.teamId == this.m_data.ClientTeamID)
        {
            // Types 1 and 2 count as success, but only while a result is awaited (Checking or
            // ConfirmExchange). In any other state they are dropped without feedback.
            if (mineralExchangeNotify.mineralType == 1 || mineralExchangeNotify.mineralType == 2)
            {
                if (cur_status.status == ExchangeState.Checking || cur_status.status == ExchangeState.ConfirmExchange)
                {
                    // Stored before SetStatus, since the Success constructor reads this value.
                    value = mineralExchangeNotify.value;
                    SetStatus(typeof(ExchangeStatusSuccess));
                }
            }
            else if (mineralExchangeNotify.mineralType == 0)
            {
                // Type 0 while a result is awaited enters InvalidMinner, whose constructor posts
                // the battle message itself. In other states only the message is posted.
                if (cur_status.status == ExchangeState.Checking || cur_status.status == ExchangeState.ConfirmExchange)
                {
                    SetStatus(typeof(ExchangeStatusInvalidMinner));
                }
                else
                {
                    BattleMessage.Instance.AppendMessage("矿石无效，兑换失败", BattleMessage.MessageColorType.Red);
                }
                
            }
            else if (mineralExchangeNotify.mineralType == 255)
            {
                // Type 255 follows the same pattern as type 0, with NoMinner and its own message.
                if (cur_status.status == ExchangeState.Checking || cur_status.status == ExchangeState.ConfirmExchange)
                {
                    SetStatus(typeof(ExchangeStatusNoMinner));
                }
                else
                {
                    BattleMessage.Instance.AppendMessage("未检测到矿石，请放入", BattleMessage.MessageColorType.Red);
                }
                
            }
        }
    }

    /// <summary>
    /// The order matters. The state's DoUpdate runs first and may already replace cur_status
    /// through key input. The checks below see the new state, so an offline, radar or server-driven
    /// transition in the same frame overrides a key-driven one.
    /// </summary>
    private void Update()
    {
        if (cur_status != null)
        {
            cur_status.DoUpdate();
        }

        // While the client is not logged in, the robot is disconnected or this team's station
        // reports is_online 0, the panel is held in Init and nothing further is checked. Init's
        // DoUpdate then shows the reason.
        if (m_data.LoginStatus != (int)LoginStatusEnum.LOGSTATUS_SUCCESS || !m_data.rdata.robotStatus.connState || m_data.exchange_pro_data[(int)m_data.ClientTeamID].is_online == 0)
        {
            // Avoids rebuilding Init every frame, since each SetStatus constructs a new object and
            // re-runs SetPanel.
            if(cur_status.status != ExchangeState.Init)
            {
                SetStatus(typeof(ExchangeStatusInit));
            }
            return;
        }
        // radar_state 1 pulls the panel into GoAwayTip from Init, NotOnRFID, Running, Checking or
        // Aborting. ConfirmExchange, the ConfirmStop prompt, GoAwayTip itself and the three result
        // states are left as they are.
        if (m_data.exchange_pro_data[(int)m_data.ClientTeamID].radar_state == 1 && cur_status.status != ExchangeState.ConfirmExchange && cur_status.status != ExchangeState.GoAwayTip && cur_status.status != ExchangeState.ConfirmStop && cur_status.status != ExchangeState.Success && cur_status.status != ExchangeState.InvalidMinner && cur_status.status != ExchangeState.NoMinner)
        {
            SetStatus(typeof(ExchangeStatusGoAwayTip));
        }

        CheckExchageStation();

    }

    /// <summary>
    /// Maps this team's server station state to a panel state. cur_status changes only when it
    /// differs from the target, so the current object and its panel are not rebuilt each frame.
    /// Server state 1 gives Running, 2 gives ConfirmExchange, 3 gives Checking, and 0 or 4 gives
    /// Init. Any other value leaves the state unchanged.
    /// </summary>
    private void CheckExchageStation()
    {
        // ConfirmStop waits for the player's Y or N answer, so server state does not override it.
        if(cur_status.status == ExchangeState.ConfirmStop)
        {
            return;
        }
        // Result states wait for T or their two-second timer instead of following the server.
        if (cur_status.status == ExchangeState.Success || cur_status.status == ExchangeState.InvalidMinner || cur_status.status == ExchangeState.NoMinner)
        {
            return;
        }
        // GoAwayTip stays while the radar still reports 1. Once it clears, the mapping below takes
        // over.
        if (cur_status.status == ExchangeState.GoAwayTip && m_data.exchange_pro_data[(int)m_data.ClientTeamID].radar_state == 1)
        {
            return;
        }


        if (m_data.exchange_pro_data[(int)m_data.ClientTeamID].state == ExchangeStatusFromServer.Init)
        {
            // NotOnRFID is accepted alongside Init while the server is still in Init. This keeps
            // the forced-start prompt up after H was pressed off the exchange point.
            if (cur_status.status != ExchangeState.Init && cur_status.status != ExchangeState.NotOnRFID)
            {
                SetStatus(typeof(ExchangeStatusInit));
            }
        }
        else if (m_data.exchange_pro_data[(int)m_data.ClientTeamID].state == ExchangeStatusFromServer.Move)
        {
            if (cur_status.status != ExchangeState.Running)
            {
                SetStatus(typeof(ExchangeStatusRunning));
            }
        }
        else if (m_data.exchange_pro_data[(int)m_data.ClientTeamID].state == ExchangeStatusFromServer.DROP)
        {
            if (cur_status.status != ExchangeState.ConfirmExchange)
            {
                SetStatus(typeof(ExchangeStatusConfirmExchange));
            }
        }
        else if (m_data.exchange_pro_data[(int)m_data.ClientTeamID].state == ExchangeStatusFromServer.Clear)
        {
            if (cur_status.status != ExchangeState.Checking)
            {
                SetStatus(typeof(ExchangeStatusChecking));
            }
        }else if (m_data.exchange_pro_data[(int)m_data.ClientTeamID].state == ExchangeStatusFromServer.Finish)
        {
            // Finish maps to Init, where DoUpdate shows the waiting message and refuses H until
            // the server leaves Finish.
            if (cur_status.status != ExchangeState.Init)
            {
                SetStatus(typeof(ExchangeStatusInit));
            }
        }

    }

    private void OnDestroy()
    {
        if (notifier != null)
        {
            notifier.RemoveEvent(ProtoDef.MineralExchangeNotify, OnMineralExchangeNotify);
            notifier.RemoveEvent(ProtoDef.CurGameProgressAck, OnCurGameProgress);
            notifier = null;
        }
    }


    /// <summary>
    /// Records the outgoing state's code in last_status, then builds the new state through
    /// Activator. The type needs a public constructor taking one ExchangePanel, and that
    /// constructor switches panels and labels immediately. Example: pressing T in Running stores 10
    /// in last_status before ConfirmStop is created.
    /// </summary>
    public void SetStatus(Type type)
    {

        if (cur_status != null)
        {
            last_status = cur_status.status;
        }
        cur_status = null;
        cur_status = (Activator.CreateInstance(type, new object[] { this }) as ExchangeBaseStatus);

    }

    /// <summary>
    /// Robot id passed as the first argument of every exchange order. It is one fixed value for
    /// TEAM.RED and another for any other team.
    /// </summary>
    public int GetExchangeRobotID()
    {
        if (m_data.ClientTeamID == TEAM.RED)
        {
            return 13;
        }
        else
        {
            return 113;
        }
    }

    /// <summary>
    /// Numeric counterpart used by BackToLastStatus. The case numbers match the ExchangeState
    /// codes, arryParas is not read, and last_status is left unchanged, so returning keeps the
    /// remembered state. A code outside 1–11 leaves cur_status as it is.
    /// </summary>
    public void SetStatus(int status, params object[] arryParas)
    {
        switch (status)
        {
            case 1:
                cur_status = (Activator.CreateInstance(typeof(ExchangeStatusInit), new object[] { this }) as ExchangeBaseStatus);
                return;
            case 2:
                cur_status = (Activator.CreateInstance(typeof(ExchangeStatusNotOnRFID), new object[] { this }) as ExchangeBaseStatus);
                return;
            case 3:
                cur_status = (Activator.CreateInstance(typeof(ExchangeStatusConfirmStop), new object[] { this }) as ExchangeBaseStatus);
                return;
            case 4:
                cur_status = (Activator.CreateInstance(typeof(ExchangeStatusGoAwayTip), new object[] { this }) as ExchangeBaseStatus);
                return;
            case 5:
                cur_status = (Activator.CreateInstance(typeof(ExchangeStatusConfirmExchange), new object[] { this }) as ExchangeBaseStatus);
                return;
            case 6:
                cur_status = (Activator.CreateInstance(typeof(ExchangeStatusChecking), new object[] { this }) as ExchangeBaseStatus);
                return;
            case 7:
                cur_status = (Activator.CreateInstance(typeof(ExchangeStatusSuccess), new object[] { this }) as ExchangeBaseStatus);
                return;
            case 8:
                cur_status = (Activator.CreateInstance(typeof(ExchangeStatusInvalidMinner), new object[] { this }) as ExchangeBaseStatus);
                return;
            case 9:
                cur_status = (Activator.CreateInstance(typeof(ExchangeStatusNoMinner), new object[] { this }) as ExchangeBaseStatus);
                return;
            case 10:
                cur_status = (Activator.CreateInstance(typeof(ExchangeStatusRunning), new object[] { this }) as ExchangeBaseStatus);
                return;
            case 11:
                cur_status = (Activator.CreateInstance(typeof(ExchangeStatusAborting), new object[] { this }) as ExchangeBaseStatus);
                return;
        }
        
    }

    /// <summary>
    /// Shows only the panel for index 1–4 and hides the other three. Any other index changes
    /// nothing.
    /// </summary>
    public void SetPanel(int index)
    {
        if(index == 1)
        {
            SetPanelActive(p1, true);
            SetPanelActive(p2, false);
            SetPanelActive(p3, false);
            SetPanelActive(p4, false);
        }else if (index == 2)
        {
            SetPanelActive(p1, false);
            SetPanelActive(p2, true);
            SetPanelActive(p3, false);
            SetPanelActive(p4, false);
        }else if (index == 3)
        {
            SetPanelActive(p1, false);
            SetPanelActive(p2, false);
            SetPanelActive(p3, true);
            SetPanelActive(p4, false);
        }
        else if (index == 4)
        {
            SetPanelActive(p1, false);
            SetPanelActive(p2, false);
            SetPanelActive(p3, false);
            SetPanelActive(p4, true);
        }
    }


    /// <summary>
    /// Calls SetActive only when the panel's own active flag differs from the requested one, which
    /// avoids redundant calls from per-state setup.
    /// </summary>
    public void SetPanelActive(GameObject panel, bool active)
    {
        if (active)
        {
            if (!panel.activeSelf)
            {
                panel.SetActive(true);
            }
        }
        else
        {
            if (panel.activeSelf)
            {
                panel.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Handles the N answer in ConfirmStop. Success, NoMinner and InvalidMinner go to Aborting
    /// instead of being recreated, which would restart their timer and post InvalidMinner's or
    /// NoMinner's battle message again. Any other state is rebuilt from its code. Example: Running,
    /// then T, stores 10, and N calls SetStatus(10).
    /// </summary>
    public void BackToLastStatus()
    {
        if(last_status == ExchangeState.Success || last_status == ExchangeState.NoMinner || last_status == ExchangeState.InvalidMinner)
        {
            SetStatus(ExchangeState.Aborting);
        }
        else
        {
            SetStatus(last_status);
        }
    }

}

/// <summary>
/// Base of every panel state. status holds its ExchangeState code, and parent gives access to the
/// panel's data, labels and transitions. DoUpdate runs once per frame from ExchangePanel.Update
/// while the state is current.
/// </summary>
public class ExchangeBaseStatus
{
    public int status;
    protected ExchangePanel parent;
    public ExchangeBaseStatus(ExchangePanel _parent)
    {
        this.parent = _parent;
    }

    public virtual void DoUpdate()
    {

    }
}


public class ExchangeStatusInit : ExchangeBaseStatus
{
    public ExchangeStatusInit (ExchangePanel _parent) : base(_parent)
    {
        this.parent = _parent;
        status = ExchangeState.Init;
        parent.SetPanel(1);
    }

    /// <summary>
    /// Checks run in order. The first failing one writes its reason and the disabled H background,
    /// then returns before the H key is read, so H is accepted only when all checks pass.
    /// </summary>
    public override void DoUpdate()
    {
        if(parent.m_data.LoginStatus != (int)LoginStatusEnum.LOGSTATUS_SUCCESS)
        {
            parent.p1_label.text = "客户端未登录，无法兑换";
            parent.H_bg.sprite = parent.h_unable;
            return;
        }

        if(!parent.m_data.rdata.robotStatus.connState)
        {
            parent.p1_label.text = "工程车未登录，无法兑换";
            parent.H_bg.sprite = parent.h_unable;
            return;
        }

        if(parent.m_data.rdata.curHP == 0)
        {
            parent.p1_label.text = "工程车阵亡，无法兑换";
            parent.H_bg.sprite = parent.h_unable;
            return;
        }

        // An offline station clears the label rather than showing a reason.
        if(parent.m_data.exchange_pro_data[(int)parent.m_data.ClientTeamID].is_online == 0)
        {
            parent.p1_label.text = "";
            parent.H_bg.sprite = parent.h_unable;
            return;
        }

        if(parent.m_data.exchange_pro_data[(int)parent.m_data.ClientTeamID].state == ExchangeStatusFromServer.Finish)
        {
            parent.p1_label.text = "请等待上一次兑换流程结束";
            parent.H_bg.sprite = parent.h_unable;
            return;
        }
        parent.p1_label.text = "按\"H\"启动兑换";
        parent.H_bg.sprite = parent.h_able;

        // H sends Start. With rfid_state 0 the panel moves to NotOnRFID. Otherwise it stays in
        // Init until CheckExchageStation sees the server state change.
        if (Input.GetKeyDown(KeyCode.H))
        {
            Utility.SendGMOrder("-exchangeproaction {0} {1}", parent.GetExchangeRobotID(), ExchangeCommand.Start);
            if(parent.m_data.exchange_pro_data[(int)parent.m_data.ClientTeamID].rfid_state == 0)
            {
                parent.SetStatus(typeof(ExchangeStatusNotOnRFID));
            }

        }
    }
}


/// <summary>
/// Prompt shown after a start attempt off the exchange point. Y sends a Force order and leaves the
/// next step to CheckExchageStation, and T asks for confirmation to stop.
/// </summary>
public class ExchangeStatusNotOnRFID : ExchangeBaseStatus
{
    public ExchangeStatusNotOnRFID(ExchangePanel _parent) : base(_parent)
    {
        this.parent = _parent;
        status = ExchangeState.NotOnRFID;
        parent.SetPanel(3);
        parent.p3_label1.text = "未在兑换点，请按\"Y\"";
        parent.p3_label2.color = Color.white;
        parent.p3_label2.text = "强制启动兑换";
    }

    public override void DoUpdate()
    {
        if (Input.GetKeyDown(KeyCode.Y))
        {
            Utility.SendGMOrder("-exchangeproaction {0} {1}", parent.GetExchangeRobotID(), ExchangeCommand.Force);

        }
        if (Input.GetKeyDown(KeyCode.T))
        {
            parent.SetStatus(typeof(ExchangeStatusConfirmStop));
        }
    }
}

/// <summary>
/// Stop confirmation on p2. Y sends Finish and shows Aborting, which stores 3 in last_status. N
/// returns through BackToLastStatus, using the state stored when this object was created.
/// </summary>
public class ExchangeStatusConfirmStop : ExchangeBaseStatus
{
    public ExchangeStatusConfirmStop(ExchangePanel _parent) : base(_parent)
    {
        this.parent = _parent;
        status = ExchangeState.ConfirmStop;
        parent.SetPanel(2);
    }

    public override void DoUpdate()
    {
        if (Input.GetKeyDown(KeyCode.Y))
        {
            Utility.SendGMOrder("-exchangeproaction {0} {1}", parent.GetExchangeRobotID(), ExchangeCommand.Finish);
            parent.SetStatus(typeof(ExchangeStatusAborting));

        }
        if (Input.GetKeyDown(KeyCode.N))
        {
            parent.BackToLastStatus();
        }
    }
}


/// <summary>
/// Entered from Update while radar_state is 1. Only T is handled here, and CheckExchageStation
/// leaves this state alone until the radar clears.
/// </summary>
public class ExchangeStatusGoAwayTip : ExchangeBaseStatus
{
    public ExchangeStatusGoAwayTip(ExchangePanel _parent) : base(_parent)
    {
        this.parent = _parent;
        status = ExchangeState.GoAwayTip;
        parent.SetPanel(4);
        parent.p4_label.color = Color.red;
        parent.p4_label.text = "请移出兑换站";
        parent.p4_label2.text = "该阶段无法退出兑换";
    }

    public override void DoUpdate()
    {
        if (Input.GetKeyDown(KeyCode.T))
        {
            parent.SetStatus(typeof(ExchangeStatusConfirmStop));
            return;
        }
    }
}

public class ExchangeStatusConfirmExchange : ExchangeBaseStatus
{
    public ExchangeStatusConfirmExchange(ExchangePanel _parent) : base(_parent)
    {
        this.parent = _parent;
        status = ExchangeState.ConfirmExchange;
        parent.SetPanel(3);
        parent.p3_label1.text = "放入矿石后请按\"Y\"确定兑换";
        parent.p3_label2.text = "";
    }

    /// <summary>
    /// If Y and T are both pressed in one frame, the later T transition replaces Checking. The
    /// status line below is still written on this object even after a key has switched states.
    /// </summary>
    public override void DoUpdate()
    {


        if (Input.GetKeyDown(KeyCode.Y))
        {
            Utility.SendGMOrder("-exchangeproaction {0} {1}", parent.GetExchangeRobotID(), ExchangeCommand.Confirm);
            parent.SetStatus(typeof(ExchangeStatusChecking));

        }
        if (Input.GetKeyDown(KeyCode.T))
        {
            parent.SetStatus(typeof(ExchangeStatusConfirmStop));
        }

        // Status line priority: a mineral_rfid_state other than 1 shows the RFID warning. With
        // RFID present, IR1 and IR2 both nonzero shows the infrared warning. If either sensor
        // reads 0, the green detected text is shown.
        int mineral_rfid_state = parent.m_data.exchange_pro_data[(int)parent.m_data.ClientTeamID].mineral_rfid_state;
        if (mineral_rfid_state != 1)
        {
            parent.p3_label2.color = Color.red;
            parent.p3_label2.text = "未检测到RFID信息";
        }
        else
        {
            if(parent.m_data.exchange_pro_data[(int)parent.m_data.ClientTeamID].IR1 != 0 && parent.m_data.exchange_pro_data[(int)parent.m_data.ClientTeamID].IR2 != 0)
            {
                parent.p3_label2.color = Color.red;
                parent.p3_label2.text = "红外未触发";
            }
            else
            {
                parent.p3_label2.color = Color.green;
                parent.p3_label2.text = "已检测到矿石";
            }
        }
    }
}


/// <summary>
/// Waits for OnMineralExchangeNotify to choose the result. Only T is handled locally.
/// </summary>
public class ExchangeStatusChecking : ExchangeBaseStatus
{
    public ExchangeStatusChecking(ExchangePanel _parent) : base(_parent)
    {
        this.parent = _parent;
        status = ExchangeState.Checking;
        parent.SetPanel(4);
        parent.p4_label.color = Color.white;
        parent.p4_label.text = "正在检测矿石信息...";
        parent.p4_label2.text = "按\"T\"可结束兑换操作";
    }

    public override void DoUpdate()
    {
        if (Input.GetKeyDown(KeyCode.T))
        {
            parent.SetStatus(typeof(ExchangeStatusConfirmStop));
        }

    }
}

public class ExchangeStatusSuccess : ExchangeBaseStatus
{

    /// <summary>
    /// Seconds since this object was created. Each entry into the state creates a new object, so
    /// the count restarts.
    /// </summary>
    public float timeout_timer = 0.0f;
    public ExchangeStatusSuccess(ExchangePanel _parent) : base(_parent)
    {
        this.parent = _parent;
        status = ExchangeState.Success;
        parent.SetPanel(4);
        parent.p4_label.color = Color.green;
        parent.p4_label.text = "兑换矿石成功，金币+" + this.parent.value.ToString();
        parent.p4_label2.text = "按\"T\"可结束兑换操作";
    }

    /// <summary>
    /// T takes priority and skips the timer. Otherwise, once more than 2.0 s of deltaTime has
    /// accumulated, the state moves to Aborting by itself.
    /// </summary>
    public override void DoUpdate()
    {
        if (Input.GetKeyDown(KeyCode.T))
        {
            parent.SetStatus(typeof(ExchangeStatusConfirmStop));
            return;
        }

        this.timeout_timer = this.timeout_timer + (Time.deltaTime);
        if(timeout_timer > (2.0f))
        {
            parent.SetStatus(typeof(ExchangeStatusAborting));
        }
    }
}

/// <summary>
/// Same two-second result pattern as Success. The constructor also posts a red battle message, so
/// every entry into this state posts one.
/// </summary>
public class ExchangeStatusInvalidMinner : ExchangeBaseStatus
{
    public float timeout_timer = 0.0f;
    public ExchangeStatusInvalidMinner(ExchangePanel _parent) : base(_parent)
    {
        this.parent = _parent;
        status = ExchangeState.InvalidMinner;
        parent.SetPanel(4);
        parent.p4_label.color = Color.red;
        parent.p4_label.text = "矿石无效，兑换失败";
        parent.p4_label2.text = "按\"T\"可结束兑换操作";
        BattleMessage.Instance.AppendMessage("矿石无效，兑换失败", BattleMessage.MessageColorType.Red);
    }

    public override void DoUpdate()
    {
        if (Input.GetKeyDown(KeyCode.T))
        {
            parent.SetStatus(typeof(ExchangeStatusConfirmStop));
            return;
        }
        this.timeout_timer = this.timeout_timer + (Time.deltaTime);
        if (timeout_timer > (2.0f))
        {
            parent.SetStatus(typeof(ExchangeStatusAborting));
        }
    }
}


/// <summary>
/// Same timer and T handling as InvalidMinner, with its own message on entry.
/// </summary>
public class ExchangeStatusNoMinner : ExchangeBaseStatus
{
    public float timeout_timer = 0.0f;
    public ExchangeStatusNoMinner(ExchangePanel _parent) : base(_parent)
    {
        this.parent = _parent;
        status = ExchangeState.NoMinner;
        parent.SetPanel(4);
        parent.p4_label.color = Color.red;
        parent.p4_label.text = "未检测到矿石，请放入";
        parent.p4_label2.text = "按\"T\"可结束兑换操作";
        BattleMessage.Instance.AppendMessage("未检测到矿石，请放入", BattleMessage.MessageColorType.Red);
    }

    public override void DoUpdate()
    {
        if (Input.GetKeyDown(KeyCode.T))
        {
            parent.SetStatus(typeof(ExchangeStatusConfirmStop));
            return;
        }
        this.timeout_timer = this.timeout_timer + (Time.deltaTime);
        if (timeout_timer > (2.0f))
        {
            parent.SetStatus(typeof(ExchangeStatusAborting));
        }
    }
}

/// <summary>
/// Shown while the server reports Move. T asks to stop.
/// </summary>
public class ExchangeStatusRunning : ExchangeBaseStatus
{
    public ExchangeStatusRunning(ExchangePanel _parent) : base(_parent)
    {
        this.parent = _parent;
        status = ExchangeState.Running;
        parent.SetPanel(4);
        parent.p4_label.color = Color.white;
        parent.p4_label.text = "运动中...";
        parent.p4_label2.text = "按\"T\"可结束兑换操作";
    }

    public override void DoUpdate()
    {
        if (Input.GetKeyDown(KeyCode.T))
        {
            parent.SetStatus(typeof(ExchangeStatusConfirmStop));
        }
    }
}

/// <summary>
/// Has no input or timer. Update or CheckExchageStation replaces it, and for server states 0–4 this
/// happens in the same frame, because none of them maps to Aborting.
/// </summary>
public class ExchangeStatusAborting : ExchangeBaseStatus
{
    public ExchangeStatusAborting(ExchangePanel _parent) : base(_parent)
    {
        this.parent = _parent;
        status = ExchangeState.Aborting;
        parent.SetPanel(4);
        parent.p4_label.color = Color.white;
        parent.p4_label.text = "运动中.";
        parent.p4_label2.text = "";
    }

    public override void DoUpdate()
    {
    }
}

/// <summary>
/// Client panel state codes. They are the numbers in SetStatus(int)'s switch and the values kept in
/// last_status, so the two must stay aligned.
/// </summary>
public class ExchangeState
{

    public static int Init = 1;
    public static int NotOnRFID = 2;
    public static int ConfirmStop = 3;
    public static int GoAwayTip = 4;
    public static int ConfirmExchange = 5;
    public static int Checking = 6;
    public static int Success = 7;
    public static int InvalidMinner = 8;
    public static int NoMinner = 9; 
    public static int Running = 10;
    public static int Aborting = 11;
}

/// <summary>
/// Codes sent as the second argument of the exchange order. The states here send Start, Finish,
/// Force and Confirm.
/// </summary>
public class ExchangeCommand
{
    //启动兑换
    public static int Start = 1;
    //结束兑换
    public static int Finish =2;
    //强制启动兑换
    public static int Force =3;

    public static int Confirm = 4;
    public static int Reset = 5;
    public static int Clear = 6;
    public static int Stop = 7;
    public static int Boot = 8;
    public static int Level1 = 101;
    public static int Level2 = 102;
    public static int Level3 = 103;
    public static int Level4 = 104;
}

/// <summary>
/// Per-team station snapshot read from exchange_pro_data[ClientTeamID]. is_online 0 forces Init,
/// radar_state 1 forces GoAwayTip, and rfid_state 0 after H leads to NotOnRFID. mineral_rfid_state,
/// IR1 and IR2 drive ConfirmExchange's status line, and state holds an ExchangeStatusFromServer
/// code.
/// </summary>
public class ExchangeDataPro
{
    public byte robot_id;
    public byte is_online;
    public byte radar_state;
    public byte rfid_state;
    public byte IR1;
    public byte IR2;
    public float x;
    public float y;
    public float z;
    public float pitch;
    public float roll;
    public float yaw;
    public byte error_code;
    public byte goldCount;
    public byte silverCount;
    public byte state;
    public byte mineral_rfid_state;
}
/// <summary>
/// Server station states, compared with ExchangeDataPro.state in CheckExchageStation and in Init's
/// DoUpdate.
/// </summary>
public class ExchangeStatusFromServer
{
    public static int Init = 0;
    public static int Move = 1;
    public static int DROP = 2;
    public static int Clear = 3;
    public static int Finish = 4;
}
