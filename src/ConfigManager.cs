/*
 * Loads the server address settings and then the buff table, in that order; an exception from the
 * first skips the buff table.
 */
using UnityEngine;

public class ConfigManager{

    private static ConfigManager m_instance;
    public static ConfigManager Instance
    {
        get
        {
            if (m_instance ==null)
            {
                m_instance = new ConfigManager();
            }
            return m_instance;
        }
    }

    public void LoadConfig(){
        
        ServerIPConfig.Instance.LoadConfig();
        BuffConfig.Instance.LoadConfig();
    }

    public string ServerIP;

}
