/*
 * Holds two NDI switches in a lazily created singleton and fills them from a small CSV file. Both
 * values are 0 until LoadConfig runs.
 */
using System;
using System.IO;

//NDI推流与NDI Saver开关
public class NDIConfig
{
    //1 开启
    public int enableNDI;
    public int enableSaver;

    static NDIConfig m_instance;
    public static NDIConfig Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new NDIConfig();
            }
            return m_instance;
        }
    }

    NDIConfig()
    {
    }

    public void LoadConfig(string path)
    {
        //格式: 首行为列名跳过, 第二行为 "enableNDI,enableSaver", 如 "0,0"
        try
        {
            // Any failure is caught and logged, such as a missing file, fewer than two lines,
            // fewer than two fields or non-numeric text. Fields parsed before the failure keep
            // their new values; for example, a bad second field still leaves enableNDI set.
            string[] lines = File.ReadAllLines(path);
            string[] strArray = lines[1].Split(',');
            enableNDI = int.Parse(strArray[0].Trim());
            enableSaver = int.Parse(strArray[1].Trim());
            Debuger.Log(DebugLogEnum.GAMESERVICE, string.Format("enableNDI: {0}, enableSaver: {1}", enableNDI, enableSaver));
        }
        catch (Exception ex)
        {
            Debuger.LogError(DebugLogEnum.GAMESERVICE, "Load NDI Config Failed: {0}", ex.Message);
        }
    }
}
