/*
 * Wraps three native entry points of the NDISourceControl plugin, which set up a pipe, set the two
 * stream source names and tear the pipe down. Awake records the latest instance for static access.
 * Each wrapper catches any exception, such as a missing library, and logs it under the NDI tag
 * instead of rethrowing.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class NDISourceControl : MonoBehaviour {

    private static NDISourceControl instance;

    //向C++插件申请mappingfile
    [HideInInspector]
    [DllImport("NDISourceControl", EntryPoint = "InitPipe")]
    public static extern void InitPipe();

    [HideInInspector]
    [DllImport("NDISourceControl", EntryPoint = "SetNDIName")]
    public static extern void SetNDIName(string povName, string fpvName);

    [HideInInspector]
    [DllImport("NDISourceControl", EntryPoint = "PipeDestroy")]
    public static extern void PipeDestroy();

    public static NDISourceControl Instance
    {
        get
        {
            return NDISourceControl.instance;
        }

        set
        {
            NDISourceControl.instance = value;
        }
    }

    private void Awake()
    {
        // Overwrites any earlier instance, so the most recently awoken component wins.
        instance = this;
    }

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void Init()
    {
        try
        {
            InitPipe();
        }
        catch
        {
            Debuger.Log(DebugLogEnum.NDI, "NDI初始化失败");
        }
    }

    /// <summary>
    /// Does not check that Init ran; the order of calls is left to callers.
    /// </summary>
    public void SetName(string povName, string fpvName)
    {
        try
        {
            SetNDIName(povName, fpvName);
        }
        catch
        {
            Debuger.Log(DebugLogEnum.NDI, "NDI设置推流名称失败");
        }
    }

    public void PipeNDIDestroy()
    {
        try
        {
            PipeDestroy();
        }
        catch
        {
            Debuger.Log(DebugLogEnum.NDI, "NDI销毁管道失败");
        }
    }
}
