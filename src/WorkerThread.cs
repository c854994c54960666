using System.Threading;

/// <summary>
/// 工作线程
/// </summary>
public abstract class WorkerThread {

	protected  EventLoop m_loop;

	public WorkerThread(EventLoop loop) {
		m_loop = loop;
		Thread proc = new Thread (WorkerProc);
		proc.Start ();
	}

	//执行线程
	protected abstract void WorkerProc();
}
