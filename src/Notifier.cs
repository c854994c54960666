/*
 * Registers handlers on one EventLoop and records each id and delegate pair, so Clear can later
 * remove every handler it added. PostEvent can target any loop.
 */
using System;
using System.Collections.Generic;

public class Notifier : INotifier
{
	EventLoop m_loop;
	List<DelegateRef> m_delRefs = new List<DelegateRef> ();

	public Notifier(EventLoop _loop) {
		m_loop = _loop;
	}

    //注册
	public void AddEvent(int id, Delegate del)
	{
		m_loop.AddEvent (id, del);
		m_delRefs.Add (new DelegateRef (id, del));
	}

    //解除
	public void RemoveEvent(int id, Delegate del)
	{
		m_loop.RemoveEvent (id, del);
		for (int i = 0; i < m_delRefs.Count; i++) {
			// Delegates compare by target and method; only the first matching record is removed,
			// which matches one registration.
			if (m_delRefs [i].id == id && m_delRefs[i].del == del) {
				m_delRefs.RemoveAt (i);
				return;
			}
		}
	}
    //期待回应
	public void SendEvent(BaseEvent ev)
	{
		m_loop.SendEvent (ev);
	}
    //发送消息
	public void PostEvent(EventLoop loop, BaseEvent ev)
	{
		loop.PostEvent (ev);
	}


    //销毁
	public void Clear()
	{
		for (int i = 0; i < m_delRefs.Count; i++) { 
			m_loop.RemoveEvent (m_delRefs [i].id, m_delRefs [i].del);
		}
		if (m_delRefs.Count > 0) {
			m_delRefs.Clear ();
		}
	}
}
