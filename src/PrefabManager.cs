/*
 * 启动时的预制体与存储配置。界面预制体由 UIWidgetFactory 用 Resources.Load 按需加载，
 * 这里没有需要预先加载或读取的内容。
 */
public static class PrefabManager
{
    /// <summary>
    /// Does nothing, so calling it at any point during startup has no effect.
    /// </summary>
    public static void Load()
    {
    }
}

/// <summary>
/// PrefabConfig and NasConfig each expose only a lazily created instance with no members.
/// </summary>
public class PrefabConfig
{
    private static PrefabConfig m_instance;
    public static PrefabConfig Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new PrefabConfig();
            }
            return m_instance;
        }
    }
}

public class NasConfig
{
    private static NasConfig m_instance;
    public static NasConfig Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new NasConfig();
            }
            return m_instance;
        }
    }
}
