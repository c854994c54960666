/*
 * Main-thread view of the remote-control serial port. OpenPort and ClosePort only post requests to
 * ThreadPool.PortLoop, where SerialPortThread acts on them. The thread's replies come back on the
 * main loop as UpdateRCPortStatus events, which set IsConnected and CurPortName.
 */
using System;

public class SerialPortManager {
    bool m_isConnected;
	string m_curPortName;
	static SerialPortManager m_Ins;

	public bool IsConnected { get { return m_isConnected; } }

	public string CurPortName { get { return m_curPortName; } }

	private SerialPortManager() {
		Debuger.Log(DebugLogEnum.GAMESERVICE, "SerialPortManager");
		m_isConnected = false;
		ThreadPool.MainLoop.AddEvent ((int)EventType.UpdateRCPortStatus,
			new Action<UpdateSerialPortStatusEvent>(OnUpdatePortStatus));
	}

	public  static SerialPortManager Instance
	{
		get
		{
			if (m_Ins == null)
				m_Ins = new SerialPortManager();
			return m_Ins;
		}
	}

    public void OpenPort(string portname) {
        OpenSerialPortEvent ev = new OpenSerialPortEvent();
        ev.portname = portname;
        ThreadPool.PortLoop.PostEvent(ev);
    }

    public void ClosePort() {
        CloseSerialPortEvent ev = new CloseSerialPortEvent();
        ThreadPool.PortLoop.PostEvent(ev);
    }


	void OnUpdatePortStatus(UpdateSerialPortStatusEvent ev) {
		string msg = ev.msg;
		// Any other message, including "OpenFailed: …" and "Disconnected : …", clears the state.
		// "Connected : COM5" yields CurPortName "COM5".
		if (msg.StartsWith("Connected")) {
			m_isConnected = true;
			int preLength = "Connected : ".Length;
            m_curPortName = msg.Substring(preLength);
			Debuger.Log(DebugLogEnum.GAMESERVICE, "遥控器串口打开 " + msg);
		}
		else {
			m_isConnected= false;
            m_curPortName = "";
		}
	}
}
