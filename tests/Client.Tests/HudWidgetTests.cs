// HUD widgets played as the scene holds them: each widget on its own object, every inspector field that holds a
// scene object given a child of its own (as the prefab has), the start scene's sprite manager with an atlas of the
// art the tests look at, server messages through BattlePanel, keys through the stand-in Input, and the operator's
// commands read back from a loopback server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Shared by every test in HudWidgetTests through IClassFixture, so the booted GameManager, the
/// sprite manager and the BattleScene are built once and live across all of that class's tests;
/// anything a test changes on them has to be undone by that test or by HudWidgetTests.Dispose.
/// </summary>
public sealed class HudScene : IDisposable
{
    /// <summary>
    /// Each name here becomes a sprite in the packed atlas; the tests compare Art(image) against
    /// these names, so a sprite a widget asks for must be listed here or the image is left without
    /// it.
    /// </summary>
    static readonly string[] s_art =
    {
        "red_statusbar_avatar_infantry", "red_statusbar_avatar_empty", "red_statusbar_level_2", "red_statusbar_blood_slid_low",
        "statusbar_signallamp_green_single", "statusbar_signallamp_red_single", "red_airplane_statusbar_avatar",
        "red_base_blood_middle_lowhp_0", "red_airplaneitem", "Elements-BloodPack-Mid-Active-Red@2x",
        "Elements-BloodPack-Mid-Loading@2x", "rune_2022_14", "rune_2022_42_11", "buff_2020_cirle_cyan",
        "freeze_5", "freeze_4", "message_blue", "red_message_hero_dead", "blue_message_infantry", "blue_message_id_3",
        "dart_middle_blue", "red_validate_id_1", "skillup_point_light", "skillup_point_dark", "Elements-BloodPack-Mid-Norm@2x",
    };

    readonly GameObject m_sprites;
    public readonly BattleScene battle;

    public HudScene()
    {
        // Boot runs first, because the GameManager it creates is only made once per process and
        // the sprite manager and BattleScene below are built after it.
        Host.Boot();
        // the start scene's sprite manager, its atlas packed with the art the tests look at
        SpriteAtlas atlas = new SpriteAtlas();
        atlas.Add(s_art);
        m_sprites = new GameObject("SpriteManager");
        // The object stays inactive while the atlas array is assigned, so the SpriteManager sees
        // its atlases when the object activates and wakes, not an empty field.
        m_sprites.SetActive(false);
        m_sprites.AddComponent<SpriteManager>().atlaseArray = new[] { atlas };
        m_sprites.SetActive(true);
        // Built last, after the sprite lookups are in place.
        battle = new BattleScene();
    }

    public void Dispose()
    {
        // Teardown runs in reverse order: the battle scene first, then the sprite manager, and one
        // frame so the queued Destroy actually runs before the next fixture or test class starts.
        battle.Dispose();
        UnityEngine.Object.Destroy(m_sprites);
        EngineHost.Frame(0.02f);
    }
}

/// <summary>
/// xUnit makes a new instance for each test but hands every instance the same HudScene, so widgets
/// are per test while the scene and ClientDataManager singleton carry over.
/// </summary>
public class HudWidgetTests : IClassFixture<HudScene>, IDisposable
{
    /// <summary>
    /// The parameterless generic AddComponent&lt;T&gt;(), found once; Type.EmptyTypes excludes the
    /// overload that takes a Type, and Part closes it over a type known only at run time.
    /// </summary>
    static readonly MethodInfo s_addComponent = typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes);
    readonly BattleScene m_scene;
    /// <summary>
    /// Process-wide singleton: tests write into it freely and reset what they touched at their end,
    /// since test parallelization is off and the next test reads the same instance.
    /// </summary>
    readonly ClientDataManager m_data = ClientDataManager.Instance;
    /// <summary>
    /// Every root object a test creates through Widget (and any extra root it adds) is listed here
    /// so Dispose can remove it.
    /// </summary>
    readonly List<GameObject> m_widgets = new List<GameObject>();

    public HudWidgetTests(HudScene hud)
    {
        m_scene = hud.battle;
    }

    public void Dispose()
    {
        // Destroying the root also removes the children made by Fill and Part.
        foreach (GameObject go in m_widgets)
        {
            UnityEngine.Object.Destroy(go);
        }
        // Each test starts logged out; tests that need a login call LogIn again.
        m_data.LoginStatus = 0;
        // One frame lets the queued destroys and the login change take effect before the next test
        // builds widgets.
        EngineHost.Frame(0.02f);
    }

    // the widget on its own object; setup plays the inspector before the object wakes
    T Widget<T>(Action<T> setup = null) where T : Component
    {
        // The object is named after the widget type, e.g. "StatusbarItem".
        GameObject go = new GameObject(typeof(T).Name);
        // Inactive before AddComponent, so the widget's Awake and OnEnable wait until Fill and
        // setup have set its fields; activating at the end plays the prefab order.
        go.SetActive(false);
        T w = go.AddComponent<T>();
        // Fill runs before setup, so setup can reach children Fill created (for example m.prefab
        // or b.buffgrid.buffItem) and override plain fields such as colours.
        Fill(w);
        setup?.Invoke(w);
        go.SetActive(true);
        m_widgets.Add(go);
        return w;
    }

    // each inspector field that holds a scene object gets a child of its own (arrays four), as the prefab has
    static void Fill(Component c)
    {
        // Both public and private instance fields are scanned, since serialized private fields are
        // set in the inspector too.
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
        {
            Type t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
            // Follows the inspector's rule: a public field shows unless marked HideInInspector; a
            // private one shows only when marked SerializeField.
            bool shown = f.IsPublic ? !f.IsDefined(typeof(HideInInspector)) : f.IsDefined(typeof(SerializeField));
            // Skips hidden fields, abstract types (which cannot be added), types that are neither
            // GameObject nor a Component, and fields already set, so a value placed earlier is
            // never replaced.
            if (!shown || t.IsAbstract || t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t) || f.GetValue(c) != null)
            {
                continue;
            }
            // An array field gets four elements, a single field one; e.g. an array field named
            // warnings gets children warnings0 to warnings3, a single field blood gets blood0.
            Array parts = Array.CreateInstance(t, f.FieldType.IsArray ? 4 : 1);
            for (int i = 0; i < parts.Length; i++)
            {
                parts.SetValue(Part(c.transform, f.Name + i, t), i);
            }
            // For a single field the one element is unwrapped from the temporary array.
            f.SetValue(c, f.FieldType.IsArray ? parts : parts.GetValue(0));
        }
    }

    /// <summary>
    /// Creates one named child under parent and returns what a field of type t should hold: the
    /// object, its transform, or a new component of type t on it.
    /// </summary>
    static object Part(Transform parent, string name, Type t)
    {
        GameObject go = new GameObject(name);
        // worldPositionStays false keeps the child's local transform at its defaults under the
        // parent.
        go.transform.SetParent(parent, false);
        if (t == typeof(GameObject) || t == typeof(Transform))
        {
            // Transform needs no AddComponent, since every GameObject already carries one.
            return t == typeof(Transform) ? go.transform : go;
        }
        if (t == typeof(TransAlpha))
        {
            // The Image is added before the TransAlpha, so it is already on the object when
            // TransAlpha is added.
            go.AddComponent<Image>();
        }
        Component part = (Component)s_addComponent.MakeGenericMethod(t).Invoke(go, null);
        if (part is Button)
        {
            // A Button child gets a Text child of its own, as a label the widget code can reach
            // under the button.
            Part(go.transform, "Text", typeof(Text));
        }
        // Only types from the game's own assembly (the one holding BattlePanel) are filled
        // recursively; engine components like Image or Text are left as added.
        if (t.Assembly == typeof(BattlePanel).Assembly)
        {
            Fill(part);
        }
        return part;
    }

    /// <summary>
    /// Advances time in 0.05 s frames until at least seconds have passed, so Run(0.2f) is about
    /// four frames; float accumulation can add one frame at the end.
    /// </summary>
    static void Run(float seconds)
    {
        for (float t = 0; t < seconds; t += 0.05f)
        {
            EngineHost.Frame(0.05f);
        }
    }

    /// <summary>
    /// Null when the image has no sprite, so an assert against a name fails plainly instead of
    /// throwing.
    /// </summary>
    static string Art(Image image)
    {
        return image.sprite == null ? null : image.sprite.name;
    }

    /// <summary>
    /// The flag alone is not enough for the widgets: the heartbeat ack goes through the battle
    /// scene as the server's reply would.
    /// </summary>
    void LogIn()
    {
        m_data.LoginStatus = 1;
        BattleScene.Post(ProtoDef.ClientHeartBeatAck, new ClientHeartBeatDataAck());
    }

    /// <summary>
    /// Builds one buff message; op and visible default to 1, which the tests use for add-and-show,
    /// while op 0 removes, op 2 updates and visible 0 hides.
    /// </summary>
    static BuffDataSync Buff(int robot, ulong uid, int tid, string param, byte op = 1, byte visible = 1)
    {
        // msg_params is a fixed 128-byte buffer: the ASCII of param sits at its start and the rest
        // stays zero, e.g. "2,0" fills three bytes; a param over 128 characters makes CopyTo
        // throw.
        byte[] p = new byte[128];
        Encoding.ASCII.GetBytes(param).CopyTo(p, 0);
        return new BuffDataSync { role_uid = (uint)robot, buff_uid = uid, buff_tid = (uint)tid, buff_visible = visible, buff_max_time = -1, operation = op, msg_params = p };
    }

    /// <summary>
    /// The texts of the popup messages now under popGrid, in child order; each child is expected to
    /// carry a Text.
    /// </summary>
    string[] Pops()
    {
        List<string> texts = new List<string>();
        foreach (Transform t in m_scene.popGrid)
        {
            texts.Add(t.GetComponent<Text>().text);
        }
        return texts.ToArray();
    }

    [Fact]
    public void StatusBarLampsAndPanelsShowTheOwnRobot()
    {
        // Reset returns robot 3's UI data, the own robot here; the fields below then stand in for
        // what the server would have sent.
        RobotUIData own = m_scene.Reset(3, 5);
        LogIn();
        own.robotType = 1;
        own.robotStatus.connState = own.robotStatus.survivalState = true;
        (own.curHP, own.fixHP, own.level, own.exp, own.levelUpExp, own.warningCredit) = (95, 500, 2, 30, 120, 2);
        (own.curPower, own.fixPower, own.cachePower, own.fixCachePowerRecoverableThreshold, own.fixCachePowerUnrecoverableThreshold) = (45.5f, 40, 50, 30, 70);
        own.robotModule.strikeNum = 4;
        own.RTSHpChangeVal = new hp_change_detail_val { all = 200, bybullet = 150, bycrash = 30, bypunish = 20 };
        m_data.supplyStatus[1].usableBullets = 40;
        (m_data.ChassisPower, m_data.ShooterPower) = (1, 0);
        // Setup sets the two colours the bar compares against, so the colour asserts below can use
        // Color.red and Color.green.
        StatusbarItem bar = Widget<StatusbarItem>(b => (b.red, b.green) = (Color.red, Color.green));
        Signallamp lamps = Widget<Signallamp>(l =>
        {
            // Each lamp gets a TransAlpha so a blinking lamp can be checked through IsRunning.
            foreach (Image lamp in new[] { l.robotlamp, l.controllamp, l.videolamp, l.modulelamp, l.chassis, l.shooter, l.pan })
            {
                lamp.gameObject.AddComponent<TransAlpha>();
            }
        });
        EnerySlider slider = Widget<EnerySlider>(s => s.red = Color.red);
        HurtInfo hurt = Widget<HurtInfo>();
        ModuleInfo modules = Widget<ModuleInfo>(m =>
        {
            // The row template gets an icon and a label, which the rows cloned from it are
            // expected to carry.
            Part(m.prefab.transform, "icon", typeof(Image));
            Part(m.prefab.transform, "label", typeof(Text));
        });
        // The sundry panel is pointed at the module grid, so its height follows the number of
        // module rows.
        SundryItem sundry = Widget<SundryItem>(s => s.modules = modules.grid.gameObject);
        // 0.7 s gives the bar's and lamps' timed updates and the low-HP blink time to run.
        Run(0.7f);

        // HP 95 of 500 on 380 px, under a fifth: the low bar blinks; level 2 with 30 of 120 exp
        Assert.Equal(("95", "500"), (bar.bloodValue1.text, bar.bloodValue3.text));
        // 95 / 500 = 0.19 of the 380 px bar is 72.2 px, compared to three decimals.
        Assert.Equal(72.2f, bar.blood.rectTransform.sizeDelta.x, 3);
        Assert.Equal(("red_statusbar_blood_slid_low", true), (Art(bar.blood), bar.lowBloodEffect.running));
        // 30 of 120 exp fills 30 / 120 = 0.25.
        Assert.Equal(("red_statusbar_avatar_infantry", "red_statusbar_level_2", 0.25f), (Art(bar.avatar), Art(bar.level), bar.exp.fillAmount));
        // power over its limit is red; buffer 50 J above the recoverable 30 J of 70 J is green and half the bar
        Assert.Equal(("45.5 W", Color.red, "50.0 J", Color.green), (bar.engryValue.text, bar.engryValue.color, bar.cacheValue.text, bar.cacheValue.color));
        // The buffer bar's width is checked at 150 px, which the comment above gives as half the
        // bar.
        Assert.Equal(150f, bar.engry.rectTransform.sizeDelta.x, 3);
        Assert.Equal(("40", Color.red, "3"), (bar.bullets.text, bar.bullets.color, bar.id.text));
        // warningCredit 2 lights the first two of the four warning marks.
        Assert.Equal(new[] { true, true, false, false }, Array.ConvertAll(bar.warnings, w => w.gameObject.activeSelf));
        Assert.False(bar.tip.gameObject.activeSelf);

        // lamps: robot link and shooter power green, chassis power off red and blinking
        Assert.Equal("statusbar_signallamp_green_single", Art(lamps.robotlamp));
        Assert.Equal(("statusbar_signallamp_green_single", "statusbar_signallamp_red_single"), (Art(lamps.shooter), Art(lamps.chassis)));
        Assert.True(lamps.chassis.GetComponent<TransAlpha>().IsRunning());
        Assert.Equal(LanguageManager.GetString("Message_ShooterSmall"), lamps.shooterLabel.text);

        // The slider shows two decimals and fills 50 / 70 from the buffer against the
        // unrecoverable threshold of 70.
        Assert.Equal(("45.50W", "50.00J", 50f / 70f), (slider.txt_enery.text, slider.txt_cache.text, slider.imgSlider.fillAmount));
        // Damage split of 200 in all: 150 bullet is 75%, 30 crash is 15%, 20 penalty is 10%.
        Assert.Equal(("150", "75%", "15%", "10%"), (hurt.value_bullet.text, hurt.percent_bullet.text, hurt.percent_crash.text, hurt.percent_warning.text));
        // four armours, the shooter and the link: six module rows, so the sundry panel is 665 high
        Assert.Equal(6, modules.grid.childCount);
        // Six module rows give a sundry background height of 665.
        Assert.Equal(665f, sundry.background.rectTransform.sizeDelta.y);

        // logged out: the empty look, and the shooter lamp turns red
        m_data.LoginStatus = 0;
        Run(0.7f);
        // With LoginStatus 0 the bar falls back to the empty avatar and zero bullets, though the
        // own robot's data is still set.
        Assert.Equal(("red_statusbar_avatar_empty", "0"), (Art(bar.avatar), bar.bullets.text));
        Assert.Equal("statusbar_signallamp_red_single", Art(lamps.shooter));
        Assert.Equal(0, modules.grid.childCount);

        // the aerial robot's bar: ammo text and icons (10 of 50 lights 5 of 25), firing 15 s of 30 on 284 px
        m_scene.Reset(6, 5);
        LogIn();
        m_data.redAirplaneStatus = new AirplaneStatusNotify { isFire = 1, curbullet = 10, maxbullet = 50, curshoottime = 15 };
        m_data.blueAirplaneStatus = new AirplaneStatusNotify();
        AirplaneStatusbarItem air = Widget<AirplaneStatusbarItem>(a => a.bullet.AddComponent<Image>());
        Run(0.2f);
        // 15 of 30 s firing time is half of 284 px, 142.
        Assert.Equal(("10", "/ 50", "15s", 142f), (air.curbullet.text, air.fixbullet.text, air.Coolingtime.text, air.slid1.rectTransform.sizeDelta.x));
        // 10 of 50 ammo lights 5 of 25 icons, two rounds each: icon 4 is the last full one, icon 5
        // the first empty.
        Assert.Equal((1f, 0f), (air.bullets.GetChild(4).GetComponent<Image>().fillAmount, air.bullets.GetChild(5).GetComponent<Image>().fillAmount));
        Assert.Equal("red_airplane_statusbar_avatar", Art(air.avatar));
        // Airplane status and the ammo and chassis fields set above are cleared, since the
        // singleton outlives this test.
        m_data.redAirplaneStatus = m_data.blueAirplaneStatus = null;
        m_data.supplyStatus[1].usableBullets = m_data.ChassisPower = 0;
    }

    [Fact]
    public void TeamAndFieldWidgetsFollowTheServer()
    {
        m_scene.Reset(3, 5);
        m_data.robotsData[6].robotStatus.connState = true;
        // A cooldown of 45 s of a 60 s total, which the plane widget turns into a fill of 1 -
        // 45/60 = 0.25.
        m_data.redAirplaneStatus = new AirplaneStatusNotify { cdleft = 45 };
        BaseItem red = Widget<BaseItem>();
        // robotId 11 is the outpost slot read by this widget.
        GuardOutpostItem outpost = Widget<GuardOutpostItem>(g => g.robotId = 11);
        CoinItem coins = Widget<CoinItem>();
        GainPoint gain = Widget<GainPoint>();
        AirplaneItem plane = Widget<AirplaneItem>();
        IslandInfoItem island = Widget<IslandInfoItem>(i =>
        {
            // The centre icon and every red and blue temperature bar get a TransAlpha so blinking
            // can be checked.
            foreach (Image img in new[] { i.middle_icon }.Concat(i.redTempSlidArr).Concat(i.blueTempSlidArr))
            {
                img.gameObject.AddComponent<TransAlpha>();
            }
        });
        // 121/142: coins, heal packs, centre energy and cooldown, HP (index 9 the red base, 10 the red outpost); 231 the shield
        RobotSyncData[] hp = new RobotSyncData[22];
        (hp[9].curhp, hp[10].curhp) = (300, 750);
        // Maximum HPs come in a separate message from the current HPs, so both are posted before
        // the widgets read them.
        RobotBaseSyncData[] fix = new RobotBaseSyncData[22];
        (fix[9].fixHp, fix[10].fixHp) = (2000, 1500);
        BattleScene.Post(ProtoDef.ServerSyncAck, new ServerSync
        {
            leftTime = 100, 中心增益点冷却时间 = 2500, robotsSyncData = hp,
            teaminfo = new[] { new TeamInfo { 金币数量 = 400, 血包数量 = 3, 中心增益点能量 = 40 }, new TeamInfo { 金币数量 = 250 } },
        });
        BattleScene.Post(ProtoDef.ServerBaseSyncAck, new ServerBaseSync { robotsBaseSyncData = fix });
        BattleScene.Post(ProtoDef.ShieldData, new SHIELDDATA { redShield = 750, redHasShield = 1 });
        // A few frames so the widgets pick up the posted server state.
        Run(0.2f);

        // base: 300 of 2000 is low (blinking, 39 + 0.15 * 841 px wide); the shield hides the number
        Assert.Equal(("300", "red_base_blood_middle_lowhp_0", true), (red.bloodValue.text, Art(red.blood), red.lowBloodEffect.running));
        // 300 / 2000 = 0.15; 39 + 0.15 × 841 = 39 + 126.15 = 165.15 px.
        Assert.Equal(165.15f, red.blood.rectTransform.sizeDelta.x, 3);
        Assert.Equal(("750", true, false), (red.shield.text, red.armor.gameObject.activeSelf, red.bloodValue.gameObject.activeSelf));
        // 750 of 1500 fills the outpost bar half way.
        Assert.Equal(("750", 0.5f), (outpost.bloodValue.text, outpost.bloodSlid.fillAmount));
        Assert.Equal(("400", "250"), (coins.RedCoin.text, coins.BlueCoin.text));
        // Centre energy 40 scales the red bar to 0.4 in x; 3 heal packs and the cooldown show as
        // text.
        Assert.Equal(("40", "3", "3S", 0.4f), (gain.redEnergyLable.text, gain.redBloodPackNumLable.text, gain.gainPonitCoolTimeLabel.text, gain.redBar.rectTransform.localScale.x));
        // the aerial robot cools down: 45 s of 60 left fills a quarter, the avatar dims
        Assert.Equal((0.25f, "45s", "red_airplaneitem"), (plane.angry2.fillAmount, plane.CoolingTime.text, Art(plane.avatar)));

        // 248: the logo's Base64 PNG becomes the team icon, kept for later panels
        byte[] png = new byte[24];
        // The buffer starts with the first four PNG signature bytes; only bytes 19 and 23 are set
        // beyond that, and the assert below expects them back as width 64 and height 32.
        new byte[] { 0x89, 0x50, 0x4E, 0x47 }.CopyTo(png, 0);
        (png[19], png[23]) = (64, 32);
        byte[] logo = new byte[10000];
        // 24 bytes encode to 32 Base64 characters, matching dataLen = 32; the rest of the
        // 10000-byte field stays zero.
        Encoding.ASCII.GetBytes(Convert.ToBase64String(png)).CopyTo(logo, 0);
        BattleScene.Post(ProtoDef.TeamLogoNotify, new S1ProtoTeamLogoNotify { teamid = 0, dataLen = 32, data = logo });
        // The sprite is built at once while the message is handled, without running a frame.
        Assert.Equal((64, 32), (red.schoolIcon.sprite.texture.width, red.schoolIcon.sprite.texture.height));
        Assert.Same(red.schoolIcon.sprite, m_data.redSchoolIcon);
        // Cleared so the shared data does not pass this icon on to later tests.
        m_data.redSchoolIcon = null;

        // 484: an invincible buff on the base shows the overlay
        BattleScene.Post(ProtoDef.BuffDataSync, Buff(10, 1, 10009, ""));
        Run(0.2f);
        Assert.True(red.bloodInvincible.gameObject.activeSelf);

        // 246 fills the red bar for a moment; 104 ends it at once
        BattleScene.Post(ProtoDef.S2C_中心增益点_Notify_添加血包, new S2C_中心增益点_Notify_添加血包 { teamid = 0 });
        // Right after the notify, before any frame, the red bar is full and the centre icon shows
        // the active art.
        Assert.Equal((1f, "Elements-BloodPack-Mid-Active-Red@2x"), (gain.redBar.rectTransform.localScale.x, Art(gain.middleIcon)));
        Run(1.3f);
        // After about 1.3 s the bar returns to the team's energy of 0.4 and the icon to the
        // loading art.
        Assert.Equal((0.4f, "Elements-BloodPack-Mid-Loading@2x"), (gain.redBar.rectTransform.localScale.x, Art(gain.middleIcon)));
        BattleScene.Post(ProtoDef.S2C_中心增益点_Notify_添加血包, new S2C_中心增益点_Notify_添加血包 { teamid = 0 });
        BattleScene.Post(ProtoDef.CurGameProgressAck, new CurrentProgress { curProgress = 5 });
        EngineHost.Frame(0.02f);
        // A second notify starts the fill again, and the progress message ends it within one frame
        // rather than after the usual wait.
        Assert.Equal("Elements-BloodPack-Mid-Loading@2x", Art(gain.middleIcon));

        // 234: occupied pops a message; a frozen island hides, the enemy's capture shows it while it blinks
        BattleScene.Post(ProtoDef.IslandNotify, new IslandNotify { enable = 1 });
        // The popup text is read straight after the post, with no frame run.
        Assert.Contains(LanguageManager.GetString("Message_IslandBuffOccupied"), Pops());
        BattleScene.Post(ProtoDef.IslandEnergyDataSync, new IslandEnergyData { islandFreeze = 1 });
        Run(0.2f);
        // A frozen island hides the middle area.
        Assert.False(island.middleArea.activeSelf);
        BattleScene.Post(ProtoDef.IslandNotify, new IslandNotify { team = 2 });
        Run(0.2f);
        Assert.Contains(LanguageManager.GetString("Message_EnemyGetIslandBuff"), Pops());
        // A capture by team 2 brings the area back with its icon blinking.
        Assert.True(island.middleArea.activeSelf && island.middle_icon.GetComponent<TransAlpha>().IsRunning());
        // Island and airplane state are reset on the shared data.
        m_data.islandInfo = default;
        m_data.redAirplaneStatus = null;
    }

    [Fact]
    public void BaseInvincibleOverlayReadsTheBaseAndItsOutpost()
    {
        m_scene.Reset(3, 5);
        BaseItem red = Widget<BaseItem>();
        BaseItem blue = Widget<BaseItem>(b => b.team = 1);
        // Robot 11 lights only the red base's overlay, not the blue one's.
        BattleScene.Post(ProtoDef.BuffDataSync, Buff(11, 1, 10009, ""));
        Run(0.2f);
        Assert.Equal((true, false), (red.bloodInvincible.gameObject.activeSelf, blue.bloodInvincible.gameObject.activeSelf));
        // Robot 111 then lights the blue base's overlay.
        BattleScene.Post(ProtoDef.BuffDataSync, Buff(111, 1, 10009, ""));
        Run(0.2f);
        Assert.True(blue.bloodInvincible.gameObject.activeSelf);
    }

    [Fact]
    public void BuffIconsFollow484And485AcrossAStatusBarRebuilt()
    {
        m_scene.Reset(3, 5);
        LogIn();
        // the bar goes and comes back (aerial robot and back): only the live grid hears the buffs
        UnityEngine.Object.Destroy(Widget<StatusbarItem>().gameObject);
        EngineHost.Frame(0.02f);
        // RobotBuffItem goes on the grid's template and is filled, so each cloned icon has its
        // icon and circle images.
        StatusbarItem bar = Widget<StatusbarItem>(b => Fill(b.buffgrid.buffItem.AddComponent<RobotBuffItem>()));
        RobotBuffGrid grid = bar.buffgrid;
        EngineHost.Frame(0.02f);
        // Looks up the icon row at index i in the live grid each time, since rows are added and
        // removed between asserts.
        Func<int, RobotBuffItem> icon = i => grid.grid.GetChild(i).GetComponent<RobotBuffItem>();

        // 484 adds a small-rune buff (level 2 in its params), then hides it, then removes it
        BattleScene.Post(ProtoDef.BuffDataSync, Buff(3, 1, (int)BuffScript.OFFICIAL_BUFF_ACTIVE_SMALL, "2,0"));
        // The icon is created while the message is handled, with no frame in between.
        Assert.Equal(1, grid.grid.childCount);
        Assert.Equal(("rune_2022_14", "buff_2020_cirle_cyan"), (Art(icon(0).icon), Art(icon(0).circle)));
        Run(0.15f);
        // After about three frames the bar's add-buff effect is shown.
        Assert.True(bar.addbuff.gameObject.activeSelf);
        // Same buff uid, op 1 with visible 0: the row stays but is hidden.
        BattleScene.Post(ProtoDef.BuffDataSync, Buff(3, 1, (int)BuffScript.OFFICIAL_BUFF_ACTIVE_SMALL, "2,0", 1, 0));
        Assert.False(icon(0).gameObject.activeSelf);
        // op 0 removes the buff by uid; empty params are enough for a removal.
        BattleScene.Post(ProtoDef.BuffDataSync, Buff(3, 1, (int)BuffScript.OFFICIAL_BUFF_ACTIVE_SMALL, "", 0));
        Assert.Equal(0, grid.grid.childCount);

        // 485 after a re-login lists a big-rune buff; a later empty 485 clears it
        BuffDataSync[] buffs = new BuffDataSync[16];
        buffs[0] = Buff(3, 5, (int)BuffScript.OFFICIAL_BUFF_ACTIVE_BIG, "1");
        BattleScene.Post(ProtoDef.ReLoginDataSync, new ReLoginDataSync { role_uid = 3, buffs = buffs });
        Assert.Equal("rune_2022_42_11", Art(icon(0).icon));
        // A re-login whose 16 slots are all empty leaves no icon, so the list is replaced rather
        // than merged.
        BattleScene.Post(ProtoDef.ReLoginDataSync, new ReLoginDataSync { role_uid = 3, buffs = new BuffDataSync[16] });
        Assert.Equal(0, grid.grid.childCount);
    }

    [Fact]
    public void SupplyBordersBlinkWhileCoinsAreShort()
    {
        // Robot 1 is the own robot here, with both shooters detected so both supply panels apply.
        RobotUIData own = m_scene.Reset(1, 5);
        LogIn();
        own.robotModule.bigShooterDetect = own.robotModule.smallShooterDetect[0] = true;
        // 20 coins is too few for either purchase, which drives the blink.
        m_data.teamInfos[0].coinNum = 20;
        HeroAddBullets hero = Widget<HeroAddBullets>();
        StandSupplyItem2023RMUL small = Widget<StandSupplyItem2023RMUL>();
        float heroLow = 1, smallLow = 1;
        // Twelve 0.05 s frames, about 0.6 s, tracking the lowest border alpha each panel reaches;
        // a dip under 0.2 counts as blinking.
        for (int i = 0; i < 12; i++)
        {
            EngineHost.Frame(0.05f);
            heroLow = Math.Min(heroLow, hero.borderAni.component.color.a);
            smallLow = Math.Min(smallLow, small.borderAni.component.color.a);
        }
        Assert.True(heroLow < 0.2f && smallLow < 0.2f, heroLow + " " + smallLow);
        Assert.Equal(LanguageManager.GetString("ReloadingPanel_NoEnoughCoin"), small.middle_messgeLabel.text);
    }

    [Fact]
    public void BannersAndTimersShowAndGo()
    {
        // Robot 103 is the own robot here; the types set next pick the avatars on the death
        // banner.
        m_scene.Reset(103, 2);
        (m_data.robotsData[1].robotType, m_data.robotsData[103].robotType) = (2, 1);
        MiddleRobotDeathItem death = Widget<MiddleRobotDeathItem>();
        // The banner for robot 103 killing robot 1 shows the first robot's side on the left with
        // its id, and the second's death avatar on the right.
        death.SetDouble("击杀", 103, 1);
        Assert.Equal(("击杀", "message_blue", "blue_message_infantry", "red_message_hero_dead"), (death.message.text, Art(death.background), Art(death.left_avatar), Art(death.right_avatar)));
        Assert.Equal(("blue_message_id_3", false), (Art(death.left_id), death.right_id.gameObject.activeSelf));
        MissileItem missile = Widget<MissileItem>();
        missile.SetDartHitOutpost(2);
        Assert.Equal(("蓝方", "飞镖击中前哨站", "dart_middle_blue"), (missile.team.text, missile.tip.text, Art(missile.bg)));
        RuneItem rune = Widget<RuneItem>();
        rune.SetSmallRune(0);
        Assert.Equal(("红方", "激活小能量机关"), (rune.team.text, rune.tip1.text));
        Reborn reborn = Widget<Reborn>();
        reborn.SetScale(0.5f);
        // SetScale sets x to the given value; y and z are checked at 0.8 and 1.
        Assert.Equal(new Vector3(0.5f, 0.8f, 1), reborn.forehpbar.transform.localScale);

        // preparation: the countdown banner; self-check shows the mask
        m_data.PrepareCountDownTime = 75;
        GamePrepItem prep = Widget<GamePrepItem>();
        EngineHost.Frame(0.02f);
        Assert.Equal(("1 : 15", LanguageManager.GetString("Message_PreparationStage"), false), (prep.title.text, prep.label.text, prep.mask.gameObject.activeSelf));
        // Progress status 3 switches the banner to the self-check text and shows the mask.
        m_data.GameProgressStatus = 3;
        EngineHost.Frame(0.02f);
        Assert.Equal((LanguageManager.GetString("Message_SelfCheckStage"), true), (prep.label.text, prep.mask.gameObject.activeSelf));

        // the blue client wins by the base: its texts, then the result cards
        (m_data.WinTeamID, m_data.GameOverReason) = (2, (int)GameResultType.GameType_DestoryBase);
        GameObject cards = new GameObject("Assets");
        cards.SetActive(false);
        new GameObject("ValidateItem").transform.SetParent(cards.transform, false);
        Resources.Add("Prefabs/UI/Validate/ValidateItem", cards.transform.GetChild(0).gameObject);
        m_widgets.Add(cards);
        // Texts appear after textDelay 0.1 s and the widget goes after textDestroy 2.5 s, so the
        // asserts below fall on either side of that.
        Terminate2020Animation result = Widget<Terminate2020Animation>(t => (t.textDelay, t.textDestroy) = (0.1f, 2.5f));
        EngineHost.Frame(0.02f);
        // One frame in, the result texts are set but their object is still hidden.
        Assert.Equal((LanguageManager.GetString("Message_Win"), LanguageManager.GetString("Message_DestoryEnemyBase"), false),
            (result.resultLabel1.text, result.resultLabel2.text, result.textObject.activeSelf));
        // About 2.3 s later the texts are shown and the widget still exists.
        Run(2.3f);
        Assert.True(result.textObject.activeSelf);
        Run(0.3f);
        // About 2.6 s in total the widget has been destroyed; == null uses the engine's check for
        // a destroyed object.
        Assert.True(result == null);
        // Destroying the result animation leaves a ValidateItem card under the battle panel.
        Assert.NotNull(m_scene.Item(m_scene.panel.panel_2, "ValidateItem"));
        m_data.ResultInfo = new ResultDataInfo { RobotsInfo = new ResultRobotInfo[22] };
        m_data.ResultInfo.RobotsInfo[0].totalAttack = 120;
        ValidateRobot card = Widget<ValidateRobot>();
        // Init(1) reads slot 0, here 120 damage, the highest, drawn at 200 px.
        card.Init(1);
        Assert.Equal(("120", "red_validate_id_1", 200f), (card.hurt.text, Art(card.id), card.slid.rectTransform.sizeDelta.x));
        UnityEngine.Object.Destroy(m_scene.Item(m_scene.panel.panel_2, "ValidateItem"));

        // the freeze countdown: 4 a second after 5, down to 1, gone a second later; Esc closes it at once
        FreezeItem closed = Widget<FreezeItem>();
        EngineHost.Frame(0.02f);
        Host.Press(KeyCode.Escape);
        FreezeItem freeze = Widget<FreezeItem>();
        Run(1);
        // About a second after it starts the second item shows freeze_4, and the first is already
        // destroyed by the key press.
        Assert.Equal(("freeze_4", true), (Art(freeze.img), closed == null));
        Run(4);
        // About 5 s after it started it still exists.
        Assert.True(freeze != null);
        Run(1.2f);
        // About 6.2 s in it has destroyed itself.
        Assert.True(freeze == null);

        // timers and loops
        m_data.exchange_pro_data[0].goldCount = 3;
        // goldCount 3 shows as "3/5".
        RMUTIRO iro = Widget<RMUTIRO>();
        RMUTCResult rmutc = Widget<RMUTCResult>();
        // tick 0.5 lets the countdown destroy its object inside the 2.5 s run below.
        CountDownDestory timed = Widget<CountDownDestory>(c => c.tick = 0.5f);
        RotateItem rotate = Widget<RotateItem>(r => r.speed = 90);
        SiloLoading loading = Widget<SiloLoading>(l => l.speed = 0.1f);
        BaseRobotAnimation pulse = Widget<BaseRobotAnimation>(b => Part(b.transform, "ring", typeof(Image)));
        EngineHost.Frame(0.02f);
        // Start is called after one frame, once the ring child exists and the widget has woken.
        pulse.Start(2);
        Run(0.5f);
        // After about half a second the result widget has removed itself.
        Assert.Equal(("3/5", true), (iro.iro_num.text, rmutc == null));
        Assert.True(loading.loader.fillAmount < 0.5f);
        // speed 90 over about 0.5 s, if read as degrees per second about z, is about 45 degrees, a
        // quaternion z of sin 22.5° ≈ 0.38.
        Assert.True(rotate.transform.rotation.z > 0.3f);
        Image ring = pulse.GetComponentInChildren<Image>();
        // Mid-pulse the ring is partly faded and scaled above 1.
        Assert.True(ring.color.a > 0 && ring.color.a < 1 && ring.rectTransform.localScale.x > 1);
        Run(2);
        // After about 2.5 s in all the pulse has finished and left the ring fully clear.
        Assert.Equal(Color.clear, ring.color);
        Assert.True(timed == null);
        // Shared results, gold and match fields are reset.
        m_data.exchange_pro_data[0].goldCount = 0;
        m_data.ResultInfo = null;
        (m_data.WinTeamID, m_data.GameOverReason, m_data.PrepareCountDownTime) = (0, 0, 0);
    }

    [Fact]
    public void OperatorActionsReachTheServerOnlyWhenAllowed()
    {
        // The loopback server records what the client sends; Gm returns the next GM command text
        // and Next the bytes of the next message of a given type.
        LoopbackServer server = new LoopbackServer(passOthers: true);
        // The finally block disposes the server and resets the team data even when an assert
        // fails.
        try
        {
            RobotUIData own = m_scene.Reset(3, 5);
            own.robotStatus.connState = own.robotStatus.joinState = own.robotStatus.survivalState = true;
            own.curHP = 100;
            own.robotModule.bigShooterDetect = own.robotModule.smallShooterDetect[0] = true;
            m_data.teamInfos[0].coinNum = 50;
            // The heal pack panel comes from the battle scene's own panel, not from Widget.
            HpPackage hp = m_scene.Item(m_scene.panel0, "HPPackage").GetComponent<HpPackage>();
            ReleaseMiner miner = Widget<ReleaseMiner>();
            HeroAddBullets hero = Widget<HeroAddBullets>();
            StandSupplyItem2023RMUL small = Widget<StandSupplyItem2023RMUL>();
            SkillUpItem skill = Widget<SkillUpItem>();
            EngineHost.Frame(0.02f);
            // not logged in: the heal pack is off screen and no purchase button takes a click
            Assert.Equal(10000f, hp.transform.localPosition.x);
            Assert.False(hero.Add5.interactable || small.Add50.interactable);

            // logged in, no heal pack left: K opens nothing; with two and the heal card, K then Y uses one
            LogIn();
            m_data.teamInfos[0].bloodPackNum = 0;
            Host.Press(KeyCode.K);
            Assert.Equal((LanguageManager.GetString("Message_hpbag_5"), false), (hp.tip.text, hp.Check.activeSelf));
            m_data.teamInfos[0].bloodPackNum = 2;
            // The RFID notify gives robot 3 the heal card, which the K key needs besides a heal
            // pack left.
            BattleScene.Post(ProtoDef.RFIDNotify, new RFIDNotify { s0id = 3, flag = 1, type = 1, area = 1 });
            Host.Press(KeyCode.K);
            Assert.True(hp.Check.activeSelf);
            Host.Press(KeyCode.Y);
            // Y confirms the open panel and sends exactly one command.
            Assert.Equal("-usehppackage 3", server.Gm());

            // not enough coins: the 42 mm buttons stay off; with coins, 20 may be bought, 30 not; 10 costs 150
            Assert.Equal((false, LanguageManager.GetString("ReloadingPanel_NoEnoughCoin")), (hero.Add5.interactable, hero.middle_messgeLabel.text));
            m_data.teamInfos[0].coinNum = 1000;
            m_data.teamInfos[0].BigBulletCanBuyNum = 20;
            EngineHost.Frame(0.02f);
            Assert.Equal((true, false), (hero.Add20.interactable, hero.Add30.interactable));
            hero.Add10.onClick.Invoke();
            // 10 rounds at 15 coins each cost 150.
            Assert.Equal(string.Format(LanguageManager.GetString("Cost_Coins"), 150), hero.Tip.text);
            hero.BtnOK.onClick.Invoke();
            Assert.Equal("-addbigbullet 3 10", server.Gm());
            small.Add100.onClick.Invoke();
            small.BtnOK.onClick.Invoke();
            // The 17 mm purchase command carries a leading 0 before robot 3 and the count 100.
            Assert.Equal("-addsmallbullet 0 3 100", server.Gm());

            // no points left: F1 sends nothing; with points F2 raises the chassis power
            (own.current_performance_point, own.hpLevel) = (0, 1);
            Host.Press(KeyCode.F1);
            own.current_performance_point = 2;
            Host.Press(KeyCode.F2);
            Run(0.15f);
            Assert.Equal("-performance 3 1", server.Gm());
            Assert.Equal(("skillup_point_light", "skillup_point_dark"), (Art(skill.point_1_blood), Art(skill.point_2_blood)));
            // Two points minus one spent shows 1 left on the blood track's second light? No: the
            // label ends in " 2", as checked, and only the first blood light is lit.
            Assert.EndsWith(" 2", skill.leftPointLabel.text);

            // ore: U then Y drops 2, then 4; after two drops U opens nothing
            foreach (string drop in new[] { "-drop 2", "-drop 4" })
            {
                Host.Press(KeyCode.U);
                Assert.True(miner.Check.activeSelf);
                Host.Press(KeyCode.Y);
                Assert.Equal(drop, server.Gm());
                Run(0.15f);
            }
            Host.Press(KeyCode.U);
            // A third U after two drops shows the exhausted tip and keeps the confirm closed.
            Assert.Equal(("释放次数耗尽", false), (miner.tip.text, miner.Check.activeSelf));
            // out of the match: no drops, no purchases, the heal pack goes off screen
            BattleScene.Post(ProtoDef.CurGameProgressAck, new CurrentProgress { curProgress = 4 });
            EngineHost.Frame(0.02f);
            Assert.Equal(("比赛未开始，无法使用", false, 10000f), (miner.tip.text, small.Add50.interactable, hp.transform.localPosition.x));

            // the dart silo (236): F opens the panel, Y opens the gate, J switches to the base, L fires once open
            own = m_scene.Reset(6, 5);
            LogIn();
            SiloDevStatus[] silo = new SiloDevStatus[2];
            silo[0].door_status = 1;
            BattleScene.Post(ProtoDef.SiloSyncAck, new SiloDevStatusSyncData { silotDevStatus = silo });
            // animationSpeed 2000 lets the panel's animation finish within the short runs below.
            SiloItem silos = Widget<SiloItem>(s => s.animationSpeed = 2000);
            Run(0.2f);
            Host.Press(KeyCode.F);
            Run(0.2f);
            Assert.True(silos.yes.activeSelf);
            Host.Press(KeyCode.Y);
            // Each silo key sends one three-byte control request, compared exactly.
            Assert.Equal(new byte[] { 0, 2, 0 }, server.Next(ProtoDef.SiloCtrlReq));
            Host.Press(KeyCode.J);
            Assert.Equal(new byte[] { 0, 1, 1 }, server.Next(ProtoDef.SiloCtrlReq));
            // The door is reported open (status 0 here) before L is pressed, so the fire request
            // is allowed.
            silo[0].door_status = 0;
            BattleScene.Post(ProtoDef.SiloSyncAck, new SiloDevStatusSyncData { silotDevStatus = silo });
            Run(0.2f);
            Host.Press(KeyCode.L);
            Assert.Equal(new byte[] { 0, 0, 1 }, server.Next(ProtoDef.SiloCtrlReq));
        }
        finally
        {
            server.Dispose();
            // Shared coin, heal pack and bullet counts go back to zero.
            m_data.teamInfos[0].bloodPackNum = m_data.teamInfos[0].coinNum = m_data.teamInfos[0].BigBulletCanBuyNum = 0;
        }
    }

    [Fact]
    public void ModuleRowsAndHiddenBuffsComeBack()
    {
        RobotUIData own = m_scene.Reset(3, 5);
        LogIn();
        own.robotType = 1;
        own.robotStatus.connState = true;
        own.robotModule.strikeNum = 4;
        ModuleInfo modules = Widget<ModuleInfo>(m =>
        {
            Part(m.prefab.transform, "icon", typeof(Image));
            Part(m.prefab.transform, "label", typeof(Text));
        });
        StatusbarItem bar = Widget<StatusbarItem>(b => Fill(b.buffgrid.buffItem.AddComponent<RobotBuffItem>()));
        Run(0.2f);
        // the robot drops off and reconnects with the same lamps and armours: its six rows are built again
        own.robotStatus.connState = false;
        Run(0.2f);
        own.robotStatus.connState = true;
        Run(0.2f);
        Assert.Equal(6, modules.grid.childCount);

        // 484 adds a buff hidden, then an update shows it
        BattleScene.Post(ProtoDef.BuffDataSync, Buff(3, 2, (int)BuffScript.OFFICIAL_BUFF_ACTIVE_SMALL, "2,0", 1, 0));
        // op 2 with visible 1 updates the buff added hidden just before, under the same uid.
        BattleScene.Post(ProtoDef.BuffDataSync, Buff(3, 2, (int)BuffScript.OFFICIAL_BUFF_ACTIVE_SMALL, "2,0", 2, 1));
        Assert.Equal((1, true), (bar.buffgrid.grid.childCount, bar.buffgrid.grid.GetChild(0).gameObject.activeSelf));
        // The own robot's buff slots are cleared so the buff does not carry into later tests.
        own.buffSlots.Clear();
    }

    [Fact]
    public void SupplyMiddleWarnsOfShortCoinsAndStopsBlinkingOnceTheGateIsOwn()
    {
        m_scene.Reset(3, 5);
        LogIn();
        // Supply gate 1 has a box ready and six RFID slots, none holding robot 3 yet.
        m_data.supplyStatus[1] = new SupplySync { supplyId = 1, readyBox = 1, rfid_robotIdArr = new byte[6] };
        (m_data.teamInfos[0].SmallBulletQuotaNum, m_data.teamInfos[0].coinNum) = (100, 20);
        string coin = LanguageManager.GetString("ReloadingPanel_NoEnoughCoin");
        bool lookedUp = false;
        // Any log message containing the translated text counts as a lookup by that text; the
        // callback is added only around the widget's first frames.
        Application.LogCallback log = (text, stack, type) => lookedUp |= text.Contains(coin);
        Application.logMessageReceivedThreaded += log;
        // The SupplyItem's middle part is the widget checked here.
        SupplyMiddle middle = Widget<SupplyItem>().middleWidget;
        Run(0.2f);
        Application.logMessageReceivedThreaded -= log;
        // the translated text is shown as it is, not looked up again as a key
        Assert.Equal((coin, false, true), (middle.middle_messgeLabel.text, lookedUp, middle.borderAni.IsRunning()));

        m_data.teamInfos[0].coinNum = 1000;
        // Robot 3 on the gate's first RFID slot makes the gate the own robot's.
        m_data.supplyStatus[1].rfid_robotIdArr[0] = 3;
        Run(0.2f);
        Assert.Equal(LanguageManager.GetString("ReloadingPanel_ChooseNumberBombs"), middle.middle_supplyStateLabel.text);
        // With coins enough and the gate owned, both blinks stop.
        Assert.False(middle.borderAni.IsRunning() || middle.messageAni.IsRunning());
        m_data.supplyStatus[1] = new SupplySync();
        (m_data.teamInfos[0].SmallBulletQuotaNum, m_data.teamInfos[0].coinNum) = (0, 0);
    }

    [Fact]
    public void HeroPurchaseButtonsFollowTheCoinsAndTheBulletsLeft()
    {
        // Robot 1 with the 42 mm shooter detected.
        m_scene.Reset(1, 5).robotModule.bigShooterDetect = true;
        LogIn();
        HeroAddBullets hero = Widget<HeroAddBullets>();
        try
        {
            // 100 coins buy six at 15 each: only +5, though 100 are left to buy; then fewer than five left: none
            (m_data.teamInfos[0].coinNum, m_data.teamInfos[0].BigBulletCanBuyNum) = (100, 100);
            EngineHost.Frame(0.02f);
            // 100 coins buy six rounds at 15 each: +5 costs 75 and is allowed, +10 costs 150 and
            // is not.
            Assert.Equal((true, false), (hero.Add5.interactable, hero.Add10.interactable));
            (m_data.teamInfos[0].coinNum, m_data.teamInfos[0].BigBulletCanBuyNum) = (1000, 3);
            EngineHost.Frame(0.02f);
            // Only 3 rounds left to buy is fewer than five, so even +5 is off though coins are
            // plenty.
            Assert.False(hero.Add5.interactable);
        }
        finally
        {
            m_data.teamInfos[0].coinNum = m_data.teamInfos[0].BigBulletCanBuyNum = 0;
        }
    }

    [Fact]
    public void OreDropsStayTwoPerMatchThoughTheProgressIsResent()
    {
        RobotUIData own = m_scene.Reset(3, 5);
        own.robotStatus.connState = own.robotStatus.joinState = own.robotStatus.survivalState = true;
        LogIn();
        ReleaseMiner miner = Widget<ReleaseMiner>();
        EngineHost.Frame(0.02f);
        Host.Press(KeyCode.U);
        // One drop made, the next one the tip offers is ore 4.
        Host.Press(KeyCode.Y);
        // A resent progress 5 keeps the count.
        BattleScene.Post(ProtoDef.CurGameProgressAck, new CurrentProgress { curProgress = 5 });
        Assert.Equal("按下“U”释放4号矿石", miner.tip.text);
        // a new match starts the count again
        BattleScene.Post(ProtoDef.CurGameProgressAck, new CurrentProgress { curProgress = 4 });
        BattleScene.Post(ProtoDef.CurGameProgressAck, new CurrentProgress { curProgress = 5 });
        Assert.Equal("按下“U”释放2号矿石", miner.tip.text);
    }

    [Fact]
    public void ResultBarsKeepTheDamageRanking()
    {
        m_scene.Reset(3, 5);
        m_data.ResultInfo = new ResultDataInfo { RobotsInfo = new ResultRobotInfo[22] };
        (m_data.ResultInfo.RobotsInfo[0].totalAttack, m_data.ResultInfo.RobotsInfo[2].totalAttack) = (120, 100);
        ValidateRobot best = Widget<ValidateRobot>();
        ValidateRobot next = Widget<ValidateRobot>();
        best.Init(1);
        next.Init(3);
        // The results are cleared before the asserts, so the widths must have been fixed during
        // Init.
        m_data.ResultInfo = null;
        // The top damage gets 200 px and the second 175 px, keeping the order of the damage.
        Assert.Equal((200f, 175f), (best.slid.rectTransform.sizeDelta.x, next.slid.rectTransform.sizeDelta.x));
    }

    [Fact]
    public void SiloOfflineTitleStays()
    {
        m_scene.Reset(6, 5);
        LogIn();
        SiloDevStatus[] silo = new SiloDevStatus[2];
        silo[0].door_status = 1;
        BattleScene.Post(ProtoDef.SiloSyncAck, new SiloDevStatusSyncData { silotDevStatus = silo });
        SiloItem item = Widget<SiloItem>();
        Run(0.2f);
        // online 2 reports the silo offline, and the title must keep that text after the next
        // sync.
        silo[0].online = 2;
        BattleScene.Post(ProtoDef.SiloSyncAck, new SiloDevStatusSyncData { silotDevStatus = silo });
        Run(0.2f);
        Assert.Equal("飞镖发射井离线", item.title.text);
    }

    [Fact]
    public void DestroyedBasePanelHearsNoMoreLogos()
    {
        m_scene.Reset(3, 5);
        BaseItem red = Widget<BaseItem>();
        EngineHost.Frame(0.02f);
        // The panel is destroyed and a frame runs, so its teardown has happened before the logo
        // arrives.
        UnityEngine.Object.Destroy(red.gameObject);
        EngineHost.Frame(0.02f);
        Sprite kept = m_data.redSchoolIcon = SpriteManager.Get("freeze_5");
        // The notify carries a blank data buffer; the kept sprite must remain the same object
        // afterwards, checked with Assert.Same.
        BattleScene.Post(ProtoDef.TeamLogoNotify, new S1ProtoTeamLogoNotify { teamid = 0, data = new byte[10000] });
        Sprite after = m_data.redSchoolIcon;
        // Cleared before the assert so the shared data is reset even when it fails.
        m_data.redSchoolIcon = null;
        Assert.Same(kept, after);
    }
}
