/*
 * Reads the whole of gamemode.txt, line breaks included, into GameMode the first time Instance is
 * used, and copies it to ClientDataManager. A missing file makes that first Instance access throw.
 */
using System.IO;

public class GameModeConfig{

    public string GameMode;

    private static GameModeConfig m_instance;
    public static GameModeConfig Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new GameModeConfig();
            }

            return m_instance;
        }
    }

    private GameModeConfig()
    {
        LoadConfig();
    }

    public void LoadConfig(){

        var cfgPath = Path.Combine(UnityEngine.Application.streamingAssetsPath, "Config/gamemode.txt");
        if (!File.Exists(cfgPath))
        {
            throw new System.Exception("gamemode.txt does not exist");
        }

        GameMode = File.ReadAllText(cfgPath);
        ClientDataManager.Instance.gamemode = GameMode;
    }
}
