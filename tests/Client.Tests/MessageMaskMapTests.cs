// Battle log, pops and banners, base alert, masks, crosshair, minimap and map marks, follow camera, played as the battle
// scene holds them: each component with its inspector fields (a child per unset UI field), server messages on MainLoop,
// keys, the mouse and clicks; marks go out to a loopback server through UINetManager.
using Assets.Script.Game;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The BattleScene fixture is created once and shared by every test in the class, while the
/// constructor and Dispose run around each test. State set on the scene or on the singletons
/// ClientDataManager and DataManager carries over unless Dispose or a Reset call clears it.
/// </summary>
public class MessageMaskMapTests : IClassFixture<BattleScene>, IDisposable
{
    readonly BattleScene m_scene;
    /// <summary>
    /// m_data is the singleton itself, so every write through it changes state shared with the
    /// scene's components.
    /// </summary>
    readonly ClientDataManager m_data = ClientDataManager.Instance;
    /// <summary>
    /// m_assets stays inactive, so prefabs built under it never start or update; only the copies
    /// that get instantiated run.
    /// </summary>
    readonly GameObject m_assets = new GameObject("MaskMapAssets");
    /// <summary>
    /// Everything a test builds goes under m_hud inside the scene's panel0, so destroying it in
    /// Dispose removes all of it at once.
    /// </summary>
    readonly GameObject m_hud = new GameObject("Hud");
    readonly Transform m_middle;

    public MessageMaskMapTests(BattleScene scene)
    {
        m_scene = scene;
        m_assets.SetActive(false);
        m_hud.transform.SetParent(scene.panel0, false);
        // the centre banners of the scene's MessageCenter; each prefab removes itself after 1 s
        MessageCenter center = scene.panel0.Find("MessageCenter(Clone)").GetComponent<MessageCenter>();
        // Banners are placed under the MiddlePos child of the HUD. They go away with it, and
        // Texts(m_middle) lists exactly the banners on screen.
        m_middle = center.middlePos = Child(m_hud, "MiddlePos").transform;
        GameObject middle = Child(m_assets, "Middle");
        Child(middle, "bg").AddComponent<Image>();
        Child(middle, "text").AddComponent<Text>().gameObject.AddComponent<Outline>();
        // tick 1 is the 1 s lifetime that the kill-feed test samples against.
        middle.AddComponent<CountDownDestory>().tick = 1;
        center.middle = middle;
        center.singleRobot = RobotBanner("Single");
        center.doubleRobot = RobotBanner("Double");

        // These four masks need no component, so a bare object under the inactive holder serves as
        // each prefab.
        foreach (string name in new[] { "DeathMask", "ServerKillMask", "KickOff", "ShooterTip" })
        {
            Prefab(name, Child(m_assets, name));
        }
        Prefab("RevivingMask", Make<Reborn>(m_assets.transform, "RevivingMask").gameObject);
        Prefab("YellowWarningMask", Make<MaskWaring>(m_assets.transform, "YellowWarningMask").gameObject);
        Prefab("BothYellowWarningMask", Make<BothMaskWaring>(m_assets.transform, "BothYellowWarningMask").gameObject);
        Prefab("HittedMask", Make<AttackedMask>(m_assets.transform, "HittedMask").gameObject);
        Prefab("MissileHitMask", Make<MissileHitMask>(m_assets.transform, "MissileHitMask").gameObject);
        // speed is set through Make's callback, before Wire and activation, so it is in place when
        // the component starts.
        Prefab("OverSpeedMask", Make<HittedTransAlpha>(m_assets.transform, "OverSpeedMask", h => h.speed = 100).gameObject);
    }

    public void Dispose()
    {
        // Closing the middle map and setting progress 0, then running a frame, lets the scene's
        // components react while the HUD still exists.
        DataManager.Instance.isMiddleMapShow = false;
        m_data.GameProgressStatus = 0;
        EngineHost.Frame(0.02f);
        UnityEngine.Object.Destroy(m_hud);
        UnityEngine.Object.Destroy(m_assets);
        foreach (RobotUIData robot in m_data.GetRobotDataIterator())
        {
            robot.ClearData();
        }
        // Login 0 and shooter power 0 undo what LogIn and the shooter-tip test change. The last
        // frame lets the deferred Destroy calls complete before the next test.
        m_data.LoginStatus = 0;
        m_data.ShooterPower = 0;
        EngineHost.Frame(0.02f);
    }

    static GameObject Child(GameObject parent, string name)
    {
        // With worldPositionStays false, the child keeps a zero local position under its parent.
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static void Prefab(string name, GameObject go)
    {
        Resources.Add("Prefabs/UI/Masks/" + name, go);
    }

    GameObject RobotBanner(string name)
    {
        // Make wires the banner's message Text and other fields; the Outline and a 1 s
        // CountDownDestory make it remove itself like the middle banner.
        MiddleRobotDeathItem item = Make<MiddleRobotDeathItem>(m_assets.transform, name);
        item.message.gameObject.AddComponent<Outline>();
        item.gameObject.AddComponent<CountDownDestory>().tick = 1;
        return item.gameObject;
    }

    // a scene object or prefab: `set` assigns the fields that need more than a bare child, then every unset
    // GameObject / Transform / UnityEvent / component field gets a child of its name carrying it
    static T Make<T>(Transform parent, string name, Action<T> set = null) where T : Component
    {
        // The object stays inactive while set and Wire fill the fields, so the component's
        // start-up code, which runs on activation, already sees every field assigned.
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.transform.SetParent(parent, false);
        T c = go.AddComponent<T>();
        set?.Invoke(c);
        Wire(c);
        go.SetActive(true);
        return c;
    }

    static void Wire(Component c)
    {
        // Only public instance fields are considered. A field already holding a value, from set or
        // from the component's own initializer, is left alone, so set takes precedence over a bare
        // child.
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type t = f.FieldType;
            if (f.GetValue(c) != null)
            {
                continue;
            }
            // Fields of other types, such as arrays or textures, stay null. That is why callers
            // fill attackeds and cursorArray themselves.
            if (t == typeof(GameObject) || t == typeof(Transform))
            {
                GameObject child = Child(c.gameObject, f.Name);
                f.SetValue(c, t == typeof(Transform) ? child.transform : child);
            }
            else if (t == typeof(UnityEvent))
            {
                f.SetValue(c, new UnityEvent());
            }
            else if (typeof(Component).IsAssignableFrom(t))
            {
                // AddComponent<T> is called by reflection because the field's type is known only
                // at run time. The new component sits on a child named after the field.
                MethodInfo add = typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(t);
                f.SetValue(c, add.Invoke(Child(c.gameObject, f.Name), null));
            }
        }
    }

    static string L(string key)
    {
        // Tests compare against the loaded language pack's text rather than literal strings, so
        // they hold whichever language is loaded.
        return LanguageManager.GetString(key);
    }

    static List<string> Texts(Transform parent)
    {
        List<string> texts = new List<string>();
        // Walks only the direct children in sibling order and skips inactive ones. It takes the
        // first Text in each, which may be on the child itself, so every active child must carry a
        // Text somewhere below it.
        foreach (Transform t in parent)
        {
            if (t.gameObject.activeSelf)
            {
                texts.Add(t.GetComponentInChildren<Text>().text);
            }
        }
        return texts;
    }

    // logged in, with the server's heartbeat acks keeping BattlePanel from logging out while time passes
    static void LogIn()
    {
        ClientDataManager.Instance.LoginStatus = 1;
        BattleScene.Post(ProtoDef.ClientHeartBeatAck, new ClientHeartBeatDataAck());
    }

    static void Wait(float seconds)
    {
        // Each step posts a heartbeat ack and runs a frame of at most 1 s, stopping once the
        // remaining time reaches 0. For example, Wait(2.5f) runs frames of 1, 1 and 0.5 s,
        // Wait(0.6f) a single 0.6 s frame, and Wait(30f) thirty 1 s frames.
        do
        {
            BattleScene.Post(ProtoDef.ClientHeartBeatAck, new ClientHeartBeatDataAck());
            EngineHost.Frame(Math.Min(seconds, 1f));
        }
        while ((seconds -= 1f) > 0);
    }

    GameObject Mask(string name, Transform parent = null)
    {
        // Without a parent, masks are looked up under the scene's panel0.
        return m_scene.Item(parent ?? m_scene.panel0, name);
    }

    [Fact]
    public void BattleLogShowsTheLastFiveServerMessagesAndClearsAtTheStart()
    {
        RobotUIData own = m_scene.Reset(3, 5);
        BattleMessage log = Make<BattleMessage>(m_hud.transform, "BattleMessage", b =>
        {
            b.gameObject.AddComponent<CanvasGroup>();
            b.gameObject.AddComponent<VerticalLayoutGroup>();
            Child(b.gameObject, "TemplateTextBattleMessageItem").AddComponent<Text>().gameObject.AddComponent<Outline>();
        });
        EngineHost.Frame(0.02f);

        // 250 state 1 only; 140 as GB2312 Base64 text, for this team or everyone; 125 at 4 points; 135 a teammate
        BattleScene.Post(ProtoDef.S2C_中心增益点_Notify_状态切换, new S2C_中心增益点_Notify_状态切换 { state = 1 });
        // State 0 adds no line.
        BattleScene.Post(ProtoDef.S2C_中心增益点_Notify_状态切换, new S2C_中心增益点_Notify_状态切换 { state = 0 });
        Action<byte, MarqueeType, string> marquee = (team, type, text) => BattleScene.Post(ProtoDef.ShowMessage,
            new ShowMessage { teamid = team, msg_enum = (byte)type, msg_params = Encoding.ASCII.GetBytes(Utility.GetBase64FromStr(text)) });
        marquee(1, MarqueeType.S0_OpenSilo, "1");
        marquee(255, MarqueeType.S0_OpenSilo, "0");
        BattleScene.Post(ProtoDef.WarningAck, new WarningNotify { robotID = 3, leftcredit = 4 });
        BattleScene.Post(ProtoDef.RobotResurgenceNotify, new RobotResurgenceNotify { robotId = 4 });
        Assert.Equal(new[] { L("Message_CentralBuffPointOn"), "红方飞镖闸门开启", "注意，违规记分已达4分，违规记分达8分则罚下机器人",
            string.Format(L("Message_OurRobotRevived"), 4) }, Texts(log.transform));

        // 140 a dart on the own base: the missile mask counts 10 s down
        marquee(255, MarqueeType.beHitedByMissile, "101,10");
        // The missile mask is looked up under m_scene.panel, not panel0.
        MissileHitMask missile = m_scene.Item(m_scene.panel.transform, "MissileHitMask").GetComponent<MissileHitMask>();
        // After 1 s of the 10 s countdown the mask reads 9s. The next 9.1 s pass the end of the
        // countdown, and the mask is gone.
        EngineHost.Frame(1f);
        Assert.Equal(("蓝方飞镖击中红方基地", "9s"), (missile.title.text, missile.showTime.text));
        EngineHost.Frame(9.1f);
        Assert.Null(m_scene.Item(m_scene.panel.transform, "MissileHitMask"));

        // logged in and connected: an offline module; over speed once per 5 s; five lines kept
        own.robotStatus.connState = true;
        LogIn();
        // Wait keeps the link alive with acks while the five seconds pass.
        Wait(5f);
        BattleScene.Post(ProtoDef.HitNotify, new HitNotify { robot_id = 3, hit_type = 5 });
        // The second over-speed hit at the same moment adds no second line.
        BattleScene.Post(ProtoDef.HitNotify, new HitNotify { robot_id = 3, hit_type = 5 });
        List<string> lines = Texts(log.transform);
        // The five-line limit has pushed out the buff point line, the first one posted, so the
        // dart line now leads.
        Assert.Equal(5, lines.Count);
        Assert.Equal("红方飞镖闸门开启", lines[0]);
        Assert.Equal(string.Format(L("Message_RobotModuleOffline"), L("Message_PowerManagementModule")), lines[3]);
        Assert.Equal(L("Message_OverSpeedLimit"), lines[4]);

        // progress 3 starts the match with an empty log
        BattleScene.Post(ProtoDef.CurGameProgressAck, new CurrentProgress { curProgress = 3 });
        Assert.Empty(Texts(log.transform));
    }

    [Fact]
    public void PopsKeepFiveAndTheKillFeedShowsOneBannerAtATimeOnlyInTheMatch()
    {
        m_scene.Reset(3, 5);
        for (int i = 0; i < 6; i++)
        {
            // ShowRedPop formats "pop{0}" with i. The newest pop sits first, and pop0, the oldest,
            // is pushed out by the five-pop limit.
            MessageCenter.ShowRedPop("pop{0}", i);
        }
        EngineHost.Frame(0.02f);
        Assert.Equal(new[] { "pop5", "pop4", "pop3", "pop2", "pop1" }, Texts(m_scene.popGrid));
        // After 4.1 s every pop has expired.
        EngineHost.Frame(4.1f);
        Assert.Empty(Texts(m_scene.popGrid));

        // first blood by 3 on 103; 104 falls alone, and with no blue robot left standing the blue team is wiped out;
        // a base makes no banner
        m_data.robotsData[104].robotStatus.connState = true;
        m_data.robotsData[104].curHP = 100;
        BattleScene.Post(ProtoDef.RobotDeathNotify, new RobotDeathNotify { robotid_death = 103, robotid_killer = 3, bFirstBlood = 1 });
        BattleScene.Post(ProtoDef.RobotDeathNotify, new RobotDeathNotify { robotid_death = 110, robotid_killer = 3 });
        BattleScene.Post(ProtoDef.RobotDeathNotify, new RobotDeathNotify { robotid_death = 104 });
        List<string> shown = new List<string>();
        // Sampling every 0.6 s over 6 s catches each 1 s banner at least once. A text is recorded
        // only when it differs from the last one recorded, so a banner seen in two samples counts
        // once. The check that the middle never holds more than one child shows the banners queue
        // rather than stack.
        for (int i = 0; i < 10; i++)
        {
            Assert.True(m_middle.childCount <= 1);
            List<string> now = Texts(m_middle);
            if (now.Count == 1 && (shown.Count == 0 || shown[^1] != now[0]))
            {
                shown.Add(now[0]);
            }
            EngineHost.Frame(0.6f);
        }
        Assert.Equal(new[] { L("Message_FirstBlood"), L("Message_KilledInAction"), L("Message_WipedOut") }, shown);

        // outside the match (progress not 5) deaths are not announced
        BattleScene.Post(ProtoDef.CurGameProgressAck, new CurrentProgress { curProgress = 4 });
        BattleScene.Post(ProtoDef.RobotDeathNotify, new RobotDeathNotify { robotid_death = 104 });
        EngineHost.Frame(0.02f);
        Assert.Equal(0, m_middle.childCount);
    }

    [Fact]
    public void OwnBaseHitAlertsWithABannerAndTheMapEventAtMostEvery30s()
    {
        m_scene.Reset(3, 5);
        LogIn();
        int heard = -1;
        // A second notifier listens for event 505 and records the teamid it carries. heard is
        // checked right after each Post with no frame run, so the event is raised while the
        // message is handled.
        Notifier map = new Notifier(ThreadPool.MainLoop);
        map.AddEvent(505, new Action<UIBaseBeHitEvent>(ev => heard = ev.teamid));
        try
        {
            Make<MessageListener>(m_hud.transform, "MessageListener");
            EngineHost.Frame(0.02f);
            // 110 raises no event while 10 raises teamid 0, so only the hit on 10 counts as robot
            // 3's own base.
            BattleScene.Post(ProtoDef.HitNotify, new HitNotify { robot_id = 110, hit_type = 1 });
            Assert.Equal(-1, heard);
            BattleScene.Post(ProtoDef.HitNotify, new HitNotify { robot_id = 10, hit_type = 1 });
            Assert.Equal(0, heard);
            // The banner needs a frame to appear under m_middle.
            EngineHost.Frame(0.02f);
            Assert.Equal(new[] { L("Message_RedBaseBehit") }, Texts(m_middle));

            heard = -1;
            // A second hit right away falls inside the 30 s limit and raises nothing; after
            // Wait(30f) the next hit is heard again.
            BattleScene.Post(ProtoDef.HitNotify, new HitNotify { robot_id = 10, hit_type = 1 });
            Assert.Equal(-1, heard);
            Wait(30f);
            BattleScene.Post(ProtoDef.HitNotify, new HitNotify { robot_id = 10, hit_type = 1 });
            Assert.Equal(0, heard);

            heard = -1;
            Wait(30f);
            // Progress 4 is outside the match, so even after another 30 s the hit raises no event.
            BattleScene.Post(ProtoDef.CurGameProgressAck, new CurrentProgress { curProgress = 4 });
            BattleScene.Post(ProtoDef.HitNotify, new HitNotify { robot_id = 10, hit_type = 1 });
            Assert.Equal(-1, heard);
        }
        finally
        {
            map.Clear();
        }
    }

    [Fact]
    public void MasksFollowDeathReviveServerKillAndKickOff()
    {
        RobotUIData own = m_scene.Reset(3, 3);
        // One MaskManager is kept for the whole test and follows the login state, the progress and
        // the own robot's status as they change.
        MaskManager masks = Make<MaskManager>(m_hud.transform, "MaskItem");
        LogIn();

        // 249: a change of role shows the kick-off mask, kept while logged in at progress 3; logging out removes it
        BattleScene.Post(ProtoDef.KickOffRobotNotify, new KickOffRobotNotify { robotID = 3, reason = (byte)KickOffReason.CHANGE_ROLE });
        // Each Wait(0.6f) is one 0.6 s frame preceded by a heartbeat ack, after which the masks
        // are checked.
        Wait(0.6f);
        Assert.NotNull(Mask("KickOff"));
        m_data.LoginStatus = 0;
        EngineHost.Frame(0.6f);
        Assert.Null(Mask("KickOff"));

        // dead in the match: the grey overlay and the death mask
        m_scene.Reset(3, 5);
        LogIn();
        // joinState true with survivalState left false makes the own robot dead in the match.
        own.robotStatus.joinState = true;
        Wait(0.6f);
        // The grey overlay shows first; the death mask appears only after 2 s more.
        Assert.True(masks.grayShader.gameObject.activeSelf);
        Wait(2f);
        Assert.NotNull(Mask("DeathMask"));

        // the revive buff replaces it with the revive bar at 1 - left/max
        own.buffSlots.Add(new BuffData { buff_tid = (uint)BuffType.RobotResurgenceBuff, buff_max_time = 10, buff_left_time = 4 });
        // 1 - 4 / 10 = 0.6 becomes the x scale of the revive bar.
        Wait(0.6f);
        Assert.Null(Mask("DeathMask"));
        Assert.Equal(0.6f, Mask("RevivingMask").GetComponent<Reborn>().forehpbar.transform.localScale.x, 3);

        // a server kill replaces the revive bar; alive again, every death mask and the grey go
        own.robotStatus.deathSubState = (uint)DeathSubState.SERVER_KILL;
        Wait(0.6f);
        Assert.Null(Mask("RevivingMask"));
        Assert.NotNull(Mask("ServerKillMask"));
        own.robotStatus.survivalState = true;
        Wait(0.6f);
        Assert.Null(Mask("ServerKillMask"));
        Assert.False(masks.grayShader.gameObject.activeSelf);
    }

    [Fact]
    public void MasksShowWarningsWithCountdownHitFlashesLowHpAndTheShooterTip()
    {
        RobotUIData own = m_scene.Reset(3, 5);
        own.robotStatus.connState = own.robotStatus.survivalState = true;
        // curHP equals fixHP at 100, so the low-HP flash can start only once curHP drops to 20
        // below.
        own.fixHP = own.curHP = 100;
        own.warningCredit = 2;
        Transform maskItem = Make<MaskManager>(m_hud.transform, "MaskItem").transform;
        LogIn();

        // 125 for the own team: the own yellow warning counts down, the both-team one waits for it; the enemy's shows nothing
        BattleScene.Post(ProtoDef.WarningAck, new WarningNotify { team = 1, type = 2, robotID = 103, maskTimeSelf = 9 });
        // Robot 103's warning is for team 1 and shows nothing. Robot 3's own yellow warning runs 3
        // s, and robot 4's 2 s type 1 warning brings the both-team mask and a red-card pop.
        BattleScene.Post(ProtoDef.WarningAck, new WarningNotify { team = 0, type = 2, robotID = 3, maskTimeSelf = 3 });
        BattleScene.Post(ProtoDef.WarningAck, new WarningNotify { team = 0, type = 1, robotID = 4, maskTimeSelf = 2 });
        Wait(1f);
        // 3 s minus the 1 s already passed leaves 2s.
        Assert.Equal("2s", Mask("YellowWarningMask").GetComponent<MaskWaring>().showTime.text);
        Assert.Null(Mask("BothYellowWarningMask"));
        Assert.Contains(L("Message_RedCard"), Texts(m_scene.popGrid));
        // After 2 s more and a frame, the own mask is gone and the both-team mask takes its place;
        // its 2 s then run out.
        Wait(2f);
        EngineHost.Frame(0.02f);
        Assert.Null(Mask("YellowWarningMask"));
        Assert.NotNull(Mask("BothYellowWarningMask"));
        Wait(2f);
        Assert.Null(Mask("BothYellowWarningMask"));

        // a shot flashes for about 2 s, a dart for 0.5 s; another robot's hit shows nothing
        BattleScene.Post(ProtoDef.HitNotify, new HitNotify { robot_id = 4, hit_type = (byte)HitType.SHOOT_HIT });
        // The shot flash is OverSpeedMask and the dart flash HittedMask, both looked up under
        // maskItem rather than panel0.
        Assert.Null(Mask("OverSpeedMask", maskItem));
        BattleScene.Post(ProtoDef.HitNotify, new HitNotify { robot_id = 3, hit_type = (byte)HitType.SHOOT_HIT });
        BattleScene.Post(ProtoDef.HitNotify, new HitNotify { robot_id = 3, hit_type = (byte)HitType.DART_HIT });
        Assert.NotNull(Mask("OverSpeedMask", maskItem));
        Assert.NotNull(Mask("HittedMask", maskItem));
        Wait(0.6f);
        Assert.Null(Mask("HittedMask", maskItem));
        Wait(6f);
        Assert.Null(Mask("OverSpeedMask", maskItem));

        // at 20 % HP the flash stays; above it, it ends
        own.curHP = 20;
        // 20 of fixHP 100 is 20 %, so the flash is still there after 6 s; back at 100 it ends
        // within 7 s.
        Wait(6f);
        Assert.NotNull(Mask("OverSpeedMask", maskItem));
        own.curHP = 100;
        Wait(7f);
        Assert.Null(Mask("OverSpeedMask", maskItem));

        // revived with the shooter unpowered: the tip, until power returns
        m_data.ShooterPower = 1;
        BattleScene.Post(ProtoDef.RobotResurgenceNotify, new RobotResurgenceNotify { robotId = 3 });
        Assert.NotNull(Mask("ShooterTip"));
        m_data.ShooterPower = 0;
        Wait(0.6f);
        Assert.Null(Mask("ShooterTip"));
    }

    [Fact]
    public void CrosshairShowsSpeedHeatBulletsAndArmourHitsAndOverHeatFlashes()
    {
        RobotUIData own = m_scene.Reset(3, 5);
        Make<MainCanvas>(m_hud.transform, "MainCanvas");
        Crosshair cross = Make<Crosshair>(m_hud.transform, "CrosshairItem", c =>
        {
            // attackeds is an array, which Wire leaves alone, so the four armour tips are built
            // here, each with its Image and a 0.5 s showTime.
            c.attackeds = new AttackedTipShow[4];
            for (int i = 0; i < 4; i++)
            {
                GameObject armour = Child(c.gameObject, "armour" + i);
                armour.AddComponent<Image>();
                c.attackeds[i] = armour.AddComponent<AttackedTipShow>();
                c.attackeds[i].showTime = 0.5f;
            }
        });
        OverHeatMask flash = Make<OverHeatMask>(m_hud.transform, "OverHeatMask");
        EngineHost.Frame(0.2f);
        Assert.Equal("0", cross.rightValue.text);

        LogIn();
        own.robotModule.smallShooterDetectNum = 1;
        (own.smallSpeed, own.smallFixSpeed, own.smallCurHeat, own.smallFixHeat) = (31, 30, 60, 100);
        (own.small_shooter1_sum, own.small_shooter1_left_sum) = (200, 150);
        // A speed of 31 above the fixed 30 turns the value red, heat 60 of 100 fills 0.6 of the
        // slider, and the bullet text shows sum/left as 200/150.
        EngineHost.Frame(0.2f);
        Assert.Equal(("31.0", Color.red), (cross.rightValue.text, cross.rightValue.color));
        Assert.Equal(0.6f, cross.singleSlid.fillAmount, 3);
        Assert.Equal("200/150", cross.bulletNum.text);
        Assert.False(cross.overheat.gameObject.activeSelf);
        Assert.Equal(0f, flash.textTop.color.a);

        // Heat 120 above the 100 limit shows the overheat icon and makes the flash text opaque;
        // heat 50 clears both.
        own.smallCurHeat = 120;
        EngineHost.Frame(0.2f);
        Assert.True(cross.overheat.gameObject.activeSelf);
        Assert.Equal(1f, flash.textTop.color.a);
        own.smallCurHeat = 50;
        EngineHost.Frame(0.2f);
        Assert.False(cross.overheat.gameObject.activeSelf);
        Assert.Equal(0f, flash.textTop.color.a);

        // 123 on the own armour 2 lights its tip for showTime; another robot, an armour out of range or a type past MAX, none
        BattleScene.Post(ProtoDef.HitNotify, new HitNotify { robot_id = 4, hit_type = 1, armorNumber = 1 });
        BattleScene.Post(ProtoDef.HitNotify, new HitNotify { robot_id = 3, hit_type = 1, armorNumber = 4 });
        BattleScene.Post(ProtoDef.HitNotify, new HitNotify { robot_id = 3, hit_type = 5, armorNumber = 0 });
        BattleScene.Post(ProtoDef.HitNotify, new HitNotify { robot_id = 3, hit_type = 1, armorNumber = 2 });
        // Only armour 2 lights: robot 4 is another robot, armour number 4 lies past the tips 0..3,
        // and hit type 5 is past MAX.
        Assert.Equal(new[] { false, false, true, false }, Array.ConvertAll(cross.attackeds, a => a.gameObject.activeSelf));
        // 0.6 s outlasts the 0.5 s showTime, so the tip goes off.
        Wait(0.6f);
        Assert.False(cross.attackeds[2].gameObject.activeSelf);
    }

    // the big map (MapPanelItem) and the minimap (MapItem), each with its robot and enemy-icon prefabs and its mark
    T Map<T>(string name) where T : Component
    {
        // The robot and enemy icon prefabs sit under the inactive holder. Each map gets its own
        // mark item as an inactive child, and the three prefab fields are set by name through
        // reflection, so T must declare public fields PrefabMapMarkItem, prefabRobot and
        // prefabEnemyRobot.
        MapRobot robot = Make<MapRobot>(m_assets.transform, "MapRobot");
        MapEnemyRobot enemy = Make<MapEnemyRobot>(m_assets.transform, "MapEnemyRobot", e =>
        {
            MouseMove mouse = e.gameObject.AddComponent<MouseMove>();
            // The 26 slots stay null because Wire leaves arrays unset. Wire is called again for
            // MouseMove because Make wires only the component it adds.
            mouse.cursorArray = new Texture2D[26];
            Wire(mouse);
        });
        return Make<T>(m_hud.transform, name, map =>
        {
            GameObject mark = Make<MarkerMapItem>(map.transform, "MapMarkItem").gameObject;
            mark.SetActive(false);
            typeof(T).GetField("PrefabMapMarkItem").SetValue(map, mark);
            typeof(T).GetField("prefabRobot").SetValue(map, robot.gameObject);
            typeof(T).GetField("prefabEnemyRobot").SetValue(map, enemy.gameObject);
        });
    }

    [Fact]
    public void MinimapShowsTeammatesAndRadarEnemies()
    {
        m_scene.Reset(3, 5);
        // 1, 3 and 6 end up connected and alive; 7 is connected but dead.
        foreach (int id in new[] { 1, 3, 6, 7 })
        {
            m_data.robotsData[id].robotStatus.connState = true;
            m_data.robotsData[id].robotStatus.survivalState = id != 7;
        }
        // 14, 7.5 is the middle of the 28 x 15 field, and a heading of 90 draws the arrow at 0.
        m_data.robotsData[3].position = new Vector4 { x = 14, y = 7.5f, w = 90 };
        MapPanelItem panel = Map<MapPanelItem>("MapPanel");
        MapTeamItem team = Make<MapTeamItem>(m_hud.transform, "MapTeamItem");
        LogIn();
        EngineHost.Frame(0.2f);
        EngineHost.Frame(0.2f);

        // one icon per connected teammate 1..5, placed from metres on the 28 x 15 field; aerial and sentry tinted
        MapRobot[] robots = panel.robotArea.GetComponentsInChildren<MapRobot>();
        // The two icons are the connected teammates within 1..5, robots 1 and 3. Robots 6 and 7
        // show through the aerial and sentry tints instead: white for 6 alive and alpha 0.3 for 7
        // dead, on both the big map and the team item.
        Assert.Equal(2, robots.Length);
        Assert.Equal(new Vector3(0, 0, 0), robots[1].transform.localPosition);
        Assert.Equal(0f, robots[1].arrow.transform.eulerAngles.z, 3);
        Assert.Equal((Color.white, 0.3f), (panel.redAirplane.color, panel.redGuard.color.a));
        Assert.False(panel.blueAirplane.gameObject.activeSelf);
        Assert.Equal((Color.white, 0.3f), (team.airplane.color, team.guard.color.a));

        // 443: the radar shows enemy 104 for 2 s at its place and heading
        BattleScene.Post(ProtoDef.RaderInfoToClient, new RaderInfoToClient { targetRobotID = 104, targetPosX = 28, targetPosY = 0, torwardAngle = 180 });
        MapEnemyRobot enemy = Array.Find(panel.robotArea.GetComponentsInChildren<MapEnemyRobot>(), e => e.mapitem.activeSelf);
        // The point 28, 0 is a corner of the field, drawn 200 right of and 106 below the centre.
        // Heading 180 gives arrow 90, and with 90 giving 0 above, both fit heading minus 90.
        Assert.Equal(new Vector3(200, -106, 0), enemy.transform.localPosition);
        Assert.Equal(90f, enemy.arrow.transform.eulerAngles.z, 3);
        Wait(2f);
        Assert.False(enemy.mapitem.activeSelf);

        // logged out: the map is cleared
        m_data.LoginStatus = 0;
        EngineHost.Frame(0.2f);
        EngineHost.Frame(0.02f);
        Assert.Empty(panel.robotArea.GetComponentsInChildren<MapRobot>());
        Assert.Equal(Color.clear, team.guard.color);
    }

    [Fact]
    public void ReceivedMarksShowOnBothMapsAndOnTheMarkedEnemyIcon()
    {
        m_scene.Reset(3, 5);
        // marks[0] is the minimap's mark and marks[1] the big map's. These mark items themselves
        // are what activate, so activeSelf shows whether each map is showing a mark.
        MarkerMapItem[] marks = { Map<MapItem>("MapItem").PrefabMapMarkItem.GetComponent<MarkerMapItem>(), Map<MapPanelItem>("MapPanel").PrefabMapMarkItem.GetComponent<MarkerMapItem>() };
        LogIn();
        EngineHost.Frame(0.2f);
        Func<bool[]> shown = () => Array.ConvertAll(marks, m => m.gameObject.activeSelf);

        // the other team's mark, or one for robot 4 alone, is not shown to robot 3
        MapClickInfoNotify mark = new MapClickInfoNotify { teamid = 1, type = 1, isSendAll = 1, mode = 5, ascii = (byte)'C', map_x = 14, map_y = 7.5f, robotid = new byte[6] };
        BattleScene.Post(ProtoDef.MapClickInfo, mark);
        (mark.teamid, mark.isSendAll, mark.robotid[0]) = (0, 0, 4);
        // teamid 0 now, but isSendAll 0 with robotid listing only 4, so robot 3 is not addressed.
        BattleScene.Post(ProtoDef.MapClickInfo, mark);
        Assert.Equal(new[] { false, false }, shown());

        // for robot 3: at the point with its letter and "(x,y)" on both maps, for 10 s
        mark.robotid[1] = 3;
        // Adding 3 to robotid addresses robot 3, and both maps show the mark.
        BattleScene.Post(ProtoDef.MapClickInfo, mark);
        Assert.Equal(new[] { true, true }, shown());
        foreach (MarkerMapItem m in marks)
        {
            // The field centre 14, 7.5 lands at local 0, and the coordinates print with two
            // decimals.
            Assert.Equal((new Vector3(0, 0, 0), "C", "(14.00,7.50)"), (m.transform.localPosition, m.IconTip.text, m.Tip.text));
        }
        Wait(10f);
        Assert.Equal(new[] { false, false }, shown());

        // type 2 marks the icon of enemy 103 (the third one built) with the letter
        BattleScene.Post(ProtoDef.MapClickInfo, new MapClickInfoNotify { teamid = 0, type = 2, isSendAll = 1, mode = 5, ascii = (byte)'D', enemy_id = 103, robotid = new byte[6] });
        // The icons come in build order, seven of them; icons never marked may have null text,
        // hence the ?? "".
        MouseMove[] icons = marks[1].transform.parent.GetComponent<MapPanelItem>().robotArea.GetComponentsInChildren<MouseMove>();
        Assert.Equal(new[] { "", "", "D", "", "", "", "" }, Array.ConvertAll(icons, m => m.CustomText.text ?? ""));
    }

    [Fact]
    public void AerialOperatorRightClicksAnEnemyIconAndTheMapToSendMarks()
    {
        // Robot 6 is the own robot here.
        m_scene.Reset(6, 5);
        Transform area = Map<MapPanelItem>("MapPanel").robotArea;
        new GameObject("Camera").AddComponent<Camera>().transform.SetParent(m_hud.transform, false);
        MouseMoveMap onMap = Make<MouseMoveMap>(m_hud.transform, "Map", m =>
        {
            m.MapMarkItem = Make<MarkerMapItem>(m_assets.transform, "MapMarkItem").gameObject;
            m.cursorArray = new Texture2D[26];
        });
        // The loopback server receives what UINetManager sends. server.Next gives the bytes of a
        // MapClickInfo frame, and ProtoManager.BytesToStruct turns them back into the struct.
        LoopbackServer server = new LoopbackServer(passOthers: true);
        try
        {
            LogIn();
            EngineHost.Frame(0.2f);
            PointerEventData right = new PointerEventData { button = PointerEventData.InputButton.Right };

            // the icon of enemy 103 (the third one built); nothing goes out with the map closed or as another robot
            MouseMove icon = area.GetChild(2).GetComponent<MouseMove>();
            // Three clicks follow: one with the map closed; one after M opens the map but with
            // rdata set to robot 1; and one as robot 6 after A picks the letter. The asserted
            // frame carries the letter A, which only the last click had.
            icon.OnPointerClick(right);
            Host.Press(KeyCode.M);
            m_data.rdata = m_data.robotsData[1];
            icon.OnPointerClick(right);
            m_data.rdata = m_data.robotsData[6];
            Host.Press(KeyCode.A);
            icon.OnPointerClick(right);
            MapClickInfoNotify sent = (MapClickInfoNotify)ProtoManager.BytesToStruct(server.Next(ProtoDef.MapClickInfo), 0, typeof(MapClickInfoNotify));
            // The mark goes to the whole team 0 as type 2 for enemy 103, with mode and letter A.
            Assert.Equal(((byte)103, (byte)2, (byte)MarkMapMode.A, (byte)'A', (byte)1, (byte)0), (sent.enemy_id, sent.type, sent.mode, sent.ascii, sent.isSendAll, sent.teamid));
            EngineHost.Frame(0.02f);
            // A sent mark is confirmed with a middle banner.
            Assert.Equal(new[] { "成功向全队发送机器人标记信息" }, Texts(m_middle));

            // on the map: custom letter C at the pointer, sent with its screen point and its place on the 28 x 15 m field
            onMap.OnPointerEnter(new PointerEventData());
            Input.SetMousePosition(new Vector3(824, 420, 0));
            Host.Press(KeyCode.C);
            onMap.OnPointerClick(right);
            sent = (MapClickInfoNotify)ProtoManager.BytesToStruct(server.Next(ProtoDef.MapClickInfo), 0, typeof(MapClickInfoNotify));
            // Letter C gives mode Other. The sent screen point has x 824 from the pointer and y
            // 660 for the pointer's 420.
            Assert.Equal(((byte)1, (byte)MarkMapMode.Other, (byte)'C', (ushort)824, (ushort)660), (sent.type, sent.mode, sent.ascii, sent.screen_x, sent.screen_y));
            Assert.Equal(10.005f, sent.map_x, 2);
            Assert.Equal(5f, sent.map_y, 2);
            MarkerMapItem placed = onMap.markitem.GetComponentInChildren<MarkerMapItem>();
            // The placed marker shows the same letter and the sent coordinates formatted F2.
            Assert.Equal(("C", string.Format("({0:F2},{1:F2})", sent.map_x, sent.map_y)), (placed.IconTip.text, placed.Tip.text));
        }
        finally
        {
            // Closes the panel that M opened, resets the mouse and stops the server, so later
            // tests start with no open panel and a free link.
            SinglePanel.HideCurrent();
            Input.SetMousePosition(Vector3.zero);
            server.Dispose();
        }
    }

    [Fact]
    public void FollowCameraEasesBehindTheTarget()
    {
        Transform target = Child(m_hud, "Robot").transform;
        target.rotation = Quaternion.Euler(0, 90, 0);
        FollowCamera follow = Make<FollowCamera>(m_hud.transform, "Camera", f => f.target = target);
        // After one 1 s frame the camera sits 1.2 behind the target along its facing and 1.2 up,
        // with the same yaw. After the 90 degree turn the target faces +x, so behind is -x.
        EngineHost.Frame(1f);
        Assert.Equal(-1.2f, follow.transform.position.x, 3);
        Assert.Equal(1.2f, follow.transform.position.y, 3);
        Assert.Equal(90f, follow.transform.rotation.eulerAngles.y, 3);
        target.position = new Vector3(1, 2, 3);
        // After the target moves to 1, 2, 3, x and z reach the point 1.2 behind it within that
        // second (1 - 1.2 = -0.2, z 3). The height moves only from 1.2 to 1.75, short of the 3.2
        // the same offset would give, so the height eases while the rest does not.
        EngineHost.Frame(1f);
        Assert.Equal(-0.2f, follow.transform.position.x, 3);
        Assert.Equal(1.75f, follow.transform.position.y, 3);
        Assert.Equal(3f, follow.transform.position.z, 3);
    }

    [Fact]
    public void MissileHitsAreAnnouncedAndGoneListenersHearNoMore()
    {
        m_scene.Reset(3, 5);
        GameObject listener = Make<MessageListener>(m_hud.transform, "MessageListener").gameObject;
        MapItem map = Map<MapItem>("MapItem");
        EngineHost.Frame(0.02f);
        // 123 with hit type 100: a dart on the own outpost
        BattleScene.Post(ProtoDef.HitNotify, new HitNotify { robot_id = 11, hit_type = 100 });
        EngineHost.Frame(0.02f);
        Assert.Equal(new[] { L("MessageCenter_BlueMissileHitRedOutpost") }, Texts(m_middle));
        // 505 stays registered on MainLoop while the minimap and listener live.
        Assert.Contains(505, ThreadPool.MainLoop.GetAllEvents());

        // gone with their scene: the minimap hears no base-hit event (505), and a base hit shows no banner
        UnityEngine.Object.Destroy(listener);
        UnityEngine.Object.Destroy(map.gameObject);
        // 1.1 s covers the banner's 1 s lifetime and the deferred destruction, so the middle is
        // empty unless a new banner arrives.
        EngineHost.Frame(1.1f);
        BattleScene.Post(ProtoDef.HitNotify, new HitNotify { robot_id = 10, hit_type = 1 });
        EngineHost.Frame(0.02f);
        // With MessageListener and MapItem destroyed, event 505 is no longer registered and a base
        // hit makes no banner, so both unsubscribed when they were destroyed.
        Assert.DoesNotContain(505, ThreadPool.MainLoop.GetAllEvents());
        Assert.Empty(Texts(m_middle));
    }
}
