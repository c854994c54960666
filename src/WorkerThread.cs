/*
 * Base for worker threads that each serve one EventLoop. The constructor starts a background
 * thread running WorkerProc, which by default runs the loop forever, and subclasses override it.
 * Because the thread starts in the base constructor, an override may run before a subclass
 * constructor's body.
 */
using System.Threading;

/// <summary>
/// 工作线程
/// </summary>
public class WorkerThread
{
    protected EventLoop m_loop;
    protected Thread m_thread;
    protected WorkerThread(EventLoop loop)
    {
        m_loop = loop;
        InitThread();
    }

    public void ExitThread()
    {
        m_thread.Abort();
    }

    public void ExitThreadAsync()
    {
        QuitAllThreadEvent ev = new QuitAllThreadEvent();
        this.m_loop.PostEvent(ev);
    }   

    //子进程循环函数
    protected virtual void WorkerProc()
    {
        m_loop.Run();
    }

    protected void InitThread()
    {
        m_thread = new Thread(WorkerProc);
        m_thread.IsBackground = true;
        m_thread.Start();
    }
}
