/*
 * Unity component that sets up the client's serial, video and recording features. Awake marks the
 * client and loads the video channel and video configuration files from StreamingAssets. Start
 * creates the serial worker threads and the port managers. Depending on the video version and the
 * NDI settings, it also asks the video port thread to start its auto IP and NDI saver features.
 * OnDestroy posts the matching stop requests and closes the custom controller port.
 */
using System.IO;
using UnityEngine;

public class ClientManager : MonoBehaviour
{
    ClientDataManager m_data;
    Notifier m_notifier;

    public Camera clientCamera;
    void Awake()
    {
        m_data = ClientDataManager.Instance;
        m_data.isRMClient = true;

        VideoRobotIDChannel.Instance.LoadChannelsConfig(Path.Combine(Application.streamingAssetsPath, "Config/videoChannelConfig.csv"));
        VideoConfig videoConfig = VideoConfig.Instance;
        videoConfig.LoadConfigData(Path.Combine(Application.streamingAssetsPath, "Config/videoConfigData.csv"));
        videoConfig.LoadConfig(Path.Combine(Application.streamingAssetsPath, "Config/videoConfig.csv"));
        videoConfig.SetCurrentChannel();
    }
    void Start()
    {
        //消息通知对象
        m_notifier = new Notifier(ThreadPool.MainLoop);

        //初始化机器人串口线程
        ThreadPool.Instance.InitSeriralThread();
        //初始化手动串口线程
        ThreadPool.Instance.InitCCSSeriralThread();

        // Reading Instance constructs each manager, and each constructor registers its status
        // handler on the main loop. EventLoop.SendEvent ignores ids with no handler, so status
        // events dispatched before this point would be lost.
        var ccsPortManager = CCSPortManager.Instance;
        var serialPortManager = SerialPortManager.Instance;

        //视频数据串口Init
        if (VideoConfig.Instance.video_version == 1 || VideoConfig.Instance.video_version == 2)
        {
            ThreadPool.Instance.InitVideoSeriralThread();

            var videoSerialPortManager = VideoSerialPortManager.Instance;

            SendOpenAutoIPEvent openAutoIPEvent = new SendOpenAutoIPEvent();
            openAutoIPEvent.isOpen = true;
            openAutoIPEvent.path = Application.streamingAssetsPath;
            // The event goes to the video port thread's loop, not to the main loop the notifier
            // was built with.
            m_notifier.PostEvent(ThreadPool.VideoPortLoop, openAutoIPEvent);

        }
        
        //开启NDI流媒体
        NDIConfig ndiconfig = NDIConfig.Instance;
        ndiconfig.LoadConfig(Path.Combine(Application.streamingAssetsPath, "Config/ndiEnable.csv"));
        // Only the value 1 enables the NDI sender on the client camera; any other value disables
        // it.
        if (ndiconfig.enableNDI == 1)
        {
            clientCamera.GetComponent<Klak.Ndi.NdiSender>().enabled = true;
        }
        else {
            clientCamera.GetComponent<Klak.Ndi.NdiSender>().enabled = false;
        }
        if (ndiconfig.enableSaver == 1 && (VideoConfig.Instance.video_version == 1 || VideoConfig.Instance.video_version == 2)) {
            SendOpenNDISaverEvent saverEvent = new SendOpenNDISaverEvent();
            saverEvent.isOpen = true;
            saverEvent.path = Application.streamingAssetsPath;
            m_notifier.PostEvent(ThreadPool.VideoPortLoop, saverEvent);
        }
        else
        {
            Debuger.Log(DebugLogEnum.GAMESERVICE, "Disable NDI Saver");
        }
        //检查录屏
        try
        {
            // Record.txt must hold an integer. A missing file gives 0, and unreadable or
            // non-numeric content is logged and also gives 0.
            string configPath = Path.Combine(Application.streamingAssetsPath, "Config/Record.txt");
            if (File.Exists(configPath))
            {
                string content = File.ReadAllText(configPath);
                m_data.IsRecordVideo = int.Parse(content);
                Debuger.Log(DebugLogEnum.GAMESERVICE, string.Format("录屏选项为 {0}", m_data.IsRecordVideo));
            }
            else {
                m_data.IsRecordVideo = 0;
            }
        }
        catch (System.Exception e) { 
            m_data.IsRecordVideo = 0;
            Debuger.LogError(DebugLogEnum.GAMESERVICE, "读取录屏选项失败: {0}", e.Message);
        }




    }


    void Update()
    {

    }
    /// <summary>
    /// Stop requests mirror Start: the same video version and saver checks decide what is posted,
    /// this time with isOpen false.
    /// </summary>
    void OnDestroy() {

        //关闭视频线程
        if (VideoConfig.Instance.video_version == 1 || VideoConfig.Instance.video_version == 2)
        {
            SendOpenAutoIPEvent openAutoIPEvent = new SendOpenAutoIPEvent();
            openAutoIPEvent.isOpen = false;
            openAutoIPEvent.path = "";
            m_notifier.PostEvent(ThreadPool.VideoPortLoop, openAutoIPEvent);
        }
        if (NDIConfig.Instance.enableSaver == 1 && (VideoConfig.Instance.video_version == 1 || VideoConfig.Instance.video_version == 2))
        {
            SendOpenNDISaverEvent saverEvent = new SendOpenNDISaverEvent();
            saverEvent.isOpen = false;
            saverEvent.path = Application.streamingAssetsPath;
            m_notifier.PostEvent(ThreadPool.VideoPortLoop, saverEvent);
        }

        m_notifier.Clear();

        //注销联机端口
        CCSPortManager.Instance.ClosePort();
    }
}
