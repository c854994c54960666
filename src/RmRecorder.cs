/*
 * Captures a camera to a video file through a native ffmpeg_writer library. StartRecord checks the
 * record flag, creates the Video folder and builds a file name from the teams, round and robot. It
 * then initialises the writer with an NVENC or x264 encoder chosen by GPU vendor and starts the
 * OnFrame coroutine. OnFrame renders the camera into an off-screen 1920x1080 texture at the end of
 * each frame, reads the pixels back and feeds the writer at a steady 30 frames per second.
 * StopRecord stops that coroutine and tears the writer down. Callers poll isRecording through
 * IsRecording: 0 when idle, 1 while recording and 2 during teardown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using System.Runtime.InteropServices;
using System.IO;

public class RecordEncoderType
{
    // nvenc
    public static string h264_nvenc = "h264_nvenc";
    public static string hevc_nvenc = "hevc_nvenc";
    public static string libx264 = "libx264";
    public static string libx265 = "libx265";
}
public class RmRecorder : MonoSingleton<RmRecorder>
{

    public const string TAG = "RmRecorder ";
    public Camera targetCamera;
    /// <summary>
    /// Off-screen target the camera is rendered into for each captured frame, fixed at 1920x1080 to
    /// match the size given to the writer.
    /// </summary>
    private RenderTexture frameBuffer;
    /// <summary>
    /// Last frame read back; it is fed again whenever no newer frame is available, since a failed
    /// async readback leaves it untouched.
    /// </summary>
    private byte[] pixelBuffer;
    private Texture2D readbackBuffer;
    private string graphicsDeviceVendor;
    /// <summary>
    /// Game time not yet turned into output frames; OnFrame adds frame deltas and subtracts 1/30 s
    /// for each frame fed.
    /// </summary>
    private float frame_timer;
    /// <summary>
    /// Last Time.frameCount added to frame_timer, so a wait that checks its predicate several times
    /// in one frame counts that frame once.
    /// </summary>
    private int _lastFrameCount;
    private static float FPS30DELTATIME = (1.0f / 30);
    /// <summary>
    /// The native library reports log text through these StdCall delegates as pointers to ANSI
    /// strings.
    /// </summary>
    [UnmanagedFunctionPointerAttribute(CallingConvention.StdCall)]
    public delegate void Output_ERRO(IntPtr log);
    [UnmanagedFunctionPointerAttribute(CallingConvention.StdCall)]
    public delegate void Output_INFO(IntPtr log);
    [UnmanagedFunctionPointerAttribute(CallingConvention.StdCall)]
    public delegate void Output_WARNING(IntPtr log);
    /* Dynamic Link Library functions */


    [DllImport("ffmpeg_writer", EntryPoint = "ffmpeg_writer_Init")]
    public static extern bool ffmpeg_writer_Init(int img_w, int img_h, FFMPEG_PixFormat img_type, float fps, [MarshalAs(UnmanagedType.LPStr)] string filepath, [MarshalAs(UnmanagedType.LPStr)] string filename, [MarshalAs(UnmanagedType.LPStr)] string encodername);

    [DllImport("ffmpeg_writer", EntryPoint = "ffmpeg_writer_SetVideoName")]
    public static extern bool ffmpeg_writer_SetVideoName(string name);

    [DllImport("ffmpeg_writer", EntryPoint = "ffmpeg_writer_Start")]
    public static extern bool ffmpeg_writer_Start();

    [DllImport("ffmpeg_writer", EntryPoint = "ffmpeg_writer_FeedIMG")]
    public static extern bool ffmpeg_writer_FeedIMG(byte[] data);

    [DllImport("ffmpeg_writer", EntryPoint = "ffmpeg_writer_Stop")]
    public static extern bool ffmpeg_writer_Stop();

    [DllImport("ffmpeg_writer", EntryPoint = "ffmpeg_writer_Finished")]
    public static extern bool ffmpeg_writer_Finished();

    [DllImport("ffmpeg_writer", EntryPoint = "ffmpeg_writer_Release")]
    public static extern bool ffmpeg_writer_Release();
    [DllImport("ffmpeg_writer", EntryPoint = "Regist_Log_Outpu_ERRO")]
    public static extern void Regist_Log_Outpu_ERRO(Output_ERRO callback);
    [DllImport("ffmpeg_writer", EntryPoint = "Regist_Log_Outpu_WARNING")]
    public static extern void Regist_Log_Outpu_WARNING(Output_WARNING callback);
    [DllImport("ffmpeg_writer", EntryPoint = "Regist_Log_Outpu_INFO")]
    public static extern void Regist_Log_Outpu_INFO(Output_INFO callback);
    private Action StartRecoredEvent;
    private Action StopRecoredEvent;
    private int isRecording = 0;
    private ClientDataManager BattleData;
    // Use this for initialization
    void Start()
    {
        BattleData = ClientDataManager.Instance;
        isRecording = 0;
        InitRecord();
    }
    public void InitRecord()
    {
        frameBuffer = new RenderTexture(1920, 1080, 24, RenderTextureFormat.BGRA32);
        // 1920 * 1080 pixels * 4 bytes per BGRA32 pixel = 8294400 bytes, one full frame.
        pixelBuffer = new byte[8294400];
        readbackBuffer = SystemInfo.supportsAsyncGPUReadback ? null : new Texture2D(1920, 1080, TextureFormat.BGRA32, false, false);
        FPS30DELTATIME = 1.0f / 30f;
        graphicsDeviceVendor = SystemInfo.graphicsDeviceVendor.ToLower();
        Debuger.Log(DebugLogEnum.GAMESERVICE, "显卡类型：" + graphicsDeviceVendor);
    }

    public void StartRecord()
    {
        try {
            // With recording disabled the method returns before isRecording changes, so
            // IsRecording keeps reporting 0 and StopRecord also returns early.
            if (BattleData.IsRecordVideo == 0) {
                return;
            }
            // Set before any setup, so each failure path below calls StopRecord, which fires the
            // stop event and returns the state to 0.
            isRecording = 1;
            if (StartRecoredEvent != null) {
                StartRecoredEvent();
            }
            // 1.1 创建录屏目录文件夹
            string vedioSavePath = AppDomain.CurrentDomain.BaseDirectory + "/Video/";

            if (!System.IO.Directory.Exists(vedioSavePath)) {
                System.IO.Directory.CreateDirectory(vedioSavePath);
            }
            // 1.2 设置录屏的文件名
            string vedioSaveFileName = GetFilePath();

            // Checked only after the start event and folder creation, so a missing camera still
            // produces both a start and a stop callback.
            if (targetCamera == null) {
                Debuger.Error(DebugLogEnum.GAMESERVICE, "targetCamera is null");
                StopRecord();
                return;
            }
            // 3. 设置初始化参数,调用接口初始化ffmpeg 去捕获RenderBuffer并生成视频
            // 3.1 开始针对当前帧进行初始化，所以初始化时，当前帧时间就是0，这个一定要注意
            frame_timer = 0.0f;
            bool result = false;
            // graphicsDeviceVendor was lowercased in InitRecord, so this matches any casing of
            // NVIDIA; every other vendor gets the libx264 software encoder.
            if (graphicsDeviceVendor.Contains("nvidia")) {
                result = ffmpeg_writer_Init(1920, 1080, FFMPEG_PixFormat.FORMATE_BGRA_FLIP, 30, vedioSavePath, vedioSaveFileName, RecordEncoderType.h264_nvenc);
            } else {
                result = ffmpeg_writer_Init(1920, 1080, FFMPEG_PixFormat.FORMATE_BGRA_FLIP, 30, vedioSavePath, vedioSaveFileName, RecordEncoderType.libx264);
            }
            // 4. 启动录制进程，开启一个后台线程，生成视频任务
            if (!result) {
                Debuger.Error(DebugLogEnum.GAMESERVICE, "ffmpeg_writer_Init error");
                StopRecord();
                return;
            }
            result = ffmpeg_writer_Start();
            if (!result) {
                Debuger.Error(DebugLogEnum.GAMESERVICE, "ffmpeg_writer_Start error");
                StopRecord();
                return;
            }
            // Only reached when both native calls succeed; the frame loop then runs until
            // isRecording leaves 1 or StopRecord stops all coroutines.
            StartCoroutine(OnFrame());
        } catch (Exception e) {
            Debug.Log("还没开始录制就炸了，气人");
            Debug.Log(e.Message);
            Debug.Log(e.StackTrace);
        }
    }
    
    IEnumerator OnFrame()
    {
        var endOfFrame = new WaitForEndOfFrame();
        // 5 帧回调结束，提交当前帧RenderBuffer数据到后台编码进程的数据队列里面
        while (true) {
            // Resumes once per frame after rendering, and the state check right after it ends the
            // loop as soon as recording stops.
            yield return endOfFrame;
            if (isRecording != 1) {
                yield break;
            }
            // The camera's own target is saved and restored around the extra Render, so its normal
            // output is unchanged.
            RenderTexture rt = targetCamera.targetTexture;
            targetCamera.targetTexture = frameBuffer;
            targetCamera.Render();
            targetCamera.targetTexture = rt;

            if (SystemInfo.supportsAsyncGPUReadback) {
                var req = AsyncGPUReadback.Request(frameBuffer);
                // Waits for the readback and adds each new frame's delta to frame_timer once,
                // because this wait can last several frames.
                yield return new WaitUntil(() => {
                    if (_lastFrameCount != Time.frameCount) {
                        frame_timer += Time.deltaTime;
                        _lastFrameCount = Time.frameCount;
                    }
                    return req.done;
                });
                if (!req.hasError)
                    req.GetData<byte>().CopyTo(pixelBuffer);

                // After a stall of over a second the backlog is dropped and a single frame is fed
                // instead of about thirty.
                if (frame_timer > 1.0f) {
                    frame_timer = 0.0f;
                    ffmpeg_writer_FeedIMG(pixelBuffer);
                }
                // Less than one output frame is owed, so the loop waits an extra frame.
                if (frame_timer < FPS30DELTATIME) {
                    yield return 1;
                }
                // Feeds one copy per 1/30 s owed. Example: with 0.05 s frames, 0.05 feeds once and
                // leaves about 0.017, and the next frame's total of about 0.067 covers about two
                // more, so the writer averages 30 feeds per second while the game runs at 20.
                while (frame_timer > FPS30DELTATIME) {
                    ffmpeg_writer_FeedIMG(pixelBuffer);
                    frame_timer = frame_timer - FPS30DELTATIME;
                }
            } else {
                // Synchronous path: ReadPixels reads from RenderTexture.active, so frameBuffer is
                // made active and the previous active texture is restored afterwards.
                RenderTexture prevActive = RenderTexture.active;
                RenderTexture.active = frameBuffer;

                readbackBuffer.ReadPixels(new Rect(0, 0, frameBuffer.width, frameBuffer.height), 0, 0, false);
                readbackBuffer.GetRawTextureData<byte>().CopyTo(pixelBuffer);
                RenderTexture.active = prevActive;
                // Same 30 fps pacing as the async branch, but the delta is added directly because
                // ReadPixels finishes within this frame.
                frame_timer += Time.deltaTime;
                if (frame_timer > 1.0f) {
                    frame_timer = 0.0f;
                    ffmpeg_writer_FeedIMG(pixelBuffer);
                }
                if (frame_timer < FPS30DELTATIME) {
                    yield return 1;
                }
                while (frame_timer > FPS30DELTATIME) {
                    ffmpeg_writer_FeedIMG(pixelBuffer);
                    frame_timer = frame_timer - FPS30DELTATIME;
                }
            }
        }
    }
    public void StopRecord()
    {
        try {
            if (BattleData.IsRecordVideo == 0) {
                return;
            }
            // Set to 2 so pollers see teardown in progress; a caught exception still falls through
            // to the reset to 0 below.
            isRecording = 2;
            StopAllCoroutines(); // 结束本次录制的帧循环(OnFrame)，同一帧内重新开始录制时旧循环不再喂帧
            Debuger.Log(DebugLogEnum.GAMESERVICE, "结束录屏");
            // 6. 结束录制进程，并生成mp4文件
            // 6.1 结束一次录制
            ffmpeg_writer_Stop();
            // 6.2 结束数据采集，进入视频生成阶段，这个API是为了向C/C++后台线程发送录制结束通知，后台线程会有一个把命令队列里面的命令负载
            // 处理完毕的一个处理过程
            ffmpeg_writer_Finished();
            if (!ffmpeg_writer_Release()) {
                Debuger.Error(DebugLogEnum.GAMESERVICE, "ffmpeg_writer_Release error");
            }
            // 6.4 这个时候已经录制结束了
        } catch (Exception e) {
            Debuger.Log(DebugLogEnum.GAMESERVICE, "录制异常，异常终止：" + e);
        }
        // Fires after teardown whether or not a native call threw; with IsRecordVideo at 0 the
        // method has already returned and no event fires.
        if (StopRecoredEvent != null) {
            StopRecoredEvent();
        }
        isRecording = 0;
        Debuger.Log(DebugLogEnum.GAMESERVICE, "*************录屏结束流程End*************");
    }
    /// <summary>
    /// Only one action is kept per event; a later call replaces the earlier one.
    /// </summary>
    public void SetStartRecoredEvent(Action action)
    {
        StartRecoredEvent = action;
    }
    public void SetStopRecoredEvent(Action action)
    {
        StopRecoredEvent = action;
    }
    /// <summary>
    /// 输出错误日志
    /// 输出错误级别的日志
    /// </summary>
    /// <param name="log">Log.</param>
    public static void OutputERRO(IntPtr log)
    {
        // Turns the native ANSI string pointer into a managed string and logs it at error level.
        Debuger.Error(DebugLogEnum.GAMESERVICE, Marshal.PtrToStringAnsi(log));
    }
    public static void OutputWarning(IntPtr log)
    {
        Debuger.Warning(DebugLogEnum.GAMESERVICE, Marshal.PtrToStringAnsi(log));
    }
    /// <summary>
    /// 输出调试日志
    /// 输出调试级别的日志
    /// </summary>
    /// <param name="log">Log.</param>
    public static void OutputLog(IntPtr log)
    {
        Debuger.Log(DebugLogEnum.GAMESERVICE, Marshal.PtrToStringAnsi(log));
    }
    public int IsRecording()
    {
        return isRecording;
    }
    public string GetFilePath()
    {
        // The time uses underscores as separators, since a colon would make IsFileNameValid reject
        // the name.
        string nowTime = DateTime.Now.ToString("yyyy-MM-dd HH_mm_ss ");

        // Index 0 is treated as red and index 1 as blue; empty or null names fall back to fixed
        // placeholders.
        string red_college = BattleData.teamInfos[0].college_name;
        string blue_college = BattleData.teamInfos[1].college_name;
        if (red_college == null || red_college == "") {
            red_college = "red_college";
        }
        if (blue_college == null || blue_college == "") {
            blue_college = "blue_college";
        }
        // Example: round 2 of 3 gives " 第2OF3局 ".
        string roundLabel = " 第" + BattleData.currentRound + "OF" + BattleData.totalRound + "局 ";
        string robotLabel = "N";
        // Example: red robot 3 gives R3; blue ids are offset by 100, so blue id 103 gives B3; any
        // other team gives N.
        if (BattleData.ClientTeamID == TEAM.RED) {
            robotLabel = "R";
            robotLabel += BattleData.rdata.robotID;
        } else if (BattleData.ClientTeamID == TEAM.BLUE) {
            robotLabel = "B";
            robotLabel += (BattleData.rdata.robotID-100);
        }
        // Each college name is cut to 18 characters; if the result contains a character
        // IsFileNameValid rejects, both names are replaced by "Red VS Blue".
        string vedioSaveFileName = nowTime + (red_college.Length > 18 ? red_college.Substring(0, 18) : red_college) + "VS" + (blue_college.Length > 18 ? blue_college.Substring(0, 18) : blue_college) + roundLabel + robotLabel;
        if (!IsFileNameValid(vedioSaveFileName)) {
            vedioSaveFileName = nowTime + "Red VS Blue" + roundLabel + robotLabel;
        }
        vedioSaveFileName = vedioSaveFileName.Replace('/', '-');
        return vedioSaveFileName;
    }
    private bool IsFileNameValid(string name)
    {
        bool result = true;
        string[] invalidChars = new string[] { "/", "\\", ":", ",", "*", "?", "\"", "<", ">", "|" };
        if (string.IsNullOrEmpty(name)) {
            result = false;
        } else {
            for (int i = 0; i < invalidChars.Length; i++) {
                if (name.Contains(invalidChars[i])) {
                    result = false;
                    break;
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Ends any active recording when the MonoSingleton base runs its UnInitlize hook.
    /// </summary>
    protected override void UnInitlize()
    {
        StopRecord();
    }
}
