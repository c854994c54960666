/*
 * Loads a comma-separated table of channel index and frequency into the static videoFreq array,
 * indexed by channel. The array is sized by the highest index seen. A failed load logs the error
 * and leaves the previous array, which starts out empty.
 */
using System;
using System.Collections.Generic;
using System.IO;

//图传频道表: 频道序号 -> 频点
public class VideoRobotIDChannel
{
    //按频道序号索引的频点, 未配置的频道为0
    public static int[] videoFreq = new int[0];

    static VideoRobotIDChannel m_instance;
    public static VideoRobotIDChannel Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new VideoRobotIDChannel();
            }
            return m_instance;
        }
    }

    VideoRobotIDChannel()
    {
    }

    public void LoadChannelsConfig(string path)
    {
        //格式: 首行为列名跳过, 之后每行 "频道序号,频点", 如 "0,5733"
        try
        {
            Dictionary<int, int> channels = new Dictionary<int, int>();
            int maxChannel = -1;
            string[] lines = File.ReadAllLines(path);
            for (int i = 1; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line == "")
                    continue;
                string[] strArray = line.Split(',');
                int channel = int.Parse(strArray[0]);
                // A repeated channel index keeps its last frequency.
                channels[channel] = int.Parse(strArray[1]);
                maxChannel = Math.Max(maxChannel, channel);
            }
            // Sized to the highest index plus one, so rows 0 and 3 give length 4 with slots 1 and
            // 2 left at 0; a file with no data rows gives length 0.
            int[] freqs = new int[maxChannel + 1];
            foreach (KeyValuePair<int, int> kv in channels)
            {
                // A negative channel index throws here, so the whole load fails and is logged.
                freqs[kv.Key] = kv.Value;
            }
            videoFreq = freqs;
            Debuger.Log(DebugLogEnum.GAMESERVICE, "Load Video Channel Config: " + videoFreq.Length);
        }
        catch (Exception ex)
        {
            Debuger.LogError(DebugLogEnum.GAMESERVICE, "Load Video Channel Config Failed: {0}", ex.Message);
        }
    }
}
