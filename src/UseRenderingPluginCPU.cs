/*
 * Receives an encoded video stream over UDP and decodes it in a CPU-side native library into a
 * single RGBA texture shown on a RawImage. A background thread pushes each non-empty datagram into
 * the decoder and zeroes a lock-guarded offline timer. Update adds the frame time to that timer
 * and swaps in a grey placeholder once more than three seconds pass without data. Otherwise it
 * runs the native texture-update callback on the render thread. OnDestroy closes the socket and
 * joins the thread before uninitialising the decoder.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using System.Runtime.InteropServices;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using UnityEngine.UI;

public class UseRenderingPluginCPU : MonoBehaviour
{
    public RawImage img;
    private UdpClient m_udpClient;
    Thread udpThread;
    private OnDataReceived mycallback;
    CommandBuffer _commandRGBA;
    bool hasPIC = false;
    Texture2D tex;
    /// <summary>
    /// Starts at 0, so the live texture is shown from the first frame and only gives way to the
    /// placeholder after 3 seconds without data.
    /// </summary>
    private float offlintTime;
    /// <summary>
    /// Shared between the receive thread, which resets the timer, and Update, which advances it.
    /// </summary>
    private object m_lockOfflineTime;//保护offlintTime的
    private Texture2D blackTex;

    [DllImport("BRIRERELVideoParserCPU", EntryPoint = "Add")]
    public static extern int Add(int a, int b);//这是一个测试方法，测试是否成功引用到dll的方法

    [DllImport("BRIRERELVideoParserCPU", EntryPoint = "InitializeVideoModule")]
    public static extern void InitializeVideoModule();//初始化该视频解码模块

    [DllImport("BRIRERELVideoParserCPU", EntryPoint = "UnInitializeVideoModule")]
    public static extern void UnInitializeVideoModule();//销毁该视频解码模块

    [DllImport("BRIRERELVideoParserCPU", EntryPoint = "PushVideoData")]
    public static extern void PushVideoData(int product_id, int index, byte[] data, int size);//push数据

    [DllImport("BRIRERELVideoParserCPU", EntryPoint = "SetVideoDataCallBack")]
    public static extern void SetVideoDataCallBack(OnDataReceived callback);//设置回调

    #region 获取解码出的视频数据，已解码,输出I420格式图像数据。
    /// <summary>
    /// 首地址(指针)：转换成IntPtr（c#中的指针）。
    /// </summary>
    [DllImport("BRIRERELVideoParserCPU", EntryPoint = "Client_Image_Get"), HideInInspector]
    public static extern IntPtr Client_Image_Get();
    #endregion



    // Use this for initialization
    void Start()
    {
        m_lockOfflineTime = new object();
        Color a = new Color32(125, 125, 125, 255);
        _commandRGBA = new CommandBuffer();
        // Unlike the Y/UV variant, the decoded frame here lands in one 1280x720 RGBA texture.
        tex = new Texture2D(1280, 720, TextureFormat.RGBA32, false);
        blackTex = new Texture2D(1280, 720, TextureFormat.RGBA32, false);
        // Both the live texture and the placeholder start as the same uniform grey, so the display
        // looks identical until decoded frames arrive.
        for (var i = 0; i < tex.width; i++)
            for (var j = 0; j < tex.height; j++)
            {
                tex.SetPixel(i, j, a);
                blackTex.SetPixel(i, j, a);
            }
          
        tex.filterMode = FilterMode.Bilinear;
        tex.Apply();
        blackTex.filterMode = FilterMode.Bilinear;
        blackTex.Apply();
        // Pass texture pointer to the plugin
        CreateTextureAndPassToPlugin();

        // Listens on UDP port 8080. If that port is in use, construction throws and the decoder
        // and thread are never started.
        m_udpClient = new UdpClient(8080);
        InitializeVideoModule();
        SetVideoDataCallBack(mycallback);
        udpThread = new Thread(new ThreadStart(RcvUdpThread));
        udpThread.Start();
    }

    void CreateTextureAndPassToPlugin()
    {
        img.texture = tex;
    }

    /// <summary>
    /// Uses a non-blocking poll on Available so the loop regularly re-checks m_udpClient, and exits
    /// once OnDestroy nulls it. Exceptions are ignored and the loop continues.
    /// </summary>
    void RcvUdpThread()
    {
        while (true)
        {
            try
            {
                if (m_udpClient == null)
                {
                    break;
                }

                

                if (m_udpClient.Available == 0)
                {
                    Thread.Sleep(1);
                    continue;
                }

                IPEndPoint ip = null;
                byte[] data = m_udpClient.Receive(ref ip);

                if (data.Length == 0)
                {
                    Thread.Sleep(1);
                    continue;
                }

                lock (m_lockOfflineTime)
                {//接收到数据重置超时计时器
                    offlintTime = 0;
                }

                // Forwards the whole datagram to the decoder with product id 0 and index 0.
                PushVideoData(0, 0, data, data.Length);
            }
            catch (System.Exception ex)
            {
                continue;
            }
        }

    }


    /// <summary>
    /// Closing and nulling the socket first lets the receive loop end. Joining before
    /// UnInitializeVideoModule keeps PushVideoData from running against a torn-down decoder.
    /// </summary>
    void OnDestroy()
    {
        if (m_udpClient != null)
        {
            m_udpClient.Close();
            m_udpClient = null;
        }
        if (udpThread != null)
        {
            udpThread.Join();
        }
        tex = null;
        UnInitializeVideoModule();
    }


    // Update is called once per frame
    void Update()
    {
        // The increment happens under the lock because the receive thread may be resetting the
        // same field.
        lock(m_lockOfflineTime)
        {
            offlintTime += Time.deltaTime;
        }
        if(offlintTime > 3.0f)
        {
            img.texture = blackTex;
            return;
        }
        img.texture = tex;
        // Client_Image_Get supplies the native update callback, which writes the decoded RGBA
        // frame into tex with user data 1.
        _commandRGBA.IssuePluginCustomTextureUpdateV2(Client_Image_Get(), tex, 1);
        Graphics.ExecuteCommandBuffer(_commandRGBA);
        // Cleared after execution so the next frame's update is not queued on top of this one.
        _commandRGBA.Clear();
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void OnDataReceived(IntPtr pData, int width, int height);
}
