// Live video (the panel MainCanvas creates for video_version, datagrams on UDP 8080), the capture card, match
// recording (RMVideoRecoder and RmRecorder as the battle scene holds them, ffmpeg behind the writer stand-in)
// and NDI naming at login; the native stand-ins are asked what they were given, the NDI one is read off stdout.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Klak.Ndi;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class VideoTests : IDisposable
{
    /// <summary>
    /// The GPU and CPU decoder libraries expose the same entry points: Peek copies the data the
    /// decoder holds into a buffer and returns its length, and HoldVideoData is driven with 1, 0
    /// and -1 by DestroyWhileDecoding.
    /// </summary>
    [DllImport("BRIRERELVideoParser", EntryPoint = "PeekVideoData")]
    static extern int PeekGpu(byte[] data, int cap);

    [DllImport("BRIRERELVideoParserCPU", EntryPoint = "PeekVideoData")]
    static extern int PeekCpu(byte[] data, int cap);

    [DllImport("BRIRERELVideoParser", EntryPoint = "HoldVideoData")]
    static extern int HoldGpu(int hold);

    [DllImport("BRIRERELVideoParserCPU", EntryPoint = "HoldVideoData")]
    static extern int HoldCpu(int hold);

    /// <summary>
    /// Returns the running count of capture events and the last native texture pointer handed over.
    /// </summary>
    [DllImport("VideoCapture")]
    static extern int CaptureEvents(out IntPtr texture);

    /// <summary>
    /// These libc calls let Printed point fd 1 at a file and back.
    /// </summary>
    [DllImport("libc")]
    static extern int dup(int fd);

    [DllImport("libc")]
    static extern int dup2(int fd, int fd2);

    [DllImport("libc")]
    static extern int close(int fd);

    static readonly string s_videoDir = AppDomain.CurrentDomain.BaseDirectory + "/Video/";
    const string Card = "USB Video Capture";

    /// <summary>
    /// Top-level objects only; Dispose destroys them, which also takes their children.
    /// </summary>
    readonly List<GameObject> m_objects = new List<GameObject>();
    readonly ClientDataManager m_data = ClientDataManager.Instance;
    /// <summary>
    /// The video version, vendor and RM-client flag are captured so Dispose can put them back.
    /// </summary>
    readonly int m_videoVersion = VideoConfig.Instance.video_version;
    readonly string m_vendor = SystemInfo.graphicsDeviceVendor;
    readonly bool m_rmClient;
    /// <summary>
    /// Kept in a field so a test can destroy the recoder partway through.
    /// </summary>
    RMVideoRecoder m_recoder;

    public VideoTests()
    {
        Host.Boot();
        m_rmClient = m_data.isRMClient;
    }

    public void Dispose()
    {
        foreach (GameObject go in m_objects)
        {
            UnityEngine.Object.Destroy(go);
        }
        EngineHost.Frame(0.02f);
        VideoConfig.Instance.video_version = m_videoVersion;
        SystemInfo.SetGraphicsDeviceVendor(m_vendor);
        WebCamTexture.SetDevice(Card, false);
        m_data.isRMClient = m_rmClient;
        m_data.LoginStatus = 0;
        m_data.IsRecordVideo = 0;
        m_data.teamInfos[0].college_name = m_data.teamInfos[1].college_name = null;
        m_data.currentRound = m_data.totalRound = 0;
        m_data.rdata = m_data.robotsData[0];
        m_data.ClientUserID = 0;
        // Only recordings named for the Red U and Blue U match are deleted.
        foreach (string file in Directory.Exists(s_videoDir) ? Directory.GetFiles(s_videoDir, "*Red UVSBlue U*") : new string[0])
        {
            File.Delete(file);
        }
    }

    GameObject Add(string name, GameObject parent = null)
    {
        GameObject go = new GameObject(name);
        // Children are not tracked, because they go with their parent.
        if (parent == null)
        {
            m_objects.Add(go);
        }
        else
        {
            go.transform.SetParent(parent.transform, false);
        }
        return go;
    }

    // a panel prefab (under an inactive root, so it never runs itself) that MainCanvas instantiates for the version
    GameObject MainCanvasPanel(int version, Action<GameObject> prefab)
    {
        GameObject assets = Add("Assets");
        assets.SetActive(false);
        GameObject panel = Add("VideoPanel", assets);
        prefab(panel);
        VideoConfig.Instance.video_version = version;
        m_data.isRMClient = true;
        MainCanvas canvas = Add("MainCanvas").AddComponent<MainCanvas>();
        // All three panel fields point at the same prefab, so whichever one the version picks,
        // this panel is instantiated.
        canvas.videoPanel = canvas.videoPanel2019CPU = canvas.videoPanel2019 = panel;
        canvas.guassianBlurCPU = new Material();
        canvas.guassianBlurGPU = new Material();
        // Two frames, so both MainCanvas and the panel it instantiates get to start.
        EngineHost.Frame(0.02f);
        EngineHost.Frame(0.02f);
        return canvas.transform.GetChild(0).gameObject;
    }

    static byte[] Pixel0(Texture texture)
    {
        // Four bytes per pixel; the first four are pixel 0.
        byte[] data = new byte[texture.width * texture.height * 4];
        ((Texture2D)texture).GetRawTextureData<byte>().CopyTo(data);
        return data[..4];
    }

    // a datagram on 8080 reaches PushVideoData and shows the video; 3 s without data show the grey picture again
    static void Datagram(Func<byte[], int, int> peek, Func<bool> showsVideo, Func<bool> showsGrey)
    {
        byte[] datagram = { 0, 0, 0, 1, 0x67, 42 };
        byte[] pushed = new byte[16];
        using (UdpClient robot = new UdpClient())
        {
            // A fresh sender socket sends the datagram on loopback to the panel's receiver on
            // 8080.
            robot.Send(datagram, datagram.Length, "127.0.0.1", 8080);
        }
        // Waits until the picture has switched and the decoder reports holding all six bytes sent.
        Assert.True(Host.PumpUntil(() => showsVideo() && peek(pushed, pushed.Length) == datagram.Length));
        Assert.Equal(datagram, pushed[..datagram.Length]);
        // One 3.5 s frame passes the 3 s without data.
        EngineHost.Frame(3.5f);
        Assert.True(showsGrey());
    }

    void DestroyFrees8080(GameObject panel)
    {
        UnityEngine.Object.Destroy(panel);
        EngineHost.Frame(0.02f);
        // Binding 8080 right away throws unless the destroyed panel has released the port.
        new UdpClient(8080).Dispose();
    }

    [Fact]
    public void LiveVideoPanelsShowDatagramsFromUdp8080AndTheGreyPictureAfter3sWithout()
    {
        UseRenderingPluginCPU cpu = null;
        GameObject panel = MainCanvasPanel(1, p =>
        {
            p.AddComponent<VideoPanel2019CPU>();
            cpu = p.AddComponent<UseRenderingPluginCPU>();
            cpu.img = Add("img", p).AddComponent<RawImage>();
        });
        RawImage img = panel.GetComponentInChildren<RawImage>();
        // 3.5 s without data first, so the panel already shows its grey picture.
        EngineHost.Frame(3.5f);
        Texture grey = img.texture;
        // The grey is 125,125,125 at full alpha.
        Assert.Equal(new byte[] { 125, 125, 125, 255 }, Pixel0(grey));
        Datagram(PeekCpu, () => img.texture != grey, () => img.texture == grey);
        DestroyFrees8080(panel);

        panel = MainCanvasPanel(2, p =>
        {
            p.AddComponent<VideoPanel2019>();
            UseRenderingPlugin gpu = p.AddComponent<UseRenderingPlugin>();
            gpu.img = Add("img", p).AddComponent<RawImage>();
            gpu.img_background = Add("background", p).AddComponent<RawImage>();
        });
        GameObject video = panel.transform.Find("img").gameObject;
        RawImage background = panel.transform.Find("background").GetComponent<RawImage>();
        // The GPU panel shows grey by toggling objects: the video image is inactive and the
        // background is active.
        Assert.False(video.activeSelf);
        Assert.True(background.gameObject.activeSelf);
        Assert.Equal(new byte[] { 125, 125, 125, 255 }, Pixel0(background.texture));
        Datagram(PeekGpu, () => video.activeSelf && !background.gameObject.activeSelf, () => !video.activeSelf && background.gameObject.activeSelf);
        DestroyFrees8080(panel);
    }

    // destroyed while the receive thread hands a datagram to the decoder: the decoder goes once the thread is done
    static void DestroyWhileDecoding(GameObject panel, Func<int, int> hold, Func<byte[], int, int> peek)
    {
        EngineHost.Frame(0.02f);
        hold(1);
        try
        {
            using (UdpClient robot = new UdpClient())
            {
                robot.Send(new byte[] { 0, 0, 0, 1 }, 4, "127.0.0.1", 8080);
            }
            Assert.True(Host.PumpUntil(() => hold(-1) == 1));
            // the decoder is done with the datagram half a second on
            System.Threading.Tasks.Task.Delay(500).ContinueWith(_ => hold(0));
            // The panel is destroyed while the hold is still set; only the delayed task releases
            // it.
            UnityEngine.Object.Destroy(panel);
            EngineHost.Frame(0.02f);
        }
        finally
        {
            // Released again in case an assertion threw before the delayed task ran.
            hold(0);
        }
        Assert.True(Host.PumpUntil(() => hold(-1) == 0));
        // Once torn down, the decoder has nothing to peek.
        Assert.Equal(0, peek(new byte[4], 4));
    }

    [Fact]
    public void LiveVideoPanelsDestroyedMidDatagramTearTheDecoderDownAfterTheReceiveThread()
    {
        GameObject cpu = Add("VideoPanel");
        // The plugin components sit on bare objects, with no MainCanvas involved.
        cpu.AddComponent<UseRenderingPluginCPU>().img = Add("img", cpu).AddComponent<RawImage>();
        DestroyWhileDecoding(cpu, HoldCpu, PeekCpu);
        GameObject gpu = Add("VideoPanel");
        UseRenderingPlugin plugin = gpu.AddComponent<UseRenderingPlugin>();
        plugin.img = Add("img", gpu).AddComponent<RawImage>();
        plugin.img_background = Add("background", gpu).AddComponent<RawImage>();
        DestroyWhileDecoding(gpu, HoldGpu, PeekGpu);
    }

    [Fact]
    public void CaptureCardPlaysInTheVideoPanelUntilThePanelIsDestroyed()
    {
        // Registers the card so WebCamTexture finds a device.
        WebCamTexture.SetDevice(Card, true);
        GameObject panel = MainCanvasPanel(0, p => p.AddComponent<VideoPanel>().rawImage = Add("img", p).AddComponent<RawImage>());
        WebCamTexture card = (WebCamTexture)panel.GetComponentInChildren<RawImage>().texture;
        Assert.True(card.isPlaying);
        UnityEngine.Object.Destroy(panel);
        EngineHost.Frame(0.02f);
        // Destroying the panel stops the card.
        Assert.False(card.isPlaying);
    }

    [Fact]
    public void CaptureCardPanelsPlayNothingWithoutADeviceAndHandTheirTextureToThePlugin()
    {
        Texture2D idle = new Texture2D(4, 4);
        GameObject panel = MainCanvasPanel(0, p =>
        {
            RawImage raw = Add("img", p).AddComponent<RawImage>();
            raw.texture = idle;
            p.AddComponent<VideoPanel>().rawImage = raw;
        });
        // With no device registered, nothing plays, the shared flag stays false, and the image
        // keeps its own texture.
        Assert.False(VideoPanel.Instance.IsPlaying);
        Assert.False(m_data.oldVideoIsPlaying);
        Assert.Same(idle, panel.GetComponentInChildren<RawImage>().texture);

        GameObject optimized = Add("VideoPanelOptimized");
        VideoPanelOptimized capture = optimized.AddComponent<VideoPanelOptimized>();
        capture.img = Add("img", optimized).AddComponent<RawImage>();
        EngineHost.Frame(0.02f);
        // The count before the frames; each of the three frames below adds one event.
        int events = CaptureEvents(out IntPtr handed);
        // The plugin was handed the native pointer of the texture shown in img.
        Assert.Equal(((Texture2D)capture.img.texture).GetNativeTexturePtr(), handed);
        for (int i = 0; i < 3; i++)
        {
            EngineHost.Frame(0.02f);
        }
        Assert.Equal(events + 3, CaptureEvents(out handed));
    }

    // RMVideoRecoder and RmRecorder on the camera as the battle scene holds them; robot red 3 logged in, round 2 of 3
    RmRecorder Recorder()
    {
        m_recoder = Add("RMVideoRecoder").AddComponent<RMVideoRecoder>();
        GameObject camera = Add("Camera");
        RmRecorder recorder = camera.AddComponent<RmRecorder>();
        recorder.targetCamera = camera.AddComponent<Camera>();
        // Both IsRecordVideo 1 and a login are needed; the last recording test starts nothing
        // without either.
        m_data.IsRecordVideo = 1;
        m_data.LoginStatus = 1;
        // The college names, round 2 of 3 and robotsData[3] make up the file name that the first
        // recording test matches.
        m_data.teamInfos[0].college_name = "Red U";
        m_data.teamInfos[1].college_name = "Blue U";
        m_data.currentRound = 2;
        m_data.totalRound = 3;
        m_data.ClientTeamID = 0;
        m_data.rdata = m_data.robotsData[3];
        EngineHost.Frame(0.02f);
        return recorder;
    }

    // the progress message as the server link posts it; frames over 1 s feed one video frame each
    static void Progress(int progress)
    {
        ThreadPool.MainLoop.PostEvent(new RecvProtoEvent(ProtoDef.CurGameProgressAck) { proto = new CurrentProgress { curProgress = progress } });
        EngineHost.Frame(1.5f);
    }

    [Fact]
    public void Progress5RecordsTheMatchUntil5sAfterProgress6IntoAnMp4NamedForIt()
    {
        RmRecorder recorder = Recorder();
        Progress(5);
        Assert.Equal(1, recorder.IsRecording());
        Progress(6);
        // Progress 6's own frame plus three more still record, and the fifth frame after it ends
        // the recording.
        for (int i = 0; i < 3; i++)
        {
            EngineHost.Frame(1.5f);
        }
        Assert.Equal(1, recorder.IsRecording());
        EngineHost.Frame(1.5f);
        Assert.Equal(0, recorder.IsRecording());

        string file = Assert.Single(Directory.GetFiles(s_videoDir, "*Red UVSBlue U*"));
        // A timestamp, the two college names, the round against the total, and R3 for the robot
        // set in Recorder.
        Assert.Matches(new Regex(@"^\d{4}-\d\d-\d\d \d\d_\d\d_\d\d Red UVSBlue U 第2OF3局 R3\.mp4$"), Path.GetFileName(file));
        // one frame each from the frames of progress 5 and 6 and the three after, until the stop
        Assert.Equal("h264,1920,1080,5", Probe(file));
    }

    // codec, size and frame count as ffprobe reads them
    static string Probe(string file)
    {
        // ffprobe has to be on the PATH; -count_frames makes nb_read_frames a decoded count, and
        // csv=p=0 prints codec, width, height and frames on one line.
        ProcessStartInfo ffprobe = new ProcessStartInfo("ffprobe") { RedirectStandardOutput = true };
        foreach (string arg in new[] { "-v", "error", "-count_frames", "-show_entries", "stream=codec_name,width,height,nb_read_frames", "-of", "csv=p=0", file })
        {
            ffprobe.ArgumentList.Add(arg);
        }
        using (Process p = Process.Start(ffprobe))
        {
            // Reading standard output to the end before WaitForExit keeps a full pipe from
            // blocking the process.
            string probed = p.StandardOutput.ReadToEnd().Trim();
            p.WaitForExit();
            return probed;
        }
    }

    [Fact]
    public void AnEncoderThatCannotOpenLeavesTheRecorderIdle()
    {
        // h264_nvenc, which this machine cannot run
        SystemInfo.SetGraphicsDeviceVendor("NVIDIA");
        RmRecorder recorder = Recorder();
        Progress(5);
        Assert.Equal(0, recorder.IsRecording());
    }

    [Fact]
    public void Progress5AfterProgress2RestartsTheRecordingWithOneFramePerFrame()
    {
        Recorder();
        // Progress 2 starts one recording and progress 5 starts a new one; the newest file is the
        // one probed.
        Progress(2);
        Progress(5);
        EngineHost.Frame(1.5f);
        Progress(1);
        // the frames of progress 5 and the one after: the first recording's frame loop feeds the new file no more
        string file = Directory.GetFiles(s_videoDir, "*Red UVSBlue U*").OrderBy(File.GetLastWriteTimeUtc).Last();
        Assert.Equal("h264,1920,1080,2", Probe(file));
    }

    [Fact]
    public void RecordingStartsOn2StopsOn1AndOnLogoutAndIsRefusedLoggedOutSwitchedOffOrWithTheRecoderGone()
    {
        RmRecorder recorder = Recorder();
        Progress(2);
        Assert.Equal(1, recorder.IsRecording());
        Progress(1);
        Assert.Equal(0, recorder.IsRecording());
        Progress(5);
        Assert.Equal(1, recorder.IsRecording());
        // Logging out stops the recording on the next frame, without any progress message.
        m_data.LoginStatus = 0;
        EngineHost.Frame(1.5f);
        Assert.Equal(0, recorder.IsRecording());

        Progress(2);
        // While logged out, progress 2 starts nothing.
        Assert.Equal(0, recorder.IsRecording());
        m_data.LoginStatus = 1;
        m_data.IsRecordVideo = 0;
        Progress(5);
        Assert.Equal(0, recorder.IsRecording());
        m_data.IsRecordVideo = 1;
        // With RMVideoRecoder destroyed, RmRecorder starts nothing even though login and
        // IsRecordVideo allow it.
        UnityEngine.Object.Destroy(m_recoder.gameObject);
        EngineHost.Frame(0.02f);
        Progress(2);
        Assert.Equal(0, recorder.IsRecording());
    }

    // what the native side writes on standard output (fd 1) while the action runs
    static string[] Printed(Action action)
    {
        string path = Path.GetTempFileName();
        using (FileStream file = new FileStream(path, FileMode.Create))
        {
            // fd 1 is duplicated so it can be restored, then pointed at the temp file so native
            // output lands there.
            int saved = dup(1);
            dup2((int)file.SafeFileHandle.DangerousGetHandle(), 1);
            try
            {
                action();
            }
            finally
            {
                // Restored in finally, so an assertion failing inside the action cannot leave
                // standard output redirected.
                dup2(saved, 1);
                close(saved);
            }
        }
        string[] lines = File.ReadAllLines(path);
        File.Delete(path);
        // Only NDISourceControl lines are kept; other native output is dropped.
        return lines.Where(l => l.StartsWith("NDISourceControl:")).ToArray();
    }

    [Fact]
    public void NdiSourcesAreNamedForTheLoggedInRobotAndThePipeClosesOnQuit()
    {
        int enableNDI = NDIConfig.Instance.enableNDI;
        // Any existing Login.bin is saved here and written back in finally, after the one the
        // login leaves is deleted.
        byte[] loginBin = File.Exists("./Login.bin") ? File.ReadAllBytes("./Login.bin") : null;
        // The login connects to this fixed port.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 15862);
        listener.Start();
        GameObject camera = Add("ClientCamera");
        camera.AddComponent<Camera>();
        // The sender starts disabled so the test can check that login enables it.
        camera.AddComponent<NdiSender>().enabled = false;
        try
        {
            NDIConfig.Instance.enableNDI = 1;
            string[] printed = Printed(() =>
            {
                Add("NDISourceControl").AddComponent<NDISourceControl>();
                UILoginManager login = Add("UILoginManager").AddComponent<UILoginManager>();
                login.clientCamera = camera;
                EngineHost.Frame(0.02f);
                // Logging in as 3 with RED3 must yield the names POV_RED3 and FPV_RED3 and rename
                // the camera to FPV_RED3.
                login.Login(3, "RED3");
                Assert.True(Host.PumpUntil(() => listener.Pending()));
                using (TcpClient server = listener.AcceptTcpClient())
                {
                    // The LoginTests helpers read the login request and answer it with success.
                    LoginTests.ReadFrame(server);
                    LoginTests.SendAck(server, (uint)LoginResult.RESULT_SUCCEED);
                    Assert.True(Host.PumpUntil(() => m_data.LoginStatus == (int)LoginStatusEnum.LOGSTATUS_SUCCESS));
                }
                // the host quitting
                typeof(UILoginManager).GetMethod("OnApplicationQuit", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(login, null);
            });
            // The pipe is set up first, the names are set after login, and the pipe is torn down
            // on quit, in that order.
            Assert.Equal(new[] { "NDISourceControl: InitPipe", "NDISourceControl: SetNDIName POV_RED3 FPV_RED3", "NDISourceControl: PipeDestroy" }, printed);
            Assert.Equal("FPV_RED3", camera.name);
            Assert.True(camera.GetComponent<NdiSender>().enabled);
        }
        finally
        {
            NDIConfig.Instance.enableNDI = enableNDI;
            UINetManager.Instance.CloseConnect();
            // The condition never holds, so the pump runs its full 100 and the close is handled
            // before the state is reset.
            Host.PumpUntil(() => false, 100);
            m_data.isLogouting = false;
            listener.Stop();
            File.Delete("./Login.bin");
            if (loginBin != null)
            {
                File.WriteAllBytes("./Login.bin", loginBin);
            }
        }
    }
}
