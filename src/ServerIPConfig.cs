/*
 * 比赛服务器地址配置：Config/ServerIP.txt 只有一行，服务器的IP地址。
 */
using System.IO;
using UnityEngine;

public class ServerIPConfig
{
    /// <summary>
    /// Stays null until LoadConfig runs.
    /// </summary>
    public string ServerIP;

    private static ServerIPConfig m_instance;
    public static ServerIPConfig Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new ServerIPConfig();
            }
            return m_instance;
        }
    }

    public void LoadConfig()
    {
        // Trim drops a trailing newline or spaces, so ServerIP holds only the address text; a
        // missing file throws out of this method because nothing catches here.
        ServerIP = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "Config/ServerIP.txt")).Trim();
        Debuger.Log(DebugLogEnum.GAMESERVICE, "ServerIP : " + ServerIP);
    }
}
