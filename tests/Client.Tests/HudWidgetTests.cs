// HUD widgets played as the scene holds them: each widget on its own object, every inspector field that holds a
// scene object given a child of its own (as the prefab has), the start scene's sprite manager with an atlas of the
// art the tests look at, server messages through BattlePanel, keys through the stand-in Input, and the operator's
// commands read back from a loopback server.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using Xunit;

public sealed class HudScene : IDisposable
{
    static readonly string[] s_art =
    {
        "red_statusbar_avatar_infantry", "red_statusbar_avatar_empty", "red_statusbar_level_2", "red_statusbar_blood_slid_low",
        "statusbar_signallamp_green_single", "statusbar_signallamp_red_single", "teammate_disconnect", "red_airplane_statusbar_avatar",
        "red_base_blood_middle_lowhp_0", "red_base_blood_top_full", "red_airplaneitem", "Elements-BloodPack-Mid-Active-Red@2x",
        "Elements-BloodPack-Mid-Loading@2x", "rune_2022_14", "rune_2022_42_11", "buff_2020_cirle_cyan", "buff_2020_cirle_green",
        "freeze_5", "freeze_4", "message_blue", "red_message_hero_dead", "blue_message_infantry", "blue_message_id_3",
        "dart_middle_blue", "red_validate_id_1", "skillup_point_light", "skillup_point_dark",
    };

    readonly GameObject m_sprites;
    public readonly BattleScene battle;

    public HudScene()
    {
        Host.Boot();
        // the start scene's sprite manager, its atlas packed with the art the tests look at
        SpriteAtlas atlas = new SpriteAtlas();
        atlas.Add(s_art);
        m_sprites = new GameObject("SpriteManager");
        m_sprites.SetActive(false);
        m_sprites.AddComponent<SpriteManager>().atlaseArray = new[] { atlas };
        m_sprites.SetActive(true);
        battle = new BattleScene();
    }

    public void Dispose()
    {
        battle.Dispose();
        UnityEngine.Object.Destroy(m_sprites);
        EngineHost.Frame(0.02f);
    }
}

public class HudWidgetTests : IClassFixture<HudScene>, IDisposable
{
    static readonly MethodInfo s_addComponent = typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes);
    readonly BattleScene m_scene;
    readonly ClientDataManager m_data = ClientDataManager.Instance;
    readonly List<GameObject> m_widgets = new List<GameObject>();

    public HudWidgetTests(HudScene hud)
    {
        m_scene = hud.battle;
    }

    public void Dispose()
    {
        foreach (GameObject go in m_widgets)
        {
            UnityEngine.Object.Destroy(go);
        }
        Input.SetKey(KeyCode.None, false);
        m_data.LoginStatus = 0;
        EngineHost.Frame(0.02f);
    }

    // the widget on its own object; setup plays the inspector before the object wakes
    T Widget<T>(Action<T> setup = null) where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        T w = go.AddComponent<T>();
        Fill(w);
        setup?.Invoke(w);
        go.SetActive(true);
        m_widgets.Add(go);
        return w;
    }

    // each inspector field that holds a scene object gets a child of its own (arrays four), as the prefab has
    static void Fill(Component c)
    {
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
        {
            Type t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
            bool shown = f.IsPublic ? !f.IsDefined(typeof(HideInInspector)) : f.IsDefined(typeof(SerializeField));
            if (!shown || t.IsAbstract || t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t) || f.GetValue(c) != null)
            {
                continue;
            }
            Array parts = Array.CreateInstance(t, f.FieldType.IsArray ? 4 : 1);
            for (int i = 0; i < parts.Length; i++)
            {
                parts.SetValue(Part(c.transform, f.Name + i, t), i);
            }
            f.SetValue(c, f.FieldType.IsArray ? parts : parts.GetValue(0));
        }
    }

    static object Part(Transform parent, string name, Type t)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        if (t == typeof(GameObject) || t == typeof(Transform))
        {
            return t == typeof(Transform) ? go.transform : go;
        }
        if (t == typeof(TransAlpha))
        {
            go.AddComponent<Image>();
        }
        Component part = (Component)s_addComponent.MakeGenericMethod(t).Invoke(go, null);
        if (part is Button)
        {
            Part(go.transform, "Text", typeof(Text));
        }
        if (t.Assembly == typeof(BattlePanel).Assembly)
        {
            Fill(part);
        }
        return part;
    }

    static void Run(float seconds)
    {
        for (float t = 0; t < seconds; t += 0.05f)
        {
            EngineHost.Frame(0.05f);
        }
    }

    static void Key(KeyCode key)
    {
        Input.SetKey(key, true);
        EngineHost.Frame(0.02f);
        Input.SetKey(key, false);
        EngineHost.Frame(0.02f);
    }

    static string Art(Image image)
    {
        return image.sprite == null ? null : image.sprite.name;
    }

    void LogIn()
    {
        m_data.LoginStatus = 1;
        BattleScene.Post(ProtoDef.ClientHeartBeatAck, new ClientHeartBeatDataAck());
    }

    static BuffDataSync Buff(int robot, ulong uid, int tid, string param, byte op = 1, byte visible = 1)
    {
        byte[] p = new byte[128];
        Encoding.ASCII.GetBytes(param).CopyTo(p, 0);
        return new BuffDataSync { role_uid = (uint)robot, buff_uid = uid, buff_tid = (uint)tid, buff_visible = visible, buff_max_time = -1, operation = op, msg_params = p };
    }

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
        RobotUIData own = m_scene.Reset(3, 5);
        LogIn();
        own.robotType = 1;
        own.robotStatus.connState = own.robotStatus.survivalState = true;
        (own.curHP, own.fixHP, own.level, own.exp, own.levelUpExp, own.warningCredit) = (95, 500, 2, 30, 120, 2);
        (own.curPower, own.fixPower, own.cachePower, own.fixCachePowerRecoverableThreshold, own.fixCachePowerUnrecoverableThreshold) = (45.5f, 40, 50, 30, 70);
        own.robotModule.strikeNum = 4;
        own.RTSHpChangeVal = new hp_change_detail_val { all = 200, bybullet = 150, bycrash = 30, bypunish = 20 };
        m_data.supplyStatus[1].usableBullets = 40;
        StatusbarItem bar = Widget<StatusbarItem>(b => (b.red, b.green) = (Color.red, Color.green));
        Signallamp lamps = Widget<Signallamp>(l =>
        {
            foreach (Image lamp in new[] { l.robotlamp, l.controllamp, l.videolamp, l.modulelamp, l.chassis, l.shooter, l.pan })
            {
                lamp.gameObject.AddComponent<TransAlpha>();
            }
        });
        EnerySlider slider = Widget<EnerySlider>(s => s.red = Color.red);
        HurtInfo hurt = Widget<HurtInfo>();
        ModuleInfo modules = Widget<ModuleInfo>(m =>
        {
            Part(m.prefab.transform, "icon", typeof(Image));
            Part(m.prefab.transform, "label", typeof(Text));
        });
        SundryItem sundry = Widget<SundryItem>(s => s.modules = modules.grid.gameObject);
        Run(0.7f);

        // HP 95 of 500 on 380 px, under a fifth: the low bar blinks; level 2 with 30 of 120 exp
        Assert.Equal(("95", "500"), (bar.bloodValue1.text, bar.bloodValue3.text));
        Assert.Equal(72.2f, bar.blood.rectTransform.sizeDelta.x, 3);
        Assert.Equal(("red_statusbar_blood_slid_low", true), (Art(bar.blood), bar.lowBloodEffect.running));
        Assert.Equal(("red_statusbar_avatar_infantry", "red_statusbar_level_2", 0.25f), (Art(bar.avatar), Art(bar.level), bar.exp.fillAmount));
        // power over its limit is red; buffer 50 J above the recoverable 30 J of 70 J is green and half the bar
        Assert.Equal(("45.5 W", Color.red, "50.0 J", Color.green), (bar.engryValue.text, bar.engryValue.color, bar.cacheValue.text, bar.cacheValue.color));
        Assert.Equal(150f, bar.engry.rectTransform.sizeDelta.x, 3);
        Assert.Equal(("40", Color.red, "3"), (bar.bullets.text, bar.bullets.color, bar.id.text));
        Assert.Equal(new[] { true, true, false, false }, Array.ConvertAll(bar.warnings, w => w.gameObject.activeSelf));
        Assert.False(bar.tip.gameObject.activeSelf);

        // lamps: robot link green, no control serial red and blinking
        Assert.Equal("statusbar_signallamp_green_single", Art(lamps.robotlamp));
        Assert.Equal("statusbar_signallamp_red_single", Art(lamps.controllamp));
        Assert.True(lamps.controllamp.GetComponent<TransAlpha>().IsRunning());
        Assert.Equal(LanguageManager.GetString("Message_ShooterSmall"), lamps.shooterLabel.text);

        Assert.Equal(("45.50W", "50.00J", 50f / 70f), (slider.txt_enery.text, slider.txt_cache.text, slider.imgSlider.fillAmount));
        Assert.Equal(("150", "75%", "15%", "10%"), (hurt.value_bullet.text, hurt.percent_bullet.text, hurt.percent_crash.text, hurt.percent_warning.text));
        // four armours, the shooter and the link: six module rows, so the sundry panel is 665 high
        Assert.Equal(6, modules.grid.childCount);
        Assert.Equal(665f, sundry.background.rectTransform.sizeDelta.y);

        // logged out: the empty look, and the chassis lamp turns red
        m_data.LoginStatus = 0;
        Run(0.7f);
        Assert.Equal(("red_statusbar_avatar_empty", "0"), (Art(bar.avatar), bar.bullets.text));
        Assert.Equal("statusbar_signallamp_red_single", Art(lamps.chassis));
        Assert.Equal(0, modules.grid.childCount);

        // the aerial robot's bar: ammo text and icons (10 of 50 lights 5 of 25), firing 15 s of 30 on 284 px
        m_scene.Reset(6, 5);
        LogIn();
        m_data.redAirplaneStatus = new AirplaneStatusNotify { isFire = 1, curbullet = 10, maxbullet = 50, curshoottime = 15 };
        m_data.blueAirplaneStatus = new AirplaneStatusNotify();
        AirplaneStatusbarItem air = Widget<AirplaneStatusbarItem>(a => a.bullet.AddComponent<Image>());
        Run(0.2f);
        Assert.Equal(("10", "/ 50", "15s", 142f), (air.curbullet.text, air.fixbullet.text, air.Coolingtime.text, air.slid1.rectTransform.sizeDelta.x));
        Assert.Equal((1f, 0f), (air.bullets.GetChild(4).GetComponent<Image>().fillAmount, air.bullets.GetChild(5).GetComponent<Image>().fillAmount));
        Assert.Equal("red_airplane_statusbar_avatar", Art(air.avatar));
        m_data.redAirplaneStatus = m_data.blueAirplaneStatus = null;
        m_data.supplyStatus[1].usableBullets = 0;
    }
}
