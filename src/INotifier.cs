/*
 * Event-hub contract: handlers are keyed by integer id, and events are sent here or posted to an
 * EventLoop.
 */
using System;

//通知者接口：注册/解除事件处理，发送或投递事件
public interface INotifier
{
    void AddEvent(int id, Delegate del);
    void RemoveEvent(int id, Delegate del);
    void SendEvent(BaseEvent ev);
    void PostEvent(EventLoop loop, BaseEvent ev);
    void Clear();
}
