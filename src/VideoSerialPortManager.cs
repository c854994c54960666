/*
 * Tracks on the main thread whether the video serial port is open, using status text posted as
 * UpdateVideoPortStatus events. The handler is registered when Instance is first created, so
 * status sent before then is not seen here.
 */
using System;

public class VideoSerialPortManager {
    bool m_isConnected;
	string m_curPortName;
	static VideoSerialPortManager m_Ins;

	public bool IsConnected { get { return m_isConnected; } }

	public string CurPortName { get { return m_curPortName; } }

	private VideoSerialPortManager() {
		Debuger.Log(DebugLogEnum.GAMESERVICE, "VideoSerialPortManager");
		m_isConnected = false;
		ThreadPool.MainLoop.AddEvent ((int)VideoPortEventType.UpdateVideoPortStatus,
			new Action<UpdateVideoSerialPortStatusEvent>(OnUpdatePortStatus));
	}

	public  static VideoSerialPortManager Instance
	{
		get
		{
			if (m_Ins == null)
				m_Ins = new VideoSerialPortManager();
			return m_Ins;
		}
	}


	void OnUpdatePortStatus(UpdateVideoSerialPortStatusEvent ev) {
		string msg = ev.msg;
		// For example, "Connected : COM3" sets the port name to COM3; any message not starting
		// with Connected clears both the flag and the name.
		if (msg.StartsWith("Connected")) {
			m_isConnected = true;
			int preLength = "Connected : ".Length;
            m_curPortName = msg.Substring(preLength);
			Debuger.Log(DebugLogEnum.GAMESERVICE, "图传串口打开");
		}
		else {
			m_isConnected= false;
            m_curPortName = "";
		}
	}
}
