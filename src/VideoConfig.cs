/*
 * Holds video-link settings read from two comma-separated files: LoadConfig takes the version from
 * the second line, LoadConfigData fills a robot-ID-to-channel map, and SetCurrentChannel turns
 * that map into the current_channel array. SetCurrentChannel sees only rows already loaded by
 * LoadConfigData, so it must run after it. Both loaders catch and log any error, so a bad file
 * leaves the earlier values in place.
 */
using System;
using System.Collections.Generic;
using System.IO;

//图传配置: 图传版本与各机器人的频道
public class VideoConfig
{
    //0 采集卡(VideoPanel), 1 CPU解码, 2 GPU解码
    public int video_version;
    //按机器人ID索引的频道序号(VideoRobotIDChannel.videoFreq的下标), SetCurrentChannel之前为null
    public int[] current_channel;

    //机器人ID -> 频道序号
    Dictionary<int, int> m_robotChannels = new Dictionary<int, int>();

    static VideoConfig m_instance;
    public static VideoConfig Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new VideoConfig();
            }
            return m_instance;
        }
    }

    VideoConfig()
    {
    }

    public void LoadConfigData(string path)
    {
        //格式: 首行为列名跳过, 之后每行 "机器人ID,频道序号", 如 "1,0"
        try
        {
            // Rows go into a fresh map that replaces m_robotChannels only after every line parses,
            // so one bad row keeps the whole previous map.
            Dictionary<int, int> robotChannels = new Dictionary<int, int>();
            string[] lines = File.ReadAllLines(path);
            for (int i = 1; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line == "")
                    continue;
                string[] strArray = line.Split(',');
                // If a robot ID appears twice, its last row wins.
                robotChannels[int.Parse(strArray[0])] = int.Parse(strArray[1]);
            }
            m_robotChannels = robotChannels;
        }
        catch (Exception ex)
        {
            Debuger.LogError(DebugLogEnum.GAMESERVICE, "Load Video Config Data Failed: {0}", ex.Message);
        }
    }

    public void LoadConfig(string path)
    {
        //格式: 首行为列名跳过, 第二行为 video_version, 如 "0"
        try
        {
            string[] lines = File.ReadAllLines(path);
            // Only the first field of the second line is read; a file with fewer than two lines
            // throws and the error is logged.
            video_version = int.Parse(lines[1].Split(',')[0].Trim());
            Debuger.Log(DebugLogEnum.GAMESERVICE, "video_version: " + video_version);
        }
        catch (Exception ex)
        {
            Debuger.LogError(DebugLogEnum.GAMESERVICE, "Load Video Config Failed: {0}", ex.Message);
        }
    }

    //由已读入的机器人频道生成current_channel, 未配置的机器人为频道0; 没有任何配置时保持null
    public void SetCurrentChannel()
    {
        if (m_robotChannels.Count == 0)
        {
            // current_channel keeps its previous array, which is null if it was never set.
            return;
        }
        // There are 256 fixed slots, and IDs outside 0–255 are skipped; for example, {1:3, 300:2}
        // gives channels[1]=3 and drops the 300 row.
        int[] channels = new int[256];
        foreach (KeyValuePair<int, int> kv in m_robotChannels)
        {
            if (kv.Key >= 0 && kv.Key < channels.Length)
            {
                channels[kv.Key] = kv.Value;
            }
        }
        current_channel = channels;
    }
}
