// 本地设置：鼠标灵敏度、音量、中间地图是否打开
public class DataManager
{
    private static DataManager m_instance;

    public static DataManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new DataManager();
            }

            return m_instance;
        }
    }

    /// <summary>
    /// These defaults of 50 apply until changed. CustomAudioSource divides currentVolume by 100 to
    /// get a volume factor.
    /// </summary>
    public int MouseSensitive = 50;         // 百分比
    public int currentVolume = 50;          // 0~100
    public int currentBGVolume = 50;        // 0~100
    public bool isMiddleMapShow;
}
