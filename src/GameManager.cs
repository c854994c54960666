/*
 * Persistent Unity component that boots shared services and pumps the main event loop. Awake sets
 * the static instance and loads language, prefab and general configuration. Start touches the
 * thread pool and other singletons. Each Update drains ThreadPool.MainLoop, so main-loop handlers
 * run on the Unity thread, and OnDestroy exits every worker thread.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    private static GameManager m_ins;
    private LanguageManager lanconfig;
    private ConfigManager configMgr;
    private EventLoop m_mainLoop;
    public static GameManager Instance
    {
        get
        {
            return m_ins;
        }
    }

    public bool bReadUserInput = true;

    void Awake()
    {
        m_ins = this;
        gameObject.AddComponent<LogOutput> ();
		Debuger.Log(DebugLogEnum.GAMESERVICE, "GameManager Start");

        lanconfig = LanguageManager.Instance;
        configMgr = ConfigManager.Instance;
		PrefabManager.Load ();
        configMgr.LoadConfig();

    }

    void Start()
    {
        DontDestroyOnLoad(gameObject);
        // These locals are unused; the lines only evaluate each Instance getter, which builds
        // singletons created on first access.
        ClientDataManager ClientDataMgr = ClientDataManager.Instance;
        ThreadPool pool = ThreadPool.Instance;
        m_mainLoop = ThreadPool.MainLoop;
        EventLoop rmRobotGateLoop = ThreadPool.RMRobotGateLoop;
        EventLoop uiNetLoop = ThreadPool.UINetLoop;
        var uinetgateMgr = UINetManager.Instance;
        var prefabConfig = PrefabConfig.Instance;
        var nasConfig = NasConfig.Instance;
        var gameModeConfig = GameModeConfig.Instance;
    }

    // Update is called once per frame
    void Update()
    {

        DoEventLoop();
    }

    void DoEventLoop()
    {
        // Drains the queue completely, including events posted while handlers are running.
        while (true)
        {
            BaseEvent ev = m_mainLoop.GetEvent();
            if (ev == null)
                break;

            m_mainLoop.SendEvent(ev);
        }
    }
    
    void OnDestroy()
    {
        ThreadPool.Instance.ExitAllSubThread();
    }

}
