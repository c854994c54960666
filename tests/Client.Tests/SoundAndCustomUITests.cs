// Sound, the student's custom UI, sprite animation and the microphone, played as the scene holds them: music and
// one-shots from server messages at the setting panel's volumes, custom UI lines from 111 messages, frame animations.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;
using Xunit;

public class SoundAndCustomUITests
{
    /// <summary>
    /// This is a shared singleton, so each test puts back the fields it changes, through ResetData
    /// or its own finally block.
    /// </summary>
    readonly ClientDataManager m_data = ClientDataManager.Instance;

    public SoundAndCustomUITests()
    {
        Host.Boot();
        // a red client, whatever team the test before left
        m_data.ClientTeamID = 0;
    }

    /// <summary>
    /// Advances the engine n frames of dt seconds each; for example, 20 frames at the default dt
    /// are 0.4 s.
    /// </summary>
    static void Frames(int n, float dt = 0.02f)
    {
        for (int i = 0; i < n; i++)
        {
            EngineHost.Frame(dt);
        }
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        // Passing false keeps the child's local transform values instead of its world position.
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    // a scene object: inactive while the inspector fields are set, then woken and started
    static T Held<T>(string name, Action<T> inspector) where T : MonoBehaviour
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        // The object is inactive while the component is added, so Awake waits until
        // SetActive(true) and the inspector fields are already set when it runs; the frame after
        // that lets Start run.
        T c = go.AddComponent<T>();
        inspector(c);
        go.SetActive(true);
        EngineHost.Frame(0.02f);
        return c;
    }

    // drops what a scene object registered on MainLoop (it never does so itself) and destroys it
    static void Drop(MonoBehaviour mb)
    {
        ((INotifier)mb.GetType().GetField("notifier", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(mb)).Clear();
        UnityEngine.Object.Destroy(mb.gameObject);
        // Destroy takes effect at the end of the frame, so one frame is run before the test
        // continues.
        EngineHost.Frame(0.02f);
    }

    static SettingPanel Settings()
    {
        return Held<SettingPanel>("SettingPanel", p =>
        {
            // One Text serves every label field and one Image serves both lamps; only the three
            // sliders need separate objects, because the tests move them.
            p.version = p.sensitiveValue = p.volumeValue = p.BgVolumeValue = p.speedRate = p.mode = p.aisle = p.gameObject.AddComponent<Text>();
            p.serialPort = p.connect = Child(p.gameObject, "lamp").AddComponent<Image>();
            p.sensitiveslider = Child(p.gameObject, "sensitive").AddComponent<Slider>();
            p.volumeSlider = Child(p.gameObject, "volume").AddComponent<Slider>();
            p.bgvolumeSlider = Child(p.gameObject, "bgvolume").AddComponent<Slider>();
        });
    }

    static AudioPlayer Player()
    {
        return Held<AudioPlayer>("AudioPlayer", p =>
        {
            p.source = p.gameObject.AddComponent<AudioSource>();
            p.Music_3min = new AudioClip { name = "3min", length = 180 };
            p.Music_Game = new AudioClip { name = "game", length = 60 };
            p.Music_Validate = new AudioClip { name = "validate", length = 10 };
            // Because the countdown clip lasts one second, the music test can see it still playing
            // 0.4 s after progress 5 and the game music playing at 1.2 s.
            p.Music_CountDown = new AudioClip { name = "countdown", length = 1 };
        });
    }

    // a one-second clip under Resources "Audio/<name>"
    static AudioClip Clip(string name)
    {
        AudioClip clip = new AudioClip { name = name, length = 1 };
        // Registers the clip under the path the sound code loads, so a message that names it plays
        // this exact object.
        Resources.Add("Audio/" + name, clip);
        return clip;
    }

    // progress as BattlePanel stores it from 104, then the 104 itself
    void Progress(int progress)
    {
        m_data.GameProgressStatus = progress;
        BattleScene.Post(ProtoDef.CurGameProgressAck, new CurrentProgress { curProgress = progress });
    }

    void ResetData(params MonoBehaviour[] scene)
    {
        foreach (MonoBehaviour mb in scene)
        {
            // Drop clears each object's MainLoop registrations before destroying it, so later
            // posts reach no handler from a finished test.
            Drop(mb);
        }
        m_data.LoginStatus = 0;
        m_data.GameProgressStatus = 0;
        // robotsData[0] is the robot every test starts from; tests that choose another robot put
        // this one back.
        m_data.rdata = m_data.robotsData[0];
        // Both volumes go back to 50 so slider values from one test do not carry into the next.
        DataManager.Instance.currentVolume = DataManager.Instance.currentBGVolume = 50;
    }

    [Fact]
    public void MusicFollowsTheProgressAndTheMusicSlider()
    {
        SettingPanel settings = Settings();
        AudioPlayer player = Player();
        AudioSource src = player.source;
        try
        {
            // Music follows progress only while logged in; LoginStatus is cleared again further
            // down to check that.
            m_data.LoginStatus = 1;
            Progress(2);
            // Progress 2 and progress 3 both leave the looping 3min clip playing, as the later
            // Progress(2) also shows.
            Progress(3);
            Assert.True(src.clip == player.Music_3min && src.loop && src.isPlaying);
            Progress(4);
            Assert.True(src.clip == player.Music_CountDown && !src.loop && src.isPlaying);
            Progress(5);
            // 20 frames of 0.02 s are 0.4 s, inside the one-second countdown; 40 more frames reach
            // 1.2 s, after it, when the looping game music has taken over.
            Frames(20);
            Assert.True(src.clip == player.Music_CountDown && src.isPlaying);
            Frames(40);
            Assert.True(src.clip == player.Music_Game && src.loop && src.isPlaying);
            Progress(6);
            Assert.True(src.clip == player.Music_Validate && !src.loop && src.isPlaying);
            // Progress 1 stops the music instead of choosing another clip.
            Progress(1);
            Assert.False(src.isPlaying);
            Progress(2);
            Assert.True(src.clip == player.Music_3min && src.isPlaying);
            m_data.LoginStatus = 0;
            // No message is posted here, so one frame lets the player notice the logout.
            EngineHost.Frame(0.02f);
            Assert.False(src.isPlaying);

            settings.bgvolumeSlider.value = 80;
            EngineHost.Frame(0.02f);
            // A music slider value of 80 gives a source volume of 0.8, so the slider's 0 to 100
            // scale maps to the source's 0 to 1.
            Assert.Equal(0.8f, src.volume, 3);
        }
        finally
        {
            ResetData(player);
            UnityEngine.Object.Destroy(settings.gameObject);
        }
    }

    [Fact]
    public void OneShotsPlayAtTheSoundSliderVolumeAndCallBackWhenTheyEnd()
    {
        SettingPanel settings = Settings();
        AudioPlayer player = Player();
        AudioClip hit = Clip("16-2被17mm弹丸打中"), fire = Clip("17-2小弹丸"), baseDeath = Clip("7-2基地被打爆"), rune = Clip("8激活能量机关");
        try
        {
            // With robotsData[3] and robot 3 in the messages, the hits and shots are this client's
            // own; the later hit on robot 4 leaves the clip unchanged.
            m_data.rdata = m_data.robotsData[3];
            m_data.LoginStatus = 1;
            Progress(5);
            // 60 on the sound slider gives 0.6 on the one-shot source, separate from the music
            // slider.
            settings.volumeSlider.value = 60;

            BattleScene.Post(ProtoDef.HitNotify, new HitNotify { robot_id = 3, hit_type = 1 });
            // One-shots play on the source of the object named Audios, not on the music player's
            // source.
            AudioSource src = GameObject.Find("Audios").GetComponent<AudioSource>();
            Assert.True(src.clip == hit && !src.loop && src.isPlaying);
            Assert.Equal(0.6f, src.volume, 3);
            BattleScene.Post(ProtoDef.WeaponFire, new WeaponFireNotify { robotid = 3, bullet_type = 1 });
            Assert.True(src.clip == fire && src.isPlaying);
            BattleScene.Post(ProtoDef.HitNotify, new HitNotify { robot_id = 4, hit_type = 1 });
            Assert.Same(fire, src.clip);
            // robotid_death 110 selects the clip the test calls baseDeath.
            BattleScene.Post(ProtoDef.RobotDeathNotify, new RobotDeathNotify { robotid_death = 110 });
            Assert.True(src.clip == baseDeath && src.isPlaying);
            BattleScene.Post(ProtoDef.RuneNotify, new RuneNotify { state = 4 });
            Assert.True(src.clip == rune && src.isPlaying);
            Assert.Equal(0.6f, src.volume, 3);

            Assert.Same(AudioManager.GetInstance(), AudioManager.GetInstance());
            bool ended = false;
            AudioManager.GetInstance().PlayByName("8激活能量机关", () => ended = true);
            // The clip lasts 1 s. After 25 frames (0.5 s) it is still playing; 30 more frames
            // reach 1.1 s, past its end, by which point the callback has run.
            Frames(25);
            Assert.True(src.isPlaying && !ended);
            Frames(30);
            Assert.True(!src.isPlaying && ended);
        }
        finally
        {
            ResetData(player);
            UnityEngine.Object.Destroy(settings.gameObject);
        }
    }

    static CustomUICtl CustomUI()
    {
        return Held<CustomUICtl>("CustomUICanvas", c =>
        {
            // Drawn shapes become children of this canvas, and Line looks them up by name.
            c.VectorLine_Canvas = Child(c.gameObject, "VectorCanvas");
            c.VectorLine_Canvas_ins = c.VectorLine_Canvas.AddComponent<Canvas>();
        });
    }

    static CustomUIRawData Shape(byte name, int type, int layer, int color, int x, int y, int endX = 0, int endY = 0, int radius = 0)
    {
        return new CustomUIRawData
        {
            graphic_name = new byte[] { 0, 0, name }, operate_type = 1, graphic_type = (byte)type, layer = (byte)layer,
            color = (byte)color, width = 2, start_x = (ushort)x, start_y = (ushort)y, end_x = (ushort)endX, end_y = (ushort)endY,
            radius = (ushort)radius,
        };
    }

    static CustomUIRawData Number(byte name, int type, int layer, uint value)
    {
        // Numbers reuse a shape at 700,100 in color 8, which draws white, with the value carried
        // in innerData3.
        CustomUIRawData d = Shape(name, type, layer, 8, 700, 100);
        d.innerData3 = value;
        return d;
    }

    // a 111 from the server: the student data header, then the records (byte[] as they are), zero-padded
    static void Send(int dataId, int receiver, params object[] parts)
    {
        // The header carries dataId, sender 3 and the receiver; a send to receiver 3 instead of
        // CLIENT_RED3 draws nothing, as the draw test checks.
        List<byte> data = new List<byte>(ProtoManager.StructToBytes(new Communication { dataid = (ushort)dataId, senderid = 3, receiverid = (ushort)receiver }));
        foreach (object part in parts)
        {
            // byte[] parts are appended as they are; anything else is marshalled as a struct.
            data.AddRange(part as byte[] ?? ProtoManager.StructToBytes(part));
        }
        BattleScene.Post(ProtoDef.ServerToClient, new CommunicationByteData { data = data.ToArray() });
    }

    static VectorLine Line(CustomUICtl ctl, byte name)
    {
        // A shape that was deleted or never drawn has no matching child, so the result is null.
        Transform t = ctl.VectorLine_Canvas.transform.Cast<Transform>().FirstOrDefault(c => c.name.EndsWith("_0000" + name.ToString("X2")));
        return t == null ? null : VectorLine.Of(t.gameObject);
    }

    [Fact]
    public void CustomUIDrawsDeletesAndStoresTheStudentData()
    {
        CustomUICtl ctl = CustomUI();
        SettingPanel_UI settings = null;
        try
        {
            // Shape 1 is type 0 on layer 1 in color 0, running from 100,200 to 300,400.
            Send(0x0101, StuComUserID.CLIENT_RED3, Shape(1, 0, 1, 0, 100, 200, 300, 400));
            Send(0x0102, StuComUserID.CLIENT_RED3, Shape(2, 1, 1, 1, 10, 20, 30, 40), Shape(3, 2, 2, 2, 500, 500, radius: 50));
            Send(0x0103, StuComUserID.CLIENT_RED3, Number(4, 6, 2, 123456));
            Send(0x0104, StuComUserID.CLIENT_RED3, Number(5, 5, 2, 12345));
            // Type 7 takes the 30 bytes after it, HELLO plus 25 zeros, as its text, so the text
            // keeps trailing zeros, which are trimmed before comparing.
            Send(0x0110, StuComUserID.CLIENT_RED3, Shape(6, 7, 3, 6, 50, 60), Encoding.ASCII.GetBytes("HELLO"), new byte[25]);
            VectorLine line = Line(ctl, 1), rect = Line(ctl, 2), circle = Line(ctl, 3), text = Line(ctl, 6);
            Assert.Equal(new Color(1, 69 / 255f, 69 / 255f), line.color);
            Assert.Equal(new[] { new Vector2(100, 200), new Vector2(300, 400) }, line.points2);
            Assert.Equal(new Color(1, 238 / 255f, 69 / 255f), rect.color);
            // A rectangle given by two corners comes out as eight points, with both given corners
            // among them.
            Assert.True(rect.points2.Contains(new Vector2(10, 20)) && rect.points2.Contains(new Vector2(30, 40)) && rect.points2.Count == 8);
            Assert.Equal(new Color(168 / 255f, 253 / 255f, 45 / 255f), circle.color);
            // A circle's first point is its top: center 500,500 plus radius 50 in y gives 500,550.
            Assert.Equal(new Vector2(500, 550), circle.points2[0]);
            // Type 6 shows the integer as it is; type 5 shows 12345 as 12.345, that is, divided by
            // 1000.
            Assert.Equal("123456", Line(ctl, 4).text);
            Assert.Equal("12.345", Line(ctl, 5).text);
            Assert.Equal(new Color(1, 1, 1), Line(ctl, 5).color);
            Assert.Equal("HELLO", text.text.TrimEnd('\0'));
            Assert.Equal(new[] { new Vector2(50, 60) }, text.points2);

            // operate_type 1 with layer 2 removes layer-2 shapes such as 3 and 4, and leaves shape
            // 1 on layer 1 and shape 6 on layer 3.
            Send(0x0100, StuComUserID.CLIENT_RED3, new CustomUIDel { operate_type = 1, layer = 2 });
            Assert.True(Line(ctl, 1) != null && Line(ctl, 3) == null && Line(ctl, 4) == null && Line(ctl, 6) != null);
            // Data id 0xD180 draws nothing; its two floats, int and mask are copied into
            // ClientDataManager.
            Send(0xD180, StuComUserID.CLIENT_RED3, new ClientCustomData { data1 = 1.5f, data2 = -2, data3 = 3.25f, mask = 5 });
            Assert.True(m_data.data1 == 1.5f && m_data.data2 == -2 && m_data.data3 == 3.25f && m_data.mask == 5);
            Send(0x0101, 3, Shape(7, 0, 1, 0, 1, 1, 2, 2));
            Assert.Null(Line(ctl, 7));

            settings = Held<SettingPanel_UI>("SettingPanel_UI", p =>
            {
                p.btn_clear = Child(p.gameObject, "clear").AddComponent<Button>();
                // One button fills every other button field; only the clear button is clicked.
                p.btn_hid = p.btn_transCross = p.btn_transControlType = p.btn_showCorss = p.btn_hideCorss = p.btn_showControl = p.btn_hideControl = Child(p.gameObject, "other").AddComponent<Button>();
                p.corssLabel = p.controlLabel = p.gameObject.AddComponent<Text>();
                p.ControlPort = Child(p.gameObject, "port").AddComponent<Image>();
                p.transCorssObj = p.transControlTypeObj = Child(p.gameObject, "trans");
            });
            settings.btn_clear.onClick.Invoke();
            EngineHost.Frame(0.02f);
            // Clicking clear removes every drawn child.
            Assert.Equal(0, ctl.VectorLine_Canvas.transform.childCount);
            Send(0x0101, StuComUserID.CLIENT_RED3, Shape(1, 0, 1, 0, 100, 200, 300, 400));
            // operate_type 2 deletes shapes regardless of layer, so the line just drawn is gone
            // too.
            Send(0x0100, StuComUserID.CLIENT_RED3, new CustomUIDel { operate_type = 2 });
            Assert.Equal(0, ctl.VectorLine_Canvas.transform.childCount);
        }
        finally
        {
            Drop(ctl);
            if (settings != null)
            {
                UnityEngine.Object.Destroy(settings.gameObject);
            }
            m_data.data1 = m_data.data2 = m_data.data3 = 0;
            m_data.mask = 0;
        }
    }

    [Fact]
    public void CustomUINumbersKeepTheirValueOnA1280x720Screen()
    {
        CustomUICtl ctl = CustomUI();
        // The private scales are set as for a 1280x720 screen against 1920x1080, so coordinates
        // shrink by two thirds: 300,600 draws at 200,400 and 600,900 draws at 400,600.
        typeof(CustomUICtl).GetField("width_scale", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ctl, 1280 / 1920f);
        typeof(CustomUICtl).GetField("height_scale", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ctl, 720 / 1080f);
        try
        {
            Send(0x0102, StuComUserID.CLIENT_RED3, Shape(1, 0, 1, 0, 300, 600, 600, 900), Number(2, 6, 1, 123456));
            Assert.Equal(new[] { new Vector2(200, 400), new Vector2(400, 600) }, Line(ctl, 1).points2);
            // Although its position is scaled, the number still reads 123456.
            Assert.Equal("123456", Line(ctl, 2).text);
        }
        finally
        {
            Drop(ctl);
        }
    }

    static UISpriteAnimation Anim(bool autoPlay, Action<UISpriteAnimation> inspector = null)
    {
        GameObject go = new GameObject("Anim");
        go.SetActive(false);
        go.AddComponent<Image>();
        UISpriteAnimation a = go.AddComponent<UISpriteAnimation>();
        // Ten sprites named f0 to f9 let Shown map the current sprite back to its index.
        a.SpriteFrames = Enumerable.Range(0, 10).Select(i => new Sprite { name = "f" + i }).ToList();
        a.FPS = 4;
        a.AutoPlay = autoPlay;
        a.SelfDestroy = false;
        inspector?.Invoke(a);
        go.SetActive(true);
        return a;
    }

    static int Shown(UISpriteAnimation a)
    {
        // Returns -1 when the Image shows none of the frames.
        return a.SpriteFrames.IndexOf(a.GetComponent<Image>().sprite);
    }

    [Fact]
    public void SpriteAnimationShowsOneFramePerPeriodHoldsWhilePausedAndLoadsByLanguageAndResult()
    {
        foreach (bool autoPlay in new[] { false, true })
        {
            UISpriteAnimation a = Anim(autoPlay);
            // frames of 0.13 s: at 4 FPS each sprite stays for two of them
            Frames(7, 0.13f);
            // The same indices are expected with AutoPlay false and with AutoPlay true.
            Assert.Equal(3, Shown(a));
            a.Pause();
            // Eight paused frames, over a second, leave sprite 3 in place.
            Frames(8, 0.13f);
            Assert.Equal(3, Shown(a));
            // Rewind shows the first sprite at once, and three more frames (0.39 s) move the
            // animation on to sprite 1.
            a.Rewind();
            Assert.Equal(0, Shown(a));
            Frames(3, 0.13f);
            Assert.Equal(1, Shown(a));
            UnityEngine.Object.Destroy(a.gameObject);
        }

        int lang = LanguageManager.LangChoiceIndex;
        foreach (string folder in new[] { "Anim/Zh", "Anim/En", "FrameAnimation/Defeated/En" })
        {
            // Sprites are registered from 10 down to 0, yet the check below expects them loaded as
            // 0 to 10.
            for (int i = 10; i >= 0; i--)
            {
                Resources.Add(folder + "/" + i, new Sprite { name = folder + i });
            }
        }
        try
        {
            // Language choice 1 loads Anim/Zh, and choice 2 loads Anim/En, both at 4 FPS; with
            // choice 2 and WinTeamID 2 the frames come from FrameAnimation/Defeated/En at 25 FPS.
            foreach ((int choice, int winner, string folder, float fps) in new[] { (1, 0, "Anim/Zh", 4f), (2, 1, "Anim/En", 4f), (2, 2, "FrameAnimation/Defeated/En", 25f) })
            {
                LanguageManager.LangChoiceIndex = choice;
                m_data.WinTeamID = winner;
                // SpriteFrames is emptied so that every frame checked comes from the Resources
                // folder.
                UISpriteAnimation a = Anim(false, x => { x.SpriteFrames = new List<Sprite>(); x.LoadResource = true; x.SpriteResourceFolder = "Anim/"; });
                Assert.Equal(Enumerable.Range(0, 11).Select(i => folder + i), a.SpriteFrames.Select(s => s.name));
                Assert.Equal(fps, a.FPS);
                UnityEngine.Object.Destroy(a.gameObject);
            }
        }
        finally
        {
            LanguageManager.LangChoiceIndex = lang;
            m_data.WinTeamID = 0;
            // The frame carries out the pending Destroy calls.
            EngineHost.Frame(0.02f);
        }
    }

    [Fact]
    public void MicrophoneLoopsIntoItsSourceOrLogsThatThereIsNone()
    {
        bool none = false;
        // Sets the flag when any log line contains the text the test looks for, from any thread.
        Application.LogCallback onLog = (text, stack, type) => none |= text.Contains("没有设备");
        Application.logMessageReceivedThreaded += onLog;
        // This one is created before any device is registered, so it finds none and leaves its
        // clip null.
        MicrophoneOn silent = Held<MicrophoneOn>("Microphone", m => m.gameObject.AddComponent<AudioSource>());
        // Registers a device, so the second MicrophoneOn gets a 100 s looping clip that is
        // playing.
        Microphone.SetDevice("USB Mic", true);
        MicrophoneOn mic = Held<MicrophoneOn>("Microphone", m => m.gameObject.AddComponent<AudioSource>());
        try
        {
            Assert.True(none && silent.GetComponent<AudioSource>().clip == null);
            AudioSource src = mic.GetComponent<AudioSource>();
            Assert.True(src.clip != null && src.clip.length == 100 && src.loop && src.isPlaying);
        }
        finally
        {
            Application.logMessageReceivedThreaded -= onLog;
            UnityEngine.Object.Destroy(mic.gameObject);
            UnityEngine.Object.Destroy(silent.gameObject);
            EngineHost.Frame(0.02f);
            // The device is removed only after the objects using it are destroyed.
            Microphone.SetDevice("USB Mic", false);
        }
    }
}
