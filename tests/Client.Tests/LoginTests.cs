// Login, heartbeat and logout through UILoginManager, UINetManager and UINetThread, with a loopback listener
// on the server port playing the match server; SettingPanel_Login and LoginPanel played as the scene would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// xUnit builds a new instance for each test and calls Dispose after it, so every test gets its own
/// listener, notifier and status list. ClientDataManager and UINetManager are singletons, so
/// Dispose has to put them back to their starting state.
/// </summary>
public class LoginTests : IDisposable
{
    /// <summary>
    /// The tests accept the client's connection here and speak the frame format of ReadFrame and
    /// SendAck by hand.
    /// </summary>
    readonly TcpListener m_listener;
    readonly List<GameObject> m_objects = new List<GameObject>();
    /// <summary>
    /// Receives each LoginStatus event's msg in arrival order. Tests compare the whole list, so an
    /// extra or missing status fails them.
    /// </summary>
    readonly List<string> m_status = new List<string>();
    readonly Notifier m_notifier;
    /// <summary>
    /// Holds the Login.bin found before the test, or null when there was none, so Dispose can put
    /// it back.
    /// </summary>
    readonly byte[] m_loginBin;
    UILoginManager m_login;

    public LoginTests()
    {
        Host.Boot();
        // Saving and then deleting Login.bin leaves no robot choice on disk, so auto-login starts
        // only in the tests that write the file themselves.
        m_loginBin = File.Exists("./Login.bin") ? File.ReadAllBytes("./Login.bin") : null;
        File.Delete("./Login.bin");
        m_listener = new TcpListener(IPAddress.Loopback, 15862);
        m_listener.Start();
        // The handler runs on the MainLoop pump, so m_status fills only while Host.PumpUntil or a
        // frame is running.
        m_notifier = new Notifier(ThreadPool.MainLoop);
        m_notifier.AddEvent((int)UIEventType.LoginStatus, new Action<UILoginStatusEvent>(ev => m_status.Add(ev.msg)));
    }

    public void Dispose()
    {
        m_notifier.Clear();
        foreach (GameObject go in m_objects)
        {
            UnityEngine.Object.Destroy(go);
        }
        // The pump's condition never holds, so it runs to its 100 limit after the close. This
        // gives the client time to handle the close before the shared state below is reset.
        UINetManager.Instance.CloseConnect();
        Host.PumpUntil(() => false, 100);
        // Both fields live on a singleton shared by all tests. Without this, a test that ended
        // logged in or mid-logout would leave the next one starting past INIT or inside the
        // lockout.
        ClientDataManager.Instance.LoginStatus = (int)LoginStatusEnum.LOGSTATUS_INIT;
        ClientDataManager.Instance.isLogouting = false;
        m_listener.Stop();
        // Removes any file this test wrote before restoring the saved one.
        File.Delete("./Login.bin");
        if (m_loginBin != null)
        {
            File.WriteAllBytes("./Login.bin", m_loginBin);
        }
    }

    // the start scripts as the scene holds them
    void StartLoginManager()
    {
        // Builds the three objects the scene holds at start. UILoginManager gets the camera
        // through clientCamera, and every object goes into m_objects for Dispose to destroy.
        GameObject ndi = new GameObject("NDISourceControl");
        ndi.AddComponent<NDISourceControl>();
        GameObject camera = new GameObject("ClientCamera");
        camera.AddComponent<Camera>();
        camera.AddComponent<Klak.Ndi.NdiSender>();
        GameObject go = new GameObject("UILoginManager");
        m_login = go.AddComponent<UILoginManager>();
        m_login.clientCamera = camera;
        m_objects.AddRange(new[] { ndi, camera, go });
        // One 0.02 s frame lets the new components start before the test drives them.
        EngineHost.Frame(0.02f);
    }

    // Waits on the link with the game clock held, so that auto-login's 3 s retry cannot replace the
    // connection under test however slowly the machine runs; the tests pass the time they need.
    static bool PumpHeld(Func<bool> done)
    {
        // The 0f holds the game clock while pumping. PumpUntil gives up at the 5000 limit and
        // returns false, which callers turn into an assertion failure.
        return Host.PumpUntil(done, 5000, 0f);
    }

    TcpClient Accept()
    {
        // Fails with this message when no connection arrives within PumpHeld's limit.
        Assert.True(PumpHeld(() => m_listener.Pending()), "no connection to the server port");
        return m_listener.AcceptTcpClient();
    }

    internal static (int id, byte[] payload) ReadFrame(TcpClient server)
    {
        // Waiting for four bytes means the head is there before the blocking reads start; the 5000
        // ms ReadTimeout still bounds a payload that never arrives.
        Assert.True(PumpHeld(() => server.Available >= 4), "no frame from the client");
        NetworkStream stream = server.GetStream();
        stream.ReadTimeout = 5000;
        byte[] head = new byte[4];
        stream.ReadExactly(head, 0, 4);
        // The head is a u16 length then a u16 message id, in BitConverter's byte order. The length
        // counts the id plus the payload: a login request with length 24 gives a 22-byte payload,
        // and a one-byte heartbeat comes with length 3.
        byte[] payload = new byte[BitConverter.ToUInt16(head, 0) - 2];
        stream.ReadExactly(payload, 0, payload.Length);
        return (BitConverter.ToUInt16(head, 2), payload);
    }

    internal static void SendAck(TcpClient server, uint result)
    {
        // The ack is 8 bytes: length 6 (2 for the id, 4 for the result), the LoginClientAck id,
        // then the u32 result.
        byte[] frame = new byte[8];
        BitConverter.GetBytes((ushort)6).CopyTo(frame, 0);
        BitConverter.GetBytes((ushort)ProtoDef.LoginClientAck).CopyTo(frame, 2);
        BitConverter.GetBytes(result).CopyTo(frame, 4);
        server.GetStream().Write(frame, 0, frame.Length);
    }

    // ClientLoginReq: client_name[16], client_version u32, teamid, user_id
    static void AssertLoginReq((int id, byte[] payload) frame, string name, byte teamid, byte userid)
    {
        // The 22 bytes are the 16-byte name, the 4-byte version at 16..19 (not checked here), the
        // team id at 20 and the user id at 21.
        Assert.Equal(ProtoDef.LoginClientReq, frame.id);
        Assert.Equal(22, frame.payload.Length);
        // The name is NUL-padded to 16 bytes, so trailing zeros are trimmed before comparing.
        Assert.Equal(name, Encoding.ASCII.GetString(frame.payload, 0, 16).TrimEnd('\0'));
        Assert.Equal(teamid, frame.payload[20]);
        Assert.Equal(userid, frame.payload[21]);
    }

    static bool ClosedByClient(TcpClient server)
    {
        // Nothing readable means the link is still open and idle.
        if (!server.Client.Poll(0, SelectMode.SelectRead))
        {
            return false;
        }
        // A readable socket with no bytes available is the peer's orderly close. If bytes are
        // waiting, such as heartbeats still coming in, they are drained and false is returned, so
        // a PumpUntil polling this keeps going until the close itself shows.
        int n = server.Available;
        if (n == 0)
        {
            return true;
        }
        server.GetStream().ReadExactly(new byte[n], 0, n);
        return false;
    }

    /// <summary>
    /// With Login.bin holding 3, the auto-login request carries RED3, team 0 and user id 43. After
    /// success the client sends heartbeats carrying that same user id.
    /// </summary>
    [Fact]
    public void AutoLoginFromLoginBinSendsTheRequestAndOnSuccessSendsHeartbeats()
    {
        File.WriteAllBytes("./Login.bin", new byte[] { 3 });
        StartLoginManager();
        // auto-login tries every 3 s
        EngineHost.Frame(3f);

        TcpClient server = Accept();
        AssertLoginReq(ReadFrame(server), "RED3", 0, 43);

        SendAck(server, (uint)LoginResult.RESULT_SUCCEED);
        Assert.True(PumpHeld(() => ClientDataManager.Instance.LoginStatus == (int)LoginStatusEnum.LOGSTATUS_SUCCESS));
        Assert.Equal(new[] { "登录成功" }, m_status);
        Assert.Equal((int)GameEvent.GunType.StdMount, ClientDataManager.Instance.gunType);

        // A 0.25 s frame is enough for the first heartbeat to go out.
        EngineHost.Frame(0.25f);
        (int id, byte[] payload) heartbeat = ReadFrame(server);
        Assert.Equal(ProtoDef.ClientHeartBeat, heartbeat.id);
        Assert.Equal(new byte[] { 43 }, heartbeat.payload);
        server.Close();
    }

    [Fact]
    public void RefusedAcksReturnToInitWithTheirTextAndAutoLoginRetries()
    {
        File.WriteAllBytes("./Login.bin", new byte[] { 3 });
        StartLoginManager();
        EngineHost.Frame(3f);
        TcpClient server = Accept();
        ReadFrame(server);

        // 7 is not one of the named results; it gets the last, general text in the expected list.
        uint[] refused = { (uint)LoginResult.RESULT_FAILED_WITH_ALREADY_EXISTS, (uint)LoginResult.RESULT_FAILED_WITH_SERVER_DENIED, 7 };
        foreach (uint result in refused)
        {
            // Each round adds two statuses. The success sent first brings the client to SUCCESS,
            // so every refusal arrives while the client is logged in and turns it back to INIT.
            int count = m_status.Count + 2;
            SendAck(server, (uint)LoginResult.RESULT_SUCCEED);
            SendAck(server, result);
            Assert.True(PumpHeld(() => m_status.Count == count));
            Assert.Equal((int)LoginStatusEnum.LOGSTATUS_INIT, ClientDataManager.Instance.LoginStatus);
        }
        Assert.Equal(new[] { "登录成功", "登录角色已存在", "登录成功", "服务器拒绝", "登录成功", "未知错误" }, m_status);

        // still INIT, so auto-login tries again on a new connection
        EngineHost.Frame(3f);
        // The first connection is still open here, so a new Accept shows that auto-login opened a
        // second connection.
        TcpClient retry = Accept();
        AssertLoginReq(ReadFrame(retry), "RED3", 0, 43);
        server.Close();
        retry.Close();
    }

    [Fact]
    public void ServerDropReturnsToInitAndAutoLoginLogsInAgain()
    {
        // Login.bin holding 104 selects BLUE4 on team 1 with user id 54.
        File.WriteAllBytes("./Login.bin", new byte[] { 104 });
        StartLoginManager();
        EngineHost.Frame(3f);
        TcpClient server = Accept();
        AssertLoginReq(ReadFrame(server), "BLUE4", 1, 54);
        SendAck(server, (uint)LoginResult.RESULT_SUCCEED);
        Assert.True(PumpHeld(() => ClientDataManager.Instance.LoginStatus == (int)LoginStatusEnum.LOGSTATUS_SUCCESS));

        // Closing the server side drops the client's link, which alone takes it back to INIT with
        // no refusal ack.
        server.Close();
        Assert.True(PumpHeld(() => ClientDataManager.Instance.LoginStatus == (int)LoginStatusEnum.LOGSTATUS_INIT));

        EngineHost.Frame(3f);
        TcpClient again = Accept();
        AssertLoginReq(ReadFrame(again), "BLUE4", 1, 54);
        SendAck(again, (uint)LoginResult.RESULT_SUCCEED);
        Assert.True(PumpHeld(() => ClientDataManager.Instance.LoginStatus == (int)LoginStatusEnum.LOGSTATUS_SUCCESS));
        again.Close();
    }

    [Fact]
    public void SettingPanelLogsInAsThePickedRobotAndLogsOutWithA3sLockout()
    {
        StartLoginManager();

        GameObject panel = new GameObject("SettingPanel_Login");
        m_objects.Add(panel);
        SettingPanel_Login setting = panel.AddComponent<SettingPanel_Login>();
        setting.login = new GameObject("login").AddComponent<Button>();
        setting.combobox = new GameObject("combobox").AddComponent<Dropdown>();
        setting.combobox.captionText = new GameObject("caption").AddComponent<Text>();
        // Twelve options, red then blue, so the combobox index maps to one robot name.
        foreach (string name in new[] { "RED1", "RED2", "RED3", "RED4", "RED5", "RED6", "BLUE1", "BLUE2", "BLUE3", "BLUE4", "BLUE5", "BLUE6" })
        {
            setting.combobox.options.Add(new Dropdown.OptionData(name));
        }
        setting.loginSuc = new GameObject("loginSuc");
        setting.loginFailed = new GameObject("loginFailed");
        setting.loginExist = new GameObject("loginExist");
        setting.LoginLabel = new GameObject("LoginLabel").AddComponent<Text>();
        m_objects.AddRange(new[] { setting.login.gameObject, setting.combobox.gameObject, setting.combobox.captionText.gameObject,
            setting.loginSuc, setting.loginFailed, setting.loginExist, setting.LoginLabel.gameObject });
        // Starts hidden so the later check sees the panel activate it on success.
        setting.loginSuc.SetActive(false);
        EngineHost.Frame(0.02f);

        // index 8 is the third blue robot, 103
        setting.combobox.value = 8;
        setting.login.onClick.Invoke();
        TcpClient server = Accept();
        AssertLoginReq(ReadFrame(server), "BLUE3", 1, 53);
        // The manual pick is written to Login.bin as the robot number, the same file auto-login
        // reads.
        Assert.Equal(new byte[] { 103 }, File.ReadAllBytes("./Login.bin"));

        SendAck(server, (uint)LoginResult.RESULT_SUCCEED);
        // Success shows loginSuc, relabels the button for logging out and disables the robot
        // choice.
        Assert.True(Host.PumpUntil(() => setting.loginSuc.activeSelf && setting.LoginLabel.text == "注销"));
        Assert.False(setting.combobox.enabled);

        // the button now logs out: the link closes and a 3 s lockout holds the button and Login
        setting.login.onClick.Invoke();
        EngineHost.Frame(0.02f);
        Assert.False(setting.login.interactable);
        Assert.Equal("注销中", setting.LoginLabel.text);
        Assert.False(setting.loginSuc.activeSelf);
        Assert.True(Host.PumpUntil(() => ClosedByClient(server)));
        Assert.Equal((int)LoginStatusEnum.LOGSTATUS_INIT, ClientDataManager.Instance.LoginStatus);
        // A login attempted during the lockout. The listener is checked for a connection only
        // after the lockout ends, so any attempt would have had time to arrive.
        m_login.Login(3, "RED3");
        Assert.True(Host.PumpUntil(() => !ClientDataManager.Instance.isLogouting));
        Assert.False(m_listener.Pending());
        EngineHost.Frame(0.02f);
        Assert.True(setting.login.interactable);
        Assert.Equal("登录", setting.LoginLabel.text);
        Assert.True(setting.combobox.enabled);

        // manual after a logout: no auto-login
        EngineHost.Frame(3f);
        // This pump is expected to run out its 300 limit with no connection, so PumpUntil returns
        // false.
        Assert.False(Host.PumpUntil(() => m_listener.Pending(), 300));
        server.Close();
    }

    [Fact]
    public void LoginPanelWritesTheLanguageChoiceReloadsThePackAndLoadsTheClientScene()
    {
        Host.Boot();
        string xml = Path.Combine(Application.streamingAssetsPath, LanguageManager.LanguageXml);
        // The panel rewrites the language file, so its bytes are kept and written back in finally,
        // with the choice and pack reset to index 1.
        byte[] original = File.ReadAllBytes(xml);
        bool sceneLoaded = false;
        // The scene load is seen only through the message it logs. The handler is removed again in
        // finally.
        Application.LogCallback onLog = (text, stack, type) => sceneLoaded |= text == "LoadScene: ClientScene";
        Application.logMessageReceivedThreaded += onLog;
        try
        {
            GameObject go = new GameObject("LoginPanel");
            m_objects.Add(go);
            LoginPanel panel = go.AddComponent<LoginPanel>();
            panel.loginClientBtn = new GameObject("loginClientBtn").AddComponent<Button>();
            panel.dpLang = new GameObject("dpLang").AddComponent<Dropdown>();
            // Index 0 is an empty option and 1 to 3 are the three languages, so value 2 selects
            // English.
            foreach (string name in new[] { "", LanguageOptionText.SimplifyChinese, LanguageOptionText.English, LanguageOptionText.Japanese })
            {
                panel.dpLang.options.Add(new Dropdown.OptionData(name));
            }
            panel.loginClientLabel = new GameObject("loginClientLabel").AddComponent<Text>();
            m_objects.AddRange(new[] { panel.loginClientBtn.gameObject, panel.dpLang.gameObject, panel.loginClientLabel.gameObject });
            EngineHost.Frame(0.02f);
            Assert.Equal("客户端", panel.loginClientLabel.text);

            // Setting Dropdown.value to a new value raises onValueChanged. That is what writes
            // choose="2" and relabels the button without a frame.
            panel.dpLang.value = 2;
            Assert.Contains("choose=\"2\"", File.ReadAllText(xml));
            Assert.Equal("Client", panel.loginClientLabel.text);

            panel.loginClientBtn.onClick.Invoke();
            Assert.True(sceneLoaded);
        }
        finally
        {
            Application.logMessageReceivedThreaded -= onLog;
            File.WriteAllBytes(xml, original);
            LanguageManager.LangChoiceIndex = 1;
            LanguageManager.ReloadLanguage(Path.Combine(Application.streamingAssetsPath, LanguageManager.LanguagePackPath));
        }
    }
}
