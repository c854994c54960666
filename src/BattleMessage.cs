/*
 * Shows a short scrolling list of coloured battle messages and keeps it filled from two sources.
 * The first source is network notifications, which a Notifier routes to handlers registered in
 * Start. The second is a poll in Update, which compares each robot module's reported online state
 * with bit flags and posts a line only when a module goes online or offline. Every line passes
 * through AppendMessage, which clones a hidden template and keeps at most QueueSize lines,
 * destroying the oldest first. OnEnable must build the colour map, template and queues before any
 * message is added. Start must fetch ClientDataManager.Instance before Update reads it.
 */
using Assets.Script.Game;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;



/// <summary>
/// A MonoBehaviour singleton; other scripts reach it through Instance, which is set in Awake.
/// </summary>
public class BattleMessage : MonoBehaviour
{
    /// <summary>
    /// These colours are public, so Unity serialises them and inspector values replace these
    /// defaults. They are copied into ColorDict on each OnEnable.
    /// </summary>
    public Color colorYellow = new Color(1f, 0.93333334f, 0.27058825f, 1f);

    public Color colorRed = new Color(1f, 0.27058825f, 0.27058825f, 1f);

    public Color colorGreen = new Color(0.65882355f, 0.99215686f, 0.1764706f, 1f);

    public Color colorMid = new Color(1f, 1f, 1f, 1f);

    /// <summary>
    /// Blue is the only default colour with alpha below 1 (about 0.78), so blue lines render
    /// slightly transparent.
    /// </summary>
    public Color colorBlue = new Color(0.03529412f, 0.27058825f, 0.4627451f, 0.78431374f);

    /// <summary>
    /// Maps each MessageColorType to its colour. AppendMessage indexes it directly, so a type
    /// without an entry would throw KeyNotFoundException; OnEnable adds all five enum values.
    /// </summary>
    private Dictionary<MessageColorType, Color> ColorDict = new Dictionary<MessageColorType, Color>();

    /// <summary>
    /// A hidden child object that is cloned once per message line.
    /// </summary>
    private GameObject TemplateTextBattleMessageItem;

    /// <summary>
    /// The maximum number of visible lines. When a sixth message arrives, the oldest line is
    /// destroyed before the new one is queued.
    /// </summary>
    private static int QueueSize = 5;


    

    /// <summary>
    /// Holds the displayed Text lines, oldest first. OnEnable reuses it if it already exists, so
    /// lines left from an earlier enable can still be destroyed by ClearMessage.
    /// </summary>
    private Queue<Text> messageQueue;

    private CanvasGroup mCanvasGroup;

    /// <summary>
    /// Holds the plain message strings in step with messageQueue; both are enqueued, dequeued and
    /// cleared together.
    /// </summary>
    private Queue<string> strQueue;

    /// <summary>
    /// Owns every event subscription made in Start; OnDestroy clears it.
    /// </summary>
    private Notifier notifier;

    

    private ClientDataManager data;

    /// <summary>
    /// Seconds of logged-in, connected time since the last module poll. GetOffModule and
    /// OnLoginStatus reset it to zero.
    /// </summary>
    private float updateTimeSpan;

    //各模块离在线标志位

    private byte ShooterModuleFlag;

    /// <summary>
    /// Bit i set means armour module i was last seen online. The starting value 15 marks bits 0–3
    /// as online.
    /// </summary>
    private byte ArmorModuleFlag;

    /// <summary>
    /// Each of these single-module flags uses only bit 0, with 1 meaning online. They are handled
    /// through ProcessModuleOffline.
    /// </summary>
    private byte UwbModuleFlag;

    private byte CapModuleFlag;

    private byte PMModuleFlag;

    private byte CameraModuleFlag;

    private byte RFIDModuleFlag;

    private byte LightModuleFlag;



    /// <summary>
    /// Backing field for the Instance property.
    /// </summary>
    private static BattleMessage instance;

    /// <summary>
    /// Seconds since the last overheat tip. A new tip appears only when this value is greater than
    /// TipFixTime; the overpower, overspeed and drone-overspeed timers follow the same rule.
    /// </summary>
    private float overheat_timer;

    private float overpower_timer;

    private float overspeed_timer;

    private float uav_overspeed_timer;

    /// <summary>
    /// The two base timers start at 30 seconds and grow every logged-in frame in
    /// processOverLimitTimer.
    /// </summary>
    private float red_base_be_hited_timer;

    private float blue_base_be_hited_timer;

    public static BattleMessage Instance { get => instance; set => instance = value; }

    private void Awake()
    {
        // Awake runs before OnEnable and Start, so Instance is already set when other scripts'
        // Start methods run. If several copies exist, the last one to wake wins.
        instance = this;
    }

    private void OnEnable()
    {
        // Rebuilt on each enable, so colour changes made in the inspector while the object was
        // disabled take effect.
        ColorDict = new Dictionary<MessageColorType, Color>
        {
            {MessageColorType.Red,colorRed },
            {MessageColorType.Green,colorGreen },
            {MessageColorType.White,colorMid},
            {MessageColorType.Yellow,colorYellow },
            {MessageColorType.Blue,colorBlue },
        };

        // Must run before ClearMessage or AppendMessage, because it locates the template. If the
        // child is missing, Find returns null and the .gameObject access throws.
        UIElementInit();

        // Marks every module as online again after a re-enable, so a module already offline is
        // announced on the first poll.
        InitModuleOfflineFlag();

        // The ?? keeps an existing queue so its old lines can be destroyed just below. The string
        // queue is simply recreated.
        messageQueue = messageQueue ?? new Queue<Text>(QueueSize);

        strQueue = new Queue<string>(QueueSize);

        // Removes any lines left over from a previous enable.
        ClearMessage();

        // The tip timers start at TipFixTime and the base timers at 30 seconds.
        overheat_timer = 5f;
        overpower_timer = 5f;
        overspeed_timer = 5f;

        uav_overspeed_timer = 5f;

        red_base_be_hited_timer = 30f;
        blue_base_be_hited_timer = 30f;
    }

    private void InitModuleOfflineFlag()
    {
        // Bit 1 tracks the hero's large shooter. Bit 0 tracks the first small shooter and bit 2
        // the second, as read in GetOffModule.
        ShooterModuleFlag = 7;// 0000 0111

        ArmorModuleFlag = 15;// 0000 1111

        UwbModuleFlag = 1;

        CapModuleFlag = 1;

        PMModuleFlag = 1;

        CameraModuleFlag = 1;

        RFIDModuleFlag = 1;

        LightModuleFlag = 1;
    }

    private void UIElementInit()
    {
        // The template is hidden so that it never appears or takes a slot in the layout itself.
        TemplateTextBattleMessageItem = transform.Find("TemplateTextBattleMessageItem").gameObject;
        TemplateTextBattleMessageItem.SetActive(false);
        // A CanvasGroup must be on this object; its alpha is forced to 1 so the panel starts fully
        // visible.
        mCanvasGroup = GetComponent<CanvasGroup>();
        mCanvasGroup.alpha = 1f;
    }

    /// <summary>
    /// Clones the template and sets its text and colour, then moves it under this object and
    /// appends it to both queues. It rebuilds the layout immediately so the new line is placed in
    /// the same frame. For example, with five lines shown, a sixth call removes the oldest first,
    /// so the count stays at five.
    /// </summary>
    public void AppendMessage(string message, MessageColorType colorType)
    {
        Debuger.Log(DebugLogEnum.GAMESERVICE, message);

        // The clone is created under the template and then re-parented below. SetParent makes it
        // the last child, so the newest line sits at the end of the layout.
        GameObject newMessage = Instantiate(TemplateTextBattleMessageItem, TemplateTextBattleMessageItem.transform);

        Text textInfo = newMessage.GetComponent<Text>();

        textInfo.text = message;

        textInfo.color = ColorDict[colorType];

        //设置新建item的父物体为当前脚本挂载物体
        textInfo.transform.SetParent(transform);

        //设置其状态
        textInfo.gameObject.SetActive(true);

        // Assumes the template carries an Outline. White lines keep the template's outline colour;
        // any other type gets its own colour at 0.15 alpha. For example, Red gives (1, 0.27, 0.27,
        // 0.15).
        Outline outline = newMessage.GetComponent<Outline>();

        if (colorType != MessageColorType.White)
        {
            outline.effectColor = new Color(ColorDict[colorType].r, ColorDict[colorType].g, ColorDict[colorType].b, 0.15f);
        }

        // The queue is full, so drop the oldest string and destroy its line before adding the new
        // one, keeping both queues the same length.
        if (messageQueue.Count == QueueSize)
        {
            strQueue.Dequeue();

            // Unity's Destroy removes the GameObject at the end of the current frame, not
            // immediately.
            Destroy(messageQueue.Dequeue().gameObject);

            // Needs a VerticalLayoutGroup on this object; a missing one would make this line
            // throw.
            GetComponent<VerticalLayoutGroup>().enabled = true;

        }
        

        messageQueue.Enqueue(textInfo);//文本入队

        strQueue.Enqueue(message);//文本入队

        // Forces the layout to recalculate now, rather than waiting for Unity's next layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());

    }

    /// <summary>
    /// Destroys every tracked line and empties both queues; on an empty queue it does nothing.
    /// </summary>
    private void ClearMessage()
    {
        while (messageQueue.Count != 0)
        {
            Destroy(messageQueue.Dequeue().gameObject);
        }
        strQueue.Clear();
    }

    /// <summary>
    /// Runs before the first Update, which depends on the data field set here. The login-status
    /// event is registered by casting a UI event id to int, next to the protocol ids.
    /// </summary>
    private void Start()
    {
        updateTimeSpan = 0f;
        data = ClientDataManager.Instance;
        notifier = new Notifier(ThreadPool.MainLoop);
        notifier.AddEvent(ProtoDef.WarningAck, OnWarnAck);
        notifier.AddEvent(ProtoDef.RobotDeathNotify, OnRobotDeathNotify);

        notifier.AddEvent(ProtoDef.CurGameProgressAck, OnCurGameProgress);
        notifier.AddEvent(ProtoDef.ShowMessage, OnShowMessage);
        notifier.AddEvent((int)UIEventType.LoginStatus, OnLoginStatus);
        notifier.AddEvent(ProtoDef.S2C_中心增益点_Notify_添加血包, OnAddBloodPack);
        notifier.AddEvent(ProtoDef.S2C_中心增益点_Notify_状态切换, OnCenterPointActivated);
        notifier.AddEvent(ProtoDef.RobotUpgradeNotify, OnRobotUpgradeNotify);

        notifier.AddEvent(ProtoDef.RobotResurgenceNotify, OnRobotResurgence);

        notifier.AddEvent(ProtoDef.S2C_经济系统_Notify_数据, OnCoinConsumption);

        notifier.AddEvent(ProtoDef.HitNotify, OnHitNotify);
    }

    /// <summary>
    /// Reacts only to hits on this client's robot. At most one tip is shown per notification,
    /// checked in the order speed, type 7, heat, and each tip has its own 5-second throttle. For
    /// example, an overspeed tip at t=0 resets its timer; a repeat at t=3 is ignored because 3 ≤ 5,
    /// and one at t=5.1 is shown. The timers only advance while logged in and connected.
    /// </summary>
    private void OnHitNotify(RecvProtoEvent ev)
    {
        HitNotify notify = (HitNotify)ev.proto;
        if (data.rdata.robotID != notify.robot_id)
        {
            return;
        }

        if(notify.hit_type == (int)HitType.SPEED_EXCEED_SHOOTER && overspeed_timer > TipFixTime)
        {
            overspeed_timer = 0f;

            AppendMessage(LanguageManager.GetString("Message_OverSpeedLimit"), MessageColorType.Red);
        }
        else if(notify.hit_type == 7 && overpower_timer > TipFixTime)
        {
            overpower_timer = 0f;

            AppendMessage(LanguageManager.GetString("Message_OverPowerLimit"), MessageColorType.Red);
        }
        else if(notify.hit_type == (int)HitType.HEAT_EXCEED && overheat_timer > TipFixTime)
        {
            overheat_timer = 0f;

            AppendMessage(LanguageManager.GetString("Message_OverHeatLimit"), MessageColorType.Red);
        }

    }

    /// <summary>
    /// Only type 2 notifications are handled, and only when the sending client belongs to this
    /// client's team; the amount comes from money.
    /// </summary>
    private void OnCoinConsumption(RecvProtoEvent ev)
    {
        S2C_经济系统_Notify_数据 notifyData = (S2C_经济系统_Notify_数据)ev.proto;

        if (notifyData.type == 2)
        {//呼叫无人机
            if (Utility.BelongSameTeam_Client(notifyData.clientid, data.ClientUserID))
            {
                AppendMessage($"呼叫空中支援，消耗{notifyData.money}金币", MessageColorType.White);

            }
        }
    }

    /// <summary>
    /// Returns early while the robot is disconnected, so the tip timers and the module polling both
    /// pause until it reconnects.
    /// </summary>
    void Update()
    {

        if (!data.rdata.robotStatus.connState)//机器人处于断开连接状态就返回
        {
            return;
        }

        if (data.LoginStatus == (int)LoginStatusEnum.LOGSTATUS_SUCCESS)
        {
            updateTimeSpan += Time.deltaTime;

            processOverLimitTimer();


            // GetOffModule resets updateTimeSpan, so modules are polled about every 0.3 seconds.
            // At 60 fps that is roughly every 18 frames.
            if (updateTimeSpan >= 0.3f)
            {
                DoUpdate();
            }
        }
    }

    /// <summary>
    /// The minimum number of seconds between repeats of the same over-limit tip. The timers are
    /// compared with a strict &gt;, so exactly 5 seconds is not enough.
    /// </summary>
    private const float TipFixTime = 5f;

    /// <summary>
    /// Adds the frame time to every throttle timer without an upper bound; resetting a timer
    /// happens only where its tip is shown.
    /// </summary>
    private void processOverLimitTimer()
    {
        overheat_timer += Time.deltaTime;
        overpower_timer += Time.deltaTime;
        overspeed_timer += Time.deltaTime;

        uav_overspeed_timer += Time.deltaTime;

        red_base_be_hited_timer += Time.deltaTime;

        blue_base_be_hited_timer += Time.deltaTime;
    }

    private void DoUpdate()
    {
        GetOffModule();

    }

    /// <summary>
    /// A non-robot message is coloured by outlineColor: 1 red, 2 blue, 3 green. Any other value
    /// adds no line. A robot message is turned into a death line through GetDeathMessage.
    /// </summary>
    private void CreateMsgInfo(MessageInfo info)
    {
        if (!info.isRobotMessage)
        {
            //红方
            if (info.outlineColor == 1)
            {
                AppendMessage(info.message, MessageColorType.Red);
            }
            //蓝方
            else if (info.outlineColor == 2)
            {
                AppendMessage(info.message, MessageColorType.Blue);
            }
            //中立
            else if (info.outlineColor == 3)
            {
                AppendMessage(info.message, MessageColorType.Green);
            }
        }

        else
        {
            AppendMessage(GetDeathMessage(info.robotid_death), MessageColorType.Red);
        }
    }

    /// <summary>
    /// Ids 1–11 return 0 and ids 101–111 return 1. Every other id also returns 0; for example, 105
    /// gives 1 and 50 gives 0.
    /// </summary>
    private int GetTeamID(int robotid)
    {
        if (robotid >= 1 && robotid <= 11)
        {
            return 0;
        }
        else if (robotid >= 101 && robotid <= 111)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Shows a line only for a server kill of robot 8 to team-0 clients, or of robot 108 to team-1
    /// clients; any other death adds nothing. The local variable data hides the field of the same
    /// name.
    /// </summary>
    private void OnRobotDeathNotify(RecvProtoEvent ev)
    {
        RobotDeathNotify data = (RobotDeathNotify)ev.proto;
        if(data.robotid_death == 8 && data.deathReason == (int)RobotDeathReason.Death_SERVER_KILL)
        {
            if (ClientDataManager.Instance.ClientTeamID == 0)
            {
                AppendMessage($"飞镖系统因严重违规被罚下", MessageColorType.Red);
            }
        }


        if (data.robotid_death == 108 && data.deathReason == (int)RobotDeathReason.Death_SERVER_KILL)
        {
            if (ClientDataManager.Instance.ClientTeamID == 1)
            {
                AppendMessage($"飞镖系统因严重违规被罚下", MessageColorType.Red);
            }
        }
    }

    /// <summary>
    /// The camp comes from GetTeamID and the type from robotsData[robotid].robotType. A type that
    /// matches none of the branches keeps the first label assigned.
    /// </summary>
    private string GetDeathMessage(int robotid)
    {
        string camp = "红方";
        if (GetTeamID(robotid) == 1)
        {
            camp = "蓝方";
        }

        string robotType = "步兵";
        if (data.robotsData[robotid].robotType == (int)RobotType.Robot_HERO)
        {
            robotType = "英雄";
        }
        else if (data.robotsData[robotid].robotType == (int)RobotType.Robot_SENTRY)
        {
            robotType = "哨兵机器人";
        }
        else if (data.robotsData[robotid].robotType == (int)RobotType.Robot_ENGINEER)
        {
            robotType = "工程";
        }
        else if (data.robotsData[robotid].robotType == (int)RobotType.Robot_OUTPOST)
        {
            robotType = "前哨站";
        }
        else if (data.robotsData[robotid].robotType == (int)RobotType.Robot_UAV)
        {
            robotType = "空中机器人";
        }

        return $"{camp}{robotType}阵亡";
    }


    /// <summary>
    /// Ignores warnings meant for other robots. Only leftcredit values 4 and 2 produce a line; any
    /// other value returns without output. The same texts are used in the S0_WarningCretNofty case
    /// of OnShowMessage.
    /// </summary>
    private void OnWarnAck(RecvProtoEvent ev)
    {
        WarningNotify notify = (WarningNotify)ev.proto;

        if (data.rdata.robotID != notify.robotID)
        {
            return;
        }

        string message = "";
        if (notify.leftcredit == 4)
        {
            message = "注意，违规记分已达4分，违规记分达8分则罚下机器人";
        }
        else if (notify.leftcredit == 2)
        {
            message = "注意，违规记分已达6分，再收到警告则罚下机器人";
        }
        else
        {
            return;
        }
        AppendMessage(message, MessageColorType.Red);
    }

    /// <summary>
    /// Compares the revived robot's team with this client's robot's team to choose the wording and
    /// colour. The number shown drops 100 from ids above 100; for example, 103 and 3 both show as
    /// 3.
    /// </summary>
    private void OnRobotResurgence(RecvProtoEvent ev)
    {
        RobotResurgenceNotify resurgenceNotify = (RobotResurgenceNotify)ev.proto;
        if (Utility.GetTeamByRobotId(resurgenceNotify.robotId) == Utility.GetTeamByRobotId(data.rdata.robotID))
        {
            AppendMessage(
                string.Format(LanguageManager.GetString("Message_OurRobotRevived"),
                resurgenceNotify.robotId > 100 ? resurgenceNotify.robotId - 100 : resurgenceNotify.robotId)
                , MessageColorType.Green);
        }
        else
        {
            AppendMessage(
                string.Format(LanguageManager.GetString("Message_EnemyRobotRevived"),
                resurgenceNotify.robotId > 100 ? resurgenceNotify.robotId - 100 : resurgenceNotify.robotId)
                , MessageColorType.Red);
        }
    }

    /// <summary>
    /// Clears all lines at BattleBegin_3, BattleBegin_2 and GameEnd. At BattleBegin_3 it also
    /// checks the performance setup and resets the module flags. The local data hides the field.
    /// </summary>
    private void OnCurGameProgress(RecvProtoEvent ev)
    {
        CurrentProgress data = (CurrentProgress)ev.proto;

        int gameProgress = data.curProgress;

        //开局及时清空所有消息
        if (gameProgress == (int)GameState.BattleBegin_3 || gameProgress == (int)GameState.BattleBegin_2 || gameProgress == (int)GameState.GameEnd)
        {
            ClearMessage();
        }


        if (data.curProgress == (int)GameState.BattleBegin_3)//开赛前才弹；
        {

            // The setup reminder is shown only to HERO and INFANTRY robots, and only when
            // performance data exists.
            if (ClientDataManager.Instance.rdata.robotType != (int)RobotType.HERO && ClientDataManager.Instance.rdata.robotType != (int)RobotType.INFANTRY)
            {
                return;
            }

            if (ClientDataManager.Instance.rdata.performance.data == null)
            {
                return;
            }

            // Entries 0 and 1 are read as soon as the data is non-null. Each is Base64-decoded
            // through GetGB2312FromBase64 and compared with a fixed label, and either one matching
            // shows the reminder. Entry 2 is checked only when hasExShooter is set.
            if ((UserIDConvertor.GetGB2312FromBase64(ClientDataManager.Instance.rdata.performance.data[0].性能类型) == "初始设置" || (UserIDConvertor.GetGB2312FromBase64(ClientDataManager.Instance.rdata.performance.data[1].性能类型) == "初始设置")))
            {             

                AppendMessage(LanguageManager.GetString("Message_PerformanceSetTip"), MessageColorType.Red);

            }
            else if (ClientDataManager.Instance.rdata.robotModule.hasExShooter && UserIDConvertor.GetGB2312FromBase64(ClientDataManager.Instance.rdata.performance.data[2].性能类型) == "初始设置")//如果没有外置副枪，则无须判断性能类型3
            {
                AppendMessage(LanguageManager.GetString("Message_PerformanceSetTip"), MessageColorType.Red);
            }
        }

        if (gameProgress == (int)GameState.BattleBegin_3)
        {
            // Runs after any clear at BattleBegin_3, so module status is announced again from the
            // assumed-online state.
            InitModuleOfflineFlag();
        }
    }

    /// <summary>
    /// Accepts messages for this client's team or with teamid 255; every client passes the 255
    /// test. The payload is read as GB2312 bytes, stripped of trailing NULs, Base64-decoded,
    /// trimmed again and split on commas. Each case reads fields with int.Parse, which throws
    /// FormatException on non-numeric text. A missing field throws IndexOutOfRangeException.
    /// </summary>
    private void OnShowMessage(RecvProtoEvent ev)
    {
        ShowMessage data = (ShowMessage)ev.proto;

        if (data.teamid != ClientDataManager.Instance.ClientTeamID && data.teamid != 255)
        {
            return;
        }

        string msg_params = System.Text.Encoding.GetEncoding("gb2312").GetString(data.msg_params);

        msg_params = UserIDConvertor.GetGB2312FromBase64(msg_params.TrimEnd('\0'));

        msg_params = msg_params.TrimEnd('\0');

        string[] splitStrs = msg_params.Split(',');

        MarqueeType marqueeType = (MarqueeType)data.msg_enum;

        switch (marqueeType)
        {

            // Field 0 is a time with '.' turned into ':', so "3.00" becomes "3:00". Field 1 is the
            // amount.
            case MarqueeType.AddGoldAuto://S0阶段开始：时间点-数量

                AppendMessage(string.Format(LanguageManager.GetString("Message_AddGoldAuto"), splitStrs[0].Replace(".", ":"), splitStrs[1]), MessageColorType.White);

                break;

            // Fields are robot id, amount and cost. No line is shown when the robot name lookup
            // returns an empty string.
            case MarqueeType.ExchangeBullet://机器人号-子弹量-花费金币

                {
                    string robotname = Utility.GetRobotNameFromRobotID(int.Parse(splitStrs[0]));

                    if (robotname != "")
                    {
                        AppendMessage(string.Format(LanguageManager.GetString("Message_ExchageBullet"), robotname, splitStrs[1], splitStrs[2]), MessageColorType.White);

                    }
                    break;
                }


            // Adds no line here; the attacker and defender ids are passed to BattlePanel.Instance.
            case MarqueeType.beHitedByMissile://ATTACK方号码-Defender方号码

                int attackerId = int.Parse(splitStrs[0]);

                int defenderId = int.Parse(splitStrs[1]);

                BattlePanel.Instance.OnMissleHitNotify(attackerId, defenderId);

                break;


            case MarqueeType.S0_ReleaseOre://s0阶段，矿物释放//矿物编号

                int OreId = int.Parse(splitStrs[0]);

                AppendMessage(string.Format("{0}号矿石已释放", OreId), MessageColorType.White);

                break;

            // Fields are team, reason code and gold amount, and only this client's team is
            // reported. Reasons 3 and 4 show fixed amounts in their text without using goldcount.
            // For reason 12 the sign picks the colour: 50 shows as "+50" in green, and -20 as
            // "-20" in red.
            case MarqueeType.S0_AddTeamGoldByReason:
                int teamid = int.Parse(splitStrs[0]);//增加金币阵营
                int reason = int.Parse(splitStrs[1]);//原因 3兑换金矿石 4兑换银矿石 11英雄狙击 12基地生命躯体血量 13攻破前哨站
                int goldcount = int.Parse(splitStrs[2]);//增加的金币数
                if (reason == 11 && teamid == ClientDataManager.Instance.ClientTeamID)
                {
                    AppendMessage(string.Format("英雄机器人在狙击点发射弹丸，获得{0}金币", goldcount), MessageColorType.Green);
                }
                if (reason == 3 && teamid == ClientDataManager.Instance.ClientTeamID)
                {
                    if (teamid == 0)
                    {
                        AppendMessage(string.Format("红方成功兑换金矿石，获得300金币"), MessageColorType.Green);
                    }
                    else
                    {
                        AppendMessage(string.Format("蓝方成功兑换金矿石，获得300金币"), MessageColorType.Green);
                    }
                }
                if (reason == 4 && teamid == ClientDataManager.Instance.ClientTeamID)
                {
                    if (teamid == 0)
                    {
                        AppendMessage(string.Format("红方成功兑换银矿石，获得100金币"), MessageColorType.Green);
                    }
                    else
                    {
                        AppendMessage(string.Format("蓝方成功兑换银矿石，获得100金币"), MessageColorType.Green);
                    }
                }
                if (teamid == ClientDataManager.Instance.ClientTeamID && reason == 12)
                {
                    if (goldcount >= 0)
                        AppendMessage(string.Format("受技术方案得分影响，初始金币{0}", "+" + goldcount), MessageColorType.Green);
                    else
                        AppendMessage(string.Format("受技术方案得分影响，初始金币{0}", goldcount), MessageColorType.Red);
                }
                if (teamid == ClientDataManager.Instance.ClientTeamID && reason == 13)
                {
                    AppendMessage(string.Format("获得攻击对方前哨站奖励100金币"), MessageColorType.Green);
                }
                break;

            // Team 0 and team 1 each have a message; any other value adds nothing.
            case MarqueeType.S0_OpenSilo://s0阶段，闸门打开
                int teamid_silo = int.Parse(splitStrs[0]);//阵营号

                if (teamid_silo == 0)
                {
                    AppendMessage(string.Format("红方飞镖闸门开启"), MessageColorType.White);

                }
                else if (teamid_silo == 1)
                {
                    AppendMessage(string.Format("蓝方飞镖闸门开启"), MessageColorType.White);
                }

                break;

            // Uses return rather than break for other robots; since nothing follows the switch,
            // the effect is the same.
            case MarqueeType.S0_WarningCretNofty:

                int robotid_cret = int.Parse(splitStrs[0]);
                int leftcredit_cret = int.Parse(splitStrs[1]);

                if (robotid_cret != ClientDataManager.Instance.rdata.robotID)
                {
                    return;
                }

                if (leftcredit_cret == 4)
                {
                    AppendMessage($"注意，违规记分已达4分，违规记分达8分则罚下机器人", MessageColorType.Red);
                }
                else if (leftcredit_cret == 2)
                {
                    AppendMessage($"注意，违规记分已达6分，再收到警告则罚下机器人", MessageColorType.Red);
                }

                break;
            // The level comes from field 1; only this client's robot is reported, with the same
            // text as OnRobotUpgradeNotify.
            case MarqueeType.S0_RobotUpgrade:
                int robotid_upgrade = int.Parse(splitStrs[0]);
                int lv_upgrade = int.Parse(splitStrs[1]);

                if (robotid_upgrade != ClientDataManager.Instance.rdata.robotID)
                {
                    return;
                }

                AppendMessage(string.Format(LanguageManager.GetString("Message_RobotUpgraded"), lv_upgrade), MessageColorType.Green);


                break;
            // Team 0 gets a local line plus a blue centre banner, and team 1 gets the reverse
            // colours.
            case MarqueeType.S0_BaseGet42mmDenfenceBuff:
                int teamId = int.Parse(splitStrs[0]);
                if (teamId == 0)//红方基地获得buff
                {
                    AppendMessage("红方基地获得10秒的42mm弹丸100%防御增益", MessageColorType.White);
                    MessageCenter.ShowMiddleBlue(string.Format(LanguageManager.GetString("Message_BlueSnipeBase")));
                }
                else if (teamId == 1)
                {
                    AppendMessage("蓝方基地获得10秒的42mm弹丸100%防御增益", MessageColorType.White);
                    MessageCenter.ShowMiddleRed(string.Format(LanguageManager.GetString("Message_RedSnipeBase")));
                }
                break;
            // Shows only a centre banner, coloured by team, with the count from field 1.
            case MarqueeType.S0_RuneRoundNofitfy:
                int round_teamid = int.Parse(splitStrs[0]);
                int round_count = int.Parse(splitStrs[1]);
                if (round_teamid == 0)
                {
                    MessageCenter.ShowMiddleRed(string.Format("红方点亮支架*{0}，获得攻击力增益", round_count));
                }
                else if (round_teamid == 1)
                {
                    MessageCenter.ShowMiddleBlue(string.Format("蓝方点亮支架*{0}，获得攻击力增益", round_count));
                }
                break;

            // Reported only for robot ids 7 or 107 on the client's own team.
            case MarqueeType.S0_GuardBulletExhausted:
                int robotId_shootAllBullet = int.Parse(splitStrs[0]);
                if ((robotId_shootAllBullet == 7 || robotId_shootAllBullet == 107) && Utility.BelongSameTeam(robotId_shootAllBullet, ClientDataManager.Instance.rdata.robotID))
                {
                    AppendMessage(string.Format(LanguageManager.GetString("Message_SentryOutProjectiles")), MessageColorType.Red);
                }
                break;
            // Fields are robot id, bullets added and total cost. Only same-team robots with a
            // non-empty name are reported.
            case MarqueeType.S0_AutoRobotUseBullets:
                int autoRobotId_addBullets = int.Parse(splitStrs[0]);
                int addBullets_autoRobot = int.Parse(splitStrs[1]);
                int addBullets_costNum = int.Parse(splitStrs[2]);
                if (Utility.BelongSameTeam(autoRobotId_addBullets, ClientDataManager.Instance.rdata.robotID))
                {
                    string AutoRobotName = Utility.GetRobotNameFromRobotID(autoRobotId_addBullets);
                    if (AutoRobotName != "")
                    {
                        AppendMessage($"{AutoRobotName}号自动步兵新增消耗{addBullets_autoRobot}弹丸，累计消耗{addBullets_costNum}金币", MessageColorType.White);
                    }
                }
                break;


            // Limited to this client's team and throttled by uav_overspeed_timer, the same way as
            // the hit tips.
            case MarqueeType.S0_UavOverSpeed:
                int uav_robotId_overspeed = int.Parse(splitStrs[0]);

                if (!Utility.BelongSameTeam(uav_robotId_overspeed, ClientDataManager.Instance.rdata.robotID))
                {
                    return;
                }

                if (uav_overspeed_timer <= TipFixTime)
                {
                    return;
                }

                uav_overspeed_timer = 0f;

                AppendMessage($"无人机发动空中支援期间枪口超射速", MessageColorType.Red);
                break;
            // Action 0 shows the chassis-off text in red; any other action shows the restored text
            // in green.
            case MarqueeType.S0_GuardChassisPowerOff:
                int robotId_guard = int.Parse(splitStrs[0]);
                int action_guard = int.Parse(splitStrs[1]);
                if (!Utility.BelongSameTeam(robotId_guard, ClientDataManager.Instance.rdata.robotID))
                {
                    return;
                }
                if (action_guard == 0)
                {
                    AppendMessage(string.Format(LanguageManager.GetString("Message_SentryChassisOff")), MessageColorType.Red);

                }
                else//恢复底盘供电
                {
                    AppendMessage(string.Format(LanguageManager.GetString("Message_SentryChassisUp")), MessageColorType.Green);

                }
                break;
            case MarqueeType.S0_GuardDuCengClient://哨兵机器人出框，敌方前哨站装甲开始旋转时会弹此提醒
                int coin_gain = int.Parse(splitStrs[0]);
                // The banner colour comes from the message's own teamid, here in the local data
                // rather than the client's team. Nothing is shown unless coin_gain is positive.
                if (data.teamid == 0)
                {
                    if (coin_gain > 0)
                    {
                        MessageCenter.ShowMiddleRed(string.Format("敌方前哨站装甲旋转期间我方共获得{0}金币", coin_gain));
                    }
                }
                else if (data.teamid == 1)
                {
                    if (coin_gain > 0)
                    {
                        MessageCenter.ShowMiddleBlue(string.Format("敌方前哨站装甲旋转期间我方共获得{0}金币", coin_gain));
                    }
                }
                break;
            // Shows only a centre banner; team 1 gets blue, team 0 red, and any other value
            // nothing.
            case MarqueeType.S0_LostVirtualShield:
                int teamId_shield = int.Parse(splitStrs[0]);
                if (teamId_shield == 1)
                {
                    MessageCenter.ShowMiddleBlue(LanguageManager.GetString("Message_BlueBaseShiledLose"));
                }
                else if (teamId_shield == 0)
                {
                    MessageCenter.ShowMiddleRed(LanguageManager.GetString("Message_RedBaseShiledLose"));
                }
                break;
            // Only warning counts 2 and 3 for this client's robot produce a line.
            case MarqueeType.S0_WarningCount://服务器发送的信息中不含黄牌的连续判罚次数，故客户端自己判断，收到一次黄牌处罚就给予红色文本提醒
                int robotid_YC = int.Parse(splitStrs[0]);
                int warningCount_YC = int.Parse(splitStrs[1]);
                if (robotid_YC == ClientDataManager.Instance.rdata.robotID)
                {
                    if (warningCount_YC == 2)
                    {
                        AppendMessage(string.Format(LanguageManager.GetString("Message_2YellowCardsInfo")), MessageColorType.Red);
                    }
                    else if (warningCount_YC == 3)
                    {
                        AppendMessage(string.Format(LanguageManager.GetString("Message_3YellowCardsInfo")), MessageColorType.Red);
                    }
                }
                break;
            // ourGuardId is 7 for team 0 and 107 otherwise. State 1 is green for our robot and red
            // for the enemy's; state 0 swaps the colours.
            case MarqueeType.S0_GuardGainPoint:
                int robotId_GetPoint = int.Parse(splitStrs[0]);
                int state_GetPoint = int.Parse(splitStrs[1]);
                if (robotId_GetPoint == 7 || robotId_GetPoint == 107)
                {
                    int ourGuardId = ClientDataManager.Instance.ClientTeamID == 0 ? 7 : 107;
                    if (robotId_GetPoint == ourGuardId)
                    {
                        if (state_GetPoint == 1)
                        {
                            AppendMessage(string.Format(LanguageManager.GetString("Message_OurSentryOccupied")), MessageColorType.Green);
                        }
                        else if (state_GetPoint == 0)
                        {
                            AppendMessage(string.Format(LanguageManager.GetString("Message_OurSentryLeft")), MessageColorType.Red);
                        }
                    }
                    else
                    {
                        if (state_GetPoint == 1)
                        {
                            AppendMessage(string.Format(LanguageManager.GetString("Message_EnemySentryOccupied")), MessageColorType.Red);
                        }
                        else if (state_GetPoint == 0)
                        {
                            AppendMessage(string.Format(LanguageManager.GetString("Message_EnemySentryLeft")), MessageColorType.Green);
                        }
                    }
                }
                break;
            // Shows the same text as OnCenterPointActivated when field 0 is 1.
            case MarqueeType.S0_GainPointState:
                if (int.Parse(splitStrs[0]) == 1)
                {
                    AppendMessage(LanguageManager.GetString("Message_CentralBuffPointOn"), MessageColorType.White);
                }
                break;
            default:

                break;
        }
    }

    /// <summary>
    /// Every login status resets the poll timer and clears the list. Only the success text also
    /// resets the shooter and armour flags; the other single-module flags keep their values.
    /// </summary>
    private void OnLoginStatus(UILoginStatusEvent ev)
    {
        updateTimeSpan = 0.0f;
        ClearMessage();

        if (ev.msg == "登录成功")
        {
            ShooterModuleFlag = 7;// 0000 0111

            ArmorModuleFlag = 15;// 0000 1111

            //一定要清除消息队列，以防断线时保留大量消息
        }
    }

    /// <summary>
    /// 添加血包增益事件处理
    /// </summary>
    /// <param name="ev"></param>
    private void OnAddBloodPack(RecvProtoEvent ev)
    {
        // The client's own team gets the green text; any other teamid gets the red one.
        S2C_中心增益点_Notify_添加血包 data = (S2C_中心增益点_Notify_添加血包)ev.proto;

        if (data.teamid == ClientDataManager.Instance.ClientTeamID)
        {
            AppendMessage(LanguageManager.GetString("Message_WeGainHP"), MessageColorType.Green);
        }
        else
        {
            AppendMessage(LanguageManager.GetString("Message_EnemyGainHP"), MessageColorType.Red);
        }

    }

    /// <summary>
    /// OnCenterPointActivated
    /// </summary>
    /// 中心增益点启动提示
    /// <param name="ev"></param>
    private void OnCenterPointActivated(RecvProtoEvent ev)
    {
        // Only state 1 shows a line; every other state is ignored.
        S2C_中心增益点_Notify_状态切换 data = (S2C_中心增益点_Notify_状态切换)ev.proto;

        if (data.state == 1)
        {
            AppendMessage(LanguageManager.GetString("Message_CentralBuffPointOn"), MessageColorType.White);
        }
    }

    /// <summary>
    /// Reported only for this client's robot, using the level from curLevel.
    /// </summary>
    private void OnRobotUpgradeNotify(RecvProtoEvent ev)
    {
        RobotUpgradeNotify data = (RobotUpgradeNotify)ev.proto;

        if (data.robotId == ClientDataManager.Instance.rdata.robotID)
        {
            AppendMessage(string.Format(LanguageManager.GetString("Message_RobotUpgraded"), data.curLevel), MessageColorType.Green);
        }
    }

    /// <summary>
    /// Detects edges: a line appears only when a module's reported state differs from its stored
    /// bit, and then the bit is updated. Steady states stay silent. For example, with
    /// ArmorModuleFlag = 15 and strike[2] false, the flag becomes 11 and an offline line for module
    /// 2 appears. When strike[2] later turns true, the flag becomes 11 | 4 = 15 and a reconnect
    /// line appears.
    /// </summary>
    private void GetOffModule()
    {
        updateTimeSpan = 0.0f;

        string message;

        bool result;
        bool check;
        for (int i = 0; i < ClientDataManager.Instance.rdata.robotModule.strikeNum; i++)
        {
            check = (ArmorModuleFlag & (1 << i)) == 0;

            result = ClientDataManager.Instance.rdata.robotModule.strike[i];

            if (result && check)
            {
                ArmorModuleFlag = (byte)(ArmorModuleFlag | (1 << i));

                message = string.Format(LanguageManager.GetString("Message_ArmorModuleConnection"), i);

                AppendMessage(message, MessageColorType.Green);
            }
            else if (!result && !check)
            {
                Debuger.Log(DebugLogEnum.GAMESERVICE, "模块" + i + "离线前：" + ArmorModuleFlag);

                // Subtracting equals clearing the bit here, because this branch runs only when the
                // bit is set.
                ArmorModuleFlag = (byte)(ArmorModuleFlag - (1 << i));

                Debuger.Log(DebugLogEnum.GAMESERVICE, "模块" + i + "离线后：" + ArmorModuleFlag);

                message = string.Format(LanguageManager.GetString("Message_ArmorModuleOffline"), i);

                AppendMessage(message, MessageColorType.Red);
            }
        }

        // For heroes, bit 1 (the large shooter) is reported as position 1, and bit 0 (the extra
        // shooter) as position 2. Other robots report bit 0 as position 1, and bit 2 as position 2
        // only when exactly two small shooters are detected.
        if (ClientDataManager.Instance.rdata.robotType == (int)RobotType.HERO)
        {
            //大弹丸
            check = (ShooterModuleFlag & (1 << 1)) == 0;

            result = ClientDataManager.Instance.rdata.robotModule.bigShooterDetect;

            ProcessShooterModule(result, check, 1, 1);

            //小弹丸

            if (ClientDataManager.Instance.rdata.robotModule.hasExShooter)
            {
                //40mm弹丸

                check = (ShooterModuleFlag & (1 << 0)) == 0;

                result = ClientDataManager.Instance.rdata.robotModule.smallShooterDetect[0];

                ProcessShooterModule(result, check, 2, 0);
            }

        }
        else
        {
            //42mm弹丸
            if (ClientDataManager.Instance.rdata.robotModule.smallShooterDetectNum >= 1)
            {
                check = (ShooterModuleFlag & (1 << 0)) == 0;

                result = ClientDataManager.Instance.rdata.robotModule.smallShooterDetect[0];

                ProcessShooterModule(result, check, 1, 0);
            }

            //17mm弹丸
            if (ClientDataManager.Instance.rdata.robotModule.smallShooterDetectNum == 2)
            {
                check = (ShooterModuleFlag & (1 << 2)) == 0;

                result = ClientDataManager.Instance.rdata.robotModule.smallShooterDetect[1];

                ProcessShooterModule(result, check, 2, 2);
            }
        }

        // Each remaining module passes its count, which ProcessModuleOffline requires to be 1. The
        // power module always passes 1, and RFID and light pass only their first entry.
        ProcessModuleOffline(ref UwbModuleFlag, ClientDataManager.Instance.rdata.robotModule.uwb, "UWB", ClientDataManager.Instance.rdata.robotModule.uwbNum);

        ProcessModuleOffline(ref CapModuleFlag, ClientDataManager.Instance.rdata.robotModule.cap, LanguageManager.GetString("Message_CapacitorModule"), ClientDataManager.Instance.rdata.robotModule.capNum);

        ProcessModuleOffline(ref CameraModuleFlag, ClientDataManager.Instance.rdata.robotModule.camera, LanguageManager.GetString("Message_VideoTransmissionModule"), ClientDataManager.Instance.rdata.robotModule.cameraNum);

        ProcessModuleOffline(ref PMModuleFlag, ClientDataManager.Instance.rdata.robotModule.powerModule, LanguageManager.GetString("Message_PowerManagementModule"), 1);

        ProcessModuleOffline(ref RFIDModuleFlag, ClientDataManager.Instance.rdata.robotModule.rfid[0], "RFID", ClientDataManager.Instance.rdata.robotModule.rfidNum);

        ProcessModuleOffline(ref LightModuleFlag, ClientDataManager.Instance.rdata.robotModule.blood[0], LanguageManager.GetString("Message_LightModule"), ClientDataManager.Instance.rdata.robotModule.bloodNum);
    }

    /// <summary>
    /// pos is the number shown in the message and bit is the flag bit. The caller computes check
    /// from that same bit, so the two must match.
    /// </summary>
    private void ProcessShooterModule(bool result, bool check, int pos, int bit)
    {
        string message;

        if (result && check)
        {
            Debuger.Log(DebugLogEnum.GAMESERVICE, "机器人射速模块" + pos + "上线前：" + ShooterModuleFlag);

            ShooterModuleFlag = (byte)(ShooterModuleFlag | (1 << bit));

            Debuger.Log(DebugLogEnum.GAMESERVICE, "机器人射速模块" + pos + "上线后：" + ShooterModuleFlag);

            message = string.Format(LanguageManager.GetString("Message_SpeedModuleConnection"), pos);


            AppendMessage(message, MessageColorType.Green);
        }

        else if (!result && !check)
        {
            Debuger.Log(DebugLogEnum.GAMESERVICE, "机器人射速模块" + pos + "离线前：" + ShooterModuleFlag);

            ShooterModuleFlag = (byte)(ShooterModuleFlag - (1 << bit));

            Debuger.Log(DebugLogEnum.GAMESERVICE, "机器人射速模块" + pos + "离线后：" + ShooterModuleFlag);

            message = string.Format(LanguageManager.GetString("Message_SpeedModuleOffline"), pos);

            AppendMessage(message, MessageColorType.Red);
        }
    }
    /// <summary>
    /// Applies the same edge logic to UWB with fixed texts, only when uwbNum is 1, and sets the
    /// whole flag to 1 or 0.
    /// </summary>
    private void ProcessUWBModule()
    {
        if (ClientDataManager.Instance.rdata.robotModule.uwbNum == 1)
        {
            string message;

            bool check = (UwbModuleFlag & 0x1) == 0;

            if (check && ClientDataManager.Instance.rdata.robotModule.uwb)
            {
                Debuger.Log(DebugLogEnum.GAMESERVICE, "机器人UWB模块上线前：" + UwbModuleFlag);

                UwbModuleFlag = 1;

                Debuger.Log(DebugLogEnum.GAMESERVICE, "机器人UWB模块上线后：" + UwbModuleFlag);

                message = "机器人UWB模块恢复连接";

                AppendMessage(message, MessageColorType.Green);
            }

            else if (!check && !ClientDataManager.Instance.rdata.robotModule.uwb)
            {
                Debuger.Log(DebugLogEnum.GAMESERVICE, "机器人UWB模块离线前：" + UwbModuleFlag);

                UwbModuleFlag = 0;

                Debuger.Log(DebugLogEnum.GAMESERVICE, "机器人UWB模块离线后：" + UwbModuleFlag);

                message = "机器人UWB模块离线";

                AppendMessage(message, MessageColorType.Red);
            }
        }

    }

    /// <summary>
    /// Applies the same edge logic to the capacitor flag with fixed texts, without checking a
    /// module count.
    /// </summary>
    private void ProcessCAPModule()
    {

        string message;

        bool check = (CapModuleFlag & 0x1) == 0;

        if (check && ClientDataManager.Instance.rdata.robotModule.cap)
        {
            Debuger.Log(DebugLogEnum.GAMESERVICE, "机器人CAP模块上线前：" + CapModuleFlag);

            CapModuleFlag = 1;

            Debuger.Log(DebugLogEnum.GAMESERVICE, "机器人CAP模块上线后：" + CapModuleFlag);

            message = "机器人CAP模块恢复连接";

            AppendMessage(message, MessageColorType.Green);
        }

        else if (!check && !ClientDataManager.Instance.rdata.robotModule.cap)
        {
            Debuger.Log(DebugLogEnum.GAMESERVICE, "机器人CAP模块离线前：" + CapModuleFlag);

            CapModuleFlag = 0;

            Debuger.Log(DebugLogEnum.GAMESERVICE, "机器人CAP模块离线后：" + CapModuleFlag);

            message = "机器人CAP模块离线";

            AppendMessage(message, MessageColorType.Red);
        }

    }

    /// <summary>
    /// ref lets this update the caller's field directly. Any count other than 1, including 0,
    /// leaves the flag unchanged and adds no line. name is inserted into the localised text.
    /// </summary>
    private void ProcessModuleOffline(ref byte flag, bool isonline, string name, int num)
    {
        if (num == 1)
        {
            string message;

            bool check = (flag & 0x1) == 0;

            if (check && isonline)
            {
                flag = 1;

                message = string.Format(LanguageManager.GetString("Message_RobotModuleConnection"), name);

                AppendMessage(message, MessageColorType.Green);
            }

            else if (!check && !isonline)
            {
                flag = 0;

                message = string.Format(LanguageManager.GetString("Message_RobotModuleOffline"), name);

                AppendMessage(message, MessageColorType.Red);
            }
        }

    }

    void OnDestroy()
    {
        // The notifier is null when Start never ran. Clearing it ends the subscriptions made in
        // Start.
        if (notifier != null)
        {
            notifier.Clear();
        }
    }

    /// <summary>
    /// Values run from 0 to 4 in declaration order; each value must have an entry in ColorDict
    /// before AppendMessage uses it.
    /// </summary>
    public enum MessageColorType
    {
        Yellow,
        Red,
        Blue,
        Green,
        White,
    }
};
