/*
 * Receives an encoded video stream over UDP and decodes it in a native library, then shows the
 * frames through a shader that rebuilds the image from separate Y and UV textures. A background
 * thread pushes every non-empty datagram into the decoder and resets a shared offline timer under
 * a lock. Update advances that timer each frame. While the timer is past three seconds, Update
 * shows a grey background image. Otherwise it has the native callback fill both textures on the
 * render thread. OnDestroy closes the socket before joining the thread, so the loop can end before
 * the decoder is torn down.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using System.Runtime.InteropServices;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using UnityEngine.UI;

public class UseRenderingPlugin : MonoBehaviour
{
    public RawImage img;
    public RawImage img_background;
    private UdpClient m_udpClient;
	Thread udpThread;
    private OnDataReceived mycallback;
    bool hasPIC = false;
    Texture2D texY;
    Texture2D texUV;
    CommandBuffer _commandY;
    CommandBuffer _commandUV;
    /// <summary>
    /// Seconds since the last datagram arrived. Starting at 5 keeps the background showing until
    /// the first packet resets it below the 3-second threshold.
    /// </summary>
    private float offlintTime = 5;
    /// <summary>
    /// Guards offlintTime, which the receive thread writes and Update reads and increments.
    /// </summary>
    private object m_lockOfflineTime;//保护offlintTime的
    private Texture2D blackTex;

    [DllImport("BRIRERELVideoParser", EntryPoint = "GetRenderEventFunc")]
    private static extern System.IntPtr GetRenderEventFunc();

    [DllImport("BRIRERELVideoParser", EntryPoint = "Add")]
    public static extern int Add(int a, int b);//这是一个测试方法，测试是否成功引用到dll的方法

    [DllImport("BRIRERELVideoParser", EntryPoint = "InitializeVideoModule")]
    public static extern void InitializeVideoModule();//初始化该视频解码模块

    [DllImport("BRIRERELVideoParser", EntryPoint = "UnInitializeVideoModule")]
    public static extern void UnInitializeVideoModule();//销毁该视频解码模块

    [DllImport("BRIRERELVideoParser", EntryPoint = "PushVideoData")]
    public static extern void PushVideoData(int product_id, int index, byte[] data, int size);//push数据

    [DllImport("BRIRERELVideoParser", EntryPoint = "SetVideoDataCallBack")]
    public static extern void SetVideoDataCallBack(OnDataReceived callback);//设置回调

    #region 获取解码出的视频数据，已解码,输出I420格式图像数据。
    /// <summary>
    /// 首地址(指针)：转换成IntPtr（c#中的指针）。
    /// </summary>
    [DllImport("BRIRERELVideoParser", EntryPoint = "Client_Image_Get"), HideInInspector]
    public static extern IntPtr Client_Image_Get();
    #endregion



    // Use this for initialization
    void Start()
    {
        m_lockOfflineTime = new object();
        Color a = new Color32(125, 125, 125, 255);
        // The Y texture is full size at 1280x720 with one byte per texel. The UV texture below is
        // half size in each dimension (640x360) with two 8-bit channels per texel.
        texY = new Texture2D(1280, 720, TextureFormat.Alpha8, false);
        texUV = new Texture2D(640, 360, TextureFormat.RG16, false);
        _commandY = new CommandBuffer();
        _commandUV = new CommandBuffer();
        // The placeholder image is filled with a uniform grey (125,125,125), not black, before
        // being shown as the background.
        blackTex = new Texture2D(1280, 720, TextureFormat.RGBA32, false);
        //黑色材质
        for (var i = 0; i < blackTex.width; i++)
            for (var j = 0; j < blackTex.height; j++)
                blackTex.SetPixel(i, j, a);

        blackTex.filterMode = FilterMode.Bilinear;
        blackTex.Apply();
        img_background.texture = blackTex;

        // Pass texture pointer to the plugin
        CreateTextureAndPassToPlugin();

        // Binds UDP port 8080 on all local interfaces. If the port is already taken, the
        // constructor throws and the rest of Start does not run.
        m_udpClient = new UdpClient(8080);
        InitializeVideoModule();

        //初始黑色图片
        img.gameObject.SetActive(false);
        img_background.gameObject.SetActive(true);

        SetVideoDataCallBack(mycallback);
        udpThread = new Thread(new ThreadStart(RcvUdpThread));
        udpThread.Start();
    }

    /// <summary>
    /// Binds the two plane textures to the material's _MainTex and _UVTex slots, which the shader
    /// samples together.
    /// </summary>
    void CreateTextureAndPassToPlugin()
    {
        img.material.SetTexture("_MainTex", texY);
        img.material.SetTexture("_UVTex", texUV);
    }

    /// <summary>
    /// Polls Available before each Receive instead of blocking, so the loop keeps reaching the null
    /// check that OnDestroy uses to end it. Any exception, including one thrown when the socket is
    /// closed mid-receive, is swallowed, and the loop goes round again.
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

                if(m_udpClient.Available == 0)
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

                // Any non-empty datagram counts as the stream being alive.
                lock (m_lockOfflineTime)
                {//接收到数据重置超时计时器
                    offlintTime = 0;
                }

                // Each datagram is handed to the decoder whole, with product id and index both 0.
                PushVideoData(0, 0, data, data.Length);
            }
            catch (System.Exception ex)
            {
                continue;
            }
        }

    }


    /// <summary>
    /// Order matters here. Closing the socket and nulling the field lets the thread exit its loop,
    /// and Join then waits for it. Only after that is the decoder uninitialised, so no
    /// PushVideoData call can race the teardown.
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

        UnInitializeVideoModule();
        Destroy(texY);
        Destroy(texUV);
        Destroy(blackTex);
    }


    /// <summary>
    /// Switches between the grey background and the live image based on the offline timer. At 60
    /// fps, for example, roughly 180 frames without a datagram push the timer past 3 seconds.
    /// </summary>
    void Update()
    {
        lock (m_lockOfflineTime)
        {
            offlintTime += Time.deltaTime;
        }
        if (offlintTime > 3.0f)
        {
            img.gameObject.SetActive(false);
            img_background.gameObject.SetActive(true);
            return;
        }

        img_background.gameObject.SetActive(false);
        img.gameObject.SetActive(true);
        // Client_Image_Get's result is used as the native texture-update callback. The Y and UV
        // updates differ only in the target texture and in the user-data value passed to the
        // callback (1 or 2).
        _commandY.IssuePluginCustomTextureUpdateV2(Client_Image_Get(), texY, 1);
        Graphics.ExecuteCommandBuffer(_commandY);
        // Clearing after execution stops the buffer from accumulating commands and replaying
        // earlier updates on the next frame.
        _commandY.Clear();
        _commandUV.IssuePluginCustomTextureUpdateV2(Client_Image_Get(), texUV, 2);
        Graphics.ExecuteCommandBuffer(_commandUV);
        _commandUV.Clear();


        img.material.SetTexture("_MainTex", texY);
        img.material.SetTexture("_UVTex", texUV);
    }

    /// <summary>
    /// Cdecl matches how the native side invokes the callback. It receives a data pointer plus the
    /// frame width and height.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void OnDataReceived(IntPtr pData, int width, int height);
}
