// The settings, performance, exchange and air-support panels and the small UI helpers, played as the scene holds
// them: each component on a GameObject with the inspector fields its job touches, keys through the stand-in Input,
// server messages on MainLoop, and a loopback listener on the server link playing the match server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using Xunit;

// the match server's end of the link: UINetManager connected to a loopback listener
sealed class LoopbackServer : IDisposable
{
    /// <summary>
    /// Port 0 lets the OS choose a free loopback port; the constructor reads the chosen port back
    /// from LocalEndpoint and hands it to UINetManager.Connect.
    /// </summary>
    readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 0);
    readonly TcpClient m_server;
    readonly NetworkStream m_stream;
    readonly bool m_passOthers;

    // passOthers: Next lets frames of other ids pass by (heartbeats and speed syncs of a logged-in battle scene)
    public LoopbackServer(bool passOthers = false)
    {
        m_passOthers = passOthers;
        m_listener.Start();
        bool connected = false;
        // The success handler is registered on MainLoop before Connect is called, so the connect
        // event cannot arrive before anyone listens; Clear drops the handler once the flag is set,
        // so it does not outlive the constructor.
        Notifier link = new Notifier(ThreadPool.MainLoop);
        link.AddEvent(BaseEventID.CONNECT_CLIENT_TCP_SUCCESS, new Action<ConnectClientTcpSuccssEvent>(ev => connected = true));
        UINetManager.Instance.Connect("127.0.0.1", ((IPEndPoint)m_listener.LocalEndpoint).Port);
        // AcceptTcpClient blocks until the client's connection is queued on the listener, so the
        // server end exists before the main loop is pumped for the success event.
        m_server = m_listener.AcceptTcpClient();
        Assert.True(Host.PumpUntil(() => connected));
        link.Clear();
        m_stream = m_server.GetStream();
        // Bounds each blocking read to 5000 ms, so a frame shorter than its length prefix fails
        // the test instead of hanging it.
        m_stream.ReadTimeout = 5000;
    }

    /// <summary>
    /// Pumps the main loop until the socket holds at least count bytes, so the client's pending
    /// work can run and ReadExactly then returns without waiting.
    /// </summary>
    byte[] Read(int count)
    {
        Assert.True(Host.PumpUntil(() => m_server.Available >= count), "nothing reached the server");
        byte[] buf = new byte[count];
        m_stream.ReadExactly(buf, 0, count);
        return buf;
    }

    // the payload of the next frame, which must carry this id
    public byte[] Next(int id)
    {
        byte[] frame;
        do
        {
            // A frame is a two-byte length read with BitConverter in host byte order, then that
            // many bytes whose first two are the id; for example, prefix 5 gives a two-byte id and
            // a three-byte payload.
            frame = Read(BitConverter.ToUInt16(Read(2), 0));
        }
        while (m_passOthers && BitConverter.ToUInt16(frame, 0) != id);
        // Without passOthers, a frame with any other id fails here; with it, reaching this line
        // means the ids already match.
        Assert.Equal(id, BitConverter.ToUInt16(frame, 0));
        // Drops the two id bytes, so callers see only the payload.
        return frame[2..];
    }

    // the text of the next GM order (GameMangerCommand: len, cmd[128])
    public string Gm()
    {
        byte[] payload = Next(ProtoDef.GMCommand);
        // The first payload byte is the byte count of the UTF-8 text that follows it; for example,
        // "-callairplane 6" arrives as 15 followed by its 15 bytes.
        return Encoding.UTF8.GetString(payload, 1, payload[0]);
    }

    // a frame from the server to the client
    public void Send(byte[] frame)
    {
        // The bytes go out exactly as given, so the caller builds the length prefix and id itself.
        m_stream.Write(frame);
    }

    public void AssertNothing()
    {
        // The predicate never holds, so this only runs the main loop until the 200 limit; no bytes
        // waiting afterwards means the client sent nothing more in that time.
        Host.PumpUntil(() => false, 200);
        Assert.Equal(0, m_server.Available);
    }

    public void Dispose()
    {
        // The client side is closed first and the server socket and listener after; the closing
        // pump lets disconnect handling finish before the next test connects again.
        UINetManager.Instance.CloseConnect();
        m_server.Close();
        m_listener.Stop();
        Host.PumpUntil(() => false, 100);
    }
}

/// <summary>
/// Each test builds only the components and inspector fields its checks touch; Dispose puts back
/// the shared singleton state the tests change, because ClientDataManager and DataManager outlive
/// each test instance.
/// </summary>
public class PanelTests : IDisposable
{
    readonly ClientDataManager m_data = ClientDataManager.Instance;
    readonly List<GameObject> m_objects = new List<GameObject>();

    public PanelTests()
    {
        // Runs before each test, since xUnit builds a new class instance for each fact.
        Host.Boot();
    }

    public void Dispose()
    {
        foreach (GameObject go in m_objects)
        {
            // Destroy is deferred by Unity until the end of a frame, so the Frame call below is
            // what actually removes these objects.
            UnityEngine.Object.Destroy(go);
        }
        EngineHost.Frame(0.02f);
        // Resets each robot's data, then the login, progress, own-robot slot, team, exchange
        // station, coins and airplane status that the tests set.
        foreach (RobotUIData robot in m_data.GetRobotDataIterator())
        {
            robot.ClearData();
        }
        m_data.LoginStatus = 0;
        m_data.GameProgressStatus = 0;
        m_data.rdata = m_data.robotsData[0];
        m_data.ClientTeamID = 0;
        m_data.exchange_pro_data[0] = new ExchangeDataPro();
        m_data.teamInfos[0].coinNum = 0;
        m_data.redAirplaneStatus = null;
    }

    /// <summary>
    /// Every object goes into m_objects for Dispose; an object created inactive does not run Awake
    /// or Start for components added to it until it is activated.
    /// </summary>
    GameObject Go(string name, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.SetActive(active);
        m_objects.Add(go);
        return go;
    }

    /// <summary>
    /// Adds a single component of type T on a new tracked object named as given.
    /// </summary>
    T UI<T>(string name) where T : Component
    {
        return Go(name).AddComponent<T>();
    }

    // the own robot, logged in, connected and alive
    RobotUIData Own(int robotId)
    {
        // The chained assignment makes this slot the current robot and also returns it; the join,
        // connection and survival flags plus 100 HP describe a robot that is logged in and alive.
        RobotUIData own = m_data.rdata = m_data.robotsData[robotId];
        m_data.LoginStatus = 1;
        own.robotStatus.joinState = own.robotStatus.connState = own.robotStatus.survivalState = true;
        own.curHP = 100;
        return own;
    }

    [Fact]
    public void SettingPanelSlidersSetTheValuesAndShowsVersionAndLinkLamps()
    {
        SettingPanel panel = Go("SettingPanel").AddComponent<SettingPanel>();
        panel.version = UI<Text>("version");
        panel.sensitiveValue = UI<Text>("sensitiveValue");
        panel.volumeValue = UI<Text>("volumeValue");
        panel.BgVolumeValue = UI<Text>("BgVolumeValue");
        panel.sensitiveslider = UI<Slider>("sensitiveslider");
        panel.volumeSlider = UI<Slider>("volumeSlider");
        panel.bgvolumeSlider = UI<Slider>("bgvolumeSlider");
        panel.serialPort = UI<Image>("serialPort");
        panel.connect = UI<Image>("connect");
        panel.speedRate = UI<Text>("speedRate");
        panel.mode = UI<Text>("mode");
        panel.aisle = UI<Text>("aisle");
        panel.green = Color.green;
        panel.red = Color.red;
        // The first frame runs the panel's Start and Update, which is when the version text gets
        // filled in.
        EngineHost.Frame(0.02f);
        Assert.Equal("1.0.0.0", panel.version.text);

        VideoSerialPortManager video = VideoSerialPortManager.Instance;
        // The current video port state is kept, so the finally block can post it back once the
        // test has posted its own states.
        string port = video.IsConnected ? video.CurPortName : null;
        Action<string> videoPort = msg =>
        {
            ThreadPool.MainLoop.PostEvent(new UpdateVideoSerialPortStatusEvent(msg));
            // A 0.2 s frame is longer than the 0.1 s lamp refresh, so at least one refresh sees
            // the posted status.
            EngineHost.Frame(0.2f);
        };
        try
        {
            panel.sensitiveslider.value = 7.6f;
            panel.volumeSlider.value = 40;
            panel.bgvolumeSlider.value = 25;
            // Slider 7.6 gives sensitivity 7, not 8, so the fraction is dropped rather than
            // rounded; the whole values 40 and 25 pass through unchanged.
            Assert.Equal((7, 40, 25), (DataManager.Instance.MouseSensitive, DataManager.Instance.currentVolume, DataManager.Instance.currentBGVolume));
            Assert.Equal(("7", "40", "25"), (panel.sensitiveValue.text, panel.volumeValue.text, panel.BgVolumeValue.text));

            // the lamps every 0.1 s: video port and transmitter linked, speed 12 on channel 3 in race mode; then both lost
            m_data.tx_connect = (int)TxConnectState.Connected;
            m_data.current_speed_rate = 12;
            m_data.current_freq = 3;
            m_data.current_country_code = 0;
            videoPort("Connected : COM9");
            Assert.Equal((Color.green, Color.green), (panel.serialPort.color, panel.connect.color));
            Assert.Equal(("12", "3", LanguageManager.GetString("Message_Race")), (panel.speedRate.text, panel.aisle.text, panel.mode.text));
            m_data.tx_connect = 0;
            // With tx_connect 0 and country code 255, the lamps turn red, the speed text falls
            // back to "0" and the mode shows the inactivated message.
            m_data.current_country_code = 255;
            videoPort("Closed");
            Assert.Equal((Color.red, Color.red, "0"), (panel.serialPort.color, panel.connect.color, panel.speedRate.text));
            Assert.Equal(LanguageManager.GetString("Message_Inactivated"), panel.mode.text);
        }
        finally
        {
            videoPort(port == null ? "Closed" : "Connected : " + port);
            m_data.current_speed_rate = m_data.current_freq = 0;
            // 50 is the value the three settings are put back to after the test.
            DataManager.Instance.MouseSensitive = DataManager.Instance.currentVolume = DataManager.Instance.currentBGVolume = 50;
        }
    }

    [Fact]
    public void SettingPanelUiSetsCrosshairAndControlTypeAndHidesOrClearsTheCustomUi()
    {
        GameObject canvas = Go("CustomUICanvas");
        CustomUICtl custom = canvas.AddComponent<CustomUICtl>();
        // VectorLine_Canvas is the object whose children the clear button removes, as checked
        // below.
        custom.VectorLine_Canvas = Go("VectorCanvas");
        SettingPanel_UI panel = Go("SettingPanel_UI").AddComponent<SettingPanel_UI>();
        panel.corssLabel = UI<Text>("corssLabel");
        panel.controlLabel = UI<Text>("controlLabel");
        panel.btn_hid = UI<Button>("btn_hid");
        // The hide button's label is a child Text, read through GetComponentInChildren after each
        // press.
        UI<Text>("hidText").transform.SetParent(panel.btn_hid.transform, false);
        panel.btn_clear = UI<Button>("btn_clear");
        panel.btn_transCross = UI<Button>("btn_transCross");
        panel.btn_transControlType = UI<Button>("btn_transControlType");
        // Both pickers start inactive, so the first open presses show what each button activates.
        panel.transCorssObj = Go("transCorssObj", false);
        panel.transControlTypeObj = Go("transControlTypeObj", false);
        panel.btn_showCorss = UI<Button>("btn_showCorss");
        panel.btn_hideCorss = UI<Button>("btn_hideCorss");
        panel.btn_showControl = UI<Button>("btn_showControl");
        panel.btn_hideControl = UI<Button>("btn_hideControl");
        panel.showChecked = UI<Image>("showChecked");
        panel.hideChecked = UI<Image>("hideChecked");
        panel.ControlPort = UI<Image>("ControlPort");
        panel.showControlChecked = UI<Image>("showControlChecked");
        panel.hideControlChecked = UI<Image>("hideControlChecked");
        panel.showText = UI<Text>("showText");
        panel.hideText = UI<Text>("hideText");
        panel.showControlText = UI<Text>("showControlText");
        panel.hideControlText = UI<Text>("hideControlText");
        try
        {
            m_data.setGunSight = false;
            EngineHost.Frame(0.2f);
            // With setGunSight false, the crosshair label reads as hidden after a frame.
            Assert.Equal(LanguageManager.GetString("SitePanel_Hide"), panel.corssLabel.text);

            // the crosshair picker marks the current choice; "show" sets it and closes the picker
            panel.btn_transCross.onClick.Invoke();
            // Opening the crosshair picker marks the current choice; with setGunSight false, the
            // hide mark is the active one.
            Assert.True(panel.transCorssObj.activeSelf && panel.hideChecked.gameObject.activeSelf);
            Assert.False(panel.showChecked.gameObject.activeSelf);
            panel.btn_showCorss.onClick.Invoke();
            EngineHost.Frame(0.2f);
            Assert.True(m_data.setGunSight);
            Assert.False(panel.transCorssObj.activeSelf);
            Assert.Equal(LanguageManager.GetString("SitePanel_Display"), panel.corssLabel.text);

            // the control-type picker closes the crosshair one
            panel.btn_transCross.onClick.Invoke();
            // Opening the control-type picker while the crosshair picker is open closes the
            // crosshair picker first.
            panel.btn_transControlType.onClick.Invoke();
            Assert.False(panel.transCorssObj.activeSelf);
            Assert.True(panel.transControlTypeObj.activeSelf && panel.hideControlChecked.gameObject.activeSelf);
            panel.btn_showControl.onClick.Invoke();
            Assert.True(m_data.setControlType);
            panel.btn_transControlType.onClick.Invoke();
            Assert.True(panel.showControlChecked.gameObject.activeSelf);
            panel.btn_hideControl.onClick.Invoke();
            Assert.False(m_data.setControlType);

            // hide / show the custom UI, then clear what it drew
            panel.btn_hid.onClick.Invoke();
            Assert.False(canvas.activeSelf);
            // After a press, the hide button's text names the action the next press will take:
            // display while the canvas is hidden, hide while it is shown.
            Assert.Equal(LanguageManager.GetString("SitePanel_Display"), panel.btn_hid.GetComponentInChildren<Text>().text);
            panel.btn_hid.onClick.Invoke();
            Assert.True(canvas.activeSelf);
            Assert.Equal(LanguageManager.GetString("SitePanel_Hide"), panel.btn_hid.GetComponentInChildren<Text>().text);
            GameObject drawn = Go("drawn");
            drawn.transform.SetParent(custom.VectorLine_Canvas.transform, false);
            panel.btn_clear.onClick.Invoke();
            EngineHost.Frame(0.02f);
            // Unity's overloaded == reports a destroyed object as null once the frame has run,
            // which shows the clear button destroyed the child of the vector canvas.
            Assert.True(drawn == null);
        }
        finally
        {
            ((INotifier)typeof(CustomUICtl).GetField("notifier", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(custom)).Clear();
            // The CustomUICtl's private notifier was cleared above through reflection, so its
            // handlers do not reach later tests; the crosshair flag is reset as well.
            m_data.setGunSight = false;
        }
    }
    /// <summary>
    /// Builds a 243 notify for the given client id with three performance entries (chassis, first
    /// shooter, second shooter); each type text is stored as Base64 through
    /// Utility.GetBase64FromStr, and fewer than three types throws.
    /// </summary>
    static S2C_性能体系_Notify_数据 Performance(int clientid, params string[] types)
    {
        性能体系_数据[] data = new 性能体系_数据[3];
        for (int i = 0; i < 3; i++)
        {
            data[i].性能类型 = Utility.GetBase64FromStr(types[i]);
        }
        return new S2C_性能体系_Notify_数据 { clientid = (byte)clientid, data = data };
    }

    [Fact]
    public void PerformanceDropdownsSend244AreRefreshedBy243AndLockInTheMatch()
    {
        using LoopbackServer server = new LoopbackServer();
        // The own robot slot is set while LoginStatus is still 0, so the first frame shows the
        // logged-out state.
        m_data.rdata = m_data.robotsData[3];
        SettingPanel_Performance panel = Go("SettingPanel_Performance").AddComponent<SettingPanel_Performance>();
        Dropdown[] dps = new Dropdown[3];
        string[] names = { "ChassisOp", "Shoot1Op", "Shoot2Op" };
        for (int i = 0; i < 3; i++)
        {
            dps[i] = UI<Dropdown>(names[i]);
            // Each dropdown gets its own caption Text, so the shown caption can be compared
            // against localized names.
            dps[i].captionText = UI<Text>(names[i] + "Label");
        }
        (panel.Chassis, panel.Shoot1, panel.Shoot2) = (dps[0], dps[1], dps[2]);
        panel.ChassisText = UI<Text>("ChassisText");
        panel.Shoot1Text = UI<Text>("Shoot1Text");
        panel.Shoot2Text = UI<Text>("Shoot2Text");
        // The grey the panel gives its labels while nothing can be set.
        Color gray = new Color(0.345f, 0.345f, 0.345f);

        // logged out: grey and not settable
        EngineHost.Frame(0.02f);
        Assert.Equal(gray, panel.ChassisText.color);
        Assert.All(dps, dp => Assert.False(dp.interactable));
        Assert.Equal(LanguageManager.GetString("SitePanel_CannotSetting"), panel.Chassis.captionText.text);

        // logged in, 243 for the own robot shows its current types; the second shooter is not fitted
        Own(3);
        EngineHost.Frame(0.02f);
        Assert.Equal(Color.white, panel.ChassisText.color);
        // With the notify for robot 3, the chassis dropdown takes index 1 of its 5 options and the
        // first shooter takes index 2, both with localized captions.
        BattleScene.Post(ProtoDef.S2C_性能体系_Notify_数据, Performance(3, "血量优先", "弹速优先", "初始设置"));
        Assert.Equal((1, 5, LanguageManager.GetString("SitePanel_HPfocused")), (panel.Chassis.value, panel.Chassis.options.Count, panel.Chassis.captionText.text));
        Assert.Equal((2, LanguageManager.GetString("SitePanel_Projectilespeedfocused")), (panel.Shoot1.value, panel.Shoot1.captionText.text));
        Assert.True(panel.Chassis.interactable && panel.Shoot1.interactable);
        Assert.False(panel.Shoot2.interactable);
        // A notify for client 4 is not about the own robot, so the chassis stays at index 1.
        BattleScene.Post(ProtoDef.S2C_性能体系_Notify_数据, Performance(4, "功率优先", "初始设置", "初始设置"));
        Assert.Equal(1, panel.Chassis.value);

        // a pick goes out as 244 with GB2312-Base64 strings
        panel.Chassis.value = 2;
        C2S_性能体系_Req_设置性能类型 req = (C2S_性能体系_Req_设置性能类型)ProtoManager.BytesToStruct(server.Next(244), 0, typeof(C2S_性能体系_Req_设置性能类型));
        Assert.Equal((3, "步兵", "功率优先", 0), (req.clientid, Utility.GetGB2312FromBase64(req.目标类型), Utility.GetGB2312FromBase64(req.性能类型), req.是否设置副武器));
        panel.Shoot1.value = 4;
        req = (C2S_性能体系_Req_设置性能类型)ProtoManager.BytesToStruct(server.Next(244), 0, typeof(C2S_性能体系_Req_设置性能类型));
        Assert.Equal(("17mm", "自动模式"), (Utility.GetGB2312FromBase64(req.目标类型), Utility.GetGB2312FromBase64(req.性能类型)));

        // in the match (progress 5) a chosen type is locked, the initial one stays settable
        BattleScene.Post(ProtoDef.CurGameProgressAck, new CurrentProgress { curProgress = 5 });
        Assert.Equal((false, 1, LanguageManager.GetString("SitePanel_HPfocused")), (panel.Chassis.interactable, panel.Chassis.options.Count, panel.Chassis.captionText.text));
        // An entry back at "初始设置" unlocks the chassis, while the first shooter, now on the cooling
        // type, is locked.
        BattleScene.Post(ProtoDef.S2C_性能体系_Notify_数据, Performance(3, "初始设置", "冷却优先", "初始设置"));
        Assert.True(panel.Chassis.interactable);
        Assert.False(panel.Shoot1.interactable);
        Assert.Equal(LanguageManager.GetString("SitePanel_Coolingfocused"), panel.Shoot1.captionText.text);
        // The refreshes driven by 243 and by the progress change sent no 244, only the two picks
        // did.
        server.AssertNothing();

        // a dropdown row greys out the auto and balance types and everything while the robot is dead
        Toggle row = UI<Toggle>("Item");
        DropDownItem item = row.gameObject.AddComponent<DropDownItem>();
        item.label = UI<Text>("Item Label");
        item.label.text = LanguageManager.GetString("SitePanel_Autochassis");
        EngineHost.Frame(0.02f);
        // A row whose label is the auto chassis type is disabled and greyed; a row with the HP
        // type stays white and interactable until curHP drops to 0.
        Assert.Equal((false, Color.gray), (row.interactable, item.label.color));
        item.label.text = LanguageManager.GetString("SitePanel_HPfocused");
        EngineHost.Frame(0.02f);
        Assert.Equal((true, Color.white), (row.interactable, item.label.color));
        m_data.rdata.curHP = 0;
        EngineHost.Frame(0.02f);
        Assert.False(row.interactable);
    }

    [Fact]
    public void ExchangePanelWalksTheStationStatesAndSendsItsGmCommandsInOrder()
    {
        using LoopbackServer server = new LoopbackServer();
        // The station's robot slot is set without logging in, so the first H press is refused.
        m_data.rdata = m_data.robotsData[2];
        ExchangePanel panel = Go("ExchangeItem").AddComponent<ExchangePanel>();
        (panel.p1, panel.p2, panel.p3, panel.p4) = (Go("p1"), Go("p2"), Go("p3"), Go("p4"));
        panel.p1_label = UI<Text>("p1_label");
        panel.p3_label1 = UI<Text>("p3_label1");
        panel.p3_label2 = UI<Text>("p3_label2");
        panel.p4_label = UI<Text>("p4_label");
        panel.p4_label2 = UI<Text>("p4_label2");
        panel.H_bg = UI<Image>("H_bg");
        (panel.h_able, panel.h_unable) = (new Sprite(), new Sprite());
        ExchangeDataPro station = m_data.exchange_pro_data[0];
        // Returns the first active page of p1 to p4, or null if none is active.
        Func<GameObject> shown = () => Array.Find(new[] { panel.p1, panel.p2, panel.p3, panel.p4 }, p => p.activeSelf);

        // refused: logged out, then while the station finishes the last exchange
        EngineHost.Frame(0.02f);
        Assert.Equal(("客户端未登录，无法兑换", panel.h_unable), (panel.p1_label.text, panel.H_bg.sprite));
        // Logged out, H only shows the refusal; the same happens below while the station is in
        // Finish.
        Host.Press(KeyCode.H);
        Own(2);
        station.is_online = 1;
        station.state = (byte)ExchangeStatusFromServer.Finish;
        Host.Press(KeyCode.H);
        Assert.Equal("请等待上一次兑换流程结束", panel.p1_label.text);

        // H starts; off the RFID point Y forces; T asks to stop, N goes back, T and Y stop
        station.state = (byte)ExchangeStatusFromServer.Init;
        EngineHost.Frame(0.02f);
        Assert.Equal(("按\"H\"启动兑换", panel.h_able, panel.p1), (panel.p1_label.text, panel.H_bg.sprite, shown()));
        Host.Press(KeyCode.H);
        Assert.Equal(("未在兑换点，请按\"Y\"", panel.p3), (panel.p3_label1.text, shown()));
        Host.Press(KeyCode.Y);
        Host.Press(KeyCode.T);
        Assert.Same(panel.p2, shown());
        Host.Press(KeyCode.N);
        Assert.Equal(("未在兑换点，请按\"Y\"", panel.p3), (panel.p3_label1.text, shown()));
        Host.Press(KeyCode.T);
        Host.Press(KeyCode.Y);
        Assert.Same(panel.p1, shown());

        // on the point: the station moves, takes the ore (Y confirms), checks it, and 447 tells the coins
        station.rfid_state = 1;
        Host.Press(KeyCode.H);
        station.state = (byte)ExchangeStatusFromServer.Move;
        EngineHost.Frame(0.02f);
        Assert.Equal("运动中...", panel.p4_label.text);
        station.state = (byte)ExchangeStatusFromServer.DROP;
        station.mineral_rfid_state = 1;
        EngineHost.Frame(0.02f);
        EngineHost.Frame(0.02f);
        // In DROP, with mineral_rfid_state 1, the ore is reported as detected and Y confirms the
        // exchange.
        Assert.Equal(("放入矿石后请按\"Y\"确定兑换", "已检测到矿石"), (panel.p3_label1.text, panel.p3_label2.text));
        Host.Press(KeyCode.Y);
        station.state = (byte)ExchangeStatusFromServer.Clear;
        EngineHost.Frame(0.02f);
        Assert.Equal("正在检测矿石信息...", panel.p4_label.text);
        BattleScene.Post(ProtoDef.MineralExchangeNotify, new MineralExchangeNotify { teamId = 1, mineralType = 1, value = 9 });
        // A notify for team 1 is not for ClientTeamID 0, so the label still reads as checking; the
        // one for team 0 shows its value, 75 coins.
        Assert.Equal("正在检测矿石信息...", panel.p4_label.text);
        BattleScene.Post(ProtoDef.MineralExchangeNotify, new MineralExchangeNotify { teamId = 0, mineralType = 2, value = 75 });
        Assert.Equal("兑换矿石成功，金币+75", panel.p4_label.text);

        // 104 starts over
        station.state = (byte)ExchangeStatusFromServer.Init;
        // The progress ack, with the station back in Init, returns the panel to p1.
        BattleScene.Post(ProtoDef.CurGameProgressAck, new CurrentProgress { curProgress = 5 });
        Assert.Same(panel.p1, shown());
        // Exactly five GM orders were sent across the presses above, each with the same
        // "-exchangeproaction 13 " prefix; stripping it leaves 1, 3, 2, 1, 4 in send order, and
        // AssertNothing shows no sixth.
        Assert.Equal(new[] { "1", "3", "2", "1", "4" }, new[] { server.Gm(), server.Gm(), server.Gm(), server.Gm(), server.Gm() }.Select(s => s.Replace("-exchangeproaction 13 ", "")));
        server.AssertNothing();
    }

    [Fact]
    public void CallHelpIsFreeFirstThenCosts300AndYSendsTheCall()
    {
        using LoopbackServer server = new LoopbackServer();
        RobotUIData own = Own(6);
        // The small shooter detected, progress 5 and the middle map hidden are the conditions the
        // panel checks before it offers a call; countleft 3 is the untouched allowance.
        own.robotModule.smallShooterDetect[0] = true;
        m_data.GameProgressStatus = 5;
        m_data.redAirplaneStatus = new AirplaneStatusNotify { countleft = 3 };
        DataManager.Instance.isMiddleMapShow = false;
        CallHelp help = Go("CallHelp").AddComponent<CallHelp>();
        help.tip = UI<Text>("tip");
        help.Check = Go("Check", false);
        help.Tip = Go("Tip");
        help.bg = UI<Image>("bg");
        help.CoinTip = UI<Text>("CoinTip");
        (help.Able, help.Unable) = (new Sprite(), new Sprite());

        // the first call is free: H asks, N cancels, H and Y send it
        EngineHost.Frame(0.02f);
        // With countleft 3, the offer costs 0 coins and shows the Able sprite.
        Assert.Equal(("按下\"H\"使用0金币召唤空中支援", help.Able), (help.tip.text, help.bg.sprite));
        Host.Press(KeyCode.H);
        // H opens the confirm box in place of the tip; N closes it again without sending anything.
        Assert.True(help.Check.activeSelf);
        Assert.False(help.Tip.activeSelf);
        Assert.Equal(string.Format(LanguageManager.GetString("Cost_Coins"), 0), help.CoinTip.text);
        Host.Press(KeyCode.N);
        Assert.False(help.Check.activeSelf);
        Assert.True(help.Tip.activeSelf);
        Host.Press(KeyCode.H);
        Host.Press(KeyCode.Y);
        Assert.False(help.Check.activeSelf);
        // Y sends the call as a GM order carrying the own robot id 6.
        Assert.Equal("-callairplane 6", server.Gm());

        // then 300 coins: refused with fewer, offered with enough; none left when the count is out
        m_data.redAirplaneStatus.countleft = 2;
        m_data.teamInfos[0].coinNum = 299;
        // After the count drops to 2, a call costs 300; a 3 s frame is run before the next press.
        EngineHost.Frame(3f);
        Host.Press(KeyCode.H);
        // 299 coins is one short of 300, so H only shows the refusal and the Unable sprite and
        // opens no confirm box.
        Assert.Equal(("金币不足, 无法召唤空中支援", help.Unable), (help.tip.text, help.bg.sprite));
        Assert.False(help.Check.activeSelf);
        m_data.teamInfos[0].coinNum = 300;
        Host.Press(KeyCode.H);
        Assert.Equal(("按下\"H\"使用300金币召唤空中支援", help.Able), (help.tip.text, help.bg.sprite));
        Assert.True(help.Check.activeSelf);
        m_data.redAirplaneStatus.countleft = 0;
        EngineHost.Frame(0.02f);
        EngineHost.Frame(0.02f);
        // With countleft 0, the tip says the calls are used up and the open confirm box is closed.
        Assert.Equal("空中支援机会已耗尽", help.tip.text);
        Assert.False(help.Check.activeSelf);
        // The refused press and the confirm box closed by the empty count sent no order.
        server.AssertNothing();
    }
    // a prefab: under an inactive root, so it never runs itself
    GameObject Prefab(string name)
    {
        GameObject go = Go(name);
        go.transform.SetParent(Go("Assets", false).transform, false);
        return go;
    }

    [Fact]
    public void SinglePanelPanelLastTimeWidgetFactoryAndSpriteManager()
    {
        // one panel at a time; the setting-like panels free the cursor, the others lock it
        GameObject setting = Go("SettingPanel(Clone)", false);
        GameObject tab = Go("TabItem(Clone)", false);
        SinglePanel.Show(setting);
        Assert.Equal((true, CursorLockMode.None, true, false), (setting.activeSelf, Cursor.lockState, Cursor.visible, GameManager.Instance.bReadUserInput));
        // TransEnable hides the current panel and shows the tab; calling it again on the shown tab
        // hides it.
        SinglePanel.TransEnable(tab);
        Assert.Equal((false, true, CursorLockMode.Locked, false, true), (setting.activeSelf, tab.activeSelf, Cursor.lockState, Cursor.visible, GameManager.Instance.bReadUserInput));
        SinglePanel.TransEnable(tab);
        Assert.False(tab.activeSelf);
        SinglePanel.Show(setting);
        SinglePanel.HideCurrent();
        Assert.Equal((false, CursorLockMode.Locked, true), (setting.activeSelf, Cursor.lockState, GameManager.Instance.bReadUserInput));

        // a timed tip: destroyed after its time, or only marked as done
        PanelLastTime kept = Go("KickOffTip").AddComponent<PanelLastTime>();
        PanelLastTime gone = Go("Tip").AddComponent<PanelLastTime>();
        (kept.latetime, gone.latetime, gone.autoDestroy) = (1f, 1f, true);
        // Both tips last 1 s: after 0.6 s neither is done, after 1.2 s the kept one reports done
        // and the autoDestroy one has been destroyed.
        EngineHost.Frame(0.6f);
        Assert.False(kept.CanbeDestroy());
        EngineHost.Frame(0.6f);
        Assert.True(kept.CanbeDestroy());
        Assert.True(gone == null);

        // the factory finds the battle canvas and puts loaded prefabs into the given panel
        GameObject canvas = Go("Canvas");
        GameObject battle = Go("BattlePanel");
        battle.transform.SetParent(canvas.transform, false);
        for (int i = 0; i < 3; i++)
        {
            Go("Panel_" + i).transform.SetParent(battle.transform, false);
        }
        // Resources.Add registers each prefab under the path the factory loads it from.
        Resources.Add("Prefabs/UI/GMCodeItem", Prefab("GMCodeItem"));
        Resources.Add("Prefabs/UI/SetModulePanel/SetModulePanel", Prefab("SetModulePanel"));
        Resources.Add("Prefabs/UI/Masks/BothYellowWarningMask", Prefab("BothYellowWarningMask"));
        try
        {
            UIWidgetFactory factory = UIWidgetFactory.Instance;
            Assert.Same(factory.panel_1, factory.CreateGMPanel(factory.panel_1).transform.parent);
            GameObject module = factory.CreateSetModulePanel(factory.panel_2);
            // The module panel is placed under the canvas rather than the panel passed in, and it
            // starts inactive.
            Assert.Equal(("SetModulePanel(Clone)", canvas.transform, false), (module.name, module.transform.parent, module.activeSelf));
            Assert.Equal("BothYellowWarningMask(Clone)", factory.CreateWarningMask(1).name);
            Assert.NotNull(factory.panel_0.Find("BothYellowWarningMask(Clone)"));
            // Mask kind 1 goes into panel_0; kind 3 gives no mask at all.
            Assert.Null(factory.CreateWarningMask(3));
        }
        finally
        {
            // Clears the factory's private singleton, so a later test builds a new one against its
            // own canvas.
            typeof(UIWidgetFactory).GetField("m_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }

        // the sprite manager finds a sprite of its atlases by name; a second one of a name is left out
        SpriteAtlas atlas = new SpriteAtlas();
        // The atlas holds three sprites, the first and third with the same name; GetSprites fills
        // packed in that order.
        atlas.Add("gamestatus_5", "red_validate_3", "gamestatus_5");
        GameObject sprites = Go("SpriteManager", false);
        sprites.AddComponent<SpriteManager>().atlaseArray = new[] { atlas, null };
        Sprite[] packed = new Sprite[3];
        atlas.GetSprites(packed);
        // The object is activated only after atlaseArray is set, so the manager reads its atlases
        // at that point; the null atlas entry is tolerated.
        sprites.SetActive(true);
        Assert.Same(packed[0], SpriteManager.Get("gamestatus_5"));
        // The name is formatted first: "{0}_validate_{1}" with "red" and 3 gives "red_validate_3".
        Assert.Same(packed[1], SpriteManager.Get("{0}_validate_{1}", "red", 3));
        Assert.Null(SpriteManager.Get("blue_validate_3"));
        Assert.Null(SpriteManager.Get(""));
    }

    [Fact]
    public void MainCanvasVideoPanelBlurF11AndGmSendTestInputAndSiloButton()
    {
        using LoopbackServer server = new LoopbackServer();
        // The video version and RM client flag are kept, to be put back in the finally block.
        int version = VideoConfig.Instance.video_version;
        bool rmClient = m_data.isRMClient;
        m_data.isRMClient = true;
        GameObject[] prefabs = { Prefab("VideoPanel"), Prefab("VideoPanel2019CPU"), Prefab("VideoPanel2019") };
        // The CPU video panel carries a RawImage child and the GM ground an InputField child as
        // their first child, where the canvas looks for them.
        UI<RawImage>("RawImage").transform.SetParent(prefabs[1].transform, false);
        GameObject ground = Prefab("GMGround");
        UI<InputField>("InputField").transform.SetParent(ground.transform, false);
        try
        {
            // the panel and the blur material follow video_version
            for (int v = 0; v < 3; v++)
            {
                VideoConfig.Instance.video_version = v;
                MainCanvas canvas = Go("MainCanvas").AddComponent<MainCanvas>();
                (canvas.videoPanel, canvas.videoPanel2019CPU, canvas.videoPanel2019) = (prefabs[0], prefabs[1], prefabs[2]);
                (canvas.guassianBlurCPU, canvas.guassianBlurGPU, canvas.prefGMGround) = (new Material(), new Material(), ground);
                canvas.guassianBlurCPU.EnableKeyword("EnableGaussianBlur");
                canvas.guassianBlurGPU.EnableKeyword("EnableGaussianBlur");
                EngineHost.Frame(0.02f);
                Assert.Equal(prefabs[v].name + "(Clone)", canvas.transform.GetChild(0).name);
                Assert.Equal(1, canvas.transform.childCount);
                Assert.Equal((v != 1, v != 2), (canvas.guassianBlurCPU.IsKeywordEnabled("EnableGaussianBlur"), canvas.guassianBlurGPU.IsKeywordEnabled("EnableGaussianBlur")));
                // SetGuassianBlur(true) turns the keyword on for both materials, whichever version
                // is in use.
                MainCanvas.self.SetGuassianBlur(true);
                Assert.True(canvas.guassianBlurCPU.IsKeywordEnabled("EnableGaussianBlur") && canvas.guassianBlurGPU.IsKeywordEnabled("EnableGaussianBlur"));
            }

            // F11 shows and hides the frame rate
            FieldInfo fps = typeof(MainCanvas).GetField("mEnableFPS", BindingFlags.Instance | BindingFlags.NonPublic);
            Host.Press(KeyCode.F11);
            Assert.True((bool)fps.GetValue(MainCanvas.self));
            Host.Press(KeyCode.F11);
            Assert.False((bool)fps.GetValue(MainCanvas.self));

            // the GM ground sends what was typed as a GM order and closes; empty, it only closes
            Action<string> call = name => typeof(MainCanvas).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(MainCanvas.self, null);
            call("OnOpenGMGround");
            GameObject entity = MainCanvas.self.gmGroundEntity;
            entity.transform.GetChild(0).GetComponent<InputField>().text = "-killallrobots 1";
            call("OnSendGMClicked");
            Assert.Equal("-killallrobots 1", server.Gm());
            EngineHost.Frame(0.02f);
            // Sending typed text posts it as a GM order and destroys the ground once the frame
            // runs, clearing gmGroundEntity.
            Assert.True(entity == null && MainCanvas.self.gmGroundEntity == null);
            call("OnOpenGMGround");
            // With the field empty, the second send only closes the ground, so no order reaches
            // the server.
            call("OnSendGMClicked");
            server.AssertNothing();
        }
        finally
        {
            VideoConfig.Instance.video_version = version;
            m_data.isRMClient = rmClient;
        }

        // Q switches the blur keyword of the YUV material
        TestInput input = Go("TestInput").AddComponent<TestInput>();
        input.YUVRender = new Material();
        // Each Q press toggles the blur keyword of YUVRender, off to on to off.
        Host.Press(KeyCode.Q);
        Assert.True(input.YUVRender.IsKeywordEnabled("EnableGaussianBlur"));
        Host.Press(KeyCode.Q);
        Assert.False(input.YUVRender.IsKeywordEnabled("EnableGaussianBlur"));

        // the silo button sends 236 for the own team
        NewBehaviourScript silo = Go("NewBehaviourScript").AddComponent<NewBehaviourScript>();
        silo.shoot = UI<Button>("shoot");
        m_data.ClientTeamID = 1;
        EngineHost.Frame(0.02f);
        silo.shoot.onClick.Invoke();
        // The request payload starts with the own team id, 1, followed by two zero bytes.
        Assert.Equal(new byte[] { 1, 0, 0 }, server.Next(ProtoDef.SiloCtrlReq));
    }
}
