/*
 * Owns the process-wide table of named event loops and the worker threads that serve them. The
 * lazily created singleton builds the main, rmrobotGate, uiNet and studentPC loops and their
 * threads in its constructor. The serial port, video port and CCS port pairs are added later by
 * the Init methods. The static loop properties resolve a name through the singleton on first
 * access and cache the result, so their first use also constructs the pool. ExitAllSubThread asks
 * each thread that exists to exit.
 */
using System.Collections.Generic;
using System.Threading;

public class ThreadPool
{
    private static object m_lockNew = new object();
    private static ThreadPool m_ins = null;
    /// <summary>
    /// Double-checked locking: the outer null test skips the lock once the instance exists, and the
    /// inner one stops two racing threads from both constructing it.
    /// </summary>
    public static ThreadPool Instance
    {
        get
        {
            if (m_ins == null)
            {
                lock(m_lockNew)
                {
                    if (m_ins == null)
                    {
                        m_ins = new ThreadPool();
                    }
                }
            }
            return m_ins;
        }
    }
    /// <summary>
    /// Guards additions to m_dic in CreateEventLoop.
    /// </summary>
    private object m_lockDic;
    private Dictionary<string ,EventLoop>m_dic;

    private WorkerThread m_portThread;   //port线程
    private WorkerThread m_videoPortThread; //videoworker线程
    private WorkerThread m_simulatorThread; //仿真线程
    private WorkerThread m_rmRobotGateThread;  //机器人消息网关线程
    private WorkerThread m_uiNetThread; //ui网络线程
    private WorkerThread m_studentPCThread; //学生PC线程
    private WorkerThread m_ccsThread;

    private ThreadPool()
    {
        m_lockDic = new object();
        m_dic = new Dictionary<string ,EventLoop>();

        // Runs only through Instance, inside its lock, so the loops and threads below are created
        // once per process.
        InitThreadPool();
    }

    private void InitThreadPool()
    {
        Debuger.Log(DebugLogEnum.GAMESERVICE,"InitThreadPool");
        // Loops are registered before their threads are built, so each thread receives its loop in
        // the constructor; the names used here are the ones the static properties look up.
        var mainLoop = CreateEventLoop("main");
        mainLoop.name = "main";//方便调试
        var rmrobotGateLoop = CreateEventLoop("rmrobotGate");
        rmrobotGateLoop.name = "rmrobotGate";
        m_rmRobotGateThread = new RMRobotGateThread(rmrobotGateLoop);
        var uiNetLoop = CreateEventLoop("uiNet");
        uiNetLoop.name = "uiNet";
        m_uiNetThread = new UINetThread(uiNetLoop);
        var studentPcLoop = CreateEventLoop("studentPC");
        m_studentPCThread = new StudentPCThread(studentPcLoop);
    }

    /// <summary>
    /// Each Init method must run at most once: a second call gets null from CreateEventLoop and
    /// throws when setting name.
    /// </summary>
    public void InitSeriralThread()
    {
        var portloop = CreateEventLoop("port");
        portloop.name = "port";//方便调试
        m_portThread = new SerialPortThread(portloop);
    }

    public void InitVideoSeriralThread()
    {
        var videoportloop = CreateEventLoop("videoPort");
        videoportloop.name = "videoPort";//方便调试
        m_videoPortThread = new VideoSerialPortThread(videoportloop);
    }

    public void InitCCSSeriralThread()
    {
        var ccsportloop = CreateEventLoop("ccsPort");
        ccsportloop.name = "ccsPort";//方便调试
        m_ccsThread = new CCSPortThread(ccsportloop);
    }

    /// <summary>
    /// Returns null instead of throwing when the name is already taken.
    /// </summary>
    public EventLoop CreateEventLoop(string _name)
    {
        lock(m_lockDic)
        {
            if (m_dic.ContainsKey(_name))
            {
                return null;
            }
            EventLoop loop = new EventLoop();
            m_dic.Add(_name, loop);
            return loop;   
        }
    }

    public EventLoop GetEventLoop(string _name)
    {
        // The indexer throws KeyNotFoundException for a name that was never created, such as a
        // port loop whose Init method has not run.
        return m_dic[_name];
    }

    //退出所有子线程
    public void ExitAllSubThread()
    {
        Debuger.Log(DebugLogEnum.GAMESERVICE,"Exist All SubThread");
        m_rmRobotGateThread.ExitThreadAsync();
        m_uiNetThread.ExitThreadAsync();
        m_studentPCThread.ExitThreadAsync();
        // The serial port threads exist only after their Init methods run, hence the null checks.
        if (m_portThread != null)
        m_portThread.ExitThreadAsync();
        if (m_videoPortThread != null)
        m_videoPortThread.ExitThreadAsync();
        if (m_ccsThread != null)
        m_ccsThread.ExitThreadAsync();
        // A fixed 200 ms pause follows the exit requests; nothing here checks that the threads
        // have finished.
        Thread.Sleep(200);
    }

    /// <summary>
    /// Each static loop property has its own lock and cache field and uses the same double-checked
    /// lookup as Instance; once the loop is cached, later calls skip the dictionary.
    /// </summary>
    private static object m_lockMainLoop= new object();
    private static EventLoop m_mainloop;

    private static object m_lockPortLoop = new object();
    private static EventLoop m_portLoop;

    private static object m_lockCCSPortLoop = new object();
    private static EventLoop m_portCCSLoop;

    private static object m_lockVideoPortLoop = new object();
    private static EventLoop m_videoPortLoop;

    private static object m_lockSimulatorLoop = new object();
    private static EventLoop m_simulatorLoop;

    private static object m_lockRMRobotGateLoop = new object();
    private static EventLoop m_RMRobotGateLoop;

    private static object m_lockUINetLoop = new object();
    private static EventLoop m_uiNetLoop;

    private static object m_lockStudentPCLoop = new object();
    private static EventLoop m_studentPCLoop;

    public static EventLoop MainLoop
    {
        get
        {
            if (m_mainloop == null)
            {
                lock(m_lockMainLoop)
                {
                    if (m_mainloop == null)
                    {
                        m_mainloop = ThreadPool.Instance.GetEventLoop("main");
                    }
                }
            }
            return m_mainloop;
        }
    }

    public static EventLoop PortLoop
    {
        get
        {
            if (m_portLoop == null)
            {
                lock(m_lockPortLoop)
                {
                    if (m_portLoop == null)
                    {
                        m_portLoop = ThreadPool.Instance.GetEventLoop("port");
                    }
                }
            }
            return m_portLoop;
        }
    }

    public static EventLoop CCSPortLoop
    {
        get
        {
            if (m_portCCSLoop == null)
            {
                lock (m_lockCCSPortLoop)
                {
                    if (m_portCCSLoop == null)
                    {
                        m_portCCSLoop = ThreadPool.Instance.GetEventLoop("ccsPort");
                    }
                }
            }
            return m_portCCSLoop;
        }
    }

    public static EventLoop VideoPortLoop
    {
        get
        {
            if (m_videoPortLoop == null)
            {
                lock (m_lockVideoPortLoop)
                {
                    if (m_videoPortLoop == null)
                    {
                        m_videoPortLoop = ThreadPool.Instance.GetEventLoop("videoPort");
                    }
                }
            }
            return m_videoPortLoop;
        }
    }

    public static EventLoop SimulatorLoop
    {
        get
        {
            if (m_simulatorLoop == null)
            {
                lock (m_lockSimulatorLoop)
                {
                    if (m_simulatorLoop == null)
                    {
                        // The constructor never creates a "simulator" loop, so this lookup throws
                        // unless CreateEventLoop("simulator") has been called first.
                        m_simulatorLoop = ThreadPool.Instance.GetEventLoop("simulator");
                    }
                }
            }
            return m_simulatorLoop;
        }
    }

    public static EventLoop RMRobotGateLoop
    {
        get
        {
            if (m_RMRobotGateLoop == null)
            {
                lock (m_lockRMRobotGateLoop)
                {
                    if (m_RMRobotGateLoop == null)
                    {
                        m_RMRobotGateLoop = ThreadPool.Instance.GetEventLoop("rmrobotGate");
                    }
                }
            }
            return m_RMRobotGateLoop;
        }
    }
    public static EventLoop UINetLoop
    {
        get {
            if (m_uiNetLoop == null)
            {
                lock(m_lockUINetLoop)
                {
                    if (m_uiNetLoop == null)
                    {
                        m_uiNetLoop = ThreadPool.Instance.GetEventLoop("uiNet");
                    }
                }
            }
            return m_uiNetLoop;
        }
    }
    public static EventLoop StudentPCLoop
    {
        get{
            if (m_studentPCLoop == null)
            {
                lock(m_lockStudentPCLoop)
                {
                    if (m_studentPCLoop == null)
                    {
                        m_studentPCLoop = ThreadPool.Instance.GetEventLoop("studentPC");
                    }
                }
            }
            return m_studentPCLoop;
        }
    }
}
