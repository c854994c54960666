/*
 * Accepts student PC TCP connections on a background thread that the constructor starts. The
 * thread binds to a local IPv4 address on port 62715, checks Pending every 20 ms, and posts each
 * accepted TcpClient to ThreadPool.StudentPCLoop. Stop clears the running flag so the loop ends
 * and the listener closes.
 */
using System;
using System.Net;
using System.Threading;
using System.Net.Sockets;

public class TcpListenerImp
{
    private bool m_running = true;
    private Thread m_thread;
    private TcpListener m_listener;
    private IPAddress ip;
    private int port = 62715;
    
    public TcpListenerImp()
    {
        m_thread = new Thread(ThreadProc);
        m_thread.IsBackground = true;
        m_thread.Start();
    }
    
    public void Stop()
    {
        m_running = false;
        m_thread = null;
    }

    private void ThreadProc()
	{
        try
        {
            // Any failure here, including a bind error, goes to the catch below, which sets
            // studentLoginStatus to 2 and ends the thread.
            ip = IPAddress.Parse(GetLocalIPAddress());
            m_listener = new TcpListener(ip, port);
            m_listener.Start();
            Debuger.Log(DebugLogEnum.GAMESERVICE, "ListenThread Start");
            while (m_running)
            {
                if (m_listener.Pending())
                {
                    TcpClient tcp = m_listener.AcceptTcpClient();
                    StudentPcTcpConnectionEvent ev = new StudentPcTcpConnectionEvent();
                    ev.tcp = tcp;
                    ThreadPool.StudentPCLoop.PostEvent(ev);
                }
                else
                {
                    Thread.Sleep(20);
                }
            }
            m_listener.Stop();
            m_listener = null;
            Debuger.Log(DebugLogEnum.GAMESERVICE, "ListenThread Exit");
        }
        catch (Exception e)
        {
            Debuger.LogError(DebugLogEnum.GAMESERVICE, e.Message);
            ClientDataManager.Instance.studentLoginStatus = 2;
        }
	}

    //获取本地IP
    private static string GetLocalIPAddress()
    {
        // Keeps the last IPv4 entry of the host's addresses; with none, the empty result makes
        // IPAddress.Parse throw in ThreadProc.
        string ipv4 = string.Empty;
        foreach (IPAddress address in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
        {
            if (address.AddressFamily == AddressFamily.InterNetwork)
            {
                 ipv4=address.ToString();
            }
        }
        return ipv4;
    }
}
