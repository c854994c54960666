/*
 * Main-thread view of the custom controller serial port. OpenPort and ClosePort only post requests
 * to ThreadPool.CCSPortLoop, where CCSPortThread acts on them. The thread reports back through
 * UpdateCCSPortStatus events on the main loop, and those events set IsConnected and CurPortName.
 */
using System;

public class CCSPortManager
{
    bool m_isConnected;
	string m_curPortName;
	static CCSPortManager m_Ins;

	public bool IsConnected { get { return m_isConnected; } }

	public string CurPortName { get { return m_curPortName; } }

	private CCSPortManager() {
		Debuger.Log(DebugLogEnum.GAMESERVICE, "Custom Control Skill PortManager");
		m_isConnected = false;
        ThreadPool.MainLoop.AddEvent((int)CustomControlEventType.UpdateCCSPortStatus,
           new Action<UpdateCCSSerialProtoEvent>(OnUpdatePortStatus));
	}

	public  static CCSPortManager Instance
	{
		get
		{
			if (m_Ins == null)
				m_Ins = new CCSPortManager();
			return m_Ins;
		}
	}

    public void OpenPort(string portname) {
        OpenCCSSerialPortEvent ev = new OpenCCSSerialPortEvent();
        ev.portname = portname;
        ThreadPool.CCSPortLoop.PostEvent(ev);
    }

    public void ClosePort() {
        CloseCCSSerialPortEvent ev = new CloseCCSSerialPortEvent();
        ThreadPool.CCSPortLoop.PostEvent(ev);
    }


	void OnUpdatePortStatus(UpdateCCSSerialProtoEvent ev) {
		string msg = ev.msg;
		// Any other message, such as "OpenFailed: COM3" or "Disconnected : COM3", marks the port
		// disconnected. "Connected : COM3" sets the name to "COM3", the text after the
		// 12-character prefix.
		if (msg.StartsWith("Connected")) {
			m_isConnected = true;
			int preLength = "Connected : ".Length;
            m_curPortName = msg.Substring(preLength);
			Debuger.Log(DebugLogEnum.GAMESERVICE, "自定义控制器串口打开 " + msg);
		}
		else {
			m_isConnected= false;
			m_curPortName = "";
		}
	}
}
