/*
 * Reads buff icon rows from a GB2312-encoded CSV under StreamingAssets into a list held by a
 * lazily created singleton. LoadConfig must run before buffconfigs is read, because the list is
 * null until then, and each call replaces it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
public class BuffIconData
{
    public UInt32 tid;
    public UInt32 level;
    public string iconname;
}

public class BuffConfig
{
    public List<BuffIconData> buffconfigs;

    private static BuffConfig m_instance;
    public static BuffConfig Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new BuffConfig();
            }

            return m_instance;
        }
    }

    BuffConfig(){
    }

    /// <summary>
    /// Takes column 0 as tid, column 1 as level and column 7 as the icon name. A row with fewer
    /// than eight fields throws IndexOutOfRangeException, and a non-numeric tid or level throws
    /// FormatException, which ends the load.
    /// </summary>
    private void Parse_Buff(string[] strPropertys)
    {
        BuffIconData data = new BuffIconData();
        data.tid = Convert.ToUInt32(strPropertys[0]);
        data.level = Convert.ToUInt32(strPropertys[1]);
        data.iconname = strPropertys[7];
        buffconfigs.Add(data);
    }

    public void LoadConfig()
    {
        Debuger.Log("Config",  "Load Buff Config");

        var buffConfigPath = "Config/BuffAttrs.csv";

        buffConfigPath = Path.Combine(Application.streamingAssetsPath, buffConfigPath);

        if (!File.Exists(buffConfigPath))
        {
            throw new System.Exception("BuffConfigPath is Invalid" );
        }

        buffconfigs = new List<BuffIconData>();

        //表格编码必须是GB2312
        StringReader sr = new StringReader(File.ReadAllText(buffConfigPath, Encoding.GetEncoding("gb2312")));

        string[] strArray;
        //首行为每列标注, 跳过读取
        sr.ReadLine();
        string strLine = "";
        while ((strLine = sr.ReadLine()) != null)
        {
            if (strLine == "")
                continue;

            // This is a plain comma split with no quote handling, so a comma inside a field shifts
            // every later column.
            strArray = strLine.Split(',');

            Parse_Buff(strArray);
        }
    }
}
