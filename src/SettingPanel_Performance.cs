/*
 * Drives a robot's performance settings panel: one chassis dropdown and two shooter dropdowns that
 * mirror the robot's performance types and change them on the server. Start wires the dropdowns
 * and subscribes network handlers. Server data notifications are stored in ClientDataManager, and
 * SetPerformance redraws the dropdowns from that data. A user pick in any dropdown becomes a type
 * string that is sent as a request. Update greys out or re-enables the panel when login status or
 * robot type changes, and refreshes it when the robot connects; only HERO and INFANTRY robots get
 * editable controls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Klak.Ndi;
using DG.Tweening;
public class SettingPanel_Performance : MonoBehaviour
{
    /// <summary>
    /// Created in Start and cleared in OnDestroy; it holds the four protocol subscriptions
    /// registered in Start.
    /// </summary>
    private INotifier notifier;
    /// <summary>
    /// Shared client state singleton fetched in Start; it stays null until then, which is how
    /// OnEnable and InitDropDown tell that Start has not run yet.
    /// </summary>
    ClientDataManager m_data;

    /// <summary>
    /// Whether the panel is currently drawn as enabled; Update flips it only on transitions, so the
    /// dropdowns are not rebuilt every frame.
    /// </summary>
    private bool m_active = false;

    /// <summary>
    /// Assigned in the scene; SetPerformance and Update replace their whole option lists rather
    /// than only setting values.
    /// </summary>
    public Dropdown Chassis;
    public Dropdown Shoot1;
    public Dropdown Shoot2;

    /// <summary>
    /// Labels beside the dropdowns, greyed by Update while the panel is inactive.
    /// </summary>
    public Text ChassisText;
    public Text Shoot1Text;
    public Text Shoot2Text;
    /// <summary>
    /// Colors for the disabled and enabled looks, used for labels and dropdown captions and set in
    /// Start.
    /// </summary>
    private Color gray;
    private Color white;

    /// <summary>
    /// Last seen robot connection state; Update compares it against the live value each frame to
    /// catch the moment the robot connects.
    /// </summary>
    bool isrobotlogin=false;

    bool hasstarted = false;

    void Start()
    {
        hasstarted = true;
        m_data = ClientDataManager.Instance;
        // Starting as true means the first Update greys out the panel if the client is not logged
        // in yet.
        m_active = true;
        gray = new Color(0.345f,0.345f,0.345f);
        white = new Color(1, 1, 1);
        // These listeners fire only on user picks, because every programmatic change in
        // SetPerformance uses SetValueWithoutNotify; a plain value assignment there would echo the
        // server's state back as a new request.
        Chassis.onValueChanged.AddListener(OnChangeChassis);
        Shoot1.onValueChanged.AddListener(OnChangeShoot1);
        Shoot2.onValueChanged.AddListener(OnChangeShoot2);
        isrobotlogin = false;
        // The set-type acknowledgment only logs; the data notification is what actually refreshes
        // the panel.
        notifier = new Notifier(ThreadPool.MainLoop);
        notifier.AddEvent(ProtoDef.S2C_性能体系_Ack_设置底盘类型, OnSyncPerformance2021Ack);
        notifier.AddEvent(ProtoDef.S2C_性能体系_Notify_数据, OnPerformanceSync);
        notifier.AddEvent(ProtoDef.LoginClientAck, OnLoginResult);
        notifier.AddEvent(ProtoDef.CurGameProgressAck, OnCurGameProgress);

        // Fills the chassis options before any server data exists; SetPerformance then rebuilds
        // them once performance data and a successful login are present.
        InitDropDown();
        SetPerformance();
    }
    /// <summary>
    /// On the first enable OnEnable runs before Start, so m_data is still null and this returns;
    /// later re-enables redraw from the latest stored data.
    /// </summary>
    private void OnEnable()
    {
        if (m_data == null)
            return;
        InitDropDown();
        SetPerformance();
    }
    /// <summary>
    /// Records the current game progress, which SetPerformance uses to choose between locked and
    /// editable dropdowns, then redraws.
    /// </summary>
    private void OnCurGameProgress(RecvProtoEvent obj)
    {
        CurrentProgress syncdata =   (CurrentProgress)obj.proto;
        m_data.GameProgressStatus = syncdata.curProgress;
        if (syncdata.curProgress == 5)//准备阶段
        {
            SetPerformance();
        }
        else
        {
            SetPerformance();
        }
        
    }
    /// <summary>
    /// Only logs the login reply; the panel reacts to login through Update's check of
    /// m_data.LoginStatus.
    /// </summary>
    private void OnLoginResult(RecvProtoEvent ev)
    {
        Debuger.Log(DebugLogEnum.GAMESERVICE, "收到登录回包");
        ClientLoginAck result = (ClientLoginAck)ev.proto;
    }
    /// <summary>
    /// Heroes get three chassis options (default, HP, power) and other robots five; this order
    /// defines the indices that OnChangeChassis maps back to type strings.
    /// </summary>
    void InitDropDown()
    {
        if (m_data == null)
            return;
        
        if (m_data.rdata.robotType == ROBOT_TYPE.HERO)
        {
            Chassis.ClearOptions();
            Chassis.AddOptions(new List<Dropdown.OptionData>
            {
                new Dropdown.OptionData(LanguageManager.GetString("SitePanel_DefaultSetting")),
                new Dropdown.OptionData(LanguageManager.GetString("SitePanel_HPfocused")),
                new Dropdown.OptionData(LanguageManager.GetString("SitePanel_PWfocused"))
            }
            );
          
        }
        else
        {
            Chassis.ClearOptions();
            Chassis.AddOptions(new List<Dropdown.OptionData>


            {

                new Dropdown.OptionData(LanguageManager.GetString("SitePanel_DefaultSetting")),
                new Dropdown.OptionData(LanguageManager.GetString("SitePanel_HPfocused")),
                new Dropdown.OptionData(LanguageManager.GetString("SitePanel_PWfocused")),
                new Dropdown.OptionData(LanguageManager.GetString("SitePanel_Balanchassis")),
                new Dropdown.OptionData(LanguageManager.GetString("SitePanel_Autochassis"))
            }
            );
           
        }
       
    }
    /// <summary>
    /// Redraws the three dropdowns from m_data.rdata.performance.data, where entry 0 is the chassis
    /// and entries 1 and 2 are the first and second shooter. It returns without touching the UI
    /// when there is no client data, no performance data, no successful login, or a robot that is
    /// neither hero nor infantry.
    /// </summary>
    void SetPerformance()
    {
        //显示当前性能
        if (m_data == null)
            return;
        if (m_data.rdata.performance.data == null)
            return;
        if (m_data.LoginStatus != (int)LoginStatusEnum.LOGSTATUS_SUCCESS)
            return;

        if (m_data.rdata.robotType != ROBOT_TYPE.HERO && m_data.rdata.robotType != ROBOT_TYPE.INFANTRY)
            return;
        string attr;
        // In this branch a part still on the initial setting stays editable, while any other
        // stored type locks its dropdown to a single caption naming that type. Example: a stored
        // chassis type of "血量优先" shows the HP-focused label and blocks input.
        if (m_data.GameProgressStatus == 5)//准备阶段只可看不可切换
        {
            // Types arrive Base64-encoded; the decoded text is matched against the fixed type
            // names, and a value matching none of the cases leaves the dropdown as it was.
            attr = UserIDConvertor.GetGB2312FromBase64(m_data.rdata.performance.data[0].性能类型);
            switch (attr)
            {
                case "初始设置":
                    EnableDropDownChassis(Chassis);
                    // A locked dropdown has just one option, so index 0 is the only valid value.
                    Chassis.SetValueWithoutNotify(0);
                    break;
                case "血量优先":
                    LockDropDownChassis(Chassis, LanguageManager.GetString("SitePanel_HPfocused"));
                    Chassis.SetValueWithoutNotify(0);
                    break;
                case "功率优先":
                    LockDropDownChassis(Chassis, LanguageManager.GetString("SitePanel_PWfocused"));
                    Chassis.SetValueWithoutNotify(0);
                    break;
                case "平衡底盘":
                    LockDropDownChassis(Chassis, LanguageManager.GetString("SitePanel_Balanchassis"));
                    Chassis.SetValueWithoutNotify(0);
                    break;
                case "自动底盘":
                    LockDropDownChassis(Chassis, LanguageManager.GetString("SitePanel_Autochassis")    );
                    Chassis.SetValueWithoutNotify(0);
                    break;
            }

            attr = UserIDConvertor.GetGB2312FromBase64(m_data.rdata.performance.data[1].性能类型);
            switch (attr)
            {
                case "初始设置":
                    EnableDropDownShoot(Shoot1);
                    Shoot1.SetValueWithoutNotify(0);
                    break;
                case "爆发优先":
                    LockDropDownShoot(Shoot1, LanguageManager.GetString("SitePanel_Burstfocused"));
                    Shoot1.SetValueWithoutNotify(0);
                    break;
                case "弹速优先":
                    LockDropDownShoot(Shoot1, LanguageManager.GetString("SitePanel_Projectilespeedfocused"));
                    Shoot1.SetValueWithoutNotify(0);
                    break;
                case "冷却优先":
                    LockDropDownShoot(Shoot1, LanguageManager.GetString("SitePanel_Coolingfocused"));
                    Shoot1.SetValueWithoutNotify(0);
                    break;
                case "自动模式":

                    LockDropDownShoot(Shoot1, LanguageManager.GetString("SitePanel_Automaticmode"));
                    Shoot1.SetValueWithoutNotify(0);
                    break;

            }

            // Entry 2 is read only when the robot has an extra shooter; otherwise Shoot2 gets the
            // cannot-set option.
            if (m_data.rdata.robotModule.hasExShooter)
            {
                attr = UserIDConvertor.GetGB2312FromBase64(m_data.rdata.performance.data[2].性能类型);
                switch (attr)
                {
                    case "初始设置":
                        EnableDropDownShoot(Shoot2);
                        Shoot2.SetValueWithoutNotify(0);
                        break;
                    case "爆发优先":
                        LockDropDownShoot(Shoot2, LanguageManager.GetString("SitePanel_Burstfocused"));
                        Shoot2.SetValueWithoutNotify(0);
                        break;
                    case "弹速优先":
                        LockDropDownShoot(Shoot2, LanguageManager.GetString("SitePanel_Projectilespeedfocused"));
                        Shoot2.SetValueWithoutNotify(0);
                        break;
                    case "冷却优先":
                        LockDropDownShoot(Shoot2, LanguageManager.GetString("SitePanel_Coolingfocused"));
                        Shoot2.SetValueWithoutNotify(0);
                        break;
                    case "自动模式":
                        LockDropDownShoot(Shoot2, LanguageManager.GetString("SitePanel_Automaticmode"));
                        Shoot2.SetValueWithoutNotify(0);
                        break;
                }
            }
            else
            {
                DisableDropDown(Shoot2);
            }
        }
        else
        {
            // Outside progress 5, every part stays editable, and the stored type selects its
            // position in the full option list. Example: "功率优先" for the chassis selects index 2,
            // the power option, which is the same index OnChangeChassis maps back to that string.
            attr = UserIDConvertor.GetGB2312FromBase64(m_data.rdata.performance.data[0].性能类型);
            switch (attr)
            {
                case "初始设置":
                    EnableDropDownChassis(Chassis);
                    Chassis.SetValueWithoutNotify(0);
                    break;
                case "血量优先":
                    EnableDropDownChassis(Chassis);
                    Chassis.SetValueWithoutNotify(1);
                    break;
                case "功率优先":
                    EnableDropDownChassis(Chassis);
                    Chassis.SetValueWithoutNotify(2);
                    break;
                case "平衡底盘":
                    EnableDropDownChassis(Chassis);
                    Chassis.SetValueWithoutNotify(3);
                    break;
                case "自动底盘":
                    EnableDropDownChassis(Chassis);
                    Chassis.SetValueWithoutNotify(4);
                    break;
            }

            attr = UserIDConvertor.GetGB2312FromBase64(m_data.rdata.performance.data[1].性能类型);
            switch (attr)
            {
                case "初始设置":
                    EnableDropDownShoot(Shoot1);
                    Shoot1.SetValueWithoutNotify(0);
                    break;
                case "爆发优先":
                    EnableDropDownShoot(Shoot1);
                    Shoot1.SetValueWithoutNotify(1);
                    break;
                case "弹速优先":
                    EnableDropDownShoot(Shoot1);
                    Shoot1.SetValueWithoutNotify(2);
                    break;
                case "冷却优先":
                    EnableDropDownShoot(Shoot1);
                    Shoot1.SetValueWithoutNotify(3);
                    break;
                case "自动模式":
                    EnableDropDownShoot(Shoot1);
                    Shoot1.SetValueWithoutNotify(4);
                    break;
            }

            if (m_data.rdata.robotModule.hasExShooter)
            {
                attr = UserIDConvertor.GetGB2312FromBase64(m_data.rdata.performance.data[2].性能类型);
                switch (attr)
                {
                    case "初始设置":
                        EnableDropDownShoot(Shoot2);
                        Shoot2.SetValueWithoutNotify(0);
                        break;
                    case "爆发优先":
                        EnableDropDownShoot(Shoot2);
                        Shoot2.SetValueWithoutNotify(1);
                        break;
                    case "弹速优先":
                        EnableDropDownShoot(Shoot2);
                        Shoot2.SetValueWithoutNotify(2);
                        break;
                    case "冷却优先":
                        EnableDropDownShoot(Shoot2);
                        Shoot2.SetValueWithoutNotify(3);
                        break;
                    case "自动模式":
                        EnableDropDownShoot(Shoot2);
                        Shoot2.SetValueWithoutNotify(4);
                        break;
                }
            }
            else
            {
                DisableDropDown(Shoot2);
            }
        }
    }
    /// <summary>
    /// Turns the picked Shoot1 index into a type string, in the same order as the shooter option
    /// list, and sends it; an index outside 0–4 keeps the initial setting. The target is "42mm" for
    /// a hero and "17mm" for infantry, with the secondary-weapon flag set to 0.
    /// </summary>
    private void OnChangeShoot1(int arg0)
    {

        if (m_data.rdata.robotType != ROBOT_TYPE.HERO && m_data.rdata.robotType != ROBOT_TYPE.INFANTRY)
        {
            Debuger.LogFormat(DebugLogEnum.GAMESERVICE, "该机器人类型无法设置枪口 机器人类型{0}", m_data.rdata.robotType);
            return;
        }
        string strShoot1Type = "初始设置";
        switch (arg0)
        {
            case 0:
                strShoot1Type = "初始设置";
                Debuger.Log(DebugLogEnum.GAMESERVICE, "[发射机构1设置]" + "  " + "初始设置");
                break;
            case 1:
                strShoot1Type = "爆发优先";
                Debuger.Log(DebugLogEnum.GAMESERVICE, "[发射机构1设置]" + "  " + "爆发优先");
                break;
            case 2:
                strShoot1Type = "弹速优先";
                Debuger.Log(DebugLogEnum.GAMESERVICE, "[发射机构1设置]" + "  " + "弹速优先");
                break;
            case 3:
                strShoot1Type = "冷却优先";
                Debuger.Log(DebugLogEnum.GAMESERVICE, "[发射机构1设置]" + "  " + "冷却优先");
                break;
            case 4:
                strShoot1Type = "自动模式";
                Debuger.Log(DebugLogEnum.GAMESERVICE, "[发射机构1设置]" + "  " + "自动步兵");
                break;
        }
        var pkg = new C2S_性能体系_Req_设置性能类型();
        pkg.clientid = m_data.rdata.robotID;
        pkg.性能类型 =  UserIDConvertor.GetBase64FromStr(strShoot1Type);
        if (m_data.rdata.robotType == ROBOT_TYPE.HERO)
        {
            pkg.目标类型 = UserIDConvertor.GetBase64FromStr("42mm");
        }
        else
        {
            pkg.目标类型 = UserIDConvertor.GetBase64FromStr("17mm");
        }
        pkg.是否设置副武器 = 0;
        // All three change handlers send under this protocol ID; chassis and shooter requests
        // differ only in the struct's target type and flag.
        UINetManager.Instance.SendProto(ProtoDef.C2S_性能体系_Req_设置底盘类型, ProtoManager.StructToBytes(pkg));
    }
    /// <summary>
    /// Same index mapping as Shoot1, but the target is always "17mm" and the flag is 1, which is
    /// what marks this as the second shooter.
    /// </summary>
    private void OnChangeShoot2(int arg0)
    {
        if (m_data.rdata.robotType != ROBOT_TYPE.HERO && m_data.rdata.robotType != ROBOT_TYPE.INFANTRY)
        {
            Debuger.LogFormat(DebugLogEnum.GAMESERVICE, "该机器人类型无法设置枪口 机器人类型{0}", m_data.rdata.robotType);
            return;
        }

        string strShoot2Type = "初始设置";
        switch (arg0)
        {
            case 0:
                strShoot2Type = "初始设置";
                Debuger.Log(DebugLogEnum.GAMESERVICE, "[发射机构2设置]" + "  " + "初始设置");
                break;
            case 1:
                strShoot2Type = "爆发优先";
                Debuger.Log(DebugLogEnum.GAMESERVICE, "[发射机构2设置]" + "  " + "爆发优先");
                break;
            case 2:
                strShoot2Type = "弹速优先";
                Debuger.Log(DebugLogEnum.GAMESERVICE, "[发射机构2设置]" + "  " + "弹速优先");
                break;
            case 3:
                strShoot2Type = "冷却优先";
                Debuger.Log(DebugLogEnum.GAMESERVICE, "[发射机构2设置]" + "  " + "冷却优先");
                break;
            case 4:
                strShoot2Type = "自动模式";
                Debuger.Log(DebugLogEnum.GAMESERVICE, "[发射机构2设置]" + "  " + "自动步兵");
                break;
        }
        var pkg = new C2S_性能体系_Req_设置性能类型();
        pkg.clientid = m_data.rdata.robotID;
        pkg.目标类型 = UserIDConvertor.GetBase64FromStr("17mm");
        pkg.性能类型 = UserIDConvertor.GetBase64FromStr(strShoot2Type);
        pkg.是否设置副武器 = 1;
        UINetManager.Instance.SendProto(ProtoDef.C2S_性能体系_Req_设置底盘类型, ProtoManager.StructToBytes(pkg));
    }

    /// <summary>
    /// Maps the chassis index to a type string and sends it with the robot kind as the target, "英雄"
    /// for a hero and "步兵" for infantry. Example: index 3 gives "平衡底盘".
    /// </summary>
    private void OnChangeChassis(int arg0)
    {
        if (m_data.rdata.robotType != ROBOT_TYPE.HERO && m_data.rdata.robotType != ROBOT_TYPE.INFANTRY)
        {
            Debuger.LogFormat(DebugLogEnum.GAMESERVICE, "该机器人类型无法设置底盘 机器人类型{0}", m_data.rdata.robotType);
            return;
        }
        string strChassisType = "初始设置";
        switch (arg0)
        {
            case 0:
                strChassisType = "初始设置";
                Debuger.Log(DebugLogEnum.GAMESERVICE, "[底盘设置]" + "  " + "初始设置");
                break;
            case 1:
                strChassisType = "血量优先";
                Debuger.Log(DebugLogEnum.GAMESERVICE, "[底盘设置]" + "  " + "血量优先");
                break;
            case 2:
                strChassisType = "功率优先";
                Debuger.Log(DebugLogEnum.GAMESERVICE, "[底盘设置]" + "  " + "功率优先");
                break;
            case 3:
                strChassisType = "平衡底盘";
                Debuger.Log(DebugLogEnum.GAMESERVICE, "[底盘设置]" + "  " + "平衡底盘");
                break;
            case 4:
                strChassisType = "自动底盘";
                Debuger.Log(DebugLogEnum.GAMESERVICE, "[底盘设置]" + "  " + "自动底盘");
                break;
        }
        var pkg = new C2S_性能体系_Req_设置性能类型();
        pkg.clientid = m_data.rdata.robotID;
        pkg.性能类型 = UserIDConvertor.GetBase64FromStr( strChassisType);
        if (m_data.rdata.robotType == ROBOT_TYPE.HERO)
        {
            pkg.目标类型 = UserIDConvertor.GetBase64FromStr( "英雄");
        }
        else
        {
            pkg.目标类型 = UserIDConvertor.GetBase64FromStr( "步兵");
        }
        UINetManager.Instance.SendProto(ProtoDef.C2S_性能体系_Req_设置底盘类型, ProtoManager.StructToBytes(pkg));
    }

    /// <summary>
    /// Runs every frame but changes the UI only when login state, robot type or connection state
    /// changes.
    /// </summary>
    private void Update()
    {
        if (m_data.rdata.robotType == ROBOT_TYPE.HERO || m_data.rdata.robotType == ROBOT_TYPE.INFANTRY)
        {
            // Lost login: grey the labels and replace all three dropdowns with the cannot-set
            // option.
            if (m_active == true && m_data.LoginStatus != (int)LoginStatusEnum.LOGSTATUS_SUCCESS)
            {
                m_active = false;
                ChassisText.color = gray;
                Shoot1Text.color = gray;
                Shoot2Text.color = gray;
                DisableDropDown(Chassis);
                DisableDropDown(Shoot1);
                DisableDropDown(Shoot2);
            }
            // Regained login: restore colors and interactivity, then let SetPerformance rebuild
            // the options from stored data. If SetPerformance returns early, the dropdowns stay
            // interactable with the cannot-set option.
            if (m_active == false && m_data.LoginStatus == (int)LoginStatusEnum.LOGSTATUS_SUCCESS)
            {
                m_active = true;
                ChassisText.color = white;
                Shoot1Text.color = white;
                Shoot2Text.color = white;
                Chassis.interactable = true;
                Shoot1.interactable = true;
                Shoot2.interactable = true;
                SetPerformance();
            }
        }
        else
        {
            // Robots other than hero and infantry get the disabled look once and keep it.
            if (m_active == true)
            {
                m_active = false;
                ChassisText.color = gray;
                Shoot1Text.color = gray;
                Shoot2Text.color = gray;
                DisableDropDown(Chassis);
                DisableDropDown(Shoot1);
                DisableDropDown(Shoot2);
            }

        }

        //机器人连上导播端  请求性能信息
        if (isrobotlogin != m_data.rdata.robotStatus.connState)
        {
            // The new connection state is stored every time, but the panel refreshes only on a
            // change to connected, not on disconnect.
            isrobotlogin = m_data.rdata.robotStatus.connState;
            if (isrobotlogin == true)
            {
                SetPerformance();
            }
        }


    }


    #region Protocol
    //设置性能体系
    //设置返回回包
    void OnSyncPerformance2021Ack(RecvProtoEvent ev)
    {
        // The acknowledgment carries nothing the panel uses; displayed values change only when the
        // data notification arrives.
        S2C_性能体系_Ack_设置性能类型 performance = (S2C_性能体系_Ack_设置性能类型)ev.proto;
        Debuger.Log(DebugLogEnum.GAMESERVICE, "性能设置成功");

    }
    //设置结果回包
    void OnPerformanceSync(RecvProtoEvent ev)
    {
        // Ignores notifications for client ID 0 and for other robots; for this robot it stores the
        // data in robotsData under its ID and redraws.
        S2C_性能体系_Notify_数据 performance = (S2C_性能体系_Notify_数据)ev.proto;
        int clientid = performance.clientid;
        if (clientid == 0)
            return;
        if (clientid != m_data.rdata.robotID)
            return;
        m_data.robotsData[clientid].performance = performance;
        SetPerformance();
    }

    #endregion

    #region 禁用＆启动下拉框
    /// <summary>
    /// The only one of these helpers with a null check; it leaves a single non-selectable
    /// cannot-set option with a grey caption.
    /// </summary>
    public void DisableDropDown(Dropdown dp)
    {
        if (dp == null)
            return;
        dp.ClearOptions();
        dp.AddOptions(new List<Dropdown.OptionData>
        {
            new Dropdown.OptionData(LanguageManager.GetString("SitePanel_CannotSetting"))
        }
        );
        dp.captionText.color = gray;
        dp.interactable = false;
    }
    /// <summary>
    /// Options must stay in the order the index mappings in SetPerformance and OnChangeChassis
    /// expect; a hero gets only the first three.
    /// </summary>
    public void EnableDropDownChassis(Dropdown dp)
    {
        dp.ClearOptions();
        if (m_data.rdata.robotType == ROBOT_TYPE.HERO)
        {
            dp.AddOptions(new List<Dropdown.OptionData>
            {
                new Dropdown.OptionData(LanguageManager.GetString("SitePanel_DefaultSetting")),
                new Dropdown.OptionData(LanguageManager.GetString("SitePanel_HPfocused")),
                new Dropdown.OptionData(LanguageManager.GetString("SitePanel_PWfocused")),

            }
            );
        }
        else
        {
            dp.AddOptions(new List<Dropdown.OptionData>
            {

                new Dropdown.OptionData(LanguageManager.GetString("SitePanel_DefaultSetting")),
                new Dropdown.OptionData(LanguageManager.GetString("SitePanel_HPfocused")),
                new Dropdown.OptionData(LanguageManager.GetString("SitePanel_PWfocused")),
                new Dropdown.OptionData(LanguageManager.GetString("SitePanel_Balanchassis")),
                new Dropdown.OptionData(LanguageManager.GetString("SitePanel_Autochassis"))
            }
            );
        }
        dp.captionText.color = white;
        dp.interactable = true;

    }
    /// <summary>
    /// Shows the given status as the only option and blocks input, keeping the caption white so a
    /// locked choice looks different from a disabled one.
    /// </summary>
    public void LockDropDownChassis(Dropdown dp,string status)
    {
        Debuger.Log(DebugLogEnum.GAMESERVICE, "锁定底盘设置");
        dp.ClearOptions();
        dp.AddOptions(new List<Dropdown.OptionData>
        {

            new Dropdown.OptionData(status)
        }
        );

        dp.captionText.color = white;
        dp.interactable = false;
    }
    /// <summary>
    /// The list depends on the GameObject name: only a hero's dropdown named "Shoot1Op" gets the
    /// three-option list, so renaming that object in the scene changes which options it shows.
    /// </summary>
    public void EnableDropDownShoot(Dropdown dp)
    {
        dp.ClearOptions();
        if (m_data.rdata.robotType == ROBOT_TYPE.HERO && dp.name == "Shoot1Op")
        {
            dp.ClearOptions();
            dp.AddOptions(new List<Dropdown.OptionData>
            {
                new Dropdown.OptionData(LanguageManager.GetString("SitePanel_DefaultSetting")),
                new Dropdown.OptionData(LanguageManager.GetString("SitePanel_Burstfocused")),
                new Dropdown.OptionData(LanguageManager.GetString("SitePanel_Projectilespeedfocused"))

            }
            );
        }
        else
        {
            dp.ClearOptions();
            dp.AddOptions(new List<Dropdown.OptionData>


            {

                new Dropdown.OptionData(LanguageManager.GetString("SitePanel_DefaultSetting")),
                new Dropdown.OptionData(LanguageManager.GetString("SitePanel_Burstfocused")),
                new Dropdown.OptionData(LanguageManager.GetString("SitePanel_Projectilespeedfocused")),
                new Dropdown.OptionData(LanguageManager.GetString("SitePanel_Coolingfocused")), 
                new Dropdown.OptionData(LanguageManager.GetString("SitePanel_Automaticmode"))

            }
            );
        }
        
       
        dp.captionText.color = white;
        dp.interactable = true;
    }
    /// <summary>
    /// Shooter counterpart of LockDropDownChassis: one white caption naming the current type, with
    /// input blocked.
    /// </summary>
    public void LockDropDownShoot(Dropdown dp, string status)
    {
        Debuger.Log(DebugLogEnum.GAMESERVICE, "锁定枪口设置");
        dp.ClearOptions();
        dp.AddOptions(new List<Dropdown.OptionData>
        {

            new Dropdown.OptionData(status)
        }
        );
        dp.captionText.color = white;
        dp.interactable = false;
    }
    #endregion
    /// <summary>
    /// The notifier exists only if Start ran, hence the null check before clearing it.
    /// </summary>
    private void OnDestroy()
    {
        if (notifier != null)
            notifier.Clear();
    }
}
