/*
 * Event queue plus handler table shared by the worker threads and the main thread. Producers on
 * any thread call PostEvent under a lock. A consumer takes events with GetEvent and dispatches
 * them with SendEvent, so the handlers run on the consumer's thread.
 */
using System;
using System.Collections.Generic;

public abstract class BaseEvent {
	public readonly int id;

	public BaseEvent(int _id) {
		id = _id;
	}
}

public class EventLoop
{
	public string name;
	public const int MAX_QUE_EVENT_NUM = 5000;
	object m_lock = new object();
	public Queue<BaseEvent> queEvent = new Queue<BaseEvent>(MAX_QUE_EVENT_NUM);
	/// <summary>
	/// Handlers are indexed directly by event id, so ids must be 0 to 2998. AddEvent and
	/// RemoveEvent do not take m_lock.
	/// </summary>
	protected Delegate[] m_funArr = new Delegate[2999];
	public EventLoop() {
    }

	public void AddEvent(int id, Delegate del)
	{
		if (m_funArr [id] == null) {
			m_funArr [id] = del;
            return;
		}

		m_funArr [id] = Delegate.Combine (m_funArr [id], del);
	}

	public void RemoveEvent(int id, Delegate del)
	{
		if (m_funArr [id] != null) {
			m_funArr[id] = Delegate.Remove(m_funArr[id], del);
		}
	}

	public void RemoveAllEvent(int id)
	{
		if (m_funArr [id] != null) {
			m_funArr [id] = null;
		}
	}

	public void PostEvent(BaseEvent ev)
	{
		lock (m_lock) {
			// The limit only logs: the event is still enqueued when 5000 or more are already
			// waiting.
			if (queEvent.Count >= MAX_QUE_EVENT_NUM)
			{
				Debuger.LogError (DebugLogEnum.GAMESERVICE, "Queue is Full");
			}
			queEvent.Enqueue (ev);
		}
	}

	public BaseEvent GetEvent()
	{
		lock (m_lock) {
			if (queEvent.Count > 0) {
				return queEvent.Dequeue ();
			}
		}
		return null;
	}

	public void SendEvent(BaseEvent ev)
	{

		try
		{
			if (m_funArr[ev.id] != null)
			{
				// DynamicInvoke wraps handler exceptions, so the log reports the inner one. A
				// handler whose parameter type does not match the event also fails here and is
				// logged.
				m_funArr[ev.id].DynamicInvoke(new object[] { ev});
			}
		}
		catch (Exception ex)
		{
			if (ev != null)
			{
				Debuger.LogError(DebugLogEnum.GAMESERVICE, "事件ID : " + ev.id);
			}
			Debuger.LogError(DebugLogEnum.GAMESERVICE, "错误原因 : " + (ex.InnerException ?? ex).Message);
			Debuger.LogError(DebugLogEnum.GAMESERVICE, (ex.InnerException ?? ex).StackTrace);
		}
	}

	public int[] GetAllEvents()
	{
		List<int> lst = new List<int>();
		for (int i=0;i<m_funArr.Length;i++)
		{
			if (m_funArr[i] != null)
			{
				lst.Add(i);
			}
		}
		return lst.ToArray();
	}
    public void ClearEventQueue()
    {
        lock (m_lock)
        {
            queEvent.Clear();
        }
    }

    public void Run() 
    {
		BaseEvent ev = null;
	    while (true)
		{
            ev = GetEvent();

			if (ev == null)
			{
				System.Threading.Thread.Sleep(10);
			}
			else if (ev.id != (int)SystemEventType.Zero) {
				SendEvent (ev);
			}
		}
	}
}
