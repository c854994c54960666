/*
 * Mirrors all Unity log output into a timestamped file under the persistent data folder. A
 * threaded Unity log hook appends lines to a shared StringBuilder under a lock, and a background
 * thread flushes that buffer to a StreamWriter every 200 ms. In release mode, Debuger messages
 * skip the console and go straight into the buffer. Quitting ends the loop, and the thread then
 * closes the writer through IsWrite.
 */
using System.IO;
using System.Text;
using UnityEngine;

public class LogOutput : MonoSingleton<LogOutput>
{
    private string outpath;

    // 日志相关
    private System.Threading.Thread thread;
    private StringBuilder logs = new StringBuilder("");
    private StreamWriter writer;
    private bool isWrite = false;
    private bool threadFlag = true;
    private bool isRelease = false;

    public bool IsWrite
    {
        get
        {
            return isWrite;
        }
        set
        {
            // Setting the same value again does nothing, so this setter never opens the writer
            // twice or closes it twice.
            if (isWrite == value) return;
            isWrite = value;
            if (IsWrite)
            {
                writer = new StreamWriter(outpath, true, Encoding.UTF8);
                Application.logMessageReceivedThreaded += new Application.LogCallback(HandleLog);
                Debuger.Log(DebugLogEnum.GAMESERVICE, "Foundations", "LogOutput", "start to write.");
            }
            else
            {
                // 最后一条文件保存
                Debuger.Log(DebugLogEnum.GAMESERVICE, "Foundations", "LogOutput", "stop writing.");
                // The stop message above has already reached HandleLog through the still-active
                // hook, so it lands in this final write of the buffer.
                writer.WriteLine(logs);
                Application.logMessageReceivedThreaded -= new Application.LogCallback(HandleLog);
                writer.Close();
            }
        }
    }

    /// <summary>
    /// 是否在生产环境（重载Unity日志系统）
    /// </summary>
    public bool IsRelease
    {
        get
        {
            return isRelease;
        }
        set
        {
            if (isRelease == value) return;
            isRelease = value;
            if (isRelease)
            {
                // Debuger then hands messages only to LogWithoutUnityDebug, so they reach the file
                // without a console line or a second copy from the Unity hook.
                Debuger.LogCallback += LogWithoutUnityDebug;
            }
            else
            {
                Debuger.LogCallback -= LogWithoutUnityDebug;
            }
        }
    }

    protected override void Initlize()
    {
        outpath = Application.persistentDataPath + "/Logs/[" + System.DateTime.Now.ToString("yyyy-MM-dd HH_mm_ss") + "] RMAutoOutLog.txt";

        // The directory is created below before IsWrite opens the writer, since StreamWriter
        // cannot create missing folders.
        if (File.Exists(outpath)) File.Delete(outpath);

        #region 算数，创建文件与目录

        string dir = Application.persistentDataPath + "/Logs";
        if (!Directory.Exists(dir))
            Directory.CreateDirectory(dir);

        IsWrite = true;
        Debuger.Log(DebugLogEnum.GAMESERVICE, "LogOutput", "create application Log file : " + dir);

        #endregion

        thread = new System.Threading.Thread(new System.Threading.ThreadStart(WriteLogs));
        thread.IsBackground = true;
        thread.Start();
    }

    private void OnApplicationQuit()
    {
        threadFlag = false;
        // 后台线程随进程退出被杀掉，等它写完最后的日志并关闭文件（日志不断时最多等3秒）
        thread.Join(3000);
    }

    private void WriteLogs()
    {
        // The loop keeps running after quit while text remains, so a pending buffer is flushed
        // before the writer closes.
        while (threadFlag || logs.Length > 0)
        {
            if (IsWrite)
            {
                if (logs.Length > 0)
                {
                    lock (logs)
                    {
                        //写入到文件
                        if (logs.Length - 2 > 0)
                        {
                            try
                            {
                                // Drops the last two characters, the CRLF that HandleLog appends,
                                // because WriteLine adds its own line end.
                                writer.WriteLine(logs.ToString().ToCharArray(), 0, logs.Length - 2);
                            }
                            catch
                            {
                                writer.WriteLine(string.Format("该条日志写入异常 {0}", logs));
                            }
                        }

                        logs.Clear();
                    }
                }
            }
            System.Threading.Thread.Sleep(200);
        }

        //停止输出时刷新Buffer
        if (IsWrite)
        {
            System.Threading.Thread.Sleep(2000);

            IsWrite = false;
        }
    }

    private void HandleLog(string logString, string stackTrace, LogType type)
    {
        lock (logs)
        {
            // Each entry looks like [Warning] [time] text followed by CRLF; the time uses the
            // current culture's long time pattern.
            logs.Append("[" + type.ToString() + "] [" + System.DateTime.Now.ToString("T") + "] " + logString + "\r\n");
        }
    }

    private void LogWithoutUnityDebug(LogType type, string log)
    {
        HandleLog(log, "", type);
    }

    public static string GetOutPath()
    {
        return Instance.outpath;
    }
}
