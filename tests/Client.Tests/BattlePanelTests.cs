// Plays the battle scene for BattlePanel: the Canvas / BattlePanel / Panel_0..2 objects, and the prefabs that
// CreateUI and the handlers load (bare objects, plus the component and the inspector fields the code touches).
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Through IClassFixture, xUnit builds one BattleScene for all tests of BattlePanelTests and
/// disposes it after the last one. The tests therefore share one panel and one ClientDataManager,
/// and they run one after another. So each test starts with Reset and puts back, often in a finally
/// block, the state it changes.
/// </summary>
public sealed class BattleScene : IDisposable
{
    /// <summary>
    /// Prefabs the panel loads by path alone: each becomes an empty GameObject named after the last
    /// path segment, with no components, so a test can only see whether a clone of it exists.
    /// </summary>
    static readonly string[] s_barePrefabs =
    {
        "CoinSystem/CoinItem", "TopWidget/RedBaseItem", "TopWidget/BlueBaseItem", "TopWidget/TopRoundItem",
        "TopWidget/RedGuardItem", "TopWidget/BlueGuardItem", "GainPoint", "Teammate/TeammateItem", "CrosshairItem",
        "SignallampItem", "Messages/BattleMessage", "StatusbarItem", "Masks/MaskItem", "HelpItem",
        "SetModulePanel/SettingPanel", "Map/MapPanel", "Tab/TabItem", "StandSupplyItem2023RMUL", "HeroSupplyItem2021",
        "Sundry/SundryItem", "Tip/XingNengTip", "SiloItem", "Exchange/ExchangeItem", "RMUT/Sapper/ReleaseMiner",
        "RMUT/Sapper/IROStatusPrefab", "Masks/DiskTip", "FreezeItem", "GamePrepItem", "Airplane/AirplaneStatusbarItem",
        "Validate/AnimationRedWin", "Validate/AnimationBlueWin", "Validate/AnimationDraw", "Validate/AnimationTermination",
        "Tip/KickOffByServer", "Tip/IllegalLoginKickOff", "Tip/KickOffByJudge",
    };

    readonly GameObject m_assets;
    readonly GameObject m_canvas;
    readonly GameObject m_sprites;
    public readonly BattlePanel panel;
    public readonly Transform panel0;
    public readonly Transform panel1;
    public readonly Transform popGrid;

    public BattleScene()
    {
        Host.Boot();
        // the asset database: prefabs sit under an inactive root, so they never run themselves
        m_assets = new GameObject("Assets");
        m_assets.SetActive(false);
        foreach (string path in s_barePrefabs)
        {
            Prefab(path);
        }
        // HPPackage, MessageCenter and BigRuneItem are the prefabs whose code reads components and
        // inspector fields, so these get children with exactly the components those fields point
        // at.
        GameObject hp = Prefab("HPPackage");
        HpPackage hpPackage = hp.AddComponent<HpPackage>();
        hpPackage.bg = Child(hp, "bg").AddComponent<Image>();
        hpPackage.tip = Child(hp, "tip").AddComponent<Text>();
        hpPackage.Check = Child(hp, "Check");
        hpPackage.Tip = Child(hp, "Tip");
        GameObject center = Prefab("Messages/MessageCenter");
        MessageCenter messages = center.AddComponent<MessageCenter>();
        // Pop hangs off the asset root rather than the MessageCenter prefab, so it stays an
        // inactive template that the component only refers to.
        messages.pop = Child(m_assets, "Pop");
        messages.pop.AddComponent<Text>();
        messages.popGrid = Child(center, "PopGrid").AddComponent<GridLayoutGroup>();
        (messages.colorRed, messages.colorGreen) = (Color.red, Color.green);
        GameObject rune = Prefab("Rune/BigRuneItem");
        RuneItem runeItem = rune.AddComponent<RuneItem>();
        runeItem.bg = Child(rune, "bg").AddComponent<Image>();
        runeItem.team = Child(rune, "team").AddComponent<Text>();
        runeItem.tip1 = Child(rune, "tip1").AddComponent<Text>();
        runeItem.tip2 = Child(rune, "tip2").AddComponent<Text>();

        // the start scene's sprite manager, no atlases
        if (SpriteManager.Instance == null)
        {
            // SpriteManager is a singleton from the start scene; it is built only when none exists
            // yet, which is why m_sprites can stay null and Dispose checks it.
            m_sprites = new GameObject("SpriteManager");
            m_sprites.SetActive(false);
            m_sprites.AddComponent<SpriteManager>().atlaseArray = new UnityEngine.U2D.SpriteAtlas[0];
            // Switched on only after atlaseArray is set, so the manager starts with the empty
            // array rather than a null one.
            m_sprites.SetActive(true);
        }

        m_canvas = new GameObject("Canvas");
        GameObject battle = Child(m_canvas, "BattlePanel");
        Transform[] panels = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            panels[i] = Child(battle, "Panel_" + i).transform;
        }
        // The panel is added after Panel_0..2 exist, and its three fields are filled before any
        // frame runs it.
        panel = battle.AddComponent<BattlePanel>();
        panel.panel_0 = panel0 = panels[0];
        panel.panel_1 = panel1 = panels[1];
        panel.panel_2 = panels[2];
        // One 20 ms frame lets the panel start and build its HUD. popGrid is looked up only
        // afterwards, under the MessageCenter clone in Panel_0, and stays null if that clone was
        // not made.
        EngineHost.Frame(0.02f);
        popGrid = panel0.Find("MessageCenter(Clone)/PopGrid");
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    GameObject Prefab(string path)
    {
        // The object is named after the last path segment: "TopWidget/RedBaseItem" gives
        // "RedBaseItem". For a path without a slash, LastIndexOf gives -1, so Substring(0) keeps
        // "GainPoint" whole.
        GameObject go = Child(m_assets, path.Substring(path.LastIndexOf('/') + 1));
        // Registered under the same "Prefabs/UI/" key the client loads from, so a load of that
        // path returns this inactive object.
        Resources.Add("Prefabs/UI/" + path, go);
        return go;
    }

    // the own robot, logged out, at the given progress
    public RobotUIData Reset(int robotId, int progress)
    {
        ClientDataManager data = ClientDataManager.Instance;
        data.LoginStatus = 0;
        data.rdata = data.robotsData[robotId];
        // Ids above 100 are the blue team. Robot 3 gives team 0 and user 43; robot 103 gives team
        // 1 and user 53.
        data.ClientTeamID = (byte)(robotId > 100 ? 1 : 0);
        data.ClientUserID = (byte)(robotId > 100 ? robotId - 50 : robotId + 40);
        // Posting the progress runs a frame, so the panel has already handled the new own robot
        // when Reset returns; the checks after Reset(6, 5) rely on this to find the aerial robot's
        // items.
        Post(ProtoDef.CurGameProgressAck, new CurrentProgress { curProgress = progress });
        return data.rdata;
    }

    // a server message as the link hands it on: the struct's bytes decoded into a RecvProtoEvent on MainLoop
    public static void Post(int id, object proto)
    {
        // The struct goes to bytes and back through the type registered for the id, so a test
        // value passes through the same layout as a message off the wire; a field that does not
        // survive the round trip shows up as a failed assertion.
        object decoded = ProtoManager.BytesToStruct(ProtoManager.StructToBytes(proto), 0, ProtoDef.GetType(id));
        ThreadPool.MainLoop.PostEvent(new RecvProtoEvent(id) { proto = decoded });
        // Each Post also moves game time on by 0.02 s, which the timing test counts in.
        EngineHost.Frame(0.02f);
    }

    public GameObject Item(Transform parent, string name)
    {
        // Clones carry the "(Clone)" suffix, so this finds an item created from a prefab. It gives
        // null when no such clone is under the parent, and that is how the tests check that an
        // item was never made or was destroyed.
        Transform t = parent.Find(name + "(Clone)");
        return t == null ? null : t.gameObject;
    }

    public void Dispose()
    {
        // BattlePanel and MessageCenter never drop their MainLoop handlers; the scene ends here, so drop them
        FieldInfo notifier = typeof(BattlePanel).GetField("notifier", BindingFlags.Instance | BindingFlags.NonPublic);
        ((INotifier)notifier.GetValue(panel)).Clear();
        // Delegates compare equal when their target and method match. So a fresh delegate over the
        // panel's private OnRobotDeath removes the registered one. If that method or a "notifier"
        // field is renamed, the reflection here fails when the fixture is disposed.
        ThreadPool.MainLoop.RemoveEvent(ProtoDef.RobotDeathNotify, Delegate.CreateDelegate(typeof(Action<RecvProtoEvent>), panel, "OnRobotDeath"));
        foreach (MessageCenter mc in m_canvas.GetComponentsInChildren<MessageCenter>())
        {
            ((Notifier)typeof(MessageCenter).GetField("notifier", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(mc)).Clear();
        }
        // Clearing the factory's static instance makes the next scene build a new factory instead
        // of one holding references to this destroyed canvas.
        typeof(UIWidgetFactory).GetField("m_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        UnityEngine.Object.Destroy(m_canvas);
        UnityEngine.Object.Destroy(m_assets);
        if (m_sprites != null)
        {
            UnityEngine.Object.Destroy(m_sprites);
        }
        // Every robot's data and the session fields go back to their start values, since
        // ClientDataManager is a singleton that outlives this fixture.
        ClientDataManager data = ClientDataManager.Instance;
        foreach (RobotUIData robot in data.GetRobotDataIterator())
        {
            robot.ClearData();
        }
        data.LoginStatus = 0;
        data.isLogouting = false;
        data.GameProgressStatus = 0;
        data.rdata = data.robotsData[0];
        data.ClientUserID = 0;
        data.ClientTeamID = 0;
        data.gamemode = "STANDARD_MODE";
        // A last frame, so that the Destroy calls above take effect before another fixture starts.
        EngineHost.Frame(0.02f);
    }
}

public class BattlePanelTests : IClassFixture<BattleScene>
{
    readonly BattleScene m_scene;
    readonly ClientDataManager m_data = ClientDataManager.Instance;

    public BattlePanelTests(BattleScene scene)
    {
        m_scene = scene;
    }

    /// <summary>
    /// Builds an array of n elements from their indices: Fill(3, i =&gt; i * 2) gives {0, 2, 4}.
    /// </summary>
    static T[] Fill<T>(int n, Func<int, T> at)
    {
        T[] arr = new T[n];
        for (int i = 0; i < n; i++)
        {
            arr[i] = at(i);
        }
        return arr;
    }

    /// <summary>
    /// 22 robot entries and 12 client statuses. Each robot's status comes from its index, and
    /// courtYawOffset 12.5 is the value the first test reads back as MapYawOffset.
    /// </summary>
    static FirstSync FirstSyncOf(int progress, Func<int, RobotStatusNotify> status)
    {
        return new FirstSync
        {
            battleFirstData = new BattleFirstData { progress = (byte)progress },
            robotsFirstData = new RobotFirstData[22],
            clinetStatus = new byte[12],
            robotstatus = Fill(22, status),
            courtYawOffset = 12.5f,
        };
    }

    /// <summary>
    /// passTime stays 30 in every sync built here; the silo checks compare it with a sync whose
    /// passTime is 10. Red gets 400 coins and 5000 HP, blue 250 coins and 7 total hurt, and robot
    /// index i gets hp(i).
    /// </summary>
    static ServerSync ServerSyncOf(float left, Func<int, int> hp)
    {
        return new ServerSync
        {
            passTime = 30,
            leftTime = left,
            teaminfo = new[] { new TeamInfo { 金币数量 = 400, CurrentHP = 5000 }, new TeamInfo { 金币数量 = 250, TotalHurt = 7 } },
            robotsSyncData = Fill(22, i => new RobotSyncData { curhp = hp(i) }),
        };
    }

    /// <summary>
    /// GB2312 bytes zero-padded to a fixed size, matching the fixed text fields of the protos. Text
    /// longer than size makes Array.Copy throw.
    /// </summary>
    static byte[] Bytes(string text, int size)
    {
        byte[] b = new byte[size];
        byte[] t = Encoding.GetEncoding("gb2312").GetBytes(text);
        Array.Copy(t, b, t.Length);
        return b;
    }

    [Fact]
    public void ServerMessagesAreWrittenIntoTheModel()
    {
        // Own robot 3 (red, user 43) at progress 5, the match itself.
        m_scene.Reset(3, 5);
        List<UIBuffChangeEvent> buffs = new List<UIBuffChangeEvent>();
        GameProgressNotifyEvent progress = null;
        // A listener of the test's own on MainLoop collects the events the handlers raise; it is
        // cleared in finally so it does not hear later tests.
        Notifier listener = new Notifier(ThreadPool.MainLoop);
        listener.AddEvent((int)UIEventTag.UIBuffChange, new Action<UIBuffChangeEvent>(ev => buffs.Add(ev)));
        listener.AddEvent(326, new Action<GameProgressNotifyEvent>(ev => progress = ev));
        try
        {
            // 121 at progress 5: match time and per-robot sync (index 2 is robot 3, index 13 robot 103)
            BattleScene.Post(ProtoDef.ServerSyncAck, ServerSyncOf(100.4f, i => 100 + i));
            // The countdown is the left time rounded up: 100.4 gives 101, as 14.2 gives 15 in the
            // later test.
            Assert.Equal(100.4f, m_data.GameLeftTime);
            Assert.Equal(101, m_data.GameCountDownTime);
            Assert.Equal(30f, m_data.GamePassTime);
            Assert.Equal(102, m_data.robotsData[3].curHP);
            Assert.Equal(113, m_data.robotsData[103].curHP);
            Assert.Equal(400, m_data.teamInfos[0].coinNum);
            Assert.Equal(7, m_data.teamInfos[1].totalHurt);

            // 105: every robot's status, the progress, and the progress event
            BattleScene.Post(ProtoDef.FirstSyncAck, FirstSyncOf(5, i => new RobotStatusNotify { connState = 1, survivalState = (byte)(i == 13 ? 0 : 1), deathSubState = (byte)i }));
            Assert.True(m_data.robotsData[3].robotStatus.connState && m_data.robotsData[3].robotStatus.survivalState);
            Assert.False(m_data.robotsData[103].robotStatus.survivalState);
            // deathSubState was set to the array index, and robot 103 sits at index 13; index 13
            // is also the one entry posted as not alive.
            Assert.Equal(13u, m_data.robotsData[103].robotStatus.deathSubState);
            Assert.Equal(12.5f, m_data.MapYawOffset);
            Assert.Equal(5, progress.curProgress);

            // 106 and 142
            BattleScene.Post(ProtoDef.RobotStatusNotifiy, new RobotStatusNotify { robotUserId = 104, connState = 1, idConflict = 1 });
            Assert.True(m_data.robotsData[104].robotStatus.idConflict);
            BattleScene.Post(ProtoDef.ServerBaseSyncAck, new ServerBaseSync { robotsBaseSyncData = Fill(22, i => new RobotBaseSyncData { fixHp = 200 + i, level = 2 }) });
            // fixHp is 200 plus the index, so robot 3 at index 2 gets 202.
            Assert.Equal(202, m_data.robotsData[3].fixHP);
            Assert.Equal(2, m_data.robotsData[110].level);

            // 107: GB2312 JSON, Base64, sent as GB2312 text
            string json = "{\"red_team\":{\"college_name\":\"红方学院\",\"name\":\"红队\"},\"blue_team\":{\"college_name\":\"蓝方学院\",\"name\":\"蓝队\"},"
                + "\"red_score\":\"1\",\"blue_score\":\"\",\"round\":\"2\",\"total_round\":\"3\"}";
            // The JSON is turned into Base64, and the Base64 text is packed as GB2312 into the
            // 4096-byte field; the handler has to undo both steps to get the Chinese names back.
            BattleScene.Post(ProtoDef.TeamNameAndLogoAck, new S1ProtoTeamInfoNotify { data = Bytes(Utility.GetBase64FromStr(json), 4096) });
            Assert.Equal(new[] { "红方学院", "红队", "蓝方学院", "蓝队" },
                new[] { m_data.teamInfos[0].college_name, m_data.teamInfos[0].team_name, m_data.teamInfos[1].college_name, m_data.teamInfos[1].team_name });
            // The empty blue_score string is read as 0.
            Assert.Equal((1, 0, 2, 3), (m_data.teamInfos[0].score, m_data.teamInfos[1].score, m_data.currentRound, m_data.totalRound));

            // 484 add / update / remove on the own robot raise UIBuffChangeEvent; another robot's only fill its slots
            BuffDataSync buff = new BuffDataSync { role_uid = 3, buff_uid = 9, buff_tid = 4, buff_max_time = -1, operation = 1, msg_params = Bytes("1,2", 128) };
            BattleScene.Post(ProtoDef.BuffDataSync, buff);
            buff.buff_left_time = 5;
            // Same buff_uid, so this second post counts as an update (event op 2) rather than a
            // second slot, although operation is still 1.
            BattleScene.Post(ProtoDef.BuffDataSync, buff);
            buff.role_uid = 103;
            // The same buff on robot 103 fills one of its slots but raises no event, as the event
            // list asserted below shows.
            BattleScene.Post(ProtoDef.BuffDataSync, buff);
            Assert.Equal("1,2", m_data.robotsData[3].buffSlots[0].msg_params);
            Assert.Equal(5f, m_data.robotsData[3].buffSlots[0].buff_left_time);
            Assert.Single(m_data.robotsData[103].buffSlots);
            buff.role_uid = 3;
            buff.operation = 0;
            BattleScene.Post(ProtoDef.BuffDataSync, buff);
            Assert.Empty(m_data.robotsData[3].buffSlots);
            // Add, update and remove on the own robot give ops 1, 2 and 0. The update changes the
            // existing slot in place, so the first two events carry the same buffdata object.
            Assert.Equal(new[] { (3, 1), (3, 2), (3, 0) }, buffs.ConvertAll(ev => (ev.robotid, ev.op)));
            Assert.Same(buffs[0].buffdata, buffs[1].buffdata);

            // 485 replaces the slots and raises a clear then an add
            BattleScene.Post(ProtoDef.ReLoginDataSync, new ReLoginDataSync { role_uid = 3, buffs = Fill(16, i => new BuffDataSync { buff_uid = (ulong)(i == 2 ? 7 : 0), msg_params = new byte[128] }) });
            Assert.Equal(7ul, m_data.robotsData[3].buffSlots[0].buff_uid);
            Assert.Equal(new[] { -1, 1 }, buffs.GetRange(3, 2).ConvertAll(ev => ev.op));

            // 486 RFID enter (once) and leave
            RFIDNotify card = new RFIDNotify { s0id = 3, flag = 1, type = 1, area = 1 };
            BattleScene.Post(ProtoDef.RFIDNotify, card);
            // The second identical enter is posted on purpose: the assertions expect one slot, not
            // two.
            BattleScene.Post(ProtoDef.RFIDNotify, card);
            Assert.True(RFIDData.CheckLeagueHPPoint(m_data.robotsData[3].rfidSlots, 1));
            Assert.Single(m_data.robotsData[3].rfidSlots);
            card.flag = 0;
            BattleScene.Post(ProtoDef.RFIDNotify, card);
            Assert.Empty(m_data.robotsData[3].rfidSlots);

            // the plain stores
            BattleScene.Post(ProtoDef.S2C_性能体系_Notify_数据, new S2C_性能体系_Notify_数据 { clientid = 3, data = Fill(3, i => new 性能体系_数据 { 性能类型 = Utility.GetBase64FromStr("初始设置"), 性能等级 = i }) });
            Assert.Equal(2, m_data.robotsData[3].performance.data[2].性能等级);
            BattleScene.Post(ProtoDef.PerformanceSync, new PerformanceSync { hero = 1, infantry = 2 });
            Assert.Equal((1, 2), (m_data.performance_hero, m_data.performance_infantry));
            BattleScene.Post(ProtoDef.S2C_设备上电状态_Notify, new S2C_设备上电状态_Notify { clientid = 3, 底盘通电状态 = 1, 发射机构通电状态 = 1 });
            Assert.Equal((1, 1, 0), (m_data.ChassisPower, m_data.ShooterPower, m_data.PanPower));
            // Robot 102 lands in exchange_pro_data[1], the blue entry.
            BattleScene.Post(ProtoDef.ExchangeProStateNotify, new ExchangeProState { robot_id = 102, goldCount = 3, yaw = 90 });
            Assert.Equal((3, 90f), (m_data.exchange_pro_data[1].goldCount, m_data.exchange_pro_data[1].yaw));
            // Robot 106 is blue, so only the blue airplane status is set and the red one stays
            // null.
            BattleScene.Post(ProtoDef.AirplaneStatusInfo, new AirplaneStatusNotify { robotid = 106, countleft = 2 });
            Assert.Null(m_data.redAirplaneStatus);
            Assert.Equal(2, m_data.blueAirplaneStatus.countleft);
            BattleScene.Post(ProtoDef.IslandEnergyDataSync, new IslandEnergyData { captureId = 2, robotsArr = new byte[0] });
            Assert.Equal(2, m_data.islandInfo.captureId);
            BattleScene.Post(ProtoDef.UpdateSupplyDataSync, new SupplySync { supplyId = 3, state = 4, rfid_robotIdArr = new byte[0] });
            Assert.Equal(4, m_data.supplyStatus[3].state);
            BattleScene.Post(ProtoDef.SiloSyncAck, new SiloDevStatusSyncData { silotDevStatus = new[] { new SiloDevStatus(), new SiloDevStatus { opened_time_count = 1 } } });
            Assert.Equal(1, m_data.siloData.silotDevStatus[1].opened_time_count);
            BattleScene.Post(ProtoDef.ShieldData, new SHIELDDATA { blueShield = 1500, blueHasShield = 1 });
            Assert.Equal(1500, m_data.baseShield.blueShield);
            BattleScene.Post(ProtoDef.RuneSyncAck, new AttackRuneStatusSyncData { attackRuneStatus = new[] { new AttackRuneStatus(), new AttackRuneStatus { status = 3 } } });
            Assert.Equal(3, (int)m_data.attackRuneStatus[1].status);
            BattleScene.Post(ProtoDef.RuneSync, new RuneSync { runeId = 1, state = 2 });
            Assert.Equal(2u, m_data.blueRune.state);
            BattleScene.Post(ProtoDef.AirportSync, new AirportSync { envId = 24 });
            Assert.Equal(24, m_data.redAirport.envId);
            BattleScene.Post(ProtoDef.MapOffsetAck, new MapAngleOffset { yawOffset = -3 });
            Assert.Equal(-3f, m_data.MapYawOffset);
            BattleScene.Post(ProtoDef.SendEventTileZone, new EventTitleAndZoneNotify { isLocalData = 1 });
            Assert.True(m_data.islocal);
        }
        finally
        {
            listener.Clear();
        }
    }

    // runs frames until bytes come (the client sends from its frames), then reads them
    static byte[] ReadExactly(NetworkStream stream, int count)
    {
        // Runs engine frames until data is waiting, since the client writes from its frames. The
        // read then blocks for up to 5000 ms, and Stream.ReadExactly throws if the stream ends
        // first.
        Assert.True(Host.PumpUntil(() => stream.DataAvailable));
        byte[] buf = new byte[count];
        stream.ReadTimeout = 5000;
        stream.ReadExactly(buf, 0, count);
        return buf;
    }

    // the payload of the next A5 frame to the student PC that is not its heartbeat (cmd 400)
    static byte[] ReadStudentFrame(NetworkStream stream)
    {
        for (DateTime end = DateTime.Now.AddSeconds(5); DateTime.Now < end;)
        {
            // Five-byte frame header whose bytes 1 and 2 hold the payload length; the payload
            // starts with its two-byte command id, and id 400 is skipped as the heartbeat.
            byte[] header = ReadExactly(stream, 5);
            byte[] payload = ReadExactly(stream, BitConverter.ToUInt16(header, 1));
            if (BitConverter.ToUInt16(payload, 0) != 400)
            {
                return payload;
            }
        }
        throw new TimeoutException("no student frame");
    }

    static CommunicationByteData TeamData(ushort cmd, ushort receiver)
    {
        byte[] data = new byte[128];
        // The 128-byte buffer starts with the Communication header and has 0x5A at index 6, just
        // past three two-byte fields; the relay tests find that marker again at its shifted place.
        byte[] head = ProtoManager.StructToBytes(new Communication { dataid = 0x200, senderid = 1, receiverid = receiver });
        Array.Copy(head, data, head.Length);
        data[6] = 0x5A;
        return new CommunicationByteData { cmd = cmd, data = data };
    }

    [Fact]
    public void VersionQueryIsAnsweredAndTeamDataIsRelayedBothWays()
    {
        m_scene.Reset(3, 5);
        LoopbackServer server = new LoopbackServer(passOthers: true);
        TcpClient student = new TcpClient();
        try
        {

            // 109 -> 110 with the client's version
            BattleScene.Post(ProtoDef.ClientVersionQuery, new ClientVersion { version = new int[4] });
            // The ack has to carry the client's own version, not the zeroed one in the query.
            Assert.Equal(ProtoManager.StructToBytes(new ClientVersion { version = m_data.Version }), server.Next(ProtoDef.ClientVersionAck));

            student.Connect(StudentPCTests.LocalIPv4(), 62715);
            // Waits until the link has accepted the student PC connection on port 62715 before
            // anything is sent from it.
            Assert.True(Host.PumpUntil(() => m_data.studentLoginStatus == 1));
            NetworkStream toStudent = student.GetStream();

            // 113 from the student PC goes out as 112 only when logged in, with this client (user 43) as sender 259
            student.GetStream().Write(CommunicationCompiler.Encoder_A5(TeamData(0x301, StuComUserID.ROBOT_BLUE3)));
            // Pumps frames for a while on a condition that never holds, giving the 0x301 frame
            // time to be handled while logged out.
            Host.PumpUntil(() => false, 300);
            m_data.LoginStatus = 1;
            student.GetStream().Write(CommunicationCompiler.Encoder_A5(TeamData(0x302, StuComUserID.ROBOT_BLUE3)));
            // The first ClientToServer message the server sees is 0x302, so 0x301 was dropped, not
            // held back until login.
            byte[] sent = server.Next(ProtoDef.ClientToServer);
            // Two bytes of cmd plus the 128 data bytes.
            Assert.Equal(130, sent.Length);
            // The sender field now holds this client's id instead of the 1 the student PC wrote,
            // while dataid and receiver pass through unchanged.
            Assert.Equal(new ushort[] { 0x302, 0x200, StuComUserID.CLIENT_RED3, StuComUserID.ROBOT_BLUE3 },
                new[] { BitConverter.ToUInt16(sent, 0), BitConverter.ToUInt16(sent, 2), BitConverter.ToUInt16(sent, 4), BitConverter.ToUInt16(sent, 6) });
            // The marker written at data[6] sits at 8 because the cmd comes first.
            Assert.Equal(0x5A, sent[8]);

            // 111 from the server reaches the student PC as an A5 frame when it is addressed to a client
            server.Send(Utility.SimulatorProtoPack(ProtoManager.StructToBytes(TeamData(0x303, StuComUserID.ROBOT_RED1)), (ushort)ProtoDef.ServerToClient));
            server.Send(Utility.SimulatorProtoPack(ProtoManager.StructToBytes(TeamData(0x304, StuComUserID.CLIENT_RED3)), (ushort)ProtoDef.ServerToClient));
            // Addressed to ROBOT_RED1, 0x303 never reaches the student PC; the first frame that is
            // not a heartbeat is 0x304.
            Assert.Equal(ProtoManager.StructToBytes(TeamData(0x304, StuComUserID.CLIENT_RED3)), ReadStudentFrame(toStudent));
        }
        finally
        {
            m_data.LoginStatus = 0;
            student.Close();
            server.Dispose();
            // the link notices the student PC gone on a heartbeat; till then it refuses a new one
            Host.PumpUntil(() => m_data.studentLoginStatus == 0);
        }
    }

    [Fact]
    public void LogsOutAfterThreeSecondsWithoutServerSyncOrHeartbeatAck()
    {
        RobotUIData own = m_scene.Reset(3, 5);
        GameObject login = new GameObject("UILoginManager");
        login.AddComponent<NDISourceControl>();
        // The login manager and its NDISourceControl exist only for this test and are destroyed in
        // finally.
        login.AddComponent<UILoginManager>().Manual = true;
        try
        {
            m_data.LoginStatus = 1;
            BattleScene.Post(ProtoDef.ClientHeartBeatAck, new ClientHeartBeatDataAck());
            EngineHost.Frame(2.5f);
            // Sent after 2.52 s without a sync, and it restarts the count; without it the next
            // frame would already be past three seconds.
            BattleScene.Post(ProtoDef.ServerSyncAck, ServerSyncOf(60, i => 77));
            EngineHost.Frame(2.5f);
            // 2.5 s after the sync the client stays logged in, and the sync's HP of 77 has reached
            // the own robot.
            Assert.Equal(1, m_data.LoginStatus);
            Assert.Equal(77, own.curHP);
            EngineHost.Frame(0.5f);
            // 3.0 s after the sync it logs out and clears the own robot, so HP drops from 77 to 0.
            Assert.Equal(0, m_data.LoginStatus);
            Assert.True(m_data.isLogouting);
            Assert.Equal(0, own.curHP);
        }
        finally
        {
            UnityEngine.Object.Destroy(login);
            m_data.isLogouting = false;
        }
    }

    [Fact]
    public void ProgressRobotTypeAndResultCreateAndDestroyHudItems()
    {
        Transform p0 = m_scene.panel0;
        m_scene.Reset(3, 5);
        // The items every own ground robot gets at progress 5; SettingPanel exists from the start
        // but is hidden.
        foreach (string name in new[] { "TopRoundItem", "SignallampItem", "StatusbarItem", "MessageCenter", "ExchangeItem" })
        {
            Assert.NotNull(m_scene.Item(p0, name));
        }
        Assert.False(m_scene.Item(m_scene.panel1, "SettingPanel").activeSelf);
        Assert.Null(m_scene.Item(p0, "SiloItem"));

        // ended: freeze; preparation: the prep banner; match: neither
        BattleScene.Post(ProtoDef.CurGameProgressAck, new CurrentProgress { curProgress = 4 });
        Assert.NotNull(m_scene.Item(p0, "FreezeItem"));
        BattleScene.Post(ProtoDef.CurGameProgressAck, new CurrentProgress { curProgress = 2 });
        Assert.Null(m_scene.Item(p0, "FreezeItem"));
        Assert.NotNull(m_scene.Item(p0, "GamePrepItem"));
        BattleScene.Post(ProtoDef.CurGameProgressAck, new CurrentProgress { curProgress = 5 });
        Assert.Null(m_scene.Item(p0, "GamePrepItem"));

        // the aerial robot gets its own bar and the dart silo, which waits for the first 30 s of the match
        BattleScene.Post(ProtoDef.ServerSyncAck, ServerSyncOf(400, i => 100));
        m_scene.Reset(6, 5);
        Assert.Null(m_scene.Item(p0, "StatusbarItem"));
        Assert.NotNull(m_scene.Item(p0, "AirplaneStatusbarItem"));
        Assert.NotNull(m_scene.Item(p0, "SiloItem"));
        ServerSync early = ServerSyncOf(400, i => 100);
        early.passTime = 10;
        // passTime 10 is inside the first 30 s, so the silo item is removed again.
        BattleScene.Post(ProtoDef.ServerSyncAck, early);
        EngineHost.Frame(0.02f);
        Assert.Null(m_scene.Item(p0, "SiloItem"));
        BattleScene.Post(ProtoDef.SiloSyncAck, new SiloDevStatusSyncData { silotDevStatus = new SiloDevStatus[2] });
        m_data.LoginStatus = 1;
        // The silo comes back after a silo sync, while logged in, with a sync whose passTime is
        // 30; the login is undone right after.
        BattleScene.Post(ProtoDef.ServerSyncAck, ServerSyncOf(400, i => 100));
        EngineHost.Frame(0.02f);
        m_data.LoginStatus = 0;
        Assert.NotNull(m_scene.Item(p0, "SiloItem"));
        m_scene.Reset(3, 5);
        Assert.Null(m_scene.Item(p0, "AirplaneStatusbarItem"));
        Assert.Null(m_scene.Item(p0, "SiloItem"));
        Assert.NotNull(m_scene.Item(p0, "StatusbarItem"));

        // the result animation by winner and reason, gone when a new match starts
        Transform battle = m_scene.panel.transform;
        // Winner 1 gives the red-win animation, created under the battle panel itself rather than
        // Panel_0, and the result fields are stored.
        BattleScene.Post(ProtoDef.ResultDataAck, new ResultDataInfo { winner = 1, gameOverReasonID = 2, GameID = 9, RobotsInfo = new ResultRobotInfo[22] });
        Assert.NotNull(m_scene.Item(battle, "AnimationRedWin"));
        Assert.Equal((1, 2, 9), (m_data.WinTeamID, m_data.GameOverReason, m_data.ResultInfo.GameID));
        BattleScene.Post(ProtoDef.CurGameProgressAck, new CurrentProgress { curProgress = 1 });
        // A new match (progress 1) removes the animation.
        Assert.Null(m_scene.Item(battle, "AnimationRedWin"));
        BattleScene.Post(ProtoDef.ResultDataAck, new ResultDataInfo { winner = 3, gameOverReasonID = 8, RobotsInfo = new ResultRobotInfo[22] });
        // Winner 3 with reason 8 gives the termination animation.
        Assert.NotNull(m_scene.Item(battle, "AnimationTermination"));
        // Back to progress 5, the progress the other tests start from.
        BattleScene.Post(ProtoDef.CurGameProgressAck, new CurrentProgress { curProgress = 5 });
    }

    static void Press(KeyCode key, bool down = true)
    {
        // One frame after the change makes a press show as GetKeyDown and a release as GetKeyUp.
        // Every press is matched by a release, because SetKey(key, true) on a key still held
        // registers no new press.
        Input.SetKey(key, down);
        EngineHost.Frame(0.02f);
    }

    [Fact]
    public void HotkeysOpenAndCloseThePanelsThroughSinglePanel()
    {
        RobotUIData own = m_scene.Reset(3, 5);
        Transform p1 = m_scene.panel1;
        GameObject setting = m_scene.Item(p1, "SettingPanel");
        GameObject supply = m_scene.Item(p1, "StandSupplyItem2023RMUL");

        // P shows the settings with a free cursor; Esc hides it and locks the cursor
        Press(KeyCode.P);
        Press(KeyCode.P, false);
        // P opens the settings and frees the cursor; Esc closes them and locks and hides the
        // cursor again.
        Assert.True(setting.activeSelf);
        Assert.Equal((CursorLockMode.None, true), (Cursor.lockState, Cursor.visible));
        Press(KeyCode.Escape);
        Press(KeyCode.Escape, false);
        Assert.False(setting.activeSelf);
        Assert.Equal((CursorLockMode.Locked, false), (Cursor.lockState, Cursor.visible));

        // held keys show their panel while held
        foreach ((KeyCode key, string name) in new[] { (KeyCode.Tab, "TabItem"), (KeyCode.F12, "HelpItem"), (KeyCode.BackQuote, "SundryItem") })
        {
            // Tab, F12 and the back quote show their panels only while the key is held.
            Press(key);
            Assert.True(m_scene.Item(p1, name).activeSelf);
            Press(key, false);
            Assert.False(m_scene.Item(p1, name).activeSelf);
        }

        // O only for a connected, living robot; opening another panel closes it; progress 6 hides the current one
        own.robotStatus.connState = false;
        // With the robot not connected, O leaves the supply panel shut. It opens once the robot is
        // connected and alive, and opening the settings with P closes it.
        Press(KeyCode.O);
        Press(KeyCode.O, false);
        Assert.False(supply.activeSelf);
        own.robotStatus.connState = own.robotStatus.survivalState = true;
        Press(KeyCode.O);
        Press(KeyCode.O, false);
        Assert.True(supply.activeSelf);
        Press(KeyCode.P);
        Press(KeyCode.P, false);
        Assert.False(supply.activeSelf);
        // Progress 6 hides the panel open at the time, here the settings that P just opened.
        BattleScene.Post(ProtoDef.CurGameProgressAck, new CurrentProgress { curProgress = 6 });
        Assert.False(setting.activeSelf);

        // RightCtrl+L toggles the cursor lock
        Press(KeyCode.RightControl);
        Press(KeyCode.L);
        Press(KeyCode.L, false);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Press(KeyCode.L);
        Press(KeyCode.L, false);
        Press(KeyCode.RightControl, false);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        // logged in: 1/2 pick the hero's gun, M shows the aerial robot's map
        m_scene.Reset(1, 5);
        // Set after Reset, which logs out.
        m_data.LoginStatus = 1;
        Press(KeyCode.Alpha2);
        Press(KeyCode.Alpha2, false);
        // The 2 key picks gun index 1.
        Assert.Equal(1, m_data.gunType);
        Press(KeyCode.M);
        Press(KeyCode.M, false);
        // M does nothing for the hero.
        Assert.False(DataManager.Instance.isMiddleMapShow);
        // The own robot is switched directly rather than through Reset, so the login stays in
        // place.
        m_data.rdata = m_data.robotsData[6];
        Press(KeyCode.M);
        Press(KeyCode.M, false);
        // Now M shows the map panel and sets the middle-map flag; Esc closes it before the state
        // is restored.
        Assert.True(m_scene.Item(p1, "MapPanel").activeSelf);
        Assert.True(DataManager.Instance.isMiddleMapShow);
        Press(KeyCode.Escape);
        Press(KeyCode.Escape, false);
        m_data.LoginStatus = 0;
        m_data.gunType = 0;
    }

    [Fact]
    public void OneVsOneDropsTheCoinsAndLoginStatusStillReachesLaterListeners()
    {
        m_scene.Reset(3, 5);
        int heard = 0;
        Notifier listener = new Notifier(ThreadPool.MainLoop);
        listener.AddEvent((int)UIEventTag.UILoginStatus, new Action<UILoginStatusEvent>(ev => heard++));
        try
        {
            // A server version containing "1v1" switches the game mode, and with it the coin item
            // and HPPackage are not created.
            BattleScene.Post(ProtoDef.ServerVersionAck, new ServerVersion { version = Encoding.UTF8.GetBytes("v1.0-1v1") });
            Assert.Equal("Individual_MODE", m_data.gamemode);
            Assert.Null(m_scene.Item(m_scene.panel0, "CoinItem"));
            Assert.Null(m_scene.Item(m_scene.panel0, "HPPackage"));
            // Posted only after the mode change, and the test's listener still hears it exactly
            // once.
            ThreadPool.MainLoop.PostEvent(new UILoginStatusEvent("登录成功"));
            EngineHost.Frame(0.02f);
            Assert.Equal(1, heard);
        }
        finally
        {
            listener.Clear();
            m_data.gamemode = "STANDARD_MODE";
        }
    }

    [Fact]
    public void RuneNotifyShowsTheTeamsPopsAndBanners()
    {
        m_scene.Reset(3, 5);
        // Reads the texts of the pop messages in child order.
        Func<string[]> pops = () =>
        {
            List<string> texts = new List<string>();
            foreach (Transform t in m_scene.popGrid)
            {
                texts.Add(t.GetComponent<Text>().text);
            }
            return texts.ToArray();
        };
        // state 8 for the enemy (rune 0 for the red client) shows the enemy's attempt only, in red; for the own team the activation
        BattleScene.Post(ProtoDef.RuneNotify, new RuneNotify { runeId = 0, state = 8 });
        Assert.Equal(new[] { LanguageManager.GetString("Rune_EnemyAdvancedRuneAttempt") }, pops());
        // The enemy's attempt is shown in the MessageCenter's red.
        Assert.Equal(Color.red, m_scene.popGrid.GetChild(0).GetComponent<Text>().color);
        BattleScene.Post(ProtoDef.RuneNotify, new RuneNotify { runeId = 1, state = 8 });
        Assert.Equal(LanguageManager.GetString("Message_BigEnergyActivating"), pops()[0]);
        // The newer pop comes first, at child 0, and the older one is still there.
        Assert.Equal(2, pops().Length);
        // state 9 puts up the big-rune banner for that team
        BattleScene.Post(ProtoDef.RuneNotify, new RuneNotify { runeId = 1, state = 9 });
        // State 9 fills the team text of the big-rune banner.
        Assert.Equal("蓝方", m_scene.panel0.Find("BigRuneItem(Clone)/team").GetComponent<Text>().text);
    }

    [Fact]
    public void IntakeSkipsForeignAndOutOfRangeIdsAndTimesFollowTheProgress()
    {
        // Progress 4: the sync below then leaves the left time and the countdown at 0.
        RobotUIData own = m_scene.Reset(3, 4);
        BattleScene.Post(ProtoDef.ServerSyncAck, ServerSyncOf(50, i => 1));
        Assert.Equal((0f, 0), (m_data.GameLeftTime, m_data.GameCountDownTime));
        m_scene.Reset(3, 2);
        BattleScene.Post(ProtoDef.ServerSyncAck, ServerSyncOf(14.2f, i => 1));
        // In preparation (progress 2), the left time is 420 whatever the sync says, and the 14.2 s
        // becomes a preparation countdown of 15.
        Assert.Equal((420f, 15), (m_data.GameLeftTime, m_data.PrepareCountDownTime));

        // ids outside the robot table or of another robot leave the model alone
        BattleScene.Post(ProtoDef.RobotStatusNotifiy, new RobotStatusNotify { robotUserId = 200, connState = 1 });
        // Robot 200 and role 300 are outside the robot table; the assertions after these posts
        // show nothing was stored.
        BattleScene.Post(ProtoDef.BuffDataSync, new BuffDataSync { role_uid = 300, buff_uid = 1, operation = 1, msg_params = new byte[128] });
        BattleScene.Post(ProtoDef.ReLoginDataSync, new ReLoginDataSync { role_uid = 300, buffs = new BuffDataSync[16] });
        Assert.False(m_data.robotsData[200].robotStatus.connState);
        Assert.DoesNotContain(m_data.robotsData, r => r.buffSlots.Exists(b => b.role_uid == 300));
        m_data.ChassisPower = 0;
        // Power states for another robot (103) leave the own robot's values alone.
        BattleScene.Post(ProtoDef.S2C_设备上电状态_Notify, new S2C_设备上电状态_Notify { clientid = 103, 底盘通电状态 = 1 });
        Assert.Equal(0, m_data.ChassisPower);

        // a kick-off shows only for the own robot
        GameObject kicked = m_scene.Item(m_scene.panel0, "KickOffByServer");
        m_data.LoginStatus = 1;
        own.robotStatus.connState = false;
        BattleScene.Post(ProtoDef.KickOffRobotNotify, new KickOffRobotNotify { robotID = 103, reason = (byte)KickOffGameReason.SERVER });
        Assert.False(kicked.activeSelf);
        // A kick-off for robot 103 leaves the banner hidden; one for the own robot 3 shows it.
        BattleScene.Post(ProtoDef.KickOffRobotNotify, new KickOffRobotNotify { robotID = 3, reason = (byte)KickOffGameReason.SERVER });
        Assert.True(kicked.activeSelf);
        m_data.LoginStatus = 0;
        // After logging out, one frame hides the banner again.
        EngineHost.Frame(0.02f);
        Assert.False(kicked.activeSelf);
    }
}
