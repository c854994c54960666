/*
 * Drives the in-match HUD of a robot client. It builds the widgets once, subscribes handlers to
 * server protocol messages, and polls the keyboard and several timers every frame. Most handlers
 * copy packet fields into the shared ClientDataManager (m_data), which Update and the created
 * widgets read back. Other handlers create, destroy or toggle widgets, so several widget fields
 * can become null, and code that touches those fields checks first. A heartbeat timer, reset by
 * server-sync and heartbeat-ack packets, logs the client out after three seconds of silence. Start
 * creates the widgets before it registers the handlers, so every handler finds them in place.
 */
using System;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Component that owns the battle HUD. Instance is assigned in Start, so other code can reach the
/// most recently started panel through BattlePanel.Instance.
/// </summary>
public class BattlePanel : MonoBehaviour
{
    /// <summary>
    /// Parent for the always-on HUD widgets and for widgets created later at runtime, such as the
    /// silo item, status bars, rune items and missile tips.
    /// </summary>
    public Transform panel_0;
    /// <summary>
    /// Parent for the overlay panels (help, settings, map, tab, supply, sundry). CreateUI starts
    /// these hidden, and key presses in Update toggle them through SinglePanel.
    /// </summary>
    public Transform panel_1;
    public Transform panel_2;
    private UIWidgetFactory m_uiFactory;
    private ClientDataManager m_data;
    /// <summary>
    /// Seconds since the last liveness signal. OnClientHeartBeatAck and OnServerSync reset it to
    /// zero; Update adds Time.deltaTime while logged in and logs out once it passes 3.
    /// </summary>
    private float m_heartTime;
    /// <summary>
    /// Accumulator for the 0.5 s cadence of the speed-sync packet sent from Update. It keeps any
    /// remainder above the interval instead of resetting to zero.
    /// </summary>
    private float m_tuchuanTimer;
    /// <summary>
    /// Accumulator for the 30 s disk-space check. It only advances while recording is on and the
    /// progress status is 1 or 2.
    /// </summary>
    private float m_disk_space_timer;
    /// <summary>
    /// Created in InitListenEvent. It registers the protocol handlers and also broadcasts UI events
    /// (buff changes, game progress) to other listeners.
    /// </summary>
    private INotifier notifier;
    public static BattlePanel Instance { get; private set; }

    private OverHeatMask overHeatMaskWidget = null;
    bool m_modulePanelActive = false;
    [HideInInspector]
    public GameObject modulePanel;
    private GameObject settingPanel;
    private GameObject gmCodePanel;
    private GameObject mapPanel;
    private GameObject helpItem;
    private GameObject gainPoint;
    private GameObject sundryItem;
    /// <summary>
    /// Exists only while GameProgressStatus is 2 or 3. UpdateGameStatus creates it on entering
    /// those states and destroys it and sets it to null otherwise.
    /// </summary>
    private GameObject gameStatusPanel;
    /// <summary>
    /// Rebuilt by UpdateGameStatus. Any previous instance is destroyed on every call, and a new one
    /// is created only when the progress status is 4.
    /// </summary>
    private GameObject freezeItem;
    /// <summary>
    /// Result animation created once per result in OnResultDataInfo. UpdateGameStatus destroys it
    /// when the progress status moves to any of 1 through 5.
    /// </summary>
    private GameObject validateAnimation;
    private GameObject skillupItem;
    private GameObject supplyItem;
    private GameObject supplyHeroItem;
    private GameObject tabItem;
    private GameObject mapItem;
    private GameObject robotStatusbar;
    private GameObject airplaneStatusbar;
    /// <summary>
    /// Silo widget, kept only for aerial robots. CreateStatusbar and CheckSiloStatus destroy it,
    /// set it to null, and recreate it as the robot type and match time require.
    /// </summary>
    private GameObject siloItem;
    private GameObject performance_tip;
    private GameObject kickoff_byserver;
    private GameObject kickoff_illegallogin;
    private GameObject kickoff_byjudge;
    /// <summary>
    /// Created on the first hit on this client's own base in OnMissleHitNotify, then reused. Later
    /// hits only re-target it and reset its timer.
    /// </summary>
    private GameObject missle;
    private GameObject disk_tip;
    private GameObject exchange_item;
    private GameObject gripper_item;
    private GameObject miner_count_item;
    /// <summary>
    /// Becomes null when OnServerVersion destroys it for a version string containing "1v1". That is
    /// why OnLoginStatus checks it for null before toggling it.
    /// </summary>
    private GameObject coin_item;
    private GameObject hp_package;

    /// <summary>
    /// Order matters here. The singleton and the data and factory references come first, because
    /// CreateUI uses the factory. CreateUI then builds every widget before InitListenEvent
    /// registers handlers that dereference those widgets. Finally the cursor is locked and hidden
    /// for gameplay; Right Ctrl+L in Update toggles it back.
    /// </summary>
    void Start()
    {
        Instance = this;
        m_data = ClientDataManager.Instance;
        m_uiFactory = UIWidgetFactory.Instance;
        CreateUI();
        InitListenEvent();
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    /// <summary>
    /// Maps each protocol id or global event to its handler. The notifier is built on
    /// ThreadPool.MainLoop, and every subscription except the robot-death one goes through it.
    /// </summary>
    void InitListenEvent()
    {
        notifier = new Notifier(ThreadPool.MainLoop);
        notifier.AddEvent(ProtoDef.ServerBaseSyncAck, OnServerBaseSync);
        notifier.AddEvent(ProtoDef.S2C_性能体系_Notify_数据, OnPerformanceSync);
        notifier.AddEvent(ProtoDef.ServerSyncAck, OnServerSync);
        notifier.AddEvent(ProtoDef.SyncRobotModuleErrorInfo, OnModuleStateSync);
        notifier.AddEvent(ProtoDef.ClientHeartBeatAck, OnClientHeartBeatAck);
        notifier.AddEvent(ProtoDef.CurGameProgressAck, OnCurGameProgress);
        notifier.AddEvent(ProtoDef.FirstSyncAck, OnFirstSync);
        notifier.AddEvent(ProtoDef.AirplaneStatusInfo, OnAirplaneStatusNotify);
        notifier.AddEvent(ProtoDef.IslandEnergyDataSync, OnIslandInfoSync);
        notifier.AddEvent(ProtoDef.ResultDataAck, OnResultDataInfo);
        notifier.AddEvent(ProtoDef.UpdateSupplyDataSync, OnSupplySync);
        notifier.AddEvent(ProtoDef.SiloSyncAck, OnSyncSilo);
        notifier.AddEvent(ProtoDef.ShieldData, OnBaseShieldData);

        notifier.AddEvent(ProtoDef.RobotStatusNotifiy, OnRobotStatusNotify);
        notifier.AddEvent(ProtoDef.TeamNameAndLogoAck, OnTeamInfoAck);
        notifier.AddEvent(ProtoDef.RFIDSync, OnRFIDInvalidTimeSync);
        // This one handler is added directly on ThreadPool.MainLoop rather than through the
        // notifier, unlike all the others here.
        ThreadPool.MainLoop.AddEvent(ProtoDef.RobotDeathNotify, OnRobotDeath);
        notifier.AddEvent(ProtoDef.RuneSyncAck, OnAttackRuneSync);
        notifier.AddEvent(ProtoDef.RuneSync, OnRuneSync);
        notifier.AddEvent(ProtoDef.RuneNotify, OnRuneNotify);
        notifier.AddEvent(ProtoDef.RobotResurgenceNotify, OnRobotResurgence);
        notifier.AddEvent(ProtoDef.MapOffsetAck, OnMapAngleOffset);
        notifier.AddEvent(ProtoDef.ClientVersionQuery, OnVersionQuery);
        notifier.AddEvent(ProtoDef.ServerToClient, OnCommunicationByServer);
        notifier.AddEvent(ProtoDef.StudentPCToClient, OnCommunicationByStudentPC);
        notifier.AddEvent(ProtoDef.AirportSync, OnAirportSync);
        notifier.AddEvent(ProtoDef.ElevatorNotify, OnElevatorNotify);
        notifier.AddEvent(ProtoDef.SundryInfoSync, OnSundrySync);
        notifier.AddEvent(ProtoDef.PerformanceSync, OnSyncPerformance);
        notifier.AddEvent(ProtoDef.KickOffRobotNotify, OnKickOffRobotNotify);
        notifier.AddEvent(ProtoDef.ServerVersionAck, OnServerVersion);
        notifier.AddEvent(ProtoDef.SendEventTileZone, OnSendEventTileZone);
        notifier.AddEvent(ProtoDef.S2C_设备上电状态_Notify, OnPowerStatus);
        notifier.AddEvent(ProtoDef.BuffDataSync, OnBuffDataSync);
        notifier.AddEvent(ProtoDef.ReLoginDataSync, OnReLoginDataSync);
        notifier.AddEvent(ProtoDef.RFIDNotify, OnRFIDNotify);
        // A UI reset is routed to OnLoginOut, which only hides the sundry panel. The login-status
        // event is handled separately by OnLoginStatus.
        notifier.AddEvent(GlobalEvent.UIReset, OnLoginOut);
        notifier.AddEvent(ProtoDef.ExchangeProStateNotify, OnExchangeProStateNotify);
        notifier.AddEvent(GlobalEvent.UILoginStatus, OnLoginStatus);
    }

    /// <summary>
    /// 每次登录成功时根据当前选手的身份显示或隐藏相关UI
    /// </summary>
    /// <param name="ev"></param>
    private void OnLoginStatus(UILoginStatusEvent ev)
    {
        // Only the exact login-success message text triggers a change. Any other message leaves
        // every widget in its current state.
        if (ev.msg == "登录成功")
        {
            // User IDs 42 and 52 get the exchange panel. When the game mode string also matches
            // the engineer scene, they additionally get the gripper and miner-count widgets, and
            // the coin widget is hidden. With another mode, the gripper, miner and coin widgets
            // are left as they were. Every other user ID gets the reverse: the exchange, gripper
            // and miner widgets are hidden and the coin widget is shown if it still exists.
            if (m_data.ClientUserID == 42 || m_data.ClientUserID == 52)
            {
                if (exchange_item.activeSelf == false)
                {
                    exchange_item.SetActive(true);
                }
                if (m_data.gamemode == "S0Scene2022_RMUT_Engineer")
                {
                    if (gripper_item.activeSelf == false)
                    {
                        gripper_item.SetActive(true);
                    }
                    if (miner_count_item.activeSelf == false)
                    {
                        miner_count_item.SetActive(true);
                    }
                    if (coin_item != null && coin_item.activeSelf == true)
                    {
                        coin_item.SetActive(false);
                    }
                }
            }
            else
            {
                if (exchange_item.activeSelf == true)
                {
                    exchange_item.SetActive(false);
                }
                if (gripper_item.activeSelf == true)
                {
                    gripper_item.SetActive(false);
                }
                if (miner_count_item.activeSelf == true)
                {
                    miner_count_item.SetActive(false);
                }
                if (coin_item != null && coin_item.activeSelf == false)
                {
                    coin_item.SetActive(true);
                }
            }
        }
    }


    /// <summary>
    /// Runs on the UI reset event and hides the sundry panel if it is open, so it does not stay on
    /// screen across the reset.
    /// </summary>
    void OnLoginOut(ResetAllModuleEvent obj)
    {
        if (sundryItem.activeSelf)
        {
            sundryItem.SetActive(false);
        }
    }
    /// <summary>
    /// Builds every HUD widget once. Under a Unity UI parent, later siblings draw over earlier
    /// ones, so the creation order here sets the default layering. Widgets created with
    /// SetAsFirstSibling are pushed to the back instead. The panel_1 overlays, the kickoff notices,
    /// the performance tip and the disk tip all start hidden.
    /// </summary>
    void CreateUI()
    {
        // The coin widget is kept in a field so OnLoginStatus can toggle it and OnServerVersion
        // can destroy it.
        coin_item = m_uiFactory.CreateCoinItem(panel_0);
        m_uiFactory.CreateBaseItem(panel_0);
        m_uiFactory.CreateTopWidget(panel_0);
        m_uiFactory.CreateGuardItem(panel_0);
        gainPoint = m_uiFactory.CreateGainPointItem(panel_0);
        m_uiFactory.CreateTeammateItem(panel_0);
        m_uiFactory.CreateCrosshairItem(panel_0);
        m_uiFactory.CreateSignallampItem(panel_0);
        m_uiFactory.CreateBattleMessage(panel_0);
        // The default ground-robot status bar. CreateStatusbar later swaps it for the airplane bar
        // when the local robot is aerial.
        robotStatusbar = m_uiFactory.CreateStatusbar(panel_0);
        m_uiFactory.CreateMessageCenter(panel_0);
        m_uiFactory.CreateMaskManager(panel_0);
        helpItem = m_uiFactory.CreateHelpItem(panel_1);
        helpItem.SetActive(false);
        settingPanel = m_uiFactory.CreateSettingPanel(panel_1);
        settingPanel.SetActive(false);
        mapPanel = m_uiFactory.CreateMapPanel(panel_1);
        mapPanel.SetActive(false);
        tabItem = m_uiFactory.CreateTabItem(panel_1);
        supplyItem = m_uiFactory.CreateSupplyItem(panel_1);
        supplyItem.SetActive(false);
        supplyHeroItem = m_uiFactory.CreateSupplyHeroItem(panel_1);
        supplyHeroItem.SetActive(false);
        tabItem.SetActive(false);
        sundryItem = m_uiFactory.CreateSundryItem(panel_1);
        sundryItem.SetActive(false);

        performance_tip = m_uiFactory.CreatePerformanceTip(panel_0);
        performance_tip.SetActive(false);

        kickoff_byserver = m_uiFactory.CreateKickOffByServerWidget(panel_0);
        kickoff_byserver.SetActive(false);
        kickoff_illegallogin = m_uiFactory.CreateIllegalLoginKickOffWidget(panel_0);
        kickoff_illegallogin.SetActive(false);
        kickoff_byjudge = m_uiFactory.CreateKickOffByJudgeWidget(panel_0);
        kickoff_byjudge.SetActive(false);
        // Moved to the first sibling so it renders beneath the other panel_0 widgets.
        // CheckSiloStatus and CreateStatusbar may destroy and recreate it.
        siloItem = m_uiFactory.CreateSiloItem(panel_0);
        siloItem.transform.SetAsFirstSibling();

        // The exchange, gripper and miner-count widgets start hidden. OnLoginStatus shows them
        // only for particular user IDs after a successful login.
        exchange_item = m_uiFactory.CreateExchangeItem(panel_0);
        exchange_item.SetActive(false);

        gripper_item = m_uiFactory.CreateGripperItem(panel_0);
        gripper_item.SetActive(false);
        miner_count_item = m_uiFactory.CreateMinerCountItem(panel_0);
        miner_count_item.SetActive(false);

        disk_tip = m_uiFactory.CreateDiskTip(panel_0);
        disk_tip.SetActive(false);

        hp_package = m_uiFactory.CreateHPPackage(panel_0);
        // This widget is hidden through its HpPackage component rather than through SetActive, so
        // it stays active as a GameObject.
        hp_package.GetComponent<HpPackage>().Hide();
    }

    /// <summary>
    /// Per-frame loop. It handles the hotkeys, watches the heartbeat, sends the 0.5 s speed sync,
    /// and switches the hero gun. It also keeps the performance tip and the kickoff notices in step
    /// with login, connection and game state, then runs the silo and disk checks.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.P))
        {
            SinglePanel.TransEnable(settingPanel);
        }

        // F12 acts as hold-to-show. Key-down toggles the help panel on, and key-up hides it, so it
        // stays visible only while the key is held. Tab and BackQuote use the same pattern.
        if (Input.GetKeyDown(KeyCode.F12))
        {
            SinglePanel.TransEnable(helpItem);
        }
        if (Input.GetKeyUp(KeyCode.F12))
        {
            SinglePanel.Hide(helpItem);
        }
        // The supply panel opens only for a non-aerial robot that is both connected and alive. Key
        // presses in any other state are ignored.
        if (Input.GetKeyDown(KeyCode.O) && m_data.rdata.robotType != (int)RobotType.AERIAL && m_data.rdata.robotStatus.connState && m_data.rdata.robotStatus.survivalState)
        {
            SinglePanel.TransEnable(supplyItem);
        }
        // The hero supply panel needs the same connected-and-alive condition, plus the local robot
        // type must be HERO.
        if (Input.GetKeyDown(KeyCode.I) && m_data.rdata.robotType == (int)RobotType.HERO && m_data.rdata.robotStatus.connState && m_data.rdata.robotStatus.survivalState)
        {
            SinglePanel.TransEnable(supplyHeroItem);
        }
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            SinglePanel.TransEnable(tabItem);
        }
        if (Input.GetKeyUp(KeyCode.Tab))
        {
            SinglePanel.Hide(tabItem);
        }
        if (Input.GetKeyDown(KeyCode.BackQuote))
        {
            SinglePanel.TransEnable(sundryItem);
        }
        if (Input.GetKeyUp(KeyCode.BackQuote))
        {
            SinglePanel.Hide(sundryItem);
        }
        // Escape closes whichever panel SinglePanel last opened, without needing to know which one
        // it was.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SinglePanel.HideCurrent();
        }
        // The large map is reachable only for an aerial robot after a successful login.
        if (Input.GetKeyDown(KeyCode.M) && m_data.rdata.robotType == (int)RobotType.AERIAL && m_data.LoginStatus == (int)LoginStatusEnum.LOGSTATUS_SUCCESS)
        {
            SinglePanel.TransEnable(mapPanel);
        }
        // Copies the map panel's visibility into DataManager every frame, so readers of
        // isMiddleMapShow see the current state even when the map was closed through Escape.
        if (mapPanel.activeSelf)
        {
            DataManager.Instance.isMiddleMapShow = true;
        }
        else
        {
            DataManager.Instance.isMiddleMapShow = false;
        }

        if (m_data.LoginStatus == (int)LoginStatusEnum.LOGSTATUS_SUCCESS)
        {
            m_heartTime += Time.deltaTime;
            // Fires when more than 3 s pass without a heartbeat ack or server sync; at 60 fps that
            // is about 181 frames. The timer is zeroed first, so a logout is not retried on the
            // very next frame, and ClearAllData then wipes the per-robot data.
            if (m_heartTime > 3)
            {
                m_heartTime = 0;
                // 心跳包超时，退出到UI登录界面
                Debuger.Log(DebugLogEnum.GAMESERVICE, "客户端登录心跳包");
                UILoginManager.Instance.Logout();
                ClearAllData();
            }
        }

        if (m_data.LoginStatus == (int)LoginStatusEnum.LOGSTATUS_SUCCESS)
        {
            //每间隔 0.5 秒发送给中转
            m_tuchuanTimer += Time.deltaTime;
            // Subtracting the interval instead of zeroing keeps the average rate at two packets
            // per second. For example, 0.52 leaves 0.02 carried into the next interval.
            if (m_tuchuanTimer >= 0.5f)
            {
                m_tuchuanTimer -= 0.5f;
                // The packet carries the local robot ID and the transmitter temperature,
                // frequency, connection and speed-rate values held in m_data. It is serialized
                // with StructToBytes and sent as TuchuanSpeed.
                vtm_speed_sync proto = new vtm_speed_sync();
                proto.clientid = m_data.rdata.robotID;
                proto.current_tx_temperature = m_data.current_tx_temperature;
                proto.current_freq = m_data.current_freq;
                proto.tx_connect = m_data.tx_connect;
                proto.current_speed_rate = m_data.current_speed_rate;
                UINetManager.Instance.SendProto(ProtoDef.TuchuanSpeed,
                    ProtoManager.StructToBytes(proto));
            }
        }

        // Right Ctrl+L flips between locked-hidden and free-visible cursor. Any other lock mode,
        // such as Confined, is left unchanged.
        if (Input.GetKeyDown(KeyCode.L) && Input.GetKey(KeyCode.RightControl))
        {
            if (Cursor.lockState == CursorLockMode.None)
            {
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
            }
            else if (Cursor.lockState == CursorLockMode.Locked)
            {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            }
        }

        // Only a logged-in HERO can switch guns. Key 1 selects gunType 0 and key 2 selects gunType
        // 1.
        if (m_data.LoginStatus == (int)LoginStatusEnum.LOGSTATUS_SUCCESS && m_data.rdata.robotType == (int)RobotType.HERO)
        {
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                m_data.gunType = 0;
            }

            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                m_data.gunType = 1;
            }
        }

        //检测本端性能测试是否完成，未完成显示提示
        if (m_data.LoginStatus != (int)LoginStatusEnum.LOGSTATUS_SUCCESS || m_data.GameProgressStatus == (int)eGameStatus.GAMING || m_data.GameProgressStatus == (int)EGameProgressStatus.GameEnd ||
            !m_data.rdata.robotStatus.connState || m_data.gamemode != "STANDARD_MODE")
        {
            if (performance_tip.activeSelf)
            {
                performance_tip.SetActive(false);
            }
        }
        else if (!CheckPerformanceSet())
        {
            if (m_data.rdata.robotType == (int)RobotType.HERO || m_data.rdata.robotType == (int)RobotType.INFANTRY)
            {
                if (!performance_tip.activeSelf)
                {
                    performance_tip.SetActive(true);
                }
            }
            else
            {
                if (performance_tip.activeSelf)
                {
                    performance_tip.SetActive(false);
                }
            }
        }
        else
        {
            if (performance_tip.activeSelf)
            {
                performance_tip.SetActive(false);
            }
        }

        // While logged in and connected, each visible kickoff notice is hidden once its
        // PanelLastTime component reports CanbeDestroy. While logged in but disconnected, the
        // notices stay. When not logged in, all three are hidden at once.
        if (m_data.LoginStatus == (int)LoginStatusEnum.LOGSTATUS_SUCCESS)
        {
            if (m_data.rdata.robotStatus.connState)
            {
                if (kickoff_byserver.activeSelf &&
                    kickoff_byserver.GetComponent<PanelLastTime>().CanbeDestroy())
                {
                    kickoff_byserver.SetActive(false);
                }

                if (kickoff_illegallogin.activeSelf &&
                    kickoff_illegallogin.GetComponent<PanelLastTime>().CanbeDestroy())
                {
                    kickoff_illegallogin.SetActive(false);
                }

                if (kickoff_byjudge.activeSelf &&
                    kickoff_byjudge.GetComponent<PanelLastTime>().CanbeDestroy())
                {
                    kickoff_byjudge.SetActive(false);
                }
            }
        }
        else
        {
            if (kickoff_byserver.activeSelf)
            {
                kickoff_byserver.SetActive(false);
            }

            if (kickoff_illegallogin.activeSelf)
            {
                kickoff_illegallogin.SetActive(false);
            }

            if (kickoff_byjudge.activeSelf)
            {
                kickoff_byjudge.SetActive(false);
            }
        }
        // Both checks run at the end of every frame. Each one returns early unless its own
        // conditions hold.
        CheckSiloStatus();
        CheckHardDiskFreeSpace();
    }

    /// <summary>
    /// Runs only when recording is on and the progress status is 1 or 2. Outside those states the
    /// timer keeps its value rather than resetting. Every 30 s it queries free space and shows the
    /// disk tip below 10 GiB, hiding it otherwise.
    /// </summary>
    void CheckHardDiskFreeSpace()
    {
        if (m_data.IsRecordVideo == 0)
        {
            return;//没开录制功能
        }

        if (m_data.GameProgressStatus != 1 && m_data.GameProgressStatus != 2)
        {
            return;//未开始
        }

        m_disk_space_timer += Time.deltaTime;
        if (m_disk_space_timer > 30)
        {
            m_disk_space_timer = 0f;
            var free_space = GetHardDiskFreeSpace();
            // The comparison is against the rounded-down GiB count from GetHardDiskFreeSpace. So
            // 9.99 GiB becomes 9 and shows the tip, while 10.0 GiB becomes 10 and hides it.
            if (free_space < 10)
            {
                if (!disk_tip.activeSelf)
                {
                    disk_tip.SetActive(true);
                }
            }
            else
            {
                if (disk_tip.activeSelf)
                {
                    disk_tip.SetActive(false);
                }
            }
        }
    }
    /// <summary>
    /// Forms a drive root name from the first character of the working directory plus ":\", and
    /// matches it against DriveInfo.Name. For a working directory of D:\Game this gives "D:\".
    /// </summary>
    long GetHardDiskFreeSpace()
    {
        long freespace = 0;
        string str_HardDiskName = System.Environment.CurrentDirectory;
        str_HardDiskName = str_HardDiskName.Substring(0, 1);
        str_HardDiskName += ":\\";
        System.IO.DriveInfo[] drives = System.IO.DriveInfo.GetDrives();
        foreach (System.IO.DriveInfo drive in drives)
        {
            if (drive.Name == str_HardDiskName)//判断是否是该目录
            {
                // Integer division by 1024^3 converts bytes to whole GiB, rounding down. If no
                // drive matches, freespace stays 0, so the caller shows the disk tip.
                freespace = drive.TotalFreeSpace / (1024 * 1024 * 1024);
            }
        }
        return freespace;
    }

    /// <summary>
    /// Sends a silo control request for this client's team. The control code is the argument plus
    /// 2, so ctrl 0 is sent as 2 and ctrl 1 as 3. Both values are narrowed to byte.
    /// </summary>
    public void ControlGate(int ctrl)
    {
        SiloCtrlReq proto = new SiloCtrlReq();
        proto.teamid = (byte)m_data.ClientTeamID;
        proto.controlCode = (byte)(ctrl + 2);

        byte[] controlBytes = ProtoManager.StructToBytes(proto);
        UINetManager.Instance.SendProto(ProtoDef.SiloCtrlReq, controlBytes);
    }

    /// <summary>
    /// Applies only to aerial robots. During the first 30 s of GAMING the silo widget is destroyed.
    /// After that, while logged in, it is recreated if silo data has arrived, this team's
    /// opened_time_count is below 2, and no widget exists. Other robot types are handled by
    /// CreateStatusbar.
    /// </summary>
    void CheckSiloStatus()
    {
        if (m_data.rdata.robotType == (int)RobotType.AERIAL)
        {
            if (m_data.GameProgressStatus == (int)eGameStatus.GAMING && m_data.GamePassTime < 30)
            {
                if (siloItem != null)
                {
                    Destroy(siloItem);
                    siloItem = null;
                }
            }
            else
            {
                if (m_data.GameProgressStatus == (int)eGameStatus.GAMING && m_data.GamePassTime >= 30 && m_data.LoginStatus == (int)LoginStatusEnum.LOGSTATUS_SUCCESS)
                {
                    // The silo status array is indexed by ClientTeamID, so it depends on team IDs
                    // 0 and 1 matching the array's layout.
                    if (m_data.siloData.silotDevStatus != null && m_data.siloData.silotDevStatus[m_data.ClientTeamID].opened_time_count < 2 && siloItem == null)
                    {
                        siloItem = m_uiFactory.CreateSiloItem(panel_0);
                        siloItem.transform.SetAsFirstSibling();
                    }
                }
            }
        }
    }

    //初始状态，初始状态显示提示 否则内存只显示已设置的性能体系
    public bool CheckPerformanceSet()
    {
        // Without any performance data the setup counts as not done, which keeps the tip visible
        // for eligible robots.
        if (m_data.rdata.performance.data == null)
        {
            return false;
        }

        // Each slot's type name is Base64-decoded as GB2312 and compared with the initial-setting
        // marker. Slots 0 and 1 are always checked, slot 2 only when the robot reports an extra
        // shooter. Any slot still at the marker makes the method return false; otherwise it
        // returns true.
        if (UserIDConvertor.GetGB2312FromBase64(m_data.rdata.performance.data[0].性能类型) == "初始设置" ||
            UserIDConvertor.GetGB2312FromBase64(m_data.rdata.performance.data[1].性能类型) == "初始设置")
        {
            return false;
        }

        if (m_data.rdata.robotModule.hasExShooter)
        {
            if (UserIDConvertor.GetGB2312FromBase64(m_data.rdata.performance.data[2].性能类型) == "初始设置")
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Refreshes the progress-dependent widgets and buff lists. OnCurGameProgress and OnFirstSync
    /// call it after storing the new GameProgressStatus, which every branch here reads.
    /// </summary>
    void UpdateGameStatus()
    {
        if (freezeItem != null)
        {
            Destroy(freezeItem);
        }
        // In state 4 the freeze widget appears and every robot's buff list is emptied. The later
        // block clears the lists again for state 4.
        if (m_data.GameProgressStatus == 4)
        {
            freezeItem = m_uiFactory.CreateFreezeItem(panel_0);
            foreach (var robotUIData in ClientDataManager.Instance.GetRobotDataIterator())
            {
                robotUIData.buffSlots.Clear();
            }
        }

        // The pre-game widget exists only in states 2 and 3. It is created once on entering them
        // and destroyed with its field nulled in any other state.
        if (m_data.GameProgressStatus == 2 || m_data.GameProgressStatus == 3)
        {
            if (gameStatusPanel == null)
            {
                gameStatusPanel = m_uiFactory.CreateGamePreItem(panel_0);
            }
        }
        else
        {
            if (gameStatusPanel != null)
            {
                Destroy(gameStatusPanel);
                gameStatusPanel = null;
            }
        }
        // Any of the states 1 through 5 removes a leftover result animation, so it does not linger
        // into the next round.
        if (m_data.GameProgressStatus == 1 || m_data.GameProgressStatus == 4 || m_data.GameProgressStatus == 5 || m_data.GameProgressStatus == 2 || m_data.GameProgressStatus == 3)
        {
            if (validateAnimation != null)
            {
                Destroy(validateAnimation);
                validateAnimation = null;
            }
        }

        // In states 2, 3 and 4, listeners receive a buff event with op -1 for the local robot,
        // meaning its buffs are cleared, and every robot's buff slots are emptied to match.
        if (m_data.GameProgressStatus == 4 || m_data.GameProgressStatus == 2 || m_data.GameProgressStatus == 3)
        {
            UIBuffChangeEvent ev = new UIBuffChangeEvent();
            ev.robotid = m_data.rdata.robotID;
            ev.op = -1;
            notifier.SendEvent(ev);
            foreach (var robotUIData in ClientDataManager.Instance.GetRobotDataIterator())
            {
                robotUIData.buffSlots.Clear();
            }
        }
    }

    /// <summary>
    /// Called from the heartbeat-timeout logout. It clears every robot's cached data and hides the
    /// sundry panel.
    /// </summary>
    void ClearAllData()
    {
        foreach (var robot in m_data.GetRobotDataIterator())
        {
            robot.ClearData();
        }
        SinglePanel.Hide(sundryItem);
    }
    /// <summary>
    /// Updates one robot's status flags. IDs outside 1 to 199 or without a data entry are ignored.
    /// Each byte maps to true only when it equals 1, so 0, 2 or 255 all become false.
    /// </summary>
    private void OnRobotStatusNotify(RecvProtoEvent ev)
    {
        RobotStatusNotify protoInfo = (RobotStatusNotify)ev.proto;
        if (protoInfo.robotUserId == 0) return;
        if (protoInfo.robotUserId < 1 || protoInfo.robotUserId >= 200) return;
        if (m_data.robotsData[protoInfo.robotUserId] == null) return;
        try
        {
            m_data.robotsData[protoInfo.robotUserId].robotStatus.connState = protoInfo.connState == 1 ? true : false;
            m_data.robotsData[protoInfo.robotUserId].robotStatus.joinState = protoInfo.joinState == 1 ? true : false;
            m_data.robotsData[protoInfo.robotUserId].robotStatus.survivalState = protoInfo.survivalState == 1 ? true : false;
            m_data.robotsData[protoInfo.robotUserId].robotStatus.deathSubState = protoInfo.deathSubState;
            m_data.robotsData[protoInfo.robotUserId].robotStatus.moduleOnline = protoInfo.moduleOnline == 1 ? true : false;
            m_data.robotsData[protoInfo.robotUserId].robotStatus.batteryLow = protoInfo.batteryLow == 1 ? true : false;
            m_data.robotsData[protoInfo.robotUserId].robotStatus.wifiWeak = protoInfo.wifiWeak == 1 ? true : false;
            m_data.robotsData[protoInfo.robotUserId].robotStatus.idConflict = protoInfo.idConflict == 1 ? true : false;
        }
        catch (Exception e)
        {
            // A failure while writing the status is logged together with the robot ID and is not
            // rethrown, so the handler loop keeps running.
            Debuger.LogError(DebugLogEnum.GAMESERVICE, string.Format("啥问题呢 机器人id{0}", protoInfo.robotUserId));
        }

    }

 
    /// <summary>
    /// The main periodic snapshot. Its arrival also counts as a heartbeat. After the time handling,
    /// every robot's live values and both teams' totals are copied into m_data.
    /// </summary>
    private void OnServerSync(RecvProtoEvent ev)
    {
        ServerSync syncpack = (ServerSync)ev.proto;
        m_heartTime = 0;

        m_data.GamePassTime = syncpack.passTime;

        // During GAMING the left time is kept raw, and its ceiling becomes the countdown, so 12.3
        // s shows as 13. In state 4 both are zeroed. In any other state the packet's time is
        // treated as a preparation countdown, and GameLeftTime is fixed at 420.
        if (m_data.GameProgressStatus == (int)eGameStatus.GAMING)
        {
            m_data.GameLeftTime = syncpack.leftTime;
            m_data.GameCountDownTime = (int)Math.Ceiling(syncpack.leftTime);
        }
        else
        {
            if (m_data.GameProgressStatus == 4)
            {
                m_data.GameLeftTime = 0;
                m_data.GameCountDownTime = 0;
            }
            else
            {
                m_data.PrepareCountDownTime = (int)Math.Ceiling(syncpack.leftTime);
                m_data.GameLeftTime = 420;
            }
        }

        foreach (var robot in ClientDataManager.Instance.GetRobotDataIterator())
        {
            // The packet's robot array is addressed by the index from GetRobotIndexByID, while the
            // local array is addressed by robotID. UpdateRobotSyncData needs both values.
            int syncindex = UserIDConvertor.GetRobotIndexByID(robot.robotID);
            UpdateRobotSyncData(robot.robotID, syncindex, syncpack);
        }
        m_data.中心增益点冷却时间 = syncpack.中心增益点冷却时间;
        // Team slot 0 and team slot 1 are copied field by field, with HP, blood-pack count and
        // gain-point energy narrowed to int.
        m_data.teamInfos[0].totalHurt = syncpack.teaminfo[0].TotalHurt;
        m_data.teamInfos[1].totalHurt = syncpack.teaminfo[1].TotalHurt;
        m_data.teamInfos[0].totalHP = (int)syncpack.teaminfo[0].CurrentHP;
        m_data.teamInfos[1].totalHP = (int)syncpack.teaminfo[1].CurrentHP;
        m_data.teamInfos[0].BigBulletAvailableNum = syncpack.teaminfo[0].BigBulletAvailableNum;
        m_data.teamInfos[0].SmallBulletAvailableNum = syncpack.teaminfo[0].SmallBulletAvailableNum;
        m_data.teamInfos[1].BigBulletAvailableNum = syncpack.teaminfo[1].BigBulletAvailableNum;
        m_data.teamInfos[1].SmallBulletAvailableNum = syncpack.teaminfo[1].SmallBulletAvailableNum;
        m_data.teamInfos[0].bloodPackNum = (int)syncpack.teaminfo[0].血包数量;
        m_data.teamInfos[0].gainPointData = (int)syncpack.teaminfo[0].中心增益点能量;
        m_data.teamInfos[0].coinNum = syncpack.teaminfo[0].金币数量;
        m_data.teamInfos[0].SmallBulletCanBuyNum = syncpack.teaminfo[0].SmallBulletCanBuyNum;
        m_data.teamInfos[0].BigBulletCanBuyNum = syncpack.teaminfo[0].BigBulletCanBuyNum;
        m_data.teamInfos[0].SmallBulletQuotaNum = syncpack.teaminfo[0].SmallBulletQuotaNum;
        m_data.teamInfos[0].BigBulletQuotaNum = syncpack.teaminfo[0].BigBulletQuotaNum;
        m_data.teamInfos[1].bloodPackNum = (int)syncpack.teaminfo[1].血包数量;
        m_data.teamInfos[1].gainPointData = (int)syncpack.teaminfo[1].中心增益点能量;
        m_data.teamInfos[1].coinNum = syncpack.teaminfo[1].金币数量;
        m_data.teamInfos[1].SmallBulletCanBuyNum = syncpack.teaminfo[1].SmallBulletCanBuyNum;
        m_data.teamInfos[1].BigBulletCanBuyNum = syncpack.teaminfo[1].BigBulletCanBuyNum;
        m_data.teamInfos[1].SmallBulletQuotaNum = syncpack.teaminfo[1].SmallBulletQuotaNum;
        m_data.teamInfos[1].BigBulletQuotaNum = syncpack.teaminfo[1].BigBulletQuotaNum;
    }

    /// <summary>
    /// Replaces a robot's module presence flags. The ID must pass IsRobotIndex and have a data
    /// entry. Each flag byte equal to 1 becomes true and any other value false; the count fields
    /// are copied as they are.
    /// </summary>
    private void OnModuleStateSync(RecvProtoEvent ev)
    {
        RobotModuleErrorInfo protoInfo = (RobotModuleErrorInfo)ev.proto;
        if (!IsRobotIndex((int)protoInfo.robotid) || m_data.robotsData[protoInfo.robotid] == null) return;
        m_data.robotsData[protoInfo.robotid].robotModule.powerModule = (protoInfo.power == 1) ? true : false;
        m_data.robotsData[protoInfo.robotid].robotModule.rfidNum = protoInfo.rfidNum;
        m_data.robotsData[protoInfo.robotid].robotModule.rfid[0] = (protoInfo.rfid0 == 1) ? true : false;
        m_data.robotsData[protoInfo.robotid].robotModule.rfid[1] = (protoInfo.rfid1 == 1) ? true : false;
        m_data.robotsData[protoInfo.robotid].robotModule.bloodNum = protoInfo.bloodNum;
        m_data.robotsData[protoInfo.robotid].robotModule.blood[0] = (protoInfo.blood0 == 1) ? true : false;
        m_data.robotsData[protoInfo.robotid].robotModule.blood[1] = (protoInfo.blood1 == 1) ? true : false;
        m_data.robotsData[protoInfo.robotid].robotModule.blood[2] = (protoInfo.blood2 == 1) ? true : false;
        m_data.robotsData[protoInfo.robotid].robotModule.smallShooterDetectNum = protoInfo.smallShooterDetectNum;
        m_data.robotsData[protoInfo.robotid].robotModule.smallShooterDetect[0] = (protoInfo.smallshooterDetect0 == 1) ? true : false;
        m_data.robotsData[protoInfo.robotid].robotModule.smallShooterDetect[1] = (protoInfo.smallshooterDetect1 == 1) ? true : false;
        m_data.robotsData[protoInfo.robotid].robotModule.bigShooterDetectNum = protoInfo.bigShooterDetectNum;
        m_data.robotsData[protoInfo.robotid].robotModule.bigShooterDetect = (protoInfo.bigshooterDetect == 1) ? true : false;
        m_data.robotsData[protoInfo.robotid].robotModule.hasExShooter = (protoInfo.ishasExShooter == 1) ? true : false;
        m_data.robotsData[protoInfo.robotid].robotModule.uwbNum = protoInfo.uwbNum;
        m_data.robotsData[protoInfo.robotid].robotModule.uwb = (protoInfo.uwb == 1) ? true : false;
        // pm is derived from the same power byte as powerModule, so the two always hold the same
        // value after this handler.
        m_data.robotsData[protoInfo.robotid].robotModule.pm = (protoInfo.power == 1) ? true : false;
        m_data.robotsData[protoInfo.robotid].robotModule.strikeNum = protoInfo.strikeNum;
        m_data.robotsData[protoInfo.robotid].robotModule.strike[0] = (protoInfo.strike0 == 1) ? true : false;
        m_data.robotsData[protoInfo.robotid].robotModule.strike[1] = (protoInfo.strike1 == 1) ? true : false;
        m_data.robotsData[protoInfo.robotid].robotModule.strike[2] = (protoInfo.strike2 == 1) ? true : false;
        m_data.robotsData[protoInfo.robotid].robotModule.strike[3] = (protoInfo.strike3 == 1) ? true : false;
        m_data.robotsData[protoInfo.robotid].robotModule.strike[4] = (protoInfo.strike4 == 1) ? true : false;
        m_data.robotsData[protoInfo.robotid].robotModule.strike[5] = (protoInfo.strike5 == 1) ? true : false;
        m_data.robotsData[protoInfo.robotid].robotModule.strike[6] = (protoInfo.strike6 == 1) ? true : false;
        m_data.robotsData[protoInfo.robotid].robotModule.strike[7] = (protoInfo.strike7 == 1) ? true : false;
        m_data.robotsData[protoInfo.robotid].robotModule.strike[8] = (protoInfo.strike8 == 1) ? true : false;
        m_data.robotsData[protoInfo.robotid].robotModule.strike[9] = (protoInfo.strike9 == 1) ? true : false;
        m_data.robotsData[protoInfo.robotid].robotModule.cameraNum = protoInfo.cameraNum;
        m_data.robotsData[protoInfo.robotid].robotModule.camera = (protoInfo.camera == 1) ? true : false;
        m_data.robotsData[protoInfo.robotid].robotModule.capNum = protoInfo.capNum;
        m_data.robotsData[protoInfo.robotid].robotModule.cap = (protoInfo.cap == 1) ? true : false;
    }



    /// <summary>
    /// Any heartbeat ack restarts the 3 s logout countdown in Update.
    /// </summary>
    void OnClientHeartBeatAck(RecvProtoEvent obj)
    {
        m_heartTime = 0;
    }

    /// <summary>
    /// Accepts an index only when the robot array exists and 0 &lt;= index &lt; Length. For a
    /// 200-element array, 199 passes and 200 fails.
    /// </summary>
    private bool IsRobotIndex(int index)
    {
        return m_data.robotsData != null && index >= 0 && index < m_data.robotsData.Length;
    }

    /// <summary>
    /// Copies one robot's live values. robotIndex selects the local robotsData slot and syncIndex
    /// the packet slot. No bounds are checked here, so callers must pass valid values for both
    /// arrays.
    /// </summary>
    void UpdateRobotSyncData(int robotIndex, int syncIndex, ServerSync syncpack)
    {
        m_data.robotsData[robotIndex].curHP = syncpack.robotsSyncData[syncIndex].curhp;
        m_data.robotsData[robotIndex].position.x = syncpack.robotsSyncData[syncIndex].x;
        m_data.robotsData[robotIndex].position.y = syncpack.robotsSyncData[syncIndex].y;
        m_data.robotsData[robotIndex].position.z = syncpack.robotsSyncData[syncIndex].z;
        // The position vector's w component carries the compass heading rather than a spatial
        // coordinate.
        m_data.robotsData[robotIndex].position.w = syncpack.robotsSyncData[syncIndex].compass;
        m_data.robotsData[robotIndex].smallSpeed = syncpack.robotsSyncData[syncIndex].curSmallSpeed1;
        m_data.robotsData[robotIndex].smallCurHeat = syncpack.robotsSyncData[syncIndex].curSmallHeatEnergy1;
        m_data.robotsData[robotIndex].bigSpeed = syncpack.robotsSyncData[syncIndex].curBigSpeed;
        m_data.robotsData[robotIndex].bigCurHeat = syncpack.robotsSyncData[syncIndex].curBigHeatEnergy;
        m_data.robotsData[robotIndex].smallFrequence = syncpack.robotsSyncData[syncIndex].curSmallFreq1;
        m_data.robotsData[robotIndex].bigFrequence = syncpack.robotsSyncData[syncIndex].curBigFreq;

        m_data.robotsData[robotIndex].smallSpeed2 = syncpack.robotsSyncData[syncIndex].curSmallSpeed2;
        m_data.robotsData[robotIndex].smallCurHeat2 = syncpack.robotsSyncData[syncIndex].curSmallHeatEnergy2;
        m_data.robotsData[robotIndex].smallFrequence2 = syncpack.robotsSyncData[syncIndex].curSmallFreq2;

        m_data.robotsData[robotIndex].curPower = syncpack.robotsSyncData[syncIndex].curPower;
        m_data.robotsData[robotIndex].cachePower = syncpack.robotsSyncData[syncIndex].cachePower;
        m_data.robotsData[robotIndex].customData1 = syncpack.robotsSyncData[syncIndex].coustomData1;
        m_data.robotsData[robotIndex].customData2 = syncpack.robotsSyncData[syncIndex].coustomData2;
        m_data.robotsData[robotIndex].customData3 = syncpack.robotsSyncData[syncIndex].coustomData3;
        m_data.robotsData[robotIndex].mask = syncpack.robotsSyncData[syncIndex].mask;
        m_data.robotsData[robotIndex].exp = syncpack.robotsSyncData[syncIndex].curExp;
        m_data.robotsData[robotIndex].RTSHpChangeVal = syncpack.robotsSyncData[syncIndex].rtsDmgData;
        m_data.robotsData[robotIndex].byAttackTotal = syncpack.robotsSyncData[syncIndex].byAttackTotal;
        m_data.robotsData[robotIndex].murderId = syncpack.robotsSyncData[syncIndex].murderId;
        m_data.robotsData[robotIndex].warningCredit = syncpack.robotsSyncData[syncIndex].warningCredit;

        m_data.robotsData[robotIndex].golfSum = syncpack.robotsSyncData[syncIndex].bigBulletsShootCnt;
        m_data.robotsData[robotIndex].small_shooter1_sum = syncpack.robotsSyncData[syncIndex].smallShootNum1;
        m_data.robotsData[robotIndex].small_shooter2_sum = syncpack.robotsSyncData[syncIndex].smallShootNum2;
        m_data.robotsData[robotIndex].golf_left_sum = syncpack.robotsSyncData[syncIndex].bigLeftBulletCnt;
        m_data.robotsData[robotIndex].small_shooter1_left_sum = syncpack.robotsSyncData[syncIndex].smallLeftBulletsNum1;
        m_data.robotsData[robotIndex].small_shooter2_left_sum = syncpack.robotsSyncData[syncIndex].smallLeftBulletsNum2;
        m_data.robotsData[robotIndex].current_performance_point = syncpack.robotsSyncData[syncIndex].current_performance_point;

        m_data.robotsData[robotIndex].hpLevel = syncpack.robotsSyncData[syncIndex].hpLevel;
        m_data.robotsData[robotIndex].chassisPowerLevel = syncpack.robotsSyncData[syncIndex].chassisPowerLevel;
        m_data.robotsData[robotIndex].shootSpeedLevel = syncpack.robotsSyncData[syncIndex].shootSpeedLevel;

    }





    /// <summary>
    /// Copies per-robot fixed limits, level, experience and respawn values from the base snapshot,
    /// using the same ID-to-index mapping as OnServerSync. It then calls CreateStatusbar so the
    /// status bar matches the robot type.
    /// </summary>
    private void OnServerBaseSync(RecvProtoEvent ev)
    {
        ServerBaseSync syncBasepack = (ServerBaseSync)ev.proto;
        foreach (var robot in ClientDataManager.Instance.GetRobotDataIterator())
        {
            int index = UserIDConvertor.GetRobotIndexByID(robot.robotID);
            robot.fixHP = syncBasepack.robotsBaseSyncData[index].fixHp;
            robot.smallFixHeat = syncBasepack.robotsBaseSyncData[index].fixSmallHeatEnergy;
            robot.smallFixHeat2 = syncBasepack.robotsBaseSyncData[index].fixSmallHeatEnergy2;
            robot.bigFixHeat = syncBasepack.robotsBaseSyncData[index].fixBigHeatEnergy;
            robot.smallFixSpeed = syncBasepack.robotsBaseSyncData[index].fixSmallSpeed;
            robot.smallFixSpeed2 = syncBasepack.robotsBaseSyncData[index].fixSmallSpeed2;
            robot.bigFixSpeed = syncBasepack.robotsBaseSyncData[index].fixBigSpeed;
            robot.fixPower = syncBasepack.robotsBaseSyncData[index].fixPower;
            robot.fixCachePowerRecoverableThreshold = syncBasepack.robotsBaseSyncData[index].fixPowerBufferRecoverable;
            robot.fixCachePowerUnrecoverableThreshold = syncBasepack.robotsBaseSyncData[index].fixPowerBufferUnrecoverable;
            robot.level = syncBasepack.robotsBaseSyncData[index].level;
            robot.levelUpExp = syncBasepack.robotsBaseSyncData[index].fixExpUpgradeNeed;
            robot.curRebornCD = syncBasepack.robotsBaseSyncData[index].curRebornCD;
            robot.expOffer = syncBasepack.robotsBaseSyncData[index].expOffer;
        }
        CreateStatusbar();
    }

    /// <summary>
    /// Stores the whole performance packet on the robot named by clientid. Client ID 0,
    /// out-of-range IDs and missing entries are ignored. CheckPerformanceSet later reads this data
    /// through rdata.performance.
    /// </summary>
    private void OnPerformanceSync(RecvProtoEvent ev)
    {
        S2C_性能体系_Notify_数据 protoInfo = (S2C_性能体系_Notify_数据)ev.proto;
        var dataIndex = protoInfo.clientid;
        if (dataIndex == 0 || !IsRobotIndex((int)dataIndex) || m_data.robotsData[dataIndex] == null)
        {
            return;
        }

        m_data.robotsData[dataIndex].performance = protoInfo;
    }

    /// <summary>
    /// On a progress change it closes the sundry panel, and on GameEnd any open single panel too.
    /// The new pause flag and progress are stored before CreateStatusbar and UpdateGameStatus,
    /// which read them.
    /// </summary>
    private void OnCurGameProgress(RecvProtoEvent ev)
    {
        CurrentProgress protoInfo = (CurrentProgress)ev.proto;
        if (sundryItem.activeSelf)
        {
            sundryItem.SetActive(false);
        }

        if (protoInfo.curProgress == (int)EGameProgressStatus.GameEnd)
        {
            SinglePanel.HideCurrent();
        }
        m_data.isPaused = protoInfo.isPaused == 1 ? true : false;
        m_data.GameProgressStatus = protoInfo.curProgress;
        CreateStatusbar();
        UpdateGameStatus();
    }

    /// <summary>
    /// Initial snapshot after joining. It sets pause state, each robot's status flags, the map yaw
    /// offset and the status bar. It stores progress before UpdateGameStatus, then broadcasts a
    /// GameProgressNotifyEvent so other listeners start from the same progress and pause state.
    /// </summary>
    private void OnFirstSync(RecvProtoEvent ev)
    {
        FirstSync protoInfo = (FirstSync)ev.proto;
        m_data.isPaused = protoInfo.battleFirstData.isPaused == 1 ? true : false;
        foreach (var robot in ClientDataManager.Instance.GetRobotDataIterator())
        {
            int index = UserIDConvertor.GetRobotIndexByID(robot.robotID);
            // Status is read from the packet by the mapped index and written to the local entry
            // found by robotID.
            RobotStatus local = m_data.robotsData[robot.robotID].robotStatus;
            local.connState = protoInfo.robotstatus[index].connState == 1 ? true : false;
            local.joinState = protoInfo.robotstatus[index].joinState == 1 ? true : false;
            local.survivalState = protoInfo.robotstatus[index].survivalState == 1 ? true : false;
            local.deathSubState = protoInfo.robotstatus[index].deathSubState;
            local.moduleOnline = protoInfo.robotstatus[index].moduleOnline == 1 ? true : false;
            local.batteryLow = protoInfo.robotstatus[index].batteryLow == 1 ? true : false;
            local.wifiWeak = protoInfo.robotstatus[index].wifiWeak == 1 ? true : false;
            local.idConflict = protoInfo.robotstatus[index].idConflict == 1 ? true : false;
        }
        m_data.MapYawOffset = protoInfo.courtYawOffset;
        CreateStatusbar();
        m_data.GameProgressStatus = protoInfo.battleFirstData.progress;
        UpdateGameStatus();


        var ev2 = new GameProgressNotifyEvent();
        ev2.curProgress = m_data.GameProgressStatus;
        ev2.isPause = m_data.isPaused;
        notifier.SendEvent(ev2);
    }

    void OnTeamInfoAck(RecvProtoEvent ev)
    {
        S1ProtoTeamInfoNotify protoInfo = (S1ProtoTeamInfoNotify)ev.proto;
        // The payload bytes are decoded as GB2312, trailing NULs are trimmed, and the result is
        // passed through Utility.GetGB2312FromBase64 before JSON parsing. Invalid JSON, or a
        // missing red_team or blue_team key, throws here.
        var data = JObject.Parse(Utility.GetGB2312FromBase64(Encoding.GetEncoding("gb2312").GetString(protoInfo.data).Trim('\0')));
        m_data.teamInfos[0].college_name = data["red_team"]["college_name"].ToString();
        m_data.teamInfos[1].college_name = data["blue_team"]["college_name"].ToString();
        m_data.teamInfos[0].team_name = data["red_team"]["name"].ToString();
        m_data.teamInfos[1].team_name = data["blue_team"]["name"].ToString();
        if (m_data.teamInfos[0].college_name == null) m_data.teamInfos[0].college_name = "Red College";
        if (m_data.teamInfos[0].team_name == null) m_data.teamInfos[0].team_name = "";
        if (m_data.teamInfos[1].college_name == null) m_data.teamInfos[1].college_name = "Blue College";
        if (m_data.teamInfos[1].team_name == null) m_data.teamInfos[1].team_name = "";
        // An empty score, round or total-round string becomes 0. Any other value goes through
        // int.Parse, which throws FormatException for non-numeric text.
        m_data.teamInfos[0].score = string.IsNullOrEmpty(data["red_score"].ToString()) ? 0 : int.Parse(data["red_score"].ToString());
        m_data.teamInfos[1].score = string.IsNullOrEmpty(data["blue_score"].ToString()) ? 0 : int.Parse(data["blue_score"].ToString());
        m_data.currentRound = string.IsNullOrEmpty(data["round"].ToString()) ? 0 : int.Parse(data["round"].ToString());
        m_data.totalRound = string.IsNullOrEmpty(data["total_round"].ToString()) ? 0 : int.Parse(data["total_round"].ToString());
    }

    /// <summary>
    /// Keeps exactly the widgets that match the local robot type. An aerial robot gets the airplane
    /// bar and silo widget and loses the ground status bar; any other type gets the reverse. Each
    /// newly created widget is moved to the first sibling so it renders behind the rest, and
    /// repeated calls create nothing new.
    /// </summary>
    void CreateStatusbar()
    {
        if (m_data.rdata.robotType == (int)RobotType.AERIAL)
        {
            if (robotStatusbar != null)
            {
                Destroy(robotStatusbar);
                robotStatusbar = null;
            }
            if (siloItem == null)
            {
                siloItem = m_uiFactory.CreateSiloItem(panel_0);
                siloItem.transform.SetAsFirstSibling();
            }
            //打开机器人状态栏

            if (airplaneStatusbar == null)
            {
                airplaneStatusbar = m_uiFactory.CreateAirplaneStatusbar(panel_0);
                airplaneStatusbar.transform.SetAsFirstSibling();
            }
        }
        else
        {
            //关闭机器人状态栏
            if (airplaneStatusbar != null)
            {
                Destroy(airplaneStatusbar);
                airplaneStatusbar = null;
            }
            if (siloItem != null)
            {
                Destroy(siloItem);
                siloItem = null;
            }
            if (robotStatusbar == null)
            {
                //打开机器人状态栏
                robotStatusbar = m_uiFactory.CreateStatusbar(panel_0);
                robotStatusbar.transform.SetAsFirstSibling();
            }
        }
    }

    /// <summary>
    /// Stores the airplane status for the red or blue side according to the robot ID. Packets for
    /// any other ID are dropped.
    /// </summary>
    void OnAirplaneStatusNotify(RecvProtoEvent ev)
    {
        AirplaneStatusNotify protoInfo = (AirplaneStatusNotify)ev.proto;
        if (protoInfo.robotid == (int)ProtoDef.RobotID.ROBOT_ID_AIRPLANE)
        {
            m_data.redAirplaneStatus = protoInfo;
        }

        if (protoInfo.robotid == (int)ProtoDef.RobotID.ROBOT_ID_BLUE_AIRPLANE)
        {
            m_data.blueAirplaneStatus = protoInfo;
        }

    }

    void OnIslandInfoSync(RecvProtoEvent ev)
    {
        m_data.islandInfo = (IslandEnergyData)ev.proto;
    }

    /// <summary>
    /// Records the result fields, then creates at most one result animation. The choice depends on
    /// this client's own team, not the winner: team 0 gets the red-win animation and team 1 the
    /// blue-win one whenever WinTeamID is not 3. With WinTeamID 3, reason 8 picks the termination
    /// animation and any other reason the draw animation.
    /// </summary>
    void OnResultDataInfo(RecvProtoEvent ev)
    {
        var result = (ResultDataInfo)ev.proto;
        m_data.ResultInfo = result;
        m_data.GameOverReason = result.gameOverReasonID;
        m_data.WinTeamID = result.winner;
        m_data.result_total_round = result.total_round;
        m_data.result_game_id = result.GameID;
        if (validateAnimation == null)
        {
            if (m_data.ClientTeamID == 0 && m_data.WinTeamID != 3)
            {
                validateAnimation = m_uiFactory.CreateValidateAnimationRedWin();
                return;
            }

            if (m_data.ClientTeamID == 1 && m_data.WinTeamID != 3)
            {
                validateAnimation = m_uiFactory.CreateValidateAnimationBlueWin();
                return;
            }

            if (m_data.WinTeamID == 3)
            {
                if (m_data.GameOverReason == 8)
                {
                    validateAnimation = m_uiFactory.CreateValidateAnimationTermination();
                    return;
                }
                validateAnimation = m_uiFactory.CreateValidateAnimationDraw();
            }
        }
    }

    void OnOverLimit(RecvProtoEvent ev)
    {
        OverLimitNotify protoInfo = (OverLimitNotify)ev.proto;
        if (m_data.rdata.curHP < 0) return;
    }

    /// <summary>
    /// Copies exactly two entries of attack-rune status. The packet and m_data must both hold at
    /// least two.
    /// </summary>
    void OnAttackRuneSync(RecvProtoEvent ev)
    {
        AttackRuneStatusSyncData protoInfo = (AttackRuneStatusSyncData)ev.proto;
        for (int i = 0; i < 2; ++i)
        {
            m_data.attackRuneStatus[i].status = protoInfo.attackRuneStatus[i].status;
        }
    }

    /// <summary>
    /// runeId 0 goes to redRune and runeId 1 to blueRune. Any other ID is dropped.
    /// </summary>
    void OnRuneSync(RecvProtoEvent ev)
    {
        RuneSync protoInfo = (RuneSync)ev.proto;
        if (protoInfo.runeId == 0)
        {
            m_data.redRune = protoInfo;
        }
        if (protoInfo.runeId == 1)
        {
            m_data.blueRune = protoInfo;
        }
    }

    void OnRuneNotify(RecvProtoEvent ev)
    {
        RuneNotify protoInfo = (RuneNotify)ev.proto;

        // The enemy label is set when runeId equals this client's team ID, so team 0 with runeId 0
        // takes the enemy branches below. Any other pairing leaves the string empty.
        string forTeam = string.Empty;
        if (m_data.ClientTeamID == 0 && protoInfo.runeId == 0)
        {
            forTeam = "敌方";

        }
        if (m_data.ClientTeamID == 1 && protoInfo.runeId == 1)
        {
            forTeam = "敌方";
        }


        // States 2 and 7 pop a green notice only for the non-enemy case. States 3 and 8 pop red
        // for the enemy case and green otherwise. States 4 and 9 also spawn a rune widget before
        // popping. Any other state does nothing.
        if (protoInfo.state == 2)
        {
            if (forTeam == "敌方")
            {
                return;
            }
            MessageCenter.ShowGreenPop(LanguageManager.GetString("Rune_SmallRuneAvailable"));
        }
        if (protoInfo.state == 3)
        {
            if (forTeam == "敌方")
            {
                MessageCenter.ShowRedPop(LanguageManager.GetString("Rune_EnemySmallRuneAttempt"));

            }
            else
            {
                MessageCenter.ShowGreenPop(LanguageManager.GetString("Message_SmallEnergyActivating"));
            }

        }
        if (protoInfo.state == 4)
        {
            // The rune widget is created on every state-4 notice, marked as a small rune for the
            // packet's rune ID, and parented under panel_0.
            var runeItem = m_uiFactory.CreateBigRuneItem(panel_0).GetComponent<RuneItem>();
            runeItem.SetSmallRune(protoInfo.runeId);

            if (forTeam == "敌方")
            {
                MessageCenter.ShowRedPop(LanguageManager.GetString("Rune_EnemySmallRuneActivated"));

            }
            else
            {
                MessageCenter.ShowGreenPop(LanguageManager.GetString("Rune_SmallRuneActivated"));
            }
        }
        if (protoInfo.state == 7)
        {
            if (forTeam == "敌方")
            {
                return;
            }
            MessageCenter.ShowGreenPop(LanguageManager.GetString("Rune_AdvancedRuneAvailable"));
        }
        if (protoInfo.state == 8)
        {
            if (forTeam == "敌方")
            {
                MessageCenter.ShowRedPop(LanguageManager.GetString("Rune_EnemyAdvancedRuneAttempt"));
            }
            else
            {
                MessageCenter.ShowGreenPop(LanguageManager.GetString("Message_BigEnergyActivating"));
            }
        }
        if (protoInfo.state == 9)
        {
            var runeItem = m_uiFactory.CreateBigRuneItem(panel_0).GetComponent<RuneItem>();
            runeItem.SetBigRune(protoInfo.runeId);
            if (forTeam == "敌方")
            {
                MessageCenter.ShowRedPop(LanguageManager.GetString("Rune_EnemyAdvancedRuneActivated"));

            }
            else
            {
                MessageCenter.ShowGreenPop(LanguageManager.GetString("Rune_AdvancedRuneActivated"));
            }
        }
    }

    /// <summary>
    /// Handles a dart hit on a base. A base on another team gets a missile tip widget labelled with
    /// GetTeamID. A base on this client's team gets one reusable mask, re-targeted and set to 10 s
    /// on every hit. Hits on non-base robot IDs are ignored.
    /// </summary>
    public void OnMissleHitNotify(int team_id, int robot_id)
    {
        if (Utility.GetTeamByRobotId(robot_id) != m_data.ClientTeamID)
        {
            if (robot_id == (int)RobotID.R_ID_BASE || robot_id == (int)RobotID.B_ID_BASE)
            {
                var miss_hit_item = m_uiFactory.CreateMissleTipItem(panel_0).GetComponent<MissileItem>();
                miss_hit_item.SetDartHitBase(GetTeamID(robot_id));
            }
        }
        else
        {
            if (robot_id == (int)RobotID.R_ID_BASE || robot_id == (int)RobotID.B_ID_BASE)
            {
                if (missle == null)
                {
                    missle = UIWidgetFactory.Instance.CreateMissleMaskItem(gameObject.transform);
                    missle.GetComponent<MissileHitMask>().SetDartHitBase(Utility.GetTeamByRobotId(robot_id));
                    missle.GetComponent<MissileHitMask>().SetTime(10f);
                }
                else
                {
                    missle.GetComponent<MissileHitMask>().SetDartHitBase(Utility.GetTeamByRobotId(robot_id));
                    missle.GetComponent<MissileHitMask>().SetTime(10f);
                }

            }
        }
    }

    /// <summary>
    /// Applies chassis, shooter and gimbal power flags only when the packet is for the local robot.
    /// </summary>
    void OnPowerStatus(RecvProtoEvent ev)
    {
        var status = (S2C_设备上电状态_Notify)ev.proto;
        if (status.clientid != m_data.rdata.robotID)
        {
            return;
        }

        m_data.ChassisPower = status.底盘通电状态;
        m_data.ShooterPower = status.发射机构通电状态;
        m_data.PanPower = status.云台通电状态;

    }

    /// <summary>
    /// Maps robot IDs 1 to 11 to team 0 and 101 to 111 to team 1. Any other value also returns 0;
    /// for example 105 gives 1 and 50 gives 0.
    /// </summary>
    int GetTeamID(int robotid)
    {
        if (robotid >= 1 && robotid <= 11)
        {
            return 0;
        }
        if (robotid >= 101 && robotid <= 111)
        {
            return 1;
        }
        return 0;
    }

    void OnMapAngleOffset(RecvProtoEvent ev)
    {
        MapAngleOffset protoInfo = (MapAngleOffset)ev.proto;
        m_data.MapYawOffset = protoInfo.yawOffset;
    }

    /// <summary>
    /// Answers a version query by sending this client's Version back as ClientVersionAck.
    /// </summary>
    void OnVersionQuery(RecvProtoEvent ev)
    {
        ClientVersion ack = new ClientVersion();
        ack.version = m_data.Version;
        byte[] byte1 = ProtoManager.StructToBytes(ack);
        UINetManager.Instance.SendProto(ProtoDef.ClientVersionAck, byte1);
    }

    void OnSundrySync(RecvProtoEvent ev)
    {
        SundryInfo protoInfo = (SundryInfo)ev.proto;
        m_data.sundryInfo = protoInfo;
    }

    void OnSyncPerformance(RecvProtoEvent ev)
    {
        PerformanceSync protoInfo = (PerformanceSync)ev.proto;
        m_data.performance_hero = protoInfo.hero;
        m_data.performance_infantry = protoInfo.infantry;
    }

    /// <summary>
    /// Only kickoffs for the local robot are shown. Reason SERVER shows the server notice. JUDGER
    /// shows the judge notice unless progress equals the 过渡环节 member of GameStatus. ID_ERROR and
    /// ID_CONFLICT show the illegal-login notice. Other reasons are ignored, and Update hides the
    /// notices later.
    /// </summary>
    void OnKickOffRobotNotify(RecvProtoEvent ev)
    {
        var notify = (KickOffRobotNotify)ev.proto;
        if (notify.robotID != m_data.rdata.robotID) return;
        if (notify.reason == (byte)KickOffGameReason.SERVER)
        {
            if (!kickoff_byserver.activeSelf)
            {
                kickoff_byserver.SetActive(true);
            }
        }
        else
        {
            if (notify.reason == (byte)KickOffGameReason.JUDGER)
            {
                if (m_data.GameProgressStatus == (byte)GameStatus.过渡环节)
                {
                    return;
                }
                if (!kickoff_byjudge.activeSelf)
                {
                    kickoff_byjudge.SetActive(true);
                }

            }
            else
            {
                if (notify.reason == (byte)KickOffGameReason.ID_ERROR || notify.reason == (byte)KickOffGameReason.ID_CONFLICT)
                {
                    if (!kickoff_illegallogin.activeSelf)
                    {
                        kickoff_illegallogin.SetActive(true);
                    }
                }
            }
        }
    }

    void OnServerVersion(RecvProtoEvent ev)
    {
        ServerVersion protoInfo = (ServerVersion)ev.proto;
        // The version bytes are decoded as UTF-8 and trailing NULs trimmed. Any version containing
        // "1v1" switches gamemode to the Individual_MODE name and removes the coin, gain-point and
        // HP-package widgets.
        var version = Encoding.UTF8.GetString(protoInfo.version).Trim('\0');
        if (version.Contains("1v1"))
        {
            m_data.gamemode = GameMode.Individual_MODE.ToString();
            if (coin_item != null)
            {
                Destroy(coin_item);
                // The field is set to null after Destroy so later null checks, such as the one in
                // OnLoginStatus, skip the removed widget.
                coin_item = null;
            }
            if (gainPoint != null)
            {
                Destroy(gainPoint);
                gainPoint = null;
            }
            if (hp_package != null)
            {
                Destroy(hp_package);
                hp_package = null;
            }
        }
    }

    void OnSendEventTileZone(RecvProtoEvent recv)
    {
        var range = (EventTitleAndZoneNotify)recv.proto;
        m_data.islocal = range.isLocalData == 1 ? true : false;
    }

    void OnCommunicationByServer(RecvProtoEvent recv)
    {
        var alarmdata = (CommunicationByteData)recv.proto;
        // Reads the Communication header from the start of the payload. Only messages whose
        // receiver type is STUDENT_PC are encoded with Encoder_A5 and posted to the student-PC
        // loop; all other receiver types are dropped here.
        var info = (Communication)ProtoManager.BytesToStruct(alarmdata.data, 0, typeof(Communication));
        if (CommunicationUtility.GetReceiverType(info.receiverid) == (int)CommunicationType.TYPE.STUDENT_PC)
        {
            //给学生机发送信息 
            var senddata = new SendStudentPcProtoEvent(CommunicationCompiler.Encoder_A5(recv.proto));
            ThreadPool.StudentPCLoop.PostEvent(senddata);
        }
    }

    /// <summary>
    /// 接受从学生机发来的信息并发到服务器
    /// </summary>
    /// <param name="ev"></param>
    void OnCommunicationByStudentPC(RecvProtoEvent ev)
    {
        var proto = (CommunicationByteData)ev.proto;
        var info = (Communication)ProtoManager.BytesToStruct(proto.data, 0, typeof(Communication));
        // The sender ID is overwritten with this client's converted user ID. The header is then
        // re-serialized and copied over the start of the payload, so the forwarded bytes carry the
        // local sender.
        info.senderid = (ushort)CommunicationUtility.TransfromUserID(m_data.ClientUserID);
        var bytesdata = ProtoManager.StructToBytes(info);
        Array.Copy(bytesdata, 0, proto.data, 0, bytesdata.Length);
        // Team-array messages are forwarded only when the receiver maps to a different user than
        // this client. All other receiver types are always forwarded. Either way nothing is sent
        // unless the login status is success.
        if (CommunicationUtility.GetReceiverType(info.receiverid) == (int)CommunicationType.TYPE.TEAM_DATA_ARRAY)
        {
            if (m_data.ClientUserID != CommunicationUtility.TransfromCommunicationID(info.receiverid))
            {
                if (!(m_data.LoginStatus == (int)LoginStatusEnum.LOGSTATUS_SUCCESS))
                {
                    return;
                }
                UINetManager.Instance.SendProto(ProtoDef.ClientToServer, ProtoManager.StructToBytes(proto));
            }
        }
        else
        {
            if (!(m_data.LoginStatus == (int)LoginStatusEnum.LOGSTATUS_SUCCESS))
            {
                return;
            }
            UINetManager.Instance.SendProto(ProtoDef.ClientToServer, ProtoManager.StructToBytes(proto));
        }
    }
    void OnRFIDInvalidTimeSync(RecvProtoEvent ev)
    {
        RFIDSync protoInfo = (RFIDSync)ev.proto;
        m_data.rfidSync = protoInfo;
    }

    void OnSupplySync(RecvProtoEvent ev)
    {
        SupplySync ss = (SupplySync)ev.proto;
        // The supply ID from the packet is used directly as the index into supplyStatus.
        m_data.supplyStatus[ss.supplyId] = ss;
    }

    void OnElevatorNotify(RecvProtoEvent notify)
    {
        ElevatorNotify data = (ElevatorNotify)notify.proto;
        // Each notice needs the whole state value to equal one of three exact bit patterns. Any
        // other value, including partial matches, produces no message.
        if (data.state == 0b111111111)
        {
            MessageCenter.Show(LanguageManager.GetString("Message_FullLift"));
        }
        if (data.state == 0b10111010)
        {
            MessageCenter.Show(LanguageManager.GetString("Message_FirstWaveUp"));
        }
        if (data.state == 0b0)
        {
            MessageCenter.Show(LanguageManager.GetString("Message_ElevatorLanding"));
        }
    }

    private void OnSyncSilo(RecvProtoEvent ev)
    {
        SiloDevStatusSyncData protoInfo = (SiloDevStatusSyncData)ev.proto;
        // Stores the latest silo snapshot, whose per-team entries CheckSiloStatus reads each
        // frame.
        m_data.siloData = protoInfo;
    }

    void OnBaseShieldData(RecvProtoEvent ev)
    {
        m_data.baseShield = (SHIELDDATA)ev.proto;
    }

    void OnAirportSync(RecvProtoEvent ev)
    {
        AirportSync protoInfo = (AirportSync)ev.proto;
        // Environment IDs 24 and 25 are stored as the red and blue airport. Other IDs are dropped.
        if (protoInfo.envId == 24)
        {
            m_data.redAirport = protoInfo;
        }
        if (protoInfo.envId == 25)
        {
            m_data.blueAirport = protoInfo;
        }
    }
    /// <summary>
    /// When the local robot dies, the sundry panel is opened unless the robot is aerial.
    /// OnRobotResurgence closes it again when the same robot revives.
    /// </summary>
    void OnRobotDeath(RecvProtoEvent ev)
    {
        var robot = (RobotDeathNotify)ev.proto;
        if (robot.robotid_death == m_data.rdata.robotID)
        {
            if (m_data.rdata.robotType != (int)RobotType.AERIAL)
            {
                SinglePanel.Show(sundryItem);
            }
        }

    }

    void OnRobotResurgence(RecvProtoEvent ev)
    {
        var robot = (RobotResurgenceNotify)ev.proto;
        if (robot.robotId == m_data.rdata.robotID)
        {
            if (sundryItem.activeSelf)
            {
                sundryItem.SetActive(false);
            }
        }


    }
    /// <summary>
    /// Applies one buff change to the robot named by role_uid. Operation 1 updates every slot with
    /// a matching buff_uid, or appends a new slot when none matches. Operation 2 only updates
    /// existing slots, and operation 0 removes the first match. Only changes to the local robot are
    /// broadcast, as op 1 for added, 2 for updated and 0 for removed.
    /// </summary>
    void OnBuffDataSync(RecvProtoEvent ev)
    {
        BuffDataSync protoInfo = (BuffDataSync)ev.proto;
        var inx = (int)protoInfo.role_uid;
        if (!IsRobotIndex(inx) || m_data.robotsData[inx] == null)
        {
            return;
        }
        if (protoInfo.operation == 1)
        {
            bool repeat = false;
            // The loop does not break on a match, so every slot sharing the buff_uid is refreshed
            // and each one sends its own update event. msg_params is not refreshed here.
            for (int i = 0; i < m_data.robotsData[inx].buffSlots.Count; i++)
            {
                var tmp = m_data.robotsData[inx].buffSlots[i];
                if (tmp.buff_uid == protoInfo.buff_uid)
                {
                    repeat = true;
                    tmp.role_uid = protoInfo.role_uid;
                    tmp.buff_uid = protoInfo.buff_uid;
                    tmp.buff_tid = protoInfo.buff_tid;
                    tmp.buff_level = protoInfo.buff_level;
                    tmp.buff_visible = protoInfo.buff_visible;
                    tmp.buff_max_time = protoInfo.buff_max_time;
                    tmp.buff_left_time = protoInfo.buff_left_time;
                    if (inx == m_data.rdata.robotID)
                    {
                        UIBuffChangeEvent ev1 = new UIBuffChangeEvent(tmp);
                        ev1.robotid = inx;
                        ev1.op = 2;
                        notifier.SendEvent(ev1);
                    }
                    Debuger.Log("buff", string.Format("更新BUFF: role_uid:{0} , buff_uid:{1} ,buff_tid:{2} ,buff_level:{3} ,buff_visible:{4} ,buff_max_time:{5} ,buff_left_time:{6}",
                        tmp.role_uid,
                        tmp.buff_uid,
                        tmp.buff_tid,
                        tmp.buff_level,
                        tmp.buff_visible,
                        tmp.buff_max_time,
                        tmp.buff_left_time));
                }
            }

            if (!repeat)
            {
                BuffData tmp = new BuffData();
                tmp.role_uid = protoInfo.role_uid;
                tmp.buff_uid = protoInfo.buff_uid;
                tmp.buff_tid = protoInfo.buff_tid;
                tmp.buff_level = protoInfo.buff_level;
                tmp.buff_visible = protoInfo.buff_visible;
                tmp.buff_max_time = protoInfo.buff_max_time;
                tmp.buff_left_time = protoInfo.buff_left_time;
                // Only a newly added buff decodes msg_params, as GB2312 with trailing NULs
                // trimmed.
                tmp.msg_params = Encoding.GetEncoding("gb2312").GetString(protoInfo.msg_params);
                tmp.msg_params = tmp.msg_params.Trim('\0');
                m_data.robotsData[inx].buffSlots.Add(tmp);
                Debuger.Log("buff", string.Format("添加BUFF: role_uid:{0} , buff_uid:{1} ,buff_tid:{2} ,buff_level:{3} ,buff_visible:{4} ,buff_max_time:{5} ,buff_left_time:{6}",
                        tmp.role_uid,
                        tmp.buff_uid,
                        tmp.buff_tid,
                        tmp.buff_level,
                        tmp.buff_visible,
                        tmp.buff_max_time,
                        tmp.buff_left_time));
                if (inx == m_data.rdata.robotID)
                {
                    UIBuffChangeEvent ev1 = new UIBuffChangeEvent(tmp);
                    ev1.robotid = inx;
                    ev1.op = 1;
                    notifier.SendEvent(ev1);
                }
            }
        }
        else if (protoInfo.operation == 2)//修改
        {
            for (int i = 0; i < m_data.robotsData[inx].buffSlots.Count; i++)
            {
                var tmp = m_data.robotsData[inx].buffSlots[i];
                if (tmp.buff_uid == protoInfo.buff_uid)
                {
                    tmp.role_uid = protoInfo.role_uid;
                    tmp.buff_uid = protoInfo.buff_uid;
                    tmp.buff_tid = protoInfo.buff_tid;
                    tmp.buff_level = protoInfo.buff_level;
                    tmp.buff_visible = protoInfo.buff_visible;
                    tmp.buff_max_time = protoInfo.buff_max_time;
                    tmp.buff_left_time = protoInfo.buff_left_time;
                    if (inx == m_data.rdata.robotID)
                    {
                        UIBuffChangeEvent ev1 = new UIBuffChangeEvent(tmp);
                        ev1.robotid = inx;
                        ev1.op = 2;
                        notifier.SendEvent(ev1);
                    }
                }
            }
        }
        else if (protoInfo.operation == 0)//删除
        {
            // Deletion stops at the first matching slot. For a robot other than the local one it
            // breaks before any event is sent.
            for (int i = 0; i < m_data.robotsData[inx].buffSlots.Count; i++)
            {
                var tmp = m_data.robotsData[inx].buffSlots[i];
                if (tmp.buff_uid == protoInfo.buff_uid)
                {
                    m_data.robotsData[inx].buffSlots.RemoveAt(i);
                    Debuger.Log("buff", string.Format("删除BUFF: role_uid:{0} , buff_uid:{1} ,buff_tid:{2} ,buff_level:{3} ,buff_visible:{4} ,buff_max_time:{5} ,buff_left_time:{6}",
                        tmp.role_uid,
                        tmp.buff_uid,
                        tmp.buff_tid,
                        tmp.buff_level,
                        tmp.buff_visible,
                        tmp.buff_max_time,
                        tmp.buff_left_time));
                    if (inx != m_data.rdata.robotID)
                    {
                        break;
                    }
                    UIBuffChangeEvent ev1 = new UIBuffChangeEvent(tmp);
                    ev1.robotid = inx;
                    ev1.op = 0;
                    notifier.SendEvent(ev1);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds a robot's buff list after a reconnect. IDs must lie in 1 to Length-1. The existing
    /// slots are cleared, and listeners get op -1 when the robot is the local one. Every entry with
    /// a nonzero buff_uid is then added, and zero entries are skipped as empty.
    /// </summary>
    private void OnReLoginDataSync(RecvProtoEvent ev)
    {
        ReLoginDataSync protoInfo = (ReLoginDataSync)ev.proto;
        if ((int)protoInfo.role_uid >= m_data.robotsData.Length || protoInfo.role_uid <= 0) return;
        if (m_data.robotsData[protoInfo.role_uid] != null)
        {
            m_data.robotsData[protoInfo.role_uid].buffSlots.Clear();
        }
        if (protoInfo.role_uid == m_data.rdata.robotID)
        {
            UIBuffChangeEvent ev1 = new UIBuffChangeEvent();
            ev1.robotid = (int)protoInfo.role_uid;
            ev1.op = -1;
            notifier.SendEvent(ev1);
        }
        for (int i = 0; i < protoInfo.buffs.Length; i++)
        {
            if (protoInfo.buffs[i].buff_uid == 0)
            {
                continue;
            }
            BuffData tmp = new BuffData();
            tmp.role_uid = protoInfo.role_uid;
            tmp.buff_uid = protoInfo.buffs[i].buff_uid;
            tmp.buff_tid = protoInfo.buffs[i].buff_tid;
            tmp.buff_level = protoInfo.buffs[i].buff_level;
            tmp.buff_visible = protoInfo.buffs[i].buff_visible;
            tmp.buff_max_time = protoInfo.buffs[i].buff_max_time;
            tmp.buff_left_time = protoInfo.buffs[i].buff_left_time;
            tmp.msg_params = Encoding.GetEncoding("gb2312").GetString(protoInfo.buffs[i].msg_params).Trim('\0');
            m_data.robotsData[protoInfo.role_uid].buffSlots.Add(tmp);
            Debuger.Log("buff", string.Format("重连添加BUFF: role_uid:{0} , buff_uid:{1} ,buff_tid:{2} ,buff_level:{3} ,buff_visible:{4} ,buff_max_time:{5} ,buff_left_time:{6}",
                tmp.role_uid,
                tmp.buff_uid,
                tmp.buff_tid,
                tmp.buff_level,
                tmp.buff_visible,
                tmp.buff_max_time,
                tmp.buff_left_time));
            // This add event goes out for each restored buff whatever robot it belongs to, unlike
            // OnBuffDataSync, which broadcasts only for the local robot.
            UIBuffChangeEvent ev2 = new UIBuffChangeEvent(tmp);
            ev2.robotid = (int)protoInfo.role_uid;
            ev2.op = 1;
            notifier.SendEvent(ev2);
        }
    }

    void OnRFIDNotify(RecvProtoEvent ev)
    {
        RFIDNotify notify = (RFIDNotify)ev.proto;
        // The comparison record is built from the packet before the index checks, so the same
        // record is used for both the remove and the add paths.
        var tmp = new RFIDData();
        tmp.type = notify.type;
        tmp.area = notify.area;
        tmp.data0 = notify.data0;
        tmp.data1 = notify.data1;
        tmp.data2 = notify.data2;
        tmp.data3 = notify.data3;
        tmp.data4 = notify.data4;
        tmp.data5 = notify.data5;
        if (!IsRobotIndex((int)notify.s0id))
        {
            return;
        }
        if (m_data.robotsData[notify.s0id] == null)
        {
            return;
        }
        // Flag 0 removes the first stored entry that RFIDDataCompare reports equal. Flag 1 appends
        // the entry unless an equal one already exists, so duplicates are never added. Any other
        // flag is ignored.
        if (notify.flag == 0)
        {
            for (int i = 0; i < m_data.robotsData[notify.s0id].rfidSlots.Count; i++)
            {
                var rfid = m_data.robotsData[notify.s0id].rfidSlots[i];
                if (RFIDData.RFIDDataCompare(tmp, rfid))
                {
                    m_data.robotsData[notify.s0id].rfidSlots.RemoveAt(i);
                    break;
                }
            }
        }
        else
        {
            if (notify.flag == 1)
            {
                for (int i = 0; i < m_data.robotsData[notify.s0id].rfidSlots.Count; i++)
                {
                    var rfid = m_data.robotsData[notify.s0id].rfidSlots[i];
                    if (RFIDData.RFIDDataCompare(tmp, rfid))
                    {
                        return;
                    }
                }
                m_data.robotsData[notify.s0id].rfidSlots.Add(tmp);
            }
        }
    }

    void OnExchangeProStateNotify(RecvProtoEvent ev)
    {
        ExchangeProState info = (ExchangeProState)ev.proto;
        // Robot IDs below 100 fill exchange slot 0 and all others slot 1. So ID 2 goes to slot 0
        // and 102 to slot 1, matching the team split in GetTeamID.
        if (info.robot_id < 100)
        {
            m_data.exchange_pro_data[0].robot_id = info.robot_id;
            m_data.exchange_pro_data[0].is_online = info.is_online;
            m_data.exchange_pro_data[0].radar_state = info.radar_state;
            m_data.exchange_pro_data[0].rfid_state = info.rfid_state;
            m_data.exchange_pro_data[0].IR1 = info.IR1;
            m_data.exchange_pro_data[0].IR2 = info.IR2;
            m_data.exchange_pro_data[0].x = info.x;
            m_data.exchange_pro_data[0].y = info.y;
            m_data.exchange_pro_data[0].z = info.z;
            m_data.exchange_pro_data[0].pitch = info.pitch;
            m_data.exchange_pro_data[0].roll = info.roll;
            m_data.exchange_pro_data[0].yaw = info.yaw;
            m_data.exchange_pro_data[0].error_code = info.error_code;
            m_data.exchange_pro_data[0].goldCount = info.goldCount;
            m_data.exchange_pro_data[0].silverCount = info.silverCount;
            m_data.exchange_pro_data[0].state = info.state;
            m_data.exchange_pro_data[0].mineral_rfid_state = info.mineral_rfid_state;
        }
        else
        {
            m_data.exchange_pro_data[1].robot_id = info.robot_id;
            m_data.exchange_pro_data[1].is_online = info.is_online;
            m_data.exchange_pro_data[1].radar_state = info.radar_state;
            m_data.exchange_pro_data[1].rfid_state = info.rfid_state;
            m_data.exchange_pro_data[1].IR1 = info.IR1;
            m_data.exchange_pro_data[1].IR2 = info.IR2;
            m_data.exchange_pro_data[1].x = info.x;
            m_data.exchange_pro_data[1].y = info.y;
            m_data.exchange_pro_data[1].z = info.z;
            m_data.exchange_pro_data[1].pitch = info.pitch;
            m_data.exchange_pro_data[1].roll = info.roll;
            m_data.exchange_pro_data[1].yaw = info.yaw;
            m_data.exchange_pro_data[1].error_code = info.error_code;
            m_data.exchange_pro_data[1].goldCount = info.goldCount;
            m_data.exchange_pro_data[1].silverCount = info.silverCount;
            m_data.exchange_pro_data[1].state = info.state;
            m_data.exchange_pro_data[1].mineral_rfid_state = info.mineral_rfid_state;
        }
    }
}
