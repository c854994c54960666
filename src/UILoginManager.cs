/*
 * Signs the client in and keeps the session alive. Update runs frame timers: every 3 s it logs in
 * from the robot id saved in Login.bin unless manual mode is on. Once the status is success, it
 * sends a heartbeat every 0.25 s and renames the NDI sources every second. Login records the
 * robot, sets the team and user ids, saves the id and connects; the connect event sends the login
 * request, and the ack sets the status and restarts the camera's NDI sender. Logout closes the
 * connection and blocks Login for about 3 s.
 */
using System;
using System.IO;
using UnityEngine;
using System.Text;
using Klak.Ndi;

public class UILoginManager : MonoBehaviour
{
    public GameObject clientCamera;

    private ClientDataManager m_data;
    private float m_time;
    private float m_heartbeatTime;
    private byte m_robotID;
    private string m_robotName;
    /// <summary>
    /// Counts only while logged in and is held at 0 otherwise, so NDI renaming starts a second
    /// after login succeeds.
    /// </summary>
    private float m_ndiControlTime;
    private string m_NDIFPVName;
    private string m_NDIPOVName;
    private float m_logoutTime;
    private INotifier notifier;
    /// <summary>
    /// When true, the 3-second auto login is skipped; it is set when Login.bin is missing and
    /// cleared by any login ack.
    /// </summary>
    bool m_bManual;
    private static UILoginManager m_instance;

    public bool Manual
    {
        get { return m_bManual; }

        set { m_bManual = value; }
    }

    public static UILoginManager Instance
    {
        get { return m_instance; }
    }

    public UILoginManager()
    {
        m_instance = this;
        m_bManual = false;
    }

    void Start()
    {
        notifier = new Notifier(ThreadPool.MainLoop);
        m_data = ClientDataManager.Instance;
        m_ndiControlTime = 0f;

        NDISourceControl.Instance.Init();

        if (!File.Exists("./Login.bin"))
        {
            m_bManual = true;
        }

        notifier.AddEvent(ProtoDef.LoginClientAck, OnLoginResult);
        notifier.AddEvent((int)ClientCommEventDef.CONNECTCLIENTTCPSUCCSS, OnConnectSuccess);
    }

    void Update()
    {
        m_time += Time.deltaTime;
        m_heartbeatTime += Time.deltaTime;
        if (m_data.LoginStatus == (int)LoginStatusEnum.LOGSTATUS_SUCCESS)
            m_ndiControlTime += Time.deltaTime;
        else
            m_ndiControlTime = 0;

        if (m_time >= 3.0f)
        {
            m_time = 0;
            if (m_bManual == false && m_data.LoginStatus == (int)LoginStatusEnum.LOGSTATUS_INIT)
            {
                LoginByConfig();
            }
        }
        if (m_ndiControlTime >= 1.0f)
        {
            m_ndiControlTime = 0;
            if (NDIConfig.Instance.enableNDI == 1)
            {
                // Team 0 is RED and any other team is BLUE, and ids above 100 lose 100; e.g. robot
                // 103 on team 1 gives FPV_BLUE3 and POV_BLUE3.
                m_NDIFPVName = "FPV_" + (m_data.ClientTeamID == 0 ? "RED" : "BLUE") + (m_robotID > 100 ? (m_robotID - 100) : m_robotID);
                m_NDIPOVName = "POV_" + (m_data.ClientTeamID == 0 ? "RED" : "BLUE") + (m_robotID > 100 ? (m_robotID - 100) : m_robotID);
                NDISourceControl.Instance.SetName(m_NDIPOVName, m_NDIFPVName);
            }
        }

        // The timer resets whether or not a heartbeat is sent, so the first heartbeat after login
        // comes within 0.25 s.
        if (m_heartbeatTime >= 0.25f)
        {
            m_heartbeatTime = 0;
            if (m_data.LoginStatus == (int)LoginStatusEnum.LOGSTATUS_SUCCESS)
                SendHeatBeat();
        }

        if (m_data.isLogouting == true)
        {
            m_logoutTime += Time.deltaTime;
        }

        // Once the lockout passes 3 s, isLogouting is cleared and Login accepts calls again.
        if (m_logoutTime > 3.0f)
        {
            m_logoutTime = 0f;
            m_data.isLogouting = false;
        }
    }

    private void OnDestroy()
    {
        if (notifier != null)
        {
            notifier.Clear();
        }
    }

    private void OnApplicationQuit()
    {
        NDISourceControl.Instance.PipeNDIDestroy();
    }

    void LoginByConfig()
    {
        // OpenOrCreate creates an empty file if needed; ReadByte then returns -1, which the byte
        // cast turns into 255, and the name stays empty.
        FileStream loginFile = File.Open("./Login.bin", FileMode.OpenOrCreate);
        byte robotID = (byte)loginFile.ReadByte();
        loginFile.Close();

        string robotName = "";
        // Only 1 to 6 and 101 to 106 get names, e.g. 3 gives RED3 and 104 gives BLUE4.
        if (robotID >= 1 && robotID <= 6)
        {
            robotName = "RED" + robotID;
        }
        else if (robotID >= 101 && robotID <= 106)
        {
            robotName = "BLUE" + (robotID - 100);
        }
        Login(robotID, robotName);
    }

    public void Login(byte robotID, string robotName)
    {
        // Calls during the logout lockout are ignored.
        if (m_data.isLogouting == true)
        {
            return;
        }

        // An invalid robot only sets the CPU video channel and never connects.
        if (robotID == (byte)RobotCommProtocol.RobotTypeEnum.ROBOT_INVALID)
        {
            if (VideoConfig.Instance.video_version == 1)
                VideoPanel2019CPU.Instance.SetVideoChannel(robotID);
            return;
        }

        m_robotID = robotID;
        m_robotName = robotName;

        // Blue ids drop by 90 so that they follow the red ones: robot 1 gets the base plus 1 and
        // robot 101 the base plus 11; ids outside both ranges keep the previous team and user id.
        if (robotID >= 1 && robotID <= 6)
        {
            m_data.ClientTeamID = (byte)RobotCommProtocol.RobotCampEnum.ROBOT_RED;
            m_data.ClientUserID = (byte)((byte)UserSourceEnum.SIMULATORUSERID_S1_RED + m_robotID);
        }
        else if (robotID >= 101 && robotID <= 106)
        {
            m_data.ClientTeamID = (byte)RobotCommProtocol.RobotCampEnum.ROBOT_BLUE;
            m_data.ClientUserID = (byte)((byte)UserSourceEnum.SIMULATORUSERID_S1_RED + m_robotID - 90);
        }

        // robotsData is indexed by robot id; that entry becomes the current robot and gets its id
        // and derived type.
        m_data.rdata = m_data.robotsData[robotID];
        m_data.rdata.robotID = robotID;
        m_data.rdata.robotType = (byte)Utility.GetRobottypeByRobotID(robotID);

        // Create truncates the file, so it holds only this one byte, which LoginByConfig reads
        // back.
        FileStream file = File.Open("./Login.bin", FileMode.Create);
        file.Seek(0, SeekOrigin.Begin);
        file.WriteByte(m_robotID);
        file.Close();

        // Connecting does not sign in; the login request goes out from OnConnectSuccess once the
        // connection event arrives.
        UINetManager.Instance.Connect(ServerIPConfig.Instance.ServerIP, 15862);

        Debuger.Log(DebugLogEnum.GAMESERVICE, "尝试登陆...");

        // Only video versions 1 and 2 pick a channel.
        if (VideoConfig.Instance.video_version == 1) // cpu渲染模式
        {
            VideoPanel2019CPU.Instance.SetVideoChannel(robotID);
        }
        else if (VideoConfig.Instance.video_version == 2) // gpu渲染模式
        {
            VideoPanel2019.Instance.SetVideoChannel(robotID);
        }
    }

    private void OnConnectSuccess(ConnectClientTcpSuccssEvent ev)
    {
        // A connect event after a successful login sends no second request.
        if (ClientDataManager.Instance.LoginStatus == (int)LoginStatusEnum.LOGSTATUS_SUCCESS)
            return;

        ClientLoginReq ld = new ClientLoginReq();

        // The name goes into a zero-padded 16-byte field as ASCII; Array.Copy throws if the name
        // is longer, but names built here are at most five characters.
        ld.client_name = new byte[16];
        byte[] temp = Encoding.ASCII.GetBytes(m_robotName);
        Array.Copy(temp, ld.client_name, temp.Length);
        ld.user_id = ClientDataManager.Instance.ClientUserID;

        // The team is recomputed from the robot id over the wider ranges 1 to 11 and 101 to 111.
        if (m_data.rdata.robotID >= 1 && m_data.rdata.robotID <= 11)
        {
            ClientDataManager.Instance.ClientTeamID = (byte)RobotCommProtocol.RobotCampEnum.ROBOT_RED;
        }
        else if (m_data.rdata.robotID >= 101 && m_data.rdata.robotID <= 111)
        {
            ClientDataManager.Instance.ClientTeamID = (byte)RobotCommProtocol.RobotCampEnum.ROBOT_BLUE;
        }

        ld.teamid = ClientDataManager.Instance.ClientTeamID;

        Debuger.Log(DebugLogEnum.GAMESERVICE , "发送登录协议时的 user id" + ld.user_id);

        UINetManager.Instance.SendProto(ProtoDef.LoginClientReq, ProtoManager.StructToBytes(ld));
    }

    private void OnLoginResult(RecvProtoEvent ev)
    {
        ClientLoginAck lr = (ClientLoginAck)ev.proto;
            if (lr.result == (uint)LoginResult.RESULT_SUCCEED)
            {
                Debuger.Log(DebugLogEnum.GAMESERVICE, "Login : Success");
            if (NDIConfig.Instance.enableNDI == 1)
            {
                m_NDIFPVName = "FPV_" + (m_data.ClientTeamID == 0 ? "RED" : "BLUE") + (m_robotID > 100 ? (m_robotID - 100) : m_robotID);
                m_NDIPOVName = "POV_" + (m_data.ClientTeamID == 0 ? "RED" : "BLUE") + (m_robotID > 100 ? (m_robotID - 100) : m_robotID);
                Debuger.Log(DebugLogEnum.GAMESERVICE, "Set NDI source");
                NDISourceControl.Instance.SetName(m_NDIPOVName, m_NDIFPVName);
                // Disabling and re-enabling the NdiSender runs its OnDisable and OnEnable after
                // the camera is renamed; this happens only when the name changes.
                if (this.clientCamera.name != m_NDIFPVName)
                {
                    clientCamera.name = m_NDIFPVName;//ndi
                    this.clientCamera.GetComponent<NdiSender>().enabled = false;
                    this.clientCamera.GetComponent<NdiSender>().enabled = true;
                }

            }
            // From here on, Update sends heartbeats and renames the NDI sources.
            m_data.LoginStatus = (int)LoginStatusEnum.LOGSTATUS_SUCCESS;

                notifier.SendEvent(new UILoginStatusEvent("登录成功"));
                
                // Hero robots get the AI gun type, and all others get the standard mount.
                if(m_data.rdata.robotType == (byte)RobotCommProtocol.RobotTypeEnum.ROBOT_HERO)
                {
                    m_data.gunType = (int)GameEvent.GunType.AI;
                }
                else
                {
                    m_data.gunType = (int)GameEvent.GunType.StdMount;
                }
            }
            else if (lr.result == (uint)LoginResult.RESULT_FAILED_WITH_ALREADY_EXISTS)
            {
                // Every failure returns to the initial status, which lets the 3-second loop try
                // again.
                m_data.LoginStatus = (int)LoginStatusEnum.LOGSTATUS_INIT;
                Debuger.Log(DebugLogEnum.GAMESERVICE, "Login : Failed With Already Exists");

                notifier.SendEvent(new UILoginStatusEvent("登录角色已存在"));
            }
            else if (lr.result == (uint)LoginResult.RESULT_FAILED_WITH_SERVER_DENIED)
            {
                Debuger.Log(DebugLogEnum.GAMESERVICE, "Login : Failed With Server Denied");

                notifier.SendEvent(new UILoginStatusEvent("服务器拒绝"));

                m_data.LoginStatus = (int)LoginStatusEnum.LOGSTATUS_INIT;
            }
            else
            {
                Debuger.Log(DebugLogEnum.GAMESERVICE, "Login : Failed With Unknown Error");

                notifier.SendEvent(new UILoginStatusEvent("未知错误"));

                m_data.LoginStatus = (int)LoginStatusEnum.LOGSTATUS_INIT;
            }
            
            // Any ack, success or failure, clears manual mode, so later retries come from
            // Login.bin.
            m_bManual = false;
    }

    public void Logout()
    {
        Debuger.Log(DebugLogEnum.GAMESERVICE, "[func:UILoginManager Logout] 登出");
        UINetManager.Instance.CloseConnect();

		// The lockout flag is set before the status resets, so the auto login in Update cannot
		// reconnect during the next 3 s.
		m_data.isLogouting = true;
        m_data.LoginStatus = (int)LoginStatusEnum.LOGSTATUS_INIT;

        LogoutClearData();
    }

    public void LogoutClearData()
    {
        // Only the buff slots of every robot are cleared; other robot data stays.
        foreach(RobotUIData rdata in ClientDataManager.Instance.GetRobotDataIterator())
        {
            rdata.buffSlots.Clear();
        }
    }

    public void SendHeatBeat()
    {
        ClientHeartBeatData data = new ClientHeartBeatData();
        data.clientid = ClientDataManager.Instance.ClientUserID;

        UINetManager.Instance.SendProto(ProtoDef.ClientHeartBeat, ProtoManager.StructToBytes(data));
    }
}
